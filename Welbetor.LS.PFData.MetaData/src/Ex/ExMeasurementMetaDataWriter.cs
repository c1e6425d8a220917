/*
 * Creates a new extension SQLite database file and writes its tables: DB info, measurement blocks,
 * tile images, sizes, locations, parameters and image registrations. Create refuses an existing
 * path, creates the database and its seven tables, and removes the file again if table creation
 * fails. Each setter runs under one lock and reports success or the caught exception through a
 * ResultObj rather than throwing. List setters insert inside a transaction, which they commit or
 * roll back only when they opened it themselves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Welbetor.LS.Utility.SQLite;
using static Welbetor.LS.Utility.SQLite.BasicSQLite;

namespace Welbetor.LS.PFData.MetaData.Ex
{
  public class ExMeasurementMetaDataWriter : IDisposable
  {
    #region field
    private DatabaseAccessor accessor = new DatabaseAccessor();
    private Object lockObjeDB = new Object();
    #endregion

    #region property
    public string Path { get { return accessor == null ? null : accessor.DatabasePath; } }
    #endregion

    #region ctor
    /// <summary>
    /// 測定メタデータを作成します。
    /// </summary>
    /// <param name="path">測定メタデータのパス</param>
    /// <returns>成功したらインスタンス、失敗したら例外</returns>
    public static ExMeasurementMetaDataWriter Create( string path )
    {
      // An existing file is never overwritten.
      if ( File.Exists( path ) )
        throw new Exception( "File already exists." );

      var writer = new ExMeasurementMetaDataWriter();
      if ( !writer.accessor.CreateDB( path ) )
        throw new Exception( "Create database error." );

      // Initialize reports failure through ResultObj. The accessor is disposed before the file is
      // removed, and the message tells whether the removal worked.
      if ( !writer.Initialize().Result )
      {
        writer.Dispose();
        if ( MeasurementMetaDataWriter.RemoveFile( path ) )
          throw new Exception( "Initialize database error." );
        else
          throw new Exception( "Initialize database error and failed delete file." );
      }


      return writer;
    }
    #endregion

    #region public method
    #region set
    /// <summary>
    /// 測定メタデータの情報をセットします。
    /// </summary>
    /// <param name="info">測定メタデータ情報オブジェクト</param>
    /// <returns>処理結果</returns>
    public ResultObj SetExDBInfo( ExDBInfo info )
    {
      // A null accessor yields NothingDatabase rather than an exception.
      if ( accessor == null )
        return ResultObj.NothingDatabase;

      var ret = new ResultObj( true, DateTimeOffset.Now );
      lock ( lockObjeDB )
      {
        try
        {
          // Deleting all rows first leaves only the row inserted here; the two statements run
          // without a transaction.
          accessor.DeleteAllData( "ExDBInfo" );
          accessor.Insert( "ExDBInfo", null, info.GetDBInsertValue() );
        }
        catch ( System.Exception e )
        {
          ret.Result = false;
          ret.Exception = e;
        }
        ret.ReturnTime = DateTime.Now;
      }
      return ret;
    }

    /// <summary>
    /// 測定上のWellで使用するイメージを登録します。
    /// </summary>
    /// <param name="info">測定上のWell情報</param>
    /// <returns>処理結果</returns>
    public ResultObj SetExMeasurementBlockList( IEnumerable<ExMeasurementBlock> info )
    {
      return SetTableData( info, "ExMeasurementBlock", i => i.GetColumnValue() );
    }

    /// <summary>
    /// タイルで使用するパラメータを登録します。
    /// </summary>
    /// <param name="parameter">タイルで使用するパラメータ</param>
    /// <returns>処理結果</returns>
    public ResultObj SetTileParameter( TileParameter parameter )
    {
      if ( accessor == null )
        return ResultObj.NothingDatabase;

      var ret = new ResultObj( true, DateTimeOffset.Now );
      lock ( lockObjeDB )
      {
        try
        {
          // Replaces only the row with the same ParameterID, so parameters with other IDs stay.
          accessor.DeleteData( "TileParameter", TileParameter.CParameterID.ToColumnValue( parameter.ParameterID ) );
          accessor.Insert( "TileParameter", null, parameter.GetDBInsertValue() );
        }
        catch ( System.Exception e )
        {
          ret.Result = false;
          ret.Exception = e;
        }
        ret.ReturnTime = DateTime.Now;
      }
      return ret;
    }

    /// <summary>
    /// タイルで使用するイメージを登録します。
    /// </summary>
    /// <param name="info">タイルで使用するイメージ情報</param>
    /// <returns>処理結果</returns>
    public ResultObj SetTileImageList( IEnumerable<TileImageInfo> info )
    {
      return SetTableData( info, "TileImage", i => i.GetColumnValue() );
    }

    /// <summary>
    /// タイルで使用するイメージのイメージサイズを登録します。
    /// </summary>
    /// <param name="info">イメージサイズ情報</param>
    /// <returns>処理結果</returns>
    public ResultObj SetTileImageSizeList( IEnumerable<TileImageSize> info )
    {
      return SetTableData( info, "TileImageSize", i => i.GetColumnValue() );
    }

    /// <summary>
    /// タイルの座標情報を登録します。
    /// </summary>
    /// <param name="info">タイル座標情報</param>
    /// <returns>処理結果</returns>
    public ResultObj SetTileLocationList( IEnumerable<TileLocation> info )
    {
      return SetTableData( info, "TileLocation", i => i.GetColumnValue() );
    }

    /// <summary>
    /// 画像の位置情報を登録します。
    /// </summary>
    /// <param name="info">画像の位置情報</param>
    /// <returns>処理結果</returns>
    public ResultObj SetImageRegistration( IEnumerable<ImageRegistration> info )
    {
      return SetTableData( info, "ImageRegistration", i => i.GetColumnValue() );
    }
    #endregion

    /// <summary>
    /// Because &amp;&amp; short-circuits, each CreateTable runs only while all earlier ones
    /// succeeded; the first failure leaves Result false and skips the remaining tables.
    /// </summary>
    private ResultObj Initialize()
    {
      var ret = new ResultObj( true, DateTimeOffset.Now );
      ret.Result = ret.Result && accessor.CreateTable( ExDBInfo.GetTableStructure() );
      ret.Result = ret.Result && accessor.CreateTable( ExMeasurementBlock.GetTableStructure() );
      ret.Result = ret.Result && accessor.CreateTable( TileImageInfo.GetTableStructure() );
      ret.Result = ret.Result && accessor.CreateTable( TileImageSize.GetTableStructure() );
      ret.Result = ret.Result && accessor.CreateTable( TileLocation.GetTableStructure() );
      ret.Result = ret.Result && accessor.CreateTable( TileParameter.GetTableStructure() );
      ret.Result = ret.Result && accessor.CreateTable( ImageRegistration.GetTableStructure() );

      return ret;
    }

    /// <summary>
    /// Inserts the items in order; an exception stops at the failing item and is stored in the
    /// result.
    /// </summary>
    private ResultObj SetTableData<T>( IEnumerable<T> info, string tableName, Func<T, List<IColumnValue>> getColumn )
    {
      if ( accessor == null )
        return ResultObj.NothingDatabase;

      var ret = new ResultObj( true, DateTimeOffset.Now );
      lock ( lockObjeDB )
      {
        // Opens a transaction only if none is active, so an outer transaction of the caller is
        // left for the caller to finish.
        var doTransaction = BeginTransaction();

        try
        {
          foreach ( var i in info )
            accessor.Insert( tableName, getColumn( i ) );
        }
        catch ( System.Exception e )
        {
          ret.Result = false;
          ret.Exception = e;
        }
        ret.ReturnTime = DateTimeOffset.Now;

        // When this call opened the transaction, a failure rolls back every insert made by this
        // call; for example, failing at item 3 of 5 leaves none of the five.
        EndTransaction( doTransaction, ret );

        return ret;
      }
    }

    private bool BeginTransaction()
    {
      var doTransaction = false;
      if ( !accessor.IsTransaction )
      {
        accessor.BeginTransaction();
        doTransaction = true;
      }
      return doTransaction;
    }

    private void EndTransaction( bool doTransaction, ResultObj result )
    {
      if ( doTransaction )
      {
        if ( result.Result )
          accessor.Commit();
        else
          accessor.Rollback();
      }
    }
    #endregion

    #region IDisposable
    /// <summary>
    /// Releases the database accessor.
    /// </summary>
    public void Dispose()
    {
      accessor.Dispose();
      System.GC.SuppressFinalize( this );
    }
    #endregion
  }
}
