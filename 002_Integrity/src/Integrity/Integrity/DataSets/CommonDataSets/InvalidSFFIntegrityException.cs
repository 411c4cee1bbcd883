/*
 * Thrown by Integrity.Check when the package's archive contents fail validation.
 */
using System;

namespace Campus.CheckRequirements.Common
{
	public class InvalidSFFIntegrityException :  Exception
	{
		public InvalidSFFIntegrityException(string Message):base(Message){}
	}
}
