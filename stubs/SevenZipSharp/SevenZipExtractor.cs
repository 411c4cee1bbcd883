// Stand-in for SevenZipSharp's SevenZip.SevenZipExtractor (a wrapper of the native Windows 7z.dll): only the members
// that 002 Integrity calls (the constructor with a password and ArchiveFileData). It lists the archive with Debian's
// 7z (package p7zip-full), the same 7-Zip that the rest of 002 runs.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace SevenZip
{
    public struct ArchiveFileInfo
    {
        public string FileName { get; set; }
    }

    public class SevenZipExtractor : IDisposable
    {
        private readonly string archiveFullName;
        private readonly string password;

        public SevenZipExtractor(string archiveFullName, string password)
        {
            this.archiveFullName = archiveFullName;
            this.password = password;
        }

        /// <summary>
        /// Файлы архива (7z l -slt: строки "Path = ..." после разделителя "----------")
        /// </summary>
        public ReadOnlyCollection<ArchiveFileInfo> ArchiveFileData
        {
            get
            {
                var files = new List<ArchiveFileInfo>();
                bool entries = false;
                foreach (string line in Run("l", "-slt").Split('\n'))
                {
                    if (line.StartsWith("----------"))
                        entries = true;
                    else if (entries && line.StartsWith("Path = "))
                        files.Add(new ArchiveFileInfo { FileName = line.Substring(7).TrimEnd('\r') });
                }
                return files.AsReadOnly();
            }
        }

        private string Run(string command, string switches)
        {
            var info = new ProcessStartInfo("7z", command + " " + switches + " -p\"" + password + "\" \"" + archiveFullName + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("7-Zip: " + archiveFullName + ": " + error.Trim());
                return output;
            }
        }

        public void Dispose()
        {
        }
    }
}
