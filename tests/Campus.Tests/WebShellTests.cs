using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using System.Text.RegularExpressions;
using Xunit;

namespace Campus.Tests
{
    /// <summary>
    /// Страницы веб-оболочки (032) с их презентерами на сайте, запущенном как его запускает стартер, на профиле LIC.
    /// </summary>
    public class WebShellTests : IClassFixture<SiteHost>
    {
        private readonly SiteHost site;

        public WebShellTests(SiteHost site)
        {
            this.site = site;
        }

        private Browser LoggedIn()
        {
            return new Browser(site).Login(LicProfile.ContractNumber);
        }

        [Fact]
        public void LoginByContractNumberOpensStudentPage()
        {
            var browser = LoggedIn();
            Assert.EndsWith("/Default.aspx", browser.Url);
            Assert.Contains("Иванов Иван Иванович", browser.Text);
            Assert.Contains("Номер договора: " + LicProfile.ContractNumber, browser.Text);
        }

        [Fact]
        public void LoginWithUnknownContractShowsErrorAndStaysOnLoginPage()
        {
            var browser = new Browser(site).Login("K-404");
            Assert.Contains("/Login.aspx", browser.Url);
            Assert.Contains("Не удалось войти в систему", browser.Text);
            Assert.Contains("K-404", browser.Text);
            Assert.Contains("/Login.aspx", browser.Get("Default.aspx").Url);
        }

        [Fact]
        public void LoginWithSeveralContractsAsksSurnameAndGroupThenOffersChoice()
        {
            // профиль K-2002: два договора с этим номером у двух студентов с одной фамилией и группой
            string profile = Path.Combine(site.Profile.AppData, "SYDALOR", "LIC", "K-2002");
            Directory.CreateDirectory(profile);
            foreach (string db in new[] { "dbProgressRegister.mdb", "dbBELRONOResult.mdb" })
                File.Copy(Path.Combine(site.Profile.AppData, "SYDALOR", "LIC", LicProfile.ContractNumber, db), Path.Combine(profile, db));
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(profile, "dbProgressRegister.mdb")))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "insert into Student values ('S2', 'Иванов', 'Петр', 'Иванович', '1991-01-01 00:00:00', null, null, null);" +
                    "insert into StudyContract values ('2001', 'K-2002', 'S1', 'Г-1', null);" +
                    "insert into StudyContract values ('2002', 'K-2002', 'S2', 'Г-1', null);";
                command.ExecuteNonQuery();
            }

            var browser = new Browser(site).Login("K-2002");
            Assert.Contains("Фамилия, группа", browser.Text);
            browser.Post(new Dictionary<string, string> { { "txtLastName", "Иванов" }, { "txtStudyGroup", "Г-1" }, { "btLogin", "Войти" } });
            Assert.Contains("Иванов Петр Иванович", browser.Text);
            browser.Post(new Dictionary<string, string> { { "__EVENTTARGET", browser.FieldName("txtLogin").Replace("txtLogin", "gvContracts") }, { "__EVENTARGUMENT", "Select$1" } });
            Assert.EndsWith("/Default.aspx", browser.Url);
            Assert.Contains("ФИО: Иванов Петр Иванович", browser.Text);
        }

        [Fact]
        public void SelectProductListsLessonsWithStatesAndStartsOne()
        {
            var browser = LoggedIn().Get("SelectProduct.aspx");
            Assert.Contains("Дисциплина: Математика Состояние: Не выполнено Модуль: Алгебра", browser.Text);
            // тесты с одной попыткой спрашивают подтверждение, лекция - нет
            var starts = Regex.Matches(System.Net.WebUtility.HtmlDecode(browser.Page), "StartClick\\((\\d+),\"[^\"]*\",\"([^\"]*)\"\\)");
            Assert.Equal(3, starts.Count);
            Assert.Equal("Занятие можно пройти только один раз. Начать?", starts[0].Groups[2].Value);
            Assert.Equal("", starts[2].Groups[2].Value);

            browser.Post(new Dictionary<string, string> { { "RowIndex", starts[2].Groups[1].Value } });
            Assert.Contains("/LearningProduct.aspx?sessionID=", browser.Url);
            Assert.Contains("TP10 Алгебра", browser.Get("UnfinishedSessions.aspx").Text); // начатое занятие - в незаконченных
        }

        [Fact]
        public void StudySessionServiceStoresTheStateFileOfTheServerTempFolderOnly()
        {
            var browser = LoggedIn().Get("SelectProduct.aspx");
            var lecture = Regex.Match(System.Net.WebUtility.HtmlDecode(browser.Page), "StartClick\\((\\d+),\"[^\"]*\",\"\"\\)");
            string id = Regex.Match(browser.Post(new Dictionary<string, string> { { "RowIndex", lecture.Groups[1].Value } }).Url, "sessionID=([-0-9a-f]+)").Groups[1].Value;
            // файл состояния клиент кладет во временную папку сервера (у сайта тестов - tmp профиля)
            string state = Path.Combine(site.Profile.Root, "tmp", "state.bin"), outside = Path.Combine(site.Profile.Root, "state.bin");
            File.WriteAllText(state, "состояние");
            File.WriteAllText(outside, "чужой файл");
            Func<string, string, Browser> setState = (position, file) => browser.Soap("StudySession.asmx", "SetStudySessionState",
                "<StudySessionID>" + id + "</StudySessionID><Position>" + position + "</Position><StateData>" + file + "</StateData>");
            setState("1", state);
            Assert.False(File.Exists(state));
            Assert.Contains(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("состояние")), browser.Soap("StudySession.asmx", "GetStudySessionState", "<StudySessionID>" + id + "</StudySessionID><Position>1</Position>").Page);
            // файл вне временной папки не читается и не удаляется
            Assert.Throws<InvalidOperationException>(() => setState("2", outside));
            Assert.True(File.Exists(outside));
        }

        /// <summary>Занятия графика на странице Schedule (неделя с сегодняшним днем или следующая).</summary>
        private static bool ScheduleShowsLessons(Browser browser)
        {
            Assert.EndsWith("/Schedule.aspx", browser.Url);
            if (browser.Text.Contains("Математика Алгебра"))
                return true;
            browser.Post(new Dictionary<string, string> { { "__EVENTTARGET", browser.FieldName("SchedulerOne") }, { "__EVENTARGUMENT", "FORWARD" } });
            return browser.Text.Contains("Математика Алгебра");
        }

        [Fact]
        public void ScheduleCreatedFromWeekScheduleShowsLessons()
        {
            var browser = LoggedIn().Get("ScheduleCreate.aspx");
            browser.Post(new Dictionary<string, string>
            {
                { "DateEditFrom", DateTime.Today.ToString("dd.MM.yyyy") },
                { "DateEditTo", DateTime.Today.AddDays(14).ToString("dd.MM.yyyy") },
                // только суббота, с 9:00 по 12:00 (шаг - час от 8:00): неделя графика - с выходными
                { "ws_UcWeekSchedule_state", "[{dayNumber: 5, start: 1, length: 3}]" },
                { "ButtonApply", "Построить" }
            });
            Assert.True(ScheduleShowsLessons(browser), browser.Text);
        }

        [Fact]
        public void ScheduleBuiltFromDefaultWorkDaysShowsLessons()
        {
            var browser = LoggedIn().Get("ScheduleBuild.aspx");
            // рабочие дни по умолчанию; сегодняшний, если его 09:00 прошло, - с текущего времени
            string today = Regex.Escape(DateTime.Today.ToString("dd.MM.yyyy"));
            Assert.Matches("Начало Окончание (" + today + " \\d\\d:\\d\\d " + today + " 18:00 )?\\d\\d\\.\\d\\d\\.\\d{4} 09:00", browser.Text);
            // «Применить» с 6 днями календаря (не сегодня): таблица - эти 6 дней
            string days = string.Join(",", Regex.Match(browser.Page, "id=\"[^\"]*CalendarWT_S\" value=\"([^\"]*)\"").Groups[1].Value.Split(',').Where(d => d != DateTime.Today.ToString("yyyy-MM-dd")).Take(6));
            browser.Post(new Dictionary<string, string> { { "CalendarWT", days }, { "ButtonDatesChange", "Применить" } });
            Assert.Equal(6, Regex.Matches(browser.Text, "\\d\\d\\.\\d\\d\\.\\d{4} 09:00 \\d\\d\\.\\d\\d\\.\\d{4} 18:00").Count);
            browser.Post(new Dictionary<string, string> { { "ButtonBuild", "Построить" } });
            Assert.True(ScheduleShowsLessons(browser), browser.Text);
        }

        [Fact]
        public void ModuleReportListsModulesOfStudyPlan()
        {
            var browser = LoggedIn().Get("ModuleReport.aspx");
            Assert.Contains("MATH Математика 5 ", browser.Text);

            // график с занятием сегодня: ничего еще не пропущено - учащийся идет по графику
            string schedule = Path.Combine(site.Profile.AppData, "SYDALOR", "LIC", LicProfile.ContractNumber, "dbBELRONOResult.mdb");
            LicProfile.Execute(schedule, "insert into Schedule values ('5c000000-0000-0000-0000-000000000001', '1001', 101, 1, 10, '" + DateTime.Today.ToString("yyyy-MM-dd") + " 00:00:00', '2000-01-01 00:00:00', '2000-01-01 00:00:00')");
            try
            {
                Assert.Contains("Вы обучаетесь согласно индивидуальному графику.", browser.Get("ModuleReport.aspx").Text);
            }
            finally
            {
                LicProfile.Execute(schedule, "delete from Schedule where ScheduleID = '5c000000-0000-0000-0000-000000000001'");
            }
        }

        [Fact]
        public void HelpListsDocumentsAndDownloadsOne()
        {
            var browser = LoggedIn().Get("Help.aspx");
            Assert.Contains("Руководство студента", browser.Text);
            var download = browser.Get("Help.aspx?id=" + Uri.EscapeDataString("Руководство студента"));
            Assert.StartsWith("PK", download.Page); // документ .docx - zip-архив
            Assert.DoesNotContain("</html>", download.Page); // без разметки страницы после него
        }

        [Fact]
        public void VersionPageShowsDatabaseVersions()
        {
            var browser = LoggedIn().Get("BelroNoVersion.aspx");
            Assert.Contains("dbProgressRegister 3.0.0.1 dbBELRONOResult 3.0.0.1 dbCatalog 3.0.0.1", browser.Text);
        }

        [Fact]
        public void AdminPageFirstLoginSetsTheAccessThenChecksIt()
        {
            string config = Path.Combine(site.Profile.AppBase, "web.config");
            try
            {
                new Browser(site).Get("admin/Default.aspx").Post(new Dictionary<string, string> { { "txtLogin", "admin" }, { "txtPassword", "secret" }, { "btLogin", "Войти" } });
            }
            catch (Exception)
            {
                // ответ на первый вход может не дойти: сохранение web.config перезапускает приложение
            }
            Assert.Contains("key=\"AdminAccess\" value=\"" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("admin\nsecret")) + "\"", File.ReadAllText(config));
            site.WaitForRestart();

            var admin = new Browser(site).Get("admin/Default.aspx").Post(new Dictionary<string, string> { { "txtLogin", "admin" }, { "txtPassword", "secret" }, { "btLogin", "Войти" } });
            Assert.Contains("value=\"ftp://localhost/products\"", admin.Page); // настройки сайта
            // «Сохранить» с показанными значениями: строка dbScormPlayer - и в web.config проигрывателя (../ScormPlayer)
            string player = Path.Combine(site.Profile.Root, "ScormPlayer", "web.config");
            string shown = Regex.Match(admin.Page, "value=\"([^\"]*)\"[^>]*name=\"txtdbScormPlayer\"").Groups[1].Value;
            try
            {
                admin.Post(new Dictionary<string, string> { { "btSave", "Сохранить" } });
            }
            catch (Exception)
            {
                // ответ может не дойти: сохранение web.config перезапускает приложение
            }
            Assert.Contains("key=\"learningComponentsConnnectionString\" value=\"" + shown + "\"", File.ReadAllText(player));
            site.WaitForRestart();
            var intruder = new Browser(site).Get("admin/Default.aspx").Post(new Dictionary<string, string> { { "txtLogin", "admin" }, { "txtPassword", "wrong" }, { "btLogin", "Войти" } });
            Assert.DoesNotContain("ftp://localhost/products", intruder.Page);
        }

        [Fact]
        public void LogOutEndsTheSession()
        {
            var browser = LoggedIn().Get("LogOut.aspx");
            Assert.Contains("/Login.aspx", browser.Get("SelectProduct.aspx").Url);
        }
    }
}
