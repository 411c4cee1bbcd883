/*
 * An HTTP module that picks the thread culture for each request. It starts from the "lang" cookie.
 * A "lang" query value that matches a configured language overrides the cookie. Only when neither
 * gives a name does it fall back to the browser's first Accept-Language entry. A match from the
 * query string or the header is written back to the response cookie, so later requests reuse it.
 * Nothing happens until a controller is stored in Application["Controller"], or when the
 * LanguageSection has no descriptors.
 */
namespace Campus.Learning.Web.Shell.Code {
    using Campus.BaseEngine.Interfaces;
    using Campus.BaseEngine.Utils.Settings;
    using System;
    using System.Globalization;
    using System.Threading;
    using System.Web;

    public class TLanguageModule : IHttpModule {
        public void Dispose() {
        }

        public void Init(HttpApplication context) {
            // Hooking BeginRequest sets the culture before any handler runs for the request.
            context.BeginRequest += new EventHandler(this.context_BeginRequest);
        }

        private void context_BeginRequest(object sender, EventArgs e) 
        {
            HttpApplication context = (HttpApplication)sender;
            if (context.Context.Application["Controller"] == null) {
                return;
            }
            HttpRequest request = context.Context.Request;
            HttpResponse response = context.Context.Response;
            string cultureName = "";



            if (request.Cookies["lang"] != null) {
                cultureName = request.Cookies["lang"].Value;
            }

            LanguageSection section = ((IController)context.Context.Application["Controller"]).Services.GetService<IConfigSettings>().GetSection<LanguageSection>("LanguageSection");
            if ((section == null) || (section.languageDescriptor == null)) {
                return;
            }

            if (request.QueryString["lang"] != null)
            {
                foreach (LanguageDescriptor descriptor in section.languageDescriptor) 
                {
                    // Matching ignores case; the first descriptor whose code equals the query
                    // value wins, and its configured code, not the raw query text, becomes the
                    // culture.
                    if (descriptor.Code.ToLower() == request.QueryString["lang"].ToLower()) 
                    {
                        cultureName = SetLangCookie(response, descriptor);

                        break;
                    }
                }
            }

            {
                // Reached with an empty name only when neither the cookie nor the query string
                // produced one.
                if (cultureName == "" && request.Headers["Accept-Language"] != null)
                {
                    string[] strArray = request.Headers["Accept-Language"].ToLower().Split(',');
                    if (strArray.Length > 0)
                    {
                        foreach (LanguageDescriptor descriptor in section.languageDescriptor)
                        {
                            // Only the first comma-separated entry is used, lowercased, and a code
                            // matches when it starts with that entry; the header "ru,en;q=0.8"
                            // yields "ru", which the code "ru-RU" starts with.
                            if (descriptor.Code.ToLower().StartsWith(strArray[0]))
                            {
                                cultureName = SetLangCookie(response, descriptor);
                                break;
                            }
                        }
                    }
                }
            }

            if (cultureName != "") {
                // Both the formatting culture and the UI resource culture are set, so dates and
                // localized strings agree.
                Thread.CurrentThread.CurrentCulture = new CultureInfo(cultureName);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultureName);
            }
        }

        private static string SetLangCookie(HttpResponse Response, LanguageDescriptor lang)
        {
            string result = lang.Code;
            // An existing response cookie is updated instead of adding a second "lang" entry.
            if (Response.Cookies["lang"] == null)
            {
                Response.Cookies.Add(new HttpCookie("lang", lang.Code));
            }
            else
            {
                Response.Cookies["lang"].Value = lang.Code;
            }
            return result;
        }
    }
}
