/*
 * Holds one row of the selectable product list: row link IDs, product and lesson identifiers with
 * kinds, and a display name.
 */
using System;

namespace Campus.Learning.MultipleProduct
{
    public class SelectableTrainingProduct
    {
        public int RowID { get; set; }
        public Nullable<int> NextRowID { get; set; }
        public int TPID { get; set; }
        public int TPKindID { get; set; }
        public int LessonID { get; set; }
        public int LessonSubkindID { get; set; }
        public string Name { get; set; }
    }
}
