using System.Runtime.Serialization;

namespace Campus.Learning.SpokenReport
{
    /// <summary>
    /// Критерий оценивания работы (из описания оценивания EvaluationID в dbReviewing).
    /// Критерий без веса не участвует в расчете оценки и заполняется только текстом.
    /// </summary>
    [DataContract]
    public class EvaluationCriteria
    {
        /// <summary>
        /// Кодовое имя критерия (по нему связывается оценка комбата RatingCriteria.Name).
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Наименование критерия для показа.
        /// </summary>
        [DataMember(Name = "caption")]
        public string Caption { get; set; }

        /// <summary>
        /// Вес критерия в итоговой оценке.
        /// </summary>
        [DataMember(Name = "weight")]
        public double? Weight { get; set; }
    }
}
