using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Campus.Utils.Core.Reports;

namespace Campus.Utils.Core
{
    /// <summary>
    /// Зашифрованная строка запроса: набор параметров, который передается другому сайту (например, ИУП)
    /// одним параметром data. Параметры собираются в обычную строку запроса (key=value&amp;...),
    /// которая упаковывается так же, как данные для сервера отчетов (zip с AES, пароль - validationKey
    /// из system.web/machineKey, общий для обоих сайтов) и кодируется для URL (HttpHelper.EncodeUrl).
    /// Принимающая сторона раскрывает ее через HttpHelper.DecodeMvcUrlParamter.
    /// </summary>
    public class EncryptedQueryString : Dictionary<string, string>
    {
        /// <summary>
        /// Имя параметра, в котором передаются зашифрованные данные.
        /// </summary>
        public const string DataParameter = "data";

        public EncryptedQueryString()
            : base(StringComparer.InvariantCultureIgnoreCase)
        {
        }

        /// <summary>
        /// Строка параметров в открытом виде: key=value&amp;key2=value2 (значения закодированы для URL).
        /// </summary>
        public string ToPlainString()
        {
            return string.Join("&", this.Select(p => HttpUtility.UrlEncode(p.Key) + "=" + HttpUtility.UrlEncode(p.Value)).ToArray());
        }

        /// <summary>
        /// Возвращает зашифрованную строку запроса (?data=...), которая дописывается к адресу страницы.
        /// </summary>
        public override string ToString()
        {
            return "?" + DataParameter + "=" + HttpHelper.EncodeUrl(ToPlainString());
        }
    }
}
