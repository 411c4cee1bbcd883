using System;
using System.Security.Cryptography;
using System.Text;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Common;
using Campus.Catalog.Converter.Common.Data;

namespace Campus.Catalog.PasswordGenerator
{
    /// <summary>
    /// Генератор паролей архивов учебных продуктов (сборка поставляется внутри Campus.Learning.Common, ресурс rsBinary.lib).
    /// Пароль зависит от продукта и назначения (префикса), поэтому архив, упакованный этим генератором, им же и открывается.
    /// </summary>
    public class TPasswordGenerator : IPasswordGenerator
    {
        private IController Controller;

        public TPasswordGenerator(IController Controller)
        {
            this.Controller = Controller;
        }

        public string Generate(ITrainingProduct TrainingProduct, string Prefix)
        {
            ParamMissedException.CheckParam(TrainingProduct, "Generate", "TrainingProduct");

            string source = (Prefix ?? "") + ":" + TrainingProduct.TPID + ":" + TrainingProduct.TPCode;
            using (SHA256 sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(source))).Substring(0, 24);
        }
    }
}
