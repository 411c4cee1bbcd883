/*
 * Builds a SCORM package for a training product. GetData reads the input data set, merges in the
 * generation parameters and accessory rows that match the lesson sub-kind, product kind or
 * discipline, and fills in the test parameters. It then passes the data set to an evaluation
 * product builder and stores the result under the result path. Each selected accessory file is
 * checked against a hash table read from data.bin, then either copied or run through XSLT, and
 * $resource:Code tags are replaced with strings from TLanguageStrings. Initialize must run before
 * GetData or dsAccessories, because it sets the accessories file path and loads the language
 * strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml;
using System.Xml.Xsl;
using System.IO;

using Campus.BaseEngine.Utils;

using Campus.BaseEngine.Interfaces;
using Campus.Catalog.Converter.Common;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Evaluation;
using Campus.Catalog.Converter.Common.Data;
using Campus.Catalog.Converter.Scorm.Data;

namespace Campus.Learning.Scorm.Common
{
    public class TMiddleToScorm : AbstractProductConverter
    {
        /// <summary>
        /// Filled once by Initialize with the default and per-culture string tables;
        /// ParceLanguageStrings reads from it.
        /// </summary>
        private TLanguageStrings languageStrings = new TLanguageStrings();
        /// <summary>
        /// Relative path of the accessories XML as given to Initialize, in backslash form; the same
        /// string is its key in SignedFiles.
        /// </summary>
        private string InitializeString;
        /// <summary>
        /// Backing field for SignedFiles; stays null until first access, then keeps the loaded
        /// table for the life of the instance.
        /// </summary>
        private Dictionary<string, byte[]> _SignedFiles;
        /// <summary>
        /// Assigned at the start of each GetData call; CheckFileSign relies on it, so file checks
        /// only work after GetData has begun.
        /// </summary>
        private IFilesSigner HashChecker;
        private string AccessoriesPath;
        /// <summary>
        /// Loads the accessories data set on first use and stores it in Controller.DataSets under
        /// "dsAccessories", so every converter sharing the controller reuses one copy. The file
        /// must be listed in SignedFiles and match its stored hash, otherwise a TracedException is
        /// thrown before anything is read. The stored path uses backslashes, which are swapped for
        /// the platform separator so the same key locates the file on any OS.
        /// </summary>
        public NorlavexAccessories dsAccessories
        {
            get
            {
                if (!Controller.DataSets.ContainsKey("dsAccessories"))
                {
                    if (!SignedFiles.ContainsKey(InitializeString))
                        throw new TracedException(rsErrors.FileNotRegistered, InitializeString);
                    if (!Controller.Services.GetService<IFilesSigner>().CheckHash(Path.Combine(Controller.ApplicationBasePath, InitializeString.Replace('\\', Path.DirectorySeparatorChar)), SignedFiles[InitializeString]))
                        throw new TracedException(rsErrors.FileCheckError, InitializeString);

                    NorlavexAccessories dsAccessories = new NorlavexAccessories();
                    dsAccessories.ReadXml(Path.Combine(Controller.ApplicationBasePath, InitializeString.Replace('\\', Path.DirectorySeparatorChar)), XmlReadMode.InferSchema);
                    // Add would throw on a duplicate key, so the key is checked again and the
                    // indexer overwrites instead.
                    if (!Controller.DataSets.ContainsKey("dsAccessories"))
                        Controller.DataSets.Add("dsAccessories", dsAccessories);
                    else
                        Controller.DataSets["dsAccessories"] = dsAccessories;
                }

                return ((NorlavexAccessories)(Controller.DataSets["dsAccessories"]));
            }
        }

        /// <summary>
        /// Maps backslash-separated relative paths to their expected hashes, deserialized from
        /// data.bin in the application base path. A missing data.bin throws CheckError on first
        /// access.
        /// </summary>
        private Dictionary<string, byte[]> SignedFiles
        {
            get
            {
                if (_SignedFiles == null)
                {
                    if (!File.Exists(Path.Combine(Controller.ApplicationBasePath, "data.bin")))
                        throw new TracedException(rsErrors.CheckError);
                    using (Stream s = File.OpenRead(Path.Combine(Controller.ApplicationBasePath, "data.bin")))
                    {
                        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter =
                            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        formatter.Binder = new SignedFilesBinder();
                        _SignedFiles = (Dictionary<string, byte[]>)formatter.Deserialize(s);
                    }
                }

                return _SignedFiles;
            }
        }

        /// <summary>
        /// Lets deserialization produce only Dictionary&lt;string, byte[]&gt;, its KeyValuePair
        /// entry and entry array, and the default string comparer type. Any other type name, or one
        /// that cannot be resolved, raises SerializationException, which stops the whole read.
        /// </summary>
        private sealed class SignedFilesBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type != null &&
                    (type == typeof(Dictionary<string, byte[]>) ||
                     type == typeof(KeyValuePair<string, byte[]>) ||
                     type == typeof(KeyValuePair<string, byte[]>[]) ||
                     type == EqualityComparer<string>.Default.GetType()))
                    return type;
                throw new System.Runtime.Serialization.SerializationException(typeName);
            }
        }

        /// <summary>
        /// Sets the accessories path from the controller base path and loads
        /// Accessories/AccessoriesStrings.xml plus any AccessoriesStrings_&lt;culture&gt;.xml
        /// beside it. Calling it twice on one instance fails, because TLanguageStrings adds its
        /// default table with Add.
        /// </summary>
        public override void Initialize(string InitializeString)
        {
            this.InitializeString = InitializeString;
            AccessoriesPath = this.Controller.ApplicationBasePath;

            languageStrings.Initialize(Path.Combine(Path.Combine(AccessoriesPath, "Accessories"), "AccessoriesStrings.xml"));
        }

        /// <summary>
        /// InData is the input folder path, and null is treated as an empty path. ProductResultPath
        /// is required, is created if missing and is returned as the result. Its absence throws
        /// before the try block, so only failures after that point are wrapped in
        /// ScormGenerationError.
        /// </summary>
        public override object GetData(Campus.Catalog.Converter.Common.Data.ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            ParamMissedException.CheckParam(TrainingProduct, "GetData", "TrainingProduct");

            ITestParamService testService = Controller.Services.GetService<ITestParamService>();

            string ProgressRegister = "";
            if (!PipeLineArguments.ContainsKey("ProductResultPath"))
                throw new TracedException("Не передан обязательный параметр ProductResultPath, который задает расположение генерации учебного продукта.");
            ProgressRegister = (string)PipeLineArguments["ProductResultPath"];
            HashChecker = Controller.Services.GetService<IFilesSigner>();

            try
            {
                string Path2InputFiles = (InData != null ? (string)InData : "");

                int lessonSubKindID = -1;
                string discipCode = "";
                IPersonalLesson personalLesson = null;

                if (PipeLineArguments != null)
                {
                    if (PipeLineArguments.ContainsKey("LessonSubKindID"))
                        int.TryParse(PipeLineArguments["LessonSubKindID"].ToString(), out lessonSubKindID);

                    if (PipeLineArguments.ContainsKey("DiscipCode"))
                        discipCode = ((string)PipeLineArguments["DiscipCode"]).Replace("'", "''");

                    // The indexer throws KeyNotFoundException if "personalLesson" is absent, so
                    // callers must always supply it.
                    personalLesson = (IPersonalLesson)PipeLineArguments["personalLesson"];
                }

                // Selects generic rows, where all three columns are null, plus rows matching any
                // one of the values. For example, LessonSubKindID 5, TPKindID 3 and DiscipCode AB
                // pick the generic rows and every row with 5, 3 or 'AB'.
                string filter = "((LessonSubKindID is null) AND (TPKindID is null) AND DiscipCode is null) OR (LessonSubKindID=" + lessonSubKindID.ToString() + ") OR " +
                    " (TPKindID=" + TrainingProduct.TPKindID.ToString() + ") OR (DiscipCode='" + discipCode + "')";

                NorlavexScormData dsScormData = new NorlavexScormData();
                try
                {
                    String oldDataFilePath = Path.Combine(Path2InputFiles, "dsStorage.xml");
                    String newDataFilePath = Path.Combine(Path.Combine(Path2InputFiles, "FileOwner_2"), "dsStorage.xml");

                    // Prefers dsStorage.xml in the input folder and falls back to the FileOwner_2
                    // subfolder. If neither exists, the data set holds only what is merged below.
                    if (File.Exists(oldDataFilePath))
                        dsScormData.ReadXml(oldDataFilePath, XmlReadMode.InferSchema);
                    else if (File.Exists(newDataFilePath))
                        dsScormData.ReadXml(newDataFilePath, XmlReadMode.InferSchema);

                    dsScormData.Merge(dsAccessories.GenerateParam.Select(filter));
                    // The training product row is merged as well; TProductBuilder later reads
                    // TPCode and TPKindID from its TrainingProduct table.
                    dsScormData.Merge(new DataRow[] { (DataRow)TrainingProduct });

                    // Copies the kind name whose language code equals the current UI culture name,
                    // for example ru-RU, into the first Product row. If several match, the last
                    // one wins; if none match, the value is left unchanged. The Product table must
                    // already have a row.
                    foreach (var dr in ((NorlavexProgressRegister.TrainingProductRow)TrainingProduct).ctg_TPKindRow.Getlang_TPKindRows())
                    {
                        if (dr.lng_LanguageRow.Code == Thread.CurrentThread.CurrentUICulture.Name)
                        {
                            dsScormData.Tables["Product"].Rows[0]["TPKindName"] = dr.Name;
                        }
                    }


                    // Empty clones add the table schemas when the merge brought no rows, so
                    // ChangeParamValue and the later XSLT always find GenerateParam and Accessory.
                    if (!dsScormData.Tables.Contains("GenerateParam"))
                    {
                        dsScormData.Merge(dsAccessories.GenerateParam.Clone());
                    }
                    if (!dsScormData.Tables.Contains("Accessory"))
                    {
                        dsScormData.Merge(dsAccessories.Accessory.Clone());
                    }

                    // Параметры генерации
                    ChangeParamValue(dsScormData, "QuestionsCount", testService.GetQuestionsCount(personalLesson, TrainingProduct));
                    // The testing time is scaled by 60, so a value of 20 is stored as 1200.
                    ChangeParamValue(dsScormData, "WorkTime", testService.GetTestingTime(personalLesson, TrainingProduct) * 60);
                    ChangeParamValue(dsScormData, "TPKind", TrainingProduct.TPKind.Name);
                    ChangeParamValue(dsScormData, "LicMode", 1);

                    // Counts nodes whose type name is not "группа". For example, 8 such nodes
                    // against 10 required questions rejects the product with a TracedException.
                    long LessonsCount = dsScormData.Node.Count(n => n.NodeTypeRow.TypeName != "группа");
                    int QuestionCount = testService.GetQuestionsCount(personalLesson, TrainingProduct);

                    if (LessonsCount < QuestionCount)
                        throw new TracedException(string.Format("Недопустимый учебный продукт: кол-во вопросов {0}, а должно быть {1}",
                            LessonsCount, QuestionCount));

                    // Carries every GlobalSettings entry whose key starts with "Param" into the
                    // XML as name/value rows, where the XSLT files can read them.
                    dsScormData.Tables.Add("ConfigParams");
                    dsScormData.Tables["ConfigParams"].Columns.Add("name");
                    dsScormData.Tables["ConfigParams"].Columns.Add("value");

                    Hashtable settings = Controller.Services.GetService<Campus.BaseEngine.Utils.Settings.IConfigSettings>().GetSectionValues("GlobalSettings");
                    foreach (var key in settings.Keys)
                    {
                        if (key.ToString().StartsWith("Param"))
                            dsScormData.Tables["ConfigParams"].Rows.Add(key, settings[key].ToString());
                    }

                    // The XML snapshot is taken once here; Transform rewinds it before each use,
                    // so every accessory reads the same data.
                    MemoryStream memScormData = new MemoryStream();
                    dsScormData.WriteXml(memScormData);

                    // Публикация данных теста в схему данных
                    var builder = Controller.Services.GetService<IEvaluationCreator>().CreateProductBuilder(TrainingProduct.TPKindID.ToString());
                    var product = builder.Build(dsScormData);
                    if (!Directory.Exists(ProgressRegister))
                        Directory.CreateDirectory(ProgressRegister);

                    Controller.Services.GetService<ProductStorage>().Add(product, ProgressRegister);

                    // Обработка ресурсов
                    foreach (var dr in dsAccessories.Accessory.Select(filter))
                    {
                        NorlavexAccessories.AccessoryRow AccRow = (NorlavexAccessories.AccessoryRow)dr;

                        // конвертация выполняется по локализованой версии файлов, если такая существует
                        string localizedFileName = GetLocalizedFile(AccRow.FileName);

                        // The existence check is made relative to ApplicationBasePath; only
                        // entries that are not directories are hash-checked here.
                        if (!Directory.Exists(Path.Combine(Controller.ApplicationBasePath, AccRow.FileName)))
                            CheckFileSign(AccRow.FileName);

                        // Rows whose ProcessType matches none of the three cases are skipped
                        // without error.
                        switch (AccRow.ProcessType)
                        {
                            case (int)EProcessType.copy:
                                CopyFile(localizedFileName, AccRow.ResultFileName, ProgressRegister);
                                break;
                            case (int)EProcessType.xsltSimple:
                                TransformFile(localizedFileName, AccRow.ResultFileName, memScormData, ProgressRegister);
                                break;
                            case (int)EProcessType.xsltToManyFiles:
                                TransformToManyFiles(localizedFileName, AccRow.ResultFileName, memScormData, ProgressRegister);
                                break;
                        }
                    }

                    // Only the top-level dsStorage.xml is deleted; File.Delete does not throw when
                    // it is absent. The name is added to ConvertedFiles before
                    // CopyNotConvertedFiles copies the input folder to the result path.
                    File.Delete(Path.Combine(Path2InputFiles, "dsStorage.xml"));
                    ConvertedFiles.Add("dsStorage.xml");

                    if (Directory.Exists(Path2InputFiles))
                        CopyNotConvertedFiles(Path2InputFiles, ProgressRegister);
                }
                finally
                {
                    // Runs on both success and failure, so the data set is released even when a
                    // step throws.
                    if (dsScormData != null)
                        dsScormData.Dispose();
                }
            }
            catch (Exception e)
            {
                throw new TracedException(rsErrors.ScormGenerationError, e);
            }

            return ProgressRegister;
        }

        /// <summary>
        /// Strips AccessoriesPath to get the lookup key and turns '/' into '\' to match the
        /// backslash keys in SignedFiles. An unlisted file throws FileNotRegistered, and a hash
        /// mismatch throws FileCheckError.
        /// </summary>
        private void CheckFileSign(string FileName)
        {
            // не проверяем папки
            if (Directory.Exists(FileName))
                return;

            FileName = FileName.Replace(AccessoriesPath, "");
            if (!SignedFiles.ContainsKey(FileName.Replace('/', '\\')))
                throw new TracedException(rsErrors.FileNotRegistered, FileName);
            if (!HashChecker.CheckHash(Path.Combine(Controller.ApplicationBasePath, FileName), SignedFiles[FileName.Replace('/', '\\')]))
                throw new TracedException(rsErrors.FileCheckError, FileName);
        }

        /// <summary>
        /// Updates the first GenerateParam row with this code, or appends a new row if none exists.
        /// The code is embedded in a quoted filter literal, so it must not contain a single quote.
        /// The string overload below works the same way.
        /// </summary>
        private void ChangeParamValue(NorlavexScormData dsScormData, string ParamCodeName, int ParamValue)
        {
            DataRow[] drParams = dsScormData.Tables["GenerateParam"].Select("ParamCodeName='" + ParamCodeName + "'");
            if (drParams.Length > 0)
            {
                drParams[0]["ParamValue"] = ParamValue;
            }
            else
            {
                DataRow drParam = dsScormData.Tables["GenerateParam"].NewRow();
                drParam["ParamCodeName"] = ParamCodeName;
                drParam["ParamValue"] = ParamValue;
                dsScormData.Tables["GenerateParam"].Rows.Add(drParam);
            }
        }

        private void ChangeParamValue(NorlavexScormData dsScormData, string ParamCodeName, string ParamValue)
        {
            DataRow[] drParams = dsScormData.Tables["GenerateParam"].Select("ParamCodeName='" + ParamCodeName + "'");
            if (drParams.Length > 0)
            {
                drParams[0]["ParamValue"] = ParamValue;
            }
            else
            {
                DataRow drParam = dsScormData.Tables["GenerateParam"].NewRow();
                drParam["ParamCodeName"] = ParamCodeName;
                drParam["ParamValue"] = ParamValue;
                dsScormData.Tables["GenerateParam"].Rows.Add(drParam);
            }

        }

        /// <summary>
        /// The XSLT output must be a /Files/File list, each entry holding FileName and Content. The
        /// template, joined to the result path, is a format string: "res\{0}.js" with FileName q1
        /// gives &lt;result&gt;\res\q1.js. Entries with empty content are skipped, and the rest are
        /// decoded, passed through ProcessFiles and written out.
        /// </summary>
        private void TransformToManyFiles(string xslFileName, string ResultTemplate, MemoryStream memScormData, string ResultBasePath)
        {
            ResultTemplate = Path.Combine(ResultBasePath, ResultTemplate);
            string Result = Transform(xslFileName, memScormData);
            Random rnd = new Random();

            XmlDocument xml = new XmlDocument();
            xml.LoadXml(Result);
            string FileContent;
            foreach (XmlNode xn in xml.SelectNodes("/Files/File"))
            {
                string FileName = xn.SelectSingleNode("FileName").InnerText;
                if (ResultTemplate != "")
                    FileName = string.Format(ResultTemplate, FileName);

                if (!Directory.Exists(Path.GetDirectoryName(FileName)))
                    Directory.CreateDirectory(Path.GetDirectoryName(FileName));

                FileContent = xn.SelectSingleNode("Content").InnerXml;
                // The delegate is invoked immediately on the same thread, and the captured culture
                // is reassigned inside it before writing.
                System.Globalization.CultureInfo Culture = Thread.CurrentThread.CurrentCulture;

                if (FileContent != "")
                {
                    ((WaitCallback)delegate(object Content)
                    {
                        // необходимо для совместимого именования папок при создании архива
                        Thread.CurrentThread.CurrentCulture = Culture;
                        using (StreamWriter sw = new StreamWriter(FileName))
                        {
                            // Only these three entities are decoded, and &amp; is handled last. As
                            // a result, "&amp;lt;" ends as "&lt;" and not "<".
                            string Buffer = ((String)Content).Replace("&lt;", "<").Replace("&gt;", ">").Replace("&amp;", "&");
                            Buffer = ProcessFiles(FileName, Buffer);
                            sw.Write(Buffer);
                        }
                    })(FileContent);
                }
            }
        }

        /// <summary>
        /// Builds &lt;dir&gt;\&lt;name&gt;_&lt;culture&gt;&lt;ext&gt; from CurrentCulture, not the
        /// UI culture. For example, js\test.js under en-US becomes js\test_en-US.js under
        /// AccessoriesPath. If that file exists it is returned; otherwise the base file is used.
        /// The returned file is hash-checked in both cases.
        /// </summary>
        private string GetLocalizedFile(string FileName)
        {
            string LocalFileName = Path.Combine(AccessoriesPath, Path.GetDirectoryName(FileName) + "\\" + Path.GetFileNameWithoutExtension(FileName) + "_" +
                System.Threading.Thread.CurrentThread.CurrentCulture + Path.GetExtension(FileName));
            if (File.Exists(LocalFileName))
            {
                CheckFileSign(LocalFileName);
                return LocalFileName;
            }
            else
            {
                CheckFileSign(Path.Combine(AccessoriesPath, FileName));
                return Path.Combine(AccessoriesPath, FileName);
            }
        }

        /// <summary>
        /// For .js files, wraps the script in eval(unescape("...")) around packed, URL-encoded
        /// text. After each pass a random coin flip may stop early, and the loop allows at most
        /// four passes as UsePacketCount counts 0 to 3. UrlEncodeUnicode writes spaces as '+',
        /// which unescape would not turn back, so they are restored to spaces. Language tags are
        /// then replaced for every file type.
        /// </summary>
        private string ProcessFiles(string FileName, string buf)
        {
            Random rnd = new Random();
            byte UsePacketCount = 0;
            if (FileName.EndsWith(".js"))
            {
                do
                {
                    ECMAScriptPacker.PackerEncoding encoding;

                    switch (rnd.Next(4))
                    {
                        case 0:
                            encoding = ECMAScriptPacker.PackerEncoding.Mid;
                            break;
                        case 1:
                            encoding = ECMAScriptPacker.PackerEncoding.Mid;
                            break;
                        case 2:
                            encoding = ECMAScriptPacker.PackerEncoding.Mid;
                            break;
                        case 3:
                            encoding = ECMAScriptPacker.PackerEncoding.Mid;
                            break;
                        case 4:
                            encoding = ECMAScriptPacker.PackerEncoding.Mid;
                            break;
                        default:
                            encoding = ECMAScriptPacker.PackerEncoding.Mid;
                            break;
                    }

                    ECMAScriptPacker Packer = new ECMAScriptPacker(encoding, false, true);
                    buf = @"eval(unescape(""" + HttpUtility.UrlEncodeUnicode(Packer.Pack(buf)).Replace("+", " ") + @"""))";
                    if (rnd.Next(2) == 0)
                        break;
                }
                while (UsePacketCount++ < 3);
            }
            buf = ParceLanguageStrings(buf);

            return buf;
        }

        /// <summary>
        /// Поиск в тексте файла меток ресурсов языка
        /// синтаксис метки: $resource:Code, где
        /// $resource - ключевое слово для поиска, Code - код строки ресурсов
        /// </summary>
        /// <param name="buf">текст файла</param>
        /// <returns>текст файла с проставленными локализованными строками</returns>
        private string ParceLanguageStrings(string buf)
        {
            // sbResult stays null when nothing matches, so buf is returned unchanged. For example,
            // "a $resource:Title b" becomes "a " + value + " b". A code missing from the string
            // tables throws in GetValue.
            StringBuilder sbResult = null;
            int LastIndex = 0;
            string Pattern = @"\$resource\:(\w+)";
            MatchCollection mc = Regex.Matches(buf, Pattern);
            foreach (Match m in mc)
            {
                if (sbResult == null)
                    sbResult = new StringBuilder();
                sbResult.Append(buf.Substring(LastIndex, m.Index - LastIndex));
                sbResult.Append(languageStrings.GetValue(m.Groups[1].Value));
                LastIndex = m.Index + m.Length;
            }
            if (sbResult != null)
            {
                sbResult.Append(buf.Substring(LastIndex, buf.Length - LastIndex));
                buf = sbResult.ToString();
            }
            return buf;
        }

        /// <summary>
        /// If xslFileName is already absolute, as GetLocalizedFile returns it, Path.Combine leaves
        /// it unchanged. Language tags are replaced before the entities are decoded, and the result
        /// folder is created when missing.
        /// </summary>
        private void TransformFile(string xslFileName, string ResultFileName, MemoryStream memScormData, string ResultBasePath)
        {
            xslFileName = Path.Combine(AccessoriesPath, xslFileName);
            ResultFileName = Path.Combine(ResultBasePath, ResultFileName);

            string Result = Transform(xslFileName, memScormData);
            Result = ParceLanguageStrings(Result);
            if (!Directory.Exists(Path.GetDirectoryName(ResultFileName)))
                Directory.CreateDirectory(Path.GetDirectoryName(ResultFileName));

            using (StreamWriter sw = new StreamWriter(ResultFileName))
                sw.Write(Result.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&amp;", "&"));
        }

        /// <summary>
        /// Rewinds the shared stream, because each accessory transform reads it from the start.
        /// XsltSettings(true, true) enables document() and embedded script. The reader ignores
        /// namespaces, and the output is returned as a string.
        /// </summary>
        private string Transform(string xslFileName, MemoryStream memScormData)
        {
            memScormData.Seek(0, SeekOrigin.Begin);

            XmlTextReader xtr = new XmlTextReader(memScormData);
            XslCompiledTransform xslt = new XslCompiledTransform();

            XsltSettings xsltSettings = new XsltSettings(true, true);
            xslt.Load(xslFileName, xsltSettings, null);

            StringWriter string_writer = new StringWriter();
            XmlTextWriter xml_writer = new XmlTextWriter(string_writer);

            xtr.Namespaces = false;

            xslt.Transform(xtr, xml_writer);

            return string_writer.ToString();
        }

        /// <summary>
        /// An existing file goes to CopyOneFile, which takes the target first. Anything else is
        /// handed to CopyFolder as a folder. The target folder is created beforehand.
        /// </summary>
        private void CopyFile(string inFile, string outFile, string ResultBasePath)
        {
            outFile = Path.Combine(ResultBasePath, outFile);
            if (!Directory.Exists(Path.GetDirectoryName(outFile)))
                Directory.CreateDirectory(Path.GetDirectoryName(outFile));

            if (File.Exists(inFile))
                CopyOneFile(outFile, inFile);
            else
                CopyFolder(inFile, outFile);
        }
    }

    /// <summary>
    /// Maps a lowercase culture name to a Code→Value table, where the key "" holds the default
    /// file. GetValue tries the current culture first, then the default, and throws if the code is
    /// in neither.
    /// </summary>
    class TLanguageStrings
    {
        Dictionary<string, Dictionary<string, string>> strings = new Dictionary<string, Dictionary<string, string>>();
        internal string GetValue(string Key)
        {
            string CultureName = System.Threading.Thread.CurrentThread.CurrentCulture.Name.ToLower();
            if (strings.ContainsKey(CultureName) && strings[CultureName].ContainsKey(Key))
                return strings[CultureName][Key];
            // If Initialize has not run, the "" entry is absent and the indexer throws
            // KeyNotFoundException.
            if(!strings[""].ContainsKey(Key))
                throw new TracedException("Ключ '{0}' не найден.", Key);
            return strings[""][Key];
        }
        internal void Initialize(string FileName)
        {
            strings.Add("", ReadFile(FileName));
            string sDir = Path.GetDirectoryName(FileName);
            string search = Path.GetFileNameWithoutExtension(FileName)+"_*" + Path.GetExtension(FileName);
            string[] ss = Directory.GetFiles(sDir, search);
            foreach (string s in ss)
            {
               // The culture is the suffix after "<name>_", lowercased. For example,
               // AccessoriesStrings_en-US.xml gives "en-us", which matches GetValue's lowercased
               // CurrentCulture.Name.
               string CultureName = Path.GetFileNameWithoutExtension(s).Replace(Path.GetFileNameWithoutExtension(FileName) + "_", "").ToLower();
               strings.Add(CultureName, ReadFile(s));
            }
            
        }

        /// <summary>
        /// Collects the Code and Value attributes of every element named "string". A duplicate Code
        /// makes Add throw, and that error, like any read failure, is rethrown with the file name.
        /// A null XmlResolver stops external resources from being fetched.
        /// </summary>
        private Dictionary<string, string> ReadFile(string fileName)
        {
            try
            {
                XmlTextReader reader = new XmlTextReader(fileName);
                reader.XmlResolver = null;
                Dictionary<string, string> result = new Dictionary<string, string>();
                while (reader.Read())
                {
                    if (reader.LocalName == "string")
                    {
                        result.Add(reader.GetAttribute("Code"), reader.GetAttribute("Value"));
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                throw new TracedException("Ошибка при загрузке файла {0}", fileName, e);
            }
        }
    }
}
