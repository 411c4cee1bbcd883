/*
 * Describes one work to be graded as a JSON data contract and turns its rating into a mark.
 * Evaluate weighs each criterion's mark, rescales the total to a percentage, and picks the
 * MarkRange that covers it.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Campus.Learning.SpokenReport
{
    [DataContract]
    public class WorkParam
    {
        [DataMember(Name = "id")]
        public Guid Id { get; set; }

        [DataMember(Name = "discip")]
        public string DiscipName { get; set; }

        [DataMember(Name = "theme")]
        public string ThemeName { get; set; }

        [DataMember(Name = "url")]
        public string Url { get; set; }

        [DataMember(Name = "ranges")]
        public MarkRange[] Ranges { get; set; }

        [DataMember(Name = "criteria")]
        public EvaluationCriteria[] Criteria { get; set; }

        [DataMember(Name = "rating")]
        public Rating WorkRating { get; set; }

        /// <summary>
        /// Any violation list other than exactly [0] gives a mark of 2 at once, without looking at
        /// the criteria.
        /// </summary>
        public static int Evaluate(WorkParam workParam)
        {
            if (workParam.WorkRating.Delicts.Length != 1 || 
                workParam.WorkRating.Delicts.First() != 0)
                return 2;

            // Only weighted criteria count. Each is joined by name to the rated criteria, so a
            // name with no rating adds nothing, and a name repeated on both sides adds one product
            // per pair.
            var points = workParam.Criteria.Where(cr => cr.Weight != null)
                .Join(workParam.WorkRating.Criteria, ec => ec.Name, rc => rc.Name, 
                            (ec, rc) => ec.Weight.Value * Convert.ToDouble(rc.Mark.Value)).Sum();

            // This maps a total of 2 to 0 and 5 to 100. For example, 3.5 gives 1.5 * 100 / 3 = 50.
            // Math.Round rounds halves to the even integer by default.
            var normalized = (int)Math.Round((points - 2) * 100 / 3);
            // First throws InvalidOperationException when no range contains the value, for example
            // when the ranges leave gaps or the value falls outside 0–100.
            var range = workParam.Ranges.First(r => r.MinValue <= normalized && normalized <= r.MaxValue);
            return range.Mark;
        }
    }

    [DataContract]
    public class MarkRange
    {
        [DataMember(Name = "minValue")]
        public int MinValue { get; set; }

        [DataMember(Name = "maxValue")]
        public int MaxValue { get; set; }

        [DataMember(Name = "mark")]
        public int Mark { get; set; }
    }
}
