// Stand-in for the speech service of 030 TTextToSpeech (Google Translate's translate_tts at its BaseUrl), which can't
// be had here. `SpeechService.exe <port>` serves on 127.0.0.1:<port> any path (TTextToSpeech's BaseUrl is
// `http://127.0.0.1:<port>/translate_tts?ie=UTF-8&tl=ru&…&q=`): the text of the query's `q` (UTF-8, as
// TTSApi.innerPlay encodes it with HttpUtility.UrlEncode) is spoken by Debian's espeak-ng in the voice of the
// language `tl` (Russian when absent) and the answer is that speech as MP3 (audio/mpeg), encoded by Debian's lame.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace Campus.Stubs.SpeechService
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port;
            if (args.Length != 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: SpeechService.exe <port>");
                return 2;
            }
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Speech service: http://127.0.0.1:{0}/translate_tts?ie=UTF-8&tl=ru&q= (pid {1})", port, Process.GetCurrentProcess().Id);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    var query = HttpUtility.ParseQueryString(context.Request.Url.Query, Encoding.UTF8);
                    string text = query["q"];
                    if (string.IsNullOrWhiteSpace(text))
                        Answer(context.Response, 400, "text/plain", Encoding.UTF8.GetBytes("q: нет текста"));
                    else
                    {
                        byte[] mp3 = Speak(text, string.IsNullOrEmpty(query["tl"]) ? "ru" : query["tl"]);
                        Answer(context.Response, 200, "audio/mpeg", mp3);
                        Console.WriteLine("{0} bytes: {1}", mp3.Length, text);
                    }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                    Answer(context.Response, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
                }
            }
        }

        private static void Answer(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        /// <summary>Текст, произнесенный espeak-ng голосом языка voice, в MP3 через lame</summary>
        private static byte[] Speak(string text, string voice)
        {
            string wav = Path.GetTempFileName(), mp3 = wav + ".mp3";
            try
            {
                // текст - через стандартный ввод (UTF-8), чтобы не разбирать его как ключи командной строки
                Run("espeak-ng", "-b 1 -v " + voice.Replace("\"", "") + " --stdin -w \"" + wav + "\"", text);
                Run("lame", "--quiet \"" + wav + "\" \"" + mp3 + "\"", null);
                return File.ReadAllBytes(mp3);
            }
            finally
            {
                File.Delete(wav);
                File.Delete(mp3);
            }
        }

        private static void Run(string program, string arguments, string input)
        {
            var info = new ProcessStartInfo(program, arguments)
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardError = true };
            using (Process process = Process.Start(info))
            {
                if (input != null)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(input);
                    process.StandardInput.BaseStream.Write(bytes, 0, bytes.Length);
                }
                process.StandardInput.Close();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new Exception(program + ": код " + process.ExitCode + ": " + error);
            }
        }
    }
}
