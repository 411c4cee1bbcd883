/*
 * Decides whether a reviewer's rating is complete enough to submit.
 */
using System.Linq;

namespace Campus.Learning.SpokenReport
{
	public class RatingValidator
	{
		EvaluationCriteria[] Criteries;

		public RatingValidator(EvaluationCriteria[] criteries)
		{
			Criteries = criteries;
		}

		public bool IsValid(Rating rating)
		{
			if (rating.Delicts.Length == 0)
			{
				return false;
			}

			// A single delict 0 stands for no delicts; any real delict makes the rating valid
			// without checking criteria.
			if ((rating.Delicts.Length == 1 && rating.Delicts[0] != 0) || rating.Delicts.Length > 1)
			{
				return true;
			}

			if (rating.Criteria.Any(cr => string.IsNullOrEmpty(cr.TextValue)))
			{
				return false;
			}

			// Only weighted criteria that the rating names must carry a mark, since the join drops
			// unmatched ones.
			return (from ec in Criteries.Where(cr => cr.Weight.HasValue)
					join rc in rating.Criteria on ec.Name equals rc.Name
					select (rc.Mark != null))
					.All(p => p);
		}
	}
}
