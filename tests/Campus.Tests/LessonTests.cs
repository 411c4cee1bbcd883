using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Campus.Tests
{
    /// <summary>
    /// Занятие в редакции LIC на сайте, запущенном как его запускает стартер: продукт из каталога профиля,
    /// проигрыватель SCORM (заменитель), ответы учащегося, завершение и оценка.
    /// </summary>
    public class LessonTests : IClassFixture<SiteHost>
    {
        private readonly SiteHost site;

        public LessonTests(SiteHost site)
        {
            this.site = site;
        }

        [Fact]
        public void LessonIsPlayedAndFinishedWithTheMarkOfTheAnswers()
        {
            var browser = new Browser(site).Login(LicProfile.ContractNumber).Get("SelectProduct.aspx");
            string row = Regex.Match(System.Net.WebUtility.HtmlDecode(browser.Page), "StartClick\\((\\d+),").Groups[1].Value;
            browser.Post(new Dictionary<string, string> { { "RowIndex", row } });
            Assert.Contains("/LearningProduct.aspx?sessionID=", browser.Url);

            // страница проигрывателя с билетом попытки из страницы занятия; ответы - через его API (Api.ashx)
            string page = System.Net.WebUtility.HtmlDecode(browser.Page);
            string query = "?sessionID=" + Regex.Match(page, "sessionID=' \\+ encodeURIComponent\\('([^']*)'").Groups[1].Value +
                "&ticket=" + Uri.EscapeDataString(Regex.Match(page, "ticket=' \\+ encodeURIComponent\\('([^']*)'").Groups[1].Value);
            var player = new HttpClient { BaseAddress = new Uri(site.PlayerUrl) };
            string playerPage = player.GetStringAsync("Default.aspx" + query).Result;
            string attempt = Regex.Match(playerPage, "var ScormAttempt = (\\d+);").Groups[1].Value;
            foreach (Match sco in Regex.Matches(playerPage, "\\{id:(\\d+),href:'sco/(q\\d+)\\.html'\\}"))
            {
                string question = sco.Groups[2].Value;
                if (question == "q10")
                    continue; // на вопрос на порядок ответа нет
                int number = int.Parse(question.Substring(1));
                // 1-5 - верный ответ, 6-9 - неверный; поля - те, что сохраняет SCO пакета (Accessories/Scorm/sco.xslt)
                player.PostAsync("Api.ashx", new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "attempt", attempt }, { "activity", sco.Groups[1].Value }, { "cmi.completion_status", "completed" },
                    { "cmi.interactions.0.id", "Node_" + question }, { "cmi.interactions.0.type", "choice" },
                    { "cmi.interactions.0.learner_response", question + (number <= 5 ? "a1" : "a2") }, { "cmi.score.scaled", "0" }
                })).Result.EnsureSuccessStatusCode();
            }

            browser.Post(new Dictionary<string, string> { { Regex.Match(browser.Page, "name=\"([^\"]+)\" value=\"Закрыть\"").Groups[1].Value, "Закрыть" } });
            Assert.Contains("/LearningResult.aspx?sessionid=", browser.Url);
            Assert.Contains("Оценка: удовлетворительно (50%)", browser.Text);
            Assert.Contains("TP10 Алгебра", browser.Get("FinishedSessions.aspx").Text);
            Assert.DoesNotContain("TP10", browser.Get("UnfinishedSessions.aspx").Text);
        }
    }
}
