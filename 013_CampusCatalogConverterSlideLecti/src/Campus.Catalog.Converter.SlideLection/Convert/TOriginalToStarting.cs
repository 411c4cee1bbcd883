/*
 * Converts a training product's input folder into an output folder that holds its slide files and
 * its tests as Word documents. Initialize creates a temporary base directory and resolves the XSLT
 * template path. GetData then copies each top-level file from the product's own subfolder in
 * parallel, and picks the test files in the TEST subfolder whose number matches the number inside
 * TPNameNII. Each .uspm or .uspf file is parsed by DeCriptFile into a question and answer DataSet,
 * given a header table, turned into HTML by Transform and saved as a .doc through a shared Word
 * application service; .USST files are copied as they are. Start, progress and finish are reported
 * through three events whose handlers are stored with lock-free add and remove.
 */
namespace Campus.Catalog.Converter.SlideLection
{
    using System;
    using System.Data;
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;
    using System.Xml.Xsl;
    using System.Threading;
    using System.IO;
    using Campus.Catalog.Converter.Common;
    using Campus.Catalog.Converter.Common.Data;
    using Campus.Catalog.Converter.Scorm.Data;
    using Campus.BaseEngine.Interfaces;
    using Campus.BaseEngine.Utils;
    using System.Text.RegularExpressions;

    /// <summary>
    /// класс предназначен для преобразования Начального Мониторинга в формат WORD
    /// </summary>
    public class TOriginalToStarting : AbstractProductConverter, IProcessEvent
    {

        //Путь к временной директории
        private string BaseOutPutPath;
        /// <summary>
        /// Full path of the XSLT template that turns the test DataSet into HTML. Initialize sets it
        /// and every ConvertWord call reads it, so Initialize must run before GetData.
        /// </summary>
        private string xslTempalateFile;

        /// <summary>
        /// Конструктор
        /// </summary>
        public TOriginalToStarting()
        {
        }

        #region Implementation of AbstractProductConverter

        /// <summary>
        /// Инициализация класса
        /// </summary>
        /// <param name="InitializeString">Имя xslt-файла шаблона книги тестов</param>
        public override void Initialize(string InitializeString)
        {
            // Each converter instance gets its own temporary base directory, and GetData creates
            // one subfolder per product under it, named by TPID.
            BaseOutPutPath = CreateTempDir();

            // The initialize string is taken relative to the application base path. If it is
            // already absolute, Path.Combine returns it unchanged.
            xslTempalateFile = Path.Combine(Controller.ApplicationBasePath, InitializeString);
        }

        /// <summary>
        /// Конвертация
        /// </summary>
        /// <param name="TrainingProduct">конвертируемый учебный продукт</param>
        /// <param name="InData">директория содержащая originalproduct</param>
        /// <param name="PipeLineArguments"></param>
        /// <returns></returns>
        public override object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            // Counter for the ProcessMessage calls: two fixed steps (copying and searching) plus
            // one step per converted test file, reported against a maximum of 4.
            int progress = 0, maxProgress = 4;
            try
            {
                ParamMissedException.CheckParam(TrainingProduct, "GetData", "TrainingProduct");
                // Start is raised inside the try, so the finally block pairs it with FinishEvent
                // whether the conversion succeeds or throws.
                StartEvent();

				//Если есть параметры пайплайна необходимо зарегистрировать TemplateVersion
				if (PipeLineArguments != null)
				{
					// An existing TemplateVersion entry is overwritten, so the pipeline sees 2.1
					// after this converter runs. A null argument dictionary is skipped.
					if (PipeLineArguments.ContainsKey("TemplateVersion"))
						PipeLineArguments["TemplateVersion"] = "2.1";
					else
						PipeLineArguments.Add("TemplateVersion", "2.1");
				}

                //проверяем есть ли в movementInputPath директория содержащая TPNameNII
                string movementinputinnerdirectory = Path.Combine((string)InData, TrainingProduct.TPNameNII.ToString());
                // InData must be a string path to the input directory. Its TEST subfolder holds
                // the test files, and the subfolder named after TPNameNII holds the slide files.
                string TestInputPath = Path.Combine((string)InData, "TEST");
                if (!Directory.Exists(TestInputPath))
                    throw new TracedException(rsErrors.DirectoryNotFound, TestInputPath);
                // Output goes to BaseOutPutPath\<TPID>. CreateDirectory does nothing if the folder
                // already exists, and files with the same name are overwritten by the copies
                // below.
                string originalProductOutPutPath = Path.Combine(BaseOutPutPath, TrainingProduct.TPID.ToString());
                Directory.CreateDirectory(originalProductOutPutPath);


                if (!Directory.Exists(movementinputinnerdirectory)) throw new TracedException(rsErrors.DirectoryNotFound, movementinputinnerdirectory);

                if (!Directory.Exists(TestInputPath)) throw new TracedException(rsErrors.DirectoryNotFound, TestInputPath);

                if (!Directory.Exists(originalProductOutPutPath)) throw new TracedException(rsErrors.DirectoryNotFound, originalProductOutPutPath);


                //копируем файлы слайдов в директорию BaseOutPutPath
                DirectoryInfo dif = new DirectoryInfo(movementinputinnerdirectory);
                // Only the top-level files of the slide folder are copied; subdirectories are not
                // visited.
                FileInfo[] files = dif.GetFiles();
                ProcessMessage("Копирование файлов", progress++, maxProgress, EEventType.MesgEvent);


                // All the queued copy callbacks share FilesCount. Each callback increments it
                // under a lock on this instance in its finally block, so the count reaches the
                // file total even when a copy fails, and copyException keeps the error from a
                // failed copy.
                int FilesCount = 0, AllFilesCount = files.Length;
                Exception copyException = null;
                // Each file is queued on the thread pool with a source/target pair as its state.
                // The target keeps the file name, and File.Copy is told to overwrite.
                foreach (FileInfo fi in files)
                    ThreadPool.QueueUserWorkItem(new WaitCallback((State) =>
                    {
                        try
                        {
                            // The progress position here is the number of copies finished when
                            // this callback starts, not this file's index.
                            ProcessMessage("Копирование файла '" + ((KeyValuePair<string, string>)State).Key + "'", FilesCount, AllFilesCount, EEventType.MesgEvent);

                            KeyValuePair<string, string> pair = (KeyValuePair<string, string>)State;
                            File.Copy(pair.Key, pair.Value, true);
                        }
                        catch (Exception ex)
                        {
                            copyException = ex;
                        }
                        finally
                        {
                            lock (this)
                            {
                                FilesCount++;
                            }
                        }
                    }), new KeyValuePair<string, string>(Path.Combine(movementinputinnerdirectory, fi.Name), Path.Combine(originalProductOutPutPath, fi.Name)));

                // The caller polls until every callback has finished. With an empty slide folder
                // the count is already zero, so the loop does not run.
                while (FilesCount < files.Length)
                    Thread.Sleep(1);
                // A copy error is rethrown only after all copies have completed, and the outer
                // catch then wraps it.
                if (copyException != null)
                    throw copyException;


                //конвертируем тест к новому формату
                DirectoryInfo di = new DirectoryInfo(TestInputPath);

                ProcessMessage("Поиск тестов", progress++, maxProgress, EEventType.MesgEvent);


                string strpat = @"([0123456789]+)";
                // The first run of digits in TPNameNII is taken as the product number, so a name
                // such as Lec12b gives 12. If the name has no digits the group is empty, TryParse
                // fails and the conversion stops.
                string nn = Regex.Match(TrainingProduct.TPNameNII, strpat).Groups[1].Value;
                int num = -1;
                if( !Int32.TryParse(nn, out num))
                    throw new TracedException("Из имени '{0}' не удалось выделить числовую составляющую.", nn);
                // The wildcard only narrows the search. With number 12 it also returns files such
                // as t112.uspm, which the exact comparison below discards.
                FileInfo[] FileList = di.GetFiles("*" + num.ToString() + "*");
                foreach (FileInfo fi in FileList)
                {
                    string strpat1 = @"[^0123456789]*([0123456789]+)[^0123456789]+";
                    // strpat1 takes the first digit run that is followed by at least one
                    // non-digit. For t12.uspm it yields 12. For t112.uspm it yields 112, which is
                    // not equal to 12, so the file is skipped. A name with no such run is skipped
                    // as well.
                    string cn = Regex.Match(fi.Name, strpat1).Groups[1].Value;
                    int cnum = -1;
                    if( !Int32.TryParse(cn, out cnum))
                        continue;
                    if (cnum != num) continue;

                    // Extensions are compared case-insensitively. .uspm and .uspf tests become
                    // Word documents with two different fixed output names, and files with any
                    // extension other than these three are ignored.
                    if (fi.Extension.Equals(".uspm", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ProcessMessage("Конвертация в формат word файла '" + fi.Name + "'", progress++, maxProgress, EEventType.MesgEvent);
                        ConvertWord(TestInputPath, originalProductOutPutPath, fi.Name, "промежуточные вопросы", TrainingProduct);
                    }

                    if (fi.Extension.Equals(".uspf", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ProcessMessage("Конвертация в формат word файла '" + fi.Name + "'", progress++, maxProgress, EEventType.MesgEvent);
                        ConvertWord(TestInputPath, originalProductOutPutPath, fi.Name, "итоговые вопросы", TrainingProduct);
                    }

                    if (fi.Extension.Equals(".USST", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // .USST files are not parsed; they are copied into the output folder
                        // unchanged, overwriting any file with the same name.
                        File.Copy(Path.Combine(TestInputPath, fi.Name), Path.Combine(originalProductOutPutPath, fi.Name), true);
                    }
                }

                // When a cleaner service is registered, the output folder is handed to it.
                if (Controller.Services.ContainsService(typeof(IFilesCleaner)))
                {
                    Controller.Services.GetService<IFilesCleaner>().AddPath(originalProductOutPutPath);
                }

                // The result is the output directory path, returned as object.
                return originalProductOutPutPath;

            }
            catch (Exception e)
            {
                // Any failure, including the rethrown copy error and errors from ConvertWord, is
                // wrapped together with the product's TPCode.
                throw new TracedException(rsErrors.OriginalToStartingConvertError, TrainingProduct.TPCode, e);
            }
            finally
            {
                FinishEvent();
            }
        }

        /// <summary>
        /// Чтение файлов в бинарном формате
        /// </summary>
        /// <param name="InputPath"></param>
        /// <returns></returns>
        private DataSet DeCriptFile(string InputPath)
        {
            // Reads a test file into a NorlavexManyFromMany DataSet with one Question row per
            // question and one Answer row per answer, linked by NodeID. A missing file is reported
            // before parsing starts.
            if (!File.Exists(InputPath)) throw new TracedException(rsErrors.FileNotFound, InputPath);

            NorlavexManyFromMany dsResult = new NorlavexManyFromMany();

            try
            {
                //Получаем данные из файла
                byte[] fileBytes;
                fileBytes = File.ReadAllBytes(InputPath);
                //прибавляем 2 к каждому байту
                for (int t = 0; t < fileBytes.Length; t++)
                {
                    // Each byte is raised by 2 before the buffer is read as windows-1251 text. In
                    // the default unchecked context the byte arithmetic wraps around, so 255
                    // becomes 1.
                    fileBytes[t] += 2;
                }
                string Str = Encoding.GetEncoding("windows-1251").GetString(fileBytes);

                int StrIndex;
                int QuestionLen = 0;
                int AnswerCount = 0;
                int _AnswerLen = 0;
                string _QuestionText = "";
                string _AnswerText = "";
                byte _isTrue = 0;
                int _Position = 0;
                Guid QuestionGuid = Guid.NewGuid();

                //цикл по списку вопросов
                // с 13 по 15 символ ДлинаВопроса
                //с 16 по 17 символ МножествоОтветов
                //18 символ пропускается
                //далее текст вопроса длиной ДлинаВопроса
                // с конца вопроса выбирается МножествоОтветов ответов
                // для каждого ответа выбирается его длина и признак, правильный он или нет(0)
                for (StrIndex = 12; StrIndex < Str.Length; )
                {

                    // Parsing starts at index 12, so the first 12 characters are skipped. Each
                    // record is 3 digits of question length, 2 digits of answer count, one skipped
                    // character, and then the question text. With 005 and 02 at index 12, the text
                    // spans indexes 18 to 22 and the answers start at 23.
                    if (!Int32.TryParse(Str.Substring(StrIndex, 3), out QuestionLen))
                    {
                        throw new TracedException(rsErrors.WrongFileFormat, InputPath, StrIndex.ToString());
                    }
                    StrIndex = StrIndex + 3;

                    if (!Int32.TryParse(Str.Substring(StrIndex, 2), out AnswerCount))
                    {
                        throw new TracedException(rsErrors.WrongFileFormat, InputPath, StrIndex.ToString());
                    }
                    StrIndex = StrIndex + 2;
                    StrIndex = StrIndex + 1;

                    _QuestionText = Str.Substring(StrIndex, QuestionLen);

                    DataTable dtQuestion = dsResult.Question;
                    DataRow rwQuestion = dtQuestion.NewRow();
                    // A fresh GUID for each question becomes its NodeID and is written into each
                    // of its answers, which ties the answers to their question.
                    QuestionGuid = Guid.NewGuid();
                    rwQuestion["NodeID"] = QuestionGuid;
                    rwQuestion["QuestionText"] = _QuestionText;
                    dtQuestion.Rows.Add(rwQuestion);
                    StrIndex = StrIndex + QuestionLen;

                    for (int i = 0; i < AnswerCount; i++)
                    {
                        // Each answer is 3 digits of length, a one-character flag that must parse
                        // as a byte and is stored as IsRight, and then the text. Position numbers
                        // the answers from 1 in file order. With 004 and 1 at index 23, the text
                        // spans 27 to 30 and the next field starts at 31.
                        if (!Int32.TryParse(Str.Substring(StrIndex, 3), out _AnswerLen))
                        {
                            throw new TracedException(rsErrors.WrongFileFormat, InputPath, StrIndex.ToString());
                        }
                        StrIndex = StrIndex + 3;

                        if (!Byte.TryParse(Str.Substring(StrIndex, 1), out _isTrue))
                        {
                            throw new TracedException(rsErrors.WrongFileFormat, InputPath, StrIndex.ToString());
                        }
                        StrIndex = StrIndex + 1;

                        _AnswerText = Str.Substring(StrIndex, _AnswerLen);

                        _Position = i + 1;

                        DataTable dtAnswer = dsResult.Answer;
                        DataRow rwAnswer = dtAnswer.NewRow();
                        rwAnswer["AnswerID"] = Guid.NewGuid();
                        rwAnswer["AnswerText"] = _AnswerText;
                        rwAnswer["IsRight"] = _isTrue;
                        rwAnswer["Position"] = _Position;
                        rwAnswer["NodeID"] = QuestionGuid;
                        dtAnswer.Rows.Add(rwAnswer);

                        StrIndex = StrIndex + _AnswerLen;
                    }
                }

                ((DataSet)dsResult).AcceptChanges();

                // AcceptChanges marks all the added rows as unchanged before the DataSet is
                // returned.
                return dsResult;
            }
            catch (Exception e)
            {
                // Any parse failure, including Substring running past the end of the text when a
                // record is cut short, is wrapped as FileParsingError naming the file.
                throw new TracedException(rsErrors.FileParsingError, InputPath, e);
            }
        }

        /// <summary>
        /// Turns one test file into a .doc named OutFileName in OutPutPath: it parses the file,
        /// adds a header table, uses XSLT to produce HTML, and then lets Word save the HTML as a
        /// document.
        /// </summary>
        private void ConvertWord(string InputPathTest, string OutPutPath, string InFileName, string OutFileName, ITrainingProduct TrainingProduct)
        {
            try
            {
                DataSet dsTest = DeCriptFile(Path.Combine(InputPathTest, InFileName));
                /*добавляем таблицу с названием и кодом дисциплины в учебный план L-курса*/
                DataTable tblTestHeader = new DataTable("TestHeader");
                // TestHeader holds a single row: the discipline name and code from the
                // IDiscipThemeCoordinator service, the TPCode, and a comment made of the
                // conversion time plus the output name. The table becomes part of the XML passed
                // to the template.
                tblTestHeader.Columns.Add("DiscipName", Type.GetType("System.String"));
                tblTestHeader.Columns.Add("DiscipCode", Type.GetType("System.String"));
                tblTestHeader.Columns.Add("TPCode", Type.GetType("System.String"));
                tblTestHeader.Columns.Add("Comments", Type.GetType("System.String"));
                String sDiscipName = Controller.Services.GetService<IDiscipThemeCoordinator>().GetCurDiscipName(TrainingProduct);
                String sDesciplCode = Controller.Services.GetService<IDiscipThemeCoordinator>().GetCurDiscipCode(TrainingProduct);
                String sTpCode = TrainingProduct.TPCode;
                String sComments = "Дата конвертации: " + DateTime.Now.ToString() + ";" + OutFileName;
                tblTestHeader.Rows.Add(sDiscipName, sDesciplCode, sTpCode, sComments);
                dsTest.Tables.Add(tblTestHeader);

                // GetXml writes the DataSet as XML without a schema, and the text is reloaded as
                // an XmlDocument for the transform.
                string Xml = dsTest.GetXml();
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(Xml);

                // The Word application is created once and registered as a service, so later calls
                // reuse the same instance.
                if (!Controller.Services.ContainsService(typeof(TWordApplication)))
                    Controller.Services.RegisterService(typeof(TWordApplication), new TWordApplication());
                TWordApplication wordApp = Controller.Services.GetService<TWordApplication>();

                wordApp.CheckCurrentThread();

                XmlDocument tempHtmlXml = Transform(xslTempalateFile, doc);

                // The intermediate HTML is written to its own temporary directory, opened in Word
                // and saved under the output name with a .doc extension. The HTML file is deleted
                // once the document is closed.
                string TempHtmlDir = CreateTempDir();
                string TempHtmlFile = Path.Combine(TempHtmlDir, "product.html");
                string wordFile = Path.Combine(OutPutPath, OutFileName + ".doc");

                //сохраняем в папку вывода
                tempHtmlXml.Save(TempHtmlFile);
                TWordDoсument tempdoc = wordApp.OpenDocument(TempHtmlFile);
                tempdoc.SaveAs(wordFile);
                tempdoc.Close(false);

                File.Delete(TempHtmlFile);
            }
            catch (Exception e)
            {
                // Errors from any step are wrapped as ConvertToNewTemplateError with the inner
                // exception kept. GetData then wraps the result again with the TPCode.
                throw new TracedException(rsErrors.ConvertToNewTemplateError, e);
            }
        }

        /// <summary>
        /// Loads the XSLT from disk on every call and returns the transform result parsed again as
        /// a new XmlDocument.
        /// </summary>
        private XmlDocument Transform(string xslFileName, XmlDocument doc)
        {
            XslCompiledTransform xslt = new XslCompiledTransform();
            xslt.Load(xslFileName);

            StringReader sr = new StringReader(doc.OuterXml);
            XmlTextReader xr = new XmlTextReader(sr);
            // Namespace processing is turned off on the input reader, so prefixed names reach the
            // stylesheet as plain names.
            xr.Namespaces = false;

            StringWriter sw = new StringWriter();
            XmlTextWriter xw = new XmlTextWriter(sw);

            // The output is written to a string and then parsed again, so the stylesheet must
            // produce well-formed XML for Load to succeed.
            xslt.Transform(xr, xw);
            XmlDocument tempDoc = new XmlDocument();
            sr = new StringReader(sw.ToString());
            xr = new XmlTextReader(sr);
            tempDoc.Load(xr);
            return tempDoc;
        }


        /// <summary>
        /// Генерация сообщений для внешних подписчиков
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="CurrentPosition"></param>
        /// <param name="MaximumPosition"></param>
        /// <param name="EventType"></param>
        protected void ProcessMessage(string Message, int CurrentPosition, int MaximumPosition, EEventType EventType)
        {
            // Progress reaches subscribers only when at least one onProcess handler is attached;
            // otherwise the message is dropped.
            if (_onProcess != null)
                _onProcess(this, new TProcessMessageArgs(Message, CurrentPosition, MaximumPosition, null, EventType));
        }

        #endregion


        #region Events

        #region onStart implementation

        /// <summary>
        /// Backing delegate for onStart; the accessors below update it without locks.
        /// </summary>
        private EventHandler _onStart;

        /// <summary>
        /// Событие возникающее при старте процесса
        /// </summary>
        public event EventHandler onStart
        {
            // Each accessor reads the current delegate, builds the combined one, and swaps it in
            // with CompareExchange only if the field still holds the value that was read. If
            // another thread changed the field in the meantime, the loop retries with the new
            // value, so no subscription is lost.
            add
            {
                EventHandler handler2;
                EventHandler onStart = this._onStart;
                do
                {
                    handler2 = onStart;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    onStart = Interlocked.CompareExchange<EventHandler>(ref this._onStart, handler3, handler2);
                }
                while (onStart != handler2);
            }
            // Uses the same compare-and-retry loop as add. Delegate.Remove returns the original
            // delegate if the handler was never added, so the field stays unchanged.
            remove
            {
                EventHandler handler2;
                EventHandler onStart = this._onStart;
                do
                {
                    handler2 = onStart;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    onStart = Interlocked.CompareExchange<EventHandler>(ref this._onStart, handler3, handler2);
                }
                while (onStart != handler2);
            }
        }

        /// <summary>
        /// Вызыватель события возникающего при старте процесса
        /// </summary>
        private void StartEvent()
        {
            // Raised with null event args at the start of GetData.
            if (_onStart != null)
                _onStart(this, null);
        }

        #endregion

        #region onFinish implementation

        /// <summary>
        /// Backing delegate for onFinish, updated with the same lock-free pattern as onStart.
        /// </summary>
        private EventHandler _onFinish;

        /// <summary>
        /// Событие возникающее при завершении процесса
        /// </summary>
        public event EventHandler onFinish
        {
            add
            {
                EventHandler handler2;
                EventHandler onFinish = this._onFinish;
                do
                {
                    handler2 = onFinish;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    onFinish = Interlocked.CompareExchange<EventHandler>(ref this._onFinish, handler3, handler2);
                }
                while (onFinish != handler2);
            }
            remove
            {
                EventHandler handler2;
                EventHandler onFinish = this._onFinish;
                do
                {
                    handler2 = onFinish;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    onFinish = Interlocked.CompareExchange<EventHandler>(ref this._onFinish, handler3, handler2);
                }
                while (onFinish != handler2);
            }
        }

        /// <summary>
        /// Вызыватель события возникающего при завершении процесса
        /// </summary>
        private void FinishEvent()
        {
            // Raised from the finally block of GetData, so subscribers learn of the end after
            // success and after failure alike.
            if (_onFinish != null)
                _onFinish(this, null);
        }

        #endregion

        #region onProcess implementation

        /// <summary>
        /// Backing delegate for onProcess, which carries the message, position and maximum to
        /// subscribers.
        /// </summary>
        private EventHandler<TProcessMessageArgs> _onProcess;

        /// <summary>
        /// Событие процесса
        /// </summary>
        public event EventHandler<TProcessMessageArgs> onProcess
        {
            // Uses the same compare-and-swap retry as the onStart accessors.
            add
            {
                EventHandler<TProcessMessageArgs> handler2;
                EventHandler<TProcessMessageArgs> onProcess = this._onProcess;
                do
                {
                    handler2 = onProcess;
                    EventHandler<TProcessMessageArgs> handler3 = (EventHandler<TProcessMessageArgs>)Delegate.Combine(handler2, value);
                    onProcess = Interlocked.CompareExchange<EventHandler<TProcessMessageArgs>>(ref this._onProcess, handler3, handler2);
                }
                while (onProcess != handler2);
            }
            remove
            {
                EventHandler<TProcessMessageArgs> handler2;
                EventHandler<TProcessMessageArgs> onProcess = this._onProcess;
                do
                {
                    handler2 = onProcess;
                    EventHandler<TProcessMessageArgs> handler3 = (EventHandler<TProcessMessageArgs>)Delegate.Remove(handler2, value);
                    onProcess = Interlocked.CompareExchange<EventHandler<TProcessMessageArgs>>(ref this._onProcess, handler3, handler2);
                }
                while (onProcess != handler2);
            }
        }

        #endregion

        #endregion

    }
}
