using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Campus.Tests
{
    /// <summary>
    /// Сайт 032 (разметка, bin и web.config из 032_CampusLearningWebShell/site) на профиле LicProfile, запущенный так,
    /// как его запускает стартер 020: UltiDevCassinWebServer2.exe /run "&lt;сайт&gt;" Default.aspx &lt;порт&gt; nobrowser
    /// с APPDATA профиля.
    /// </summary>
    public class SiteHost : IDisposable
    {
        public readonly LicProfile Profile = new LicProfile();
        public readonly string BaseUrl;
        private readonly Process server;

        public SiteHost()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "032_CampusLearningWebShell")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            CopyDirectory(Path.Combine(root, "032_CampusLearningWebShell", "site"), Profile.AppBase);
            CopyDirectory(Path.Combine(root, "032_CampusLearningWebShell", "ScormPlayer"), Path.Combine(Profile.Root, "ScormPlayer"));
            File.Delete(Path.Combine(Profile.Root, "ScormPlayer", "App_Data", "dbScormPlayer.mdb")); // хранилище попыток - новое
            string catalog = Path.Combine(Profile.AppBase, "App_Data", "catalog");
            Directory.CreateDirectory(catalog);
            File.Copy(Path.Combine(Profile.Root, "catalog", "catalog.sga"), Path.Combine(catalog, "catalog.sga"), true);
            // продукт примера (10 вопросов, верные ответы - a1) в каталоге сайта, как README велит его положить
            var pack = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(root, "examples", "ScormProduct", "pack.sh") + "\" 10 TP10 \"" +
                Path.Combine(root, "examples", "ScormProduct", "product") + "\" \"" + catalog + "\"") { UseShellExecute = false,
                EnvironmentVariables = { ["TMPDIR"] = Directory.CreateDirectory(Path.Combine(Profile.Root, "tmp")).FullName } }); // архиватор пишет в %TEMP%\ProductTempCatalog
            pack.WaitForExit();
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(catalog, "catalog.sga")))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "insert into FileType values (1); insert into FileInfo values (1, 10, 1, 1);";
                command.ExecuteNonQuery();
            }

            // проигрыватель SCORM (../ScormPlayer) - на свободном порту вместо 6651 из web.config
            int playerPort = FreePort();
            PlayerUrl = "http://localhost:" + playerPort + "/";
            string config = Path.Combine(Profile.AppBase, "web.config");
            File.WriteAllText(config, File.ReadAllText(config).Replace("http://localhost:6651/", PlayerUrl));
            string cassini = Path.Combine(root, "stubs", "Cassini", "bin", "ProgramFiles", "UltiDev", "Cassini Web Server for ASP.NET 2.0", "UltiDevCassinWebServer2.exe");
            player = Start(cassini, Path.Combine(Profile.Root, "ScormPlayer"), playerPort);
            int port = FreePort();
            server = Start(cassini, Profile.AppBase, port);
            BaseUrl = "http://127.0.0.1:" + port + "/";
            Root = root;
        }

        public readonly string Root;
        public readonly string PlayerUrl;
        private readonly Process player;

        /// <summary>Ждет, пока сервер сайта не поднимет приложение заново (после изменения web.config).</summary>
        public void WaitForRestart()
        {
            string line;
            do
                line = server.StandardOutput.ReadLine();
            while (line != null && !line.StartsWith("UltiDev Cassini:"));
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private Process Start(string cassini, string dir, int port)
        {
            var start = new ProcessStartInfo("mono", "\"" + cassini + "\" /run \"" + dir + "\" Default.aspx " + port + " nobrowser")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Profile.AppBase // стартер запускает серверы из папки сайта
            };
            start.EnvironmentVariables["APPDATA"] = Profile.AppData;
            // временные файлы (кэш пакетов продуктов, компиляция ASP.NET) - свои у каждого сайта тестов
            start.EnvironmentVariables["TMPDIR"] = Directory.CreateDirectory(Path.Combine(Profile.Root, "tmp")).FullName;
            Process process = Process.Start(start);
            process.StandardOutput.ReadLine(); // сервер пишет строку, когда слушает порт
            return process;
        }

        private static void CopyDirectory(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            foreach (string dir in Directory.GetDirectories(from))
                CopyDirectory(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        public void Dispose()
        {
            foreach (Process process in new[] { server, player })
            {
                process.Kill();
                process.WaitForExit();
            }
            Profile.Dispose();
        }
    }

    /// <summary>
    /// Браузер для тестов: cookie, переходы по перенаправлениям, отправка формы страницы со всеми её полями.
    /// </summary>
    public class Browser
    {
        private readonly HttpClient client;
        public string Url;
        public string Page;

        public Browser(SiteHost site)
        {
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(site.BaseUrl), Timeout = TimeSpan.FromMinutes(5) };
        }

        public Browser Get(string url)
        {
            return Read(client.GetAsync(url).Result);
        }

        /// <summary>Отправляет форму текущей страницы: её поля input, измененные значения и нажатая кнопка.</summary>
        public Browser Post(Dictionary<string, string> values)
        {
            var form = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(Page, "<input([^>]*)>"))
            {
                var attributes = new Dictionary<string, string>();
                foreach (Match a in Regex.Matches(input.Groups[1].Value, "(\\w+)=\"([^\"]*)\""))
                    attributes[a.Groups[1].Value] = WebUtility.HtmlDecode(a.Groups[2].Value);
                string type;
                if (attributes.ContainsKey("name") && (!attributes.TryGetValue("type", out type) || type == "hidden" || type == "text" || type == "password"))
                    form[attributes["name"]] = attributes.ContainsKey("value") ? attributes["value"] : "";
            }
            foreach (var value in values)
                form[FieldName(value.Key)] = value.Value;
            return Read(client.PostAsync(Url, new FormUrlEncodedContent(form)).Result);
        }

        /// <summary>Полное имя поля формы по окончанию (ID элемента).</summary>
        public string FieldName(string id)
        {
            Match name = Regex.Match(Page, "name=\"([^\"]*\\$" + Regex.Escape(id) + ")\"");
            return name.Success ? name.Groups[1].Value : id;
        }

        /// <summary>Вызов метода веб-службы сайта (SOAP 1.1, пространство имен http://tempuri.org/) с параметрами - элементами.</summary>
        public Browser Soap(string service, string method, string parameters)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, service)
            {
                Content = new StringContent("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><"
                    + method + " xmlns=\"http://tempuri.org/\">" + parameters + "</" + method + "></soap:Body></soap:Envelope>", System.Text.Encoding.UTF8, "text/xml")
            };
            request.Headers.Add("SOAPAction", "\"http://tempuri.org/" + method + "\"");
            return Read(client.SendAsync(request).Result);
        }

        public Browser Login(string contractNumber)
        {
            return Get("Login.aspx").Post(new Dictionary<string, string> { { "txtLogin", contractNumber }, { "btLogin", "Войти" } });
        }

        /// <summary>Текст страницы без разметки и скриптов.</summary>
        public string Text
        {
            get
            {
                string body = Regex.Replace(Page, "(?s)<script.*?</script>|<style.*?</style>", "");
                return Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(body, "<[^>]+>", " ")), "\\s+", " ");
            }
        }

        private Browser Read(HttpResponseMessage response)
        {
            Url = response.RequestMessage.RequestUri.ToString();
            Page = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode)
                throw new InvalidOperationException(Url + ": " + (int)response.StatusCode + " " + Text);
            return this;
        }
    }
}
