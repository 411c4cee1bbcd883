/*
 * Runs a review study session. Start sets the session to running and saves it. ProcessData reads
 * the work ids kept in the web session for this study session and deserializes one JSON rating per
 * work from session state. It scores each rating with an Evaluator, writes it back in binary form,
 * and then checks the communication and professionalism marks against works flagged in the
 * dbReviewing Work table as etalon delict or etalon valid. A failed check sends a notification
 * through dbPlanningEvents and ends with FinishZero; otherwise the session ends with Finish, and
 * both raise OnLearningFinished.
 */
namespace Campus.Learning.Review
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Json;
    using System.Web;
    using Campus.BaseEngine.DataAccess;
    using Campus.BaseEngine.Interfaces;
    using Campus.BaseEngine.Utils;
    using Campus.Learning.Common;
    using Campus.Learning.Common.Data;
    using Campus.Learning.Common.Evaluators;
    using Campus.Learning.Common.TableLoaders;

    /// <summary>
    /// Представляет плеер учебной работы "Рецензирование учебного занятия".
    /// </summary>
    public class ReviewPlayer : ILearningProductPlayer
    {
        /// <summary>
        /// Создает экземпляр <see cref="ReviewPlayer" />.
        /// </summary>
        /// <param name="studySession">Учебная сессия.</param>
        /// <param name="controller">Фасад взаимодействия с системой.</param>
        /// <exception cref="System.ArgumentNullException">Один из аргументов равен null.</exception>
        public ReviewPlayer(IStudySession studySession, IController controller)
        {
            // Both arguments are checked before anything is assigned. Controller is checked first,
            // so when both are null the exception names controller.
            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }

            if (studySession == null)
            {
                throw new ArgumentNullException("studySession");
            }

            this.Controller = controller;
            this.StudySession = studySession;
        }

        /// <summary>
        /// Фасад взаимодействия с системой.
        /// </summary>
        /// <value>Экземпляр <see cref="IController" />.</value>
        /// <exception cref="System.ArgumentNullException">Значение равно null.</exception>
        public IController Controller { get; private set; }

        /// <summary>
        /// Учебная сессия.
        /// </summary>
        /// <value>Экземпляр <see cref="IStudySession" />.</value>
        /// <exception cref="System.ArgumentNullException">Значение равно null.</exception>
        public IStudySession StudySession { get; private set; }

        /// <summary>
        /// Возвращает или задает флаг просроченной сессии.
        /// </summary>
        /// <value>
        /// <c>true</c>, если сессия была просрочена, <c>false</c> в противном
        /// случае.
        /// </value>
        public bool SessionExpired { get; set; }

        /// <summary>
        /// Запускает сессию.
        /// </summary>
        public void Start()
        {
            // The status is set before the save, so the stored session already shows it as
            // running.
            this.StudySession.StudySessionStatus = EStudySessionStatus.Running;
            this.Controller.Services.GetService<IStudySessionLoader>().SaveSession(this.StudySession);
        }

        /// <summary>
        /// Завершает сессию.
        /// </summary>
        public void Finish()
        {
            this.StudySession.ProcComplete = 100;
            // Progress goes to 100, then every state entry whose key is above 100 is dropped. The
            // keys are gathered into an array first, so the collection is not changed while the
            // query is still enumerating it. The cast requires the session to be a
            // StudySessionRow.
            int[] toRemove =
                (from st in ((NorlavexBELRONOResult.StudySessionRow)this.StudySession).StudySessionStates
                 where st.Key > 100
                 select st.Key).ToArray();
            Array.ForEach(toRemove, k => ((NorlavexBELRONOResult.StudySessionRow)this.StudySession).StudySessionStates.Remove(k));
            // The handler receives null instead of a FinishSessionArgs, so subscribers must not
            // read the arguments.
            if (this.OnLearningFinished != null)
            {
                this.OnLearningFinished(this, null);
            }
        }

        /// <summary>
        /// Does the same state cleanup and raises the same event as Finish, but sets progress to 0.
        /// ProcessData calls it when the mark checks fail.
        /// </summary>
        public void FinishZero()
        {
            this.StudySession.ProcComplete = 0;
            int[] toRemove =
                (from st in ((NorlavexBELRONOResult.StudySessionRow)this.StudySession).StudySessionStates
                 where st.Key > 100
                 select st.Key).ToArray();
            Array.ForEach(toRemove, k => ((NorlavexBELRONOResult.StudySessionRow)this.StudySession).StudySessionStates.Remove(k));
            if (this.OnLearningFinished != null)
            {
                this.OnLearningFinished(this, null);
            }
        }

        /// <summary>
        /// Обрабатывает учебные данные.
        /// </summary>
        /// <returns>
        /// <c>true</c>, если учебные данные присутствуют и обработка выполнена
        /// успешно, <c>false</c> в ином случае.
        /// </returns>
        public bool ProcessData()
        {
            // Both databases are fetched by name from the database manager: dbReviewing holds the
            // Work table, and dbPlanningEvents runs the notification procedure.
            IDataBase dbReviewingwork = this.Controller.Services.GetService<IDbManager>()["dbReviewing"];
            IDataBase dbplanning = this.Controller.Services.GetService<IDbManager>()["dbPlanningEvents"];


            // The work ids come from the ASP.NET session under a key built from the study session
            // id, so a live HttpContext with that entry is required. The position of each id pairs
            // it with a rating state slot.
            Guid[] works = (Guid[])HttpContext.Current.Session[ReviewControl.GetWorkIdKey(this.StudySession.StudySessionID)];
            Func<int, IEnumerable<int>> numbers = null;
            // numbers(n) yields 0 to n-1 in order by recursion. For example, numbers(3) takes
            // numbers(2) = {0,1} and appends 2, giving {0,1,2}; numbers(0) is empty.
            numbers = (n => n > 0 ? new List<int>(numbers(n - 1)).Concat(new[] { n - 1 }) : new int[0]);

            // Rating i is read from state slot RATING_START_POSITION + i, which lines it up with
            // works[i]. Each slot must hold a JSON-serialized Rating.
            Rating[] ratings = numbers(works.Length).Select(i =>
            {
                byte[] data = this.StudySession.GetState(ReviewControl.RATING_START_POSITION + i);
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(data, 0, data.Length);
                    ms.Position = 0;
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(Rating));
                    return (Rating)ser.ReadObject(ms);
                }
            }).ToArray();

            // Maps the works flagged IsEtalonDelict to their id and Url. Only the presence of a
            // key is used later, and ToDictionary throws if a WorkID appears twice.
            Dictionary<Guid, WorkPair<Guid, string>> etalonDelictMap = dbReviewingwork.ExecuteTable(string.Format("select WorkID, Url from dbReviewing..Work (nolock) where WorkID in ({0}) and IsEtalonDelict = 1 ", String.Join(",", works.Select(x => "'" + x.ToString() + "'").ToArray()))).Select().Select(row => new WorkPair<Guid, string>((Guid)row["WorkID"], (string)row["Url"])).OrderBy(x => x.WorkId.ToString()).ToDictionary(x => x.WorkId, x => x);

            // The same lookup, for works flagged IsEtalonValid.
            Dictionary<Guid, WorkPair<Guid, string>> etalonValidMap = dbReviewingwork.ExecuteTable(string.Format("select WorkID, Url from dbReviewing..Work (nolock) where WorkID in ({0}) and IsEtalonValid = 1 ", String.Join(",", works.Select(x => "'" + x.ToString() + "'").ToArray()))).Select().Select(row => new WorkPair<Guid, string>((Guid)row["WorkID"], (string)row["Url"])).OrderBy(x => x.WorkId.ToString()).ToDictionary(x => x.WorkId, x => x);

            Evaluator evaluator = new Evaluator(this.Controller);

            // errors is rewritten by each IsValid call in turn, so after Count finishes it holds
            // the result for the last rating.
            string[] errors = null;
            // Scoring and finishing happen only when every rating passes validation.
            if (ratings.Count(r => !Rating.IsValid(r, out errors)) == 0)
            {
                bool valid = true;
                Dictionary<Guid, double?[]> verifyCurseValueMap = new Dictionary<Guid, double?[]>();
                for (int i = 0; i < ratings.Length; i++)
                {
                    // The Evaluator scores a rating only when its Delicts list is exactly {0}. Any
                    // other list, such as {0, 3} or {5}, gets mark 2. StudyContractID is parsed
                    // with int.Parse here, so a non-numeric id throws.
                    int mark = ratings[i].Delicts.Count == 1 && ratings[i].Delicts.First() == 0 ? evaluator.Evaluate(works[i], ratings[i], int.Parse(this.StudySession.StudyContractID), false, etalonDelictMap.ContainsKey(works[i]), etalonValidMap.ContainsKey(works[i])) : 2;
                    // Replaces the JSON in the slot with the binary form that carries the mark.
                    StudySession.SetState(ReviewControl.RATING_START_POSITION + i, Rating.WriteBinary(ratings[i], mark));
                    // Add throws if the same work id occurs twice in works.
                    verifyCurseValueMap.Add(works[i], new[] { ratings[i].CommunicationMark, ratings[i].ProfessionalismMark });
                }
                bool hasErrors = false;

                if (valid)
                {
                    // Reloads the ids of the etalon delict works and the etalon valid works so
                    // their recorded marks can be checked.
                    DataTable dt = dbReviewingwork.ExecuteTable(string.Format("select WorkID from Work (nolock) where WorkID in ({0}) and IsEtalonDelict = 1", String.Join(",", works.Select(x => "'" + x.ToString() + "'").ToArray())));
                    DataTable dt2 = dbReviewingwork.ExecuteTable(string.Format("select WorkID from Work (nolock) where WorkID in ({0}) and IsEtalonValid = 1", String.Join(",", works.Select(x => "'" + x.ToString() + "'").ToArray())));

                    foreach (DataRow row in dt.Rows)
                    {
                        Guid workId = new Guid(row["WorkID"].ToString());
                        if (verifyCurseValueMap.ContainsKey(workId))
                        {
                            // An etalon delict work fails the check when any mark it was given is
                            // not 2; null marks are skipped.
                            if (verifyCurseValueMap[workId].Any(x => x.HasValue && x != 2))
                            {
                                hasErrors = true;
                            }
                        }
                    }
                    foreach (DataRow row in dt2.Rows)
                    {
                        Guid workId = new Guid(row["WorkID"].ToString());
                        if (verifyCurseValueMap.ContainsKey(workId))
                        {
                            // An etalon valid work fails the check when any mark it was given
                            // equals 2.
                            if (verifyCurseValueMap[workId].Any(x => x.HasValue && x == 2))
                            {
                                hasErrors = true;
                            }
                        }
                    }

                    // The check also fails when every mark of every work is 2. A null mark makes
                    // this false for its work, and an empty map makes All true.
                    if (verifyCurseValueMap.All(x => x.Value.All(y => y.HasValue && y == 2)))
                    {
                        hasErrors = true;
                    }
                }

                if (hasErrors)
                {
                    int contractId;
                    // The notification runs only when the contract id parses, while FinishZero
                    // runs in either case.
                    if (int.TryParse(this.StudySession.StudyContractID, out contractId))
                    {
                        dbplanning.ExecuteScalar("exec pr_ExpertsDelictEvaluation_Notification " + contractId);
                    }
                    this.FinishZero();
                    // For an expired session, the mark kind is worked out again after the session
                    // has been zeroed.
                    if (this.SessionExpired)
                    {
                        this.StudySession.MarkKind = this.Controller.Services.GetService<IMarkEvaluator>().GetMarkKind(this.StudySession);
                    }
                }
                else
                {
                    this.Finish();
                }

                // Returns true whenever at least one rating existed, whether the session ended
                // through Finish or FinishZero.
                return ratings.Length > 0;
            }

            // Reached only when some rating failed validation. The messages are joined with commas
            // into the exception text.
            if (errors != null && errors.Length > 0)
            {
                throw new System.Exception(string.Join(",", errors));
            }

            return false;
        }

        /// <summary>
        /// Возвращает дополнительные данные из учебной сессии, которые на данный момент либо уже сгенерированны, либо требуется их
        /// сгенерировать на лету, но плеер не способен самостоятельно определить как это сделать.
        /// </summary>
        /// <param name="AdditionalDataID">Идентификатор требуемых дополнительных данных.</param>
        /// <returns>Запрашиваемые дополнительные данные.</returns>
        public object GetAdditionalData(string AdditionalDataID)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Проверяет состояние сессии.
        /// </summary>
        public void CheckSession()
        {
        }

        /// <summary>
        /// Возникает при завершении обучения.
        /// </summary>
        public event EventHandler<FinishSessionArgs> OnLearningFinished;
    }
}
