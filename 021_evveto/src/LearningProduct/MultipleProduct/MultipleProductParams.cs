/*
 * Turns a stored selection string into one product plus its chain of prerequisites. Parts are
 * separated by ";" and each holds four underscore-separated integers. The last part fills this
 * object's own fields, and each earlier part becomes, in order, an entry of PrerequisiteProducts.
 */
using System.Linq;
namespace Campus.Learning.MultipleProduct
{
    public class MultipleProductParams
    {
        /// <summary>
        /// Необходим для корректной инициализации в MultipleProductPlayer
        /// </summary>
        public MultipleProductParams()
        { }

        /// <summary>
        /// Формат хранимой строки. Для предварительных этапов разграничение строкой ";"
        /// TPID_TPKindID_LessonID_LessonSubkindID
        /// </summary>
        public MultipleProductParams(string valueString)
        {
            // A string without ";" still yields one part, so "1_2_3_4" gives an empty prerequisite
            // array rather than null.
            var parts = valueString.Contains(';') ? valueString.Split(new char[] { ';' }) : new string[] { valueString };

            // One slot per part except the last; for example, "1_2_3_4;5_6_7_8" gives length 1.
            this.PrerequisiteProducts = new MultipleProductParams[parts.Length - 1];

            for (var i = 0; i < parts.Length; i++)
            {
                // Each part needs at least four fields: fewer throw IndexOutOfRangeException, and
                // non-numeric ones make int.Parse throw FormatException.
                var paramsPart = parts[i].Split(new char[] { '_' });
                var tpId = int.Parse(paramsPart[0]);
                var tpKindId = int.Parse(paramsPart[1]);
                var lessonId = int.Parse(paramsPart[2]);
                var lessonSubkindId = int.Parse(paramsPart[3]);
                // Tracing "1_2_3_4;5_6_7_8": i = 0 fills PrerequisiteProducts[0], and i = 1 is the
                // last part, setting TPID 5, TPKindID 6, LessonID 7 and LessonSubkindID 8.
                if (this.PrerequisiteProducts.Length > 0 && i < parts.Length - 1)
                {
                    var newPrerequisiteParams = new MultipleProductParams()
                    {
                        TPID = tpId,
                        TPKindID = tpKindId,
                        LessonID = lessonId,
                        LessonSubkindID = lessonSubkindId
                    };
                    this.PrerequisiteProducts[i] = newPrerequisiteParams;
                }
                else
                {
                    this.TPID = tpId;
                    this.TPKindID = tpKindId;
                    this.LessonID = lessonId;
                    this.LessonSubkindID = lessonSubkindId;
                }
            }
        }
        public MultipleProductParams[] PrerequisiteProducts { get; set; }

        public int TPID { get; set; }

        public int TPKindID { get; set; }

        public int LessonID { get; set; }

        public int LessonSubkindID { get; set; }

        public bool IsPrerequisite
        {
            get
            {
                // False for the parameterless constructor, where the array stays null, and for a
                // single-part string, where it is empty.
                return this.PrerequisiteProducts != null && this.PrerequisiteProducts.Length > 0;
            }
        }
    }
}
