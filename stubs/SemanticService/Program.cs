// Stand-in for the TextAnalyst semantic service (an ASMX web service, SOAP 1.1), which 030's
// ucSplitSound.CheckSemanticNet(url, etalon, target) calls through its proxy TextAnalystService (Semantics/service),
// and which can't be had here. `SemanticService.exe <port>` serves on 127.0.0.1:<port> any path (the url is
// `http://127.0.0.1:<port>/TextAnalystService.asmx`) the one operation the proxy calls: a POST of the SOAP 1.1 request
// with SOAPAction "http://tempuri.org/CompareTexts" and CompareTexts(etalon, target) in the namespace
// http://tempuri.org/ gets CompareTextsResponse/CompareTextsResult, a number from 0 to 1: the share of the etalon's
// words (without repeats, letter case aside) that are found in the target. Anything else gets a SOAP fault.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace Campus.Stubs.SemanticService
{
    static class Program
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Tempuri = "http://tempuri.org/";

        static int Main(string[] args)
        {
            int port;
            if (args.Length != 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: SemanticService.exe <port>");
                return 2;
            }
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Semantic service: http://127.0.0.1:{0}/TextAnalystService.asmx (pid {1})", port, Process.GetCurrentProcess().Id);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                XElement answer;
                int status = 200;
                try
                {
                    string action = (context.Request.Headers["SOAPAction"] ?? "").Trim('"');
                    if (context.Request.HttpMethod != "POST" || action != "http://tempuri.org/CompareTexts")
                        throw new ArgumentException("Неизвестная операция: " + context.Request.HttpMethod + " " + action);
                    XElement request;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        request = XDocument.Load(reader).Root.Element(Soap + "Body").Element(Tempuri + "CompareTexts");
                    if (request == null)
                        throw new ArgumentException("Нет CompareTexts в теле запроса");
                    string etalon = (string)request.Element(Tempuri + "etalon") ?? "", target = (string)request.Element(Tempuri + "target") ?? "";
                    double result = CompareTexts(etalon, target);
                    answer = new XElement(Tempuri + "CompareTextsResponse", new XElement(Tempuri + "CompareTextsResult", XmlConvert.ToString(result)));
                    Console.WriteLine("{0}: «{1}» / «{2}»", XmlConvert.ToString(result), etalon, target);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                    status = 500;
                    answer = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", ex.Message));
                }
                var envelope = new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", answer)));
                byte[] body = Encoding.UTF8.GetBytes(envelope.Declaration + envelope.ToString(SaveOptions.DisableFormatting));
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        /// <summary>Доля слов эталона (без повторов, без учета регистра), которые есть в проверяемом тексте</summary>
        private static double CompareTexts(string etalon, string target)
        {
            var etalonWords = Words(etalon).Distinct().ToList();
            if (etalonWords.Count == 0)
                return 0;
            var targetWords = Words(target).ToList();
            return (double)etalonWords.Count(targetWords.Contains) / etalonWords.Count;
        }

        private static string[] Words(string text)
        {
            return Regex.Matches(text.ToLowerInvariant().Replace('ё', 'е'), @"\w+").Cast<Match>().Select(match => match.Value).ToArray();
        }
    }
}
