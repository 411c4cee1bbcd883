/*
 * Converts a Word document written on the new template into one on the old template. GetData finds
 * the .doc file, opens it through a Word application shared in the service container, and saves it
 * as WordprocessingML XML. LoadXMLToDataSet reads that XML table by table into a NorlavexScormData
 * set, handing each node to a type-specific parser. The set's XML then runs through an XSLT,
 * spelling-error markers are emptied, and Word reopens the result and saves it as a .doc under
 * BasePath. Progress is reported through the onStart, onProcess and onFinish events, and the
 * temporary files are deleted in a finally block.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Common;
using Campus.Catalog.Converter.Common.Data;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Catalog.Converter.Scorm.NewTemplateDocNodeParsers;

namespace Campus.Catalog.Converter.Scorm
{
    /// <summary>
    /// Преобразует документ по новому шаблону в документ по старому
    /// </summary>
    public class TNewDocToOldDocTemplate : AbstractProductConverter, IProcessEvent
    {
        /// <summary>
        /// This path is relative to ApplicationBasePath, which GetData prepends when it calls
        /// Transform; a second configuration line replaces it.
        /// </summary>
        private string TemplateFileName = "Transformations\\ConvertToOldDocTemplate.xslt";

        string BasePath;

        public override void Initialize(string InitializeString)
        {
            // Empty lines are dropped, so 'out\n\nmy.xslt' still counts as two parameters:
            // BasePath 'out' and template 'my.xslt'. Any other count, one line or three, leaves
            // the default template and uses the whole string unchanged as BasePath.
            string[] ConfigParams = InitializeString.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (ConfigParams.Length == 2)
            {
                this.BasePath = ConfigParams[0].Trim();
                TemplateFileName = ConfigParams[1].Trim();
            }
            else
            {
                this.BasePath = InitializeString;
            }
        }


        /// <summary>
        /// Резопознает документ по новому шаблону и сохраняет результат старым форматом в директрию назначения
        /// </summary>
        /// <param name="TrainingProduct">Учебный продукт</param>
        /// <param name="InData">Путь к документу Word или к директории, содержащей его</param>
        /// <returns>Входные данные без изменений</returns>
        public override object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            ParamMissedException.CheckParam(TrainingProduct, "TrainingProduct");

            // GetTempFileName creates an empty file on disk, which is why the finally block
            // deletes it together with the XML file.
            string tempFile = Path.GetTempFileName();
            string TempDocXmlPath = Path.Combine(this.CreateTempDir(), "product.xml");
            // Slashes in the product code become underscores, so a TPCode of 'AB/01' produces
            // 'AB_01.doc' in BasePath.
            string ResultPath = Path.Combine(BasePath, TrainingProduct.TPCode.Replace("/", "_").Replace("\\", "_")) + ".doc";


            // onStart fires before any work, but onFinish is reached only when no exception leaves
            // the try, so a listener sees no finish event after a failure.
            this._onStart();


            try
            {
                try
                {
                    //Роешм проблему когда в ZIP архиве передается директория с найенной внутри документацией в формате ворд? с произвольным именем файла
                    //Исмем файл формата ворд внутри директории
                    string wordInDir = (string)InData;
                    // A path that is not an existing file is treated as a directory that must hold
                    // exactly one *.doc file; none or several is an error. In .NET, a three-letter
                    // extension pattern also matches longer extensions such as .docx.
                    if (!File.Exists(wordInDir))
                    {
                        string[] Files = Directory.GetFiles(wordInDir, "*.doc");
                        if (Files.Length == 0) { throw new TracedException("Директория '{0}' не содержит файлов в формате ворд.", wordInDir); }
                        if (Files.Length > 1) { throw new TracedException("Директория '{0}' содержит несколько файлов в формате ворд.", wordInDir); }
                        wordInDir = Files[0];
                    }

                    //Регистрируем приложение Word, если его нет
                    if (!this.Controller.Services.ContainsService(typeof(TWordApplication)))
                    {
                        this.Controller.Services.RegisterService(typeof(TWordApplication), new TWordApplication());
                    }

                    //Иначе берем его из Контейнера
                    TWordApplication app = this.Controller.Services.GetService<TWordApplication>();
                    //Проверяем если доступ к приложению в данный момент ничем не зянт...
                    app.CheckCurrentThread();

                    //Открываем документ
                    this._onProcess("Открытие документа.", 0, 4, null, EEventType.Info);
                    TWordDoсument ConvertedDoc = app.OpenDocument(wordInDir);

                    //Сохраняем во временный файл
                    this._onProcess("Сохранение в формат XML.", 1, 4, null, EEventType.Info);
                    // Word writes the document as WordprocessingML, which LoadXMLToDataSet parses
                    // with the w: and related prefixes.
                    ConvertedDoc.SaveAsXml(TempDocXmlPath);
                    ConvertedDoc.Close(false);

                    //Проходим по документу, и распознаем его
                    //Сначала мы должны его загрузить
                    this._onProcess("Разбор формата XML.", 2, 4, null, EEventType.Info);
                    // The progress positions run 0, 1 and 2, then 4 of 4.
                    NorlavexScormData storageData = LoadXMLToDataSet(TempDocXmlPath);

                    //Трансформируем xml - так как появилась необходимость изменить формат вывода, то старый формат конвертера не подходит
                    this._onProcess("Преобразование в файл в формате Word.", 4, 4, null, EEventType.Info);

                    // The whole data set, serialized by GetXml, is the XSLT input; the result
                    // comes back as a parsed WordprocessingML document.
                    XmlDocument xmlDoc = Transform(Path.Combine(this.Controller.ApplicationBasePath, TemplateFileName), storageData.GetXml());

                    // These prefixes match the ones declared in LoadXMLToDataSet, so XPath such as
                    // //w:proofErr resolves against the WordprocessingML namespace.
                    XmlNamespaceManager namespaceManager = new XmlNamespaceManager(xmlDoc.NameTable);
                    namespaceManager.AddNamespace("w", "http://schemas.microsoft.com/office/word/2003/wordml");
                    namespaceManager.AddNamespace("v", "urn:schemas-microsoft-com:vml");
                    namespaceManager.AddNamespace("w10", "urn:schemas-microsoft-com:office:word");
                    namespaceManager.AddNamespace("sl", "http://schemas.microsoft.com/schemaLibrary/2003/core");
                    namespaceManager.AddNamespace("aml", "http://schemas.microsoft.com/aml/2001/core");
                    namespaceManager.AddNamespace("wx", "http://schemas.microsoft.com/office/word/2003/auxHint");
                    namespaceManager.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
                    namespaceManager.AddNamespace("dt", "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882");
                    namespaceManager.AddNamespace("wsp", "http://schemas.microsoft.com/office/word/2003/wordml/sp2");
                    namespaceManager.AddNamespace("st1", "urn:schemas-microsoft-com:office:smarttags");

                    XmlNodeList errSpellList = xmlDoc.SelectNodes("//w:proofErr", namespaceManager);
                    foreach (XmlNode err in errSpellList)
                    {
                        // RemoveAll clears the children and attributes but leaves each w:proofErr
                        // element in place as an empty element.
                        err.RemoveAll();
                    }

                    //Сохраняем результат
                    xmlDoc.Save(TempDocXmlPath);

                    // The transformed XML overwrites the temporary file, and Word then reopens it
                    // and saves it to ResultPath.
                    ConvertedDoc = app.OpenDocument(TempDocXmlPath);
                    ConvertedDoc.SaveAs(ResultPath);
                    ConvertedDoc.Close(false);
                }
                catch (Exception ex)
                {
                    throw new TracedException("При преобразовании формата учебного продукта произошла ошибка.", ex);
                }
            }
            finally
            {
                // Cleanup errors are swallowed so that a failed delete cannot hide the conversion
                // exception already on its way out.
                try
                {
                    File.Delete(tempFile);
                    File.Delete(TempDocXmlPath);
                }
                catch { }
            }

            this._onFinish();
            // The input is returned unchanged; the converter's output is the .doc file written to
            // BasePath.
            return InData;
        }


        /// <summary>
        /// Namespaces is turned off, so prefixed names such as w:tbl are read as plain names, and
        /// both readers have a null XmlResolver, so no external resources are fetched.
        /// </summary>
        private XmlDocument Transform(string xslFileName, string xml)
        {
            XslCompiledTransform xct = new XslCompiledTransform();
            xct.Load(xslFileName);
            StringReader sr = new StringReader(xml);
            XmlTextReader xr = new XmlTextReader(sr);
            xr.Namespaces = false;
            xr.XmlResolver = null;
            StringWriter sw = new StringWriter();
            XmlTextWriter xw = new XmlTextWriter(sw);
            xct.Transform(xr, xw);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            // Escaped markup in the XSLT output becomes real elements before parsing; for example,
            // '&lt;w:br/&gt;' in text turns into a w:br element. &amp; is replaced last, so
            // '&amp;lt;' ends as the entity '&lt;' rather than '<'.
            sr = new StringReader(
            sw.ToString().Replace("&lt;", "<").Replace("&gt;", ">").Replace("&amp;", "&")
            );
            XmlTextReader xtr = new XmlTextReader(sr);
            xtr.XmlResolver = null;
            xmlDoc.Load(xtr);

            return xmlDoc;
        }

        /// <summary>
        /// Загружает данные из XML в набор данных
        /// </summary>
        /// <param name="XmlPath"></param>
        /// <returns></returns>
        private NorlavexScormData LoadXMLToDataSet(string XmlPath)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;

            xmlDoc.Load(XmlPath);

            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(xmlDoc.NameTable);
            namespaceManager.AddNamespace("w", "http://schemas.microsoft.com/office/word/2003/wordml");
            namespaceManager.AddNamespace("v", "urn:schemas-microsoft-com:vml");
            namespaceManager.AddNamespace("w10", "urn:schemas-microsoft-com:office:word");
            namespaceManager.AddNamespace("sl", "http://schemas.microsoft.com/schemaLibrary/2003/core");
            namespaceManager.AddNamespace("aml", "http://schemas.microsoft.com/aml/2001/core");
            namespaceManager.AddNamespace("wx", "http://schemas.microsoft.com/office/word/2003/auxHint");
            namespaceManager.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
            namespaceManager.AddNamespace("dt", "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882");
            namespaceManager.AddNamespace("wsp", "http://schemas.microsoft.com/office/word/2003/wordml/sp2");
            namespaceManager.AddNamespace("st1", "urn:schemas-microsoft-com:office:smarttags");
            

            //Проверим соответствие формату шаблона, который знает конвертер
            XmlNode QuestionNode = xmlDoc.SelectSingleNode("descendant::w:tbl/w:tr[descendant::w:t='Количество заданий']", namespaceManager);
            if (QuestionNode == null) { throw new TracedException("Элемент 'Количество заданий' не найден"); }

            //Возьмем (количество задани, которое указал пользователь)
            XmlNode QuestionCountNodeCaption = QuestionNode.SelectSingleNode("w:tc[position()=2]", namespaceManager);
            if (QuestionCountNodeCaption == null) { throw new TracedException("Для элемента 'Количество заданий' не удалось определить числовое значение."); }

            int QuestionCount = -1;
            // The second cell of that row must parse as an integer, otherwise loading stops here.
            if (!Int32.TryParse(QuestionCountNodeCaption.InnerText, out QuestionCount)) { throw new TracedException("Для элемента 'Количество заданий' значение '{0}' не удалось привести к числу.", QuestionCountNodeCaption.InnerText); }

            //Создадим NORLAVEX для хранения вопросов
            NorlavexScormData dsScormData = new NorlavexScormData();
            // The parser registry is initialised with the application path and the new data set
            // before any GetNodeParser call below.
            TAbstractNodeParser.Initialize(this.Controller.ApplicationBasePath, dsScormData);

            // Nested tables are excluded, so the index i counts only top-level tables; index 0 is
            // the product table and the node tables start at 1.
            XmlNodeList ResultTables = xmlDoc.SelectNodes("descendant::w:tbl[not(ancestor::w:tbl)]", namespaceManager);


            //Добавим общие данные
            NorlavexScormData.ProductRow pr = dsScormData.Product.NewProductRow();
            // Each row of the first table is a name/value pair. The name is trimmed, lowercased
            // and compared with the lowercased Caption of each Product column; the first match
            // takes the value, and names with no match are ignored.
            foreach (XmlNode tr in ResultTables[0].SelectNodes("w:tr", namespaceManager))
            {
                string name = tr.SelectSingleNode("w:tc[position()=1]", namespaceManager).InnerText.Trim().ToLower();
                string value = tr.SelectSingleNode("w:tc[position()=2]", namespaceManager).InnerText.Trim();
                foreach (DataColumn col in dsScormData.Product.Columns)
                    if (col.Caption.ToLower() == name)
                    {
                        pr[col] = value;
                        break;
                    }
            }
            dsScormData.Product.AddProductRow(pr);



            //Проверим структуру узлов          
            //Товарим проверку
            Stack<int> HierarchyLevels = new Stack<int>();
            //Проходим до последнего элемента
            NorlavexScormData.NodeRow CurrRow = null;
            // HierarchyLevels and ParentRows are pushed and popped together, so each heading level
            // always pairs with the node row created for it.
            NorlavexScormData.NodeRow PrevRow = null;

            Stack<NorlavexScormData.NodeRow> ParentRows = new Stack<NorlavexScormData.NodeRow>();

            int cnt = 0;
            List<Exception> errList = new List<Exception>();
            // Errors in one table are collected rather than thrown, so a single pass reports every
            // broken node; a parser can advance i through ref to consume the tables that follow
            // its node.
            for (int i = 1; i < ResultTables.Count; i++)
            {
                try
                {
                    XmlNode ResultTable = ResultTables[i];
                    //Проверяем на корректность заполнения
                    if (String.IsNullOrEmpty(ResultTable.InnerText))
                    {
                        // A table with no text is skipped without creating a node or changing the
                        // hierarchy.
                        continue;
                    }


                    // Lowercasing the table's markup lets the XPath below match the literals
                    // 'тип', 'вес' and so on, whatever case the author typed.
                    ResultTable.InnerXml = ResultTable.InnerXml.ToLower();
                    //Нужно выбрать параметры для текущего заголовка...
                    XmlNode PrevNode = ResultTable.PreviousSibling;
                    // The node's caption and level come from the paragraph just before the table,
                    // whose style value must carry the level digits.
                    XmlNode bxode = PrevNode.SelectSingleNode("descendant::w:pStyle/@w:val", namespaceManager);

                    if (bxode == null)
                    {
                        throw new TracedException("Для параграфа '{0}' не удалось определить стиль, возможно перед ним была допущена ошибка.", GetNodeTextWithSlibling(ResultTable));
                    }

                    // Every non-digit is removed, so a style value of 'Heading3' gives level 3,
                    // and one with no digits fails the parse below.
                    string spos = new Regex("[^1234567890]*").Replace(bxode.InnerText, "");

                    int iPos = -1;
                    if (!int.TryParse(spos, out iPos)) { throw new TracedException("Не удалось распознать позицию стиля '{0}' в иерархии документа.", bxode.InnerText); }
                    string spCaption = PrevNode.InnerText;

                    //Берем тип и на основе его строим тот или иной элемент
                    XmlNode typeNode = null;
                    string NodeTypeCaption = "";
                    // translate drops spaces before comparing, so a cell such as 'т и п' still
                    // marks the type row; the type is the row's second cell.
                    typeNode = ResultTable.SelectSingleNode("w:tr[translate(descendant::w:t, ' ','')= 'тип']/w:tc[position()=2]", namespaceManager);
                    if (typeNode == null) { throw new TracedException("Не удалось определить тип узла '{0}'.", ResultTable.InnerText); }
                    NodeTypeCaption = typeNode.InnerText.ToLower();

                    //Определим ВЕС узла
                    int fWeight = 0;
                    // Weight is optional: a missing row or unparsable text leaves it at 0.
                    typeNode = ResultTable.SelectSingleNode("w:tr[descendant::w:t='вес']/w:tc[position()=2]", namespaceManager);
                    if (typeNode != null)
                        Int32.TryParse(typeNode.InnerText, out fWeight);

                    //Определим замешанность подузлов UsageCount
                    int fUsageCount = 0;
                    // Unlike weight, a usage-count row that is present must parse, otherwise the
                    // node is reported as an error.
                    typeNode = ResultTable.SelectSingleNode("w:tr[descendant::w:t='количество замешанных подузлов']/w:tc[position()=2]", namespaceManager);
                    if (typeNode != null)
                        if (!Int32.TryParse(typeNode.InnerText, out fUsageCount))
                            throw new TracedException("Не удалось определить кол-во замешанных подузлов '{0}'.", GetNodeTextWithSlibling(ResultTable));

                    //Определим код темы
                    int fDiscipThemeID = 0;
                    typeNode = ResultTable.SelectSingleNode("w:tr[descendant::w:t='код темы']/w:tc[position()=2]", namespaceManager);
                    if (typeNode != null)
                    {
                        if (!Int32.TryParse(typeNode.InnerText, out fDiscipThemeID))
                            throw new TracedException("Не удалось определить код темы '{0}'.", ResultTable.InnerText);
                    }




                    //Родитель - ближайший предыдущий узел уровнем выше (уровни могут меняться сразу на несколько)
                    while (HierarchyLevels.Count > 0 && HierarchyLevels.Peek() >= iPos)
                    {
                        ParentRows.Pop();
                        HierarchyLevels.Pop();
                    }
                    PrevRow = ParentRows.Count > 0 ? ParentRows.Peek() : null;


                    //добавим в любом случае.
                    CurrRow = dsScormData.Node.AddNodeRow(Guid.NewGuid().ToString(), dsScormData.NodeType.FindOrAddNew(NodeTypeCaption), PrevRow, fWeight, spCaption, fUsageCount, fDiscipThemeID);
                    ParentRows.Push(CurrRow);
                    HierarchyLevels.Push(iPos);


                    //Нужно определить какими данными дополняется данные
                    TAbstractNodeParser parser = TAbstractNodeParser.GetNodeParser(NodeTypeCaption.Trim());
                    if (parser == null) { throw new TracedException("Для типа '{0}' не найден разборщик. В райне узла '{1}'.", NodeTypeCaption, ResultTable.NextSibling.NextSibling.InnerText); }

                    // The parser adds type-specific data for CurrRow and may read further tables,
                    // moving i past them so the loop does not treat them as nodes.
                    parser.Parse(dsScormData, CurrRow, xmlDoc, ResultTables, ref i, namespaceManager);

                    cnt++;
                }
                catch (Exception exx)
                {
                    cnt++;
                    errList.Add(exx);
                }
            }
            // All collected errors are thrown together. Each one starts with a '--' line followed
            // by its message and the messages of every inner exception.
            if (errList.Count != 0)
            {
                StringBuilder strb = new StringBuilder();
                foreach (Exception ex in errList)
                {
                    strb.AppendLine("--");
                    for (Exception err = ex; err != null; err = err.InnerException)
                        strb.AppendLine(err.Message);
                }

                throw new TracedException(strb.ToString());
            }

            return dsScormData;
        }

        /// <summary>
        /// Builds error text from the table and up to two following siblings, separated by "\n\r",
        /// so the author can locate the faulty spot in the document.
        /// </summary>
        private static string GetNodeTextWithSlibling(XmlNode node)
        {
            string Result = "";
            if (node.InnerText != null) Result += node.InnerText;
            if (node.NextSibling != null)
            {
                Result += "\n\r" + node.NextSibling.InnerText;
                if (node.NextSibling.NextSibling != null)
                {
                    Result += "\n\r" + node.NextSibling.NextSibling.InnerText;
                }
            }
            return Result;
        }

        /// <summary>
        /// Возвращает текст содержащийся внутри узла
        /// </summary>
        /// <param name="QuestionNode"></param>
        /// <param name="NameSpaceManager"></param>
        /// <returns></returns>
        private String GetTextXml(XmlNode QuestionNode, XmlNamespaceManager NameSpaceManager)
        {
            //Удалим дочерние узлы свойств параграфа
            foreach (XmlNode node in QuestionNode.SelectNodes("w:pPr", NameSpaceManager))
                node.ParentNode.RemoveChild(node);
            // By this point the w:pPr children have been removed from QuestionNode itself, so the
            // caller's node is changed as well.
            return QuestionNode.InnerXml;
        }

        #region IProcessEvent members
        /// <summary>
        /// All three events are raised only when a handler is attached; onStart and onFinish pass
        /// null as their event arguments.
        /// </summary>
        public event EventHandler onStart;
        private void _onStart()
        {
            if (onStart != null)
            {
                onStart(this, null);
            }
        }

        public event EventHandler onFinish;
        private void _onFinish()
        {
            if (onFinish != null)
            {
                onFinish(this, null);
            }
        }

        public event EventHandler<TProcessMessageArgs> onProcess;
        /// <summary>
        /// Wraps the message, its position out of the maximum and an optional exception into
        /// TProcessMessageArgs for progress listeners.
        /// </summary>
        private void _onProcess(string Message, int CurrentPosition, int MaximumPosition, Exception ErrorException, EEventType EventType)
        {
            if (onProcess != null)
            {
                onProcess(this, new TProcessMessageArgs(Message, CurrentPosition, MaximumPosition, ErrorException, EventType));
            }
        }
        #endregion
    }
}
