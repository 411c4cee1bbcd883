namespace Campus.Learning.Common
{
    /// <summary>
    /// Values are persisted and compared as ints: Unlimited 0, TillFirtsPositive 1, OnlyOneTry 2,
    /// OnlyOneTryInSameProgressRegister 3. Renumbering changes the meaning of stored data.
    /// </summary>
    public enum ELessonProcessPolitic : int
    {
        Unlimited,
        TillFirtsPositive,
        OnlyOneTry,
        OnlyOneTryInSameProgressRegister,
        // те же политики под именами, которыми их называет выбор занятия (031)
        MultipleAttemptsOnly = Unlimited,
        /// <summary>
        /// Aliases share the value of the name they point to. A switch cannot list both names as
        /// cases, and ToString may return either name.
        /// </summary>
        ManyGood = TillFirtsPositive,
        OneExecution = OnlyOneTry,
        ManyAttempts = OnlyOneTryInSameProgressRegister
    }
}
