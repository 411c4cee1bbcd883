using Campus.BaseEngine.DataAccess.Common;
namespace Campus.BaseEngine.DataAccess.SqlClient
{
	/// <summary>
	/// Класс доступа к Источникам данных, обрабатывающим команды Sql 
	/// </summary>
	public class TSqlDataBase : TDbDataBase
	{
		private IObjectsFactory _ObjectsFactory;

        protected internal TSqlDataBase(IDbManager DataManager, string ConnectionString, string DataBaseName) : base(DataManager, ConnectionString, DataBaseName) { }

		/// <summary>
		/// Фабрика создания объектов доступа к данным
		/// </summary>
		public override IObjectsFactory ObjectFactory
		{
			get
			{
				// Created on first access and then reused for the lifetime of this data source.
				if (_ObjectsFactory == null)
				{
					_ObjectsFactory = new TSqlObjectsFactory(this);
				}
				return _ObjectsFactory;
			}
		}
	}
}
