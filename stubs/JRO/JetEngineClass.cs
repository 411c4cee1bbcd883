// Stand-in for JRO (Microsoft Jet and Replication Objects 2.6, the COM library msjro.dll through its interop assembly),
// as 019 MDBCompressor calls it: JetEngineClass.CompactDatabase(source, destination) with two Jet connection strings.
// The Jet files here are the SQLite files of the Jet stand-in (stubs/Jet; JetSql.cs maps "Data Source" onto this file
// system): the source is compacted into the new destination file with SQLite's VACUUM INTO. As JRO does, it raises a
// COMException (E_FAIL) with Jet's message when the source is missing, is in use by another connection, is not a
// database, or when the destination already exists.
using System;
using System.IO;
using System.Runtime.InteropServices;
using Campus.Stubs.Jet;
using Mono.Data.Sqlite;

namespace JRO
{
    public class JetEngineClass
    {
        private const int E_FAIL = unchecked((int)0x80004005);

        /// <summary>
        /// Сжатие базы SourceConnection в новый файл Destconnection.
        /// </summary>
        public virtual void CompactDatabase(string SourceConnection, string Destconnection)
        {
            string source = JetSql.DataSource(SourceConnection);
            string destination = JetSql.DataSource(Destconnection);
            if (!File.Exists(source))
                throw new COMException(string.Format("Не удается найти файл '{0}'.", source), E_FAIL);
            if (File.Exists(destination))
                throw new COMException("База данных уже существует.", E_FAIL);
            try
            {
                // без ожидания: Jet сжимает только базу, открытую монопольно, занятый другим соединением файл не сжимается
                using (var connection = new SqliteConnection("Data Source=" + source + ";Version=3;Pooling=False;Default Timeout=0"))
                using (SqliteCommand command = connection.CreateCommand())
                {
                    connection.Open();
                    command.CommandText = "BEGIN EXCLUSIVE";
                    command.ExecuteNonQuery();
                    command.CommandText = "ROLLBACK";
                    command.ExecuteNonQuery();
                    command.CommandText = "VACUUM INTO @destination";
                    command.Parameters.AddWithValue("@destination", destination);
                    command.ExecuteNonQuery();
                }
            }
            catch (SqliteException e)
            {
                if (e.ErrorCode == SQLiteErrorCode.Busy || e.ErrorCode == SQLiteErrorCode.Locked)
                    throw new COMException(string.Format("Не удается использовать '{0}'; файл уже используется.", source), E_FAIL);
                throw new COMException(string.Format("Нераспознаваемый формат базы данных '{0}'.", source), E_FAIL);
            }
        }
    }
}
