/*
 * Turns a finished review rating into a mark kind for a creative work. GetWorkRanges picks one of
 * four criteria ids from two inputs: the work's binary-mark flag and the final stage of its study
 * contract. It then loads that criterion's score bounds, keyed by MarkKindID. Evaluate combines
 * the rating's two marks into one rescaled score and returns the key of the interval that contains
 * it. No state is kept between calls: each call queries the databases again through the
 * controller.
 */
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.Interfaces;
using System;
using Campus.Learning.Review;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Campus.BaseEngine.Utils;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.CreativeWork
{
    public class Evaluator
    {
        IController Controller;


        /// <summary>
        /// Both databases are looked up through the controller's IDbManager on every access rather
        /// than being cached.
        /// </summary>
        private IDataBase ProgressRegister { get { return Controller.Services.GetService<IDbManager>()["dbProgressRegister"]; } }
        private IDataBase ProgressDoc      { get { return Controller.Services.GetService<IDbManager>()["dbProgressDoc"]; } }

        public Evaluator(IController controller)
        {
            Controller = controller;
        }

        /// <summary>
        /// Returns MarkKindID mapped to an inclusive score interval. For a self-review with a
        /// positive StudyContractID, no work row is read. The query only echoes that id with
        /// IsBinaryMark false, so it always yields one row and workId plays no part.
        /// </summary>
        public Dictionary<int, Range<int>> GetWorkRanges(Guid workId, int StudyContractID = -1, bool IsSelfReview = false)
        {
            int[] CriteriaIDs = new int[] { 101, 102, 103, 104 };
            string StudyContractSubKindQuery = string.Format("select StudyContractID, IsBinaryMark from vwWorkParams where CreativeWorkID = '{0}'",workId);
            if (IsSelfReview && StudyContractID>0)
            {
                StudyContractSubKindQuery = string.Format("select {0} as StudyContractID, cast(0 as bit) as IsBinaryMark", StudyContractID);
            }
            DataTable StudyContractInfoTable = ProgressDoc.ExecuteTable(StudyContractSubKindQuery);
            // Reached only on the normal path, when vwWorkParams has no row for the work.
            if (StudyContractInfoTable.Rows.Count == 0)
            {
                throw new TracedException(string.Format(@"невозможно определить параметры творческой работы с CreativeWorkID = ""{0}""",workId));
            }
            int StudyContractSubKindID = (int)StudyContractInfoTable.Rows[0]["StudyContractID"];
            bool IsBinaryMark = Convert.ToBoolean(StudyContractInfoTable.Rows[0]["IsBinaryMark"]);
            Object FinalStageID = ProgressRegister.ExecuteScalar(string.Format("select FinalStageID from StudyContract where StudyContractID = {0}", StudyContractSubKindID));
            // Index into CriteriaIDs: 2 when the mark is binary, plus 1 when the contract's final
            // stage is 4. A missing or NULL stage counts as 0. For example, a binary mark at stage
            // 4 gives 2+1=3, so criterion 104; a non-binary mark at stage 1 gives 0, so criterion
            // 101.
            int SelectedCriteriaID = Convert.ToInt32(IsBinaryMark) * 2 + ((FinalStageID == null || FinalStageID == DBNull.Value ? 0 : Convert.ToInt32(FinalStageID)) == 4 ? 1 : 0);
            DataTable MarkDefinationTable = ProgressDoc.ExecuteTable(string.Format("select distinct MinValue, MaxValue, MarkKindID from lst_CriteriaDefinition where CriteriaID = {0}", CriteriaIDs[SelectedCriteriaID]));
            Dictionary<int, Range<int>> result = MarkDefinationTable.Select().Select(
                row => new { MinValue = (int)row["MinValue"], MaxValue = (int)row["MaxValue"], MarkKindID = (int)row["MarkKindID"] })
                .Aggregate(
                    new Dictionary<int,Range<int>>(), 
                    (sum,n)=>
                    {
                        // Dictionary.Add throws ArgumentException if two rows share a MarkKindID,
                        // which DISTINCT allows when their bounds differ.
                        sum.Add(n.MarkKindID,new Range<int>{ Minimum = n.MinValue, Maximum = n.MaxValue});
                        return sum;
                    });
            return result;
        }

        public int Evaluate(Guid workId, Rating rating, int StudyContractID = -1, bool IsSelfReview = false)
        {
            string[] errors;
            // Rating.IsValid must accept the rating before any database work is done; otherwise
            // the call fails with ArgumentException on the "rating" parameter.
            if (!Rating.IsValid(rating, out errors))
                throw new ArgumentException("рецензия не завершена", "rating");
            Dictionary<int, Range<int>> markDefinations = GetWorkRanges(workId, StudyContractID, IsSelfReview);
            // Weights the professionalism mark 0.6 and the communication mark 0.4. Below, the sum
            // is rescaled as (sum-2)*100/3 and rounded with Math.Round (ties go to the even
            // number). For example, marks 4 and 3 give 2.4+1.2=3.6, then 1.6*100/3=53.33, rounded
            // to 53. Marks 5 and 5 give 100, and marks 2 and 2 give 0.
            double sum = rating.ProfessionalismMark.Value * 0.6 + rating.CommunicationMark.Value * 0.4;
            // Bounds are inclusive. If intervals overlap, the first one the dictionary enumerates
            // wins; if none contains the score, TracedException is thrown.
            var interval = markDefinations
                    .Select(r => new { Interval = r.Value, Mark = r.Key})
                    .FirstOrDefault(r => r.Interval.ContainsValue((int)Math.Round((sum - 2) * 100 / 3)));
            if (interval == null)
                throw new TracedException(String.Format("оценка рецензии по работе \"{0}\" не  попадает ни в один интервал", workId));
            return interval.Mark;
        }

    }
}
