/*
 * Reads and rewrites the catalog database folder kept in the web.config under ConfigPath. GetPath
 * takes the folder from the dbCatalog connection string. SetPath replaces that folder in the same
 * string and in the InitializeString of every pipeline command whose ClassName is the local-disk
 * file name generator, then saves the file. ConfigPath must be set before either call, since both
 * combine it with web.config.
 */
namespace Campus.Learning.Exchange.Common.Services
{
    using Campus.Learning.Exchange.Common.Intrerfaces;
    using System;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.XPath;

    public class TProductPathUpdater : IProductPathUpdater
    {        
        public string GetPath()
        {
            string pathConfig = Path.Combine(ConfigPath, "web.config");
            XmlDocument config = new XmlDocument();
            // With no resolver, external resources referenced by the config are not loaded.
            config.XmlResolver = null;
            config.Load(pathConfig);
            XPathNavigator nav = config.CreateNavigator();
            XPathNodeIterator iter = nav.Select(
                "/configuration/DataBaseSection/DataBase [@DataBaseName = 'dbCatalog' and @ConnectionString]");
            if (iter.MoveNext())
            {
                string sourceString = iter.Current.GetAttribute("ConnectionString", string.Empty);
                // For "Data Source=C:\Data\catalog.sga;…" group 1 is "C:\Data\", so the result
                // keeps its trailing separator.
                Match match = new Regex("Data Source=([^;]*)catalog.sga").Match(sourceString);
                if (match.Groups.Count > 1 && match.Groups[1].Success)
                {
                    return match.Groups[1].Value;
                }
                else
                {
                    throw new Exception("Невозможно определить путь до файла конфигупации");
                }
            }
            else
            {
                throw new Exception("Ошибка в файле конфигупации: отсутствует путь до базы catalog.sga");
            }            
        }

        public void SetPath(string path)
        {
            string pathConfig = Path.Combine(ConfigPath, "web.config");

            XmlDocument config = new XmlDocument();
            config.XmlResolver = null;
            config.Load(pathConfig);
            XPathNavigator nav = config.CreateNavigator();

            XPathNodeIterator iter = nav.Select(
                "/configuration/DataBaseSection/DataBase [@DataBaseName = 'dbCatalog' and @ConnectionString]");
            if (iter.MoveNext())
            {
                string sourceString = iter.Current.GetAttribute("ConnectionString", string.Empty);

                // Example: with path "C:\New" the value becomes "Data Source=C:\New\catalog.sga",
                // and the rest of the connection string is kept.
                string newString = Regex.Replace(sourceString,
                    "Data Source=[^;]*catalog.sga", string.Format("Data Source={0}", Path.Combine(path, "catalog.sga")));
                iter.Current.MoveToAttribute("ConnectionString", string.Empty);
                iter.Current.SetValue(newString);
            }

            // This runs even when no dbCatalog entry matched, so the save can still change only
            // these nodes.
            iter = nav.Select("/configuration/PipeLineSection/*/command/InitializeString[../ClassName = 'Campus.Catalog.Converter.Common.TLocalDiskFileNameGenerator']");
            while (iter.MoveNext())
            {
                // These nodes take the bare folder, without catalog.sga.
                iter.Current.SetValue(path);
            }

            // Writes back over the same web.config that was loaded.
            config.Save(pathConfig);
        }

        public string ConfigPath { get; set; }
    }
}
