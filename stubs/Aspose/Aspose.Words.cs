// Stand-in for Aspose.Words (a paid library that can't be had here): only the members that 003, 015, 023 and 028 call.
// There is no licence file and none is made: License.SetLicense always refuses, so the code that the
// project runs behind that check (PageTrimmer, Word2PdfConverter, 003 TDocProvider) never reaches the document members.
// Those that 003 and 028 call (load from a stream, PageCount, CharactersWithSpaces, save as WordML) work on a Word 2003
// XML (WordML) document, one of the formats Word and Aspose read: it is kept as it is, and PageCount and
// CharactersWithSpaces are the statistics that Word stored in its properties (o:DocumentProperties/o:Pages,
// o:CharactersWithSpaces). Other formats and the other members refuse.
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
        private readonly System.Xml.XmlDocument wordML;

        public Document(Stream stream)
        {
            wordML = new System.Xml.XmlDocument { PreserveWhitespace = true };
            try
            {
                wordML.Load(stream);
            }
            catch (System.Xml.XmlException)
            {
                throw new NotSupportedException("Aspose.Words (заменитель): читается только документ WordML (XML Word 2003).");
            }
            if (wordML.DocumentElement.NamespaceURI != WordMLNamespace)
                throw new NotSupportedException("Aspose.Words (заменитель): читается только документ WordML (XML Word 2003).");
            // текст пробегов (w:t) хранится как есть, с пробелами; пробелы между элементами - не текст документа
            var ns = new System.Xml.XmlNamespaceManager(wordML.NameTable);
            ns.AddNamespace("w", WordMLNamespace);
            foreach (System.Xml.XmlNode space in wordML.SelectNodes("//text()[normalize-space() = '' and not(parent::w:t)]", ns))
                space.ParentNode.RemoveChild(space);
        }

        private const string WordMLNamespace = "http://schemas.microsoft.com/office/word/2003/wordml";
        /// <summary>Документ потока в названном формате: заменитель читает только WordML (Word сохраняет его и под .doc).</summary>
        public Document(Stream stream, LoadOptions loadOptions)
            : this(stream)
        {
        }
        public int PageCount
        {
            get
            {
                var ns = new System.Xml.XmlNamespaceManager(wordML.NameTable);
                ns.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
                System.Xml.XmlNode pages = wordML.SelectSingleNode("//o:DocumentProperties/o:Pages", ns);
                if (pages == null)
                    throw new NotSupportedException("Aspose.Words (заменитель): в документе нет числа страниц (o:Pages), разметку страниц заменитель не строит.");
                return int.Parse(pages.InnerText);
            }
        }
        public void UpdateFields() { throw Unlicensed(); }
        public void UpdateWordCount() { throw Unlicensed(); }
        public Properties.BuiltInDocumentProperties BuiltInDocumentProperties { get { return new Properties.BuiltInDocumentProperties(wordML); } }
        public NodeCollection GetChildNodes(NodeType nodeType, bool isDeep) { throw Unlicensed(); }
        public void Save(Stream stream, SaveFormat saveFormat) { throw Unlicensed(); }
        public void Save(Stream stream, Saving.SaveOptions saveOptions) { throw Unlicensed(); }
        public void Save(string fileName, Saving.SaveOptions saveOptions)
        {
            if (saveOptions.SaveFormat != SaveFormat.WordML)
                throw Unlicensed();
            // WordML, как его пишут Word и Aspose: без отступов, пробелы текста значимы (xml:space="preserve" у корня)
            wordML.DocumentElement.SetAttribute("xml:space", "preserve");
            wordML.Save(fileName);
        }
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
    /// <summary>Свойства документа, которые Word сохранил в нем (o:DocumentProperties)</summary>
    public class BuiltInDocumentProperties
    {
        private readonly System.Xml.XmlDocument wordML;

        internal BuiltInDocumentProperties(System.Xml.XmlDocument wordML)
        {
            this.wordML = wordML;
        }

        /// <summary>Число знаков с пробелами, которое Word сохранил в документе (o:CharactersWithSpaces); статистику заменитель не считает</summary>
        public int CharactersWithSpaces
        {
            get
            {
                var ns = new System.Xml.XmlNamespaceManager(wordML.NameTable);
                ns.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
                System.Xml.XmlNode count = wordML.SelectSingleNode("//o:DocumentProperties/o:CharactersWithSpaces", ns);
                if (count == null)
                    throw new NotSupportedException("Aspose.Words (заменитель): в документе нет числа знаков (o:CharactersWithSpaces), статистику заменитель не считает.");
                return int.Parse(count.InnerText);
            }
        }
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
