using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Configuration;
using System.Linq;
using System.Drawing;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using Campus.Learning.VoiceRecognition.Component;

namespace Campus.Examples.VoiceRecorder
{
    /// <summary>
    /// Пример хоста для 030: форма, которая, как страница Internet Explorer, держит элемент ucSplitSound (запись ответа
    /// его кнопками), инициализирует его адресом службы ответов и своими кнопками делает вызовы скрипта страницы:
    /// текст ответа (GetResultText), проверка близости к эталону (CheckSemanticNet), озвучка текста (TTextToSpeech).
    /// С параметром --record секунды то же делается само: запись заданное время, затем вызовы страницы; результаты -
    /// в стандартный вывод, и программа завершается.
    /// </summary>
    internal static class Program
    {
        static readonly ucSplitSound recorder = new ucSplitSound { Dock = DockStyle.Fill };
        static readonly TextBox etalon = new TextBox { Dock = DockStyle.Top, Text = ConfigurationManager.AppSettings["Etalon"] };
        static readonly TextBox result = new TextBox { Dock = DockStyle.Bottom, Multiline = true, Height = 80 };
        static readonly TTextToSpeech speech = new TTextToSpeech { BaseUrl = ConfigurationManager.AppSettings["SpeechServiceUrl"] };

        [STAThread]
        private static int Main(string[] args)
        {
            int seconds = 0;
            if (args.Length != 0 && (args.Length != 2 || args[0] != "--record" || !int.TryParse(args[1], out seconds)))
            {
                Console.Error.WriteLine("Параметры: [--record секунды]");
                return 2;
            }
            var settings = ConfigurationManager.AppSettings;
            // служба ответов (заменитель) работает по https с сертификатом, сделанным при ее запуске: принимается этот сертификат
            string certificate = settings["VoiceServiceCertificate"];
            string hash = File.Exists(certificate) ? new X509Certificate(certificate).GetCertHashString() : null;
            ServicePointManager.ServerCertificateValidationCallback = (sender, received, chain, errors) =>
                errors == SslPolicyErrors.None || received.GetCertHashString() == hash;
            speech.OnError += message => Show(message);

            var form = new Form { Text = settings["QuestionText"], Size = new Size(640, 480) };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            buttons.Controls.Add(Button("Текст ответа", ShowText));
            buttons.Controls.Add(Button("Проверить", () => Check(result.Text)));
            buttons.Controls.Add(Button("Озвучить", () => speech.PlayAsync(result.Text)));
            buttons.Controls.Add(Button("Стоп", speech.Stop));
            form.Controls.Add(recorder);
            form.Controls.Add(etalon);
            form.Controls.Add(result);
            form.Controls.Add(buttons);
            recorder.MinSeconds = int.Parse(settings["MinSeconds"]);
            recorder.MaxSeconds = int.Parse(settings["MaxSeconds"]);
            recorder.InitializeWithQuestion(settings["StudySessionID"], settings["NodeID"], settings["VoiceServiceUrl"], settings["QuestionText"]);
            if (seconds > 0)
                form.Shown += (sender, e) => Record(form, seconds);
            Application.Run(form);
            return 0;
        }

        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).First();
        }

        static Button Button(string text, Action click)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (sender, e) => click();
            return button;
        }

        static void ShowText()
        {
            try
            {
                result.Text = recorder.GetResultText();
                Show("Текст ответа: " + result.Text);
            }
            catch (Exception ex)
            {
                Show("Отказ: " + ex.Message);
            }
        }

        static void Check(string target)
        {
            try
            {
                Show("Близость к эталону: " + recorder.CheckSemanticNet(ConfigurationManager.AppSettings["SemanticServiceUrl"], etalon.Text, target));
            }
            catch (Exception ex)
            {
                Show("Ошибка проверки: " + ex.Message);
            }
        }

        static void Show(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// Запись ответа заданное время (как кнопками элемента) и вызовы страницы по ее концу: шаги по таймеру формы,
        /// каждый - когда предыдущий закончен.
        /// </summary>
        static void Record(Form form, int seconds)
        {
            recorder.FileName = "VoiceRecorder-" + Guid.NewGuid().ToString("N") + ".bin";
            var list = Find<DataGridView>(recorder, "gvSentences");
            var play = Find<Button>(recorder, "btPlay");
            var watch = Stopwatch.StartNew();
            recorder.StartRecord();
            Show("Запись: " + seconds + " с");
            ShowText(); // текст, запрошенный до конца записи: элемент отказывает
            var steps = new Queue<Func<bool>>(new Func<bool>[]
            {
                () => watch.Elapsed.TotalSeconds >= seconds,
                () => { recorder.StopRecord(); watch.Restart(); return true; },
                // фрагменты распознаются и отправляются в пуле потоков
                () => watch.Elapsed.TotalSeconds > 3 && !recorder.GetContainsErrors() || watch.Elapsed.TotalSeconds > 15,
                () =>
                {
                    Show("Список фрагментов (" + Path.Combine(Path.GetTempPath(), recorder.FileName) + "):");
                    foreach (DataGridViewRow row in list.Rows)
                        Show(string.Join(" | ", row.Cells.Cast<DataGridViewCell>().Select(c => c.FormattedValue)));
                    ShowText();
                    Check(result.Text);
                    Check("Компьютер печатает документы на принтере.");
                    // первый фрагмент - кнопкой элемента
                    list.ClearSelection();
                    list.Rows[0].Selected = true;
                    play.PerformClick();
                    watch.Restart();
                    return true;
                },
                () => watch.Elapsed.TotalSeconds > 1 && play.Enabled,
                () =>
                {
                    // озвучка в другом потоке: WaveOut, созданный в потоке формы, сообщает о конце через него же
                    var speak = new Thread(() => speech.Play(result.Text.Length > 0 ? result.Text : etalon.Text));
                    speak.Start();
                    speak.Join();
                    Show("Озвучено.");
                    form.Close();
                    return true;
                }
            });
            var timer = new System.Windows.Forms.Timer { Interval = 250 };
            timer.Tick += (sender, e) =>
            {
                while (steps.Count > 0 && steps.Peek()())
                    steps.Dequeue();
                if (steps.Count == 0)
                    timer.Stop();
            };
            timer.Start();
        }
    }
}
