/*
 * Holds temperature control settings (a control flag, a decimal target value and an optional
 * control mode) and converts them to and from an XML element in the ICMSchemaUtil.NS namespace.
 * GetInstance reads through SetValuesFromXElement, and GetElement writes the attributes. A null
 * ControlMode is neither written nor read, so it stays null across a round trip. Both default
 * factories give control on with a target of 37.0 and no mode.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;


namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 温度制御設定を表すクラス
    /// </summary>
    [Serializable]
    public class TemperatureControlParameter : ICloneable
    {
        /// <summary>
        /// XMLのルート要素名
        /// </summary>
        public const string Element_Name = "TemperatureControlParameter";

        /// <summary>
        /// 温度制御を行うか
        /// </summary>
        private bool doControl;
        public bool DoControl
        {
            get { return doControl; }
            set { doControl = value; }
        }

        /// <summary>
        /// 目標値
        /// </summary>
        private decimal targetValue;
        public decimal TargetValue
        {
            get { return targetValue; }
            set { targetValue = value; }
        }

        /// <summary>
        /// 温度制御モード
        /// </summary>
        private ETemperatureControlMode? controlMode;
        /// <summary>
        /// Null means no mode has been chosen; GetElement omits the attribute in that case.
        /// </summary>
        public ETemperatureControlMode? ControlMode
        {
            get { return controlMode; }
            set { controlMode = value; }
        }

        /// <summary>
        /// XMLのエレメントから値を取得する
        /// </summary>
        /// <param name="element">XMLのルート要素</param>
        public static TemperatureControlParameter GetInstance(XElement element)
        {
            TemperatureControlParameter instance = new TemperatureControlParameter();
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
            ele.SetAttributeValue(ns + "DoControl", DoControl);
            ele.SetAttributeValue(ns + "TargetValue", TargetValue);
            if (ControlMode.HasValue)
            {
                // The nullable enum is written through its ToString form, the member name, which
                // is the text Enum.Parse accepts when the element is read back.
                ele.SetAttributeValue(ns + "ControlMode", ControlMode);
            }
            return ele;
        }
        /// <summary>
        /// XMLのエレメントから値を取得する
        /// </summary>
        /// <param name="element">XMLのルート要素</param>
        /// <param name="ns">XML名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // バージョンで区別する必要はない
            DoControl = (bool)element.Attribute(ns + "DoControl");
            // The explicit decimal conversion parses the invariant XML number form and throws if
            // TargetValue is missing, so DoControl and TargetValue are both required.
            TargetValue = (decimal)element.Attribute(ns + "TargetValue");
            XAttribute ctrlModeAtt = element.Attribute(ns + "ControlMode");
            if (ctrlModeAtt != null)
            {
                // Parse is the inherited Enum.Parse and throws on text that is neither a member
                // name nor a number. When the attribute is missing, ControlMode keeps its initial
                // null.
                ControlMode = (ETemperatureControlMode)(ETemperatureControlMode.Parse(typeof(ETemperatureControlMode), ctrlModeAtt.Value));
            }
        }

        /// <summary>
        /// GenDefault and GenDefaultCQV set the same values and leave ControlMode null, so neither
        /// writes a ControlMode attribute.
        /// </summary>
        public static TemperatureControlParameter GenDefault()
        {
            TemperatureControlParameter p = new TemperatureControlParameter();
            p.DoControl = true;
            p.TargetValue = 37.0M;
            return p;
        }

        public static TemperatureControlParameter GenDefaultCQV()
        {
            TemperatureControlParameter p = new TemperatureControlParameter();
            p.DoControl = true;
            p.TargetValue = 37.0M;
            return p;
        }

        public object Clone()
        {
            // All fields are value types, including the nullable enum, so the shallow copy shares
            // nothing with the source.
            return this.MemberwiseClone();
        }
    }
}
