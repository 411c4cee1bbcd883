// Stand-in for Aspose.Words (a paid library that can't be had here): only the members that 015, 023 and 028 call.
// There is no licence file and none is made: License.SetLicense always refuses, so the code that the
// project runs behind that check (PageTrimmer, Word2PdfConverter) never reaches the document members,
// which therefore refuse as well.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Aspose.Words
{
    public class License
    {
        public void SetLicense(string licenseName)
        {
            throw new InvalidOperationException("Aspose.Words: лицензия '" + licenseName + "' не установлена.");
        }
    }

    public enum SaveFormat { Doc, Pdf, WordML }

    public enum LoadFormat { Doc, WordML }

    public class LoadOptions
    {
        public LoadFormat LoadFormat { get; set; }
    }

    public enum NodeType { Paragraph, FieldStart }

    public static class ControlChar
    {
        public const string PageBreak = "\f";
    }

    public class Node
    {
        public Node ParentNode { get { throw Unlicensed(); } }
        public void Remove() { throw Unlicensed(); }

        internal static Exception Unlicensed()
        {
            return new InvalidOperationException("Aspose.Words: работа с документом требует лицензии.");
        }
    }

    public class Run : Node
    {
        public string Text { get { throw Unlicensed(); } set { throw Unlicensed(); } }
    }

    public class RunCollection
    {
        public int Count { get { throw Node.Unlicensed(); } }
        public Run this[int index] { get { throw Node.Unlicensed(); } }
    }

    public class Paragraph : Node
    {
        public bool IsEndOfSection { get { throw Unlicensed(); } }
        public RunCollection Runs { get { throw Unlicensed(); } }
    }

    public class NodeCollection : IEnumerable
    {
        public IEnumerator GetEnumerator() { throw Node.Unlicensed(); }
    }

    public class Document : Node
    {
        public Document(string fileName) { throw Unlicensed(); }
        public Document(Stream stream) { throw Unlicensed(); }
        public Document(Stream stream, LoadOptions loadOptions) { throw Unlicensed(); }
        public int PageCount { get { throw Unlicensed(); } }
        public void UpdateFields() { throw Unlicensed(); }
        public void UpdateWordCount() { throw Unlicensed(); }
        public Properties.BuiltInDocumentProperties BuiltInDocumentProperties { get { throw Unlicensed(); } }
        public NodeCollection GetChildNodes(NodeType nodeType, bool isDeep) { throw Unlicensed(); }
        public void Save(Stream stream, SaveFormat saveFormat) { throw Unlicensed(); }
        public void Save(Stream stream, Saving.SaveOptions saveOptions) { throw Unlicensed(); }
        public void Save(string fileName, Saving.SaveOptions saveOptions) { throw Unlicensed(); }
    }
}

namespace Aspose.Words.Fields
{
    public enum FieldType { FieldNone, FieldHyperlink }

    public class FieldStart : Node
    {
        public FieldType FieldType { get { throw Unlicensed(); } }
    }
}

namespace Aspose.Words.Properties
{
    public class BuiltInDocumentProperties
    {
        public int CharactersWithSpaces { get { throw Node.Unlicensed(); } }
    }
}

namespace Aspose.Words.Saving
{
    public class SaveOptions
    {
        public SaveFormat SaveFormat { get; set; }

        public static SaveOptions CreateSaveOptions(SaveFormat saveFormat)
        {
            return saveFormat == SaveFormat.Pdf ? new PdfSaveOptions { SaveFormat = saveFormat } : new SaveOptions { SaveFormat = saveFormat };
        }
    }

    public class PdfSaveOptions : SaveOptions
    {
    }
}

namespace Aspose.Words.Layout
{
    public class LayoutCollector
    {
        public LayoutCollector(Document document) { throw Node.Unlicensed(); }
        public int GetStartPageIndex(Node node) { throw Node.Unlicensed(); }
        public int GetEndPageIndex(Node node) { throw Node.Unlicensed(); }
    }
}
