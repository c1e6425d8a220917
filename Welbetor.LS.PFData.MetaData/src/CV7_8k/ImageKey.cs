/*
 * Identifies one image by column, row, field, z index, optional timepoint and channel. Value
 * equality lets it serve as a dictionary or set key.
 */
using System;

namespace Welbetor.LS.PFData.MetaData.CV7_8k
{
	internal class ImageKey:IEquatable<ImageKey>
	{
		private int column;

		public int Column
		{
			get { return column; }
			set { column = value; }
		}
		private int row;

		public int Row
		{
			get { return row; }
			set { row = value; }
		}
		private int field;

		public int Field
		{
			get { return field; }
			set { field = value; }
		}
		private int zIndex;

		public int ZIndex
		{
			get { return zIndex; }
			set { zIndex = value; }
		}
		private int? timepoint;

		public int? Timepoint
		{
			get { return timepoint; }
			set { timepoint = value; }
		}
		private int ch;

		public int Ch
		{
			get { return ch; }
			set { ch = value; }
		}

		public ImageKey(int col, int row, int field, int zIndex, int? timepoint, int ch)
		{
			this.column = col;
			this.row = row;
			this.field = field;
			this.zIndex = zIndex;
			this.timepoint = timepoint;
			this.ch = ch;
		}

		public override string ToString()
		{
			// The timepoint part is left out when there is none. Column and channel both use the C
			// prefix, for example C1 R2 T3 F1 Z0 C4.
			string t = (timepoint.HasValue) ? " T" + timepoint.Value : "";
			return "C" + column + " R" + row + t + " F" + field + " Z" + zIndex + " C" + ch;
		}

		public override int GetHashCode()
		{
			// The fields are shifted 5 bits apart and XORed, and a null timepoint contributes 0.
			// Values of 32 or more overlap the next field, which only causes hash collisions
			// because Equals compares every field.
			int t = (timepoint.HasValue) ? timepoint.GetHashCode() : 0;
			return (ch << 25).GetHashCode()
				^ (row << 20).GetHashCode()
				^ (column << 15).GetHashCode()
				^ (field << 10).GetHashCode()
				^ (zIndex << 5).GetHashCode()
				^ t;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is ImageKey)) return false;
			return Equals((ImageKey)obj);
		}

		public bool Equals(ImageKey other)
		{
			if (column != other.column) return false;
			if (row != other.row) return false;
			// Two null timepoints are equal, but a null and a value are not.
			if (timepoint != other.timepoint) return false;
			if (field != other.field) return false;
			if (zIndex != other.zIndex) return false;
			if (ch != other.ch) return false;
			return true;
		}
	}
}
