using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Campus.BaseEngine.Utils;
using Campus.Learning.Common;
using Campus.Learning.Common.TableLoaders;
using Campus.Learning.Exchange.Common.Intrerfaces;
using Mono.Data.Sqlite;
using Xunit;

namespace Campus.Tests
{
    /// <summary>
    /// Контроллер обмена (018) в своем домене с файлом конфигурации программы обмена (GlobalSettings);
    /// события Entry, Error, Complete записываются строками.
    /// </summary>
    public class ExchangeHost : MarshalByRefObject
    {
        private readonly List<string> events = new List<string>();
        private Campus.Learning.Exchange.Common.TController controller;

        public static ExchangeHost Start(LicProfile profile, out AppDomain domain)
        {
            string home = AppDomain.CurrentDomain.BaseDirectory;
            string config = Path.Combine(profile.Root, "exchange.config");
            File.WriteAllText(config, @"<configuration>
  <configSections><section name='GlobalSettings' type='System.Configuration.DictionarySectionHandler' /></configSections>
  <GlobalSettings>
    <add key='BasicConnectionString' value='Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0}' />
    <add key='ArchiverPath' value='" + home + @"' />
    <add key='CompressorPath' value='" + home + @"' />
    <add key='DBPath' value='" + profile.AppBase + @"' />
  </GlobalSettings>
</configuration>");
            domain = AppDomain.CreateDomain("exchange", null, new AppDomainSetup { ApplicationBase = home, ConfigurationFile = config });
            var host = (ExchangeHost)domain.CreateInstanceAndUnwrap(typeof(ExchangeHost).Assembly.FullName, typeof(ExchangeHost).FullName);
            host.Create(profile.AppData);
            return host;
        }

        public void Create(string appData)
        {
            Environment.SetEnvironmentVariable("APPDATA", appData);
            controller = new Campus.Learning.Exchange.Common.TController();
            var manager = controller.Services.GetService<IExchangeManager>();
            manager.Entry += (sender, e) => events.Add(e.Value.Key + ": " + e.Value.Value);
            manager.Error += (sender, e) => events.Add("Error: " + e.Value.Message);
            manager.Complete += (sender, e) => events.Add("Complete");
        }

        public string[] Export(string archive)
        {
            events.Clear();
            controller.Services.GetService<IExchangeManager>().Export(archive);
            return events.ToArray();
        }

        public string[] Import(string path, string contractNumber)
        {
            events.Clear();
            controller.Services.GetService<IExchangeManager>().Import(path, contractNumber);
            return events.ToArray();
        }

        public string CatalogPath(string path)
        {
            var updater = controller.Services.GetService<IProductPathUpdater>();
            if (path != null)
                updater.SetPath(path);
            return updater.GetPath();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>
    /// Обмен профилями LIC (018) через его TController: профиль - из поставляемых скриптов (LicProfile), его сессии -
    /// Data/lic-sessions.sql (занятие 1 завершено, у него лишнее состояние; занятие 3 не завершено).
    /// </summary>
    [Collection("LIC profile")]
    public class ExchangeTests
    {
        private static string ProfileFolder(LicProfile profile)
        {
            return Path.Combine(profile.AppData, "SYDALOR", "LIC", LicProfile.ContractNumber);
        }

        private static void AddSessions(LicProfile profile)
        {
            LicProfile.CreateDb(Path.Combine(ProfileFolder(profile), "dbBELRONOResult.mdb"), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "lic-sessions.sql"));
        }

        /// <summary>Строки запроса к файлу SQLite: значения через "|", строки через ";".</summary>
        private static string Query(string file, string sql)
        {
            using (var connection = new SqliteConnection("Data Source=" + file))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = sql;
                var rows = new List<string>();
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => reader[i].ToString())));
                return string.Join(";", rows);
            }
        }

        /// <summary>7z из Debian (p7zip-full), как архив профиля пакует и распаковывает учреждение.</summary>
        private static void SevenZip(params string[] args)
        {
            var process = Process.Start(new ProcessStartInfo("7z", string.Join(" ", args.Select(a => "\"" + a + "\""))) { UseShellExecute = false, RedirectStandardOutput = true });
            process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
        }

        /// <summary>Архив профиля учреждения из файлов папки folder.</summary>
        private static string Pack(string folder, string name)
        {
            string archive = Path.Combine(Path.GetDirectoryName(folder), name + ".sydalor");
            SevenZip("a", "-bd", archive, Path.Combine(folder, "dbProgressRegister.mdb"), Path.Combine(folder, "dbBELRONOResult.mdb"));
            return archive;
        }

        private static string CopyProfile(LicProfile profile, string name)
        {
            string folder = Path.Combine(profile.Root, name);
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(ProfileFolder(profile)))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            return folder;
        }

        [Fact]
        public void ImportPacksTheProfileWithoutUnfinishedSessionsAndWrongStatesCompacted()
        {
            using (var profile = new LicProfile())
            {
                AddSessions(profile);
                string output = Path.Combine(profile.Root, "out");
                Directory.CreateDirectory(output);
                AppDomain domain;
                ExchangeHost host = ExchangeHost.Start(profile, out domain);
                string[] events = host.Import(output, LicProfile.ContractNumber);
                AppDomain.Unload(domain);

                string unpacked = Path.Combine(profile.Root, "unpacked");
                SevenZip("e", "-bd", "-o" + unpacked, Path.Combine(output, "profile.sydalor"));
                string results = Path.Combine(unpacked, "dbBELRONOResult.mdb");
                Assert.DoesNotContain(events, e => e.StartsWith("Error"));
                Assert.Contains("Compact: Сжатие OK", events);
                Assert.Equal(new[] { "dbBELRONOResult.mdb", "dbProgressRegister.mdb" }, Directory.GetFiles(unpacked).Select(Path.GetFileName).OrderBy(f => f));
                Assert.Equal("11111111-1111-1111-1111-111111111111|3", Query(results, "select StudySessionID, StudySessionStatusID from StudySession"));
                Assert.Equal("11111111-0000-0000-0000-000000000001", Query(results, "select StudySessionStateID from StudySessionState"));
                Assert.Equal("0", Query(results, "pragma freelist_count"));
                Assert.Equal("K-1001", Query(Path.Combine(unpacked, "dbProgressRegister.mdb"), "select ContractNumber from StudyContract"));
            }
        }

        [Fact]
        public void ExportPutsTheProfileOnAMachineWithoutOneAndTheWebShellLogsInWithIt()
        {
            using (var profile = new LicProfile())
            {
                string archive = Pack(CopyProfile(profile, "institution"), "institution");
                Directory.Delete(ProfileFolder(profile), true);
                AppDomain domain;
                ExchangeHost host = ExchangeHost.Start(profile, out domain);
                string[] events = host.Export(archive);
                AppDomain.Unload(domain);

                Assert.Equal("Complete", events.Last());
                Assert.DoesNotContain(events, e => e.StartsWith("Error"));
                Assert.True(File.Exists(Path.Combine(ProfileFolder(profile), "dbBELRONOResult.mdb")));
                ControllerHost site = profile.StartHost();
                try
                {
                    string[] found = site.Run(h => ((IStudyContractLoader)h.Controller.Services.GetService<Campus.BaseEngine.DataManage.IDataLoadersManager>()[h.Controller.dsProgressRegister.StudyContract])
                        .FindStudyContracts(LicProfile.ContractNumber, "", "").Select(c => c.StudyContractID + " " + c.FullName).ToArray());
                    Assert.Equal(new[] { LicProfile.StudyContractID + " Иванов Иван Иванович" }, found);
                }
                finally
                {
                    try { AppDomain.Unload(site.Domain); } catch (AppDomainUnloadedException) { }
                }
            }
        }

        [Fact]
        public void ExportOverAnExistingProfileMergesTheResults()
        {
            using (var profile = new LicProfile())
            {
                // в архиве учреждения занятие 3 не завершено; здесь оно завершено, и есть сессия, которой в архиве нет
                AddSessions(profile);
                string archive = Pack(CopyProfile(profile, "institution"), "institution");
                LicProfile.CreateDb(Path.Combine(ProfileFolder(profile), "dbBELRONOResult.mdb"), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "lic-sessions-local.sql"));
                AppDomain domain;
                ExchangeHost host = ExchangeHost.Start(profile, out domain);
                string[] first = host.Export(archive);
                string[] second = host.Export(archive);
                AppDomain.Unload(domain);

                Assert.Contains("Merge: Сохранение оценок OK", first);
                Assert.DoesNotContain(first.Concat(second), e => e.StartsWith("Error"));
                Assert.Equal("11111111-1111-1111-1111-111111111111|3|95;33333333-3333-3333-3333-333333333333|3|100;55555555-5555-5555-5555-555555555555|3|80",
                    Query(Path.Combine(ProfileFolder(profile), "dbBELRONOResult.mdb"), "select StudySessionID, StudySessionStatusID, ProcComplete from StudySession order by StudySessionID"));
            }
        }

        [Fact]
        public void ExportRefusesAContractOutsideTheLicFolderAndAMissingArchive()
        {
            using (var profile = new LicProfile())
            {
                string institution = CopyProfile(profile, "institution");
                Query(Path.Combine(institution, "dbProgressRegister.mdb"), "update StudyContract set ContractNumber = '../../outside'");
                string archive = Pack(institution, "institution");
                AppDomain domain;
                ExchangeHost host = ExchangeHost.Start(profile, out domain);
                string[] outside = host.Export(archive);
                string[] missing = host.Export(Path.Combine(profile.Root, "none.sydalor"));
                AppDomain.Unload(domain);

                Assert.Contains("Error: Недопустимый номер контракта: ../../outside", outside);
                Assert.False(Directory.Exists(Path.Combine(profile.AppData, "outside")));
                Assert.Contains("Error: Ошибка распаковки: отсутствует файл " + Path.Combine(profile.Root, "none.sydalor"), missing);
                Assert.Equal("Complete", outside.Last());
                Assert.Equal("Complete", missing.Last());
            }
        }

        [Fact]
        public void CatalogPathIsShownAndChangedInTheSiteWebConfig()
        {
            using (var profile = new LicProfile())
            {
                string root = AppDomain.CurrentDomain.BaseDirectory;
                while (!Directory.Exists(Path.Combine(root, "032_CampusLearningWebShell")))
                    root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
                File.Copy(Path.Combine(root, "032_CampusLearningWebShell", "site", "web.config"), profile.ConfigFile, true);
                AppDomain domain;
                ExchangeHost host = ExchangeHost.Start(profile, out domain);
                string before = host.CatalogPath(null);
                string spaced = host.CatalogPath("/media/my cdrom/catalog"); // папка с пробелом, как Program Files
                string after = host.CatalogPath("/media/cdrom/catalog");
                AppDomain.Unload(domain);

                Assert.Equal("App_Data/catalog/", before);
                Assert.Equal("/media/my cdrom/catalog/", spaced);
                Assert.Equal("/media/cdrom/catalog/", after);
                Assert.Contains("<InitializeString>/media/cdrom/catalog</InitializeString>", File.ReadAllText(profile.ConfigFile));
            }
        }

        [Fact]
        public void CompressorCompactsTheDatabaseInPlaceAndFailsOnAMissingFile()
        {
            using (var profile = new LicProfile())
            {
                AddSessions(profile);
                string file = Path.Combine(ProfileFolder(profile), "dbBELRONOResult.mdb");
                Query(file, "delete from StudySessionState");
                long size = new FileInfo(file).Length;
                Func<string, int> compress = path =>
                {
                    // как 018 TExchangeManager.Compress
                    var process = Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Campus.Learning.LIC.MDBCompressor.exe"), "\"" + path + "\"")
                        { UseShellExecute = false, RedirectStandardOutput = true });
                    process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return process.ExitCode;
                };

                Assert.Equal(0, compress(file));
                Assert.True(new FileInfo(file).Length < size);
                Assert.Equal("0|2", Query(file, "select (select count(*) from StudySessionState), count(*) from StudySession"));
                Assert.Equal(3, compress(Path.Combine(profile.Root, "none.mdb")));
            }
        }
    }
}
