// Stand-in for Aspose.Pdf (a paid library that can't be had here): only the members that 015 calls.
// There is no licence and none is made: License.SetLicense always refuses; the document members,
// reached only behind that check, refuse as well.
using System;
using System.IO;

namespace Aspose.Pdf
{
    public class License
    {
        public void SetLicense(Stream licenseStream)
        {
            throw new InvalidOperationException("Aspose.Pdf: лицензия не установлена.");
        }
    }

    public class PageCollection
    {
        public int Count { get { throw Document.Unlicensed(); } }
    }

    public class Document
    {
        public Document(Stream stream) { throw Unlicensed(); }
        public PageCollection Pages { get { throw Unlicensed(); } }

        internal static Exception Unlicensed()
        {
            return new InvalidOperationException("Aspose.Pdf: работа с документом требует лицензии.");
        }
    }
}

namespace Aspose.Pdf.Facades
{
    public class PdfFileEditor
    {
        public bool Delete(Stream inputStream, int[] pageNumbers, Stream outputStream) { throw Document.Unlicensed(); }
    }
}
