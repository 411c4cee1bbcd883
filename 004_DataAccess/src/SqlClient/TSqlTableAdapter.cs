using Campus.BaseEngine.DataAccess.Common;
using System.Data;

namespace Campus.BaseEngine.DataAccess.SqlClient
{
	/// <summary>
	/// Класс объекта отображения таблиц. Предназначен для обработки Sql Источников данных.
	/// </summary>
	public class TSqlTableAdapter : TDbTableAdapter
	{
		/// <summary>
		/// Adds nothing to the base adapter; it only passes the table and data source through.
		/// </summary>
		protected internal TSqlTableAdapter(DataTable Table, TDbDataBase DataBase) : base(Table, DataBase) { }
	}
}
