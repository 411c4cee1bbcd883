namespace Campus.Learning.UniversalPlayer.CustomPlayers.CreativeWork
{
    /// <summary>
    /// Позиции записей состояния учебной сессии творческой работы (кроме оценок с 61 и работ с 101)
    /// </summary>
    public enum CustomStateRecord
    {
        /// <summary>Тема работы (TermTopicID)</summary>
        CreativeWorkTheme = 120
    }
}
