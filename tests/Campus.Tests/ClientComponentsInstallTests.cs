using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Campus.Tests
{
    /// <summary>
    /// Действие установщика клиентских компонентов (014) через пример examples/ClientComponentsInstall (часть InstallUtil):
    /// reg.bat/unreg.bat папки applocation выполняются через cmd.exe (заменитель - sh).
    /// </summary>
    public class ClientComponentsInstallTests
    {
        [Fact]
        public void InstallRunsRegBatAndUninstallRunsUnregBat()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            foreach (string name in new[] { "reg.bat", "unreg.bat" })
                File.Copy(Path.Combine(Example(), "components", name), Path.Combine(folder, name));
            string ran = Path.Combine(folder, "ran.txt");

            string output;
            Assert.Equal(0, Run("/applocation=" + folder, out output));
            Assert.Contains("ClientComponentsInstall: Install выполнен", output);
            Assert.StartsWith("reg.bat", File.ReadAllText(ran));

            Assert.Equal(0, Run("/u /applocation=" + folder, out output));
            Assert.Contains("ClientComponentsInstall: Uninstall выполнен", output);
            string[] lines = File.ReadAllLines(ran);
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("unreg.bat", lines[1]);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void InstallFailsWithTheExitCodeOfAFolderWithoutRegBat()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

            // без X-сервера MessageBox не показывается (его исключение прерывает шаг); код выхода виден в трассировке исключений Mono
            string output;
            Assert.Equal(1, Run("/applocation=" + folder, out output, "--trace=E:System.Exception "));
            Assert.Contains("ClientComponentsInstall: Install не выполнен", output);
            Assert.Matches(@"EXCEPTION handling: System\.Exception: [1-9][0-9]*\n", output);
            Assert.Contains("at Campus.Learning.ClientComponents.Install.ClientComponentsInstall.Install (", output);
            Directory.Delete(folder, true);
        }

        private static string Example()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "014_CampusLearningClientComponentsIn")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            return Path.Combine(root, "examples", "ClientComponentsInstall", "bin", "Debug", "net48");
        }

        private static int Run(string arguments, out string output, string monoOptions = "")
        {
            var start = new ProcessStartInfo("mono", monoOptions + "\"" + Path.Combine(Example(), "ClientComponentsInstall.exe") + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables.Remove("DISPLAY");
            using (Process process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                output = process.StandardOutput.ReadToEnd() + error.Result;
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
