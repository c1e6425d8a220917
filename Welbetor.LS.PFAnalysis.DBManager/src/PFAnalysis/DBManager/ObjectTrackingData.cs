/*
 * Holds one tracked object's record and maps it to and from a per-node database table. Every
 * column value sits in one dictionary keyed by column name. The typed properties read from that
 * dictionary, returning a default when a key is missing, and write back boxed values. Static
 * helpers describe the table in three forms: a physical structure with key and indexes, a
 * TableInfo entry, and a ColumnInfo list that marks the analysis features. GetInstance rebuilds
 * objects from a DataTable, a DataRow, a DbDataReader or a raw value array, and GetColumnValue
 * turns an object back into column values. The table name from Table_Name and the shared
 * ColumnDefine fields link these paths, so every path must be given the same node name to address
 * the same table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.Common;
using System.Reflection;
using System.Text;
using Welbetor.LS.Utility.SQLite;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    /// <summary>
    /// Record for one tracked object. The persisted values are not held in separate fields but in
    /// dataDic, keyed by each ColumnDefine's Name. Speed and the four instantaneous dictionaries
    /// are kept outside dataDic and are never touched by the database methods here. Equality
    /// depends on ID and WellID only.
    /// </summary>
    public class ObjectTrackingData : IEquatable<ObjectTrackingData>, IFeatureData
    {
        #region Const Variable

        #region column Define

        //matlab側で「ID」をインスタンス名として使用しているためPFAの標準の名称「TrackID」とはしない

        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(long));

        /// <summary>
        /// WellID is declared as int here, but the readers below unbox the raw value as long and
        /// then narrow it to int. A source value that arrives as a boxed int would therefore fail
        /// the long unbox. The same applies to AreaIndex, FieldIndex, ZIndex, Generation and both
        /// time points.
        /// </summary>
        internal static readonly ColumnDefine CWellID = new ColumnDefine("WellID", typeof(int));

        internal static readonly ColumnDefine CAreaIndex = new ColumnDefine("AreaIndex", typeof(int));

        internal static readonly ColumnDefine CFieldIndex = new ColumnDefine("FieldIndex", typeof(int));

        /// <summary>
        /// ZIndex is the one column that GetColumnValue writes only when a non-null value is
        /// present. The table structure marks it nullable.
        /// </summary>
        internal static readonly ColumnDefine CZIndex = new ColumnDefine("ZIndex", typeof(int));

        /// <summary>
        /// RootID and ParentID are declared as int, yet their properties store and return a boxed
        /// long, and the readers unbox the raw value as long. Both columns are nullable in the
        /// table structure.
        /// </summary>
        internal static readonly ColumnDefine CRootID = new ColumnDefine("RootID", typeof(int));

        internal static readonly ColumnDefine CParentID = new ColumnDefine("ParentID", typeof(int));

        internal static readonly ColumnDefine CTreePath = new ColumnDefine("TreePath", typeof(string));

        /// <summary>
        /// StartTime and EndTime are declared as DateTimeOffset, but both readers receive them from
        /// the table as strings and convert them with DateTimeOffset.Parse.
        /// </summary>
        internal static readonly ColumnDefine CStartTime = new ColumnDefine("StartTime", typeof(DateTimeOffset));

        internal static readonly ColumnDefine CEndTime = new ColumnDefine("EndTime", typeof(DateTimeOffset));

        internal static readonly ColumnDefine CStartCenterX = new ColumnDefine("StartCenterX", typeof(double));

        internal static readonly ColumnDefine CStartCenterY = new ColumnDefine("StartCenterY", typeof(double));

        internal static readonly ColumnDefine CStartCenterZ = new ColumnDefine("StartCenterZ", typeof(double));

        internal static readonly ColumnDefine CLastCenterX = new ColumnDefine("LastCenterX", typeof(double));

        internal static readonly ColumnDefine CLastCenterY = new ColumnDefine("LastCenterY", typeof(double));

        internal static readonly ColumnDefine CLastCenterZ = new ColumnDefine("LastCenterZ", typeof(double));

        internal static readonly ColumnDefine CDescription = new ColumnDefine("Description", typeof(string));


        internal static readonly ColumnDefine CGeneration = new ColumnDefine("Generation", typeof(int));

        internal static readonly ColumnDefine CFirstTimePoint = new ColumnDefine("FirstTimePoint", "FirstTimepoint", typeof(int));

        internal static readonly ColumnDefine CLastTimePoint = new ColumnDefine("LastTimePoint", "LastTimepoint", typeof(int));

        internal static readonly ColumnDefine CDurationTime = new ColumnDefine("DurationTime", typeof(double));

        internal static readonly ColumnDefine CTotalDistance = new ColumnDefine("TotalDistance", typeof(double));

        internal static readonly ColumnDefine CNetDistance = new ColumnDefine("NetDistance", typeof(double));

        internal static readonly ColumnDefine CMaximumDistance = new ColumnDefine("MaximumDistance", typeof(double));

        internal static readonly ColumnDefine CConfinementRatio = new ColumnDefine("ConfinementRatio", typeof(double));

        internal static readonly ColumnDefine CAverageSpeed = new ColumnDefine("AverageSpeed", typeof(double));

        internal static readonly ColumnDefine CMeanNetDistanceSpeed = new ColumnDefine("MeanNetDistanceSpeed", typeof(double));

        internal static readonly ColumnDefine CLinearityOfForwardProgression = new ColumnDefine("LinearityOfForwardProgression", typeof(double));
        #endregion

        /// <summary>
        /// Table_Name appends this suffix to a node name, so every node gets its own tracking
        /// table, for example "Cell" gives "CellObjectTrackingData".
        /// </summary>
        public const string Suffix_Table_Name = "ObjectTrackingData";

        /// <summary>
        /// GetTableInfo writes this version string into the TableInfo entry for the table.
        /// </summary>
        internal const string Table_Version = "1.0";

        #endregion
        #region member variable

        /// <summary>
        /// Single backing store for every persisted property. Keys are ColumnDefine names. Each
        /// value must be boxed as the exact CLR type its property unboxes: long for ID, RootID and
        /// ParentID, int for the other integer columns, double, string or DateTimeOffset for the
        /// rest. The ZIndex, RootID and ParentID keys may also hold null.
        /// </summary>
        private Dictionary<string, object> dataDic = new Dictionary<string, object>();

        /// <summary>
        /// The setter swaps in the whole dictionary without checking its contents. A value of the
        /// wrong boxed type only fails when its property is read: an int stored under "ID" makes
        /// the ID getter throw InvalidCastException. If the dictionary is set to null, every
        /// property getter throws on the ContainsKey call.
        /// </summary>
        public Dictionary<string, object> DataDic
        {
            get
            {
                return this.dataDic;
            }

            set
            {
                this.dataDic = value;
            }
        }

        /// <summary>
        /// Returns 0 when the key is absent. GetColumnValue treats 0, or any value not above 0, as
        /// having no ID and leaves the ID column out.
        /// </summary>
        public long ID
        {
            get
            {
                if (!this.dataDic.ContainsKey(CID.Name))
                {
                    return 0;
                }
                return (long)this.dataDic[CID.Name];
            }
            set
            {
                this.dataDic[CID.Name] = value;
            }
        }
        /// <summary>
        /// Together with ID, this value decides equality between two records.
        /// </summary>
        public int WellID
        {
            get
            {
                if (!this.dataDic.ContainsKey(CWellID.Name))
                {
                    return 0;
                }
                return (int)this.dataDic[CWellID.Name];
            }
            set
            {
                this.dataDic[CWellID.Name] = value;
            }
        }

        public int AreaIndex
        {
            get
            {
                if (!this.dataDic.ContainsKey(CAreaIndex.Name))
                {
                    return 0;
                }
                return (int)this.dataDic[CAreaIndex.Name];
            }
            set
            {
                this.dataDic[CAreaIndex.Name] = value;
            }
        }

        public int FieldIndex
        {
            get
            {
                if (!this.dataDic.ContainsKey(CFieldIndex.Name))
                {
                    return 0;
                }
                return (int)this.dataDic[CFieldIndex.Name];
            }
            set
            {
                this.dataDic[CFieldIndex.Name] = value;
            }
        }

        /// <summary>
        /// Unlike most getters, this one also maps a stored null to 0. The array-based reader
        /// stores null here when the column is NULL, and a plain unbox of null would throw.
        /// GetColumnValue reads the raw entry instead, so a null entry still means no ZIndex is
        /// written.
        /// </summary>
        public int ZIndex
        {
            get
            {
                if (!this.dataDic.ContainsKey(CZIndex.Name) || this.dataDic[CZIndex.Name] == null)
                {
                    return 0;
                }
                return (int)this.dataDic[CZIndex.Name];
            }
            set
            {
                this.dataDic[CZIndex.Name] = value;
            }
        }
        /// <summary>
        /// Returns 0 both for a missing key and for a stored null, which is the value the
        /// array-based reader stores when the column is NULL. Callers therefore cannot tell a NULL
        /// root from a root ID of 0 through this property.
        /// </summary>
        public long RootID
        {
            get
            {
                if (!this.dataDic.ContainsKey(CRootID.Name) || this.dataDic[CRootID.Name] == null)
                {
                    return 0;
                }
                return (long)this.dataDic[CRootID.Name];
            }
            set
            {
                this.dataDic[CRootID.Name] = value;
            }
        }
        /// <summary>
        /// Returns 0 in the same two cases as RootID, so a record without a parent and one whose
        /// parent ID is 0 read the same way.
        /// </summary>
        public long ParentID
        {
            get
            {
                if (!this.dataDic.ContainsKey(CParentID.Name) || this.dataDic[CParentID.Name] == null)
                {
                    return 0;
                }
                return (long)this.dataDic[CParentID.Name];
            }
            set
            {
                this.dataDic[CParentID.Name] = value;
            }
        }

        /// <summary>
        /// Missing key reads as 0. A stored null would throw here, because only ZIndex, RootID and
        /// ParentID check for null.
        /// </summary>
        public int Generation
        {
            get
            {
                if (!this.dataDic.ContainsKey(CGeneration.Name))
                {
                    return 0;
                }
                return (int)this.dataDic[CGeneration.Name];
            }
            set
            {
                this.dataDic[CGeneration.Name] = value;
            }
        }
        /// <summary>
        /// Returns null both when the key is absent and when null was stored. GetColumnValue passes
        /// that null on to CTreePath.ToColumnValue.
        /// </summary>
        public string TreePath
        {
            get
            {
                if (!this.dataDic.ContainsKey(CTreePath.Name))
                {
                    return null;
                }
                return (string)this.dataDic[CTreePath.Name];
            }
            set
            {
                this.dataDic[CTreePath.Name] = value;
            }
        }
        /// <summary>
        /// Written and read as int. The readers fill it by narrowing a long taken from the row.
        /// </summary>
        public int FirstTimePoint
        {
            get
            {
                if (!this.dataDic.ContainsKey(CFirstTimePoint.Name))
                {
                    return 0;
                }
                return (int)this.dataDic[CFirstTimePoint.Name];
            }
            set
            {
                this.dataDic[CFirstTimePoint.Name] = value;
            }
        }

        public int LastTimePoint
        {
            get
            {
                if (!this.dataDic.ContainsKey(CLastTimePoint.Name))
                {
                    return 0;
                }
                return (int)this.dataDic[CLastTimePoint.Name];
            }
            set
            {
                this.dataDic[CLastTimePoint.Name] = value;
            }
        }

        /// <summary>
        /// An unset start time reads as DateTimeOffset.MinValue, and GetColumnValue writes that
        /// value as it is. EndTime below follows the same rule.
        /// </summary>
        public DateTimeOffset StartTime
        {
            get
            {
                if (!this.dataDic.ContainsKey(CStartTime.Name))
                {
                    return DateTimeOffset.MinValue;
                }
                return (DateTimeOffset)this.dataDic[CStartTime.Name];
            }
            set
            {
                this.dataDic[CStartTime.Name] = value;
            }
        }

        public DateTimeOffset EndTime
        {
            get
            {
                if (!this.dataDic.ContainsKey(CEndTime.Name))
                {
                    return DateTimeOffset.MinValue;
                }
                return (DateTimeOffset)this.dataDic[CEndTime.Name];
            }
            set
            {
                this.dataDic[CEndTime.Name] = value;
            }
        }

        /// <summary>
        /// The stored value must be a boxed double. A boxed int under this key, such as one put in
        /// through DataDic, makes the getter throw InvalidCastException. The other double-valued
        /// properties follow the same rule.
        /// </summary>
        public double DurationTime
        {
            get
            {
                if (!this.dataDic.ContainsKey(CDurationTime.Name))
                {
                    return 0;
                }
                return (double)this.dataDic[CDurationTime.Name];
            }
            set
            {
                this.dataDic[CDurationTime.Name] = value;
            }
        }

        public double TotalDistance
        {
            get
            {
                if (!this.dataDic.ContainsKey(CTotalDistance.Name))
                {
                    return 0;
                }
                return (double)this.dataDic[CTotalDistance.Name];
            }
            set
            {
                this.dataDic[CTotalDistance.Name] = value;
            }
        }

        public double NetDistance
        {
            get
            {
                if (!this.dataDic.ContainsKey(CNetDistance.Name))
                {
                    return 0;
                }
                return (double)this.dataDic[CNetDistance.Name];
            }
            set
            {
                this.dataDic[CNetDistance.Name] = value;
            }
        }
        public double MaximumDistance
        {
            get
            {
                if (!this.dataDic.ContainsKey(CMaximumDistance.Name))
                {
                    return 0;
                }
                return (double)this.dataDic[CMaximumDistance.Name];
            }
            set
            {
                this.dataDic[CMaximumDistance.Name] = value;
            }
        }

        public double ConfinementRatio
        {
            get
            {
                if (!this.dataDic.ContainsKey(CConfinementRatio.Name))
                {
                    return 0;
                }
                return (double)this.dataDic[CConfinementRatio.Name];
            }
            set
            {
                this.dataDic[CConfinementRatio.Name] = value;
            }
        }

        public double AverageSpeed
        {
            get
            {
                if (!this.dataDic.ContainsKey(CAverageSpeed.Name))
                {
                    return 0;
                }
                return (double)this.dataDic[CAverageSpeed.Name];
            }
            set
            {
                this.dataDic[CAverageSpeed.Name] = value;
            }
        }

        /// <summary>
        /// Public field outside dataDic. It is not filled by any GetInstance overload, not written
        /// by GetColumnValue, and not listed by ToString, because ToString reflects over properties
        /// only. It stays null until some caller assigns it.
        /// </summary>
        public List<double> Speed;

        public double MeanNetDistanceSpeed
        {
            get
            {
                if (!this.dataDic.ContainsKey(CMeanNetDistanceSpeed.Name))
                {
                    return 0;
                }
                return (double)this.dataDic[CMeanNetDistanceSpeed.Name];
            }
            set
            {
                this.dataDic[CMeanNetDistanceSpeed.Name] = value;
            }
        }

        public double LinearityOfForwardProgression
        {
            get
            {
                if (!this.dataDic.ContainsKey(CLinearityOfForwardProgression.Name))
                {
                    return 0;
                }
                return (double)this.dataDic[CLinearityOfForwardProgression.Name];
            }
            set
            {
                this.dataDic[CLinearityOfForwardProgression.Name] = value;
            }
        }

        /// <summary>
        /// Returns null when the key is absent. The table structure gives the column a default of
        /// "", so rows read back normally hold a string rather than DBNull.
        /// </summary>
        public string Description
        {
            get
            {
                if (!this.dataDic.ContainsKey(CDescription.Name))
                {
                    return null;
                }
                return (string)this.dataDic[CDescription.Name];
            }
            set
            {
                this.dataDic[CDescription.Name] = value;
            }
        }

        public double StartCenterX
        {
            get
            {
                if (!this.dataDic.ContainsKey(CStartCenterX.Name))
                {
                    return 0;
                }
                return (double)this.dataDic[CStartCenterX.Name];
            }
            set
            {
                this.dataDic[CStartCenterX.Name] = value;
            }
        }

        public double StartCenterY
        {
            get
            {
                if (!this.dataDic.ContainsKey(CStartCenterY.Name))
                {
                    return 0;
                }
                return (double)this.dataDic[CStartCenterY.Name];
            }
            set
            {
                this.dataDic[CStartCenterY.Name] = value;
            }
        }

        public double StartCenterZ
        {
            get
            {
                if (!this.dataDic.ContainsKey(CStartCenterZ.Name))
                {
                    return 0;
                }
                return (double)this.dataDic[CStartCenterZ.Name];
            }
            set
            {
                this.dataDic[CStartCenterZ.Name] = value;
            }
        }

        public double LastCenterX
        {
            get
            {
                if (!this.dataDic.ContainsKey(CLastCenterX.Name))
                {
                    return 0;
                }
                return (double)this.dataDic[CLastCenterX.Name];
            }
            set
            {
                this.dataDic[CLastCenterX.Name] = value;
            }
        }

        public double LastCenterY
        {
            get
            {
                if (!this.dataDic.ContainsKey(CLastCenterY.Name))
                {
                    return 0;
                }
                return (double)this.dataDic[CLastCenterY.Name];
            }
            set
            {
                this.dataDic[CLastCenterY.Name] = value;
            }
        }

        public double LastCenterZ
        {
            get
            {
                if (!this.dataDic.ContainsKey(CLastCenterZ.Name))
                {
                    return 0;
                }
                return (double)this.dataDic[CLastCenterZ.Name];
            }
            set
            {
                this.dataDic[CLastCenterZ.Name] = value;
            }
        }

        /// <summary>
        /// Per-key speed values, keyed by int. The field is held outside dataDic, is neither loaded
        /// nor saved by the methods here, and stays null until assigned.
        /// </summary>
        private Dictionary<int, double> instantaneaousSpeed;
        public Dictionary<int, double> InstantaneaousSpeed
        {
            get
            {
                return this.instantaneaousSpeed;
            }
            set
            {
                this.instantaneaousSpeed = value;
            }
        }

        /// <summary>
        /// The X component of the instantaneous motion vector, keyed by int like the speed
        /// dictionary. The Y and Z dictionaries below work the same way, and none of the three is
        /// persisted by this class.
        /// </summary>
        private Dictionary<int, double> instantaneaousMotionVectorX;
        public Dictionary<int, double> InstantaneaousMotionVectorX
        {
            get
            {
                return this.instantaneaousMotionVectorX;
            }
            set
            {
                this.instantaneaousMotionVectorX = value;
            }
        }

        private Dictionary<int, double> instantaneaousMotionVectorY;
        public Dictionary<int, double> InstantaneaousMotionVectorY
        {
            get
            {
                return this.instantaneaousMotionVectorY;
            }
            set
            {
                this.instantaneaousMotionVectorY = value;
            }
        }

        private Dictionary<int, double> instantaneaousMotionVectorZ;
        public Dictionary<int, double> InstantaneaousMotionVectorZ
        {
            get
            {
                return this.instantaneaousMotionVectorZ;
            }
            set
            {
                this.instantaneaousMotionVectorZ = value;
            }
        }
        #endregion
        #region IEquatable<ObjectTrackingData>
        /// <summary>
        /// Combines the ID's hash with the hash of the static CWellID definition object. The second
        /// part is the same for every instance, so the result varies only with ID. Records that are
        /// equal always share an ID, so they always get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ID.GetHashCode() ^ CWellID.GetHashCode();
        }

        /// <summary>
        /// Returns false for null and for any other type, because the is test fails before the
        /// typed overload runs.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ObjectTrackingData && this.Equals((ObjectTrackingData)obj);
        }

        /// <summary>
        /// Compares only ID and WellID. Two records from different tables with matching IDs and
        /// wells count as equal, whatever their other values.
        /// </summary>
        public bool Equals(ObjectTrackingData other)
        {
            return this.ID == other.ID && this.WellID == other.WellID;
        }

        #endregion
        #region Method

        /// <summary>
        /// Plain concatenation with no separator, for example "Nucleus" gives
        /// "NucleusObjectTrackingData". GetTableStructure, GetTableInfo and the index names all
        /// build on this result.
        /// </summary>
        internal static string Table_Name(string targetNodeName)
        {
            return targetNodeName + Suffix_Table_Name;
        }

        /// <summary>
        /// Builds the display caption, for example "Nucleus" gives "NucleusTracking".
        /// </summary>
        internal static string Caption_Name(string tableCaption)
        {
            return tableCaption + "Tracking";
        }

        /// <summary>
        /// These public accessors expose column names that would otherwise be reachable only
        /// through the internal ColumnDefine fields. They return the same strings used as dataDic
        /// keys and table column names.
        /// </summary>
        public static string GetIDColumnName()
        {
            return CID.Name;
        }

        public static string GetWellIDColumnName()
        {
            return CWellID.Name;
        }
        public static string GetFieldIndexColumnName()
        {
            return CFieldIndex.Name;
        }

        public static string GetZIndexColumnName()
        {
            return CZIndex.Name;
        }


        #endregion
        #region DB access

        /// <summary>
        /// Builds the physical schema for one node's table: 28 columns, ID as the auto-increment
        /// primary key, and two non-unique indexes. It must list the same columns as GetColumnsInfo
        /// and the readers, because GetInstance indexes every one of them by name and fails if one
        /// is missing.
        /// </summary>
        internal static TableStructure GetTableStructure(string targetNodeName)
        {
            TableStructure structure = new TableStructure
            {
                TableName = Table_Name(targetNodeName)
            };
            // ID is the only column marked as primary key, identity and auto-increment. This lets
            // GetColumnValue leave ID out for new records.
            ColumnStructure c_ID = new ColumnStructure
            {
                ColumnName = CID.Name,
                ColumnType = CID.DBStructureType,
                IsAutoIncrement = true,
                IsIdentity = true,
                IsNullValue = false,
                IsPrimaryKey = true,
            };
            // The key column is added both to PrimaryKeyList and to ColumnDic, so the column list
            // stays complete.
            structure.PrimaryKeyList.Add(c_ID);
            structure.ColumnDic.Add(CID.Name, c_ID);

            // Columns added without flags keep the ColumnStructure defaults. Only ZIndex, RootID
            // and ParentID explicitly allow NULL.
            structure.ColumnDic.Add(CWellID.Name, new ColumnStructure { ColumnName = CWellID.Name, ColumnType = CWellID.DBStructureType });
            structure.ColumnDic.Add(CAreaIndex.Name, new ColumnStructure { ColumnName = CAreaIndex.Name, ColumnType = CAreaIndex.DBStructureType });
            structure.ColumnDic.Add(CFieldIndex.Name, new ColumnStructure { ColumnName = CFieldIndex.Name, ColumnType = CFieldIndex.DBStructureType });

            //v3.5.0.10未満では、ZIndex===VOLUMEIndexだったので移行を考慮してNULL許可としておく
            structure.ColumnDic.Add(CZIndex.Name, new ColumnStructure { ColumnName = CZIndex.Name, ColumnType = CZIndex.DBStructureType, IsNullValue = true });

            // A NULL in these nullable tree columns comes back as an absent key from a DataRow and
            // as a stored null from a value array. Both cases then read as 0.
            structure.ColumnDic.Add(CRootID.Name, new ColumnStructure { ColumnName = CRootID.Name, ColumnType = CRootID.DBStructureType, IsNullValue = true });
            structure.ColumnDic.Add(CParentID.Name, new ColumnStructure { ColumnName = CParentID.Name, ColumnType = CParentID.DBStructureType, IsNullValue = true });
            structure.ColumnDic.Add(CTreePath.Name, new ColumnStructure { ColumnName = CTreePath.Name, ColumnType = CTreePath.DBStructureType });
            // The empty-string default keeps a missing description from being read back as DBNull,
            // which the (string) cast in the readers would reject.
            structure.ColumnDic.Add(CDescription.Name, new ColumnStructure { ColumnName = CDescription.Name, ColumnType = CDescription.DBStructureType, DefaultValue = "" });

            structure.ColumnDic.Add(CGeneration.Name, new ColumnStructure { ColumnName = CGeneration.Name, ColumnType = CGeneration.DBStructureType });

            structure.ColumnDic.Add(CFirstTimePoint.Name, new ColumnStructure { ColumnName = CFirstTimePoint.Name, ColumnType = CFirstTimePoint.DBStructureType });

            structure.ColumnDic.Add(CLastTimePoint.Name, new ColumnStructure { ColumnName = CLastTimePoint.Name, ColumnType = CLastTimePoint.DBStructureType });
            structure.ColumnDic.Add(CStartTime.Name, new ColumnStructure { ColumnName = CStartTime.Name, ColumnType = CStartTime.DBStructureType });
            structure.ColumnDic.Add(CEndTime.Name, new ColumnStructure { ColumnName = CEndTime.Name, ColumnType = CEndTime.DBStructureType });
            structure.ColumnDic.Add(CDurationTime.Name, new ColumnStructure { ColumnName = CDurationTime.Name, ColumnType = CDurationTime.DBStructureType });
            structure.ColumnDic.Add(CTotalDistance.Name, new ColumnStructure { ColumnName = CTotalDistance.Name, ColumnType = CTotalDistance.DBStructureType });
            structure.ColumnDic.Add(CNetDistance.Name, new ColumnStructure { ColumnName = CNetDistance.Name, ColumnType = CNetDistance.DBStructureType });
            structure.ColumnDic.Add(CMaximumDistance.Name, new ColumnStructure { ColumnName = CMaximumDistance.Name, ColumnType = CMaximumDistance.DBStructureType });
            structure.ColumnDic.Add(CConfinementRatio.Name, new ColumnStructure { ColumnName = CConfinementRatio.Name, ColumnType = CConfinementRatio.DBStructureType });
            structure.ColumnDic.Add(CAverageSpeed.Name, new ColumnStructure { ColumnName = CAverageSpeed.Name, ColumnType = CAverageSpeed.DBStructureType });
            structure.ColumnDic.Add(CMeanNetDistanceSpeed.Name, new ColumnStructure { ColumnName = CMeanNetDistanceSpeed.Name, ColumnType = CMeanNetDistanceSpeed.DBStructureType });
            structure.ColumnDic.Add(CLinearityOfForwardProgression.Name, new ColumnStructure { ColumnName = CLinearityOfForwardProgression.Name, ColumnType = CLinearityOfForwardProgression.DBStructureType });
            structure.ColumnDic.Add(CStartCenterX.Name, new ColumnStructure { ColumnName = CStartCenterX.Name, ColumnType = CStartCenterX.DBStructureType });
            structure.ColumnDic.Add(CStartCenterY.Name, new ColumnStructure { ColumnName = CStartCenterY.Name, ColumnType = CStartCenterY.DBStructureType });
            structure.ColumnDic.Add(CStartCenterZ.Name, new ColumnStructure { ColumnName = CStartCenterZ.Name, ColumnType = CStartCenterZ.DBStructureType });

            structure.ColumnDic.Add(CLastCenterX.Name, new ColumnStructure { ColumnName = CLastCenterX.Name, ColumnType = CLastCenterX.DBStructureType });
            structure.ColumnDic.Add(CLastCenterY.Name, new ColumnStructure { ColumnName = CLastCenterY.Name, ColumnType = CLastCenterY.DBStructureType });
            structure.ColumnDic.Add(CLastCenterZ.Name, new ColumnStructure { ColumnName = CLastCenterZ.Name, ColumnType = CLastCenterZ.DBStructureType });

            // Index names are built from the table name, for example
            // "Index_NucleusObjectTrackingData_WellID" and
            // "Index_NucleusObjectTrackingData_Well_Root". The second index covers lookups by well
            // and root together.
            structure.IndexList.Add(new IndexStructure("Index_" + structure.TableName + "_WellID", CWellID.Name, false));
            structure.IndexList.Add(new IndexStructure("Index_" + structure.TableName + "_Well_Root", new string[] { CWellID.Name, CRootID.Name }, false));

            return structure;

        }
        #endregion

        /// <summary>
        /// Derives the table name from sourceName, while GetTableStructure derives it from
        /// targetNodeName. Both must get the same string for the metadata entry to name the
        /// physical table. The caption is taken from tableCaption separately.
        /// </summary>
        internal static TableInfo GetTableInfo(string tableCaption, string sourceName)
        {
            return new TableInfo()
            {
                Name = Table_Name(sourceName),
                SourceName = sourceName,
                Caption = Caption_Name(tableCaption),
                Version = Table_Version,
                OriginalType = EOriginalTableType.ObjectTrackingData,
                Type = ETableType.DataTable
            };
        }

        /// <summary>
        /// Describes the 28 columns to the analysis layer. The first 17 are fixed non-feature
        /// columns, and among them only the six center coordinates carry SourceObject. The last 11
        /// are features with a FeatureType, 0 decimal places for the integer counts and 2 for the
        /// double measures. The reader overload also passes this list to
        /// ColumnInfo.GetColumnToIndexDic to map names to positions.
        /// </summary>
        internal static List<ColumnInfo> GetColumnsInfo(int tableID, string targetNodeName)
        {
            return new List<ColumnInfo>()
                {
                    new ColumnInfo(){TableID=tableID, Name=CID.Name , Caption=CID.Caption, Type=CID.DataType, IsPrimary=true, IsFeature=false, DataFlags=EDataFlags.Fixed},
                    new ColumnInfo(){TableID=tableID, Name=CWellID.Name , Caption=CWellID.Caption, Type=CWellID.DataType, IsPrimary=false, IsFeature=false, DataFlags=EDataFlags.Fixed},
                    new ColumnInfo(){TableID=tableID, Name=CAreaIndex.Name , Caption=CAreaIndex.Caption, Type=CAreaIndex.DataType, IsPrimary=false, IsFeature=false, DataFlags=EDataFlags.Fixed},
                    new ColumnInfo(){TableID=tableID, Name=CFieldIndex.Name , Caption=CFieldIndex.Caption, Type=CFieldIndex.DataType, IsPrimary=false, IsFeature=false, DataFlags=EDataFlags.Fixed},
                    new ColumnInfo(){TableID=tableID, Name=CZIndex.Name , Caption=CZIndex.Caption, Type=CZIndex.DataType, IsPrimary=false, IsFeature=false, DataFlags=EDataFlags.Fixed},
                    new ColumnInfo(){TableID=tableID, Name=CRootID.Name , Caption=CRootID.Caption, Type=CRootID.DataType, IsPrimary=false, IsFeature=false, DataFlags=EDataFlags.Fixed},
                    new ColumnInfo(){TableID=tableID, Name=CParentID.Name , Caption=CParentID.Caption, Type=CParentID.DataType, IsPrimary=false, IsFeature=false, DataFlags=EDataFlags.Fixed},
                    new ColumnInfo(){TableID=tableID, Name=CTreePath.Name , Caption=CTreePath.Caption, Type=CTreePath.DataType, IsPrimary=false, IsFeature=false, DataFlags=EDataFlags.Fixed},
                    new ColumnInfo(){TableID=tableID, Name=CStartTime.Name , Caption=CStartTime.Caption, Type=CStartTime.DataType, IsPrimary=false, IsFeature=false, DataFlags=EDataFlags.Fixed},
                    new ColumnInfo(){TableID=tableID, Name=CEndTime.Name , Caption=CEndTime.Caption, Type=CEndTime.DataType, IsPrimary=false, IsFeature=false, DataFlags=EDataFlags.Fixed},
                    new ColumnInfo(){TableID=tableID, Name=CStartCenterX.Name , Caption=CStartCenterX.Caption, Type=CStartCenterX.DataType, IsPrimary=false, IsFeature=false, DataFlags=EDataFlags.Fixed, SourceObject=targetNodeName},
                    new ColumnInfo(){TableID=tableID, Name=CStartCenterY.Name , Caption=CStartCenterY.Caption, Type=CStartCenterY.DataType, IsPrimary=false, IsFeature=false, DataFlags=EDataFlags.Fixed, SourceObject=targetNodeName},
                    new ColumnInfo(){TableID=tableID, Name=CStartCenterZ.Name , Caption=CStartCenterZ.Caption, Type=CStartCenterZ.DataType, IsPrimary=false, IsFeature=false, DataFlags=EDataFlags.Fixed, SourceObject=targetNodeName},
                    new ColumnInfo(){TableID=tableID, Name=CLastCenterX.Name , Caption=CLastCenterX.Caption, Type=CLastCenterX.DataType, IsPrimary=false, IsFeature=false, DataFlags=EDataFlags.Fixed, SourceObject=targetNodeName},
                    new ColumnInfo(){TableID=tableID, Name=CLastCenterY.Name , Caption=CLastCenterY.Caption, Type=CLastCenterY.DataType, IsPrimary=false, IsFeature=false, DataFlags=EDataFlags.Fixed, SourceObject=targetNodeName},
                    new ColumnInfo(){TableID=tableID, Name=CLastCenterZ.Name , Caption=CLastCenterZ.Caption, Type=CLastCenterZ.DataType, IsPrimary=false, IsFeature=false, DataFlags=EDataFlags.Fixed, SourceObject=targetNodeName},
                    new ColumnInfo(){TableID=tableID, Name=CDescription.Name , Caption=CDescription.Caption, Type=CDescription.DataType, IsPrimary=false, IsFeature=false, DataFlags=EDataFlags.Fixed},


                    new ColumnInfo(){TableID=tableID, Name=CGeneration.Name , Caption=CGeneration.Caption, Type=CGeneration.DataType, IsPrimary=false, IsFeature=true, DataFlags=EDataFlags.Fixed,SourceObject=targetNodeName, FeatureType=AnalysisFeatureType.Generation, DecimalPlaces=0},
                    new ColumnInfo(){TableID=tableID, Name=CFirstTimePoint.Name , Caption=CFirstTimePoint.Caption, Type=CFirstTimePoint.DataType, IsPrimary=false, IsFeature=true, DataFlags=EDataFlags.Fixed,SourceObject=targetNodeName, FeatureType=AnalysisFeatureType.FirstTimePoint, DecimalPlaces=0},
                    new ColumnInfo(){TableID=tableID, Name=CLastTimePoint.Name , Caption=CLastTimePoint.Caption, Type=CLastTimePoint.DataType, IsPrimary=false, IsFeature=true, DataFlags=EDataFlags.Fixed,SourceObject=targetNodeName, FeatureType=AnalysisFeatureType.LastTimePoint, DecimalPlaces=0},
                    new ColumnInfo(){TableID=tableID, Name=CDurationTime.Name , Caption=CDurationTime.Caption, Type=CDurationTime.DataType, IsPrimary=false, IsFeature=true, DataFlags=EDataFlags.Fixed,SourceObject=targetNodeName, FeatureType=AnalysisFeatureType.DurationTime, DecimalPlaces=2},
                    new ColumnInfo(){TableID=tableID, Name=CTotalDistance.Name , Caption=CTotalDistance.Caption, Type=CTotalDistance.DataType, IsPrimary=false, IsFeature=true, DataFlags=EDataFlags.Fixed,SourceObject=targetNodeName, FeatureType=AnalysisFeatureType.TotalDistance, DecimalPlaces=2},
                    new ColumnInfo(){TableID=tableID, Name=CNetDistance.Name , Caption=CNetDistance.Caption, Type=CNetDistance.DataType, IsPrimary=false, IsFeature=true, DataFlags=EDataFlags.Fixed,SourceObject=targetNodeName, FeatureType=AnalysisFeatureType.NetDistance, DecimalPlaces=2},
                    new ColumnInfo(){TableID=tableID, Name=CMaximumDistance.Name , Caption=CMaximumDistance.Caption, Type=CMaximumDistance.DataType, IsPrimary=false, IsFeature=true, DataFlags=EDataFlags.Fixed,SourceObject=targetNodeName, FeatureType=AnalysisFeatureType.MaximumDistance, DecimalPlaces=2},
                    new ColumnInfo(){TableID=tableID, Name=CConfinementRatio.Name , Caption=CConfinementRatio.Caption, Type=CConfinementRatio.DataType, IsPrimary=false, IsFeature=true, DataFlags=EDataFlags.Fixed,SourceObject=targetNodeName, FeatureType=AnalysisFeatureType.ConfinementRatio, DecimalPlaces=2},
                    new ColumnInfo(){TableID=tableID, Name=CAverageSpeed.Name , Caption=CAverageSpeed.Caption, Type=CAverageSpeed.DataType, IsPrimary=false, IsFeature=true, DataFlags=EDataFlags.Fixed,SourceObject=targetNodeName, FeatureType=AnalysisFeatureType.AverageSpeed, DecimalPlaces=2},
                    new ColumnInfo(){TableID=tableID, Name=CMeanNetDistanceSpeed.Name , Caption=CMeanNetDistanceSpeed.Caption, Type=CMeanNetDistanceSpeed.DataType, IsPrimary=false, IsFeature=true, DataFlags=EDataFlags.Fixed,SourceObject=targetNodeName, FeatureType=AnalysisFeatureType.MeanNetDistanceSpeed, DecimalPlaces=2},
                    new ColumnInfo(){TableID=tableID, Name=CLinearityOfForwardProgression.Name , Caption=CLinearityOfForwardProgression.Caption, Type=CLinearityOfForwardProgression.DataType, IsPrimary=false, IsFeature=true, DataFlags=EDataFlags.Fixed,SourceObject=targetNodeName, FeatureType=AnalysisFeatureType.LinearityOfForwardProgression, DecimalPlaces=2},

                };
        }

        /// <summary>
        /// Returns an empty list, not null, for a null table. Rows are converted one by one in
        /// table order, and a null result is skipped rather than added.
        /// </summary>
        internal static List<ObjectTrackingData> GetInstance(DataTable table)
        {
            List<ObjectTrackingData> t = new List<ObjectTrackingData>();

            if (table == null)
                return t;

            foreach (var row in table.Rows)
            {
                ObjectTrackingData t1 = GetInstance((DataRow)row);
                if (t1 != null)
                {
                    t.Add(t1);
                }

            }
            return t;

        }

        /// <summary>
        /// Returns null only for a null row. A missing column or a DBNull in any non-nullable
        /// column throws, because each value is cast directly.
        /// </summary>
        internal static ObjectTrackingData GetInstance(DataRow row)
        {
            if (row == null)
                return null;

            // Integer columns are unboxed as long and then narrowed, since that is how the row
            // supplies them. Times are parsed from text with DateTimeOffset.Parse, so a badly
            // formed string throws FormatException.
            var tmp = new ObjectTrackingData()
            {
                ID = (long)row[CID.Name],
                WellID = (int)(long)row[CWellID.Name],
                AreaIndex = (int)(long)row[CAreaIndex.Name],
                FieldIndex = (int)(long)row[CFieldIndex.Name],
                TreePath = (string)row[CTreePath.Name],
                StartTime = DateTimeOffset.Parse((string)row[CStartTime.Name]),
                EndTime = DateTimeOffset.Parse((string)row[CEndTime.Name]),
                StartCenterX = (double)row[CStartCenterX.Name],
                StartCenterY = (double)row[CStartCenterY.Name],
                StartCenterZ = (double)row[CStartCenterZ.Name],
                LastCenterX = (double)row[CLastCenterX.Name],
                LastCenterY = (double)row[CLastCenterY.Name],
                LastCenterZ = (double)row[CLastCenterZ.Name],
                Description = (string)row[CDescription.Name],

                Generation = (int)(long)row[CGeneration.Name],
                FirstTimePoint = (int)(long)row[CFirstTimePoint.Name],
                LastTimePoint = (int)(long)row[CLastTimePoint.Name],
                DurationTime = (double)row[CDurationTime.Name],
                TotalDistance = (double)row[CTotalDistance.Name],
                NetDistance = (double)row[CNetDistance.Name],
                MaximumDistance = (double)row[CMaximumDistance.Name],
                ConfinementRatio = (double)row[CConfinementRatio.Name],
                AverageSpeed = (double)row[CAverageSpeed.Name],
                MeanNetDistanceSpeed = (double)row[CMeanNetDistanceSpeed.Name],
                LinearityOfForwardProgression = (double)row[CLinearityOfForwardProgression.Name]

            };

            // Nullable columns are set only when they hold a value. On DBNull the key stays absent
            // and the getters return 0, which differs from the array-based overload, where null is
            // stored explicitly.
            if (!(row[CRootID.Name] is System.DBNull))
            {
                tmp.RootID = (long)row[CRootID.Name];
            }
            if (!(row[CParentID.Name] is System.DBNull))
            {
                tmp.ParentID = (long)row[CParentID.Name];
            }
            if (!(row[CZIndex.Name] is System.DBNull))
            {
                tmp.ZIndex = (int)(long)row[CZIndex.Name];
            }
            return tmp;

        }
        /// <summary>
        /// Reads every remaining row of the reader. The reader is advanced to its end but not
        /// closed here, so its owner must dispose it. A null reader gives an empty list.
        /// </summary>
        internal static List<ObjectTrackingData> GetInstance(DbDataReader reader, int table_ID, string targetNodeName)
        {
            List<ObjectTrackingData> t = new List<ObjectTrackingData>();

            if (reader == null)
            {
                return t;
            }

            // Maps each column name to its position in the reader, using the column list from
            // GetColumnsInfo. The mapping is built once and reused for every row.
            Dictionary<string, int> columnDic = ColumnInfo.GetColumnToIndexDic(reader, GetColumnsInfo(table_ID, targetNodeName));

            while (reader.Read())
            {
                // The array has one slot per mapped column. GetValues copies at most that many
                // leading fields, so every mapped position must be smaller than the map's count,
                // or the row lookup below fails.
                var row = new object[columnDic.Count];
                reader.GetValues(row);

                ObjectTrackingData t1 = GetInstance(row, columnDic);
                if (t1 != null)
                {
                    t.Add(t1);
                }
            }

            return t;

        }

        /// <summary>
        /// Same conversion as the DataRow overload, but by position through columnToIndexDic. A
        /// name missing from the map throws KeyNotFoundException. Only a null array yields null.
        /// </summary>
        internal static ObjectTrackingData GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
        {
            if (values == null)
                return null;

            var tmp = new ObjectTrackingData()
            {
                ID = (long)values[columnToIndexDic[CID.Name]],
                WellID = (int)(long)values[columnToIndexDic[CWellID.Name]],
                AreaIndex = (int)(long)values[columnToIndexDic[CAreaIndex.Name]],
                FieldIndex = (int)(long)values[columnToIndexDic[CFieldIndex.Name]],
                TreePath = (string)values[columnToIndexDic[CTreePath.Name]],
                StartTime = DateTimeOffset.Parse((string)values[columnToIndexDic[CStartTime.Name]]),
                EndTime = DateTimeOffset.Parse((string)values[columnToIndexDic[CEndTime.Name]]),
                StartCenterX = (double)values[columnToIndexDic[CStartCenterX.Name]],
                StartCenterY = (double)values[columnToIndexDic[CStartCenterY.Name]],
                StartCenterZ = (double)values[columnToIndexDic[CStartCenterZ.Name]],
                LastCenterX = (double)values[columnToIndexDic[CLastCenterX.Name]],
                LastCenterY = (double)values[columnToIndexDic[CLastCenterY.Name]],
                LastCenterZ = (double)values[columnToIndexDic[CLastCenterZ.Name]],
                Description = (string)values[columnToIndexDic[CDescription.Name]],

                Generation = (int)(long)values[columnToIndexDic[CGeneration.Name]],
                FirstTimePoint = (int)(long)values[columnToIndexDic[CFirstTimePoint.Name]],
                LastTimePoint = (int)(long)values[columnToIndexDic[CLastTimePoint.Name]],
                DurationTime = (double)values[columnToIndexDic[CDurationTime.Name]],
                TotalDistance = (double)values[columnToIndexDic[CTotalDistance.Name]],
                NetDistance = (double)values[columnToIndexDic[CNetDistance.Name]],
                MaximumDistance = (double)values[columnToIndexDic[CMaximumDistance.Name]],
                ConfinementRatio = (double)values[columnToIndexDic[CConfinementRatio.Name]],
                AverageSpeed = (double)values[columnToIndexDic[CAverageSpeed.Name]],
                MeanNetDistanceSpeed = (double)values[columnToIndexDic[CMeanNetDistanceSpeed.Name]],
                LinearityOfForwardProgression = (double)values[columnToIndexDic[CLinearityOfForwardProgression.Name]]


            };

            // Both DBNull and a plain null count as no value here. In that case the key is stored
            // with null rather than left out, and the RootID, ParentID and ZIndex getters all read
            // such an entry as 0.
            var rootID = values[columnToIndexDic[CRootID.Name]];
            if (!(rootID is System.DBNull) && rootID != null)
            {
                tmp.RootID = (long)rootID;
            }
            else
            {
                tmp.dataDic[CRootID.Name] = null;
            }

            var parentID = values[columnToIndexDic[CParentID.Name]];
            if (!(parentID is System.DBNull) && parentID != null)
            {
                tmp.ParentID = (long)parentID;
            }
            else
            {
                tmp.dataDic[CParentID.Name] = null;
            }

            var zIndex = values[columnToIndexDic[CZIndex.Name]];
            if (!(zIndex is System.DBNull) && zIndex != null)
            {
                tmp.ZIndex = (int)(long)zIndex;
            }
            else
            {
                tmp.dataDic[CZIndex.Name] = null;
            }
            return tmp;
        }

        /// <summary>
        /// Builds the column values for writing this record. ZIndex is added conditionally and ID
        /// only when assigned; every other column is always added, using the property defaults when
        /// keys are missing.
        /// </summary>
        internal List<IColumnValue> GetColumnValue()
        {
            List<IColumnValue> t = new List<IColumnValue>();
            // IDs of 0 or below are left out so the auto-increment key can supply one. This is why
            // the default of 0 from the ID getter marks a record that has not been stored yet.
            if (this.ID > 0)
            {
                t.Add(CID.ToColumnValue(this.ID));
            }

            t.Add(CWellID.ToColumnValue(this.WellID));
            t.Add(CAreaIndex.ToColumnValue(this.AreaIndex));
            t.Add(CFieldIndex.ToColumnValue(this.FieldIndex));
            // ZIndex is included only if its key exists and holds a non-null value. Otherwise the
            // column is left out and can stay NULL. The raw boxed entry is passed through, not the
            // property.
            if (this.dataDic.ContainsKey(CZIndex.Name))
            {
                if (this.dataDic[CZIndex.Name] != null)
                {
                    t.Add(CZIndex.ToColumnValue(this.dataDic[CZIndex.Name])); 
                }
            }
            // These are always written through their getters. A record loaded with a NULL root or
            // parent is therefore written back with 0, not NULL.
            t.Add(CRootID.ToColumnValue(this.RootID));
            t.Add(CParentID.ToColumnValue(this.ParentID));
            t.Add(CTreePath.ToColumnValue(this.TreePath));
            t.Add(CStartTime.ToColumnValue(this.StartTime));
            t.Add(CEndTime.ToColumnValue(this.EndTime));
            t.Add(CStartCenterX.ToColumnValue(this.StartCenterX));
            t.Add(CStartCenterY.ToColumnValue(this.StartCenterY));
            t.Add(CStartCenterZ.ToColumnValue(this.StartCenterZ));
            t.Add(CLastCenterX.ToColumnValue(this.LastCenterX));
            t.Add(CLastCenterY.ToColumnValue(this.LastCenterY));
            t.Add(CLastCenterZ.ToColumnValue(this.LastCenterZ));
            t.Add(CDescription.ToColumnValue(this.Description));

            t.Add(CGeneration.ToColumnValue(this.Generation));
            t.Add(CFirstTimePoint.ToColumnValue(this.FirstTimePoint));
            t.Add(CLastTimePoint.ToColumnValue(this.LastTimePoint));
            t.Add(CDurationTime.ToColumnValue(this.DurationTime));
            t.Add(CTotalDistance.ToColumnValue(this.TotalDistance));
            t.Add(CNetDistance.ToColumnValue(this.NetDistance));
            t.Add(CMaximumDistance.ToColumnValue(this.MaximumDistance));
            t.Add(CConfinementRatio.ToColumnValue(this.ConfinementRatio));
            t.Add(CAverageSpeed.ToColumnValue(this.AverageSpeed));
            t.Add(CMeanNetDistanceSpeed.ToColumnValue(this.MeanNetDistanceSpeed));
            t.Add(CLinearityOfForwardProgression.ToColumnValue(this.LinearityOfForwardProgression));

            return t;

        }
        /// <summary>
        /// Lists every public readable instance property as "Name=value, " and then appends the
        /// full type name. Dictionary-valued properties print their type name, not their contents.
        /// If any getter throws, for example because of a wrongly typed dataDic entry, GetValue
        /// rethrows it wrapped in TargetInvocationException.
        /// </summary>
        public override string ToString()
        {
            Type t = this.GetType();
            StringBuilder buf = new StringBuilder();
            // The order of GetProperties is not guaranteed, so the text is for display and must
            // not be parsed.
            foreach (PropertyInfo pi in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (pi.CanRead)
                {
                    buf.Append(pi.Name + "=" + pi.GetValue(this) + ", ");
                }
            }
            // The type name closes the string, so the last property is followed by ", " before it,
            // for example "..., Description=,
            // Welbetor.LS.PFAnalysis.DBManager.ObjectTrackingData".
            buf.Append(t.FullName);
            return buf.ToString();
        }
    }


}
