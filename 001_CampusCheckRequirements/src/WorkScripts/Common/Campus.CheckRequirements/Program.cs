/*
 * Declares two exception types that carry only a message and differ only in their base class.
 */
using System;

namespace Campus.CheckRequirements
{
    /// <summary>
    /// Because it derives from ExternalException, catch blocks for ExternalException also catch it,
    /// while ExtraInfosMissedException escapes them.
    /// </summary>
    public class NoStructureException : System.Runtime.InteropServices.ExternalException
    {
        public NoStructureException(string message) : base(message)
        {
        }
    }

    public class ExtraInfosMissedException : Exception
    {
        public ExtraInfosMissedException(string message) : base(message)
        {

        }
    }
}
