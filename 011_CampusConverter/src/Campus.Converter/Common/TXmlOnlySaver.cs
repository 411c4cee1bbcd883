/*
 * Pipeline step that saves only dsStorage.xml from the product directory: it copies that file into
 * a temporary directory, zips it with TZipConverter using the prefix internal, and copies the
 * archive into the result directory. The input directory is returned unchanged, so later steps
 * keep working with the full product.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Campus.BaseEngine.Utils;

namespace Campus.Catalog.Converter.Common
{
   public class TXmlOnlySaver : AbstractProductConverter
    {
       string ResultPath = "";
       public override void Initialize(string InitializeString)
       {
           // The result directory must already exist when the step is configured; it is not
           // created.
           if(!Directory.Exists(InitializeString))
           {
               throw new TracedException(rsErrors.DirectoryNotFound, InitializeString);
           }
           ResultPath = InitializeString;
       }

       public override object GetData(Data.ITrainingProduct TrainingProduct, object InData, System.Collections.Generic.Dictionary<string, object> PipeLineArguments)
       {
           try
           {
               string str = Path.Combine((string)InData, "dsStorage.xml");
               if (!File.Exists(str))
               {
                   throw new TracedException(rsErrors.FileNotFound, str);
               }
               string OutPutPath = base.CreateTempDir();
               File.Copy(str, Path.Combine(OutPutPath, "dsStorage.xml"));
               TZipConverter zipper = new TZipConverter();
               zipper.Controller = this.Controller;
               zipper.Initialize("");
               Dictionary<string, object> dictionary= new Dictionary<string,object>();
               dictionary.Add( "Prefix","internal");
               string str2 =(string) zipper.GetData(TrainingProduct,OutPutPath, dictionary );
               if (!File.Exists(str2))
               {
                   throw new TracedException(rsErrors.FileNotFound, str2);
               }
               // The archive keeps TZipConverter's TPID.zip name and replaces any earlier copy in
               // ResultPath.
               File.Copy(str2, Path.Combine(ResultPath, Path.GetFileName(str2)),true);
               return InData;
           }
           catch (Exception exception)
           {
               // Every failure, the missing-file errors above included, is reported as
               // XmlOnlySaverError.
               throw new TracedException(rsErrors.XmlOnlySaverError, exception);
           }
       }
    }
}
