/*
 * A lesson tied to a study contract, carrying lesson, module, subkind and TP lesson IDs, with the
 * contract given both as a string ID and as an object.
 */
namespace Campus.Learning.Common.Data
{
    public interface IPersonalLesson
    {
        int LessonID { get; set; }
        int LessonNumber { get; set; }
        int LessonSubkindID { get; set; }
        int ModuleID { get; set; }
        int TPLessonID { get; set; }
        int PersonalLessonID { get; set; }
        string StudyContractID { get; set; }

        IStudyContract StudyContract { get; set; }
    }
}
