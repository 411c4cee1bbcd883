namespace Campus.Learning.Review {
	/// <summary>
	/// Пара "идентификатор творческой работы - путь к ее файлу" (эталоны и образцы нарушений из dbReviewing..Work).
	/// </summary>
	/// <typeparam name="TKey">Тип идентификатора работы.</typeparam>
	/// <typeparam name="TVal">Тип пути к файлу работы.</typeparam>
	public class WorkPair<TKey, TVal> {
		public WorkPair(TKey workId, TVal url) {
			WorkId = workId;
			Url = url;
		}

		/// <summary>
		/// Идентификатор работы.
		/// </summary>
		public TKey WorkId { get; private set; }

		/// <summary>
		/// Путь к файлу работы.
		/// </summary>
		public TVal Url { get; private set; }
	}
}
