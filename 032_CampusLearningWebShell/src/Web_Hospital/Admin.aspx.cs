/*
 * Admin page contract: login and password fields, switching between the login and configuration
 * views, and reading or writing values of named controls.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.Learning.Web;

public interface IAdminPage : IPage
{
    string Login { get; set; }
    string Password { get; set; }
    void ShowConfig();
    void ShowLogin();
    void SetControlValue(string p, string Password);
    string GetControlValue(string p);
}
