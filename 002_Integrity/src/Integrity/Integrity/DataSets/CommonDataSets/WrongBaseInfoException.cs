/*
 * Plain exception type whose only data is the message text.
 */
using System;

namespace Campus.CheckRequirements.Common
{
	public class WrongBaseInfoException :  Exception
	{
		public WrongBaseInfoException(string Message):base(Message){}
	}
}
