using System;
using System.Data;
using System.IO;
using System.Reflection;
using Campus.Learning.Common;

namespace Campus.Learning.Special
{
    /// <summary>
    /// Защита строк результатов обучения (сборка поставляется внутри Campus.Learning.Common, ресурс rsSpecial.licla).
    /// Шифрование выполняет библиотека защиты строк (TInnerRowGuard), переданная файлом (ресурс rsSpecial.liclb):
    /// пока объект жив, сборка библиотеки находится по этому файлу.
    /// </summary>
    public class Special : IRowSpecial, IDisposable
    {
        private readonly string libPath;

        public Special(string libPath)
        {
            this.libPath = libPath;
            AppDomain.CurrentDomain.AssemblyResolve += ResolveLib;
        }

        private Assembly ResolveLib(object sender, ResolveEventArgs args)
        {
            if (new AssemblyName(args.Name).Name == typeof(IRowSpecial).Assembly.GetName().Name && File.Exists(libPath))
                return Assembly.LoadFrom(libPath);
            return null;
        }

        public void Save(DataRow row, DataColumn hashColumn, string key)
        {
            TInnerRowGuard.Save(row, hashColumn, TInnerRowGuard.GetKey(key));
        }

        public void Restore(DataRow row, DataColumn hashColumn, string key)
        {
            TInnerRowGuard.Restore(row, hashColumn, TInnerRowGuard.GetKey(key));
        }

        public void Dispose()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= ResolveLib;
        }
    }
}
