/*
 * Converts a Word file passed as bytes into WordML through Aspose.Words, then rewrites the XML so
 * each heading opens a wx:sub-section. That sub-section holds the content up to the next heading
 * of the same level, nested level by level. Alongside, it builds a tree of document parts whose
 * kind comes from the heading text. GetDocPartTree drives the conversion and hands the body to the
 * recursive ModifyDocument, which shares one per-kind counter across the whole tree. The remaining
 * types are thin late-bound wrappers over the Word automation object model, called through
 * THelper's reflection methods; each holds one COM object and releases it in its finalizer.
 * FakeChecker tests whether the regrouped XML carries any text beyond the first paragraph of each
 * block.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using Campus.CheckRequirements.Common;
using Aspose.Words.Saving;
using Aspose.Words;
using Aspose.Words.Fields;

namespace Campus.CheckRequirements.MSWord
{
	public class TDocProvider : IDisposable
	{
		/// <summary>
		/// Section kind codes stored on each document part. InitKindNames maps heading titles to
		/// them, and GetKind yields -1 for any title not in the table; AddDocPart uses a literal 10
		/// that has no constant here.
		/// </summary>
		public const int NUM_MAIN_WORK_INFO = 11;
		public const int NUM_WORK_CONTENT = 12;
		public const int NUM_ANNOTATION = 2;
		public const int NUM_ABSTRACT = 4;
		public const int NUM_MAIN_PART = 5;
		public const int NUM_CONCLUSION = 6;
		public const int NUM_GLOSSARY = 7;
		public const int NUM_LINKS = 8;
		public const int NUM_APPENDIX = 9;
		public const int NUM_REDUCTIONS = 13;
		public const int NUM_DEF = 14;
		public const int NUM_DESIGNREDUC = 15;
		public const int NUM_INET_RESOURCES = 16;
		public const int NUM_BOOKS = 17;
		public const int NUM_LAWS = 18;
		public const int NUM_STANDARTS = 19;
		public const int NUM_PATENT_DOCS = 20;
		public const int NUM_SCIENTIFIC_WORKS = 21;
		public const int NUM_THESES = 22;
		public const int NUM_SERIALS = 23;
		public const int NUM_NEWSPAPER = 24;
		public const int NUM_MAGAZINE = 25;
		public const int NUM_BULLETIN = 26;
		public const int NUM_ELECTRONIC_RESOURCES = 27;

		/// <summary>
		/// Static, so shared by every instance: the license is set at most once per process, not
		/// once per document.
		/// </summary>
		static object _syncLoadLicense = new object();
		static bool _licenseLoaded = false;

		/// <summary>
		/// Temporary file holders kept until Dispose. The xml path is the word file name with its
		/// extension changed, and the WordML output is written there.
		/// </summary>
		private FileHolder word;
        private FileHolder xml;
		/// <summary>
		/// Holds the reloaded WordML; the nodes of the returned part tree belong to this document.
		/// </summary>
		private XmlDocument xmlDocument;
		/// <summary>
		/// Keys are lowercase, trimmed heading titles; GetKind normalises its input the same way
		/// before the lookup.
		/// </summary>
		private Dictionary<string, int> KindNames = new Dictionary<string, int>();
		      
		/// <summary>
		/// Filling the title table here makes each instance ready for GetDocPartTree straight after
		/// construction.
		/// </summary>
		public TDocProvider()
		{
			InitKindNames();
		}

		/// <summary>
		/// Returns the root of a part tree whose child nodes are wx:sub-section elements in the
		/// reloaded WordML. The steps run in a fixed order: license, temp paths, Aspose conversion
		/// to a WordML file, reload as XmlDocument, regroup the body, then Init on the root. Each
		/// call replaces the file holders and XML left by an earlier call on the same instance.
		/// </summary>
		public IDocPart GetDocPartTree(byte[] Buffer, string Extension)
		{
			CheckAsposeLicense();
            word = new FileHolder(FileHolder.GetFileName(Extension));
            // The WordML file uses the word file name, differing only in the .xml extension.
            xml = new FileHolder(System.IO.Path.ChangeExtension(word.FileName, "xml"));

            using (MemoryStream ms = new MemoryStream(Buffer))
            {
                // WordML is the flat XML format whose w: and wx: elements the XPath queries below
                // rely on.
                SaveOptions opt = SaveOptions.CreateSaveOptions(SaveFormat.WordML);
                Document doc = new Document(ms);
                // Reading PageCount makes Aspose build the page layout before the save; the value
                // itself is discarded.
                doc.PageCount.ToString();
                doc.Save(xml.FileName, opt);
            }
			// The saved file is read back from disk, so the XML the parts point into is separate
			// from the Aspose Document object.
			xmlDocument = new XmlDocument();
            xmlDocument.Load(xml.FileName);
			XmlNamespaceManager manager = TRootDocPart.CreateManager(xmlDocument);
            
			TRootDocPart DocPart = new TRootDocPart();
			DocPart.Node = xmlDocument.DocumentElement;

			// Counts sections per kind across the whole recursion, not per level, so a second
			// section with the same title anywhere in the tree gets number 2.
			Dictionary<int, int> list = new Dictionary<int, int>();
			// If the WordML has no w:body, the cast yields null and ModifyDocument fails with a
			// NullReferenceException.
			ModifyDocument(((XmlElement)xmlDocument.SelectSingleNode("//w:body", manager)), 1, manager, DocPart, list);

			// ModifyDocument pointed the root part at w:body, so the root is put back on the
			// document element before Init.
			DocPart.Node = xmlDocument.DocumentElement;
			DocPart.Init(manager);
			return DocPart;
		}

		/// <summary>
		/// Groups the children of parentElement into one wx:sub-section per heading of this level
		/// and adds a matching child part, then recurses into each sub-section with level + 1.
		/// Example: body children P0, H1 "Введение", P2, H1 "Заключение", P4 give heads [1, 3].
		/// Nodes 1–2 move into a section of kind 4 and nodes 3–4 into one of kind 6, each numbered
		/// 1, while P0 stays in place. With no heading at this level, no children are made and the
		/// recursion ends.
		/// </summary>
		private void ModifyDocument(XmlNode parentElement, int level, XmlNamespaceManager manager, IDocPart parentDocPart, Dictionary<int, int> list)
		{
			parentDocPart.Node = parentElement;
			// Takes the direct children but looks through wx:sect wrappers, so content split over
			// several sections is treated as one flat sequence of blocks.
			XmlNodeList nodes = parentElement.SelectNodes("*[not(self::wx:sect)] | wx:sect/*", manager);
			List<int> heads = new List<int>();
			int num = 0;
			foreach (XmlElement node in nodes)
			{
				// Matches on descendant::, so a block counts as a heading when any paragraph
				// inside it, such as one in a table cell, has the exact style id Heading1,
				// Heading2 and so on for this level.
				if (node.SelectNodes("descendant::w:pPr/w:pStyle[@w:val='Heading" + level + "']", manager).Count > 0)
				{
					heads.Add(num);
				}
				num++;
			}
			// heads is already complete here, and its indexes refer to positions in nodes taken
			// before any block is moved.
			for (int i = 0; i < heads.Count; i++)
			{
				// Created in the namespace WordML uses for wx: elements, so later wx:sub-section
				// queries such as FakeChecker's find it.
				XmlElement element = parentElement.OwnerDocument.CreateElement("wx", "sub-section", "http://schemas.microsoft.com/office/word/2003/auxHint");
				// Unknown titles give kind -1, and all such sections share the -1 counter.
				int kind = GetKind(nodes[heads[i]].InnerText.Trim().ToLower());
				// Numbering starts at 1: a new kind is stored as 0 and raised before use.
				if (!list.ContainsKey(kind))
				{
					list.Add(kind, 0);
				}
				list[kind] = list[kind] + 1;
				parentDocPart.AddChild(new TDocPart(parentDocPart, kind, list[kind]) { Node = element });
				// The upper bound is the next heading's index, or the end of the list for the last
				// heading; blocks before the first heading are never moved.
				for (int j = heads[i]; j < (i == heads.Count - 1 ? nodes.Count : heads[i + 1]); j++)
				{
					// AppendChild detaches the block from its old place. Afterwards the parent
					// keeps only its leading non-heading blocks plus the new sub-sections.
					element.AppendChild(nodes[j]);
				}
				// Sub-sections go into the first wx:sect under the parent when one exists, so with
				// several wx:sect elements every sub-section lands in the first one; otherwise
				// they are appended to the parent itself.
				XmlNode sect = parentElement.SelectSingleNode("wx:sect", manager);
				if (sect != null)
				{
					sect.AppendChild(element);
				}
				else
				{
					parentElement.AppendChild(element);
				}
			}
			// A child part's Node is its sub-section, whose direct children never include wx:sect,
			// so deeper calls always append straight to it.
			foreach(IDocPart part in parentDocPart.GetChildren())
			{
				ModifyDocument(part.Node, level+1, manager, part, list);
			}
		}

		/// <summary>
		/// Double-checked locking: the unlocked test skips the lock once the license is loaded, and
		/// the locked test stops two threads from both setting it.
		/// </summary>
		private void CheckAsposeLicense()
		{
			if (!_licenseLoaded)
				lock (_syncLoadLicense)
					if (!_licenseLoaded)
					{
						Aspose.Words.License license = new Aspose.Words.License();
						// If SetLicense throws, the flag stays false and the next call tries
						// again.
						license.SetLicense("Aspose.Words.lic");
						_licenseLoaded = true;
					}
		}

        public string Name
        {
            get { return "Microsoft Word"; }
        }

		#region IDisposable Members

		/// <summary>
		/// Disposes the xml holder before the word holder and swallows any failure; the fields are
		/// nulled so a second call does nothing.
		/// </summary>
		public void Dispose()
		{
			try
			{
				if (xml != null)
				{
					xml.Dispose();
					xml = null;
				}
				if (word != null)
				{
					word.Dispose();
					word = null;
				}
			}
			catch (Exception)
			{
			}
		}

		#endregion

		/// <summary>
		/// Adds a kind-10 child part for each paragraph styled as a heading of DocPart.Level that
		/// lies inside ParentElement, numbering them 1, 2, 3 in document order.
		/// </summary>
		private void AddDocPart(TDocPart DocPart, XmlElement ParentElement, XmlNamespaceManager Manager)
		{
			int i = 0;
			// The query starts with //, so it searches the whole document; the ancestor walk below
			// keeps only the hits inside ParentElement.
			foreach (XmlElement xmlHeaderNode in ParentElement.SelectNodes("//w:p[w:pPr/w:pStyle/@w:val='Heading" + DocPart.Level +"']", Manager))
			{
				for (XmlNode node = xmlHeaderNode; node != null; node = node.ParentNode)
				{
					if (node == ParentElement)
					{
						// i is raised only for kept headings, so skipped ones leave no gaps in the
						// numbering.
						TDocPart newDocPart = new TDocPart(DocPart, 10, (i = i+1));
						newDocPart.Node = xmlHeaderNode;
						DocPart.AddChild(newDocPart);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Dictionary.Add throws on a repeated key, so each title may appear only once; the
		/// singular and plural appendix titles both map to NUM_APPENDIX.
		/// </summary>
		private void InitKindNames()
		{
			KindNames.Add("основные данные о работе", NUM_MAIN_WORK_INFO);
			KindNames.Add("содержание", NUM_WORK_CONTENT);
			KindNames.Add("аннотация", NUM_ANNOTATION);
			KindNames.Add("введение", NUM_ABSTRACT);
			KindNames.Add("основная часть", NUM_MAIN_PART);
			KindNames.Add("заключение", NUM_CONCLUSION);
			KindNames.Add("глоссарий", NUM_GLOSSARY);
			KindNames.Add("список использованных источников", NUM_LINKS);
			KindNames.Add("приложение", NUM_APPENDIX);
			KindNames.Add("приложения", NUM_APPENDIX);
			KindNames.Add("список сокращений", NUM_REDUCTIONS);
			KindNames.Add("определения", NUM_DEF);
			KindNames.Add("обозначения и сокращения", NUM_DESIGNREDUC);
			KindNames.Add("список использованных интернет-ресурсов", NUM_INET_RESOURCES);
			KindNames.Add("книги (учебники, учебные пособия и др.)", NUM_BOOKS);
			KindNames.Add("нормативные правовые акты", NUM_LAWS);
			KindNames.Add("стандарты", NUM_STANDARTS);
			KindNames.Add("патентные документы", NUM_PATENT_DOCS);
			KindNames.Add("депонированные научные работы", NUM_SCIENTIFIC_WORKS);
			KindNames.Add("диссертации", NUM_THESES);
			KindNames.Add("сериальные и другие продолжающиеся ресурсы", NUM_SERIALS);
			KindNames.Add("газета", NUM_NEWSPAPER);
			KindNames.Add("журнал", NUM_MAGAZINE);
			KindNames.Add("бюллетень", NUM_BULLETIN);
			KindNames.Add("электронные ресурсы", NUM_ELECTRONIC_RESOURCES);
		}

		/// <summary>
		/// Normalises the same way as the keys, so " Введение " and "ВВЕДЕНИЕ" both give
		/// NUM_ABSTRACT (4); any other text gives -1.
		/// </summary>
		private int GetKind(string Name)
		{
			if (!KindNames.ContainsKey(Name.ToLower().Trim())) 
                return -1;
            return KindNames[Name.ToLower().Trim()];
		}

        /// <summary>
        /// Reads PageCount_TimeWait from the validator settings; a missing entry, a non-integer
        /// value or any other exception falls through to 2000.
        /// </summary>
        private static int GetPageCountTimeWait()
        {
            try
            {
                return int.Parse(ValidatorAttributeSection.Instance.GetValue("PageCount_TimeWait"));
            }
            catch { return 2000; }
        }
	}

    /// <summary>
    /// Late-bound access through Type.InvokeMember. On COM objects this goes through their
    /// automation interface, so member names are resolved only at run time and a wrong name fails
    /// only then.
    /// </summary>
    public class THelper
    {
        private class TReflectorHelper
        {
            internal static object GetProperty(object Obj, string PropertyName)
            {
                return Obj.GetType().InvokeMember(PropertyName, System.Reflection.BindingFlags.GetProperty, null, Obj, null);
            }

            internal static object SetProperty(object Obj, string PropertyName, object[] Values)
            {
                return Obj.GetType().InvokeMember(PropertyName, System.Reflection.BindingFlags.SetProperty, null, Obj, Values);
            }

            internal static object InvokeMethod(object Obj, string MethodName, object[] args)
            {
                return Obj.GetType().InvokeMember(MethodName, System.Reflection.BindingFlags.InvokeMethod, null, Obj, args);
            }
        }

        public static object GetProperty(object Obj, string PropertyName)
        {
            return TReflectorHelper.GetProperty(Obj, PropertyName);
        }

        public static object SetProperty(object Obj, string PropertyName, object[] Values)
        {
            return TReflectorHelper.SetProperty(Obj, PropertyName, Values);
        }

        public static object InvokeMethod(object Obj, string MethodName, object[] args)
        {
            return TReflectorHelper.InvokeMethod(Obj, MethodName, args);
        }
    }

    /// <summary>
    /// Starts one Word instance lazily through its ProgID and exposes the few members used;
    /// OpenDocument restarts that instance after COM failures.
    /// </summary>
    public class TWordApplication
    {
        public TWordApplication()
        {
        }

        object _Application = null;
        private object Application
        {
            get
            {
                if (_Application == null)
                {
                    // When Word is not registered, creation fails here and the first member access
                    // throws.
                    _Application = Activator.CreateInstance(Type.GetTypeFromProgID("Word.Application"));
                    if (_Application == null) throw new Exception("Не удалось создать приложение ворд.");
                }
                return _Application;
            }
        }

        /// <summary>
        /// Closes Word without saving (first argument false), releases the COM object and clears
        /// the field, so the next Application access starts a new instance. Calling Quit when no
        /// instance is running first starts one through the getter.
        /// </summary>
        public void Quit()
        {
            THelper.InvokeMethod(Application, "Quit", new object[] { false, Type.Missing, Type.Missing });
            System.Runtime.InteropServices.Marshal.ReleaseComObject(_Application);
            _Application = null;
        }

        /// <summary>
        /// Tries to open FileName, and on each COMException quits Word and tries again with a fresh
        /// instance. i counts failures: the sixth failure, seen with i at 5, is wrapped and thrown,
        /// so at most six attempts are made.
        /// </summary>
        public TWordDoсument OpenDocument(string FileName)
        {
            int i = 0;
            if (Documents == null) throw new Exception("Не удалось получить объект коллекции документов.");
            TWordDoсument ret;
            while (true)
            {
                try
                {
                    ret = new TWordDoсument(THelper.InvokeMethod(Documents.Documents, "Open", new object[] { FileName }));
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    if (i++ >= 5) throw new Exception("Ошибка при работе с вордом, попробуйте повторить попытку.", ex);
                    // The field is cleared even if Quit throws; in that case the exception leaves
                    // this method instead of leading to another attempt.
                    try { Quit(); }
                    finally { _Application = null; }
                    continue;
                }
                break;
            }
            return ret;
        }

        public bool Visible
        {
            get { return (bool)THelper.GetProperty(Application, "Visible"); }
            set { THelper.SetProperty(Application, "Visible", new object[] { value }); }
        }

        /// <summary>
        /// Each read builds a new wrapper over the Documents collection of the current instance,
        /// starting Word if needed.
        /// </summary>
        public TDocuments Documents
        {
            get { return new TDocuments(THelper.GetProperty(Application, "Documents")); }
        }

        /// <summary>
        /// Best-effort cleanup on finalization. After a successful Quit the field is already null,
        /// so the release below throws and the outer catch takes it; the release only acts when
        /// Quit failed.
        /// </summary>
        ~TWordApplication()
        {
            try
            {
                if (_Application != null)
                {
                    try { Quit(); }
                    catch (Exception) { }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(_Application);
                }
            }
            catch { }
        }
    }

    /// <summary>
    /// Wraps Word's Documents collection; OpenDocument calls Open on the public object held here.
    /// </summary>
    public class TDocuments
    {
        public object Documents = null;

        public TDocuments(object Documents)
        {
            this.Documents = Documents;
        }

        public TWordDoсument this[int index]
        {
            get
            {
                return new TWordDoсument(THelper.InvokeMethod(Documents, "item", new object[] { index }));
            }
        }

        private TWordDoсument Add(ref object arg1, ref object arg2, ref object arg3, ref object arg4)
        {
            return new TWordDoсument(THelper.InvokeMethod(Documents, "Add", new object[] { arg1, arg2, arg3, arg4 }));
        }

        /// <summary>
        /// Passes FileName as the template argument with the other three missing, creating a new
        /// document based on that file.
        /// </summary>
        public TWordDoсument Add(string FileName)
        {
            object Template = FileName;
            object Missing = Type.Missing;

            return Add(ref Template, ref Missing, ref Missing, ref Missing);
        }

        /// <summary>
        /// Closes every open document without saving.
        /// </summary>
        public void Close()
        {
            THelper.InvokeMethod(Documents, "Close", new object[] { false });
        }

        ~TDocuments()
        {
            try
            {
                if (Documents != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(Documents);
            }
            catch { }
        }
    }

    /// <summary>
    /// Wraps one Word document; its sub-collections are fetched on demand, and Paragraphs and Lists
    /// are cached for the wrapper's lifetime.
    /// </summary>
    public class TWordDoсument
    {
        private object Document = null;
        private TWordRange _Range = null;
        private TParagraphs _Paragraphs = null;
        private TLists _Lists = null;

        public TWordDoсument(object Document)
        {
            if (Document == null) throw new Exception("Не передан объект документа");
            this.Document = Document;
        }

        /// <summary>
        /// Cached after the first read, so later reads reuse one collection wrapper.
        /// </summary>
        public TParagraphs Paragraphs
        {
            get { if (_Paragraphs == null) _Paragraphs = new TParagraphs(THelper.GetProperty(Document, "Paragraphs")); return _Paragraphs; }
        }

        public TLists Lists
        {
            get { if (_Lists == null) _Lists = new TLists(THelper.GetProperty(Document, "Lists")); return _Lists; }
        }

        /// <summary>
        /// i goes straight to the collection's item method, which counts from 1 in Word. The cached
        /// Paragraphs read only guards against a null collection; the item call fetches the
        /// collection again.
        /// </summary>
        public TWordRange Paragraph(int i)
        {
            if (Paragraphs == null) throw new Exception("Не получен объект Paragraphs");
            object Paragraph = THelper.InvokeMethod(THelper.GetProperty(Document, "Paragraphs"), "item", new object[] { i });
            if (Paragraph == null) throw new Exception("Не получен объект Paragraph");
            object Range = THelper.GetProperty(Paragraph, "Range");
            if (Range == null) throw new Exception("Не получен объект Range");
            return new TWordRange(Range);
        }

        /// <summary>
        /// A new range is fetched on every read. It gets this wrapper as its document, so its
        /// Document property returns this wrapper instead of wrapping the document again.
        /// </summary>
        public TWordRange Range
        {
            get
            {
                _Range = new TWordRange(THelper.InvokeMethod(Document, "Range", null));
                _Range._Document = this;
                return _Range;
            }
        }

        /// <summary>
        /// Start and end are copied into the argument array, so nothing is written back to the ref
        /// parameters.
        /// </summary>
        public TWordRange RangeM(ref object arg1, ref object arg2)
        {
            return new TWordRange(THelper.InvokeMethod(Document, "Range", new object[] { arg1, arg2 }));
        }

        public TStyles Styles
        {
            get
            {
                return new TStyles(THelper.GetProperty(Document, "Styles"));
            }
        }

        public TCustomDocumentProperties CustomDocumentProperties
        {
            get { return new TCustomDocumentProperties(THelper.GetProperty(Document, "CustomDocumentProperties")); }
        }

        public void Undo(int times)
        {
            THelper.InvokeMethod(Document, "Undo", new object[] { times });
        }

        public TFields Fields
        {
            get { return new TFields(THelper.GetProperty(Document, "Fields")); }
        }

        /// <summary>
        /// All eighteen arguments are passed positionally; callers supply Type.Missing for the ones
        /// they skip.
        /// </summary>
        public void PrintOut(ref object arg1, ref object arg2, ref object arg3, ref object arg4, ref object arg5, ref object arg6, ref object arg7, ref object arg8, ref object arg9, ref object arg10, ref object arg11, ref object arg12, ref object arg13, ref object arg14, ref object arg15, ref object arg16, ref object arg17, ref object arg18)
        {
            THelper.InvokeMethod(Document, "PrintOut", new object[] { arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11, arg12, arg13, arg14, arg15, arg16, arg17, arg18 });
        }

        /// <summary>
        /// Only the save flag is given; the format and routing arguments are left missing.
        /// </summary>
        public void Close(bool DoSave)
        {
            object Save = DoSave;
            object OriginalFormat = Type.Missing;
            object RouteDocument = Type.Missing;
            Close(ref Save, ref OriginalFormat, ref RouteDocument);
        }

        public void Close(ref object arg1, ref object arg2, ref object arg3)
        {
            THelper.InvokeMethod(Document, "Close", new object[] { arg1, arg2, arg3 });
        }

        /// <summary>
        /// Each public save method differs only in the format code it hands to the private SaveAs.
        /// </summary>
        public void SaveAs(string FileName)
        {
            SaveAs(FileName, 0);
        }

        public void SaveHTML(string FileName)
        {
            SaveAs(FileName, 10);
        }

        public void SaveAsXml(string FileName)
        {
            SaveAs(FileName, 11);
        }

        public TInlineShapes InlineShapes
        {
            get
            {
                return new TInlineShapes(THelper.GetProperty(Document, "InlineShapes"));
            }
        }

        /// <summary>
        /// Passes the file name and format code, then fourteen Type.Missing values, making sixteen
        /// positional arguments.
        /// </summary>
        void SaveAs(string FileName, int Format)
        {
            object obj = FileName;
            object format = Format;
            object tmp = Type.Missing;
            THelper.InvokeMethod(Document, "SaveAs", new object[] { obj, format, tmp, tmp, tmp, 
                                                                  tmp, tmp, tmp, tmp, tmp, 
                                                                  tmp, tmp, tmp, tmp, tmp, tmp });
        }

        public void RemoveSmartTags()
        {
            THelper.InvokeMethod(Document, "RemoveSmartTags", null);
        }

        /// <summary>
        /// Releases the COM reference when the wrapper is collected; errors are ignored, as in the
        /// other wrappers' finalizers.
        /// </summary>
        ~TWordDoсument()
        {
            try { System.Runtime.InteropServices.Marshal.ReleaseComObject(Document); }
            catch { }
        }
    }

    /// <summary>
    /// Wraps a document's field collection; Update refreshes all the fields in one call.
    /// </summary>
    public class TFields
    {
        object Fields = null;

        public TFields(object Fields)
        {
            this.Fields = Fields;
        }

        public void Update()
        {
            THelper.InvokeMethod(Fields, "Update", null);
        }

        ~TFields()
        {
            try { System.Runtime.InteropServices.Marshal.ReleaseComObject(Fields); }
            catch { }
        }
    }

    public class TStyles
    {
        object Styles = null;

        public TStyles(object Styles)
        {
            this.Styles = Styles;
        }

        public int Count
        {
            get
            {
                return (int)THelper.GetProperty(Styles, "Count");
            }
        }

        public TStyle this[int index]
        {
            get
            {
                return new TStyle(THelper.InvokeMethod(Styles, "item", new object[] { index }));
            }
        }

        /// <summary>
        /// Casts to int so the negative enum values reach item, which selects a built-in style by
        /// such a constant.
        /// </summary>
        public TStyle this[EStandartStyles index]
        {
            get
            {
                return this[(int)index];
            }
        }

        /// <summary>
        /// Negative constants that the indexer passes to Word to pick built-in styles by number
        /// rather than by name.
        /// </summary>
        public enum EStandartStyles
        {
            wdStyleNormal = -1,
            wdStyleHeading1 = -2,
            wdStyleHeading2 = -3
        }


        ~TStyles()
        {
            try { System.Runtime.InteropServices.Marshal.ReleaseComObject(Styles); }
            catch { }
        }
    }

    public class TStyle
    {
        protected internal object Style = null;

        public TStyle(object Style)
        {
            this.Style = Style;
        }

        public string NameLocal
        {
            get { return (string)THelper.GetProperty(Style, "NameLocal"); }
        }

        ~TStyle()
        {
            try { System.Runtime.InteropServices.Marshal.ReleaseComObject(Style); }
            catch { }
        }
    }

    /// <summary>
    /// Wraps a Word range. Most properties fetch fresh COM objects on each read, while Document,
    /// Paragraphs and Tables are cached per wrapper.
    /// </summary>
    public class TWordRange
    {
        /// <summary>
        /// Public so a document can register itself on the ranges it creates; once set, Document
        /// returns it without a COM call.
        /// </summary>
        public TWordDoсument _Document = null;
        private TParagraphs _Paragraphs = null;
        private TWordTables _Tables = null;

        protected internal object WordRange = null;

        public TWordRange(object WordRange)
        {
            if (WordRange == null) throw new Exception("Не передан объект документа");
            this.WordRange = WordRange;
        }

        public string Text
        {
            get { return (string)THelper.GetProperty(WordRange, "Text"); }
        }

        /// <summary>
        /// Throws when the range yields no ListFormat; otherwise returns that format's level
        /// number.
        /// </summary>
        public int ListLevel
        {
            get
            {
                object ListFormat = THelper.GetProperty(WordRange, "ListFormat");
                if (ListFormat == null)
                    throw new Exception("Объект ListFormat не получен.");
                return (int)THelper.GetProperty(ListFormat, "ListLevelNumber");
            }
        }

        public int ParagraphsCount
        {
            get
            {
                object Paragraphs = THelper.GetProperty(WordRange, "Paragraphs");
                if (Paragraphs == null) throw new Exception("Не получен объект Paragraphs");
                return (int)THelper.GetProperty(Paragraphs, "Count");
            }
        }

        /// <summary>
        /// Reads Count from the range's Pages object; a null Pages object throws.
        /// </summary>
        public int PagesCount
        {
            get
            {
                object Pages = THelper.GetProperty(WordRange, "Pages");
                if (Pages == null) throw new Exception("Не получен объект Paragraphs");
                return (int)THelper.GetProperty(Pages, "Count");
            }
        }

        public TListFormat ListFormat
        {
            get { return new TListFormat(THelper.GetProperty(WordRange, "ListFormat")); }
        }

        public TWordDoсument Document
        {
            get { if (_Document == null) _Document = new TWordDoсument(THelper.GetProperty(WordRange, "Document")); return _Document; }
        }

        public TParagraphs Paragraphs
        {
            get { if (_Paragraphs == null) _Paragraphs = new TParagraphs(THelper.GetProperty(WordRange, "Paragraphs")); return _Paragraphs; }
        }

        /// <summary>
        /// The tables wrapper is given this range, so tables added through it are inserted here.
        /// </summary>
        public TWordTables Tables
        {
            get { if (_Tables == null) _Tables = new TWordTables(THelper.GetProperty(WordRange, "Tables"), this); return _Tables; }
        }

        public TStyle Style
        {
            get { return new TStyle(THelper.GetProperty(WordRange, "Style")); }
        }

        ~TWordRange()
        {
            try { System.Runtime.InteropServices.Marshal.ReleaseComObject(WordRange); }
            catch { }
        }
    }

    /// <summary>
    /// Both of its methods copy the ref argument into a new array, so nothing is written back to
    /// the caller.
    /// </summary>
    public class TListFormat
    {
        object ListFormat = null;

        public TListFormat(object ListFormat)
        {
            this.ListFormat = ListFormat;
        }

        public string ListString
        {
            get { return (string)THelper.GetProperty(ListFormat, "ListString"); }
        }

        public int ListLevelNumber
        {
            get { return (int)THelper.GetProperty(ListFormat, "ListLevelNumber"); }
        }

        public int ListValue
        {
            get { return (int)THelper.GetProperty(ListFormat, "ListValue"); }
        }

        public void RemoveNumbers(ref object arg)
        {
            THelper.InvokeMethod(ListFormat, "RemoveNumbers", new object[] { arg });
        }

        public void ApplyOutlineNumberDefault(ref object arg)
        {
            THelper.InvokeMethod(ListFormat, "ApplyOutlineNumberDefault", new object[] { arg });
        }

        ~TListFormat()
        {
            try { System.Runtime.InteropServices.Marshal.ReleaseComObject(ListFormat); }
            catch { }
        }
    }

    public class TParagraphs
    {
        object Paragraphs = null;

        public TParagraphs(object Paragraphs)
        {
            this.Paragraphs = Paragraphs;
        }

        public int Count
        {
            get { return (int)THelper.GetProperty(Paragraphs, "Count"); }
        }

        /// <summary>
        /// Index goes to Word's Item method unchanged, counting from 1.
        /// </summary>
        public TParagraph this[int Index]
        {
            get { return new TParagraph(THelper.InvokeMethod(Paragraphs, "Item", new object[] { Index })); }
        }

        ~TParagraphs()
        {
            try { System.Runtime.InteropServices.Marshal.ReleaseComObject(Paragraphs); }
            catch { }
        }
    }

    public class TParagraph
    {
        object Paragraph = null;

        public TParagraph(object Paragraph)
        {
            this.Paragraph = Paragraph;
        }

        public TWordRange Range
        {
            get { return new TWordRange(THelper.GetProperty(Paragraph, "Range")); }
        }

        ~TParagraph()
        {
            try { System.Runtime.InteropServices.Marshal.ReleaseComObject(Paragraph); }
            catch { }
        }
    }

    public class TLists
    {
        object Lists = null;

        public TLists(object Lists)
        {
            this.Lists = Lists;
        }

        public TListItem this[int Index]
        {
            get { return new TListItem(THelper.InvokeMethod(Lists, "item", new object[] { Index })); }
        }

        ~TLists()
        {
            try { System.Runtime.InteropServices.Marshal.ReleaseComObject(Lists); }
            catch { }
        }
    }
    public class TListItem
    {
        object ListItem = null;

        public TListItem(object ListItem)
        {
            this.ListItem = ListItem;
        }

        /// <summary>
        /// Returns the COM result converted to a string; the two ref arguments are passed by value
        /// in the array.
        /// </summary>
        public string CountNumberedItems(ref object arg1, ref object arg2)
        {
            return THelper.InvokeMethod(ListItem, "CountNumberedItems", new object[] { arg1, arg2 }).ToString();
        }

        ~TListItem()
        {
            try { System.Runtime.InteropServices.Marshal.ReleaseComObject(ListItem); }
            catch { }
        }
    }

    public class TCustomDocumentProperties
    {
        object CustomDocumentProperties;

        public TCustomDocumentProperties(object CustomDocumentProperties)
        {
            this.CustomDocumentProperties = CustomDocumentProperties;
        }

        /// <summary>
        /// Adds a property with the second and third arguments fixed at false and 4, followed by
        /// the value.
        /// </summary>
        public void Add(string Name, string Value)
        {
            THelper.InvokeMethod(CustomDocumentProperties, "Add", new object[] { Name, false, 4, Value });
        }

        public TDocumentProperty this[int index]
        {
            get
            {
                return new TDocumentProperty(THelper.InvokeMethod(CustomDocumentProperties, "item", new object[] { index }));
            }
        }

        public int Count
        {
            get { return (int)THelper.GetProperty(CustomDocumentProperties, "Count"); }
        }

        ~TCustomDocumentProperties()
        {
            try { System.Runtime.InteropServices.Marshal.ReleaseComObject(CustomDocumentProperties); }
            catch { }
        }
    }

    public class TDocumentProperty
    {
        protected internal object DocumentProperty = null;
        public TDocumentProperty(object DocumentProperty)
        {
            this.DocumentProperty = DocumentProperty;
        }
        public string Name
        {
            get { return (string)THelper.GetProperty(DocumentProperty, "Name"); }
        }
        /// <summary>
        /// Cast to string, so a property holding another type throws InvalidCastException.
        /// </summary>
        public string Value
        {
            get { return (string)THelper.GetProperty(DocumentProperty, "Value"); }
        }

        ~TDocumentProperty()
        {
            try { System.Runtime.InteropServices.Marshal.ReleaseComObject(DocumentProperty); }
            catch { }
        }
    }

    public class TWordTables
    {
        private object obj;
        private TWordRange range;
        public TWordTables(object obj, TWordRange range)
        {
            this.obj = obj;
            this.range = range;
        }

        /// <summary>
        /// Inserts at the range this wrapper was created with; any failure is rethrown as
        /// ApplicationException, keeping the original as the inner exception.
        /// </summary>
        public TWordTable Add(int RowsCount, int ColumnsCount)
        {
            try
            {
                return new TWordTable(THelper.InvokeMethod(obj, "Add", new object[] { range.WordRange, RowsCount, ColumnsCount }));
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка при вставке таблицы.", ex);
            }
        }

        ~TWordTables()
        {
            try { System.Runtime.InteropServices.Marshal.ReleaseComObject(obj); }
            catch { }
        }
    }

    public class TWordTable
    {
        object WordTable;

        public TWordTable(object obj)
        {
            this.WordTable = obj;
        }

        /// <summary>
        /// Sets Enable to true on the table's Borders object.
        /// </summary>
        public void EnableBorders()
        {
            object borders = THelper.GetProperty(WordTable, "Borders");
            THelper.SetProperty(borders, "Enable", new object[] { true });
        }

        public TWordCell Cell(int Row, int Column)
        {
            return new TWordCell(THelper.InvokeMethod(WordTable, "Cell", new object[] { Row, Column }));
        }

        public TColumn Column(int i)
        {
            object Column;
            object Columns = THelper.GetProperty(WordTable, "Columns");
            Column = THelper.InvokeMethod(Columns, "item", new object[] { i });
            return new TColumn(Column);
        }

        /// <summary>
        /// Convert.ToInt32 accepts whatever numeric type the COM call returns boxed.
        /// </summary>
        public int RowsCount
        {
            get
            {
                object rows = THelper.GetProperty(WordTable, "Rows");
                return Convert.ToInt32(THelper.GetProperty(rows, "Count"));
            }
        }

        ~TWordTable()
        {
            try { System.Runtime.InteropServices.Marshal.ReleaseComObject(WordTable); }
            catch { }
        }
    }

    public class TWordCell
    {
        object obj;
        TWordRange _Range;

        public TWordCell(object obj)
        {
            this.obj = obj;
        }

        /// <summary>
        /// Cached, so repeated reads share one range wrapper; Text below instead reads a fresh
        /// range each time.
        /// </summary>
        public TWordRange Range
        {
            get
            {
                if (_Range == null)
                    _Range = new TWordRange(THelper.GetProperty(obj, "Range"));
                return _Range;
            }
        }

        public int Width
        {
            get { return Convert.ToInt32(THelper.GetProperty(obj, "Width")); }
        }

        /// <summary>
        /// Merges this cell with the given one by passing that cell's inner COM object to Word's
        /// Merge.
        /// </summary>
        public void Merge(TWordCell cell)
        {
            THelper.InvokeMethod(obj, "Merge", new object[] { cell.obj });
        }

        public string Text
        {
            get
            {
                object range = THelper.GetProperty(obj, "Range");
                return (string) THelper.GetProperty(range, "Text");
            }
        }

        ~TWordCell()
        {
            try { System.Runtime.InteropServices.Marshal.ReleaseComObject(obj); }
            catch { }
        }
    }

    public class TColumn
    {
        private object obj;

        public TColumn(object obj)
        {
            this.obj = obj;
        }

        public int Width
        {
            get
            {
                return Convert.ToInt32(THelper.GetProperty(obj, "Width"));
            }
        }

        ~TColumn()
        {
            try { System.Runtime.InteropServices.Marshal.ReleaseComObject(obj); }
            catch { }
        }
    }

    public class TInlineShapes
    {
        private object obj;

        public TInlineShapes(object obj)
        {
            this.obj = obj;
        }

        public TInlineShape this[int index]
        {
            get
            {
                return new TInlineShape(THelper.InvokeMethod(obj, "item", new object[] { index }));
            }
        }

        public int Count
        {
            get
            {
                return Convert.ToInt32(THelper.GetProperty(obj, "Count"));
            }
        }

        ~TInlineShapes()
        {
            try { System.Runtime.InteropServices.Marshal.ReleaseComObject(obj); }
            catch { }
        }
    }

    public class TInlineShape
    {
        private object obj;

        public TInlineShape(object obj)
        {
            this.obj = obj;
        }

        /// <summary>
        /// Reads LinkFormat once to test it for null and again to wrap it; a shape without one
        /// yields null.
        /// </summary>
        public TLinkFormat LinkFormat
        {
            get
            {
                if (THelper.GetProperty(obj, "LinkFormat") != null)
                {
                    return new TLinkFormat(THelper.GetProperty(obj, "LinkFormat"));
                }
                else
                {
                    return null;
                }
            }
        }

        ~TInlineShape()
        {
            try { System.Runtime.InteropServices.Marshal.ReleaseComObject(obj); }
            catch { }
        }
    }

    public class TLinkFormat
    {
        private object obj;
        public TLinkFormat(object obj)
        {
            this.obj = obj;
        }

        public bool SavePictureWithDocument
        {
            get
            {
                return (bool)THelper.GetProperty(obj, "SavePictureWithDocument");
            }
        }

        ~TLinkFormat()
        {
            try { System.Runtime.InteropServices.Marshal.ReleaseComObject(obj); }
            catch { }
        }
    }

    /// <summary>
    /// Tells whether a node of the regrouped WordML carries any text besides the first paragraph of
    /// each block, ignoring full stops.
    /// </summary>
    public class FakeChecker
    {
        private XmlNamespaceManager NamespaceManager;

        public FakeChecker(XmlNamespaceManager nsmgr)
        {
            this.NamespaceManager = nsmgr;
        }

        public bool Check(XmlNode node)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // Within each wx:sub-section, skips the first w:p child, which in sections built by
            // ModifyDocument is the heading when the heading is a paragraph; nested sub-sections
            // are searched too.
            XmlNodeList nodes = node.SelectNodes(".//wx:sub-section/w:p[position() > 1]", NamespaceManager);
            if (nodes.Count > 0)
            {
                foreach (XmlNode childnode in nodes)
                {
                    sb.Append(childnode.InnerText.Replace(".", ""));
                }
            }
            else
            {
                // Fallback used only when the sub-section query matched nothing at all: any
                // paragraph that is not the first w:p child of its parent.
                nodes = node.SelectNodes(".//w:p[position() > 1]", NamespaceManager);
                foreach (XmlNode childnode in nodes)
                {
                    sb.Append(childnode.InnerText.Replace(".", ""));
                }
            }
            // True when anything remains after dropping full stops, so a body of only "..." gives
            // false, while a paragraph "Text." adds "Text" and gives true.
            return sb.Length > 0;
        }
    }
}
