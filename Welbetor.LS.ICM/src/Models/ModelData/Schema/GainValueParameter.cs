/*
 * Gain setting of the percent kind, holding a single integer that is stored as the GainValue
 * attribute. CameraSetting tries this GetInstance before GainSelectParameter.GetInstance, so a
 * GainValue attribute decides the gain type when both kinds of attribute are present.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// パーセント型
    /// </summary>
    [Serializable()]
    public class GainValueParameter : IGainParameter, ICloneable
    {
        private int value;

        #region プロパティ
        /// <summary>
        /// ゲイン値
        /// </summary>        
        public int Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
        #endregion

        #region publicメソッド
        /// <summary>
        /// Returns null when the GainValue attribute is missing; an attribute that is present but
        /// not an integer throws on the cast.
        /// </summary>
        internal static GainValueParameter GetInstance(XElement element)
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XAttribute atPercentType = element.Attribute(ns + "GainValue");

            if (atPercentType != null)
            {
                return new GainValueParameter() { Value = (int)atPercentType };
            }

            return null;
        }

        internal void SetValuesToXElement(XElement element, XNamespace ns)
        {
            element.SetAttributeValue(ns + "GainValue", this.Value);
        }
        #endregion

        #region IGainParameter メンバ

        public object Gain
        {
            get { return this.value; }
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public ImageLib.ICaptureDevice.CameraParameter.ECameraGainType Type
        {
            get { return ImageLib.ICaptureDevice.CameraParameter.ECameraGainType.Percent; }
        }

        public string Unit
        {
            get { return "%"; }
        }

        /// <summary>
        /// Index always reads null and drops assignments, whereas Text throws NotSupportedException
        /// in both directions.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int? Index
        {
            get{return null;}
            set { }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Text
        {
            get{ throw new NotSupportedException();}
            set { throw new NotSupportedException(); }
        }
        public string Caption
        {
            get { return "Gain"; }
        }

        #endregion

        /// <summary>
        /// Appends the percent unit, so Value 50 prints as "50%".
        /// </summary>
        public override string ToString()
        {
            return Value.ToString() + Unit;
        }
    }
}
