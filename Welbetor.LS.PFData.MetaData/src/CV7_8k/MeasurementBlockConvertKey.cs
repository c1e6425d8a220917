/*
 * A key made of timeline index, action index and channel, with value equality, for use in
 * dictionaries and sets.
 */
using System;

namespace Welbetor.LS.PFData.MetaData.CV7_8k
{
	internal class MeasurementBlockConvertKey : IEquatable<MeasurementBlockConvertKey>
	{
		private int timelineIndex;

		public int TimelineIndex
		{
			get { return timelineIndex; }
			set { timelineIndex = value; }
		}
		private int actionIndex;

		public int ActionIndex
		{
			get { return actionIndex; }
			set { actionIndex = value; }
		}
		private int ch;

		public int Ch
		{
			get { return ch; }
			set { ch = value; }
		}

		public MeasurementBlockConvertKey(int timelineIndex, int actionIndex, int ch)
		{
			this.timelineIndex = timelineIndex;
			this.actionIndex = actionIndex;
			this.ch = ch;
		}

		public override string ToString()
		{
			// For example, timeline 0, action 1 and channel 2 give TL0 A1 C2.
			return "TL" + timelineIndex + " A" + actionIndex + " C" + ch;
		}

		public override int GetHashCode()
		{
			// The fields are shifted by 24 and 12 bits and XORed. Larger values overlap and may
			// collide, and Equals then decides.
			return (timelineIndex << 24).GetHashCode()
				^ (actionIndex << 12).GetHashCode()
				^ ch.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (!(obj is MeasurementBlockConvertKey)) return false;
			return Equals((MeasurementBlockConvertKey)obj);
		}

		public bool Equals(MeasurementBlockConvertKey other)
		{
			if (timelineIndex != other.timelineIndex) return false;
			if (actionIndex != other.actionIndex) return false;
			if (ch != other.ch) return false;
			return true;
		}
	}
}
