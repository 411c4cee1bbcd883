/*
 * Streams a stored blob back to the client as a raw byte response. The blob is looked up by the
 * "id" and "sessionid" query values through the presenter. The result carries the content, a
 * content type and a file name; when a file name is present, the response is marked as a forced
 * download. Any failure is traced and turned into a 500 response with a short error text.
 */
using System;
using System.Linq;
using System.Web;
using System.IO;
using System.Web.Hosting;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.Learning.Web;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;



    public class getblob : BasePage<GetBlobPresenter>, IGetBlobPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                string id = Request.QueryString["id"];
                // The "sessionid" value must parse as a Guid; a missing or malformed value throws
                // here and ends in the catch block, giving a 500.
                Guid guid = new Guid(Request.QueryString["sessionid"]);
                var data = Presenter.GetBlobData(id, guid);
                if (!string.IsNullOrEmpty(data.ContentType))
                {
                    Response.ContentType = data.ContentType;
                }
                if (!string.IsNullOrEmpty(data.FileName))
                {
                    Response.AppendHeader("Content-Type", "application/force-download");
                    // Android clients and Internet Explorer 7 and 8 get a plain name made of
                    // "document" plus the original extension, so a file named "report.pdf" arrives
                    // as "document.pdf". Every other client gets the RFC 5987 filename* form
                    // carrying the URL-encoded UTF-8 name.
                    if (Request.Headers["User-Agent"] != null && (Request.Headers["User-Agent"].ToLower().Contains("android") || Request.Headers["User-Agent"].ToLower().Contains("msie 8.0") || Request.Headers["User-Agent"].ToLower().Contains("msie 7.0")))
                    {
                        Response.AppendHeader("Content-Disposition", "attachment; filename=document" + System.IO.Path.GetExtension(data.FileName));
                    }
                    else
                    {
                        Response.AppendHeader("Content-Disposition", "attachment; filename*=UTF-8''" + HttpUtility.UrlEncode(data.FileName));
                    }
                }
                if (data != null)
                {
                    Response.BinaryWrite(data.Content);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
                // Clear drops any headers or bytes already buffered, so the error text is not
                // appended to a partial file.
                Response.Clear();
                Response.StatusCode = 500;
                Response.Write("Ошибка при получении файла.");
            }
        }        
        #region IPage Members

        /// <summary>
        /// Writes the message straight into the response body, since this page has no master-page
        /// error area.
        /// </summary>
        public override void AddErrorMessage(string Message)
        {
            Response.Write(Message);
        }

        #endregion
    }
