/*
 * An ASP.NET module that, at the start of each request, serves files linked to a study session's
 * resource. It reads tpid and sid from the query string, or from the referrer's query when the
 * referrer is a getres page, and looks up a resource path in the progress register database. A
 * request to summary.aspx with action=getres gets that file once the path is matched against the
 * catalog. A request whose referrer is such a page gets a file of the same name from under the
 * resource's folder. Both branches end the response; other requests pass through.
 */
using System;
using System.IO;
using System.Linq;

using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.DataAccess;

using Microsoft.Win32;

using System.Web;


namespace Campus.Learning.Summary
{
    public class SummaryHttpModule : IHttpModule
    {
        /// <summary>
        /// Read from application state on each access, so an IController must be stored under
        /// "Controller" before any request reaches this module; otherwise the call through
        /// Controller below fails with a null reference.
        /// </summary>
        public IController Controller 
        {
            get { return (IController)HttpContext.Current.Application["Controller"]; }
        }


        /// <summary>
        /// Runs once per HttpApplication instance; Dispose holds nothing to release.
        /// </summary>
        public void Init(HttpApplication context)
        {
            context.BeginRequest += new EventHandler(OnBeginRequest);
        }

        public void Dispose()
        {
        }

        protected void OnBeginRequest(object sender, EventArgs args)
        {
            HttpRequest request = HttpContext.Current.Request;

            string tpid = request.QueryString["tpid"];
            string sid = request.QueryString["sid"];

            // The fallback applies only when both ids are missing. For example, a stylesheet
            // requested with the referrer "...summary.aspx?action=getres&tpid=5&sid=abc" gets tpid
            // 5 and sid abc.
            if (string.IsNullOrEmpty(tpid) && string.IsNullOrEmpty(sid) && request.UrlReferrer != null &&
                request.UrlReferrer.AbsoluteUri.ToLower().Contains(@"action=getres"))
            {
                var referrerQuery = HttpUtility.ParseQueryString(request.UrlReferrer.Query);
                tpid = referrerQuery["tpid"];
                sid = referrerQuery["sid"];
            }

            // The lookup runs only when both ids are present and tpid parses as an int; otherwise
            // filePath stays empty. It also runs for requests that neither branch below handles.
            IDbManager dbManager = Controller.Services.GetService<IDbManager>();
            object objPath = null;
            int tpidValue = 0;

            if (!string.IsNullOrEmpty(tpid) && !string.IsNullOrEmpty(sid) && int.TryParse(tpid, out tpidValue))
            {
                // Starting from the session's own lesson, the query finds a lesson of subkind 127
                // in the same contract and module, then takes the UrlLink of its product's valid
                // catalog resource. Single quotes in sid are doubled so the value stays inside the
                // quoted literal.
                objPath = dbManager["dbProgressRegister"].ExecuteScalar(
                    string.Format(
                    @"
                    select  rtkdb.UrlLink
                    from    dbBELRONOResult.dbo.StudySession ss (nolock)
                            join PersonalLesson pl
                                on pl.StudyContractID = ss.StudyContractID
                                and pl.LessonID = ss.LessonID
                                and pl.TPID = ss.TPID
                            join PersonalLesson pl2
                                on pl2.StudyContractID = pl.StudyContractID
                                and pl2.LessonSubkindID = 127
                                and pl2.ModuleID = pl.ModuleID
                            join dbCatalog.dbo.Resource_TKDB rtkdb (nolock)
                                on rtkdb.TPID = pl2.TPID
                    where    ss.StudySessionID = '{0}'
                            and pl2.TPID = {1}
                            and rtkdb.IsNotValid = 0
                                    ",
                    sid.Replace("'", "''"),
                    tpidValue)
                    );
            }

            // Null and DBNull both become an empty path, which each branch treats as not found.
            string filePath = (objPath == null || objPath == DBNull.Value) ? "" : objPath.ToString();

            // Substring tests on the lowercased URL, so the case and position of action=getres
            // within the query do not matter.
            if (request.Url.AbsoluteUri.ToLower().Contains(@"summary.aspx") &&
                request.Url.AbsoluteUri.ToLower().Contains(@"action=getres"))
            {
                if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(tpid))
                {
                    HttpContext.Current.Response.StatusCode = 404;
                    HttpContext.Current.Response.End();
                    return;
                }


                try
                {
                    // The stored path must equal the catalog's own valid UrlLink for the same
                    // tpid, ignoring case and surrounding spaces; a mismatch gives 403. Any
                    // exception in this block, such as a missing file, gives 404.
                    var dbCatalog = Controller.Services.GetService<IDbManager>()["dbCatalog"];
                    string urlLink = (string) dbCatalog.
                        ExecuteScalar(string.Format("select UrlLink from Resource_TKDB where TPID = {0} and IsNotValid = 0",
                            tpidValue));

                    if (!string.IsNullOrEmpty(urlLink) && filePath.Trim().ToLower() == urlLink.Trim().ToLower())
                    {
                        // The MIME type is read from the HKEY_CLASSES_ROOT key for the extension,
                        // such as ".pdf"; Registry.GetValue returns null when that key is missing.
                        string contentType = Registry.GetValue(@"HKEY_CLASSES_ROOT\" + Path.GetExtension(filePath), "Content Type", null) as string;

                        HttpContext.Current.Response.ContentType = contentType;
                        // The whole file is read into memory before it is written out.
                        HttpContext.Current.Response.BinaryWrite(File.ReadAllBytes(filePath));
                    }
                    else
                    {
                        HttpContext.Current.Response.StatusCode = 403;
                    }
                }
                catch
                {
                    HttpContext.Current.Response.StatusCode = 404;
                }

                HttpContext.Current.Response.End();
            }
            else if (request.UrlReferrer != null &&
                     request.UrlReferrer.AbsoluteUri.ToLower().Contains(@"summary.aspx") &&
                     request.UrlReferrer.AbsoluteUri.ToLower().Contains(@"action=getres"))
            {
                // Handles requests made from a served page, such as images or scripts it links to:
                // without a resource path the answer is 404.
                if (!string.IsNullOrEmpty(filePath))
                {
                    try
                    {
                        // The last segment of the requested path is searched for recursively. For
                        // example, filePath C:\res\doc\index.htm and the request /x/img/logo.png
                        // search C:\res\doc and every subfolder for logo.png. If several folders
                        // hold that name, files[0] is whichever one the file system lists first.
                        var files = Directory.GetFiles(
                                                        Path.GetDirectoryName(filePath),
                                                        Path.GetFileName(request.Url.LocalPath),
                                                        SearchOption.AllDirectories
                                                    ).ToArray();


                        // No match gives 403; an I/O error in the search or read gives 404 through
                        // the catch below.
                        if (files.Length == 0)
                        {
                            HttpContext.Current.Response.StatusCode = 403;
                        }
                        else
                        {
                            string contentType = Registry.GetValue(@"HKEY_CLASSES_ROOT\" + Path.GetExtension(files[0]), "Content Type", null) as string;
                            HttpContext.Current.Response.ContentType = contentType;
                            HttpContext.Current.Response.BinaryWrite(File.ReadAllBytes(files[0]));
                        }
                    }
                    catch
                    {
                        HttpContext.Current.Response.StatusCode = 404;
                    }
                }
                else
                {
                    HttpContext.Current.Response.StatusCode = 404;
                }
                HttpContext.Current.Response.End();
            }


        }
    }
}
