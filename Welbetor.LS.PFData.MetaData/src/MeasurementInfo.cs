/*
 * Holds metadata about one measurement and maps it to and from a four-column table (ID, Name,
 * Type, Value) in which each non-null property becomes one row. GetTableStructure builds that
 * schema once and caches it in a static field. GetDBInsertValue flattens the set properties into
 * four parallel arrays keyed by column name. GetInstance reads rows back and routes each Value to
 * a private setter named after the row's Name with "DB" appended. That setter parses the text into
 * the typed public property.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFData.MetaData {
   public class MeasurementInfo {
      #region interface for DB

      /// <summary>
      /// Column definitions shared by the schema builder, the insert dictionary keys and the row
      /// lookups in GetInstance, so renaming one keeps all three in step.
      /// </summary>
      internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(Int32));
      internal static readonly ColumnDefine CName = new ColumnDefine("Name", typeof(String));
      internal static readonly ColumnDefine CType = new ColumnDefine("Type", typeof(Type), typeof(String));
      internal static readonly ColumnDefine CValue = new ColumnDefine("Value", typeof(String));

      /// <summary>
      /// Null until GetTableStructure first runs; it then holds the schema that every later call
      /// returns.
      /// </summary>
      internal static TableStructure tableStructure;

      /// <summary>
      /// After the first call, every caller receives the same cached TableStructure instance, so
      /// changes made to it by one caller are seen by all.
      /// </summary>
      internal static TableStructure GetTableStructure() {
         if (tableStructure != null) {
            return tableStructure;
         }
         TableStructure result = new TableStructure() { TableName = Table_Name };
         // ID is the only primary key entry; the other three columns are added below with default
         // flags.
         ColumnStructure id = new ColumnStructure() { ColumnName = CID.Name, ColumnType = CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
         result.PrimaryKeyList.Add(id);
         result.ColumnDic.Add(CID.Name, id);
         result.ColumnDic.Add(CName.Name, new ColumnStructure() { ColumnName = CName.Name, ColumnType = CName.DBStructureType });
         result.ColumnDic.Add(CType.Name, new ColumnStructure() { ColumnName = CType.Name, ColumnType = CType.DBStructureType });
         result.ColumnDic.Add(CValue.Name, new ColumnStructure() { ColumnName = CValue.Name, ColumnType = CValue.DBStructureType });

         tableStructure = result;

         return result;

      }

      /// <summary>
      /// A null table yields null. An empty table yields an instance whose nullable properties are
      /// null and whose LastTimePoint is 0.
      /// </summary>
      internal static MeasurementInfo GetInstance(DataTable table) {
         if (table == null) {
            return null;
         }
         MeasurementInfo obj = new MeasurementInfo();
         Type objType = obj.GetType();
         foreach (DataRow row in table.Rows) {
            // Name must match a property that has a private "DB" setter; for example, the Name
            // "TotalImageCount" is routed to TotalImageCountDB.
            string name = (String)row[CName.Name];
            Type type = Type.GetType((String)row[CType.Name]);
            // The value goes to the setter unconverted, and every DB setter takes String, so
            // stored values must come back as strings.
            object val = row[CValue.Name];
            // NonPublic is needed because the DB setters are private. Rows are applied in table
            // order, so if a Name appears twice, the later row's value is kept.
            objType.GetProperty(name + "DB", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(obj, val);
         }

         return obj;
      }

      /// <summary>
      /// Index i across the four arrays forms one row. Null properties are skipped and produce no
      /// row, so GetInstance leaves them null when reading back. Example: with only MeasurementID
      /// "M1" and LastTimePoint 5 set, the ID array is [1, 11], the names are ["MeasurementID",
      /// "LastTimePoint"], the types are the full names of String and Int32, and the values are
      /// ["M1", 5].
      /// </summary>
      internal Dictionary<string, System.Array> GetDBInsertValue() {
         List<int> idList = new List<int>();
         List<string> nameList = new List<string>();
         List<string> typeList = new List<string>();
         List<object> valList = new List<object>();

         // Full names such as "System.String" are stored in the Type column, which is the form
         // GetInstance passes to Type.GetType.
         string stringType = typeof(String).FullName;
         string dateTimeOffsetType = typeof(DateTimeOffset).FullName;
         string boolType = typeof(bool).FullName;
         string intType = typeof(Int32).FullName;
         string decimalType = typeof(decimal).FullName;
         // Each property has a fixed ID from 1 to 18, in declaration order, no matter which others
         // are present.
         if (MeasurementID != null) {
            idList.Add(1); nameList.Add("MeasurementID"); typeList.Add(stringType); valList.Add(MeasurementID);
         }
         if (MachineType != null) {
            idList.Add(2); nameList.Add("MachineType"); typeList.Add(stringType); valList.Add(MachineType);
         }
         if (MachineID != null) {
            idList.Add(3); nameList.Add("MachineID"); typeList.Add(stringType); valList.Add(MachineID);
         }
         if (MeasurementSoftwareName != null) {
            idList.Add(4); nameList.Add("MeasurementSoftwareName"); typeList.Add(stringType); valList.Add(MeasurementSoftwareName);
         }
         if (MeasurementSoftwareVersion != null) {
            idList.Add(5); nameList.Add("MeasurementSoftwareVersion"); typeList.Add(stringType); valList.Add(MeasurementSoftwareVersion);
         }
         if (FirmwareVersion != null) {
            idList.Add(6); nameList.Add("FirmwareVersion"); typeList.Add(stringType); valList.Add(FirmwareVersion);
         }
         if (MeasurementStartTime != null) {
            // When read back, this value goes through DateTimeOffset.Parse in
            // MeasurementStartTimeDB, so whatever text the storage layer writes for it must parse
            // that way.
            idList.Add(7); nameList.Add("MeasurementStartTime"); typeList.Add(dateTimeOffsetType); valList.Add(MeasurementStartTime);
         }
         if (MeasurementEndTime != null) {
            idList.Add(8); nameList.Add("MeasurementEndTime"); typeList.Add(dateTimeOffsetType); valList.Add(MeasurementEndTime);
         }
         if (MeasurementUser != null) {
            idList.Add(9); nameList.Add("MeasurementUser"); typeList.Add(stringType); valList.Add(MeasurementUser);
         }
         if (MeasurementStatus != null) {
            idList.Add(10); nameList.Add("MeasurementStatus"); typeList.Add(stringType); valList.Add(MeasurementStatus);
         }
         // LastTimePoint is not nullable, so ID 11 is always written, even when its value is 0.
         idList.Add(11); nameList.Add("LastTimePoint"); typeList.Add(intType); valList.Add(LastTimePoint);

         if (TotalImageCount != null) {
            // The cast unwraps the nullable after the null check, so a plain Int32 is stored
            // rather than an Int32?.
            idList.Add(12); nameList.Add("TotalImageCount"); typeList.Add(intType); valList.Add((Int32)TotalImageCount);
         }
         if (TotalFileSize != null) {
            idList.Add(13); nameList.Add("TotalFileSize"); typeList.Add(decimalType); valList.Add((decimal)TotalFileSize);
         }
         if (CorectedShading != null) {
            idList.Add(14); nameList.Add("CorectedShading"); typeList.Add(boolType); valList.Add((bool)CorectedShading);
         }
         if (CorectedChromaticAberration != null) {
            idList.Add(15); nameList.Add("CorectedChromaticAberration"); typeList.Add(boolType); valList.Add((bool)CorectedChromaticAberration);
         }
         if (CorectedCrosstalk != null) {
            idList.Add(16); nameList.Add("CorectedCrosstalk"); typeList.Add(boolType); valList.Add((bool)CorectedCrosstalk);
         }
         if (CorectedChRegistration != null) {
            idList.Add(17); nameList.Add("CorectedChRegistration"); typeList.Add(boolType); valList.Add((bool)CorectedChRegistration);
         }
         if (Description != null) {
            idList.Add(18); nameList.Add("Description"); typeList.Add(stringType); valList.Add(Description);
         }

         // Keys are the column names, so the caller can pair each array with its column.
         return new Dictionary<string, System.Array>() {
            { CID.Name, idList.ToArray()},
            { CName.Name, nameList.ToArray()},
            { CType.Name, typeList.ToArray()},
            { CValue.Name, valList.ToArray()}
         };
      }
      #endregion

      /// <summary>
      /// Used by GetTableStructure as the table name.
      /// </summary>
      public const string Table_Name = "MeasurementInfo";

      string measurementID;
      public string MeasurementID {
         get { return measurementID; }
         set { measurementID = value;}
      }
      /// <summary>
      /// Write-only and private; it is reached only by reflection from GetInstance. The naming
      /// pattern "property name + DB" must hold for every persisted property.
      /// </summary>
      String MeasurementIDDB {
         set { MeasurementID = value; }
      }

      string machineType;
      /// <summary>
      /// ex:CV7000 or CV8000
      /// </summary>
      public string MachineType {
         get { return machineType; }
         set { machineType = value; }
      }
      String MachineTypeDB {
         set { MachineType = value; }
      }

      string machineID;
      public string MachineID {
         get { return machineID; }
         set { machineID = value; }
      }
      String MachineIDDB {
         set { MachineID = value; }
      }

      string measurementSoftwareName;
      /// <summary>
      /// ex:CV7000Application or CV8000Application
      /// </summary>
      public string MeasurementSoftwareName {
         get { return measurementSoftwareName; }
         set { measurementSoftwareName = value; }
      }
      String MeasurementSoftwareNameDB {
         set { MeasurementSoftwareName = value; }
      }

      string measurementSoftwareVersion;
      public string MeasurementSoftwareVersion {
         get { return measurementSoftwareVersion; }
         set { measurementSoftwareVersion = value; }
      }
      String MeasurementSoftwareVersionDB {
         set { MeasurementSoftwareVersion = value; }
      }

      string firmwareVersion;
      /// <summary>
      /// I5.50
      /// </summary>
      public string FirmwareVersion {
         get { return firmwareVersion; }
         set { firmwareVersion = value; }
      }
      String FirmwareVersionDB {
         set { FirmwareVersion = value; }
      }

      DateTimeOffset? measurementStartTime;
      public DateTimeOffset? MeasurementStartTime {
         get { return measurementStartTime; }
         set { measurementStartTime = value; }
      }
      String MeasurementStartTimeDB {
         // DateTimeOffset.Parse throws on text it cannot read. The numeric DB setters below use
         // TryParse and simply skip such text.
         set { MeasurementStartTime = DateTimeOffset.Parse(value); }
      }

      DateTimeOffset? measurementEndTime;
      public DateTimeOffset? MeasurementEndTime {
         get { return measurementEndTime; }
         set { measurementEndTime = value; }
      }
      String MeasurementEndTimeDB {
         set { MeasurementEndTime = DateTimeOffset.Parse(value); }
      }

      string measurementUser;
      public string MeasurementUser {
         get { return measurementUser; }
         set { measurementUser = value; }
      }
      String MeasurementUserDB {
         set { MeasurementUser = value; }
      }

      string measurementStatus;
      /// <summary>
      /// Prepare, Running, Completed, Paused, Error, Aborted
      /// </summary>
      public string MeasurementStatus {
         get { return measurementStatus; }
         set { measurementStatus = value; }
      }
      String MeasurementStatusDB {
         set { MeasurementStatus = value; }
      }

      int lastTimePoint;
      public int LastTimePoint {
         get { return lastTimePoint; }
         set { lastTimePoint = value; }
      }
      /// <summary>
      /// TryParse leaves LastTimePoint unchanged on unreadable text. For example, "12" sets 12,
      /// while "abc" keeps the previous value, which is 0 on a fresh instance.
      /// </summary>
      String LastTimePointDB {
         set {
            int val;
            if (Int32.TryParse(value, out val)) {
               LastTimePoint = val;
            }
         }
      }

      int? totalImageCount;
      public int? TotalImageCount {
         get { return totalImageCount; }
         set { totalImageCount = value; }
      }
      /// <summary>
      /// Same rule as LastTimePointDB: text that does not parse leaves TotalImageCount null on a
      /// fresh instance.
      /// </summary>
      String TotalImageCountDB {
         set {
            int val;
            if (Int32.TryParse(value, out val)) {
               TotalImageCount = val;
            }
         }
      }

      decimal? totalFileSize;
      public decimal? TotalFileSize {
         get { return totalFileSize; }
         set { totalFileSize = value; }
      }
      /// <summary>
      /// decimal.TryParse without a format provider uses the current culture's number format, so
      /// the decimal separator must match that culture for the value to be read.
      /// </summary>
      String TotalFileSizeDB {
         set {
            decimal val;
            if (decimal.TryParse(value, out val)) {
               TotalFileSize = val;
            }
         }
      }

      bool? corectedShading;
      public bool? CorectedShading {
         get { return corectedShading; }
         set { corectedShading = value; }
      }
      String CorectedShadingDB {
         // Only the exact text "0" gives false. "1", an empty string and any other text give true.
         set { CorectedShading = (value != "0") ? true : false; }
      }

      bool? corectedChromaticAberration;
      public bool? CorectedChromaticAberration {
         get { return corectedChromaticAberration; }
         set { corectedChromaticAberration = value; }
      }
      String CorectedChromaticAberrationDB {
         // Same "0"-means-false rule as CorectedShadingDB.
         set { CorectedChromaticAberration = (value != "0") ? true : false; }
      }

      bool? corectedCrosstalk;
      public bool? CorectedCrosstalk {
         get { return corectedCrosstalk; }
         set { corectedCrosstalk = value; }
      }
      String CorectedCrosstalkDB {
         // Same "0"-means-false rule as CorectedShadingDB.
         set { CorectedCrosstalk = (value != "0") ? true : false; }
      }

      bool? corectedChRegistration;
      public bool? CorectedChRegistration {
         get { return corectedChRegistration; }
         set { corectedChRegistration = value; }
      }
      String CorectedChRegistrationDB {
         // Same "0"-means-false rule as CorectedShadingDB.
         set { CorectedChRegistration = (value != "0") ? true : false; }
      }

      string description;
      public string Description {
         get { return description; }
         set { description = value; }
      }
      /// <summary>
      /// Description is stored under ID 18, the last fixed ID used by GetDBInsertValue.
      /// </summary>
      String DescriptionDB {
         set { Description = value; }
      }
   }
}
