/*
 * Static FTP helpers built on FtpWebRequest: download a remote file to a local path, upload a
 * local file, and create each folder along a remote path and then check that the path can be
 * listed. TFTPLoader calls LoadFile, and TFTPUpLoader calls CreateFolder before UpLoadFile, so the
 * target folder exists before the upload. Each request gets its own NetworkCredential from the
 * caller's login and password. Failures reach the caller as TracedException.
 */
using System;
using Campus.BaseEngine.Utils;
using System.IO;
using System.Net;

namespace Campus.Catalog.Converter.Common
{
    public class TFTPHelper
    {

        public static void LoadFile(string ftpAddress, string ResultFileName, string UserName, string Password)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpAddress);
            try
            {
                request.Method = WebRequestMethods.Ftp.DownloadFile;
                request.Credentials = new NetworkCredential(UserName, Password);

                // The response and its stream are disposed even on failure; data is copied in
                // 2048-byte chunks until Read returns 0, and File.Create overwrites any existing
                // ResultFileName.
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                using (Stream responseStream = response.GetResponseStream())
                {
                    int readCount = 0;
                    int ReadSize = 0;
                    byte[] buffer = new byte[2048];
                    using (FileStream outputStream = File.Create(ResultFileName))
                    {
                        do
                        {
                            ReadSize = responseStream.Read(buffer, 0, 2048);
                            outputStream.Write(buffer, 0, ReadSize);
                            readCount = readCount + ReadSize;
                        }
                        while (ReadSize != 0);
                    }
                }
            }
            catch (WebException e)
            {
                // A message containing 550, the FTP reply for an unavailable file, is reported as
                // FTPFileNotFound with the address; any other web error becomes FTPLoadError.
                if (e.Message.Contains("550"))
                {
                    throw new TracedException(rsErrors.FTPFileNotFound, ftpAddress, e);
                }
                else
                {
                    throw new TracedException(rsErrors.FTPLoadError, e);
                }
            }
            catch (Exception e)
            {
                // Other failures, such as being unable to create the local file, are also reported
                // as FTPLoadError.
                throw new TracedException(rsErrors.FTPLoadError, e);
            }

        }

        public static void UpLoadFile(string ftpAddress, string FileName, string UserName, string Password)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpAddress);
            try
            {
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(UserName, Password);
                // Any failure while opening the upload stream or reading the local file, including
                // a missing file, is rewrapped as FTPUpLoadError with the address.
                using (Stream UploadStream = request.GetRequestStream())
                {
                    int uploadCount = 0;
                    int count = 0;
                    byte[] buffer = new byte[2048];
                    using (FileStream inputStream = File.OpenRead(FileName))
                    {
                        do
                        {
                            count = inputStream.Read(buffer, 0, 2048);
                            UploadStream.Write(buffer, 0, count);
                            uploadCount = uploadCount + count;
                        }
                        while (count != 0);
                    }
                }
            }
            catch (Exception e)
            {
                throw new TracedException(rsErrors.FTPUpLoadError, ftpAddress, e);
            }

        }

        public static void CreateFolder(string ftpAddress, string UserName, string Password)
        {
            Uri fullUri = new Uri(ftpAddress);
            string ftpUrl = @"ftp://" + fullUri.Host + @"/";
            for (int i = 1; i < fullUri.Segments.Length; i++)
            {
                // An error in one MakeDirectory step, for example for a folder that already
                // exists, is ignored so the walk continues to deeper segments.
                try
                {
                    ftpUrl += fullUri.Segments[i];
                    FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpUrl);
                    request.Method = WebRequestMethods.Ftp.MakeDirectory;
                    request.Credentials = new NetworkCredential(UserName, Password);
                    using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                    {
                        if (response.StatusCode != FtpStatusCode.PathnameCreated)
                        {
                            throw new TracedException("Ошибка при создании директории на сервере.");
                        }
                    }
                }
                catch { }
            }
            // A final ListDirectory on the full address decides success; only the replies
            // DataAlreadyOpen and OpeningData are accepted.
            FtpWebRequest request2 = (FtpWebRequest)WebRequest.Create(ftpAddress);
            request2.Method = WebRequestMethods.Ftp.ListDirectory;
            request2.Credentials = new NetworkCredential(UserName, Password);
            using (FtpWebResponse response = (FtpWebResponse)request2.GetResponse())
            {
                if (response.StatusCode != FtpStatusCode.DataAlreadyOpen && response.StatusCode != FtpStatusCode.OpeningData)
                {
                    throw new TracedException("Ошибка при создании директории на сервере.");
                }
            }
        }


    }
}
