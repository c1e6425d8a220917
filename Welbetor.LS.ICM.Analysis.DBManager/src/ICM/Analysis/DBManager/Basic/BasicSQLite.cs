/*
 * Builds SQL text for one SQLite database file from table, column and condition descriptions, and
 * sends it with a short retry loop. CreateDB or CheckConnect must run first: they build the
 * connection string and open the long-lived sqlConnection that non-query statements, transactions
 * and LastInsertRowId use. Queries that fill a DataTable borrow sqlConnection only while a
 * transaction is open; otherwise they open a short-lived connection, as every DbDataReader call
 * does. CastValue turns values into SQL literal text for the WHERE builders and the bulk Insert,
 * while the list-based Insert binds SQLiteParameter values. Dispose closes the shared connection,
 * releases the password and empties the cached column types.
 */
using Welbetor.LS.ICM.Analysis.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Data.SQLite;
using Welbetor.LS.ICM.Models.ModelData.Schema;


namespace Welbetor.LS.ICM.Analysis.DBManager.Basic
{
    /// <summary>
    /// Holds one shared connection, at most one open transaction and a per-table cache of column
    /// types; the finalizer and Dispose both end in Dispose.
    /// </summary>
    class BasicSQLite : IDisposable
    {
        #region < Constants >

        /// <summary>
        /// 条件の接続詞
        /// </summary>
        public enum ColumnConnectionEnum
        {
            /// <summary>
            /// The member names are emitted through ToString as the joining word between
            /// conditions, " AND " or " OR ", so renaming them changes the generated SQL.
            /// </summary>
            AND = 1,
            OR
        }

        /// <summary>
        /// LikeAroundVariationの比較の条件で、比較箇所をESCAPE句でエスケープする
        /// </summary>
        private const string likeConditionEscape = "Escape '\\'";

        /// <summary>
        /// アプリで使用できる型
        /// </summary>
        internal enum SQLiteType
        {
            /// <summary>
            /// The names are written as declared column types by CreateTable and parsed back with
            /// Enum.Parse in GetColumnsType, so they must stay spelled exactly as SQLite type
            /// names.
            /// </summary>
            INTEGER = 0,
            REAL = 1,
            NUMERIC = 2,
            TEXT,
            BLOB
        }

        /// <summary>
        /// アプリで使用できる型とSQLiteの型の対応表
        /// </summary>
        private static readonly Dictionary<Type, SQLiteType> typeConvertDictionary = new Dictionary<Type, SQLiteType>
        {
            {typeof(string), SQLiteType.TEXT},
            {typeof(Boolean), SQLiteType.NUMERIC},
            {typeof(Boolean?), SQLiteType.NUMERIC},
            {typeof(Byte), SQLiteType.INTEGER},
            {typeof(Byte?), SQLiteType.INTEGER},
            {typeof(Int32), SQLiteType.INTEGER},
            {typeof(Int32?), SQLiteType.INTEGER},
            {typeof(Int64), SQLiteType.INTEGER},
            {typeof(Int64?), SQLiteType.INTEGER},
            {typeof(Double), SQLiteType.REAL}, 
            {typeof(Double?), SQLiteType.REAL},
            {typeof(Decimal), SQLiteType.NUMERIC},
            {typeof(Decimal?), SQLiteType.NUMERIC},
            {typeof(DateTimeOffset), SQLiteType.TEXT},
            {typeof(DateTimeOffset?), SQLiteType.TEXT},
            {typeof(TimeSpan), SQLiteType.INTEGER},
            {typeof(TimeSpan?), SQLiteType.INTEGER},
            {typeof(object), SQLiteType.BLOB},
        };

        /// <summary>
        /// contition演算の対照表
        /// </summary>
        private static readonly Dictionary<SelectColumnValue.ConditionEnum, string> conditionConvertDictionary = new Dictionary<SelectColumnValue.ConditionEnum, string>
        {
            {SelectColumnValue.ConditionEnum.Equal, "=" },
            {SelectColumnValue.ConditionEnum.IN, "IN" },
            {SelectColumnValue.ConditionEnum.Less, "<" },
            {SelectColumnValue.ConditionEnum.LessOrEqual, "<=" },
            {SelectColumnValue.ConditionEnum.Like, "Like"},
            {SelectColumnValue.ConditionEnum.NotEqual, "!=" },
            {SelectColumnValue.ConditionEnum.Over, ">" },
            {SelectColumnValue.ConditionEnum.OverOrEqual, ">=" },
            {SelectColumnValue.ConditionEnum.StartWith, "Like"},  // ワイルドカードを使った文字列の前方一致の比較を行う
            {SelectColumnValue.ConditionEnum.EndWith, "Like"},  // ワイルドカードを使った文字列の後方一致の比較を行う
        };


        /// <summary>
        /// Group関数をSQLの関数に変換する
        /// </summary>
        protected static Dictionary<GroupFunctionType, string> GroupFunctionToSQLFunctionDictionary = new Dictionary<GroupFunctionType, string>
        {
            {GroupFunctionType.Average, "AVG"},
            {GroupFunctionType.Count, "COUNT"},
            {GroupFunctionType.Max, "MAX"},
            {GroupFunctionType.Median, "MEDIAN"},
            {GroupFunctionType.Min, "MIN"},
            {GroupFunctionType.StandardDeviation, "STDEV"},
            {GroupFunctionType.Sum, "SUM"}
        };

        #endregion


        #region < Variables >

        /// <summary>
        /// Built by SetConnectionStr and read by every GetSQLConnection call; it stays null until
        /// CreateDB or CheckConnect has run.
        /// </summary>
        private string connectionString;

        /// <summary>
        /// Only replaced when a non-null password is passed to SetConnectionStr, so a later call
        /// without a password keeps the earlier one.
        /// </summary>
        private SecureStringValue password = new SecureStringValue();


        /// <summary>
        /// 多重SQLに一回に挿入する数
        /// </summary>
        private readonly int MultiInsertCount = 100;


        /// <summary>
        /// Each retry loop increments its counter after a failure and rethrows once the counter
        /// reaches this value, so there are five attempts and at most 4 × 50 ms of sleep before the
        /// last failure is rethrown.
        /// </summary>
        private const int sqlRetryCount = 5;

        /// <summary>
        /// Milliseconds slept after each failed attempt, including the final one.
        /// </summary>
        private const int sleepTimeForRetry = 50;

        /// <summary>
        /// Insertを行ったテーブルのカラム情報一覧
        /// Tableが作り変わることはそうそうないと思いたいので、ここでキャッシュしておく
        /// </summary>
        private Dictionary<string, Dictionary<string, SQLiteType>> cashTableColumnInfoDic = new Dictionary<string, Dictionary<string, SQLiteType>>();


        #endregion


        #region < Properties >

        /// <summary>
        /// Set by SetConnectionStr even when opening the file then fails.
        /// </summary>
        private string databasePath;

        /// <summary>
        /// Non-null from BeginTransaction until Commit or Rollback completes; every command built
        /// by the SendSql overloads is attached to it.
        /// </summary>
        private SQLiteTransaction Transaction { get; set; }

        public string DatabasePath
        {
            get { return databasePath; }
            private set { databasePath = value; }
        }

        /// <summary>
        /// Read only when SetConnectionStr builds the connection string, so a change takes effect
        /// only through a later CreateDB or CheckConnect.
        /// </summary>
        private SQLiteJournalModeEnum journalModeForConnection = SQLiteJournalModeEnum.Off;
        public SQLiteJournalModeEnum JournalModeForConnection
        {
            get { return journalModeForConnection; }
            set { journalModeForConnection = value; }
        }

        /// <summary>
        /// Like the journal mode, this is copied into the connection string only by
        /// SetConnectionStr.
        /// </summary>
        private SynchronizationModes synchronizationModeForConnection = SynchronizationModes.Off;
        public SynchronizationModes SynchronizationModeForConnection
        {
            get { return synchronizationModeForConnection; }
            set { synchronizationModeForConnection = value; }
        }


        /// <summary>
        /// True exactly while Transaction holds an uncommitted or unrolled-back transaction.
        /// </summary>
        public bool IsTransaction
        {
            get { return Transaction != null; }
        }

        /// <summary>
        /// Opened by CheckConnect_Main and used for every non-query SendSql, for transactions and
        /// for LastInsertRowId; BeginTransaction may replace it with a fresh connection after a
        /// failure.
        /// </summary>
        private SQLiteConnection sqlConnection;

        private SQLiteConnection SQLConnection
        {
            get { return sqlConnection; }
            set { sqlConnection = value; }
        }

        #endregion


        #region < Public Method >

        /// <summary>
        /// 指定したフォルダのDBを作成します。
        /// </summary>
        /// <param name="dbPath"></param>
        /// <returns></returns>
        public bool CreateDB(string dbPath)
        {
            return CreateDB(dbPath, null);
        }

        /// <summary>
        /// 指定したフォルダのDBを作成します。
        /// </summary>
        /// <param name="dbPath"></param>
        /// <returns></returns>
        public bool CreateDB(string dbPath, string password)
        {
            // Refuses an existing file, so CreateDB never opens a database that is already there;
            // the new file appears when the connection opens.
            if (File.Exists(dbPath) == true)
                return false;

            return CheckConnect_Main(dbPath, password);
        }

        /// <summary>
        /// 指定したフォルダのDBに接続できるか確認します。
        /// </summary>
        /// <param name="dbPath"></param>
        /// <returns></returns>
        public bool CheckConnect(string dbPath)
        {
            return CheckConnect(dbPath, null);
        }

        /// <summary>
        /// 指定したフォルダのDBに接続できるか確認します。
        /// </summary>
        /// <param name="dbPath"></param>
        /// <returns></returns>
        public bool CheckConnect(string dbPath, string password)
        {
            // Unlike CreateDB, this needs the file to exist already.
            if (File.Exists(dbPath) == false)
                return false;

            return CheckConnect_Main(dbPath, password);
        }

        private bool CheckConnect_Main(string dbPath, string password)
        {
            SetConnectionStr(dbPath, password);
            sqlConnection = GetSQLConnection();

            // パスがない場合、エラーが発生するので、ディレクトリを作成.
            string directoryName = Path.GetDirectoryName(dbPath);
            // GetDirectoryName gives an empty or null result for a bare file name or a root path,
            // and then no directory is created.
            if (!string.IsNullOrEmpty(directoryName))
                Directory.CreateDirectory(directoryName);

            bool value = true;
            try
            {
                sqlConnection.Open();
                Initialize();
            }
            catch (Exception)
            {
                value = false;
                sqlConnection.Close();
                sqlConnection.Dispose();
            }

            return value;
        }

        /// <summary>
        /// DBの初期化処理を記入
        /// </summary>
        private void Initialize()
        {
            string sql = "PRAGMA case_sensitive_like = 1"; // LIKE文の大文字小文字を区別するかフラグ
            SendSql(sql);
        }

        private void SetConnectionStr(string dbPath, string password)
        {
            this.databasePath = dbPath;

            SQLiteConnectionStringBuilder dbconstr = new SQLiteConnectionStringBuilder();
            dbconstr.DataSource = databasePath;
            // With pooling off, each GetSQLConnection yields an independent connection to the file
            // rather than one taken from a pool.
            dbconstr.Pooling = false;
            dbconstr.JournalMode = journalModeForConnection;
            dbconstr.SyncMode = synchronizationModeForConnection;
            dbconstr.PageSize = 4096;
            dbconstr.UseUTF16Encoding = true;

            connectionString = dbconstr.ToString();
            // A null password leaves any earlier stored password in place.
            if (password != null)
                this.password.SetSecureString(password);
        }

        private SQLiteConnection GetSQLConnection()
        {
            SQLiteConnection connection = new SQLiteConnection();
            connection.ParseViaFramework = true;        //追加、Affected RowsをSELECT以外に使う

            connection.ConnectionString = connectionString;
            // SetPassword has to be applied before Open, so it is set here on each new connection
            // whenever a non-empty password is stored.
            if (password.SecureValue != null && password.SecureValue.Length > 0) {
                connection.SetPassword(password.RestoreSecureString());
            }

            return connection;
        }

        /// <summary>
        /// Opens a connection from GetSQLConnection with the LIKE setting that Initialize gives
        /// sqlConnection.
        /// </summary>
        private static void OpenWithCaseSensitiveLike(SQLiteConnection connection)
        {
            connection.Open();
            using (SQLiteCommand pragma = new SQLiteCommand("PRAGMA case_sensitive_like = 1", connection))
                pragma.ExecuteNonQuery();
        }

        /// <summary>
        /// 検索【DataReader】
        /// 使い終わったらコネクションは閉じられる。
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DbDataReader ExecuteReader(String sql)
        {
            // Connectionは.Closeが必要
            SQLiteConnection connection = GetSQLConnection();

            // The command runs on its own connection with no Transaction attached, outside any
            // transaction open on sqlConnection.
            SQLiteCommand command = new SQLiteCommand(sql, connection);

            OpenWithCaseSensitiveLike(connection);
            // CommandBehavior.CloseConnection ties the connection's lifetime to the reader, so the
            // caller must dispose the reader to release the connection.
            return command.ExecuteReader(CommandBehavior.CloseConnection);
        }

        /// <summary>
        /// 検索【DataTable】
        /// </summary>
        /// <param name="sqlSentence"></param>
        /// <param name="table"></param>
        /// <returns>True:成功（0件含む）</returns>
        public int? SendSql(string sqlSentence, out System.Data.DataTable table)
        {
            // The exception is caught and dropped here; a null return is the only sign of failure.
            Exception ex = null;
            return SendSql(sqlSentence, out table, ref ex);
        }

        /// <summary>
        /// 検索【DataTable】
        /// </summary>
        /// <param name="sqlSentence"></param>
        /// <param name="table"></param>
        /// <param name="ex"></param>
        /// <returns>True:成功（0件含む）</returns>
        public int? SendSql(string sqlSentence, out System.Data.DataTable table, ref Exception ex)
        {
            // Outside a transaction null is passed so the core overload opens its own connection;
            // inside one the command must use sqlConnection, because the attached transaction
            // belongs to that connection.
            SQLiteConnection conn = this.Transaction == null ? null : sqlConnection;
            return SendSql(sqlSentence, conn, null, out table, ref ex);
        }

        /// <summary>
        /// Returns the number of rows Fill added, which is 0 for an empty result and still counts
        /// as success, or null when the text is exactly "" or all attempts failed. The out table is
        /// always a new DataTable, even on failure, and ex receives the last exception.
        /// </summary>
        protected int? SendSql(string sqlSentence, SQLiteConnection connection, SQLiteParameter[] parameters, out System.Data.DataTable table, ref Exception ex)
        {
            int? retVal = null;
            table = new DataTable();

            // Only the exact empty string returns early; no connection is opened for it.
            if (sqlSentence == "")
                return retVal;

            bool useAutoConnection = (connection == null);
            if (useAutoConnection == true)
            {
                // トランザクション未使用の場合Connectionを確立する
                connection = GetSQLConnection();
            }

            SQLiteCommand type = new SQLiteCommand(sqlSentence, connection);

            if (parameters != null && parameters.Length != 0)
                type.Parameters.AddRange(parameters);

            // A CommandTimeout of 0 makes the command wait without a time limit.
            type.CommandTimeout = 0;
            // Through the public overloads Transaction is non-null only when connection is
            // sqlConnection, so the command and its transaction share one connection.
            type.Transaction = this.Transaction;
            SQLiteDataAdapter adapter = new SQLiteDataAdapter(type);

            try
            {
                // The counter advances only in the catch block: the first failure makes it 1 and
                // the fifth makes it 5, which triggers the rethrow.
                for (int i = 0; ; )
                {
                    try
                    {
                        // Only a connection created here is opened here; a borrowed sqlConnection
                        // is expected to be open already from BeginTransaction.
                        if (useAutoConnection == true && connection.State != ConnectionState.Open)
                            OpenWithCaseSensitiveLike(connection);

                        retVal = adapter.Fill(table);
                        break;
                    }
                    catch (Exception e)
                    {
                        i++;
                        Thread.Sleep(sleepTimeForRetry);

                        // SELECT時に接続確立に失敗し、かつコネクションが使用できなくなることがあるので、
                        // その時は再接続を行い、再度SQLの送信を試みる（接続中のTransactionはあきらめる）
                        if (connection.State != ConnectionState.Open)
                        {
                            connection.Close();
                            connection.Dispose();

                            // 再接続
                            connection = GetSQLConnection();
                            // The adapter holds this same command, so giving the command the new
                            // connection is enough for the next Fill attempt to use it.
                            type.Connection = connection;
                        }

                        // After the fifth failure the exception goes to the outer catch, which
                        // stores it in ex instead of letting it propagate.
                        if (i >= sqlRetryCount)
                            throw e;
                    }
                }
            }
            catch (Exception e)
            {
                ex = e;
            }
            finally
            {
                adapter.Dispose();
                type.Dispose();

                // Only a connection created by this method is closed; a borrowed sqlConnection
                // stays open for the rest of the transaction.
                if (useAutoConnection == true)
                    connection.Close();
            }

            return retVal;
        }

        /// <summary>
        /// 文字列で条件を指定します。
        /// </summary>
        /// <param name="sqlSentence"></param>
        public int? SendSql(string sqlSentence)
        {
            Exception ex = null;
            // The cast picks the non-query overload, and any stored exception is rethrown so that
            // this form fails loudly.
            int? count = SendSql(sqlSentence, (SQLiteParameter[])null, ref ex);

            if (ex != null)
                throw ex;

            return count;
        }

        /// <summary>
        /// 文字列で条件を指定します。
        /// </summary>
        /// <param name="sqlSentence"></param>
        public int? SendSql(string sqlSentence, ref Exception ex)
        {
            // Non-throwing form: failure gives null and the exception arrives through ex.
            return SendSql(sqlSentence, (SQLiteParameter[])null, ref ex);
        }

        /// <summary>
        /// 文字列で条件を指定します。
        /// </summary>
        /// <param name="sqlSentence"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int? SendSql(string sqlSentence, SQLiteParameter[] parameters)
        {
            Exception ex = null;
            // Same as the plain throwing form, but the given parameters are bound to the command.
            int? count = SendSql(sqlSentence, parameters, ref ex);

            if (ex != null)
                throw ex;

            return count;
        }

        /// <summary>
        /// 文字列で条件を指定します。
        /// </summary>
        /// <param name="sqlSentence"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int? SendSql(string sqlSentence, SQLiteParameter[] parameters, ref Exception ex)
        {
            // Runs non-query statements on sqlConnection and returns ExecuteNonQuery's
            // affected-row count, or null for "" or after five failed attempts. DDL such as CREATE
            // TABLE returns 0, which callers still treat as success because it is non-null.
            int? retVal = null;

            if (sqlSentence == "")
                return retVal;

            // Always uses the shared connection, even when no transaction is open, and never
            // reopens it, so CreateDB or CheckConnect must have opened it first.
            SQLiteCommand type = new SQLiteCommand(sqlSentence, this.sqlConnection);

            if (parameters != null && parameters.Length != 0)
                type.Parameters.AddRange(parameters);

            type.CommandTimeout = 0;
            type.Transaction = this.Transaction;

            try
            {
                for (int i = 0; ; )
                {
                    try
                    {
                        retVal = type.ExecuteNonQuery();
                        break;
                    }
                    catch (Exception e)
                    {
                        // 接続が中断された旨のメッセージがたまに飛んでくる。
                        // 上記エラーは再走行すれば問題なく通ることが多いので、リトライ処理を追加
                        i++;
                        Thread.Sleep(sleepTimeForRetry);

                        // The fifth consecutive failure is rethrown to the outer catch and ends up
                        // in ex.
                        if (i >= sqlRetryCount)
                            throw e;
                    }
                }
            }
            catch (Exception e)
            {
                ex = e;
            }
            finally
            {
                // The command is disposed after every call, whether it succeeded or not; the
                // caller's parameter objects were attached to it.
                type.Dispose();
            }

            return retVal;
        }


        #endregion


        #region < Transaction >

        /// <summary>
        /// トランザクション開始
        /// </summary>
        public void BeginTransaction()
        {
            // A second call while a transaction is open does nothing, so there is no nesting and
            // one Commit or Rollback ends it all.
            if (this.Transaction == null)
            {
                for (int i = 0; ; )
                {
                    try {
                        // A connection replaced after an earlier failed attempt is opened here on
                        // the next attempt.
                        if (sqlConnection.State != ConnectionState.Open)
                            sqlConnection.Open();

                        // 排他ロックよりトランザクション保証のほうが重要な処理である可能性にかけて、一番強いロックをかける
                        this.Transaction = sqlConnection.BeginTransaction(IsolationLevel.Serializable);
                        break;
                    }
                    catch(Exception e) {
                        // A connection left in a bad state is discarded and replaced in
                        // sqlConnection, so later calls use the new connection.
                        if (sqlConnection.State != ConnectionState.Open) {
                            // コネクションが不正な状態になっていた場合、クローズ→再接続する
                            sqlConnection.Close();
                            sqlConnection.Dispose();

                            sqlConnection = GetSQLConnection();
                        }

                        // トランザクションに失敗した場合、SQLと同様に時間を少し開けた後リトライする
                        i++;
                        Thread.Sleep(sleepTimeForRetry);

                        // Five failed attempts rethrow with Transaction still null, so
                        // IsTransaction stays false.
                        if (i >= sqlRetryCount)
                            throw e;
                    }
                }
            }
        }

        /// <summary>
        /// コミット
        /// </summary>
        public void Commit()
        {
            // Calling Commit with no open transaction does nothing.
            if (this.Transaction != null)
            {
                // スレッドでかち合えば失敗するので、失敗した場合は時間を置いてリトライする
                for (int i = 0; ; )
                {
                    try
                    {
                        this.Transaction.Commit();
                        break;
                    }
                    catch (Exception e)
                    {
                        // UIスレッドからのSELECTがコミット中に入るとエラーになることがある
                        i++;
                        Thread.Sleep(sleepTimeForRetry);

                        // Rethrowing here skips the clean-up below, so Transaction stays set and
                        // the caller can still call Rollback.
                        if (i >= sqlRetryCount)
                            throw e;
                    }
                }

                // Clearing Transaction lets later SendSql calls run outside a transaction and lets
                // BeginTransaction start a new one.
                this.Transaction.Dispose();
                this.Transaction = null;
            }
        }

        /// <summary>
        /// ロールバック
        /// </summary>
        public void Rollback()
        {
            if (this.Transaction != null)
            {
                // When the transaction has no connection left, the rollback call is skipped and
                // only the object is released.
                if (this.Transaction.Connection != null)
                {
                    // 途中でロールバックが必要になった場合、失敗したら時間を置いてリトライする
                    for (int i = 0; ; )
                    {
                        try
                        {
                            this.Transaction.Rollback();
                            break;
                        }
                        catch (Exception e)
                        {
                            // UIスレッドからのSELECTがロールバック中に入るとエラーになることがある
                            i++;
                            Thread.Sleep(sleepTimeForRetry);

                            // As with Commit, the rethrow leaves Transaction set.
                            if (i >= sqlRetryCount)
                                throw e;
                        }
                    }
                }

                this.Transaction.Dispose();
                this.Transaction = null;
            }
        }

        #endregion


        #region < CreateTable >

        /// <summary>
        /// テーブルを作ります。
        /// </summary>
        public bool CreateTable(TableStructure structure)
        {
            // Creates the table and then each index in IndexList order. Because && short-circuits,
            // no index after the first failure is attempted, and the result is true only when
            // every statement succeeded.
            bool retVal = CreateTable_Only(structure);

            foreach( IndexStructure str in structure.IndexList )
            {
                retVal = retVal && CreateTableIndex(structure.TableName, str);
            }
            return retVal;
        }

        private bool CreateTable_Only(TableStructure structure)
        {
            StringBuilder sql = new StringBuilder();
            
            // Example: table T with Id INTEGER as its single key and Name TEXT gives "Create Table
            // [T]([Id] INTEGER PRIMARY KEY,[Name] TEXT)".
            sql.Append("Create Table [" + structure.TableName + "](");

            // One key column is marked inline on that column; two or more become a table-level
            // primary key constraint after the columns.
            bool isPrimaryKeyExist = structure.PrimaryKeyList != null && structure.PrimaryKeyList.Count > 0;
            bool isSinglePrimaryKey = isPrimaryKeyExist && structure.PrimaryKeyList.Count == 1;

            // Each column definition ends with a comma; the comma after the last one either
            // separates it from the composite key constraint or is removed.
            foreach (ColumnStructure col in structure.ColumnList)
                sql.Append(CreateTableSQLColumn(col, isSinglePrimaryKey) + ",");

            // 複数のカラムがプライマリキーに指定されている場合、SQLの最後に制約として記入する。
            if (isPrimaryKeyExist == true && isSinglePrimaryKey == false) {
                // For keys A and B this appends "primary key(A, B)"; the key column names are not
                // bracketed.
                sql.Append("primary key(" + structure.PrimaryKeyList[0].ColumnName);
                for (int i = 1; i < structure.PrimaryKeyList.Count; i++) {
                    sql.Append(", " + structure.PrimaryKeyList[i].ColumnName);
                }
                sql.Append(")");
            }
            else {
                // 制約が不要な場合、","は不要だが入っていた場合、エラーになるので、前の","を削除しておく。
                sql = sql.Remove(sql.Length - 1, 1);
            }

            sql.Append(")");

            // Success means SendSql returned a count; its throwing overload is used, so a failed
            // CREATE raises an exception instead of returning false.
            int? ret = SendSql(sql.ToString());
            return ret != null;
        }


        /// <summary>
        /// The dictionary lookup throws KeyNotFoundException for a column type outside
        /// typeConvertDictionary, such as float or DateTime.
        /// </summary>
        private string CreateTableSQLColumn(ColumnStructure col, bool isSinglePrimaryKey)
        {
            StringBuilder sql = new StringBuilder();
            SQLiteType type = typeConvertDictionary[col.ColumnType];

            sql.Append("[" + col.ColumnName + "] " + type.ToString());

            // In the composite case a column's own IsPrimaryKey flag is ignored and PrimaryKeyList
            // decides.
            if (isSinglePrimaryKey == true && col.IsPrimaryKey == true)
                sql.Append(" PRIMARY KEY");

            // AUTOINCREMENTはINTEGER型のPRIMARY KEYにしか使えない
            if (isSinglePrimaryKey == true && col.IsAutoIncrement == true && type == SQLiteType.INTEGER)
                sql.Append(" AUTOINCREMENT");

            // IDの場合は、UNIQUEをつけておく（※AUTOINCREMENTにはUNIQUEがついている）
            if (col.IsIdentity == true)
                sql.Append(" UNIQUE");

            // IsNullValue false means the column rejects NULL.
            if (col.IsNullValue == false)
                sql.Append(" NOT NULL");

            // TEXT defaults are wrapped in single quotes as given; other types insert
            // DefaultValue's text as it is.
            if (col.IsDefaultValue == true)
            {
                if (type == SQLiteType.TEXT)
                    sql.Append(" DEFAULT '" + col.DefaultValue + "'");
                else
                    sql.Append(" DEFAULT " + col.DefaultValue);
            }

            return sql.ToString();
        }


        /// <summary>
        /// An empty column list returns false without sending anything. Names are not bracketed;
        /// for index IX on table T over A and B the text is "Create Index IX on T(A,B)".
        /// </summary>
        public bool CreateTableIndex(string tableName, IndexStructure structure)
        {
            if (structure.TargetColumnName.Count <= 0) return false;


            StringBuilder sql = new StringBuilder();

            sql.Append("Create Index ");
            sql.Append(structure.Name);
            sql.Append(" on ");
            sql.Append(tableName);
            sql.Append("(");
            sql.Append(structure.TargetColumnName[0]);
            for(int i=1;i < structure.TargetColumnName.Count;i++)
            {
                sql.Append("," + structure.TargetColumnName[i]);
            }
            sql.Append(")");

            int? ret = SendSql( sql.ToString() );
            return ret != null;
        }

        #endregion


        #region < Select >

        /// <summary>
        /// テーブル名の一覧取得
        /// </summary>
        /// <returns></returns>
        public List<string> GetTableName()
        {
            // Reads through ExecuteReader on a short-lived connection that closes when the reader
            // is disposed. sqlite_master also lists SQLite's own tables, such as sqlite_sequence
            // once an AUTOINCREMENT table exists.
            List<string> nameList = new List<string>();

            string selectSql = "select name from sqlite_master where type = 'table'";
            using (DbDataReader reader = ExecuteReader(selectSql))
            {
                while (reader.Read())
                {
                    nameList.Add(reader.GetString(0));
                }
            }
            return nameList;
        }

        /// <summary>
        /// テーブルのカラム情報一覧を返す
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        protected Dictionary<string, SQLiteType> GetColumnsType(string tableName)
        {
            Dictionary<string, SQLiteType> retDic = new Dictionary<string, SQLiteType>();

            string selectSql = "PRAGMA table_info('" + tableName + "')";   // ColumnList取得

            DataTable dt = null;
            // A failed query is swallowed here and leaves an empty table, so the result is an
            // empty dictionary rather than an exception.
            SendSql(selectSql, out dt);

            Type type = typeof(SQLiteType);
            foreach (DataRow row in dt.Rows)
            {
                string colName = (string)row["name"];
                string colSQLType = (string)row["type"];

                retDic.Add(colName, (SQLiteType)Enum.Parse(type, colSQLType));
            }

            if (dt != null)
                dt.Dispose();

            return retDic;
        }

        /// <summary>
        /// テーブルの全カラムを取得します。
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public bool Select(string tableName, out DataTable table)
        {
            // True on success even when no rows come back; false only when SendSql returned null.
            StringBuilder SelectSql = new StringBuilder();

            // Select部分
            SelectSql.Append("Select * From [" + tableName + "]");
            return SendSql(SelectSql.ToString(), out table) != null;
        }

        public bool Select(string tableName, out DataTable table, List<string> selectList, string whereStr, List<string> orderbyList = null)
        {
            // Same success rule as above, with the statement built by CreateSelectStr.
            return SendSql(CreateSelectStr(tableName, selectList, whereStr, orderbyList), out table) != null;
        }

        public bool Select_Str(string sql, out DataTable table)
        {
            // Sends caller-written SQL as it is.
            return SendSql(sql, out table) != null;
        }


        /// <summary>
        /// テーブルの全カラムを取得します。
        /// 使い終わったらコネクションは閉じられる。
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public DbDataReader Select(string tableName)
        {
            StringBuilder SelectSql = new StringBuilder();

            // Select部分
            SelectSql.Append("Select * From [" + tableName + "]");

            // The caller must dispose the reader; doing so closes its connection.
            return ExecuteReader(SelectSql.ToString());
        }


        /// <summary>
        /// 使い終わったらコネクションは閉じられる。
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="selectList"></param>
        /// <param name="whereStr"></param>
        /// <param name="orderbyList"></param>
        /// <returns></returns>
        public DbDataReader Select(string tableName, List<string> selectList, string whereStr, List<string> orderbyList = null)
        {
            return ExecuteReader(CreateSelectStr(tableName, selectList, whereStr, orderbyList));
        }

        /// <summary>
        /// 使い終わったらコネクションは閉じられる。
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DbDataReader Select_Str(string sql)
        {
            return ExecuteReader(sql);
        }

        /// <summary>
        /// Only the table name is bracketed; the select list, WHERE text and ORDER BY items are
        /// inserted as given. Example: T, [A, B], "A &gt; 1", [B] gives "Select A,B From [T] Where
        /// A &gt; 1 Order by B".
        /// </summary>
        protected string CreateSelectStr(string tableName, List<string> selectList, string whereStr, List<string> orderbyList = null)
        {
            StringBuilder SelectSql = new StringBuilder();

            // A null or empty select list selects all columns.
            string selectStr = selectList != null && selectList.Count > 0 ? ConcatStrList(selectList, ',') : "*";
            SelectSql.Append("Select " + selectStr);
            SelectSql.Append(" From [" + tableName + "]");

            // Where部分
            if (whereStr != null && whereStr != "")
                SelectSql.Append(" Where " + whereStr);

            // Order by部分
            if (orderbyList != null && orderbyList.Count > 0)
                SelectSql.Append(" Order by " + ConcatStrList(orderbyList, ','));

            return SelectSql.ToString();
        }

        #endregion

        #region < Insert >
        /// <summary>
        /// 挿入
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnValueList"></param>
        public bool Insert(string tableName, List<IColumnValue> columnValueList)
        {
            SQLiteParameter[] paramList;
            // The placeholder names in the SQL and the parameter names come from the same column
            // names with suffix 0, so they always match.
            string SQL = GetInsertString(tableName, columnValueList, out paramList);

            return SendSql(SQL, paramList) != null;
        }


        public bool Insert(string tableName, List<IColumnValue> columnValueList, ref long insertID)
        {
            SQLiteParameter[] paramList;
            string SQL = GetInsertString(tableName, columnValueList, out paramList);

            int? retVal = SendSql(SQL, paramList);
            // LastInsertRowId is read from the shared connection that ran the INSERT; when the
            // insert fails, insertID still receives whatever rowid that connection last reported.
            insertID = sqlConnection.LastInsertRowId;

            return retVal != null;
        }

        /// <summary>
        /// Builds a one-row INSERT with placeholders "@&lt;column&gt;0". Non-string nulls bind as
        /// DBNull. Other values are bound as the text CastValue makes without quotes, such as "1"
        /// for true or a tick count for a TimeSpan. A null string takes the string branch and binds
        /// as an empty string, not NULL.
        /// </summary>
        public string GetInsertString(string tableName, List<IColumnValue> columnValueList, out SQLiteParameter[] paramList)
        {
            String SQL = GetInsertString(tableName, columnValueList.Select(col => col.Column).ToList(), 1);

            paramList = new SQLiteParameter[columnValueList.Count];
            for (int i = 0; i < columnValueList.Count; i++)
            {
                paramList[i] = new SQLiteParameter("@" + columnValueList[i].Column + "0", columnValueList[i].Value == null && columnValueList[i].Type != typeof(string) ? (object)DBNull.Value : CastValue(columnValueList[i], false));
            }

            return SQL;
        }

        /// <summary>
        /// INSERT文の文字列を作成する
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnList"></param>
        /// <param name="valueCount"></param>
        /// <returns></returns>
        private string GetInsertString(string tableName, List<string> columnList, int valueCount)
        {
            // Example: columns A and B with valueCount 2 give "INSERT INTO [T] ([A],[B]) VALUES
            // (@A0,@B0),(@A1,@B1);". At least one column is expected, since the trailing-comma
            // removal assumes one was written.
            StringBuilder sbColumn = new StringBuilder();
            StringBuilder sbValue = new StringBuilder();

            // テーブル絞込
            sbColumn.Append("INSERT INTO [" + tableName + "] (");

            foreach( String column in columnList )
                sbColumn.Append("[" + column + "],");
            // Removes the comma after the last column name.
            sbColumn.Remove(sbColumn.Length - 1, 1);
            sbColumn.Append(") ");


            // VALUES句
            sbValue.Append("VALUES ");

            for (int i = 0; i < valueCount; i++)
            {
                sbValue.Append("(");

                foreach (String column in columnList)
                    sbValue.Append("@" + column + i.ToString() + ",");

                // Removes the comma after the last placeholder of the row.
                sbValue.Remove(sbValue.Length - 1, 1);
                sbValue.Append("),");
            }

            // Removes the comma after the last row group before the closing semicolon.
            sbValue.Remove(sbValue.Length - 1, 1);
            sbValue.Append(";");


            sbColumn.Append(sbValue.ToString());

            return sbColumn.ToString();
        }

        public bool Insert(String sql, ref long insertID)
        {
            int? retVal = SendSql(sql);
            // As with the list form, the rowid comes from sqlConnection, which is where SendSql
            // ran the statement.
            insertID = sqlConnection.LastInsertRowId;

            return retVal != null;
        }

        /// <summary>
        /// Column types are fetched once per table name and kept until Dispose, so a table changed
        /// after its first insert is not re-read. If GetColumnsType throws, nothing is cached.
        /// </summary>
        public void Insert(string tableName, Dictionary<string, object> staticValueDic, Dictionary<string, Array> valueDic)
        {
            if (cashTableColumnInfoDic.ContainsKey(tableName) == false)
            {
                cashTableColumnInfoDic.Add(tableName, GetColumnsType(tableName));
            }

            Insert(tableName, staticValueDic, valueDic, cashTableColumnInfoDic[tableName]);
        }

        /// <summary>
        /// モデルデータを挿入します。
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="staticValueDic"></param>
        /// <param name="valueDic"></param>
        /// <param name="columnInfoDic"></param>
        private void Insert(string tableName, Dictionary<string, object> staticValueDic, Dictionary<string, Array> valueDic, Dictionary<string, SQLiteType> columnInfoDic)
        {
            // Returns without sending anything when there are no columns or the first array is
            // empty. The row count comes from the first array, so every other array must hold at
            // least that many items, or GetValue throws.
            if (valueDic.Count < 1) return;
            if ((valueDic.Values.First().Length < 1)) return;

            int dataCount = valueDic.Values.First().Length;

            StringBuilder sbColumn = new StringBuilder();
            sbColumn.Append("INSERT INTO [" + tableName + "] (");

            // Per-row columns come first and fixed columns after, and the value loops below
            // enumerate the same keys in the same order, so values line up with the column list.
            List<string> columnList = valueDic.Keys.ToList();
            List<string> staticColumnList = staticValueDic != null ? staticValueDic.Keys.ToList() : null;
            
            foreach (string column in columnList)
                sbColumn.Append("[" + column + "],");

            if (staticColumnList != null)
                foreach (string column in staticColumnList)
                    sbColumn.Append("[" + column + "],");

            sbColumn = sbColumn.Remove(sbColumn.Length - 1, 1);
            sbColumn.Append(") values");


            // 固定値を行全てに共通する言語として定義しておく
            StringBuilder sbStatic = new StringBuilder();
            // Fixed values are turned into literal text once, each followed by a comma, and the
            // same text is appended to every row.
            if (staticColumnList != null)
            {
                foreach (string column in staticColumnList)
                {
                    object val = staticValueDic[column];
                    // A null value passes a null type and reaches the value == null branch, which
                    // writes the unquoted literal null.
                    sbStatic.Append(CastValue(val != null ? val.GetType() : null, val, true) + ",");
                }
            }


            int i = 0;
            // Each pass of the outer loop builds and sends one multi-row INSERT statement.
            do
            {
                StringBuilder sbLine = new StringBuilder();
                sbLine.Append(sbColumn.ToString());
                

                // 複数行Insertに対応するため、MultiInsertCount分ループ
                int j = 0;
                do
                {
                    sbLine.Append("(");
                    
                    // 各行単位のデータを記録
                    foreach (string column in columnList)
                    {
                        // GetValue boxes the element, and the literal is chosen from its runtime
                        // type, not from the cached column types.
                        object val = valueDic[column].GetValue(i);

                        sbLine.Append(CastValue(val != null ? val.GetType() : null, val, true) + ",");
                    }
                    
                    // The fixed text already ends with a comma; with no fixed columns, the removal
                    // on the next line takes the comma after the last per-row value instead.
                    sbLine.Append(sbStatic.ToString());
                    sbLine = sbLine.Remove(sbLine.Length - 1, 1);

                    sbLine.Append("),");

                    i++;
                    j++;
                }
                // 最大文字数オーバーした場合、そこで抜けて先にSQLを走らせ、残りは次のループで続きを走らせる
                while (sbLine.Length <= 1000 && MultiInsertCount >= j && i < dataCount);

                sbLine = sbLine.Remove(sbLine.Length - 1, 1);
                // The throwing SendSql is used, so a failure stops the remaining batches; batches
                // already sent stay in place unless the caller wraps the call in a transaction and
                // rolls it back.
                SendSql(sbLine.ToString());
            }
            while (i < dataCount);
        }


        #endregion

        #region < Update >

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="sql"></param>
        public bool Update(string sql)
        {
            // Sends caller-written SQL; true means SendSql returned a count.
            return SendSql(sql) != null;
        }

        #endregion

        #region < Delete >

        /// <summary>
        /// 指定した行を削除する
        /// </summary>
        /// <param name="whereStr"></param>
        public bool DeleteData(string tableName, string whereStr)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("Delete From [" + tableName + "]");
            // " Where " is always appended, so whereStr must hold a condition; clearing a whole
            // table goes through DeleteAllData.
            sql.Append(" Where " + whereStr);

            return SendSql(sql.ToString()) != null;
        }

        /// <summary>
        /// 指定した行を削除する
        /// </summary>
        /// <param name="whereStr"></param>
        public bool DeleteData(string tableName, SelectColumnValue whereStr)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("Delete From [" + tableName + "]");
            // The condition is rendered by the single-condition overload of CreateSelectWhere, so
            // it uses that object's comparison.
            sql.Append(" Where " + CreateSelectWhere(whereStr, ColumnConnectionEnum.AND));

            return SendSql(sql.ToString()) != null;
        }

        /// <summary>
        /// テーブルのデータをすべて削除する
        /// </summary>
        /// <param name="tableName"></param>
        public bool DeleteAllData(string tableName)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("Delete From [" + tableName + "]");

            // No WHERE clause, so every row of the table is removed.
            return SendSql(sql.ToString()) != null;
        }


        /// <summary>
        /// Select where文を生成
        /// </summary>
        /// <param name="where"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        protected string CreateSelectWhere(List<IColumnValue> where, ColumnConnectionEnum connection = ColumnConnectionEnum.AND)
        {
            StringBuilder targetWhereSql = new StringBuilder();

            // Example: two conditions A = 1 and B > 2 joined with AND give "[A] = 1 AND [B] > 2".
            // An empty list leaves nothing to trim, and the Remove call throws
            // ArgumentOutOfRangeException.
            string linker = " " + connection.ToString() + " ";
            foreach (IColumnValue value in where)
            {
                targetWhereSql.Append(CreateSelectWhere(value, connection));
                targetWhereSql.Append(linker);
            }
            // 接続詞ANDを外す
            targetWhereSql.Remove(targetWhereSql.Length - linker.Length, linker.Length);

            return targetWhereSql.ToString();
        }

        /// <summary>
        /// Select where文を生成
        /// </summary>
        /// <param name="cv"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        protected string CreateSelectWhere(IColumnValue cv, ColumnConnectionEnum connection = ColumnConnectionEnum.AND)
        {
            StringBuilder sql = new StringBuilder();

            // カラムは式の場合はそのままわたす、カラム名の場合はエスケープする
            sql.Append(cv.IsExpression ? cv.Column : "[" + cv.Column + "]");
            sql.Append(" ");

            // Only an object whose exact runtime type is ColumnValue is treated as Equal; any
            // other type, even a subclass of ColumnValue, is cast to SelectColumnValue, and the
            // cast throws if it is not one.
            SelectColumnValue.ConditionEnum condition = cv.GetType() != typeof(ColumnValue) ? ((SelectColumnValue)cv).Condition : SelectColumnValue.ConditionEnum.Equal;
            // Like, StartWith and EndWith all render as "Like"; the branches below decide where
            // the % wildcards go.
            sql.Append(conditionConvertDictionary[condition]);

            if (condition == SelectColumnValue.ConditionEnum.Like)
            {
                // Equalの前後にワイルドカードを入れてLikeな条件を作る
                sql.Append(CreateSelectWhereValue(cv, connection, "%", "%", true) + " " + likeConditionEscape);
            }
            else if (condition == SelectColumnValue.ConditionEnum.StartWith)
            {
                // Equalの後方にワイルドカード入れてLikeな条件を作る
                sql.Append(CreateSelectWhereValue(cv, connection, "", "%", true) + " " + likeConditionEscape);
            }
            else if (condition == SelectColumnValue.ConditionEnum.EndWith)
            {
                // Equalの前方にワイルドカード入れてLikeな条件を作る
                sql.Append(CreateSelectWhereValue(cv, connection, "%", "", true) + " " + likeConditionEscape);
            }
            else
            {
                // 条件そのまま
                sql.Append(CreateSelectWhereValue(cv, connection));
            }

            return sql.ToString();
        }

        /// <summary>
        /// Select where値を生成
        /// </summary>
        /// <param name="cv"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        protected string CreateSelectWhereValue(IColumnValue cv, ColumnConnectionEnum connection)
        {
            // No wildcards and no escaping, which suits the plain comparison operators.
            return CreateSelectWhereValue(cv, connection, "", "", false);
        }

        /// <summary>
        /// Select where値を生成
        /// </summary>
        /// <param name="cv"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        protected string CreateSelectWhereValue(IColumnValue cv, ColumnConnectionEnum connection, string valuePrefix, string valueSuffix, bool escapeWildCard)
        {
            StringBuilder sql = new StringBuilder();

            // A RelationCondition becomes a subquery selecting RelationColumn from its table under
            // its own conditions and joining word; with IN this gives "[A] IN  (Select X From [T]
            // Where [B] = 1 )".
            if (cv.Value is RelationCondition) {
                RelationCondition rel = (RelationCondition)cv.Value;
                sql.Append(" (");
                sql.Append(CreateSelectStr(rel.TableName, new List<string> { rel.RelationColumn }, CreateSelectWhere(rel.Conditions, rel.Connection), null));
                sql.Append(" )");
            }
            else {
                // Plain values are rendered as literals with string quoting on, so text values
                // arrive in single quotes.
                sql.Append(" " + CastValue(cv, valuePrefix, valueSuffix, escapeWildCard, true));
            }

            return sql.ToString();
        }


        #endregion

        #region < CastValue >

        /// <summary>
        /// These overloads only fill defaults (no prefix or suffix, no escaping) before calling the
        /// full CastValue.
        /// </summary>
        protected string CastValue(IColumnValue cv, bool doEnclosedString)
        {
            return CastValue(cv.Type, cv.Value, "", "", false, doEnclosedString);
        }

        protected string CastValue(IColumnValue cv, string prefix, string suffix, bool escapeWildCard, bool doEnclosedString)
        {
            return CastValue(cv.Type, cv.Value, prefix, suffix, escapeWildCard, doEnclosedString);
        }

        protected string CastValue(Type type, Object value, bool doEnclosedString)
        {
            return CastValue(type, value, "", "", false, doEnclosedString);
        }

        /// <summary>
        /// Chooses a branch by comparing the given type exactly. Nullable types such as bool?,
        /// DateTimeOffset? or TimeSpan? therefore skip their specific branches: a null becomes
        /// null, and a non-null value reaches the final ToString branch, so a true bool? renders as
        /// "True", not "1".
        /// </summary>
        protected string CastValue(Type type, Object value, string prefix, string suffix, bool escapeWildCard, bool doEnclosedString)
        {
            string pre = prefix == null ? "" : prefix;
            string post = suffix == null ? "" : suffix;


            if (type == typeof(string))
            {
                // A null string concatenates as empty text, so a null string value yields '' when
                // quoted, not NULL.
                string str = pre + CastWildCardValue((string)value, escapeWildCard) + post;

                // 固定値等、すでにQuoteがついていて二重になっている場合は不要
                if (doEnclosedString == false)
                    return str;

                // Single quotes are doubled only in this branch; the other branches build text
                // without quotes.
                return "'" + str.Replace("'", "''") + "'";
            }
            else if (type == typeof(bool))
            {
                System.Data.SqlTypes.SqlBoolean tmp = new System.Data.SqlTypes.SqlBoolean((bool)value);
                // SqlBoolean.ByteValue turns true into 1 and false into 0, so booleans are stored
                // as numbers.
                return pre + CastWildCardValue(tmp.ByteValue.ToString(), escapeWildCard) + post;
            }
            else if (type == typeof(DateTimeOffset))
            {
                // Seven fractional digits, and the offset is appended for every value except
                // DateTimeOffset.MinValue.
                string str = (DateTimeOffset)value == DateTimeOffset.MinValue ?
                    ((DateTimeOffset)value).ToString("yyyy-MM-dd HH:mm:ss.fffffff") :   // DateTimeOffset.MinValueの場合はOffsetを表示しない（DateTimeOffsetがOffsetも含めてValueであるため、deserializeするとOffsetも取れない、そのため）
                    ((DateTimeOffset)value).ToString("yyyy-MM-dd HH:mm:ss.fffffffzzz");
                str = pre + CastWildCardValue(str, escapeWildCard) + post;

                // 固定値等、すでにQuoteがついていて二重になっている場合は不要
                if (doEnclosedString == false)
                    return str;

                return "'" + str + "'";
            }
            else if (type == typeof(TimeSpan))
            {
                // Stored as a tick count; one second is 10000000 ticks.
                string str = ((TimeSpan)value).Ticks.ToString();
                return pre + CastWildCardValue(str, escapeWildCard) + post;
            }
            else if (value == null )
            {
                // Written unquoted, so it acts as SQL NULL when used as a literal.
                return pre + CastWildCardValue("null", escapeWildCard) + post;
            }
            else if (value is System.Collections.IList)
            {
                System.Collections.IList list = value as System.Collections.IList;

                // An empty list yields empty text, so an IN condition gets nothing after the
                // operator.
                if (list.Count == 0)
                    return "";

                // Element type comes from the array element type or the first generic argument; a
                // non-generic, non-array IList has no generic arguments, and indexing them throws.
                Type listType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];

                StringBuilder sb = new StringBuilder();
                foreach (object obj in list)
                {
                    // Each element goes through the same rules with the element type, so string[]
                    // {"a","b"} gives "('a','b')" and int[] {1,2} gives "(1,2)".
                    sb.Append(CastValue(listType, obj, prefix, suffix, escapeWildCard, doEnclosedString) + ",");
                }

                sb.Remove(sb.Length - 1, 1);
                return "(" + sb.ToString() + ")";
            }
            else
            {
                // Invariant culture keeps '.' as the decimal separator for double, float and
                // decimal whatever the thread culture; other types use their own ToString.
                string valueStr = (value is double || value is float || value is decimal) ? Convert.ToString(value, CultureInfo.InvariantCulture) : value.ToString();
                return prefix + CastWildCardValue(valueStr, escapeWildCard) + suffix;
            }
        }

        /// <summary>
        /// Puts a backslash before %, _ and [ to match the ESCAPE '\' clause added to LIKE
        /// conditions; for example, 50% becomes 50\%.
        /// </summary>
        protected string CastWildCardValue(string str, bool doEscape)
        {
            if (doEscape == false)
                return str;

            StringBuilder sb = new StringBuilder();
            sb.Append(str);

            sb.Replace("%", "\\%");
            sb.Replace("_", "\\_");
            sb.Replace("[", "\\[");

            return sb.ToString();
        }


        private string ConcatStrList(List<String> list, char sep)
        {
            StringBuilder sb = new StringBuilder();

            foreach (String str in list)
                sb.Append(str + sep);

            // Removes the separator after the last item; an empty list would make this Remove
            // throw, which is why callers check Count first.
            sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }

        #endregion

        #region < Dispose >

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~BasicSQLite()
        {
            // Runs on the finalizer thread when Dispose was never called explicitly.
            Dispose();
        }

        public void Dispose()
        {
            if (sqlConnection != null)
            {
                // ClearAllPools is static and clears every SQLiteConnection pool in the process,
                // not just this instance's.
                SQLiteConnection.ClearAllPools();
                // Reads the library's private disposed field by reflection so that a connection
                // already disposed in CheckConnect_Main or during a reconnect is not closed again;
                // this depends on that field keeping its name.
                if ((bool)typeof(SQLiteConnection).GetField("disposed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(sqlConnection) == false)
                {
                    sqlConnection.Close();
                    sqlConnection.Dispose();
                }
            }

            password.Dispose();

            // Emptying the cache means a reused instance reads column types again on its next bulk
            // Insert.
            cashTableColumnInfoDic.Clear();
            
            // Stops the finalizer from running Dispose a second time after an explicit call.
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }
}
