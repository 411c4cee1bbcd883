// Stand-in for the voice saver service (the WCF service IVoiceSaver of 030's VoiceService/Reference.cs), to which
// 030's ucSplitSound uploads each recognised fragment of an answer (SaveAnswerFragment) and removes a deleted one
// (RemoveAnswerFragment), and which can't be had here. `VoiceService.exe <port> <folder>` hosts IVoiceSaver with
// Mono's ServiceHost at https://127.0.0.1:<port>/VoiceService, with the binding the control builds (WSHttpBinding,
// Transport security; no limit on the message's size). A fragment is kept in <folder>/<studySessionID>/<nodeID>/ as
// <orderNumber>.wav (its sound as sent; the extension is its commpressionCode, wav from the control) and
// <orderNumber>.txt (the recognised text, then the question's text on the next line). The https certificate (CN and
// IP 127.0.0.1, self-signed) is made at start by Debian's openssl into <temp>/VoiceService-<port>/.mono/httplistener/
// <port>.cer and .pvk, where Mono's HttpListener looks for the certificate of a port (its ApplicationData folder,
// XDG_CONFIG_HOME, is pointed there for this process); a key that Mono's TLS can't use (a part of it with a zero top
// byte) is made again. A client accepts it by its own
// ServicePointManager.ServerCertificateValidationCallback (the certificate is not trusted). Each reply closes its
// connection: Mono's WCF client called on a window's thread waits for the reply on a reused https connection until
// its timeout (the read's continuation is posted to the window's queue, which the waiting thread blocks).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using Campus.Learning.VoiceRecognition.Component.VoiceService;

namespace Campus.Stubs.VoiceService
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port;
            if (args.Length != 2 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: VoiceService.exe <port> <folder>");
                return 2;
            }
            string certificates = MakeCertificate(port);
            var binding = new WSHttpBinding(SecurityMode.Transport) { MaxReceivedMessageSize = int.MaxValue, ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max };
            var host = new ServiceHost(new VoiceSaver(Path.GetFullPath(args[1])), new Uri("https://127.0.0.1:" + port + "/VoiceService"));
            host.AddServiceEndpoint(typeof(IVoiceSaver), binding, "");
            host.Open();
            Console.WriteLine("Voice service: https://127.0.0.1:{0}/VoiceService, fragments in {1}, certificate {2} (pid {3})",
                port, Path.GetFullPath(args[1]), Path.Combine(certificates, port + ".cer"), Process.GetCurrentProcess().Id);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }

        /// <summary>Самоподписанный сертификат порта в папке, где его ищет HttpListener Mono; возвращает эту папку</summary>
        private static string MakeCertificate(int port)
        {
            string config = Path.Combine(Path.GetTempPath(), "VoiceService-" + port), folder = Path.Combine(config, ".mono", "httplistener");
            Directory.CreateDirectory(folder);
            string key = Path.Combine(config, "key.pem"), certificate = Path.Combine(config, "certificate.pem"), pvk = Path.Combine(folder, port + ".pvk");
            do
            {
                OpenSsl("req -x509 -newkey rsa:2048 -nodes -days 30 -subj /CN=127.0.0.1 -addext subjectAltName=IP:127.0.0.1 -keyout \"" + key + "\" -out \"" + certificate + "\"");
                OpenSsl("rsa -in \"" + key + "\" -outform PVK -pvk-none -out \"" + pvk + "\"");
            }
            while (!IsServedByMonoTls(pvk));
            OpenSsl("x509 -in \"" + certificate + "\" -outform DER -out \"" + Path.Combine(folder, port + ".cer") + "\"");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            return folder;
        }

        /// <summary>
        /// Ключ, с которым сервер TLS Mono (btls) ведет рукопожатие: ни одна часть закрытого ключа (D, P, Q, DP, DQ, InverseQ)
        /// не короче своего поля. Mono передает ключ в btls в DER с нулевым старшим байтом такой части, btls отвергает эту
        /// запись, и HttpListener закрывает каждое https-соединение (так было примерно с каждым десятым ключом openssl)
        /// </summary>
        private static bool IsServedByMonoTls(string pvk)
        {
            var rsa = new RSACryptoServiceProvider();
            rsa.ImportCspBlob(File.ReadAllBytes(pvk).Skip(24).ToArray()); // за заголовком PVK (24 байта) - ключ CryptoAPI
            RSAParameters key = rsa.ExportParameters(true);
            return new[] { key.D, key.P, key.Q, key.DP, key.DQ, key.InverseQ }.All(part => part[0] != 0);
        }

        private static void OpenSsl(string arguments)
        {
            var info = new ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (Process process = Process.Start(info))
            {
                string error = process.StandardError.ReadToEnd() + process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new Exception("openssl " + arguments + ": код " + process.ExitCode + ": " + error);
            }
        }
    }

    /// <summary>Сервис сохранения фрагментов ответа: звук и текст каждого фрагмента - файлы в папке</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    class VoiceSaver : IVoiceSaver
    {
        private readonly string folder;

        public VoiceSaver(string folder)
        {
            this.folder = folder;
        }

        private string FragmentPath(Guid studySessionID, Guid nodeID, int orderNumber)
        {
            return Path.Combine(folder, studySessionID.ToString(), nodeID.ToString(), orderNumber.ToString());
        }

        /// <summary>
        /// Ответ закрывает соединение: клиент WCF Mono, вызванный из потока окна (ucSplitSound удаляет фрагмент по кнопке),
        /// на повторно используемом https-соединении ждет ответа до тайм-аута (продолжение чтения уходит в очередь окна)
        /// </summary>
        private static void CloseConnection()
        {
            var response = new HttpResponseMessageProperty();
            response.Headers.Add("Connection", "close");
            OperationContext.Current.OutgoingMessageProperties[HttpResponseMessageProperty.Name] = response;
        }

        public void SaveAnswerFragment(Guid studySessionID, Guid nodeID, byte[] soundData, int orderNumber, string commpressionCode, int bitrate, string recognizedText, string QuestionText)
        {
            CloseConnection();
            string path = FragmentPath(studySessionID, nodeID, orderNumber);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path + "." + commpressionCode, soundData);
            File.WriteAllText(path + ".txt", recognizedText + "\n" + QuestionText + "\n", new UTF8Encoding(false));
            Console.WriteLine("saved {0}.{1} ({2} bytes, {3} Hz): {4}", path, commpressionCode, soundData.Length, bitrate, recognizedText);
        }

        public void RemoveAnswerFragment(Guid studySessionID, Guid nodeID, int orderNumber)
        {
            CloseConnection();
            string path = FragmentPath(studySessionID, nodeID, orderNumber);
            foreach (string file in Directory.Exists(Path.GetDirectoryName(path)) ? Directory.GetFiles(Path.GetDirectoryName(path), orderNumber + ".*") : new string[0])
                File.Delete(file);
            Console.WriteLine("removed {0}", path);
        }

        public void SaveWord(string word, byte[] Sound, Guid StudySessionID, string CommpressionCode, int Bitrate)
        {
            // ucSplitSound не вызывает
            throw new NotSupportedException("SaveWord");
        }
    }
}
