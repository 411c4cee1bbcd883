namespace Campus.Catalog.ProductTypes.Common
{
    /// <summary>
    /// Виды учебных продуктов каталога (ctg_TPKind.TPKindID), которые различает штудирование (028).
    /// Справочник каталога в репозитории отсутствует: значение - принятое здесь.
    /// </summary>
    public enum ETrainingProductKind
    {
        /// <summary>
        /// Тест по учебному модулю.
        /// </summary>
        TP_Test = 2
    }

    /// <summary>
    /// Подвиды занятий (edu_LessonSubkind.LessonSubkindID), которые различает штудирование (028).
    /// 127 - штудирование учебного модуля (его продукты заранее загружает SummaryLoader); второй подвид -
    /// принятый здесь, справочника в репозитории нет.
    /// </summary>
    public enum ELessonSubKind
    {
        /// <summary>
        /// Штудирование учебного модуля.
        /// </summary>
        LSK_Czit_UM1 = 127,

        /// <summary>
        /// Штудирование учебного модуля (второе занятие).
        /// </summary>
        LSK_Czit_UM2 = 128
    }
}
