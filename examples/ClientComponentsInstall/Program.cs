using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;

namespace Campus.Examples.ClientComponentsInstall
{
    /// <summary>
    /// Часть InstallUtil для действия установщика клиентских компонентов (014):
    /// ClientComponentsInstall.exe [/u] /applocation=&lt;папка&gt; [сборка]
    /// (installutil из Mono не дает установщику Context с параметрами, а при /u тоже вызывает Install).
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string assemblyPath = Path.Combine(folder, "Campus.Learning.ClientComponents.Install.dll");
            bool uninstall = false;
            // параметры задаются прямо: InstallContext из Mono оставляет "/" в имени параметра и переводит значение в нижний регистр
            InstallContext context = new InstallContext();
            foreach (string arg in args)
            {
                int index = arg.IndexOf('=');
                if (arg == "/u" || arg == "/uninstall")
                    uninstall = true;
                else if (arg.StartsWith("/") && index > 0)
                    context.Parameters[arg.Substring(1, index - 1)] = Path.GetFullPath(arg.Substring(index + 1));
                else
                    assemblyPath = Path.GetFullPath(arg);
            }

            // рабочая папка действия %systemroot%\system32\ - папка рядом с примером (Mono меняет в ней "\" на "/", кроме последнего)
            Directory.SetCurrentDirectory(folder);
            Directory.CreateDirectory(Path.Combine("%systemroot%", "system32\\"));

            int result = 0;
            foreach (Type type in Assembly.LoadFrom(assemblyPath).GetTypes())
            {
                RunInstallerAttribute attribute = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                if (!type.IsSubclassOf(typeof(Installer)) || attribute == null || !attribute.RunInstaller)
                    continue;
                Installer installer = (Installer)Activator.CreateInstance(type);
                installer.Context = context;
                IDictionary state = new Hashtable();
                string step = uninstall ? "Uninstall" : "Install";
                try
                {
                    if (uninstall)
                        installer.Uninstall(state);
                    else
                    {
                        installer.Install(state);
                        installer.Commit(state);
                    }
                    Console.WriteLine(type.FullName + ": " + step + " выполнен");
                }
                catch (Exception exp)
                {
                    Console.WriteLine(type.FullName + ": " + step + " не выполнен: " + exp.Message.Split('\n')[0]);
                    if (!uninstall)
                        installer.Rollback(state);
                    result = 1;
                }
            }
            return result;
        }
    }
}
