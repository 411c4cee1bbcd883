using System;
using System.IO;
using Campus.BaseEngine.Utils;
using Campus.Learning.Exchange.Common;
using Campus.Learning.Exchange.Common.Intrerfaces;

namespace Campus.Learning.Exchange
{
    /// <summary>
    /// Обмен профилями LIC (018) из командной строки:
    ///   export &lt;архив&gt; - профиль из архива .sydalor в %APPDATA%\SYDALOR\LIC\&lt;номер договора&gt; (со слиянием оценок);
    ///   import &lt;папка&gt; &lt;номер договора&gt; - профиль этой машины в &lt;папка&gt;/profile.sydalor;
    ///   path [&lt;папка каталога&gt;] - путь каталога в web.config сайта (папка DBPath): показать или задать.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            string command = args.Length > 0 ? args[0] : "";
            if (!(command == "export" && args.Length == 2 || command == "import" && args.Length == 3 || command == "path" && args.Length <= 2))
            {
                Console.WriteLine("Campus.Learning.Exchange.exe export <архив> | import <папка> <номер договора> | path [<папка каталога>]");
                return 2;
            }
            var controller = new TController();
            var manager = controller.Services.GetService<IExchangeManager>();
            var updater = controller.Services.GetService<IProductPathUpdater>();
            // папки настроек - от папки программы, архив - от текущей папки (7z работает в папке ArchiverPath)
            string home = AppDomain.CurrentDomain.BaseDirectory;
            manager.ArchiverPath = Path.Combine(home, manager.ArchiverPath);
            manager.CompressorPath = Path.Combine(home, manager.CompressorPath);
            updater.ConfigPath = Path.Combine(home, updater.ConfigPath);
            int result = 0;
            manager.Entry += (sender, e) => Console.WriteLine("{0}: {1}", e.Value.Key, e.Value.Value);
            manager.Error += (sender, e) =>
            {
                Console.WriteLine("Ошибка: {0}{1}", e.Value.Message, e.Value.InnerException == null ? "" : " (" + e.Value.InnerException.Message + ")");
                result = 1;
            };
            manager.Complete += (sender, e) => Console.WriteLine("Завершено");

            if (command == "export")
                manager.Export(Path.GetFullPath(args[1]));
            else if (command == "import")
                manager.Import(args[1], args[2]);
            else
            {
                try
                {
                    if (args.Length == 2)
                        updater.SetPath(args[1]);
                    Console.WriteLine(updater.GetPath());
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Ошибка: {0}", ex.Message);
                    result = 1;
                }
            }
            return result;
        }
    }
}
