using System;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.BaseEngine.DataManage;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.TableLoaders;

namespace PlayerHost
{
    /// <summary>
    /// Вход (Login.aspx): пользователь сайта (имя forms-аутентификации - UserID пользователя в ContingentC, его читают
    /// обработчики) и номер договора учащегося; договор загружается, как при входе в веб-оболочку (LoginPresenter).
    /// </summary>
    public class LoginPage : Page
    {
        protected TextBox UserName, ContractNumber;
        protected Label Error;

        protected void Login_Click(object sender, EventArgs e)
        {
            var controller = (TController)Application["Controller"];
            var loader = (IStudyContractLoader)controller.Services.GetService<IDataLoadersManager>()[controller.dsProgressRegister.StudyContract];
            IStudyContract[] contracts;
            try
            {
                contracts = loader.FindStudyContracts(ContractNumber.Text, "", "");
            }
            catch (Exception)
            {
                // договор без профиля (LoginPresenter.CheckLogin так же перехватывает ошибку загрузчика)
                contracts = new IStudyContract[0];
            }
            // договор - только учащегося этого пользователя (учащийся пользователя - ContingentC, как при входе по SSO)
            if (contracts.Length != 1 || loader.GetContractBySSO(UserName.Text, contracts[0].StudyContractID) == null)
            {
                Error.Text = "Неверный пользователь или номер договора.";
                return;
            }
            Session["CurrentStudyContract"] = contracts[0].StudyContractID;
            TKeyManager.Initialize(contracts[0].StudyContractID);
            FormsAuthentication.RedirectFromLoginPage(UserName.Text, false);
        }
    }
}
