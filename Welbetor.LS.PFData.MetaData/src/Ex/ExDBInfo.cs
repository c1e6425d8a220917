/*
 * Holds database-level information (version, creation date and user, target metadata ID and name)
 * and maps it to and from a key/value table in which each row carries an ID, Name, Type and Value.
 * GetTableStructure describes that table once and caches it. GetDBInsertValue turns the set
 * properties into parallel column arrays for insertion. GetInstance reads the rows back and routes
 * each Name to a private write-only property named Name plus "DB", which converts the stored text
 * where needed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Welbetor.LS.Utility.SQLite;

using Welbetor.LS.PFData.MetaData.Ex.CV7;

namespace Welbetor.LS.PFData.MetaData.Ex {

    public class ExDBInfo {

        internal static readonly ColumnDefine CID    = new ColumnDefine("ID",    typeof(Int32));
        internal static readonly ColumnDefine CName  = new ColumnDefine("Name",  typeof(String));
        internal static readonly ColumnDefine CType  = new ColumnDefine("Type",  typeof(Type), typeof(String));
        internal static readonly ColumnDefine CValue = new ColumnDefine("Value", typeof(String));

        public const string Table_Name = "ExDBInfo";

        /// <summary>
        /// Struct_Version names the current structure version and holds the same value as
        /// Struct_Version2.
        /// </summary>
        public const string Struct_Version  = "2.0";
        public const string Struct_Version1 = "1.0";
        public const string Struct_Version2 = "2.0";

        private string           dbVersion;
        private DateTimeOffset   createDate;
        private string           createUser;
        private string           targetMetaDataID;
        private string           targetMetaData;

        public string DBVersion {
            get { return dbVersion; }
            set { dbVersion = value; }
        }
        /// <summary>
        /// The private DB-suffixed setters are the targets that GetInstance resolves by reflection;
        /// each one takes the stored value and forwards it to the matching public property.
        /// </summary>
        private string DBVersionDB {
            set { DBVersion = value; }
        }

        public DateTimeOffset CreateDate {
            get { return createDate; }
            set { createDate = value; }
        }
        private string        CreateDateDB {
            // Stored dates come back as text, so this setter parses them; text that
            // DateTimeOffset.Parse cannot read throws FormatException.
            set { CreateDate = DateTimeOffset.Parse(value); }
        }

        public string CreateUser {
            get { return createUser; }
            set { createUser = value; }
        }
        private string CreateUserDB {
            set { CreateUser = value; }
        }

        public string TargetMetaDataID {
            get { return targetMetaDataID; }
            set { targetMetaDataID = value; }
        }
        private string TargetMetaDataIDDB {
            set { TargetMetaDataID = value; }
        }

        public string TargetMetaData {
            get { return targetMetaData; }
            set { targetMetaData = value; }
        }
        private string TargetMetaDataDB {
            set { TargetMetaData = value; }
        }

        internal static TableStructure tableStructure;
        /// <summary>
        /// Builds the table description on the first call and returns the same cached instance
        /// afterwards; ID is the auto-incrementing, non-null primary key, and the other three
        /// columns take their types from the column definitions.
        /// </summary>
        internal static TableStructure GetTableStructure() {
            if(null != tableStructure) return tableStructure;

            TableStructure tStructure = new TableStructure();
            tStructure.TableName = Table_Name;

            ColumnStructure colnID = new ColumnStructure();
            colnID.ColumnName     = CID.Name;
            colnID.ColumnType     = CID.DBStructureType;
            colnID.IsPrimaryKey   = true;
            colnID.IsAutoIncrement= true;
            colnID.IsIdentity     = true;
            colnID.IsNullValue    = false;
            tStructure.PrimaryKeyList.Add(colnID);

            tStructure.ColumnDic.Add(CID.Name, colnID);
            tStructure.ColumnDic.Add(CName.Name, new ColumnStructure() { ColumnName = CName.Name, ColumnType = CName.DBStructureType });
            tStructure.ColumnDic.Add(CType.Name, new ColumnStructure() { ColumnName = CType.Name, ColumnType = CType.DBStructureType });
            tStructure.ColumnDic.Add(CValue.Name, new ColumnStructure() { ColumnName = CValue.Name, ColumnType = CValue.DBStructureType });

            tableStructure = tStructure;

            return tStructure;
         }

        /// <summary>
        /// A null table yields null, and an empty table yields an instance with default property
        /// values. Every row's Name must match a property that has a private DB-suffixed setter;
        /// for example, a row named CreateDate is written through CreateDateDB, which parses its
        /// text into CreateDate.
        /// </summary>
        internal static ExDBInfo GetInstance(DataTable table) {
            if(null == table) {
                return null;
            }

            ExDBInfo inst = new ExDBInfo();
            Type type = inst.GetType();

            foreach(DataRow row in table.Rows) {
                string colName  = (string)row[CName.Name];
                Type.GetType((string)row[CType.Name]);
                object colValue = row[CValue.Name];

                // プロパティ名を命名規則に従い変更している
                var prop = type.GetProperty(colName +"DB" , System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic );
                prop.SetValue(inst, colValue );
            }

            return inst;
        }

        /// <summary>
        /// Returns four parallel arrays keyed by column name, with one element per stored property,
        /// so index i across ID, Name, Type and Value describes one row. Null string properties are
        /// skipped, while CreateDate is always written because a DateTimeOffset cannot be null.
        /// Example: with only DBVersion set, the ID array is [1, 2], Name is [DBVersion,
        /// CreateDate], and Type holds the full names of String and DateTimeOffset.
        /// </summary>
        internal System.Collections.Generic.Dictionary<string, Array> GetDBInsertValue() {
            List<int> ids         = new List<int>();
            List<string> names    = new List<string>();
            List<string> types    = new List<string>();
            List<object> values   = new List<object>();

            // The Type column stores full .NET type names as text rather than Type objects.
            string stringType = typeof(String).FullName;
            string dateType   = typeof(DateTimeOffset).FullName;
            {
                if(null != this.DBVersion) {
                    ids.Add(1);
                    names.Add("DBVersion");
                    types.Add(stringType);
                    values.Add(this.DBVersion);
                }
                {
                    ids.Add(2);
                    names.Add("CreateDate");
                    types.Add(dateType);
                    values.Add(this.CreateDate);
                }
                if(null != this.CreateUser) {
                    ids.Add(3);
                    names.Add("CreateUser");
                    types.Add(stringType);
                    values.Add(this.CreateUser);
                }
                if(null != this.TargetMetaDataID) {
                    ids.Add(4);
                    names.Add("TargetMetaDataID");
                    types.Add(stringType);
                    values.Add(this.TargetMetaDataID);
                }
                if(null != this.TargetMetaData) {
                    ids.Add(5);
                    names.Add("TargetMetaData");
                    types.Add(stringType);
                    values.Add(this.TargetMetaData);
                }
            }

            return new System.Collections.Generic.Dictionary<string, Array> {
                { CID.Name, ids.ToArray() }, { CName.Name, names.ToArray() }, { CType.Name, types.ToArray() }, { CValue.Name, values.ToArray() }
            };
        }
    }
}
