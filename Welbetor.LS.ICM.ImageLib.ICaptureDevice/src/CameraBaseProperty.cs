/*
 * Holds camera property values and moves them to and from XML in two layouts. GetElement writes a
 * namespaced element with each scalar as an attribute and at most one gain list as a child of
 * Value items, and the namespaced GetInstance reads that layout back. The other GetInstance reads
 * a separate layout with one un-namespaced child element per field, named with its unit suffix,
 * such as DarkCharge_ADU. The three flags marked XmlIgnore are neither written nor read by either
 * path, so they keep their default false after loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Diagnostics.CodeAnalysis;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    /// <summary>
    /// カメラの変わる可能性のある読み取り専用の基本プロパティです。
    /// ＊プロパティの読み取り中に、値は変わることはありません。
    /// </summary>
    [Serializable()]
    public class CameraBaseProperty
    {
        public int Binning;

        public int BitDepth;

        /// <summary>
        /// カメラがイメージキャプチャにかかる時間[us]。
        /// </summary>
        public uint FrameTranceferTime_us;

        /// <summary>
        /// The element layout parses this with the invariant culture, so "1.5" reads as 1.5
        /// whatever the machine's locale.
        /// </summary>
        public decimal OpticalZooms;

        public int ExposureTimesForDarkFrameAcquisition_ms;

        /// <summary>
        /// Null means no list; a list that is present is written as Value children under
        /// GainValueForDarkFrameAcquisition.
        /// </summary>
        public int[] GainValueForDarkFrameAcquisition_percent;

        public string[] GainSelectForDarkFrameAcquisition_percent;

        public int DarkCharge_ADU;

        public int ThreshLimitForFlatFieldCalibration_ADU;

        /// <summary>
        /// Written as the enum's name and parsed back with Enum.Parse, which is case-sensitive and
        /// throws ArgumentException on an unknown name.
        /// </summary>
        public CameraProviderItems.DarkOffsetType DarkOffsetType;

        /// <summary>
        /// カメラのFPS設定が実施できないかどうか
        /// </summary>
        [XmlIgnore()]
        public bool IsFPSSettingDisabled;

        /// <summary>
        /// 装置のパワーオフ時に、切断が必要かどうか
        /// </summary>
        [XmlIgnore()]
        public bool IsDisconnectAtPowerOff;

        /// <summary>
        /// たいむラプスFrameSkip有無
        /// </summary>
        [XmlIgnore()]
        public bool IsFastTimelaps;

        public const string Element_Name = "CameraBaseProperty";
        public const string GainValue_Element_Name = "GainValueForDarkFrameAcquisition";
        /// <summary>
        /// Both lists use Value for their items; the readers ignore item names anyway and tell the
        /// lists apart only by the parent element.
        /// </summary>
        public const string GainValueItem_Element_Name = "Value";
        public const string GainSelect_Element_Name = "GainSelectForDarkFrameAcquisition";
        public const string GainSelectItem_Element_Name = "Value";

        /// <summary>
        /// Pass the namespace used when writing, because every attribute and child name is
        /// qualified with it; a mismatch looks like missing attributes and throws.
        /// </summary>
        public static CameraBaseProperty GetInstance(XElement element, XNamespace ns)
        {
            CameraBaseProperty instance = new CameraBaseProperty();
            instance.SetValuesFromXElement(element, ns);
            return instance;
        }

        /// <summary>
        /// The element layout names differ from what GetElement writes (for example a
        /// FrameTranceferTime_us child instead of a FrameTranceferTime attribute), so GetElement
        /// output cannot be loaded here; the Binning lookup is the first to fail.
        /// </summary>
        public static CameraBaseProperty GetInstance(XElement element)
        {
            CameraBaseProperty instance = new CameraBaseProperty();
            instance.SetValuesFromXElement(element);
            return instance;
        }

        /// <summary>
        /// Numbers are written through XML formatting, so the decimal OpticalZooms is
        /// culture-independent and reads back through the decimal cast in the namespaced reader.
        /// </summary>
        public XElement GetElement(XNamespace ns)
        {
            XElement elm = new XElement(ns + Element_Name);
            elm.SetAttributeValue(ns + "Binning", this.Binning);
            elm.SetAttributeValue(ns + "BitDepth", this.BitDepth);
            elm.SetAttributeValue(ns + "FrameTranceferTime", this.FrameTranceferTime_us);
            elm.SetAttributeValue(ns + "OpticalZooms", this.OpticalZooms);
            elm.SetAttributeValue(ns + "ExposureTimesForDarkFrameAcquisition", this.ExposureTimesForDarkFrameAcquisition_ms);
            elm.SetAttributeValue(ns + "DarkCharge", this.DarkCharge_ADU);
            elm.SetAttributeValue(ns + "ThreshLimitForFlatFieldCalibration", this.ThreshLimitForFlatFieldCalibration_ADU );
            elm.SetAttributeValue(ns + "DarkOffsetType", this.DarkOffsetType);
            // Only one gain list is written; when both are set, the numeric values win and the
            // string selections are dropped.
            if (this.GainValueForDarkFrameAcquisition_percent != null)
            {
                elm.Add(GetElementGainValue(ns));
            }
            else if (this.GainSelectForDarkFrameAcquisition_percent != null)
            {
                elm.Add(GetElementGainSelect(ns));
            }
            return elm;
        }

        /// <summary>
        /// Reads the namespaced attribute form. The explicit casts throw when an attribute is
        /// absent, except DarkOffsetType, which defaults to LowerLimit.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Binning = (Int32)element.Attribute(ns + "Binning");
            this.BitDepth = (Int32)element.Attribute(ns + "BitDepth");
            // A negative value such as "-1" throws OverflowException here, since the field is
            // unsigned.
            this.FrameTranceferTime_us = (UInt32)element.Attribute(ns + "FrameTranceferTime");
            this.OpticalZooms = (decimal)element.Attribute(ns + "OpticalZooms");
            this.ExposureTimesForDarkFrameAcquisition_ms = (Int32)element.Attribute(ns + "ExposureTimesForDarkFrameAcquisition");
            this.DarkCharge_ADU = (Int32)element.Attribute(ns + "DarkCharge");
            this.ThreshLimitForFlatFieldCalibration_ADU = (int)element.Attribute(ns + "ThreshLimitForFlatFieldCalibration");
            XAttribute attr = element.Attribute(ns + "DarkOffsetType");
            // Enum.Parse also accepts a numeric string, so "7" is taken as-is even if no member
            // has that value.
            this.DarkOffsetType = attr == null ? CameraProviderItems.DarkOffsetType.LowerLimit :
                (CameraProviderItems.DarkOffsetType)Enum.Parse(typeof(CameraProviderItems.DarkOffsetType), attr.Value);
            XElement eValue = element.Element(ns + GainValue_Element_Name);
            XElement eSelect = element.Element(ns + GainSelect_Element_Name);
            // If both gain elements are present, only the numeric list is read, matching what
            // GetElement writes.
            if (eValue != null)
            {
                this.GainValueForDarkFrameAcquisition_percent = GetInstanceGainValue(eValue);
            }
            else if (eSelect != null)
            {
                this.GainSelectForDarkFrameAcquisition_percent = GetInstanceGainSelect(eSelect);
            }
        }

        /// <summary>
        /// Reads the un-namespaced child-element form. A missing child throws on .Value, except
        /// DarkOffsetType and the two gain lists, which are optional.
        /// </summary>
        private void SetValuesFromXElement(XElement element)
        {
            // These int and uint parses use the current culture, while only OpticalZooms below is
            // parsed with the invariant culture.
            this.Binning = int.Parse(element.Element("Binning").Value);
            this.BitDepth = int.Parse(element.Element("BitDepth").Value);
            // A negative text throws OverflowException, as in the namespaced reader.
            this.FrameTranceferTime_us = uint.Parse(element.Element("FrameTranceferTime_us").Value);
            this.OpticalZooms = decimal.Parse(element.Element("OpticalZooms").Value, System.Globalization.CultureInfo.InvariantCulture);
            this.ExposureTimesForDarkFrameAcquisition_ms = int.Parse(element.Element("ExposureTimesForDarkFrameAcquisition_ms").Value);
            this.DarkCharge_ADU = int.Parse(element.Element("DarkCharge_ADU").Value);
            this.ThreshLimitForFlatFieldCalibration_ADU = int.Parse(element.Element("ThreshLimitForFlatFieldCalibration_ADU").Value);
            XElement eOffset = element.Element("DarkOffsetType");
            this.DarkOffsetType = eOffset == null ? CameraProviderItems.DarkOffsetType.LowerLimit :
                (CameraProviderItems.DarkOffsetType)Enum.Parse(typeof(CameraProviderItems.DarkOffsetType), eOffset.Value);
            // Unlike the namespaced reader, both gain lists can be loaded together here.
            XElement eGain = element.Element("GainValueForDarkFrameAcquisition_percent");
            // An absent list element leaves the field null rather than an empty array.
            this.GainValueForDarkFrameAcquisition_percent = eGain == null ? null : GetInstanceGainValue(eGain);
            XElement eSelect = element.Element("GainSelectForDarkFrameAcquisition_percent");
            this.GainSelectForDarkFrameAcquisition_percent = eSelect == null ? null : GetInstanceGainSelect(eSelect);

        }


        /// <summary>
        /// Only called when the array is non-null. For {10, 50} it yields two Value children
        /// holding 10 and 50, and an empty array yields an element with no children, which reads
        /// back as an empty array, not null.
        /// </summary>
        private XElement GetElementGainValue(XNamespace ns)
        {
            XElement gainValues = new XElement(ns + GainValue_Element_Name);
            for (int i = 0; i < GainValueForDarkFrameAcquisition_percent.Length; i++)
            {
                gainValues.Add(new XElement(ns + GainValueItem_Element_Name, GainValueForDarkFrameAcquisition_percent[i]));
            }
            return gainValues;
        }

        /// <summary>
        /// Every child element is read as an int regardless of its name, so a non-numeric value
        /// throws FormatException.
        /// </summary>
        private static int[] GetInstanceGainValue(XElement element)
        {
            List<int> list = new List<int>();
            foreach (XElement elm in element.Elements())
            {
                list.Add((int)elm);
            }
            return list.ToArray();
        }

        /// <summary>
        /// A null entry becomes an empty Value element and reads back as an empty string, so nulls
        /// inside the array do not survive a round trip.
        /// </summary>
        private XElement GetElementGainSelect(XNamespace ns)
        {
            XElement gainValues = new XElement(ns + GainSelect_Element_Name);
            for (int i = 0; i < GainSelectForDarkFrameAcquisition_percent.Length; i++)
            {
                gainValues.Add(new XElement(ns + GainSelectItem_Element_Name, GainSelectForDarkFrameAcquisition_percent[i]));
            }
            return gainValues;
        }

        /// <summary>
        /// Every child element is read as a string regardless of its name; empty elements become
        /// empty strings.
        /// </summary>
        private static string[] GetInstanceGainSelect(XElement element)
        {
            List<string> list = new List<string>();
            foreach (XElement elm in element.Elements())
            {
                list.Add((string)elm);
            }
            return list.ToArray();
        }

    }
}
