/*
 * Decides which wells of a plate are visited and in what order. The source is either an explicit
 * list of selected wells or, when IsSelected is false, every well of a plate with the given rows
 * and columns. EnumTargetWell and EnumSelectedWell produce a serpentine order: the first row runs
 * left to right, the next right to left, and so on. EnumWellGroup buckets the wells into sub-plate
 * groups ordered column by column. The selection flag and the well list are saved to XML and
 * loaded from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
	public class WellSequence : IXmlDataSerializable
	{
		public static readonly XName ELEMENT_NAME = XmlUtil.NS + "WellSequence";

		bool _IsSelected;
		List<TargetWell> _TargetWell = new List<TargetWell>();

		public WellSequence()
		{
		}

		public bool IsSelected
		{
			get { return _IsSelected; }
			set { _IsSelected = value; }
		}
		public List<TargetWell> TargetWell
		{
			get { return _TargetWell; }
		}

		public XElement SerializeToXml()
		{
			XNamespace ns = XmlUtil.NS;
			XElement element = new XElement(ELEMENT_NAME,
				new XAttribute(ns + "IsSelected", _IsSelected));
			foreach (TargetWell tw in _TargetWell)
			{
				element.Add(tw.SerializeToXml());
			}
			return element;
		}
		public void DeserializeFromXml(XElement element)
		{
			_TargetWell.Clear();

			XmlUtil.GetAttributeValue(element, ".", "IsSelected", out _IsSelected);
			foreach (XElement node in element.Elements(Welbetor.LS.BTS.Measurement.Data.TargetWell.ELEMENT_NAME))
			{
				TargetWell tw = new TargetWell();
				tw.DeserializeFromXml(node);
				_TargetWell.Add(tw);
			}
		}
		/// <summary>
		/// 指定された行と列をもつウェルの列挙を返します。
		/// </summary>
		/// <param name="rows">プレートの行数</param>
		/// <param name="columns">プレートの列数</param>
		public IEnumerable<TargetWell> EnumTargetWell(int rows, int columns)
		{
			// In selected mode, rows and columns are ignored and only the stored wells are
			// ordered.
			if (this.IsSelected)
			{
				foreach (TargetWell tw in EnumSelectedWell(this.TargetWell))
				{
					yield return tw;
				}
			}
			else
			{
				// 1行目から右に向かう
				for (int row = 1; row <= rows; row++)
				{
					for (int column = 1; column <= columns; column++)
					{
						yield return new TargetWell() { Row = row, Column = column };
					}
					// row is advanced a second time inside the loop, so each pass covers two rows
					// and the second one is reversed; with 3 rows and 2 columns the order is
					// (1,1), (1,2), (2,2), (2,1), (3,1), (3,2).
					row++;
					if (row > rows) { break; }
					// 2行目から左に向かう
					for (int column = columns; column >= 1; column--)
					{
						yield return new TargetWell() { Row = row, Column = column };
					}
				}
			}
		}


		/// <summary>
		/// シーケンスで指定されたウェルをサブウェルグループに分ける列挙を返します。
		/// 返されたウェルグループを更に分割してバンドルにする必要があります。
		/// </summary>
		public IEnumerable<WellGroup> EnumWellGroup(int rows, int columns, int subRowSpan, int subColumnSpan)
		{
			// Because the method is an iterator, these checks run only when enumeration starts,
			// not at the call.
			if (subRowSpan <= 0)
			{
				throw new ArgumentOutOfRangeException("subRowSpan");
			}
			if (subColumnSpan <= 0)
			{
				throw new ArgumentOutOfRangeException("subColumnSpan");
			}

			// 計測するウェル
			IEnumerable<TargetWell> tws = null;
			if (this.IsSelected)
			{
				// Selected wells are grouped in their stored order, not the serpentine order; the
				// later sort orders the groups but not the wells inside a group.
				tws = this.TargetWell;
			}
			else
			{
				tws = this.EnumTargetWell(rows, columns);
			}

			// サブウェルグループに分ける
			var compare = new WellGroup.WellGroupPositionEqualityCompare();
			// The comparer gives groups with equal row and column numbers one shared key, and
			// GroupBy keeps each group's wells in their input order.
			var group = tws.GroupBy(w => new WellGroup(
				WellPlateProduct.GetRowGroupNumber(w.Row, subRowSpan),
				WellPlateProduct.GetColumnGroupNumber(w.Column, subColumnSpan)), compare);

			// 並び順を整える
			var wellGroupList = new List<WellGroup>();
			foreach (var g in group)
			{
				WellGroup wg = new WellGroup(g.Key.Row, g.Key.Column);
				wg.Wells.AddRange(g);
				wellGroupList.Add(wg);
			}

			// Groups are ordered by column first, then by row, so a whole column of groups comes
			// before the next column.
			wellGroupList.Sort((x, y) =>
				{
					return (x.Column < y.Column) ? -1
						: (x.Column > y.Column) ? 1
							: (x.Row < y.Row) ? -1
								: (x.Row > y.Row) ? 1
									: 0;
				});

			foreach (var group2 in wellGroupList)
			{
				yield return group2;
			}
		}

		public IEnumerable<TargetWell> EnumSelectedWell(IEnumerable<TargetWell> wells)
		{
			int count = wells.Count<TargetWell>();
			if (count < 1)
			{
				yield break;
			}
			// 列指定測定モードの往路列挙
			// 列・行番号が若い順に選択されるものとする
			List<TargetWell> tws = new List<TargetWell>();
			HashSet<int> hs = new HashSet<int>();
			foreach (TargetWell tw in wells)
			{
				tws.Add(tw);
				hs.Add(tw.Row);
			}
			int[] rows = new int[hs.Count];
			hs.CopyTo(rows);
			// Each distinct row appears once, in ascending order, so its position decides its
			// direction below.
			Array.Sort<int>(rows, (x, y) => { return x < y ? -1 : x > y ? 1 : 0; });

			Dictionary<int, int> map = new Dictionary<int, int>();
			// t alternates -1, 1, -1 and so on, so the smallest row sorts its columns ascending
			// and the next one descending; for selected rows 2 and 5, row 2 runs left to right and
			// row 5 right to left.
			for (int i = 0, t = -1; i < rows.Length; i++, t = -t)
			{
				map[rows[i]] = t;
			}

			tws.Sort(delegate(TargetWell x, TargetWell y)
			{
				return (x.Row < y.Row) ? -1
					: (x.Row > y.Row) ? 1
						: (x.Column < y.Column) ? map[x.Row]
							: (x.Column > y.Column) ? -map[x.Row]
								: 0;
			});

			foreach (TargetWell tw in tws)
			{
				yield return tw;
			}
		}

		/// <summary>
		/// ウェルシーケンスをクリアします 
		/// </summary>
		public void Clear()
		{
			this.IsSelected = false;
			this.TargetWell.Clear();
		}


		public class WellGroup
		{
			public int Row { get; set; }
			public int Column { get; set; }
			public List<TargetWell> Wells { get; set; }

			public WellGroup(int row, int column)
			{
				this.Row = row;
				this.Column = column;
				this.Wells = new List<TargetWell>();
			}

			public override string ToString()
			{
				return string.Format("Group({0},{1})", Row, Column);
			}

			public class WellGroupPositionEqualityCompare : IEqualityComparer<WellGroup>
			{
				public bool Equals(WellGroup x, WellGroup y)
				{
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
					return obj.Row ^ obj.Column;
				}
			}
		}
	}
}
