namespace Campus.Learning.Common
{
    public enum ELessonProcessPolitic : int
    {
        Unlimited,
        TillFirtsPositive,
        OnlyOneTry,
        OnlyOneTryInSameProgressRegister
    }
}
