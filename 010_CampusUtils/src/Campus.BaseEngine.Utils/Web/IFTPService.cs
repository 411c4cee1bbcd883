/*
 * Declares FTP operations that each take a server path and credentials: download to a local file,
 * upload, create a folder, test whether a file exists, and delete a file.
 */
namespace Campus.BaseEngine.Utils.Web
{
	/// <summary>
	/// Summary description for IFTPService.
	/// </summary>
	public interface IFTPService
	{
		void LoadFile(string ftpAddress, string ResultFileName, string UserName,string Password);
		void UpLoadFile(string ftpAddress, string FileName, string UserName,string Password);
		void CreateFolder(string ftpAddress,string UserName,string Password);
		bool FileExists(string FtpPath, string UserName, string Password);
		void DeleteFile(string filepath, string UserName, string Password);
	}
}
