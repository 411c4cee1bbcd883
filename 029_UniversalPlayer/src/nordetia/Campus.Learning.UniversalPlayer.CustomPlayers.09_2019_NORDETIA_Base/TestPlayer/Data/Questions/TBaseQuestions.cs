namespace Campus.Learning.UniversalPlayer.Data
{
	/// <summary>
	/// Базовый класс для всех типов вопросов.
	/// </summary>
	public class TBaseQuestion
	{
		/// <summary>
		/// Все ли варианты правильно ответить в вопросе: простые варианты, правь-неправь, не правь-правь
		/// </summary>
		public bool RightAnswerChecked;
		/// <summary>
		/// Устанавливает, доступен ли вопрос для ввода
		/// </summary>
		public bool IsEnabled { get; set; }

		/// <summary>
		/// Текст вопроса, в случаях, когда вопрос представляет только текст. Нужен потом при обработке вопросов.
		/// </summary>
		public string QuestionText;
	}
}
