using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.TableLoaders;
using Campus.Learning.UniversalPlayer;
using Campus.Learning.UniversalPlayer.CustomPlayers.CreativeWork;
using Campus.Learning.UniversalPlayer.CustomPlayers.EPT;
using Campus.Learning.UniversalPlayer.CustomPlayers.MP;
using Campus.Learning.UniversalPlayer.CustomPlayers.TT;
using Campus.Learning.UniversalPlayer.CustomPlayers.TTA;
using Campus.Learning.UniversalPlayer.CustomPlayers.TTALG2;
using Campus.Learning.UniversalPlayer.Data;
using Campus.Learning.UniversalPlayer.HtmlToImage;
using Campus.Learning.UniversalPlayer.Nodes.LS;
using Campus.Learning.UniversalPlayer.Nodes.TKK;
using Campus.Learning.UniversalPlayer.TestChecker;
using Mono.Data.Sqlite;
using Xunit;

namespace Campus.Tests
{
    /// <summary>
    /// Профиль LIC для универсального плеера: таблицы плеера в dbBELRONOResult (поставляемый скрипт),
    /// в web.config - плееры по подтипу занятия, секция CDN и настройки обработки HTML.
    /// </summary>
    public class UniversalPlayerFixture : IDisposable
    {
        public readonly LicProfile Profile;
        public readonly ControllerHost Host;

        public UniversalPlayerFixture()
        {
            Profile = new LicProfile(
@"<LearningProductPlayerFactory>
    <add key='1' value='Campus.Learning.UniversalPlayer.TUniversalPlayer Campus.Learning.UniversalPlayer' />
    <add key='2' value='Campus.Learning.UniversalPlayer.CustomPlayers.TT.TTestTrainingPlayer Campus.Learning.UniversalPlayer' />
    <add key='4' value='Campus.Learning.UniversalPlayer.CustomPlayers.CreativeWork.CreativeWorkPlayer Campus.Learning.UniversalPlayer' />
  </LearningProductPlayerFactory>
  <CDNSection>
    <cdnSetting CDNPath='http://cdn.example/products' />
  </CDNSection>");
            string db = Path.Combine(Profile.AppData, "SYDALOR", "LIC", LicProfile.ContractNumber, "dbBELRONOResult.mdb");
            using (var connection = new SqliteConnection("Data Source=" + db))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema", "NorlavexUniversal.sql"));
                    command.ExecuteNonQuery();
                }
            }
            string config = File.ReadAllText(Profile.ConfigFile)
                .Replace("</configSections>", "<section name='CDNSection' type='Campus.Learning.Common.CDN.TCDNSectionHandler, Campus.Learning.Common' />\n  </configSections>")
                .Replace("</GlobalSettings>",
                    "<add key='AllowHtmlToImage' value='false' />\n" +
                    "<add key='SkipConvertTPKindIDs' value='' />\n" +
                    "<add key='RootHtmlToImageCache' value='" + Path.Combine(Profile.Root, "HtmlToImage") + "' />\n" +
                    "<add key='SpeechWavBasePath' value='" + Directory.CreateDirectory(Path.Combine(Profile.Root, "speech")).FullName + "' />\n" +
                    "</GlobalSettings>");
            File.WriteAllText(Profile.ConfigFile, config);

            // творческая работа: подвид занятия 4, тема учащегося, база шаблонов работ dbProgressDoc (MS SQL; здесь файл SQLite)
            string doc = Path.Combine(Profile.Root, "doc", "dbProgressDoc.mdb");
            Directory.CreateDirectory(Path.GetDirectoryName(doc));
            LicProfile.CreateDb(doc, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema", "dbProgressDoc.sql"));
            Profile.ExtendConfig("", "<DataBase DataBaseName='dbProgressDoc' ProviderType='SqlClient' ConnectionString='Data Source=" + doc + "' />", "");
            LicProfile.Execute(Path.Combine(Profile.AppData, "SYDALOR", "LIC", LicProfile.ContractNumber, "dbProgressRegister.mdb"),
                "insert into edu_LessonSubkind values (4, 'Творческая работа', 'Творческая работа', 2);" +
                "insert into PersonalLesson values (104, 4, 4, 4, 1, '1001', 1);" +
                "insert into TrainingProduct_Lesson values (4, 104, 10, 0);");
            LicProfile.Execute(db, "insert into TermTopicStudent values ('1001', 1, 7, 'Линейные уравнения');");
            Host = Profile.StartHost();
        }

        public void Dispose()
        {
            try { AppDomain.Unload(Host.Domain); } catch (AppDomainUnloadedException) { } // домен приложения ASP.NET мог уже выгрузиться
            Profile.Dispose();
        }
    }

    /// <summary>
    /// Универсальный плеер (029) на профиле LIC: продукт dsStorage.xml, сессия, ответы, проверка и результат.
    /// </summary>
    // профили LIC задают процессу APPDATA (его читает вход учащегося): классы с профилем идут по очереди
    [Collection("LIC profile")]
    public class UniversalPlayerTests : IClassFixture<UniversalPlayerFixture>
    {
        private readonly ControllerHost host;

        public UniversalPlayerTests(UniversalPlayerFixture fixture)
        {
            host = fixture.Host;
        }

        [Fact]
        public void PlayerStartsMixesNavigatesAndRestoresTheSession()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = StartSession(c, 101);
                var player = (TUniversalPlayer)CreatePlayer(c, session);
                player.Start();
                IMenuItem[] menu = player.GetMenuData();
                string start = menu.Length + " " + Status(session) + " " + (player.Navigator.GetCurrent() == menu[0]) + " " + menu.Count(i => i.IsActiveNode);

                player.Navigator.MoveNext();
                Guid second = player.Navigator.GetCurrent().MenuNodeID;
                player.Navigator.MovePrev();
                player.Navigator.MoveItem(second);

                // та же сессия, открытая заново (новая страница): меню и текущий узел из БД
                var reopened = (TUniversalPlayer)CreatePlayer(c, session);
                reopened.Start();
                IMenuItem[] menu2 = reopened.GetMenuData();
                return new[]
                {
                    start,
                    (second == menu[1].MenuNodeID).ToString(),
                    menu2.Length + " " + string.Join(",", menu2.Select(i => i.MenuNodeType.ToString()).OrderBy(i => i)),
                    (reopened.Navigator.GetCurrent().MenuNodeID == second).ToString(),
                };
            });
            Assert.Equal(new[]
            {
                "4 Started True 1",
                "True",
                "4 QuestionManyMany,QuestionOneMany,QuestionOpen,QuestionOrder",
                "True",
            }, result);
        }

        [Fact]
        public void AnswersAreStoredCheckedAndTheSessionIsScored()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = StartSession(c, 101);
                var player = (TUniversalPlayer)CreatePlayer(c, session);
                player.Start();
                TTestCheckResult checkResult = null;
                player.onResultReady += (s, e) => checkResult = e.Data;

                // правильно на вопросы с выбором одного, вводом слова и упорядочиванием, неправильно - с выбором нескольких
                foreach (IMenuItem item in player.GetMenuData())
                {
                    player.Navigator.MoveItem(item);
                    INodeController controller = player.GetNodeController(player.Navigator.GetCurrent());
                    controller.Prepare();
                    controller.SetUserAnswer(Answer(controller, item.MenuNodeType != EMenuNodeType.QuestionManyMany));
                }
                // ответы прочитаны из БД новым плеером той же сессии
                var reopened = (TUniversalPlayer)CreatePlayer(c, session);
                reopened.Start();
                string answered = string.Join(",", reopened.GetMenuData().Select(i => i.IsAnswered));
                string results = string.Join(",", reopened.GetMenuData().OrderBy(i => i.MenuNodeType.ToString())
                    .Select(i => i.MenuNodeType + "=" + reopened.GetNodeController(i).GetUserResult().ToString("0")));

                player.Finish();
                string html = player.GetResultHTML();
                // страница результатов завершенной сессии - новым плеером: оценка та же, сессия не завершается заново
                var shown = (TUniversalPlayer)CreatePlayer(c, session);
                int finishes = 0;
                shown.OnLearningFinished += (s, e) => finishes++;
                string shownHtml = shown.GetResultHTML();
                return new[]
                {
                    answered,
                    results,
                    checkResult.ProcComplite + " " + checkResult.UserResult.ToString("0") + "/" + checkResult.MaxResult.ToString("0") + " " + checkResult.MissedCount,
                    Status(session) + " " + session.ProcComplete,
                    html.Contains("выполненных верно</td><td>3<") + " " + html.Contains("Алгебра") + " " + html.Contains("Геометрия"),
                    session.ProcComplete + " " + finishes + " " + shownHtml.Contains("выполненных верно</td><td>3<"),
                };
            });
            Assert.Equal(new[]
            {
                "True,True,True,True",
                "QuestionManyMany=0,QuestionOneMany=1,QuestionOpen=1,QuestionOrder=1",
                "75 3/4 0",
                "Finished 75",
                "True True True",
                "75 0 True",
            }, result);
        }

        [Fact]
        public void CheckerTellsRightFromWrongAnswers()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = StartSession(c, 101);
                var player = (TUniversalPlayer)CreatePlayer(c, session);
                player.Start();
                return player.GetMenuData().OrderBy(i => i.MenuNodeType.ToString()).Select(item =>
                {
                    INodeController controller = player.GetNodeController(item);
                    controller.Prepare();
                    return item.MenuNodeType + " " + controller.CheckQuestion(Answer(controller, true)).ToString("0") + controller.CheckQuestion(Answer(controller, false)).ToString("0")
                        + " " + controller.GetUserResult().ToString("0") + "/" + controller.GetMaxResult().ToString("0");
                }).ToArray();
            });
            Assert.Equal(new[]
            {
                "QuestionManyMany 10 0/1",
                "QuestionOneMany 10 0/1",
                "QuestionOpen 10 0/1",
                "QuestionOrder 10 0/1",
            }, result);
        }

        [Fact]
        public void TestTrainingGivesAttemptsAndShowsResultsBeforeFinishing()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = StartSession(c, 103);
                var player = (TTestTrainingPlayer)CreatePlayer(c, session);
                player.Start();
                IMenuItem first = player.Navigator.GetCurrent();
                string attempts = string.Join(",", player.GetMenuData().Select(i => i.AttemptsRemaining).Distinct());

                // проверка ответа, как по кнопке "Проверить": попытка уменьшается
                INodeController controller = player.GetNodeController(first);
                controller.Prepare();
                controller.SetUserAnswer(Answer(controller, true));
                player.SetCurrentAttemptCount((byte)(first.AttemptsRemaining - 1));

                // "Закончить": сначала просмотр с результатами, затем завершение
                bool review = player.DoShowResultOrFinish();
                TTestCheckResult testResult = player.GetTestResult();
                string state = review + " " + player.IsTestReview() + " " + Status(session);
                // результаты теста, как их показывает элемент управления в режиме просмотра
                var writer = new StringWriter();
                new ccTestResults(session, player.GetNeededPercent()) { TestCheckResult = testResult }.RenderControl(new System.Web.UI.HtmlTextWriter(writer));
                string html = writer.ToString();
                bool secondClick = player.DoShowResultOrFinish();
                return new[]
                {
                    attempts,
                    first.AttemptsRemaining + " " + first.IsAnswered,
                    state,
                    testResult.ProcComplite + " " + testResult.MissedCount + " " + session.MarkKindName,
                    html.Contains("<td>25%</td>") + " " + html.Contains("<td>неудовлетворительно</td>") + " " + html.Contains("<td>50%</td>"),
                    secondClick + " " + Status(session) + " " + session.ProcComplete,
                };
            });
            Assert.Equal(new[]
            {
                "3",
                "2 True",
                "True True Started",
                "25 3 неудовлетворительно",
                "True True True",
                "False Finished 25",
            }, result);
        }

        [Fact]
        public void HtmlIsRenderedToACachedJpegImage()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                // так конвертер создает Global.asax веб-оболочки
                string root = c.Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "RootHtmlToImageCache");
                var converter = new HtmlToImageConverter(root);
                ImageInfo info = converter.ConvertHtmlToImage("<p>Вопрос <b>1</b>: x<sup>2</sup> = 4</p>", 300, 0, 10);
                string file = converter.GetFileName(info.ID);
                byte[] jpeg = File.ReadAllBytes(file);
                DateTime written = File.GetLastWriteTimeUtc(file);
                ImageInfo again = converter.ConvertHtmlToImage("<p>Вопрос <b>1</b>: x<sup>2</sup> = 4</p>", 300, 0, 10);
                return new[]
                {
                    Path.GetFileName(Path.GetDirectoryName(file)) + " " + info.ID.StartsWith("10_") + " " + info.width,
                    (jpeg.Length > 100 && jpeg[0] == 0xFF && jpeg[1] == 0xD8).ToString(),
                    (again.ID == info.ID && File.GetLastWriteTimeUtc(file) == written).ToString(),
                };
            });
            Assert.Equal(new[] { "10 True 300", "True", "True" }, result);
        }

        [Fact]
        public void SlideLectureShowsSlidesInTimeOrderThenTheFinalTest()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = StartSession(c, 101);
                session.TrainingProduct.Content = WriteSlideLecture(Path.Combine(c.ApplicationBasePath, "..", "products", "SL10"));
                var player = new Campus.Learning.UniversalPlayer.CustomPlayers.SL.SlideLectionPlayer(session, c);
                player.Start();
                IMenuItem[] menu = player.GetMenuData();
                string shape = string.Join(" | ", menu.Select(g => g.Caption + ": " + string.Join(",", g.Children.Select(i => i.Caption).OrderBy(i => i))));
                string warning = (string)player.GetAdditionalData("startSliderLectionWarning");

                // слайды по порядку, затем вопросы итогового теста
                var slides = new System.Collections.Generic.List<string> { player.Navigator.GetCurrent().Caption };
                for (int i = 0; i < 2; i++)
                {
                    player.Navigator.MoveNext();
                    slides.Add(player.Navigator.GetCurrent().Caption);
                }
                string slideHtml = (string)player.GetNodeController(player.Navigator.GetCurrent()).GetNodeData();
                foreach (IMenuItem question in menu[1].Children)
                {
                    player.Navigator.MoveItem(question);
                    INodeController controller = player.GetNodeController(question);
                    controller.Prepare();
                    controller.SetUserAnswer(Answer(controller, question.Caption == "Вопрос 1"));
                }
                player.Finish();
                return new[]
                {
                    shape,
                    string.Join(",", slides),
                    slideHtml.Contains("src=\"http://cdn.example/products/10/slide3.jpg\"").ToString(),
                    (!string.IsNullOrEmpty(warning)).ToString(),
                    session.ProcComplete.ToString(),
                };
            });
            Assert.Equal(new[]
            {
                "Лекция: Слайд 1,Слайд 2,Слайд 3 | Итоговый тест: Вопрос 1,Вопрос 2",
                "Слайд 1,Слайд 2,Слайд 3",
                "True",
                "True",
                "50",
            }, result);
        }

        [Fact]
        public void TestTrainingAlg2KeepsTheProductOrder()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = StartSession(c, 103);
                var player = new TTestTrainingALG2Player(session, c);
                player.Start();
                return player.GetMenuData().Select(i => i.Caption + " " + i.AttemptsRemaining).ToArray();
            });
            Assert.Equal(new[] { "Вопрос 1 3", "Вопрос 2 3", "Вопрос 3 3", "Вопрос 4 3" }, result);
        }

        [Fact]
        public void AdaptiveTestAsksTheWeakestThemeAfterTheFirstPart()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = StartSession(c, 103);
                session.TrainingProduct.Content = WriteThemes(Path.Combine(c.ApplicationBasePath, "..", "products", "TTA10"));
                var player = new TTTAPlayer(session, c);
                player.Start();
                // условие занятия - 10 вопросов: 5 в первой части, 5 адаптивных; алгебра - правильно, геометрия - неправильно
                Action answer = () =>
                {
                    INodeController controller = player.GetNodeController(player.Navigator.GetCurrent());
                    controller.Prepare();
                    controller.SetUserAnswer(Answer(controller, player.Navigator.GetCurrent().Caption.StartsWith("Алгебра")));
                };
                IMenuItem[] part1 = player.GetMenuData();
                foreach (IMenuItem item in part1)
                {
                    player.Navigator.MoveItem(item);
                    answer();
                }
                string first = part1.Length + " " + player.IsAllTrainingAnswered();
                player.GetAdaptiveQuestion();
                IMenuItem adaptive = player.Navigator.GetCurrent();
                string next = adaptive.ParentItem.Caption + ": " + adaptive.Caption.Split(' ')[0] + " " + player.IsTraining();
                while (session.StudySessionStatus != EStudySessionStatus.Finished)
                {
                    answer();
                    player.GetAdaptiveQuestion();
                }
                return new[] { first, next, player.GetMenuData().Length + " " + session.ProcComplete };
            });
            Assert.Equal(new[] { "5 True", "Адаптивное тестирование: Геометрия False", "10 50" }, result);
        }

        [Fact]
        public void LogicSchemeAndTextPairsAreCheckedAndScored()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = StartSession(c, 101);
                session.TrainingProduct.Content = WriteSchemeAndTexts(Path.Combine(c.ApplicationBasePath, "..", "products", "LS10"));
                var player = (TUniversalPlayer)CreatePlayer(c, session);
                player.Start();
                INodeController scheme = player.GetNodeController(player.GetMenuData().Single(i => i.MenuNodeType == EMenuNodeType.LS));
                INodeController texts = player.GetNodeController(player.GetMenuData().Single(i => i.MenuNodeType == EMenuNodeType.TKK));
                scheme.Prepare();
                texts.Prepare();

                // схема: первый термин - родитель двух других; неверная связь второго с третьим
                Guid[] terms = ((LSNodeModel)scheme.GetNodeData()).Terms.OrderBy(t => t.Position).Select(t => t.ID).ToArray();
                var right = new List<LSAnswerPair> { new LSAnswerPair { ParentID = terms[0], ChildID = terms[1] }, new LSAnswerPair { ParentID = terms[0], ChildID = terms[2] } };
                var wrong = new List<LSAnswerPair> { right[0], new LSAnswerPair { ParentID = terms[1], ChildID = terms[2] } };
                string checks = scheme.CheckQuestion(right).ToString("0.00") + " " + scheme.CheckQuestion(wrong).ToString("0.00");
                scheme.SetUserAnswer(wrong);

                // ТКК: задание выполнено, когда составлено 40 пар
                texts.SetUserAnswer(Enumerable.Range(0, 39).Select(i => new TextPairItem { Text1 = "т" + i, Text2 = "t" + i }).ToArray());
                string pairs = texts.GetUserResult().ToString("0");
                texts.SetUserAnswer(Enumerable.Range(0, 40).Select(i => new TextPairItem { Text1 = "т" + i, Text2 = "t" + i }).ToArray());
                pairs += " " + texts.GetUserResult().ToString("0");

                player.Finish();
                return new[] { checks, scheme.GetUserResult().ToString("0.00"), pairs, session.ProcComplete.ToString() };
            });
            // 1 верная связь из 2 и 1 лишняя: 1/3; итог - (1/3 + 1) / 2
            Assert.Equal(new[] { "1.00 0.33", "0.33", "0 1", "66" }, result);
        }

        [Fact]
        public void EptOpensThePreTestAfterTheTheoryReturnsToItOnFailureAndScoresOnlyTheWork()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = StartSession(c, 101);
                session.TrainingProduct.Content = WriteEpt(Path.Combine(c.ApplicationBasePath, "..", "products", "EPT10"));
                var player = new TEPTPlayer(session, c);
                player.Start();
                IMenuItem[] parts = player.GetMenuData()[0].Children;
                Func<string> state = () => player.Navigator.GetCurrent().Caption + " " + string.Join("", parts.Select(i => i.IsEnabled ? 1 : 0));
                Action<IMenuItem[], Func<IMenuItem, bool>> answer = (items, right) =>
                {
                    foreach (IMenuItem item in items)
                    {
                        player.Navigator.MoveItem(item);
                        INodeController controller = player.GetNodeController(item);
                        controller.Prepare();
                        controller.SetUserAnswer(Answer(controller, right(item)));
                        if (item.AttemptsRemaining > 0) // кнопка "Проверить" предварительного теста
                            player.SetCurrentAttemptCount((byte)(item.AttemptsRemaining - 1));
                    }
                    player.Navigator.MoveNext();
                };
                string theory = state();
                player.Navigator.MoveNext();
                string read = state();
                answer(parts[2].Children, i => false);
                string failed = state() + " " + string.Join(",", parts[2].Children.Select(i => i.IsAnswered + " " + i.AttemptsRemaining));
                answer(parts[2].Children, i => true);
                string passed = state();
                answer(parts[3].Children[0].Children, i => i.MenuNodeType == EMenuNodeType.QuestionOneMany);
                player.Finish();
                return new[] { theory, read, failed, passed, session.ProcComplete.ToString() };
            });
            Assert.Equal(new[] { "Теория 1 1100", "Теория 2 1110", "Теория 1 1110 False 3,False 3", "Вопрос 1 1111", "50" }, result);
        }

        [Fact]
        public void MediaPlayerGroupsEachVideoWithItsQuestionsAndCountsOnlyTheQuestions()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = StartSession(c, 101);
                session.TrainingProduct.Content = WriteMediaLecture(Path.Combine(c.ApplicationBasePath, "..", "products", "MP10"));
                var player = new MPPlayer(session, c);
                player.Start();
                TTestCheckResult checkResult = null;
                player.onResultReady += (s, e) => checkResult = e.Data;
                IMenuItem[] groups = player.GetMenuData();
                foreach (IMenuItem item in groups.SelectMany(g => g.Children).Where(i => i.MenuNodeType != EMenuNodeType.FlashVideo))
                {
                    INodeController controller = player.GetNodeController(item);
                    controller.Prepare();
                    controller.SetUserAnswer(Answer(controller, item.MenuNodeType == EMenuNodeType.QuestionOneMany));
                }
                player.Finish();
                return new[]
                {
                    string.Join(" | ", groups.Select(g => g.Caption + ": " + string.Join(",", g.Children.Select(i => i.MenuNodeType)))),
                    checkResult.ProcComplite + " " + checkResult.MissedCount,
                };
            });
            Assert.Equal(new[]
            {
                "Алгебра: FlashVideo,QuestionOneMany,QuestionOpen | Геометрия: FlashVideo,QuestionOneMany,QuestionOpen",
                "50 0",
            }, result);
        }

        [Fact]
        public void SlideLectureOpensTheFinalTestAfterTheLastSlide()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = StartSession(c, 101);
                session.TrainingProduct.Content = WriteSlideLecture(Path.Combine(c.ApplicationBasePath, "..", "products", "SL11"));
                var player = new Campus.Learning.UniversalPlayer.CustomPlayers.SL.SlideLectionPlayer(session, c);
                player.Start();
                // «Ответить» на каждом из трех слайдов (ccSlideLection: проверка ответа узла и его максимум)
                for (int i = 0; i < 3; i++)
                {
                    INodeController slide = player.GetNodeController(player.Navigator.GetCurrent());
                    player.ProcessMiddleAnswer(slide.CheckQuestion(true), slide.GetMaxResult());
                }
                IMenuItem[] menu = player.GetMenuData();
                return new[] { menu[1].IsEnabled.ToString(), menu[1].Children.Contains(player.Navigator.GetCurrent()).ToString() };
            });
            // после последнего слайда открыто итоговое тестирование, текущий - его вопрос
            Assert.Equal(new[] { "True", "True" }, result);
        }

        [Fact]
        public void SpeechAnswerIsSentThroughTheControlAndServedBack()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = StartSession(c, 101);
                session.TrainingProduct.Content = WriteSpeechQuestion(Path.Combine(c.ApplicationBasePath, "..", "products", "SQ10"));
                var player = (TUniversalPlayer)CreatePlayer(c, session);
                player.Start();
                IMenuItem item = player.Navigator.GetCurrent();
                // «Отправить ответ» страницы занятия: форма multipart/form-data с полем файла audio (без файла, затем WAV)
                byte[] wav = System.Text.Encoding.ASCII.GetBytes("RIFF$\0\0\0WAVEfmt ").Concat(Enumerable.Range(0, 256).Select(i => (byte)i)).ToArray();
                string none = PlayersTests.RenderPage(c, player, typeof(ccUniversalPlayer), SpeechForm(null), "multipart/form-data; boundary=B");
                SetRequestContext();
                string sent = PlayersTests.RenderPage(c, player, typeof(ccUniversalPlayer), SpeechForm(wav), "multipart/form-data; boundary=B");

                // ответ, как его отдает getblob.aspx?id=getAudio: плеер сессии, созданный заново
                SetRequestContext();
                var reopened = (TUniversalPlayer)CreatePlayer(c, session);
                byte[] back = (byte[])reopened.GetAdditionalData("getAudio");
                string id = item.MenuNodeID.ToString();
                string root = c.Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "SpeechWavBasePath");
                return new[]
                {
                    none.Contains("showModal('Необходимо записать ответ');") + " " + none.Contains("<audio"),
                    sent.Contains("<audio controls=\"controls\" src=\"/getblob.aspx?id=getAudio&sessionid=" + session.StudySessionID + "\">").ToString(),
                    back.SequenceEqual(wav) + " " + File.ReadAllBytes(Path.Combine(root, id.Substring(0, 2), id.Substring(2, 2), id + ".wav")).SequenceEqual(wav),
                    reopened.Navigator.GetCurrent().IsAnswered.ToString(),
                };
            });
            Assert.Equal(new[] { "True False", "True", "True True", "True" }, result);
        }

        #region Данные и помощники (выполняются в домене сайта)

        /// <summary>
        /// Тело формы с кнопкой «Отправить ответ» (sendAudio) и полем файла audio (null - файл не выбран), байт на знак
        /// </summary>
        private static string SpeechForm(byte[] wav)
        {
            return "--B\r\nContent-Disposition: form-data; name=\"__EVENTTARGET\"\r\n\r\n\r\n" +
                "--B\r\nContent-Disposition: form-data; name=\"audio\"; filename=\"" + (wav == null ? "" : "answer.wav") + "\"\r\n" +
                "Content-Type: " + (wav == null ? "application/octet-stream" : "audio/wav") + "\r\n\r\n" + (wav == null ? "" : System.Text.Encoding.GetEncoding(28591).GetString(wav)) + "\r\n" +
                "--B\r\nContent-Disposition: form-data; name=\"sendAudio\"\r\n\r\nsend\r\n--B--\r\n";
        }

        /// <summary>
        /// Начатая сессия занятия с распакованным продуктом (TrainingProduct.Content - папка с dsStorage.xml),
        /// как ее получает плеер на странице прохождения; контекст запроса страницы с сессией ASP.NET.
        /// </summary>
        [Fact]
        public void CreativeWorkIsCheckedByTheNormocontrolUpToTheAsposeLicence()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                LearningCommonTests.ClearResults(c);
                IStudySession session = StartSession(c, 104);
                var player = (CreativeWorkPlayer)CreatePlayer(c, session);
                player.Start();
                string error = "";
                try
                {
                    player.ProcessDocument(System.Text.Encoding.UTF8.GetBytes("<w:wordDocument />"), "work.doc");
                }
                catch (Exception ex)
                {
                    error = ex.GetType().Name + ": " + ex.Message;
                }
                IStudySession saved = c.Services.GetService<IStudySessionLoader>().GetStudySession(session.StudySessionID);
                return new[] { error, BitConverter.ToInt32(saved.GetState((int)CustomStateRecord.CreativeWorkTheme), 0).ToString() };
            });
            // тема определена и сохранена в сессии, версия БД допустима; проверка документа остановилась на лицензии Aspose
            Assert.Equal(new[] { "InvalidOperationException: Aspose.Words: лицензия 'Aspose.Words.lic' не установлена.", "7" }, result);
        }

        private static IStudySession StartSession(TController c, int personalLessonID)
        {
            SetRequestContext();
            IStudySession session = LearningCommonTests.StartSession(c, personalLessonID);
            session.TrainingProduct.Content = WriteProduct(Path.Combine(c.ApplicationBasePath, "..", "products", "TP10"));
            return session;
        }

        /// <summary>
        /// Плеер по подтипу занятия из секции LearningProductPlayerFactory, как его создает TAbstractFactory
        /// </summary>
        private static ILearningProductPlayer CreatePlayer(TController c, IStudySession session)
        {
            Hashtable players = c.Services.GetService<IConfigSettings>().GetSectionValues("LearningProductPlayerFactory");
            Type type = TTypeLoader.LoadType((string)players[session.LessonSubKindID.ToString()]);
            return (ILearningProductPlayer)Activator.CreateInstance(type, new object[] { session, c });
        }

        private static string Status(IStudySession session)
        {
            return session.StudySessionStatus == EStudySessionStatus.Started ? "Started"
                : session.StudySessionStatus == EStudySessionStatus.Finished ? "Finished" : session.StudySessionStatus.ToString();
        }

        private static void SetRequestContext()
        {
            var context = new HttpContext(new HttpRequest("LearningProduct.aspx", "http://localhost/LearningProduct.aspx", ""), new HttpResponse(TextWriter.Null));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["StdAttributeID"] = -1000;
            HttpContext.Current = context;
        }

        /// <summary>
        /// Продукт-тест, как его пишет конвертер: корневая группа, две темы, по два вопроса
        /// (один из многих, ввод слова; упорядочивание, несколько из многих).
        /// </summary>
        private static string WriteProduct(string folder)
        {
            Directory.CreateDirectory(folder);
            var ds = new NorlavexScormData();
            ds.Merge(new NorlavexManyFromMany());
            var group = ds.NodeType.AddNodeTypeRow("g", "группа");
            var root = AddNode(ds, group, null, "Математика", 0);
            var algebra = AddNode(ds, group, root, "Алгебра", 0);
            var geometry = AddNode(ds, group, root, "Геометрия", 1);

            var oneMany = AddNode(ds, ds.NodeType.AddNodeTypeRow("1", "1"), algebra, "Вопрос 1", 0);
            AddQuestion(ds, oneMany, "Сколько будет 2+2?", "4", true, "5", false, "3", false);
            var open = AddNode(ds, ds.NodeType.AddNodeTypeRow("4", "4"), algebra, "Вопрос 2", 1);
            AddQuestion(ds, open, "Столица России?", "Москва", true);
            var order = AddNode(ds, ds.NodeType.AddNodeTypeRow("5", "5"), geometry, "Вопрос 3", 0);
            AddQuestion(ds, order, "Расставьте по возрастанию", "первый", true, "второй", true, "третий", true);
            var manyMany = AddNode(ds, ds.NodeType.AddNodeTypeRow("2", "2"), geometry, "Вопрос 4", 1);
            AddQuestion(ds, manyMany, "Какие фигуры - многоугольники?", "квадрат", true, "треугольник", true, "круг", false);

            ds.WriteXml(Path.Combine(folder, "dsStorage.xml"));
            return folder;
        }

        /// <summary>
        /// Продукт адаптивного теста: темы - группы верхнего уровня (Алгебра, Геометрия), по пять вопросов с выбором ответа
        /// </summary>
        private static string WriteThemes(string folder)
        {
            Directory.CreateDirectory(folder);
            var ds = new NorlavexScormData();
            ds.Merge(new NorlavexManyFromMany());
            var group = ds.NodeType.AddNodeTypeRow("g", "группа");
            var type = ds.NodeType.AddNodeTypeRow("1", "1");
            foreach (string theme in new[] { "Алгебра", "Геометрия" })
            {
                var node = AddNode(ds, group, null, theme, 0);
                for (int i = 1; i <= 5; i++)
                    AddQuestion(ds, AddNode(ds, type, node, theme + " " + i, i), "Сколько будет " + i + "+1?", (i + 1).ToString(), true, "0", false);
            }
            ds.WriteXml(Path.Combine(folder, "dsStorage.xml"));
            return folder;
        }

        /// <summary>
        /// Слайд-лекция, как ее пишет конвертер 013: группа слайдов (секунда звука каждого слайда) и группа итогового теста
        /// </summary>
        private static string WriteSlideLecture(string folder)
        {
            Directory.CreateDirectory(folder);
            var ds = new NorlavexScormData();
            ds.Merge(new NorlavexManyFromMany());
            ds.Merge(new Campus.Catalog.Converter.SlideLection.Data.NorlavexSlide());
            var group = ds.NodeType.AddNodeTypeRow("g", "группа");
            var slide = ds.NodeType.AddNodeTypeRow("s", "слайд");
            var lecture = AddNode(ds, group, null, "Лекция", 0);
            var test = AddNode(ds, group, null, "Итоговый тест", 1);
            for (int i = 3; i >= 1; i--)
            {
                var node = AddNode(ds, slide, lecture, "Слайд " + i, i);
                ds.Tables["Slide"].Rows.Add(new Guid(node.NodeID), "slide" + i + ".jpg", (i - 1) * 10);
            }
            var type = ds.NodeType.AddNodeTypeRow("1", "1");
            AddQuestion(ds, AddNode(ds, type, test, "Вопрос 1", 0), "Сколько будет 2+2?", "4", true, "5", false);
            AddQuestion(ds, AddNode(ds, type, test, "Вопрос 2", 1), "Сколько будет 3+3?", "6", true, "7", false);
            ds.WriteXml(Path.Combine(folder, "dsStorage.xml"));
            return folder;
        }

        /// <summary>
        /// Логическая схема (термины - Answer, связи - AnswerLink: первый термин - родитель двух других) и задание ТКК (пара текстов)
        /// </summary>
        private static string WriteSchemeAndTexts(string folder)
        {
            Directory.CreateDirectory(folder);
            var ds = new NorlavexScormData();
            ds.Merge(new NorlavexLogicSchema());
            ds.Merge(new NorlavexTextPair());
            var group = AddNode(ds, ds.NodeType.AddNodeTypeRow("g", "группа"), null, "Геометрия", 0);
            var scheme = AddNode(ds, ds.NodeType.AddNodeTypeRow("ls", "логическая схема"), group, "Схема", 0);
            DataRow[] terms = new[] { "Многоугольник", "Треугольник", "Четырехугольник" }
                .Select((text, i) => ds.Tables["Answer"].Rows.Add(Guid.NewGuid(), new Guid(scheme.NodeID), text, i)).ToArray();
            ds.Tables["AnswerLink"].Rows.Add(terms[0]["AnswerID"], terms[1]["AnswerID"]);
            ds.Tables["AnswerLink"].Rows.Add(terms[0]["AnswerID"], terms[2]["AnswerID"]);
            var texts = AddNode(ds, ds.NodeType.AddNodeTypeRow("tkk", "TKK"), group, "Тексты", 1);
            ds.Tables["TextPair"].Rows.Add(new Guid(texts.NodeID), "<p>дом, кот</p>", "<p>house, cat</p>");
            ds.WriteXml(Path.Combine(folder, "dsStorage.xml"));
            return folder;
        }

        /// <summary>
        /// БЭКП: корневая группа, две страницы теории, группа предварительного теста и группа работы из двух вариантов
        /// </summary>
        private static string WriteEpt(string folder)
        {
            Directory.CreateDirectory(folder);
            var ds = new NorlavexScormData();
            ds.Merge(new NorlavexManyFromMany());
            NorlavexScormData.NodeTypeRow group = ds.NodeType.AddNodeTypeRow("g", "группа"), text = ds.NodeType.AddNodeTypeRow("t", "HTMLText"),
                oneMany = ds.NodeType.AddNodeTypeRow("1", "1"), open = ds.NodeType.AddNodeTypeRow("4", "4");
            var root = AddNode(ds, group, null, "Уравнения", 0);
            AddNode(ds, text, root, "Теория 1", 0);
            AddNode(ds, text, root, "Теория 2", 1);
            var test = AddNode(ds, group, root, "Тест", 2);
            var work = AddNode(ds, group, root, "Работа", 3);
            for (int i = 1; i <= 2; i++)
            {
                AddQuestion(ds, AddNode(ds, oneMany, test, "Тест " + i, i), "Сколько будет 2+2?", "4", true, "5", false);
                var variant = AddNode(ds, group, work, "Вариант " + i, i);
                AddQuestion(ds, AddNode(ds, oneMany, variant, "Вопрос 1", 0), "Сколько будет 3+3?", "6", true, "7", false);
                AddQuestion(ds, AddNode(ds, open, variant, "Вопрос 2", 1), "Столица России?", "Москва", true);
            }
            ds.WriteXml(Path.Combine(folder, "dsStorage.xml"));
            return folder;
        }

        /// <summary>
        /// Медиаплеер: под корневой группой по очереди видео и группа его вопросов
        /// </summary>
        private static string WriteMediaLecture(string folder)
        {
            Directory.CreateDirectory(folder);
            var ds = new NorlavexScormData();
            ds.Merge(new NorlavexManyFromMany());
            NorlavexScormData.NodeTypeRow group = ds.NodeType.AddNodeTypeRow("g", "группа"), video = ds.NodeType.AddNodeTypeRow("v", "FlashVideo"),
                oneMany = ds.NodeType.AddNodeTypeRow("1", "1"), open = ds.NodeType.AddNodeTypeRow("4", "4");
            var root = AddNode(ds, group, null, "Видеолекция", 0);
            foreach (string theme in new[] { "Алгебра", "Геометрия" })
            {
                AddNode(ds, video, root, "Видео", 0);
                var questions = AddNode(ds, group, root, theme, 0);
                AddQuestion(ds, AddNode(ds, oneMany, questions, "Вопрос 1", 0), "Сколько будет 2+2?", "4", true, "5", false);
                AddQuestion(ds, AddNode(ds, open, questions, "Вопрос 2", 1), "Столица России?", "Москва", true);
            }
            ds.WriteXml(Path.Combine(folder, "dsStorage.xml"));
            return folder;
        }

        /// <summary>
        /// Речевой вопрос: узел SpeechQuestion и его текст (TextData)
        /// </summary>
        private static string WriteSpeechQuestion(string folder)
        {
            Directory.CreateDirectory(folder);
            var ds = new NorlavexScormData();
            ds.Merge(new NorlavexText());
            var node = AddNode(ds, ds.NodeType.AddNodeTypeRow("sq", "SpeechQuestion"), null, "Устный ответ", 0);
            ds.Tables["TextData"].Rows.Add(new Guid(node.NodeID), "<p>Прочитайте вслух: «Дважды два - четыре».</p>");
            ds.WriteXml(Path.Combine(folder, "dsStorage.xml"));
            return folder;
        }

        private static NorlavexScormData.NodeRow AddNode(NorlavexScormData ds, NorlavexScormData.NodeTypeRow type, NorlavexScormData.NodeRow parent, string caption, int orderNumber)
        {
            var node = ds.Node.NewNodeRow();
            node.NodeID = Guid.NewGuid().ToString();
            node.NodeTypeRow = type;
            if (parent != null)
                node.ParentNodeID = parent.NodeID;
            node.Caption = caption;
            node.Weight = 1;
            node.OrderNumber = orderNumber;
            ds.Node.AddNodeRow(node);
            return node;
        }

        /// <summary>
        /// Вопрос и варианты ответа (текст, правильный ли) в порядке правильного места
        /// </summary>
        private static void AddQuestion(NorlavexScormData ds, NorlavexScormData.NodeRow node, string text, params object[] answers)
        {
            DataRow question = ds.Tables["Question"].NewRow();
            question["NodeID"] = new Guid(node.NodeID);
            question["QuestionText"] = "<p>" + text + "</p>";
            ds.Tables["Question"].Rows.Add(question);
            for (int i = 0; i < answers.Length / 2; i++)
            {
                DataRow answer = ds.Tables["Answer"].NewRow();
                answer["AnswerID"] = Guid.NewGuid();
                answer["NodeID"] = new Guid(node.NodeID);
                answer["AnswerText"] = answers[2 * i];
                answer["IsRight"] = answers[2 * i + 1];
                answer["Position"] = i;
                ds.Tables["Answer"].Rows.Add(answer);
            }
        }

        /// <summary>
        /// Ответ учащегося на вопрос по данным узла: правильный или неправильный
        /// </summary>
        private static object Answer(INodeController controller, bool right)
        {
            object data = controller.GetNodeData();
            if (data is TManyManyQuestion)
            {
                var answers = ((TManyManyQuestion)data).Answers;
                return new TManyManyUserAnswer
                {
                    Items = answers.Select(a => new TManyManyUserAnswerItem { AnswerID = a.AnswerID, IsChecked = right ? a.IsRight : !a.IsRight }).ToArray()
                };
            }
            if (data is TOpenQuestion)
                return right ? " москва " : "Киев";
            if (data is TOrderQuestion)
            {
                string[] rank = { "первый", "второй", "третий" };
                var ordered = ((TOrderQuestion)data).Answers.OrderBy(a => Array.IndexOf(rank, a.AnswerText));
                var order = (right ? ordered : ordered.Reverse()).Select(a => a.OrderNumber.ToString());
                return string.Join("_", order);
            }
            throw new NotSupportedException(data.GetType().Name);
        }

        #endregion
    }
}
