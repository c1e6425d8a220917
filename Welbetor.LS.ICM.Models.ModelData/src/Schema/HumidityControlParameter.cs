/*
 * Holds one flag saying whether humidity control runs, and converts it to and from an XML element
 * whose DoControl attribute carries the value in the ICMSchemaUtil.NS namespace. GetInstance reads
 * an element into a new object, and GetElement writes one. The two default factories build a fresh
 * object from their argument.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;


namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 湿度制御設定を表すクラス
    /// </summary>
    [Serializable]
    public class HumidityControlParameter : ICloneable
    {
        /// <summary>
        /// XMLのルート要素名
        /// </summary>
        public const string Element_Name = "HumidityControlParameter";

        /// <summary>
        /// 湿度制御を行うか
        /// </summary>
        private bool doControl;
        public bool DoControl
        {
            get { return doControl; }
            set { doControl = value; }
        }

        /// <summary>
        /// XMLのエレメントから値を取得する
        /// </summary>
        /// <param name="element">XMLのルート要素</param>
        public static HumidityControlParameter GetInstance(XElement element)
        {
            HumidityControlParameter instance = new HumidityControlParameter();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }
        /// <summary>
        /// XMLのエレメントを取得する
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement ele = new XElement(ns + Element_Name);
            // The bool is written in its XML form, true or false, which the bool conversion in
            // SetValuesFromXElement parses back.
            ele.SetAttributeValue(ns + "DoControl", DoControl);
            return ele;
        }
        /// <summary>
        /// XMLのエレメントから値を取得する
        /// </summary>
        /// <param name="element">XMLのルート要素</param>
        /// <param name="ns">XML名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Throws if DoControl is missing or is not an XML boolean; no default value applies
            // when reading.
            DoControl = (bool)element.Attribute(ns + "DoControl");
        }

        /// <summary>
        /// Both default factories set only DoControl from the argument, which is true when omitted,
        /// so GenDefaultSS2000() and GenDefaultCQV() give the same result.
        /// </summary>
        public static HumidityControlParameter GenDefaultSS2000(bool doCtrl = true)
        {
            HumidityControlParameter p = new HumidityControlParameter();
            p.DoControl = doCtrl;
            return p;
        }

        public static HumidityControlParameter GenDefaultCQV(bool doCtrl = true)
        {
            HumidityControlParameter p = new HumidityControlParameter();
            p.DoControl = doCtrl;
            return p;
        }

        /// <summary>
        /// The only field is a bool, so the shallow copy from MemberwiseClone is fully independent
        /// of the source.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
