// Stand-in for NReco.ImageGenerator.HtmlToImageConverter (NReco's wrapper of wkhtmltoimage, not served by NuGet):
// only the members that 029 calls (Zoom, Width, GenerateImage). It runs Debian's wkhtmltoimage (package
// wkhtmltopdf) over temporary files, as NReco runs its own copy of the same program.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace NReco.ImageGenerator
{
    /// <summary>
    /// Преобразование HTML в картинку программой wkhtmltoimage.
    /// </summary>
    public class HtmlToImageConverter
    {
        public HtmlToImageConverter()
        {
            Zoom = 1f;
            ExecutionTimeout = TimeSpan.FromMinutes(1);
            WkHtmlToImageExeName = "wkhtmltoimage";
        }

        /// <summary>
        /// Масштаб страницы.
        /// </summary>
        public float Zoom { get; set; }

        /// <summary>
        /// Ширина картинки в точках (0 - по содержимому).
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Высота картинки в точках (0 - по содержимому).
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Имя (или путь) программы wkhtmltoimage.
        /// </summary>
        public string WkHtmlToImageExeName { get; set; }

        /// <summary>
        /// Наибольшее время работы программы.
        /// </summary>
        public TimeSpan? ExecutionTimeout { get; set; }

        /// <summary>
        /// Строит картинку заданного формата (jpg, png, bmp) по тексту HTML.
        /// </summary>
        public byte[] GenerateImage(string htmlContent, string imageFormat)
        {
            if (htmlContent == null)
                throw new ArgumentNullException("htmlContent");
            string format = string.IsNullOrEmpty(imageFormat) ? "jpg" : imageFormat.ToLowerInvariant();
            string html = Path.Combine(Path.GetTempPath(), "nreco" + Guid.NewGuid().ToString("N") + ".html");
            string image = Path.ChangeExtension(html, format);
            try
            {
                File.WriteAllText(html, htmlContent, new UTF8Encoding(false));
                var args = new StringBuilder("-q --encoding utf-8 -f " + format);
                args.Append(" --zoom " + Zoom.ToString(CultureInfo.InvariantCulture));
                if (Width > 0)
                    args.Append(" --width " + Width.ToString(CultureInfo.InvariantCulture));
                if (Height > 0)
                    args.Append(" --height " + Height.ToString(CultureInfo.InvariantCulture));
                args.Append(" \"" + html + "\" \"" + image + "\"");

                var info = new ProcessStartInfo(WkHtmlToImageExeName, args.ToString())
                {
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };
                // без X-сервера Qt рисует в память
                if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                    info.EnvironmentVariables["QT_QPA_PLATFORM"] = "offscreen";
                using (var process = Process.Start(info))
                {
                    var error = process.StandardError.ReadToEndAsync();
                    process.StandardOutput.ReadToEnd();
                    int timeout = ExecutionTimeout.HasValue ? (int)ExecutionTimeout.Value.TotalMilliseconds : -1;
                    if (!process.WaitForExit(timeout))
                    {
                        try { process.Kill(); } catch (InvalidOperationException) { }
                        throw new Exception("wkhtmltoimage: превышено время ожидания.");
                    }
                    if (!File.Exists(image) || new FileInfo(image).Length == 0)
                        throw new Exception("wkhtmltoimage: картинка не построена (код " + process.ExitCode + "): " + error.Result);
                }
                return File.ReadAllBytes(image);
            }
            finally
            {
                if (File.Exists(html)) File.Delete(html);
                if (File.Exists(image)) File.Delete(image);
            }
        }
    }
}
