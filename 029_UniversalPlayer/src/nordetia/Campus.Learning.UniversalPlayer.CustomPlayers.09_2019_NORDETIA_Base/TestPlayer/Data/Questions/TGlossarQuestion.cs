namespace Campus.Learning.UniversalPlayer.Data
{
	/// <summary>
	/// Данные вопроса "Глоссарий"
	/// </summary>
	public class TGlossarQuestion : TMatchListQuestion
	{
		/// <summary>
		/// Является ли вопрос тренировочным
		/// </summary>
		public bool IsTraining { get; set; }
		/// <summary>
		/// Количество записей на странице
		/// </summary>
		public int PageSize { get; set; }

		/// <summary>
		/// Признак активности режима отображения страницы
		/// </summary>
		public bool IsEnabled { get; set; }

	}
}
