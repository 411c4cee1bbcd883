/*
 * Decides whether a personal lesson may be started again, using an attempt policy chosen by lesson
 * subkind. Initialize fills the policy dictionary from the edu_AttemptNumber rows of the progress
 * register dataset, and AddLessonSubKind adds or replaces entries. GetPolitic reads the dictionary
 * and falls back to OnlyOneTryInSameProgressRegister for unknown subkinds. CheckLesson passes
 * every policy except Unlimited to the PersonalLesson loader for enforcement. GetLessonState works
 * out the enabled and continue flags itself from StudySession rows in the result database.
 */
using System;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.Utils;
using System.Data;
using Campus.Learning.Common.TableLoaders;
using Campus.Learning.Common.LessonEnabledChecker;
using Campus.Learning.Common.Data;
using System.Collections.Generic;

using Campus.BaseEngine.Interfaces;

namespace Campus.Learning.Common
{
    public class TLessonEnabledChecker : ILessonEnabledChecker
    {
        private NorlavexProgressRegister _dsProgressRegister;

        /// <summary>
        /// Создает объединённый источник данных
        /// </summary>
        public NorlavexProgressRegister dsProgressRegister
        {
            get
            {
                // Fetched from the controller on first use and cached.
                if (_dsProgressRegister == null)
                {
                    _dsProgressRegister = controller.dsProgressRegister;
                }
                return _dsProgressRegister;
            }
        }

        /// <summary>
        /// Инициализация 
        /// </summary>
        public void Initialize()
        {
            // Runs only once: any entry already in the dictionary, including one added through
            // AddLessonSubKind, makes it return without reading the table.
            if (LessonProcessPolitic.Count > 0) return;
            foreach (NorlavexProgressRegister.edu_AttemptNumberRow dr in this.dsProgressRegister.edu_AttemptNumber.Rows)
            {
                int n = dr.AttemptNumber;
                // Attempt numbers are cast straight to the policy, so 0 is Unlimited, 2 is
                // OnlyOneTry and 3 is OnlyOneTryInSameProgressRegister, while 5 is mapped to
                // TillFirtsPositive (value 1).
                this.AddLessonSubKind(dr.LessonSubkindID, (ELessonProcessPolitic)(n == 5 ? ELessonProcessPolitic.TillFirtsPositive.GetHashCode() : n));
            }
        }

        /// <summary>
        /// Политики прохождения занятия по типу занятия
        /// </summary>
        Dictionary<int, ELessonProcessPolitic> LessonProcessPolitic = new Dictionary<int, ELessonProcessPolitic>() { };

        #region реализация интерфейса

        IServiceCollection Servises;
        TController controller;

        public TLessonEnabledChecker(TController Controller)
        {
            ParamMissedException.CheckParam(Controller, "Controller");
            this.controller = Controller;
            Servises = Controller.Services;
        }

        public void CheckLesson(IPersonalLesson personalLesson,
            string StudyContractID, int LessonSubkindID, int TPID)
        {
            ParamMissedException.CheckParam(personalLesson, "personalLesson");
            ParamMissedException.CheckParam(StudyContractID, "StudyContractID");
            ParamMissedException.CheckParam(LessonSubkindID, "LessonSubkindID");
            ParamMissedException.CheckParam(TPID, "product");

            // GetPolitic replaces this initial value at once and applies the same default for
            // unmapped subkinds.
            ELessonProcessPolitic politic = ELessonProcessPolitic.OnlyOneTryInSameProgressRegister;
            politic = GetPolitic(StudyContractID, LessonSubkindID, TPID);
            // Unlimited matches no case, so no check is made for it.
            switch (politic)
            {
                case ELessonProcessPolitic.TillFirtsPositive:
                case ELessonProcessPolitic.OnlyOneTry:
                case ELessonProcessPolitic.OnlyOneTryInSameProgressRegister:
                    IPersonalLessonLoader loader = (IPersonalLessonLoader)Servises.GetService<IDataLoadersManager>()[dsProgressRegister.Tables["PersonalLesson"]];
                    loader.CheckPersonalLessonEnabled(personalLesson, StudyContractID, TPID, politic);
                    break;
            }
        }

        public ELessonProcessPolitic GetPolitic(string StudyContractID, int LessonSubkindID, int TPID)
        {
            // Only LessonSubkindID selects the policy; the contract and product ids play no part
            // in the lookup.
            ELessonProcessPolitic Result = ELessonProcessPolitic.OnlyOneTryInSameProgressRegister;
            if (LessonProcessPolitic.ContainsKey(LessonSubkindID))
            {
                Result = LessonProcessPolitic[LessonSubkindID];
            }
            return Result;
        }

        public void AddLessonSubKind(int LessonSubKindID, ELessonProcessPolitic Politic)
        {
            ParamMissedException.CheckParam(LessonSubKindID, "LessonSubKindID");
            ParamMissedException.CheckParam(Politic, "Politic");
            // Adding a subkind that already exists replaces its policy instead of throwing.
            if (!LessonProcessPolitic.ContainsKey(LessonSubKindID))
                LessonProcessPolitic.Add(LessonSubKindID, Politic);
            else LessonProcessPolitic[LessonSubKindID] = Politic;
        }

        public SLessonState GetLessonState(DataRow LessonRow, string StudyContractID)
        {
            ParamMissedException.CheckParam(LessonRow, "LessonRow");
            // Loads every session for this contract, lesson and product. Single quotes in the
            // contract id are doubled so the value stays inside the SQL string literal.
            DataTable tStudySession = Servises.GetService<IDbManager>()["dbBELRONOResult"].ExecuteTable(
                "select PersonalLessonID, MarkKindID, StudySessionID, StudySessionStatusID from StudySession where " +
                "StudyContractID='" + (StudyContractID ?? "").Replace("'", "''") + "' AND LessonID=" + LessonRow["LessonID"] + " AND TPID=" + LessonRow["TPID"]);
            SLessonState Result = new SLessonState();
            Result.IsEnabled = false;
            Result.IsContinueEnabled = false;
            // A session still in Started state takes precedence over any policy: the lesson can be
            // continued rather than restarted, and that session's id is returned.
            DataRow[] rows = tStudySession.Select("StudySessionStatusID=" + EStudySessionStatus.Started.GetHashCode());
            if (rows.Length > 0)
            {
                Result.IsContinueEnabled = true;
                Result.StateName = "Не завершено";
                Result.StudySessionID = rows[0]["StudySessionID"].ToString();
                return Result;
            }
            // The row must have int LessonSubkindID and TPID columns, because these unboxing casts
            // throw on other types.
            ELessonProcessPolitic PP = GetPolitic(StudyContractID, (int)LessonRow["LessonSubkindID"], (int)LessonRow["TPID"]);
            switch (PP)
            {
                case ELessonProcessPolitic.OnlyOneTry:
                    // Any finished session marks the lesson as done.
                    if (tStudySession.Select("StudySessionStatusID=" + EStudySessionStatus.Finished.GetHashCode()).Length > 0)
                        Result.StateName = "Выполнено";
                    else Result.IsEnabled = true;
                    break;
                case ELessonProcessPolitic.TillFirtsPositive:
                    // Collects the ids of marks with IsBad=0 into a list such as "1,2,4". A
                    // session holding any of these marks counts as a positive result and closes
                    // the lesson.
                    string IsBadIDs = "";
                    foreach (NorlavexProgressRegister.lst_MarkKindRow MarkKind in
                        dsProgressRegister.Tables["lst_MarkKind"].Select("IsBad=0"))
                    {
                        IsBadIDs += (IsBadIDs == "" ? "" : ",") + MarkKind["MarkKindID"];
                    }
                    if (tStudySession.Select("MarkKindID in (" + IsBadIDs + ")").Length > 0)
                        Result.StateName = "Выполнено";
                    else Result.IsEnabled = true;
                    break;
                case ELessonProcessPolitic.OnlyOneTryInSameProgressRegister:
                    if (tStudySession.Select("StudySessionStatusID=" + EStudySessionStatus.Finished.GetHashCode() +
                        "AND PersonalLessonID=" + LessonRow["PersonalLessonID"]).Length > 0)
                        Result.StateName = "Выполнено";
                    else Result.IsEnabled = true;
                    break;
                // Unlimited always enables a new attempt.
                case ELessonProcessPolitic.Unlimited:
                    Result.IsEnabled = true;
                    break;
            }
            // An attempt number outside the enum values matches no case and leaves both flags
            // false.
            return Result;
        }
        #endregion

    }
}
