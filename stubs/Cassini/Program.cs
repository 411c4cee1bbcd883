// Stand-in for UltiDev Cassini Web Server for ASP.NET 2.0 (UltiDevCassinWebServer2.exe), which can't be had here.
// 020 starts it as `UltiDevCassinWebServer2.exe /run "<dir>" <defaultPage> <port> nobrowser`; it hosts the ASP.NET
// application in <dir> (System.Web.Hosting, see Host.cs) and serves it on 127.0.0.1:<port> until it is stopped.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web.Hosting;

namespace UltiDev.Cassini
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port;
            if (args.Length != 5 || !args[0].Equals("/run", StringComparison.OrdinalIgnoreCase) || !int.TryParse(args[3], out port)
                || !args[4].Equals("nobrowser", StringComparison.OrdinalIgnoreCase))
            {
                Console.Error.WriteLine("usage: UltiDevCassinWebServer2.exe /run \"<dir>\" <defaultPage> <port> nobrowser");
                return 2;
            }
            string dir = Path.GetFullPath(args[1]);
            if (!Directory.Exists(dir))
            {
                Console.Error.WriteLine("UltiDev Cassini: папка приложения не найдена: " + dir);
                return 1;
            }

            // The application's domain loads Host by its assembly name, which Mono looks for in the site's bin
            // folder (and the GAC) only: the exe puts a copy of itself there, as Cassini needed it in bin or the GAC.
            string self = typeof(Host).Assembly.Location;
            string copy = Path.Combine(dir, "bin", Path.GetFileName(self));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            if (!File.Exists(copy) || !File.ReadAllBytes(copy).SequenceEqual(File.ReadAllBytes(self)))
                File.Copy(self, copy, true);

            bool restart = false;
            for (int failures = 0; ; )
            {
                Host host;
                try
                {
                    host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", dir);
                    host.Start(port, args[2]);
                }
                catch (Exception ex)
                {
                    // after a restart the unloaded domain's listener may still hold the port for a moment
                    if (restart && ++failures < 120)
                    {
                        Thread.Sleep(500);
                        continue;
                    }
                    Console.Error.WriteLine("UltiDev Cassini: " + dir + " на порту " + port + ": " + ex.Message);
                    return 1;
                }
                Console.WriteLine("UltiDev Cassini: http://127.0.0.1:{0}/ -> {1} (pid {2})", port, dir, System.Diagnostics.Process.GetCurrentProcess().Id);
                restart = true;
                failures = 0;

                // ASP.NET unloads the application's domain when web.config or bin changes: a new one is made then.
                try
                {
                    while (true)
                    {
                        Thread.Sleep(1000);
                        host.Ping();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
