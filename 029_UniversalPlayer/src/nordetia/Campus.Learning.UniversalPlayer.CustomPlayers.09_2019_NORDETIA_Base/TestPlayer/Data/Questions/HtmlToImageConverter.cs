/*
 * Renders HTML fragments to JPEG files through NReco and caches them on disk. Each image's key is
 * "id_md5(html)_width", and by default its file is RootPath/id/key.jpg. A file already present at
 * the target path skips rendering and returns only the key, with width left at 0. The zoom is not
 * part of the key, so a cached file is reused whatever zoom is asked for.
 */
using System;
using System.Text;
using NReco;
using System.Security.Cryptography;
using System.IO;
using System.Web.Security;
using Campus.Learning.Common;

namespace Campus.Learning.UniversalPlayer.HtmlToImage
{
	public static class Helper
	{
		public static string ToEncodeMD5(this string originalText)
		{
			// Produces the 32-character lowercase hex MD5 of the UTF-8 bytes.
			MD5CryptoServiceProvider md5CryptoServiceProvider = new MD5CryptoServiceProvider();
			byte[] bytes = Encoding.UTF8.GetBytes(originalText);
			bytes = md5CryptoServiceProvider.ComputeHash(bytes);
			string text = "";
			for (int i = 0; i < bytes.Length; i++)
			{
				text += bytes[i].ToString("x2").ToLower();
			}
			return text;
		}
	}

	public class HtmlToImageConverter : IHtmlToImageConverter
	{
		public string RootPath { get; set; }
		public HtmlToImageConverter(string rootPath)
		{
			RootPath = rootPath;
		}

		public ImageInfo ConvertHtmlToImage(string html, int maxWidth, int maxHeight, int id, float zoom = 1f, string imageFilePath = null)
		{
			// Example: id 7 and width 600 give "7_<32 hex>_600". The returned ID is this key even
			// when imageFilePath overrides the path.
			string md5 = id + "_" + Helper.ToEncodeMD5(html) + "_" + maxWidth.ToString();
			var fileName = string.IsNullOrEmpty(imageFilePath) ?  GetFileName(md5):imageFilePath;
			if (System.IO.File.Exists(fileName)) return new ImageInfo { ID = md5 };

			NReco.ImageGenerator.HtmlToImageConverter converter = new NReco.ImageGenerator.HtmlToImageConverter();
			converter.Zoom = zoom;
			converter.Width = maxWidth;
			// The HTML is wrapped with a UTF-8 meta tag so that non-ASCII text renders correctly.
			byte[] bitmap = converter.GenerateImage("<html><meta charset='utf-8'>" + html + "</html>", "jpg");
			{
				string organizationFolder = System.IO.Path.GetDirectoryName(fileName);
				// The per-id folder is created on the first image for that id.
				if (!System.IO.Directory.Exists(organizationFolder))
					System.IO.Directory.CreateDirectory(organizationFolder);

				System.IO.File.WriteAllBytes(fileName, bitmap);
				return new ImageInfo { ID = md5, width = converter.Width };
			}
		}


		public string GetFileName(string md5)
		{
			var id = md5.Split('_')[1];
			var organization_id = md5.Split('_')[0];
			// The first '_' segment, the id, names the subfolder, so "7_ab…_600" maps to
			// RootPath/7/7_ab…_600.jpg.
			return System.IO.Path.Combine(RootPath, organization_id, md5 + ".jpg");
		}
	}

	public class ImageInfo
	{
		public string ID { get; set; }
		public int width { get; set; }
		public int height { get; set; }
	}
}
