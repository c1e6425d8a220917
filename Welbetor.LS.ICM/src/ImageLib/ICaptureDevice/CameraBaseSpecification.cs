/*
 * Holds a camera's fixed sensor description (pixel counts, cell sizes, gain type and allowed
 * binnings) and moves it to and from XML. The namespaced GetInstance and GetElement share one
 * layout, with scalar values as attributes and the binnings as child elements under
 * AvailableBinnings, so they round-trip each other. The GetInstance overload without a namespace
 * reads a second layout whose child element names match the field names, and nothing here writes
 * that layout.
 */
using System.Xml.Linq;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
	[System.Serializable]
	public class CameraBaseSpecification
	{
		public const string Element_Name = "CameraBaseSpecification";
		public const string AvailableBinnings_Element_Name = "AvailableBinnings";
		public const string AvailableBinningsItem_Element_Name = "Value";

		public int EffectiveHorizontalPixels_pixel;
		public int EffectiveVerticalPixels_pixel;
		public decimal HorizonalCellSize_um;
		public decimal VerticalCellSize_um;
		/// <summary>
		/// Binning factors in the order they appear in XML; this must be non-null before
		/// GetElement, and an empty array writes an empty AvailableBinnings element.
		/// </summary>
		public int[] AvailableBinnings;
		public CameraParameter.ECameraGainType GainType;

		public static CameraBaseSpecification GetInstance(XElement element, XNamespace ns)
		{
			CameraBaseSpecification target = new CameraBaseSpecification();
			target.SetValuesFromXElement(element, ns);
			return target;
		}

        public static CameraBaseSpecification GetInstance(XElement element)
        {
            CameraBaseSpecification target = new CameraBaseSpecification();
            target.SetValuesFromXElement(element);
            return target;
        }

        #region XML I/O
        public XElement GetElement(XNamespace ns)
		{
			XElement element = new XElement(ns + Element_Name);
			element.SetAttributeValue(ns + "HorizontalPixels", this.EffectiveHorizontalPixels_pixel);
			element.SetAttributeValue(ns + "VerticalPixels", this.EffectiveVerticalPixels_pixel);
			// The attribute name keeps the field's spelling, and the reader uses the same
			// spelling, so changing only one of them stops saved files from loading.
			element.SetAttributeValue(ns + "HorizonalCellSize", this.HorizonalCellSize_um);
			element.SetAttributeValue(ns + "VerticalCellSize", this.VerticalCellSize_um);
			// The enum is written by its member name, such as Percent, which Enum.Parse in both
			// readers turns back into the value.
			element.SetAttributeValue(ns + "GainType", this.GainType);
			element.Add(this.GetElementAvailableBinnings(ns));
			return element;
		}
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// The explicit XAttribute casts parse with culture-independent XML rules and throw
			// when their attribute is missing; a missing GainType attribute fails when its Value
			// is read.
			this.EffectiveHorizontalPixels_pixel = (int)element.Attribute(ns + "HorizontalPixels");
			this.EffectiveVerticalPixels_pixel = (int)element.Attribute(ns + "VerticalPixels");
			this.HorizonalCellSize_um = (decimal)element.Attribute(ns + "HorizonalCellSize");
			this.VerticalCellSize_um = (decimal)element.Attribute(ns + "VerticalCellSize");
			this.GainType = (CameraParameter.ECameraGainType)System.Enum.Parse(typeof(CameraParameter.ECameraGainType), element.Attribute(ns + "GainType").Value);

			this.AvailableBinnings = GetInstanceAvailableBinnings(element.Element(ns + AvailableBinnings_Element_Name));
		}

        /// <summary>
        /// Reads the element-style layout whose child names match the field names; int.Parse uses
        /// the current culture and decimal.Parse the invariant culture.
        /// </summary>
        private void SetValuesFromXElement(XElement element)
        {
            this.EffectiveHorizontalPixels_pixel = int.Parse(element.Element("EffectiveHorizontalPixels_pixel").Value);
            this.EffectiveVerticalPixels_pixel = int.Parse(element.Element("EffectiveVerticalPixels_pixel").Value);
            this.HorizonalCellSize_um = decimal.Parse(element.Element("HorizonalCellSize_um").Value, System.Globalization.CultureInfo.InvariantCulture);
            this.VerticalCellSize_um = decimal.Parse(element.Element("VerticalCellSize_um").Value, System.Globalization.CultureInfo.InvariantCulture);
            this.GainType = (CameraParameter.ECameraGainType)System.Enum.Parse(typeof(CameraParameter.ECameraGainType), element.Element("GainType").Value);

            this.AvailableBinnings = GetInstanceAvailableBinnings(element.Element(AvailableBinnings_Element_Name));
        }

        private XElement GetElementAvailableBinnings(XNamespace ns)
		{
			XElement element = new XElement(ns + AvailableBinnings_Element_Name);
			for (int i = 0; i < this.AvailableBinnings.Length; ++i)
			{
				element.Add(new XElement(ns + AvailableBinningsItem_Element_Name, this.AvailableBinnings[i]));
			}
			return element;
		}
		/// <summary>
		/// Collects the integer text of every child element whatever the child's name, so three
		/// Value children holding 1, 2 and 4 yield {1, 2, 4}; the element itself must be present,
		/// because a null element fails on Elements().
		/// </summary>
		private static int[] GetInstanceAvailableBinnings(XElement element)
		{
			List<int> values = new List<int>();
			foreach (XElement item in element.Elements())
			{
				values.Add((int)item);
			}
			return values.ToArray();
		}

		#endregion

	}
}
