namespace Campus.Learning.Common
{
    /// <summary>
    /// Интерфейс проверки учебного предмета на готовность к нач. занятий
    /// </summary>
    public interface IProductChecker
    {
        /// <summary>
        /// Проверка учебного предмета (TPID)
        /// </summary>
        void Check(int TPID, int personalLessonId);
    }
}
