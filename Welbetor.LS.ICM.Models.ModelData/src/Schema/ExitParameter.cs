/*
 * Describes which controls (temperature, CO2 and humidity) are stopped when the device shuts down,
 * and round-trips these three flags through an ExitParameter XML element in the ICMSchemaUtil.NS
 * namespace. GetInstance builds an instance from XML and GetElement writes all three attributes
 * back. GenDefault keeps temperature control running while stopping CO2 and humidity control.
 */
using Welbetor.LS.ICM.Util;
using System;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class ExitParameter
    {
        public const string Element_Name = "ExitParameter";

        private bool isStopTemperatureControl;
        /// <summary>
        /// These initializers make new ExitParameter() match GenDefault; GetInstance overwrites
        /// them, since it reads every attribute.
        /// </summary>
        private bool isStopCO2Control = true;  // default:true
        private bool isStopHumidityControl = true;  // default:true

        /// <summary>
        /// 装置終了時に温度コントロールをストップさせるかどうか
        /// </summary>
        public bool IsStopTemperatureControl
        {
            get
            {
                return isStopTemperatureControl;
            }
            set
            {
                isStopTemperatureControl = value;
            }
        }

        /// <summary>
        /// 装置終了時にCO2コントロールをストップさせるかどうか
        /// </summary>
        public bool IsStopCO2Control
        {
            get
            {
                return isStopCO2Control;
            }

            set
            {
                isStopCO2Control = value;
            }
        }

        /// <summary>
        /// 装置終了時に湿度コントロールをストップさせるかどうか
        /// </summary>
        public bool IsStopHumidityControl
        {
            get
            {
                return isStopHumidityControl;
            }

            set
            {
                isStopHumidityControl = value;
            }
        }

        #region I/Oメソッド
        public static ExitParameter GetInstance(XElement element)
        {
            ExitParameter param = new ExitParameter();
            param.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return param;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement result = new XElement(ns + Element_Name);
            // All three flags are always written, so an element produced here always satisfies the
            // reader, which requires each attribute.
            result.SetAttributeValue(ns + "IsStopTemperatureControl", this.IsStopTemperatureControl);
            result.SetAttributeValue(ns + "IsStopCO2Control", this.IsStopCO2Control);
            result.SetAttributeValue(ns + "IsStopHumidityControl", this.IsStopHumidityControl);
            return result;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Each cast throws ArgumentNullException when its attribute is absent, so an element
            // missing any one of the three flags cannot be loaded; the field initializers are not
            // used as a fallback.
            this.IsStopTemperatureControl = (bool)element.Attribute(ns + "IsStopTemperatureControl");
            this.IsStopCO2Control = (bool)element.Attribute(ns + "IsStopCO2Control");
            this.IsStopHumidityControl = (bool)element.Attribute(ns + "IsStopHumidityControl");
        }
        #endregion
        /// <summary>
        /// 初期設定(温度はfalse, CO2はtrue, 湿度はtrue)
        /// </summary>
        /// <returns></returns>
        public static ExitParameter GenDefault()
        {
            // Sets all three values explicitly, so the result does not depend on the field
            // initializers above.
            ExitParameter result = new ExitParameter()
            {
                IsStopTemperatureControl = false,
                IsStopCO2Control = true,
                IsStopHumidityControl = true
            };

            return result;
        }
    }
}
