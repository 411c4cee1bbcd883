/*
 * Maps a completed review rating to a mark kind. Evaluate first calls GetWorkRanges, which reads
 * the work's study contract and binary-mark flag from the document database and the contract's
 * final stage from the register database. Those two facts pick one of four criteria sets, whose
 * score intervals are keyed by mark kind. Evaluate then turns the rating's weighted score into a
 * number and returns the mark kind whose interval contains it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.DataAccess;
using System.Data;
using Campus.BaseEngine.Utils;

namespace Campus.Learning.Summary
{
    public class Evaluator
    {
        private IController Controller;

        /// <summary>
        /// Both database properties look the connection up through the controller's services on
        /// every access, so the controller must already have its service registry set up when they
        /// are read.
        /// </summary>
        private IDataBase ProgressRegister { get { return Controller.Services.GetService<IDbManager>()["dbProgressRegister"]; } }
        private IDataBase ProgressDoc { get { return Controller.Services.GetService<IDbManager>()["dbProgressDoc"]; } }

        public Evaluator(IController controller)
        {
            Controller = controller;
        }

        public Dictionary<int, Range<int>> GetWorkRanges(Guid workId, int StudyContractID = -1, bool IsSelfReview = false)
        {
            var ids = new[]
            {
                101, 102, 103, 104
            };
            var query = string.Format("select StudyContractID, IsBinaryMark from vwWorkParams where CreativeWorkID = '{0}'", workId);
            // A self-review with a positive contract id skips the work lookup and synthesizes one
            // row that has that contract id and a non-binary mark. Otherwise the work id decides
            // both values.
            if (IsSelfReview && StudyContractID > 0)
            {
                query = string.Format("select {0} as StudyContractID, cast(0 as bit) as IsBinaryMark", StudyContractID);
            }
            var workParamTable = ProgressDoc.ExecuteTable(query);
            if (workParamTable.Rows.Count == 0)
                throw new TracedException(string.Format(
                    "невозможно определить параметры творческой работы с CreativeWorkID = \"{0}\"", workId));
            var sid = (int)workParamTable.Rows[0]["StudyContractID"];
            var isbin = Convert.ToBoolean(workParamTable.Rows[0]["IsBinaryMark"]);
            var finalstageid = ProgressRegister.ExecuteScalar(string.Format("select FinalStageID from StudyContract where StudyContractID = {0}", sid));
            // The index is isbin*2 plus 1 when FinalStageID equals 4. A null or DBNull stage
            // counts as 0. For example, a binary-marked work whose stage is 4 gives 1*2+1 = 3,
            // which selects criteria 104.
            var index = Convert.ToInt32(isbin) * 2 + Convert.ToInt32((finalstageid == null || finalstageid == DBNull.Value ? 0 : Convert.ToInt32(finalstageid)) == 4);
            var rangeTable = ProgressDoc.ExecuteTable(string
                .Format(@"select distinct MinValue, MaxValue, MarkKindID from lst_CriteriaDefinition where CriteriaID = {0}", ids[index]));
            var ranges = rangeTable.Select()
                .Select(row => new
                {
                    MinValue = (int)row["MinValue"],
                    MaxValue = (int)row["MaxValue"],
                    MarkKindID = (int)row["MarkKindID"]
                })
                .Aggregate(new Dictionary<int, Range<int>>(), (sum, n) =>
                {
                    // Add throws if two distinct rows share a MarkKindID, for example the same
                    // kind with different bounds.
                    sum.Add(n.MarkKindID, new Range<int>
                    {
                        Minimum = n.MinValue,
                        Maximum = n.MaxValue,
                    });
                    return sum;
                });
            return ranges;
        }
        public int Evaluate(Guid workId, Rating rating, int StudyContractID = -1, bool IsSelfReview = false)
        {
            string[] errors;
            if (!Rating.IsValid(rating, out errors))
                throw new ArgumentException("рецензия не завершена", "rating");
            var ranges = GetWorkRanges(workId, StudyContractID, IsSelfReview);
            // For example, ProfessionalismMark 5 and CommunicationMark 4 give sum 4.6. That
            // becomes round((4.6-2)*100/3) = round(86.67) = 87, which is then looked up in the
            // intervals.
            var sum = rating.ProfessionalismMark.Value * 0.6 + rating.CommunicationMark.Value * 0.4;
            // If intervals overlap, the first match in dictionary enumeration order wins.
            var mark = ranges
                .Select(r => new { Interval = r.Value, Mark = r.Key })
                .FirstOrDefault(r => r.Interval.ContainsValue((int)Math.Round((sum - 2) * 100 / 3)));
            if (mark == null)
                throw new TracedException(string.Format(
                    "оценка рецензии по работе \"{0}\" не  попадает ни в один интервал", workId));
            return mark.Mark;
        }
    }
}
