/*
 * Plain exception type whose only data is the message text.
 */
using System;

namespace Campus.CheckRequirements.Common
{
	public class InvalidVersionTemplateException :  Exception
	{
		public InvalidVersionTemplateException(string Message):base(Message){}
	}
}
