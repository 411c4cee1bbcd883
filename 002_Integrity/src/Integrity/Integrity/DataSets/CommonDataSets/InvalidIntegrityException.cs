/*
 * Thrown by Integrity.Check when the .sff file or the document file is missing.
 */
using System;

namespace Campus.CheckRequirements.Common
{
	public class InvalidIntegrityException :  Exception
	{
		public InvalidIntegrityException(string Message):base(Message){}
	}
}
