using System;
using System.Threading;
using System.Net;

namespace Campus.Catalog.Converter.Common
{
    /// <summary>
    /// Carries the state of one asynchronous FTP transfer between the caller and its callbacks.
    /// </summary>
    public class FtpState
    {
        private ManualResetEvent wait;
        public FtpState()
        {
            // Starts unsignaled; a waiter blocks on OperationComplete until the transfer code sets
            // it.
            wait = new ManualResetEvent(false);
        }

        public ManualResetEvent OperationComplete
        {
            get { return wait; }
        }

        /// <summary>
        /// The FtpWebRequest object associated with the operation.
        /// </summary>
        public FtpWebRequest Request { get; set; }

        /// <summary>
        /// The name of the file being transferred.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Any exception that occurred during the operation.
        /// </summary>
        public Exception OperationException { get; set; }

        /// <summary>
        /// A string indicating the FTP status code received at completion of the operation.
        /// </summary>
        public string StatusDescription { get; set; }
    }
}
