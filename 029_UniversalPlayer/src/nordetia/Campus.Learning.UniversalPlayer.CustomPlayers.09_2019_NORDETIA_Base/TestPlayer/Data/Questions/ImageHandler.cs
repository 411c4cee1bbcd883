/*
 * HTTP handler that serves a cached image. It decrypts the "id" query value as a forms
 * authentication ticket and takes the ticket name up to its first space as the image key. It then
 * resolves the file path through the converter service of the application's controller and sends
 * the bytes as image/jpg, cacheable for one year.
 */
using Campus.BaseEngine.Interfaces;
using Campus.Learning.Common;
using Campus.Learning.UniversalPlayer.Data;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Web;
using System.Web.Security;


namespace Campus.Learning.UniversalPlayer.HtmlToImage
{
	public class ImageHandler : IHttpHandler
	{

		#region IHttpHandler Members

		public void ProcessRequest(HttpContext context)
		{

			if (context.Request.QueryString["id"] == null)
			{
				// A request without "id" fails before any decryption.
				throw new ArgumentException("id");
			}
			var val = context.Request.QueryString["id"];

			var ticket = FormsAuthentication.Decrypt(val);

			string md5 = ticket.Name.Split(' ')[0];


			var ctrlr = context.Application["Controller"] as TController;
			string filename = ctrlr.Services.GetService<IHtmlToImageConverter>().GetFileName(md5);

			context.Response.ContentType = "image/jpg";

			context.Response.Cache.SetCacheability(HttpCacheability.Public);
			context.Response.Cache.SetExpires(DateTime.Now.AddYears(1));
			context.Response.BinaryWrite(File.ReadAllBytes(filename));
			// Ending the response stops any further pipeline output after the image bytes.
			context.Response.End();


		}

		public bool IsReusable
		{
			get { return true; }
		}

		#endregion
	}
}
