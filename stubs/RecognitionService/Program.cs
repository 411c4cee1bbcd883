// Заменитель службы распознавания речи (Google Speech API v1, адрес - настройка SpeechRecognitionUrl компонента 030):
// ни один пакет здесь не распознает русскую речь, поэтому служба отвечает на каждый присланный FLAC (POST, audio/x-flac)
// следующей строкой файла с текстом, по которому был сделан звук ответа, в JSON, который читает TSentenceRecognizer
// (status, hypotheses: utterance, confidence). Тело не FLAC или строки кончились - status 5 (не распознано).
// `RecognitionService.exe <port> <transcript.txt>` слушает http://127.0.0.1:<port>/.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace Campus.Stubs.RecognitionService
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port;
            if (args.Length != 2 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: RecognitionService.exe <port> <transcript.txt>");
                return 2;
            }
            var lines = new Queue<string>(File.ReadAllLines(args[1]).Select(l => l.Trim()).Where(l => l.Length > 0));
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Recognition service: http://127.0.0.1:{0}/ (pid {1}), {2} lines", port, Process.GetCurrentProcess().Id, lines.Count);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                byte[] flac = body.ToArray();
                bool isFlac = context.Request.HttpMethod == "POST" && flac.Length > 4 && Encoding.ASCII.GetString(flac, 0, 4) == "fLaC";
                object result;
                if (isFlac && lines.Count > 0)
                {
                    string line = lines.Dequeue();
                    result = new { status = 0, hypotheses = new[] { new { utterance = line, confidence = 0.9 } } };
                    Console.WriteLine("{0} bytes of FLAC: {1}", flac.Length, line);
                }
                else
                {
                    result = new { status = 5, hypotheses = new object[0] };
                    Console.WriteLine("{0} bytes ({1}): not recognised", flac.Length, isFlac ? "no lines left" : "not FLAC");
                }
                byte[] answer = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(result));
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }
    }
}
