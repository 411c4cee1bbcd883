/*
 * Builds links for an individual study plan. The target URL comes from the IUPurl setting, and the
 * caller's context goes into an encrypted query string.
 */
using System;
using Campus.Learning.Common;
using System.Web.SessionState;
using Campus.Utils.Core;
using System.Web;
using Campus.BaseEngine.Utils.Settings;
using Campus.Catalog.Converter.Common;
using Campus.BaseEngine.Utils;

namespace Campus.Learning.Web
{
    public class IUPChecker
    {
        private readonly TController _controller;

        /// <summary>
        /// Проверка ИУП на возможность запуска тестов и лиц.
        /// </summary>
        public IUPChecker(TController controller)
		{
            // The controller supplies the configuration service that GetIUPLink reads.
            if (controller == null)
                throw new ArgumentNullException("controller");

            _controller = controller;
		}

        /// <summary>
        /// Возвращает признак возможности запуска.
        /// </summary>
        public bool CheckIUP(string StudyContractID)
        {
            return false;
        }

        /// <summary>
        /// Получает ссылку на ИУП
        /// </summary>
        /// <param name="studyContractId">Идентификатор ползователя</param>
        public string GetIUPLink(string studyContractId)
        {
            // Must be called during an HTTP request, since the return URL and user name come from
            // HttpContext.Current.
            IConfigSettings configSettings = _controller.Services.GetService<IConfigSettings>();
            var config = configSettings.GetStringItem("GlobalSettings", "IUPurl");
            var qstr = new EncryptedQueryString();
            // The parameters are the current request URL to return to, the contract identifier, a
            // fixed Mode of "0" and the signed-in user's name.
            qstr.Add("ReturnUrl", HttpContext.Current.Request.Url.ToString());
            qstr.Add("StudyContractID", studyContractId);
            qstr.Add("Mode", "0");
            qstr.Add("UserName", HttpContext.Current.User.Identity.Name);
            // The query string's string form is appended directly to the configured URL, so the
            // setting has to end where the query can begin.
            return config + qstr;
        }
    }
}
