/*
 * Builds study-contract lookups over a progress-register data set, working against databases
 * registered in a shared database manager. FindStudyContracts first re-registers two per-contract
 * Access files found under the user's APPDATA folder and reloads the lookup tables of the
 * progress-register data set, then filters contracts by number, surname and group. The other
 * lookups query this loader's table or other registered databases and return a single contract or
 * null. CheckAllowNewSession asks a stored procedure whether a contract may start another session
 * and throws when it may not.
 */
namespace Campus.Learning.Common.TableLoaders
{
	using System;
	using System.IO;
	using System.Data;
	using System.Data.Common;
	using Campus.BaseEngine.Utils;
	using Campus.BaseEngine.DataManage;
	using Campus.BaseEngine.DataAccess;
	using Campus.BaseEngine.DataAccess.Common;
	using Campus.Learning.Common.Data;

	public class TStudyContractLoader : TTableLoader, IStudyContractLoader
	{
		#region IStudyContractLoader Members

		public IStudyContract[] FindStudyContracts(string ContractNumber, string Surname, string StudyGroup)
		{
			#region Открываем файлы баз
			string[] baseNames = {"dbProgressRegister", "dbBELRONOResult" };
			foreach (string baseName in baseNames)
			{
				// Any earlier registration under the same name is dropped, so each call points
				// both names at this contract's folder.
				if (base.dbManager.Contains(baseName))
				{
					base.dbManager.RemoveDataBase(baseName);
				}
				string connectionTemplate = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Persist Security Info=True";
				//Файл базы лежит в %AppData%\SGA\LIC\<Номер контракта>\<Имя базы (без расширения)>.mdb
				string dbFileName = "";
				// The file sits in a fixed folder chain under APPDATA, then the contract number,
				// then the base name with ".mdb" appended.
				dbFileName = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Environment.GetEnvironmentVariable("APPDATA"), "SYDALOR"), "LIC"), ContractNumber), baseName + ".mdb");
				// The throw comes after the old registration was removed, so a missing file leaves
				// that name unregistered.
				if (!File.Exists(dbFileName))
				{
					throw new TracedException("Возможно профиль не импортирован. Для указанного номера контракта не найден файл БД: " + dbFileName);
				}

				string connection = String.Format(connectionTemplate, dbFileName);
				dbManager.AddDataBase(
					baseName,
					EProviderType.OleDbClient,
					connection);
				// Only the progress-register base triggers a reload of the data set's lookup
				// tables.
				if (baseName == "dbProgressRegister")
				{
					NorlavexProgressRegister ds = (NorlavexProgressRegister)table.DataSet;

					try
					{
						// Constraints stay off while the tables are cleared and refilled one by
						// one, so a child table can be loaded before its parent; the finally block
						// turns them back on, and ADO.NET then checks the loaded rows.
						ds.EnforceConstraints = false;

						ds.edu_AttemptNumber.Clear();
						ds.edu_ModDiscipGroup.Clear();
						ds.lst_ModDiscip.Clear();
						ds.edu_ModDiscipGroupMap.Clear();
						ds.edu_TestCondition.Clear();
						ds.edu_TestConditionMap.Clear();
						ds.ctg_TPKind.Clear();
						ds.lng_Language.Clear();
						ds.edu_LessonSubkind.Clear();
						ds.lst_MarkKind.Clear();
						ds.lst_ModuleName.Clear();
						ds.lst_ModDiscipVersion.Clear();
						ds.lst_Module.Clear();
						ds.lang_LessonSubkind.Clear();
						ds.lang_MarkKind.Clear();
						ds.lang_ModDiscip.Clear();
						ds.lang_Module.Clear();
						ds.lang_ModuleName.Clear();
						ds.lang_TPKind.Clear();
						ds.edu_Evaluation.Clear();

						// These flags are set before any GetItems call below, so they apply to
						// this load.
						DataLoader[ds.edu_AttemptNumber].DoLoadChildRows = false;
						DataLoader[ds.edu_ModDiscipGroup].DoLoadChildRows = false;
						DataLoader[ds.edu_ModDiscipGroupMap].DoLoadChildRows = false;
						DataLoader[ds.edu_TestConditionMap].DoLoadChildRows = false;
						DataLoader[ds.edu_TestCondition].DoLoadChildRows = false;
						DataLoader[ds.lst_ModDiscip].DoLoadChildRows = false;
						DataLoader[ds.edu_LessonSubkind].DoLoadChildRows = false;
						DataLoader[ds.lng_Language].DoLoadChildRows = false;
						DataLoader[ds.lst_ModuleName].DoLoadChildRows = false;
						DataLoader[ds.lst_ModDiscipVersion].DoLoadChildRows = false;
						DataLoader[ds.lst_Module].DoLoadChildRows = false;

						DataLoader[ds.edu_AttemptNumber].GetItems("");
						DataLoader[ds.edu_ModDiscipGroup].GetItems("");
						DataLoader[ds.lst_ModDiscip].GetItems("");
						DataLoader[ds.edu_ModDiscipGroupMap].GetItems("");
						DataLoader[ds.edu_TestCondition].GetItems("");
						DataLoader[ds.edu_TestConditionMap].GetItems("");
						DataLoader[ds.ctg_TPKind].GetItems("");
						DataLoader[ds.lng_Language].GetItems("");
						DataLoader[ds.edu_LessonSubkind].GetItems("");
						DataLoader[ds.lst_MarkKind].GetItems("");
						DataLoader[ds.lst_ModuleName].GetItems("");
						DataLoader[ds.lst_ModDiscipVersion].GetItems("");
						DataLoader[ds.lst_Module].GetItems("");
						DataLoader[ds.lang_LessonSubkind].GetItems("");
						DataLoader[ds.lang_MarkKind].GetItems("");
						DataLoader[ds.lang_ModDiscip].GetItems("");
						DataLoader[ds.lang_Module].GetItems("");
						DataLoader[ds.lang_ModuleName].GetItems("");
						DataLoader[ds.lang_TPKind].GetItems("");
						DataLoader[ds.edu_Evaluation].GetItems("");
						DataLoader[ds.PlayerType].GetItems("");
					}
					finally
					{
						ds.EnforceConstraints = true;
					}

				}
			}
			#endregion
			// Single quotes are doubled for the filter syntax: a contract number O'K becomes
			// 'O''K'.
			string justSearchExpression = "ContractNumber = '" + ContractNumber.Replace("'", "''") + "'";
			// Only an exact empty string skips the surname criterion; the subquery matches
			// students by surname.
			if (Surname != "")
				justSearchExpression += " AND StudentID in (select StudentID from Student where Surname = '" + Surname.Replace("'", "''") + "')";
			if (StudyGroup != "")
				justSearchExpression += " AND StudyGroup = '" + StudyGroup.Replace("'", "''") + "'";

			return GetItems<NorlavexProgressRegister.StudyContractRow>(justSearchExpression);
		}

		public IStudyContract CheckWebRegistrationID(Guid WebRegistrationID)
		{
			// The Guid is written in its default hyphenated form; exactly one match is required,
			// and zero or several matches both return null.
			DataRow[] rows = GetItems("WebRegistrationID='" + WebRegistrationID + "'");
			if (rows.Length == 1)
				return (IStudyContract)(rows[0]);
			else
				return null;
		}

		#endregion

		public TStudyContractLoader(DataTable table, IDataLoadersManager dataLoader, IDbManager dbManager) :
			base(table, dataLoader, dbManager)
		{
		}

		public IStudyContract GetContractBySSO(string UserId, string StudyContractID)
		{
			// The student id comes from the ContingentC database, which must be registered in the
			// manager.
			if (!this.dbManager.Contains("ContingentC"))
			{
				throw new TracedException("База ContingentC не зарегистрирована в файле конфигурации.");
			}
			object studentId = this.dbManager["ContingentC"].ExecuteScalar(
				"select StudentID from Identification where UserID='" + UserId.ToString().Replace("'", "''") + "'");

			// A user with no identification row yields null rather than an exception.
			if (studentId == null)
				return null;

			DataRow[] rows = GetItems(
				String.Format("StudentID='{0}' AND StudyContractID='{1}'",
				studentId, StudyContractID.Replace("'", "")));

			if (rows.Length > 1)
			{
				throw new TracedException("По переданным параметрам найдено более одного контракта.");
			}

			if (rows.Length == 0)
				return null;
			return (IStudyContract)rows[0];
		}

		/// <summary>
		/// Throws instead of returning a flag: passing means the session is allowed.
		/// </summary>
		public void CheckAllowNewSession(IStudyContract contract)
		{
			if (contract == null)
			{
				throw new ArgumentNullException("contract");
			}
			DataTable t = this.dbManager[this.DataBaseName].ExecuteTable(
				"exec pr_CheckAllowNewSession '" + contract.StudyContractID + "'"
				);
			if (t.Rows.Count != 1)
			{
				throw new TracedException("Функция проверки количества сессий должна возвращить одну строку данных.");
			}
			// The cast needs the column boxed as int; any other type throws InvalidCastException.
			if ((int)t.Rows[0]["AllowNewSession"] == 0)
			{
				throw new TracedException("Лимит занятий на текущие " + t.Rows[0]["Period"].ToString() + " часа исчерпан.");
			}
		}

		public override ItemType GetItem<ItemType>(object[] IDs)
		{
			// Rows.Find searches the table's primary key, so the table must have one; a row
			// already in memory is returned without going to the base loader.
			DataRow row = this.table.Rows.Find(IDs);
			if (row != null)
				return (ItemType)(object)row;
			else
				return base.GetItem<ItemType>(IDs);
		}
	}
}
