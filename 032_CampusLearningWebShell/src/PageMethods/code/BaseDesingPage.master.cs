/*
 * Master page shared by the static page templates. It gives content pages per-request session
 * data, the page caption and description, and an error banner. It also renders header fragments:
 * the version, a language switcher, brand text, a personal URL and the current contract holder's
 * name. Most helpers read the TController stored in Application["Controller"] and its
 * IConfigSettings service, so that object must be in application state before a page renders.
 * SessionData is built on first access and then reused by this master page instance. Page_Load
 * fills the version label and binds the site map to the "lic" provider.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Campus.Learning.Common;
using Campus.Learning.Web.Shell.Code;
using Campus.BaseEngine.Utils.Settings;
/// <summary>
/// Базовый класс для статических шаблонов.
/// </summary>
public class BaseDesingPage : System.Web.UI.MasterPage
{

    /// <summary>
    /// Backing field for SessionData; it stays null until the first read, so at most one
    /// TSessionData is created per master page instance.
    /// </summary>
    private TSessionData _SessionData;

    protected HtmlForm aspnetForm;
    protected SiteMapDataSource SiteMapDataSource;
    protected Localize Localize5;
    protected Localize Localize4;
    protected Localize Localize1;
    protected Localize Localize2;
    protected Localize Localize6;
    protected Controls_ucErrorMessage UcErrorMessage1;
    protected ContentPlaceHolder ContentPlaceHolder1;
    protected Label lbVersion;

    /// <summary>
    /// Информация по текущей сессии.
    /// </summary>
    public TSessionData SessionData
    {
        get
        {
            if (_SessionData == null)
            {
                _SessionData = new TSessionData(Session, Application);
            }

            return _SessionData;
        }
    }

    /// <summary>
    /// Сообщение об ошибке
    /// </summary>
    public String ErrorMessage
    {
        set
        {            
            // An empty string hides the error control and any other text shows it, as implemented
            // by Controls_ucErrorMessage.ErrorText.
            UcErrorMessage1.ErrorText = value;
        }
        get
        {
            return UcErrorMessage1.ErrorText;
        }
    }

    /// <summary>
    /// Заголовок страницы
    /// </summary>
    public String Caption
    {
        get
        {
            // Passes straight through to the hosting page's Title, so the content page and the
            // master share one value.
            return this.Page.Title;
        }
        set
        {
            this.Page.Title = value;
        }
    }
    public String TopCaption
    {
        get;
        set;
    }
    /// <summary>
    /// Описание страницы
    /// </summary>
    public String Description
    {
        get;
        set;
    }

    

    public bool ProductCheckingMode = false;

    /// <summary>
    /// Фиктивное свойство, для реализации совместимости стариницы PageMethods 
    /// из веб-сервисной реализации, в которой mpDesingPage (IMasterPage) имеет свойство LicMode,
    /// а в локальной веб-версии mpDesingPage - базовый тип BaseDesingPage, в котором
    /// LicMode сделан как поле. После реализации корректного интерфейса IMasterPage.LicMode
    /// методты этой страницы можно убрать
    /// </summary>
    public bool LicMode = true;

    protected string GetVersion()
    {
        return Controller.Version;
    }

    /// <summary>
    /// Контроллер ЛИЦ
    /// </summary>
    protected TController Controller
    {
        // Returns null when no controller is stored, and then callers that dereference it, such as
        // GetVersion and EnableSelectGrid, throw.
        get { return (TController)Application["Controller"]; }
    }

    public bool EnableSelectGrid
    {
        get
        {
            IConfigSettings cs = Controller.Services.GetService<IConfigSettings>();
            // The comparison ignores case, so "True" or "TRUE" enable the grid and any other text
            // disables it.
            return (cs.GetStringItem("GlobalSettings", "EnableSelectGrid").ToLower() == "true");
        }
    }
    
    protected string DrawLanguages()
    {
        try
        {
            LanguageSection section = ((TController)Application["Controller"]).
                    Services.GetService<IConfigSettings>().GetSection<LanguageSection>("LanguageSection");
            // When no languages are configured the result is an empty string, so no switcher
            // markup is emitted.
            if (section==null || section.languageDescriptor == null)
                return "";
            // Removes any existing lang=value pair, together with its leading ? or & characters,
            // so the parameter is not repeated; for example "/page.aspx?id=5&lang=ru" becomes
            // "/page.aspx?id=5".
            var href = System.Text.RegularExpressions.Regex.Replace(Request.RawUrl, @"[?&]*lang=[\w-]+", "");
            // Uses & when a query string remains and otherwise starts one with ?; the example
            // above gives "/page.aspx?id=5&lang=", and each list item appends its own code.
            href += href.Contains("?") ? "&lang=" : "?lang=";
            var currentLang = "";
            // The active language comes from the "lang" cookie; without that cookie no item is
            // marked active.
            if (Request.Cookies["lang"]!=null)
                currentLang = Request.Cookies["lang"].Value;
            // Builds one li per configured language and puts "/" between them. Each href is
            // HTML-encoded, and the item whose Code equals the cookie value gets class 'active'.
            return "<ul class=\"mainLang\">"+String.Join("/", section.languageDescriptor.Select(i => "<li><a href='" + HttpUtility.HtmlEncode(href + i.Code) + "' " + (i.Code == currentLang ? "class='active'" : "") + ">" + i.Name + "</a></li>").ToArray())+"</ul>";
        }
        catch (Exception)
        {
            throw;
        }
    }

    protected String GetBrandName()
    {
        return ((TController)Application["Controller"]).GetConfiSettings().GetStringItem("GlobalSettings", "CopyRightText");
    }

    protected String GetPersonalURL()
    {
        return ((TController)Application["Controller"]).GetConfiSettings().GetStringItem("GlobalSettings", "PersonalURL");
    }

    protected String GetUserInfo()
    {
        // When no contract is current the result is an empty string instead of a name.
        if (SessionData.CurrentStudyContract == null)
            return "";
        else
            return SessionData.CurrentStudyContract.FullName;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Application["Controller"] != null)
        {
            // Skipped when no controller is registered, so the label keeps its markup text.
            lbVersion.Text = ((TController)Application["Controller"]).Version;
        }
        // Writes the requested URL and the IIS session id to the trace listeners on every page
        // load.
        System.Diagnostics.Trace.TraceInformation("Открыта страница '{0}' сессия IIS - {1}", Request.RawUrl, Session.SessionID);
        this.SiteMapDataSource.SiteMapProvider = "lic";
    }
}
