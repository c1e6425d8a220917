/*
 * Builds a repeating schedule: from InitialTime and within Period, a run of ExpectedTime length
 * (at least 1) repeats every Interval. Each run is lengthened by DispensePostTime when the action
 * list dispenses. EnumTimePoint turns these values into Segment begin/end pairs. IsOverlapped
 * walks these pairs against another timeline's segments. MergeWith uses them to push InitialTime
 * past segments already in a shared sorted list, then inserts its own. Serialization carries the
 * schedule fields with the nested well sequence, point sequence, action list and expected dispense
 * times; the error flags, DispensePostTime and error positions are kept in memory only.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.BTS.Portal;
using System;
using System.Linq;

namespace Welbetor.LS.BTS.Measurement.Data
{
	public class Timeline : IXmlDataSerializable
	{
		public static readonly XName ELEMENT_NAME = XmlUtil.NS + "Timeline";

		string _Name;
		int _InitialTime;
		int _Period;
		int _Interval;
		int _ExpectedTime;
		string _Color;
		bool _OverrideExpectedTime;
		WellSequence _WellSequence = new WellSequence();
		PointSequence _PointSequence = new PointSequence();
		ActionList _ActionList = new ActionList();
		List<ExpectedDispenseTime> _ExpectedDispenseTime = new List<ExpectedDispenseTime>();
		bool _HasError;
		bool _IsInvalidExpectedTime;
		int _DispensePostTime;
		int? _PreviewFOVObjectiveCode;

		public Timeline()
		{
		}

		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public int InitialTime
		{
			get { return _InitialTime; }
			set { _InitialTime = value; }
		}
		public int Period
		{
			get { return _Period; }
			set { _Period = value; }
		}
		public int Interval
		{
			get { return _Interval; }
			set { _Interval = value; }
		}
		public int ExpectedTime
		{
			get { return _ExpectedTime; }
			set { _ExpectedTime = value; }
		}
		public string Color
		{
			get { return _Color; }
			set { _Color = value; }
		}
		public bool OverrideExpectedTime
		{
			get { return _OverrideExpectedTime; }
			set { _OverrideExpectedTime = value; }
		}
		public WellSequence WellSequence
		{
			get { return _WellSequence; }
		}
		public PointSequence PointSequence
		{
			get { return _PointSequence; }
		}
		public ActionList ActionList
		{
			get { return _ActionList; }
		}
		public List<ExpectedDispenseTime> ExpectedDispenseTime
		{
			get { return _ExpectedDispenseTime; }
		}

		public XElement SerializeToXml()
		{
			XNamespace ns = XmlUtil.NS;
			XElement element = new XElement(ELEMENT_NAME,
				new XAttribute(ns + "Name", _Name),
				new XAttribute(ns + "InitialTime", _InitialTime),
				new XAttribute(ns + "Period", _Period),
				new XAttribute(ns + "Interval", _Interval),
				new XAttribute(ns + "ExpectedTime", _ExpectedTime),
				new XAttribute(ns + "Color", _Color),
				new XAttribute(ns + "OverrideExpectedTime", _OverrideExpectedTime));
			element.Add(_WellSequence.SerializeToXml());
			element.Add(_PointSequence.SerializeToXml());
			element.Add(_ActionList.SerializeToXml());
			foreach (ExpectedDispenseTime edt in _ExpectedDispenseTime)
			{
				element.Add(edt.SerializeToXml());
			}
			return element;
		}
		public void DeserializeFromXml(XElement element)
		{
			// Only this list is cleared here; the nested sequences and the action list are reused
			// and reload themselves.
			_ExpectedDispenseTime.Clear();

			XmlUtil.GetAttributeValue(element, ".", "Name", out _Name);
			XmlUtil.GetAttributeValue(element, ".", "InitialTime", out _InitialTime);
			XmlUtil.GetAttributeValue(element, ".", "Period", out _Period);
			XmlUtil.GetAttributeValue(element, ".", "Interval", out _Interval);
			XmlUtil.GetAttributeValue(element, ".", "ExpectedTime", out _ExpectedTime);
			XmlUtil.GetAttributeValue(element, ".", "Color", out _Color);
			bool b;
			// When GetAttributeValue returns false, OverrideExpectedTime falls back to false; the
			// other attributes go straight into their fields.
			_OverrideExpectedTime = XmlUtil.GetAttributeValue(element, ".", "OverrideExpectedTime", out b) ? b : false;
			_WellSequence.DeserializeFromXml(element.Element(WellSequence.ELEMENT_NAME));
			_PointSequence.DeserializeFromXml(element.Element(PointSequence.ELEMENT_NAME));
			_ActionList.DeserializeFromXml(element.Element(ActionList.ELEMENT_NAME));
			foreach (XElement node in element.Elements(Welbetor.LS.BTS.Measurement.Data.ExpectedDispenseTime.ELEMENT_NAME))
			{
				ExpectedDispenseTime edt = new ExpectedDispenseTime();
				edt.DeserializeFromXml(node);
				this._ExpectedDispenseTime.Add(edt);
			}
		}

		public bool HasError
		{
			get { return _HasError; }
			set { _HasError = value; }
		}
		public bool IsInvalidExpectedTime
		{
			get { return _IsInvalidExpectedTime; }
			set { _IsInvalidExpectedTime = value; }
		}

		public int EndTime
		{
			// EndTime is the end of the whole window, whereas EndTimePoint is the start of the
			// last run.
			get { return this.InitialTime + this.Period; }
		}

		public int EndTimePoint
		{
			get
			{
				return GetEndTimePoint(this.InitialTime);
			}
		}

		public int TimePointCount
		{
			get
			{
				// Example: Period 100, ExpectedTime 10 and Interval 30 give 90 / 30 + 1 = 4 runs;
				// an ExpectedTime of zero or less counts as 1.
				int expectedTime = this.ExpectedTime > 0 ? this.ExpectedTime : 1;
				int nominalTime = this.Period - expectedTime;
				if (nominalTime < 0)
				{
					// ExpectedTime(=fixed expected time)がPeriodより大きい時は0回
					return 0;
				}

				if (this.Interval > 0)
				{
					return (int)(nominalTime / this.Interval) + 1;
				}
				else
				{
					// 繰り返し計測しない場合は 1 回
					return 1;
				}
			}
		}
		public int DispensePostTime
		{
			get { return _DispensePostTime; }
			set { this._DispensePostTime = value; }
		}
		/// <summary>
		/// Matches exact runtime types only, so a subclass of these action types is not detected;
		/// for acquire actions, only the first LiveOption is checked.
		/// </summary>
		public bool ContainsDispenseOperation
		{
			get
			{
				foreach (ActionItem ai in this.ActionList.ActionItem)
				{
					Type aiType = ai.GetType();
					if (aiType == typeof(ActionDispense))
					{
						return true;
					}
					else if (aiType == typeof(ActionAcquire))
					{
						ActionAcquire aa = (ActionAcquire)ai;
						if (aa.LiveOption.Count > 0 && aa.LiveOption[0].DispensingExists)
						{
							return true;
						}
					}
					else if (aiType == typeof(ActionAcquireBF))
					{
						ActionAcquireBF aabf = (ActionAcquireBF)ai;
						if (aabf.LiveOption.Count > 0 && aabf.LiveOption[0].DispensingExists)
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		public int? PreviewFOVObjectiveCode
		{
			get { return _PreviewFOVObjectiveCode; }
			set { _PreviewFOVObjectiveCode = value; }
		}

		public List<InvalidTargetPosition> ErrorPositionList { get; set; }

		/// <summary>
		/// Uses identity equality, so two timelines with identical settings are still different,
		/// and collections track timelines by instance.
		/// </summary>
		public override bool Equals(object obj)
		{
			return object.ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Both segment streams rise by Begin, so first always holds the segment with the earlier
		/// Begin, and only its End needs checking against the other's Begin; segments that only
		/// touch (End equals Begin) don't overlap.
		/// </summary>
		public bool IsOverlapped(Timeline that)
		{
			IEnumerator<Segment> first = this.EnumTimePoint().GetEnumerator();
			IEnumerator<Segment> second = that.EnumTimePoint().GetEnumerator();
			// A timeline with no segments overlaps nothing.
			if (!first.MoveNext() || !second.MoveNext())
			{
				return false;
			}
			if (first.Current.Begin > second.Current.Begin)
			{
				IEnumerator<Segment> temp = first;
				first = second;
				second = temp;
			}
			while (true)
			{
				if (first.Current.End > second.Current.Begin)
				{
					return true;
				}
				// When the earlier stream runs out, its last End was already at or before the
				// other's current Begin, and later Begins are larger, so no overlap remains.
				if (!first.MoveNext())
				{
					return false;
				}
				if (first.Current.Begin > second.Current.Begin)
				{
					IEnumerator<Segment> temp = first;
					first = second;
					second = temp;
				}
			}
		}

		public List<Segment> Segmentalize()
		{
			List<Segment> segments = new List<Segment>();
			foreach (Segment segment in EnumTimePoint())
			{
				segments.Add(segment);
			}
			return segments;
		}

		public bool MergeWith(List<Segment> timepoints)
		{
			return MergeWith(timepoints, this.InitialTime);
		}

		/// <summary>
		/// timepoints is expected sorted by Begin and non-overlapping. InitialTime moves later,
		/// never earlier, until none of this timeline's segments overlap an entry. The method then
		/// inserts its segments into the caller's list in order and reports whether InitialTime
		/// moved.
		/// </summary>
		public bool MergeWith(List<Segment> timepoints, int initialTime)
		{
			bool changed = false;
			int newInitialTime = this.InitialTime;
			if (newInitialTime < initialTime)
			{
				newInitialTime = initialTime;
			}

			int index = 0;
			// Example: with timepoints [0,10) and [20,30) and one run of 4 starting at 5, [5,9)
			// hits [0,10) and the start shifts to 10. [10,14) then fits before [20,30), so
			// InitialTime becomes 10 and the list becomes [0,10), [10,14), [20,30).
			while (index < timepoints.Count)
			{
				// Entries that end at or before the tentative start can't collide, so index moves
				// past them for good.
				if (newInitialTime < timepoints[index].End)
				{
					bool shifted = false;
					int start = index;
					foreach (Segment segment in EnumTimePoint(newInitialTime))
					{
						for (; start < timepoints.Count; start++)
						{
							if (segment.Begin < timepoints[start].End)
							{
								break;
							}
						}
						for (int i = start; i < timepoints.Count; i++)
						{
							if (segment.End <= timepoints[i].Begin)
							{
								break;
							}
							if (segment.Begin < timepoints[i].End)
							{
								// Shifts by the overlap so this segment now begins exactly at the
								// entry's End; the scan then restarts with all segments recomputed
								// from the new start.
								newInitialTime = newInitialTime + (timepoints[i].End - segment.Begin);
								shifted = true;
								break;
							}
						}
						if (shifted)
						{
							break;
						}
					}
					if (!shifted)
					{
						break;
					}
					// Loops again without advancing index, so the same entry is tested against the
					// shifted start.
					continue;
				}
				index++;
			}

			if (this.InitialTime != newInitialTime)
			{
				this.InitialTime = newInitialTime;
				changed = true;
			}

			// Insertion can start at index, because every earlier entry ends at or before the new
			// start.
			int position = index;
			foreach (Segment segment in EnumTimePoint())
			{
				bool inserted = false;
				for (; position < timepoints.Count; position++)
				{
					if (segment.End <= timepoints[position].Begin)
					{
						// The post-increment makes the next segment's search start after the one
						// just inserted, which keeps the list in order.
						timepoints.Insert(position++, segment);
						inserted = true;
						break;
					}
				}
				if (!inserted)
				{
					timepoints.Add(segment);
					position++;
				}
			}
			return changed;
		}

		public IEnumerable<Segment> EnumTimePoint()
		{
			return EnumTimePoint(this.InitialTime);
		}

		private IEnumerable<Segment> EnumTimePoint(int initialTime)
		{
			int expectedTime = this.ExpectedTime > 0 ? this.ExpectedTime : 1;
			int endTimePoint = GetEndTimePoint(initialTime);
			int postTime = this.ContainsDispenseOperation ? this.DispensePostTime : 0;
			// A non-positive Period or a negative Interval yields no segments; Interval 0 means a
			// single run.
			if (this.Period <= 0 || this.Interval < 0)
			{
				yield break;
			}
			if (this.Interval == 0)
			{
				yield return new Segment(this, initialTime, initialTime + expectedTime + postTime);
			}
			else
			{
				// Example: InitialTime 0, Interval 30, end point 90, ExpectedTime 10 and no
				// dispense give [0,10), [30,40), [60,70), [90,100).
				for (int time = initialTime; time <= endTimePoint; time += this.Interval)
				{
					yield return new Segment(this, time, time + expectedTime + postTime);
				}
			}
		}






		#region strucrure

		/// <summary>
		/// Begin and End use the same time scale as InitialTime. End is Begin plus the run length
		/// plus any dispense post time, and the comparisons treat End as exclusive.
		/// </summary>
		public struct Segment
		{
			Timeline _Timeline;
			int _Begin;
			int _End;


			public Segment(Timeline timeline, int begin, int end)
			{
				_Timeline = timeline;
				_Begin = begin;
				_End = end;
			}

			public Timeline Timeline
			{
				get { return _Timeline; }
			}

			public int Begin
			{
				get { return _Begin; }
			}

			public int End
			{
				get { return _End; }
			}

			public override string ToString()
			{
				return this._Timeline.Name + ":" + this._Begin + "->" + this._End;
			}
		}





		#endregion /* structure end */


		/// <summary>
		/// Records a row, a column and an X/Y position with an ErrorType; PartialTileNumber is
		/// NOT_PARTIAL_TILE unless the position comes from a partial tile.
		/// </summary>
		public class InvalidTargetPosition : ICloneable
		{
			public const int NOT_PARTIAL_TILE = -1;

			public InvalidTargetPosition(int rowIndex, int colIndex, double x, double y, int partialTileNumber, ErrorPositionType errorType)
			{
				this.Row = rowIndex;
				this.Column = colIndex;
				this.X = x;
				this.Y = y;
				this.PartialTileNumber = partialTileNumber;
				this.ErrorType = errorType;
			}

			public InvalidTargetPosition(int rowIndex, int colIndex, double x, double y, ErrorPositionType errorType)
				: this(rowIndex, colIndex, x, y, NOT_PARTIAL_TILE, errorType)
			{
			}

			public int Row { get; private set; }

			public int Column { get; private set; }

			public double X { get; private set; }

			public double Y { get; private set; }

			public ErrorPositionType ErrorType { get; private set; }

			public int PartialTileNumber { get; private set; }


			public override string ToString()
			{
				return string.Format("{0},{1} ({2},{3}) : {4}", this.Row, this.Column, this.X, this.Y, this.ErrorType);
			}

			#region ICloneable Members

			/// <summary>
			/// シャローコピーを返します。
			/// </summary>
			/// <returns>Objectタイプのコピーされたオブジェクト</returns>
			public object Clone()
			{
				// Every field is a value, an enum or a string, so this shallow copy shares nothing
				// mutable; MemberwiseClone also keeps the runtime type, so a copy of an
				// InvalidPositionErrorInfo stays one.
				return this.MemberwiseClone();
			}

			/// <summary>
			/// 型指定付きシャローコピーを返します。
			/// </summary>
			/// <returns>InvalidTargetPositionタイプのコピーされたオブジェクト</returns>
			public InvalidTargetPosition DeepCopy()
			{
				return (InvalidTargetPosition)this.Clone();
			}

			#endregion
		}

		public class InvalidPositionErrorInfo : InvalidTargetPosition
		{
			public InvalidPositionErrorInfo(int actionNumber, string actName, int rowIndex, int colIndex,
				double x, double y, int partialTileNumber, ErrorPositionType errorType)
				: base(rowIndex, colIndex, x, y, partialTileNumber, errorType)
			{
				this.ActionNumber = actionNumber;
				this.ActionName = actName;
				// MaxZ stays NaN until a caller sets it.
				this.MaxZ = double.NaN;
			}

			public InvalidPositionErrorInfo(int actionNumber, string actName, int rowIndex, int colIndex,
				double x, double y, ErrorPositionType errorType)
				: this(actionNumber, actName, rowIndex, colIndex, x, y, NOT_PARTIAL_TILE, errorType)
			{
			}

			public double MaxZ { get; set; }
			public int ActionNumber { get; private set; }
			public string ActionName { get; set; }
		}

		public enum ErrorPositionType
		{
			DisableWell = 0,
			InvalidField,
			ZPositionTooHigh,
			OtherErrors,
		}

		public Segment GetFirstSegment()
		{
			// With no segments, this returns default(Segment): a null Timeline, with Begin and End
			// both 0.
			return EnumTimePoint(InitialTime).FirstOrDefault<Segment>();
		}

		public List<InvalidTargetPosition> DeepCopyErrorPositionList()
		{
			// A null list comes back as null rather than as an empty list, so callers can still
			// tell the two cases apart.
			if (this.ErrorPositionList != null)
			{
				List<InvalidTargetPosition> destErrorPositionList = new List<InvalidTargetPosition>();
				foreach (InvalidTargetPosition itp in ErrorPositionList)
				{
					destErrorPositionList.Add(itp.DeepCopy());
				}
				return destErrorPositionList;
			}
			return null;
		}

		private int GetEndTimePoint(int initialTime)
		{
			if (this.Interval <= 0)
			{
				return initialTime;
			}
			int expectedTime = this.ExpectedTime > 0 ? this.ExpectedTime : 1;
			int nominalTime = this.Period - expectedTime;
			if (nominalTime < 0)
			{
				return initialTime;
			}
			// Integer division rounds down to the last whole Interval inside Period -
			// ExpectedTime: Period 100, ExpectedTime 10 and Interval 40 give 90 / 40 * 40 = 80
			// past initialTime.
			return nominalTime / this.Interval * this.Interval + initialTime;
		}
	}
}
