/*
 * Table loader for study contracts: finds them by number, surname and group, gets one from a web
 * registration GUID or SSO user, and checks whether a new session is allowed.
 */
using System;
using Campus.Learning.Common.Data;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.MetaData;

namespace Campus.Learning.Common.TableLoaders
{
    public interface IStudyContractLoader : ITableLoader
    {
        IStudyContract[] FindStudyContracts( string ContractNumber, string Surname, string StudyGroup );
        IStudyContract CheckWebRegistrationID( Guid WebRegistrationID );
        IStudyContract GetContractBySSO(string UserId, string StudyContractID);
        void CheckAllowNewSession( IStudyContract contract );
    }
}
