namespace Campus.Learning.Summary
{
    /// <summary>
    /// Позиции состояния сессии штудирования, общие для плеера и элементов.
    /// </summary>
    public static class SummaryControl
    {
        /// <summary>
        /// Оценка юниты учебного модуля (ReviewTPRating в XML): слот после документа (1) и выбранного материала (2).
        /// </summary>
        public const int REVIEWTP_POSITION = 3;
    }
}
