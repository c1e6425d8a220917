/*
 * Reads an extension SQLite database that sits beside a measurement metadata object and holds tile
 * images, their sizes and locations, tile parameters and image registrations. Open checks the file
 * and the connection, then links the instance to a MeasurementMetaData. The DB info and block list
 * load on first property access and are cached. Each query goes through one DatabaseAccessor under
 * one lock, turns the returned DataTable into objects, disposes the table and throws when the
 * select fails or yields null. Tile image lookups chain several of these queries: tile rows, then
 * their sizes, then optionally tile locations and the base metadata's images to give each tile a Z
 * value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Welbetor.LS.Utility.SQLite;
using static Welbetor.LS.Utility.SQLite.BasicSQLite;


namespace Welbetor.LS.PFData.MetaData.Ex
{
  /// <summary>
  /// Owns its DatabaseAccessor; Dispose releases it and unlinks the cached blocks from their parent
  /// and base blocks.
  /// </summary>
  public class ExMeasurementMetaData : IDisposable
  {
    #region field
    /// <summary>
    /// Base metadata used to resolve each block's BaseBlock and, when Z values are requested, to
    /// supply the image files; when it is null, blocks keep no BaseBlock.
    /// </summary>
    protected MeasurementMetaData targetMetaData;

    private ExDBInfo dbInfo;
    private List<ExMeasurementBlock> measurementBlockList;

    private DatabaseAccessor accessor = new DatabaseAccessor();
    /// <summary>
    /// Guards every use of accessor; GetTileImageInfoList re-enters it on the same thread when it
    /// calls the size and location queries, which Monitor allows.
    /// </summary>
    private Object lockObjeDB = new Object();
    #endregion

    #region ctor
    /// <summary>
    /// 新規インスタンスを指定したパスのデータを開いて取得します。
    /// </summary>
    /// <param name="path">測定メタデータのパス</param>
    /// <returns>成功したらインスタンス、失敗したら例外</returns>
    public static ExMeasurementMetaData Open( string path, MeasurementMetaData metaData )
    {
      // Checked before connecting so a missing path fails with its own message rather than as a
      // connection error.
      if ( !File.Exists( path ) )
        throw new Exception( "File not found." );

      var ex = new ExMeasurementMetaData();
      if ( !ex.accessor.CheckConnect( path ) )
        throw new Exception( "Open database error." );

      ex.targetMetaData = metaData;
      return ex;
    }
    #endregion

    #region property
    public string Path { get { return accessor == null ? null : accessor.DatabasePath; } }
    public MeasurementMetaData TargetMetaData { get { return targetMetaData; } }

    /// <summary>
    /// Read from the ExDBInfo table once, on first access, and cached for later reads.
    /// </summary>
    public ExDBInfo DBInfo { get { if ( dbInfo == null ) dbInfo = GetExDBInfo(); return dbInfo; } }
    public List<ExMeasurementBlock> MeasurementBlockList
    {
      get
      {
        // First access loads the rows, sets each block's ParentEx to this instance and, when base
        // metadata exists, links it to the base block with the same ID; SingleOrDefault leaves
        // BaseBlock null when none matches and throws if more than one does.
        if ( measurementBlockList == null )
        {
        measurementBlockList = GetMeasurementBlockList();
          foreach ( var item in measurementBlockList )
          {
            item.ParentEx = this;
            if ( targetMetaData != null )
              item.BaseBlock = targetMetaData.MeasurementBlockList.SingleOrDefault( baseItem => baseItem.ID == item.BlockID );
          }
        }
        return measurementBlockList;
      }
    }
    #endregion

    #region public method
    /// <summary>
    /// Reads every row of TileImageSize, unlike the private overload that filters by ID; a failed
    /// select or a null result throws instead of returning null.
    /// </summary>
    public Dictionary<int, TileImageSize> GetTileImageSizeDic()
    {
      Dictionary<int, TileImageSize> TileImageSizeDic = null;
      lock ( lockObjeDB )
      {
        DataTable table;
        bool b = accessor.Select( "TileImageSize", out table, TileImageSize.GetTableStructure().ColumnDic.Keys.ToList() );
        if ( b )
        {
          TileImageSizeDic = TileImageSize.GetInstanceDic( table );
          table.Dispose();
        }
        if ( !b || TileImageSizeDic == null )
          throw new Exception( "TileImageSize table select error." );
      }
      return TileImageSizeDic;
    }

    /// <summary>
    /// Returns all TileParameter rows with the structure's columns and throws on a failed select or
    /// a null result.
    /// </summary>
    public List<TileParameter> GetTileParameterList()
    {
      List<TileParameter> tileParameterList = null;
      lock ( lockObjeDB )
      {
        DataTable table;
        bool b = accessor.Select( "TileParameter", out table, TileParameter.GetTableStructure().ColumnDic.Keys.ToList() );
        if ( b )
        {
          tileParameterList = TileParameter.GetInstance( table );
          table.Dispose();
        }
        if ( !b || tileParameterList == null )
          throw new Exception( "TileParameter table select error." );
      }
      return tileParameterList;
    }
    #endregion

    #region private method

    private ExDBInfo GetExDBInfo()
    {
      ExDBInfo info = null;
      lock ( lockObjeDB )
      {
        DataTable table;
        bool b = accessor.Select( "ExDBInfo", out table );
        if ( b )
        {
          info = ExDBInfo.GetInstance( table );
          table.Dispose();
        }
        if ( !b || info == null )
          throw new Exception( "ExDBInfo table select error." );
      }
      return info;
    }

    /// <summary>
    /// Backs MeasurementBlockList; ordering by the CID column gives the list the order of that
    /// column.
    /// </summary>
    private List<ExMeasurementBlock> GetMeasurementBlockList()
    {
      List<ExMeasurementBlock> list = null;
      lock ( lockObjeDB )
      {
        DataTable table;
        var orderList = new List<string>() { 
          ExMeasurementBlock.CID.Name,
        };
        bool b = accessor.Select( "ExMeasurementBlock", out table, "*", null, orderList );
        if ( b )
        {
          list = ExMeasurementBlock.GetInstance( table );
          table.Dispose();
        }
        if ( !b || list == null )
          throw new Exception( "ExMeasurementBlock table select error." );
      }
      return list;
    }

    /// <summary>
    /// Selects tiles that match parameter, block and well, narrowed by area, time and channel when
    /// given. z is not a filter here; when present it only fills each tile's Z. For example, with z
    /// = 3 tiles of every Z are returned, and each gets the mean Z of its images whose location
    /// lies in the window around 3.
    /// </summary>
    internal List<TileImageInfo> GetTileImageInfoList( Int32 paramKey, Int32 blockID, Int32 wellID, Int32? area, Int32? time, Int32? z, Int32? ch )
    {
      List<TileImageInfo> tileImagelist = null;
      lock ( lockObjeDB )
      {
        var confitions = GetTileImageCondition( paramKey, blockID, wellID, area, time, ch );
        DataTable table;
        bool b = accessor.Select( "TileImage", out table, TileImageInfo.GetTableStructure().ColumnDic.Keys.ToList(), accessor.CreateSelectWhere( confitions, ColumnConnectionEnum.AND ) );
        if ( b )
        {
          tileImagelist = TileImageInfo.GetInstance( table );
          table.Dispose();
          // Sizes and Z are resolved only when rows exist, which also avoids an IN query with an
          // empty ID list.
          if ( tileImagelist.Count > 0 )
          {
          // Sizes are fetched once for the distinct SizeIDs. For example, 40 tiles sharing 2 sizes
          // make one query for 2 rows, and each tile then looks its size up in the dictionary.
          var sizeIndices = tileImagelist.Select( item => item.SizeID ).Distinct().ToList();
            Dictionary<int, TileImageSize> sizeDic = GetTileImageSizeDic( sizeIndices );
            // Without z a no-op setter is used, so the loop below is the same in both cases.
            Action<TileImageInfo> zSetter = z.HasValue ? CreateZSetter( tileImagelist, z.Value ) : i => { };

            foreach ( var info in tileImagelist )
            {
              // A SizeID with no row in TileImageSize makes this indexer throw
              // KeyNotFoundException.
              info.Size = sizeDic[info.SizeID];
              zSetter( info );
            }
          }
        }
        if ( !b || tileImagelist == null )
          throw new Exception( "TileImageInfo table select error." );
      }
      return tileImagelist;
    }

    /// <summary>
    /// A projection other than "NotSpecified" filters by projection type and ignores z;
    /// "NotSpecified" together with a z applies the Z window instead.
    /// </summary>
    internal List<TileLocation> GetTileLocationList( List<Int64> tileIDList, Int32? z, string projection )
    {
      List<TileLocation> info = null;
      lock ( lockObjeDB )
      {
        var confitions = GetTileLocationCondition( tileIDList, z, projection );
        DataTable table;
        bool b = accessor.Select( "TileLocation", out table, TileLocation.GetTableStructure().ColumnDic.Keys.ToList(), accessor.CreateSelectWhere( confitions, ColumnConnectionEnum.AND ) );
        if ( b )
        {
          info = TileLocation.GetInstanceDic( table );
          table.Dispose();
        }
        if ( !b || info == null )
          throw new Exception( "TileLocation table select error." );
      }
      return info;
    }

    internal List<ImageRegistration> GetImageRegistrationList( List<Int32> imgIDList, Boolean isTile )
    {
      return GetImageRegistrationGeneric( imgIDList, isTile, table => ImageRegistration.GetInstance( table ) );
    }

    internal Dictionary<int, ImageRegistration> GetImageRegistrationDic( List<Int32> imgIDList, Boolean isTile )
    {
      return GetImageRegistrationGeneric( imgIDList, isTile, table => ImageRegistration.GetInstanceDic( table ) );
    }

    /// <summary>
    /// Shared body of the two registration queries: getAction decides whether the rows become a
    /// list or a dictionary, and the class constraint lets a null result be detected.
    /// </summary>
    private Type GetImageRegistrationGeneric<Type>( List<Int32> imgIDList, Boolean isTile, Func<DataTable, Type> getAction ) where Type : class
    {
      Type info = default( Type );
      lock ( lockObjeDB )
      {
        var confitions = GetImageRegistrationCondition( imgIDList, isTile );
        DataTable table;
        bool b = accessor.Select( "ImageRegistration", out table, ImageRegistration.GetTableStructure().ColumnDic.Keys.ToList(), accessor.CreateSelectWhere( confitions, ColumnConnectionEnum.AND ) );
        if ( b )
        {
          info = getAction( table );
          table.Dispose();
        }
        if ( !b || info == null )
          throw new Exception( "ImageRegistration table select error." );
      }
      return info;
    }

    /// <summary>
    /// Well, block and parameter are always required; each nullable argument adds an equality
    /// condition only when it has a value, and the caller joins them all with AND.
    /// </summary>
    private List<IColumnValue> GetTileImageCondition( Int32 paramID, Int32 blockID, Int32 wellID, Int32? area, Int32? time, Int32? ch )
    {
      var list = new List<IColumnValue>();
      list.Add( TileImageInfo.CWellID.ToColumnValue( wellID ) );
      list.Add( TileImageInfo.CBlockID.ToColumnValue( blockID ) );
      list.Add( TileImageInfo.CParameterID.ToColumnValue( paramID ) );

      if ( area.HasValue )
        list.Add( TileImageInfo.CAreaIndex.ToColumnValue( area.Value ) );
      if ( time.HasValue )
        list.Add( TileImageInfo.CTimePoint.ToColumnValue( time.Value ) );
      if ( ch.HasValue )
        list.Add( TileImageInfo.CCh.ToColumnValue( ch.Value ) );

      return list;
    }

    private List<IColumnValue> GetTileLocationCondition( List<Int64> tileIDList, Int32? z, string projection )
    {
      var list = new List<IColumnValue>();
      list.Add( new SelectColumnValue( TileLocation.CTileImageID.Name, tileIDList, typeof( List<Int64> ), SelectColumnValue.ConditionEnum.IN ) );
      if ( projection != "NotSpecified" )
        list.Add( TileLocation.CProjectionType.ToColumnValue( projection ) );
      else if ( z.HasValue )
      {
        // This keeps locations whose ZLoc + ZOffset lies strictly between z-1 and z+1. For z = 5
        // that is the open range (4, 6), so 4 and 6 themselves are excluded: the expression is
        // over the lower bound and less than the upper one.
        const int DeltaZ = 1;
        // Sums the two columns inside the query; IsExpression marks z_right as an expression
        // rather than a single column name.
        string z_right = "[" + TileLocation.CZLoc.Name + "] + [" + TileLocation.CZOffset.Name + "]";
        list.Add( new SelectColumnValue( z_right, z.Value - DeltaZ, typeof( double ), SelectColumnValue.ConditionEnum.Over ) { IsExpression = true } );
        list.Add( new SelectColumnValue( z_right, z.Value + DeltaZ, typeof( double ), SelectColumnValue.ConditionEnum.Less ) { IsExpression = true } );
      }
      return list;
    }

    /// <summary>
    /// Matches the listed image IDs and the isTile flag together.
    /// </summary>
    private List<IColumnValue> GetImageRegistrationCondition( List<Int32> imgIDList, bool isTile )
    {
      return new List<IColumnValue>(){
        new SelectColumnValue( ImageRegistration.CImageID.Name, imgIDList, imgIDList.GetType(), SelectColumnValue.ConditionEnum.IN ),
        ImageRegistration.CIsTile.ToColumnValue( isTile ),
      };
    }

    /// <summary>
    /// Used by GetTileImageInfoList to fetch only the sizes whose ID is in indices.
    /// </summary>
    private Dictionary<int, TileImageSize> GetTileImageSizeDic( List<Int32> indices )
    {
      Dictionary<int, TileImageSize> info = null;
      lock ( lockObjeDB )
      {
        var conditions = new List<IColumnValue>()
        {
          new SelectColumnValue(TileImageSize.CID.Name, indices, indices.GetType(), SelectColumnValue.ConditionEnum.IN ),
        };
        DataTable table;
        bool b = accessor.Select( "TileImageSize", out table, TileImageSize.GetTableStructure().ColumnDic.Keys.ToList(), accessor.CreateSelectWhere( conditions, ColumnConnectionEnum.AND ) );
        if ( b )
        {
          info = TileImageSize.GetInstanceDic( table );
          table.Dispose();
        }
        if ( !b || info == null )
          throw new Exception( "TileImageSize table select error." );
      }
      return info;
    }

    /// <summary>
    /// Computes Z for all tiles up front and returns a setter that only reads the dictionary, so
    /// the per-tile loop runs no queries.
    /// </summary>
    private Action<TileImageInfo> CreateZSetter( List<TileImageInfo> tileInfo, Int32 z )
    {
      Dictionary<Int32, Double> imageZDic = GetTileImageZDic( tileInfo, z );
      return i =>
      {
        i.Z = imageZDic[i.ID];
      };
    }

    /// <summary>
    /// Averages the Z of the base images linked to each tile through its locations in the z window;
    /// a tile with no location there gets 0. For example, a tile with two locations whose images
    /// have Z 2.0 and 4.0 gets 3.0. The ImageInfo objects come from the metadata passed to Open.
    /// </summary>
    private Dictionary<Int32, Double> GetTileImageZDic( List<TileImageInfo> tileInfo, Int32 z )
    {
    var tileIDList = tileInfo.Select<TileImageInfo, Int64>( i => i.ID ).Distinct().ToList();
    var tileLocationList = GetTileLocationList( tileIDList, z, "NotSpecified" );
    var imageIDList = tileLocationList.Select( item => item.ImageKey ).Distinct().ToList();
      Dictionary<int, ImageInfo> infoDic = TargetMetaData.GetImageFileListInSubItem( imageIDList ).ToDictionary( i => i.ID );
      var tileLocationLookup = tileLocationList.ToLookup( i => i.TileImageID );
      var tileImageZDic = new Dictionary<int, double>( tileInfo.Count );

      foreach ( var i in tileInfo )
      {
        var index = i.ID;
        tileImageZDic[index] = tileLocationLookup[index].Count() > 0 ? tileLocationLookup[index].Average( i_ => infoDic[i_.ImageKey].Z ) : 0;
      }

      // The ImageInfo objects are needed only for their Z, so they are disposed once the averages
      // are taken.
      foreach ( var info in infoDic.Values )
        info.Dispose();

      return tileImageZDic;
    }
    #endregion

    #region IDisposable
    /// <summary>
    /// Closes the database, then clears Parent and BaseBlock on the cached blocks; accessor is set
    /// to null so Path returns null afterwards.
    /// </summary>
    public void Dispose()
    {
      if ( accessor != null )
        accessor.Dispose();
      if ( measurementBlockList != null )
        foreach ( var item in measurementBlockList )
        {
          item.Parent = null;
          item.BaseBlock = null;
        }
      accessor = null;
      System.GC.SuppressFinalize( this );
    }
    #endregion
  }
}
