using System.Collections.Generic;
using System.Xml.Linq;

using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
	/// <summary>
	/// Stores measurement settings of 8k/NUV Live operation.
	/// </summary>
	public class LiveOption : IXmlDataSerializable
	{
		/// <summary>
		/// Defines the XML element name of <see cref="LiveOption"/>.
		/// </summary>
		public static readonly XName ELEMENT_NAME = XmlUtil.NS + "LiveOption";

		/// <summary>
		/// Streaming option of normal.
		/// </summary>
		public static readonly string KIND_DEFAULT = "default";

		/// <summary>
		/// Streaming option of pacing.
		/// </summary>
		public static readonly string KIND_PACING = "pacing";

		private string _Kind = null;
		private int _Period;
		private int _Interval;
		private string _DispenseSettingName = null;
		private int? _DispenseTiming = null;
		private double? _PacingPulseFrequency = null;
		private int? _PacingStartTiming = null;
		private int? _PacingStopTiming = null;
		private int? _PacingWashingProductID = null;

		/// <summary>
		/// Starts as false rather than null, so a new instance writes PerformAF="false", but after
		/// deserializing a missing attribute it becomes null and is then omitted on the next write.
		/// </summary>
		private bool? _PerformAF = false;
		/// <summary>
		/// Holds only the second and later dispensings; the first lives in _DispenseSettingName and
		/// _DispenseTiming, and SetDispensingList and GetDispensingList keep that split.
		/// </summary>
		private List<AdditionalDispense> _AdditionalDispense = new List<AdditionalDispense>();

		//--------------------------------
		#region ** Properties **

		/// <summary>
		/// Gets or sets streaming options.
		/// The default value is null.
		/// </summary>
		public string Kind
		{
			get { return _Kind; }
			set { _Kind = value; }
		}

		/// <summary>
		/// Gets or sets period.
		/// The default value is 0.
		/// </summary>
		public  int Period
		{
			get { return _Period; }
			set { _Period = value; }
		}

		/// <summary>
		/// Gets or sets interval.
		/// The default value is 0.
		/// </summary>
		public  int Interval
		{
			get { return _Interval; }
			set { _Interval = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether autofocus before measurement is enabled.
		/// The default value is false.
		/// </summary>
		public  bool? PerformAF
		{
			get { return _PerformAF; }
			set { _PerformAF = value; }
		}

		/// <summary>
		/// Gets or sets the dispense setting name.
		/// The default value is null.
		/// </summary>
		[System.Obsolete("Use SetDispensingList method and GetDispensingList method.")]
		public  string DispenseSettingName
		{
			get { return _DispenseSettingName; }
			set { _DispenseSettingName = value; }
		}

		/// <summary>
		/// Gets or sets a timing when to dispense if <see cref="Kind"/>=default.
		/// 0 or larger is dispensing timing. -1 is dispensing starts before line scan starts.
		/// Only available if <see cref="DispenseSettingName"/> is specified.
		/// The default value is null.
		/// </summary>
		[System.Obsolete("Use SetDispensingList method and GetDispensingList method.")]
		public int? DispenseTiming
		{
			get { return _DispenseTiming; }
			set { _DispenseTiming = value; }
		}

		/// <summary>
		/// Gets or sets a frequency if pacing.
		/// The default value is null.
		/// </summary>
		public  double? PacingPulseFrequency
		{
			get { return _PacingPulseFrequency; }
			set { _PacingPulseFrequency = value; }
		}

		/// <summary>
		/// Gets or sets a timing when to dispense a solution for activating pacing agent if pacing.
		/// The default value is null.
		/// </summary>
		public int? PacingStartTiming
		{
			get { return _PacingStartTiming; }
			set { _PacingStartTiming = value; }
		}

		/// <summary>
		/// Gets or sets a timing when to dispense a solution for washing pacing agent if pacing.
		/// The default value is null.
		/// </summary>
		public  int? PacingStopTiming
		{
			get { return _PacingStopTiming; }
			set { _PacingStopTiming = value; }
		}

		/// <summary>
		/// Gets or sets a product id of a solution for washing pacing agent if pacing.
		/// The default value is null.
		/// </summary>
		public int? PacingWashingProductID
		{
			get { return _PacingWashingProductID; }
			set { _PacingWashingProductID = value; }
		}

		/// <summary>
		/// Defines tne collection of <see cref="AdditionalDispense"/>.
		/// The default value is empty list.
		/// </summary>
		private List<AdditionalDispense> AdditionalDispense
		{
			get { return _AdditionalDispense; }
		}

		#endregion

		#region ** IXmlDataSerializable implementation **

		/// <summary>
		/// Serializes itself to XML element and returns it.
		/// </summary>
		/// <returns>
		/// serialized XElement
		/// </returns>
		public XElement SerializeToXml()
		{
			XNamespace ns = XmlUtil.NS;
			XElement element = new XElement(ELEMENT_NAME,
				new XAttribute(ns + "Period", _Period),
				new XAttribute(ns + "Interval", _Interval));

			// Optional attributes are written only when set, so DeserializeFromXml can map an
			// absent attribute back to null and a round trip keeps null values.
			if (_Kind != null) element.Add(new XAttribute(ns + "Kind", _Kind));
			if (_PerformAF.HasValue) element.Add(new XAttribute(ns + "PerformAF", _PerformAF));
			if (_DispenseSettingName != null) element.Add(new XAttribute(ns + "DispenseSettingName", _DispenseSettingName));
			if (_DispenseTiming.HasValue) element.Add(new XAttribute(ns + "DispenseTiming", _DispenseTiming));
			if (_PacingPulseFrequency.HasValue) element.Add(new XAttribute(ns + "PacingPulseFrequency", _PacingPulseFrequency));
			if (_PacingStartTiming.HasValue) element.Add(new XAttribute(ns + "PacingStartTiming", _PacingStartTiming));
			if (_PacingStopTiming.HasValue) element.Add(new XAttribute(ns + "PacingStopTiming", _PacingStopTiming));
			if (_PacingWashingProductID.HasValue) element.Add(new XAttribute(ns + "PacingWashingProductID", _PacingWashingProductID));

			// Each extra dispensing becomes a child element after the attributes, in list order,
			// which is the order GetDispensingList returns them in.
			foreach (AdditionalDispense milestone in _AdditionalDispense)
			{
				element.Add(milestone.SerializeToXml());
			}

			return element;
		}

		/// <summary>
		/// Deserializes data settings from an XML element to itself.
		/// </summary>
		/// <param name="element">
		/// The XElement.
		/// </param>
		public void DeserializeFromXml(XElement element)
		{
			// clean up collections
			_AdditionalDispense.Clear();
			// set properties
			XmlUtil.GetAttributeValue(element, ".", "Period", out _Period);
			XmlUtil.GetAttributeValue(element, ".", "Interval", out _Interval);
			// A missing attribute resets the field to null instead of keeping the previous value,
			// so reusing an instance does not carry old settings into the new read.
			_Kind = XmlUtil.GetAttributeValue(element, ".", "Kind", out string tempStr) ? tempStr : null;
			_PerformAF = XmlUtil.GetAttributeValue(element, ".", "PerformAF", out bool tempBool) ? (bool?)tempBool : default(bool?);
			_DispenseSettingName = XmlUtil.GetAttributeValue(element, ".", "DispenseSettingName", out tempStr) ? tempStr : null;
			_DispenseTiming = XmlUtil.GetAttributeValue(element, ".", "DispenseTiming", out int tempInt) ? (int?)tempInt : default(int?);
			_PacingPulseFrequency = XmlUtil.GetAttributeValue(element, ".", "PacingPulseFrequency", out double tempDouble) ? (double?)tempDouble : default(double?);
			_PacingStartTiming = XmlUtil.GetAttributeValue(element, ".", "PacingStartTiming", out tempInt) ? (int?)tempInt : default(int?);
			_PacingStopTiming = XmlUtil.GetAttributeValue(element, ".", "PacingStopTiming", out tempInt) ? (int?)tempInt : default(int?);
			_PacingWashingProductID = XmlUtil.GetAttributeValue(element, ".", "PacingWashingProductID", out tempInt) ? (int?)tempInt : default(int?);

			// Only direct children with the AdditionalDispense name are read; any other child
			// elements are ignored.
			foreach (XElement subElement in element.Elements(Welbetor.LS.BTS.Measurement.Data.AdditionalDispense.ELEMENT_NAME))
			{
				AdditionalDispense milestone = new AdditionalDispense();
				milestone.DeserializeFromXml(subElement);
				_AdditionalDispense.Add(milestone);
			}
		}
		#endregion

		/// <summary>
		/// Gets if dispensing exists or not.
		/// </summary>
		public bool DispensingExists
		{
			get
			{
				// True as soon as a setting name is present, even if DispenseTiming is null; in
				// that case GetDispensingList still returns an empty list.
				return _DispenseSettingName != null;
			}
		}

		/// <summary>
		/// Dispensing information.
		/// </summary>
		public class Dispensing
		{
			private string _DispenseSettingName = null;
			private int _DispenseTiming;

			/// <summary>
			/// Gets or sets the dispense setting name.
			/// </summary>
			public string DispenseSettingName
			{
				get { return _DispenseSettingName; }
				set { _DispenseSettingName = value; }
			}

			/// <summary>
			/// Gets or sets a dispensing time.
			/// Zero or larger value indicates frame number.
			/// -1 indicates measurement start time.
			/// </summary>
			public int DispenseTiming
			{
				get { return _DispenseTiming; }
				set { _DispenseTiming = value; }
			}
		}

		/// <summary>
		/// Stores the dispensing information.
		/// </summary>
		/// <param name="dispensingList">The dispensing list</param>
		public void SetDispensingList(List<Dispensing> dispensingList)
		{
			// The list is rebuilt from scratch, so earlier extra dispensings never survive a call,
			// including a call with null or an empty list.
			_AdditionalDispense.Clear();
			if (dispensingList == null || dispensingList.Count < 1)
			{
				_DispenseSettingName = null;
				_DispenseTiming = null;
				return;
			}

			// The first entry goes into the single-dispense fields so that code still reading
			// DispenseSettingName and DispenseTiming sees the same first dispensing.
			_DispenseSettingName = dispensingList[0].DispenseSettingName;
			_DispenseTiming = dispensingList[0].DispenseTiming;
			if (dispensingList.Count > 1)
			{
				for (int i = 1; i < dispensingList.Count; i++)
				{
					// Entries from index 1 onward are copied into new objects, so later changes to
					// the caller's list do not affect this instance. For example, a list of three
					// gives one primary dispensing and two AdditionalDispense items.
					_AdditionalDispense.Add(new AdditionalDispense() { DispenseSettingName = dispensingList[i].DispenseSettingName, DispenseTiming = dispensingList[i].DispenseTiming });
				}
			}
		}

		/// <summary>
		/// Extracts the dispensing information.
		/// </summary>
		/// <returns></returns>
		public List<Dispensing> GetDispensingList()
		{
			List<Dispensing> dispensingList = new List<Dispensing>();
			// Both the name and the timing must be present; otherwise the result is empty and any
			// extra dispensings are not returned either.
			if (_DispenseSettingName != null && _DispenseTiming.HasValue)
			{
				dispensingList.Add(new Dispensing() { DispenseSettingName = _DispenseSettingName, DispenseTiming = _DispenseTiming.Value });
				if (_AdditionalDispense.Count > 0)
				{
					foreach (AdditionalDispense item in _AdditionalDispense)
					{
						dispensingList.Add(new Dispensing() { DispenseSettingName = item.DispenseSettingName, DispenseTiming = item.DispenseTiming });
					}
				}
			}
			return dispensingList;
		}
	}
}
