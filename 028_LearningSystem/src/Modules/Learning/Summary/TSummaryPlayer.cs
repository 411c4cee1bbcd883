/*
 * Runs a study session in which the student uploads a Word document that is checked before the
 * session can finish. The uploaded bytes live in session state slot 1 and the file name in slot
 * 50. Both are written by SaveDoc and persisted through the session loader service. Finish rejects
 * documents shorter than 9300 characters with spaces or without a hyperlink. For test products of
 * the two listed lesson subkinds, it also reads and validates a JSON review rating, then sets the
 * mark kind and raises OnLearningFinished.
 */
using System;
using System.Linq;
using System.Text;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.BaseEngine.Interfaces;
using System.IO;
using Campus.BaseEngine.Utils;
using Aspose.Words;
using System.Runtime.Serialization.Json;
using System.Data;
using Campus.Catalog.ProductTypes.Common;

namespace Campus.Learning.Summary
{
    public class TSummaryPlayer : ILearningProductPlayer
    {
        public TSummaryPlayer(IStudySession StudySession, IController Controller)
        {
            // Both dependencies are required, and a null argument throws before any property is
            // assigned.
            if (StudySession == null) throw new ArgumentNullException("StudySession");
            if (Controller == null) throw new ArgumentNullException("Controller");
            this.StudySession = StudySession;
            this.Controller = Controller;
        }
        
        public IController Controller { get; private set; }

        public IStudySession StudySession { get; protected set; }

        public void Start()
        {
            StudySession.StudySessionStatus = EStudySessionStatus.ProcStarted;
            Controller.Services.GetService<Campus.Learning.Common.TableLoaders.IStudySessionLoader>().SaveSession(StudySession);
        }

        public void Finish()
        {
            // A failed check throws, so ProcComplete, the mark kind and the event below stay
            // untouched.
            ValidateResult();
            StudySession.ProcComplete = 100;

            if (StudySession.TrainingProduct.TPKindID == (int)ETrainingProductKind.TP_Test)
            {
                if (new int[] { (int)ELessonSubKind.LSK_Czit_UM1, (int)ELessonSubKind.LSK_Czit_UM2 }.Contains(StudySession.LessonSubKindID))
                {
                    // ValidateReviewTP also runs inside ValidateResult, and here it is called
                    // again only to get the parsed rating, which is written back in binary form at
                    // the same state position.
                    ReviewTPRating val = ValidateReviewTP();
                    if (val != null)
                    {
                        StudySession.SetState(SummaryControl.REVIEWTP_POSITION, ReviewTPRating.WriteBinary
                            (val as ReviewTPRating));
                    }
                }
            }

            // Only ReferatRecensePlayer and its subclasses ask IMarkEvaluator for the mark kind,
            // and every other player gets the fixed value 6.
            if (this is ReferatRecensePlayer)
            {
                StudySession.MarkKindID = Controller.Services.GetService<Learning.Common.Evaluators.IMarkEvaluator>().GetMarkKind(StudySession).MarkKindID;                
            }
            else
            {
                StudySession.MarkKindID = 6;
            }
            LearningFinish();
        }

        public event EventHandler<FinishSessionArgs> OnLearningFinished;

        protected void LearningFinish()
        {
            // Handlers receive null instead of a FinishSessionArgs instance.
            if (OnLearningFinished != null)
                OnLearningFinished(this, null);
        }

        protected virtual void ValidateResult()
        {
            // Slot 1 is the document stored by SaveDoc, so an empty or missing slot means nothing
            // was uploaded.
            byte[] Bytes = Controller.Services.GetService<Campus.Learning.Common.TableLoaders.IStudySessionLoader>().GetState(StudySession.StudySessionID, 1);
            if (Bytes == null || Bytes.Length == 0)
            {
                throw new TracedException("Для завершения занятия необходимо загрузить файл!");
            }
            int SymbolsCount = 0;
            using (MemoryStream stream = new MemoryStream(Bytes))
            {
                // The bytes are loaded with the Doc load format set explicitly.
                var doc = new Aspose.Words.Document(stream, new LoadOptions()
                {
                    LoadFormat = LoadFormat.Doc
                });                
                // A stored count of zero triggers a recount, so the check reflects the actual
                // text: 9299 characters fails, 9300 passes.
                if (doc.BuiltInDocumentProperties.CharactersWithSpaces == 0) doc.UpdateWordCount();
                SymbolsCount = doc.BuiltInDocumentProperties.CharactersWithSpaces;
                int MINIMUM_SYMBOLS_COUNT = 9300;                                
                if (SymbolsCount < MINIMUM_SYMBOLS_COUNT) throw new TracedException(String.Format(rsStrings.MinTextLengthValidateMessage, MINIMUM_SYMBOLS_COUNT));
                if (!WordHyperlink.HyperlinksExist(doc)) throw new TracedException(rsStrings.LinkInTextValidateMessage);
            }

            // The returned rating is discarded here, and the call only throws when the rating is
            // missing where required or invalid.
            ValidateReviewTP();
        }

        private ReviewTPRating ValidateReviewTP()
        {
            ReviewTPRating val = null;
            if (StudySession.TrainingProduct.TPKindID == (int)ETrainingProductKind.TP_Test)
            {
                if (new int[] { (int)ELessonSubKind.LSK_Czit_UM1, (int)ELessonSubKind.LSK_Czit_UM2 }.Contains(StudySession.LessonSubKindID))
                {
                    byte[] reviewMarks = Controller.Services.GetService<Campus.Learning.Common.TableLoaders.IStudySessionLoader>().GetState
                            (StudySession.StudySessionID, SummaryControl.REVIEWTP_POSITION);
                    if (reviewMarks == null || reviewMarks.Length == 0)
                    {
                        // When no rating is stored, a query for products of this contract and
                        // lesson decides the outcome: any row with TPKindID 1 makes the missing
                        // rating an error, and otherwise null is returned and Finish stores
                        // nothing.
                        var Service = Controller.Services.GetService<Campus.BaseEngine.DataAccess.IDbManager>()["dbProgressRegister"];
                        string sql = string.Format(rsStrings.GetSummaryProducts, StudySession.StudyContractID, StudySession.LessonID);
                        DataTable Data = Service.ExecuteTable(sql);
                        if (Data.Select("TPKindID = 1").Length>0)
                        {
                            throw new Exception("Для завершения занятия необходимо оценить юниту!");
                        }
                        return null;
                    }
                    
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // The stream is rewound to position 0 so ReadObject parses from the first
                        // byte.
                        ms.Write(reviewMarks, 0, reviewMarks.Length);
                        ms.Position = 0;
                        DataContractJsonSerializer ser =
                            new DataContractJsonSerializer(
                            typeof(ReviewTPRating));

                        val =
                            (ReviewTPRating)ser.ReadObject(ms);
                        string[] error;
                        // The validation messages are joined with semicolons into a single
                        // exception text.
                        if (!ReviewTPRating.IsValid(val,out error))
                        {
                            val = null;
                            throw new TracedException(string.Join(";", error));
                        }
                    }
                }
            }
            return val;
        }

        /// <summary>
        /// Empty hook that subclasses can override to throw and reject an upload, and only the
        /// two-argument SaveDoc calls it.
        /// </summary>
        protected virtual void ValidateDoc(byte[] docbody)
        {
        }

        public virtual object GetAdditionalData(string AdditionalDataID)
        {
            // The id "template" returns the built-in template resource without touching the file
            // system.
            if (AdditionalDataID == "template")
                return new TWebResource()
                {                    
                    Content = rsStrings.Шаблон_штудирования,
                    FileName = "Шаблон_штудирования.doc"
                };
            // Path.GetFileName strips directory parts, so an id like "sub/x.pdf" resolves to x.pdf
            // inside the product's Content folder, and a missing file yields null.
            string file = Path.Combine((string)StudySession.TrainingProduct.Content, Path.GetFileName(AdditionalDataID));
            if (File.Exists(file))
                return new TWebResource() { Content = File.ReadAllBytes(file), FileName = Path.GetFileName(file) };

            return null;
        }

        public void CheckSession()
        {
        }

        public void SaveDoc(byte[] fileBytes)
        {
            // This overload stores the bytes without calling ValidateDoc and leaves the file name
            // in slot 50 unchanged.
            StudySession.SetState(1, fileBytes);
            Controller.Services.GetService<Campus.Learning.Common.TableLoaders.IStudySessionLoader>().SaveSession(StudySession);
        }

        public void SaveDoc(byte[] fileBytes, string fileName)
        {
            ValidateDoc(fileBytes);
            StudySession.SetState(1, fileBytes);
            // The file name is stored as UTF-8 bytes in slot 50, beside the document in slot 1.
            StudySession.SetState(50, Encoding.UTF8.GetBytes(fileName));
            Controller.Services.GetService<Campus.Learning.Common.TableLoaders.IStudySessionLoader>().SaveSession(StudySession);
        }

        public bool HasDoc()
        {
            // Uses the same slot 1 emptiness test that ValidateResult applies first.
            var doc = Controller.Services.GetService<Campus.Learning.Common.TableLoaders.IStudySessionLoader>().GetState(StudySession.StudySessionID, 1);
            return doc != null && doc.Length > 0;
        }
    }
}
