/*
 * Maps one row of the LinkInfo table, which pairs an object link table and a target table through
 * a link column. The static ColumnDefine fields are the shared source of column names and types
 * for every other member. GetTableStructure builds the schema, and GetTableInfo and GetColumnsInfo
 * give its metadata. GetInstance reads DataTable rows into objects, and GetColumnValue turns an
 * object back into column values for writing. Equality and hashing use ID and the three name
 * fields but not Description.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System;
using System.Data;
using Welbetor.LS.Utility.SQLite;
namespace Welbetor.LS.PFAnalysis.DBManager
{
    public class LinkInfo : IEquatable<LinkInfo>
    {
        #region Private Field
        private int id;
        private string objectLinkTableName;
        private string targetObjectTableName;
        private string linkColumnName;
        private string description;
        #endregion

        /// <summary>
        /// Each definition takes its column name from nameof of the matching property, so renaming
        /// a property also renames its database column and the DataRow key read in GetInstance.
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine(nameof(ID), typeof(int));
        internal static readonly ColumnDefine CObjectLinkTableName = new ColumnDefine(nameof(ObjectLinkTableName), typeof(string));
        internal static readonly ColumnDefine CTargetObjectTableName = new ColumnDefine(nameof(TargetObjectTableName), typeof(string));
        internal static readonly ColumnDefine CLinkColumnName = new ColumnDefine(nameof(LinkColumnName), typeof(string));
        internal static readonly ColumnDefine CDescription = new ColumnDefine(nameof(Description), typeof(string));


        public const string Table_Name = "LinkInfo";
        internal const string Table_Version = "1.0";
        /// <summary>
        /// Written into TableInfo.ID and into every ColumnInfo.TableID, so the table and its
        /// columns share this one value.
        /// </summary>
        internal const int Table_ID = 4;

        #region Public Property
        public int ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public string ObjectLinkTableName
        {
            get { return this.objectLinkTableName; }
            set { this.objectLinkTableName = value; }
        }

        public string TargetObjectTableName
        {
            get { return this.targetObjectTableName; }
            set { this.targetObjectTableName = value; }
        }

        public string LinkColumnName
        {
            get { return this.linkColumnName; }
            set { this.linkColumnName = value; }
        }

        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }
        #endregion

        #region Public Method
        /// <summary>
        /// The three name fields must be non-null here, because calling GetHashCode on a null
        /// string throws. Description is left out so the hash matches Equals.
        /// </summary>
        public override int GetHashCode()
        {
            int result = ID.GetHashCode();
            int res1 = objectLinkTableName.GetHashCode();
            int res2 = targetObjectTableName.GetHashCode();
            int res3 = linkColumnName.GetHashCode();
            return result ^ res1 ^ res2 ^ res3;
        }

        public override bool Equals(object obj)
        {
            // A null or non-LinkInfo argument fails the is test and gives false without reaching
            // the typed overload.
            return obj is LinkInfo && this.Equals((LinkInfo)obj);
        }

        /// <summary>
        /// Two records that differ only in Description compare equal.
        /// </summary>
        public bool Equals(LinkInfo other)
        {
            return 
                this.id == other.id &&
                this.objectLinkTableName == other.objectLinkTableName &&
                this.targetObjectTableName == other.targetObjectTableName &&
                this.linkColumnName == other.linkColumnName;
        }
        #endregion

        internal static TableStructure GetTableStructure()
        {
            TableStructure tableStruct = new TableStructure()
            {
                TableName = Table_Name
            };
            // ID is the only primary key and is auto-incremented. It is added to both
            // PrimaryKeyList and ColumnDic, while the other columns go only into ColumnDic.
            ColumnStructure linkColStruct = new ColumnStructure()
            {
                ColumnName = CID.Name,
                ColumnType = CID.DBStructureType,
                IsAutoIncrement = true,
                IsIdentity = true,
                IsNullValue = false,
                IsPrimaryKey = true
            };
            tableStruct.PrimaryKeyList.Add(linkColStruct);
            tableStruct.ColumnDic.Add(CID.Name, linkColStruct);

            // ColumnDic.Add throws on a repeated key, so every column name added here must be
            // distinct.
            tableStruct.ColumnDic.Add(CObjectLinkTableName.Name, new ColumnStructure()
            {
                ColumnName = CObjectLinkTableName.Name,
                ColumnType = CObjectLinkTableName.DBStructureType
            });
            tableStruct.ColumnDic.Add(CTargetObjectTableName.Name, new ColumnStructure()
            {
                ColumnName = CTargetObjectTableName.Name,
                ColumnType = CTargetObjectTableName.DBStructureType
            });
            tableStruct.ColumnDic.Add(CLinkColumnName.Name, new ColumnStructure()
            {
                ColumnName = CLinkColumnName.Name,
                ColumnType = CLinkColumnName.DBStructureType
            });
            // The empty-string default is what lets GetColumnValue leave out a null Description.
            tableStruct.ColumnDic.Add(CDescription.Name, new ColumnStructure()
            {
                ColumnName = CDescription.Name,
                ColumnType = CDescription.DBStructureType,
                DefaultValue = string.Empty
            });
            return tableStruct;
        }

        internal static TableInfo GetTableInfo()
        {
            return new TableInfo()
            {
                ID = Table_ID, 
                Name = Table_Name,
                SourceName = Table_Name,
                Caption = Table_Name, 
                Version = Table_Version,
                OriginalType = EOriginalTableType.LinkInfo, 
                Type = ETableType.InfoTable
            };
        }

        internal static List<ColumnInfo> GetColumnsInfo()
        {
            return new List<ColumnInfo>
            {
                new ColumnInfo { TableID = Table_ID, Name = CID.Name, Caption = CID.Caption, Type = CID.DataType, IsPrimary = true, IsFeature = false, DataFlags = EDataFlags.Fixed},
                new ColumnInfo { TableID = Table_ID, Name = CObjectLinkTableName.Name, Caption = CObjectLinkTableName.Caption, Type = CObjectLinkTableName.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed},
                new ColumnInfo { TableID = Table_ID, Name = CTargetObjectTableName.Name, Caption = CTargetObjectTableName.Caption, Type = CTargetObjectTableName.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed},
                new ColumnInfo { TableID = Table_ID, Name = CLinkColumnName.Name, Caption = CLinkColumnName.Caption, Type = CLinkColumnName.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed},
                new ColumnInfo { TableID = Table_ID, Name = CDescription.Name, Caption = CDescription.Caption, Type = CDescription.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed},
            };
        }

        internal static List<LinkInfo> GetInstance(DataTable table)
        {
            List<LinkInfo> list = new List<LinkInfo>();
            // A null table gives an empty list, not null, so callers can iterate the result
            // without checking.
            if (table == null)
            {
                return list;
            }
            foreach (DataRow row in table.Rows)
            {
                LinkInfo inst = GetInstance(row);
                // GetInstance(row) returns null only for a null row, so this check skips only such
                // entries.
                if (inst != null)
                {
                    list.Add(inst);
                }
            }
            return list;
        }
        
        internal static LinkInfo GetInstance(DataRow row)
        {
            if (row == null)
            {
                return null;
            }
            return new LinkInfo()
            {
                ID = (int)(long)row[CID.Name],
                ObjectLinkTableName = (string)row[CObjectLinkTableName.Name],
                TargetObjectTableName = (string)row[CTargetObjectTableName.Name],
                LinkColumnName = (string)row[CLinkColumnName.Name],
                Description = (string)row[CDescription.Name]
            };
        }

        internal List<IColumnValue> GetColumnValue()
        {
            List<IColumnValue> res = new List<IColumnValue>();
            // An ID of 0 or less is left out so the auto-increment column assigns it. For example,
            // a new LinkInfo with ID 0 and a null Description yields three values: the two table
            // names and the link column.
            if (this.ID > 0)
            {
                res.Add(CID.ToColumnValue(this.id));
            }

            res.Add(CObjectLinkTableName.ToColumnValue(this.objectLinkTableName));
            res.Add(CTargetObjectTableName.ToColumnValue(this.targetObjectTableName));
            res.Add(CLinkColumnName.ToColumnValue(this.linkColumnName));
            // When Description is null the column is omitted, so the declared empty-string default
            // applies instead.
            if (this.description != null)
            {
                res.Add(CDescription.ToColumnValue(this.description));
            }
            return res;
        }

        public override string ToString()
        {
            Type t = this.GetType();
            StringBuilder sb = new StringBuilder();
            // Reflection lists every readable public instance property, and GetProperties does not
            // guarantee their order. Output looks like "ID=3, ObjectLinkTableName=..., ..., "
            // followed by the type's full name. A null value adds nothing after its "=".
            foreach (PropertyInfo pi in t.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (pi.CanRead)
                {
                    sb.Append(pi.Name + "=" + pi.GetValue(this) + ", ");
                }
            }
            sb.Append(t.FullName);
            return sb.ToString();
        }
    }

}
