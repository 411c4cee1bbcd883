/*
 * Converts a Word document that describes a training product into a temporary output folder
 * holding the dataset XML file "dsStorage.xml" plus the images and media files the document uses.
 * GetData chooses the source document and calls ConvertWordToXmlFile once for the main document
 * and once for each listed language. ConvertWord has the Word application save the document as
 * HTML and loads that HTML into a WebBrowser control. It then passes the resulting DOM through
 * RemoveHRefs, ParseImages and ParseTest, in that order. ParseTest reads the product header table
 * and hands each heading to ParseDocumentNode, which recurses into deeper headings and leaves each
 * node's body to a loader from NodeLoadersManager. Progress is reported through the onStart,
 * onProcess and onFinish events, and the Word application instance is shared through
 * Controller.Services.
 */
namespace Campus.Catalog.Converter.Scorm {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using Campus.BaseEngine.Utils;
    using Campus.BaseEngine.DataAccess;
    using Campus.BaseEngine.Interfaces;

    using System.Windows.Forms;
    using Microsoft.Win32;
    using Campus.Catalog.Converter.Common;
    using Campus.Catalog.Converter.Scorm.NodeLoaders;
    using Campus.Catalog.Converter.Scorm.Data;
    using Campus.Catalog.Converter.Common.Data;
    using Campus.Catalog.Converter.Common.PipeLineCommands;
    using mshtml;

    /// <summary>
    /// Конвертер Word-документа, описывающего учебный ресурс,
    /// в XML-файл и набор файлов, включенных в этот документ.
    /// </summary>
    public class TScormDocConverter : AbstractProductConverter, IPipeLineCommand2, IProcessEvent {

        public IPipeLineCommandValidator[] Validators {
            get;
            set;
        }

        #region Члены IProcessEvent

        /// <summary>
        /// Backing delegates for the three events. Every raise site checks them for null first, so
        /// raising an event with no subscribers does nothing.
        /// </summary>
        private EventHandler _onStart;
        private EventHandler _onFinish;
        private EventHandler<TProcessMessageArgs> _onProcess;

        public event EventHandler onStart {
            add {
                _onStart += value;
            }
            remove {
                _onStart -= value;
            }
        }

        public event EventHandler onFinish {
            add {
                _onFinish += value;
            }
            remove {
                _onFinish -= value;
            }
        }

        public event EventHandler<TProcessMessageArgs> onProcess {
            add {
                _onProcess += value;
            }
            remove {
                _onProcess -= value;
            }
        }

        #endregion Члены IProcessEvent

        #region NodeLoadersManager -- Менеджер загрузчиков

        private INodeLoadersManager _NodeLoadersManager;
        /// <summary>
        /// Resolves the manager lazily and caches it in _NodeLoadersManager. A manager already
        /// registered in Controller.Services is reused; otherwise a new one is created, configured
        /// and registered, so later users of the same Controller get this instance.
        /// </summary>
        public INodeLoadersManager NodeLoadersManager {
            get {
                if (_NodeLoadersManager == null) {
                    if (Controller.Services.ContainsService(typeof(INodeLoadersManager))) {
                        _NodeLoadersManager = Controller.Services.GetService<INodeLoadersManager>();
                    }
                    else {
                        _NodeLoadersManager = new TNodeLoadersManager();
                        // Configuration runs before registration, so any consumer that finds the
                        // service in Controller.Services gets an already populated manager.
                        new TNodeLoadersConfigurator(_NodeLoadersManager, Controller).Configure();
                        Controller.Services.RegisterService(typeof(INodeLoadersManager), _NodeLoadersManager);
                    }
                }
                return _NodeLoadersManager;
            }
        }

        #endregion NodeLoadersManager -- Менеджер загрузчиков

        /// <summary>
        /// Emptied in the finally block at the end of every GetData call.
        /// </summary>
        private Dictionary<string, NorlavexScormData.BlobDataRow> blobHash = new Dictionary<string, NorlavexScormData.BlobDataRow>();

        public TScormDocConverter()
            : base() {
        }

        public override void Initialize(string InitializeString) {
        }

        /// <summary>
        /// InData must be a string path to either one document file or a directory containing the
        /// document. The result is the path of a new temporary directory with the converted output.
        /// Any exception is rewrapped as ScormConvertError with the product code, and onFinish
        /// fires whether the call succeeds or fails.
        /// </summary>
        public override object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments) {
            string sourceFilePath = "";

            string wordXmlSourcePath;
            string[] files;
            string[] incorrectFiles;

            try {
                if (_onStart != null) {
                    _onStart(this, null);
                }

                ParamMissedException.CheckParam(TrainingProduct, "GetData", "TrainingProduct");

                // Sets "TemplateVersion" to "2.1" for later pipeline commands, overwriting any
                // earlier value. When no argument dictionary is passed, this step is skipped.
                if (PipeLineArguments != null) {
                    if (PipeLineArguments.ContainsKey("TemplateVersion")) {
                        PipeLineArguments["TemplateVersion"] = "2.1";
                    }
                    else {
                        PipeLineArguments.Add("TemplateVersion", "2.1");
                    }
                }

                //Путь каталога со всеми файлами карточки.
                sourceFilePath = (string)InData;

                //Создаем временый каталог, сохраняем.
                wordXmlSourcePath = base.CreateTempDir();
                // The temporary directory is handed to the files cleaner only when one is
                // registered; otherwise nothing here removes it.
                if (Controller.Services.ContainsService(typeof(IFilesCleaner))) {
                    Controller.Services.GetService<IFilesCleaner>().AddPath(wordXmlSourcePath);
                }

                //Создаем временный каталог, и копируем в него все файлы.
                ConvertedFiles.Clear();

                // When InData names an existing file, that file is converted directly. Otherwise
                // the path must be a directory, and the single document in it is chosen.
                string wordSourceFile = sourceFilePath;
                if (!File.Exists(sourceFilePath)) {
                    if (!Directory.Exists(sourceFilePath)) {
                        throw new TracedException(rsErrors.DirectoryNotFound, sourceFilePath);
                    }
                    if (!Directory.Exists(wordXmlSourcePath)) {
                        throw new TracedException(rsErrors.DirectoryNotFound, wordXmlSourcePath);
                    }

                    // The pattern "*.doc*" matches both .doc and .docx files, and it also matches
                    // Word lock files whose names start with "~$".
                    files = Directory.GetFiles(sourceFilePath, "*.doc*");
                    if (files.Length == 0) {
                        throw new TracedException(rsErrors.NoFiles);
                    }
                    incorrectFiles = Directory.GetFiles(sourceFilePath, "~$*.doc*");
                    // Lock files are ignored only when exactly one real document remains. For
                    // example, course.docx plus ~$course.docx gives 2 files and 1 lock file; 2 - 1
                    // = 1, so course.docx is chosen. Two real documents give 2 - 0 = 2 and raise
                    // ToManyFiles.
                    if (files.Length > 1) {
                        if (files.Length - incorrectFiles.Length == 1) {
                            foreach (string str in files) {
                                if (!Path.GetFileName(str).StartsWith("~$")) {
                                    wordSourceFile = str;
                                    break;
                                }
                            }
                        }
                        else {
                            throw new TracedException(rsErrors.ToManyFiles, sourceFilePath);
                        }
                    }
                    else {
                        wordSourceFile = files[0];
                    }
                }

                // The main document is written into the root of the temporary directory.
                ConvertWordToXmlFile(TrainingProduct, wordXmlSourcePath, wordSourceFile);

                // Each DataRow in "Languages" expects a document with the same file name in a
                // subfolder named by its "Code" column. For example, source\en\course.docx is
                // converted into temp\en, so each language gets its own dsStorage.xml.
                if (PipeLineArguments != null && PipeLineArguments.ContainsKey("Languages")) {
                    var languages = (List<DataRow>)PipeLineArguments["Languages"];
                    foreach (var country in languages) {
                        string sourcePath = System.IO.Path.Combine(
                            sourceFilePath
                            , country["Code"] + "\\" + Path.GetFileName(wordSourceFile));
                        string destPath = System.IO.Path.Combine(wordXmlSourcePath, country["Code"].ToString());
                        Directory.CreateDirectory(destPath);

                        ConvertWordToXmlFile(TrainingProduct, destPath, sourcePath);
                    }
                }


                // Other source files are copied only in directory mode. ConvertedFiles was cleared
                // at the start and now holds the names of the documents converted during this
                // call.
                if (!File.Exists(sourceFilePath)) {
                    base.CopyNotConvertedFiles(sourceFilePath, wordXmlSourcePath);
                }
                return wordXmlSourcePath;
            }
            catch (Exception e) {
                throw new TracedException(rsErrors.ScormConvertError, TrainingProduct.TPCode, e);
            }
            finally {
                if (_onFinish != null) {
                    _onFinish(this, null);
                }
                blobHash.Clear();
            }
        }

        /// <summary>
        /// Runs the full conversion for one document and records its file name in ConvertedFiles.
        /// It then writes the dataset as XML to OutPutPath\dsStorage.xml, replacing any file of
        /// that name already in the folder.
        /// </summary>
        private void ConvertWordToXmlFile(ITrainingProduct TrainingProduct, string OutPutPath, string DocFileName) {
            NorlavexScormData storage = ConvertWord(DocFileName, OutPutPath, TrainingProduct);
            ConvertedFiles.Add(Path.GetFileName(DocFileName));

            string fileName = Path.Combine(OutPutPath, "dsStorage.xml");
            using (StreamWriter sw = new StreamWriter(fileName)) {
                sw.Write(GetDataSetXML(storage));
                sw.Flush();
            }
        }

        /// <summary>
        /// Raises onProcess with a status message and a position. Calls made before any subscriber
        /// is attached are dropped.
        /// </summary>
        protected void ProcessMessage(string Message, int CurrentPosition, int MaximumPosition, EEventType EventType) {
            if (_onProcess != null) {
                _onProcess(this, new TProcessMessageArgs(Message, CurrentPosition, MaximumPosition, null, EventType));
            }
        }

        /// <summary>
        /// Вернуть DataSet в виде xml-строки
        /// </summary>
        private string GetDataSetXML(DataSet dataset) {
            // AcceptChanges commits all pending row changes on the passed dataset itself, so the
            // caller's storage is also left in the unchanged state.
            dataset.AcceptChanges();
            // The XML is written to memory and then decoded as UTF-8 into a string, which the
            // caller writes to disk.
            MemoryStream ms = new MemoryStream();
            dataset.WriteXml(ms);
            ms.Seek(0, SeekOrigin.Begin);
            byte[] buf = new byte[ms.Length];
            ms.Read(buf, 0, (int)ms.Length);
            string str = Encoding.UTF8.GetString(buf);
            return str;
        }

        /// <summary>
        /// Конвертировать Word-документ.
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        private NorlavexScormData ConvertWord(string FileName, string OutPutPath, ITrainingProduct TrainingProduct) {
            // Pipeline for one document: save as HTML through Word, clean up the HTML text, load
            // it into a WebBrowser, then run the DOM passes. Only the dataset is returned; images
            // and media are written under OutPutPath as side effects.
            if (!File.Exists(FileName)) {
                throw new TracedException(rsErrors.FileNotFound, FileName);
            }

            //Создаем рабочий каталог.
            string tempDir = CreateTempDir();
            Directory.CreateDirectory(tempDir);

            //Путь сохраняемого файла.
            string tempFileName = Path.Combine(tempDir, Path.GetFileNameWithoutExtension(FileName) + ".html");

            ProcessMessage("Запуск приложение Word.", 0, 1, EEventType.Status);

            // One TWordApplication is registered per Controller and reused by later conversions.
            // CheckCurrentThread is called on it before each document is opened.
            if (!Controller.Services.ContainsService(typeof(TWordApplication))) {
                Controller.Services.RegisterService(typeof(TWordApplication), new TWordApplication());
            }
            TWordApplication wordApp = Controller.Services.GetService<TWordApplication>();
            wordApp.CheckCurrentThread();

            ProcessMessage("Открытие документа.", 0, 1, EEventType.Status);
            TWordDoсument document = wordApp.OpenDocument(FileName);

            ProcessMessage("Сохранение в формате html.", 0, 1, EEventType.Status);
            document.SaveHTML(tempFileName);

            // If closing the document fails, the whole Word application is quit instead.
            try {
                document.Close(false);
            }
            catch (Exception) {
                wordApp.Quit();
            }

            try {
                // Word is also quit when lock files matching "~$*.doc" remain in the source
                // folder. Errors in this cleanup step are swallowed, so they never fail the
                // conversion.
                if (Directory.GetFiles(Path.GetDirectoryName(FileName), "~$*.doc").Length > 0) {
                    wordApp.Quit();
                }
            }
            catch {
            }
            // The saved HTML is read and rewritten using the windows-1251 code page. Relative
            // links that climb three folder levels are shortened to two, and every "&#61472;"
            // character reference is removed.
            string s = File.ReadAllText(tempFileName, Encoding.GetEncoding("windows-1251"));
            s = s.Replace("../../../", "../../");
            File.WriteAllText(tempFileName, s.Replace("&#61472;", ""), Encoding.GetEncoding("windows-1251"));

            //Заносим Word-документ в структуру.
            NorlavexScormData storage = new NorlavexScormData();

            // The WebBrowser control is used only to obtain an MSHTML DOM. Navigation finishes
            // through the Windows message loop, so Application.DoEvents must be pumped; without it
            // ReadyState never reaches Complete and the loop never exits.
            WebBrowser wb = new WebBrowser();
            wb.Navigate(tempFileName);
            try {
                while (wb.ReadyState != WebBrowserReadyState.Complete) {
                    System.Threading.Thread.Sleep(1);
                    Application.DoEvents();
                }
                // RemoveHRefs runs first, so links are unwrapped and media paths rewritten before
                // parsing. ParseImages then rewrites img src values before ParseTest and the node
                // loaders read the DOM.
                ProcessMessage("Удаление ссылок.", 0, 1, EEventType.Status);
                RemoveHRefs((HTMLDocument)wb.Document.DomDocument, OutPutPath);

                ProcessMessage("Разбор изображений.", 0, 1, EEventType.Status);

                ParseImages((HTMLDocument)wb.Document.DomDocument, storage, OutPutPath);
                ProcessMessage("Разбор документа.", 0, 1, EEventType.Status);
                ParseTest((HTMLDocument)wb.Document.DomDocument, storage, FileName, TrainingProduct, OutPutPath);
                // Word is quit only after a successful parse. The browser is disposed whether or
                // not parsing throws.
                wordApp.Quit();
            }
            finally {
                wb.Dispose();
            }
            return storage;
        }

        /// <summary>
        /// Walks every element in body. Anchors whose href ends in .wav or .avi are kept: their
        /// file is copied or encoded under ResultPath, and the href is rewritten. Every other
        /// anchor is replaced by its inner HTML, which keeps the link text and drops the link. Any
        /// failure is rewrapped in a single TracedException.
        /// </summary>
        private void RemoveHRefs(HTMLDocument doc, string ResultPath) {
            ParamMissedException.CheckParam(doc, "doc");

            try {
                // The collection length is read again on every pass because unwrapping anchors
                // removes elements from this live collection.
                for (int i = 0; i < ((IHTMLElementCollection)doc.body.all).length; i++) {
                    IHTMLElement el = (doc.body.all as IHTMLElementCollection).item(i, 0) as IHTMLElement;
                    if (el != null) {
                        IHTMLAnchorElement element = el as IHTMLAnchorElement;
                        if (element != null) {
                            if (element.href != null) {
                                if (element.href.ToLower().EndsWith(".wav") || (element.href.ToLower().EndsWith(".avi"))) {
                                    if (!Directory.Exists(ResultPath)) {
                                        Directory.CreateDirectory(ResultPath);
                                    }

                                    string path = new Uri(element.href).LocalPath;
                                    // name is the folder that directly contains the media file.
                                    // For example, C:\tmp\course_files\sound1.wav gives
                                    // "course_files", so the file goes to ResultPath\course_files.
                                    string name = Path.GetFileName(Path.GetDirectoryName(path));
                                    string dir = Path.Combine(ResultPath, name);
                                    if (!Directory.Exists(dir)) {
                                        Directory.CreateDirectory(dir);
                                    }

                                    string destFileName = Path.Combine(dir, Path.GetFileName(path));
                                    // A wav target gets the .mp3 extension and is encoded rather
                                    // than copied, e.g. sound1.wav becomes
                                    // course_files\sound1.mp3. An avi file is copied only if the
                                    // target does not exist yet.
                                    if (destFileName.EndsWith("wav")) {
                                        destFileName = Path.Combine(dir, Path.GetFileNameWithoutExtension(path) + ".mp3");
                                    }

                                    // The href becomes a relative path such as
                                    // "course_files\sound1.mp3". The check on the next line reads
                                    // the href back after this assignment to decide between
                                    // encoding and copying.
                                    element.href = name + "\\" + Path.GetFileName(destFileName);
                                    if (element.href.ToLower().EndsWith(".mp3")) {
                                        ConvertWavToMP3(path, destFileName);
                                    }
                                    else {
                                        if (!File.Exists(destFileName)) {
                                            File.Copy(path, destFileName);
                                        }
                                    }
                                    // continue skips the unwrap step, so media anchors stay in the
                                    // document.
                                    continue;
                                }
                            }
                            // Setting outerHTML to innerHTML removes the anchor and moves its
                            // content into its place. Decrementing i makes the next pass look at
                            // the same index, which now holds whatever followed or replaced the
                            // anchor. Anchors with a null href are unwrapped as well.
                            el.outerHTML = el.innerHTML;
                            i--;
                        }
                    }

                }
            }
            catch (Exception e) {
                throw new TracedException("При удалении ссылок, произошла ошибка.", e);
            }
        }

        /// <summary>
        /// Конвертирует wav в mp3.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="result"></param>
        private void ConvertWavToMP3(string source, string result) {
            // Returns at once when the mp3 already exists, so a sound that is linked several times
            // is encoded only once.
            if (File.Exists(result))
                return;

            // Both paths are wrapped in quotes so paths containing spaces reach lame.exe as single
            // arguments.
            string context = "-V 9 -a -b 128 -m j \"" + source + "\" \"" + result + "\" ";
            Process process = new Process();
            process.StartInfo.Arguments = context;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.FileName = System.IO.Path.Combine(this.Controller.ApplicationBasePath, "lame.exe");
            // lame.exe is taken from Controller.ApplicationBasePath and run without a window. The
            // call blocks until it exits, and any non-zero exit code raises an exception naming
            // the source file.
            process.Start();
            process.WaitForExit();
            if (process.ExitCode != 0) {
                throw new TracedException("Ошибка при конвертации звука: " + source);
            }
        }

        /// <summary>
        /// Метод, который формирует тело теста.
        /// </summary>
        /// <returns></returns>
        private void ParseTest(HTMLDocument doc, NorlavexScormData storage, string FileName, ITrainingProduct TrainingProduct, string OutPutPath) {
            // Builds a flat element sequence from the DOM and parses it in two phases. The header
            // phase fills the product row from the first table it finds. The content phase starts
            // a node tree at each heading. Any failure is rewrapped as ProductConvertError.
            Trace.TraceInformation("ParseTest");
            ParamMissedException.CheckParam(doc, "ParseTest", "doc");
            ParamMissedException.CheckParam(storage, "ParseTest", "storage");
            ParamMissedException.CheckParam(doc.body, "ParseTest", "doc.body");

            try {
                int i = 0;

                var body = new List<IHTMLElement>();
                // Only elements directly under each child of body enter the sequence. Deeper
                // content is reached only through the div search below.
                for (int j = 0; j < ((IHTMLElementCollection)doc.body.children).length; j++) {
                    IHTMLElementCollection ihtml = (IHTMLElementCollection)((IHTMLElement)((IHTMLElementCollection)doc.body.children).item(j, 0)).children;
                    // Capacity is raised by the child count ahead of the inner loop, so the list
                    // does not reallocate while those items are added.
                    body.Capacity += ihtml.length;
                    for (int k = 0; k < ihtml.length; k++) {
                        if (ihtml.item(k, 0) is IHTMLDivElement) {
                            // A div is replaced by the first table or heading found inside it,
                            // searched depth first. If it contains neither, the ?? operator keeps
                            // the div itself.
                            body.Add(LookForValueTagInDiv((IHTMLElement)ihtml.item(k, 0)) ?? (IHTMLElement)ihtml.item(k, 0));
                        }
                        else {
                            body.Add((IHTMLElement)ihtml.item(k, 0));
                        }
                    }
                }

                IHTMLElement[] elements = body.ToArray();

                //Находим заголовок документа, и разбираем его.

                Trace.TraceInformation("Обработка заголовка документа");
                //Заполняем первый ряд.
                NorlavexScormData.ProductRow currentProduct = storage.Product.NewProductRow();

                // Header phase: elements are skipped until the first table or heading. Neither
                // break advances i, so the content phase starts at that same element. A table
                // there is simply stepped over because it is not a heading.
                while (i < elements.Length) {
                    IHTMLElement curElement = elements[i];
                    if (curElement != null) {
                        try {
                            Trace.TraceInformation("Обработка элемента: " + i.ToString());
                            if (curElement is IHTMLTable) {
                                Trace.TraceInformation("Таблица найдена");
                                FillDataRowFormTable(currentProduct, (IHTMLTable)curElement);
                                Trace.TraceInformation("Обработка частично разобрана");
                                Trace.TraceInformation("Ищем признаки ПТ1, ПТ2.");
                                Dictionary<string, string> properties = ParseTable((IHTMLTable)curElement);
                                // The value of "устройства вывода" is lowercased and searched for
                                // "пт1" and "пт2". For example, "ПТ1, ПТ2" sets both IsPT1 and
                                // IsPT2. A null cell text ends the phase without setting either
                                // flag.
                                if (properties.ContainsKey("устройства вывода")) {
                                    Trace.TraceInformation("Описание найдено.");
                                    if (properties["устройства вывода"] == null) {
                                        break;
                                    }
                                    var att = properties["устройства вывода"].ToLower();
                                    Trace.TraceInformation("Строка: " + att);
                                    currentProduct.IsPT1 = att.Contains("пт1");
                                    currentProduct.IsPT2 = att.Contains("пт2");
                                }
                                Trace.TraceInformation("Обработка закончена");
                                break;
                            }
                            else {
                                if (curElement is IHTMLHeaderElement) {
                                    break;
                                }
                            }
                            i++;
                        }
                        catch (Exception e) {
                            throw new TracedException("При обработке элемента '{0}' произошла ошибка.", curElement.innerText, e);
                        }
                    }
                    else {
                        i++;
                    }
                }

                // The product row is added even when no table was found, in which case it keeps
                // its default values.
                storage.Product.AddProductRow(currentProduct);

                //Нужно обработать все документы, пока не дойдем до конца строк следующего уровня заголовков.

                Trace.TraceWarning("Обработка содержимого документа");
                // Content phase: elements outside any node are skipped. Each heading starts
                // ParseDocumentNode, which returns the index just past that node's subtree. A null
                // entry in the sequence raises ElementNotFound.
                while (i < elements.Length) {
                    IHTMLElement curElement = elements[i];
                    if (curElement != null && curElement.innerHTML != null) {
                        Trace.TraceWarning("элемент: " + curElement.innerHTML);
                    }
                    if (curElement == null) {
                        throw new TracedException(rsErrors.ElementNotFound, i);
                    }

                    if (curElement is IHTMLHeaderElement) {
                        i = ParseDocumentNode(null, i, elements, storage, doc, FileName, TrainingProduct, OutPutPath);
                    }
                    else {
                        i++;
                    }
                }
            }
            catch (Exception e) {
                throw new TracedException(rsErrors.ProductConvertError, e);
            }
        }

        /// <summary>
        /// Recursive depth-first search through the children of element. It returns the first table
        /// or heading in document order, or null when none exists at any depth.
        /// </summary>
        protected IHTMLElement LookForValueTagInDiv(IHTMLElement element) {
            ParamMissedException.CheckParam(element, "element");

            foreach (var item in (IHTMLElementCollection)element.children) {
                if (item is IHTMLElement) {
                    if (item is IHTMLTable || item is IHTMLHeaderElement) {
                        return item as IHTMLElement;
                    }
                    else {
                        IHTMLElement e = LookForValueTagInDiv(item as IHTMLElement);
                        if (e != null) {
                            return e;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The element at index must be a heading; it becomes a new node row. The first table after
        /// it is the node's attribute table and must contain "тип". The matching loader then
        /// consumes the node's body, and deeper headings that follow become child nodes. The return
        /// value is the index of the first element at the same or a higher heading level, or
        /// elements.Length at the end.
        /// </summary>
        private int ParseDocumentNode(NorlavexScormData.NodeRow ParentNode, int index, IHTMLElement[] elements, NorlavexScormData storage, HTMLDocument doc, string inFileName, ITrainingProduct TrainingProduct, string OutPutPath) {
            ParamMissedException.CheckParam(elements, "ParseDocumentNode", "elements");
            var element = elements[index];
            try {
                if (element == null) {
                    throw new TracedException(rsErrors.ElementNotFound, index);
                }
                if (!(element is IHTMLHeaderElement)) {
                    throw new TracedException(rsErrors.ElementHasToBeHeader, element.innerText);
                }


                //Определяем текущий уровень заголовка.
                int headerLevel = GetNodeLevel(element);
                index++;

                //Определяем текущий тип новости. Если тип не определен, то определяем его по умолчанию, как неопределенный.
                //В таблице может быть только один абзац типа.
                NorlavexScormData.NodeRow node = storage.Node.NewNodeRow();
                node.NodeID = Guid.NewGuid().ToString();
                // "&" is replaced first so that the entities added by the later replacements are
                // not escaped a second time.
                node.Caption = element.innerText.Replace("&", "&amp;").Replace("\"", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;");


                // The new row is not yet added to the table, so it is not counted among the
                // parent's rows. A parent that already has two child nodes therefore gives this
                // node OrderNumber 3. Root nodes get no OrderNumber.
                if (ParentNode != null) {
                    node.NodeRowParent = ParentNode;
                    node.OrderNumber = ParentNode.GetNodeRows().Length + 1;
                }
                // Every element before the first table is passed over, headings included. The
                // first table found ends this scan.
                while (index < elements.Length) {
                    var nextElement = elements[index];
                    if (nextElement == null) {
                        throw new TracedException(rsErrors.ElementNotFound, index);
                    }
                    string processMsg = "Разбор фрагмента";
                    if (nextElement.innerText != null) {
                        processMsg += ":" + nextElement.innerText + "...";
                    }
                    try {
                        if (_onProcess != null) {
                            _onProcess(this, new TProcessMessageArgs(processMsg, index, elements.Length, null, EEventType.Status));
                        }
                        if (nextElement is IHTMLTable) {
                            FillDataRowFormTable(node, (IHTMLTable)nextElement);

                            //Сюда же забрасываем Objective.
                            //И ссылку на потомка objective.
                            Dictionary<string, string> fields =
                                ParseTable((IHTMLTable)nextElement);

                            if (!fields.ContainsKey("тип")) {
                                throw new TracedException(rsErrors.AttributeHaveToBeDefined, node.Caption, "тип");
                            }
                            // The type name is lowercased and looked up in NodeType, with single
                            // quotes doubled for the Select filter. An unknown name creates a new
                            // type row with a fresh GUID, so later nodes with the same type name
                            // reuse it.
                            var typeName = fields["тип"].ToLower();
                            var typeId = "";
                            var typeRows = storage.NodeType.Select("TypeName='" + typeName.Replace("'", "''") + "'");
                            if (typeRows.Length > 0) {
                                typeId = ((NorlavexScormData.NodeTypeRow)typeRows[0]).NodeTypeID.ToString();
                            }
                            else {
                                //Запоминаем подразумевамый тип, в таблицу типов
                                NorlavexScormData.NodeTypeRow newType = storage.NodeType.NewNodeTypeRow();
                                newType.NodeTypeID = Guid.NewGuid().ToString();
                                newType.TypeName = typeName;

                                storage.NodeType.AddNodeTypeRow(newType);

                                typeId = newType.NodeTypeID.ToString();
                            }

                            node.NodeTypeID = typeId.ToString();
                            // The node is added to storage only once its attribute table is found.
                            // If no table follows, the NodeTypeRow check below raises
                            // AttributeHaveToBeDefined.
                            storage.Node.AddNodeRow(node);

                            //Ищем Objective
                            if (fields.ContainsKey("идентификатор цели")) {
                                var val = fields["идентификатор цели"];

                                //Проверка существанания Objective.
                                DataRow[] rows =
                                    storage.Objective.Select(
                                        "ObjectiveName='" + val.Replace("'", "''") + "'");
                                if (rows.Length > 0) {
                                    throw new TracedException(rsErrors.ObjectiveNameExists, val);
                                }
                                NorlavexScormData.ObjectiveRow objective =
                                    storage.Objective.NewObjectiveRow();
                                objective.ObjectiveID = System.Guid.NewGuid().ToString();
                                objective.ObjectiveName = val;
                                objective.NodeRow = node;
                                storage.Objective.AddObjectiveRow(objective);
                            }

                            //Связка необходимых NeededObjective
                            //требуемая цель
                            if (fields.ContainsKey("необходимая цель")) {
                                string val = fields["необходимая цель"];

                                //Разбиваем строку вида 'LinK1, Link2' на элементы link1 и Link2
                                foreach (string element1 in val.Split(',')) {
                                    string link = element1.Trim();
                                    if (link == "") continue;

                                    DataRow[] rows =
                                        storage.Objective.Select(
                                            "ObjectiveName='" + link.Replace("'", "''") + "'");
                                    if (rows.Length == 0) {
                                        throw new TracedException(
                                            rsErrors.ObjectiveNameDoesNotExists, link);
                                    }
                                    storage.NodeNeededObjective.AddNodeNeededObjectiveRow(node, (NorlavexScormData.ObjectiveRow)rows[0]);
                                }
                            }

                            // Only the first table after the heading is read as the attribute
                            // table. index still points at that table when the loader receives it.
                            break;
                        }
                        else {
                            index++;
                        }
                    }
                    catch (Exception e) {
                        throw new TracedException("При разборе элемента '{0}' произошла ошибка.", processMsg, e);
                    }
                }
                if (node.NodeTypeRow == null) {
                    throw new TracedException(rsErrors.AttributeHaveToBeDefined, node.Caption, "тип");
                }
                // The loader is chosen by the node's type name. Its return value is where the scan
                // for child headings resumes.
                INodeLoader loader = NodeLoadersManager.GetNodeLoader(node.NodeTypeRow.TypeName);
                index = loader.LoadNode(node, index, elements, inFileName, TrainingProduct, OutPutPath);

                // Empty headings are skipped. A heading at the same or a shallower level ends this
                // node, a deeper heading is parsed as a child, a table at this level raises
                // NodeFormatError, and any other element is passed over.
                while (index < elements.Length) {
                    IHTMLElement element2 = elements[index];
                    if (element2 == null) {
                        throw new TracedException(rsErrors.ElementNotFound, index);
                    }

                    if (element2 is IHTMLHeaderElement) {
                        if (element2.innerText.Trim() == "") {
                            index++;
                            continue;
                        }

                        if (headerLevel >= GetNodeLevel(element2)) {
                            break;
                        }
                        else {
                            // The child call returns the index of the element that ended it.
                            // Subtracting one cancels the increment below, so that element is
                            // checked next. For example, a return of 15 pointing at an H2 sets
                            // index to 14, the increment brings it back to 15, and the H2 is then
                            // compared with this node's level.
                            index = ParseDocumentNode(node, index, elements, storage, doc, inFileName, TrainingProduct, OutPutPath) - 1;
                        }
                    }
                    if (element2 is IHTMLTable) {
                        throw new TracedException(rsErrors.NodeFormatError, node.Caption, element2.innerText != null ? element2.innerText : "");
                    }
                    index++;
                }

                return index;
            }
            catch (Exception e) {
                throw new TracedException(rsErrors.ParseNodeError, element.innerText, e);
            }
        }

        /// <summary>
        /// nodeName minus its first character is parsed as the level, so "H2" gives 2. A tag name
        /// whose remainder is not a number raises HeaderLevelError.
        /// </summary>
        private int GetNodeLevel(IHTMLElement nodeElement) {
            string headerLevelInString = ((IHTMLDOMNode)nodeElement).nodeName.Substring(1);
            try {
                return Convert.ToInt32(headerLevelInString);
            }
            catch (Exception) {
                throw new TracedException(rsErrors.HeaderLevelError, nodeElement.innerText);
            }
        }

        /// <summary>
        /// Reads a table of key/value rows: the key is the first cell's text, lowercased and
        /// trimmed, and the value is the second cell's raw text, which may be null. Rows with fewer
        /// than two cells or an empty key cell are skipped, and a repeated key keeps the value of
        /// its last row.
        /// </summary>
        private Dictionary<string, string> ParseTable(IHTMLTable Table) {
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (IHTMLTableRow row in Table.rows) {
                if ((row.cells.length >= 2) && ((IHTMLElement)row.cells.item(0, 0)).innerText != null) {
                    string key = ((IHTMLElement)row.cells.item(0, 0)).innerText.ToLower().Trim();
                    string value = ((IHTMLElement)row.cells.item(1, 0)).innerText;
                    if (!result.ContainsKey(key)) {
                        result.Add(key, value);
                    }
                    else {
                        result[key] = value;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Each key is matched case-insensitively against column captions, and the value is stored
        /// in the first matching column. An ArgumentException from a value of the wrong type is
        /// ignored only for the Weight column; for any other column it raises an error naming the
        /// column and value.
        /// </summary>
        private void FillDataRowFormTable(DataRow dataRow, IHTMLTable Table) {
            Dictionary<string, string> fields = ParseTable(Table);
            foreach (KeyValuePair<string, string> fieldPair in fields) {

                foreach (DataColumn column in dataRow.Table.Columns) {
                    try {
                        if (column.Caption.ToLower() == fieldPair.Key.ToLower()) {
                            dataRow[column] = fieldPair.Value;
                            break;
                        }
                    }
                    catch (ArgumentException) {
                        if (column.ColumnName != "Weight") //Проверяем, что получили именно аргументное exception из-за неправильного типа данных.
                        {
                            throw new TracedException("Не удалось положить в столбец '{0}' значение '{1}'.", column.Caption, fieldPair.Value);
                        }
                    }
                }
            }

            // "языки" adds one SupportedLanguages row per comma-separated item, lowercased and
            // trimmed, so "RU, En" gives "ru" and "en".
            if (fields.ContainsKey("языки")) {
                foreach (string item in fields["языки"].ToLower().Split(','))
                    ((Data.NorlavexScormData)dataRow.Table.DataSet).SupportedLanguages.AddSupportedLanguagesRow(item.Trim());
            }
        }

        /// <summary>
        /// Looks through HKEY_CLASSES_ROOT\MIME\Database\Content Type for the first subkey whose
        /// Extension value equals Extention exactly, including the dot as in ".png", and returns
        /// that subkey's name as the content type. When no subkey matches, it returns
        /// "application/octet-stream".
        /// </summary>
        protected string getContentType(string Extention) {
            RegistryKey key = Registry.ClassesRoot;
            key = key.OpenSubKey("MIME");
            key = key.OpenSubKey("Database");
            key = key.OpenSubKey("Content Type");

            foreach (string subKeyName in key.GetSubKeyNames()) {
                RegistryKey subKey = key.OpenSubKey(subKeyName);
                if (subKey.GetValue("Extension") != null && subKey.GetValue("Extension").ToString() == Extention) {
                    return subKeyName;
                }
            }
            return "application/octet-stream";
        }

        /// <summary>
        /// Скопировать картинки документа в каталог images.
        /// </summary>
        /// <param name="Document"></param>
        /// <returns></returns>
        private void ParseImages(HTMLDocument Document, NorlavexScormData storage, string DocumentPath) {
            ParamMissedException.CheckParam(Document, "ParseImages", "Document");
            ParamMissedException.CheckParam(storage, "ParseImages", "storage");

            string curImagesDir = Path.Combine(DocumentPath, "images");

            if (!Directory.Exists(curImagesDir)) {
                Directory.CreateDirectory(curImagesDir);
            }

            foreach (IHTMLImgElement image in Document.images) {
                var curImage = image;
                NorlavexScormData.BlobDataRow blobDataRow = storage.BlobData.NewBlobDataRow();
                // The img href is resolved to a local file path through Uri.LocalPath before the
                // file is copied.
                string path = curImage.href;
                path = new Uri(path).LocalPath;

                string ext = System.IO.Path.GetExtension(path);
                blobDataRow.BlobDataID = Guid.NewGuid().ToString();


                File.Copy(path, System.IO.Path.Combine(curImagesDir, Path.GetFileName(path)), true);
                curImage.src = "images/" + Path.GetFileName(path);
            }

            // The images folder is deleted again when the document had no images, so the output
            // contains no empty folder.
            if (Directory.GetFiles(curImagesDir).Length == 0) {
                Directory.Delete(curImagesDir);
            }
        }
    }
}
