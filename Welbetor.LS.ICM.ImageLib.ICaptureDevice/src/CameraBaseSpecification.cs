/*
 * Holds fixed camera geometry, gain type and allowed binnings, with the same two XML layouts as
 * CameraBaseProperty. GetElement and the namespaced GetInstance use attributes plus an
 * AvailableBinnings list of Value children, and the other GetInstance reads one child element per
 * field. The two readers handle the sensor pixel counts differently, so the layout an instance
 * came from decides whether those counts hold the written values, the effective counts, or 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    /// <summary>
    /// カメラの固定の基本プロパティです。
    /// </summary>
    [Serializable()]
    public class CameraBaseSpecification
    {
        public int EffectiveHorizontalPixels_pixel;

        public int EffectiveVerticalPixels_pixel;

        /// <summary>
        /// Written by GetElement, so a write followed by a namespaced read keeps them even where
        /// they differ from the effective counts.
        /// </summary>
        public int SensorHorizontalPixels;
        public int SensorVerticalPixels;
        /// <summary>
        /// The readers use this spelling verbatim as the attribute and element name, so the
        /// spelling must match between the writer and both readers.
        /// </summary>
        public decimal HorizonalCellSize_um;

        public decimal VerticalCellSize_um;

        /// <summary>
        /// Stored as Value children; for example, {1, 2, 4} gives three Value elements.
        /// </summary>
        public int[] AvailableBinnings;

        /// <summary>
        /// Written as the enum's name; both readers parse it with case-sensitive Enum.Parse, which
        /// throws ArgumentException on an unknown name.
        /// </summary>
        public CameraParameter.ECameraGainType GainType;

        public const string Element_Name = "CameraBaseSpecification";
        /// <summary>
        /// The element-layout reader also uses this name unqualified, so unlike the other fields it
        /// is the same in both layouts.
        /// </summary>
        public const string AvailableBinnings_Element_Name = "AvailableBinnings";
        public const string AvailableBinningsItem_Element_Name = "Value";

        #region インスタンス生成

        /// <summary>
        /// Reads what GetElement writes when given the same namespace.
        /// </summary>
        public static CameraBaseSpecification GetInstance(XElement element, XNamespace ns)
        {
            CameraBaseSpecification instance = new CameraBaseSpecification();
            instance.SetValuesFromXElement(element, ns);
            return instance;
        }

        /// <summary>
        /// Expects children named after the fields with unit suffixes, such as
        /// EffectiveHorizontalPixels_pixel, so it cannot read GetElement output, whose pixel counts
        /// are attributes.
        /// </summary>
        public static CameraBaseSpecification GetInstance(XElement element)
        {
            CameraBaseSpecification instance = new CameraBaseSpecification();
            instance.SetValuesFromXElement(element);
            return instance;
        }
        #endregion

        #region Xml変換－エクスポート

        public XElement GetElement(XNamespace ns)
        {
            XElement elm = new XElement(ns + Element_Name);
            // Effective pixel counts are written under the shorter names HorizontalPixels and
            // VerticalPixels, which the namespaced reader expects.
            elm.SetAttributeValue(ns + "HorizontalPixels", this.EffectiveHorizontalPixels_pixel);
            elm.SetAttributeValue(ns + "VerticalPixels", this.EffectiveVerticalPixels_pixel);
            elm.SetAttributeValue(ns + "HorizonalCellSize", this.HorizonalCellSize_um);
            elm.SetAttributeValue(ns + "VerticalCellSize", this.VerticalCellSize_um);
            elm.SetAttributeValue(ns + "GainType", this.GainType);
            elm.SetAttributeValue(ns + "SensorHorizontalPixels", this.SensorHorizontalPixels);
            elm.SetAttributeValue(ns + "SensorVerticalPixels", this.SensorVerticalPixels);
            // AvailableBinnings must not be null here, or the loop in GetElementAvailableBinnings
            // throws.
            elm.Add(GetElementAvailableBinnings(ns));
            return elm;
        }
        #endregion

        #region Xml変換－インポート

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.EffectiveHorizontalPixels_pixel = (Int32)element.Attribute(ns + "HorizontalPixels");
            this.EffectiveVerticalPixels_pixel = (Int32)element.Attribute(ns + "VerticalPixels");
            this.HorizonalCellSize_um = (decimal)element.Attribute(ns + "HorizonalCellSize");
            this.VerticalCellSize_um = (decimal)element.Attribute(ns + "VerticalCellSize");
            // A missing GainType attribute throws NullReferenceException on .Value rather than the
            // ArgumentNullException the casts above raise.
            this.GainType = (CameraParameter.ECameraGainType)
                Enum.Parse(typeof(CameraParameter.ECameraGainType), element.Attribute(ns + "GainType").Value);
            // A missing AvailableBinnings element throws inside GetInstanceAvailableBinnings.
            this.AvailableBinnings = GetInstanceAvailableBinnings(element.Element(ns + AvailableBinnings_Element_Name));
            // When the sensor pixel attributes are absent, the sensor size falls back to the
            // effective pixel counts already read above, so those assignments must come first.
            XAttribute attrSensorHPixels = element.Attribute(ns + "SensorHorizontalPixels");
            this.SensorHorizontalPixels = attrSensorHPixels == null ?
                this.EffectiveHorizontalPixels_pixel : (int)attrSensorHPixels;
            XAttribute attrSensorVPixels = element.Attribute(ns + "SensorVerticalPixels");
            this.SensorVerticalPixels = attrSensorVPixels == null ?
                this.EffectiveVerticalPixels_pixel : (int)attrSensorVPixels;
        }

        /// <summary>
        /// This element form never sets SensorHorizontalPixels or SensorVerticalPixels, so they
        /// stay 0.
        /// </summary>
        private void SetValuesFromXElement(XElement element)
        {
            // int.Parse here uses the current culture; only the two cell sizes are parsed with the
            // invariant culture.
            this.EffectiveHorizontalPixels_pixel = int.Parse(element.Element("EffectiveHorizontalPixels_pixel").Value);
            this.EffectiveVerticalPixels_pixel = int.Parse(element.Element("EffectiveVerticalPixels_pixel").Value);
            this.HorizonalCellSize_um = decimal.Parse(element.Element("HorizonalCellSize_um").Value, System.Globalization.CultureInfo.InvariantCulture);
            this.VerticalCellSize_um = decimal.Parse(element.Element("VerticalCellSize_um").Value, System.Globalization.CultureInfo.InvariantCulture);
            this.GainType = (CameraParameter.ECameraGainType)Enum.Parse(typeof(CameraParameter.ECameraGainType),
                element.Element("GainType").Value);
            this.AvailableBinnings = GetInstanceAvailableBinnings(element.Element(AvailableBinnings_Element_Name));
        }

        private XElement GetElementAvailableBinnings(XNamespace ns)
        {
            XElement wavelengthElm = new XElement(ns + AvailableBinnings_Element_Name);
            for (int i = 0; i < this.AvailableBinnings.Length; i++)
            {
                wavelengthElm.Add(new XElement(ns + AvailableBinningsItem_Element_Name, AvailableBinnings[i]));
            }
            return wavelengthElm;
        }

        /// <summary>
        /// Child names are not checked, so any child element counts as a binning and each must hold
        /// an integer; an element with no children gives an empty array.
        /// </summary>
        private static int[] GetInstanceAvailableBinnings(XElement element)
        {
            List<int> list = new List<int>();
            foreach (XElement elm in element.Elements())
            {
                list.Add((int)elm);
            }
            return list.ToArray();
        }
        #endregion

    }

}
