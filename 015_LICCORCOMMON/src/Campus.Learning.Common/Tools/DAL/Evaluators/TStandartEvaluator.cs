/*
 * Computes a mark from a rule table parsed out of an initialization string, with no database rules
 * involved. Initialize must run first: it keeps the mark-kind loader and fills MarkHash, which
 * maps lesson subkind IDs, or 0 for the "default" entry, to a dictionary of mark ID to minimum
 * result. GetMarkKind(session) chooses the table for the session's subkind, falls back to key 0,
 * picks the mark with the highest threshold not above ProcComplete and loads its row through the
 * loader. The two-argument GetMarkKind and GetMinGoodPercent throw NotSupportedException, and
 * GetTestConditionMapRows returns an empty array.
 */
using System;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.Utils;
using Campus.Learning.Common.Data;
using System.Data;
using System.Collections.Generic;

namespace Campus.Learning.Common.Evaluators
{
    /// <summary>
    /// Вычисляет оценку для текущего занятия на основании кол-ва баллов за учебную сессию
    /// </summary>
    public class TStandartEvaluator : IMarkEvaluator
    {
        /// <summary>
        /// Set by Initialize, and used by GetMarkKind to fetch the row of the chosen mark ID.
        /// </summary>
        private ITableLoader MarkKindLoader;

        #region IMarkEvaluator Members

        public IMarkKind GetMarkKind(IStudySession StudySession, int ProcComplete)
        {
            // Only the one-argument overload, which reads ProcComplete from the session, is
            // supported.
            throw new NotSupportedException();
        }
        /// <summary>
        /// Производит инициализацию конкретной реализации вычислителя в соответствии с параметрами
        /// </summary>
        /// <param name="MarkKindLoader"></param>
        /// <param name="InitializeString"></param>
        public void Initialize(ITableLoader MarkKindLoader, string InitializeString)
        {
            try
            {
                ParamMissedException.CheckParam(MarkKindLoader, "Initialize", "MarkKindLoader");
                // Строка вычислителя имеет вид [МАССИВ(ИД ПОДТИПА ЗАНЯТИЯ:МАССИВ(ИД ОЦЕНКИ - Оценочный балл))]
                this.MarkKindLoader = MarkKindLoader;
                // Example: "default:1-0,2-50|3;4:1-0,2-60" splits into two entries at '|', with
                // empty pieces dropped.
                string[] Initial = InitializeString.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string Str in Initial)
                {
                    // t1[0] holds the subkind list or "default" and t1[1] holds the mark list; an
                    // entry with no ':' makes t1[1] out of range, and that error is wrapped below.
                    string[] t1 = Str.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    Dictionary<int, int> d = new Dictionary<int, int>();
                    string[] MarkKinds = t1[1].Split(new char[] { ',', ';' });
                    foreach (string MarkKind in MarkKinds)
                    {
                        // "2-50" means mark 2 with threshold 50; a parse failure or a repeated
                        // mark ID within one entry throws.
                        string[] m = MarkKind.Split(new char[] { '-' });
                        int MarkKindID = int.Parse(m[0]);
                        int MinResult = int.Parse(m[1]);
                        d.Add(MarkKindID, MinResult);
                    }
                    // The default table is stored under key 0, so Add throws if key 0 was already
                    // added by an earlier entry.
                    if (t1[0] == "default")
                    {
                        // Отдельная обработка записи по умолчанию
                        MarkHash.Add(0, d);
                    }
                    else
                    {
                        // Несколько записей сразу
                        foreach (string sID in t1[0].Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            // Every subkind listed in one entry shares the same dictionary
                            // instance, and Add throws if the same subkind ID appears twice.
                            MarkHash.Add(int.Parse(sID), d);
                        }
                    }
                }
            }
            catch (Exception E)
            {
                // Every parse, index or duplicate-key failure above surfaces as this single
                // initialization error with the cause attached.
                throw new TracedException(rsErrorMessages.MarkEvaluatorInitializeError, E);
            }
        }
        /// <summary>
        /// Maps a lesson subkind ID to its table of mark ID and minimum result, with key 0 holding
        /// the default table.
        /// </summary>
        private Dictionary<int, Dictionary<int, int>> MarkHash = new Dictionary<int, Dictionary<int, int>>();
        /// <summary>
        /// Возвращает оценку мин. балл для которой меньше или равно кол-ву баллов в текущей сессии 
        /// обучения
        /// </summary>
        /// <param name="StudySession"></param>
        /// <returns></returns>
        public IMarkKind GetMarkKind(IStudySession StudySession)
        {
            int MarkKindID = -1;
            int maxMinBall = -1;
            Dictionary<int, int> Config = null;
            // A table for the exact subkind takes priority over the default, and with neither
            // present the call fails.
            if (MarkHash.ContainsKey(StudySession.PersonalLesson.LessonSubkindID))
            {
                Config = MarkHash[StudySession.PersonalLesson.LessonSubkindID];
            }
            else if (MarkHash.ContainsKey(0))
            {
                Config = MarkHash[0];
            }
            else
            {
                throw new TracedException(rsErrorMessages.MarkEvaluatorLessonSubKindnotFound, StudySession.PersonalLesson.LessonSubkindID);
            }

            // Example: with the table {1:0, 2:50, 3:75} and ProcComplete 60, the result is mark 2;
            // if no threshold qualifies, MarkKindID stays -1 and that value is passed to the
            // loader.
            foreach (int MarkKind in Config.Keys)
            {
                if (Config[MarkKind] <= StudySession.ProcComplete && Config[MarkKind] >= maxMinBall)
                {
                    MarkKindID = MarkKind;
                    maxMinBall = Config[MarkKind];
                }
            }
            
            // A null row, for example when the mark ID is not in the loaded table, is reported
            // with the session's completion percent.
            DataRow result = (DataRow)this.MarkKindLoader.GetItem<DataRow>(MarkKindID);
            if (result == null)
            {
                throw new TracedException(rsErrorMessages.MarkEvaluatorMarkNotFound, StudySession.ProcComplete);
            }
            return (IMarkKind)result;
        }

        #endregion

        #region IMarkEvaluator Members


        public int GetMinGoodPercent(IStudySession studySession)
        {
            throw new NotSupportedException();
        }

        #endregion



        #region IMarkEvaluator Members

        public DataRow[] GetTestConditionMapRows(IStudySession StudySession)
        {
            // This evaluator has no condition map, so it returns an empty array instead of
            // throwing.
            return new DataRow[] { };
        }

        #endregion
    }
}
