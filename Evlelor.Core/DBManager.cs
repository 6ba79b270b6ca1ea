/*
 * Static data access over one shared SqliteConnection to the app.db3 file in the MyDocuments
 * special folder. GetConnection opens that connection lazily and, before the first open, calls
 * RecreateDB when the file is missing, when IPlatformUtility's AppVersion differs from its
 * CurrentVersion, or when the DBCreateInProcess flag is still set; RecreateDB tries RestoreDB
 * first and otherwise creates a new file and runs createCommands. The query helpers lock DBLocker,
 * build a command on the shared connection, log any SqliteException to the console and return a
 * fallback (false, null, default or a partial list) instead of throwing. Row mapping is left to
 * caller delegates, which see the reader only while it sits on a row.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using System.IO;


namespace Evlelor.Core
{
    /// <summary>
    /// Contains all methods and constants for work with sqlite db
    /// </summary>
    public class DBManager
    {
        /// <summary>
        /// One lock shared by every locked helper here; being public, callers can hold it around
        /// several calls. Monitor locks are reentrant, so nested helper calls on the same thread
        /// don't block.
        /// </summary>
        public static System.Object DBLocker; 
        /// <summary>
        /// While false, the static constructor leaves an existing file alone; when true, the file
        /// is deleted once per process before first use, so GetConnection rebuilds it.
        /// </summary>
        private static bool forceDeleteDB = false;

        const string DB_NAME = @"app.db3";
        /// <summary>
        /// The connection handed out by GetConnection; RecreateDB may set it, and the parameterized
        /// Execute closes it, after which the next GetConnection reopens it.
        /// </summary>
        private static SqliteConnection connection = null;

        public static Dictionary<string, string> keys = new Dictionary<string, string>();                                                             

        public static Dictionary<string, string> createCommandsMap = new Dictionary<string, string>();

        /// <summary>
        /// RecreateDB runs each statement here, in order, on a newly created file.
        /// </summary>
        static string[] createCommands = new string[0];

        private static string dbPath;
        /// <summary>
        /// Runs once before any static member is used, so dbPath and DBLocker exist before the
        /// first GetConnection.
        /// </summary>
        static DBManager()
        {
            DBLocker = new System.Object();
            keys.Add("constants", "key");
            string personalFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            dbPath = Path.Combine(personalFolder, DB_NAME);
            if (forceDeleteDB)
            {
                File.Delete(dbPath);
            }
        }

        public DBManager()
        {
        }

        /// <summary>
        /// Prints every row of the People table to standard error as "(Row (column 'value') ...)",
        /// using Write per column; it takes no lock and lets reader exceptions propagate.
        /// </summary>
        public static void init()
        {
            SqliteConnection dbcon = GetConnection();
            using (SqliteCommand cmd = dbcon.CreateCommand())
            {
                cmd.CommandText = "SELECT * FROM People";
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Console.Error.Write("(Row ");

                        Write(reader, 0);
                        for (int i = 1; i < reader.FieldCount; i++)
                        {
                            Console.Error.Write(" ");
                            Write(reader, i);
                        }

                        Console.Error.WriteLine(")");
                    }
                }
            }
        }

        public static SqliteConnection GetConnection()
        {
            // Once created the connection is reused and only reopened if closed, which is how it
            // comes back after the parameterized Execute closes it.
            if (connection != null)
            {
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                return connection;
            }


            bool exists = File.Exists(dbPath);


            Console.WriteLine("DBCreateInProcess = " + IPlatformUtility.Instance.GetDefaultBool("DBCreateInProcess"));
            // These checks run only while no connection exists, so a version change or an
            // unfinished earlier creation is handled on the first call of the process.
            if (!exists || IPlatformUtility.Instance.AppVersion != IPlatformUtility.Instance.CurrentVersion || IPlatformUtility.Instance.GetDefaultBool("DBCreateInProcess"))
            {
                RecreateDB(exists);
            }

            // RecreateDB sets connection only when it built a new file; after a successful restore
            // it is still null and a fresh connection to dbPath is opened below.
            if (connection != null)
            {
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                return connection;
            }


            SqliteConnection dbConnection = new SqliteConnection("Data Source=" + dbPath);
            dbConnection.Open();

            return connection = dbConnection;
        }

        /// <summary>
        /// Executes sql query witn out return (delete, update)
        /// </summary>
        /// <param name="sql">sql query</param>
        public static void Execute(string sql)
        {
            // Errors are logged with the SQL text and swallowed; a call with one argument binds to
            // this overload rather than the one with the optional flag, so such callers get no
            // success result.
            lock (DBLocker)
            {
                using (SqliteCommand dbcmd = GetConnection().CreateCommand())
                {
                    dbcmd.CommandText = sql;
                    dbcmd.CommandType = CommandType.Text;
                    try
                    {
                        dbcmd.ExecuteNonQuery();
                    }
                    //Sometimes we can got SQL-error if constraint failed or something, so condition will be hold on.
                    catch (SqliteException ex)
                    {
                        Console.WriteLine("Sql command with error is " + sql);
                        Console.WriteLine(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Executes sql query witn out return (delete, update)
        /// </summary>
        /// <param name="sql">sql query</param>
        /// <param name="suppressException">suppress an sql exception</param>
        /// <returns>true if the query was executed without sql error</returns>
        public static bool Execute(string sql, bool suppressException = false)
        {
            // suppressException only silences the log; any SqliteException gives false either way,
            // which DBMetaManager relies on to probe for columns.
            bool result = true;

            lock (DBLocker)
            {
                using (SqliteCommand dbcmd = GetConnection().CreateCommand())
                {
                    dbcmd.CommandText = sql;
                    dbcmd.CommandType = CommandType.Text;
                    try
                    {
                        dbcmd.ExecuteNonQuery();
                    }
                        //Sometimes we can got SQL-error if constraint failed or something, so condition will be hold on.
                    catch (SqliteException ex)
                    {
                        if (!suppressException)
                        {
                            Console.WriteLine("Sql command with error is " + sql);
                            Console.WriteLine(ex);
                        }

                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Executes sql query with exception and parametrs (delete, update)
        /// </summary>
        /// <param name="sql">sql query</param>
        /// <param name="suppressException">suppress an sql exception</param>
        /// <param name="paramsDict">query parameters</param>
        /// <returns>true if the query was executed without sql error</returns>
        public static bool Execute(string sql, Dictionary<string, object> paramsDict, bool suppressException = false)
        {
            bool result = true;
            lock (DBLocker)
            {
                using (SqliteCommand dbcmd = GetConnection().CreateCommand())
                {
                    dbcmd.CommandText = sql;
                    dbcmd.CommandType = CommandType.Text;
                    // Each key is used as the parameter name as given, so it must match the
                    // placeholder in sql, e.g. "@id" for "... WHERE id = @id"; a null paramsDict
                    // throws here.
                    foreach (KeyValuePair<string, object> par in paramsDict)
                    {
                        dbcmd.Parameters.AddWithValue(par.Key, par.Value);
                    }
                    try
                    {
                        dbcmd.ExecuteNonQuery();
                    }
                        //Sometimes we can got SQL-error if constraint failed or something, so condition will be hold on.
                    catch (SqliteException ex)
                    {
                        if (!suppressException)
                        {
                            Console.WriteLine("Sql command with error is " + sql);
                            Console.WriteLine(ex);
                        }

                        result = false;
                    }

                    dbcmd.Dispose();
                }
                // The shared connection is closed after every call of this overload, even after an
                // error; GetConnection reopens it on next use.
                connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Executes sql query witn out return (delete, update) without locking (used only for restoring SQL data purpose)
        /// </summary>
        /// <param name="sql">sql query</param>
        public static void ExecuteWithoutLock(string sql)
        {
            // Takes no lock; otherwise it matches the single-argument Execute, logging and
            // swallowing SqliteException.
            using (SqliteCommand dbcmd = GetConnection().CreateCommand())
            {
                dbcmd.CommandText = sql;
                dbcmd.CommandType = CommandType.Text;
                try
                {
                    dbcmd.ExecuteNonQuery();
                }
                //Sometimes we can got SQL-error if constraint failed or something, so condition will be hold on.
                catch (SqliteException ex)
                {
                    Console.WriteLine("Sql command with error is " + sql);
                    Console.WriteLine(ex);
                }
            }
        }


        /// <summary>
        /// Returns scalar value
        /// </summary>
        /// <param name="sql">sql query</param>
        /// <returns></returns>
        public static string GetScalar(string sql)
        {
            lock (DBLocker)
            {
                using (SqliteCommand dbcmd = GetConnection().CreateCommand())
                {
                    try
                    {
                        dbcmd.CommandText = sql;
                        using (SqliteDataReader reader = dbcmd.ExecuteReader())
                        {
                            // Only the first column of the first row is read. SQL NULL arrives as
                            // DBNull, whose ToString is the empty string, so a sum over an empty
                            // table gives "" while no row or a SqliteException gives null.
                            if (reader.Read())
                            {
                                return reader[0].ToString();
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                    catch (SqliteException ex)
                    {
                        Console.WriteLine(ex.Message);
                        Console.WriteLine(ex.StackTrace);
                        return null;
                    }
                    finally
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Retuns list of scalar values
        /// </summary>
        /// <param name="sql">sql query</param>
        /// <returns></returns>
        public static List<string> GetStringList(string sql)
        {
            // Holds the first column of each row as text; an error part-way keeps the rows read so
            // far, and an error before reading leaves it empty.
            List<string> list = new List<string>(0);
            lock (DBLocker)
            {
                using (SqliteCommand dbcmd = GetConnection().CreateCommand())
                {
                    try
                    {
                        dbcmd.CommandText = sql;
                        using (SqliteDataReader reader = dbcmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                list.Add(reader[0].ToString());
                            }
                        }
                    }
                    catch (SqliteException ex)
                    {
                        Console.WriteLine(ex.Message);
                        Console.WriteLine(ex.StackTrace);
                    }
                    finally
                    {
                    }
                }
            }

            return list;
        }

        //Method only for testing
        public static void Write(SqliteDataReader reader, int index) // the datareader
        {
            // Writes one column as "(name 'value')" to standard error, for init.
            Console.Error.Write("({0} '{1}')", reader.GetName(index), reader[index]);
        }

        /// <summary>
        /// The try block holds no statements, so the result is true on every call.
        /// </summary>
        public static bool CheckDBIntegrity()
        {
            try
            {
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }

            return true;
        }

        private static int getItemsCount(string table)
        {
            // -1 marks a failed query or an unparsable count, while an existing empty table gives
            // 0. The table name is spliced into the SQL as given.
            int goodsCount = -1;

            string sql = "SELECT count(*) as itemsNumber FROM " + table + ";";

            string strCount = GetScalar(sql);

            try
            {
                if (strCount != null)
                {
                    goodsCount = int.Parse(strCount);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }

            return goodsCount;
        }

        private static double getGoodsTotalPrice()
        {
            // A stored sum of 12.3456 is parsed and rounded to 12.35. A NULL sum over an empty
            // table arrives as "", which GetDoubleFromString turns into 0, so 0 means no rows and
            // -1 means the query failed.
            double goodsTotalPrice = -1;

            string sql = "SELECT sum(good.price) as price FROM good;";

            string strPrice = GetScalar(sql);

            try
            {
                if (strPrice != null)
                {
                    goodsTotalPrice = Math.Round(CoreUtility.GetDoubleFromString(strPrice),2);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }

            return goodsTotalPrice;
        }

        public static bool RecreateDB(bool exists)
        {
            // Holding DBLocker keeps the other locked helpers off the file while it is replaced;
            // arriving here from GetConnection inside another helper's lock works because the same
            // thread reenters.
            lock (DBLocker)
            {


                try
                {
                    //We need this flag because:
                    //DBManager.RestoreDB(path) - doesn't return control until exit app even if we call async
                    //This flag need only for restore DB
                    IPlatformUtility.Instance.SaveDefaultBool("DBCreateInProcess",true);

                    //Restore clean DB
                    exists = RestoreDB();

                    // Storing AppVersion as CurrentVersion makes the version test in GetConnection
                    // pass on later starts, whether the restore worked or a new file gets built.
                    IPlatformUtility.Instance.CurrentVersion = IPlatformUtility.Instance.AppVersion;

                    // The incoming exists argument has been overwritten by the restore result, so
                    // a new file is created only when the restore reported failure.
                    if (!exists)
                    {
                        Console.WriteLine("Create DB");
                        
                        SqliteConnection.CreateFile(dbPath);
                        // The platform call is made right after the file is created, before any
                        // table is added.
                        IPlatformUtility.Instance.SetSkipBackupAttribute(dbPath);

                        SqliteConnection dbConnection = new SqliteConnection("Data Source=" + dbPath);
                        dbConnection.Open();

                        Console.Out.WriteLine("DBManager.GetConnection() connection open");

                        if (!exists)
                        {
                            foreach (string createQuery in createCommands)
                            {
                                using (SqliteCommand dbcmd = dbConnection.CreateCommand())
                                {
                                    dbcmd.CommandText = createQuery;
                                    dbcmd.CommandType = CommandType.Text;
                                    dbcmd.ExecuteNonQuery();
                                }
                            }
                        }

                        // Publishing this connection lets GetConnection return it instead of
                        // opening a second one.
                        connection = dbConnection;

                    }

                    // The flag is cleared only on this path; if an exception is caught below it
                    // stays set, so the next process start recreates the database again.
                    IPlatformUtility.Instance.SaveDefaultBool("DBCreateInProcess", false);

                    // true is returned both after a restore and after building a new file.
                    return true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);

                    return false;
                }

            }
        }

        public static bool RestoreDB()
        {
            bool ret = false;

            Console.WriteLine("Restore DB from bundle");

            // The started and finished events bracket the platform restore; the finally block
            // raises the finished event even when the restore throws.
            EventsHandler.ReachedOnDBRestoreStarted(null);

            try
            {
                // DB_NAME, not the full path, is passed, and the platform's boolean becomes the
                // result; any exception counts as a failed restore.
                ret = IPlatformUtility.Instance.RestoreDB(DB_NAME);
                return ret;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
                return false;
            }
            finally
            {
                EventsHandler.ReachedOnDBRestoreFinished(null);
            }

        }

        /// <summary>
        /// Delegate for casting reader
        /// </summary>
        /// <typeparam name="T">object that should returned</typeparam>
        /// <param name="reader">sql reader</param>
        /// <returns></returns>
        public delegate T ReadObjectDelegate<out T>(System.Data.Common.DbDataReader reader);

        /// <summary>
        /// Invoke sql and returns one result
        /// </summary>
        /// <param name="sql">sql query</param>
        /// <param name="readObject">obeject reader</param>
        /// <typeparam name="T">return value</typeparam>
        /// <returns></returns>
        public static T GetOject<T>(string sql, ReadObjectDelegate<T> readObject)
        {
            // For a reference type T the result stays null when no row comes back or a
            // SqliteException occurs; an exception thrown by readObject itself isn't caught and
            // leaves the method once the reader and lock are released.
            var result = default(T);

            lock (DBLocker)
            {
                SqliteConnection dbcon = GetConnection();
                using (SqliteCommand dbcmd = dbcon.CreateCommand())
                {
                    try
                    {
                        dbcmd.CommandText = sql;
                        using (SqliteDataReader reader = dbcmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                result = readObject(reader);
                            }
                        }
                    }
                    catch (SqliteException ex)
                    {
                        Console.WriteLine(ex.Message);
                        Console.WriteLine(ex.StackTrace);
                    }
                    finally
                    {
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Invoke sql and returns list of result
        /// </summary>
        /// <param name="sql">sql query</param>
        /// <param name="readObject">obeject reader</param>
        /// <typeparam name="T">return value</typeparam>
        /// <returns></returns>
        public static List<T> GetOjectList<T>(string sql, ReadObjectDelegate<T> readObject)
        {
            // readObject runs once per row in query order; a SqliteException part-way returns the
            // items mapped so far.
            List<T> list = new List<T>(0);

            lock (DBLocker)
            {
                SqliteConnection dbcon = GetConnection();
                using (SqliteCommand dbcmd = dbcon.CreateCommand())
                {
                    try
                    {
                        dbcmd.CommandText = sql;
                        using (SqliteDataReader reader = dbcmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                list.Add(readObject(reader));
                            }
                        }
                    }
                    catch (SqliteException ex)
                    {
                        Console.WriteLine(ex.Message);
                        Console.WriteLine(ex.StackTrace);
                    }
                    finally
                    {
                    }
                }
            }

            return list;
        }
        
        /*
         * Uses for Locations, for save memory space, 
         * because it's IEnumerable and we're iterator on it so instead of List<> and etc
        */
        public delegate void ProcessResultDelegate(System.Data.Common.DbDataReader reader);

        /// <summary>
        /// Nothing is collected: readObject sees the reader on each row in turn and must copy what
        /// it needs, since the reader is disposed when the loop ends.
        /// </summary>
        public static void ProcessResult(string sql, ProcessResultDelegate readObject)
        {
            lock (DBLocker)
            {
                SqliteConnection dbcon = GetConnection();
                using (SqliteCommand dbcmd = dbcon.CreateCommand())
                {
                    try
                    {
                        dbcmd.CommandText = sql;
                        using (SqliteDataReader reader = dbcmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                readObject(reader);
                            }
                        }
                    }
                    catch (SqliteException ex)
                    {
                        Console.WriteLine(ex.Message);
                        Console.WriteLine(ex.StackTrace);
                    }
                    finally
                    {
                    }
                }
            }
        }
    }
}
