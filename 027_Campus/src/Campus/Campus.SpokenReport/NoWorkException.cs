/*
 * Signals that no works could be found for a session to review.
 */
using System;

namespace Campus.Learning.SpokenReport
{
	public class NoWorkException : Exception
	{
		public NoWorkException()
			: base()
		{
		}
	}
}
