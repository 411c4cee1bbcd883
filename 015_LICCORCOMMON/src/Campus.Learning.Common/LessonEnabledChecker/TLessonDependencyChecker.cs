/*
 * Decides whether a student's lessons are open: a lesson is enabled when every lesson it depends
 * on has a study session whose mark kind is not flagged bad. Dependency pairs for a study contract
 * are read once from the progress register into the shared ParentLesson table, and Cached tracks
 * which contracts are loaded, so PrepareCacheForContract must run before ParentLesson is queried;
 * both IsEnabled overloads do this. Sessions come from the result database through
 * LoadStudySessions, or from the caller. GoodMarks is loaded lazily once per instance, and a
 * lesson with no dependency rows is always enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.DataAccess;
using Campus.Learning.Common.Data;
using System.Data;
using Campus.Learning.Special;

namespace Campus.Learning.Common.LessonEnabledChecker
{
    public class TLessonDependencyChecker : ILessonDependencyChecker
    {
        /// <summary>
        /// Resolves IDbManager and IRowSpecial; LoadStudySessions casts it to TController, so any
        /// other implementation throws there.
        /// </summary>
        private IController Controller;

        public TLessonDependencyChecker(IController controller)
        {
            this.Controller = controller;
        }

        private IDataBase DbProgressRegister
        {
            // Looked up through the service container on every access rather than held in a field.
            get{ return Controller.Services.GetService<IDbManager>()["dbProgressRegister"];}
        }

        /// <summary>
        /// Gathers DependentLessonID/LessonID pairs from every contract prepared so far, not tagged
        /// by contract; rows may repeat, which the Distinct and Contains checks in IsEnabled
        /// absorb.
        /// </summary>
        private DataTable ParentLesson = new DataTable();
        /// <summary>
        /// A null contract ID is stored as null here, while the query runs with an empty string.
        /// </summary>
        private System.Collections.Generic.HashSet<string> Cached = new System.Collections.Generic.HashSet<string>();

        private System.Collections.Generic.HashSet<int> goodMarks;
        private System.Collections.Generic.HashSet<int> GoodMarks
        {
            get
            {
                // Loaded on first read and kept for the instance's lifetime; MarkKindID must come
                // back as int for the cast.
                if( goodMarks == null ) goodMarks = DbProgressRegister.ExecuteTable(
                    "select MarkKindID from lst_MarkKind where IsBad = 0").Select().Aggregate(new System.Collections.Generic.HashSet<int>(), (sum, n) =>{ sum.Add((int) n["MarkKindID"]); return sum; });
                return goodMarks;
            }
        }

        /// <summary>
        /// Loads the LessonMap rows whose dependent lesson belongs to the contract's personal
        /// lessons, at most once per contract ID.
        /// </summary>
        private void PrepareCacheForContract(string studyContractID)
        {
            if( !Cached.Contains(studyContractID))
            {
                var statement =
@"select lm.DependentLessonID, lm.LessonID 
from PersonalLesson p 
inner join LessonMap lm on p.LessonID = lm.DependentLessonID  
where p.StudyContractID = @StudyContract";
                var db = DbProgressRegister;
                var table = new DataTable();
                var adapter = db.ObjectFactory.CreateDataAdapter();
                var cmd = db.ObjectFactory.CreateCommand();
                cmd.CommandText = statement;
                var prm1 = db.ObjectFactory.CreateParameter("@StudyContract", studyContractID ?? string.Empty, System.Data.ParameterDirection.Input);
                cmd.Parameters.Add(prm1);
                adapter.SelectCommand = cmd;
                adapter.Fill(table);
                ParentLesson.Merge(table);
                // Marked only after Fill and Merge succeed, so a failed query is retried on the
                // next call.
                Cached.Add(studyContractID);
            }
        }

        /// <summary>
        /// Returns only sessions that have a mark; in LIC work mode each row is passed to
        /// IRowSpecial.Restore with its Hash column and TKeyManager.Key before use.
        /// </summary>
        NorlavexBELRONOResult.StudySessionDataTable LoadStudySessions(string studyContractID)
        {
            var db = Controller.Services.GetService<IDbManager>()["dbBELRONOResult"];
            var table = new NorlavexBELRONOResult.StudySessionDataTable();
            var adapter = db.ObjectFactory.CreateDataAdapter();
            var cmd = db.ObjectFactory.CreateCommand();
            cmd.CommandText = "select * from StudySession where StudyContractID = @StudyContract and MarkKindID is not null";
            var prm1 = db.ObjectFactory.CreateParameter("@StudyContract", studyContractID, System.Data.ParameterDirection.Input);
            cmd.Parameters.Add(prm1);
            adapter.SelectCommand = cmd;
            adapter.Fill(table);

            if( ((TController) Controller).workMode == EWorkMode.LIC )
            foreach (NorlavexBELRONOResult.StudySessionRow row in table.Select())
                Controller.Services.GetService<IRowSpecial>().Restore(row, row.Table.Columns["Hash"], TKeyManager.Key);

            return table;
        }

        /// <summary>
        /// Checks one lesson; passing a non-null sessions table avoids reloading sessions. Example:
        /// lesson 7 depends on 3 and 5, lesson 3 has a good mark and lesson 5 only a bad one, so
        /// one distinct passed parent against two gives false.
        /// </summary>
        public bool IsEnabled(string studyContractID, Int32 lessonID, NorlavexBELRONOResult.StudySessionDataTable sessions)
        {
            PrepareCacheForContract(studyContractID);

            // The filter is built from an int, so no quoting is needed.
            var map = ParentLesson.Select(string.Format("DependentLessonID = {0}", lessonID));

            if (map.Length == 0) return true;
            NorlavexBELRONOResult.StudySessionRow[] stuctudySessions;
            if(sessions == null)
            {
                stuctudySessions =
                    (NorlavexBELRONOResult.StudySessionRow[]) LoadStudySessions(studyContractID).Select();
            }
            else
            {
                stuctudySessions = (NorlavexBELRONOResult.StudySessionRow[]) sessions.Select();
            }
            // построить множество идентификаторов занятий, от которых зависит занятие lessonID
            var q = map.Join(
                    stuctudySessions
                    , prow => (Int32)prow["LessonID"]
                    , ssrow => ssrow.LessonID
                    , (prow, ssrow) => new {LessonID = (Int32) prow["LessonID"], Succeeded = GoodMarks.Contains(ssrow.MarkKindID)} )
                .Where(r => r.Succeeded)
                .Select(r => r.LessonID).Distinct();
            // The passed set is drawn only from map's parents, so equal counts mean every parent
            // passed; a parent with several sessions passes if any one has a good mark.
            return q.Count() == map.Select(r => (Int32)r["LessonID"]).Distinct().Count();
        }


        /// <summary>
        /// Batch form: always loads sessions itself, builds a parent list per lesson from all
        /// cached rows, then evaluates each requested ID.
        /// </summary>
        public Dictionary<int, bool> IsEnabled(string studyContractID, IEnumerable<int> lessonIdentifiers)
        {
            PrepareCacheForContract(studyContractID);

            var studySessions = LoadStudySessions(studyContractID).Select().Cast<NorlavexBELRONOResult.StudySessionRow>();

            //Построим таблицу, связывающую занятия с занятиями от которых они зависят
            var dependency = 
                ParentLesson.Select()
                    .Select( row => new { LessonID = (int) row["DependentLessonID"], ParentLessonID = (int)row["LessonID"]} )
                    .Aggregate(new Dictionary<int, List<int>>(), (sum, n) =>
                    {
                        List<int> parents;
                        if( !sum.TryGetValue(n.LessonID, out parents))
                        {
                            parents = new List<int>();
                            sum.Add(n.LessonID, parents);
                        }
                        // Keeps each parent once even when ParentLesson holds repeated rows.
                        if (!parents.Contains(n.ParentLessonID)) parents.Add(n.ParentLessonID);
                        return sum;
                    });

            //Определим список занятий, которые учащийся сдал, т.е иимеет оценку GOOD из предменного словаря
            var passed = studySessions
                .Join(GoodMarks
                    , row => row.MarkKindID
                    , m => m
                    , (row, m) => row.LessonID).Distinct();

            // Построим множество, в котором каждый элемент множества говорит о доступности одного из занятий
            var q = lessonIdentifiers.GroupJoin(dependency, l => l, p => p.Key, (l, ps) => 
                {
                    // Dictionary keys are unique, so the group holds zero or one entry; zero means
                    // no dependencies.
                    if (ps.Count() == 0) return new { LessonID = l, Enabled = true };
                    // Example: parents [3, 5] with passed {3, 5, 9} gives true; [3, 8] gives
                    // false.
                    return new { LessonID = l, Enabled = ps.First().Value.TrueForAll((pp) => passed.Contains(pp))};
                });
            
            // Уберем дублирующиеся элементы
            var result = q.GroupBy(x => x.LessonID).Select(g => g.First()).ToDictionary(p => p.LessonID, p => p.Enabled);
            // Each distinct requested ID appears once; repeats were collapsed by GroupBy, since
            // ToDictionary throws on a repeated key.
            return result;
        }
    }
}
