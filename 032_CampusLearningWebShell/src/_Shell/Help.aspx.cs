/*
 * Lists downloadable help documents and, when an "id" query value is given, sends that document as
 * a file download. The id is URL-unescaped and passed to the presenter, whose DocModel supplies
 * the file name and bytes. The response is then flushed and further page output suppressed, so
 * only the file reaches the client. Any error shows a generic message in the master page's error
 * area.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Campus.Learning.Web;
using Campus.Learning.Common.Data;



    public class Help : BasePage<HelpPresenter>
    {
        protected Repeater repDocs;

        #region Page
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (Request.QueryString["id"] != null)
                {
                    // Uri.UnescapeDataString turns an escaped id such as "a%20b" into "a b" before
                    // the lookup.
                    DocModel doc = Presenter.GetDocData(Uri.UnescapeDataString(Request.QueryString["id"].ToString()));
                    Response.Clear();
                    Response.AppendHeader("Content-Type", "application/force-download");
                    // Android and IE 7/8 get "document" plus the extension; other clients get the
                    // UTF-8 filename* form. Here Path.GetFileName first strips any directory part
                    // from the stored name.
                    if (Request.Headers["User-Agent"] != null && (Request.Headers["User-Agent"].ToLower().Contains("android") || Request.Headers["User-Agent"].ToLower().Contains("msie 8.0") || Request.Headers["User-Agent"].ToLower().Contains("msie 7.0")))
                    {
                        Response.AppendHeader("Content-Disposition", "attachment; filename=document" + System.IO.Path.GetExtension(doc.FileName));
                    }
                    else
                    {
                        Response.AppendHeader("Content-Disposition", "attachment; filename*=UTF-8''" + HttpUtility.UrlEncode(Path.GetFileName(doc.FileName)));
                    }
                    Response.BinaryWrite(doc.Content);
                    // Flush sends the headers and file bytes now, before the rest of the page
                    // lifecycle runs.
                    Response.Flush();
                    Response.SuppressContent = true; // страница после документа не отдается
                }

                // The captions and document list are still bound after a download, but that output
                // is not sent because content is suppressed.
                Master.Caption = Resources.rsStrings.Help_Caption;
                Master.Description = Resources.rsStrings.Help_Description;
                Master.TopCaption = "";
                repDocs.DataSource = Presenter.GetDocs();
                repDocs.DataBind();
            }
            catch (Exception)
            {
                // Every error, including a failed document lookup, collapses into one generic
                // message; no details are written anywhere.
                Master.ErrorMessage = "Ошибка на странице.";
                return;
            }
        }
        #endregion
        #region IPage Members

        public override void AddErrorMessage(string Message)
        {
            Master.ErrorMessage = Message;
        }

        #endregion

        public BaseDesingPage Master
        {
            get { return (BaseDesingPage)base.Master; }
        }
    }
