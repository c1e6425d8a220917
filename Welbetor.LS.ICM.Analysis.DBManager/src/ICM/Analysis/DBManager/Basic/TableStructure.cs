using System;
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.ICM.Analysis.DBManager.Basic
{
    /// <summary>
    /// DB의 테이블 구조
    /// </summary>
    internal class TableStructure
    {
        /// <summary>
        /// 테이블명
        /// </summary>
        private string tableName;
        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        /// <summary>
        /// 컬럼 정보 Dic
        /// </summary>
        private Dictionary<string, ColumnStructure> columnDic = new Dictionary<string, ColumnStructure>();

        /// <summary>
        /// 컬럼 Dictionary
        /// </summary>
        public Dictionary<string, ColumnStructure> ColumnDic
        {
            get { return columnDic; }
            // Replacing the dictionary does not reset the cached ColumnNonIndexList.
            set { columnDic = value; }
        }

        /// <summary>
        /// 컬럼 순서에 따른 리스트를 만들기 위함
        /// </summary>
        public List<ColumnStructure> ColumnList
        {
            get
            {
                // Built fresh on every read and sorted by ID, so callers get a new list each time
                // and changing it leaves ColumnDic untouched.
                return this.columnDic.Values.OrderBy(col => col.ID).ToList<ColumnStructure>();
            }
        }

        /// <summary>
        /// Index 컬럼을 제외한 리스트
        /// </summary>
        private List<ColumnStructure> columnNonIndexList;

        /// <summary>
        /// Index 컬럼을 제외한 리스트
        /// </summary>
        public List<ColumnStructure> ColumnNonIndexList
        {
            get
            {
                // 데이터가 null일 경우만 계산 수행
                if (columnNonIndexList == null)
                {                
                    // Cached after the first read and never rebuilt, so columns added to ColumnDic
                    // later, or a ColumnDic swapped in through the setter, will not show up here.
                    columnNonIndexList = new List<ColumnStructure>();
                    foreach (ColumnStructure cs in this.columnDic.Values)
                    {
                        // Despite the name, identity columns are what get dropped here, not
                        // IndexList entries; the order follows the dictionary, not ColumnList.
                        if (!cs.IsIdentity)
                        {
                            columnNonIndexList.Add(cs);
                        }
                    }
                }
                return columnNonIndexList;
            }
        }
        
        /// <summary>
        /// 기본키 정보를 저장하는 리스트
        /// </summary>
        private List<ColumnStructure> primaryKeyList = new List<ColumnStructure>();

        /// <summary>
        /// 기본키 정보
        /// </summary>
        public List<ColumnStructure> PrimaryKeyList
        {
            get { return primaryKeyList; }
            set { primaryKeyList = value; }
        }
        
        /// <summary>
        /// 인덱스 정보
        /// </summary>
        private List<IndexStructure> indexList = new List<IndexStructure>();

        /// <summary>
        /// 인덱스 정보
        /// </summary>
        public List<IndexStructure> IndexList
        {
            get { return indexList; }
            set { indexList = value; }
        }

    }
}
