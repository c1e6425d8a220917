/*
 * Wraps one SQLite database file behind two connections built from the same connection string: one
 * serves reads outside a transaction, the other serves every non-query statement, every data
 * reader and the one open transaction. CreateDB or CheckConnect must succeed first, because they
 * build the connection string and open both connections that every other method uses. Table,
 * index, select, insert, update and delete calls build SQL text from names and values through
 * CreateSelectStr, CreateSelectWhere and CastValue, then hand it to the SendSql overloads, which
 * retry a failing statement up to five times, 50 ms apart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Welbetor.LS.Utility.SQLite
{
    /// <summary>
    /// Owns both connections, the stored password and the column-type cache; Dispose, or the
    /// finalizer, releases them.
    /// </summary>
    public class BasicSQLite : IDisposable
    {
        /// <summary>
        /// Null when no transaction is open. BeginTransaction sets it on the transaction
        /// connection, Commit and Rollback dispose and clear it, and SendSql copies it onto each
        /// command so statements join it while it is set.
        /// </summary>
        private SQLiteTransaction Transaction { set; get; }

        /// <summary>
        /// 万が一連続でInsertする場合に何行を1度にInsertするかを定義
        /// </summary>
        private readonly int MultiInsertCount = 100;

        /// <summary>
        /// Assigned by SetConnectionStr on every CreateDB or CheckConnect that reaches it, even
        /// when opening the file then fails.
        /// </summary>
        public string DatabasePath
        {
            private set => databasePath = value;
            get => databasePath;
        }

        /// <summary>
        /// Holds the password given to CreateDB or CheckConnect; GetSQLConnection applies it to
        /// each new connection, including the replacements made during retries.
        /// </summary>
        private SecureStringValue password = new SecureStringValue();

        /// <summary>
        /// Per table name, the column name to declared type map read by the array Insert on first
        /// use of that table; only Dispose clears it, so a table altered afterwards keeps its old
        /// entry.
        /// </summary>
        private Dictionary<string, Dictionary<string, SQLiteType>> cashTableColumnInfoDic = new Dictionary<string, Dictionary<string, SQLiteType>>();

        // Performance
        private SQLiteJournalModeEnum journalModeForConnection = SQLiteJournalModeEnum.Wal;
        public SQLiteJournalModeEnum JournalModeForConnection { get => journalModeForConnection; set => journalModeForConnection = value; }

        private SynchronizationModes synchronizationModeForConnection = SynchronizationModes.Normal;
        public SynchronizationModes SynchronizationModeForConnection { get => synchronizationModeForConnection; set => synchronizationModeForConnection = value; }

        #region Create SQLite

        /// <summary>
        /// dbを新規作成する
        /// </summary>
        /// <param name="dbPath">dbファイルの作成先パス</param>
        /// <returns>作成に成功した場合、true。失敗した場合、false。</returns>
        /// <remarks>
        /// データベースが作成されている場合はfalse、データベースが作成されていない場合はデータベースを作成し接続。接続失敗はfalse。
        /// </remarks>
        public bool CreateDB(string dbPath)
        {
            // Passing null skips storing a password for the new connections.
            return CreateDB(dbPath, null);
        }

        /// <summary>
        /// パスワード付のdbを新規作成する
        /// </summary>
        /// <param name="dbPath">dbファイルの作成先パス</param>
        /// <param name="password">データベースファイルのパスワード</param>
        /// <returns>作成に成功した場合、true。失敗した場合、false。</returns>
        public bool CreateDB(string dbPath, string password)
        {
            // An existing file is never opened here: the method returns false and leaves the
            // connections as they were, so it only makes new databases.
            if (File.Exists(dbPath))
            {
                return false;
            }

            // Opening a connection to a file that does not exist makes SQLite create it, which is
            // how the new database comes into being.
            return CheckConnect_Main(dbPath, password);
        }

        /// <summary>
        /// 接続できるか確認する
        /// </summary>
        /// <param name="dbPath">確認するdbファイルのパス</param>
        /// <returns>確認できた場合はtrue,だめならfalse</returns>
        public bool CheckConnect(string dbPath)
        {
            return CheckConnect(dbPath, null);
        }


        /// <summary>
        /// 接続できるか確認する
        /// </summary>
        /// <param name="dbPath">確認するパス</param>
        /// <param name="password">データベースファイルのパスワード</param>
        /// <returns>確認できた場合はtrue,だめならfalse</returns>
        public bool CheckConnect(string dbPath, string password)
        {
            // A missing file gives false before anything is opened, so this check never creates a
            // database.
            if (!File.Exists(dbPath))
            {
                return false;
            }

            return CheckConnect_Main(dbPath, password);
        }

        /// <summary>
        /// ConnectorとConnectionを作成する。
        /// </summary>
        /// <param name="dbPath">データベースファイルのパス</param>
        /// <param name="password">データベースファイルのパスワード</param>
        /// <returns>作成できたかのフラグ</returns>
        private bool CheckConnect_Main(string dbPath, string password)
        {
            //connectionString
            SetConnectionStr(dbPath, password);

            //コネクション作成
            sqlConnection = GetSQLConnection();

            //コネクション作成
            sqlConnectionTransaction = GetSQLConnection();

            //フォルダがなかったら作成
            string directoryName = Path.GetDirectoryName(dbPath);
            // The folder is made before opening because SQLite creates the file but not missing
            // folders; a bare file name has no folder part and skips this step.
            if (!string.IsNullOrEmpty(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }

            bool flag = true;
            try
            {
                // The transaction connection opens first; if the second open or Initialize fails,
                // the catch below closes both.
                sqlConnectionTransaction.Open();
                sqlConnection.Open();

                // Initialize needs both connections open, since it issues its setting on each of
                // them.
                Initialize();
            }
            catch
            {
                // Any failure closes and disposes both connections and returns false; the fields
                // still hold the disposed objects until a later CreateDB or CheckConnect replaces
                // them, and CloseConnection skips them on Dispose.
                flag = false;
                sqlConnection.Close();
                sqlConnection.Dispose();
                sqlConnectionTransaction.Close();
                sqlConnectionTransaction.Dispose();
            }

            return flag;
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Initialize()
        {
            //LIKEで大文字小文字を区別する
            string str = "PRAGMA case_sensitive_like = 1";
            SendSql(str);
            using (SQLiteCommand cmd = new SQLiteCommand(str, sqlConnection))
            {
                cmd.ExecuteNonQuery();
            }
        }

        #region プロパティ
        private SQLiteConnection SQLConnectionTransaction { set => sqlConnectionTransaction = value; get => sqlConnectionTransaction; }
        private SQLiteConnection SQLConnection { set => sqlConnection = value; get => sqlConnection; }
        /// <summary>
        /// True from a successful BeginTransaction until a Commit or Rollback clears Transaction.
        /// </summary>
        public bool IsTransaction => Transaction != null;
        #endregion

        #endregion
        #region 接続
        /// <summary>
        /// Appended after every LIKE pattern, so the backslashes CastWildCardValue puts before %, _
        /// and [ make those characters match literally.
        /// </summary>
        private const string likeConditionEscape = @"Escape '\'";
        /// <summary>
        /// 接続文字列
        /// </summary>
        private string connectionString;
        /// <summary>
        /// Each retry loop makes at most this many attempts, sleeping sleepTimeForRetry
        /// milliseconds after each failure: five failures cost about 250 ms of sleep before the
        /// last exception is rethrown.
        /// </summary>
        private const int sqlRetryCount = 5;
        private const int sleepTimeForRetry = 50;
        private string databasePath;
        private SQLiteConnection sqlConnectionTransaction;
        private SQLiteConnection sqlConnection;

        /// <summary>
        /// データベースファイルへのパスとパスワードから接続文字列を作成する
        /// </summary>
        /// <param name="dbPath">データベースファイルへのパス</param>
        /// <param name="password">パスワード</param>
        private void SetConnectionStr(string dbPath, string password)
        {
            //パスのセット
            databasePath = dbPath;

            SQLiteConnectionStringBuilder sb = new SQLiteConnectionStringBuilder();
            sb.DataSource = databasePath;
            // With pooling off, closing a connection really releases the file instead of parking
            // it in a pool.
            sb.Pooling = false;
            // Journal and sync modes are copied from the properties at this point, so a change to
            // JournalModeForConnection or SynchronizationModeForConnection must come before
            // CreateDB or CheckConnect to reach the connections.
            sb.JournalMode = journalModeForConnection;
            sb.SyncMode = synchronizationModeForConnection;

            // Page size and UTF-16 text encoding take effect when the file is first created; an
            // existing database keeps the values it was made with.
            sb.PageSize = 4096;
            sb.UseUTF16Encoding = true;

            //接続文字列のセット
            connectionString = sb.ToString();

            //パスワードをセットする
            if (password != null)
            {
                // A null password leaves any previously stored one in place.
                this.password.SetSecureString(password);
            }
        }

        /// <summary>
        /// SQLiteのコネクションを作成する
        /// </summary>
        /// <returns>SQLiteのコネクション</returns>
        private SQLiteConnection GetSQLConnection()
        {
            // Returns an unopened connection; CheckConnect_Main opens it, and the SendSql and
            // BeginTransaction paths open replacements when they need them.
            SQLiteConnection connection = new SQLiteConnection();

            connection.ParseViaFramework = true;

            connection.ConnectionString = connectionString;
            //コネクションにパスワードをセットする
            if ((password.SecureValue != null) && (password.SecureValue.Length > 0))
            {
                // With no stored password, or an empty one, no password is set on the connection.
                connection.SetPassword(password.RestoreSecureString());
            }

            return connection;
        }
        #endregion
        #region SendSQL ExcuteReader
        /// <summary>
        /// データを取得する処理 TransactionのためのConnectionを使おうとする場合使用
        /// </summary>
        /// <param name="sql">実行するSQL文</param>
        /// <returns>DataReader</returns>
        /// <remarks>
        /// Transaction中はExcuteReader使えない
        /// </remarks>
        public DbDataReader ExecuteReader(string sql)
        {
            // Always runs on the transaction connection, with no Transaction set on the command;
            // the caller owns the returned reader and must dispose it.
            using (SQLiteCommand command = new SQLiteCommand(sql, sqlConnectionTransaction))
            {
                return command.ExecuteReader();
            }
        }

        /// <summary>
        /// 問い合わせ用SQL処理
        /// </summary>
        /// <param name="sqlSentence">SQL</param>
        /// <param name="table">データを格納するテーブル</param>
        /// <returns>処理した行数， 失敗時はnull</returns>
        public int? SendSql(string sqlSentence, out DataTable table)
        {
            Exception exception = null;
            return SendSql(sqlSentence, out table, ref exception);
        }

        /// <summary>
        /// 問い合わせ用SQL処理
        /// </summary>
        /// <param name="sqlSentence">SQL</param>
        /// <param name="table">データを格納するテーブル</param>
        /// <param name="ex">Sql時に出たException</param>
        /// <returns>処理した行数， 失敗時はnull</returns>
        public int? SendSql(string sqlSentence, out DataTable table, ref Exception ex)
        {
            // Outside a transaction, queries go to the separate read connection; inside one they
            // must use the transaction's own connection, because the command is bound to
            // Transaction below.
            SQLiteConnection connection = (Transaction == null) ? sqlConnection : sqlConnectionTransaction;
            return SendSql(sqlSentence, connection, null, out table, ref ex);
        }

        /// <summary>
        /// 問い合わせ用SQL処理
        /// </summary>
        /// <param name="connection">使用するConnection</param>
        /// <param name="parameters">SQLのパラメーター</param>
        /// <param name="sqlSentence">SQL</param>
        /// <param name="table">データを格納するテーブル</param>
        /// <param name="ex">Sql時に出たException</param>
        /// <returns>処理した行数， 失敗時はnull</returns>
        protected int? SendSql(string sqlSentence, SQLiteConnection connection, SQLiteParameter[] parameters, out DataTable table, ref Exception ex)
        {
            int? returnValue = null;
            // The table is created before any check, so the caller gets an empty table, never
            // null, even for empty SQL or a failed query.
            table = new DataTable();

            // Empty SQL returns null without touching the database and leaves ex unchanged.
            if (sqlSentence == "")
            {
                return returnValue;
            }

            //connectionが切断されていたらつなぎなおし
            if (connection.State != ConnectionState.Open)
            {
                // A connection that is not open, such as a replacement left by an earlier retry,
                // is reopened here before the command is built on it.
                connection.Open();
            }

            //コマンド作成
            SQLiteCommand cmd = new SQLiteCommand(sqlSentence, connection);
            if (parameters != null && parameters.Length != 0)
            {
                cmd.Parameters.AddRange(parameters);
            }
            // Zero removes the command timeout, so a long query is not cut off.
            cmd.CommandTimeout = 0;
            cmd.Transaction = Transaction;

            //アダプタ作成
            SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);

            try
            {
                //何度かリトライを繰り返す
                int ct = 0;
                // Up to sqlRetryCount attempts: each failure sleeps, swaps in a fresh connection
                // when the old one is no longer open, and on the fifth failure rethrows into the
                // outer catch.
                while (true)
                {
                    try
                    {
                        //データを取得
                        returnValue = da.Fill(table);

                        // Fill returns the number of rows added to the table, which becomes the
                        // result.
                        break;
                    }
                    catch (Exception e)
                    {
                        ct++;
                        Thread.Sleep(sleepTimeForRetry);
                        //connectionが切断されていたらつなぎなおし
                        if (connection.State != ConnectionState.Open)
                        {
                            // The replacement is written back to whichever field held the old
                            // connection, so later calls use it too; it is not opened here, and
                            // Fill opens a closed connection for the duration of the call.
                            SQLiteConnection oldConnection = connection;
                            connection.Close();
                            connection.Dispose();
                            connection = GetSQLConnection();
                            if (oldConnection == sqlConnection)
                            {
                                sqlConnection = connection;
                            }
                            else if (oldConnection == sqlConnectionTransaction)
                            {
                                sqlConnectionTransaction = connection;
                            }

                            // The command must follow the new connection, or the next attempt
                            // would run on the disposed one.
                            cmd.Connection = connection;
                        }

                        if (ct >= sqlRetryCount)
                        {
                            throw e;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure ends here: the caller gets null and finds the exception in ex
                // instead of a throw.
                ex = e;
            }
            finally
            {
                // Adapter and command are disposed on success and after the last failed attempt
                // alike.
                da.Dispose();
                cmd.Dispose();
            }

            return returnValue;
        }

        /// <summary>
        /// SQLを実行する処理
        /// </summary>
        /// <param name="sqlSentence"></param>
        /// <returns></returns>
        /// <remarks>
        /// 処理した行数をかえします
        /// </remarks>
        public int? SendSql(string sqlSentence)
        {
            Exception exception = null;
            // Runs through the non-query overload with no parameters and turns a reported
            // exception into a throw, so callers get a row count or an exception, and null only
            // for empty SQL.
            int? returnValue = SendSql(sqlSentence, null, ref exception);
            if (exception != null)
            {
                throw exception;
            }
            return returnValue;
        }

        /// <summary>
        /// SQLを実行する処理
        /// </summary>
        /// <param name="sqlSentence"></param>
        /// <param name="ex">Exception格納用</param>
        /// <returns>処理した行数をかえします</returns>
        public int? SendSql(string sqlSentence, ref Exception ex)
        {
            // Reports failures through ex and returns null instead of throwing.
            return SendSql(sqlSentence, null, ref ex);
        }

        /// <summary>
        /// SQLを実行する処理
        /// </summary>
        /// <param name="sqlSentence"></param>
        /// <returns></returns>
        /// <remarks>
        /// 処理した行数をかえします
        /// </remarks>
        public int? SendSql(string sqlSentence, SQLiteParameter[] parameters)
        {
            Exception exception = null;
            // Parameter names must match the placeholders in the SQL, such as @Name0 from
            // GetInsertString.
            int? returnValue = SendSql(sqlSentence, parameters, ref exception);
            if (exception != null)
            {
                throw exception;
            }
            return returnValue;
        }

        /// <summary>
        /// SQLを実行する処理
        /// </summary>
        /// <param name="sqlSentence"></param>
        /// <param name="ex">Exception格納用</param>
        /// <returns>処理した行数をかえします</returns>
        public int? SendSql(string sqlSentence, SQLiteParameter[] parameters, ref Exception ex)
        {
            // Every non-query statement runs on the transaction connection: outside a transaction
            // it commits on its own there, inside one it joins Transaction.
            int? returnValue = null;

            if (sqlSentence == "")
            {
                return returnValue;
            }

            //コマンド作成
            SQLiteCommand cmd = new SQLiteCommand(sqlSentence, sqlConnectionTransaction);
            if (parameters != null && parameters.Length != 0)
            {
                cmd.Parameters.AddRange(parameters);
            }
            cmd.CommandTimeout = 0;
            cmd.Transaction = Transaction;

            try
            {
                //何度かリトライを繰り返す
                int ct = 0;
                // Unlike the query overload, a failed attempt keeps the same command and
                // connection; nothing is replaced between attempts.
                while (true)
                {
                    try
                    {
                        //SQL実行
                        returnValue = cmd.ExecuteNonQuery();

                        break;
                    }
                    catch (Exception e)
                    {
                        ct++;
                        Thread.Sleep(sleepTimeForRetry);
                        if (ct >= sqlRetryCount)
                        {
                            throw e;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // After five failures the last exception lands in ex and the result stays null.
                ex = e;
            }
            finally
            {
                cmd.Dispose();
            }
            return returnValue;
        }
        #endregion
        #region Transaction

        public void BeginTransaction()
        {
            // A call while a transaction is open does nothing: transactions do not nest, so the
            // outer Commit or Rollback settles everything run in between.
            if (Transaction == null)
            {
                int ct = 0;
                while (true)
                {
                    try
                    {
                        //connectionが切断されていたらつなぎなおし
                        if (sqlConnectionTransaction.State != ConnectionState.Open)
                        {
                            sqlConnectionTransaction.Open();
                        }

                        // Transaction stays null until this succeeds, so a start that fails five
                        // times leaves IsTransaction false and the exception escapes.
                        Transaction = sqlConnectionTransaction.BeginTransaction(IsolationLevel.Serializable);
                        break;
                    }
                    catch (Exception e)
                    {
                        //connectionが切断されていたらつなぎなおし
                        if (sqlConnectionTransaction.State != ConnectionState.Open)
                        {
                            // A connection that is no longer open is replaced by a new, unopened
                            // one, which the next attempt opens at the top of the loop.
                            sqlConnectionTransaction.Close();
                            sqlConnectionTransaction.Dispose();
                            sqlConnectionTransaction = GetSQLConnection();
                        }

                        ct++;
                        Thread.Sleep(sleepTimeForRetry);
                        if (ct >= sqlRetryCount)
                        {
                            throw e;
                        }
                    }
                }
            }
        }

        public void Commit()
        {
            if (Transaction != null)
            {
                int ct = 0;
                while (true)
                {
                    try
                    {
                        Transaction.Commit();
                        break;
                    }
                    catch (Exception e)
                    {
                        ct++;
                        Thread.Sleep(sleepTimeForRetry);
                        if (ct >= sqlRetryCount)
                        {
                            throw e;
                        }
                    }
                }
                // Only a successful commit reaches this point; if all five attempts fail, the
                // exception escapes and Transaction stays set, so Rollback can still be called.
                Transaction.Dispose();
                Transaction = null;
            }
        }

        public void Rollback()
        {
            if (Transaction != null)
            {
                //connectionが切断されている場合はロールバックしない
                if (Transaction.Connection != null)
                {
                    int ct = 0;
                    while (true)
                    {
                        try
                        {
                            Transaction.Rollback();
                            break;
                        }
                        catch (Exception e)
                        {
                            ct++;
                            Thread.Sleep(sleepTimeForRetry);
                            if (ct >= sqlRetryCount)
                            {
                                throw e;
                            }
                        }
                    }
                }

                // The transaction is disposed and cleared after a successful rollback and also
                // when the rollback was skipped, so IsTransaction is false afterwards.
                Transaction.Dispose();
                Transaction = null;
            }
        }
        #endregion
        #region CREATE TABLE

        /// <summary>
        /// SQLiteのデータ型
        /// </summary>
        public enum SQLiteType
        {
            INTEGER, //Int64
            REAL, //Double
            NUMERIC, //Int32
            TEXT,
            BLOB //object
        }

        /// <summary>
        /// Maps .NET column types to declared SQLite types for CreateTable. Lookup is by exact
        /// type, so a type not listed, such as float or DateTime, makes CreateTableSQLColumn throw
        /// KeyNotFoundException; GetColumnsType parses these same names back.
        /// </summary>
        private static readonly Dictionary<Type, SQLiteType> typeConvertDictionary = new Dictionary<Type, SQLiteType>
        {
             { typeof(string), SQLiteType.TEXT }, 
             { typeof(bool), SQLiteType.NUMERIC }, { typeof(Nullable<bool>), SQLiteType.NUMERIC},
             { typeof(byte), SQLiteType.INTEGER }, { typeof(Nullable<byte>), SQLiteType.INTEGER},
             { typeof(int), SQLiteType.INTEGER }, { typeof(Nullable<int>), SQLiteType.INTEGER},
             { typeof(long), SQLiteType.INTEGER }, { typeof(Nullable<long>), SQLiteType.INTEGER},
             { typeof(double), SQLiteType.REAL }, { typeof(Nullable<double>), SQLiteType.REAL},
             { typeof(decimal), SQLiteType.NUMERIC }, { typeof(Nullable<decimal>), SQLiteType.NUMERIC},
             { typeof(DateTimeOffset), SQLiteType.TEXT }, { typeof(Nullable<DateTimeOffset>), SQLiteType.TEXT},
             { typeof(TimeSpan), SQLiteType.INTEGER}, { typeof(Nullable<TimeSpan>), SQLiteType.INTEGER},
             {typeof(object), SQLiteType.BLOB }
        };

        /// <summary>
        /// テーブルを新規作成
        /// </summary>
        /// <param name="structure">テーブル情報</param>
        /// <returns>true:成功　false:失敗</returns>
        public bool CreateTable(TableStructure structure)
        {
            // The table is created first and each index after; once a step gives false, the &&
            // skips the index statements that remain.
            bool returnFlag = CreateTable_Only(structure);
            foreach (IndexStructure index in structure.IndexList)
            {
                returnFlag = returnFlag && CreateTableIndex(structure.TableName, index);
            }

            return returnFlag;
        }

        private bool CreateTable_Only(TableStructure structure)
        {
            StringBuilder str = new StringBuilder();
            // Each column definition that follows ends with a comma, and the last one is dealt
            // with after the loop.
            str.Append("Create Table [" + structure.TableName + "](");

            //PrimaryKeyが複数カラムからなる場合は最後にPRIMARY KEY句を作成するのでそのためのフラグ処理
            bool multiPrimaryKeyFlag = structure.PrimaryKeyList != null && structure.PrimaryKeyList.Count > 0;

            //AutoIncrementをする場合はPrimaryKeyは単一のキーでないとだめ
            bool autoIncrement = multiPrimaryKeyFlag && structure.PrimaryKeyList.Count == 1;

            // Example: columns Id (long) and Name (string) with primary keys Id and Name give
            // Create Table [T]([Id] INTEGER...,[Name] TEXT...,primary key(Id, Name)); with Id as
            // the only key, PRIMARY KEY goes inline on Id instead.
            foreach (ColumnStructure col in structure.ColumnList)
            {
                // カラム定義
                str.Append(CreateTableSQLColumn(col, autoIncrement) + ",");
            }

            //PRIMARY KEY句
            if (multiPrimaryKeyFlag && !autoIncrement)
            {
                //最初のカラム
                str.Append("primary key(" + structure.PrimaryKeyList[0].ColumnName);

                //2番目以降のカラム
                for (int i = 1; i < structure.PrimaryKeyList.Count; i++)
                {
                    // Key column names go in unbracketed, in PrimaryKeyList order.
                    str.Append(", " + structure.PrimaryKeyList[i].ColumnName);
                }
                str.Append(")");
            }
            else
            {
                // Without a table-level key clause the list ends in a comma, which is cut before
                // the closing parenthesis; with one, the key clause takes that last slot.
                str = str.Remove(str.Length - 1, 1); //最後の" ,"を削除
            }

            //くっつける
            str.Append(")");

            int? result = SendSql(str.ToString());

            // SendSql(string) rethrows failures, so a failed CREATE TABLE surfaces as an exception
            // rather than as false.
            return result != null;
        }

        private string CreateTableSQLColumn(ColumnStructure col, bool isSinglePrimaryKey)
        {
            StringBuilder str = new StringBuilder();

            // カラム名定義
            SQLiteType type = typeConvertDictionary[col.ColumnType];
            // The definition reads like [Name] TEXT NOT NULL DEFAULT 'x', with constraints
            // appended in the order below.
            str.Append("[" + col.ColumnName + "] " + type);

            // カラム制約定義
            if (isSinglePrimaryKey && col.IsPrimaryKey)
            {
                // Only for a single-column key; with a composite key, the table-level clause built
                // by CreateTable_Only holds the key instead.
                str.Append(" PRIMARY KEY");
            }

            //任意数値型にのみ自動連番を適用
            if (isSinglePrimaryKey && col.IsAutoIncrement && type == SQLiteType.INTEGER)
            {
                // SQLite accepts AUTOINCREMENT only on an INTEGER PRIMARY KEY, so it is added only
                // for INTEGER types (byte, int, long and their nullables) and only with a single
                // key.
                str.Append(" AUTOINCREMENT");
            }

            if (col.IsIdentity)
            {
                str.Append(" UNIQUE");
            }

            if (!col.IsNullValue)
            {
                str.Append(" NOT NULL");
            }

            if (col.IsDefaultValue)
            {
                // Text defaults are wrapped in single quotes as given; any other default is
                // written bare, so it must already be valid SQL, such as 0.
                if (type == SQLiteType.TEXT)
                {
                    str.Append(" DEFAULT '" + col.DefaultValue + "'");
                }
                else
                {
                    str.Append(" DEFAULT " + col.DefaultValue);
                }
            }

            return str.ToString();
        }

        /// <summary>
        /// テーブルにインデックスを張る
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <param name="structure">インデックス情報</param>
        /// <returns>成否</returns>
        public bool CreateTableIndex(string tableName, IndexStructure structure)
        {
            // Without target columns the method returns false and sends no SQL.
            if (structure.TargetColumnName.Count <= 0)
            {
                return false;
            }

            StringBuilder str = new StringBuilder();

            if (structure.IsUnique)
            {
                str.Append("Create Unique Index ");
            }
            else
            {
                str.Append("Create Index ");
            }
            // Index, table and column names go in unbracketed, giving for example Create Unique
            // Index IX_A on T(A,B).
            str.Append(structure.Name);

            //テーブル名
            str.Append(" on ");
            str.Append(tableName);

            str.Append("(");
            str.Append(structure.TargetColumnName[0]);

            for (int i = 1; i < structure.TargetColumnName.Count; i++)
            {
                str.Append("," + structure.TargetColumnName[i]);
            }

            str.Append(")");

            int? returnValue = SendSql(str.ToString());

            return returnValue != null;
        }
        #endregion
        #region DropTable
        /// <summary>
        /// データベース内に存在するテーブル名を取得する。
        /// </summary>
        /// <returns></returns>
        public List<string> GetTableName()
        {
            List<string> tableNameList = new List<string>();
            string sql = "select name from sqlite_master where type = 'table'";

            // Reads through ExecuteReader on the transaction connection and disposes the reader
            // when done; sqlite_master also lists SQLite's own sqlite_sequence table once a table
            // with AUTOINCREMENT exists.
            using (DbDataReader dataReader = ExecuteReader(sql))
            {
                while (dataReader.Read())
                {
                    tableNameList.Add(dataReader.GetString(0));
                }
            }

            return tableNameList;
        }


        /// <summary>
        /// テーブルを削除する。
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <returns>成否</returns>
        public bool DropTable(string tableName)
        {
            StringBuilder str = new StringBuilder();
            str.Append("DROP TABLE ");
            str.Append(" IF EXISTS ");
            str.Append(tableName);

            // IF EXISTS lets dropping a table that is not there succeed.
            return (SendSql(str.ToString()) != null);
        }
        #endregion

        #region INFO
        /// <summary>
        /// テーブルのカラムの型を取得
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <returns>カラム名,データ型</returns>
        public Dictionary<string, SQLiteType> GetColumnsType(string tableName)
        {
            Dictionary<string, SQLiteType> columnType = new Dictionary<string, SQLiteType>();
            // The name is embedded as a string literal with apostrophes doubled, so a name
            // containing one still parses.
            string sql = "PRAGMA table_info('" + tableName?.Replace("'", "''") + "')";
            DataTable table = null;
            SendSql(sql, out table);
            Type type = typeof(SQLiteType);
            foreach (DataRow row in table.Rows)
            {
                string colName = (string)row["name"];
                string colType = (string)row["type"];
                // Enum.Parse needs the declared type to match a SQLiteType name exactly, as
                // CreateTable writes them; a type such as VARCHAR makes it throw
                // ArgumentException.
                columnType.Add(colName, (SQLiteType)Enum.Parse(type, colType));
            }
            if (table != null)
            {
                table.Dispose();
            }
            return columnType;
        }
        #endregion
        #region 選択Condition

        /// <summary>
        /// Operator text per condition; StartWith, EndWith and WildCard all become Like and differ
        /// only in how CreateSelectWhere pads and escapes the value.
        /// </summary>
        private static readonly Dictionary<SelectColumnValue.ConditionEnum, string> conditionConvertDictionary = new Dictionary<SelectColumnValue.ConditionEnum, string>
        {
            { SelectColumnValue.ConditionEnum.Equal, "="},
            { SelectColumnValue.ConditionEnum.IN, "IN"},
            { SelectColumnValue.ConditionEnum.Less, "<"},
            { SelectColumnValue.ConditionEnum.LessOrEqual, "<="},
            { SelectColumnValue.ConditionEnum.Like, "Like"},
            { SelectColumnValue.ConditionEnum.NotEqual, "!="},
            { SelectColumnValue.ConditionEnum.Over, ">"},
            { SelectColumnValue.ConditionEnum.OverOrEqual, ">="},
            { SelectColumnValue.ConditionEnum.StartWith, "Like" },
            { SelectColumnValue.ConditionEnum.EndWith, "Like" },
            { SelectColumnValue.ConditionEnum.WildCard, "Like" },
            { SelectColumnValue.ConditionEnum.IsNull, "IS NULL" },
            { SelectColumnValue.ConditionEnum.IsNotNull, "IS NOT NULL" }
        };


        /// <summary>
        /// ColumnValueのAND OR条件
        /// </summary>
        public enum ColumnConnectionEnum
        {
            /// <summary>
            /// AND
            /// </summary>
            AND = 1,

            /// <summary>
            /// OR
            /// </summary>
            OR = 2
        }

        /// <summary>
        /// 集計関数
        /// </summary>
        public enum GroupFunctionType
        {
            /// <summary>
            /// 平均
            /// </summary>
            Average,

            /// <summary>
            /// 件数
            /// </summary>
            Count,

            /// <summary>
            /// 最大
            /// </summary>
            Max,

            /// <summary>
            /// 中央値
            /// </summary>
            Median,

            /// <summary>
            /// 最小
            /// </summary>
            Min,

            /// <summary>
            /// 標準偏差
            /// </summary>
            StandardDeviation,

            /// <summary>
            /// 合計値
            /// </summary>
            Sum
        }

        /// <summary>
        /// Maps each GroupFunctionType to the SQL aggregate name written into a query; protected
        /// and static, so derived classes can reach it.
        /// </summary>
        protected static Dictionary<GroupFunctionType, string> GroupFunctionToSQLFunctionDictionary = new Dictionary<GroupFunctionType, string>()
        {
            {GroupFunctionType.Average,"AVG"},
            {GroupFunctionType.Count , "COUNT"},
            {GroupFunctionType.Max,"MAX"},
            {GroupFunctionType.Median,"MEDIAN"},
            {GroupFunctionType.Min,"MIN"},
            {GroupFunctionType.StandardDeviation,"STDEV"},
            {GroupFunctionType.Sum,"SUM"}
        };
        #endregion
        #region SELECT
        #region テーブル指定
        /// <summary>
        /// テーブル内すべてのデータを取得する関数
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <param name="table">取得したデータテーブルの入れ物　カラム名には型情報が入ってます</param>
        /// <returns>本当に処理したかの判定 成功したらtrue</returns>
        public bool Select(string tableName, out DataTable table)
        {
            StringBuilder sqlBuilder = new StringBuilder();

            sqlBuilder.Append("Select * From [" + tableName + "]");
            // Returns false when SendSql reports a failure; the exception itself is not passed on.
            return SendSql(sqlBuilder.ToString(), out table) != null;
        }

        /// <summary>
        /// テーブル内の特定の条件のもと取得する関数
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <param name="table">取得したデータテーブルの入れ物　カラム名には型情報が入ってます。</param>
        /// <param name="selectList">Selectで取得したいカラム名の一覧</param>
        /// <param name="whereStr">条件文</param>
        /// <param name="orderbyList">並び替えをしたいカラム名一覧</param>
        /// <returns>本当に処理したかの判定 成功したらtrue</returns>
        public bool Select(string tableName, out DataTable table, List<string> selectList, string whereStr, List<string> orderbyList)
        {
            return SendSql(CreateSelectStr(tableName, selectList, whereStr, orderbyList, null), out table) != null;
        }

        /// <summary>
        /// テーブル内の特定の条件のもと取得する関数
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <param name="table">取得したデータテーブルの入れ物　カラム名には型情報が入ってます</param>
        /// <param name="selectStr">Selectで取得したいカラム名に対する集計関数</param>
        /// <param name="whereStr">条件文</param>
        /// <param name="orderbyList">並び替えをしたいカラム名一覧</param>
        /// <returns>本当に処理したかの判定 成功したらtrue</returns>
        public bool Select(string tableName, out DataTable table, string selectStr, string whereStr, List<string> orderbyList)
        {
            // selectStr goes in verbatim, so it can hold aggregate expressions, which the list
            // overloads would bracket as if they were column names.
            return SendSql(CreateSelectStr(tableName, selectStr, whereStr, orderbyList, null), out table) != null;
        }

        /// <summary>
        /// テーブル内の特定の条件のもと取得する関数
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <param name="table">取得したデータテーブルの入れ物　カラム名には型情報が入ってます</param>
        /// <param name="selectList">Selectで取得したいカラム名の一覧</param>
        /// <param name="whereStr">条件文</param>
        /// <param name="orderbyList">並び替えをしたいカラム名一覧</param>
        /// <param name="groupbyList">どのカラムをグループにするか</param>
        /// <returns>本当に処理したかの判定 成功したらtrue</returns>
        public bool Select(string tableName, out DataTable table, List<string> selectList, string whereStr, List<string> orderbyList,
            List<string> groupbyList)
        {
            return SendSql(CreateSelectStr(tableName, selectList, whereStr, orderbyList, groupbyList), out table) != null;
        }


        /// <summary>
        /// テーブル内の特定の条件のもと取得する関数
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <param name="table">取得したデータテーブルの入れ物　カラム名には型情報が入ってます</param>
        /// <param name="selectStr">Selectで取得したいカラム名</param>
        /// <param name="whereStr">条件文</param>
        /// <param name="orderbyList">並び替えをしたいカラム名一覧</param>
        /// <param name="groupbyList">どのカラムをグループにするか</param>
        /// <returns>本当に処理したかの判定 成功したらtrue</returns>
        public bool Select(string tableName, out DataTable table, string selectStr, string whereStr, List<string> orderbyList,
            List<string> groupbyList)
        {
            return SendSql(CreateSelectStr(tableName, selectStr, whereStr, orderbyList, groupbyList), out table) != null;
        }

        /// <summary>
        /// SQLを直接作り任意に処理する方法
        /// </summary>
        /// <param name="sql">SQL文</param>
        /// <param name="table">結果を返すデータテーブル</param>
        /// <returns>本当に処理したかの判定 成功したらtrue</returns>
        public bool Select_Str(string sql, out DataTable table)
        {
            return SendSql(sql, out table) != null;
        }

        /// <summary>
        /// テーブル内すべてのデータを取得する関数
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <returns>DataReader</returns>
        public DbDataReader Select(string tableName)
        {
            StringBuilder sqlBuilder = new StringBuilder();

            sqlBuilder.Append("Select * From [" + tableName + "]");
            return ExecuteReader(sqlBuilder.ToString());
        }

        /// <summary>
        /// テーブル内の特定の条件のもと取得する関数
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <param name="selectList">Selectで取得したいカラム名の一覧</param>
        /// <param name="whereStr">条件文</param>
        /// <param name="orderbyList">並び替えをしたいカラム名一覧</param>
        /// <returns>DataReader</returns>
        public DbDataReader Select(string tableName, List<string> selectList, string whereStr, List<string> orderbyList)
        {
            return ExecuteReader(CreateSelectStr(tableName, selectList, whereStr, orderbyList, null));
        }

        /// <summary>
        /// SQLを直接作り任意に処理する方法
        /// </summary>
        /// <param name="sql">SQL文</param>
        /// <returns>DataReader</returns>
        public DbDataReader Select_Str(string sql)
        {
            return ExecuteReader(sql);
        }

        /// <summary>
        /// Select文の作成を行う関数
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <param name="selectStr">取得する文字列</param>
        /// <param name="whereStr"> 条件文</param>
        /// <param name="orderbyList"> 並び替えをしたいカラム</param>
        /// <param name="groupbyList">どのカラムをグループにするか</param>
        /// <returns>作成したSQL文</returns>
        protected string CreateSelectStr(string tableName, string selectStr, string whereStr, List<string> orderbyList, List<string> groupbyList)
        {
            StringBuilder str = new StringBuilder();

            // Clauses are appended in the order SQL requires, Where, Group by, Order by, and null
            // or empty parts are left out.
            str.Append("Select " + selectStr);
            str.Append(" From [" + tableName + "]");

            if (whereStr != null && whereStr != "")
            {
                // whereStr is inserted as written; CreateSelectWhere produces text in this form.
                str.Append(" Where " + whereStr);
            }

            if ((groupbyList != null) && (groupbyList.Count > 0))
            {
                str.Append(" Group by " + ConcatStrList(groupbyList, ','));
            }

            if ((orderbyList != null) && (orderbyList.Count > 0))
            {
                str.Append(" Order by " + ConcatStrList(orderbyList, ','));
            }

            // Example: table T, selectStr [A],[B], whereStr A > 1 and order list B give Select
            // [A],[B] From [T] Where A > 1 Order by [B].
            return str.ToString();
        }

        /// <summary>
        /// Select文の作成を行う関数
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <param name="selectList">対象とするカラムの一覧</param>
        /// <param name="whereStr"> 条件文</param>
        /// <param name="orderbyList"> 並び替えをしたいカラム</param>
        /// <param name="groupbyList">どのカラムをグループにするか</param>
        /// <returns>作成したSQL文</returns>
        protected string CreateSelectStr(string tableName, List<string> selectList, string whereStr, List<string> orderbyList, List<string> groupbyList)
        {
            // A null or empty list selects *; otherwise ConcatStrList brackets each name and joins
            // them with commas.
            string selectStr = ((selectList != null) && (selectList.Count > 0)) ? ConcatStrList(selectList, ',') : "*";

            return CreateSelectStr(tableName, selectStr, whereStr, orderbyList, groupbyList);
        }
        #endregion
        #endregion
        #region INSERT
        /// <summary>
        /// データベースにデータを挿入する関数
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <param name="columnValueList">カラムと値のリスト</param>
        /// <returns>SQLの処理の可否</returns>
        public bool Insert(string tableName, List<IColumnValue> columnValueList)
        {
            SQLiteParameter[] paramList;
            string sql = GetInsertString(tableName, columnValueList, out paramList);

            return SendSql(sql, paramList) != null;
        }

        /// <summary>
        /// データベースにデータを挿入する関数
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <param name="columnValueList">カラムと値のリスト</param>
        /// <param name="insertID">テーブル内で登録されたID(行番号)</param>
        /// <returns>SQLの処理の可否</returns>
        public bool Insert(string tableName, List<IColumnValue> columnValueList, ref long insertID)
        {
            SQLiteParameter[] paramList;
            string sql = GetInsertString(tableName, columnValueList, out paramList);

            int? str = SendSql(sql, paramList);

            // LastInsertRowId is read from the transaction connection because the parameterized
            // SendSql ran the INSERT there; it gives the rowid of that connection's latest insert.
            insertID = sqlConnectionTransaction.LastInsertRowId;

            return str != null;
        }

        /// <summary>
        /// INSERT文を生成する
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <param name="columnValueList">カラムと値のリスト</param>
        /// <param name="paramList">値部分のパラメータリスト</param>
        /// <returns>生成したSQL</returns>
        public string GetInsertString(string tableName, List<IColumnValue> columnValueList, out SQLiteParameter[] paramList)
        {
            List<string> columnList = new List<string>();
            foreach (IColumnValue cv in columnValueList)
            {
                columnList.Add(cv.Column);
            }

            // One row of placeholders, all numbered 0 to match the parameter names built below;
            // columns A and B give INSERT INTO [T] ([A],[B]) VALUES (@A0,@B0);.
            string InsertStr = GetInsertString(tableName, columnList, 1);

            paramList = new SQLiteParameter[columnValueList.Count];
            for (int i = 0; i < columnValueList.Count; i++)
            {
                object value = null;
                // A byte[] is bound unchanged, so it is stored as a blob; CastValue would treat an
                // array as an IN list.
                if ((columnValueList[i].Value != null) && (columnValueList[i].Value.GetType() == typeof(byte[])))
                {
                    value = columnValueList[i].Value;
                }
                else if ((columnValueList[i].Value == null) && (columnValueList[i].Type != typeof(string)))
                {
                    // A null value of any type other than string binds DBNull and stores SQL NULL.
                    value = DBNull.Value;
                }
                else
                {
                    // Everything else binds the unquoted text CastValue makes, chosen by cv.Type:
                    // true as 1, a TimeSpan as its ticks, a double in invariant culture. A null
                    // string passes through the string branch and becomes an empty string rather
                    // than NULL.
                    value = CastValue(columnValueList[i], false);
                }

                paramList[i] = new SQLiteParameter("@" + columnValueList[i].Column + "0", value);
            }

            return InsertStr;
        }


        /// <summary>
        /// Insert文を作成する
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <param name="columnList">Insertするカラム名のリスト</param>
        /// <param name="valueCount">連続で何行分作るか</param>
        /// <returns>生成文字列</returns>
        private string GetInsertString(string tableName, List<string> columnList, int valueCount)
        {
            StringBuilder str = new StringBuilder();
            str.Append("INSERT INTO [" + tableName + "]");
            // No columns gives INSERT INTO [T] DEFAULT VALUES, one row of all defaults.
            if (columnList.Count == 0)
            {
                str.Append(" DEFAULT VALUES");
                return str.ToString();
            }


            str.Append(" (");

            foreach (string colName in columnList)
            {
                str.Append("[" + colName + "],");
            }
            str.Remove(str.Length - 1, 1);

            str.Append(") ");


            StringBuilder values = new StringBuilder();
            values.Append("VALUES ");
            // Row i gets placeholders suffixed with i, so two rows of column A give (@A0),(@A1);
            // the comma after each value list and after the last row is trimmed.
            for (int i = 0; i < valueCount; i++)
            {
                values.Append("(");
                foreach (string colName in columnList)
                {
                    values.Append("@" + colName + i + ",");
                }
                values.Remove(values.Length - 1, 1);
                values.Append("),");
            }
            values.Remove(values.Length - 1, 1);
            values.Append(";");
            str.Append(values.ToString());


            return str.ToString();
        }

        /// <summary>
        /// データベースにデータを挿入する関数
        /// </summary>
        /// <param name="sql">実行するInsert文</param>
        /// <param name="insertID">Insertの行番号を取得</param>
        /// <returns>SQLの実行の可否</returns>
        public bool Insert(string sql, ref long insertID)
        {
            int? hoge = SendSql(sql);

            // As in the parameterized overload, the id is read from the transaction connection,
            // where SendSql(string) ran the statement.
            insertID = sqlConnectionTransaction.LastInsertRowId;

            return hoge != null;
        }

        /// <summary>
        /// 静的な値と配列をInsertする
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <param name="staticValueDic">静的値の辞書</param>
        /// <param name="valueDic">配列</param>
        public void Insert(string tableName, Dictionary<string, object> staticValueDic, Dictionary<string, Array> valueDic)
        {
            // The types come from GetColumnsType, so a table that does not exist yet caches an
            // empty map under its name.
            if (!cashTableColumnInfoDic.ContainsKey(tableName))
            {
                cashTableColumnInfoDic.Add(tableName, GetColumnsType(tableName));
            }

            Insert(tableName, staticValueDic, valueDic, cashTableColumnInfoDic[tableName]);
        }

        private void Insert(string tableName, Dictionary<string, object> staticValueDic, Dictionary<string, Array> valueDic, Dictionary<string, SQLiteType> columnInfoDic)
        {
            // Nothing is sent when there are no arrays or the first one is empty; the first
            // array's length sets the row count for every array.
            if ((valueDic.Count < 1) || (valueDic.Values.First().Length < 1))
            {
                return;
            }

            int count = valueDic.Values.First().Length;

            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO [" + tableName + "] (");
            List<string> keys = valueDic.Keys.ToList();
            List<string> staticKeys = (staticValueDic != null) ? staticValueDic.Keys.ToList() : null;


            // Columns are listed with array keys first, then static keys, and each row's values
            // below follow the same order.
            foreach (string key in keys)
            {
                sb.Append("[" + key + "],");
            }

            if (staticKeys != null)
            {
                foreach (string key in staticKeys)
                {
                    sb.Append("[" + key + "],");
                }
            }

            sb = sb.Remove(sb.Length - 1, 1);
            sb.Append(") values");


            StringBuilder staticPart = new StringBuilder();

            if (staticKeys != null)
            {
                foreach (string staticKey in staticKeys)
                {
                    object value = staticValueDic[staticKey];
                    // Static values are formatted once as quoted SQL literals with a trailing
                    // comma and reused in every row; the type comes from the runtime value, so a
                    // null gives the bare word null.
                    staticPart.Append(CastValue(((value != null) ? value.GetType() : null), value, true) + ",");
                }
            }


            //登録
            int cnt = 0;
            // Rows are packed into successive INSERT statements. Example: arrays {X: [1, 2]} and
            // static values {Id: 5} give INSERT INTO [T] ([X],[Id]) values(1,5),(2,5).
            do
            {
                StringBuilder partBuilder = new StringBuilder();
                partBuilder.Append(sb.ToString());
                int i2 = 0;
                do
                {
                    partBuilder.Append("(");

                    foreach (string key in keys)
                    {
                        // Array elements are formatted by their runtime type too, so strings are
                        // quoted with apostrophes doubled and doubles use the invariant culture.
                        object value = valueDic[key].GetValue(cnt);
                        partBuilder.Append(CastValue(((value != null) ? value.GetType() : null), value, true) + ",");
                    }
                    partBuilder.Append(staticPart.ToString());
                    partBuilder = partBuilder.Remove(partBuilder.Length - 1, 1);
                    partBuilder.Append("),");

                    // cnt counts rows across all statements; i2 counts rows in the current one.
                    cnt++;
                    i2++;
                }
                while (partBuilder.Length <= 1000 && MultiInsertCount >= i2 && cnt < count);

                // A statement closes once its text passes 1000 characters, i2 exceeds
                // MultiInsertCount or the rows run out; the check follows each row, so the last
                // row can carry the text past 1000. The trailing comma is then cut.
                partBuilder = partBuilder.Remove(partBuilder.Length - 1, 1);

                // Each statement goes through SendSql(string), so one that keeps failing throws
                // and later rows are not sent, while rows already sent stay unless a transaction
                // is rolled back.
                SendSql(partBuilder.ToString());
            }
            while (cnt < count);

        }
        #endregion
        #region UPDATE
        /// <summary>
        /// UPDATE文を実行する関数
        /// </summary>
        /// <param name="sql">実行するＳＱＬ文</param>
        /// <returns>SQLの実行の可否</returns>
        public bool Update(string sql)
        {
            return SendSql(sql) != null;
        }

        /// <summary>
        /// テーブルのIDを0にもどす関数
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <returns>SQLの実行の可否</returns>
        public bool UpdateSeqZero(string tableName)
        {
            // sqlite_sequence holds each table's AUTOINCREMENT counter; set to 0 on an emptied
            // table, the next key is 1. The name is quoted as a literal with apostrophes doubled.
            return Update("update sqlite_sequence set seq=0 where name='" + tableName?.Replace("'", "''") + "'");
        }
        #endregion
        #region DELETE
        /// <summary>
        /// 指定したテーブルの特定データを削除する関数
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <param name="whereStr">消去する条件文文字列</param>
        /// <returns>SQLの実行の可否</returns>
        public bool DeleteData(string tableName, string whereStr)
        {
            StringBuilder sqlBuilder = new StringBuilder();

            sqlBuilder.Append("Delete From [" + tableName + "]");
            // whereStr is appended after Where as written; DeleteAllData is the call that removes
            // every row.
            sqlBuilder.Append(" Where " + whereStr);
            return SendSql(sqlBuilder.ToString()) != null;
        }


        /// <summary>
        /// 指定したテーブルの特定の行を消す関数
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <param name="whereStr">消去する条件のカラムと値</param>
        /// <returns>SQLの実行の可否</returns>
        public bool DeleteData(string tableName, IColumnValue whereStr)
        {
            StringBuilder sqlBuilder = new StringBuilder();

            sqlBuilder.Append("Delete From [" + tableName + "]");
            // Example: a SelectColumnValue with condition Equal on column Id with int value 3
            // gives Delete From [T] Where [Id] = 3.
            sqlBuilder.Append(" Where " + CreateSelectWhere(whereStr, ColumnConnectionEnum.AND));
            return SendSql(sqlBuilder.ToString()) != null;
        }

        /// <summary>
        /// 指定したテーブルのデータを全て削除する関数
        /// </summary>
        /// <param name="tableName">Tableの名前</param>
        /// <returns>SQLの実行の可否</returns>
        public bool DeleteAllData(string tableName)
        {
            StringBuilder sqlBuilder = new StringBuilder();

            sqlBuilder.Append("Delete From [" + tableName + "]");

            return SendSql(sqlBuilder.ToString()) != null;
        }
        #endregion

        #region Where作成

        /// <summary>
        /// Where句を作成する
        /// </summary>
        /// <param name="whereList">条件</param>
        /// <param name="connection">条件同士を結ぶやつ</param>
        /// <returns>Where句より後ろの文字列</returns>
        public string CreateSelectWhere(List<Tuple<List<IColumnValue>, ColumnConnectionEnum>> whereList, ColumnConnectionEnum connection)
        {
            // A null or empty list gives an empty string, which CreateSelectStr treats as no Where
            // clause.
            if (whereList == null || whereList.Count == 0)
            {
                return "";
            }

            StringBuilder strBuilder = new StringBuilder();
            string strConnection = " " + connection + " ";
            // Each non-empty group is joined inside by its own connector and wrapped in
            // parentheses, and groups are joined by connection: groups A=1 AND B=2 and C=3 with OR
            // give ([A] = 1 AND [B] = 2) OR ([C] = 3).
            foreach (var item in whereList)
            {
                if (item.Item1 == null || item.Item1.Count == 0)
                {
                    continue;
                }
                strBuilder.Append("(");
                strBuilder.Append(CreateSelectWhere(item.Item1, item.Item2));
                strBuilder.Append(")");
                strBuilder.Append(strConnection);
            }
            // Cuts the last connector, which is " AND " or " OR " taken from the enum member name.
            strBuilder.Remove(strBuilder.Length - strConnection.Length, strConnection.Length);

            return strBuilder.ToString();
        }

        /// <summary>
        /// Where文 「Where column1='1' AND column2='2'」（Where句は除く）
        /// </summary>
        /// <param name="where">カラムと値</param>
        /// <param name="connection">カラム同士をANDでつなぐかORでつなぐか判定</param>
        /// <returns>SQL文</returns>
        public string CreateSelectWhere(List<IColumnValue> where, ColumnConnectionEnum connection)
        {
            if (where == null || where.Count == 0)
            {
                return "";
            }

            StringBuilder strBuilder = new StringBuilder();
            string strConnection = " " + connection + " ";
            foreach (var cv in where)
            {
                strBuilder.Append(CreateSelectWhere(cv, connection));
                strBuilder.Append(strConnection);
            }

            strBuilder.Remove(strBuilder.Length - strConnection.Length, strConnection.Length);

            return strBuilder.ToString();
        }

        /// <summary>
        /// Where文  「column1='1'」（Where句は除く）
        /// </summary>
        /// <param name="cv">カラムと値</param>
        /// <param name="connection">値が配列だった場合に要素同士を結ぶやつ</param>
        /// <returns>SQL文</returns>
        public string CreateSelectWhere(IColumnValue cv, ColumnConnectionEnum connection)
        {
            StringBuilder strBuilder = new StringBuilder();

            //式の場合
            if (cv.IsExpression)
            {
                // An expression is written bare, so it can be any SQL such as a function call; a
                // plain column is bracketed, with its table prefixed when Table is set, as in
                // [T].[A].
                string column = (cv.Table != null) ? cv.Table + "." + cv.Column : cv.Column;
                strBuilder.Append(column);
            }
            else
            {
                string column = (cv.Table != null) ? "[" + cv.Table + "]" + ".[" + cv.Column + "]" : "[" + cv.Column + "]";
                strBuilder.Append(column);
            }

            strBuilder.Append(" ");

            // A plain ColumnValue carries no condition and takes the enum's zero value; any other
            // IColumnValue is cast to SelectColumnValue, so an implementation of another type
            // throws InvalidCastException here.
            SelectColumnValue.ConditionEnum condition = ((cv.GetType() == typeof(ColumnValue)) ? default(SelectColumnValue.ConditionEnum) : ((SelectColumnValue)cv).Condition);

            // Every condition used must have an entry in conditionConvertDictionary, or the lookup
            // throws.
            strBuilder.Append(conditionConvertDictionary[condition]);

            //条件の種類で処理を分岐
            if (condition == SelectColumnValue.ConditionEnum.Like)
            {
                // Example: Like with the string a_b gives [col] Like '%a\_b%' Escape '\': the
                // value is escaped first, then padded with %, then quoted.
                strBuilder.Append(CreateSelectWhereValue(cv, connection, "%", "%", true) + " " + likeConditionEscape);
            }
            else if (condition == SelectColumnValue.ConditionEnum.StartWith)
            {
                strBuilder.Append(CreateSelectWhereValue(cv, connection, "", "%", true) + " " + likeConditionEscape);
            }
            else if (condition == SelectColumnValue.ConditionEnum.EndWith)
            {
                strBuilder.Append(CreateSelectWhereValue(cv, connection, "%", "", true) + " " + likeConditionEscape);
            }
            else if (condition == SelectColumnValue.ConditionEnum.WildCard)
            {
                // WildCard sends the value unpadded and unescaped, so % and _ in it keep their
                // LIKE meaning, while the Escape clause still lets a backslash mark a literal.
                strBuilder.Append(CreateSelectWhereValue(cv, connection, "", "", false) + " " + likeConditionEscape);
            }
            //IsNull/IsNotNullはvalueなし
            else if (condition != SelectColumnValue.ConditionEnum.IsNull && condition != SelectColumnValue.ConditionEnum.IsNotNull)
            {
                // Other operators get the value as CastValue formats and quotes it; for IN, a list
                // value becomes (a,b,...). IsNull and IsNotNull end at the operator, as in [col]
                // IS NULL.
                strBuilder.Append(CreateSelectWhereValue(cv, connection));
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Where文における値の部分 [IN (line1,line2)]などの計算が走った結果の値を返す
        /// </summary>
        /// <param name="cv">カラムと値</param>
        /// <param name="connection">値が配列だった場合に要素同士を結ぶやつ</param>
        /// <returns>SQL文</returns>
        public string CreateSelectWhereValue(IColumnValue cv, ColumnConnectionEnum connection)
        {
            return CreateSelectWhereValue(cv, connection, "", "", false);
        }

        /// <summary>
        /// Where文における値の部分 [IN (line1,line2)]などの計算が走った結果の値を返す
        /// </summary>
        /// <param name="cv">カラムと値</param>
        /// <param name="connection">値が配列だった場合に要素同士を結ぶやつ</param>
        /// <param name="valuePrefix">値の前につける文字</param>
        /// <param name="valueSuffix">値の後につける文字</param>
        /// <param name="escapeWildCard">エスケープ処をいれるか</param>
        /// <returns>SQL文</returns>
        public string CreateSelectWhereValue(IColumnValue cv, ColumnConnectionEnum connection, string valuePrefix, string valueSuffix, bool escapeWildCard)
        {
            StringBuilder strBuilder = new StringBuilder();
            // A RelationCondition becomes a subquery selecting its RelationColumn from its table
            // under its own conditions, for example [A] IN (Select [Id] From [U] Where [B] = 1 ).
            if (cv.Value is RelationCondition)
            {
                RelationCondition relation = (RelationCondition)cv.Value;
                strBuilder.Append(" (");
                strBuilder.Append(CreateSelectStr(relation.TableName, new List<string>() { relation.RelationColumn }, CreateSelectWhere(relation.Conditions, relation.Connection), null, null));
                strBuilder.Append(" )");
            }
            else
            {
                // The leading space separates the value from the operator text before it, as in
                // [Id] = 3.
                strBuilder.Append(" " + CastValue(cv, valuePrefix, valueSuffix, escapeWildCard, true));
            }

            return strBuilder.ToString();
        }
        #endregion

        #region value計算

        /// <summary>
        /// 値の型変換
        /// </summary>
        /// <param name="cv">型変換したい変数を持つクラス</param>
        /// <param name="doEnclosedString">文字列型だったら''でくくるかどうか</param>
        /// <returns>変換された文字列</returns>
        protected string CastValue(IColumnValue cv, bool doEnclosedString)
        {
            return CastValue(cv.Type, cv.Value, "", "", false, doEnclosedString);
        }

        /// <summary>
        /// 値の型変換
        /// </summary>
        /// <param name="cv">型変換したい変数を持つクラス</param>
        /// <param name="prefix">値の前に文字をくっつける場合</param>
        /// <param name="suffix">値の後ろに文字をくっつける場合</param>
        /// <param name="escapeWildCard">文字列内に%や_が入っていない場合</param>
        /// <param name="doEnclosedString">文字列型だったら''でくくるかどうか</param>
        /// <returns>変換された文字列</returns>
        protected string CastValue(IColumnValue cv, string prefix, string suffix, bool escapeWildCard, bool doEnclosedString)
        {
            return CastValue(cv.Type, cv.Value, prefix, suffix, escapeWildCard, doEnclosedString);
        }

        /// <summary>
        /// 値の型変換
        /// </summary>
        /// <param name="type">値の型</param>
        /// <param name="value">値</param>
        /// <param name="doEnclosedString">文字列型だったら''でくくるかどうか</param>
        /// <returns>変換された文字列</returns>
        protected string CastValue(Type type, object value, bool doEnclosedString)
        {
            return CastValue(type, value, "", "", false, doEnclosedString);
        }

        /// <summary>
        /// 値の型変換
        /// </summary>
        /// <param name="type">値の型</param>
        /// <param name="value">値</param>
        /// <param name="prefix">値の前に文字をくっつける場合</param>
        /// <param name="suffix">値の後ろに文字をくっつける場合</param>
        /// <param name="escapeWildCard">文字列内に%や_が入っていない場合</param>
        /// <param name="doEnclosedString">文字列型だったら''でくくるかどうか</param>
        /// <returns>変換された文字列</returns>
        protected string CastValue(Type type, object value, string prefix, string suffix, bool escapeWildCard, bool doEnclosedString)
        {
            //Prefix,Suffixがnullだと文字列結合できないため
            string str_prefix = (prefix != null) ? prefix : "";
            string str_suffix = (suffix != null) ? suffix : "";

            //文字の場合
            if (type == typeof(string))
            {
                // Wildcards are escaped before the prefix and suffix are added, so the % padding
                // from CreateSelectWhere stays a wildcard. A null string becomes empty here, and
                // '' when quoted.
                string str = str_prefix + CastWildCardValue((string)value, escapeWildCard) + str_suffix;
                if (doEnclosedString)
                {
                    // Apostrophes are doubled inside the quotes, so it's becomes 'it''s'.
                    return "'" + str.Replace("'", "''") + "'";
                }
                else
                {
                    return str;
                }
            }
            //bool型の場合
            else if (type == typeof(bool))
            {
                // SqlBoolean's ByteValue turns true into 1 and false into 0; the result is not
                // quoted.
                SqlBoolean sb = new SqlBoolean((bool)value);
                return str_prefix + CastWildCardValue(sb.ByteValue.ToString(), escapeWildCard) + str_suffix;
            }
            //日付型の場合
            else if (type == typeof(DateTimeOffset))
            {
                //日付が文字列に変換された場合にyyyy/MM/dd ....の形態になるので、その形態だとInsert時にやばいので変更
                //タイムゾーンはyyyyMMdd HH:mm:ss.fffffffzzzの形態でSQLiteに保存される
                string date = ((DateTimeOffset)value == DateTimeOffset.MinValue) ? ((DateTimeOffset)value).ToString("yyyy-MM-dd HH:mm:ss.fffffff") : ((DateTimeOffset)value).ToString("yyyy-MM-dd HH:mm:ss.fffffffzzz");
                // DateTimeOffset.MinValue is written without an offset; any other value ends in
                // one, such as +09:00.
                string str = str_prefix + CastWildCardValue(date, escapeWildCard) + str_suffix;
                if (doEnclosedString)
                {
                    return "'" + str + "'";
                }
                else
                {
                    return str;
                }
            }
            //TimeSpan型の場合
            else if (type == typeof(TimeSpan))
            {
                // Stored as the tick count, unquoted: one second is 10000000.
                string ticks = ((TimeSpan)value).Ticks.ToString();
                return str_prefix + CastWildCardValue(ticks, escapeWildCard) + str_suffix;
            }
            //Nullの場合
            else if (value == null)
            {
                // A null whose type matched none of the branches above becomes the bare keyword
                // null.
                return str_prefix + CastWildCardValue("null", escapeWildCard) + str_suffix;
            }
            //IN句の場合
            else if (value is IList)
            {
                // Any IList, arrays included, becomes a parenthesized list for IN, with each
                // element formatted by the list's element type: List<int> {1, 2} gives (1,2), and
                // string[] {a, b} quoted gives ('a','b').
                IList list = value as IList;
                if (list.Count == 0)
                {
                    // An empty list yields no text at all.
                    return "";
                }
                Type elementType = type.IsGenericType ? type.GetGenericArguments()[0] : type.GetElementType();
                StringBuilder strBuilder = new StringBuilder();
                foreach (var item in list)
                {
                    strBuilder.Append(CastValue(elementType, item, prefix, suffix, escapeWildCard, doEnclosedString) + ",");
                }
                strBuilder.Remove(strBuilder.Length - 1, 1);
                return "(" + strBuilder.ToString() + ")";
            }
            //NaNの場合
            else if (value is double)
            {
                double val = (double)value;
                //NaN以外でもややこしい値が入っているかもしれないので、とりあえずNaNは0
                if (double.IsNaN(val) || double.IsInfinity(val))
                {
                    // Finite doubles skip this and fall through to the invariant-culture
                    // formatting at the end.
                    return prefix + CastWildCardValue(0d.ToString(), escapeWildCard) + suffix;
                }
            }
            //パフォーマンス向上のためconnectionValueかどうか判定
            else if (value is ConnectionValue)
            {
                //Valueを結合する関数
                ConnectionValue connection = (ConnectionValue)value;
                // A ConnectionValue becomes Table.Column, unbracketed and unquoted, so a condition
                // can compare against another column instead of a literal.
                return prefix + connection.Table + "." + connection.Column + suffix;
            }


            //上記以外
            string valueStr = (value is double || value is float || value is decimal) ? Convert.ToString(value, CultureInfo.InvariantCulture) : value.ToString();
            // double, float and decimal use the invariant culture, so 1.5 stays 1.5 where the
            // current culture's decimal separator is a comma, which SQL would read as a value
            // separator; every other type uses ToString(), unquoted.
            return prefix + CastWildCardValue(valueStr, escapeWildCard) + suffix;
        }

        /// <summary>
        /// LikeのWhere条件中の値に%,_,[が含まれていたときEscape付で処理するためにエスケープ文字を付ける
        /// </summary>
        /// <param name="str">変更するもと文字列</param>
        /// <param name="doEscape">Escapeをするかどうか</param>
        /// <returns>"\%\_\["を追加した文字列</returns>
        protected string CastWildCardValue(string str, bool doEscape)
        {
            if (!doEscape)
            {
                return str;
            }

            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(str);
            // Example: 50%_off becomes 50\%\_off, which the Escape '\' clause after the pattern
            // reads as a literal % and _.
            strBuilder.Replace("%", @"\%");
            strBuilder.Replace("_", @"\_");
            strBuilder.Replace("[", @"\[");
            return strBuilder.ToString();
        }

        /// <summary>
        /// カラム名を[]でくくり区切り文字で結合する
        /// </summary>
        /// <param name="list">カラム名のリスト</param>
        /// <param name="sep">区切り文字</param>
        /// <returns>結合した文字列</returns>
        private string ConcatStrList(List<string> list, char sep)
        {
            StringBuilder strBuilder = new StringBuilder();
            foreach (string item in list)
            {
                // Columns A and B with ',' give [A],[B]; callers pass only non-empty lists, since
                // the last separator is cut unconditionally.
                strBuilder.Append("[" + item + "]" + sep.ToString());
            }
            strBuilder.Remove(strBuilder.Length - 1, 1);
            return strBuilder.ToString();
        }
        #endregion

        #region dispose・解放処理

        ~BasicSQLite()
        {
            // The finalizer runs the same Dispose, so connections that were opened but never
            // disposed are still closed when the object is collected.
            Dispose();
        }

        public void Dispose()
        {
            // CloseConnection skips a connection that is already disposed, for example after
            // CheckConnect_Main failed.
            CloseConnection(sqlConnection);
            CloseConnection(sqlConnectionTransaction);

            password.Dispose();

            // Clearing the cache makes the next array Insert read the column types again.
            cashTableColumnInfoDic.Clear();

            //Mono対策 Garbase CollectorがSqliteConnection.Disposeを呼ばないことがあったため。
            GC.SuppressFinalize(this);
        }

        private void CloseConnection(SQLiteConnection connection)
        {
            if (connection != null)
            {
                SQLiteConnection.ClearAllPools();
                // The connection's private disposed field is read by reflection; a connection
                // already disposed is left alone, and any other is closed and disposed.
                var disposed = typeof(SQLiteConnection).GetField("disposed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(connection);
                if (!(bool)disposed)
                {
                    connection.Close();

                    connection.Dispose();
                }
            }

        }

        #endregion
    }
}
