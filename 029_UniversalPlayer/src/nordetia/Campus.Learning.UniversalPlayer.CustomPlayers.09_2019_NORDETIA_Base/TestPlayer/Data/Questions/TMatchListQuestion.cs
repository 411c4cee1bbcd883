using System;
namespace Campus.Learning.UniversalPlayer.Data
{
	/// <summary>
	/// Данные вопроса "Установить соответствие"
	/// </summary>
	public class TMatchListQuestion : TBaseQuestion
	{
		/// <summary>
		/// Список вариантов ответов
		/// </summary>

		public TMatchListAnswerPair[] Answers { get; set; }
		/// <summary>
		/// Намера узла вопроса, нужен для запоминания нового порядка ответов и компонентов отображения вопросов,
		/// к сожалению, привязка просиходит к элементам узлов тестирования а не к пключу в древовидную струкруту
		/// </summary>
		public Guid NodeID { get; set; }
	}
}
