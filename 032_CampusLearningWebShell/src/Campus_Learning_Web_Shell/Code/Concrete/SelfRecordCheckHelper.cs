/*
 * Asks a remote self-record service whether a study contract may take a lesson, and signs request
 * data with a shared secret. Check builds a query URL from the two IDs, downloads the reply as
 * UTF-8 and deserializes it as JSON into SelfRecordCheckResult. SignData hashes twice with SHA-1
 * and mixes the secret in between, giving a 40-character uppercase hex string.
 */
namespace Campus.Learning.Web.Shell.Code
{
    using System;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;
    using System.Web.Script.Serialization;

    public class SelfRecordCheckHelper
    {
        private string SelfRecordCheckServiceURL;
        private string SelfRecordSecret;

        public SelfRecordCheckHelper(string selfRecordCheckServiceUrl, string selfRecordSecret)
        {
            this.SelfRecordCheckServiceURL = selfRecordCheckServiceUrl;
            this.SelfRecordSecret = selfRecordSecret;
        }

        public SelfRecordCheckResult Check(int StudyContractID, int TPLessonID)
        {
            SelfRecordCheckResult result;
            using (WebClient client = new WebClient())
            {

                // The IDs are appended as decimal text after a "?", so the configured URL must not
                // already carry a query string; IDs 15 and 7 give
                // "...?studycontractid=15&tplessonid=7".
                string url = SelfRecordCheckServiceURL + "?studycontractid=" + StudyContractID + "&tplessonid=" + TPLessonID;
                string resultContent = Encoding.UTF8.GetString(client.DownloadData(url));
                // An empty body throws here, before deserialization; network errors come out of
                // DownloadData instead.
                if (string.IsNullOrEmpty(resultContent))
                {
                    throw new Exception("Сервис самозаписи не вернул данных");
                }
                result = new JavaScriptSerializer().Deserialize<SelfRecordCheckResult>(resultContent);
            }
            return result;
        }

        public string EncodeSelfRecordDataUrl(int studyContractID, int tpLessonID, int MarkKindID, string MarkKindName)
        {
            // The fields are joined by single spaces, so 15, 7, 2 and "Exam" become "15 7 2 Exam";
            // only the signature is returned.
            return this.SignData(studyContractID + " " + tpLessonID + " " + MarkKindID + " " + MarkKindName);
        }

        public string SignData(string inData)
        {
            // The hex digest of the data has the secret appended, and that combined string is
            // hashed again.
            string strData = CalculateSHA1(inData, Encoding.UTF8) + this.SelfRecordSecret;
            return CalculateSHA1(strData, Encoding.UTF8);
        }

        public static string CalculateSHA1(string text, Encoding enc)
        {
            byte[] buffer = enc.GetBytes(text);
            SHA1CryptoServiceProvider cryptoTransformSHA1 = new SHA1CryptoServiceProvider();
            return BitConverter.ToString(cryptoTransformSHA1.ComputeHash(buffer)).Replace("-", "");
        }
    }
}
