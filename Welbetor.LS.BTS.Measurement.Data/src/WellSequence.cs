/*
 * Holds the well selection for a plate as an IsSelected flag plus a list of TargetWell, and
 * round-trips both to XML. EnumTargetWell gives the visiting order. When IsSelected is set, it
 * sorts the listed wells through EnumSelectedWell. Otherwise it generates every well of a rows ×
 * columns plate. Either way the direction along each row alternates from one row to the next.
 * EnumWellGroup buckets the same wells into groups using WellPlateProduct's group numbering and
 * returns the groups ordered by column, then row. The enumerators are iterators, so their work and
 * argument checks run only when enumeration starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    /// <summary>
    /// Well情報
    /// </summary>
    public class WellSequence : IXmlDataSerializable
    {
        /// <summary>
        /// <see cref="TargetWell"/>が選択状態かどうか
        /// </summary>
        private bool _IsSelected;

        /// <summary>
        /// target well list
        /// </summary>
        private List<TargetWell> _TargetWell = new List<TargetWell>();

        public WellSequence() { }

        public bool IsSelected
        {
            get { return _IsSelected; }
            set { _IsSelected = value; }
        }

        /// <summary>
        /// The list is exposed without a setter and is the one serialized; entries are kept
        /// regardless of their Value.
        /// </summary>
        public List<TargetWell> TargetWell { get { return _TargetWell; } }

        #region シリアライズ
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "WellSequence";

        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;

            XElement element = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "IsSelected", _IsSelected)
            );

            foreach (var targetWell in _TargetWell)
            {
                element.Add(targetWell.SerializeToXml());
            }

            return element;
        }

        public void DeserializeFromXml(XElement element)
        {
            // Clearing before reading makes repeated deserialization replace the wells rather than
            // append to them.
            _TargetWell.Clear();
            XmlUtil.GetAttributeValue(element, ".", "IsSelected", out _IsSelected);

            foreach (XElement targetWellelement in element.Elements(Welbetor.LS.BTS.Measurement.Data.TargetWell.ELEMENT_NAME))
            {
                TargetWell targetWell = new TargetWell();
                targetWell.DeserializeFromXml(targetWellelement);
                _TargetWell.Add(targetWell);
            }
        }
        #endregion

        #region プロパティ

        public IEnumerable<TargetWell> EnumTargetWell(int rows, int columns)
        {
            if (IsSelected)
            {
                // Every listed well is yielded, including those whose Value is false; nothing
                // filters on Value.
                foreach (var w in EnumSelectedWell(this.TargetWell))
                {
                    yield return w;
                }
            }
            else
            {
                // Generated wells keep the TargetWell default Value of true. With rows or columns
                // at zero or below, nothing is yielded.
                for (int row = 1; row <= rows; ++row)
                {
                    for (int column = 1; column <= columns; ++column)
                    {
                        // XYステージ移動方向での列ライン番号に基づいて TargetWell を決定
                        yield return new TargetWell() { Row = row, Column = column };
                    }

                    // Row also advances inside the body, so each outer pass covers two rows: one
                    // forward, one backward. Example: rows 3, columns 2 yields (1,1), (1,2),
                    // (2,2), (2,1), (3,1), (3,2).
                    if (++row > rows)
                    {
                        yield break;
                    }

                    for (int column = columns; column >= 1; --column)
                    {
                        // XYステージ移動方向での列ライン番号に基づいて TargetWell を決定
                        yield return new TargetWell() { Row = row, Column = column };
                    }

                }
            }
        }

        /// <summary>
        /// Identifies a group by its group row and column numbers and collects the wells that fall
        /// into it.
        /// </summary>
        public class WellGroup
        {
            public int Row { get; set; }
            public int Column { get; set; }
            public List<TargetWell> Wells { get; set; }

            public WellGroup(int row, int column)
            {
                Row = row;
                Column = column;
                Wells = new List<TargetWell>();
            }

            public override string ToString()
            {
                return String.Format("Group({0},{1})", Row, Column);
            }

            public class WellGroupPositionEqualityCompare : IEqualityComparer<WellGroup>
            {
                public bool Equals(WellGroup x, WellGroup y)
                {
                    // Null on either side, including both sides null, counts as unequal.
                    if (x == null || y == null)
                    {
                        return false;
                    }

                    return x.Column == y.Column && x.Row == y.Row;
                }

                public int GetHashCode(WellGroup obj)
                {
                    if (obj == null)
                    {
                        throw new ArgumentNullException("obj");
                    }

                    // XOR makes mirrored positions such as (1,2) and (2,1) share a hash; Equals
                    // still tells them apart.
                    return obj.Row ^ obj.Column;
                }
            }
        }

        /// <summary>
        /// Because this is an iterator, the span checks throw on the first MoveNext, not at the
        /// call itself.
        /// </summary>
        public IEnumerable<WellGroup> EnumWellGroup(int rows, int columns, int subRowSpan, int subColumnSpan)
        {
            if (subRowSpan <= 0)
            {
                throw new ArgumentOutOfRangeException("subRowSpan");
            }
            if (subColumnSpan <= 0)
            {
                throw new ArgumentOutOfRangeException("subColumnSpan");
            }

            IEnumerable<TargetWell> targetWells = null;
            if (this.IsSelected == true)
            {
                // Selected wells are grouped in their stored order, without the serpentine sort
                // from EnumSelectedWell.
                targetWells = this.TargetWell;
            }
            else
            {
                targetWells = EnumTargetWell(rows, columns);
            }

            WellGroup.WellGroupPositionEqualityCompare equalityCompare = new WellGroup.WellGroupPositionEqualityCompare();
            // The grouping key is a throwaway WellGroup compared by position only. GroupBy keeps
            // the source order of wells within each group.
            var wellsInGroup = targetWells.GroupBy(w => new WellGroup(WellPlateProduct.GetRowGroupNumber(w.Row, subRowSpan), WellPlateProduct.GetColumnGroupNumber(w.Column, subColumnSpan)), equalityCompare);

            List<WellGroup> source = new List<WellGroup>();
            foreach (var g in wellsInGroup)
            {
                // Each group is copied into a fresh WellGroup, so callers receive instances that
                // are separate from the grouping keys.
                var wellGroup = new WellGroup(g.Key.Row, g.Key.Column);
                wellGroup.Wells.AddRange(g);
                source.Add(wellGroup);
            }
            // Orders groups column-major: by group column first, then by group row within a
            // column.
            source.Sort((x, y) => 
            {
                if (x.Column < y.Column)
                {
                    return -1;
                }
                else if (x.Column > y.Column)
                {
                    return 1;
                }
                else if (x.Row < y.Row)
                {
                    return -1;
                }
                else if (x.Row > y.Row)
                {
                    return 1;
                }
                return 0;
            });
            foreach (var w in source)
            {
                yield return w;
            }
        }

        public IEnumerable<TargetWell> EnumSelectedWell(IEnumerable<TargetWell> wells)
        {
            // An empty sequence yields nothing. The input is copied below, so it is never
            // reordered.
            if (wells.Count() < 1)
            {
                yield break;
            }

            // Create staging list for sort processing.
            #region [Create staging list]
            List<TargetWell> sourceWell = new List<TargetWell>();
            // Collects each distinct row once, so row direction alternates by a row's rank among
            // the selected rows, not by its number.
            HashSet<int> rowHash = new HashSet<int>();
            foreach (TargetWell targetWell in wells)
            {
                sourceWell.Add(targetWell);
                rowHash.Add(targetWell.Row);
            }
            #endregion

            // Generate index for sort.
            #region [Create line index]

            int[] rowIndex = new int[rowHash.Count];
            rowHash.CopyTo(rowIndex);

            Array.Sort(rowIndex, (x, y) =>
            {
                if (x < y)
                {
                    return -1;
                }
                else if (x > y)
                {
                    return 1;
                }
                return 0;
            });
            #endregion

            // Create index-direction information
            #region [Create index direction information]
            Dictionary<int, int> dInfoMap = new Dictionary<int, int>();
            // The lowest selected row gets -1 (columns ascending), the next +1 (descending), and
            // so on. Example: rows {2, 5, 7} run ascending, descending, ascending.
            int tmp = (-1);
            foreach (int x in rowIndex)
            {
                dInfoMap[x] = tmp;
                tmp = -tmp;
            }
            #endregion

            // Sort in index direction first, then in row direction
            #region [Sort wells]
            sourceWell.Sort((x, y) =>
            {
                // Rows ascend first; the column order within a row depends on the direction stored
                // for that row.
                if (x.Row < y.Row)
                {
                    return -1;
                }
                else if (x.Row > y.Row)
                {
                    return 1;
                }
                else
                {
                    if (x.Column < y.Column)
                    {
                        // For a row marked -1, a smaller column sorts first; for a row marked +1
                        // the sign flips and larger columns come first.
                        return dInfoMap[x.Row];
                    }
                    else if (x.Column > y.Column)
                    {
                        return (-1) * dInfoMap[x.Row];
                    }
                    else
                    {
                        // Duplicate positions compare equal, and List.Sort is not stable, so the
                        // order among duplicates is not guaranteed.
                        return 0;
                    }
                }
            });
            #endregion

            foreach (TargetWell targetWell in sourceWell)
            {
                yield return targetWell;
            }
        }

        public void Clear()
        {
            // With IsSelected false and the list empty, EnumTargetWell goes back to generating
            // every well of the plate.
            this.IsSelected = false;
            this.TargetWell.Clear();
        }

        #endregion
    }
}
