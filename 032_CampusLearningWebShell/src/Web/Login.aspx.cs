/*
 * Login page contract: login, surname and group fields, a prompt for extra details, and study
 * contracts with the selected one's ID.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.Learning.Common.Data;
using Campus.Learning.Web;

public interface ILoginPage : IPage
{
    string Login { get; set; }
    string LastName { get; set; }
    string StudyGroup { get; set; }
    void AdditionalInfoNeeded();
    IStudyContract[] StudyContracts { get; set; }
    string StudyContractID { get; }
}
