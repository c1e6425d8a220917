/*
 * Holds chart display settings (chart type, show mode, tile number, color mode and view size) as
 * XML attributes, with two child elements for the X and Y axes. The axis elements are named by
 * AxisParameter's prefix scheme, so "X" and "Y" give XAxisParameter and YAxisParameter. Both axes
 * must be present: GetElement and Clone use them without null checks, and reading passes whatever
 * lookup result it gets to AxisParameter.GetInstance.
 */
using System;
using System.Xml.Linq;

using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// グラフビュー情報
    /// </summary>
    [Serializable()]
    public class ChartViewParameter : ICloneable
    {

        public string ChartType { get; set; }
        public string ShowMode { get; set; }

        public int TileNumber { get; set; }

        public string ColorMode { get; set; }

        public int ViewSize { get; set; }

        public AxisParameter XAxisParameter { get; set; }

        public AxisParameter YAxisParameter { get; set; }

        public const string Element_Name = "ChartViewParameter";


       /// <summary>
       /// The element is passed on without a null check.
       /// </summary>
       public static ChartViewParameter GetInstance(XElement element)
       {
           ChartViewParameter instance = new ChartViewParameter();
           instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
           return instance;
       }

       public XElement GetElement()
       {
           XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            element.SetAttributeValue(ns + "ChartType", this.ChartType);
            element.SetAttributeValue(ns + "ShowMode", this.ShowMode);
            element.SetAttributeValue(ns + "TileNumber", this.TileNumber);
            element.SetAttributeValue(ns + "ColorMode", this.ColorMode);
            element.SetAttributeValue(ns + "ViewSize", this.ViewSize);
            // The "X" and "Y" prefixes produce the same element names that SetValuesFromXElement
            // looks up.
            element.Add(XAxisParameter.GetElement("X"));
            element.Add(YAxisParameter.GetElement("Y"));
            return element;
       }


       private void SetValuesFromXElement(XElement element, XNamespace ns)
       {

            this.ChartType = (string)element.Attribute(ns + "ChartType");

            this.ShowMode = (string)element.Attribute(ns + "ShowMode");
            // The int casts of a missing TileNumber or ViewSize attribute throw
            // ArgumentNullException, while missing string attributes just become null.
            this.TileNumber = (int)element.Attribute(ns + "TileNumber");

            this.ColorMode = (string)element.Attribute(ns + "ColorMode");

            this.ViewSize = (int)element.Attribute(ns + "ViewSize");
            // If an axis element is missing, null goes to AxisParameter.GetInstance, which does
            // not check for it.
            this.XAxisParameter = AxisParameter.GetInstance(element.Element(ns + "X" + AxisParameter.Suffix_Element_Name));
            this.YAxisParameter = AxisParameter.GetInstance(element.Element(ns + "Y" + AxisParameter.Suffix_Element_Name));
       }

        public object Clone()
        {
            // MemberwiseClone copies the scalar settings, and each axis is then replaced by its
            // own Clone, so the copy gets separate axis objects.
            ChartViewParameter instance = MemberwiseClone() as ChartViewParameter;

            instance.XAxisParameter = XAxisParameter.Clone() as AxisParameter;
            instance.YAxisParameter = YAxisParameter.Clone() as AxisParameter;

            return instance;
        }
   }
}
