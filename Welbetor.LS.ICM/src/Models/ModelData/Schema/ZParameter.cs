/*
 * Per-channel Z settings: slice count, stacking mode and offset, stored as three attributes of one
 * XML element. SetValuesFromXElement reads exactly what GetElement writes, with ZStackMode kept as
 * its enum name. Clone needs only a shallow copy because every field is a value type.
 */
using System;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// ※カメラ取り込みのZParamterクラスとは切り離したかった（もちろん、CaptureParameter.ZParameterクラスは除く）
    /// </summary>
    [Serializable()]
    public class ZParameter : ICloneable
    {
        #region X書き込みのためのメンバ
        public const string Element_Name = "ZParameter";
        #endregion

        /// <summary>
        /// Zスライス数
        /// </summary>
        private int zSliceNumber;

        /// <summary>
        /// Zスライス積算方法
        /// </summary>
        private EChannelZStackMode zStackMode;

        /// <summary>
        /// Zオフセット
        /// </summary>
        private decimal zOffset;

        #region XML出力のためのプロパティ

        /// <summary>
        /// Zスライス数
        /// </summary>
        public int ZSliceNumber
        {
            set { this.zSliceNumber = value; }
            get { return this.zSliceNumber; }
        }
        /// <summary>
        /// Zスライス積算方法
        /// </summary>
        public EChannelZStackMode ZStackMode
        {
            set { this.zStackMode = value; }
            get { return this.zStackMode; }
        }
        /// <summary>
        /// Zオフセット
        /// </summary>
        public decimal ZOffset
        {
            set { this.zOffset = value; }
            get { return this.zOffset; }
        }
        #endregion

        #region publicメソッド
        public static ZParameter GetInstance(XElement element)
        {
            ZParameter ret = new ZParameter();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ret;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "ZSliceNumber", this.ZSliceNumber);
            element.SetAttributeValue(ns + "ZStackMode", this.ZStackMode);
            element.SetAttributeValue(ns + "ZOffset", this.ZOffset);
            return element;
        }

        /// <summary>
        /// All three attributes are required. The int and decimal casts throw when an attribute is
        /// missing, and reading .Value of a missing ZStackMode throws before Enum.Parse runs.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            ZSliceNumber = (int)element.Attribute(ns + "ZSliceNumber");
            // A name that is not an EChannelZStackMode member makes Enum.Parse throw
            // ArgumentException.
            ZStackMode = (EChannelZStackMode)Enum.Parse(typeof(EChannelZStackMode), element.Attribute(ns + "ZStackMode").Value);
            ZOffset = (decimal)element.Attribute(ns + "ZOffset");
        }

        public Object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }
}
