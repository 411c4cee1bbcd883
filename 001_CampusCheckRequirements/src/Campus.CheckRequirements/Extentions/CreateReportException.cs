/*
 * Exception type that carries a message together with the inner exception that caused it.
 */
using System;

namespace Campus.CheckRequirements
{
    public class CreateReportException : Exception
    {
        public CreateReportException(string message, Exception exception)
            : base(message, exception)
        { }
    }
}
