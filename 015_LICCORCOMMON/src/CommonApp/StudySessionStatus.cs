namespace Campus.Learning.Common
{
    public enum EStudySessionStatus :int
    {
        Unknown = 0,
        NotStarted = 1,
        Started = 2,
        Finished = 3,
        Skipped = 5
    }
}
