using System;
using Campus.Catalog.Converter.Scorm;
using Campus.Catalog.Converter.Scorm.Data;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.TTA
{
    /// <summary>
	/// Исключает случаи, когда после обучения нету дополнительных вопросов
	/// </summary>
	public class NoMoreQuestionException : Exception
	{
		/// <summary>
		/// This carries no data. The exception type alone signals the condition.
		/// </summary>
		public NoMoreQuestionException() : base() { }
    }

    /// <summary>
    /// Исключает случаи, когда невозможно получить следующую тему
    /// </summary>
    public class NoMoreThemeException : Exception
    {
        public NoMoreThemeException() : base() { }
    }

    /// <summary>
    /// Исключает случаи, когда недостаточно вопросов для получения нужной пропорции
    /// </summary>
    public class NotEnoughQuestionCountException : Exception
    {
        /// <summary>
        /// Both counts are kept so a handler can report the shortfall. The message stays the
        /// default, since base() gets no text.
        /// </summary>
        private readonly int _allCount;
        private readonly int _questionsCount;

        /// <param name="allCount">Полное количество вопросов</param>
        /// <param name="questionsCount">Количество вопросов в пропорции</param>
        public NotEnoughQuestionCountException(int allCount, int questionsCount)
            : base()
        {
            _allCount = allCount;
            _questionsCount = questionsCount;
        }

        public int AllCount
        {
            get { return _allCount; }
        }

        public int QuestionsCount
        {
            get { return _questionsCount; }
        }
    }
}
