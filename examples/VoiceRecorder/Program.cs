using System;
using System.Configuration;
using System.Drawing;
using System.Net;
using System.Net.Security;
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
            // служба ответов (заменитель) работает по https с сертификатом, сделанным при ее запуске: он принимается для ее адреса
            string voiceHost = new Uri(settings["VoiceServiceUrl"]).Host;
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
                errors == SslPolicyErrors.None || (sender as HttpWebRequest) != null && ((HttpWebRequest)sender).RequestUri.Host == voiceHost;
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
        /// Запись ответа заданное время (как кнопками элемента) и вызовы страницы по ее концу.
        /// </summary>
        static void Record(Form form, int seconds)
        {
            recorder.FileName = "VoiceRecorder-" + recorder.GetHashCode() + ".bin";
            recorder.StartRecord();
            Show("Запись: " + seconds + " с");
            ShowText(); // текст, запрошенный до конца записи: элемент отказывает
            var timer = new System.Windows.Forms.Timer { Interval = seconds * 1000 };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                recorder.StopRecord();
                // фрагменты распознаются и отправляются в пуле потоков: ждем, пока у всех не будет состояния
                var wait = new System.Windows.Forms.Timer { Interval = 500 };
                int ticks = 0;
                wait.Tick += (s, a) =>
                {
                    if (recorder.GetContainsErrors() && ++ticks < 20)
                        return;
                    wait.Stop();
                    Thread.Sleep(2000);
                    Show("Список фрагментов: " + System.IO.Path.Combine(System.IO.Path.GetTempPath(), recorder.FileName));
                    ShowText();
                    Check(result.Text);
                    Check("Компьютер печатает документы на принтере.");
                    // озвучка в другом потоке: WaveOut, созданный в потоке формы, сообщает о конце через него же
                    var play = new Thread(() => speech.Play(result.Text.Length > 0 ? result.Text : etalon.Text));
                    play.Start();
                    play.Join();
                    Show("Озвучено.");
                    form.Close();
                };
                wait.Start();
            };
            timer.Start();
        }
    }
}
