/*
 * Wraps a Word document and the objects reached from it through late binding, so no Word interop
 * types are referenced. Every call goes by member name, either through Type.InvokeMember or
 * through TReflectorHelper, on a plain object. Navigation starts at the document wrapper, whose
 * properties and methods hand out wrappers for ranges, paragraphs, lists, styles, fields, tables
 * and inline shapes. Some getters cache their wrapper in a field and return it on later reads,
 * while others build a fresh wrapper on every read. Every wrapper has a finalizer that passes its
 * held object to Marshal.ReleaseComObject when the garbage collector finalizes it, and ignores any
 * error.
 */
using System;
using System.Reflection;

namespace Campus.BaseEngine.Utils
{
	/// <summary>
	/// Класс-обертка для работы с Word документом
	/// </summary>
	public class TWordDoсument
	{
		/// <summary>
		/// Late-bound document object given to the constructor; every member reaches Word through
		/// it, and the finalizer releases it.
		/// </summary>
		private object Document = null;
		/// <summary>
		/// Holds the range built by the latest Range read; each read overwrites it.
		/// </summary>
		private TWordRange _Range = null;
		/// <summary>
		/// Filled on the first Paragraphs read and returned on later reads, so every caller shares
		/// one collection wrapper; _Lists works the same way.
		/// </summary>
		private TParagraphs _Paragraphs = null;
		private TLists _Lists = null;

		/// <summary>
		/// Null is rejected here, so later Document.GetType() calls cannot fail with a
		/// NullReferenceException.
		/// </summary>
		public TWordDoсument(object Document)
		{
			if ( Document == null ) {
				throw new Exception("Не передан объект документа");
			}
			this.Document = Document;
		}

		public TParagraphs Paragraphs
		{
			get
			{
				if ( _Paragraphs == null )
				{
					// Reads the document's Paragraphs property by name; this runs only on first
					// access.
					object Pars  = Document.GetType().InvokeMember(
						"Paragraphs",
						BindingFlags.GetProperty,
						null,
						Document,
						null
					);
					_Paragraphs = new TParagraphs(Pars);
				}
				return _Paragraphs;
			}
		}

		public TLists Lists
		{
			get
			{
				if ( _Lists == null )
				{
					object Lst  = Document.GetType().InvokeMember(
						"Lists",
						BindingFlags.GetProperty,
						null,
						Document,
						null
					);
					_Lists = new TLists(Lst);
				}
				return _Lists;
			}
		}

		/// <summary>
		/// Returns the range of paragraph i. Word collections count from 1, so Paragraph(1) is the
		/// first paragraph; an index outside 1..Count makes the COM call throw.
		/// </summary>
		public TWordRange Paragraph(int i)
		{
			if ( Paragraphs == null ) {
				throw new Exception("Не получен объект Paragraphs");
			}

			// The cached TParagraphs keeps its object private, so the raw collection is read again
			// here in order to call item on it directly.
			object Pars  = Document.GetType().InvokeMember("Paragraphs", BindingFlags.GetProperty, null, Document, null);
			object Par  = Pars.GetType().InvokeMember("item", BindingFlags.InvokeMethod, null, Pars, new object[] { i });

			if ( Par == null ) {
				throw new Exception("Не получен объект Paragraph");
			}

			// The paragraph's Range is read as a property, then wrapped in a new TWordRange.
			object Ray  = Par.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, Par, null);
			if ( Ray == null ) {
				throw new Exception("Не получен объект Range");
			}
		
			return new TWordRange(Ray);
		}

		/// <summary>
		/// Возвращает текущий Range
		/// </summary>
		public TWordRange Range
		{
			get
			{
				// Each read calls the document's Range with no arguments and wraps the result in a
				// new TWordRange; nothing is reused from earlier reads.
				Type docType = Document.GetType();
				System.Reflection.MemberInfo[] methods = docType.GetMethods();
				_Range  = new TWordRange(Document.GetType().InvokeMember(
					"Range",
					System.Reflection.BindingFlags.InvokeMethod,
					null,
					Document,
					null
				));
				// Back-reference, so the range's Document getter returns this same wrapper instead
				// of wrapping Range.Document anew.
				_Range._Document = this;

				return _Range;
			}
		}

		public TWordRange RangeM(ref object arg1, ref object arg2)
		{
			// arg1 and arg2 are copied into a new array, and the parameters are never assigned, so
			// the caller's variables stay unchanged despite ref.
			return new TWordRange(TReflectorHelper.InvokeMethod(Document, "Range", new object[] { arg1, arg2 }));
		}

		public TStyles Styles
		{
			get
			{
				// Styles, CustomDocumentProperties, Fields and InlineShapes are not cached: every
				// read fetches the collection and wraps it in a new object, which its own
				// finalizer later releases.
				return new TStyles(TReflectorHelper.GetProperty(Document, "Styles"));
			}
		}

		public TCustomDocumentProperties CustomDocumentProperties
		{
			get
			{
				return new TCustomDocumentProperties(TReflectorHelper.GetProperty(Document, "CustomDocumentProperties"));
			}
		}

		public void Undo(int times)
		{
			TReflectorHelper.InvokeMethod(Document, "Undo", new object[] { times });
		}

		public TFields Fields
		{
			get
			{
				return new TFields(TReflectorHelper.GetProperty(Document, "Fields"));
			}
		}

		public void PrintOut(ref object arg1, ref object arg2, ref object arg3,
			ref object arg4, ref object arg5, ref object arg6,
			ref object arg7, ref object arg8, ref object arg9,
			ref object arg10, ref object arg11, ref object arg12,
			ref object arg13, ref object arg14, ref object arg15,
			ref object arg16, ref object arg17, ref object arg18)
		{
			// Forwards all 18 arguments by position; Type.Missing in a slot leaves that optional
			// Word parameter at its default, as Close(bool) and SaveAs(string) do.
			TReflectorHelper.InvokeMethod(Document, "PrintOut", new object[] {
										  arg1, arg2, arg3,
										  arg4, arg5, arg6,
										  arg7, arg8, arg9,
										  arg10, arg11, arg12,
										  arg13, arg14, arg15,
										  arg16, arg17, arg18
										  });
		}

		public void Close(bool DoSave)
		{
			object missing = System.Type.Missing;
			// The bool is boxed so it can travel as the first Close argument; the other two
			// arguments are Type.Missing.
			object Save = DoSave;
			Close(ref Save, ref missing, ref missing);
		}

		public void Close(ref object arg1, ref object arg2, ref object arg3)
		{
			TReflectorHelper.InvokeMethod(Document, "Close", new object[] { arg1, arg2, arg3 });
		}

		/// <summary>
		/// Сохранить
		/// </summary>
		public void SaveAs(string FileName)
		{
			object fileName = FileName;
			object missing = Type.Missing;
			// SaveAs(string) passes the file name and 0 as the first two arguments, with the other
			// fourteen Type.Missing. SaveHTML and SaveAsXml differ only in passing 10 and 11.
			object RTF = 0;
			SaveAs(ref fileName,
				ref RTF, ref missing, ref missing, ref missing,
				ref missing, ref missing, ref missing,
				ref missing, ref missing, ref missing,
				ref missing, ref missing, ref missing,
				ref missing, ref missing);
		}

		public void SaveHTML(string FileName)
		{
			object fileName = FileName;
			object missing = Type.Missing;
			object HTML = 10;
			SaveAs(ref fileName,
				ref HTML, ref missing, ref missing, ref missing,
				ref missing, ref missing, ref missing,
				ref missing, ref missing, ref missing,
				ref missing, ref missing, ref missing,
				ref missing, ref missing);
		}

		public void SaveAsXml(string FileName)
		{
			object fileName = FileName;
			object missing = Type.Missing;
			object XML = 11;
			SaveAs(ref fileName,
				ref XML, ref missing, ref missing, ref missing,
				ref missing, ref missing, ref missing,
				ref missing, ref missing, ref missing,
				ref missing, ref missing, ref missing,
				ref missing, ref missing);
		}

		public void SaveAs(ref object arg1, ref object arg2, ref object arg3,
			ref object arg4, ref object arg5, ref object arg6,
			ref object arg7, ref object arg8, ref object arg9, ref object arg10,
			ref object arg11, ref object arg12, ref object arg13,
			ref object arg14, ref object arg15, ref object arg16)
		{
			// All 16 arguments go to Word by position; as with RangeM, the ref parameters are
			// never assigned, so nothing Word returns reaches the caller.
			TReflectorHelper.InvokeMethod(Document, "SaveAs", new object[] {
										  arg1, arg2, arg3,
										  arg4, arg5, arg6,
										  arg7, arg8, arg9, arg10,
										  arg11, arg12, arg13,
										  arg14, arg15, arg16
										  });
		}

		public TInlineShapes InlineShapes
		{
			get
			{
				return new TInlineShapes(TReflectorHelper.GetProperty(Document, "InlineShapes"));
			}
		}

		public void RemoveSmartTags()
		{
			TReflectorHelper.InvokeMethod(Document, "RemoveSmartTags", null);
		}

		/// <summary>
		/// Finalizers run on the GC's finalizer thread at no set time. The empty catch matters
		/// because an exception escaping a finalizer ends the process. Each wrapper below repeats
		/// this pattern.
		/// </summary>
		~TWordDoсument()
		{
			try
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(Document);
			}
			catch
			{}
		}

		/// <summary>
		/// Количество символов в документе
		/// </summary>
		public int CharactersCount
		{
			get
			{
				// Reads Characters.Count. The (int) cast unboxes, so it succeeds only when Word
				// returns a boxed Int32; any other type raises InvalidCastException.
				return (int)TReflectorHelper.GetProperty(TReflectorHelper.GetProperty(Document, "Characters"), "Count");
			}
		}
	}

	public class TFields
	{
		private object Fields = null;

		public TFields(object Fields)
		{
			this.Fields = Fields;
		}

		public void Update()
		{
			TReflectorHelper.InvokeMethod(Fields, "Update", null);
		}

		~TFields()
		{
			try
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(Fields);
			}
			catch
			{}
		}
	}

	public class TStyles
	{
		/// <summary>
		/// The negative values are passed unchanged as the item index; they are not positions in
		/// the collection.
		/// </summary>
		public enum EStandartStyles: int
		{
			wdStyleNormal = -1,
			wdStyleHeading1 = -2,
			wdStyleHeading2 = -3,
		}

		private object Styles = null;

		public TStyles(object Styles)
		{
			this.Styles = Styles;
		}

		public int Count
		{
			get
			{
				return (int)TReflectorHelper.GetProperty(Styles, "Count");
			}
		}

		public TStyle this[int index]
		{
			get
			{
				// Looks the style up through item on each read, returning a new TStyle every time.
				return new TStyle(TReflectorHelper.InvokeMethod(Styles, "item", new object[] { index }));
			}
		}

		public TStyle this[EStandartStyles index]
		{
			get
			{
				// Forwards the enum's int value to the int indexer; for example, wdStyleHeading1
				// asks item for -2.
				return this[(int)index];
			}
		}

		~TStyles()
		{
			try
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(Styles);
			}
			catch
			{}
		}
	}

	public class TStyle
	{
		/// <summary>
		/// Raw style object. It is protected internal so the TWordRange.Style setter can hand it
		/// straight to Word.
		/// </summary>
		protected internal object Style = null;
		public TStyle(object Style)
		{
			this.Style = Style;
		}

		public string NameLocal
		{
			get
			{
				return (string)TReflectorHelper.GetProperty(Style, "NameLocal");
			}
		}

		~TStyle()
		{
			try
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(Style);
			}
			catch
			{}
		}
	}

	public class TWordRange
	{
		/// <summary>
		/// Public back-reference: TWordDoсument.Range sets it, and otherwise the Document getter
		/// fills it on first read.
		/// </summary>
		public TWordDoсument _Document = null;
		/// <summary>
		/// Raw range object. It is protected internal so TWordTables.Add can pass it as the first
		/// argument of Word's Tables.Add.
		/// </summary>
		protected internal object WordRange = null;
		private TParagraphs _Paragraphs = null;
		private TWordTables _Tables = null;

		public TWordRange(object WordRange)
		{
			// Null is rejected, so any paragraph, cell or document getter that gets no Range from
			// Word fails inside this constructor.
			if ( WordRange == null ) {
				throw new Exception("Не передан объект документа");
			}
			this.WordRange = WordRange;
		}

		/// <summary>
		/// Возвращает текст текущего Range-а
		/// </summary>
		public string Text
		{
			get
			{
				// The string cast means a Text that Word returns as null comes back as null rather
				// than throwing.
				return (string)WordRange.GetType().InvokeMember(
					"Text",
					System.Reflection.BindingFlags.GetProperty,
					null,
					WordRange,
					null
				);
			}
			set
			{
				TReflectorHelper.SetProperty(WordRange, "Text", value);
			}
		}


		/// <summary>
		/// Возвращает уровень списка текущего Range-а
		/// </summary>
		public int ListLevel
		{
			get
			{
				// Reads the range's ListFormat and throws if it is null; ListLevelNumber is then
				// unboxed with an int cast.
				object ListFormat  = WordRange.GetType().InvokeMember("ListFormat", BindingFlags.GetProperty, null, WordRange, null);
				if ( ListFormat == null ) {
					throw new Exception("Объект ListFormat не получен.");
				}

				return (int)ListFormat.GetType().InvokeMember(
					"ListLevelNumber",
					BindingFlags.GetProperty,
					null,
					ListFormat,
					null
				);
			}
		}

		public int ParagraphsCount
		{
			get
			{
				// Counts only the paragraphs inside this range, and fetches the collection fresh
				// on every read, unlike the cached Paragraphs property.
				object Paragraps  = WordRange.GetType().InvokeMember("Paragraphs", BindingFlags.GetProperty, null, WordRange, null);
				if ( Paragraps == null ) {
					throw new Exception("Не получен объект Paragraphs");
				}

				return (int)Paragraps.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, Paragraps, null);
			}
		}

		/// <summary>
		/// Метод выполняет вставку текста.
		/// </summary>
		public void Paste()
		{
			// Any failure is rethrown as a new Exception that carries the original as
			// InnerException. Copy below has no such wrapping.
			try{
				WordRange.GetType().InvokeMember(
					"Paste",
					BindingFlags.InvokeMethod,
					null,
					WordRange,
					null
				);
			}
			catch ( Exception e ) {
				throw new Exception("При вставке произошла ошибка.", e);
			}
		}

		public void Copy()
		{
			WordRange.GetType().InvokeMember(
				"Copy",
				BindingFlags.InvokeMethod,
				null,
				WordRange,
				null
			);
		}


		#region wrapper 2008
		public TListFormat ListFormat
		{
			get
			{
				// A new TListFormat is built on each read.
				return new TListFormat(TReflectorHelper.GetProperty(WordRange, "ListFormat"));
			}
		}
		public TWordDoсument Document
		{
			get
			{
				if ( _Document == null ) {
					// Created only when no back-reference was set, by wrapping the range's
					// Document property.
					_Document = new TWordDoсument(TReflectorHelper.GetProperty(WordRange, "Document"));
				}
				return _Document;
			}
		}
		public TParagraphs Paragraphs
		{
			get
			{
				if ( _Paragraphs == null ) {
					// Cached after the first read, like the document's own Paragraphs.
					_Paragraphs = new TParagraphs(TReflectorHelper.GetProperty(WordRange, "Paragraphs"));
				}
				return _Paragraphs;
			}
		}

		public void InsertParagraphAfter()
		{
			TReflectorHelper.InvokeMethod(WordRange, "InsertParagraphAfter", null);
		}

		public void Delete()
		{
			// Both Delete arguments are Type.Missing, so Word uses its defaults; the overload
			// below passes the two ints as given.
			TReflectorHelper.InvokeMethod(WordRange, "Delete", new object[]{System.Type.Missing, System.Type.Missing});
		}
	    
		public void Delete(int arg1, int arg2)
		{
			TReflectorHelper.InvokeMethod(WordRange, "Delete", new object[] {arg1, arg2});
		}

		public void Replace(string SearchText, string Replacement)
		{
			// Find.Execute takes 15 arguments by position. Slot 0 gets the search text, slot 9 the
			// replacement and slot 10 the value 2; the other slots stay null.
			object Find = TReflectorHelper.GetProperty(WordRange, "Find");
			object[] values = new object[15];
			values[0] = SearchText;
			values[9] = Replacement;
			values[10] = 2 ;
			TReflectorHelper.InvokeMethod(Find, "Execute", values);
		}

		public TWordTables Tables
		{
			get
			{
				if ( _Tables == null ) {
					// The collection wrapper is cached and keeps this range, so tables added
					// through it are placed at this range.
					_Tables = new TWordTables(TReflectorHelper.GetProperty(WordRange, "Tables"), this);
				}
				return _Tables;
			}
		}

		public TStyle Style
		{
			get
			{
				// A new TStyle is built on each read. The setter passes value.Style, so assigning
				// null throws NullReferenceException.
				return new TStyle(TReflectorHelper.GetProperty(WordRange, "Style"));
			}
			set
			{
				TReflectorHelper.SetProperty(WordRange, "Style", value.Style);
			}
		}
		#endregion

		~TWordRange()
		{
			try
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(WordRange);
			}
            catch
			{}
		}
	}

	public class TListFormat
	{
		private object ListFormat = null;

		public TListFormat(object ListFormat)
		{
			this.ListFormat = ListFormat;
		}

		public string ListString
		{
			get
			{
				return (string)TReflectorHelper.GetProperty(ListFormat, "ListString");
			}
		}

		public int ListLevelNumber
		{
			get
			{
				// Unboxing cast, like ListLevel; the setter boxes the int and assigns it by name.
				return (int)TReflectorHelper.GetProperty(ListFormat, "ListLevelNumber");
			}
			set
			{
				TReflectorHelper.SetProperty(ListFormat, "ListLevelNumber", value);
			}
		}

		public int ListValue
		{
			get
			{
				return (int)TReflectorHelper.GetProperty(ListFormat, "ListValue");
			}
		}

		/// <summary>
		/// The argument is copied into the array and never written back, in this method and in
		/// ApplyOutlineNumberDefault.
		/// </summary>
		public void RemoveNumbers(ref object arg)
		{
			TReflectorHelper.InvokeMethod(ListFormat, "RemoveNumbers", new object[] {arg});
		}

		public void ApplyOutlineNumberDefault(ref object arg)
		{
			TReflectorHelper.InvokeMethod(ListFormat, "ApplyOutlineNumberDefault", new object[] {arg});
		}

		~TListFormat()
		{
			try
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(ListFormat);
			}
			catch
			{}
		}
		
	}

	public class TParagraphs
	{
		private object Paragraphs = null;
		
		public TParagraphs(object Paragraphs)
		{
			this.Paragraphs = Paragraphs;
		}

		/// <summary>
		/// Количество параграфов в данной коллекции
		/// </summary>
		public int Count
		{
			get
			{
				return (int)Paragraphs.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, Paragraphs, null);
			}
		}

		/// <summary>
		/// Возвращает заданны параграф из коллекции
		/// </summary>
		public TParagraph this[int Index]
		{
			get
			{
				// Item takes a 1-based index; each access builds a new TParagraph around the
				// returned object.
				return new TParagraph(TReflectorHelper.InvokeMethod(Paragraphs, "Item", new object[] {Index}));
			}
		}

		~TParagraphs()
		{
			try
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(Paragraphs);
			}
			catch
			{}
		}
	}

	public class TParagraph
	{
		private object Paragraph = null;

		public TParagraph(object Paragraph)
		{
			this.Paragraph = Paragraph;
		}

		public TWordRange Range
		{
			get
			{
				// Each read wraps the paragraph's Range in a new TWordRange, which throws if Word
				// returns null.
				return new TWordRange(TReflectorHelper.GetProperty(Paragraph, "Range"));
			}
		}

		~TParagraph()
		{
			try
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(Paragraph);
			}
			catch
			{}
		}
	}

	public class TLists
	{
		private object Lists = null;

		public TLists(object Lists)
		{
			this.Lists = Lists;
		}

		public TListItem this[int Index]
		{
			get
			{
				// Calls item with the index boxed in an array and wraps whatever comes back, null
				// included.
				object obj = Lists.GetType().InvokeMember("item", BindingFlags.InvokeMethod, null, Lists, new object[]{Index});
				return new TListItem(obj);
			}
		}

		~TLists()
		{
			try
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(Lists);
			}
			catch
			{}
		}
	}

	public class TListItem
	{
		private object ListItem = null;

		public TListItem(object ListItem)
		{
			this.ListItem = ListItem;
		}

		public string CountNumberedItems(ref object arg1, ref object arg2)
		{
			// Returns Word's result as text through ToString, so a null result throws
			// NullReferenceException; the ref arguments are not written back.
			return ListItem.GetType().InvokeMember(
				"CountNumberedItems",
				BindingFlags.InvokeMethod,
				null,
				ListItem,
				new object[] { arg1, arg2 }
			).ToString();
		}

		~TListItem()
		{
			try
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(ListItem);
			}
			catch
			{}
		}
	}

	/// <summary>
	/// Описывает дополнительные свойства документа
	/// </summary>
	public class TCustomDocumentProperties
	{
		private object CustomDocumentProperties = null;

		public TCustomDocumentProperties(object CustomDocumentProperties)
		{
			this.CustomDocumentProperties = CustomDocumentProperties;
		}

		public void Add(string Name, string Value)
		{
			object missing1 = false;
			object String = 4;
			// Passes Name, false, 4 and Value as the four Add arguments, in that order; only
			// string values go through this method.
			CustomDocumentProperties.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, CustomDocumentProperties, new object[] {Name, missing1, String, Value});
		}

		~TCustomDocumentProperties()
		{
			try
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(CustomDocumentProperties);
			}
			catch
			{}
		}
	}

	public class TWordTables
	{
		private object obj;
		/// <summary>
		/// Range at which Add inserts tables; set once by TWordRange.Tables.
		/// </summary>
		private TWordRange range;
		public TWordTables(object obj, TWordRange range)
		{
			this.obj = obj;
			this.range = range;
		}

		public TWordTable Add(int RowsCount, int ColumnsCount)
		{
			try
			{
				// Calls Add with the raw range, the row count and the column count; for example,
				// Add(3, 2) requests a 3-by-2 table there. Any failure is rethrown as an
				// ApplicationException that keeps the cause as InnerException.
				return new TWordTable(TReflectorHelper.InvokeMethod(obj, "Add", new object[] { range.WordRange, RowsCount, ColumnsCount }));
			}
			catch(Exception e)
			{
				throw new ApplicationException("Ошибка при вставке таблицы.", e);
			}
		}

		~TWordTables()
		{
			try
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
			}
			catch
			{}
		}
	}

	public class TWordTable
	{
		private object obj;
		public TWordTable(object obj)
		{
			this.obj = obj;
		}

		public void EnableBorders()
		{
			// Reads the table's Borders object and sets its Enable property to true.
			object borders = TReflectorHelper.GetProperty(obj, "Borders");
			TReflectorHelper.SetProperty(borders, "Enable", true);
		}

		public TWordCell Cell(int Row, int Column)
		{
            // Row and column are passed as given; Word numbers them from 1.
            return new TWordCell(TReflectorHelper.InvokeMethod(obj, "Cell", new object[] { Row, Column }));
		}

		public TColumn Column(int i)
		{
			object columns = TReflectorHelper.GetProperty(obj, "Columns");
			return new TColumn(TReflectorHelper.InvokeMethod(columns, "item", i));
		}

		public int RowsCount
		{
			get
			{
				object rows = TReflectorHelper.GetProperty(obj, "Rows");
				// Convert.ToInt32 accepts any boxed numeric type, unlike the unboxing casts used
				// elsewhere.
				return Convert.ToInt32(TReflectorHelper.GetProperty(rows, "Count"));
			}
		}

		~TWordTable()
		{
			try
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
			}
			catch
			{}
		}
	}

	public class TWordCell
	{
		private object obj;
		/// <summary>
		/// Cached by the Range getter; the Text property does not use it.
		/// </summary>
		private TWordRange _Range = null;
		public TWordCell(object obj)
		{
			this.obj = obj;
		}

		public TWordRange Range
		{
			get
			{
				if ( _Range == null )
				{
					_Range = new TWordRange(TReflectorHelper.GetProperty(obj, "Range"));
				}
				return _Range;
			}
		}

		public int Width
		{
			get
			{
				// If Word returns a fractional width, Convert.ToInt32 rounds it to the nearest
				// integer, with ties going to even: 72.5 becomes 72 and 73.5 becomes 74.
				return Convert.ToInt32(TReflectorHelper.GetProperty(obj, "Width"));
			}
			set
			{
				TReflectorHelper.SetProperty(obj, "Width", value);
			}
		}

		public void Merge(TWordCell cell)
		{
			// Passes the other cell's raw object; that wrapper still holds it and releases it in
			// its own finalizer.
			TReflectorHelper.InvokeMethod(obj, "Merge", cell.obj);
		}

		public string Text
		{
			get
			{
				// Reads the cell's Range afresh on each get and set; setting Text replaces the
				// cell's text.
				object range = TReflectorHelper.GetProperty(obj, "Range");
				return (string)TReflectorHelper.GetProperty(range, "Text");
			}
			set
			{
				object range = TReflectorHelper.GetProperty(obj, "Range");
				TReflectorHelper.SetProperty(range, "Text", value);
			}
		}

		~TWordCell()
		{
			try
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
			}
			catch
			{}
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
				return Convert.ToInt32(TReflectorHelper.GetProperty(obj, "Width"));
			}
			set
			{
				TReflectorHelper.SetProperty(obj, "Width", value);
			}
		}

		~TColumn()
		{
			try
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
			}
			catch
			{}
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
				// Calls item with the index and wraps the result in a new TInlineShape.
				return new TInlineShape(TReflectorHelper.InvokeMethod(obj, "item", index));
			}
		}

		public int Count
		{
			get
			{
				return Convert.ToInt32(TReflectorHelper.GetProperty(obj, "Count"));
			}
		}

		~TInlineShapes()
		{
			try
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
			}
			catch
			{}
		}
	}

	public class TInlineShape
	{
		private object obj;
		public TInlineShape(object obj)
		{
			this.obj = obj;
		}

		public TLinkFormat LinkFormat
		{
			get
			{
				// Reads LinkFormat twice, once to test it and once to wrap it. A null result
				// returns null, so callers must check before using SavePictureWithDocument.
				if ( TReflectorHelper.GetProperty(obj, "LinkFormat") != null ) {
					return new TLinkFormat(TReflectorHelper.GetProperty(obj, "LinkFormat"));
				} else {
					return null;
				}
			}
		}

		~TInlineShape()
		{
			try
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
			}
			catch
			{}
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
				// Convert.ToBoolean turns the value Word returns into a bool.
				return Convert.ToBoolean(TReflectorHelper.GetProperty(obj, "SavePictureWithDocument"));
			}
			set
			{
				TReflectorHelper.SetProperty(obj, "SavePictureWithDocument", value);
			}
		}

		~TLinkFormat()
		{
			try
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
			}
			catch
			{}
		}
	}
}
