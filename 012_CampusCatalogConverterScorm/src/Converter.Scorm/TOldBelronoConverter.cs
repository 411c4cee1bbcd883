/*
 * Converts an old-format question document into a new Word document and returns the temporary
 * directory that holds it. GetData finds the source .doc and saves it as WordprocessingML XML
 * through a shared Word service. ParseToScormData then walks one document-ordered list of body
 * paragraphs and tables, in three passes that hand the list index on: ParseHeader fills the
 * product row, ParseThemes turns the first table into theme groups, and ParseQuestions sends each
 * question to a type parser. The sbErrors and questionsHash fields hold state shared by those
 * passes; any collected error stops the conversion. The resulting dataset goes through the XSLT at
 * TransformPath, which Initialize sets and so must run first. The output replaces the body of the
 * exported XML, which Word then saves as .doc.
 */
namespace Campus.Catalog.Converter.Scorm
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.Xsl;
    using System.Xml.XPath;
    using Campus.BaseEngine.Interfaces;
    using Campus.BaseEngine.Utils;
    using Campus.Catalog.Converter.Common;
    using Campus.Catalog.Converter.Common.Data;
    using Campus.Catalog.Converter.Scorm.Data;
    using Campus.Catalog.Converter.Scorm.OldFormatQuestions;
    using System.Data;
    using System.Xml.Schema;

    /// <summary>
    /// Разбор текста документа в формате старых вопросов
    /// </summary>
    public class TOldBelronoConverter : AbstractProductConverter, IProcessEvent
    {
        /// <summary>
        /// Словарь с вставленными вопросами
        /// </summary>
        protected Dictionary<int, NorlavexScormData.NodeRow> questionsHash = new Dictionary<int, NorlavexScormData.NodeRow>();

        /// <summary>
        /// Ошибки разбора документа
        /// </summary>
        private StringBuilder sbErrors;
        /// <summary>
        /// Full path of the XSLT stylesheet that GetData loads; it stays null until Initialize has
        /// run.
        /// </summary>
        private string TransformPath;
        public override void Initialize( string InitializeString )
        {
            // InitializeString is taken relative to the application base directory; if it is
            // already rooted, Path.Combine returns it unchanged.
            TransformPath = Path.Combine( Controller.ApplicationBasePath, InitializeString );
        }
        #region IConverterMethodSingleArgument Members

        /// <summary>
        /// Выполнить преобразование
        /// </summary>
        /// <param name="InData">Исходные данные</param>
        /// <returns>Выходные данные</returns>
        public override object GetData( ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments )
        {
            // InData must be a path string; any other type fails at the cast below, and that error
            // is wrapped like every other failure in the catch at the end.
            ParamMissedException.CheckParam( TrainingProduct, "TrainingProduct" );
            ParamMissedException.CheckParam( InData, "InData" );

            // Список ошибок
            sbErrors = new StringBuilder();
            // Everything below runs inside this try, so any failure, including the collected parse
            // errors, is rethrown as OldFormatConvertError. onFinish fires whether the conversion
            // succeeds or fails.
            try
            {
                if( onStart != null )
                {
                    onStart( this, null );
                }

                string FileNameWord = ( string )InData;
                
                // Later pipeline steps read TemplateVersion, and this step always sets it to
                // "2.1", replacing any value set before it. A null dictionary is simply skipped.
                if( PipeLineArguments != null )
                {
                    if( PipeLineArguments.ContainsKey( "TemplateVersion" ) )
                    {
                        PipeLineArguments[ "TemplateVersion" ] = "2.1";
                    }
                    else
                    {
                        PipeLineArguments.Add( "TemplateVersion", "2.1" );
                    }
                }

                // проверяем расщирение входного файла
                if( !File.Exists( FileNameWord ) )
                {
                    // When InData names a directory, its first *.doc file is used. If there is
                    // none and the directory has exactly one subdirectory, that subdirectory is
                    // searched instead. GetDirectories returns full paths, so Path.Combine yields
                    // pl[0] itself. A three-letter extension pattern in GetFiles also matches
                    // longer extensions such as .docx.
                    if( Directory.Exists( FileNameWord ) )
                    {
                        string[] fl = Directory.GetFiles( FileNameWord, "*.doc" );
                        if( fl.Length == 0 )
                        {
                            string[] pl = Directory.GetDirectories( FileNameWord );
                            if( pl.Length == 1 )
                            {
                                fl = Directory.GetFiles( Path.Combine( FileNameWord, pl[ 0 ] ), "*.doc" );
                            }
                        }

                        if( fl.Length == 0 )
                        {
                            throw new TracedException( rsErrors.FileNotFound, "*.doc" );
                        }
                        else
                        {
                            FileNameWord = fl[ 0 ];
                        }
                    }
                    else
                    {
                        throw new TracedException( rsErrors.FileNotFound, FileNameWord );
                    }
                }

                // GetTempFileName creates an empty file with a unique name, and Word's XML export
                // is written over it.
                string FileNameXml = Path.GetTempFileName();

                ProcessMessage( "Запуск приложения ворд.", 0, 1, EEventType.Other );

                // One TWordApplication is registered on first use and then shared through the
                // service container by this and later conversions.
                if( !Controller.Services.ContainsService( typeof( TWordApplication ) ) )
                {
                    Controller.Services.RegisterService( typeof ( TWordApplication ), new TWordApplication() );
                }

                TWordApplication WordApp = Controller.Services.GetService<TWordApplication>();
				WordApp.CheckCurrentThread();
                ProcessMessage( "Открытие документа.", 0, 1, EEventType.Other );
                TWordDoсument WordDoc = WordApp.OpenDocument( FileNameWord );

                // удаляем умную семантическую разметку, которая портит результат экспорта
                WordDoc.RemoveSmartTags();

                // The source document is closed without saving even if the XML export fails. After
                // that, the "~$" lock file that Word leaves next to the source is deleted; errors
                // are ignored because that file may not exist.
                try
                {
                    ProcessMessage( "Сохранение документа в формате xml.", 0, 1, EEventType.Other );
                    WordDoc.SaveAsXml( FileNameXml );
                }
                finally
                {
                    WordDoc.Close( false );
                    //Удаляем временный файл Word
                    try
                    {
                        File.Delete( System.IO.Path.Combine( System.IO.Path.GetDirectoryName( FileNameWord ), "~$" + System.IO.Path.GetFileName( FileNameWord ) ) );
                    }
                    catch
                    {
                    };
                }
                ProcessMessage( "Открытие файла xml.", 0, 1, EEventType.Other );
                XmlDocument XmlDoc = new XmlDocument();

                XmlDoc.Load( FileNameXml );

                // Every XPath query in this class, and the manager passed on to the question
                // parsers, resolves the w, wx and st1 prefixes through these bindings.
                XmlNamespaceManager nmManager = new XmlNamespaceManager( XmlDoc.NameTable );
                nmManager.AddNamespace( "w", "http://schemas.microsoft.com/office/word/2003/wordml" );
                nmManager.AddNamespace( "v", "urn:schemas-microsoft-com:vml" );
                nmManager.AddNamespace( "w10", "urn:schemas-microsoft-com:office:word" );
                nmManager.AddNamespace( "sl", "http://schemas.microsoft.com/schemaLibrary/2003/core" );
                nmManager.AddNamespace( "aml", "http://schemas.microsoft.com/aml/2001/core" );
                nmManager.AddNamespace( "wx", "http://schemas.microsoft.com/office/word/2003/auxHint" );
                nmManager.AddNamespace( "o", "urn:schemas-microsoft-com:office:office" );
                nmManager.AddNamespace( "dt", "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882" );
                nmManager.AddNamespace( "wsp", "http://schemas.microsoft.com/office/word/2003/wordml/sp2" );
                nmManager.AddNamespace( "st1", "urn:schemas-microsoft-com:office:smarttags" );

                //Нужно удалить нижние колонтитулы
                XmlNodeList ftrNodes = XmlDoc.SelectNodes( "//w:ftr", nmManager );
                // Headers and footers sit inside section properties within the body. Removing them
                // keeps their text out of the InnerText that the parsers read. It also lets
                // ParseHeader treat a section-break paragraph as empty.
                foreach( XmlNode nodeFtr in ftrNodes )
                {
                    nodeFtr.ParentNode.RemoveChild( nodeFtr );
                }

                //Нужно удалить верхние колонтитулы
                XmlNodeList hdrNodes = XmlDoc.SelectNodes( "//w:hdr", nmManager );
                foreach( XmlNode nodehdr in hdrNodes )
                {
                    nodehdr.ParentNode.RemoveChild( nodehdr );
                }

                // Set when any document text contains the "[рис" marker; it decides later whether
                // linked pictures must be stored in the result.
                bool hasPictures = false;
                // проверяем наличие рисунков
                if( XmlDoc.InnerText.Contains( "[рис" ) )
                {
                    hasPictures = true;
                }

                ProcessMessage( "Обработка файла xml.", 0, 1, EEventType.Other );
                // Parsing does not stop for an unassigned or duplicated question number; it
                // appends a line to sbErrors and goes on, so all such problems are reported
                // together here.
                NorlavexScormData dsStorage = ParseToScormData( XmlDoc, nmManager, FileNameWord, TrainingProduct );
                if( sbErrors.ToString() != "" )
                {
                    throw new TracedException( sbErrors.ToString() );
                }
                // Разбираем xml документ в набор данных в формате scorm...
                MemoryStream dsStream = new MemoryStream();
                // The dataset is serialized to memory and rewound so the reader starts at its
                // first byte. With Namespaces off, the stylesheet sees the element names as plain
                // names.
                dsStorage.WriteXml( dsStream );
                dsStream.Seek( 0, SeekOrigin.Begin );
                XmlTextReader rdr = new XmlTextReader( dsStream );

                // Используем преобразователей для преобразования данных в окончательный xml.
                XslCompiledTransform transformToWord = new XslCompiledTransform();
                transformToWord.Load( TransformPath );

                // Формируем окончательный xml...
                TextWriter wrtr = new StringWriter();
                XmlTextWriter wordWriter = new XmlTextWriter( wrtr );
                rdr.Namespaces = false;
                transformToWord.Transform( rdr, wordWriter );
                //Тектовое представление wordWriter

                string buildXml = wrtr.ToString().Replace( "&lt;", "<" ).Replace( "&gt;", ">" ).Replace( "&amp;", "&" );

                // Далее создаем временный каталог файла данных
                string tmpExportDirectory = Path.GetTempFileName();
                File.Delete( tmpExportDirectory );
                tmpExportDirectory = Path.Combine( Path.GetDirectoryName( tmpExportDirectory ), Path.GetFileNameWithoutExtension( tmpExportDirectory ) );
                Directory.CreateDirectory( tmpExportDirectory );

                string wordDocumentFileName = Path.Combine( tmpExportDirectory, Path.GetFileNameWithoutExtension( FileNameWord ) + ".xml" );

                // Временный файл...
                XmlNode nod = XmlDoc.SelectSingleNode( "/w:wordDocument/w:body", nmManager );
                nod.InnerXml = buildXml;
                
                //Необходимо добавить ячейки пустые к таблицам.
                XmlNodeList EmptyCellsNodes = XmlDoc.SelectNodes( "//w:tc[not(child::w:p)]", nmManager );
                foreach( XmlNode nodeCell in EmptyCellsNodes )
                {
                    nodeCell.InnerXml += "<w:p></w:p>";
                }
                //Необходимо удалить elements дающие сообщения об ошибках при откртии результата.
                XmlNodeList ErrorTextNodes = XmlDoc.SelectNodes( "//w:proofErr", nmManager );
                // proofErr elements are only emptied (RemoveAll drops their children and
                // attributes), while st1:date elements below are removed entirely.
                foreach( XmlNode nodeCell in ErrorTextNodes )
                {
                    nodeCell.RemoveAll();
                }

                //Необходимо удалить даты сообщения об ошибках при откртии результата.
                ErrorTextNodes = XmlDoc.SelectNodes( "//st1:date", nmManager );
                foreach( XmlNode nodeCell in ErrorTextNodes )
                {
                    nodeCell.ParentNode.RemoveChild( nodeCell );
                }

                //Необходимо донастроить стиль заголовка 1-го ранга...
                XmlNode Heading1Node = XmlDoc.SelectSingleNode( "/w:wordDocument/w:styles/w:style/w:name[attribute::w:val='Heading1']", nmManager );
                if( Heading1Node != null )
                {
                    Heading1Node.ParentNode.RemoveChild( Heading1Node );
                }
                // This assumes the document has a w:styles element; if it is missing, the null
                // result throws and the error ends up in the catch at the end.
                XmlDoc.SelectSingleNode( "/w:wordDocument/w:styles", nmManager ).InnerXml += rsXml.Heading1;

                //Необходимо донастроить стиль заголовка 2-го ранга...
                XmlNode Heading2Node = XmlDoc.SelectSingleNode( "/w:wordDocument/w:styles/w:style/w:name[attribute::w:val='Heading2']", nmManager );
                if( Heading2Node != null )
                {
                    Heading2Node.ParentNode.RemoveChild( Heading2Node );
                }
                XmlDoc.SelectSingleNode( "/w:wordDocument/w:styles", nmManager ).InnerXml += rsXml.Heading2;

                // По непонятной причине в случаe стиля Normal появляется тег w:listPr
                // При его наличии ворд убирает нумерацию абзацев
                // Поэтому для стиля Normal можно удалять этот тег...
                XmlNode normalListPr = XmlDoc.SelectSingleNode( "/w:wordDocument/w:styles/w:style[attribute::w:styleId='Normal']/w:pPr[child::w:listPr]", nmManager );
                if( normalListPr != null )
                {
                    normalListPr.ParentNode.RemoveChild( normalListPr );
                }
                
                // The patched document is written out as text so that Word can open it as its own
                // XML format.
                using( StreamWriter sw = new StreamWriter( wordDocumentFileName ) )
                {
                    sw.Write( XmlDoc.OuterXml );
                }

                ProcessMessage( "Преобразование в формат word.", 0, 1, EEventType.Other );
                // ... И преобразуем xml в doc,
                TWordDoсument WResultDoc = WordApp.OpenDocument( wordDocumentFileName );
                string WordFileNameResult = Path.Combine( tmpExportDirectory, Path.GetFileNameWithoutExtension( FileNameWord ) + ".doc" );

                // Между форматами .xml .doc есть расхождение в свойствах внешних
                // рисунков, .xml формат не поддерживает сохранение внешних рисунков
                // поэтому следует использовать doc формат,
                // Но иногда (при сохранении формата 2.0) они могут превратиться
                // в метафайл, поэтому выставляем свойство SavePictureWithDocument в true
                if( hasPictures )
                {
                    try
                    {
                        TInlineShapes InlineShapes = WResultDoc.InlineShapes;
                        for( int i = 0, shapesCount = InlineShapes.Count; i <= shapesCount; i++ )
                        {
                            TLinkFormat LinkFormat = InlineShapes[ i ].LinkFormat;
                            if( LinkFormat != null )
                            {
                                // Shapes without link settings, which are pictures already
                                // embedded, are left alone; linked pictures are told to keep a
                                // copy inside the saved document.
                                LinkFormat.SavePictureWithDocument = true;
                            }
                        }
                    }
                    catch( Exception )
                    {
                        // в старых версиях word нет свойств LinkFormat!
                    }
                }
                // сохраняем файл и выходим...
                WResultDoc.SaveAs( WordFileNameResult );
                WResultDoc.Close( false );

                // Only the intermediate XML is removed; the directory with the .doc remains for
                // the caller.
                File.Delete( wordDocumentFileName );

                XmlDoc = null;
                // Clearing the hash releases the rows of this run; ParseToScormData clears it
                // again at the start of the next run.
                questionsHash.Clear();
                // The caller gets the directory, not the .doc path.
                return tmpExportDirectory;
            }
            catch( Exception ex )
            {
                // The original exception, including a TracedException carrying the sbErrors text,
                // becomes the inner exception.
                throw new TracedException( rsErrors.OldFormatConvertError, ex );
            }
            finally
            {
                if( onFinish != null )
                {
                    onFinish( this, null );
                }
            }
        }

        /// <summary>
        /// Процедура разбора документа в формате Ворд в xml формат, в соответствии с представлением данных 1.2...
        /// </summary>
        protected virtual NorlavexScormData ParseToScormData( XmlDocument XmlDoc, XmlNamespaceManager nmManager, string SourceFileName, ITrainingProduct TrainingProduct )
        {
            // questionsHash maps document question numbers to rows of this dataset only, so it
            // must start empty for each document.
            questionsHash.Clear();
            // Выходной dataset с данными анкеты:
            NorlavexScormData scormData = new NorlavexScormData();

            IDiscipThemeCoordinator discipCoordinator = Controller.Services.GetService<IDiscipThemeCoordinator>();

			// Tables and columns defined in these schema files are merged into the typed dataset,
			// so the parsers can fill them and they are serialized with the rest in GetData.
			ReadSchema( scormData, Path.Combine( "Data", "NorlavexManyFromMany.xsd" ) );
			ReadSchema( scormData, Path.Combine( "Data", "NorlavexMatchList.xsd" ) );

			// Формируем данные для вопросов
            String query = "/w:wordDocument/w:body/w:p";
            query += " | /w:wordDocument/w:body/wx:sect/w:p";
            query += " | /w:wordDocument/w:body/wx:sub-section/w:p";
            query += " | /w:wordDocument/w:body/wx:sub-section/w:tbl";
            query += " | /w:wordDocument/w:body/wx:sect/wx:sub-section/w:tbl";
            query += " | /w:wordDocument/w:body/wx:sect/wx:sub-section/w:p";
            query += " | /w:wordDocument/w:body/wx:sect/w:tbl";
            query += " | /w:wordDocument/w:body/w:tbl";

            XmlNodeList Pnodes = XmlDoc.SelectNodes( query, nmManager );
            // Формируем данные для сведений о продукте
            NorlavexScormData.ProductRow ProductRow = scormData.Product.NewProductRow();
			ProductRow.TPCode = TrainingProduct.TPCode;
			ProductRow.TPKindName = "Электронный экзамен";

            StringBuilder sbDescription = new StringBuilder();
            // The description starts with the resource text filled with the current time and the
            // source path; ParseHeaderParagraph appends further paragraphs to it.
            sbDescription.AppendFormat( rsXml.ProductDescription, DateTime.Now, SourceFileName );

            StringBuilder sbAuthors = new StringBuilder();

            // The index is handed from pass to pass. ParseHeader stops at the first question or
            // table, ParseThemes consumes everything up to and including the first table, and
            // ParseQuestions runs from there to the end.
            int i = 0;

            // Разбираем первые строки документа ...
            i = ParseHeader( Pnodes, ProductRow, sbDescription, sbAuthors, nmManager );
            ProductRow.Description = sbDescription.ToString();
            // ... и разбираем по тематике...
            i = ParseThemes( nmManager, TrainingProduct, scormData, discipCoordinator, Pnodes, i );

            // The product row is added after the header pass, so all header values are set before
            // it enters the table.
            scormData.Product.AddProductRow( ProductRow );

            // Разбиваем остальное на вопросы
            ParseQuestions( nmManager, scormData, Pnodes, i, SourceFileName );
            // The question count is taken from the rows in the Question table at the end,
            // replacing any "количество заданий" value from the header.
            ProductRow.QuestionsCount = scormData.Tables[ "Question" ].Rows.Count;

            return scormData;
        }

        /// <summary>
        /// Разбираем файл по вопросам…
        /// </summary>
        protected virtual void ParseQuestions( XmlNamespaceManager nmManager, NorlavexScormData dsStorage, XmlNodeList Pnodes, int NodeIndex, string SourceFileName )
        {
            // Each iteration reads one question header paragraph; the type parser then returns the
            // index just past that question's body.
            while( NodeIndex < Pnodes.Count )
            {
                XmlNode curPNode = Pnodes[ NodeIndex ];                   

                if( onProcess != null )
                {
                    onProcess( this, new TProcessMessageArgs( "Разбор фрагмента: " + curPNode.InnerText + "...", NodeIndex, Pnodes.Count, null, EEventType.Other ) );
                }
                if( curPNode.InnerText.Trim() == "" )
                {
                    NodeIndex++;
                    continue;
                }

                string paraText = curPNode.InnerText;

                int QuestionID = -1;
                // The question number is the leading digits of the paragraph, e.g. "12. Тип
                // задания: 3" gives 12. Otherwise it comes from the list number Word wrote for an
                // auto-numbered paragraph. If that value does not start with a digit, the empty
                // match makes GetInt throw.
                if( Regex.IsMatch( paraText, "^[0123456789]+" ) )
                {
                    QuestionID = GetInt( Regex.Match( paraText, "[0123456789]*" ).Groups[ 0 ].Value );
                }
                else
                {
                    XmlNode paragraphStyleNode = curPNode.SelectSingleNode( "w:pPr/w:listPr/wx:t/@wx:val", nmManager );
                    if( paragraphStyleNode == null )
                    {
                        // The error text joins the previous, current and next paragraph texts, so
                        // the author can find the spot.
                        string errorString = "";
                        if( NodeIndex > 0 )
                        {
                            errorString = Pnodes[NodeIndex-1].InnerText;
                        }
                        errorString += Pnodes[NodeIndex].InnerText;
                        if( NodeIndex < Pnodes.Count - 1 )
                        {
                            errorString += Pnodes[ NodeIndex + 1 ].InnerText;
                        }
                        throw new TracedException( rsErrors.DetermineQuestionIndexError, errorString );
                    }
                    QuestionID = GetInt( Regex.Match( paragraphStyleNode.InnerText, "[0123456789]*" ).Groups[ 0 ].Value );
                }
                // The type is the number after "задания", optionally followed by colons and
                // spaces. For example, "Тип задания: 2" gives 2. Because ".*" is greedy, the last
                // occurrence is used. If no digits follow, the empty group makes GetInt throw.
                if( !Regex.IsMatch( paraText, @".*задания:* *([0123456789]*)" ) )
                {
                    throw new TracedException( rsErrors.DetermineQuestionTypeError, QuestionID );
                }
                int QuestionType = GetInt( Regex.Match( paraText, @".*задания:* *([0123456789]*)" ).Groups[ 1 ].Value );

                // The row was either created by the theme table or is created here as a group with
                // no parent, which also records an error.
                NorlavexScormData.NodeRow nodeRow = GetQuestionNode( dsStorage, QuestionID );

                // The weight is optional and is set only when "Вес:" appears, e.g. "Вес: 5" gives
                // 5. "Вес:" with no digits makes GetInt throw.
                if( Regex.IsMatch( paraText, @".*Вес: *([0123456789]*)" ) )
                {
                    nodeRow.Weight = GetInt( Regex.Match( paraText, @".*Вес: *([0123456789]*)" ).Groups[ 1 ].Value );
                }

                // The header paragraph is consumed before the body is parsed, so for a type other
                // than 1 to 4 the loop simply goes on with the next paragraph and the row gets no
                // type.
                NodeIndex++;

                // Формируем представление вопроса в соответствии c сведениями о типе вопроса...
                switch( QuestionType )
                {
                    // targeted as OneManyMany
                    case 1:
                        // Types 1 and 2 share TManyManyParser and differ only in the type row.
                        // Every parser gets the source file's directory along with the paragraph
                        // list.
                        nodeRow.NodeTypeRow = GetTypeNode( dsStorage, "1" );
                        NodeIndex = TManyManyParser.Parse( nodeRow, Pnodes, NodeIndex, dsStorage, nmManager, Path.GetDirectoryName( SourceFileName ) );
                        break;
                    // targeted as ManyMany
                    case 2:
                        nodeRow.NodeTypeRow = GetTypeNode( dsStorage, "2" );
                        NodeIndex = TManyManyParser.Parse( nodeRow, Pnodes, NodeIndex, dsStorage, nmManager, Path.GetDirectoryName( SourceFileName ) );
                        break;
                    // targeted as Match
                    case 3:
                        nodeRow.NodeTypeRow = GetTypeNode( dsStorage, "3" );
                        NodeIndex = TMatchParser.Parse( nodeRow, Pnodes, NodeIndex, dsStorage, nmManager, Path.GetDirectoryName( SourceFileName ) );
                        break;
                    // targeted as Open
                    case 4:
                        nodeRow.NodeTypeRow = GetTypeNode( dsStorage, "4" );
                        NodeIndex = TOpenParser.Parse( nodeRow, Pnodes, NodeIndex, dsStorage, nmManager, Path.GetDirectoryName( SourceFileName ) );
                        break;
                }
            }
        }
        /// <summary>
        /// Процедура выполняет разборку блоков вопросов по темам...
        /// </summary>
        private int ParseThemes(XmlNamespaceManager nsManager, ITrainingProduct trainingProduct, NorlavexScormData dsStorage, IDiscipThemeCoordinator discipCoordinator, XmlNodeList Pnodes, int NodeIndex)
        {
            // Paragraphs are skipped up to the first table, and only that table is read. If no
            // table exists, the returned index equals the count and no questions are parsed.
            while( NodeIndex < Pnodes.Count )
            {
                XmlNode node = Pnodes[NodeIndex];
                if (node.Name == "w:tbl")
                {
                    XmlNodeList trs = node.SelectNodes("w:tr", nsManager);
                    // With exactly two cells in the first row, the theme and numbers are columns 1
                    // and 2; otherwise a leading column is assumed, and columns 2 and 3 are read
                    // (e.g. a three-cell row).
                    int baseIndex = 1;
                    // Проверяем количество ячеек в первой строке...
                    if (node.SelectNodes("w:tr[position()=1]/w:tc", nsManager).Count == 2)
                    {
                        baseIndex = 0;
                    }
										
                    foreach (XmlNode ctrl in trs)
                    {
                        // Получаем ячейки таблицы
                        XmlNode tc1 = ctrl.SelectSingleNode("w:tc[position()=" + (baseIndex + 1).ToString() + "]", nsManager);
                        XmlNode tc2 = ctrl.SelectSingleNode("w:tc[position()=" + (baseIndex + 2).ToString() + "]", nsManager);
                        // если вторая ячейка содержит цифры, то сопостовляем записи из первых двух колонок с наполнением БД
                        if (Regex.IsMatch(tc2.InnerText, "[0123456789]")){
                            string themeName = tc1.InnerText.Trim();
                            // Spaces are removed before splitting, e.g. "1-3; 7" becomes "1-3;7"
                            // and then ["1-3", "7"].
                            string[] questionsID = tc2.InnerText.Trim().Replace(" ", "").Split(new char[2] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);// номера вопросов, приписанных данной теме, разделитель , или ;
							if( themeName.Trim() == "" )
							{
								throw new TracedException( rsErrors.ThemeNameCannotBeEmpty );
							}

                            // определяем код группы, в которую входят вопросы тематического блока
                            NorlavexScormData.NodeRow themeNodeRow = dsStorage.Node.AddNodeRow(System.Guid.NewGuid().ToString(), GetTypeNode(dsStorage, "группа"), null, -1, themeName, 0, -1);
                            // объявляем вопросы
                            foreach (string id in questionsID)
                            {
                                try
                                {
                                    // если номер вопроса число типа 1-30, то разбиваем его и добавляем по одному...
                                    if (id.Contains("-"))
                                    {
                                        // A range is expanded inclusively: "1-3" adds 1, 2 and 3.
                                        // If the first number is larger than the second, nothing
                                        // is added. "5-" throws on the empty second part and is
                                        // reported with the token.
                                        int d1 = Convert.ToInt32(id.Split(new char[1] { '-' })[0]);
                                        int d2 = Convert.ToInt32(id.Split(new char[1] { '-' })[1]);
                                        for (int j = d1; j <= d2; j++)
                                        {
                                            AddDummyQuestion(questionsHash, dsStorage, themeNodeRow, j.ToString());
                                        }
                                    }
                                    else
                                    {
                                        AddDummyQuestion(questionsHash, dsStorage, themeNodeRow, id);
                                    }
                                }
                                catch (Exception e)
                                {
                                    throw new TracedException(rsErrors.QuestionNumberParseError, id, e);
                                }
                            }
                        }
                    }
                    // The table itself is consumed so that question parsing starts after it.
                    NodeIndex++;
                    break;
                }
                else
                {
                    NodeIndex++;
                }
            }
            return NodeIndex;
        }
        /// <summary>
        /// Функция получает запись о вопросе по его документному номеру. Если запись не найдена - вопрос отнесется к тематике "список вопросов, на которые нет блоков"...
        /// </summary>
        protected virtual NorlavexScormData.NodeRow GetQuestionNode( NorlavexScormData dsStorage, int QuestionID )
        {
            NorlavexScormData.NodeRow QuestionNode;

            // A number listed in the theme table returns its placeholder row under that theme. Any
            // other number gets a new parentless group, and an error is recorded that GetData
            // raises once parsing ends.
            if( questionsHash.ContainsKey( QuestionID ) )
            {
                QuestionNode = questionsHash[ QuestionID ];
            }
            else
            {
                QuestionNode = dsStorage.Node.AddNodeRow(System.Guid.NewGuid().ToString(), GetTypeNode(dsStorage, "группа"), null, -1, "", 0, 0);
                sbErrors.AppendLine( string.Format( "Вопрос с номером {0} не привязан к блоку.", QuestionID ) + "\n" );
            }

            return QuestionNode;
        }

        /// <summary>
        /// Разборка заголовка документа...
        /// </summary>
        protected int ParseHeader( XmlNodeList Pnodes, NorlavexScormData.ProductRow product, StringBuilder sbDescription, StringBuilder sbAuthors, XmlNamespaceManager nmManager )
        {
            int i = 0;
            while( i < Pnodes.Count )
            {
                XmlNode node = Pnodes[ i ];
                // проверяем начало вопросов ...
                if( node.InnerText.StartsWith( "1." ) || node.Name == "w:tbl" )
                {
                    break;
                }
                // Разбираем формат комментария...
                string tempPText = "";
                // The paragraph's leaf elements are joined as text, and a w:cr line break splits
                // them, so "Дисциплина: X", a break and "Разработчик: Y" become two header lines.
                // Empty formatting leaves add nothing.
                foreach( XmlNode e in node.SelectNodes( "descendant::*[not(child::*)]", nmManager ) )
                {
                    if( e.Name == "w:cr" )
                    {
                        if( tempPText != "" )
                        {
                            ParseHeaderParagraph( product, sbDescription, tempPText );
                        }
                        tempPText = "";
                    }
                    else
                    {
                        tempPText += e.InnerText;
                    }
                }
                if( tempPText != "" )
                {
                    ParseHeaderParagraph( product, sbDescription, tempPText );
                }

                // ... либо если параграф - пустой и в нем есть секционный параграф - то завершаем разбор заголовка
                if( node.Name == "w:tbl" || ( node.InnerText == "" && node.SelectSingleNode( "descendant::w:sectPr", nmManager ) != null ) )
                {
                    break;
                }
                i++;
            }
            return i;
        }

        /// <summary>
        /// Every header line must have a colon; the text before the first one is trimmed and
        /// lowercased into the key, and the rest is trimmed into the value. For example, "Код
        /// дисциплины: 05.01" sets DiscipCode to "05.01". The exam-set code and unknown keys are
        /// added to the description as WordML paragraph markup "[key: value]", which GetData
        /// unescapes after the transform. A non-numeric "количество заданий" throws a
        /// FormatException that is not wrapped here.
        /// </summary>
        private static void ParseHeaderParagraph( NorlavexScormData.ProductRow product, StringBuilder sbDescription, string parText )
        {
            if( !parText.Contains( ":" ) )
                throw new TracedException( "Формат строки '{0}' не распознан.", parText );

            string paraText = parText.Substring( 0, parText.IndexOf( ":" ) ).Trim().ToLower();
            string paraValue = parText.Substring( parText.IndexOf( ":" ) + 1, parText.Length - parText.IndexOf( ":" ) - 1 ).Trim();
            switch( paraText )
            {
                case "дисциплина":
                    product.DiscipName = paraValue;
                    break;
                case "название дисциплины":
                    product.DiscipName = paraValue;
                    break;
                case "код дисциплины":
                    product.DiscipCode = paraValue;
                    break;
                case "код экзаменационного комплекта":
                    sbDescription.Append( "<w:p><w:r><w:rPr></w:rPr><w:t>[" + paraText + ": " + paraValue + "]</w:t></w:r></w:p>" );
                    break;
                case "количество заданий":
                    product.QuestionsCount = Convert.ToInt32( paraValue );
                    break;
                case "наборщик":
                    product.Typesetter = paraValue;
                    break;
                case "менеджер":
                    product.Manager = paraValue;
                    break;
                case "разработчик":
                    product.Author = paraValue;
                    break;
                default:
                    sbDescription.Append( "<w:p><w:r><w:rPr></w:rPr><w:t>[" + paraText + ": " + paraValue + "]</w:t></w:r></w:p>" );
                    break;
            }
        }

        /// <summary>
        /// Метод, производящий вставку ссылки на вопрос с номером QuestionID в блок темы themeNodeRow. 
        /// Метод AddDummyQuestion ничего не возвращает.
        /// Вопрос с идентификатором QuestionID добавляется в коллекцию вопросов dsStorage, словарь 
        /// вставленных вопросов questionsHash используется для контроля уникальноси вставки ссылки на уже добавленные
        /// ранее вопросы.
        /// </summary>
        /// <param name="questionsHash">Словарь уже вставленных блоков</param>
        /// <param name="dsStorage">Набор данных для сведений о вопросах</param>
        /// <param name="themeNodeRow">Блок данных вопросов, в который осуществляется вставка блока</param>
        /// <param name="QuestionID">Идентификатор укладываемого блока</param>
        private void AddDummyQuestion( Dictionary<int, NorlavexScormData.NodeRow> questionsHash, NorlavexScormData dsStorage, NorlavexScormData.NodeRow themeNodeRow, string QuestionID )
        {
            // контролируем уникальность добавляемого блока
            if( questionsHash.ContainsKey( Convert.ToInt32( QuestionID ) ) )
            {
                // For a duplicate number the first theme keeps the question, and the error names
                // the number and that theme's caption. A non-numeric token throws a
                // FormatException here, which ParseThemes reports.
                this.sbErrors.AppendLine( string.Format( rsErrors.QuestionAllReadyAddedToTheme, QuestionID, questionsHash[ Convert.ToInt32( QuestionID ) ].NodeRowParent.Caption ) + "\n" );
                return;
            }
            // The placeholder row hangs under the theme, so GetQuestionNode later returns it and
            // the type parser fills it in.
            questionsHash.Add( Convert.ToInt32( QuestionID ), dsStorage.Node.AddNodeRow( System.Guid.NewGuid().ToString(), GetTypeNode( dsStorage, "группа" ), themeNodeRow, -1, "", 0, 0 ) );
        }

        /// <summary>
        /// Failed conversions are rethrown with the offending text, including the empty string the
        /// digit regexes yield when no digits are present and numbers too large for int.
        /// </summary>
        private static int GetInt( string value )
        {
            try
            {
                return Convert.ToInt32( value );
            }
            catch( Exception e )
            {
                throw new TracedException( "Ошибка при преобразовании числа из строки '{0}'.", value, e );
            }
        }

        /// <summary>
        /// The schema file is looked up under the application base, and its tables are merged into
        /// dsStorage.
        /// </summary>
        protected void ReadSchema( NorlavexScormData dsStorage, string xsdName )
        {
            DataSet dSet = new DataSet();
            dSet.ReadXmlSchema( Path.Combine( Controller.ApplicationBasePath, xsdName ) );
            dsStorage.Merge( dSet );
        }
        #endregion

		#region evnets
		
		/// <summary>
		/// GetData raises onStart and onFinish with null arguments. onProcess carries progress
		/// messages, and ParseQuestions reports per-paragraph positions through it.
		/// </summary>
		public event EventHandler onStart;
		public event EventHandler onFinish;
		public event EventHandler<TProcessMessageArgs> onProcess;
		protected void ProcessMessage(string Message, int CurrentPosition, int MaximumPosition, EEventType EventType)
        {
            if (onProcess != null) {
                onProcess(this, new TProcessMessageArgs(Message, CurrentPosition, MaximumPosition, null, EventType));
            }
        }
		#endregion
        /// <summary>
        /// The type row is looked up by name through a DataTable filter and created with a new GUID
        /// when missing, so each name occurs once per dataset. For example, the first "группа" call
        /// adds the row and later calls return it.
        /// </summary>
        protected NorlavexScormData.NodeTypeRow GetTypeNode( NorlavexScormData dsStorage, string TypeName )
        {
            ParamMissedException.CheckParam( dsStorage, "dsStorage" );

            DataRow[] rows = dsStorage.NodeType.Select( string.Format( "TypeName='{0}'", TypeName ) );
            
            if( rows.Length == 0 )
            {
                return dsStorage.NodeType.AddNodeTypeRow( System.Guid.NewGuid().ToString(), TypeName );
            }
            else
            {
                return ( NorlavexScormData.NodeTypeRow )rows[ 0 ];
            }
        }
    }
}
