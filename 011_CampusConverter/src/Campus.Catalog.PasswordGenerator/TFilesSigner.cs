using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Campus.BaseEngine.Interfaces;
using Campus.Catalog.Converter.Common;

namespace Campus.Catalog.PasswordGenerator
{
    /// <summary>
    /// Подпись файлов (сборка поставляется внутри Campus.Learning.Common, ресурс rsBinary.lib):
    /// подпись файла - HMAC его содержимого на ключе этой сборки.
    /// </summary>
    public class TFilesSigner : IFilesSigner
    {
        private static readonly byte[] SignKey = Encoding.UTF8.GetBytes("Campus.Catalog.PasswordGenerator.TFilesSigner");
        private IController Controller;

        public TFilesSigner(IController Controller)
        {
            this.Controller = Controller;
        }

        /// <summary>
        /// Подписи всех файлов каталога; ключ - путь файла от родителя каталога (с именем каталога), через "\".
        /// </summary>
        public Dictionary<string, byte[]> GenerateHash(string DirectoryName)
        {
            string root = Path.GetDirectoryName(Path.GetFullPath(DirectoryName).TrimEnd(Path.DirectorySeparatorChar));
            var result = new Dictionary<string, byte[]>();
            foreach (string file in Directory.GetFiles(DirectoryName, "*", SearchOption.AllDirectories).OrderBy(f => f))
                result.Add(Path.GetFullPath(file).Substring(root.Length + 1).Replace(Path.DirectorySeparatorChar, '\\'), Sign(file));
            return result;
        }

        public bool CheckHash(string fileName, byte[] hash)
        {
            return File.Exists(fileName) && hash != null && Sign(fileName).SequenceEqual(hash);
        }

        private static byte[] Sign(string fileName)
        {
            using (HMACSHA256 hmac = new HMACSHA256(SignKey))
                return hmac.ComputeHash(File.ReadAllBytes(fileName));
        }
    }
}
