using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Common;
using Campus.Catalog.Converter.Common.Data;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.Evaluators;
using Campus.Learning.Common.LessonEnabledChecker;
using Campus.Learning.Common.TableLoaders;
using Campus.Learning.Special;
using Campus.Learning.Scheduler.Common.Services;
using Xunit;

namespace Campus.Tests
{
    public class LicControllerFixture : IDisposable
    {
        public readonly LicProfile Profile = new LicProfile();
        public readonly ControllerHost Host;

        public LicControllerFixture()
        {
            Host = Profile.StartHost();
        }

        public void Dispose()
        {
            try { AppDomain.Unload(Host.Domain); } catch (AppDomainUnloadedException) { } // домен приложения ASP.NET мог уже выгрузиться
            Profile.Dispose();
        }
    }

    /// <summary>
    /// Общая библиотека обучения (015) на профиле LIC: контроллер, построенный как в Global.asax, и его службы.
    /// </summary>
    [Collection("LIC profile")]
    public class LearningCommonTests : IClassFixture<LicControllerFixture>
    {
        private readonly ControllerHost host;

        public LearningCommonTests(LicControllerFixture fixture)
        {
            host = fixture.Host;
        }

        [Fact]
        public void ControllerInitializesServicesFromEmbeddedLibraries()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                var product = c.dsProgressRegister.TrainingProduct.NewTrainingProductRow();
                product.TPID = 10;
                product.TPCode = "TP10";
                var ftp = c.Services.GetService<TPasswordManager>().GetDescriptor("ftp://files.example");
                return new[]
                {
                    c.Services.GetService<IStudySessionLoader>().GetType().Name,
                    c.Services.GetService<IRowSpecial>().GetType().FullName,
                    c.Services.GetService<IPasswordGenerator>().Generate(product, "internal") == c.Services.GetService<IPasswordGenerator>().Generate(product, "internal") ? "stable" : "unstable",
                    c.Services.GetService<IPasswordGenerator>().Generate(product, "internal") == c.Services.GetService<IPasswordGenerator>().Generate(product, "other") ? "same" : "differs",
                    ftp.Login + "/" + ftp.Password,
                    c.dsProgressRegister.lst_MarkKind.Count + " " + c.dsProgressRegister.edu_Evaluation.Count,
                    c.dsMetaData.Entity.getByAppName("StudySession").GetView("Unfinished", true).ShortName,
                };
            });
            Assert.Equal(new[] { "TStudySessionLoaderLIC", "Campus.Learning.Special.Special", "stable", "differs", "ftpuser/ftppassword", "4 4", "Незавершенные сессии" }, result);
        }

        [Fact]
        public void StudyContractIsFoundByContractNumber()
        {
            string[] result = host.Run(h =>
            {
                var loader = (IStudyContractLoader)h.Controller.Services.GetService<IDataLoadersManager>()[h.Controller.dsProgressRegister.StudyContract];
                IStudyContract[] found = loader.FindStudyContracts(LicProfile.ContractNumber, "", "");
                IStudyContract[] wrongGroup = loader.FindStudyContracts(LicProfile.ContractNumber, "", "Г-2");
                return new[] { found.Length + " " + wrongGroup.Length, found[0].StudyContractID, found[0].FullName, found[0].NameSecName };
            });
            Assert.Equal(new[] { "1 0", LicProfile.StudyContractID, "Иванов Иван Иванович", "Иван Иванович" }, result);
        }

        [Fact]
        public void AttemptPolicyAndDependenciesDecideWhetherALessonMayStart()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                ClearResults(c);
                TKeyManager.Initialize(LicProfile.StudyContractID);
                var checker = c.Services.GetService<ILessonEnabledChecker>();
                checker.Initialize();
                var dependency = c.Services.GetService<ILessonDependencyChecker>();
                var lessons = c.Services.GetService<IDataLoadersManager>()[c.dsProgressRegister.PersonalLesson];
                Func<int, string> check = id =>
                {
                    try
                    {
                        var lesson = lessons.GetItem<NorlavexProgressRegister.PersonalLessonRow>(id);
                        checker.CheckLesson(lesson, LicProfile.StudyContractID, lesson.LessonSubkindID, 10);
                        return "allowed";
                    }
                    catch (ApplicationException)
                    {
                        return "denied";
                    }
                };
                Func<string> enabled = () => string.Join(",", dependency.IsEnabled(LicProfile.StudyContractID, new[] { 1, 2, 3 }).OrderBy(p => p.Key).Select(p => p.Key + ":" + p.Value));
                string before = check(101) + " " + (checker.GetPolitic(LicProfile.StudyContractID, 1, 10) == ELessonProcessPolitic.OnlyOneTry) + " " + enabled();

                IStudySession first = StartSession(c, 101);
                first.ProcComplete = 95;
                first.Finish();
                c.Services.GetService<IStudySessionLoader>().SaveSession(first);
                IStudySession lecture = StartSession(c, 103);
                lecture.Finish();
                c.Services.GetService<IStudySessionLoader>().SaveSession(lecture);
                string after = check(101) + " " + check(103) + " " + (checker.GetPolitic(LicProfile.StudyContractID, 2, 10) == ELessonProcessPolitic.Unlimited) + " " + enabled();
                return new[] { before, after };
            });
            Assert.Equal(new[] { "allowed True 1:True,2:False,3:True", "denied allowed True 1:True,2:True,3:True" }, result);
        }

        [Fact]
        public void MarkIsEvaluatedFromThePercentDone()
        {
            string[] result = host.Run(h =>
            {
                var evaluator = h.Controller.Services.GetService<IMarkEvaluator>();
                IStudySession session = NewSession(h.Controller, 102);
                return new[] { 100, 90, 75, 50, 49, 0 }.Select(p => evaluator.GetMarkKind(session, p).Name)
                    .Concat(new[] { evaluator.GetMinGoodPercent(session).ToString() }).ToArray();
            });
            Assert.Equal(new[] { "отлично", "отлично", "хорошо", "удовлетворительно", "неудовлетворительно", "неудовлетворительно", "50" }, result);
        }

        [Fact]
        public void SessionIsSavedAndReloadedWithItsStates()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                ClearResults(c);
                TKeyManager.Initialize(LicProfile.StudyContractID);
                var loader = c.Services.GetService<IStudySessionLoader>();
                IStudySession session = NewSession(c, 102);
                session.StudySessionStatus = EStudySessionStatus.Started;
                session.SetState(1, new byte[] { 1, 2, 3 });
                session.SetState(2, new byte[] { 9 });
                loader.SaveSession(session);
                string unfinished = string.Join(",", loader.GetUnFinishedForContract(session.StudyContract).Select(s => s.StudySessionID == session.StudySessionID ? "this" : "other"));

                IStudySession reloaded = loader.GetStudySession(session.StudySessionID);
                string states = string.Join(",", reloaded.GetState(1)) + "|" + string.Join(",", reloaded.GetState(2)) + "|" + reloaded.GetState(3).Length;
                reloaded.ProcComplete = 72;
                reloaded.Finish();
                loader.SaveSession(reloaded);
                IStudySession finished = loader.GetFinishedForContract(session.StudyContract).Single(s => s.StudySessionID == session.StudySessionID);
                return new[] { unfinished, states, reloaded.PersonalLesson.PersonalLessonID + " " + reloaded.TrainingProduct.TPCode,
                    (finished.StudySessionStatus == EStudySessionStatus.Finished) + " " + finished.ProcComplete + " " + finished.MarkKindName };
            });
            Assert.Equal(new[] { "this", "1,2,3|9|0", "102 TP10", "True 72 хорошо" }, result);
        }

        [Fact]
        public void SchedulerBuildsStoresAndReportsTheStudyPlan()
        {
            string[] result = host.Run(h =>
            {
                ClearResults(h.Controller);
                IStudySession passed = StartSession(h.Controller, 101);
                passed.ProcComplete = 80;
                passed.Finish();
                h.Controller.Services.GetService<IStudySessionLoader>().SaveSession(passed);

                // контроллер расписания, как его создает Global.asax
                var scheduler = new Campus.Learning.Scheduler.Common.TController(h.Controller.ApplicationBasePath);
                var manager = scheduler.Services.GetService<TScheduleManager>();
                DateTime begin = new DateTime(2026, 1, 5), end = new DateTime(2026, 1, 17);
                List<TSchedule> plan = manager.GetSchedules(LicProfile.StudyContractID, begin, end).OrderBy(p => p.LessonID).ToList();
                bool inWorkTime = plan.All(p => p.StartTime >= begin && p.EndTime <= end && p.StartTime.DayOfWeek != DayOfWeek.Saturday
                    && p.StartTime.DayOfWeek != DayOfWeek.Sunday && p.StartTime.Hour >= 9 && p.EndTime.TimeOfDay <= TimeSpan.FromHours(18));
                manager.StoreSchedules(LicProfile.StudyContractID, plan);

                var stored = manager.GetSchedules(LicProfile.StudyContractID).OrderBy(p => p.LessonID).ToList();
                TReportItem report = scheduler.Services.GetService<TReportManager>().GetReport(LicProfile.StudyContractID).Single();
                return new[]
                {
                    string.Join(",", plan.Select(p => p.LessonID + "/" + p.Duration)) + " " + inWorkTime,
                    string.Join(",", stored.Select(p => p.LessonID + ":" + (p.Finished ? "done" : plan.Single(q => q.LessonID == p.LessonID).StartTime == p.StartTime ? "stored" : "lost"))),
                    report.Code + " " + report.TotalTime + " " + report.RealTime + " " + report.PlanTime
                };
            });
            Assert.Equal(new[] { "2/95,3/50 True", "1:done,2:stored,3:stored", "MATH 5 2 3" }, result);
        }

        /// <summary>
        /// Профиль без результатов: тесты одного класса работают с одной базой.
        /// </summary>
        internal static void ClearResults(TController c)
        {
            IDataBase results = c.Services.GetService<IDbManager>()["dbBELRONOResult"];
            results.ExecuteNonQuery("delete from StudySession");
            results.ExecuteNonQuery("delete from Schedule");
        }

        /// <summary>
        /// Новая сессия занятия, как ее создает страница прохождения (LearningProductPresenter).
        /// </summary>
        internal static IStudySession NewSession(TController c, int personalLessonID)
        {
            var result = new NorlavexBELRONOResult();
            result.dsProgressRegister = c.dsProgressRegister;
            result.TrainingProductLoader = (TTrainingProductLoader)c.Services.GetService<IDataLoadersManager>()[c.dsProgressRegister.TrainingProduct];
            result.PersonalLessonLoader = (IPersonalLessonLoader)c.Services.GetService<IDataLoadersManager>()[c.dsProgressRegister.PersonalLesson];
            result.StudySessionLoader = c.Services.GetService<IStudySessionLoader>();
            var lesson = (NorlavexProgressRegister.PersonalLessonRow)result.PersonalLessonLoader.GetItem<DataRow>(personalLessonID);
            var session = result.StudySession.NewStudySessionRow();
            session.StudySessionID = Guid.NewGuid();
            session.StudyContractID = lesson.StudyContractID;
            session.TPID = 10;
            session.LessonID = lesson.LessonID;
            session.LessonSubKindID = lesson.LessonSubkindID;
            session.StartTime = DateTime.Now;
            session.MarkSourceID = 4;
            result.StudySession.AddStudySessionRow(session);
            return session;
        }

        /// <summary>
        /// Начатая сессия: новая сессия сохраняется и открывается заново по идентификатору, как при переходе на LearningProduct.aspx?sessionID.
        /// </summary>
        internal static IStudySession StartSession(TController c, int personalLessonID)
        {
            TKeyManager.Initialize(LicProfile.StudyContractID);
            IStudySession session = NewSession(c, personalLessonID);
            c.Services.GetService<IStudySessionLoader>().SaveSession(session);
            return c.Services.GetService<IStudySessionLoader>().GetStudySession(session.StudySessionID);
        }
    }
}
