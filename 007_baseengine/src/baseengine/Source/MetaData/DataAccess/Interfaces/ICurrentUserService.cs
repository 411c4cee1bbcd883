/*
 * Declares setting the current user by login and reading it back as a login or ac_UserRow.
 */
using System;

using Campus.BaseEngine.MetaData.Data;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;

namespace Campus.BaseEngine.MetaData.DataAccess
{
    public interface ICurrentUserService
    {
        void SetCurrentUser(String login);

        String GetCurrentUserLogin();

        ac_UserRow GetCurrentUser();
       
    }
}
