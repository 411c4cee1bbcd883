namespace Campus.Learning.Common
{
    public enum EStudySessionStatus :int
    {
        /// <summary>
        /// Numbers are matched against StudySessionStatusID in queries, so existing values must not
        /// change.
        /// </summary>
        Unknown = 0,
        NotStarted = 1,
        Started = 2,
        Finished = 3,
        /// <summary>
        /// 5 is taken here so that TimeOut, declared below, keeps 4.
        /// </summary>
        Skipped = 5,
        // то же состояние под именами, которыми его называют плееры и страницы
        New = NotStarted,
        InProcess = Started,
        InProgress = Started,
        Active = Started,
        Running = Started,
        Runned = Started,
        StartedNow = Started,
        ProcStarted = Started,
        sssOnLine = Started,
        Check = Finished,
        Completed = Finished,
        Skip = Skipped,
        // время на прохождение истекло
        TimeOut = 4,
        // работа отклонена
        Denied = 6,
        // работа ожидает проверки преподавателем
        WaitingCheck = 7
    }
}
