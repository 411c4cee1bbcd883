/*
 * Contract for a mark kind: its ID, numeric meaning, name variants and a bad-mark flag.
 */
namespace Campus.Learning.Common.Data
{
    public interface IMarkKind
    {
        string FName { get; set; }
        bool IsBad { get; set; }
        int MarkKindID { get; set; }
        int Meaning { get; set; }
        string Name { get; set; }
        string SName { get; set; }
    }
}
