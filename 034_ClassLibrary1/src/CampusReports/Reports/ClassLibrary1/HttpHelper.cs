/*
 * Turns a dictionary or string into a compact text token and back. The path is JSON, then UTF-8
 * bytes, then a single-entry password-protected zip archive, then Base64 or URL-token text. Bzip2
 * and UnBzip2 both read the machineKey validation key from web configuration and use it as the zip
 * password, so a token only decodes where the same configuration is present. The three redirect
 * builders wrap a ReportsQueryStringParameters under the key "rsp", pack it, URL-encode it and
 * append it as the data query value. Decode reverses Encode, and DecodeMvcUrlParamter reverses
 * EncodeUrl.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Configuration;
using ICSharpCode.SharpZipLib.Core;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Campus.Utils.Core.Reports
{
    public static class HttpHelper
    {
        /// <summary>
        /// Opens data as a zip archive and applies the password only when the key is non-empty. It
        /// then appends the decompressed bytes of every entry to one buffer, so for the single
        /// entry that Bzip2 writes the result is the original payload.
        /// </summary>
        private static byte[] UnBzip2(byte[] data)
        {
            var wc = (System.Web.Configuration.MachineKeySection)ConfigurationManager.GetSection("system.web/machineKey");
            var key = wc.ValidationKey;

            using (var res = new MemoryStream())
            {
                using (var memoryStream = new MemoryStream(data))
                {
                    memoryStream.Position = 0;
                    var inputZipStream = new ZipFile(memoryStream);
                    if (key != null && key != string.Empty)
                    {
                        inputZipStream.Password = key;
                    }
                    foreach (ZipEntry item in inputZipStream)
                    {
                        var buffer = new byte[4096];  // 4K is optimum
                        var tmp = inputZipStream.GetInputStream(item);
                        StreamUtils.Copy(tmp, res, buffer);
                    }
                }

                // ToArray still returns the contents of a closed MemoryStream, so closing first
                // loses nothing.
                res.Close();
                return res.ToArray();
            }
        }

        /// <summary>
        /// Writes data as one entry named "data" at the highest compression level (9) with 128-bit
        /// AES. The password is set to the key unconditionally, whereas UnBzip2 only sets it when
        /// the key is non-empty.
        /// </summary>
        private static byte[] Bzip2(byte[] data)
        {
            var wc = (System.Web.Configuration.MachineKeySection)ConfigurationManager.GetSection("system.web/machineKey");
            var key = wc.ValidationKey;

            using (MemoryStream inputStream = new MemoryStream(data))
            {
                using (MemoryStream output = new MemoryStream())
                {
                    ZipOutputStream outputStream = new ZipOutputStream(output);
                    outputStream.SetLevel(9);
                    outputStream.Password = key;
                    ZipEntry entry = new ZipEntry("data") { DateTime = DateTime.Now, AESKeySize = 128, Size = inputStream.Length };
                    outputStream.PutNextEntry(entry);

                    var buffer = new byte[4096];  // 4K is optimum

                    StreamUtils.Copy(inputStream, outputStream, buffer);
                    outputStream.CloseEntry();
                    // With IsStreamOwner set, Close also closes output and finishes the archive.
                    // It must run before output.ToArray, or the returned bytes lack the archive's
                    // closing records.
                    outputStream.IsStreamOwner = true;
                    outputStream.Close();
                    return output.ToArray();
                }
            }
        }

        /// <summary>
        /// DateTime values are written as dd.MM.yyyy, so their time of day is dropped, and null
        /// members are left out before the JSON goes through Encode.
        /// </summary>
        public static string PackToString(Dictionary<string, object> d)
        {
            var j = JsonConvert.SerializeObject(d, Newtonsoft.Json.Formatting.Indented,
                new JsonSerializerSettings { Converters =  new List<JsonConverter> { new IsoDateTimeConverter { DateTimeFormat = "dd.MM.yyyy" } }, 
                                             NullValueHandling = NullValueHandling.Ignore
                                           }
            );

            return Encode(j);
        }

        /// <summary>
        /// Standard Base64 can contain '+', '/' and '=', so the redirect builders URL-encode this
        /// result before putting it in a query string.
        /// </summary>
        public static string Encode(string data)
        {
            var toEncode = Encoding.UTF8.GetBytes(data);
            var enc = Bzip2(toEncode);
            var b64s = Convert.ToBase64String(enc);

            return b64s;
        }

        /// <summary>
        /// UrlTokenEncode yields URL-safe text that can go into a URL without further escaping.
        /// Only DecodeMvcUrlParamter reads it back; Decode does not.
        /// </summary>
        public static string EncodeUrl(string data)
        {
            var toEncode = Encoding.UTF8.GetBytes(data);
            var enc = Bzip2(toEncode);
            
            return HttpServerUtility.UrlTokenEncode(enc);            
        }

        private static object DeserializeJsonFromBytes(byte[] value)
        {
            var d = Encoding.UTF8.GetString(value);

            var obj = JsonConvert.DeserializeObject(d, typeof(Dictionary<string, object>),
                new JsonSerializerSettings
                {

                    NullValueHandling = NullValueHandling.Ignore
                }
                ); ;

            return obj;
        }

        /// <summary>
        /// Each builder differs only in the server path; all put the packed "rsp" token into the
        /// data parameter.
        /// </summary>
        public static string GetReportRedirectDownloadReportUrl(ReportsQueryStringParameters rsp, string reportServerUrl)
        {
            var p = PackToString(new Dictionary<string, object> { { "rsp", rsp } });
            return string.Format("{0}/Report/DownLoadReport?data={1}", reportServerUrl, HttpUtility.UrlEncode(p));
        }
        public static string GetReportRedirectUrl(ReportsQueryStringParameters rsp, string reportServerUrl)
        {
            var p = PackToString(new Dictionary<string, object> { { "rsp", rsp } });
            return string.Format("{0}/ParametersPage.aspx?data={1}", reportServerUrl, HttpUtility.UrlEncode(p));
        }

        public static string GetReportRedirectUrlEmbedded(ReportsQueryStringParameters rsp, string reportServerUrl)
        {
            var p = PackToString(new Dictionary<string, object> { { "rsp", rsp } });
            return string.Format("{0}/Report/Embedded?data={1}", reportServerUrl, HttpUtility.UrlEncode(p));
        }

        /// <summary>
        /// Spaces are turned back into '+' because an unescaped '+' in a query value arrives as a
        /// space. The text is then Base64-decoded, unzipped and read as UTF-8.
        /// </summary>
        public static string Decode(string data)
        {
            var dataToDecode = Convert.FromBase64String(data.Replace(" ", "+"));
            var bzip2Data = UnBzip2(dataToDecode);
            return Encoding.UTF8.GetString(bzip2Data);
        }
        public static string DecodeMvcUrlParamter(string data)
        {
            var dataToDecode = HttpServerUtility.UrlTokenDecode(data.Replace(" ", "+"));
            var bzip2Data = UnBzip2(dataToDecode);
            return Encoding.UTF8.GetString(bzip2Data);
        }
    }
}
