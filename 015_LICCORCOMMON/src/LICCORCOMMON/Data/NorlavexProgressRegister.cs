using System;
using System.Globalization;
using System.Linq;
using Campus.Catalog.Converter.Common;
using Campus.Catalog.Converter.Common.Data;

namespace Campus.Learning.Common.Data
{
    /// <summary>
    /// Регистр прогресса (БД dbProgressRegister, dbCatalog): ручная часть типизированного DataSet
    /// </summary>
    public partial class NorlavexProgressRegister
    {
        public partial class PersonalLessonRow : IPersonalLesson
        {
            public IStudyContract StudyContract
            {
                get { return ((NorlavexProgressRegister)Table.DataSet).StudyContract.FindByStudyContractID(StudyContractID); }
                set { StudyContractID = value.StudyContractID; }
            }

            /// <summary>
            /// Ключ занятия договора, общий для персонального занятия и строки расписания
            /// </summary>
            public string GetUniqData()
            {
                return StudyContractID + " " + PersonalLessonID + " " + LessonID;
            }
        }

        public partial class StudyContractRow : IStudyContract
        {
            public IStudent Student
            {
                get { return StudentRow; }
                set { StudentRow = (StudentRow)value; }
            }

            public string FullName
            {
                get { return Student.FullName; }
            }

            /// <summary>
            /// Имя отчество
            /// </summary>
            public string NameSecName
            {
                get { return (StudentRow.Name + " " + (StudentRow.IsSecNameNull() ? "" : StudentRow.SecName)).Trim(); }
            }

            // в профиле LIC колонки IsBaseSchool нет (TController убирает ее): договор не базовой школы
            bool IStudyContract.IsBaseSchool
            {
                get { return Table.Columns.Contains("IsBaseSchool") && !IsNull("IsBaseSchool") && (bool)this["IsBaseSchool"]; }
            }

            // и колонки IsVUZPartner нет: договор не вуза-партнера (файлы продукта берутся из общей папки, не FileOwner_2)
            bool IStudyContract.IsVUZPartner
            {
                get { return Table.Columns.Contains("IsVUZPartner") && !IsNull("IsVUZPartner") && (bool)this["IsVUZPartner"]; }
                set { this["IsVUZPartner"] = value; }
            }

            public IStudySession[] GetSessions()
            {
                throw new NotSupportedException("Сессии договора загружает IStudySessionLoader (GetUnFinishedForContract, GetFinishedForContract).");
            }
        }

        public partial class StudentRow : IStudent
        {
            public string FullName
            {
                get { return (Surname + " " + Name + " " + (IsSecNameNull() ? "" : SecName)).Trim(); }
            }
        }

        public partial class TrainingProductRow : ITrainingProduct
        {
            /// <summary>
            /// Путь к распакованному продукту
            /// </summary>
            public object Content { get; set; }

            public bool IsChecked { get; set; }

            public ITPKind TPKind
            {
                get { return ctg_TPKindRow; }
                set { ctg_TPKindRow = (ctg_TPKindRow)value; }
            }

            /// <summary>
            /// Дата загрузки продукта в каталог
            /// </summary>
            public DateTime GetLoadDate()
            {
                return IsLoadDateNull() ? DateTime.MinValue : LoadDate;
            }
        }

        public partial class ctg_TPKindRow : ITPKind
        {
        }

        public partial class lst_MarkKindRow : IMarkKind
        {
        }

        public partial class lng_LanguageDataTable
        {
            /// <summary>
            /// Язык текущей культуры интерфейса (по коду культуры, затем по двухбуквенному коду)
            /// </summary>
            public int GetCurrentLangID()
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                lng_LanguageRow language = this.FirstOrDefault(l => string.Equals(l.Code, culture.Name, StringComparison.OrdinalIgnoreCase))
                    ?? this.FirstOrDefault(l => string.Equals(l.Code, culture.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase));
                if (language == null)
                    throw new InvalidOperationException("Язык '" + culture.Name + "' не найден в справочнике языков.");
                return language.LanguageID;
            }
        }

        public partial class PlayerTypeDataTable
        {
            public PlayerTypeRow FindByPlayerClassName(string PlayerClassName)
            {
                return this.FirstOrDefault(p => p.PlayerClassName == PlayerClassName);
            }
        }
    }
}
