/*
 * Converts Word document bytes into a PDF file with Aspose.Words, loading the library licence once
 * per process before the first conversion.
 */
using System.IO;
using Aspose.Words;
using Aspose.Words.Saving;

namespace Campus.Learning.Common
{
    public class Word2PdfConverter
    {
        #region Convert

        private static object _syncLoadLicense = new object();
        private static bool _licenseLoaded = false;

        public void ConvertWord2Pdf(string destFilePath, byte[] data)
        {
            CheckAsposeLicense();

            using  (MemoryStream input_ms = new MemoryStream(data))
            {
                // The document is read from the in-memory bytes, and the result is written
                // straight to destFilePath.
                Document doc = new Document(input_ms);
               
                PdfSaveOptions opt = new PdfSaveOptions();
                opt.SaveFormat = SaveFormat.Pdf;
                doc.Save(destFilePath, opt);
            }
        }
        private void CheckAsposeLicense()
        {
            // The check without the lock lets calls skip locking once the licence is loaded, and
            // the second check inside the lock stops a waiting thread from loading it again.
            if (!_licenseLoaded)
            {
                lock (_syncLoadLicense)
                {
                    if (!_licenseLoaded)
                    {
                        License lic = new License();
                        lic.SetLicense("Aspose.Words.lic");
                        LicenseHelper.LStream.Position = 0;
                        _licenseLoaded = true;
                    }
                }
            }

        }
        #endregion
    }
}
