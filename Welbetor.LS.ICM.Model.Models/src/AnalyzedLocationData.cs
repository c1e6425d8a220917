/*
 * Holds per-object location records and the objects behind them, and orders or randomises those
 * records. AnalyzedLocationData carries a field index, an object ID, a well-relative centre, an
 * optional Z position and an optional bounding rectangle. AbstractWellData sorts its list of these
 * records with one of three comparers, or shuffles it. WellDataFDB works on a list of ObjectData
 * rows and adds a derived value to each row's DataDic under a caller-given key. That value is the
 * average, minimum or maximum of selected columns, and each column is used only when its paired
 * check column is positive.
 */
namespace Welbetor.LS.ICM.Model.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Welbetor.LS.ICM.Analysis.DBManager;
    using Welbetor.LS.ICM.Models.ModelData.Schema;

    /// <summary>
    /// LocationDataの情報から、計算済みの情報を補間した位置情報。
    /// </summary>
    public class AnalyzedLocationData
    {
        /// <summary>
        /// フィールドの場所を示すIndex。
        /// </summary>
        public int FieldIndex { get; set; }

        /// <summary>
        /// オブジェクトのID。
        /// </summary>
        public long ObjectID { get; set; }

        /// <summary>
        /// 枠のXの中心座標。
        /// </summary>
        public decimal CenterXWell { get; set; }

        /// <summary>
        /// 枠のYの中心座標。
        /// </summary>
        public decimal CenterYWell { get; set; }

        /// <summary>
        /// Z座標の中心位置。
        /// </summary>
        public decimal? CenterZ { get; set; }

        /// <summary>
        /// Z座標の底部位置。
        /// </summary>
        public decimal? ZBottom { get; set; }

        /// <summary>
        /// 矩形情報が取得できているかどうか。
        /// </summary>
        public bool HasMinRect { get; set; } = false;

        /// <summary>
        /// 枠のXの最小値。
        /// </summary>
        public decimal? MinX { get; set; }

        /// <summary>
        /// 枠のYの最小値。
        /// </summary>
        public decimal? MinY { get; set; }

        /// <summary>
        /// 枠のXの最大値。
        /// </summary>
        public decimal? MaxX { get; set; }

        /// <summary>
        /// 枠のYの最大値。
        /// </summary>
        public decimal? MaxY { get; set; }

        public override string ToString()
        {
            // Null nullable members print as empty text, so a record without Z or rectangle data
            // reads like "ID:5 , F:2, (1.5, 2.5, ), ( - ,  - )".
            return $"ID:{this.ObjectID} , F:{this.FieldIndex}, ({this.CenterXWell}, {this.CenterYWell}, {this.CenterZ}), ({this.MinX} - {this.MaxX}, {this.MinY} - {this.MaxY})";
        }
    }

    class WellDataFDB : AbstractWellData
    {
        public LocationDataAccessorFDB.ColumnAccessInfo ColumnAccessInfo { get; set; }

        public List<ObjectData> Source { get; set; }

        /// <summary>
        /// Reports zero rather than throwing while Source is unset.
        /// </summary>
        public override int DataCount
        {
            get
            {
                if (this.Source == null)
                {
                    return 0;
                }

                return this.Source.Count;
            }
        }

        /// <summary>
        /// Adds one derived average per row, and leaves rows with no matching column unchanged.
        /// </summary>
        public void SetAverageValue(List<ColumnInfo> columnInfoList, Dictionary<string, ColumnInfo> dataCheckColumnInfoDic, string addKey)
        {
            if ((this.Source == null) || (columnInfoList == null) || (columnInfoList.Count == 0))
            {
                return;
            }

            foreach (var wellData in this.Source)
            {
                var sumValid = 0M;
                var sumAll = 0M;
                var validCount = 0;
                var allCount = 0;

                foreach (var columnInfo in columnInfoList)
                {
                    // A column counts only when its SourceObject has a paired check column in the
                    // dictionary. Columns without such an entry are skipped for both the valid and
                    // the fallback sums.
                    if (dataCheckColumnInfoDic.ContainsKey(columnInfo.SourceObject) == true)
                    {
                        var dataCheckColumnInfo = dataCheckColumnInfoDic[columnInfo.SourceObject];

                        // The row's DataDic must hold values under both the check column name and
                        // the data column name, and Convert.ChangeType must be able to turn each
                        // into decimal.
                        var dataCheckValue = (decimal)Convert.ChangeType(wellData.DataDic[dataCheckColumnInfo.Name], typeof(decimal));
                        var value = (decimal)Convert.ChangeType(wellData.DataDic[columnInfo.Name], typeof(decimal));

                        if (dataCheckValue > 0)
                        {
                            sumValid += value;
                            validCount++;
                        }

                        // Every matched column goes into the fallback sum, whatever its check
                        // value.
                        sumAll += value;
                        allCount++;
                    }
                }

                if (allCount > 0)
                {
                    // Columns whose check value is positive are averaged; when none is positive,
                    // the average of all matched columns is used. Example: values 3, 5, 10 with
                    // checks 1, 0, 0 give 3, and with checks 0, 0, 0 they give 18 / 3 = 6.
                    var averageValue = validCount > 0 ? sumValid / validCount : sumAll / allCount;
                    wellData.DataDic.Add(addKey, averageValue);
                }
            }
        }

        public void SetMinValue(List<ColumnInfo> columnInfoList, Dictionary<string, ColumnInfo> dataCheckColumnInfoDic, string addKey)
        {
            if ((this.Source == null) || (columnInfoList == null) || (columnInfoList.Count == 0))
            {
                return;
            }

            foreach (var wellData in this.Source)
            {
                // The running minimum starts at int.MaxValue, so the first value that passes the
                // check replaces it.
                decimal min = columnInfoList.Count > 0 ? int.MaxValue : 0;
                var count = 0;

                foreach (var columnInfo in columnInfoList)
                {
                    if (dataCheckColumnInfoDic.ContainsKey(columnInfo.SourceObject) == true)
                    {
                        var dataCheckColumnInfo = dataCheckColumnInfoDic[columnInfo.SourceObject];
                        var dataCheckValue = (decimal)Convert.ChangeType(wellData.DataDic[dataCheckColumnInfo.Name], typeof(decimal));

                        // Unlike the average, the minimum has no fallback: a column whose check
                        // value is zero or negative is ignored entirely.
                        if (dataCheckValue > 0)
                        {
                            var value = (decimal)Convert.ChangeType(wellData.DataDic[columnInfo.Name], typeof(decimal));
                            if (value < min)
                            {
                                min = value;
                            }
                            count++;
                        }
                    }
                }

                // A row gets the key only when at least one column passed the check. Example:
                // values 7, 2, 9 with checks 1, 0, 1 give 7, because 2 is excluded.
                if (count > 0)
                {
                    wellData.DataDic.Add(addKey, min);
                }
            }
        }

        public void SetMaxValue(List<ColumnInfo> columnInfoList, Dictionary<string, ColumnInfo> dataCheckColumnInfoDic, string addKey)
        {
            if ((this.Source == null) || (columnInfoList == null) || (columnInfoList.Count == 0))
            {
                return;
            }

            foreach (var wellData in this.Source)
            {
                // The running maximum starts at int.MinValue, so the first value that passes the
                // check replaces it.
                decimal max = columnInfoList.Count > 0 ? int.MinValue : 0;
                var count = 0;

                foreach (var columnInfo in columnInfoList)
                {
                    if (dataCheckColumnInfoDic.ContainsKey(columnInfo.SourceObject) == true)
                    {
                        var dataCheckColumnInfo = dataCheckColumnInfoDic[columnInfo.SourceObject];
                        var dataCheckValue = (decimal)Convert.ChangeType(wellData.DataDic[dataCheckColumnInfo.Name], typeof(decimal));

                        if (dataCheckValue > 0)
                        {
                            var value = (decimal)Convert.ChangeType(wellData.DataDic[columnInfo.Name], typeof(decimal));
                            if (value > max)
                            {
                                max = value;
                            }
                            count++;
                        }
                    }
                }

                // A row gets the key only when at least one column passed the check.
                if (count > 0)
                {
                    wellData.DataDic.Add(addKey, max);
                }
            }
        }
    }

    abstract class AbstractWellData
    {
        /// <summary>
        /// The sort and shuffle operations work on this list, and both reorder it in place of the
        /// stored order.
        /// </summary>
        public List<AnalyzedLocationData> AnalyzedLocationDataList { get; set; }

        /// <summary>
        /// A condition other than the three handled values leaves the list as it is. List.Sort is
        /// not stable, so each comparer ends with an ObjectID tie-break to keep the result
        /// deterministic when IDs differ.
        /// </summary>
        public void Sort(TargetSortType condition)
        {
            if (this.AnalyzedLocationDataList == null)
            {
                return;
            }

            if (condition == TargetSortType.None)
            {
                this.AnalyzedLocationDataList.Sort(new CompareNone());
            }
            else if (condition == TargetSortType.LeftToRight)
            {
                this.AnalyzedLocationDataList.Sort(new CompareLeftToRight());
            }
            else if (condition == TargetSortType.TopToBottom)
            {
                this.AnalyzedLocationDataList.Sort(new CompareTopToBottom());
            }

            return;
        }

        public void Shuffle()
        {
            // Random GUID keys give a random order. The property receives a new list, so other
            // holders of the old list reference keep the old order.
            this.AnalyzedLocationDataList = this.AnalyzedLocationDataList.OrderBy(data => Guid.NewGuid()).ToList();
            return;
        }

        public abstract int DataCount { get; }

        /// <summary>
        /// Orders by FieldIndex, then ObjectID. Its static helpers are shared by the other two
        /// comparers.
        /// </summary>
        public class CompareNone : IComparer<AnalyzedLocationData>
        {
            public static int CompareField(AnalyzedLocationData item1, AnalyzedLocationData item2)
            {
                var retVal = item1.FieldIndex.CompareTo(item2.FieldIndex);

                return retVal;
            }

            public static int CompareID(AnalyzedLocationData item1, AnalyzedLocationData item2)
            {
                var retVal = item1.ObjectID.CompareTo(item2.ObjectID);

                return retVal;
            }

            public static int CompareXLocation(AnalyzedLocationData item1, AnalyzedLocationData item2, int signVal)
            {
                var retVal = CompareFeatute(item1.CenterXWell, item2.CenterXWell, signVal);

                return retVal;
            }

            public static int CompareYLocation(AnalyzedLocationData item1, AnalyzedLocationData item2, int signVal)
            {
                var retVal = CompareFeatute(item1.CenterYWell, item2.CenterYWell, signVal);

                return retVal;
            }

            private static int CompareFeatute(decimal item1, decimal item2, int signVal)
            {
                // Multiplying by -1 reverses the order, so one helper covers both ascending and
                // descending. Example: Y values 5 and 8 become -5 and -8, so 8 sorts first.
                var tmp1 = item1 * signVal;
                var tmp2 = item2 * signVal;

                return tmp1.CompareTo(tmp2);
            }

            public int Compare(AnalyzedLocationData item1, AnalyzedLocationData item2)
            {
                var retVal = CompareField(item1, item2);
                if (retVal == 0)
                {
                    retVal = CompareID(item1, item2);
                }

                return retVal;
            }
        }

        /// <summary>
        /// Sorts by X ascending, then by Y descending, then by ID. Example: A(X=10, Y=5) and
        /// B(X=10, Y=8) tie on X, and B comes first because its Y is larger.
        /// </summary>
        public class CompareLeftToRight : IComparer<AnalyzedLocationData>
        {
            public int Compare(AnalyzedLocationData item1, AnalyzedLocationData item2)
            {
                var retVal = CompareNone.CompareXLocation(item1, item2, 1);
                if (retVal == 0)
                {
                    retVal = CompareNone.CompareYLocation(item1, item2, -1);
                }

                if (retVal == 0)
                {
                    retVal = CompareNone.CompareID(item1, item2);
                }

                return retVal;
            }
        }

        /// <summary>
        /// Sorts by Y descending first, then by X ascending, then by ID, so the rows with the
        /// largest Y come first.
        /// </summary>
        public class CompareTopToBottom : IComparer<AnalyzedLocationData>
        {
            public int Compare(AnalyzedLocationData item1, AnalyzedLocationData item2)
            {
                var retVal = CompareNone.CompareYLocation(item1, item2, -1);
                if (retVal == 0)
                {
                    retVal = CompareNone.CompareXLocation(item1, item2, 1);
                }

                if (retVal == 0)
                {
                    retVal = CompareNone.CompareID(item1, item2);
                }

                return retVal;
            }
        }
    }
}
