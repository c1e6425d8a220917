/*
 * Maps rows of the MeasurementBlock table to objects and back. The static column definitions drive
 * all four directions: GetTableStructure builds the schema, the GetInstance overloads read from a
 * DataTable, a DataRow, a DbDataReader or a raw value array, and GetColumnValue produces the
 * values to write. Well, channel and Timelaps lists are loaded lazily through the parent
 * MeasurementMetaData using this block's ID, then cached. Image queries turn a column and row into
 * a sample-container well, then into this block's measurement well, before handing off to the
 * parent. The reader overload uses the cached tableStructure, so GetTableStructure must have run
 * before it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFData.MetaData
{
	/// <summary>
	/// Identity is the ID alone, so two instances with the same ID compare equal and hash alike
	/// even when every other property differs.
	/// </summary>
	public class MeasurementBlock : IEquatable<MeasurementBlock>
	{
		/// <summary>
		/// Becomes TableStructure.TableName in GetTableStructure.
		/// </summary>
		public const string Table_Name = "MeasurementBlock";

		/// <summary>
		/// Each definition pairs a database column name with a CLR type. The same Name string is
		/// the DataRow key, the reader column-map key and the ColumnDic key, so renaming one here
		/// changes all three at once. Int columns are read back as Int64 and bool columns as
		/// decimal (see GetInstance).
		/// </summary>
		internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int));
		internal static readonly ColumnDefine CName = new ColumnDefine("Name", typeof(string));
		internal static readonly ColumnDefine CDescription = new ColumnDefine("Description", typeof(string));
		internal static readonly ColumnDefine CType = new ColumnDefine("Type", typeof(int));
		internal static readonly ColumnDefine CWMin = new ColumnDefine("WMin", typeof(int));
		internal static readonly ColumnDefine CWMax = new ColumnDefine("WMax", typeof(int));
		internal static readonly ColumnDefine CAMin = new ColumnDefine("AMin", typeof(int));
		internal static readonly ColumnDefine CAMax = new ColumnDefine("AMax", typeof(int));
		internal static readonly ColumnDefine CFMin = new ColumnDefine("FMin", typeof(int));
		internal static readonly ColumnDefine CFMax = new ColumnDefine("FMax", typeof(int));
		internal static readonly ColumnDefine CTMin = new ColumnDefine("TMin", typeof(int));
		internal static readonly ColumnDefine CTMax = new ColumnDefine("TMax", typeof(int));
		internal static readonly ColumnDefine CZMin = new ColumnDefine("ZMin", typeof(int));
		internal static readonly ColumnDefine CZMax = new ColumnDefine("ZMax", typeof(int));
		internal static readonly ColumnDefine CCMin = new ColumnDefine("CMin", typeof(int));
		internal static readonly ColumnDefine CCMax = new ColumnDefine("CMax", typeof(int));
		internal static readonly ColumnDefine CIsHighSpeedLive = new ColumnDefine("IsHighSpeedLive", typeof(bool));
		internal static readonly ColumnDefine COverlapPixelX = new ColumnDefine("OverlapPixelX", typeof(int));
		internal static readonly ColumnDefine COverlapPixelY = new ColumnDefine("OverlapPixelY", typeof(int));
		internal static readonly ColumnDefine CIsVariableOverlapPixel = new ColumnDefine("IsVariableOverlapPixel", typeof(bool));
		internal static readonly ColumnDefine CIsSameField = new ColumnDefine("IsSameField", typeof(bool));

		/// <summary>
		/// Built once by GetTableStructure and reused after that. GetInstance(DbDataReader) passes
		/// this field straight to GetColumnToIndexDic, so it must be set before any reader is
		/// parsed.
		/// </summary>
		internal static TableStructure tableStructure;

		private int id;
		private string name;
		private string description;
		private MeasurementBlockType type;
		private int wMin;
		private int wMax;
		private int aMin;
		private int aMax;
		private int fMin;
		private int fMax;
		private int tMin;
		private int tMax;
		private int zMin;
		private int zMax;
		private int cMin;
		private int cMax;
		private bool isHighSpeedLive;
		private int overlapPixelX;
		private int overlapPixelY;
		/// <summary>
		/// New instances start with both flags true. Rows read from the database overwrite them,
		/// and GetColumnValue always writes them.
		/// </summary>
		private bool isVariableOverlapPixel = true;
		private bool isSameField = true;

		/// <summary>
		/// Null on a standalone instance. In that case the lazy lists stay null and the image
		/// queries return 0 or an empty list.
		/// </summary>
		private MeasurementMetaData parent;

		/// <summary>
		/// Each list is null until its property is first read with a parent present. After that the
		/// cached list is returned and never reloaded.
		/// </summary>
		private List<MeasurementWell> wellList;
		private List<Channel> channelList;
		private List<Timelaps> timelapsList;

		private bool isTile;
		private bool isTReg;

		~MeasurementBlock()
		{
			this.parent = null;
		}

		#region	Constructors
		public MeasurementBlock()
		{
		}
		#endregion

		#region	Public Property
		/// <summary>
		/// Key for equality, hashing and every child lookup through the parent. GetColumnValue
		/// writes it only when it is positive.
		/// </summary>
		public virtual int ID
		{
			get
			{
				return this.id;
			}
			set
			{
				this.id = value;
			}
		}

		public virtual string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public virtual string Description
		{
			get
			{
				return this.description;
			}
			set
			{
				this.description = value;
			}
		}

		/// <summary>
		/// Stored as an int column. GetInstance casts the stored number back to the enum without
		/// checking that it is defined.
		/// </summary>
		public virtual MeasurementBlockType Type
		{
			get
			{
				return this.type;
			}
			set
			{
				this.type = value;
			}
		}
		public virtual int WMin
		{
			get
			{
				return this.wMin;
			}
			set
			{
				this.wMin = value;
			}
		}
		public virtual int WMax
		{
			get
			{
				return this.wMax;
			}
			set
			{
				this.wMax = value;
			}
		}

		public virtual int AMin
		{
			get
			{
				return this.aMin;
			}
			set
			{
				this.aMin = value;
			}
		}
		public virtual int AMax
		{
			get
			{
				return this.aMax;
			}
			set
			{
				this.aMax = value;
			}
		}

		public virtual int FMin
		{
			get
			{
				return this.fMin;
			}
			set
			{
				this.fMin = value;
			}
		}
		public virtual int FMax
		{
			get
			{
				return this.fMax;
			}
			set
			{
				this.fMax = value;
			}
		}

		public virtual int TMin
		{
			get
			{
				return this.tMin;
			}
			set
			{
				this.tMin = value;
			}
		}
		public virtual int TMax
		{
			get
			{
				return this.tMax;
			}
			set
			{
				this.tMax = value;
			}
		}

		public virtual int ZMin
		{
			get
			{
				return this.zMin;
			}
			set
			{
				this.zMin = value;
			}
		}
		public virtual int ZMax
		{
			get
			{
				return this.zMax;
			}
			set
			{
				this.zMax = value;
			}
		}

		public virtual int CMin
		{
			get
			{
				return this.cMin;
			}
			set
			{
				this.cMin = value;
			}
		}
		public virtual int CMax
		{
			get
			{
				return this.cMax;
			}
			set
			{
				this.cMax = value;
			}
		}

		public virtual bool IsHighSpeedLive
		{
			get
			{
				return this.isHighSpeedLive;
			}
			set
			{
				this.isHighSpeedLive = value;
			}
		}


		public virtual int OverlapPixelX
		{
			get
			{
				return this.overlapPixelX;
			}
			set
			{
				this.overlapPixelX = value;
			}
		}
		public virtual int OverlapPixelY
		{
			get
			{
				return this.overlapPixelY;
			}
			set
			{
				this.overlapPixelY = value;
			}
		}

		public virtual bool IsVariableOverlapPixel
		{
			get
			{
				return this.isVariableOverlapPixel;
			}
			set
			{
				this.isVariableOverlapPixel = value;
			}
		}
		public virtual bool IsSameField
		{
			get
			{
				return this.isSameField;
			}
			set
			{
				this.isSameField = value;
			}
		}

		/// <summary>
		/// Only this assembly can attach a parent. Attaching one later still allows the lazy lists
		/// to load, because a null result with no parent is not cached.
		/// </summary>
		public virtual MeasurementMetaData Parent
		{
			get
			{
				return this.parent;
			}
			internal set
			{
				this.parent = value;
			}
		}

		/// <summary>
		/// Loads on first access. If ID is changed after the first successful load, the list still
		/// holds the wells fetched for the old ID.
		/// </summary>
		public virtual List<MeasurementWell> WellList
		{
			get
			{
				if (this.wellList == null && this.parent != null)
				{
					this.wellList = this.parent.GetMeasurementWellList(this.ID);
				}
				return this.wellList;
			}
		}

		/// <summary>
		/// Same lazy pattern, using the parent's GetChannelListInFullItem keyed by ID.
		/// </summary>
		public virtual List<Channel> ChannelList
		{
			get
			{
				if (this.channelList == null && this.parent != null)
				{
					this.channelList = this.parent.GetChannelListInFullItem(this.ID);
				}
				return this.channelList;
			}
		}


		/// <summary>
		/// Same lazy pattern, using the parent's GetTimelapsList keyed by ID.
		/// </summary>
		public virtual List<Timelaps> TimelapsList
		{
			get
			{
				if (this.timelapsList == null && this.parent != null)
				{
					this.timelapsList = this.parent.GetTimelapsList(this.ID);
				}
				return this.timelapsList;
			}
		}

		public virtual bool IsTile
		{
			get
			{
				return this.isTile;
			}
			set
			{

			}
		}

		public virtual bool IsTReg
		{
			get
			{
				return this.isTReg;
			}
			set
			{

			}
		}

		/// <summary>
		/// Resolves a plate position in two steps before counting. First it finds the
		/// sample-container well at (col, row), then the entry in this block's WellList with that
		/// well's ID. Any missing step returns 0 instead of throwing. SingleOrDefault throws
		/// InvalidOperationException if more than one well matches. The nullable filters and
		/// projection pass through unchanged.
		/// </summary>
		public virtual int GetImageCount(int col, int row, int? area, int? field, int? time, int? z, int? ch, string projection)
		{
			if (this.parent == null)
			{
				return 0;
			}

			var well = this.parent.SampleContainer.WellList.SingleOrDefault(item => item.Row == row && item.Column == col);
			if (well == null)
			{
				return 0;
			}
			// Reading WellList here may trigger its lazy load from the parent.
			var mesureWell = this.WellList.SingleOrDefault(item => item.WellID == well.ID);
			if (mesureWell == null)
			{
				return 0;
			}
			// mesureWell.WellID equals well.ID at this point, so the parent receives the
			// sample-container well ID.
			return this.parent.GetImageCount(this.ID, mesureWell.WellID, area, field, time, z, ch, projection);
		}

		/// <summary>
		/// Uses the same two-step lookup as GetImageCount, but returns an empty list instead of 0
		/// when the parent, the well or the measurement well is missing.
		/// </summary>
		public virtual List<ImageInfo> GetImageFileList(int col, int row, int? area, int? field, int? time, int? z, int? ch, string projection)
		{
			if (this.parent == null)
			{
				return new List<ImageInfo>();
			}

			var well = this.parent.SampleContainer.WellList.SingleOrDefault(item => item.Row == row && item.Column == col);
			if (well == null)
			{
				return new List<ImageInfo>();
			}
			var mesureWell = this.WellList.SingleOrDefault(item => item.WellID == well.ID);
			if (mesureWell == null)
			{
				return new List<ImageInfo>();
			}
			return this.parent.GetImageFileListInSubItem(this.ID, mesureWell.WellID, area, field, time, z, ch, projection);
		}
		#endregion

		#region Public Method
		/// <summary>
		/// The hash is taken from ID, so changing ID while the instance sits in a HashSet or as a
		/// dictionary key makes it unfindable.
		/// </summary>
		public override int GetHashCode()
		{
			return ID.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			// A null or differently typed object gives false before the typed overload is reached.
			return (obj is MeasurementBlock) && this.Equals((MeasurementBlock)obj);
		}

		/// <summary>
		/// other must be non-null, because its id field is read directly.
		/// </summary>
		public bool Equals(MeasurementBlock other)
		{
			return this.id == other.id;
		}
		#endregion
		#region	Internal / Private
		/// <summary>
		/// Returns the cached structure when present. Otherwise it builds one where ID is an
		/// auto-increment, non-null primary key, Name and Description are explicitly nullable, and
		/// every other column keeps ColumnStructure's default nullability.
		/// </summary>
		internal static TableStructure GetTableStructure()
		{
			if (tableStructure != null)
			{
				return tableStructure;
			}

			var structure = new TableStructure { TableName = Table_Name };
			var pkStructure = new ColumnStructure
			{
				ColumnName = CID.Name,
				ColumnType = CID.DBStructureType,
				IsAutoIncrement = true,
				IsIdentity = true,
				IsNullValue = false,
				IsPrimaryKey = true
			};
			// The key column goes into both PrimaryKeyList and ColumnDic, so column-name lookups
			// find it like any other column.
			structure.PrimaryKeyList.Add(pkStructure);
			structure.ColumnDic.Add(CID.Name, pkStructure);
			structure.ColumnDic.Add(CName.Name, new ColumnStructure { ColumnName = CName.Name, ColumnType = CName.DBStructureType, IsNullValue = true });
			structure.ColumnDic.Add(CDescription.Name, new ColumnStructure { ColumnName = CDescription.Name, ColumnType = CDescription.DBStructureType, IsNullValue = true });
			structure.ColumnDic.Add(CType.Name, new ColumnStructure { ColumnName = CType.Name, ColumnType = CType.DBStructureType });

			structure.ColumnDic.Add(CWMin.Name, new ColumnStructure { ColumnName = CWMin.Name, ColumnType = CWMin.DBStructureType });
			structure.ColumnDic.Add(CWMax.Name, new ColumnStructure { ColumnName = CWMax.Name, ColumnType = CWMax.DBStructureType });

			structure.ColumnDic.Add(CAMin.Name, new ColumnStructure { ColumnName = CAMin.Name, ColumnType = CAMin.DBStructureType });
			structure.ColumnDic.Add(CAMax.Name, new ColumnStructure { ColumnName = CAMax.Name, ColumnType = CAMax.DBStructureType });

			structure.ColumnDic.Add(CFMin.Name, new ColumnStructure { ColumnName = CFMin.Name, ColumnType = CFMin.DBStructureType });
			structure.ColumnDic.Add(CFMax.Name, new ColumnStructure { ColumnName = CFMax.Name, ColumnType = CFMax.DBStructureType });

			structure.ColumnDic.Add(CTMin.Name, new ColumnStructure { ColumnName = CTMin.Name, ColumnType = CTMin.DBStructureType });
			structure.ColumnDic.Add(CTMax.Name, new ColumnStructure { ColumnName = CTMax.Name, ColumnType = CTMax.DBStructureType });

			structure.ColumnDic.Add(CZMin.Name, new ColumnStructure { ColumnName = CZMin.Name, ColumnType = CZMin.DBStructureType });
			structure.ColumnDic.Add(CZMax.Name, new ColumnStructure { ColumnName = CZMax.Name, ColumnType = CZMax.DBStructureType });

			structure.ColumnDic.Add(CCMin.Name, new ColumnStructure { ColumnName = CCMin.Name, ColumnType = CCMin.DBStructureType });
			structure.ColumnDic.Add(CCMax.Name, new ColumnStructure { ColumnName = CCMax.Name, ColumnType = CCMax.DBStructureType });
            structure.ColumnDic.Add(CIsHighSpeedLive.Name, new ColumnStructure { ColumnName = CIsHighSpeedLive.Name, ColumnType = CIsHighSpeedLive.DBStructureType });

            structure.ColumnDic.Add(COverlapPixelX.Name, new ColumnStructure { ColumnName = COverlapPixelX.Name, ColumnType = COverlapPixelX.DBStructureType });
            structure.ColumnDic.Add(COverlapPixelY.Name, new ColumnStructure { ColumnName = COverlapPixelY.Name, ColumnType = COverlapPixelY.DBStructureType });

            structure.ColumnDic.Add(CIsVariableOverlapPixel.Name, new ColumnStructure { ColumnName = CIsVariableOverlapPixel.Name, ColumnType = CIsVariableOverlapPixel.DBStructureType });
            structure.ColumnDic.Add(CIsSameField.Name, new ColumnStructure { ColumnName = CIsSameField.Name, ColumnType = CIsSameField.DBStructureType });
            
			tableStructure = structure;

			return structure;
		}

		/// <summary>
		/// A null table gives an empty list. A row is dropped only when GetInstance(row) returns
		/// null, which happens only for a null row.
		/// </summary>
		internal static List<MeasurementBlock> GetInstance(DataTable table)
		{
			var list = new List<MeasurementBlock>();
			if (table == null)
			{
				return list;
			}

			foreach (DataRow row in table.Rows)
			{
				var item = GetInstance(row);
				if (item != null)
				{
					list.Add(item);
				}
			}
			return list;
		}

		/// <summary>
		/// Integer cells must arrive boxed as Int64. They are unboxed to Int64 and then narrowed to
		/// int, because unboxing directly to int would throw InvalidCastException. Bool columns
		/// must arrive as decimal, and any value above zero counts as true: 1 gives true, 0 or -1
		/// gives false. Every non-text column must be non-null.
		/// </summary>
		internal static MeasurementBlock GetInstance(DataRow row)
		{
			if (row == null)
			{
				return null;
			}
			var instance = new MeasurementBlock
			{
				ID = (int)(Int64)row[CID.Name],
				Type = (MeasurementBlockType)(int)(Int64)row[CType.Name],
				WMin = (int)(Int64)row[CWMin.Name],
				WMax = (int)(Int64)row[CWMax.Name],
				AMin = (int)(Int64)row[CAMin.Name],
				AMax = (int)(Int64)row[CAMax.Name],
				FMin = (int)(Int64)row[CFMin.Name],
				FMax = (int)(Int64)row[CFMax.Name],
				TMin = (int)(Int64)row[CTMin.Name],
				TMax = (int)(Int64)row[CTMax.Name],
				ZMin = (int)(Int64)row[CZMin.Name],
				ZMax = (int)(Int64)row[CZMax.Name],
				CMin = (int)(Int64)row[CCMin.Name],
				CMax = (int)(Int64)row[CCMax.Name],
                IsHighSpeedLive = ((decimal)row[CIsHighSpeedLive.Name] > decimal.Zero)?true:false,
                OverlapPixelX = (int)(Int64)row[COverlapPixelX.Name],
                OverlapPixelY = (int)(Int64)row[COverlapPixelY.Name],
                IsVariableOverlapPixel = ((decimal)row[CIsVariableOverlapPixel.Name] > decimal.Zero)?true:false,
                IsSameField = ((decimal)row[CIsSameField.Name] > decimal.Zero)?true:false,
            };
			// When a cell is DBNull, Name or Description is left null. This is also how
			// GetColumnValue later omits it.
			if (row[CName.Name] is DBNull == false)
			{
				instance.Name = (string)row[CName.Name];
			}
			if (row[CDescription.Name] is DBNull == false)
			{
				instance.Description = (string)row[CDescription.Name];
			}
			return instance;
		}

        /// <summary>
        /// Builds a column-name-to-ordinal map from tableStructure and the reader, then copies each
        /// row into an array sized by that map. The values are read by ordinal, not by position in
        /// the table definition.
        /// </summary>
        internal static List<MeasurementBlock> GetInstance(DbDataReader reader)
        {
            var list = new List<MeasurementBlock>();
            if (reader == null)
            {
                return list;
            }
            var columnCount = DatabaseAccessor.GetColumnToIndexDic(tableStructure,reader);
            while (reader.Read())
            {
                var values = new object[columnCount.Count()];
                // GetValues fills at most the array's length, so ordinals beyond the map's entry
                // count are not copied.
                reader.GetValues(values);
                var item = GetInstance(values, columnCount);
                if (item != null)
                {
                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// Uses the same conversions as the DataRow overload, but looks up positions through the
        /// map. A column missing from the map throws KeyNotFoundException.
        /// </summary>
        internal static MeasurementBlock GetInstance(object[] values, Dictionary<string,int> columnToIndexDic)
        {
            if (values == null)
            {
                return null;
            }
            var instance = new MeasurementBlock
            {
                ID = (int)(Int64)values[columnToIndexDic[CID.Name]],
                Type = (MeasurementBlockType)(int)(Int64)values[columnToIndexDic[CType.Name]],
                WMin = (int)(Int64)values[columnToIndexDic[CWMin.Name]],
                WMax = (int)(Int64)values[columnToIndexDic[CWMax.Name]],
                AMin = (int)(Int64)values[columnToIndexDic[CAMin.Name]],
                AMax = (int)(Int64)values[columnToIndexDic[CAMax.Name]],
                FMax = (int)(Int64)values[columnToIndexDic[CFMax.Name]],
                FMin = (int)(Int64)values[columnToIndexDic[CFMin.Name]],
                TMin = (int)(Int64)values[columnToIndexDic[CTMin.Name]],
                TMax = (int)(Int64)values[columnToIndexDic[CTMax.Name]],
                ZMin = (int)(Int64)values[columnToIndexDic[CZMin.Name]],
                ZMax = (int)(Int64)values[columnToIndexDic[CZMax.Name]],
                CMin = (int)(Int64)values[columnToIndexDic[CCMin.Name]],
                CMax = (int)(Int64)values[columnToIndexDic[CCMax.Name]],
                IsHighSpeedLive = ((decimal)values[columnToIndexDic[CIsHighSpeedLive.Name]] > decimal.Zero)?true:false,
                OverlapPixelX = (int)(Int64)values[columnToIndexDic[COverlapPixelX.Name]],
                OverlapPixelY = (int)(Int64)values[columnToIndexDic[COverlapPixelY.Name]],
                IsVariableOverlapPixel = ((decimal)values[columnToIndexDic[CIsVariableOverlapPixel.Name]] > decimal.Zero)?true:false,
                IsSameField = ((decimal)values[columnToIndexDic[CIsSameField.Name]] > decimal.Zero)?true:false,
            };
            var nameValue = values[columnToIndexDic[CName.Name]];
            // Checks for plain null as well as DBNull, because an array slot the reader never
            // filled stays null.
            if (nameValue is DBNull == false && nameValue != null)
            {
                instance.Name = (string)nameValue;
            }
            var descValue = values[columnToIndexDic[CDescription.Name]];
            if (descValue is DBNull == false && descValue != null)
            {
                instance.Description = (string)descValue;
            }
            return instance;
        }

        /// <summary>
        /// Lists the values to write. ID is included only when positive, so a new block with ID 0
        /// omits it and leaves the key to auto-increment. Name and Description are omitted when
        /// null. For example, ID 0 with a null name and description yields 18 entries, while a
        /// positive ID with both strings yields all 21.
        /// </summary>
        internal List<IColumnValue> GetColumnValue()
		{
			var list = new List<IColumnValue>();
			if (ID > 0)
			{
				list.Add(CID.ToColumnValue(this.id));
			}
			list.Add(CType.ToColumnValue((int)this.type));
			list.Add(CWMin.ToColumnValue(this.wMin));
			list.Add(CWMax.ToColumnValue(this.wMax));
			list.Add(CAMin.ToColumnValue(this.aMin));
			list.Add(CAMax.ToColumnValue(this.aMax));
			list.Add(CFMin.ToColumnValue(this.fMin));
			list.Add(CFMax.ToColumnValue(this.fMax));
			list.Add(CTMin.ToColumnValue(this.tMin));
			list.Add(CTMax.ToColumnValue(this.tMax));
			list.Add(CZMin.ToColumnValue(this.zMin));
			list.Add(CZMax.ToColumnValue(this.zMax));
			list.Add(CCMin.ToColumnValue(this.cMin));
			list.Add(CCMax.ToColumnValue(this.cMax));
            list.Add(CIsHighSpeedLive.ToColumnValue(this.isHighSpeedLive));
		    // The two overlap values are read through their virtual properties, unlike the
		    // neighbouring columns, so a subclass override changes what is written for them.
		    list.Add(COverlapPixelX.ToColumnValue(this.OverlapPixelX));
		    list.Add(COverlapPixelY.ToColumnValue(this.OverlapPixelY));
            list.Add(CIsVariableOverlapPixel.ToColumnValue(this.isVariableOverlapPixel));
            list.Add(CIsSameField.ToColumnValue(this.isSameField));
            if (this.name != null)
			{
				list.Add(CName.ToColumnValue(this.name));
			}
			if (this.description != null)
			{
				list.Add(CDescription.ToColumnValue(this.description));
			}
			return list;
		}

		/// <summary>
		/// クラスのプロパティをテキスト化する(デバグ用)
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Walks all public instance properties by reflection and appends "Name=value, " for
			// each readable one, then the full type name. Reading WellList, ChannelList and
			// TimelapsList here triggers their lazy loads when a parent is attached. The order
			// follows GetProperties, which does not guarantee declaration order.
			Type t = this.GetType();
			System.Reflection.PropertyInfo[] pi = t.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (var item in pi)
			{
				if (item.CanRead == true)
				{
					// A null property value is concatenated as an empty string, giving for example
					// "Name=, ".
					sb.Append(item.Name + "=" + item.GetValue(this) +", ");
				}
			}
			sb.Append(t.FullName);

			return sb.ToString();
		}
		#endregion
	}
}
