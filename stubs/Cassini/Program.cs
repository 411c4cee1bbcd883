// Stand-in for UltiDev Cassini Web Server for ASP.NET 2.0 (UltiDevCassinWebServer2.exe), which can't be had here.
// 020 starts it as `UltiDevCassinWebServer2.exe /run "<dir>" <defaultPage> <port> nobrowser`; it hosts the ASP.NET
// application in <dir> (System.Web.Hosting, see Host.cs) and serves it on 127.0.0.1:<port> until it is stopped,
// restarting it (a new application domain) when web.config, Global.asax, bin or App_Code/App_GlobalResources/App_Browsers
// change, as ASP.NET does.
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

            // ASP.NET's own restart (its file watchers call HttpRuntime.UnloadAppDomain, which unloads the domain from a
            // thread-pool thread inside it) corrupts the memory of Mono 6.8 now and then: a crash in mono_domain_free, or
            // a hang. Its watchers are off (Mono's FileSystemWatcher does nothing with MONO_MANAGED_WATCHER=disabled),
            // and the server restarts the application itself, from this thread, when one of the files it watches changes.
            Environment.SetEnvironmentVariable("MONO_MANAGED_WATCHER", "disabled");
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

                // a change of web.config, Global.asax, bin or App_Code/App_GlobalResources/App_Browsers unloads the
                // domain once the requests in progress are answered (AppDomain.Unload returns when it is gone), and a new
                // one is made then
                string files = Files(dir);
                try
                {
                    do
                    {
                        Thread.Sleep(1000);
                        host.Ping();
                    }
                    while (Files(dir) == files);
                    host.Stop();
                    AppDomain.Unload(host.Domain);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>The files on whose change ASP.NET restarts an application, with their times and sizes.</summary>
        static string Files(string dir)
        {
            var files = Directory.GetFiles(dir).Where(file => new[] { "web.config", "global.asax" }.Contains(Path.GetFileName(file).ToLowerInvariant()))
                .Concat(new[] { "bin", "App_Code", "App_GlobalResources", "App_Browsers" }.Select(folder => Path.Combine(dir, folder))
                    .Where(Directory.Exists).SelectMany(folder => Directory.GetFiles(folder, "*", SearchOption.AllDirectories)));
            return string.Join("\n", files.OrderBy(file => file).Select(file => new FileInfo(file))
                .Select(info => info.FullName + " " + info.LastWriteTimeUtc.Ticks + " " + (info.Exists ? info.Length : -1)));
        }
    }
}
