/*
 * Wraps one ImageCorrectionType value and converts it to and from a single XML element whose
 * ImageCorrection attribute holds the enum member's name. GenDefault returns an instance set to
 * None. Clone is a plain memberwise copy, which is already independent because the only field is a
 * value type.
 */
using Welbetor.LS.ICM.Util;
using System;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class CorrectionSetteing : ICloneable
    {
        public const string Element_Name = "CorrectionSetteing";

        ImageCorrectionType imageCorrection ;
        public ImageCorrectionType ImageCorrection
        {
            get { return imageCorrection; }
            set { imageCorrection = value; }
        }

        public static CorrectionSetteing GetInstance(XElement element)
        {
            var p = new CorrectionSetteing();
            p.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return p;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "ImageCorrection", this.ImageCorrection);
            return element;
        }

        void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The attribute is required: if it is absent, reading .Value on null throws
            // NullReferenceException. Enum.Parse throws ArgumentException for a case-sensitive
            // name that ImageCorrectionType does not define.
            this.ImageCorrection = (ImageCorrectionType)Enum.Parse(typeof(ImageCorrectionType), element.Attribute(ns + "ImageCorrection").Value);
        }

        public static CorrectionSetteing GenDefault()
        {
            var r = new CorrectionSetteing();
            r.ImageCorrection = ImageCorrectionType.None;
            return r;
        }

        #region ICloneable メンバー

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }
}
