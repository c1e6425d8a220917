/*
 * Holds the flat field and geometric correction switches, an optional offset intensity and the
 * pixel interpolation type, and converts them to and from one XML element in the ICMSchemaUtil
 * namespace. GetInstance fills a new instance, so an optional attribute missing from the element
 * leaves that field at its default. GenDefault gives the preset with both corrections on.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.Log.Utils.Contracts;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Flat Field Correct Setting
    /// </summary>
    [Serializable]
    public class FlatFieldCorrectSetting : ICloneable
    {
        /// <summary>
        /// XElement Name (Can not be change)
        /// </summary>
        public const string Element_Name = "FlatFieldCorrectSetting";

        /// <summary>
        /// Do Flat field correction
        /// </summary>
        private bool doCorrection = false;
        public bool DoCorrection
        {
            get { return doCorrection; }
            set { doCorrection = value; }
        }

        /// <summary>
        /// Offset Intensity
        /// </summary>
        private int? offsetIntensity;
        /// <summary>
        /// Null means no offset. GetElement then writes no attribute, and reading an element
        /// without one leaves null.
        /// </summary>
        public int? OffsetIntensity
        {
            get { return offsetIntensity; }
            set { offsetIntensity = value; }
        }

        /// <summary>
        /// Do Geometric correction
        /// </summary>
        private bool doGeometricCorrection = false;
        public bool DoGeometricCorrection
        {
            get { return doGeometricCorrection; }
            set { doGeometricCorrection = value; }
        }

        /// <summary>
        /// Pigxel Interpolation type
        /// </summary>
        private PixelInterpolationType pixelInterpolation;
        /// <summary>
        /// Written by name through the enum's string form and read back with Enum.Parse. Renaming a
        /// member therefore breaks files that hold the old name.
        /// </summary>
        public PixelInterpolationType PixelInterpolation
        {
            get { return pixelInterpolation; }
            set { pixelInterpolation = value; }
        }

        /// <summary>
        /// Get instance from XElement
        /// </summary>
        /// <param name="element">XElement to use</param>
        public static FlatFieldCorrectSetting GetInstance(XElement element)
        {
            FlatFieldCorrectSetting ffc = new FlatFieldCorrectSetting();
            ffc.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ffc;
        }

        /// <summary>
        /// Create XElement
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "DoCorrection", this.DoCorrection);
            if (this.OffsetIntensity != null)
            {
                element.SetAttributeValue(ns + "OffsetIntensity", this.OffsetIntensity);
            }
            element.SetAttributeValue(ns + "DoGeometricCorrection", this.DoGeometricCorrection);
            // Every value except a null OffsetIntensity is written, so an instance read back from
            // this element matches the one written.
            element.SetAttributeValue(ns + "PixelInterpolation", this.PixelInterpolation);

            return element;
        }

        /// <summary>
        /// Set values from XElement
        /// </summary>
        /// <param name="element">XElement to use</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // DoCorrection is the only required attribute: the explicit bool cast throws if it is
            // absent. The other attributes are optional, and when absent their fields keep the
            // values a new instance starts with.
            this.DoCorrection = (bool)element.Attribute(ns + "DoCorrection");
            XAttribute xAttr;
            xAttr = element.Attribute(ns + "OffsetIntensity");
            if (xAttr != null)
            {
                this.OffsetIntensity = (int)xAttr;
            }
            xAttr = element.Attribute(ns + "DoGeometricCorrection");
            if (xAttr != null)
            {
                this.DoGeometricCorrection = (bool)xAttr;
            }
            xAttr = element.Attribute(ns + "PixelInterpolation");
            if (xAttr != null)
            {
                this.PixelInterpolation = (PixelInterpolationType)Enum.Parse(typeof(PixelInterpolationType), xAttr.Value);
            }
        }

        /// <summary>
        /// Create defalut instance
        /// </summary>
        /// <returns>new instance</returns>
        public static FlatFieldCorrectSetting GenDefault()
        {
            // PixelInterpolation is not set here, so it keeps default(PixelInterpolationType).
            return new FlatFieldCorrectSetting()
            {
                DoCorrection = true,
                DoGeometricCorrection = true,
                OffsetIntensity = null,
            };
        }

        /// <summary>
        /// Clone object
        /// </summary>
        /// <returns>cloned object</returns>
        public object Clone()
        {
            // A shallow copy is a full copy here, because every field is a bool, a nullable int or
            // an enum value.
            return this.MemberwiseClone();
        }
    }
}
