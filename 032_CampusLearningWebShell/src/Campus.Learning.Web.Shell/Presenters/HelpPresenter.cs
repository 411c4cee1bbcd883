/*
 * Lists the help documents in a configured folder and reads one of them by name. The folder comes
 * from the DocPath setting, resolved against the application base path, and the file pattern comes
 * from DocFilter, falling back to *.doc*. If a subfolder named after the two-letter language of
 * the current culture exists, it is used instead. GetDocData searches the same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using Campus.Learning.Web;

public class HelpPresenter : Presenter<IPage>
{
    public IEnumerable<DocModel> GetDocs()
    {
        string docPath = Path.Combine(Controller.ApplicationBasePath, Controller.Services.GetService<Campus.BaseEngine.Utils.Settings.IConfigSettings>().GetStringItem("GlobalSettings", "DocPath"));
        string docFilter = Controller.Services.GetService<Campus.BaseEngine.Utils.Settings.IConfigSettings>().GetStringItem("GlobalSettings", "DocFilter");
        if (string.IsNullOrEmpty(docFilter)) docFilter = "*.doc*";

        if (!Directory.Exists(docPath))
            throw new DirectoryNotFoundException(docPath);

        // For the culture "ru-RU" this gives "ru", so documents are taken from DocPath/ru when
        // that folder exists.
        string lang = Thread.CurrentThread.CurrentCulture.Name.Substring(0, 2);
        if (Directory.Exists(Path.Combine(docPath, lang)))
            docPath = Path.Combine(docPath, lang);

        return Directory.GetFiles(docPath, docFilter).Select(i => new DocModel(i));
    }

    public DocModel GetDocData(string docName)
    {
        // The match uses the file name without its extension and ignores case, so "Guide" finds
        // "guide.docx"; when nothing matches, First throws InvalidOperationException.
        var fileName = GetDocs().First(i => Path.GetFileNameWithoutExtension(i.FileName).ToLower() == docName.ToLower()).FileName;
        return new DocModel(fileName) { Content = File.ReadAllBytes(fileName) };
    }
}

/// <summary>
/// Caption is the file name without its folder or extension; Content stays null unless a caller
/// sets it, as GetDocData does.
/// </summary>
public class DocModel
{
    public DocModel(string fileName)
    {
        Caption = Path.GetFileNameWithoutExtension(fileName);
        FileName = fileName;
    }

    public string FileName { get; set; }
    public string Caption { get; set; }
    public byte[] Content { get; set; }
}
