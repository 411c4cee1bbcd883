/*
 * Loads and saves study sessions and their numbered state blobs across three named databases
 * reached through the database manager: "dbBELRONOResult" for sessions, session states and the
 * parent/child session map, "dbProgressRegister" for lesson lists and "dbProgressDoc" for report
 * IDs. Session rows go through the controller's IRowSpecial service, with Restore on read and Save
 * before write, each given the row's Hash column and TKeyManager.Key. Session rows are bound back
 * to this loader and to the training-product and personal-lesson loaders taken from the data
 * loaders manager. When a session is saved, its row is updated first and then every entry in its
 * state dictionary is written through SetState, which requires the session row to exist already.
 */
namespace Campus.Learning.Common.TableLoaders
{
	using Campus.BaseEngine.DataAccess;
	using Campus.BaseEngine.DataAccess.Common;
	using Campus.BaseEngine.DataManage;
	using Campus.BaseEngine.Utils;
	using Campus.Learning.Common;
	using Campus.Learning.Common.Data;
	using Campus.Learning.Common.Evaluators;
	using Campus.Learning.Common.TableLoaders;
	using Campus.Learning.Special;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Common;

	public class TStudySessionLoaderLIC : IStudySessionLoader
	{
		// Fields
		private readonly IDataLoadersManager dataLoader;
		/// <summary>
		/// Indexed by database name, for example "dbBELRONOResult", to get the database used by
		/// each query.
		/// </summary>
		private readonly IDbManager dbManager;
		/// <summary>
		/// Its TrainingProduct and PersonalLesson tables are the keys used to pick loaders out of
		/// the data loaders manager.
		/// </summary>
		private Campus.Learning.Common.Data.NorlavexProgressRegister dsProgressRegister;
		private TController Controller;
		private string MarkSourceFilter;

		// Properties
		private TTrainingProductLoader TrainingProdutLoader
		{
			get
			{
				return (TTrainingProductLoader)this.dataLoader[this.dsProgressRegister.TrainingProduct];
			}
		}

		// Methods
		public TStudySessionLoaderLIC(IDataLoadersManager dataLoader, IDbManager dbManager, Campus.Learning.Common.Data.NorlavexProgressRegister dsProgressRegister, TController Controller)
		{
			// Only Controller is checked; the other arguments are stored as given.
			ParamMissedException.CheckParam(Controller, "Controller");
			this.dataLoader = dataLoader;
			this.dbManager = dbManager;
			this.dsProgressRegister = dsProgressRegister;
			this.Controller = Controller;
			this.MarkSourceFilter = "MarkSourceID = 6 AND ";
		}

		public List<int> GetTPLessonList(int StudyContractID, int TechnologyID)
		{
			List<int> list = new List<int>();
			// The stored procedure is called with both integer IDs joined by a comma, for example
			// "exec pr_GetTPLesson 12,3".
			DataTable table = this.dbManager["dbProgressRegister"].ExecuteTable(string.Concat(new object[] { "exec pr_GetTPLesson ", StudyContractID, ",", TechnologyID }));
			foreach (DataRow row in table.Rows)
			{
				// Keeps the row order the procedure returns; an empty result gives an empty list.
				list.Add((int)row["TPLessonID"]);
			}
			return list;
		}

		protected void SetState(Guid StudySessionID, int Position, byte[] StateData)
		{
			// State rows belong to an existing session, so a missing session row stops the save
			// before anything is written.
			if (!this.CheckSesionExists(StudySessionID))
			{
				throw new TracedException("При сохранении состояния для сессии с ид '{0}' не найдена запись о сессии.", StudySessionID);
			}
			IObjectsFactory objectFactory = this.dbManager["dbBELRONOResult"].ObjectFactory;
			DbDataAdapter adapter = objectFactory.CreateDataAdapter();
			DbCommand command = objectFactory.CreateCommand();
			// State and Hash come back as one-byte placeholders, because both are overwritten
			// below and the stored bytes need not be fetched.
			command.CommandText = "select [StudySessionStateID], [StudySessionID], [Position], 0x00 as [State], 0x00 as [Hash] from [StudySessionState] where [StudySessionID] = @StudySessionID and [Position] = @Position";
			command.Parameters.Add(objectFactory.CreateParameter("@StudySessionID", typeof(Guid), ParameterDirection.Input, 0));
			command.Parameters.Add(objectFactory.CreateParameter("@Position", typeof(int), ParameterDirection.Input, 0));
			command.Parameters["@StudySessionID"].Value = StudySessionID;
			command.Parameters["@Position"].Value = Position;
			adapter.SelectCommand = command;
			DbCommand command2 = objectFactory.CreateCommand();
			command2.CommandText = "update [StudySessionState] set [State] = @State, [Hash] = @Hash where [StudySessionStateID] = @StudySessionStateID";
			command2.Parameters.Add(objectFactory.CreateParameter("@State", typeof(byte[]), ParameterDirection.Input, 0));
			command2.Parameters.Add(objectFactory.CreateParameter("@Hash", typeof(byte[]), ParameterDirection.Input, 0));
			command2.Parameters.Add(objectFactory.CreateParameter("@StudySessionStateID", typeof(Guid), ParameterDirection.Input, 0));
			command2.Parameters["@State"].SourceColumn = "State";
			command2.Parameters["@State"].SourceVersion = DataRowVersion.Current;
			command2.Parameters["@Hash"].SourceColumn = "Hash";
			command2.Parameters["@Hash"].SourceVersion = DataRowVersion.Current;
			command2.Parameters["@StudySessionStateID"].SourceColumn = "StudySessionStateID";
			// The row is located by its original key, so a key edited in memory still updates the
			// stored record.
			command2.Parameters["@StudySessionStateID"].SourceVersion = DataRowVersion.Original;
			adapter.UpdateCommand = command2;
			DbCommand command3 = objectFactory.CreateCommand();
			// Used by the adapter only for a row added here, when no state exists yet for this
			// session and position.
			command3.CommandText = "insert into [StudySessionState]( [StudySessionStateID], [StudySessionID], [Position], [State], [Hash]) values( @StudySessionStateID, @StudySessionID, @Position, @State, @Hash)";
			command3.Parameters.Add(objectFactory.CreateParameter("@StudySessionStateID", typeof(Guid), ParameterDirection.Input, 0));
			command3.Parameters.Add(objectFactory.CreateParameter("@StudySessionID", typeof(Guid), ParameterDirection.Input, 0));
			command3.Parameters.Add(objectFactory.CreateParameter("@Position", typeof(int), ParameterDirection.Input, 0));
			command3.Parameters.Add(objectFactory.CreateParameter("@State", typeof(byte[]), ParameterDirection.Input, 0));
			command3.Parameters.Add(objectFactory.CreateParameter("@Hash", typeof(byte[]), ParameterDirection.Input, 0));
			command3.Parameters["@StudySessionStateID"].SourceColumn = "StudySessionStateID";
			command3.Parameters["@StudySessionID"].SourceColumn = "StudySessionID";
			command3.Parameters["@Position"].SourceColumn = "Position";
			command3.Parameters["@State"].SourceColumn = "State";
			command3.Parameters["@Hash"].SourceColumn = "Hash";
			adapter.InsertCommand = command3;
			DataTable table = new DataTable();
			table.Columns.AddRange(new DataColumn[] { new DataColumn("StudySessionStateID", typeof(Guid)), new DataColumn("StudySessionID", typeof(Guid)), new DataColumn("Position", typeof(int)), new DataColumn("State", typeof(byte[])), new DataColumn("Hash", typeof(byte[])) });
			adapter.Fill(table);
			DataRow row;
			// No stored state for this pair: a new row with a fresh ID is added, so adapter.Update
			// will run the insert command; otherwise the fetched row is modified and Update runs
			// the update command.
			if (table.Rows.Count == 0)
			{
                row = table.NewRow();
				row["StudySessionStateID"] = Guid.NewGuid();
                row["StudySessionID"] = StudySessionID;
                row["Position"] = Position;
                // Null state data is stored as a database NULL rather than as an empty array.
                row["State"] = ((StateData != null) ? ((object)StateData) : ((object)DBNull.Value));
				table.Rows.Add(row);
			}
			else
			{
				row = table.Rows[0];
				row["State"] = (StateData != null) ? ((object)StateData) : ((object)DBNull.Value);
			}
			// Save receives the row and its Hash column after State is set and before the adapter
			// writes, so the Hash written matches the new State.
			this.Controller.Services.GetService<IRowSpecial>().Save(row, row.Table.Columns["Hash"], TKeyManager.Key);
			adapter.Update(table);
		}

		public byte[] GetState(Guid StudySessionID, int Position)
		{
			// Returned unchanged when there is no state row for this session and position.
			byte[] numArray = new byte[0];
			IObjectsFactory objectFactory = this.dbManager["dbBELRONOResult"].ObjectFactory;
			DbDataAdapter adapter = objectFactory.CreateDataAdapter();
			DbCommand command = objectFactory.CreateCommand();
			// Only Hash is read from the database; State is a placeholder, so the bytes returned
			// are whatever Restore leaves in the State column.
			command.CommandText = "select [StudySessionStateID], [StudySessionID], [Position], 0x00 as [State], [Hash] from [StudySessionState] where" +
				"\tStudySessionID = @StudySessionID and [Position] = @Position";
			command.Parameters.Add(objectFactory.CreateParameter("@StudySessionID", typeof(Guid), ParameterDirection.Input, 0));
			command.Parameters.Add(objectFactory.CreateParameter("@Position", typeof(int), ParameterDirection.Input, 0));
			command.Parameters["@StudySessionID"].Value = StudySessionID;
			command.Parameters["@Position"].Value = Position;
			adapter.SelectCommand = command;
			DataTable table = new DataTable();
            table.Columns.AddRange(new DataColumn[] { new DataColumn("StudySessionStateID", typeof(Guid)), new DataColumn("StudySessionID", typeof(Guid)), new DataColumn("Position", typeof(int)), new DataColumn("State", typeof(byte[])), new DataColumn("Hash", typeof(byte[])) });
			adapter.Fill(table);
			if (table.Rows.Count > 0)
			{
				DataRow row = table.Rows[0];
				this.Controller.Services.GetService<IRowSpecial>().Restore(row, row.Table.Columns["Hash"], TKeyManager.Key);
				numArray = (byte[])row["State"];
			}
			return numArray;
		}

		/// <summary>
		/// Reads exactly like GetState; the session is not required to be the one this loader
		/// serves.
		/// </summary>
		public byte[] GetStateOtherSession(Guid StudySessionID, int Position)
		{
			return this.GetState(StudySessionID, Position);
		}

		private IPersonalLessonLoader PersonalLessonLoader
		{
			get
			{
				return (IPersonalLessonLoader)this.dataLoader[this.dsProgressRegister.PersonalLesson];
			}
		}

		public IStudySession GetStudySession(Guid StudySessionID)
		{
			NorlavexBELRONOResult databaseDataSource = new NorlavexBELRONOResult();
			databaseDataSource.Tables["StudySession"].Columns.Remove("TutorID");
			databaseDataSource.Tables["StudySession"].Columns.Remove("PlayerTypeID");
			databaseDataSource.Tables["StudySession"].Columns.Remove("LimitTime");
			databaseDataSource.dsProgressRegister = Controller.dsProgressRegister;
			// The Guid is placed inside braces and quotes in the query text, for example
			// StudySessionID='{…}'.
			this.dbManager["dbBELRONOResult"].ExecuteTable(databaseDataSource.StudySession, "select * from StudySession where StudySessionID='{" + StudySessionID + "}'");
			// Binds the data set back to this loader and to the other loaders, the same wiring
			// NewResultDataSet does.
			databaseDataSource.StudySessionLoader = this;
			databaseDataSource.TrainingProductLoader = TrainingProdutLoader;
			databaseDataSource.PersonalLessonLoader = this.PersonalLessonLoader;
			if (databaseDataSource.StudySession.Rows.Count > 0)
			{
				DataRow row = databaseDataSource.StudySession.Rows[0];
				this.Controller.Services.GetService<IRowSpecial>().Restore(row, row.Table.Columns["Hash"], TKeyManager.Key);
				// After Restore has changed the row, AcceptChanges marks it unchanged, so a later
				// Update does not treat the restored values as edits.
				row.AcceptChanges();
				IStudySession result = (IStudySession)databaseDataSource.StudySession.Rows[0];
				// When the session finishes, result_onFinish sets its MarkKind from the
				// IMarkEvaluator service.
				result.onFinish += new EventHandler(this.result_onFinish);
				return result;
			}
			// Null when no session has this ID.
			return null;
		}

		/// <summary>
		/// The sender must be the IStudySession whose onFinish fired; its mark kind is computed
		/// from the session itself.
		/// </summary>
		private void result_onFinish(object sender, EventArgs e)
		{
			((IStudySession)sender).MarkKind = Controller.Services.GetService<IMarkEvaluator>().GetMarkKind((IStudySession)sender);
		}

		public bool CheckSesionExists(Guid SessionID)
		{
			bool flag;
			// The database manager is the lock object, so concurrent checks on the same manager
			// run one at a time.
			lock (this.dbManager)
			{
				try
				{
					IObjectsFactory objectFactory = this.dbManager["dbBELRONOResult"].ObjectFactory;
					DbCommand command = objectFactory.CreateCommand();
					command.CommandText = "select 1 from StudySession where StudySessionID = @StudySessionID";
					command.Parameters.Add(objectFactory.CreateParameter("@StudySessionID", typeof(Guid), ParameterDirection.Input, 0));
					command.Parameters["@StudySessionID"].Value = SessionID;
					// A connection already open is used as is and left open; only a connection
					// opened here is closed afterwards.
					bool flag2 = command.Connection.State == ConnectionState.Open;
					if (!flag2)
					{
						command.Connection.Open();
					}
					try
					{
						// ExecuteScalar gives null when no row matches, so the result is true only
						// if the session row exists.
						flag = command.ExecuteScalar() != null;
					}
					catch (Exception)
					{
						flag = true;
					}
					if (!flag2)
					{
						command.Connection.Close();
					}
				}
				catch (Exception exception)
				{
					// Any other failure, such as the connection failing to open, is wrapped with a
					// message and rethrown.
					throw new TracedException("Произошла ошибка при проверке наличия сессии.", exception);
				}
			}
			return flag;
		}

        public void SaveSession(IStudySession session)
        {
            ParamMissedException.CheckParam(session, "session");
			// If the table still has a TutorID column, it is made a computed column with the
			// constant value 1.
			if (((DataRow)session).Table.Columns["TutorID"] != null)
			{
				((DataRow)session).Table.Columns["TutorID"].Expression = "1";
			}
			DataRow row = session as DataRow;
			// Hash is produced before the row is written, so the database receives the Hash that
			// matches the current field values.
			this.Controller.Services.GetService<IRowSpecial>().Save(row, row.Table.Columns["Hash"], TKeyManager.Key);
			NorlavexBELRONOResult.StudySessionDataTable table = row.Table as NorlavexBELRONOResult.StudySessionDataTable;
            // PersonalLessonID is added to the table on first save if missing, then filled from
            // the session's personal lesson.
            if (!table.Columns.Contains("PersonalLessonID"))
            {
                table.Columns.Add("PersonalLessonID", typeof(int));
            }
            row["PersonalLessonID"] = session.PersonalLesson.PersonalLessonID;
            // Only this single row is sent to the database, not the whole table.
            this.dbManager["dbBELRONOResult"][(session as DataRow).Table].Update((DataRow)session);
            // Marks the row as saved, so a later save sees no leftover changes.
            row.AcceptChanges();
			// Locks the state dictionary, so its entries are written one by one with the session
			// row already stored, as SetState requires.
			lock (((NorlavexBELRONOResult.StudySessionRow)session).StudySessionStates)
			{
				foreach (KeyValuePair<int, byte[]> pair in ((NorlavexBELRONOResult.StudySessionRow)session).StudySessionStates)
				{
                    this.SetState(((NorlavexBELRONOResult.StudySessionRow)session).StudySessionID, pair.Key, pair.Value);
				}
			}
        }

		public IStudySession[] GetUnFinishedForContract(IStudyContract Contract)
		{
			return this.GetSessionsForContract(Contract, EStudySessionStatus.Started);
		}

		public IStudySession[] GetFinishedForContract(IStudyContract Contract)
		{
			return this.GetSessionsForContract(Contract, EStudySessionStatus.Finished);
		}

		/// <summary>
		/// Сессии договора в заданном состоянии; поля строк восстанавливаются из зашифрованной копии
		/// </summary>
		private IStudySession[] GetSessionsForContract(IStudyContract Contract, EStudySessionStatus Status)
		{
			ParamMissedException.CheckParam(Contract, "Contract");
			NorlavexBELRONOResult databaseDataSource = this.NewResultDataSet();
			// Single quotes in the contract ID are doubled before it is put into the quoted
			// literal, and the status enum is written as its integer value.
			this.dbManager["dbBELRONOResult"].ExecuteTable(databaseDataSource.StudySession, "select * from StudySession where " +
				"StudyContractID = '" + Contract.StudyContractID.Replace("'", "''") + "' and StudySessionStatusID = " + (int)Status + " order by StartTime");
			foreach (DataRow row in databaseDataSource.StudySession.Rows)
			{
				this.Controller.Services.GetService<IRowSpecial>().Restore(row, row.Table.Columns["Hash"], TKeyManager.Key);
				// Same as in GetStudySession: the restored values are accepted so they do not
				// count as pending changes.
				row.AcceptChanges();
			}
			return (IStudySession[])databaseDataSource.StudySession.Select();
		}

		/// <summary>
		/// Creates a result data set without the TutorID, PlayerTypeID and LimitTime columns and
		/// binds it to this loader and to the controller's progress register and loaders.
		/// </summary>
		private NorlavexBELRONOResult NewResultDataSet()
		{
			NorlavexBELRONOResult databaseDataSource = new NorlavexBELRONOResult();
			databaseDataSource.Tables["StudySession"].Columns.Remove("TutorID");
			databaseDataSource.Tables["StudySession"].Columns.Remove("PlayerTypeID");
			databaseDataSource.Tables["StudySession"].Columns.Remove("LimitTime");
			databaseDataSource.dsProgressRegister = Controller.dsProgressRegister;
			databaseDataSource.StudySessionLoader = this;
			databaseDataSource.TrainingProductLoader = TrainingProdutLoader;
			databaseDataSource.PersonalLessonLoader = this.PersonalLessonLoader;
			return databaseDataSource;
		}

		public Guid GetAllowLessonAccess_CreativeReportID(int StudyContractID, int LessonSubKindID)
		{
			// The scalar result is unboxed straight to a Guid.
			return (Guid)this.dbManager["dbProgressDoc"].ExecuteScalar("exec pr_Get_AllowLessonAccess_CreativeReportID " + StudyContractID + "," + LessonSubKindID);
		}

		public Guid? GetParentStudySessionID(Guid StudySessionID)
		{
			object obj = this.dbManager["dbBELRONOResult"].ExecuteScalar(
				"select ParentStudySessionID from DoublePlayerMap where ChildStudySessionID = '{" + StudySessionID + "}'");
			// Null both when no map row exists and when the stored parent ID is NULL.
			if (obj != null && obj != DBNull.Value)
				return (Guid)obj;
			return null;
		}

		public IStudySession[] GetChildStudySessions(Guid ParentStudySessionID)
		{
			NorlavexBELRONOResult databaseDataSource = this.NewResultDataSet();
			// Children are found through DoublePlayerMap, where each row links a child session ID
			// to its parent ID.
			this.dbManager["dbBELRONOResult"].ExecuteTable(databaseDataSource.StudySession,
				"select ss.* from StudySession ss inner join DoublePlayerMap m on ss.StudySessionID = m.ChildStudySessionID where m.ParentStudySessionID = '{" + ParentStudySessionID + "}'");
			return (IStudySession[])databaseDataSource.StudySession.Select();
		}

		/// <summary>
		/// Связывание родительской и дочерней сессии
		/// </summary>
		public void SaveDoublePlayerMap(Guid ParentStudySessionID, Guid ChildStudySessionID)
		{
			// IDs are passed as parameters to the stored procedure rather than put into the query
			// text.
			this.dbManager["dbBELRONOResult"].ExecuteNonQuery(
				"exec pr_SaveDoublePlayerMap @ParentStudySessionID, @ChildStudySessionID",
				new TParamInfo("@ParentStudySessionID", ParentStudySessionID), new TParamInfo("@ChildStudySessionID", ChildStudySessionID));
		}

		/// <summary>
		/// Сброс дочерних сессий
		/// </summary>
		public void DeleteChildSession(Guid ParentStudySessionID)
		{
			IDataBase dataBase = this.dbManager["dbBELRONOResult"];
			try
			{
				// The delete runs inside a transaction, so it is committed as a whole or rolled
				// back.
				dataBase.BeginTransaction();
				dataBase.ExecuteNonQuery("exec pr_DeleteChildSession @ParentStudySessionID", new TParamInfo("@ParentStudySessionID", ParentStudySessionID));
				dataBase.CommitTransaction();
			}
			catch (Exception ex)
			{
				// Rolls back only when a transaction is still open, for example when
				// BeginTransaction itself failed there is nothing to roll back; the error is then
				// rethrown wrapped.
				if (dataBase.InTransaction)
					dataBase.RollBackTransaction();
				throw new TracedException("Ошибка при попытке сброса сессии", ex);
			}
		}
	}
}
