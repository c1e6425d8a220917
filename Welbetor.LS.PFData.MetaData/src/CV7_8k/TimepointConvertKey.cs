/*
 * A key made of timeline index and timepoint, with value equality, for use in dictionaries and
 * sets.
 */
using System;

namespace Welbetor.LS.PFData.MetaData.CV7_8k
{
	internal class TimepointConvertKey:IEquatable<TimepointConvertKey>
	{
		private int timelineIndex;

		public int TimelineIndex
		{
			get { return timelineIndex; }
			set { timelineIndex = value; }
		}
		private int timepoint;

		public int Timepoint
		{
			get { return timepoint; }
			set { timepoint = value; }
		}

		public TimepointConvertKey(int timelineIndex, int timepoint)
		{
			this.timelineIndex = timelineIndex;
			this.timepoint = timepoint;
		}

		public override string ToString()
		{
			return "TL" + timelineIndex + " T" + timepoint;
		}

		public override int GetHashCode()
		{
			// The timeline index is shifted 16 bits before the XOR, so timeline 1 with timepoint 0
			// hashes to 65536. Equals compares both fields.
			return (timelineIndex << 16).GetHashCode()
				^ timepoint.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (!(obj is TimepointConvertKey)) return false;
			return Equals((TimepointConvertKey)obj);
		}

		public bool Equals(TimepointConvertKey other)
		{
			if (timelineIndex != other.timelineIndex) return false;
			if (timepoint != other.timepoint) return false;
			return true;
		}
	}
}
