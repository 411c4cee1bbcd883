/**
 * LoginPresenter.cs
 * Проверяет, получены ли правильные данные для входа в систему
*/

using System;
using System.Linq;

using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using System.Web.Security;
using Campus.BaseEngine.DataManage;
using Campus.Learning.Common.TableLoaders;
using Campus.Learning.Web.Controls;
using Resources;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.DataAccess;
using System.Web;
using Campus.BaseEngine.Utils.Settings;

namespace Campus.Learning.Web
{
    /// <summary>
    /// Identifies a learner's study contract from form fields, an SSO ID or a web registration ID,
    /// checks IP access, and stores the chosen contract in session data.
    /// </summary>
    public class LoginPresenter : Presenter<ILoginPage>
    {
        public void CheckLogin()
        {
            try
            {
                var SCLoader = Controller.Services.GetService<IDataLoadersManager>()[Controller.dsProgressRegister.StudyContract] as IStudyContractLoader;

                // Contracts are looked up by login, last name and study group. No match raises the
                // incorrect-login error, and a single match logs in directly.
                IStudyContract[] studyContracts = SCLoader.FindStudyContracts(Page.Login, Page.LastName, Page.StudyGroup);
                if (studyContracts.Length == 0)
                    throw new TracedException(Resources.rsStrings.Login_IncorrectLogin);
                else if (studyContracts.Length > 1)
                {
                    // With several matches, a contract ID already posted by the page selects one
                    // contract, which is logged in with a non-persistent authentication cookie.
                    if (Page.StudyContractID != "")
                    {
                        foreach (IStudyContract sc in studyContracts)
                            if (sc.StudyContractID == Page.StudyContractID)
                            {
                                CheckIPAccess(sc);
                                Page.SessionData.CurrentStudyContract = sc;
                                if (Controller.workMode != Common.EWorkMode.BELRONO) Common.TKeyManager.Initialize(sc.StudyContractID);
                                FormsAuthentication.RedirectFromLoginPage(Page.Login, false);
                                break;
                            }
                    }

                    // After the loop, the page is asked for additional information. The candidate
                    // contracts are offered only once both last name and study group have been
                    // entered.
                    Page.AdditionalInfoNeeded();
                    if (Page.LastName != "" && Page.StudyGroup != "")
                        Page.StudyContracts = studyContracts;
                }
                else
                {
                    CheckIPAccess(studyContracts[0]);
                    Page.SessionData.CurrentStudyContract = studyContracts[0];
                    if (Controller.workMode != Common.EWorkMode.BELRONO) Common.TKeyManager.Initialize(Page.SessionData.CurrentStudyContract.StudyContractID);
                    // A single match is logged in with a persistent cookie, unlike the multi-match
                    // path. Outside BELRONO mode, TKeyManager is initialised with the contract
                    // first.
                    FormsAuthentication.RedirectFromLoginPage(Page.Login, true);
                }
                
            }
            catch (Exception e)
            {
                // Every failure, including the incorrect-login and IP-denied errors, is rethrown
                // wrapped in the login-failed message.
                throw new TracedException(Resources.rsStrings.Login_LoginFailed, e);
            }
            
        }

        public bool CheckWebRegistrationID(string ID, string ContractID)
        {
            // With a ContractID, the contract is found by SSO ID, and an IP-denied error
            // propagates from here. Without one, the ID must parse as a Guid. A malformed ID, a
            // missing contract or a denied IP all become false in that branch.
            if (String.IsNullOrEmpty(ID)) 
                return false;
            var SCLoader = Controller.Services.GetService<IDataLoadersManager>()[Controller.dsProgressRegister.StudyContract] as IStudyContractLoader;

            if (ContractID != null)
            {
                IStudyContract SC = SCLoader.GetContractBySSO(ID, ContractID);
                if (SC != null)
                {
                    CheckIPAccess(SC);
                    Page.SessionData.CurrentStudyContract = SC;
                    return true;
                }

                return false;
            }
            else
            {
                try
                {
                    IStudyContract sc = SCLoader.CheckWebRegistrationID(new Guid(ID));
                    if (sc == null) return false;
                    CheckIPAccess(sc);
                    Page.SessionData.CurrentStudyContract = sc;
                    return true;
                }
                catch (Exception)
                {
                    return false;//ignore
                }
            }
        }

        private void CheckIPAccess(IStudyContract contract)
        {
            // The IP check runs only outside Tester mode and only when the CheckIP setting is
            // exactly "true". The client IP comes from the X-REAL-IP header, or an empty string
            // when the header is absent. A null scalar from the procedure means access is denied.
            if(Controller.workMode == EWorkMode.Tester) return;
            
            var checkIp = Controller.Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "CheckIP") == "true";
            if (!checkIp) return;
            object val = Controller.Services.GetService<IDbManager>()["dbProgressRegister"].ExecuteScalar(
                "exec pr_CheckAccessEnabled @StudyContractID, @IP",
                new Campus.BaseEngine.DataAccess.Common.TParamInfo("@StudyContractID", contract.StudyContractID.ToString()),
                new Campus.BaseEngine.DataAccess.Common.TParamInfo("@IP", HttpContext.Current.Request.Headers["X-REAL-IP"] ?? ""));
            if (val == null)
                throw new Exception(Resources.rsMessages.IPDenied);
        }

        public bool IsLoginCotnrolVisible()
        {
            // The login control is hidden whenever the database manager has a connection named
            // ContingentC.
            return !Controller.Services.GetService<IDbManager>().Contains("ContingentC");
        }

        public object GetPersonalLessonID(int LessonID, int TPID, int StudyContractID)
        {
            // Returns the PersonalLessonID as a boxed scalar, or null when no row matches the
            // contract, lesson and product. Values are bound as parameters.
            return Controller.Services.GetService<IDbManager>()["dbProgressRegister"].ExecuteScalar(
                "select PersonalLessonID from PersonalLesson where StudyContractID=@StudyContractID AND LessonID=@LessonID AND TPID=@TPID",
                new Campus.BaseEngine.DataAccess.Common.TParamInfo("@StudyContractID", StudyContractID), new Campus.BaseEngine.DataAccess.Common.TParamInfo("@LessonID", LessonID),
                new Campus.BaseEngine.DataAccess.Common.TParamInfo("@TPID", TPID));
        }
    }
}
