/*
 * A study contract that links a student, given by ID and as an object, to a contract number and
 * group, with read-only name views and its sessions from GetSessions.
 */
namespace Campus.Learning.Common.Data
{
    public interface IStudyContract
    {
        string ContractNumber { get; set; }
        string StudentID { get; set; }
        IStudent Student { get; set; }
        string StudyContractID { get; set; }
        string StudyGroup { get; set; }
        string FullName { get; }
        string NameSecName { get; } // Имя отчество
        IStudySession[] GetSessions();
        bool IsStudyGroupNull();
        bool IsBaseSchool { get; }
        bool IsVUZPartner { get; set; }
        int VUZID { get; set; }
    }
}
