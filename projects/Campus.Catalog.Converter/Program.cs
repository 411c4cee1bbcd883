// Конвертер каталога (хост команд конвейера 011-013, в репозитории его нет): контроллер со службами, которые берут
// команды, конвейер вида продукта из PipeLineSection (как его строит TAbstractFactory 015), запуск для продукта каталога.
using System;
using System.Collections.Generic;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using Campus.Catalog.Converter.Common;
using Campus.Catalog.Converter.Common.PipeLine;
using Campus.Catalog.Converter.Scorm;
using Campus.Catalog.Converter.Scorm.NodeLoaders;
using Campus.Catalog.PasswordGenerator;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;

namespace Campus.Catalog.Converter
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Использование: Campus.Catalog.Converter.exe <TPID продукта каталога> <входной файл или папка>");
                return 2;
            }
            try
            {
                var controller = new TBaseController { ApplicationBasePath = AppDomain.CurrentDomain.BaseDirectory };
                controller.Services.RegisterService(typeof(IConfigSettings), new TAppConfigSettings());
                controller.Services.RegisterService(typeof(IDbManager), new TDbManager());
                new TDbConfigurator(controller, "", "", true).Configure();
                controller.Services.RegisterService(typeof(IPasswordGenerator), new TPasswordGenerator(controller));
                controller.Services.RegisterService(typeof(IFilesCleaner), new TFilesCleaner());
                controller.Services.RegisterService(typeof(IDiscipThemeCoordinator), new TDiscipThemeCoordinator(controller));
                var nodeLoaders = new TNodeLoadersManager();
                new TNodeLoadersConfigurator(nodeLoaders, controller).Configure();
                controller.Services.RegisterService(typeof(INodeLoadersManager), nodeLoaders);
                controller.Services.RegisterService(typeof(IWebinarQuestionRepository), new WebinarQuestionRepository(controller));
                // ворд конвертеров документов - замена stubs/Word (LibreOffice)
                controller.Services.RegisterService(typeof(TWordApplication), new TWordApplication(new Word.Application()));

                // продукт каталога
                var products = new NorlavexProgressRegister().TrainingProduct;
                controller.Services.GetService<IDbManager>()["dbCatalog"].ExecuteTable(products,
                    "select TPID, TPCode, TPKindID, TPName, TPNameNII, TPProducerCode, LoadDate from TrainingProduct where TPID = " + int.Parse(args[0]));
                if (products.Count == 0)
                {
                    Console.WriteLine("Продукт " + args[0] + " не найден в каталоге.");
                    return 1;
                }

                IPipeLine pipeLine = new TAbstractFactory(controller).GetProductLoader(products[0].TPKindID);
                var events = (IProcessEvent)pipeLine;
                events.onProcess += (sender, e) => Console.WriteLine("[" + e.EventType + "] " + e.Message + (e.MaximumPosition > 0 ? " (" + e.CurrentPosition + "/" + e.MaximumPosition + ")" : ""));
                var cleaner = new TFilesCleaner();
                var arguments = new Dictionary<string, object> { { "Prefix", "internal" }, { "Cleaner", cleaner } };
                object result = pipeLine.GetProduct(products[0], System.IO.Path.GetFullPath(args[1]), arguments);
                Console.WriteLine("Результат: " + result);
                // версия шаблона и размер архива, которые команды оставили в аргументах конвейера (для записи в каталог)
                foreach (string key in new[] { "TemplateVersion", "ZipSize" })
                    if (arguments.ContainsKey(key))
                        Console.WriteLine(key + ": " + arguments[key]);
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ошибка: " + ex);
                return 1;
            }
        }
    }
}
