/*
 * Fetches a training product row by its TPID. It checks the rows already in the table first and
 * only calls GetItems when nothing matches; duplicates throw and no match yields the default
 * value.
 */
namespace Campus.Learning.Common.TableLoaders
{
	using System;
	using System.Data;
	using System.Data.Common;
	using Campus.BaseEngine.Utils;
	using Campus.BaseEngine.DataManage;
	using Campus.BaseEngine.DataAccess;
	using Campus.BaseEngine.DataAccess.Common;
	using Campus.Learning.Common.Data;

	public class TTrainingProductLoader : TTableLoader
	{
		public TTrainingProductLoader(DataTable table, IDataLoadersManager dataLoader, IDbManager dbManager) :
			base(table, dataLoader, dbManager)
		{
		}

		public override DataRow GetItem(object ID)
		{
			return GetItem<DataRow>(ID);
		}

		public override ItemType GetItem<ItemType>(object ID)
		{
			// The ID is appended unquoted, so the filter expects a numeric TPID.
			string filter = "TPID=" + ID.ToString();
			DataRow[] rows = table.Select(filter);
			if (rows.Length == 0)
			{
				rows = GetItems<DataRow>(filter, "", null, false);
			}
			if (rows.Length > 1)
			{
				throw new Exception("Найдено больше одной записи по первичному ключу.");
			}
			// For reference types such as DataRow, no match returns null.
			if (rows.Length == 0)
				return default(ItemType);
			// This cast throws InvalidCastException if the row is not a TrainingProductRow, before
			// the generic cast runs.
			NorlavexProgressRegister.TrainingProductRow row = (NorlavexProgressRegister.TrainingProductRow)rows[0];
			return (ItemType)((object)rows[0]);
		}
	}
}
