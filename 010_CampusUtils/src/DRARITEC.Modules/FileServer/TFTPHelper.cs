/*
 * Transfers files to and from an FTP server with FtpWebRequest, one request per operation, each
 * authenticated with the given user name and password. Downloads and uploads copy data in
 * 2048-byte chunks, while the folder, existence and delete operations send single FTP commands.
 * Failures are wrapped in TracedException with resource messages, except that a WebException whose
 * message contains 550 becomes file-not-found, or false in FileExists.
 */
namespace Campus.BaseEngine.Utils.Web
{
  using System;
  using System.IO;
  using System.Net;

  using Campus.BaseEngine.Utils;

  public class TFTPHelper : IFTPService
  {
    /// <summary>
    /// Загружает файл с FTP
    /// </summary>
    /// <param name="ftpAddress">Ftp-адрес.</param>
    /// <param name="ResultFileName">Имя временного файла.</param>
    public void LoadFile(string ftpAddress, string ResultFileName, string UserName, string Password)
    {
      // The request is created outside the try, so a malformed address throws the original
      // exception rather than FTPLoadError.
      FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpAddress);
      try
      {
        request.Method = "RETR";
        request.Credentials = new NetworkCredential(UserName, Password);
        using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
        using (Stream Stream = response.GetResponseStream())
        {
          int Readed = 0;
          int B = 0;
          byte[] buffer = new byte[2048];
          // File.Create overwrites any existing file at ResultFileName.
          using(FileStream fs =
              System.IO.File.Create(ResultFileName))
          {
            do
            {
              // Read returns 0 only at the end of the stream; that last pass writes nothing and
              // ends the loop.
              B = Stream.Read(buffer, 0, 2048);
              fs.Write(buffer, 0, B);
              Readed += B;
            } while (B != 0);
          }
        }
      } 
      catch (WebException WE)
      {
        // A message containing 550 is reported with FTPFileNotFound and the address; any other web
        // error gets FTPLoadError.
        if (WE.Message.Contains("550"))
          throw new TracedException(rsErrors.FTPFileNotFound, ftpAddress, WE);

        throw new TracedException(rsErrors.FTPLoadError, WE);
      }
      catch (Exception ex)
      {
        throw new TracedException(rsErrors.FTPLoadError, ex);
      }
    }

    /// <summary>
    /// Выгружает файл на FTP.
    /// </summary>
    /// <param name="ftpAddress">Ftp-адрес.</param>
    /// <param name="FileName">Имя выгружаемого файла.</param>
    public void UpLoadFile(string ftpAddress, string FileName, string UserName, string Password)
    {
      // загрузить файл из темповской папки на ФТП
      FtpWebRequest request =
          (FtpWebRequest)WebRequest.Create(ftpAddress);
      try
      {
        request.Method = "STOR";
        request.Credentials = new NetworkCredential(UserName, Password);

        // The local file is streamed into the upload request; any failure, including opening
        // FileName, is wrapped with the address.
        using (Stream Stream = request.GetRequestStream())
        {
          int Writen = 0;
          int B = 0;
          byte[] buffer = new byte[2048];
          using (FileStream fs = System.IO.File.OpenRead(FileName))
          {
            do
            {
              B = fs.Read(buffer, 0, 2048);
              Stream.Write(buffer, 0, B);
              Writen += B;
            } while (B != 0);
          }
        }
      }
      catch (Exception ex)
      {
        throw new TracedException(rsErrors.FTPUpLoadError, ftpAddress, ex);
      }
    }


    /// <summary>
    /// Создает директорию на FTP.
    /// </summary>
    /// <param name="ftpAddress">Ftp-адрес.</param>
    public void CreateFolder(string ftpAddress, string UserName, string Password)
    {
      Uri ftpAdressSegments = new Uri(ftpAddress);
      string newFtpAdress = "ftp://" + ftpAdressSegments.Host + "/";
      // Starting at 1 skips the root segment, which the rebuilt address already ends with.
      for (int i = 1; i < ftpAdressSegments.Segments.Length; i++)
      {
        // Each failed MKD, such as for a level that already exists, is ignored and the loop goes
        // on.
        try
        {
          newFtpAdress += ftpAdressSegments.Segments[i];
          FtpWebRequest request =
                (FtpWebRequest)WebRequest.Create(newFtpAdress);
          request.Method = "MKD";
          request.Credentials = new NetworkCredential(UserName, Password);

          using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
          {
            if (response.StatusCode != FtpStatusCode.PathnameCreated)
              throw new TracedException("Ошибка при создании директории на сервере.");
          }
        }
        catch { }
      }

      // проверим существует ли путь
      FtpWebRequest request2 =
                (FtpWebRequest)WebRequest.Create(ftpAddress);
      // The final NLST on the full address confirms the path exists; an error from it propagates
      // unwrapped, and a status other than the two data-opening codes throws.
      request2.Method = "NLST";

      request2.Credentials = new NetworkCredential(UserName, Password);
      using (FtpWebResponse response = (FtpWebResponse)request2.GetResponse())
      {
        if (response.StatusCode != FtpStatusCode.DataAlreadyOpen && response.StatusCode != FtpStatusCode.OpeningData)
          throw new TracedException("Ошибка при создании директории на сервере.");
      }
    }


    /// <summary>
    /// Проверяет наличие файла на FTP-сервере.
    /// </summary>
    /// <param name="FtpPath">Путь к файлу.</param>
    /// <returns>Есть файл на сервере или нету.</returns>
    public bool FileExists(string FtpPath, string UserName, string Password)
    {
      FtpWebRequest request = (FtpWebRequest)WebRequest.Create(FtpPath);

      try
      {
        // A successful SIZE reply is taken to mean the file exists.
        request.Method = "SIZE"; 
        request.Credentials = new NetworkCredential(UserName, Password);
        // The response and its stream are closed straight away because only success matters.
        FtpWebResponse response = (FtpWebResponse)request.GetResponse();
        Stream Stream = response.GetResponseStream();
        response.Close();
        Stream.Close();

        return true;
      }
      catch (WebException ex)
      {
        // не существеут такой файл
        if (ex.Message.Contains("550"))
          return false;

        throw new TracedException(rsErrors.FTPError, ex);
      }
      catch (Exception ex)
      {
        throw new TracedException(rsErrors.FTPError, ex);
      }
    }

    /// <summary>
    /// Удаляет файл с FTP-сервера.
    /// </summary>
    /// <param name="filePath">Путь к удаляемому файлу.</param>
    public void DeleteFile(string filePath, string UserName, string Password)
    {
      FtpWebRequest request =
          (FtpWebRequest)WebRequest.Create(filePath);
      try
      {
        request.Credentials = new NetworkCredential(UserName, Password);
        request.Method = "DELE";
        // The response is closed to end the request; any failure is wrapped with FTPError.
        FtpWebResponse respose = (FtpWebResponse)request.GetResponse();
        respose.Close();
      }
      catch (Exception ex)
      {
        throw new TracedException(rsErrors.FTPError, ex);
      }
    }

  }
}
