/*
 * Student data with name parts, birth date, photo bytes and card string; the three Is…Null methods
 * let callers check whether photo, second name or card are unset before reading them.
 */
using System;

namespace Campus.Learning.Common.Data
{
    /// <summary>
    /// Информация о студенте
    /// </summary>
    public interface IStudent
    {
        DateTime BirthDate { get; set; }
        string Comment { get; set; }
        string Name { get; set; }
        string SecName { get; set; }
        byte[] StdPhoto { get; set; }
        string StdRFCard { get; set; }
        string StudentID { get; set; }
        string Surname { get; set; }
        string FullName { get; }

        bool IsStdPhotoNull();
        bool IsSecNameNull();
        bool IsStdRFCardNull();
    }
}
