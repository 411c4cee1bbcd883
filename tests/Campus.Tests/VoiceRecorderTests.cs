using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using Campus.Learning.VoiceRecognition.Component;
using Xunit;

namespace Campus.Tests
{
    /// <summary>
    /// Элемент WinForms с устройством - после всех остальных тестов процесса: сразу после его тестов (закрытие формы в
    /// X11 Mono) новые базы SQLite в том же процессе порой оставались пустыми (открытая транзакция, файл 0 байт)
    /// </summary>
    [CollectionDefinition("VoiceRecorder", DisableParallelization = true)]
    public class VoiceRecorderCollection
    {
    }

    /// <summary>
    /// Запись устного ответа (030 ucSplitSound) на заменителе звукового устройства (stubs/winmm): микрофон - WAV из
    /// espeak-ng с тремя фразами, распознавание - stubs/RecognitionService по тексту, из которого сделан звук.
    /// </summary>
    [Collection("VoiceRecorder")]
    public class VoiceRecorderTests : IDisposable
    {
        static readonly string[] phrases = { "Мой город стоит на большой реке", "Летом в парках много людей", "Зимой улицы покрыты снегом" };
        readonly string folder = Path.Combine(Path.GetTempPath(), "VoiceRecorderTests" + Guid.NewGuid().ToString("N"));
        readonly string root;
        Process recognition, voice;

        public VoiceRecorderTests()
        {
            Directory.CreateDirectory(folder);
            root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
        }

        public void Dispose()
        {
            foreach (Process service in new[] { recognition, voice })
                if (service != null && !service.HasExited)
                    service.Kill();
            ServicePointManager.ServerCertificateValidationCallback = null;
            Directory.Delete(folder, true);
        }

        [Fact]
        public void RecordedAnswerIsSplitRecognisedUploadedAndGivesItsText()
        {
            if (!MetaDataTests.XServer.Ensure())
                return;
            string wav = Path.Combine(folder, "answer.wav");
            string ssml = "<speak>" + string.Concat(phrases.Select(p => p + ".<break time=\"1500ms\"/>")) + "</speak>";
            using (var espeak = Process.Start(new ProcessStartInfo("espeak-ng", "-v ru -m -w \"" + wav + "\" '" + ssml + "'") { UseShellExecute = false }))
                espeak.WaitForExit();
            File.WriteAllLines(Path.Combine(folder, "answer.txt"), phrases);
            Environment.SetEnvironmentVariable("WINMM_RECORD_WAV", wav);
            int port = FreePort();
            recognition = Start(Path.Combine(root, "stubs", "RecognitionService", "bin", "Debug", "net48", "RecognitionService.exe"), port + " \"" + Path.Combine(folder, "answer.txt") + "\"");
            RecognitionUrl = "http://127.0.0.1:" + port + "/speech-api/v1/recognize?lang=ru-RU";
            // служба ответов (заменитель) по https; ее сертификат, сделанный при запуске, принимается, как в примере
            port = FreePort();
            string answers = Path.Combine(folder, "answers");
            voice = Start(Path.Combine(root, "stubs", "VoiceService", "bin", "Debug", "net48", "VoiceService.exe"), port + " \"" + answers + "\"");
            string hash = new X509Certificate(Path.Combine(Path.GetTempPath(), "VoiceService-" + port, ".mono", "httplistener", port + ".cer")).GetCertHashString();
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => certificate.GetCertHashString() == hash;
            string serviceUrl = "https://127.0.0.1:" + port + "/VoiceService";
            Guid session = Guid.NewGuid(), node = Guid.NewGuid();

            string text = null;
            Exception error = null;
            var ui = new Thread(() =>
            {
                var form = new Form();
                var recorder = new ucSplitSound { Dock = DockStyle.Fill, MinSeconds = 3, MaxSeconds = 60 };
                form.Controls.Add(recorder);
                recorder.InitializeWithQuestion(session.ToString(), node.ToString(), serviceUrl, "Ваш город");
                var timer = new System.Windows.Forms.Timer { Interval = 250 };
                var watch = Stopwatch.StartNew();
                form.Shown += (sender, e) => { recorder.StartRecord(); timer.Start(); };
                timer.Tick += (sender, e) =>
                {
                    try
                    {
                        if (watch.Elapsed.TotalSeconds < 11)
                            return;
                        if (watch.Elapsed.TotalSeconds < 12)
                        {
                            recorder.StopRecord();
                            return;
                        }
                        // фрагменты распознаются и отправляются в пуле потоков
                        if ((recorder.GetContainsErrors() || Directory.GetFiles(answers, "*.txt", SearchOption.AllDirectories).Length < phrases.Length) && watch.Elapsed.TotalSeconds < 30)
                            return;
                        timer.Stop();
                        text = recorder.GetResultText();
                    }
                    catch (Exception ex)
                    {
                        timer.Stop();
                        error = ex;
                    }
                    form.Close();
                };
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(60000));
            Assert.Null(error);
            Assert.Equal(string.Concat(phrases.Select(p => p + ". ")), text);
            string saved = Path.Combine(answers, session.ToString(), node.ToString());
            for (int i = 1; i <= phrases.Length; i++)
            {
                Assert.Equal(new[] { phrases[i - 1], "Ваш город" }, File.ReadAllLines(Path.Combine(saved, i + ".txt")));
                Assert.True(new FileInfo(Path.Combine(saved, i + ".wav")).Length > 8000); // больше половины секунды звука
            }
        }

        [Fact]
        public void ResultTextIsRefusedForAnAnswerShorterThanMinSeconds()
        {
            if (!MetaDataTests.XServer.Ensure())
                return;
            using (var recorder = new ucSplitSound { MinSeconds = 3, MaxSeconds = 60 })
            {
                recorder.Initialize(Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), "");
                Assert.Contains("Длительность записи", Assert.Throws<Exception>(() => recorder.GetResultText()).Message);
            }
        }

        /// <summary>
        /// Адрес распознавания - настройка компонента (applicationSettings программы): здесь - на заменитель.
        /// </summary>
        static string RecognitionUrl
        {
            set
            {
                var settings = (ApplicationSettingsBase)typeof(ucSplitSound).Assembly.GetType("Campus.Learning.VoiceRecognition.Component.Properties.Settings").GetProperty("Default").GetValue(null, null);
                settings["SpeechRecognitionUrl"] = value;
            }
        }

        static Process Start(string exe, string arguments)
        {
            var process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            process.StandardOutput.ReadLine(); // служба слушает
            return process;
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
