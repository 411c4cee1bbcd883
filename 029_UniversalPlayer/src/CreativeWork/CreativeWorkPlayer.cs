/*
 * Runs the creative-work lesson: a student uploads a document, it is checked and stored, and their
 * self-review is scored. Start marks the session started. GetCurrentTheme resolves the work's
 * theme and caches its TermTopicID in a session state slot. ProcessDocument checks the file
 * against the theme, then stores it through pr_AddCreativeWork inside a dbBELRONOResult
 * transaction. It next reads the JSON self-review ratings from state slots starting at 61, scores
 * them with Evaluator, and writes the marks and new work ids back into state. Finally it saves,
 * commits and raises OnLearningFinished through Finish. The web-session key "CreativeWorkReport"
 * holds the check report HTML for GetAdditionalData to serve; Finish and Dispose clear it.
 */
using System;
using Campus.Learning.Review;
using System.IO;

using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.DataAccess.Exceptions;
using Campus.BaseEngine.Interfaces;
using Campus.CheckRequirements;
using Campus.CheckRequirements.Common;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.TableLoaders;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.CreativeWork
{
    public class CreativeWorkPlayer: ILearningProductPlayer,ISelfDisAllowWorker,IDisposable,IResultRendered,IAntiplagiantConfirmation
    {

        public CreativeWorkPlayer(IStudySession StudySession,IController Controller)
        {
            this.Controller   = Controller;
            this.StudySession = StudySession;
        }

        public IController Controller { get; private set; }
        public IStudySession StudySession { get; internal set; }

        /// <summary>
        /// Creates, loads and registers one CheckRequirementsController per service container on
        /// first use. The lock on Controller.Services keeps two concurrent first calls from both
        /// registering one. LoadValidators runs before registration, so callers never see an
        /// unloaded instance.
        /// </summary>
        public CheckRequirementsController checkService
        {
            get
            {
                lock (Controller.Services)
                {
                    if (!Controller.Services.ContainsService(typeof(CheckRequirementsController)))
                    {
                        CheckRequirementsController checkService = new CheckRequirementsController();
                        checkService.LoadValidators();
                        Controller.Services.RegisterService(typeof(CheckRequirementsController), checkService);
                    }

                    return Controller.Services.GetService<CheckRequirementsController>();                    
                }
            }
        }

        /// <summary>
        /// Запись начала учебной сессии
        /// </summary>
        public void Start()
        {
            // Only the Denied and NotStarted statuses move to Started and are saved. A session in
            // any other status is left alone and is not written.
            if(StudySession.StudySessionStatus == EStudySessionStatus.Denied || StudySession.StudySessionStatus == EStudySessionStatus.NotStarted)
            {
                StudySession.StudySessionStatus = EStudySessionStatus.Started;
                Controller.Services.GetService<IStudySessionLoader>().SaveSession(StudySession);
            }
        }

        /// <summary>
        /// Вернуть текущую тему в виде идентификатора из таблицы fa_Term или из таблицы diplom
        /// </summary>
        /// <returns></returns>
        public ThemeModel GetCurrentTheme()
        {
            // The slot holds a TermTopicID as 4 bytes from BitConverter, so both write and read
            // use the machine's byte order.
            byte[] themeBytes = StudySession.GetState((int)CustomStateRecord.CreativeWorkTheme);
            ThemeModel theme = null;
            if (themeBytes == null || themeBytes.Length == 0)
            {
                // PersonalLesson must be a NorlavexProgressRegister.PersonalLessonRow. Otherwise
                // the "as" cast yields null and the member chain throws NullReferenceException.
                int ModDiscipID = (StudySession.PersonalLesson as NorlavexProgressRegister.PersonalLessonRow).lst_ModuleRow.lst_ModDiscipVersionRow.ModDiscipID;
                DataTable res = Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].ExecuteTable ( 
                    "exec pr_GetCreativeWorkTheme  @StudyContractID, @LessonID, @LessonSubKindID, @TPID, @ModDiscipID",
                            new TParamInfo("@StudyContractID",StudySession.StudyContractID),
                            new TParamInfo("@LessonID",StudySession.LessonID),
                            new TParamInfo("@LessonSubKindID",StudySession.LessonSubKindID),
                            new TParamInfo("@TPID",StudySession.TPID),
                            new TParamInfo("@ModDiscipID",ModDiscipID));
                if (res.Rows.Count == 0)
                {
                    throw new Exception("Не удалось определить тему творческой работы.");
                }
                // A NULL TermTopicID becomes null. ExtendedName is empty when the procedure
                // returns no ExtendedTheme column.
                theme = new ThemeModel()
                {
                    Name = (string)res.Rows[0]["Theme"],
                    TermTopicID = res.Rows[0]["TermTopicID"] != DBNull.Value ? (int?)res.Rows[0]["TermTopicID"] : null,
                    ExtendedName = res.Rows[0].Table.Columns.Contains("ExtendedTheme") ? (string)res.Rows[0]["ExtendedTheme"] : ""
                };
                // Only themes with a TermTopicID are cached. A theme without one leaves the slot
                // empty, so the procedure runs again on every call.
                if (theme.TermTopicID.HasValue)
                {
                    StudySession.SetState((int)CustomStateRecord.CreativeWorkTheme, BitConverter.GetBytes(theme.TermTopicID.Value));
                    Controller.Services.GetService<IStudySessionLoader>().SaveSession(StudySession);
                }
            }
            else
            {
                int TermTopicID = BitConverter.ToInt32(themeBytes, 0);
                // On the cached path, these LessonSubKindIDs are resolved through
                // pr_GetDiplomExtendedTheme, and all others through fa_TermTopic. The name may
                // therefore differ from the one the first call returned.
                if( new int[]{ 121, 123, 124, 173, 177 }.Contains(StudySession.LessonSubKindID))
                {
                   // StudyContractID is held as a string; int.Parse throws FormatException if it
                   // is not numeric.
                   theme = GetExtendedTheme(int.Parse(StudySession.StudyContractID), StudySession.LessonSubKindID, TermTopicID); 
                }
                else
                {
                   theme = GetTheme(TermTopicID); 
                }

            }
            return theme;
        }

        /// <summary>
        /// Plain dictionary lookup; ExtendedName is left null.
        /// </summary>
        private ThemeModel GetTheme(int termTopicID)
        {
            DataTable res = Controller.Services.GetService<IDbManager>()["dbDictionary"].ExecuteTable ( "select * from fa_TermTopic where TermTopicID=" + termTopicID );               
            if (res.Rows.Count == 0)
            {
                throw new Exception("Тема не найдена в справочнике тем " + termTopicID);
            }
            return new ThemeModel()
            {
                Name = (string)res.Rows[0]["Name"],
                TermTopicID = (int?)res.Rows[0]["TermTopicID"]
            };
        }

        private ThemeModel GetExtendedTheme(int studyContractID, int lessonSubKindID, int termTopicID)
        {
            DataTable res = Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].ExecuteTable ( 
                    "exec pr_GetDiplomExtendedTheme @StudyContractID, @LessonSubKindID, @TermTopicID",
                        new TParamInfo("@StudyContractID", studyContractID),
                        new TParamInfo("@LessonSubKindID", lessonSubKindID),
                        new TParamInfo("@TermTopicID", termTopicID));
            if (res.Rows.Count == 0)
            {
                throw new Exception("Не удалось определить тему творческой работы.");
            }
            return new ThemeModel()
            {
                Name = (string)res.Rows[0]["Theme"],
                TermTopicID = (int?)res.Rows[0]["TermTopicID"],
                ExtendedName = (string)res.Rows[0]["ExtendedTheme"]
            };
        }

        public event EventHandler<FinishSessionArgs> OnLearningFinished;

        /// <summary>
        /// Clears the stored check report before raising the event. Handlers get null event args
        /// and must cope with that.
        /// </summary>
        public void Finish()
        {
            HttpContext.Current.Session["CreativeWorkReport"] = null;
            if (OnLearningFinished != null)
            {
                OnLearningFinished(this, null);
            }
        }

        /// <summary>
        /// "template" returns the newest Ready template for the product's TPKindID, ordered by
        /// Version descending; with no such row, Content is null. "report_N" returns entry N of the
        /// stored report array as UTF-8, so "report_2" becomes "2" and index 2. It throws if no
        /// report is stored or N is out of range. A value like "report2" is not parsed and falls
        /// through to NotImplementedException.
        /// </summary>
        public object GetAdditionalData(string AdditionalDataID)
        {
            IDbManager dbm = Controller.Services.GetService<IDbManager>();

            if (AdditionalDataID == "template")
            {
                return new TWebResource()
                {
                    Content     = (byte[])dbm["dbProgressDoc"].ExecuteScalar("SELECT TOP 1 [Template] FROM WorkTemplate AS wt WHERE wt.TPKindID = "+StudySession.TrainingProduct.TPKindID+" AND wt.Ready=1  ORDER BY wt.Version desc"),
                    ContentType = "application/word",
                    FileName    = "template.doc"
                };
            }
            else if (AdditionalDataID.StartsWith("report") && int.TryParse(AdditionalDataID.Replace("report_", ""), out int i))
            {
                return new TWebResource
                {
                    Content = System.Text.Encoding.UTF8.GetBytes(((string[])HttpContext.Current.Session["CreativeWorkReport"])[i]),
                    ContentType = "application/word",
                    FileName = "report.doc"
                };
            }
            else
            {
                throw new NotImplementedException();
            }
            
        }

        /// <summary>
        /// Base slot numbers in session state: the rating for work i sits at 61+i and its
        /// CreativeWorkID at 101+i.
        /// </summary>
        public static readonly int RATING_SELF_START_POSITION = 61;
        public static readonly int WORKID_START_POSITION      = 101;
        public void CheckSession(){}

        public bool SelfRecordComplete { get; set; }
        public string SelfRecordRedirectUrl { get; set; }
        /// <summary>
        /// Применить анти-плагиат
        /// </summary>
        public bool NeedAntiplagiantConfirmation { get; set; }

        /// <summary>
        /// markKindID, originalityPercent and the plagiarism attachment go straight into
        /// pr_AddCreativeWork; a missing percent or an empty attachment is sent as DBNull.
        /// </summary>
        public virtual void ProcessDocument(byte[] fileBytes, string fileName, int markKindID = 10, decimal? originalityPercent = null, byte[] apAttachmentfileBytes = null)
        {
            try
            {
                ThemeModel Theme = GetCurrentTheme();
                // The check runs before the transaction begins, so an exception thrown here has
                // nothing to roll back. The catch blocks below still reload the session.
                CheckRequirementsController.TResult checkResult = checkService.Check(
                    Controller.Services.GetService<IDbManager>()["dbProgressDoc"].ConnectionString,
                    StudySession.TrainingProduct.TPKindID,
                    DateTime.Now,
                    fileBytes,
                    (Controller as TController).dsProgressRegister.edu_LessonSubkind.FindByLessonSubkindID(StudySession.LessonSubKindID).Name,
                    Path.GetExtension(fileName),
                    0,
                    StudySession.LessonID,
                    int.Parse(StudySession.StudyContractID),
                    Theme.Name,
                    "Combat");

                Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].BeginTransaction();
                // Ten empty tables receive the procedure's result sets; any that the procedure
                // does not fill stay empty.
                DataTable[] dsResult = new DataTable[10];

                DataSet tmp2 = new DataSet();
                for (int i = 0; i < 10; i++)
                {
                    dsResult[i] = tmp2.Tables.Add();
                }

                Campus.BaseEngine.DataAccess.IDataBase id = Controller.Services.GetService<IDbManager>()["dbBELRONOResult"];
                DataTable[] tables = dsResult;
                string sql = "EXEC pr_AddCreativeWork @StudySessionID,@Theme,@TermTopicID,@technolog,@roomnumber,@WorkTemplateID,@Report,@WorkFile,@WorkFileName,@MarkKindID,@OriginalityPercent,@APAttachmentReport";
                TParamInfo[] pars = new TParamInfo[]
                    {
                        new TParamInfo("@StudySessionID", StudySession.StudySessionID),
                        new TParamInfo("@Theme", Theme.Name),
                        new TParamInfo("@TermTopicID", Theme.TermTopicID.HasValue ? (object)Theme.TermTopicID : DBNull.Value),
                        new TParamInfo("@technolog", "Комбат"),
                        new TParamInfo("@roomnumber", "Комбат"),
                        new TParamInfo("@WorkTemplateID", checkResult.WorkTemplateID ),
                        new TParamInfo("@Report", System.Text.Encoding.UTF8.GetBytes(checkResult.HTML[0])),
                        new TParamInfo("@WorkFile", fileBytes),
                        new TParamInfo("@WorkFileName", fileName),
                        new TParamInfo( "@MarkKindID", markKindID ),
                        new TParamInfo("@OriginalityPercent", originalityPercent.HasValue ? (object)(double)originalityPercent.Value : DBNull.Value ),
                        new TParamInfo( "@APAttachmentReport", apAttachmentfileBytes != null && apAttachmentfileBytes.Length > 0 ? apAttachmentfileBytes : (object)(DBNull.Value) )
                    };

                id.ExecuteTables( @tables, @sql, pars );
                
                // The session is reloaded after the procedure, so the state reads and saves below
                // work on the stored copy.
                StudySession = Controller.Services.GetService<IStudySessionLoader>().GetStudySession(StudySession.StudySessionID);

                // The new CreativeWorkID is taken from the last result table with exactly one row
                // and at least one column. If there is no such table, Last throws
                // InvalidOperationException. Exactly one work id is produced.
                Guid[] workids = new Guid[] { new Guid( dsResult.Last( x => x.Rows.Count == 1 && x.Columns.Count > 0 ).Rows[0]["CreativeWorkID"].ToString() ) };

                // Recursively builds the sequence 0..n-1. For example, numbers(1) gives [0] and
                // numbers(3) gives [0, 1, 2].
                Func<int, IEnumerable<int>> numbers = null;
                numbers = (n) =>
                    {
                        if (n > 0)
                            return new List<int>(numbers(n - 1)) { n - 1 };
                        else
                            return new int[] { };
                    };

                // Reads slot 61+i as the JSON form of a Rating. An unset slot makes bytes.Length
                // throw NullReferenceException.
                Func<int, Rating> readRating = (i) => 
                    {
                        byte[] bytes = StudySession.GetState( RATING_SELF_START_POSITION + i );
                        using (MemoryStream ms = new MemoryStream())
                        {
                            ms.Write(bytes,0,bytes.Length);
                            ms.Position = 0;
                            System.Runtime.Serialization.Json.DataContractJsonSerializer jsonSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Rating));
                            return (Rating)jsonSerializer.ReadObject(ms);
                        }
                    };
                Rating[] ratings =numbers( workids.Length).Select(i=>readRating(i)).ToArray();

                Evaluator ev = new Evaluator(Controller);
                string[] errors = null; 
                // errors is overwritten by each IsValid call, so with the single rating it holds
                // that rating's messages. If a rating is invalid but reports no errors, neither
                // branch runs. The method then returns without committing, and the finally block
                // rolls back.
                if (ratings.Count(r => !Rating.IsValid(r,out errors)) == 0)
                {

                    for (int i = 0; i < ratings.Length; i++)
                    {
                        // The mark is computed only when Delicts holds exactly one entry and that
                        // entry is 0; any other Delicts content gives mark 2. The call passes the
                        // contract id with IsSelfReview true, so Evaluator skips the work lookup.
                        int mark = ratings[i].Delicts.Count == 1 && ratings[i].Delicts.First() == 0 ?
                            ev.Evaluate(workids[i], ratings[i],int.Parse(StudySession.StudyContractID),true) : 2;
                        // The JSON rating in the slot is replaced by Rating.WriteBinary output
                        // that carries the mark.
                        StudySession.SetState(RATING_SELF_START_POSITION + i, Rating.WriteBinary(ratings[i], mark));
                    }

                    int pos = WORKID_START_POSITION;
                    // Work ids are stored as 16-byte Guid arrays in consecutive slots from 101.
                    Array.ForEach(workids,cwid=>StudySession.SetState(pos++,cwid.ToByteArray()));
                    // Session state is saved before the transaction commits. If the commit throws,
                    // the catch blocks reload the session from storage.
                    Controller.Services.GetService<IStudySessionLoader>().SaveSession(StudySession);
                    Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].CommitTransaction();

                    // The session is reloaded after commit, so Finish and the event's handlers see
                    // the stored state.
                    StudySession = Controller.Services.GetService<IStudySessionLoader>().GetStudySession(StudySession.StudySessionID);
                    Finish();

                }
                else if(errors != null && errors.Length > 0)
                {
                    throw new Exception(string.Join(",", errors));
                }
            }
            catch ( DataAccessException )
            {
                // On a data-access failure, the open transaction is rolled back and the session
                // reloaded to drop in-memory state changes. The caller gets a general "server
                // overloaded" message instead of the original exception.
                if ( Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].InTransaction )
                {
                    Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].RollBackTransaction();
                }
                StudySession = Controller.Services.GetService<IStudySessionLoader>().GetStudySession(StudySession.StudySessionID);
                
                throw new Exception("Сервер перегружен, попробуйте приложить работы позднее");
             
            }
				catch ( NotCorrespondDocumentException ex )
				{
                    if (Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].InTransaction)
					{
                        Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].RollBackTransaction();
					}
					StudySession = Controller.Services.GetService<IStudySessionLoader>().GetStudySession( StudySession.StudySessionID );

					// The check report HTML is kept in the web session, where
					// GetAdditionalData("report_N") can serve it after the failure.
					HttpContext.Current.Session[ "CreativeWorkReport" ] = ex.HTML;
					throw ex;
				}
				catch ( Exception ex )
				{
                    if (Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].InTransaction)
					{
                        Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].RollBackTransaction();
					}
					StudySession = Controller.Services.GetService<IStudySessionLoader>().GetStudySession( StudySession.StudySessionID );

					throw ex;
				}
            finally
            {
                // Rolls back on any exit that leaves the transaction open, including the
                // invalid-rating path that neither commits nor throws.
                if (Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].InTransaction)
                {
                    Controller.Services.GetService<IDbManager>()["dbBELRONOResult"].RollBackTransaction();
                }
            }
        }

        public decimal? GetOriginalityPercent()
        {
            try
            {
                // With no row or a NULL value the result is null. A non-decimal column type would
                // make the unboxing cast below throw InvalidCastException.
                object percent = Controller.Services.GetService<IDbManager>()["dbProgressDoc"].ExecuteScalar(
                   "select OriginalityPercent from lst_OriginalityPercent (nolock) where TPKindID = @TPKindID",
                       new TParamInfo("@TPKindID", StudySession.TrainingProduct.TPKindID));
                if (percent != null && percent != DBNull.Value)
                    return (decimal?)percent;
                return null;
            }
            catch (Exception)
            {
                throw;
            }

        }
        public void Dispose()
        {
            HttpContext.Current.Session["CreativeWorkReport"] = null;
        }

        public string GetResultHTML()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Theme data passed between the lookups and ProcessDocument. TermTopicID is null when the
    /// procedure returned none. ExtendedName is empty, null or filled depending on which lookup
    /// built it.
    /// </summary>
    public class ThemeModel
    {
        public string Name { get; set; }
        public int? TermTopicID { get; set; }
        public string ExtendedName{ get; set; }


    }
}
