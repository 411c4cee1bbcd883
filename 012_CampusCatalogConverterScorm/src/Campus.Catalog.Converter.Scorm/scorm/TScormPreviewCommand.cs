/*
 * Pipeline step that renders a preview of a converted product. It transforms dsStorage.xml from
 * the input folder with the XSLT given to Initialize. The result is written as preview.html into a
 * new temp folder, together with copied files. The step returns that file's path. Initialize must
 * run before GetData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Common;
using System.Xml;
using System.Xml.Xsl;

namespace Campus.Catalog.Converter.Scorm
{
  public class TScormPreviewCommand : AbstractProductConverter
  {
    private string TransformPath;

    public override void Initialize(string InitializeString)
    {
      // The stylesheet path is resolved against the application folder.
      TransformPath = Path.Combine(Controller.ApplicationBasePath, InitializeString);
    }

    public override object GetData(Common.Data.ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
    {
      string XmlPath = Path.Combine((string)InData, "dsStorage.xml");
      if (!File.Exists(XmlPath))
        throw new TracedException(rsErrors.FileNotFound, XmlPath);
      using (XmlTextReader XmlReader = new XmlTextReader(XmlPath))
      {
        XslCompiledTransform Transform = new XslCompiledTransform();
        // The first true enables the document() function and the second enables embedded script in
        // the stylesheet.
        XsltSettings Settings = new XsltSettings(true, true);
        Transform.Load(TransformPath, Settings, null);
        StringWriter strWriter = new StringWriter();
        XmlTextWriter TransformResult = new XmlTextWriter(strWriter);

        // With namespaces off, prefixed names are read literally. With a null resolver, no
        // external resources are fetched.
        XmlReader.Namespaces = false;
        XmlReader.XmlResolver = null;

        Transform.Transform(XmlReader, TransformResult);
        // Escaped markup in the output becomes live HTML. &amp; is replaced last, so "&amp;lt;"
        // ends up as "&lt;" and is not turned into "<".
        string ConvertOutput = strWriter.ToString().Replace("&lt;", "<").Replace("&gt;", ">").Replace("&amp;", "&");

        //создаем директорию, в которой будет находиться продукт
        string OutPath = CreateTempDir();

        string FileName = Path.Combine(OutPath, "preview.html");
        using (StreamWriter sw = new StreamWriter(FileName))
        {
          sw.Write(ConvertOutput);
        }
        //копируем файлы, которые еще не сконвертированы
        CopyNotConvertedFiles((string)InData, OutPath);

        // The cleaner is optional. When it is registered, the preview file path is passed to it.
        if (Controller.Services.ContainsService(typeof(IFilesCleaner)))
        {
          Controller.Services.GetService<IFilesCleaner>().AddPath(FileName);
        }
        return FileName;
      }
    }
  }
}
