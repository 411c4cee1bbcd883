/*
 * Moves player data between in-memory DataTables and the result database. Each DataTable gets its
 * own DbDataAdapter, built on first use by CheckAdapter and kept in a dictionary, so every later
 * load or save of that table reuses the same commands. LoadData fills a table through the
 * adapter's select command, by default limited to the current study session. Update writes pending
 * changes back and then accepts them. LoadMenu fills the MenuNode table of the shared
 * NorlavexUniversal data set and returns its root rows as menu items.
 */
namespace Campus.Learning.UniversalPlayer.Bussines
{
    using Data;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Campus.Learning.Common.Data;
    using Campus.BaseEngine.Interfaces;
    using Campus.BaseEngine.DataAccess;
    using System.Data.Common;
    using System.Data;

    public class TUniversalDataProvider
    {
        /// <summary>
        /// Keyed by table instance, so a different DataTable object with the same name gets an
        /// adapter of its own.
        /// </summary>
        private Dictionary<DataTable, DbDataAdapter> adapters = new Dictionary<DataTable, DbDataAdapter>();
        public IController Controller;
        private NorlavexUniversal dsUniversal;
        private IStudySession StudySession;
        private IDataBase _DataBase;

        public TUniversalDataProvider(IController controller, NorlavexUniversal dsUniversal, IStudySession studySession)
        {
            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }
            if (dsUniversal == null)
            {
                throw new ArgumentNullException("dsUniversal");
            }
            if (studySession == null)
            {
                throw new ArgumentNullException("studySession");
            }
            this.Controller = controller;
            this.dsUniversal = dsUniversal;
            this.StudySession = studySession;
        }

        /// <summary>
        /// The service is looked up again on every access; only the database handle below is
        /// cached.
        /// </summary>
        private IDbManager dbManager
        {
            get { return Controller.Services.GetService<IDbManager>(); }
        }

        /// <summary>
        /// Resolved once by its fixed name and then reused; all adapters built here come from this
        /// database.
        /// </summary>
        public IDataBase DataBase
        {
            get
            {
                if (_DataBase == null)
                {
                    _DataBase = dbManager["dbBELRONOResult"];
                }
                return _DataBase;
            }
        }

        /// <summary>
        /// Add throws if the table already has an adapter, which is why only CheckAdapter calls
        /// this, after its ContainsKey test.
        /// </summary>
        private void CreateAdapter(DataTable Table)
        {
            DbDataAdapter dda = DataBase.ObjectFactory.CreateDataAdapter();

            DataBase.TableAdapterBuilder.BuildAdapter(false, DataBase.ObjectFactory, false, dda, Table);

            if (dda is System.Data.SqlClient.SqlDataAdapter) dda.UpdateBatchSize = 0; // пакетную запись умеет только адаптер MS SQL (у OleDb/Jet - исключение)
            // No output parameters or returned rows are copied back into the DataRows after each
            // command, so values produced by the server are seen only after a reload.
            dda.InsertCommand.UpdatedRowSource = System.Data.UpdateRowSource.None;
            dda.UpdateCommand.UpdatedRowSource = System.Data.UpdateRowSource.None;
            dda.DeleteCommand.UpdatedRowSource = System.Data.UpdateRowSource.None;

            adapters.Add(Table, dda);
        }

        private void CheckAdapter(DataTable table)
        {
            if (!adapters.ContainsKey(table))
            {
                CreateAdapter(table);
            }

            // Runs on every call, not only when the adapter is created, because a transaction may
            // have started since; the select command is not enlisted.
            if (DataBase.InTransaction)
            {
                DbTransaction trans = DataBase.GetTransaction(((DbDataAdapter)adapters[table]).UpdateCommand.Connection);
                ((DbDataAdapter)adapters[table]).UpdateCommand.Transaction = trans;
                ((DbDataAdapter)adapters[table]).InsertCommand.Transaction = trans;
                ((DbDataAdapter)adapters[table]).DeleteCommand.Transaction = trans;
            }
        }

        public void Update(params DataTable[] tables)
        {
            try
            {
                // Tables are written in the order passed, and AcceptChanges runs only after all of
                // them succeed; if any adapter throws, no table in the call is accepted and all
                // their rows stay marked as changed.
                foreach (DataTable table in tables)
                {
                    CheckAdapter(table);
                    adapters[table].Update(table);
                }

                foreach (DataTable table in tables)
                {
                    table.AcceptChanges();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Single-table form: it checks for null and accepts the table's changes right after its
        /// own write.
        /// </summary>
        public void Update(DataTable table)
        {
            if (table == null)
                throw new ArgumentNullException("table");
            CheckAdapter(table);
            adapters[table].Update(table);
            table.AcceptChanges();
        }

        /// <summary>
        /// The filter becomes, for example, StudySessionID='&lt;session guid&gt;', so only the
        /// current session's rows are read.
        /// </summary>
        public void LoadData(DataTable table)
        {
            this.LoadData(table, string.Concat(new object[] { "StudySessionID='", this.StudySession.StudySessionID, "'" }));
        }

        public int LoadData(DataTable table, string filter)
        {
            int num3;
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }
            this.CheckAdapter(table);
            // The original command text is saved so that the finally block removes the appended
            // WHERE even on failure; without it, each call would add another WHERE to the shared
            // command.
            string commandText = this.adapters[table].SelectCommand.CommandText;
            try
            {
                DbCommand selectCommand;
                DbDataReader reader;
                string[] strArray;
                object[] objArray;
                int num;
                int num2;

                // An empty filter reads the whole table without a WHERE clause.
                if (filter != "")
                {
                    selectCommand = this.adapters[table].SelectCommand;
                    selectCommand.CommandText = selectCommand.CommandText + " WHERE " + filter;
                }
                bool flag = false;
                selectCommand = this.adapters[table].SelectCommand;
                try
                {
                    // flag records whether this method opened the connection, so only a connection
                    // opened here is closed; one already open, for example inside a transaction,
                    // is left open.
                    if (selectCommand.Connection.State == ConnectionState.Closed)
                    {
                        selectCommand.Connection.Open();
                        flag = true;
                    }
                    reader = selectCommand.ExecuteReader();
                    // Values are read by the table's column names, so every column of the table
                    // must be present in the result set, or the reader throws.
                    strArray = (from c in table.Columns.Cast<DataColumn>() select c.ColumnName).ToArray<string>();
                    objArray = new object[strArray.Length];
                    num = 0;
                    num2 = 0;
                    while (reader.Read())
                    {
                        num = 0;
                        foreach (string str in strArray)
                        {
                            objArray[num++] = reader[str];
                        }

                        // With a primary key, a row that already exists gets its original values
                        // refreshed and keeps its current edits; without a key, each record is
                        // appended as a new row.
                        table.LoadDataRow(objArray, LoadOption.PreserveChanges);
                        num2++;
                    }
                    reader.Close();
                    // The result is the number of records read, not the number of rows added to
                    // the table.
                    num3 = num2;
                }
                finally
                {
                    if (flag)
                    {
                        selectCommand.Connection.Close();
                    }
                }
            }
            finally
            {
                this.adapters[table].SelectCommand.CommandText = commandText;
            }
            return num3;
        }


        public IMenuItem[] LoadMenu()
        {


            DataBase.ExecuteTable(dsUniversal.MenuNode, "select * from MenuNode where StudySessionID='" + StudySession.StudySessionID + "'");
            // Root items are the MenuNode rows whose ParentID is null; children are reached
            // through each item's own links.
            return dsUniversal.MenuNode.Where(i => i.IsParentIDNull()).ToArray();

        }
    }
}
