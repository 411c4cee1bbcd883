/*
 * Compacts a Jet database named on the command line and reports the result as an exit code. The
 * JRO engine compacts it into a fresh temporary directory, and the result is copied back over the
 * source or into an optional destination directory. The exit codes are 1 for no argument, 2 for no
 * file name, 3 for a COM failure, 4 for any other compaction failure and 5 for any later failure.
 * Errors are printed with their chain of inner messages, and deletion of the temporary directory
 * is attempted on every path.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using JRO;

namespace Campus.Learning.DORVIREN.MDBCompressor
{
    class Program
    {
        /// <summary>
        /// The {0} placeholder takes a file path, and the same template builds both the source and
        /// the temporary destination strings.
        /// </summary>
        static string BasicConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0}";

        static int Main(string[] args)
        {
            int iReturnValue = 0;

            // Create temp location to work inside in compress 
            // the database (needed as this apps throws up if 
            // destination is in use...
            string strTempDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            try
            {
                // Make sure that we have at least 1 parameter
                if (args.Length == 0)
                {
                    iReturnValue = 1;
                    throw new ApplicationException("Missing parameter");
                }

                // Get the file name
                string strFileName = Path.GetFileName(args[0]);

                // GetFileName returns an empty string when the argument ends with a separator, as
                // in "C:\data\".
                if (strFileName.Length == 0)
                {
                    iReturnValue = 2;
                    throw new ApplicationException("File not exists");
                }

                // Build temp paths
                string strSourceTemp = Path.Combine(strTempDir, strFileName);
                // CompactDatabase writes its output file into this directory, so the directory
                // must exist first.
                Directory.CreateDirectory(strTempDir);

                string strSource = String.Format(BasicConnectionString, args[0]);
                string strDest = String.Format(BasicConnectionString, strSourceTemp);

                // Compact the database
                try
                {
                    JetEngineClass jetEngine = new JetEngineClass();
                    jetEngine.CompactDatabase(strSource, strDest);
                }
                catch (COMException comException)
                {
                    iReturnValue = 3;
                    // Rethrowing sends control to the outer catch, which keeps code 3 because it
                    // only sets 5 when the code is still 0.
                    throw comException;
                }
                catch (Exception exception)
                {
                    iReturnValue = 4;
                    throw new ApplicationException(String.Format("Cannot open {0}", args[0]), exception);
                }

                // With no usable second argument, the compacted copy overwrites the source file in
                // place.
                string strDestFile = args[0];

                // If the destination directory exists, use that
                if (args.Length > 1)
                {
                    // A second argument naming a directory that does not exist is ignored, and the
                    // source is overwritten.
                    if (Directory.Exists(args[1]))
                    {
                        strDestFile = Path.Combine(args[1], strFileName);
                    }
                }

                // Copy file
                File.Copy(strSourceTemp, strDestFile, true);
            }
            catch (Exception exceptionEnd)
            {
                Console.Write(ErrorStackMessage.GetMessage(exceptionEnd));
                // Earlier specific codes are kept, so for example a failing File.Copy yields 5.
                if (iReturnValue == 0) iReturnValue = 5;
            }
            finally
            {
                // Delete the temp dir
                try
                {
                    // Any failure here is swallowed, so cleanup cannot change the exit code.
                    Directory.Delete(strTempDir, true);
                }
                catch (Exception)
                {
                }
            }

            return iReturnValue;
        }
    }

    public static class ErrorStackMessage
    {
        /// <summary>
        /// Joins the message of the exception and of each inner exception, outermost first, with
        /// CRLF between them, for example "Cannot open x.mdb" followed by the underlying error
        /// text.
        /// </summary>
        public static string GetMessage(Exception e)
        {
            string strMessage = e.Message;

            while (e.InnerException != null)
            {
                e = e.InnerException;
                strMessage += "\r\n" + e.Message;
            }
            return strMessage;
        }
    }
}
