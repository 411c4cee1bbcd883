/*
 * Exception that carries, besides its message, an array of HTML strings returned as the same
 * reference through HTML.
 */
using System;

namespace Campus.CheckRequirements.Common
{
	public class NotCorrespondDocumentException :  Exception
	{
		private string[] html;
		public NotCorrespondDocumentException(string Message, string[] html):base(Message)
		{
			this.html=html;
		}

        public string[] HTML { get { return html; } }
	}
}
