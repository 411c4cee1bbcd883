/*
 * When pipeline arguments hold "Prefix" and an IPasswordGenerator is available, this step writes
 * ProductScript.js into the product folder, declaring ZipPassword. Otherwise nothing is written.
 * The input folder is returned unchanged either way.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Campus.Catalog.Converter.Common;

namespace Campus.Catalog.Converter.Scorm
{
  public class TScpecialScriptConverter : AbstractProductConverter
  {
    public override object GetData(Common.Data.ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
    {
      IPasswordGenerator Generator = Controller.Services.GetService<IPasswordGenerator>();
      if ((PipeLineArguments != null) && PipeLineArguments.ContainsKey("Prefix") && (Generator != null))
      {
        string ScriptPath = Path.Combine((string)InData, "ProductScript.js");

        string ZipPassword = Generator.Generate(TrainingProduct, (string)PipeLineArguments["Prefix"]);

        string base64 = "";
        // The password is encoded as UTF-16LE bytes and then Base64: "ab" gives bytes 61 00 62 00,
        // which become "YQBiAA==".
        byte[] pwBytes = UnicodeEncoding.Unicode.GetBytes(ZipPassword);
        base64 = Convert.ToBase64String(pwBytes);

        // The script file is written as UTF-16 with a byte-order mark, replacing any existing
        // file.
        File.WriteAllText(ScriptPath, "var ZipPassword = '" + base64 + "'", Encoding.Unicode);
      }
      return InData;
    }

    public override void Initialize(string InitializeString)
    {
    }
  }
}
