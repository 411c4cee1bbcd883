using System;
using System.Collections.Generic;
using System.Data;
using Campus.Catalog.Converter.Common.Data;
using Campus.Learning.Common.TableLoaders;

namespace Campus.Learning.Common.Data
{
    /// <summary>
    /// Результаты обучения (БД dbBELRONOResult): ручная часть типизированного DataSet
    /// </summary>
    public partial class NorlavexBELRONOResult
    {
        /// <summary>
        /// Регистр прогресса, по которому сессия находит договор, занятие и вид оценки
        /// </summary>
        public NorlavexProgressRegister dsProgressRegister { get; set; }

        public IStudySessionLoader StudySessionLoader { get; set; }

        public TTrainingProductLoader TrainingProductLoader { get; set; }

        public IPersonalLessonLoader PersonalLessonLoader { get; set; }

        public partial class StudySessionRow : IStudySession
        {
            private readonly Dictionary<int, byte[]> studySessionStates = new Dictionary<int, byte[]>();
            private IPersonalLesson personalLesson;
            private ITrainingProduct trainingProduct;

            private NorlavexBELRONOResult Result
            {
                get { return (NorlavexBELRONOResult)Table.DataSet; }
            }

            /// <summary>
            /// Состояния сессии по позициям, еще не сохраненные в БД
            /// </summary>
            public Dictionary<int, byte[]> StudySessionStates
            {
                get { return studySessionStates; }
            }

            public EStudySessionStatus StudySessionStatus
            {
                get { return (EStudySessionStatus)StudySessionStatusID; }
                set { StudySessionStatusID = (int)value; }
            }

            // LimitTime и PlayerTypeID загрузчик LIC может убрать из таблицы и получить обратно из select *
            DateTime IStudySession.LimitTime
            {
                get { return (DateTime)this["LimitTime"]; }
                set { this["LimitTime"] = value; }
            }

            int IStudySession.PlayerTypeID
            {
                get { return (int)this["PlayerTypeID"]; }
                set { this["PlayerTypeID"] = value; }
            }

            bool IStudySession.IsPlayerTypeIDNull()
            {
                return IsNull("PlayerTypeID");
            }

            public string TPCode
            {
                get { return TrainingProduct.TPCode; }
            }

            public string TPNameNII
            {
                get { return TrainingProduct.TPNameNII; }
            }

            public IPersonalLesson PersonalLesson
            {
                get
                {
                    if (personalLesson == null)
                    {
                        if (Table.Columns.Contains("PersonalLessonID") && !IsNull("PersonalLessonID"))
                            personalLesson = (IPersonalLesson)Result.PersonalLessonLoader.GetItem(this["PersonalLessonID"]);
                        else
                            personalLesson = Result.PersonalLessonLoader.FindPersonalLessonByParam(TPID, LessonID, Convert.ToInt32(StudyContractID));
                    }
                    return personalLesson;
                }
            }

            public ITrainingProduct TrainingProduct
            {
                get
                {
                    if (trainingProduct == null)
                        trainingProduct = (ITrainingProduct)Result.TrainingProductLoader.GetItem(TPID);
                    return trainingProduct;
                }
                set
                {
                    trainingProduct = value;
                    TPID = value.TPID;
                }
            }

            public IStudyContract StudyContract
            {
                get { return Result.dsProgressRegister.StudyContract.FindByStudyContractID(StudyContractID); }
                set { StudyContractID = value.StudyContractID; }
            }

            public IMarkKind MarkKind
            {
                get { return IsMarkKindIDNull() ? null : Result.dsProgressRegister.lst_MarkKind.FindByMarkKindID(MarkKindID); }
                set
                {
                    if (value == null)
                        SetMarkKindIDNull();
                    else
                        MarkKindID = value.MarkKindID;
                }
            }

            public string MarkKindName
            {
                get { return GetMarkKindName(); }
            }

            public string GetMarkKindName()
            {
                IMarkKind markKind = MarkKind;
                return markKind == null ? "" : markKind.Name;
            }

            /// <summary>
            /// Завершение сессии: время окончания, статус и событие, по которому загрузчик выставляет оценку
            /// </summary>
            public void Finish()
            {
                EndTime = DateTime.Now;
                StudySessionStatus = EStudySessionStatus.Finished;
                if (onFinish != null)
                    onFinish(this, EventArgs.Empty);
            }

            public event EventHandler onFinish;

            public void SetState(int Position, byte[] StateData)
            {
                lock (studySessionStates)
                    studySessionStates[Position] = StateData;
            }

            public byte[] GetState(int Position)
            {
                lock (studySessionStates)
                {
                    if (studySessionStates.ContainsKey(Position))
                        return studySessionStates[Position];
                }
                return Result.StudySessionLoader.GetState(StudySessionID, Position);
            }

            /// <summary>
            /// Сброс данных сессии в памяти (состояний) после сохранения: GetState читает их снова из базы.
            /// Процент и оценка остаются: обработчики завершения (LearningProductPresenter) сохраняют сессию
            /// после ClearData еще раз.
            /// </summary>
            public void ClearData()
            {
                lock (studySessionStates)
                    studySessionStates.Clear();
            }

            public string GetProductDescription()
            {
                return GetProductDescription("; ");
            }

            /// <summary>
            /// Описание продукта сессии: дисциплина, занятие, вид учебного продукта
            /// </summary>
            public string GetProductDescription(string splitter)
            {
                NorlavexProgressRegister.PersonalLessonRow lesson = (NorlavexProgressRegister.PersonalLessonRow)PersonalLesson;
                return rsMessages.Discip + ": " + lesson.lst_ModuleRow.lst_ModDiscipVersionRow.lst_ModDiscipRow.Name + splitter +
                    rsMessages.LessonNumber + ": " + lesson.LessonNumber + splitter +
                    rsMessages.TPKind + ": " + TrainingProduct.TPKind.Name;
            }
        }

        public partial class ScheduleRow
        {
            /// <summary>
            /// Ключ занятия договора, общий для строки расписания и персонального занятия
            /// </summary>
            public string GetUniqData()
            {
                return StudyContractID + " " + PersonalLessonID + " " + LessonID;
            }
        }
    }
}
