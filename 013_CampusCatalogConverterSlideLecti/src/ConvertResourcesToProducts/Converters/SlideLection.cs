/*
 * Converts a directory of slide-lecture source files into a product directory and supports two
 * related pipeline steps. TSlideLectionConverter does the conversion. It reads the slide timeline
 * from USSF/USST files and question nodes from up to two Word documents, which it converts through
 * TScormDocConverter. It merges everything into one NorlavexScormData set, writes that set as
 * dsStorage.xml, re-encodes JPEG images on pool threads and copies the rest. TSlideXmlOnlySaver
 * zips only that dsStorage.xml into a fixed result folder. TSlideSourcePreviewCommand merges
 * several source .doc files into one document through a shared Word application service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.IO;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Interfaces;
using Campus.Catalog.Converter.Common;
using Campus.Catalog.Converter.Common.Data;
using Campus.Catalog.Converter.Scorm;
using System.Drawing.Imaging;
using System.Data.OleDb;
using System.Threading;
using Campus.Catalog.Converter.Scorm.Data;

namespace Campus.Catalog.Converter.SlideLection
{
    /// <summary>
    /// Converter that assembles the slide-lecture output directory; Initialize must run before
    /// GetData, because GetData builds its output path from the temp root that Initialize creates.
    /// </summary>
    public class TSlideLectionConverter : AbstractProductConverter, IProcessEvent
    {
        /// <summary>
        /// Temporary root created in Initialize; each GetData call writes under a subfolder named
        /// after the product's TPID.
        /// </summary>
        private string BaseOutPutPath;
        private int ImagesCount = 0;
        /// <summary>
        /// Codec cached by GetEncoder on the first successful lookup and then reused for every
        /// later image, including lookups made from pool threads.
        /// </summary>
        private ImageCodecInfo _imageCodecInfo;

        public TSlideLectionConverter()
        {
        }

        /// <summary>
        /// InitializeString is ignored; the only setup is creating the temporary output root.
        /// </summary>
        public override void Initialize(string InitializeString)
        {
            BaseOutPutPath = CreateTempDir();
        }

        /// <summary>
        /// InData must be the source directory path as a string; the result is the output directory
        /// path. Any failure is rethrown wrapped with the product's TPCode, and onFinish is raised
        /// in the finally block whether the conversion succeeds or fails.
        /// </summary>
        public override object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<String, Object> PipeLineArguments)
        {
            string SourcePath = "";
            int CurrentPosition = 0;
            // Progress is reported as CurrentPosition out of 4; at most three steps advance
            // CurrentPosition.
            int MaximumPosition = 4;
            try
            {
                #region Проверка входных параметров

                ParamMissedException.CheckParam(TrainingProduct, "GetData", "TrainingProduct");

                StartEvent();

                // Later pipeline stages read TemplateVersion, so it is forced to "2.1" whether or
                // not it was already present; a null argument dictionary is skipped.
                if (PipeLineArguments != null)
                {
                    if (PipeLineArguments.ContainsKey("TemplateVersion"))
                        PipeLineArguments["TemplateVersion"] = "2.1";
                    else
                        PipeLineArguments.Add("TemplateVersion", "2.1");
                }   
                #endregion

                // A non-string InData throws InvalidCastException here, which the outer catch
                // wraps like any other failure.
                SourcePath = (string)InData;

                //Создадим папку в которую будет записываться итоговый материал
                String OutPutPath = Path.Combine(BaseOutPutPath, TrainingProduct.TPID.ToString());
                // CreateDirectory does nothing if the folder already exists, so files left from an
                // earlier run with the same TPID stay in place.
                Directory.CreateDirectory(OutPutPath);

                // The output folder is registered with the files cleaner only when that service is
                // available; the same registration is repeated before returning.
                if (Controller.Services.ContainsService(typeof(IFilesCleaner)))
                    Controller.Services.GetService<IFilesCleaner>().AddPath(OutPutPath);

                if (!Directory.Exists(SourcePath))
                    throw new TracedException(rsErrors.DirectoryNotFound, SourcePath);
                //Выдача ошибки, если нет необходимых файлов
                if (!Directory.Exists(OutPutPath))
                    throw new TracedException(rsErrors.DirectoryNotFound, OutPutPath);

                //Составление xdoc файла и сложение данных их файлов USSF и USST
                String InputPathUSSF = "", InputPathUSST = "";

                // The pattern matches any extension beginning with USSF. Only the first match is
                // used, and Directory.GetFiles does not guarantee the order of its results.
                String[] UssfFiles = Directory.GetFiles(SourcePath, "*.USSF*");
                if (UssfFiles.Length == 0)
                    throw new TracedException(rsErrors.FileNotFound, TrainingProduct.TPNameNII.ToString() + ".USSF");
                InputPathUSSF = UssfFiles[0];

                // ConvertedFiles gathers the source names this converter handles itself; according
                // to the comment on the final copy step, only files that were not converted are
                // copied there.
                ConvertedFiles.Add(Path.GetFileName(InputPathUSSF));
                
                String[] UsstFiles = Directory.GetFiles(SourcePath, "*.USST*");
                // The USST file is optional; when it is absent, InputPathUSST stays empty and
                // CombineFiles adds no question rows.
                if (UsstFiles.Length > 0)
                    InputPathUSST = UsstFiles[0];

                ConvertedFiles.Add(Path.GetFileName(InputPathUSST));

                // The combined table has Slide, QuestionNumber and Time columns, one row per USSF
                // slide line and one per USST question entry.
                DataTable SlideLectionDataTable = CombineFiles(InputPathUSSF, InputPathUSST);

                //Создаем объект конвертора doc->Scorm
                TScormDocConverter DocConverter = new TScormDocConverter();
                // Progress from the nested doc converter is re-raised through this converter's own
                // onProcess, with this converter as the sender.
                DocConverter.onProcess += new EventHandler<TProcessMessageArgs>(sdc_onProcess);
                DocConverter.Controller = this.Controller;

                //Конвертируем вопросы
                string MiddleQuestUri = Path.Combine((string)InData, "итоговые вопросы.doc");
                string FinalQuestUri = Path.Combine((string)InData, "промежуточные вопросы.doc");

                // dsStorage accumulates every node, slide and product row, and is later written
                // out as dsStorage.xml.
                NorlavexScormData dsStorage = new NorlavexScormData();
                // If this question document exists, it is converted to a folder containing
                // dsStorage.xml, and that XML seeds dsStorage; otherwise dsStorage starts empty.
                if (File.Exists(FinalQuestUri))
                {

                    ProcessMessage("Преобразование промежуточных вопросов", CurrentPosition++, MaximumPosition);

                    ConvertedFiles.Add("промежуточные вопросы.doc");

                    string UnzipedFinalQuestPath = (string)DocConverter.GetData(TrainingProduct, FinalQuestUri, null);
                    if (Controller.Services.ContainsService(typeof(IFilesCleaner)))
                        Controller.Services.GetService<IFilesCleaner>().AddPath(UnzipedFinalQuestPath);

                    string FinalQuestXmlUri = Path.Combine(UnzipedFinalQuestPath, "dsStorage.xml");

                    if (!File.Exists(FinalQuestXmlUri))
                        throw new TracedException(rsErrors.ConvertedxmlFileNotFound, "промежуточных вопросов", FinalQuestXmlUri);

                    dsStorage.ReadXml(FinalQuestXmlUri, XmlReadMode.InferSchema);
                }

                // Snapshot of the question nodes taken before slides are added. USST
                // QuestionNumber values are 1-based indexes into it, so question 3 maps to
                // FinalQuestdrs[2].
                DataRow[] FinalQuestdrs = new DataRow[dsStorage.Node.Rows.Count];
                for (int i = 0; i < dsStorage.Node.Rows.Count; i++)
                    FinalQuestdrs[i] = dsStorage.Node.Rows[i];

                //Добавляем шаблон для слайдов
                NorlavexScormData.NodeTypeRow GroupNodeType = dsStorage.NodeType.FindOrAddNew("группа");
                // FindOrAddNew reuses a node type with this name if the loaded XML already has
                // one, so repeated names do not create duplicate types.
                NorlavexScormData.NodeTypeRow SlideNodeType = dsStorage.NodeType.FindOrAddNew("слайд");
                NorlavexScormData.NodeTypeRow QuestionNodeType = dsStorage.NodeType.FindOrAddNew("1");

                //Подключаем тип данных, описывающий слайды
                DataSet SlidesNorlavex = new DataSet();
                // The schema file under the application's Data folder defines the Slide table.
                // Merging it into dsStorage is what makes dsStorage.Tables["Slide"] available for
                // the slide rows added below.
                SlidesNorlavex.ReadXmlSchema(Path.Combine(Controller.ApplicationBasePath, "Data", "NorlavexSlide.xsd"));

                dsStorage.Merge(SlidesNorlavex);

                //Создаем корневой элемент для слайдов 
                NorlavexScormData.NodeRow SlidesRoot = dsStorage.Node.AddNodeRow(Guid.NewGuid().ToString(), GroupNodeType, null, 0, "Слайды", 0, 0, 0);
                SlidesRoot.OrderNumber = 0;

                //Назначаем вопросам итоговой аттестации корневой элемент
                foreach (DataRow dr in FinalQuestdrs)
                {
                    ((NorlavexScormData.NodeRow)dr).ParentNodeID = SlidesRoot.NodeID;
                }

                //Добавляем слайды
                int NodeNumber = 1;
                // NodeNumber counts every timeline row, slides and questions alike, and becomes
                // each node's order; SlideNumber counts slides only and is used in their titles.
                // For example, rows at times 0 (slide), 5 (question 2) and 10 (slide) give Slide 1
                // order 1, question 2 order 2 and Slide 2 order 3.
                int SlideNumber = 1;
                // An empty filter with sort "Time" returns all rows in ascending time order, so
                // slides and questions interleave by when they occur.
                DataRow[] SlideLectionDataRowArray = SlideLectionDataTable.Select("", "Time");
                foreach (DataRow dr in SlideLectionDataRowArray)
                {

                    // A row with a slide file name comes from USSF; a DBNull slide marks a USST
                    // question entry.
                    if (dr["Slide"] != DBNull.Value)
                    {
                        // The slide node is added before its file is checked; a missing file still
                        // aborts the whole conversion through the outer catch.
                        NorlavexScormData.NodeRow nr = dsStorage.Node.AddNodeRow(Guid.NewGuid().ToString(), SlideNodeType, SlidesRoot, 0, "Слайд " + (SlideNumber++).ToString(), 0, 0, NodeNumber);
                        if (!File.Exists(Path.Combine(SourcePath, (String)dr["Slide"])))
                            throw new TracedException(rsErrors.FileNotFound, (String)dr["Slide"]);

                        // The Slide row links the node's id, parsed back into a Guid, to the file
                        // name and the time value.
                        dsStorage.Tables["Slide"].Rows.Add(new Object[] { new Guid(nr.NodeID), (String)dr["Slide"], (int)dr["Time"] });
                    }
                    else
                    {
                        // Only the upper bound is checked here; a QuestionNumber of 0 or less
                        // reaches the array index and raises IndexOutOfRangeException, which the
                        // outer catch wraps.
                        if ((int)dr["QuestionNumber"] > FinalQuestdrs.Length)
                            throw new TracedException(rsErrors.QuestionIndexOutOfRange, (int)dr["QuestionNumber"], FinalQuestdrs.Length);
                        ((NorlavexScormData.NodeRow)FinalQuestdrs[(int)dr["QuestionNumber"] - 1]).OrderNumber = NodeNumber;
                    }
                    // Incremented for both branches, so questions take up positions in the same
                    // ordering as slides.
                    NodeNumber++;
                }

                // The second question document is read into the same dsStorage, so its rows are
                // added alongside the slides and the earlier questions.
                if (File.Exists(MiddleQuestUri))
                {
                    ConvertedFiles.Add("итоговые вопросы.doc");
                    ProcessMessage("Преобразование итоговых вопросов", CurrentPosition++, MaximumPosition);

                    string UnzipedMiddleQuestPath = (string)DocConverter.GetData(TrainingProduct, MiddleQuestUri, null);
                    string MiddleQuestXmlUri = Path.Combine(UnzipedMiddleQuestPath, "dsStorage.xml");
                    if (!File.Exists(MiddleQuestXmlUri))
                        throw new TracedException(rsErrors.ConvertedxmlFileNotFound, "итоговых вопросов", MiddleQuestXmlUri);

                    dsStorage.ReadXml(MiddleQuestXmlUri, XmlReadMode.InferSchema);

                    // Newly read top-level nodes are selected as those with no parent and a
                    // non-group type. The earlier questions now sit under SlidesRoot, and
                    // SlidesRoot itself is a group, so neither is picked up.
                    DataRow[] CornerNodeChild = dsStorage.Node.Select("ParentNodeID is null AND NodeTypeID<> '" + GroupNodeType.NodeTypeID + "'");
                    // Top-level group node that receives the questions read from this document.
                    NorlavexScormData.NodeRow Middlenr = dsStorage.Node.AddNodeRow(Guid.NewGuid().ToString(), GroupNodeType, null, 100, "Итоговое тестирование", 0, 0, 1);
                    string CornerNodeChildNodeType = "";
                    // Each selected node is moved under the new group and retyped to the "1"
                    // question type.
                    foreach (DataRow dr in CornerNodeChild)
                    {
                        NorlavexScormData.NodeRow cnc = (NorlavexScormData.NodeRow)dr;
                        CornerNodeChildNodeType = cnc.NodeTypeID;
                        cnc.ParentNodeID = Middlenr.NodeID;
                        cnc.NodeTypeID = QuestionNodeType.NodeTypeID;
                    }

                    // CornerNodeChildNodeType holds the type of the last node processed in the
                    // loop, and that type row is removed once its nodes have been retyped.
                    if (dsStorage.NodeType.FindByNodeTypeID(CornerNodeChildNodeType) != null)
                        dsStorage.NodeType.FindByNodeTypeID(CornerNodeChildNodeType).Delete();
                }

                //Если в описании задачи было 2 строки, удалим вторую
                if (dsStorage.Product.Rows.Count > 1)
                    dsStorage.Product.Rows.RemoveAt(1);


                // When neither question document supplied a product row, a default row is built
                // from the product and the IDiscipThemeCoordinator service.
                if (dsStorage.Product.Rows.Count == 0)
                {
                    NorlavexScormData.ProductRow TmpRow = dsStorage.Product.NewProductRow();
                    TmpRow.DiscipName = Controller.Services.GetService<IDiscipThemeCoordinator>().GetCurDiscipName(TrainingProduct);
                    TmpRow.DiscipCode = Controller.Services.GetService<IDiscipThemeCoordinator>().GetCurDiscipCode(TrainingProduct);
                    TmpRow.Description = String.Format("Автоматически конвертированный продукт. Дата конвертации: '{0}'.", DateTime.Now);
                    TmpRow.TPCode = TrainingProduct.TPCode;
                    TmpRow.TPKindName = "Слайдлекция";
                    dsStorage.Product.Rows.Add(TmpRow);
                }
                // Guards the single-row rule; three or more loaded rows still leave more than one
                // row after the single removal above.
                if (dsStorage.Product.Rows.Count != 1)
                    throw new TracedException("В описании продукта должна быть одна строка данных, команда конвертации создала {0} строк.", dsStorage.Product.Rows.Count);

                ((NorlavexScormData.ProductRow)dsStorage.Product.Rows[0]).Description = "Дата конвертации:"+DateTime.Now.ToString();


                // QuestionsCount is set only when the loaded XML produced a Question table.
                if(dsStorage.Tables["Question"]!=null)
                    ((NorlavexScormData.ProductRow)dsStorage.Product.Rows[0]).QuestionsCount = dsStorage.Tables["Question"].Rows.Count;

                string xmlfile = Path.Combine(OutPutPath, "dsStorage.xml");

                // The XML is written before any images are processed; the image step does not
                // change it.
                dsStorage.WriteXml(xmlfile);

                // This local counter, not the field of the same name, is shared with the pool
                // callbacks and compared against the total below.
                int ImagesCount = 0;
                // "*.jp*" matches .jpg, .jpeg and other extensions starting with jp; the same
                // pattern is used to enumerate the files below, so the total matches the number of
                // queued items.
                int AllImagesCount = Directory.GetFiles((string)InData, "*.jp*").Length;

                // One delegate is created on the first file and reused for every work item; each
                // item receives a pair of source path and destination path.
                WaitCallback EncodeCallback = null;
                Exception execException = null;

                foreach (string file in System.IO.Directory.GetFiles((string)InData, "*.jp*"))
                {
                    if (EncodeCallback == null)
                    {
                        EncodeCallback = new WaitCallback(delegate(object State)
                        {
                            KeyValuePair<string, string> Item = (KeyValuePair<string, string>)State;
                            try
                            {
                                ProcessMessage("Конвертация картинки'" + Item.Key + "'", ImagesCount, AllImagesCount);
                                CompressImage(Item.Key, Item.Value);
                            }
                            catch (Exception ex)
                            {
                                // A failure is stored rather than thrown on the pool thread; if
                                // several images fail, the last one written is kept.
                                execException = new TracedException("При конвертации картинки '{0}' произошла ошибка.", Item.Key, ex);
                            }
                            finally
                            {
                                // The counter is incremented in finally, so failed images count
                                // too and the wait loop can still end.
                                lock (this)
                                {
                                    ImagesCount++;
                                }
                            }
                        });
                    }
                    // start in the thread
                    ThreadPool.QueueUserWorkItem(EncodeCallback, new KeyValuePair<string,string>(file, Path.Combine(OutPutPath, Path.GetFileName(file))));
                    ConvertedFiles.Add(Path.GetFileName(file));
                }

                // Polls every millisecond until every queued image is counted, and throws as soon
                // as an error is seen.
                while (ImagesCount != AllImagesCount)
                {
                    if (execException != null)
                        throw execException;
                    Thread.Sleep(1);
                }
                // Checked again after the loop, because the last image can fail after the final
                // poll.
                if (execException != null)
                    throw execException;

                // After the image wait, the remaining source files are copied into the output
                // directory.
                ProcessMessage("Копирование оставшихся файлов", CurrentPosition++, MaximumPosition);

                //Копируем оставшиеся не конвертированные файлы.
                CopyNotConvertedFiles((string)InData, OutPutPath);

                if (Controller.Services.ContainsService(typeof(IFilesCleaner)))
                    Controller.Services.GetService<IFilesCleaner>().AddPath(OutPutPath);

                // The returned output directory becomes the input of the next pipeline step.
                return OutPutPath;
            }
            catch (Exception e)
            {
                throw new TracedException(rsErrors.StartingToMiddleConvertError, TrainingProduct.TPCode, e);
            }
            finally
            {
                this.FinishEvent();
            }
        }

        /// <summary>
        /// Relays events from the nested TScormDocConverter with this converter as the sender.
        /// </summary>
        void sdc_onProcess(object sender, TProcessMessageArgs e)
        {
            if (onProcess != null)
                onProcess(this, e);
        }

        private DataTable CombineFiles(string InputPathUSSF, string InputPathUSST)
        {
            if (!File.Exists(InputPathUSSF))
                throw new TracedException(rsErrors.FileNotFound, InputPathUSSF);
            try
            {
                int QNum = 0;
                int BTM;
                DataTable res = new DataTable("temp");
                res.Columns.Add("Slide", typeof(String));
                res.Columns.Add("QuestionNumber", typeof(Int32));
                res.Columns.Add("Time", typeof(Int32));

                ArrayList dr;

                //Чтение и добавление в таблицу данных с файла USSF
                string[] LinesUSSF = File.ReadAllLines(InputPathUSSF, Encoding.GetEncoding("windows-1251"));
                for (int i = 1; i < LinesUSSF.Length; i++)
                {
                    if (LinesUSSF[i] == "*")
                        continue;

                    dr = ParseUSSF(LinesUSSF[i], InputPathUSSF);
                    res.Rows.Add(new Object[] { dr[0], QNum, dr[1] });
                }

                //Чтение и добавление в таблицу данных с файла USST
                if (File.Exists(InputPathUSST))
                {
                    DataSet dsUSST = new DataSet();

                    dsUSST.ReadXml(InputPathUSST);
                    // An XML file that yields no tables is rejected as a malformed USST file.
                    if (dsUSST.Tables.Count == 0)
                        throw new TracedException(rsErrors.WrongUSSTFileFormat, InputPathUSST);

                    if (InputPathUSST == "")
                        return res;

                    foreach (DataRow dr1 in dsUSST.Tables[0].Rows)
                    {
                        if (!Int32.TryParse(dr1["QN"].ToString(), out QNum))
                            throw new TracedException(rsErrors.WrongQNumberValue, dr1["QN"].ToString());

                        BTM = ParseTimeUSST(dr1["BTM"].ToString(), InputPathUSST);
                        res.Rows.Add(new Object[] { DBNull.Value, QNum, BTM });
                    }
                }
                return res;
            }
            catch (Exception e)
            {
                // Every parsing error, including the specific ones above, is rewrapped with both
                // file paths.
                throw new TracedException(rsErrors.CombineFilesError, InputPathUSST, InputPathUSSF, e);
            }
        }

        /// <summary>
        /// Converts an "a:b" value to a*60+b; for example "2:05" gives 125. Anything other than
        /// exactly one colon, or a non-integer part, fails, and the catch wraps that failure again
        /// as a parsing error.
        /// </summary>
        private Int32 ParseTimeUSST(string btm, string InputPathUSST)
        {
            try
            {
                Int32 res;
                Int32 hours, min;

                string[] arr = btm.Split(':');
                if (arr.Length != 2)
                    throw new TracedException(rsErrors.WrongTimeFormat, InputPathUSST, btm);
                if (!Int32.TryParse(arr[0], out hours))
                    throw new TracedException(rsErrors.WrongTimeFormat, InputPathUSST, btm);
                if (!Int32.TryParse(arr[1], out min))
                    throw new TracedException(rsErrors.WrongTimeFormat, InputPathUSST, btm);
                res = hours * 60 + min;

                return res;
            }
            catch (Exception e)
            {
                throw new TracedException(rsErrors.FileParsingError, InputPathUSST, e);
            }
        }

        /// <summary>
        /// Splits a USSF line on the exact "||" separator into a name and an integer; for example
        /// "slide3.jpg||45" gives ["slide3.jpg", 45]. Lines with no separator or more than one,
        /// such as "a||b||c", are rejected.
        /// </summary>
        private ArrayList ParseUSSF(string line, string InputPathUSSF)
        {
            try
            {
                ArrayList res = new ArrayList();
                int num;
                string[] parts = line.Split(new string[] { "||" }, StringSplitOptions.None);
                if (parts.Length != 2)
                    throw new TracedException(rsErrors.WrongUSSFFileFormat, InputPathUSSF);
                res.Add(parts[0]);
                if (!Int32.TryParse(parts[1], out num))
                    throw new TracedException(rsErrors.WrongUSSFFileFormat, InputPathUSSF);
                res.Add(num);
                return res;
            }
            catch (Exception e)
            {
                throw new TracedException(rsErrors.FileParsingError, InputPathUSSF, e);
            }
        }

        #region BaseMethods

        /// <summary>
        /// Once the cache is set, it is returned for any format argument; the only shown caller
        /// passes ImageFormat.Jpeg. Returns null when no codec's FormatID matches.
        /// </summary>
        private ImageCodecInfo GetEncoder(ImageFormat format)
        {
            // Optimization
            if (_imageCodecInfo != null)
                return _imageCodecInfo;

            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    _imageCodecInfo = codec;
                    return _imageCodecInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Files under 70 KB (71,680 bytes) are copied unchanged; File.Copy with overwrite false
        /// throws if the destination already exists. Larger files are re-saved as JPEG at quality
        /// 50. For example, a 50,000-byte file is copied and a 100,000-byte file is re-encoded.
        /// </summary>
        private void CompressImage(string InputFileName, string OutPutFileName)
        {
            try
            {
                if (!File.Exists(InputFileName))
                    throw new TracedException(rsErrors.FileNotFound, InputFileName);

                FileInfo fi = new FileInfo(InputFileName);
                if (fi.Length < 70 * 1024)
                {
                    File.Copy(InputFileName, OutPutFileName, false);
                    return;
                }

                // Get a bitmap.
                using (Bitmap bmp1 = new Bitmap(InputFileName))
                {
                    // Create an Encoder object based on the GUID
                    //for the Quality parameter category.
                    ImageCodecInfo myImageCodecInfo = GetEncoder(ImageFormat.Jpeg);
                    System.Drawing.Imaging.Encoder myEncoder =
                        System.Drawing.Imaging.Encoder.Quality;

                    // Create an EncoderParameters object.
                    // An EncoderParameters object has an array of EncoderParameter
                    // objects. In this case, there is only one
                    // EncoderParameter object in the array.
                    EncoderParameters myEncoderParameters = new EncoderParameters(1);

                    // Quality 50 on the encoder's 0–100 scale trades image detail for a smaller
                    // file.
                    EncoderParameter myEncoderParameter = new EncoderParameter(myEncoder, 50L);
                    myEncoderParameters.Param[0] = myEncoderParameter;

                    // An existing destination is deleted first so the save writes a fresh file.
                    if (File.Exists(OutPutFileName))
                        File.Delete(OutPutFileName);

                    bmp1.Save(OutPutFileName, myImageCodecInfo, myEncoderParameters);
                }
            }
            catch (Exception e)
            {
                throw new TracedException(rsErrors.ImageCompressionError, InputFileName, e);
            }
        }

        #endregion

        #region Event raisers
        /// <summary>
        /// Raises onProcess only when there are subscribers; the event type defaults to a plain
        /// message.
        /// </summary>
        protected void ProcessMessage(string Message, int CurrentPosition, int MaximumPosition, EEventType EventType = EEventType.etMessage)
        {
            if (onProcess != null)
                this.onProcess(this, new TProcessMessageArgs(Message, CurrentPosition, MaximumPosition, null, EventType));
        }

        /// <summary>
        /// onStart and onFinish are raised with null event arguments.
        /// </summary>
        private void StartEvent()
        {
            if (onStart != null)
                this.onStart(this, null);
        }

        private void FinishEvent()
        {
            if (onFinish != null)
                this.onFinish(this, null);
        }

        #endregion

        #region IProcessEvent Members

        public event EventHandler onStart;

        public event EventHandler onFinish;

        public event EventHandler<TProcessMessageArgs> onProcess;

        #endregion
    }

    /// <summary>
    /// Saves only dsStorage.xml, zipped, into the folder given to Initialize, which must already
    /// exist.
    /// </summary>
    public class TSlideXmlOnlySaver : AbstractProductConverter
    {
        private string ResultPath;

        public override void Initialize(string InitializeString)
        {
            if (!Directory.Exists(InitializeString))
                throw new TracedException(rsErrors.SlideDirectoryNotFound, InitializeString);

            this.ResultPath = InitializeString;
        }

        /// <summary>
        /// Copies dsStorage.xml from the InData directory into a fresh temp folder and zips that
        /// folder with TZipConverter using prefix "internal". The archive is copied into
        /// ResultPath, overwriting a file of the same name, and InData is returned unchanged so
        /// later steps keep the same directory.
        /// </summary>
        public override object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            try
            {
                string xmlFile = Path.Combine((string)InData, "dsStorage.xml");
                if (!File.Exists(xmlFile))
                    throw new TracedException(rsErrors.FileNotFound, xmlFile);

                string TempPath = CreateTempDir();
                File.Copy(xmlFile, Path.Combine(TempPath, "dsStorage.xml"));
                TZipConverter zipper = new TZipConverter();
                zipper.Controller = this.Controller;
                zipper.Initialize("");
                Dictionary<string, object> zipperArgs = new Dictionary<string, object>();
                zipperArgs.Add("Prefix", "internal");
                string trg = (string)zipper.GetData(TrainingProduct, TempPath, zipperArgs);
                // The zip converter's result is expected to be an archive file path; it is checked
                // before copying.
                if (!File.Exists(trg))
                    throw new TracedException(rsErrors.FileNotFound, trg);

                File.Copy(trg, Path.Combine(this.ResultPath, Path.GetFileName(trg)), true);

                return InData;
            }
            catch (Exception e)
            {
                throw new TracedException(rsErrors.XmlOnlySaverError, e);
            }
        }
    }

    /// <summary>
    /// Preview step that decides which source to show for a slide lecture directory.
    /// </summary>
    public class TSlideSourcePreviewCommand : AbstractProductConverter
    {
        public override void Initialize(string InitializeString)
        {
        }

        /// <summary>
        /// With no .doc files, it returns the parent of the source directory. Path.GetDirectoryName
        /// only strips a trailing separator, so a path ending in one yields that same folder. With
        /// one .doc file, the directory is returned unchanged. With more, all files are merged into
        /// product.doc in a new temp folder, and that file path is returned.
        /// </summary>
        public override object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            try
            {
                string sourceDir = (string)InData;
                string file = Path.Combine(sourceDir, "*.doc");
                string[] files = Directory.GetFiles(sourceDir, "*.doc");

                if (files.Length == 0)
                    return Path.GetDirectoryName(sourceDir);

                if (files.Length == 1)
                    return InData;

                // A single TWordApplication is registered lazily as a shared service and reused by
                // later calls.
                if (!Controller.Services.ContainsService(typeof(TWordApplication)))
                    Controller.Services.RegisterService(typeof(TWordApplication), new TWordApplication());

                TWordApplication prval = Controller.Services.GetService<TWordApplication>();

                // The Word application is checked against the current thread before any document
                // is opened.
                prval.CheckCurrentThread();

                string fileto = Path.Combine(CreateTempDir(), "product.doc");

                TWordDoсument dest;
                TWordDoсument sour;

                dest = prval.Documents.Add();

                // Documents are appended in the order Directory.GetFiles returns them. Each one is
                // copied whole, closed without saving, and pasted into a new paragraph at the end
                // of the destination.
                foreach (string f in files)
                {
                    sour = prval.OpenDocument(f);
                    sour.Range.Copy();
                    sour.Close(false);
                    dest.Range.InsertParagraphAfter();
                    dest.Paragraphs[dest.Paragraphs.Count].Range.Paste();
                }

                // The merged document is saved, then closed without a further save prompt.
                dest.SaveAs(fileto);
                dest.Close(false);

                return fileto;
            }
            catch (Exception e)
            {
                throw new TracedException(rsErrors.SlideSourcePreviewError, e);
            }
        }
    }

}
