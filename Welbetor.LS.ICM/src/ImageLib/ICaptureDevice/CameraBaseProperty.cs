/*
 * Holds a camera's binning, bit depth, frame transfer time, zoom, and dark-frame and flat-field
 * settings, and moves them between this object and XML. Each static GetInstance makes an empty
 * instance and passes the element to the matching private reader. The reader fills the scalar
 * fields first and then the gain lists from child elements. GetElement writes the scalars as
 * namespaced attributes and hands one gain array to a helper that emits one child per item. The
 * list readers take every child back in document order. Neither reader checks the name of the root
 * element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Globalization;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    /// <summary>
    /// CameraBaseProperty can be read from two XML layouts: namespaced attributes or child elements
    /// with _unit suffixes. GetElement writes only the attribute layout.
    /// </summary>
    [Serializable]
    public class CameraBaseProperty
    {
        /// <summary>
        /// Used only as the root name in GetElement; the readers accept an element of any name.
        /// </summary>
        public const string Element_Name = "CameraBaseProperty";
        /// <summary>
        /// This is the value-list child name in the namespaced layout only; the element layout
        /// reads GainValueForDarkFrameAcquisition_percent instead, with no namespace.
        /// </summary>
        public const string GainValue_Element_Name = "GainValueForDarkFrameAcquisition";
        public const string GainValueItem_Element_Name = "Value";
        public const string GainSelect_Element_Name = "GainSelectForDarkFrameAcquisition";
        public const string GainSelectItem_Element_Name = "Value";

        public int Binning;
        public int BitDepth;
        /// <summary>
        /// The attribute layout names this FrameTranceferTime, without the _us suffix, while the
        /// element layout keeps the full field name; the other suffixed fields follow the same
        /// split.
        /// </summary>
        public UInt32 FrameTranceferTime_us;
        public decimal OpticalZooms;
        public int ExposureTimesForDarkFrameAcquisition_ms;
        /// <summary>
        /// Null means there is no list, and GetElement skips it. An empty array writes an empty
        /// list element, which reads back as an empty array.
        /// </summary>
        public Int32[] GainValueForDarkFrameAcquisition_percent;
        public String[] GainSelectForDarkFrameAcquisition_percent;
        public int DarkCharge_ADU;
        public int ThreshLimitForFlatFieldCalibration_ADU;

        /// <summary>
        /// 外部XMLからインスタンスへ値をセットする
        /// </summary>
        /// <param name="element">セット先XMLのXElement</param>
        /// <returns>インスタンス</returns>
        public static CameraBaseProperty GetInstance(XElement element, XNamespace ns)
        {
            var instance = new CameraBaseProperty();
            // An exception from the reader propagates, so no partly filled instance is returned.
            instance.SetValuesFromXElement(element, ns);
            return instance;
        }
                
        /// <summary>
        /// 外部XMLからインスタンスへ値をセットする
        /// </summary>
        /// <param name="element">セット先XMLのXElement</param>
        /// <returns>インスタンス</returns>
        public static CameraBaseProperty GetInstance(XElement element)
        {
            var instance = new CameraBaseProperty();
            instance.SetValuesFromXElement(element);
            return instance;
        }


        /// <summary>
        /// インスタンスから外部XMLへXElementを返却する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement(XNamespace ns)
        {
            // With XNamespace.None the element and its attributes come out unqualified, which
            // matches a read that uses the same empty namespace.
            var element = new XElement(ns + Element_Name);

            element.SetAttributeValue(ns + "Binning", Binning);
            element.SetAttributeValue(ns + "BitDepth", BitDepth);
            element.SetAttributeValue(ns + "FrameTranceferTime", FrameTranceferTime_us);
            // XML attribute text is formatted without regard to culture, so the decimal zoom reads
            // back through the decimal cast in the namespaced reader.
            element.SetAttributeValue(ns + "OpticalZooms", OpticalZooms);
            element.SetAttributeValue(ns + "ExposureTimesForDarkFrameAcquisition", ExposureTimesForDarkFrameAcquisition_ms);
            element.SetAttributeValue(ns + "DarkCharge", DarkCharge_ADU);
            element.SetAttributeValue(ns + "ThreshLimitForFlatFieldCalibration", ThreshLimitForFlatFieldCalibration_ADU);

            // Only one gain list is written; when both are set, the value list wins and the select
            // list is lost.
            if (GainValueForDarkFrameAcquisition_percent != null)
            {
                element.Add(GetElementGainValue(ns));
            }
            else if (GainSelectForDarkFrameAcquisition_percent != null)
            {
                element.Add(GetElementGainSelect(ns));
            }

            return element;
        }

        /// <summary>
        /// メンバ変数へ値をセットする
        /// </summary>
        /// <param name="element">XML要素</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Explicit conversion of an absent attribute throws for these non-nullable types, so
            // every attribute is required.
            Binning = (int)element.Attribute(ns + "Binning");
            BitDepth = (int)element.Attribute(ns + "BitDepth");
            // The UInt32 cast rejects a negative or oversized number with an exception instead of
            // wrapping.
            FrameTranceferTime_us = (UInt32)element.Attribute(ns + "FrameTranceferTime");
            OpticalZooms = (decimal)element.Attribute(ns + "OpticalZooms");
            ExposureTimesForDarkFrameAcquisition_ms = (int)element.Attribute(ns + "ExposureTimesForDarkFrameAcquisition");
            DarkCharge_ADU = (int)element.Attribute(ns + "DarkCharge");
            ThreshLimitForFlatFieldCalibration_ADU = (int)element.Attribute(ns + "ThreshLimitForFlatFieldCalibration");

            // Element returns only the first matching child, so any repeated list after it is
            // ignored.
            var gainValue = element.Element(ns + GainValue_Element_Name);
            var gainSelect = element.Element(ns + GainSelect_Element_Name);
            
            // Gain ValueかSelectか
            if (gainValue != null)
            {
                GainValueForDarkFrameAcquisition_percent = GetInstanceGainValue(gainValue);
            }
            else if (gainSelect != null)
            {
                // Read only when no value list exists, mirroring GetElement, so a written element
                // reads back with the same single list.
                GainSelectForDarkFrameAcquisition_percent = GetInstanceGainSelect(gainSelect);
            }
        }
                

        /// <summary>
        /// メンバ変数へ値をセットする
        /// </summary>
        /// <param name="element">XML要素</param>
        private void SetValuesFromXElement(XElement element)
        {
            // Every child element here is required; a missing one throws NullReferenceException,
            // and the zoom value is parsed with the invariant culture.
            Binning = int.Parse(element.Element("Binning").Value);
            BitDepth = int.Parse(element.Element("BitDepth").Value);
            // Child names in this layout keep the unit suffixes, e.g. FrameTranceferTime_us and
            // DarkCharge_ADU.
            FrameTranceferTime_us = uint.Parse(element.Element("FrameTranceferTime_us").Value);
            OpticalZooms = decimal.Parse(element.Element("OpticalZooms").Value, CultureInfo.InvariantCulture);
            ExposureTimesForDarkFrameAcquisition_ms = int.Parse(element.Element("ExposureTimesForDarkFrameAcquisition_ms").Value);
            DarkCharge_ADU = int.Parse(element.Element("DarkCharge_ADU").Value);
            ThreshLimitForFlatFieldCalibration_ADU = int.Parse(element.Element("ThreshLimitForFlatFieldCalibration_ADU").Value);

            var gainValue = element.Element("GainValueForDarkFrameAcquisition_percent");
            var gainSelect = element.Element("GainSelectForDarkFrameAcquisition_percent");
            
            // Gain ValueかSelectか
            if (gainValue != null)
            {
                GainValueForDarkFrameAcquisition_percent = GetInstanceGainValue(gainValue);
            }

            // Unlike the namespaced reader, this layout can fill both gain lists at once.
            if (gainSelect != null)
            {
                GainSelectForDarkFrameAcquisition_percent = GetInstanceGainSelect(gainSelect);
            }

        }



        /// <summary>
        /// Called only after GetElement has checked the array for null. It writes one Value child
        /// per entry in array order, so {10, 20} becomes two children holding 10 and 20.
        /// </summary>
        private XElement GetElementGainValue(XNamespace ns)
        {
            var element = new XElement(ns + GainValue_Element_Name);
            for (int i = 0; i < GainValueForDarkFrameAcquisition_percent.Length; i++)
            {
                element.Add(new XElement(ns + "Value", GainValueForDarkFrameAcquisition_percent[i]));
            }
            return element;
        }

        private static Int32[] GetInstanceGainValue(XElement element)
        {
            var list = new List<int>();
            // All children are read regardless of their name, so the item name "Value" is not
            // enforced.
            foreach (var xel in element.Elements())
            {
                // The cast parses the child's text, so a non-integer or empty item throws
                // FormatException and fails the whole read.
                list.Add((Int32)xel);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Same shape as the value writer. A null string entry writes an empty Value child, which
        /// reads back as an empty string rather than null.
        /// </summary>
        private XElement GetElementGainSelect(XNamespace ns)
        {
            var element = new XElement(ns + GainSelect_Element_Name);
            for (int i = 0; i < GainSelectForDarkFrameAcquisition_percent.Length; i++)
            {
                element.Add(new XElement(ns + "Value", GainSelectForDarkFrameAcquisition_percent[i]));
            }
            return element;
        }

        private static String[] GetInstanceGainSelect(XElement element)
        {
            var list = new List<String>();
            foreach (var xel in element.Elements())
            {
                // Each item is kept as text with no parsing here, so any string is accepted,
                // unlike the integer cast in GetInstanceGainValue.
                list.Add((String)xel);
            }
            return list.ToArray();
        }




    }
}
