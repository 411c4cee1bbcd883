/*
 * Builds the summary page of a learning player: message labels and header, training-product file
 * links, external resource links, an upload area, a footer and buttons, appended to Controls in
 * the order InnerCreateControls calls the builders. For a ReferatRecensePlayer the upload area is
 * a table of DevExpress upload controls driven by uploadRows. It can add a uniqueness-percent
 * editor and a confirmation checkbox, then a self-review criteria form and a save button.
 * btSave_Click validates those uploads, saves the work file, computes a mark and finishes the
 * session. Other players get a plain FileUpload that saves a .doc file from its Load event, plus a
 * finish button. Handlers report failures through lbError, which OnLoad clears on each request.
 * Study-session state slots are shared: slot 1 holds the uploaded work, slot 50 criteria XML,
 * slots 101–105 work ids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.DataAccess;
using Campus.Learning.Web.Controls.LearningProduct;
using Campus.Learning.Common;
using Campus.Catalog.Converter.Scorm.Data;
using System.Data;
using Campus.BaseEngine.Interfaces;
using System.Linq;
using DevExpress.Web.ASPxEditors;
using System.Text;
using Campus.BaseEngine.Utils.Settings;
using System.Net.Security;
using DevExpress.Web.ASPxUploadControl;
using System.Globalization;

namespace Campus.Learning.Summary
{
    /// <summary>
    /// Summary control for a learning player; behaviour branches on whether player is a
    /// ReferatRecensePlayer or another TSummaryPlayer.
    /// </summary>
    public class ccSummaryControl : ccBaseLearningPlayerControl
    {
        /// <summary>
        /// The controller is mandatory because the builders resolve database and config services
        /// through Controller.Services.
        /// </summary>
        public ccSummaryControl(IController Controller)
            : base()
        {
            if (Controller == null)
                throw new ArgumentNullException("Controller");
            this.Controller = Controller;
        }

        public static readonly string WORKID_KEY = "CreativeWorkID";
        /// <summary>
        /// State slots WORKID_START_POSITION to WORKID_START_POSITION + MAX_WORK_COUNT - 1 (101 to
        /// 105) are read as creative work ids by BuildSelfReviewHtml.
        /// </summary>
        public static readonly int WORKID_START_POSITION = 101;
        public static readonly int MAX_WORK_COUNT = 5;

        /// <summary>
        /// Per-session key for the HTTP session entry that holds the work id array, e.g. WORKID_KEY
        /// followed by the session Guid's default string form.
        /// </summary>
        public static string GetWorkIdKey(Guid studySessionId)
        {
            return string.Format("{0}{1}", WORKID_KEY, studySessionId);
        }


        /// <summary>
        /// Created only for players that are not ReferatRecensePlayer; null otherwise.
        /// </summary>
        FileUpload upload;
        protected System.Web.UI.WebControls.Label lbError;
        protected System.Web.UI.WebControls.Label lbMessage;
        /// <summary>
        /// Stays null unless BuildUploadControls ran with antiplagiarism confirmation, which
        /// btSave_Click checks before reading it.
        /// </summary>
        private ASPxSpinEdit uniquePercent;
        private ASPxCheckBox confirmationCheckBox;

        /// <summary>
        /// Filled by BuildUploadControls in uploadRows order; each control's ID equals its row's
        /// HtmlID, which btSave_Click uses to find the row again.
        /// </summary>
        private List<ASPxUploadControl> uploads = new List<ASPxUploadControl>();
        /// <summary>
        /// Describes one upload row of the submission table: label, control id, hint text, allowed
        /// extensions and flags.
        /// </summary>
        internal class CreativeWorkUploadRow
        {
            public CreativeWorkUploadRow()
            {
                // Empty arrays keep the id lists non-null for rows created with an object
                // initializer that omits them.
                VisibleVUZID = new int[0];
                RequiredVUZID = new int[0];
            }
            public string Name { get; set; }
            public string HtmlID { get; set; }
            public string Comment { get; set; }
            public string AllowedExtensions { get; set; }
            public string StorageFolderName { get; set; }
            public bool SaveInStorage { get; set; }
            public bool IsAntiplagiatConfirmation { get; set; }
            public bool IsRequired { get; set; }
            public bool ConvertWordToPdf { get; set; }
            public int[] VisibleVUZID { get; set; }
            public int[] RequiredVUZID { get; set; }
        }
        /// <summary>
        /// The first row is the work file, matched in btSave_Click by its literal HtmlID
        /// "creativeWorkUpload"; the second is the check screenshot, flagged
        /// IsAntiplagiatConfirmation so it is skipped when the player needs no confirmation.
        /// </summary>
        private List<CreativeWorkUploadRow> uploadRows = new List<CreativeWorkUploadRow>
        {
            new CreativeWorkUploadRow{Name = "Файл работы",HtmlID = "creativeWorkUpload",Comment = "файл реферат-рецензии в формате MS Word",StorageFolderName = "",AllowedExtensions=".doc,.docx",SaveInStorage = true,IsRequired=true},
            new CreativeWorkUploadRow{Name = "Скриншот проверки www.antiplagiat.ru",HtmlID = "antiplagiatScreenshotUpload",Comment = "файл-скриншот с результатом самопроверки в системе антиплагиат (https://www.antiplagiat.ru/) в формате JPEG (jpg)",AllowedExtensions=".jpg,.jpeg",StorageFolderName = "Скриншот проверки антиплагиат",IsAntiplagiatConfirmation = true,SaveInStorage = true,IsRequired = true}
        };

        /// <summary>
        /// Labels are cleared before base.OnLoad, so Load and postback handlers later in this
        /// request write onto empty text; btSave_Click and finishButton_Click then treat a
        /// non-empty lbError as a failure from this request.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            this.lbError.Text = "";
            this.lbMessage.Text = "";

            base.OnLoad(e);
        }

        /// <summary>
        /// The call order is the visual order of the page: labels and header first, buttons last.
        /// </summary>
        protected override void InnerCreateControls()
        {
            this.BuildHeader();
            this.BuildTrainingProductLinks();
            this.BuildResourcesLinks();
            this.BuildUpLoadDownLoadControl();
            this.BuildFooter();
            this.BuildControls();
            base.CreateChildControls();
        }

        /// <summary>
        /// Adds a link to the review template served by getblob.aspx, keyed by the current study
        /// session id.
        /// </summary>
        private void AddDownLoadTemplateLink_ReferatRecense()
        {
            Controls.Add(new LiteralControl("&nbsp;&nbsp;"));
            Controls.Add(new HyperLink()
            {
                Text = "Скачать шаблон для составления реферат-рецензии",
                NavigateUrl = "getblob.aspx?id=template_rr&sessionid=" + player.StudySession.StudySessionID
            });
            Controls.Add(new LiteralControl("<br/>"));
        }

        /// <summary>
        /// Chooses between the ReferatRecense upload table and the plain FileUpload, then offers a
        /// download link for an already stored work.
        /// </summary>
        private void BuildUpLoadDownLoadControl()
        {
            if (player is ReferatRecensePlayer)
            {
                this.Controls.Add(new LiteralControl(rsStrings.UploadHeader_ReferatRecense));
                this.Controls.Add(new LiteralControl("<ul><li>" + rsStrings.UploadText_ReferatRecense));

                AddDownLoadTemplateLink_ReferatRecense();

                // Whether the screenshot row, percent editor and checkbox appear depends on the
                // player's NeedAntiplagiantConfirmation.
                BuildUploadControls((player as ReferatRecensePlayer).NeedAntiplagiantConfirmation);
            }
            else
            {
                this.Controls.Add(new LiteralControl(rsStrings.UploadHeader));
                this.Controls.Add(new LiteralControl("<ul><li>" + rsStrings.UploadText));
                this.upload = new FileUpload();
                // The FileUpload saves its file from its own Load event, so a postback from any
                // button is enough to store it.
                this.upload.Load += new EventHandler(upload_Load);
                this.Controls.Add(this.upload);
            }
            // Slot 1 non-empty means a work file is already stored; only then is the download
            // item, formatted with the session id, appended.
            if (this.player.StudySession.GetState(1) != null && this.player.StudySession.GetState(1).Length > 0)
            {
                this.Controls.Add(new LiteralControl("</li><li>" + string.Format(rsStrings.DownLoadText, this.player.StudySession.StudySessionID) + "</li></ul>"));
            }
        }

        /// <summary>
        /// Builds the submission panel. Once the session is WaitingCheck it shows only a notice, so
        /// uploads stays empty and no save button exists.
        /// </summary>
        private void BuildUploadControls(bool withAntiplagiatConfirmation)
        {
            Panel p = new Panel();
            
            if (player.StudySession.StudySessionStatus == EStudySessionStatus.WaitingCheck)
            {
                p.Enabled = false;                
                p.Controls.Add(new LiteralControl("<hr/>"));
                p.Controls.Add(new LiteralControl("<h2>Работа находится на проверке</h2>"));
                
                this.Controls.Add(p);
                return;
            }

            p.Controls.Add(new LiteralControl("<table style=\"padding-top:15px;\">"));
            for (int i = 0; i < uploadRows.Count; i++)
            {
                CreativeWorkUploadRow row = uploadRows[i];
                
                // The screenshot row is left out entirely when no confirmation is needed, so it
                // never reaches uploads.
                if (!withAntiplagiatConfirmation && row.IsAntiplagiatConfirmation)
                    continue;

                // Placeholder order is name {0}, name-cell class {1}, upload-cell class {2},
                // mark-cell class {3}, required mark {4}; only the first row (i == 0) gets the
                // column classes.
                p.Controls.Add(new LiteralControl(
                    string.Format("<tr> <td{1}>{0}</td> <td{3}>{4}</td> <td{2}>",
                    row.Name,
                    i == 0 ? @" class='creativeWorkNameColumn' " : "",
                    i == 0 ? @" class='creativeWorkUploadColumn' " : "",
                    i == 0 ? @" class='creativeWorkReqMarkColumn' " : "",
                    "*")));
                // ID and ClientInstanceName both equal HtmlID, so server lookup and client script
                // use the same name.
                var c = new ASPxUploadControl()
                {
                    CssClass = "uploadControl",
                    ID = row.HtmlID,
                };
                c.BrowseButton.Text = "Выбрать";
                if (!string.IsNullOrEmpty(row.AllowedExtensions))
                {
                    // ".doc,.docx" splits into ".doc" and ".docx", the dotted form the upload
                    // control's validation expects.
                    c.ValidationSettings.AllowedFileExtensions = row.AllowedExtensions.Split(',');
                    c.ValidationSettings.NotAllowedFileExtensionErrorText = "Файл с таким расширением не разрешен к загрузке";
                }
                c.ClientInstanceName = row.HtmlID;
                p.Controls.Add(c);
                p.Controls.Add(new LiteralControl(string.Format("</td> <td{1}>{0}</td>", row.Comment, i == 0 ? " class='creativeWorkCommentColumn' " : "")));
                p.Controls.Add(new LiteralControl("</tr>"));

                uploads.Add(c);
            }
            // Adds the percent editor, the confirmation checkbox and the help button only when
            // confirmation is required.
            if (withAntiplagiatConfirmation)
            {
                p.Controls.Add(new LiteralControl(
                    string.Format("<tr> <td{1}>{0}</td> <td{3}>{4}</td> <td{2}>",
                    "Процент уникальности работы",
                    "",
                    "",
                    "",
                    "*")));
                // The percent entered here is compared in btSave_Click with the player's
                // originality threshold; it is limited to 0–100 with two decimals.
                uniquePercent = new ASPxSpinEdit
                {
                    CssClass = "uniquePercent",
                    ID = "uniquePercent",
                    MinValue = 0,
                    MaxValue = 100,
                    DecimalPlaces = 2,
                    Increment = 1
                };
                uniquePercent.ClientInstanceName = "uniquePercent";
                p.Controls.Add(uniquePercent);
                p.Controls.Add(new LiteralControl(string.Format("</td> <td{1}>{0}</td>", "процент уникальности работы в системе антиплагиат https://www.antiplagiat.ru/,<br>числовое значение", "")));
                p.Controls.Add(new LiteralControl("</tr>"));
                p.Controls.Add(new LiteralControl(
                    "<tr> <td colspan=\"3\" style=\"padding:10px 0;\">"));
                // EnableClientSideAPI lets client script read the checkbox through its
                // ClientInstanceName "antiplagiatConfirmation".
                this.confirmationCheckBox = new ASPxCheckBox { Text = "Подтверждаю отсутствие в моей работе неправомерных заимствований", ID = "antiplagiatConfirmation", ClientInstanceName = "antiplagiatConfirmation", EnableClientSideAPI = true };
                p.Controls.Add(confirmationCheckBox);
                p.Controls.Add(new LiteralControl("</td><td><span id=\"confirmRequired\"></span>"));
                // The help button URL comes from the APHelpUrl item of the GlobalSettings config
                // section.
                var settings = Controller.Services.GetService<IConfigSettings>();
                string helpUrl = settings.GetStringItem("GlobalSettings", "APHelpUrl");
                string buttonHtml = string.Format(@"<input type=""button"" style=""width:250px;padding:3px;white-space: normal;"" onclick=""location.href='{0}';"" value=""Как изменить формат файла на .txt для загрузки на www.antiplagiat.ru"" />", helpUrl);
                p.Controls.Add(new LiteralControl(buttonHtml));
                p.Controls.Add(new LiteralControl(@"</td></tr>"));
                p.Controls.Add(new LiteralControl("</tr>"));
            }
            p.Controls.Add(new LiteralControl("</table>"));
            // The self-review form goes inside the same panel, below the upload table.
            BuildSelfReviewHtml(p);
            p.Controls.Add(new LiteralControl("<hr/>"));
            this.Controls.Add(p);

            // The button is appended to the panel after the panel is already in Controls; it still
            // renders at the end of the panel.
            var saveButton = new ASPxButton { CssClass="btn saveButton", ID = "btSave" };
            saveButton.Text = "Отправить работу на проверку";
            saveButton.Click += btSave_Click;
            p.Controls.Add(saveButton);
            // Replace is used instead of string.Format because the braces of the JavaScript
            // function body would be read as format items; the flag tells the client handler
            // whether confirmation fields exist.
            saveButton.ClientSideEvents.Click = @" function(s,e) { ClickUploadReferatRecense(s,e,{0}); } ".Replace("{0}", withAntiplagiatConfirmation ? "1" : "0");
        }
        /// <summary>
        /// Validates all submitted files and fields, collecting every message before throwing once,
        /// then saves the work file, computes the mark and finishes the session; any exception ends
        /// up in lbError.
        /// </summary>
        void btSave_Click(object sender, EventArgs e)
        {
            try
            {
                var rows = uploadRows;
                #region validations
                var messages = new List<string>();

                // percent is null when the editor was not created or left empty; otherwise the
                // editor value is reparsed as decimal.
                decimal? percent = uniquePercent == null || uniquePercent.Value == null ? (decimal?)null : decimal.Parse(uniquePercent.Value.ToString());
                decimal? originalityPercent = null;

                // The threshold is read only when confirmation is required; it can still come back
                // null.
                if ((player as ReferatRecensePlayer).NeedAntiplagiantConfirmation)
                    originalityPercent = (player as ReferatRecensePlayer).GetOriginalityPercent();

                // Default mark 10; it drops to 2 when the entered percent is below the threshold,
                // e.g. threshold 70 and entered 65.5 gives 2.
                int mark = 10;

                if ((player as ReferatRecensePlayer).NeedAntiplagiantConfirmation && !originalityPercent.HasValue)
                    messages.Add("Не определенно пороговое значение процента уникальности для данного вида учебных продуктов.");
                if ((player as ReferatRecensePlayer).NeedAntiplagiantConfirmation && !percent.HasValue)
                    messages.Add("Необходимо указать процент уникальности работы в системе антиплагиат (https://www.antiplagiat.ru/).");

                foreach (var fileUpload in uploads)
                {
                    // Rows are found by matching the control ID to HtmlID.
                    var r = rows.Find(x => x.HtmlID == fileUpload.ID);

                    if (!(player as ReferatRecensePlayer).NeedAntiplagiantConfirmation && r.IsAntiplagiatConfirmation)
                        continue;

                    #region validate required upload files
                    if (r.IsRequired)
                    {
                        if (fileUpload.FileBytes == null || fileUpload.FileBytes.Length == 0)
                            messages.Add(string.Format("Необходимо загрузить файл '{0}'.", r.Name));
                    }
                    #endregion


                    #region validate upload file extension
                    if (!string.IsNullOrEmpty(r.AllowedExtensions)
                        && !string.IsNullOrEmpty(fileUpload.FileName))
                    {
                        // Takes the text after the last dot in lower case: "Work.Final.DOCX" gives
                        // "docx", allowed ".doc,.docx" becomes {"doc","docx"}, so it passes; a
                        // name without a dot yields "" and fails.
                        var parts = fileUpload.FileName.ToLowerInvariant().Split('.');
                        var ext = parts.Length > 1 ? parts[parts.Length - 1] : "";
                        var allowedExts = new List<string>(r.AllowedExtensions.Replace(".", "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                        if (!allowedExts.Contains(ext))
                        {
                            messages.Add(string.Format("Расширение файла '{0}' не относится к разрешенным к загрузке.", r.Name));
                        }
                    }
                    #endregion
                }

                #endregion
                // All messages are joined with <br/> into one exception so the user sees every
                // problem at once in lbError.
                if (messages.Count != 0)
                    throw new Exception(string.Join("<br/>", messages.ToArray()));

                #region save uploads
                // First pass picks up the screenshot bytes; it must run before the save pass
                // because ProcessDocument_disableNorm receives them.
                byte[] antiplagiatImgData = null;
                for (int i = 0; i < uploads.Count; i++)
                {
                    var fileUpload = uploads[i];
                    var r = rows.Find(x => x.HtmlID == fileUpload.ID);

                    if (!(player as ReferatRecensePlayer).NeedAntiplagiantConfirmation && r.IsAntiplagiatConfirmation)
                        continue;

                    if (fileUpload.FileBytes != null && fileUpload.FileBytes.Length > 0 && r.IsAntiplagiatConfirmation)
                    {
                        antiplagiatImgData = fileUpload.FileBytes;
                    }
                }
                //и сохраняем файл работы
                for (int i = 0; i < uploads.Count; i++)
                {
                    var fileUpload = uploads[i];
                    var r = rows.Find(x => x.HtmlID == fileUpload.ID);

                    if (!(player as ReferatRecensePlayer).NeedAntiplagiantConfirmation && r.IsAntiplagiatConfirmation)
                        continue;

                    // Only the work-file row triggers saving and finishing; the screenshot is
                    // passed along, not saved here.
                    if (r.HtmlID == "creativeWorkUpload")
                    {
                        // ReferatRecensePlayer receives the file name too; other players get only
                        // the bytes.
                        if (player is ReferatRecensePlayer)
                            (player as TSummaryPlayer).SaveDoc(fileUpload.FileBytes, fileUpload.FileName);
                        else
                            (player as TSummaryPlayer).SaveDoc(fileUpload.FileBytes);

                        // Finishing is skipped if an error was already written to lbError in this
                        // request.
                        if (string.IsNullOrEmpty(lbError.Text))
                        {
                            if (player is ReferatRecensePlayer)
                            {
                                // Slot 1 is checked again after SaveDoc, so an unsaved work stops
                                // the finish with an error.
                                if (player.StudySession.GetState(1) == null || player.StudySession.GetState(1).Length == 0)
                                    throw new Exception("Для завершения занятия необходимо загрузить файл работы.");
                                byte[] data;
                                byte[] criteriaData;
                                string xml;
                                data = player.StudySession.GetState(1);
                                criteriaData = player.StudySession.GetState(50);
                                // Criteria XML in slot 50 is decoded as UTF-8; an absent or empty
                                // slot gives an empty string.
                                xml = criteriaData != null && criteriaData.Length > 0 ? Encoding.UTF8.GetString(player.StudySession.GetState(50)) : "";
                                if ((player as ReferatRecensePlayer).NeedAntiplagiantConfirmation)
                                {
                                    // Applied only with confirmation; validation above already
                                    // requires both percent and threshold then.
                                    if (percent < originalityPercent)
                                        mark = 2;
                                }
                                (player as ReferatRecensePlayer).ProcessDocument_disableNorm(data, xml, mark, percent, antiplagiatImgData);
                            }
                            (player as TSummaryPlayer).Finish();
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The success message is cleared so only the error text from TExceptionTextBuilder
                // is shown.
                this.lbMessage.Text = "";
                this.lbError.Text = "<br/><br/>" + TExceptionTextBuilder.GetExceptionText(ex);
            }
        }

        /// <summary>
        /// Runs on every request through the FileUpload's Load event but acts only when a file was
        /// posted.
        /// </summary>
        void upload_Load(object sender, EventArgs e)
        {
            try
            {
                if (this.upload.HasFile)
                {
                    // Path.GetExtension of "a.docx" is ".docx", which also starts with ".doc", so
                    // both extensions pass.
                    if (!Path.GetExtension(this.upload.FileName).StartsWith(".doc"))
                        throw new Exception("Разрешена загрузка только файлов в формате doc.");
                    if (player is ReferatRecensePlayer)
                        (player as TSummaryPlayer).SaveDoc(this.upload.FileBytes, this.upload.FileName);
                    else
                        (player as TSummaryPlayer).SaveDoc(this.upload.FileBytes);
                    this.lbMessage.Text = rsStrings.FileSaved;
                }
            }
            catch (Exception ex)
            {
                // Unlike the click handlers, only the exception message is shown, with no prefix
                // line breaks.
                this.lbError.Text = ex.Message;
            }
        }

        /// <summary>
        /// Buttons for players that are not ReferatRecensePlayer; the save button has no Click
        /// handler because its postback alone lets upload_Load store the file.
        /// </summary>
        private void BuildControls()
        {
            if (!(player is ReferatRecensePlayer))
            {
                System.Web.UI.WebControls.Button b = new System.Web.UI.WebControls.Button();
                b.Text = rsStrings.SaveText;
                b.ToolTip = rsStrings.SaveTooltip;
                Button btFinish = new Button();
                btFinish.Text = rsStrings.FinishText;
                btFinish.Click += new EventHandler(finishButton_Click);
                Controls.Add(b);
                Controls.Add(btFinish);
            }
        }

        /// <summary>
        /// Load events run before postback click events, so an error from upload_Load in the same
        /// request leaves lbError non-empty and blocks Finish.
        /// </summary>
        void finishButton_Click(object sender, EventArgs e)
        {
            try
            {
                #region
                if (string.IsNullOrEmpty(lbError.Text))
                {
                    if (player is ReferatRecensePlayer)
                    {
                        if (player.StudySession.GetState(1) == null || player.StudySession.GetState(1).Length == 0)
                            throw new Exception("Для завершения занятия необходимо загрузить файл работы.");
                        byte[] data;
                        byte[] criteriaData;
                        string xml;
                        data = player.StudySession.GetState(1);
                        criteriaData = player.StudySession.GetState(50);
                        xml = criteriaData != null && criteriaData.Length > 0 ? Encoding.UTF8.GetString(player.StudySession.GetState(50)) : "";
                        (player as ReferatRecensePlayer).ProcessDocument_disableNorm(data, xml, 10, null, null);
                    }
                    (player as TSummaryPlayer).Finish();
                }
                #endregion
            }
            catch (Exception ex)
            {
                this.lbMessage.Text = "";
                this.lbError.Text = "<br/><br/>" + TExceptionTextBuilder.GetExceptionText(ex);
            }
        }

        /// <summary>
        /// The footer is shown only for players that are not ReferatRecensePlayer.
        /// </summary>
        private void BuildFooter()
        {
            if (!(player is ReferatRecensePlayer))
                this.Controls.Add(new LiteralControl(rsStrings.footer));
        }

        /// <summary>
        /// Lists the training product's extra files read from dsStorage.xml in the product content
        /// folder, throwing TracedException when that file is missing.
        /// </summary>
        protected virtual void BuildTrainingProductLinks()
        {
            this.Controls.Add(new LiteralControl(rsStrings.TPLinkHeader));

            NorlavexAdditionalFiles ds = new NorlavexAdditionalFiles();
            string dsfile = Path.Combine((string)this.player.StudySession.TrainingProduct.Content, "dsStorage.xml");
            if (!File.Exists(dsfile))
                throw new TracedException("Файл продукта {0} не найден", dsfile);

            // Authors of the product are read from dbCatalog and joined with commas.
            IDataBase db = Controller.Services.GetService<IDbManager>()["dbCatalog"];
            DataTable dt = db.ExecuteTable(string.Format(rsStrings.GetAutorsInfo, this.player.StudySession.TrainingProduct.TPID));
            string Authors = string.Join(",", dt.Select().Select(r => (string)r["Author"]).ToArray());

            ds.ReadXml(dsfile, XmlReadMode.InferSchema);
            int i = 0;
            foreach (NorlavexAdditionalFiles.AdditionalFileRow r in ds.AdditionalFile.Rows)
            {
                // Only the first file (i++ == 0) is labelled with authors and product name, e.g.
                // authors "A,B" and product "X" give "A,B. X"; the others show their file name.
                this.Controls.Add(new LiteralControl(string.Format(rsStrings.TPLink, this.player.StudySession.StudySessionID, r.FileName, i++ == 0 ? string.Format("{0}{1}", string.IsNullOrEmpty(Authors) ? "" : Authors + ". ", this.player.StudySession.TrainingProduct.TPName) : r.FileName)));
            }
            this.Controls.Add(new LiteralControl(rsStrings.TPLinkFooter));
        }

        /// <summary>
        /// Lists valid catalogue resources of the session's product; the header appears only when
        /// rows exist, while the footer is always added.
        /// </summary>
        protected virtual void BuildResourcesLinks()
        {
            IDataBase db = Controller.Services.GetService<IDbManager>()["dbCatalog"];
            DataTable dt = db.ExecuteTable("select * from Resource where IsNotValid = 0 AND TPID = " + this.player.StudySession.TPID);
            if (dt.Rows.Count > 0)
                this.Controls.Add(new LiteralControl(rsStrings.itemsHeadertemplate));
            string href;
            foreach (DataRow r in dt.Rows)
            {
                href = (string)r["UrlLink"];
                if (!href.StartsWith("http"))
                    href = "http://" + href;

                this.Controls.Add(new LiteralControl(string.Format(rsStrings.itemtemplate, href, r["Description"])));
            }
            this.Controls.Add(new LiteralControl(rsStrings.itemsFootertemplate));
        }

        /// <summary>
        /// The message labels are added first so errors and notices render above the page content.
        /// </summary>
        protected virtual void BuildHeader()
        {
            lbError = new Label { CssClass = "ErrorMessage2", Text = "" };
            lbMessage = new Label { CssClass = "Message", Text = "" };
            this.Controls.Add(lbError);
            this.Controls.Add(lbMessage);
            this.Controls.Add(new LiteralControl(rsStrings.header.Replace("{0}", this.player.StudySession.TrainingProduct.TPName)));
        }

        /// <summary>
        /// Adds the stylesheet and self-review scripts only for ReferatRecensePlayer, after
        /// base.OnPreRender.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (player is ReferatRecensePlayer)
            {
                var cssCssUri = new HtmlLink();
                
                cssCssUri.Href = "~/css/ui.dropdownchecklist.themeroller.css";
                cssCssUri.Attributes.Add("rel", "stylesheet");
                cssCssUri.Attributes.Add("type", "text/css");
                this.Page.Header.Controls.Add(cssCssUri);

                #region self-review scripts


                this.Page.Header.Controls.Add(new LiteralControl(rsStrings.SelfMarks));
                // The startup script gets the current study session id substituted for its
                // placeholder.
                this.Page.Header.Controls.Add(new LiteralControl(rsStrings.SelfStartup.Replace("<%SESSION_ID%>", player.StudySession.StudySessionID.ToString())));

                var scriptManager = this.Page.ClientScript;

                // Each registration is guarded by its key so the same block or include is emitted
                // only once per page.
                if (!scriptManager.IsClientScriptBlockRegistered("reviewstyle"))
                    scriptManager.RegisterClientScriptBlock(typeof(Page), "reviewstyle", rsStrings.SelfStyle);

                if (!scriptManager.IsClientScriptIncludeRegistered("validate"))
                    scriptManager.RegisterClientScriptInclude("validate", "scripts/jquery.validate.js");

                if (!scriptManager.IsClientScriptBlockRegistered("maxRequestLength"))
                {
                    System.Configuration.Configuration objConfiguration = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration(Context.Request.ApplicationPath);
                    System.Web.Configuration.SystemWebSectionGroup webSectionGroup = (System.Web.Configuration.SystemWebSectionGroup)objConfiguration.GetSectionGroup("system.web");
                    // MaxRequestLength is in kilobytes; multiplied by 1024 it becomes bytes, e.g.
                    // 4096 gives 4194304 for the client size check.
                    int requestLength = webSectionGroup.HttpRuntime.MaxRequestLength;
                    scriptManager.RegisterClientScriptBlock(typeof(Page), "maxRequestLength", string.Format("var maxRequestLength={0};", requestLength * 1024), true);
                }

                if (!scriptManager.IsClientScriptIncludeRegistered("uploadMaxFileSizeValidation"))
                    scriptManager.RegisterClientScriptInclude("uploadMaxFileSizeValidation", "scripts/uploadMaxFileSizeValidation.js");

                #endregion
            }
        }
        #region
        /// <summary>
        /// Builds the self-review form from string templates: one criteria row per criterion, the
        /// same review table in up to five tabs, plus the work ids kept in session.
        /// </summary>
        private void BuildSelfReviewHtml(Panel div)
        {
            IDataBase db = Controller.Services.GetService<IDbManager>()["dbProgressRegister"];
            IDataBase db1 = Controller.Services.GetService<IDbManager>()["dbReviewing"];
            IDataBase dbProgressRegister = Controller.Services.GetService<IDbManager>()["dbProgressDoc"];

            DataTable ViolationTable = db.ExecuteTable(
                @"select * from cop_DelictType where DelictTypeID <> 21 AND DelictKindID = 1" 
                );
            
            // Criteria come from dbReviewing; each row supplies Name, CodeName and an optional
            // Weight.
            DataTable criteria = db1.ExecuteTable(rsStrings.GetCriteria);
            
            string sr = rsStrings.SelfControl;
            string tempTab = rsStrings.SelfReviewTab;
            string tempRow = rsStrings.SelfCriteriaRow;
            string tempMark = rsStrings.SelfCriteriaMark;
            string options = "";

            // Mark options run 2.0–2.9, 3.0–3.9, 4.0–4.9 and finally 5, 31 in all; the invariant
            // culture keeps a dot as separator, e.g. "3.7".
            for (int j = 2; j < 5; j++)
            {
                for (int i = 0; i < 10; i++)
                {
                    options += string.Format("<option value=\"{0}\">{0}</option>", (j + (decimal)i / 10).ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                if (j == 4)
                {
                    options += string.Format("<option value=\"{0}\">{0}</option>", 5);
                }
            }
            
            string rows = "";
            
            for (int i = 0; i < criteria.Rows.Count; i++)
            {
                DataRow c = criteria.Rows[i];
                // Criteria are numbered from 1 in query order, e.g. "1. Name".
                string name = string.Format("{0}. {1}", i + 1, c["Name"]);
                string key = c["CodeName"].ToString();
                string mark = tempMark.Replace("<%CRITERIA_MARK_OPTIONS%>", options);
                // A criterion without Weight gets neither a mark selector nor a weight value in
                // its row.
                string html = tempRow.Replace("<%CRITERIA_MARK%>", c.IsNull("Weight") ? "" : mark).Replace("<%CRITERIA_WEIGHT%>", c.IsNull("Weight") ? "" : c["Weight"].ToString()).Replace("<%CRITERIA_CODE%>", key).Replace("<%CRITERIA_NAME%>", name);
                rows += html + "\n";
            }
            
            string strReview = tempTab
                .Replace("<%CRITERIA_ROWS%>", rows);

            List<Guid> myWorksIds = new List<Guid>();

            byte[] d;
            // Reads work ids from state slots 101–105 and stops at the first empty slot; each
            // slot's bytes are turned into a Guid.
            for (int position = WORKID_START_POSITION; position < WORKID_START_POSITION + MAX_WORK_COUNT; position++)
            {
                d = player.StudySession.GetState(position);

                if (d.Length == 0)
                    break;

                myWorksIds.Add(new Guid(d));
            }
            
            // Ids are sorted by their string form, the same order the SQL query below uses by
            // casting CreativeWorkID to varchar.
            myWorksIds = myWorksIds.OrderBy(x => x.ToString()).ToList();

            // The array is stored under the per-session key only when at least one id was found.
            if (myWorksIds.Count > 0)
                HttpContext.Current.Session[GetWorkIdKey(player.StudySession.StudySessionID)] = myWorksIds.ToArray();//Guid Serializiable...

            var lessonSubKindId = player.StudySession.LessonSubKindID;
            string strReviewCaption = "Просим Вас произвести оценку собственной работы";

            sr = sr.Replace("<%REVIEW_CAPTION%>", strReviewCaption);

            // With no ids the IN list holds Guid.Empty, so the IN clause is never empty.
            var creativeWorks = myWorksIds.Count <= 0 ? "'" + Guid.Empty.ToString() + "'" : string.Join(",", myWorksIds.Select(x => "'" + x.ToString() + "'").ToArray());
            DataTable creativeWorkNotValidField = dbProgressRegister.ExecuteTable(string.Format(@"select * from vwCreativeWorkParams where CreativeWorkID in ({0}) order by cast(CreativeWorkID as varchar(50)) ", creativeWorks));
            
            // Fills REVIEW_1 to REVIEW_5 with the same review table; each pass sets every
            // TAB_INDEX marker still in sr at that moment to i.
            for (int i = 0; i < MAX_WORK_COUNT; i++)
            {
                sr = sr.Replace("<%REVIEW_" + (i + 1) + "%>", strReview).Replace("<%TAB_INDEX%>", i.ToString());
            }

            sr = sr.Replace("<%SESSION_ID%>", player.StudySession.StudySessionID.ToString());

            // The finished HTML goes into the panel passed in by BuildUploadControls.
            div.Controls.Add(new LiteralControl(sr));
        }
        #endregion
    }
}
