/*
 * Queues a practice referral PDF for email to the signed-in student. ProcessRequest loads the
 * study session named by the "sid" query value and checks that its contract belongs to the current
 * user and that it is in progress. SaveDocuments then downloads the report from the report server,
 * writes it to the mailing folder, and stores a message with that file as an attachment in the
 * messaging database. The handler answers with a JSON status. Failures after the file is written
 * are caught and returned as the message; earlier ones escape as exceptions.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.IO;
using System.Net;
using System.Web.Script.Serialization;
using Campus.Learning.Common;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using Campus.Utils.Core.Reports;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.Interfaces.Configurators;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.Utils.Settings;
using Campus.BaseEngine.Utils;
using System.Web.Security;
using Campus.BaseEngine.Interfaces;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.TableLoaders;
using Campus.BaseEngine.DataManage;

namespace Campus.Learning.Practic
{
    /// <summary>
    /// Обработчик запросов скачивания для обеспечения студентов
    /// </summary>
    public class StartPracticHandler : IHttpHandler
    {

        public TController Controller
        {
            // The controller is read from application state under "Controller" on every access, so
            // the handler holds no state of its own.
            get { return (TController)HttpContext.Current.Application["Controller"]; }
        }

        public void ProcessRequest(HttpContext context)
        {
            // The Guid constructor throws if "sid" is missing or badly formatted, before any
            // session lookup.
            var studySession = Controller.Services.GetService<IStudySessionLoader>().GetStudySession(new System.Guid(context.Request.QueryString["sid"]));

            if (studySession == null)
                throw new TracedException("Сессия не найдена.");

            // документ строится по договору сессии и отправляется на адрес пользователя: сессия - только его договора
            var contractLoader = (IStudyContractLoader)Controller.Services.GetService<IDataLoadersManager>()[Controller.dsProgressRegister.StudyContract];
            // A null result for the current user's identity name and the session's contract ID is
            // taken to mean the session belongs to someone else.
            if (contractLoader.GetContractBySSO(context.User.Identity.Name, studySession.StudyContractID) == null)
                throw new TracedException("Сессия относится к другому пользователю.");

            // Only sessions in the InProcess status may produce the referral.
            if (studySession.StudySessionStatus != EStudySessionStatus.InProcess)
                throw new TracedException("Сессия находится не в правильном статусе.");

            IAbstractFactory service = Controller.Services.GetService<IAbstractFactory>();
            // The factory picks the player for this session; the as cast yields null when that
            // player is not a StartPracticPlayer.
            StartPracticPlayer player = service.LoadLearningProductPlayer(studySession) as StartPracticPlayer;

            string errorMessage = null;
            // Exceptions thrown by SaveDocuments before its try block, such as a failed download
            // or file write, leave this method without writing any JSON.
            bool success = SaveDocuments(player, out errorMessage);
            JavaScriptSerializer json = new JavaScriptSerializer();
            context.Response.ContentType = "text/json";
            // Status "0" means the message was queued. "1" means it was not, and the error text is
            // sent in the url field, which is null on success.
            var data = new { status = success ? "0" : "1", url = errorMessage };
            context.Response.Write(json.Serialize(data));
            // Response.End stops the rest of the ASP.NET pipeline for this request.
            HttpContext.Current.Response.End();
        }

        public bool IsReusable
        {
            get
            {
                return true;
            }
        }

        public bool SaveDocuments(StartPracticPlayer player, out string errorMessage)
        {
            errorMessage = null;
            IConfigSettings configSettings = (IConfigSettings)this.Controller.Services.GetService<IConfigSettings>();
            DataBaseSection section = configSettings.GetSection<DataBaseSection>("DataBaseSection");
            // The reports connection must be configured because its connection string is passed to
            // the report server.
            if ((object)section["dbReports"] == null)
                throw new Exception("Не задано соединение dbReports");
            TDataBaseDescriptor dataBaseDescriptor = section["dbReports"];
            bool IsGenerated = false;
            int PracticeSeasonID = -1;
            // The contract ID is stored as text on the session and parsed here, so a non-numeric
            // value throws FormatException.
            var conytractPracticeID = player.GetContractPracticeID(int.Parse(player.StudySession.StudyContractID), player.GetModDiscipId(),
                player.StudySession.LessonID, out IsGenerated, out PracticeSeasonID);
            ReportsQueryStringParameters stringParameters = new ReportsQueryStringParameters()
            {
                _parameters = new Dictionary<string, string>
                {
                    { "ContractPracticeID", conytractPracticeID.ToString() },
                    { "PracticeSeasonID", PracticeSeasonID.ToString() },
                    { "AuthToken", HttpContext.Current.User.Identity.Name }
                },
                IsCacheable = true,
                IsSignable = false,
                ReportFilename = player.GetParam("DirectToPracticDocumentReport"),
                ConnectionString = dataBaseDescriptor.ConnectionString,
                AuthToken = HttpContext.Current.User.Identity.Name
            };
            // The download URL combines the report parameters with the server address from the
            // player's "ReportServerUrl" setting.
            string uriString = HttpHelper.GetReportRedirectDownloadReportUrl(stringParameters, player.GetParam("ReportServerUrl"));
            using (var client = new WebClient())
            {
                // add formsauth param to cokies, to pass webservice
                HttpCookie cookie = HttpContext.Current.Request.Cookies.Get(FormsAuthentication.FormsCookieName);
                // The current request's forms authentication cookie is forwarded so the report
                // server sees the same signed-in user.
                client.Headers.Add(HttpRequestHeader.Cookie, string.Format("{0}={1}", FormsAuthentication.FormsCookieName, cookie.Value));
                // DownloadData blocks until the whole PDF arrives and throws WebException on an
                // HTTP error.
                var bytes = client.DownloadData(uriString);

                var student = player.StudySession.StudyContract.Student;
                // The student's name parts go into XML that is stored with the message.
                var data = new XElement("Data", new XElement("Name", student.Name), new XElement("SecName", student.SecName), new XElement("SurName", student.Surname));
                // A fresh GUID name keeps concurrent requests from overwriting each other's files
                // in the shared mailing folder.
                var fileName = Guid.NewGuid().ToString() + ".pdf";

                string filePath = Path.Combine(player.GetParam("dbMailingPath"), fileName);
                // The PDF must exist on disk before the message row that points to it is created.
                File.WriteAllBytes(filePath, bytes);
                var userId = HttpContext.Current.User.Identity.Name;
                // The recipient address is looked up in the ContingentC User table by identity
                // name. The as cast gives null if the value is not a string.
                var email = Controller.Services.GetService<IDbManager>()["ContingentC"].ExecuteScalar("SELECT Email from [User] (nolock) where UserID = @UserID",
                    new TParamInfo("@UserID", userId)) as string;

                try
                {
                    var LanguageCode = "RU";
                    // The stored procedure runs inside a transaction on dbMessaging, which is
                    // committed after it succeeds.
                    Controller.Services.GetService<IDbManager>()["dbMessaging"].BeginTransaction();
                    var da = Controller.Services.GetService<IDbManager>()["dbMessaging"];
                    da.ExecuteScalar(@"EXEC pr_AddMessageWithAttachment @messageTypeCode, @languageCode, @address, @filePath, @attachmentName, @xmlData ",
                        new TParamInfo("@MessageTypeCode", "StartPractic"),
                        new TParamInfo("@LanguageCode", LanguageCode),
                        new TParamInfo("@Address", email),
                        new TParamInfo("@FilePath", filePath),
                        new TParamInfo("@AttachmentName", "Направление на практику.pdf"),
                        new TParamInfo("@XmlData", data.ToString()));
                    Controller.Services.GetService<IDbManager>()["dbMessaging"].CommitTransaction();
                    return true;
                }
                catch (Exception ex)
                {
                    // A rollback is attempted only if a transaction is open, so it is skipped when
                    // BeginTransaction itself failed.
                    if (Controller.Services.GetService<IDbManager>()["dbMessaging"].InTransaction)
                        Controller.Services.GetService<IDbManager>()["dbMessaging"].RollBackTransaction();

                    errorMessage = ex.Message;
                    return false;
                }

            }


        }
    }
}
