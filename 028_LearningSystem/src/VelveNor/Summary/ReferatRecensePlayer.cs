/*
 * Runs a study product in which the learner is given one source material to summarise and review,
 * and then uploads a Word document that is checked and saved as a creative work. GetLinkInfo picks
 * the material once, at random, from the products linked to the lesson. It stores that choice in
 * session state slot 2, and every later call rebuilds the display details (caption, url, file
 * name) from those stored bytes. GetAdditionalData serves the chosen material file, or the blank
 * template, to the client. ProcessDocument_disableNorm validates the upload, stores it through
 * stored procedures in one transaction on dbBELRONOResult, evaluates the self-ratings read from
 * state, records the work IDs and then finishes the session. Every instance shares the static
 * Random and the static license flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Web;
using System.Web;
using System.Web.UI;
using System.Xml.Linq;
using Aspose.Words;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.DataAccess.Exceptions;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using Campus.Catalog.Converter.Common;
using Campus.Catalog.Converter.Common.Data;
using Campus.Catalog.Converter.Common.PipeLine;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.Evaluators;
using Campus.Learning.Common.PipeLine;
using Campus.Learning.Common.TableLoaders;
using Campus.Learning.Web.Controls;
using Debug = System.Diagnostics.Debug;


namespace Campus.Learning.Summary
{
    /// <summary>
    /// Поддерживает выполнение продуктов типа [реферат-рецензия]
    /// </summary>
    public class ReferatRecensePlayer : TSummaryPlayer, IAntiplagiantConfirmation
    {

        #region Fileds
        /// <summary>
        /// random generator
        /// </summary>
        private static Random _r = new Random();
        #endregion

        #region Constructor
        /// <summary>
        /// Объект заполнен для экзамена
        /// </summary>
        public static readonly int RATING_SELF_START_POSITION = 61;
        public ReferatRecensePlayer(IStudySession StudySession, IController Controller)
            : base(StudySession, Controller)
        { }
        /// <summary>
        /// Нужна проверка антиплагиата
        /// </summary>
        public bool NeedAntiplagiantConfirmation { get; set; }

        /// <summary>
        /// ID сохраненной работы
        /// </summary>
        public static readonly int WORKID_START_POSITION = 101;
        #endregion

        #region Methods - public

        /// <summary>
        /// Shared by every instance: once the Aspose license has been applied, later documents skip
        /// loading it again.
        /// </summary>
        private static bool LicenseLoaded = false;

        /// <summary>
        /// Applies the Aspose.Words license from the relative file name "Aspose.Words.lic" before
        /// the first document is opened. ValidateDoc calls it before each load, and the flag is
        /// tested and set inside the lock.
        /// </summary>
        private void CheckAsposeLicense()
        {
            lock (this)
            {
                if (!LicenseLoaded)
                {
                    var licence = new License();
                    licence.SetLicense("Aspose.Words.lic");
                    LicenseLoaded = true;
                }
            }
        }


        /// <summary>
        /// Получить процент оригинальности
        /// </summary>
        /// <returns></returns>
        public decimal? GetOriginalityPercent()
        {
            try
            {
                // Reads the originality threshold for this product kind from
                // lst_OriginalityPercent. The result is null when there is no row or the column
                // holds NULL, and any exception propagates unchanged.
                var valObj = Controller.Services.GetService<IDbManager>()["dbProgressDoc"].ExecuteScalar("select OriginalityPercent from lst_OriginalityPercent (nolock) where TPKindID = @TPKindID",
                                                                                                        new TParamInfo("@TPKindID", this.StudySession.TrainingProduct.TPKindID));
                if (valObj != null && valObj != DBNull.Value)
                {
                    // An unboxing cast, so it succeeds only when the column comes back as exactly
                    // decimal; any other numeric type throws InvalidCastException.
                    return (decimal)valObj;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Decides which material the learner studies and returns its description. The choice is
        /// made and persisted only on the first call, so repeated calls, including the one during
        /// upload, return the same material.
        /// </summary>
        public ReferatLinkInfo GetLinkInfo()
        {
            // Slot 2 holds the serialised ReferatLinkInfo. Empty bytes mean no material has been
            // chosen yet for this session.
            var session = this.StudySession.GetState(2);
            bool fromOtherSession = false;
            if (session.Length == 0)
            {
                // Falls back to slot 2 obtained through GetStateOtherSession. fromOtherSession
                // records that those bytes must be copied into this session below.
                session = Controller.Services.GetService<IStudySessionLoader>().GetStateOtherSession(this.StudySession.StudySessionID, 2);
                fromOtherSession = session.Length > 0;
            }
            ReferatLinkInfo linkInfo = null;

            IDataBase dbProgressRegister = Controller.Services.GetService<IDbManager>()["dbProgressRegister"];


            // The cast needs Controller to be a TController. The loader it gets is keyed by the
            // dsProgressRegister.TrainingProduct table.
            var TPLoader = (TTrainingProductLoader)Controller.Services.GetService<IDataLoadersManager>()[((TController)Controller).dsProgressRegister.TrainingProduct];

            if (session.Length == 0)
            {
                // TPID -1 is the "nothing chosen" sentinel, checked after each kind and again
                // after the loop.
                linkInfo = new ReferatLinkInfo { TPID = -1 }; // -1 - материал не найден (проверки ниже)

                IEnumerable<DataRow> tbl = dbProgressRegister.ExecuteTable(
                    rsStrings.GetWorkBookProducts,
                    new TParamInfo("@StudyContractID", this.StudySession.StudyContractID),
                    new TParamInfo("@TPID", this.StudySession.TPID),
                    new TParamInfo("@LessonID", this.StudySession.LessonID)).Rows.Cast<DataRow>();

                // Groups the candidates into kind -> list of (TPID, kind). These lists are mutated
                // below as candidates are rejected, so each one is tried at most once.
                var prod = tbl.Select(i => new { TPID = (int)i["TPID"], TPKindID = (int)i["TPKindID"] }).GroupBy(i => i.TPKindID).ToDictionary(i => i.Key, i => i.ToList());

                if (prod.Count == 0)
                {
                    throw new Exception("Материал для выполнения продукта не найден.");
                }
                var destPath = Path.Combine(Path.GetTempPath(), Controller.Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "TempDirectoryName"));
                int TPID = -1;

                // Only these four kinds are considered. Sorting on random keys shuffles their
                // order: if kinds 1 and 185 are both present, either may be tried first.
                var productsKinds = new List<int>() { 1, 185, 145, 212 };
                productsKinds = productsKinds.OrderBy(x => _r.Next()).ToList();
                foreach (var productKind in productsKinds)
                {
                    if (prod.ContainsKey(productKind))
                    {
                        var prod_Kind = prod[productKind];
                        // Keeps drawing a random candidate of this kind until one is accepted
                        // (break) or the list is empty.
                        while (prod_Kind.Any())
                        {
                            int n = GetRand(prod_Kind.Count);
                            TPID = prod_Kind[n].TPID;


                            // Kinds 1 and 212 both become workBook; their material is a file
                            // produced by the product loader.
                            if (productKind == 1 || productKind == 212)
                            {
                                if (productKind == 1)
                                {
                                    linkInfo.LinkType = ELinkType.workBook;
                                }
                                else if (productKind == 212)
                                {
                                    linkInfo.LinkType = ELinkType.workBook;
                                }

                                // A candidate the loader cannot resolve aborts the whole selection
                                // instead of moving on to the next candidate.
                                var productWB = TPLoader.GetItem(TPID) as ITrainingProduct;
                                if (productWB == null)
                                {
                                    throw new Exception("Продукт не найден. " + TPID);
                                }
                                linkInfo.ThemeName = productWB.TPName;
                                string productPath = Path.Combine(destPath, productWB.TPID.ToString());
                                // Falls back to the loader registered under -1 when the kind has
                                // no loader of its own.
                                var pipeLine = Controller.Services.GetService<IAbstractFactory>().GetProductLoader(productWB.TPKindID);
                                if (pipeLine == null)
                                {
                                    pipeLine = Controller.Services.GetService<IAbstractFactory>().GetProductLoader(-1);
                                }

                                // The pipeline writes the product under a per-TPID folder in the
                                // temp directory. Its result, as a string, is used as the
                                // directory to search.
                                var content = pipeLine.GetProduct(productWB, null, new Dictionary<string, object>()
                                {
                                    {"Prefix", "internal"},
                                    {"ProductResultPath", productPath},
                                    {"personalLesson", StudySession.PersonalLesson}
                                }).ToString();
                                productWB.Content = content;

                                // A .doc* file takes precedence over a .pdf*, and the first name
                                // GetFiles returns is used. If neither exists, control reaches
                                // RemoveAt below and another candidate is drawn.
                                if (Directory.GetFiles(content, "*.doc*").Length > 0)
                                {
                                    linkInfo.TPID = TPID;
                                    linkInfo.fileName = Directory.GetFiles(content, "*.doc*").First();
                                    break;
                                }
                                if (Directory.GetFiles(content, "*.pdf*").Length > 0)
                                {
                                    linkInfo.TPID = TPID;
                                    linkInfo.fileName = Directory.GetFiles(content, "*.pdf*").First();
                                    break;
                                }
                            }
                            else if (productKind == 145 || productKind == 185)
                            {
                                // Kind 145 becomes tkdb, with the theme taken from the product
                                // name; kind 185 becomes refRec, with the theme taken later from
                                // the resource.
                                if (productKind == 145)
                                {
                                    var tk = TPLoader.GetItem(TPID) as ITrainingProduct;
                                    linkInfo.LinkType = ELinkType.tkdb;
                                    linkInfo.ThemeName = tk.TPName;
                                }
                                else if (productKind == 185)
                                {
                                    linkInfo.LinkType = ELinkType.refRec;
                                }
                                // tkdb reads Resource_TKDB and the others read Resource. Rows with
                                // IsNotValid set are excluded.
                                var resources = dbProgressRegister.ExecuteTable("SELECT * FROM dbCatalog.dbo.Resource" + (linkInfo.LinkType == ELinkType.tkdb ? "_TKDB" : "") + " AS r (NOLOCK) WHERE r.TPID = @TPID AND r.IsNotValid = 0", new TParamInfo("@TPID", TPID))
                                    .Rows.Cast<DataRow>().Select(i =>
                                        new { ResourceID = (int)i["ResourceID"], UrlLink = (string)i["UrlLink"], Description = (string)i["Description"] });

                                var resourceArr = resources.ToArray();
                                // A product with no valid resources is dropped. continue skips the
                                // RemoveAt at the end of the loop, which would otherwise remove a
                                // second item.
                                if (resourceArr.Length == 0) { prod_Kind.RemoveAt(n); continue; }

                                // One resource of the product is chosen at random, and its ID is
                                // what gets stored.
                                var resource = resourceArr[GetRand(resourceArr.Length)];

                                linkInfo.ResourceID = resource.ResourceID;
                                linkInfo.TPID = TPID;
                                if (productKind == 185)
                                {
                                    linkInfo.ThemeName = resource.Description;
                                }
                                break;
                            }

                            prod_Kind.RemoveAt(n);
                        }
                        // Stops scanning the remaining kinds once this kind produced an accepted
                        // candidate.
                        if (linkInfo.TPID != -1) break;
                    }
                }
                if (linkInfo.TPID == -1) throw new Exception("Не удалось определить материал для штудирования.");

                // Persists the choice so that later calls and later requests reuse it. SaveSession
                // writes the session out immediately.
                session = linkInfo.ToByteArray();
                StudySession.SetState(2, session);
                this.Controller.Services.GetService<IStudySessionLoader>().SaveSession(StudySession);
            }
            else if (fromOtherSession)
            {
                // Copies the material borrowed from the other session into this session so that
                // the next call finds it locally.
                this.StudySession.SetState(2, session);
                this.Controller.Services.GetService<IStudySessionLoader>().SaveSession(StudySession);
            }
            // Every path decodes from the stored bytes, so only the fields kept by ToByteArray
            // carry over. The fields below are recomputed on each call.
            linkInfo = ReferatLinkInfo.FromByteArray(session);

            {
                switch (linkInfo.LinkType)
                {
                    // These three link types share the product lookup and the author-based
                    // caption.
                    case ELinkType.workBook:
                    case ELinkType.tkdb:
                    case ELinkType.refRecArticle:
                        {
                            var productWB = TPLoader.GetItem(linkInfo.TPID) as ITrainingProduct;
                            if (productWB == null)
                            {
                                throw new Exception("Материал для выполнения учебного продукта не найден.");
                            }
                            if (String.IsNullOrEmpty(linkInfo.ThemeName))
                            {
                                linkInfo.ThemeName = productWB.TPName;
                            }
                            IEnumerable<DataRow> authors = dbProgressRegister.ExecuteTable(@"SELECT a.LastName + ' ' + a.FirstName + ' ' + a.MiddleName AS FIO FROM dbCatalog.dbo.AuthorTPMap AS at INNER JOIN dbCatalog.dbo.Author AS a ON a.AuthorID = at.AuthorID WHERE at.TPID = @TPID ",
                                          new TParamInfo("@TPID", linkInfo.TPID)).Rows.Cast<DataRow>();
                            string[] names = authors.Select(i => (string)i["FIO"]).ToArray();
                            // Example: authors "Ivanov Ivan Ivanovich" and "Petrov Petr Petrovich"
                            // with product "Name" give "Ivanov Ivan Ivanovich, Petrov Petr
                            // Petrovich. Name". With no authors the caption is ". Name".
                            linkInfo.TPCaption = string.Join(", ", names) + ". " + productWB.TPName;
                            if (linkInfo.LinkType == ELinkType.workBook)
                            {
                                // The url points back to this player through getblob with
                                // id=materials, which GetAdditionalData answers.
                                linkInfo.url = "getblob.aspx?sessionID=" + this.StudySession.StudySessionID + "&id=materials";
                                // First throws when the directory holds no .doc* file.
                                if (String.IsNullOrEmpty(linkInfo.fileName) && productWB.Content != null)
                                {
                                    linkInfo.fileName = Directory.GetFiles((string)productWB.Content, "*.doc*").First();
                                }
                                if (productWB.Content == null && !String.IsNullOrEmpty(linkInfo.fileName))
                                {
                                    productWB.Content = Path.GetDirectoryName(linkInfo.fileName);
                                }
                            }
                            else if (linkInfo.LinkType == ELinkType.refRecArticle)
                            {
                                // First throws when the stored ResourceID no longer matches a
                                // Resource row.
                                var resources = dbProgressRegister.ExecuteTable("SELECT UrlLink FROM dbCatalog.dbo.Resource AS r WHERE r.ResourceID = @ResourceID",
                                        new TParamInfo("@ResourceID", linkInfo.ResourceID))
                                    .Rows.Cast<DataRow>().Select(i =>
                                        new { UrlLink = (string)i["UrlLink"] }).First();
                                linkInfo.url = resources.UrlLink;
                                linkInfo.fileName = resources.UrlLink;
                            }
                            else
                            {
                                // For tkdb the url is "lib_" followed by the URL-encoded UrlLink,
                                // and the file name is that same string.
                                linkInfo.url = "lib_" + HttpUtility.UrlEncode((string)dbProgressRegister.ExecuteScalar("SELECT UrlLink FROM dbCatalog.dbo.Resource AS r WHERE r.ResourceID = @ResourceID",
                                    new TParamInfo("@ResourceID", linkInfo.ResourceID)));
                                linkInfo.fileName = linkInfo.url;
                            }
                            break;
                        }
                    case ELinkType.refRec:
                        {
                            var resources = dbProgressRegister.ExecuteTable("SELECT Description, UrlLink FROM dbCatalog.dbo.Resource AS r WHERE r.ResourceID = @ResourceID",
                                    new TParamInfo("@ResourceID", linkInfo.ResourceID))
                                .Rows.Cast<DataRow>().Select(i =>
                                    new
                                    {
                                        Description = (string)i["Description"],
                                        UrlLink = (string)i["UrlLink"]
                                    }).First();
                            // A theme already stored in the link info wins, but the caption is
                            // always the resource description.
                            if (String.IsNullOrEmpty(linkInfo.ThemeName))
                            {
                                linkInfo.ThemeName = resources.Description;
                            }
                            linkInfo.TPCaption = resources.Description;
                            linkInfo.url = resources.UrlLink;
                            linkInfo.fileName = resources.UrlLink;
                            break;
                        }
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                return linkInfo;
            }
        }
        protected override void ValidateResult()
        {
            // Slot 1 holds the uploaded document body, read through the session loader rather than
            // the in-memory session.
            var docbody = Controller.Services.GetService<IStudySessionLoader>().GetState(StudySession.StudySessionID, 1);

            ValidateDoc(docbody);
        }

        /// <summary>
        /// Rejects documents shorter than 5400 characters, counted with spaces. The count comes
        /// from the document's built-in properties, and the failure is reported as a
        /// TracedException with the minimum filled in.
        /// </summary>
        protected override void ValidateDoc(byte[] docbody)
        {
            int cnt = 0;

            CheckAsposeLicense();

            using (var stream = new MemoryStream(docbody))
            {
                // LoadFormat.Doc makes Aspose read the stream as a binary Word document.
                var doc = new Document(stream, new Aspose.Words.LoadOptions() { LoadFormat = LoadFormat.Doc });
                cnt = doc.BuiltInDocumentProperties.CharactersWithSpaces;
                //проверка символов
                int minCount = 5400;
                if (cnt < minCount)
                {
                    throw new TracedException(string.Format(rsStrings.MinTextLengthValidateMessageRecence, minCount));
                }
            }
        }

        #endregion

        #region Methods - private
        /// <summary>
        /// Получить число в диапазоне 0<=r<count
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        private int GetRand(int count)
        {
            // Returns a value in 0..count-1. Callers here pass only counts of at least 1, because
            // a non-empty list or array has been checked first.
            return _r.Next(count);
        }

        /// <summary>
        /// Обработка запросов с клиентской стороны
        /// </summary>
        /// <param name="AdditionalDataID"></param>
        /// <returns></returns>
        public override object GetAdditionalData(string AdditionalDataID)
        {
            // The base player handles an ID first; only IDs it returns null for are handled here.
            object res = base.GetAdditionalData(AdditionalDataID);
            if (res != null)
                return res;
            else if (AdditionalDataID == "materials")
            {
                ReferatLinkInfo linkInfo = GetLinkInfo();

                // A file name containing '?' is treated as a wildcard pattern in its directory and
                // resolved to the first match. First throws when nothing matches.
                if (linkInfo.fileName.Contains("?"))
                    linkInfo.fileName = Directory.GetFiles(Path.GetDirectoryName(linkInfo.fileName), Path.GetFileName(linkInfo.fileName)).First();

                TWebResource res1 = new TWebResource()
                {
                    Content = File.ReadAllBytes(linkInfo.fileName),
                    FileName = Path.GetFileName(linkInfo.fileName)
                };

                return res1;
            }
            else if (AdditionalDataID == "template_rr")
            {
                // The blank template is read from the application's Templates folder on every
                // request.
                TWebResource res1 = new TWebResource()
                {
                    Content = File.ReadAllBytes(HttpContext.Current.Server.MapPath("~/Templates/Шаблон на реферат-рецензию.doc")),
                    FileName = "Шаблон_реферата_рецензии.doc"
                };
                return res1;
            }
            return null;
        }
        #endregion

        #region Methods - protected
        /// <summary>
        /// Handles the upload: validate, then in one transaction create the term topic and the
        /// creative work, evaluate the self-ratings, link the material, and commit and finish.
        /// Every failure rolls the transaction back and reloads the session.
        /// </summary>
        public virtual void ProcessDocument_disableNorm(byte[] fileBytes, string fileName, int markKindID = 10, decimal? originalityPercent = null, byte[] apAttachmentfileBytes = null)
        {
            try
            {
                // Validation runs before any database work, so a document that is too short
                // changes nothing.
                ValidateDoc(fileBytes);


                // Takes the newest ready template for the product kind. Casting a null result to
                // int throws, so a missing template aborts the upload through the generic catch.
                var templateId = (int)Controller.Services.GetService<IDbManager>()["dbBELRONOResult"]
                    .ExecuteScalar(@" select top 1 WorkTemplateID " +
                                  " from dbProgressDoc..WorkTemplate (nolock) " +
                                  " where TPKindID=@TPKindID and " +
                                  " Ready=1 order by ActionDateOfPreviousVersion desc",
                                  new TParamInfo("@TPKindID", this.StudySession.TrainingProduct.TPKindID));
                // Set on the in-memory session only; the session is replaced by a fresh load after
                // the work is stored.
                this.StudySession.ProcComplete = 100;
                // The transaction spans the term topic, the creative work and its resource link,
                // and is committed only after the ratings pass.
                Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].BeginTransaction();
                var linkInfo = GetLinkInfo();
                object termTopicID = Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].ExecuteScalar(
                    @"
                EXEC pr_SaveNewTermTopicFromReferat_v @Theme, @LessonID, @TPID
",
                    new TParamInfo("@Theme", linkInfo.ThemeName),
                    new TParamInfo("@LessonID", this.StudySession.LessonID),
                    new TParamInfo("@TPID", this.StudySession.TPID));

                var dsDataTables = new DataTable[10];
                DataSet appSerWQ = new DataSet();
                for (int i = 0; i < 10; i++)
                {
                    dsDataTables[i] = appSerWQ.Tables.Add();
                }
                // A markKindID of 2 is passed through, and any other value is replaced by the
                // evaluator's mark kind. A missing originality percent and a null or empty
                // attachment both become DBNull.
                Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].ExecuteTables(dsDataTables, "EXEC pr_AddCreativeWork @StudySessionID,@Theme,@TermTopicID,@technolog,@roomnumber,@WorkTemplateID,@Report,@WorkFile,@WorkFileName,@MarkKindID,@OriginalityPercent,@APAttachmentReport",
                                                   new TParamInfo("@StudySessionID", this.StudySession.StudySessionID),
                                                   new TParamInfo("@Theme", linkInfo.ThemeName),
                                                   new TParamInfo("@TermTopicID", termTopicID),
                                                   new TParamInfo("@technolog", "Комбат"),
                                                   new TParamInfo("@roomnumber", "Комбат"),
                                                   new TParamInfo("@WorkTemplateID", templateId),
                                                   new TParamInfo("@Report", DBNull.Value),
                                                   new TParamInfo("@WorkFile", fileBytes),
                                                   new TParamInfo("@WorkFileName", fileName),
                                                   new TParamInfo("@MarkKindID", markKindID == 2 ? 2 : Controller.Services.GetService<IMarkEvaluator>().GetMarkKind(StudySession).MarkKindID),
                                                   new TParamInfo("@OriginalityPercent", originalityPercent.HasValue ? (double)originalityPercent.Value : (object)DBNull.Value),
                                                      new TParamInfo("@APAttachmentReport", apAttachmentfileBytes != null && apAttachmentfileBytes.Length > 0 ? apAttachmentfileBytes : (object)DBNull.Value));

                // Reloads the session so that its state reflects what pr_AddCreativeWork wrote.
                this.StudySession = Controller.Services.GetService<IStudySessionLoader>().GetStudySession(this.StudySession.StudySessionID);

                // Ten tables receive the procedure's result sets. The work ID is read from the
                // last one that has exactly one row and at least one column, which gives a
                // single-element array.
                var WorkIDs = new Guid[] { new Guid(dsDataTables.Where(x => x.Rows.Count == 1 && x.Columns.Count > 0).Last().Rows[0]["CreativeWorkID"].ToString()) };

                Func<int, IEnumerable<int>> numbers = null;
                // Recursively yields 0..n-1, so numbers(1) gives [0], one index per work ID.
                numbers = new Func<int, IEnumerable<int>>(n =>
                {
                    return n > 0 ? new List<int>(numbers(n - 1)).Concat(new int[] { n - 1 }) : new int[0];
                });
                var arr = numbers(WorkIDs.Length).Select(i =>
                {
                    Rating r;
                    // Each work's self-rating is JSON in slot RATING_SELF_START_POSITION + i,
                    // which is slot 61 for the first work.
                    var bytes = StudySession.GetState(RATING_SELF_START_POSITION + i);
                    using (var stream = new MemoryStream())
                    {
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Position = 0;
                        var des = new DataContractJsonSerializer(typeof(Rating));
                        r = (Rating)des.ReadObject(stream);
                    }
                    return r;
                }).ToArray();
                Evaluator evaluator = new Evaluator(Controller);

                string[] errors = null;
                // Every rating must be valid. errors ends up holding the output of the last rating
                // checked, which is the only rating when there is a single work.
                if (arr.Count(r => !Rating.IsValid(r, out errors)) == 0)
                {
                    for (int i = 0; i < arr.Length; i++)
                    {
                        // A rating whose Delicts are exactly [0] is scored by the evaluator; any
                        // other set of delicts gives status 2.
                        var DocStatusId = arr[i].Delicts.Count == 1 && arr[i].Delicts.First() == 0 ? evaluator.Evaluate(WorkIDs[i], arr[i], int.Parse(this.StudySession.StudyContractID), true) : 2;
                        // Overwrites the JSON rating in the same slot with its binary form, which
                        // carries the status.
                        this.StudySession.SetState(RATING_SELF_START_POSITION + i, Rating.WriteBinary(arr[i], DocStatusId));
                    }

                    // Work GUIDs go into consecutive slots starting at 101.
                    int pos = WORKID_START_POSITION;
                    Array.ForEach(WorkIDs, cwid =>
                    {
                        this.StudySession.SetState(pos++, cwid.ToByteArray());
                    });

                    Controller.Services.GetService<IStudySessionLoader>().SaveSession(StudySession);

                    Array.ForEach(WorkIDs, (cwid) =>
                    {
                        int tpkid = -1;
                        // Maps the link type back to a product kind. A material chosen from kind
                        // 212 is stored as workBook, so it is recorded here as kind 1; an unknown
                        // type gives -1.
                        switch (linkInfo.LinkType)
                        {
                            case ELinkType.tkdb:
                                {
                                    tpkid = 145;
                                }
                                break;
                            case ELinkType.workBook:
                                {
                                    tpkid = 1;
                                }
                                break;
                            case ELinkType.refRecArticle:
                                {
                                    tpkid = 212;
                                }
                                break;
                            case ELinkType.refRec:
                                {
                                    tpkid = 185;
                                }
                                break;
                            default:
                                break;
                        }
                        int? resourceID = null;

                        // Kinds 1 and 212 pass the TPID as the resource and kinds 145 and 185 pass
                        // ResourceID. Kind -1 passes null.
                        if (new int[] { 1, 212 }.Contains(tpkid))
                        {
                            resourceID = linkInfo.TPID;
                        }
                        else if (new int[] { 145, 185 }.Contains(tpkid))
                        {
                            resourceID = linkInfo.ResourceID;
                        }

                        Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].ExecuteNonQuery(@"
                            EXEC pr_Add_CreativeWorkResource_v @CreativeWorkID, @TPKindID, @ResourceID
                        ",
                                new TParamInfo("@CreativeWorkID", cwid),
                                new TParamInfo("@TPKindID", tpkid),
                                new TParamInfo("@ResourceID", resourceID));
                    });

                    Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].CommitTransaction();

                    this.StudySession = Controller.Services.GetService<IStudySessionLoader>().GetStudySession(this.StudySession.StudySessionID);
                    // Finish runs only after the commit and a fresh session load.
                    Finish();
                }
                else
                {
                    // An invalid rating with error text throws, and the generic catch rolls back.
                    // With no error text the method returns without committing, and the finally
                    // block rolls the transaction back.
                    if (errors != null && errors.Length > 0)
                    {
                        throw new Exception(String.Join(",", errors));
                    }
                }
            }
            catch (DataAccessException ex)
            {
                // Data-access failures are rolled back and reported to the user as a generic
                // server-overload message; the detail goes only to the trace.
                if (Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].InTransaction)
                {
                    Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].RollBackTransaction();
                }
                this.StudySession = Controller.Services.GetService<IStudySessionLoader>().GetStudySession(this.StudySession.StudySessionID);
                Trace.TraceError("Сервер перегружен, попробуйте приложить работы позднее: {0}", ex.Message);
                throw new Exception("Сервер перегружен, попробуйте приложить работы позднее");
            }
            catch (Exception ex)
            {
                // Any other failure is rolled back and rethrown as a TracedException that carries
                // the full exception text.
                if (Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].InTransaction)
                {
                    Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].RollBackTransaction();
                }
                this.StudySession = Controller.Services.GetService<IStudySessionLoader>().GetStudySession(this.StudySession.StudySessionID);
                throw new TracedException(ex.ToString());
            }
            finally
            {
                // Rolls back any transaction still open on exit, such as the quiet return for
                // invalid ratings without error text.
                if (Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].InTransaction)
                {
                    Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].RollBackTransaction();
                }
            }
        }
        #endregion
    }
}
