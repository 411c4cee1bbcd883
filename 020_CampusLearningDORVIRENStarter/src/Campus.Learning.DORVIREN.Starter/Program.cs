/*
 * Launches a local web application from the console. It first checks that a database file exists
 * under a per-user application data folder, and stops with a console message if it does not. It
 * then sends an HTTP request to each of two local ports, and for each port that does not answer it
 * starts the web server executable serving the matching site folder. Last, it opens the login page
 * in a browser. The steps run in this order, so a missing database means no server or browser is
 * started, and any exception is printed before the program waits for Enter.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.IO;

namespace Campus.Learning.DORVIREN.Starter
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                // получаем данные файла web-сервера
                string programFiles = Environment.GetEnvironmentVariable("ProgramFiles");
                // If ProgramFiles is unset, Path.Combine throws and the outer catch reports it;
                // the resulting executable path is never checked, so a missing server only shows
                // up when a Process.Start call throws.
                programFiles = Path.Combine(programFiles,
                    "UltiDev", "Cassini Web Server for ASP.NET 2.0", "UltiDevCassinWebServer2.exe");

                // сервис обработки SCORM пакетов
                string argumentsScormPlayer = "/run \"" +
                    Path.Combine(Directory.GetParent(Directory.GetCurrentDirectory()).FullName, "ScormPlayer") +
                    "\" Default.aspx 6651 nobrowser";
                
                // основной сервис
                string argumentsMain = "/run \"" +
                    Directory.GetCurrentDirectory() +
                    "\" Default.aspx 6588 nobrowser";

                // проверка доступности базы данных
                var dirRoot = new DirectoryInfo(Path.Combine(Environment.GetEnvironmentVariable("APPDATA"), "SYDALOR", "LIC"));
                // A profile counts as imported if any direct subfolder of the root holds this
                // exact file name: root\A\dbProgressRegister.mdb passes,
                // root\A\B\dbProgressRegister.mdb does not.
                bool isDatabaseOk = false;
                if (dirRoot.Exists)
                {
                    var dirs = dirRoot.GetDirectories();
                    foreach (var dir in dirs)
                    {
                        var files = dir.GetFiles("dbProgressRegister.mdb");
                        if (files.Length > 0)
                        {
                            isDatabaseOk = true;
                            break;
                        }
                    }
                }

                // если базы нет, выходим...
                if (!isDatabaseOk)
                {
                    Console.WriteLine("ПРИЛОЖЕНИЕ НЕ МОЖЕТ БЫТЬ ЗАПУЩЕНО!!!\r\n" +
                        "Отсутствует доступ к базе данных. Возможно не импортирован профиль.\r\n\r\n"+
                        "Ипмортируйте профиль и повторите попытку...");
                    // Keeps the message on screen until Enter is pressed.
                    Console.ReadLine();
                    return;
                }

                // запуск сервиса пакетов, если еще не запущен
                WebRequest request = WebRequest.Create("http://localhost:6651/Default.aspx");
                // Any exception from the request, such as a refused connection or an HTTP error
                // status, is taken to mean the server is not running.
                try { request.GetResponse(); }
                catch(Exception)
                {
                    Process p = new Process();
                    p.StartInfo = new ProcessStartInfo()
                    {
                        FileName = programFiles,
                        Arguments = argumentsScormPlayer,
                        CreateNoWindow = true,
                        UseShellExecute = false
                    };
                    // The process is started but not waited on, so the browser may open before
                    // this server is listening.
                    p.Start();
                }

                // запуск основного сервиса, если еще не запущен
                request = WebRequest.Create("http://127.0.0.1:6588/Login.aspx");
                try { request.GetResponse(); }
                catch(Exception)
                {
                    Process p = new Process();
                    p.StartInfo = new ProcessStartInfo()
                    {
                        FileName = programFiles,
                        Arguments = argumentsMain,
                        CreateNoWindow = true,
                        UseShellExecute = false
                    };
                    p.Start();
                }

                // открытие страницы входа в браузере
                Process browser = new Process();
                browser.StartInfo = new ProcessStartInfo()
                {
                    FileName = "iexplore",
                    Arguments = @"http://localhost:6588/Login.aspx"
                };
                browser.Start();
            }
            catch (Exception ex)
            {
                // Prints the full exception text, including the stack trace, then waits for Enter.
                Console.Write("При запуске ПО Комбат произошла ошибка: " + ex.ToString());
                Console.ReadLine();
            }
        }
    }
}
