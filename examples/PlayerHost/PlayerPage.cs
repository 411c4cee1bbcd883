using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using Campus.Catalog.Converter.Common.Data;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.TableLoaders;
using Campus.Learning.UniversalPlayer.CustomPlayers.EE;
using Campus.Learning.Web.Controls;

namespace PlayerHost
{
    /// <summary>
    /// Страница занятия (Default.aspx, а также LearningProduct.aspx и LearningResult.aspx, на которые ссылаются плееры):
    /// ?PersonalLessonID=&amp;TPID=[&amp;psessionID=] - новая сессия занятия; ?sessionID= - плеер сессии (фабрика
    /// серверной редакции) и его элемент из LearningProductPlayerControls, у завершенной сессии - результат
    /// (SessionResultRenderer); без параметров - занятия и сессии договора.
    /// </summary>
    public class PlayerPage : Page
    {
        protected PlaceHolder Content;
        private TController controller;
        private ILearningProductPlayer player;

        protected void Page_Load(object sender, EventArgs e)
        {
            controller = (TController)Application["Controller"];
            string contract = (string)Session["CurrentStudyContract"];
            if (contract == null)
            {
                Response.Redirect("Login.aspx?ReturnUrl=" + HttpUtility.UrlEncode(Request.RawUrl));
                return;
            }
            try
            {
                if (Request.QueryString["PersonalLessonID"] != null)
                    NewSession(int.Parse(Request.QueryString["PersonalLessonID"]), int.Parse(Request.QueryString["TPID"]), Request.QueryString["psessionID"]);
                else if (Request.QueryString["sessionID"] != null)
                    ShowSession(new Guid(Request.QueryString["sessionID"]));
                else
                    ShowLessons(contract);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                Content.Controls.Add(new Label { CssClass = "error", Text = HttpUtility.HtmlEncode(TExceptionTextBuilder.GetExceptionText(ex)) + "<!-- " + HttpUtility.HtmlEncode(ex.ToString()) + " -->" });
            }
        }

        /// <summary>Новая сессия занятия, как ее создает страница прохождения веб-оболочки (LearningProductPresenter).</summary>
        private void NewSession(int personalLessonID, int tpid, string parent)
        {
            var result = new NorlavexBELRONOResult();
            result.dsProgressRegister = controller.dsProgressRegister;
            var loaders = controller.Services.GetService<IDataLoadersManager>();
            result.TrainingProductLoader = (TTrainingProductLoader)loaders[controller.dsProgressRegister.TrainingProduct];
            result.PersonalLessonLoader = (IPersonalLessonLoader)loaders[controller.dsProgressRegister.PersonalLesson];
            result.StudySessionLoader = controller.Services.GetService<IStudySessionLoader>();
            var lesson = (IPersonalLesson)result.PersonalLessonLoader.GetItem<DataRow>(personalLessonID);
            if (lesson.StudyContractID != (string)Session["CurrentStudyContract"])
                throw new TracedException("Занятие {0} не найдено.", personalLessonID);
            var session = result.StudySession.NewStudySessionRow();
            session.StudySessionID = Guid.NewGuid();
            session.StudyContractID = lesson.StudyContractID;
            session.TPID = tpid;
            session.LessonID = lesson.LessonID;
            session.LessonSubKindID = lesson.LessonSubkindID;
            session.StartTime = DateTime.Now;
            session.MarkSourceID = 4;
            result.StudySession.AddStudySessionRow(session);
            result.StudySessionLoader.SaveSession(session);
            if (parent != null)
                result.StudySessionLoader.SaveDoublePlayerMap(new Guid(parent), session.StudySessionID);
            Response.Redirect("Default.aspx?sessionID=" + session.StudySessionID);
        }

        /// <summary>
        /// Плеер сессии: создается и запускается при первом открытии (с распакованным продуктом занятия) и живет в
        /// ASP.NET-сессии учащегося, пока занятие не завершено; элемент плеера создается на каждый запрос.
        /// </summary>
        private void ShowSession(Guid id)
        {
            var loader = controller.Services.GetService<IStudySessionLoader>();
            string key = "player:" + id;
            player = Session[key] as ILearningProductPlayer;
            if (player == null)
            {
                IStudySession session = loader.GetStudySession(id);
                if (session == null || session.StudyContractID != (string)Session["CurrentStudyContract"])
                    throw new TracedException("Сессия {0} не найдена.", id);
                if (session.StudySessionStatus == EStudySessionStatus.Finished && loader.GetChildStudySessions(id).Length == 0)
                {
                    ShowResult(session);
                    return;
                }
                player = controller.Services.GetService<IAbstractFactory>().LoadLearningProductPlayer(session);
                // экзамен: служба асессирования, куда его элемент отправит учащегося за оценкой (GlobalSettings ExamAsessingUrl)
                if (player is ExamWorkPlayer)
                    ((ExamWorkPlayer)player).SelfRecordRedirectUrl = string.Format(controller.Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "ExamAsessingUrl"),
                        session.StudySessionID, session.PersonalLesson.TPLessonID);
                var product = (ITrainingProduct)controller.Services.GetService<IDataLoadersManager>()[controller.dsProgressRegister.TrainingProduct].GetItem<DataRow>(session.TPID);
                controller.Services.GetService<TInternalProductLoader>().LoadProduct(session.PersonalLesson, product);
                player.Start();
                loader.SaveSession(session);
                Session[key] = player;
            }
            Hashtable controls = controller.Services.GetService<IConfigSettings>().GetSectionValues("LearningProductPlayerControls");
            IStudySession s = player.StudySession;
            string type = new[] { s.PersonalLesson.LessonSubkindID + "," + s.TrainingProduct.TPKindID, s.PersonalLesson.LessonSubkindID.ToString(), "0" }
                .Select(k => (string)controls[k]).FirstOrDefault(t => t != null);
            if (type == null)
                throw new TracedException("Элемент плеера для подвида занятия {0} не задан (LearningProductPlayerControls).", s.PersonalLesson.LessonSubkindID);
            var control = (ILearningProductControl)Activator.CreateInstance(TTypeLoader.LoadType(type), controller);
            Content.Controls.Add((Control)control);
            player.OnLearningFinished += Finished;
            control.player = player;
        }

        protected override void OnUnload(EventArgs e)
        {
            if (player != null)
                player.OnLearningFinished -= Finished;
            base.OnUnload(e);
        }

        /// <summary>Занятие завершено: сессия с оценкой сохраняется (LearningProductPresenter), страница показывает результат.</summary>
        private void Finished(object sender, FinishSessionArgs e)
        {
            IStudySession session = player.StudySession;
            if (session.StudySessionStatus != EStudySessionStatus.Finished)
                session.Finish();
            if (session.IsProcCompleteNull())
                session.ProcComplete = 0;
            session.EndTime = DateTime.Now;
            session.MarkKind = controller.Services.GetService<Campus.Learning.Common.Evaluators.IMarkEvaluator>().GetMarkKind(session);
            controller.Services.GetService<IStudySessionLoader>().SaveSession(session);
            session.ClearData();
            controller.Services.GetService<IAbstractFactory>().ClearPlayer(session);
            Session.Remove("player:" + session.StudySessionID);
            if (e == null || !e.SkipRedirect)
                Response.Redirect("Default.aspx?sessionID=" + session.StudySessionID);
        }

        /// <summary>Результат завершенной сессии: оценка и описание отрисовщика вида продукта (как ucSessionResult).</summary>
        private void ShowResult(IStudySession session)
        {
            ISessionResultRenderer renderer = controller.Services.GetService<IAbstractFactory>().GetSessionResultRenderer(session);
            string mark = renderer == null ? null : renderer.GetMarkText(session);
            Content.Controls.Add(new Literal
            {
                Text = "<h2>Результат занятия</h2><p>" + session.GetProductDescription() + "</p><p>Оценка: " +
                    (string.IsNullOrEmpty(mark) ? session.GetMarkKindName() + " (" + session.ProcComplete + "%)" : mark) + "</p>" +
                    (renderer == null ? "" : "<div>" + renderer.GetResultDescription(session) + "</div>") + "<p><a href='Default.aspx'>Занятия</a></p>"
            });
        }

        /// <summary>Занятия договора (с продуктом) и его сессии.</summary>
        private void ShowLessons(string contract)
        {
            var html = new System.Text.StringBuilder("<h2>Занятия</h2><ul>");
            DataTable lessons = controller.Services.GetService<IDbManager>()["dbProgressRegister"].ExecuteTable(
                "select pl.PersonalLessonID, tl.TPID, ls.FName from (PersonalLesson pl inner join TrainingProduct_Lesson tl on tl.PersonalLessonID = pl.PersonalLessonID) " +
                "inner join edu_LessonSubkind ls on ls.LessonSubkindID = pl.LessonSubkindID where pl.StudyContractID = '" + contract.Replace("'", "''") + "' order by pl.PersonalLessonID");
            foreach (DataRow row in lessons.Rows)
                html.AppendFormat("<li><a href='Default.aspx?PersonalLessonID={0}&amp;TPID={1}'>{0}: {2}</a></li>", row["PersonalLessonID"], row["TPID"], HttpUtility.HtmlEncode(row["FName"]));
            html.Append("</ul><h2>Сессии</h2><ul>");
            DataTable sessions = controller.Services.GetService<IDbManager>()["dbBELRONOResult"].ExecuteTable(
                "select StudySessionID, LessonID, StudySessionStatusID, StartTime from StudySession where StudyContractID = '" + contract.Replace("'", "''") + "' order by StartTime");
            foreach (DataRow row in sessions.Rows)
                html.AppendFormat("<li><a href='Default.aspx?sessionID={0}'>{1}, занятие {2}, состояние {3}</a></li>", row["StudySessionID"], row["StartTime"], row["LessonID"], row["StudySessionStatusID"]);
            Content.Controls.Add(new Literal { Text = html.Append("</ul>").ToString() });
        }
    }
}
