/*
 * Rewrites HTML content for a study session. Every src attribute is prefixed with a content root
 * chosen by user type from the CDNSection config, and the HTML can be rendered into an image that
 * is served through GetImage.axd under an encrypted ticket. The constructor builds the path map
 * once, GetContentPath caches the student attribute in the HTTP session, and SkipConvertTPKindIDs
 * is parsed from config on first use.
 */
namespace Campus.Learning.UniversalPlayer.Services
{
    using Campus.BaseEngine.DataAccess;
    using Campus.BaseEngine.Interfaces;
    using Campus.Learning.Common.Data;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.Security;
    using Campus.Learning.Common.CDN;
    using Campus.BaseEngine.Utils.Settings;
    using Campus.Learning.UniversalPlayer.HtmlToImage;
    using HtmlToImage;

    public class THTMLUrlParser : IHTMLUrlParser
    {
        private IController _controller;
        private readonly string _rootMainPath;
        private readonly Dictionary<Int32, string> _rootUserTypePath;
        private IConfigSettings _configSettings;

        private List<int> _skipConvertTpKinds;

        /// <summary>
        /// Parsed once from a comma-separated setting; "3,,7" gives [3, 7] because empty entries
        /// are dropped, and a non-numeric entry makes Int32.Parse throw.
        /// </summary>
        public List<int> SkipConvertTPKindIDs
        {
            get
            {
                if(_skipConvertTpKinds == null)
                {
                    var s = _configSettings.GetStringItem("GlobalSettings", "SkipConvertTPKindIDs");
                    _skipConvertTpKinds = s.Split(new char[] { (','), }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(i => Int32.Parse(i))
                        .ToList();
                }
                return _skipConvertTpKinds;
            }
        }


        public THTMLUrlParser(IController controller)
        {
            if (controller == null)
                throw new ArgumentNullException("controller");
            _controller = controller;
            _configSettings = controller.Services.GetService<IConfigSettings>();
            CDNSection section = controller.Services.GetService<IConfigSettings>().GetSection<CDNSection>("CDNSection");
            if (section == null || section.cdnSetting == null)
                throw new Exception("Отсутствуют настройки секции CDNSection в web.config");

            _rootUserTypePath = new Dictionary<int, string>();
            // The first setting without UserTypeID becomes the main root, and later ones without
            // it are ignored. A setting with "1,2" maps both ids to its path; when an id repeats,
            // the first mapping wins.
            foreach (CDNSetting setting in section.cdnSetting)
            {
                if (string.IsNullOrEmpty(_rootMainPath) && string.IsNullOrEmpty(setting.UserTypeID))
                {
                    _rootMainPath = setting.CDNPath;
                }else if(!string.IsNullOrEmpty(setting.UserTypeID))
                {
                    setting.UserTypeID.Split(',').ToList().ForEach( x => {
                        int userTypeID = Int32.Parse(x);
                        if (!_rootUserTypePath.ContainsKey(userTypeID))
                        {
                            _rootUserTypePath.Add(userTypeID, setting.CDNPath);
                        }
                    });
                }
            }
        }

        public string GetContentPath(IStudySession session)
        {

            if (session == null)
                throw new ArgumentNullException("session");
            // Stored in the HTTP session, so the database is queried at most once per session;
            // this requires a current HttpContext.
            var stdAttributeID = HttpContext.Current.Session["StdAttributeID"];
            if (stdAttributeID == null)
            {
                stdAttributeID = _controller.Services.GetService<IDbManager>()["ContingentC"]
                    .ExecuteScalar(String.Format("exec pr_GetStdAttribute {0}", session.StudyContractID));
                if (stdAttributeID == null || stdAttributeID is DBNull)
                {
                    // A missing attribute is stored as -1000 so that it is not looked up again on
                    // later calls.
                    stdAttributeID = -1000;
                }
                HttpContext.Current.Session["StdAttributeID"] = stdAttributeID;
            }
            
            // The cast unboxes, so the stored value must be a boxed int. An attribute of 5 that is
            // mapped to path P gives "P/<TPID>"; any other value falls back to the main root.
            if(stdAttributeID != null && _rootUserTypePath.ContainsKey((int)(stdAttributeID)))
            {
                return _rootUserTypePath[(int)stdAttributeID] + "/" + session.TPID;
            }
            return _rootMainPath + "/" + session.TPID;
        }

        public string ProcessHTMLText(string inHTML, IStudySession session, int width, bool skipImageConvert = false)
        {
            // Every `src="` is replaced, so src="img/a.png" becomes src="<root>/<TPID>/img/a.png";
            // the match is case-sensitive and covers double quotes only.
            string text = Regex.Replace(inHTML, "src\\=\"", "src=\"" + GetContentPath(session) + "/");
            var allowImageConvert = _configSettings.GetStringItem("GlobalSettings", "AllowHtmlToImage");
            // Conversion needs the setting to be exactly "true", the caller not to skip it, and
            // the product kind not to be in the skip list.
            if(allowImageConvert == "true" && !skipImageConvert && !SkipConvertTPKindIDs.Contains(session.TrainingProduct.TPKindID))
            {
                float zoom = 1.0f;
                var zoomSetting = _configSettings.GetStringItem("GlobalSettings", "HtmlToImageZoom");
                // The current culture is tried first, then the invariant culture, so a value such
                // as 1.5 that the current culture rejects still parses; if both fail, the zoom is
                // 1.0.
                if (!float.TryParse(zoomSetting, out zoom) && !float.TryParse(zoomSetting, NumberStyles.Float, CultureInfo.InvariantCulture, out zoom))
                    zoom = 1.0f;

                var converter = _controller.Services.GetService<IHtmlToImageConverter>();
                // The render width is width times zoom, truncated: width 0 with zoom 1.5 gives
                // 1024 × 1.5 = 1536; a height of 0 is passed.
                ImageInfo result = converter.ConvertHtmlToImage(text, (int)(((width == 0 ? 1024 : width) * zoom)), 0, session.TPID, zoom);
                // The ticket name carries the image id and the study session id separated by a
                // space, encrypted so it can travel in the URL with a 1000-minute timeout; the
                // whole HTML is then replaced by a single img tag.
                var data = FormsAuthentication.Encrypt(new FormsAuthenticationTicket(result.ID + " " + session.StudySessionID, false, 1000));
                text = "<img src=\"GetImage.axd?id=" + data + "\" style=\"vertical-align:middle;\" class=\"htmlImg\"/>";
            }
            
            return text;
        }
    }
}
