/*
 * Owns the one SQLite connection that the DataBank classes share, and hands out commands and
 * readers built on it. getInstance creates the helper lazily, and its constructor opens a file
 * under Unity's persistent data path; that connection stays open until close() or finalization.
 * The query helpers return open readers that the caller must close. The P/Invoke declarations call
 * the native sqlite3 library directly so it can be restarted in serialized threading mode.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Mono.Data.Sqlite;
using System.Data;
using UnityEngine;

namespace DataBank
{
    public class SqliteHelper
    {
        /// <summary>
        /// Result codes returned by the native sqlite3 calls below. OK means success, and Row and
        /// Done report step progress rather than errors.
        /// </summary>
        public enum Result
        {
            OK = 0,   /* Everything is swell */
            Error = 1,   /* SQL error or missing database */
            Internal = 2,   /* Internal logic error in SQLite */
            Perm = 3,   /* Access permission denied */
            Abort = 4,   /* Callback routine requested an abort */
            Busy = 5,   /* The database file is locked */
            Locked = 6,   /* A table in the database is locked */
            NoMem = 7,   /* A malloc() failed */
            ReadOnly = 8,   /* Attempt to write a readonly database */
            Interrupt = 9,   /* Operation terminated by sqlite_interrupt() */
            IOError = 10,   /* Some kind of disk I/O error occurred */
            Corrupt = 11,   /* The database disk image is malformed */
            NotFound = 12,   /* (Internal Only) Table or record not found */
            Full = 13,   /* Insertion failed because database is full */
            CannotOpen = 14,   /* Unable to open the database file */
            LockErr = 15,   /* Database lock protocol error */
            Empty = 16,   /* Database is empty */
            SchemaChngd = 17,   /* The database schema changed */
            TooBig = 18,   /* Too much data for one row of a table */
            Constraint = 19,   /* Abort due to constraint violation */
            Mismatch = 20,   /* Data type mismatch */
            Misuse = 21,   /* Library used incorrectly */
            NotImplementedLFS = 22,   /* Uses OS features not supported on host */
            AccessDenied = 23,   /* Authorization denied */
            Format = 24,   /* Auxiliary database format error */
            Range = 25,   /* 2nd parameter to sqlite_bind out of range */
            NonDBFile = 26,   /* File opened that is not a database file */
            Notice = 27,   /* Notifications from sqlite_log() */
            Warning = 28,   /* Warnings from sqlite_log() */
            Row = 100,  /* sqlite_step() has another row ready */
            Done = 101   /* sqlite_step() has finished executing */
        }

        [DllImport("sqlite3", EntryPoint = "sqlite3_initialize", CallingConvention = CallingConvention.Cdecl)]
        public static extern Result Initialize();

        [DllImport("sqlite3", EntryPoint = "sqlite3_shutdown", CallingConvention = CallingConvention.Cdecl)]
        public static extern Result Shutdown();

        /// <summary>
        /// Threading modes for sqlite3_config. In Serialized mode SQLite locks around every call,
        /// so one connection can be used from several threads.
        /// </summary>
        public enum ConfigOption
        {
            SingleThread = 1,
            MultiThread = 2,
            Serialized = 3
        }

        [DllImport("sqlite3", EntryPoint = "sqlite3_config", CallingConvention = CallingConvention.Cdecl)]
        public static extern Result Config(ConfigOption option);

        /// <summary>
        /// The lock only needs one shared object identity, so any reference type would serve here.
        /// </summary>
        static object singleTonLock = new UnityEngine.Object();

        /// <summary>
        /// Double-checked creation: the outer null test skips the lock once the instance exists,
        /// and the inner test stops two threads that both passed the outer test from each opening a
        /// connection.
        /// </summary>
        public static SqliteHelper getInstance()
        {
            if (singleton == null)
            {
                lock (singleTonLock)
                {
                    if (singleton == null)
                        singleton = new SqliteHelper();
                }
            }
            return singleton;
        }

        /// <summary>
        /// sqlite3_config succeeds only while the library is not initialized, so the steps must run
        /// in this order: shut down, configure, then initialize. Each result is only logged, never
        /// checked.
        /// </summary>
        private void ConfigSqliteTheadSafe()
        {
            Result result = SqliteHelper.Shutdown();
            Debug.Log("Shutdown DB: " + result);

            result = SqliteHelper.Config(ConfigOption.Serialized);
            Debug.Log("Set DB serialized: " + result);

            result = SqliteHelper.Initialize();
            Debug.Log("Initialize DB: " + result);
        }

        private const string BraviviaTag = "Bravivia: SqliteHelper:\t";
        public const string database_name = "madhunt_db";

        public string db_connection_string;
        public IDbConnection db_connection;
        private static SqliteHelper singleton = null;

        /// <summary>
        /// The connection opens at once, so the first getInstance call opens or creates the
        /// database file, and a failure there surfaces as an exception from getInstance.
        /// </summary>
        public SqliteHelper()
        {
            Debug.Log("sqlite connection version: " + Mono.Data.Sqlite.SqliteConnection.SQLiteVersion);
            db_connection_string = "URI=file:" + Application.persistentDataPath + "/" + database_name;
            Debug.Log("db_connection_string" + db_connection_string);
            db_connection = new Mono.Data.Sqlite.SqliteConnection(db_connection_string);
            db_connection.Open();
        }

        /// <summary>
        /// The static singleton field keeps the helper reachable, so this finalizer runs only after
        /// close() has cleared that field.
        /// </summary>
        ~SqliteHelper()
        {
            db_connection.Close();
        }

        //删除表格
        public void DeleteTable(string table_name)
        {
            IDbCommand dbcmd = db_connection.CreateCommand();
            // The name passes through sqliteEscape and is wrapped in single quotes, so a'b becomes
            // 'a''b'. IF EXISTS turns dropping a missing table into a no-op.
            dbcmd.CommandText =
                "DROP TABLE IF EXISTS '" + sqliteEscape(table_name) + "' ";
            dbcmd.ExecuteNonQuery();
        }

        //获取一个表格的有几条数据，所有数据中最大的ID+1，因为ID可一直累计下去，数据有可能会被删掉
        public IDataReader getNumOfRows(string table_name)
        {
            IDbCommand dbcmd = db_connection.CreateCommand();
            // Ids 1, 2 and 5 give 6 although only three rows exist. An empty table makes MAX(id)
            // NULL, so COALESCE returns 0. The table needs an id column.
            dbcmd.CommandText =
                "SELECT COALESCE(MAX(id)+1, 0) FROM " + table_name;
            IDataReader reader = dbcmd.ExecuteReader();

            return reader;
        }
        
        //获取表格记录总行数
        public IDataReader getCount(string table_name)
        {
            IDbCommand dbcmd = db_connection.CreateCommand();
            // The reader sits before its single row, so the caller calls Read() once, takes column
            // 0, and then closes it.
            dbcmd.CommandText =
                "SELECT COUNT(*) FROM " + table_name;
            IDataReader reader = dbcmd.ExecuteReader();
            return reader;
        }

        /// <summary>
        /// Every call creates a new command on the shared connection, and the caller sets its text
        /// and parameters and executes it.
        /// </summary>
        public IDbCommand getDbCommand()
        {
            return db_connection.CreateCommand();
        }
        
        // 读取自定数据库的所有数据
        public IDataReader getAllData(string table_name)
        {
            IDbCommand dbcmd = db_connection.CreateCommand();
            // The table name is joined in unquoted, so it must be a plain identifier, and the
            // returned reader stays open until the caller closes it, as GetCollectionList does
            // after its loop.
            dbcmd.CommandText =
                "SELECT * FROM " + table_name;
            IDataReader reader = dbcmd.ExecuteReader();
            return reader;
        }
        
        // 根据键、值获取相应的数据
        public IDataReader getDataByString(string tableName, string primaryKey, string value)
        {
            IDbCommand dbcmd = db_connection.CreateCommand();
            // Only the value is bound, while the table and column names are joined in as given,
            // and a null value is matched as an empty string.
            dbcmd.CommandText = "SELECT * FROM " + tableName + " WHERE "
                                + primaryKey + " = @value";
            IDbDataParameter parameter = dbcmd.CreateParameter();
            parameter.ParameterName = "@value";
            parameter.Value = value ?? string.Empty;
            dbcmd.Parameters.Add(parameter);
            return dbcmd.ExecuteReader();
        }

        /// <summary>
        /// Clearing the singleton makes the next getInstance build a new helper with a fresh
        /// connection, and commands taken earlier still point at the closed one.
        /// </summary>
        public void close()
        {
            db_connection.Close();
            singleton = null;
        }

        /// <summary>
        /// Doubles every single quote for use inside a single-quoted SQL literal, so it's → it''s,
        /// and null or empty input comes back unchanged.
        /// </summary>
        public static string sqliteEscape(string keyWord)
        {
            if (keyWord != null && keyWord.Length > 0)
            {
                keyWord = keyWord.Replace("'", "''");
            }
            return keyWord;
        }
    }
}
