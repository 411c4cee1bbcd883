/*
 * Turns a completed review rating into a mark kind id. GetWorkRanges finds the work's study
 * contract and binary-mark flag, reads the contract's final stage, chooses one of four criteria
 * ids from those two facts, and loads each mark kind's integer score range for that criterion.
 * Evaluate validates the rating, scales its weighted score and returns the mark kind whose range
 * holds the result. Database handles are fetched from the controller's services on every property
 * access.
 */
namespace Campus.Learning.Review {
	using System;
	using System.Data;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using Campus.BaseEngine.DataAccess;
	using Campus.BaseEngine.Interfaces;
	using Campus.BaseEngine.Utils;

	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class Evaluator {
		private IController Controller;
		private IDataBase ProgressRegister { get { return Controller.Services.GetService<IDbManager>()["dbProgressRegister"]; } }
		private IDataBase ProgressDoc { get { return Controller.Services.GetService<IDbManager>()["dbProgressDoc"]; } }

		public Evaluator(IController controller) {
			Controller = controller;
		}

		/// <summary>
		/// For self, delict or etalon reviews with a positive contract id, the view lookup is
		/// replaced by a constant row carrying that id and IsBinaryMark false; otherwise the
		/// vwWorkParams row is required.
		/// </summary>
		public System.Collections.Generic.Dictionary<int, Range<int>> GetWorkRanges(Guid workId, int StudyContractID = -1, bool IsSelfReview = false, bool IsDelictWork = false, bool IsEtalonWork = false) {
			int[] Criterias = new int[] { 101, 102, 103, 104 };

			var sqlText = string.Format("select StudyContractID, IsBinaryMark from vwWorkParams where CreativeWorkID = '{0}'", workId);
			if (IsSelfReview || IsDelictWork || IsEtalonWork) {
				if (StudyContractID > 0) {
					sqlText = string.Format("select {0} as StudyContractID, cast(0 as bit) as IsBinaryMark", StudyContractID);
				}
			}
			var sqlResult = ProgressDoc.ExecuteTable(sqlText);

			if (sqlResult.Rows.Count == 0) {
				throw new TracedException(string.Format("невозможно определить параметры творческой работы с CreativeWorkID = \"{0}\"", workId));
			}

			var studyContractId = (int)sqlResult.Rows[0]["StudyContractID"];
			var isBinaryMark = Convert.ToBoolean(sqlResult.Rows[0]["IsBinaryMark"]);

			var finalStageId = ProgressRegister.ExecuteScalar(string.Format("select FinalStageID from StudyContract where StudyContractID = {0}", studyContractId));


			// The index is binary mark × 2 + (final stage is 4). For example, a binary mark with
			// final stage 4 gives 3, which selects 104; a non-binary mark with a null or non-int
			// stage gives 0, which selects 101.
			var criteriaKey = Convert.ToInt32(isBinaryMark) * 2 + Convert.ToInt32((finalStageId as int? ?? 0) == 4);
			var markbounds = ProgressDoc.ExecuteTable(string.Format("select distinct MinValue, MaxValue, MarkKindID from lst_CriteriaDefinition where CriteriaID = {0}", Criterias[criteriaKey]));

			// Builds a map from MarkKindID to its inclusive bounds; the same MarkKindID arriving
			// with two different bound pairs makes Dictionary.Add throw.
			var result = (from row in markbounds.Select()
						  select new {
							  MinValue = (int)row["MinValue"],
							  MaxValue = (int)row["MaxValue"],
							  MarkKindID = (int)row["MarkKindID"],
						  }).Aggregate(new System.Collections.Generic.Dictionary<int, Range<int>>(), (sum, n) => {
							  sum.Add(n.MarkKindID, new Range<int>() { Minimum = n.MinValue, Maximum = n.MaxValue });
							  return sum;
						  });

			return result;
		}

		/// <summary>
		/// Throws ArgumentException when Rating.IsValid rejects the rating, and TracedException
		/// when the score fits no range.
		/// </summary>
		public int Evaluate(Guid workId, Rating rating, int StudyContractID = -1, bool IsSelfReview = false, bool IsDelictWork = false, bool IsEtalonWork = false) {
			string[] errors;
			if (!Rating.IsValid(rating, out errors)) {
				throw new ArgumentException("рецензия не завершена", "rating");
			}

			var intervals = GetWorkRanges(workId, StudyContractID, IsSelfReview, IsDelictWork, IsEtalonWork);

			// Value throws if a mark is null; IsValid enforces the marks only when Delicts is the
			// single entry 0.
			var sum = (rating.ProfessionalismMark.Value * 0.6) + (rating.CommunicationMark.Value * 0.4);
			// Maps the score so that 2 becomes 0 and 5 becomes 100: marks 4 and 3 give 3.6, then
			// (1.6 × 100 / 3) = 53.3, rounded to 53. The first range in dictionary enumeration
			// order that contains the score wins.
			var x = intervals.Select(pair => new {
				Mark = pair.Key,
				Interval = pair.Value
			}).FirstOrDefault(
				r => r.Interval.ContainsValue((int)Math.Round((sum - 2) * 100 / 3))
			);

			if (x == null) {
				throw new TracedException(string.Format("оценка рецензии по работе \"{0}\" не  попадает ни в один интервал", workId));
			}

			return x.Mark;
		}
	}
}
