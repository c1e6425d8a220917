/*
 * Holds one row of an object data table as a dictionary from column name to value, with typed
 * properties over the nine fixed columns and feature values kept under their generated names.
 * Three static helpers describe the same table, and each lists the nine fixed columns followed by
 * the features: GetTableStructure builds the schema with its indexes, GetTableInfo builds the
 * table record, and GetColumnsInfo builds the per-column records. The GetInstance overloads go the
 * other way. They turn DataTable rows or DbDataReader records into ObjectData values, converting
 * each cell to the type in its ColumnInfo so the typed getters can unbox it. Equality and hashing
 * look only at ID, WellID, ObjectNumber and TrackNumber.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using Welbetor.LS.ICM.Analysis.DBManager.Basic;


namespace Welbetor.LS.ICM.Analysis.DBManager
{
    #region ObjectData structure
    /// <summary>
    /// Object data structure.
    /// </summary>
    public struct ObjectData : IEquatable<ObjectData>
    {
        /// <summary>
        /// Null object data.
        /// </summary>
        public static readonly ObjectData NullObjectData = new ObjectData()
            {
                DataDic = new Dictionary<string, object>()
            };


        /// <summary>
        /// Data Dictionary.
        /// </summary>
        private Dictionary<string, object> dataDic;

        /// <summary>
        /// Data dictionary.
        /// </summary>
        public Dictionary<string, object> DataDic
        {
            // The dictionary is a reference, so copies of this struct share it, and a setter
            // called on a copy changes the original's data too. A default ObjectData has a null
            // dictionary, and the typed getters and setters below then throw
            // NullReferenceException. Instances are therefore built with a dictionary first, as
            // NullObjectData and GetInstance do.
            get { return this.dataDic; }
            // Replacing the dictionary affects only this copy of the struct; other copies keep
            // pointing at the old one.
            set { this.dataDic = value; }
        }


        /// <summary>
        /// The object's ID.
        /// </summary>
        public long ID
        {
            // A missing key reads as 0, so a row loaded without the ID column still yields a
            // value. A present key is unboxed straight to long, which works only if the stored
            // object is a boxed long. A boxed int here would throw InvalidCastException, which is
            // why GetInstance converts each cell to its column type before storing it.
            get 
            {
                if (!this.dataDic.ContainsKey(CID.Name))
                    return 0;
                return (long)this.dataDic[CID.Name];
            }
            // The indexer adds the key when it is missing and overwrites it otherwise; the value
            // is stored as a boxed long, matching what the getter unboxes.
            set
            {
                //This function is only for DB manager. We do not consider checking datatype.
                this.dataDic[CID.Name] = value;
            }
        }

        /// <summary>
        /// Well's ID.
        /// </summary>
        public int WellID
        {
            // Unboxes to int, matching the int type of CWellID; a missing key and a stored 0 both
            // give 0 and cannot be told apart here.
            get
            {
                if (!this.dataDic.ContainsKey(CWellID.Name))
                    return 0;
                return (int)this.dataDic[CWellID.Name];
            }
            set
            {
                //This function is only for DB manager. We do not consider checking datatype.
                this.dataDic[CWellID.Name] = value;
            }
        }

        /// <summary>
        /// Track number.
        /// </summary>
        public long TrackNumber
        {
            get
            {
                // Same pattern as ID: an absent key means 0, and a present value must be a boxed
                // long.
                if (!this.dataDic.ContainsKey(CTrackNumber.Name))
                    return 0;
                return (long)this.dataDic[CTrackNumber.Name];
            }
            set
            {
                //This function is only for DB manager. We do not consider checking datatype.
                this.dataDic[CTrackNumber.Name] = value;
            }
        }

        /// <summary>
        /// Object number.
        /// </summary>
        public long ObjectNumber
        {
            get
            {
                // Like TrackNumber, this must hold a boxed long, because CObjectNumber is declared
                // with type long.
                if (!this.dataDic.ContainsKey(CObjectNumber.Name))
                    return 0;
                return (long)this.dataDic[CObjectNumber.Name];
            }
            set
            {
                //This function is only for DB manager. We do not consider checking datatype.
                this.dataDic[CObjectNumber.Name] = value;
            }
        }

        /// <summary>
        /// Area index.
        /// </summary>
        public int AreaIndex
        {
            get
            {
                // Holds a boxed int, since CAreaIndex is declared with type int.
                if (!this.dataDic.ContainsKey(CAreaIndex.Name))
                    return 0;
                return (int)this.dataDic[CAreaIndex.Name];
            }
            set
            {
                //This function is only for DB manager. We do not consider checking datatype.
                this.dataDic[CAreaIndex.Name] = value;
            }
        }

        /// <summary>
        /// Field index.
        /// </summary>
        public int FieldIndex
        {
            get
            {
                // Unlike the other numeric getters, this one also maps a stored null to 0.
                // GetInstance stores null for DBNull cells, and GetTableStructure creates the
                // FieldIndex column with IsNullValue set. A row without a field index therefore
                // reads as 0 here.
                if (!this.dataDic.ContainsKey(CFieldIndex.Name))
                    return 0;
                if (this.dataDic[CFieldIndex.Name] == null)
                    return 0;
                return (int)this.dataDic[CFieldIndex.Name];
            }
            set
            {
                //This function is only for DB manager. We do not consider checking datatype.
                this.dataDic[CFieldIndex.Name] = value;
            }
        }

        /// <summary>
        /// Z index.
        /// </summary>
        public int ZIndex
        {
            get
            {
                if (!this.dataDic.ContainsKey(CZIndex.Name))
                    return 0;
                return (int)this.dataDic[CZIndex.Name];
            }
            set
            {
                //This function is only for DB manager. We do not consider checking datatype.
                this.dataDic[CZIndex.Name] = value;
            }
        }

        /// <summary>
        /// Time point.
        /// </summary>
        public int TimePoint
        {
            get
            {
                // Holds a boxed int, matching CTimePoint, which also appears in three of the four
                // search indexes.
                if (!this.dataDic.ContainsKey(CTimePoint.Name))
                    return 0;
                return (int)this.dataDic[CTimePoint.Name];
            }
            set
            {
                //This function is only for DB manager. We do not consider checking datatype.
                this.dataDic[CTimePoint.Name] = value;
            }
        }

        /// <summary>
        /// Description.
        /// </summary>
        public string Description
        {
            get
            {
                // Returns null rather than 0 when the key is absent; a stored null also passes
                // through the string cast as null.
                if (!this.dataDic.ContainsKey(CDescription.Name))
                    return null;
                return (string)this.dataDic[CDescription.Name];
            }
            set
            {
                //This function is only for DB manager. We do not consider checking datatype.
                this.dataDic[CDescription.Name] = value;
            }
        }


        /// <summary>
        /// Suffix of table name.
        /// </summary>
        public const string Suffix_Table_Name = "ObjectData";
        /// <summary>
        /// Version of table.
        /// </summary>
        internal const string Table_Version = "1.0";


        /// <summary>
        /// Column of ID.
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(long));
        /// <summary>
        /// Column of WellID.
        /// </summary>
        internal static readonly ColumnDefine CWellID = new ColumnDefine("WellID", typeof(int));
        /// <summary>
        /// Column of TrackNumber.
        /// </summary>
        internal static readonly ColumnDefine CTrackNumber = new ColumnDefine("TrackNumber", typeof(long));
        /// <summary>
        /// Column of ObjectNumber.
        /// </summary>
        internal static readonly ColumnDefine CObjectNumber = new ColumnDefine("ObjectNumber", typeof(long));
        /// <summary>
        /// Column of AreaIndex.
        /// </summary>
        internal static readonly ColumnDefine CAreaIndex = new ColumnDefine("AreaIndex", typeof(int));
        /// <summary>
        /// Column of FieldIndex.
        /// </summary>
        internal static readonly ColumnDefine CFieldIndex = new ColumnDefine("FieldIndex", typeof(int));
        /// <summary>
        /// Column of ZIndex.
        /// </summary>
        internal static readonly ColumnDefine CZIndex = new ColumnDefine("ZIndex", typeof(int));
        /// <summary>
        /// Column of TimePoint.
        /// </summary>
        internal static readonly ColumnDefine CTimePoint = new ColumnDefine("TimePoint", typeof(int));
        /// <summary>
        /// Column of Description.
        /// </summary>
        internal static readonly ColumnDefine CDescription = new ColumnDefine("Description", typeof(string));

        

        #region Override of Object method

        /// <summary>
        /// Get hash value.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // XORs the hashes of the same four values that Equals compares, so equal instances
            // hash alike. For ID 5, WellID 2, ObjectNumber 3 and TrackNumber 1, the small values
            // hash to themselves: 5^2=7, 7^3=4, 4^1=5.
            return this.ID.GetHashCode() ^ this.WellID.GetHashCode() ^ this.ObjectNumber.GetHashCode() ^ this.TrackNumber.GetHashCode();
        }


        /// <summary>
        /// Determines whether the specified Object is equal to the current ObjectData.
        /// </summary>
        /// <param name="obj">The Object to compare with the current ObjectData.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Boxing a nullable ObjectData that has a value yields a boxed ObjectData, so the test
            // accepts it too; a null argument or any other type gives false.
            if (!(obj is ObjectData))
                return false;
            return this.Equals((ObjectData)obj);
        }

        #endregion

        #region IEquatable<ObjectData>ÉÅÉìÉoÅ[

        /// <summary>
        /// Determines whether the specified ObjectData is equal to the current ObjectData.
        /// </summary>
        /// <param name="other">The ObjectData to compare with the current ObjectData.</param>
        /// <returns></returns>
        public bool Equals(ObjectData other)
        {
            // Two instances without dictionaries, such as two default values, count as equal.
            if (this.dataDic == null && other.dataDic == null)
                return true;

            // If only one side has a dictionary they are unequal, so default(ObjectData) differs
            // from NullObjectData, whose dictionary is empty.
            if (this.dataDic != null && other.dataDic != null)
            {
                // AreaIndex, TimePoint, Description and all feature values are ignored here.
                // Missing keys read as 0, so an empty dictionary equals one whose four identity
                // keys are all stored as 0.
                if (this.ID == other.ID && this.WellID == other.WellID && this.ObjectNumber == other.ObjectNumber &&
                    this.TrackNumber == other.TrackNumber)
                    return true;
            }

            return false;
        }

        #endregion

        #region Get sql data definition from template

        /// <summary>
        /// Get table structure from template.
        /// </summary>
        /// <param name="objectName">Object name.</param>
        /// <param name="featureList">Feature list.</param>
        /// <returns>Table structure.</returns>
        internal static TableStructure GetTableStructure(string objectName, List<VariableTableStructManager.FeatureColumn> featureList)
        {
            //Initialize table structure.
            TableStructure ts = new TableStructure()
            {
                TableName = objectName + ObjectData.Suffix_Table_Name
            };


            //ID : Primary key.
            ColumnStructure cs0 = new ColumnStructure()
            {
                ColumnName = ObjectData.CID.Name,
                ColumnType = ObjectData.CID.DBStructureType,
                IsAutoIncrement = true,
                IsIdentity = true,
                IsNullValue = false,
                IsPrimaryKey = true,
            };
            // ID is the only primary key column, and it is also entered in ColumnDic, so it
            // appears in both collections.
            ts.PrimaryKeyList.Add(cs0);
            ts.ColumnDic.Add(ObjectData.CID.Name, cs0);


            //Other columns...
            ColumnStructure cs1 = new ColumnStructure()
            {
                ColumnName = ObjectData.CWellID.Name,
                ColumnType = ObjectData.CWellID.DBStructureType,
            };
            // Only the FieldIndex and ZIndex columns set IsNullValue to true explicitly; this and
            // the other columns leave it at whatever ColumnStructure defaults to.
            ts.ColumnDic.Add(ObjectData.CWellID.Name, cs1);

            ColumnStructure cs2 = new ColumnStructure()
            {
                ColumnName = ObjectData.CTrackNumber.Name,
                ColumnType = ObjectData.CTrackNumber.DBStructureType,
            };
            ts.ColumnDic.Add(ObjectData.CTrackNumber.Name, cs2);

            ColumnStructure cs3 = new ColumnStructure()
            {
                ColumnName = ObjectData.CObjectNumber.Name,
                ColumnType = ObjectData.CObjectNumber.DBStructureType,
            };
            ts.ColumnDic.Add(ObjectData.CObjectNumber.Name, cs3);

            ColumnStructure cs4 = new ColumnStructure()
            {
                ColumnName = ObjectData.CAreaIndex.Name,
                ColumnType = ObjectData.CAreaIndex.DBStructureType,
            };
            ts.ColumnDic.Add(ObjectData.CAreaIndex.Name, cs4);

            ColumnStructure cs5 = new ColumnStructure()
            {
                ColumnName = ObjectData.CFieldIndex.Name,
                ColumnType = ObjectData.CFieldIndex.DBStructureType,
                IsNullValue = true,
            };
            // FieldIndex may be null in the table, and the FieldIndex getter maps that null back
            // to 0.
            ts.ColumnDic.Add(ObjectData.CFieldIndex.Name, cs5);

            ColumnStructure cs6 = new ColumnStructure()
            {
                ColumnName = ObjectData.CZIndex.Name,
                ColumnType = ObjectData.CZIndex.DBStructureType,
                IsNullValue = true,
            };
            ts.ColumnDic.Add(ObjectData.CZIndex.Name, cs6);

            ColumnStructure cs7 = new ColumnStructure()
            {
                ColumnName = ObjectData.CTimePoint.Name,
                ColumnType = ObjectData.CTimePoint.DBStructureType,
            };
            ts.ColumnDic.Add(ObjectData.CTimePoint.Name, cs7);

            ColumnStructure cs8 = new ColumnStructure()
            {
                ColumnName = ObjectData.CDescription.Name,
                ColumnType = ObjectData.CDescription.DBStructureType,
                DefaultValue = "",
            };
            // Description is the only fixed column given a default value, the empty string.
            ts.ColumnDic.Add(ObjectData.CDescription.Name, cs8);


            //Columns for feature...
            foreach (var item in featureList)
            {
                // GetColumnsInfo builds the feature name the same way, with ToName and the link
                // name, so the schema and the column records agree and GetInstance can find cells
                // by that name.
                string name = item.Info.ToName(item.LinkName);

                // Type.GetType returns null when the DataType string does not name a type it can
                // load. The caption here is the link name joined directly to the feature caption,
                // whereas GetColumnsInfo builds its caption with ToCaption and LinkCaption.
                ColumnStructure cs = new ColumnStructure()
                {
                    ColumnName = name,
                    ColumnType = Type.GetType(item.Info.DataType),
                    CaptionName = item.LinkName + item.Info.Caption,
                };
                ts.ColumnDic.Add(name, cs);
            }


            //Search Index...
            ts.IndexList.Add(new IndexStructure("Index_" + objectName + "_Well_Time",
                new string[] { CWellID.Name, CTimePoint.Name, CZIndex.Name }));
            // All four search indexes start with WellID. Each index name embeds objectName, so for
            // "Cell" they become "Index_Cell_Well_Time", "Index_Cell_Area_Time" and so on, which
            // keeps them distinct between object tables.
            ts.IndexList.Add(new IndexStructure("Index_" + objectName + "_Area_Time",
                new string[] { CWellID.Name, CAreaIndex.Name, CTimePoint.Name, CZIndex.Name }));
            ts.IndexList.Add(new IndexStructure("Index_" + objectName + "_Field_Time",
                new string[] { CWellID.Name, CFieldIndex.Name, CTimePoint.Name, CZIndex.Name }));
            ts.IndexList.Add(new IndexStructure("Index_" + objectName + "_Field_Object",
                new string[] { CWellID.Name, CAreaIndex.Name, CZIndex.Name, CObjectNumber.Name }));

            // The table name is objectName followed by the suffix, so "Cell" yields
            // "CellObjectData".
            return ts;
        }

        #endregion


        #region Get real table information

        /// <summary>
        /// Get table information.
        /// </summary>
        /// <param name="tableName">Table name.</param>
        /// <param name="tableCaption">Table caption.</param>
        /// <param name="sourceName">Source name.</param>
        /// <returns>Table information.</returns>
        internal static TableInfo GetTableInfo(string tableName, string tableCaption, string sourceName)
        {
            // Nothing here depends on the feature list; apart from the three arguments, every
            // object table gets the same record.
            TableInfo ti = new TableInfo()
            {
                Name = tableName,
                SourceName = sourceName,
                Caption = tableCaption,
                Version = ObjectData.Table_Version,
                OriginalType = EOriginalTableType.ObjectData,
                Type = ETableType.DataTable,
                CalcStatisticsW = true,
                CalcStatisticsWT = true,
            };
            return ti;
        }
        #endregion


        #region Get real columns information of table

        /// <summary>
        /// Get columns information.
        /// </summary>
        /// <param name="tableID">Table id.</param>
        /// <param name="featureList">Feature list.</param>
        /// <returns>Columns information.</returns>
        internal static List<ColumnInfo> GetColumnsInfo(int tableID, List<VariableTableStructManager.FeatureColumn> featureList)
        {
            // The nine fixed columns are listed in the same order as in GetTableStructure, and
            // each carries EDataFlags.Fixed; only ID has IsPrimary set.
            List<ColumnInfo> ciList = new List<ColumnInfo>()
            {
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CID.Name,
                    Caption = CID.Caption,
                    Type = CID.DataType,
                    IsPrimary = true,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CWellID.Name,
                    Caption = CWellID.Caption,
                    Type = CWellID.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CTrackNumber.Name,
                    Caption = CTrackNumber.Caption,
                    Type = CTrackNumber.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CObjectNumber.Name,
                    Caption = CObjectNumber.Caption,
                    Type = CObjectNumber.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CAreaIndex.Name,
                    Caption = CAreaIndex.Caption,
                    Type = CAreaIndex.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CFieldIndex.Name,
                    Caption = CFieldIndex.Caption,
                    Type = CFieldIndex.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CZIndex.Name,
                    Caption = CZIndex.Caption,
                    Type = CZIndex.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CTimePoint.Name,
                    Caption = CTimePoint.Caption,
                    Type = CTimePoint.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = tableID,
                    Name = CDescription.Name,
                    Caption = CDescription.Caption,
                    Type = CDescription.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
            };


            // Feature columns follow the fixed ones in feature list order, so an empty list yields
            // just the nine fixed entries.
            foreach (var item in featureList)
            {
                // IsStatistics is true exactly when the feature has a GroupFunction, and that
                // function is copied alongside it.
                ColumnInfo ci = new ColumnInfo()
                {
                    TableID = tableID,
                    Name = item.Info.ToName(item.LinkName),
                    Caption = item.Info.ToCaption(item.LinkCaption),
                    Type = Type.GetType(item.Info.DataType),
                    IsPrimary = false,
                    IsFeature = true,
                    SourceObject = item.SourceObject,
                    SourceImageChannel = item.SourceImageChannel,
                    FeatureType = item.Info.FeatureType,
                    TargetChannel = item.Info.TargetChannel,
                    IsStatistics = item.Info.GroupFunction.HasValue ? true : false,
                    GroupFunction = item.Info.GroupFunction,
                    DataFlags = EDataFlags.Fixed,
                    Unit = item.Info.Unit,
                };

                // DecimalPlaces is assigned only when the feature defines one; otherwise the
                // ColumnInfo keeps its own default.
                if (item.Info.DecimalPlace.HasValue)
                    ci.DecimalPlaces = item.Info.DecimalPlace.Value;

                ciList.Add(ci);
            }

            return ciList;
        }

        #endregion


        #region Convert data type

        /// <summary>
        /// Get object datas from table.
        /// </summary>
        /// <param name="table">Table.</param>
        /// <param name="columnInfoList">List of column information.</param>
        /// <returns>List of object datas.</returns>
        internal static List<ObjectData> GetInstance(DataTable table, List<ColumnInfo> columnInfoList)
        {
            List<ObjectData> list = new List<ObjectData>();

            // A null table gives an empty list rather than null, so callers can iterate the result
            // directly.
            if (table == null)
                return list;

            // Every row is converted against the same column list, so a column missing from the
            // table is skipped for all rows alike.
            foreach (var item in table.Rows)
            {
                var sdata = GetInstance((DataRow)item, columnInfoList);

                // The row overload returns null only for a null row, and rows enumerated from a
                // table are not null, so each row produces an entry.
                if (sdata.HasValue)
                    list.Add(sdata.Value);
            }

            return list;
        }


        /// <summary>
        /// Get object datas from row.
        /// </summary>
        /// <param name="row">Row.</param>
        /// <param name="columnInfoList">List of column information.</param>
        /// <returns>List of object datas.</returns>
        internal static ObjectData? GetInstance(DataRow row, List<ColumnInfo> columnInfoList)
        {
            if (row == null)
                return null;

            // Each result gets its own new dictionary, so values built from different rows never
            // share data.
            ObjectData sdata = new ObjectData() { dataDic = new Dictionary<string,object>() };
            //Copy to dictionary.
            foreach (var item in columnInfoList)
            {
                // Entries in columnInfoList with no matching column are skipped, which leaves the
                // key absent so the typed getters read 0 or null. Names in the list must be
                // distinct, because Dictionary.Add throws ArgumentException on a repeated key.
                if (!row.Table.Columns.Contains(item.Name))
                    continue;

                var obj = row[item.Name];

                // The conversions are tried in order. DBNull becomes a stored null, and a value
                // already of the column type is kept as it is. DateTimeOffset and enum columns
                // expect a string and parse it, so any other cell type there throws
                // InvalidCastException. Everything else goes through Convert.ChangeType: a WellID
                // cell read as long 3 becomes a boxed int 3 that the getter can unbox, and a value
                // outside the int range throws OverflowException.
                if (obj is DBNull)
                    sdata.dataDic.Add(item.Name, null);
                else if (obj.GetType() == item.Type)
                    sdata.dataDic.Add(item.Name, obj);
                else if (item.Type == typeof(DateTimeOffset))
                    sdata.dataDic.Add(item.Name, DateTimeOffset.Parse((string)obj));
                else if (item.Type.IsEnum)
                    sdata.dataDic.Add(item.Name, Enum.Parse(item.Type, (string)obj));
                else
                    sdata.dataDic.Add(item.Name, Convert.ChangeType(obj, item.Type));
            }

            return sdata;
        }


        /// <summary>
        /// Get object datas from data reader.
        /// </summary>
        /// <param name="reader">Data reader.</param>
        /// <param name="columnInfoList">List of column information.</param>
        /// <returns>List of object datas.</returns>
        internal static List<ObjectData> GetInstance(DbDataReader reader, List<ColumnInfo> columnInfoList)
        {
            // A null reader gives an empty list.
            List<ObjectData> list = new List<ObjectData>();

            if (reader == null)
                return list;

            // The keys of this map are used below as positions in each record's value array, and
            // its values are the ColumnInfo for each position.
            var indexDic = ColumnInfo.GetIndexToColumnDic(reader, columnInfoList);

            while (true)
            {
                // Reads until no rows remain. The reader is not closed here, so the caller keeps
                // ownership of it and disposes it.
                bool ret = reader.Read();
                if (!ret) break;

                // The array is as long as the number of mapped columns, and GetValues fills at
                // most that many leading fields. Every key in indexDic must therefore be below
                // indexDic.Count, or the lookup in the object array overload goes out of range.
                object[] values = new object[indexDic.Count];
                reader.GetValues(values);
                var sdata = GetInstance(values, indexDic);

                if (sdata.HasValue)
                    list.Add(sdata.Value);
            }
            return list;
        }


        /// <summary>
        /// Get object datas from values.
        /// </summary>
        /// <param name="values">Values.</param>
        /// <param name="indexToColumnDic">Dictionary of column index vs column info.</param>
        /// <returns>Object datas.</returns>
        internal static ObjectData? GetInstance(object[] values, Dictionary<int, ColumnInfo> indexToColumnDic)
        {
            // A null array gives null, which the reader overload skips.
            if (values == null)
                return null;

            ObjectData sdata = new ObjectData() { dataDic = new Dictionary<string, object>() };
            //Copy to dictionary.
            foreach (var item in indexToColumnDic)
            {
                ColumnInfo ci = item.Value;
                // Only positions named in the map are read; any other entries in values are
                // ignored.
                var obj = values[item.Key];

                // Unlike the DataRow overload, a plain null also counts as missing, since an array
                // need not hold DBNull. The rest of the chain matches that overload, including the
                // string requirement for DateTimeOffset and enum columns.
                if (obj is DBNull || obj == null)
                    sdata.dataDic.Add(ci.Name, null);
                else if (obj.GetType() == ci.Type)
                    sdata.dataDic.Add(ci.Name, obj);
                else if (ci.Type == typeof(DateTimeOffset))
                    sdata.dataDic.Add(ci.Name, DateTimeOffset.Parse((string)obj));
                else if (ci.Type.IsEnum)
                    sdata.dataDic.Add(ci.Name, Enum.Parse(ci.Type, (string)obj));
                else
                    sdata.dataDic.Add(ci.Name, Convert.ChangeType(obj, ci.Type));
            }

            return sdata;
        }

        #endregion

        #region ToString

        /// <summary>
        /// String value.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Reflection finds the public instance properties, which are DataDic and the nine
            // typed ones; constants and static fields are not included.
            Type ty = this.GetType();
            StringBuilder sb = new StringBuilder();

            //Enumerate properties...
            System.Reflection.PropertyInfo[] pis = ty.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            foreach (System.Reflection.PropertyInfo pi in pis)
            {
                // Every property found here has a getter, so this test skips none of them.
                if (!pi.CanRead) continue;
                // The null-conditional call turns a null value, such as a missing Description,
                // into empty text after "=". DataDic prints as its type name, so feature values do
                // not appear. The output looks like "ID=5, WellID=2, …,
                // Welbetor.LS.ICM.Analysis.DBManager.ObjectData".
                sb.Append(pi.Name + "=" + pi.GetValue(this)?.ToString() + ", ");
            }

            // The struct's full type name ends the text, after the trailing comma left by the last
            // property.
            sb.Append(ty.FullName);

            return sb.ToString();
        }

        #endregion
    }
    #endregion
}
