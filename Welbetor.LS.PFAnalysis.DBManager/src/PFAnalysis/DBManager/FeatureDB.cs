/*
 * Wraps one FeatureDataBase connection behind a single lock so that reads, writes and statistic
 * calculations on one feature database file can be called from several threads. The static Create
 * and Open methods make or attach to the file and throw on any failure, so a caller gets back
 * either a bound instance or an exception. Dispose releases the wrapped connection and sets the
 * field to null. After that, most methods return an empty list, null, -1, 0 or
 * FeatureDataBase.NothingFeatureDB instead of touching the database. Each write runs in a
 * transaction it opens itself, unless the caller has already opened one with
 * BeginTransactionFeatureDB; in that case the write joins the caller's transaction and only
 * EndTransactionFeatureDB commits it. DB info is cached after the first read and dropped whenever
 * new info is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.DBManager {
	/// <summary>
	/// Access to the FeatureDB.
	/// FeatureDB用のアクセスクラス
	/// </summary>
	public class FeatureDB : IDisposable {
		#region Constructor
		/// <summary>
		/// The static method to create a new FeatureDB instance.
		/// 指定したパスに新規のFeatureDBを作成し、そのインスタンスを生成するstaticメソッド。
		/// </summary>
		/// <param name="path">If a file already exists, an exception will occur. / ファイルが既に存在する場合、例外となる。</param>
		/// <returns></returns>
		public static FeatureDB Create( string path ) {
			// Create refuses an existing path, so a new database is never built on top of an older
			// file. This check runs before any FeatureDB instance is made.
			if( File.Exists( path ) )
				throw new Exception( "File already exists." );

			// The new instance already holds its own FeatureDataBase from the field initializer,
			// so CreateDB runs on that wrapper and the returned instance is bound to the file just
			// created.
			FeatureDB feaDB = new FeatureDB();
			// A false return from CreateDB becomes an exception, so Create never hands back an
			// instance whose database was not created.
			if( !feaDB.featureDataBase.CreateDB( path ) )
				throw new Exception( "Create database error." );

			return feaDB;
		}
		/// <summary>
		/// Create a new encrypted FeatureDB instance and generates an instance method static designated pass.
		/// 指定したパスに暗号化した新規のFeatureDBを作成し、そのインスタンスを生成するstaticメソッド。
		/// </summary>
		/// <param name="path">If a file already exists, an exception will occur. / ファイルが既に存在する場合、例外となる。</param>
		/// <param name="password">If a nul or empty is specified, an exception will occur./ 値を空文字やnullを指定すると、例外となる。</param>
		/// <returns></returns>
		public static FeatureDB Create( string path, string password ) {
			// Same existence rule as the plain Create. The password goes to CreateDB unchanged,
			// and a false return is turned into the same exception.
			if( File.Exists( path ) )
				throw new Exception( "File already exists." );

			FeatureDB feaDB = new FeatureDB();
			if( !feaDB.featureDataBase.CreateDB( path, password ) )
				throw new Exception( "Create database error." );

			return feaDB;
		}
		/// <summary>
		/// A static method to create an instance of the FeatureDB already exists.
		/// 既に存在するFeatureDB用のインスタンスを生成するstaticメソッド。
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static FeatureDB Open( string path ) {
			// A missing path throws before any FeatureDB is built or any connection is attempted.
			if( !File.Exists( path ) )
				throw new Exception( "File not found." );

			FeatureDB feaDB = new FeatureDB();
			// The length is read from the file system up front and is used only in the combined
			// test below.
			FileInfo f = new FileInfo( path );
			var len = f.Length;
			// The two conditions are joined with OR, so Open throws if CheckConnect fails or if
			// the file holds 0 bytes. For example, an existing empty file throws "Open database
			// error." even when CheckConnect returns true.
			if( !feaDB.featureDataBase.CheckConnect( path ) || len == 0 )
				throw new Exception( "Open database error." );
			

			return feaDB;
		}
		/// <summary>
		/// Already exists and generates an instance of FeatureDB a method static designated pass.
		/// 指定したパスに既に存在するFeatureDB用のインスタンスを生成するstaticメソッド。
		/// </summary>
		/// <param name="path">If a file does not already exists, an exception will occur. / ファイルが存在しない場合、例外となる。</param>
		/// <param name="password">If a nul or empty is specified, an exception will occur./ 値を空文字やnullを指定すると、例外となる。</param>
		/// <returns></returns>
		public static FeatureDB Open( string path, string password ) {
			if( !File.Exists( path ) )
				throw new Exception( "File not found." );

			FeatureDB feaDB = new FeatureDB();
			// The password overload decides only on CheckConnect and does not test the file length
			// as the plain Open does.
			if( !feaDB.featureDataBase.CheckConnect( path, password ) )
				throw new Exception( "Open database error." );

			return feaDB;
		}
		#endregion

		#region ReadOnly
		/// <summary>
		/// FeatureDB full path.
		/// FeatureDBの存在するフルパスを返します。
		/// </summary>
		public string FeatureDBPath => ( this.featureDataBase == null ) ? null : this.featureDataBase.DatabasePath;
		/// <summary>
		/// FeatureDB wrapper 
		/// Wrapperへの参照を返します。
		/// </summary>
		internal FeatureDataBase FeatureDataBase => this.featureDataBase;
		#endregion

		#region private fields
		/// <summary>
		/// The wrapper is created together with the instance and replaced with null only by
		/// Dispose. The null checks throughout the class treat that null as the disposed state.
		/// </summary>
		private FeatureDataBase featureDataBase = new FeatureDataBase();
		/// <summary>
		/// Holds the DBInfo loaded by GetFeatureDBInfo. Null means it has not been loaded yet or
		/// has been invalidated by SetFeatureDBInfo.
		/// </summary>
		private DBInfo dbInfoCache = null;
		/// <summary>
		/// Object to lockingFDB
		/// FDBの操作打ち排他ロック用のオブジェクト。
		/// </summary>
		private object lockObjeFDB = new object();
		#endregion

		#region Public Method
		/// <summary>
		/// Release all table of the FeatureDB.
		/// データベースの初期化処理。
		/// </summary>
		/// <param name="protocol">Analysis protocol for select to use target node.</param>
		/// <returns></returns>
		public ResultObj Initialize( AnalysisProtocol protocol ){
			ResultObj result;
			lock( this.lockObjeFDB ) {
				// Initialize always gives the wrapper the same six group functions: Average, Max,
				// StandardDeviation, Count, Min and Total. Callers cannot choose which aggregates
				// are set up, and the call runs entirely under the instance lock.
				result =  this.featureDataBase.Initialize( protocol, new List<GroupFunctionType>() { GroupFunctionType.Average, GroupFunctionType.Max, GroupFunctionType.StandardDeviation, GroupFunctionType.Count, GroupFunctionType.Min, GroupFunctionType.Total } );
			}
			return result;
		}

		/// <summary>
		/// テーブルの行数を取得する
		/// </summary>
		/// <param name="sourceName"></param>
		/// <returns></returns>
		public long GetRowCount(string sourceName)
        {
            // Once the instance is disposed this returns 0 instead of throwing, so the caller sees
            // the table as empty.
            if( this.featureDataBase == null )
                return 0;

            lock( this.lockObjeFDB ) {
                return this.featureDataBase.GetRowCount(sourceName);
            }
        }

		/// <summary>
		/// FeatureDBのDBInfoを取得。
		/// </summary>
		/// <returns></returns>
		public DBInfo GetFeatureDBInfo() {
			lock( this.lockObjeFDB ) {
				// The first call queries the database and keeps the result. Later calls return it
				// without a query until SetFeatureDBInfo clears it. Both the check and the load
				// happen under the lock, so two threads cannot load it twice.
				if( this.dbInfoCache == null )
					this.dbInfoCache = this.featureDataBase.GetDBInfo();

				// The cached reference itself is returned, so every caller shares one DBInfo
				// object until the cache is cleared.
				return this.dbInfoCache;
			}
		}
		/// <summary>
		/// FeatureDBのDBInfoを書き込む。
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public ResultObj SetFeatureDBInfo( DBInfo info ) {
			// A disposed instance reports FeatureDataBase.NothingFeatureDB as its result instead
			// of throwing.
			if( this.featureDataBase == null )
				return FeatureDataBase.NothingFeatureDB;
			
			lock( this.lockObjeFDB ) {
				// The cache is cleared before the write and whether or not the write succeeds. The
				// next GetFeatureDBInfo therefore rereads whatever the database actually holds.
				this.dbInfoCache = null;
				return this.featureDataBase.SetDBInfo( info );
			}
		}


		/// <summary>
		/// FeatureDBのGate情報を取得する。
		/// </summary>
		/// <returns></returns>
		public List<GateInfo> GetGateInfo() {
			lock( this.lockObjeFDB ) {
				return this.featureDataBase.GetGateInfo();
			}
		}

		/// <summary>
		/// FeatureDBのTable情報を取得する。
		/// </summary>
		/// <returns></returns>
		public List<TableInfo> GetTableInfo() {
			// After Dispose an empty list is returned, so callers can enumerate the result without
			// a null check.
			if( this.featureDataBase == null )
				return new List<TableInfo>();

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.GetTableInfo();
			}
		}
		
		/// <summary>
		/// FeatureDBのColumn情報を取得する。
		/// </summary>
		/// <param name="tableName"></param>
		/// <param name="isFeature"></param>
		/// <returns></returns>
		public List<ColumnInfo> GetColumnInfo( string tableName, bool isFeature ) {
			if( this.featureDataBase == null )
				return new List<ColumnInfo>();

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.GetColumnInfo( tableName, isFeature );
			}
		}
		/// <summary>
		/// 取得するカラムをフィルタ済みのシーケンスを返す
		/// </summary>
		/// <param name="tableName">テーブル名</param>
		/// <param name="isFeature">Feature関連か？（通常のParameterのカラムでも「Feature」を含むモノあるので）</param>
		/// <param name="fileterActionList">フィルタ関数リスト</param>
		/// <returns></returns>
		public List<ColumnInfo> GetColumnInfo( string tableName, bool isFeature, List<Func<ColumnInfo, bool>> fileterActionList ) {
			// The unfiltered list comes from the overload above, which takes and releases the lock
			// itself. The predicates below therefore run outside the lock.
			var list = GetColumnInfo( tableName, isFeature );
			// If there is no list, no columns or no predicates, the list from the overload is
			// returned as it is: the same instance, not a copy, and null if the overload gave
			// null.
			if( list == null || list.Count == 0 || fileterActionList == null || fileterActionList.Count == 0 )
				return list;


			// A column is kept only if every predicate returns true, and checking stops at the
			// first false. For example, with predicates p1 and p2, a column for which p1 is false
			// is dropped without p2 ever being called.
			return list.Where( delegate ( ColumnInfo item ) {
				foreach( var action in fileterActionList ) {
					if( !action( item ) )
						return false;
				}

				return true;
			} ).ToList();
		}

		/// <summary>
		/// アナライザ処理のパフォーマンス向上のため、トランザクション開始する
		/// ※FeatureDB Onlyでトランザクション開始させるメソッド
		/// </summary>
		public void BeginTransactionFeatureDB() {
			// Opens a transaction that the write methods below join instead of opening their own.
			// Pair it with EndTransactionFeatureDB, because the write methods leave a transaction
			// they did not open uncommitted.
			if( this.featureDataBase == null )
				return;

			lock( this.lockObjeFDB ) {
				this.featureDataBase.BeginTransaction();
			}
		}
		/// <summary>
		/// アナライザ処理のパフォーマンス向上のため、トランザクションを終了（コミット処理）する
		/// ※FeatureDB Onlyでトランザクション終了させるメソッド
		/// </summary>
		public void EndTransactionFeatureDB() {
			if( this.featureDataBase == null )
				return;

			lock( this.lockObjeFDB ) {
				// Commits everything done inside the open transaction, including anything written
				// by calls that joined it and reported failure, since those calls do not roll back
				// a transaction they did not open.
				this.featureDataBase.Commit();
			}
		}

		/// <summary>
		/// Get Container list from ContainerInfo Table. (載台情報の取得)
		/// </summary>
		/// <returns>Container list.</returns>
		public List<ContainerInfo> GetContainer(){
			// After Dispose this returns an empty container list.
			if( this.featureDataBase == null )
				return new List<ContainerInfo>();

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.GetContainer();
			}
		}
		/// <summary>
		/// Get Container from ContainerInfo Table by containerID. (ContainerIDをキーにContainer情報を取得する)
		/// </summary>
		/// <param name="id"></param>
		/// <returns>Container info</returns>
		public ContainerInfo GetContainer( int id ) {
			// Returns null, not an empty ContainerInfo, once the instance is disposed or when the
			// wrapper finds no container for the id.
			if( this.featureDataBase == null )
				return null;

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.GetContainer( id );
			}
		}
		/// <summary>
		/// Register the container to FeatureDB.
		/// Containerの登録。
		/// </summary>
		/// <param name="info"></param>
		public ResultObj SetContainer( ContainerInfo info ) {
			if( this.featureDataBase == null )
				return FeatureDataBase.NothingFeatureDB;

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.SetContainer( info );
			}
		}

		/// <summary>
		/// Get Reagent list from ReagentInfo Table. (試薬情報の取得)
		/// </summary>
		/// <returns>Reagent list.</returns>
		public List<ReagentInfo> GetReagent( int measurementID ) {
			// Unlike most list getters in this class, this returns null rather than an empty list
			// after Dispose, so callers must check for null.
			if( this.featureDataBase == null )
				return null;

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.GetReagent( measurementID );
			}
		}
		/// <summary>
		/// Register the Reagent list.
		/// 複数のReagentInfoの登録。
		/// </summary>
		/// <param name="reagents"></param>
		public ResultObj SetReagent( IEnumerable<ReagentInfo> reagents ) {
			if( this.featureDataBase == null )
				return FeatureDataBase.NothingFeatureDB;

			lock( this.lockObjeFDB ) {
				// inTransaction records whether this call opened the transaction, and only in that
				// case does the call commit or roll back. If the caller already opened one with
				// BeginTransactionFeatureDB, the insert joins it and its fate is left to
				// EndTransactionFeatureDB.
				bool inTransaction = false;
				if( !this.featureDataBase.IsTransaction ) {
					this.featureDataBase.BeginTransaction();
					inTransaction = true;
				}

				var ret = this.featureDataBase.InsertReagent( reagents );
				if( inTransaction ) {
					// When this call owns the transaction, a successful batch is committed and a
					// failed one is rolled back as a whole, so the outcome follows ret.Result
					// alone.
					if( ret.Result )
						this.featureDataBase.Commit();
					else
						this.featureDataBase.Rollback();
				}

				return ret;
			}
		}
		/// <summary>
		/// ReagentInfoテーブルのレコードをすべて削除する
		/// </summary>
		public ResultObj DeleteRegent() {
			// The lambda reads this.featureDataBase only when ExecuteMethod invokes it, which is
			// inside the lock and after the null check. The delete therefore gets the same
			// transaction and exception handling as the other delegate-based methods.
			Func<ResultObj> act = () => {
				return this.featureDataBase.DeleteReagent();
			};

			return ExecuteMethod( act );
		}

		/// <summary>
		/// Link情報の取得
		/// </summary>
		/// <returns></returns>
		public List<LinkInfo> GetLinkInfo() {
			// After Dispose an empty link list is returned.
			if( this.featureDataBase == null )
				return new List<LinkInfo>();

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.GetLinkInfo();
			}
		}

		/// <summary>
		/// Register the WellInfo to FeatureDB.
		/// Wellの登録。
		/// </summary>
		/// <param name="info"></param>
		public ResultObj InsertWellInfo( WellInfo info ) {
			// This insert runs without the transaction wrapping that SetReagent uses. It is atomic
			// only if the wrapper makes it so, or if the caller has opened a transaction.
			if( this.featureDataBase == null )
				return FeatureDataBase.NothingFeatureDB;

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.InsertWellInfo( info );
			}
		}
		/// <summary>
		/// Register the WellInfo to FeatureDB.
		/// Wellの登録。
		/// </summary>
		/// <param name="measurementID"></param>
		/// <param name="column"></param>
		/// <param name="row"></param>
		/// <param name="caption"></param>
		/// <param name="containerID"></param>
		/// <param name="description"></param>
		public ResultObj InsertWellInfo( int measurementID, int column, int row, string caption, int containerID, string description ) {
			// This overload passes the well fields to the wrapper one by one instead of as a
			// WellInfo, under the same lock and with no transaction of its own.
			if( this.featureDataBase == null )
				return FeatureDataBase.NothingFeatureDB;

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.InsertWellInfo( measurementID, column, row, caption, containerID, description );
			}
		}
		/// <summary>
		/// Get WellInfo from WellInfo Table by measurementID. (MeasurementIDをキーにWell情報を取得する)
		/// </summary>
		/// <param name="measurementID"></param>
		/// <param name="column"></param>
		/// <param name="row"></param>
		/// <returns>Well Information.</returns>
		public WellInfo GetWellInfo( int measurementID, int column, int row ) {
			// The well is looked up by measurement, column and row. After Dispose this returns
			// null.
			if( this.featureDataBase == null )
				return null;

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.GetWellInfo( measurementID, column, row );
			}
		}
		/// <summary>
		/// Get WellInfo from WellInfo Table by ID. (IDをキーにWell情報を取得する)
		/// </summary>
		/// <param name="id"></param>
		/// <returns>Well Information.</returns>
		public WellInfo GetWellInfo( int id ) {
			// This lookup uses the row ID instead of the position and also returns null after
			// Dispose.
			if( this.featureDataBase == null )
				return null;

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.GetWellInfo( id );
			}
		}

		/// <summary>
		/// -1 is the value returned once the instance is disposed, so callers that use the result
		/// as a key should treat a negative ID as "no well".
		/// </summary>
		public int GetWellID( int measurementID, int column, int row ) {
			if( this.featureDataBase == null )
				return -1;

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.GetWellID( measurementID, column, row );
			}
		}

		/// <summary>
		/// Get WellInfo list from WellInfo Table by measurementID. (MeasurementIDをキーにWell情報を取得する)
		/// </summary>
		/// <param name="measurementID"></param>
		/// <returns>Well Information list.</returns>
		public List<WellInfo> GetWellInfoList( int measurementID ) {
			// After Dispose an empty well list is returned.
			if( this.featureDataBase == null )
				return new List<WellInfo>();

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.GetWellInfoList( measurementID );
			}
		}

		/// <summary>
		/// 指定したIdのオブジェクト情報と、Gate判定情報を取得する
		/// </summary>
		/// <param name="id">IDの指定</param>
		/// <returns>オブジェクト情報・Gate判定情報を含む情報</returns>
		public ObjectData SelectObject( string objName, long id, bool getLink = false ) {
			// After Dispose this returns the ObjectData.NullObjectData value rather than null, so
			// callers compare against that value instead of testing for null.
			if( this.featureDataBase == null )
				return ObjectData.NullObjectData;

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.SelectObject( objName, id, getLink );
			}
		}

		/// <summary>
		/// 指定したIDリストに含まれるオブジェクト情報と、Gate判定情報を取得する
		/// </summary>
		/// <param name="IDs">オブジェクトIDのリスト</param>
		/// <param name="getLink">リンク情報を取得するか</param>
		/// <returns>オブジェクト情報．Gate判定情報を含む情報のリスト</returns>
		public List<ObjectData> SelectObjectMultiInId( string objName, List<long> IDs, bool getLink = false ) {
			// The ID list goes to the wrapper unchanged. After Dispose an empty list is returned.
			if( this.featureDataBase == null )
				return new List<ObjectData>();

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.SelectObjectMultiInId( objName, IDs, getLink );
			}
		}

		/// <summary>
		/// 指定したTrackIDリストに含まれるオブジェクト情報と、Gate判定情報を取得する
		/// </summary>
		/// <returns>オブジェクト情報．Gate判定情報を含む情報のリスト</returns>
		public List<ObjectData> SelectObjectMultiInTrackId( string objName, List<long> IDs, bool getLink = false ) {
			// Same signature as SelectObjectMultiInId, but the list is forwarded to the wrapper's
			// SelectObjectMultiInTrackId.
			if( this.featureDataBase == null )
				return new List<ObjectData>();

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.SelectObjectMultiInTrackId( objName, IDs, getLink );
			}
		}

		/// <summary>
		/// 指定したTimePointリストに含まれるオブジェクト情報と、Gate判定情報を取得する
		/// </summary>
		/// <param name="measurementID"></param>
		/// <returns></returns>
		public List<ObjectData> SelectObjectMultiInTimeInWell( string objName, int measurementID, List<int> wellIDs, List<int> times, bool getLink = false ) {
			// The well IDs and time points are forwarded as they are. After Dispose the result is
			// an empty list.
			if( this.featureDataBase == null )
				return new List<ObjectData>();

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.SelectObjectMultiInTimeInWell( objName, measurementID, wellIDs, times, getLink );
			}
		}

		/// <summary>
		/// 指定したWellとPositionに含まれるオブジェクト情報と、Gate判定情報を取得する
		/// </summary>
		/// <param name="measurementID">MeasurementIDの値。プロトコルが指定されていれば、Analysis工程で作成されたResult-1～4の2,3,4以外を指定する</param>
		/// <param name="column">column数</param>
		/// <param name="row">row数</param>
		/// <param name="timepoint">タイムポイント(秒)</param>
		/// <returns></returns>
		public List<ObjectData> SelectObjectInWell( string objName, string gateName, int measurementID, int column, int row, int timepoint, int? z, bool getLink = false ) {
			// z is nullable and is passed through unchanged, so the wrapper decides what a null z
			// selects.
			if( this.featureDataBase == null )
				return new List<ObjectData>();

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.SelectObjectInWell( objName, gateName, measurementID, column, row, timepoint, z, getLink );
			}
		}

		/// <summary>
		/// 指定したArea内に含まれるオブジェクト情報と、Gate判定情報を取得する
		/// </summary>
		/// <param name="area">オブジェクトが含まれるエリア数</param>
		/// <returns></returns>
		public List<ObjectData> SelectObjectInArea( string objName, int measurementID, int column, int row, int area, int timepoint, int? z, bool getLink = false ) {
			// Same argument set as SelectObjectInWell, with area in place of gateName. z must be
			// given, although null is allowed.
			if( this.featureDataBase == null )
				return new List<ObjectData>();

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.SelectObjectInArea( objName, measurementID, column, row, area, timepoint, z, getLink );
			}
		}

		/// <summary>
		/// 指定したField内に含まれるオブジェクト情報と、Gate判定情報を取得する
		/// </summary>
		/// <param name="field">オブジェクトが含まれるフィールド数</param>
		/// <returns></returns>
		public List<ObjectData> SelectObjectInField( string objName, int measurementID, int column, int row, int field, int timepoint, int? z = null, bool getLink = false ) {
			// Here z defaults to null, unlike SelectObjectInWell and SelectObjectInArea, where it
			// must be written out.
			if( this.featureDataBase == null )
				return new List<ObjectData>();

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.SelectObjectInField( objName, measurementID, column, row, field, timepoint, z, getLink );
			}
		}

		/// <summary>
		/// 指定したWellとPositionに含まれるオブジェクト情報と、Gate判定情報を取得する
		/// </summary>
		/// <param name="measurementID">MeasurementIDの値。プロトコルが指定されていれば、Analysis工程で作成されたResult-1～4の2,3,4以外を指定する</param>
		/// <param name="column">column数</param>
		/// <param name="row">row数</param>
		/// <param name="timepoint">タイムポイント(秒)</param>
		/// <returns></returns>
		public List<double[]> SelectObjectInWell( string targetNodeName, string gateName, int measurementID, int column, int row, int timepoint, int? z, NodeType nodeType, List<IFeatureInfo> featureInfos, out int[] indexArray, bool getLink = false ) {
			// The two overloads differ only in the element type of the out indexArray (int[] here,
			// long[] below), and the compiler picks one from the type of the caller's out
			// variable. When forwarding, getLink is moved ahead of featureInfos to match the
			// wrapper's parameter order.
			lock( this.lockObjeFDB ) {
				return this.featureDataBase.SelectObjectInWell( targetNodeName, gateName, measurementID, column, row, timepoint, z, nodeType, getLink, featureInfos, out indexArray );
			}
		}

		/// <summary>
		/// 指定したWellとPositionに含まれるオブジェクト情報と、Gate判定情報を取得する
		/// </summary>
		/// <param name="measurementID">MeasurementIDの値。プロトコルが指定されていれば、Analysis工程で作成されたResult-1～4の2,3,4以外を指定する</param>
		/// <param name="column">column数</param>
		/// <param name="row">row数</param>
		/// <param name="timepoint">タイムポイント(秒)</param>
		/// <returns></returns>
		public List<double[]> SelectObjectInWell( string targetNodeName, string gateName, int measurementID, int column, int row, int timepoint, int? z, NodeType nodeType, List<IFeatureInfo> featureInfos, out long[] indexArray, bool getLink = false ) {
			// This is the long[] variant of the overload above, with the same argument reordering
			// and the same lock.
			lock( this.lockObjeFDB ) {
				return this.featureDataBase.SelectObjectInWell( targetNodeName, gateName, measurementID, column, row, timepoint, z, nodeType, getLink, featureInfos, out indexArray );
			}
		}

		/// <summary>
		/// 指定したWellとTimeに含まれるGate情報を取得する
		/// </summary>
		/// <param name="objName">取得するオブジェクト名（親or子）</param>
		/// <returns>ObjectGateDataのリスト</returns>
		public List<ObjectGateData> SelectGateMultiInTimeInWell( string objName, string gateName, int measurementID, List<int> wellIDs, List<int> times ) {
			// After Dispose an empty list of gate data is returned.
			if( this.featureDataBase == null )
				return new List<ObjectGateData>();

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.SelectGateMultiInTimeInWell( objName, gateName, measurementID, wellIDs, times );
			}
		}

		/// <summary>
		/// Tracking情報の登録
		/// </summary>
		/// <param name="trackingDatas"></param>
		public ResultObj InsertObjectTrackingData( string targetNodeName, IEnumerable<ObjectTrackingData> trackingDatas ) {
			if( this.featureDataBase == null )
				return FeatureDataBase.NothingFeatureDB;

			lock( this.lockObjeFDB ) {
				// Same owned-transaction pattern as SetReagent: commit or roll back only if this
				// call opened the transaction.
				bool inTransaction = false;
				if( !this.featureDataBase.IsTransaction ) {
					this.featureDataBase.BeginTransaction();
					inTransaction = true;
				}

				var ret = this.featureDataBase.InsertTrackingObject( targetNodeName, trackingDatas );
				if( inTransaction ) {
					if( ret.Result )
						this.featureDataBase.Commit();
					else
						this.featureDataBase.Rollback();
				}

				// Returns the wrapper's ResultObj unchanged, whether or not it was committed here.
				return ret;
			}
		}

		/// <summary>
		/// 指定したWellとPositionに含まれるTracking情報を取得する
		/// </summary>
		/// <returns></returns>
		public List<ObjectTrackingData> SelectTrackingObjectMultiInWell( string objName, int measurementID, List<int> wellIDs ) {
			if( this.featureDataBase == null )
				return new List<ObjectTrackingData>();

			lock( this.lockObjeFDB ) {
				// After Dispose an empty tracking list is returned.
				return this.featureDataBase.SelectTrackingObjectMultiInWell( objName, measurementID, wellIDs );
			}
		}

		/// <summary>
		/// 指定したIDリストに含まれるTracking情報を取得する
		/// </summary>
		/// <returns></returns>
		public List<ObjectTrackingData> SelectTrackingObjectMultiInId( string objName, List<long> IDs ) {
			if( this.featureDataBase == null )
				return new List<ObjectTrackingData>();

			lock( this.lockObjeFDB ) {
				// The IDs go to the wrapper unchanged. After Dispose the result is an empty list.
				return this.featureDataBase.SelectTrackingObjectMultiInId( objName, IDs );
			}
		}

		/// <summary>
		/// 指定したWellとPositionに含まれるTracking情報を取得する
		/// </summary>
		/// <param name="column">column数</param>
		/// <param name="row">row数</param>
		/// <returns></returns>
		public List<ObjectTrackingData> SelectTrackingObjectInWell( string objName, int measurementID, int column, int row ) {
			if( this.featureDataBase == null )
				return new List<ObjectTrackingData>();

			lock( this.lockObjeFDB ) {
				// After Dispose an empty list is returned for the well.
				return this.featureDataBase.SelectTrackingObjectInWell( objName, measurementID, column, row );
			}
		}

		/// <summary>
		/// 指定したRootIDに含まれるTracking情報を取得する。
		/// データベースには移動ごとに細かい情報が登録されているが
		/// 戻り値には、trackingIDの最初のオブジェクト情報（一つ）だけ返す
		/// </summary>
		/// <param name="column"></param>
		/// <param name="row"></param>
		/// <returns></returns>
		public List<ObjectTrackingData> SelectTrackingObjectInRootID( string objName, int measurementID, int column, int row, int rootID ) {
			if( this.featureDataBase == null )
				return new List<ObjectTrackingData>();
			// The lock is taken directly after the disposed check, so the query cannot run while
			// Dispose is tearing down the wrapper.
			lock( this.lockObjeFDB ) {
				return this.featureDataBase.SelectTrackingObjectInRootID( objName, measurementID, column, row, rootID );
			}
		}
		/// <summary>
		/// 指定したTrackIDに含まれるTracking情報を取得する。
		/// trackIDが一致する最初のオブジェクト情報一つだけを返す
		/// </summary>
		/// <param name="measurementID"></param>
		/// <param name="column"></param>
		/// <param name="row"></param>
		/// <param name="trackID"></param>
		/// <returns></returns>
		public ObjectTrackingData SelectTrackingObjectInTrackID( string objName, int measurementID, int column, int row, long trackID ) {
			if( this.featureDataBase == null )
				return null;

			lock( this.lockObjeFDB ) {
				// Forwards to the wrapper's SelectTrackingObjectInID. Returns null when disposed,
				// and passes on a null from the wrapper.
				return this.featureDataBase.SelectTrackingObjectInID( objName, measurementID, column, row, trackID );
			}
		}

		/// <summary>
		/// 指定したTrackIDに含まれるTracking情報を取得する。
		/// trackIDが一致する最初のオブジェクト情報一つだけを返す
		/// </summary>
		/// <param name="trackID"></param>
		/// <returns></returns>
		public ObjectTrackingData SelectTrackingObjectInTrackID( string objName, long trackID ) {
			if( this.featureDataBase == null )
				return null;

			lock( this.lockObjeFDB ) {
				// This overload drops the well position and passes only the object name and
				// trackID to the wrapper.
				return this.featureDataBase.SelectTrackingObjectInID( objName, trackID );
			}
		}

		/// <summary>
		/// STAテーブルの情報を取得する
		/// </summary>
		/// <param name="measurementID">MeasurementIDの値。プロトコルが指定されていれば、Analysis工程で作成されたResult-1～4の2,3,4以外を指定する</param>
		/// <returns></returns>
		public List<TimeSTAData> SelectTimeSTAData( string targetNodeName, string gateName, int measurementID ) {
			if( this.featureDataBase == null )
				return new List<TimeSTAData>();

			lock( this.lockObjeFDB ) {
				// After Dispose an empty STA list is returned.
				return this.featureDataBase.SelectTimeSTAData( targetNodeName, gateName, measurementID );
			}
		}

		/// <summary>
		/// STAテーブルの情報を取得する
		/// </summary>
		/// <param name="measurementID">MeasurementIDの値。プロトコルが指定されていれば、Analysis工程で作成されたResult-1～4の2,3,4以外を指定する</param>
		/// <param name="column"></param>
		/// <param name="row"></param>
		/// <returns></returns>
		public List<TimeSTAData> SelectTimeSTAData( string targetNodeName, string gateName, int measurementID, int column, int row ) {
			if( this.featureDataBase == null )
				return new List<TimeSTAData>();

			lock( this.lockObjeFDB ) {
				// This overload narrows the query to one well position.
				return this.featureDataBase.SelectTimeSTAData( targetNodeName, gateName, measurementID, column, row );
			}
		}

		/// <summary>
		/// 指定したIDに紐づくSTAデータを求める
		/// </summary>
		/// <param name="measurementID"></param>
		/// <param name="IDs"></param>
		/// <returns></returns>
		public List<TimeSTAData> SelectTimeSTAData( string targetNodeName, string gateName, int measurementID, List<long> IDs ) {
			if( this.featureDataBase == null )
				return new List<TimeSTAData>();

			lock( this.lockObjeFDB ) {
				// This overload narrows the query to an ID list.
				return this.featureDataBase.SelectTimeSTAData( targetNodeName, gateName, measurementID, IDs );
			}
		}

		/// <summary>
		/// 指定した条件に合致するSTAデータを求める
		/// </summary>
		/// <param name="measurementID"></param>
		/// <param name="timepoint"></param>
		/// <returns></returns>
		public List<TimeSTAData> SelectTimeSTAData( string targetNodeName, string gateName, int measurementID, int timepoint ) {
			if( this.featureDataBase == null )
				return new List<TimeSTAData>();

			lock( this.lockObjeFDB ) {
				// This overload narrows the query to a time point.
				return this.featureDataBase.SelectTimeSTAData( targetNodeName, gateName, measurementID, timepoint );
			}
		}


		/// <summary>
		/// STAテーブルの情報を取得する
		/// </summary>
		/// <param name="measurementID">MeasurementIDの値。プロトコルが指定されていれば、Analysis工程で作成されたResult-1～4の2,3,4以外を指定する</param>
		/// <param name="column">column数</param>
		/// <param name="row">row数</param>
		/// <param name="timepoint">タイムポイント(秒)</param>
		/// <returns></returns>
		public List<TimeSTAData> SelectTimeSTAData( string targetNodeName, string gateName, int measurementID, int column, int row, int timepoint ) {
			if( this.featureDataBase == null )
				return new List<TimeSTAData>();

			lock( this.lockObjeFDB ) {
				// This overload narrows the query to one well position and one time point.
				return this.featureDataBase.SelectTimeSTAData( targetNodeName, gateName, measurementID, column, row, timepoint );
			}
		}

		/// <summary>
		/// FeatureDB2の特定テーブルから存在するTimeSTAデータのタイムポイント範囲を算出する
		/// </summary>
		/// <param name="targetNodeName"></param>
		/// <returns></returns>
		public List<int> GetTimePointRangeFromTimeSTADataTable( string targetNodeName ) {
			if( this.featureDataBase == null )
				return new List<int>();

			lock( this.lockObjeFDB ) {
				// Forwards to the wrapper's GetTimeRangeFromTimeSTADataTable. After Dispose an
				// empty list is returned instead of a range.
				return this.featureDataBase.GetTimeRangeFromTimeSTADataTable( targetNodeName );
			}
		}

		/// <summary>
		/// FeatureDB2の特定テーブルから存在するElapsedTime(ms)データの最小値/最大値を算出する
		/// </summary>
		/// <param name="targetNodeName"></param>
		/// <returns></returns>
		public List<long> GetDataTimeOffsetRangeFromTimeSTADataTable( string targetNodeName ) {
			if( this.featureDataBase == null )
				return new List<long>();

			lock( this.lockObjeFDB ) {
				// After Dispose this returns an empty list instead of the minimum and maximum
				// values.
				return this.featureDataBase.GetDataTimeOffsetRangeFromTimeSTADataTable( targetNodeName );
			}
		}

		/// <summary>
		/// 指定した条件に合致するSTAデータを計算・登録する
		/// </summary>
		/// <param name="measurementID"></param>
		/// <param name="column"></param>
		/// <param name="row"></param>
		/// <param name="timePoint"></param>
		public ResultObj CalcTimeSTAData( string targetNodeName, string gateName, int measurementID, int column, int row, int timePoint, DateTimeOffset dateTime, long elapsdTime ) {
			if( this.featureDataBase == null )
				return FeatureDataBase.NothingFeatureDB;

			lock( this.lockObjeFDB ) {
				// The calculation results are written inside the transaction, so when this call
				// owns it, a failed calculation leaves no partial rows behind.
				bool inTransaction = false;
				if( !this.featureDataBase.IsTransaction ) {
					this.featureDataBase.BeginTransaction();
					inTransaction = true;
				}

				// dateTime and elapsdTime are passed through unchanged with the well position and
				// time point.
				var ret = this.featureDataBase.CalcTimeSTAData( targetNodeName, gateName, measurementID, column, row, timePoint, dateTime, elapsdTime );
				if( inTransaction ) {
					if( ret.Result )
						this.featureDataBase.Commit();
					else
						this.featureDataBase.Rollback();
				}

				return ret;
			}
		}

		/// <summary>
		/// 指定した条件に合致するGroupTimeSTAデータの情報を取得する
		/// </summary>
		/// <param name="measurementID"></param>
		public List<GroupTimeSTAData> SelectGroupTimeSTAData( string targetNodeName, string gateName, int measurementID ) {
			if( this.featureDataBase == null )
				return new List<GroupTimeSTAData>();

			lock( this.lockObjeFDB ) {
				// After Dispose an empty group list is returned.
				return this.featureDataBase.SelectGroupTimeSTAData( targetNodeName, gateName, measurementID );
			}
		}

		/// <summary>
		/// 指定した条件に合致するGroupTimeSTAデータの情報を取得する
		/// </summary>
		/// <param name="measurementID"></param>
		/// <param name="wellSeries"></param>
		/// <param name="timepoint"></param>
		public List<GroupTimeSTAData> SelectGroupTimeSTAData( string targetNodeName, string gateName, int measurementID, int wellSeries, int timepoint ) {
			if( this.featureDataBase == null )
				return new List<GroupTimeSTAData>();

			lock( this.lockObjeFDB ) {
				// This overload narrows the group query to one well series and one time point.
				return this.featureDataBase.SelectGroupTimeSTAData( targetNodeName, gateName, measurementID, wellSeries, timepoint );
			}
		}

		/// <summary>
		/// 指定したIDリストのGroupTimeSTAデータを取得する
		/// </summary>
		/// <param name="measurementID"></param>
		/// <param name="IDs"></param>
		/// <returns></returns>
		public List<GroupTimeSTAData> SelectGroupTimeSTAData( string targetNodeName, string gateName, int measurementID, List<long> IDs ) {
			if( this.featureDataBase == null )
				return new List<GroupTimeSTAData>();

			lock( this.lockObjeFDB ) {
				// This overload narrows the group query to an ID list.
				return this.featureDataBase.SelectGroupTimeSTAData( targetNodeName, gateName, measurementID, IDs );
			}
		}

		/// <summary>
		/// 指定した条件に合致するGroupTimeSTAデータを計算・登録する
		/// </summary>
		/// <param name="measurementID"></param>
		/// <param name="timePoint"></param>
		public ResultObj CalcGroupTimeSTAData( string targetNodeName, string gateName, int measurementID, int wellGroupID, int timePoint ) {
			if( this.featureDataBase == null )
				return FeatureDataBase.NothingFeatureDB;

			lock( this.lockObjeFDB ) {
				// Owned-transaction pattern again: an outer transaction is joined and left for the
				// caller to end.
				bool inTransaction = false;
				if( !this.featureDataBase.IsTransaction ) {
					this.featureDataBase.BeginTransaction();
					inTransaction = true;
				}

				// The group calculation is keyed by wellGroupID and timePoint and runs inside that
				// transaction.
				var ret = this.featureDataBase.CalcGroupTimeSTAData( targetNodeName, gateName, measurementID, wellGroupID, timePoint );
				if( inTransaction ) {
					if( ret.Result )
						this.featureDataBase.Commit();
					else
						this.featureDataBase.Rollback();
				}

				return ret;
			}
		}

		/// <summary>
		/// データベースのWellGroupSTADataテーブルを全削除（解析済みデータクリア）する
		/// </summary>
		/// <returns></returns>
		public ResultObj DeleteGroupTimeSTAData( string targetNodeName, string gateName ) {
			// targetNodeName and gateName are captured and read when ExecuteMethod invokes the
			// lambda, which happens synchronously within this call.
			Func<ResultObj> act = () => {
				return this.featureDataBase.DeleteGroupTimeSTAData( targetNodeName, gateName );
			};

			return ExecuteMethod( act );
		}

		/// <summary>
		/// STAテーブルの情報を取得する
		/// </summary>
		/// <param name="measurementID">MeasurementIDの値。プロトコルが指定されていれば、Analysis工程で作成されたResult-1～4の2,3,4以外を指定する</param>
		/// <returns></returns>
		public List<STAData> SelectSTAData( string targetNodeName, int measurementID ) {
			if( this.featureDataBase == null )
				return new List<STAData>();

			lock( this.lockObjeFDB ) {
				// After Dispose an empty STA list is returned.
				return this.featureDataBase.SelectSTAData( targetNodeName, measurementID );
			}
		}

		/// <summary>
		/// STAテーブルの情報を取得する
		/// </summary>
		/// <param name="measurementID">MeasurementIDの値。プロトコルが指定されていれば、Analysis工程で作成されたResult-1～4の2,3,4以外を指定する</param>
		/// <param name="column">column数</param>
		/// <param name="row">row数</param>
		/// <returns></returns>
		public STAData? SelectSTAData( string targetNodeName, int measurementID, int column, int row ) {
			// The return type is a nullable STAData, and this method returns null when the
			// instance is disposed.
			if( this.featureDataBase == null )
				return null;

			lock( this.lockObjeFDB ) {
				return this.featureDataBase.SelectSTAData( targetNodeName, measurementID, column, row );
			}
		}

		/// <summary>
		/// 指定したIDに紐づくSTAデータを求める
		/// </summary>
		/// <param name="measurementID"></param>
		/// <param name="IDs"></param>
		/// <returns></returns>
		public List<STAData> SelectSTAData( string targetNodeName, int measurementID, List<long> IDs ) {
			if( this.featureDataBase == null )
				return new List<STAData>();

			lock( this.lockObjeFDB ) {
				// The IDs are forwarded unchanged. After Dispose the result is an empty list.
				return this.featureDataBase.SelectSTAData( targetNodeName, measurementID, IDs );
			}
		}

		/// <summary>
		/// 指定した条件に合致するSTAデータを計算・登録する
		/// </summary>
		/// <param name="measurementID"></param>
		/// <param name="column"></param>
		/// <param name="row"></param>
		public ResultObj CalcSTAData( string targetNodeName, int measurementID, int column, int row ) {
			if( this.featureDataBase == null )
				return FeatureDataBase.NothingFeatureDB;

			lock( this.lockObjeFDB ) {
				bool inTransaction = false;
				// Joins an outer transaction if one is open; otherwise it opens its own and
				// commits or rolls back on ret.Result.
				if( !this.featureDataBase.IsTransaction ) {
					this.featureDataBase.BeginTransaction();
					inTransaction = true;
				}

				// One well position per call, so a failure rolls back only that well's calculation
				// when this call owns the transaction.
				var ret = this.featureDataBase.CalcSTAData( targetNodeName, measurementID, column, row );
				if( inTransaction ) {
					if( ret.Result )
						this.featureDataBase.Commit();
					else
						this.featureDataBase.Rollback();
				}

				return ret;
			}
		}

		/// <summary>
		/// 指定した条件に合致するGroupSTAデータの情報を取得する
		/// </summary>
		/// <param name="measurementID"></param>
		public List<GroupSTAData> SelectGroupSTAData( string targetNodeName, int measurementID ) {
			if( this.featureDataBase == null )
				return new List<GroupSTAData>();

			lock( this.lockObjeFDB ) {
				// After Dispose an empty group list is returned.
				return this.featureDataBase.SelectGroupSTAData( targetNodeName, measurementID );
			}
		}

		/// <summary>
		/// 指定した条件に合致するGroupSTAデータの情報を取得する
		/// </summary>
		/// <param name="measurementID"></param>
		/// <param name="wellSeries"></param>
		public GroupSTAData? SelectGroupSTAData( string targetNodeName, int measurementID, int wellSeries ) {
			if( this.featureDataBase == null )
				return null;

			lock( this.lockObjeFDB ) {
				// Returns a nullable GroupSTAData, which is null when the instance is disposed.
				return this.featureDataBase.SelectGroupSTAData( targetNodeName, measurementID, wellSeries );
			}
		}

		/// <summary>
		/// 指定したIDリストのGroupSTAデータを取得する
		/// </summary>
		/// <param name="measurementID"></param>
		/// <param name="IDs"></param>
		/// <returns></returns>
		public List<GroupSTAData> SelectGroupSTAData( string targetNodeName, int measurementID, List<long> IDs ) {
			if( this.featureDataBase == null )
				return new List<GroupSTAData>();

			lock( this.lockObjeFDB ) {
				// The IDs go to the wrapper unchanged. After Dispose the result is an empty list.
				return this.featureDataBase.SelectGroupSTAData( targetNodeName, measurementID, IDs );
			}
		}

		/// <summary>
		/// 指定した条件に合致するGroupSTAデータを計算・登録する
		/// </summary>
		/// <param name="measurementID"></param>
		public ResultObj CalcGroupSTAData( string targetNodeName, int measurementID, int wellGroupID ) {
			if( this.featureDataBase == null )
				return FeatureDataBase.NothingFeatureDB;

			lock( this.lockObjeFDB ) {
				bool inTransaction = false;
				if( !this.featureDataBase.IsTransaction ) {
					this.featureDataBase.BeginTransaction();
					inTransaction = true;
				}

				// The group calculation is keyed by wellGroupID and committed or rolled back on
				// ret.Result only if this call owns the transaction.
				var ret = this.featureDataBase.CalcGroupSTAData( targetNodeName, measurementID, wellGroupID );
				if( inTransaction ) {
					if( ret.Result )
						this.featureDataBase.Commit();
					else
						this.featureDataBase.Rollback();
				}

				return ret;
			}
		}

		/// <summary>
		/// データベースのWellGroupSTADataテーブルを全削除（解析済みデータクリア）する
		/// </summary>
		/// <returns></returns>
		public ResultObj DeleteGroupSTAData( string targetNodeName ) {
			// Runs through ExecuteMethod, so an exception from the delete also rolls back a
			// transaction opened by this call.
			Func<ResultObj> act = () => {
				return this.featureDataBase.DeleteGroupSTAData( targetNodeName );
			};

			return ExecuteMethod( act );
		}

		/// <summary>
		/// 解析外部ツールから呼ばれることがあるので、分析実行画面で更新チェックなしで
		/// データベースの更新を実現できるようにテーブルの再作成のメソッドを用意
		/// </summary>
		public ResultObj ReCreateTablesWhenUpdatingReagentInfo() {
			if( this.featureDataBase == null )
				return FeatureDataBase.NothingFeatureDB;

			lock( this.lockObjeFDB ) {
				bool inTransaction = false;
				// The table rebuild joins an outer transaction if one is open, so it is committed
				// only with the caller's other work.
				if( !this.featureDataBase.IsTransaction ) {
					this.featureDataBase.BeginTransaction();
					inTransaction = true;
				}

				// The work forwarded here is the wrapper's ReCreateWellGroupSTADataTable, wrapped
				// in the usual owned transaction.
				var ret = this.featureDataBase.ReCreateWellGroupSTADataTable();
				if( inTransaction ) {
					if( ret.Result )
						this.featureDataBase.Commit();
					else
						this.featureDataBase.Rollback();
				}

				return ret;
			}
		}

		/// <summary>
		/// アナリシスプロトコル内でReagentのみの変更があった場合に、解析データの再計算が必要かチェックする
		/// </summary>
		/// <param name="oldProtocol">プロトコルの新旧チェック用。再計算が必要かの判定で使われて、デフォルトのように再計算が必要にならないままで呼ばれてきた場合は、再計算が必要にならない。</param>
		/// <param name="newProtocol"></param>
		/// <returns></returns>
		public ResultObj InitializeGateData(AnalysisProtocol oldProtocol, AnalysisProtocol newProtocol, out GateSettingList calcTimeAndGroupTimeSTAData ) {
			// The out parameter must be assigned on every path, so it is set to null before the
			// early return.
			if( this.featureDataBase == null ){
				calcTimeAndGroupTimeSTAData = null;
				return FeatureDataBase.NothingFeatureDB;
			}

			lock( this.lockObjeFDB ) {
				bool inTransaction = false;
				if( !this.featureDataBase.IsTransaction ) {
					this.featureDataBase.BeginTransaction();
					inTransaction = true;
				}

				// A local receives the wrapper's list so that the out parameter is assigned only
				// once, after the transaction has been settled.
				GateSettingList list = null;
				var ret = this.featureDataBase.InitializeGateData( oldProtocol, newProtocol, out list );
				if( inTransaction ) {
					if( ret.Result )
						this.featureDataBase.Commit();
					else
						this.featureDataBase.Rollback();
				}

				// The out list is assigned after the commit or rollback and whatever ret says, so
				// a failed call can still hand back the list the wrapper produced.
				calcTimeAndGroupTimeSTAData = list;
				return ret;
			}
		}

		/// <summary>
		/// データベース格納前にGate判定更新でデータが不整合になっていないかチェックする。外部解析ツールからその都度呼ばれる想定メソッド。
		/// </summary>
		/// <returns></returns>
		public ResultObj InitializeGateData(AnalysisProtocol oldProtocol, AnalysisProtocol newProtocol ) {
			// This overload goes through ExecuteMethod, so an exception from the wrapper rolls
			// back a transaction opened by this call before it propagates. The out overload above
			// has no try/catch.
			Func<ResultObj> act = () => {
				return this.featureDataBase.InitializeGateData( oldProtocol, newProtocol );
			};
			return ExecuteMethod( act );
		}

		/// <summary>
		/// オブジェクト情報/Feature情報の登録
		/// </summary>
		/// <param name="table"></param>
		/// <param name="staticValueDic"></param>
		/// <param name="values"></param>
		public ResultObj InsertData( string table, Dictionary<string, object> staticValueDic, Dictionary<string, Array> values ) {
			if( this.featureDataBase == null )
				return FeatureDataBase.NothingFeatureDB;

			lock( this.lockObjeFDB ) {
				bool inTransaction = false;
				if( !this.featureDataBase.IsTransaction ) {
					this.featureDataBase.BeginTransaction();
					inTransaction = true;
				}

				// staticValueDic and values are forwarded unchanged. The whole insert is committed
				// or rolled back as one unit when this call owns the transaction.
				var ret = this.featureDataBase.InsertData( table, staticValueDic, values );
				if( inTransaction ) {
					if( ret.Result )
						this.featureDataBase.Commit();
					else
						this.featureDataBase.Rollback();
				}

				return ret;
			}

		}

		/// <summary>
		/// FeatureDB内部で、NoLinkObject Tableに含まれる情報をLINK化する
		/// </summary>
		public ResultObj RemoveNoLinkObjectOfFeatureDB( int wellID, int field, int timepoint ) {
			if( this.featureDataBase == null )
				return FeatureDataBase.NothingFeatureDB;

			// Locks the same lockObjeFDB field as every other method here, just written without
			// the this qualifier.
			lock( lockObjeFDB ) {
				bool inTransaction = false;
				if( !this.featureDataBase.IsTransaction ) {
					this.featureDataBase.BeginTransaction();
					inTransaction = true;
				}

				// The wellID, field and timepoint triple is passed unchanged, and the result
				// decides commit or rollback when this call opened the transaction.
				var ret = this.featureDataBase.RemoveNoLinkObject( wellID, field, timepoint );
				if( inTransaction ) {
					if( ret.Result )
						this.featureDataBase.Commit();
					else
						this.featureDataBase.Rollback();
				}

				return ret;
			}
		}
		#endregion

		#region privateMethod

		/// <summary>
		/// 呼び出し元メソッドと共有でインスタンスを持つと他の関数で想定外の書き換えが起きかねないので、DBを操作するレベル3の関数を内部で一度だけ作成し、関数を渡して実行させるようにする
		/// </summary>
		/// <param name="func"></param>
		/// <returns></returns>
		private ResultObj ExecuteMethod( Func<ResultObj> func ) {
			// The disposed check happens before the lock and before the delegate runs, so a
			// delegate never sees a null wrapper from an earlier Dispose.
			if( this.featureDataBase == null )
				return FeatureDataBase.NothingFeatureDB;

			lock( this.lockObjeFDB ) {
				// The lock is reentrant for the same thread, but the delegates call the wrapper
				// directly, not other FeatureDB methods, so there is no nested locking here.
				bool inTransaction = false;
				if( !this.featureDataBase.IsTransaction ) {
					this.featureDataBase.BeginTransaction();
					inTransaction = true;
				}

				ResultObj ret;
				try {
					// The delegate runs while the lock is held and inside the transaction, whether
					// that transaction was opened here or by the caller.
					ret = func();
				}
				catch {
					// A transaction opened by this call is rolled back before the exception
					// leaves; one opened by the caller is left for the caller to end.
					if( inTransaction )
						this.featureDataBase.Rollback();
					// A bare throw rethrows the original exception with its stack trace intact.
					throw;
				}
				// The outcome depends only on ret.Result. If the delegate throws, a transaction
				// begun by this call is rolled back and the exception is rethrown.
				if( inTransaction ) {
					if( ret.Result )
						this.featureDataBase.Commit();
					else
						this.featureDataBase.Rollback();
				}

				return ret;
			}
		}
		#endregion


		#region IDisposable
		/// <summary>
		/// Disposeメソッドを実装する。
		/// </summary>
		public void Dispose() {
			//すでに破棄されていないか
			if( this.featureDataBase != null ) {
				// Taking the lock makes Dispose wait until any call in progress on another thread
				// has released it before the wrapper is torn down.
				lock( this.lockObjeFDB ) {
					//オブジェクトが破棄されていないか。
					//非同期処理中にDisposeされた場合に備える。
					this.featureDataBase.Dispose();
					// Setting the field to null makes a second Dispose a no-op, and the methods
					// with a null check then return their empty or sentinel results.
					this.featureDataBase = null;
				}
			}
		}
		#endregion
	}
}
