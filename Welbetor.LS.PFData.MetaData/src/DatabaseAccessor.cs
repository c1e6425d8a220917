using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Windows.Media;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFData.MetaData
{
	/// <summary>
	/// This has utility methods to use SQLite.
	/// </summary>
	internal class DatabaseAccessor : BasicSQLite
	{
		/// <summary>
		/// Generate the Color element from the string of argb.
		/// </summary>
		/// <param name="str">
		/// The string of argbColor. The format is like "#aarrggbb" or "#rrggbb".
		/// </param>
		/// <returns>
		/// the Color element.
		/// </returns>
		public static Color GetColor(string str)
		{
			// Trim removes every leading and trailing '#' and ';', so "#ff0000;" parses, but a
			// null str throws before any format check.
			var t = str.Trim('#', ';');
			byte a;
			byte r;
			byte g;
			byte b;

			// Only the digit count decides the format: "ff8000" gives opaque orange, while
			// "80ff8000" reads the first pair as alpha 128.
			if (t.Length == 6)
			{
				var rs = t.Substring(0, 2);
				var gs = t.Substring(2, 2);
				var bs = t.Substring(4, 2);
				a = 255;
				// Non-hex pairs such as "zz" throw FormatException here rather than the
				// ArgumentException below.
				r = Convert.ToByte(rs, 16);
				g = Convert.ToByte(gs, 16);
				b = Convert.ToByte(bs, 16);
			}
			else if (t.Length == 8)
			{
				var aas = t.Substring(0, 2);
				var rs = t.Substring(2, 2);
				var gs = t.Substring(4, 2);
				var bs = t.Substring(6, 2);
				a = Convert.ToByte(aas, 16);
				r = Convert.ToByte(rs, 16);
				g = Convert.ToByte(gs, 16);
				b = Convert.ToByte(bs, 16);
			}
			else
			{
				throw new ArgumentException(str + " is not valid ARGB color expression.");
			}

			return Color.FromArgb(a, r, g, b);
		}

		/// <summary>
		/// Get the Column name to index of reader Map.
		/// </summary>
		/// <param name="tableStructure">
		/// The table structure.
		/// </param>
		/// <param name="reader">
		/// The reader.
		/// </param>
		/// <returns>
		/// The Column name to index of reader Map.
		/// </returns>
		public static Dictionary<string, int> GetColumnToIndexDic( TableStructure tableStructure, DbDataReader reader )
		{
			var dic = new Dictionary<string, int>();
			// Keys are the stored column names; a duplicate name among the structure's columns
			// would make Add throw.
			foreach ( var item in tableStructure.ColumnDic.Values )
			{
				int index = reader.GetOrdinal( item.ColumnName );

				if ( index > -1 )
				{
					dic.Add( item.ColumnName, index );
				}
			}

			return dic;
		}

		/// <summary>
		/// Selects the given columns of every row of the table.
		/// </summary>
		public bool Select( string tableName, out System.Data.DataTable table, List<string> selectList )
		{
			return Select( tableName, out table, selectList, null, null );
		}

		/// <summary>
		/// Selects the given columns of the rows that meet the condition, in stored order.
		/// </summary>
		public bool Select( string tableName, out System.Data.DataTable table, List<string> selectList, string whereStr )
		{
			return Select( tableName, out table, selectList, whereStr, null );
		}
	}
}
