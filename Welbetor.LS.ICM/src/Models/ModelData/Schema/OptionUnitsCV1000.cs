/*
 * Records which optional units a CV1000 configuration has (temperature control, CO2 control,
 * autofocus and pinhole disk selector), whether CO2 correction entry is editable, and an
 * OfficialHousing flag. It converts these to and from an OptionUnitsCV1000 element with six bool
 * attributes in ICMSchemaUtil.NS. GetInstance builds a fresh object, and SetValuesFromXElement
 * then overwrites all six flags, so the field initializers matter only for objects built in code.
 * GenDefault returns a preset that differs from those initializers: temperature and CO2 control
 * are on, and the pinhole disk selector is off.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// オプションユニット
    /// </summary>
    [Serializable()]
    public class OptionUnitsCV1000
    {
        /// <summary>
        /// XML要素/属性 
        /// </summary>
        public const string Element_Name = "OptionUnitsCV1000";


        /// <summary>
        /// 恒温曝装置ユニットの有無
        /// </summary>
        private bool isTemperatureControlUnit;
        /// <summary>
        /// 恒温曝装置ユニットの有無
        /// </summary>
        public bool IsTemperatureControlUnit
        {
            get { return isTemperatureControlUnit; }
            set { isTemperatureControlUnit = value; }
        }
        /// <summary>
        /// CO₂濃度制御装置ユニットの有無
        /// </summary>
        private bool isCO2ControlUnit;
        /// <summary>
        /// CO₂濃度制御装置ユニットの有無
        /// </summary>
        public bool IsCO2ControlUnit
        {
            get { return isCO2ControlUnit; }
            set { isCO2ControlUnit = value; }
        }

        /// <summary>
        /// 補正値入力 有無
        /// </summary>
        private bool isEditableCO2Concentration = true;

        /// <summary>
        /// 補正値入力 有無
        /// </summary>
        public bool IsEditableCO2Concentration
        {
            // Defaults to true for objects built in code. Reading always replaces it.
            get { return isEditableCO2Concentration; }
            set { isEditableCO2Concentration = value; }
        }
        /// <summary>
        /// オートフォーカスユニットの有無
        /// </summary>
        private bool isAutoFocusUnit = true;
        /// <summary>
        /// オートフォーカスユニットの有無
        /// </summary>
        public bool IsAutoFocusUnit
        {
            // Defaults to true for objects built in code, which matches the GenDefault preset.
            get { return isAutoFocusUnit; }
            set { isAutoFocusUnit = value; }
        }
        /// <summary>
        /// ピンホールディスク電動ユニットの有無
        /// </summary>
        private bool isPinholeDiskSelecterUnit = true;
        /// <summary>
        /// ピンホールディスク電動ユニットの有無
        /// </summary>
        public bool IsPinholeDiskSelecterUnit
        {
            // Defaults to true here, but GenDefault sets it to false.
            get { return isPinholeDiskSelecterUnit; }
            set { isPinholeDiskSelecterUnit = value; }
        }
        /// <summary>
        /// 正規筐体の有無
        /// </summary>
        private bool officialHousing = true;
        /// <summary>
        /// 正規筐体の有無
        /// </summary>
        public bool OfficialHousing
        {
            get { return officialHousing; }
            set { officialHousing = value; }
        }

        /// <summary>
        /// XElementからOptionUnitsオブジェクトを生成する
        /// </summary>
        /// <param name="element">XElement</param>
        /// <returns>OptionUnitsCV1000オブジェクト</returns>
        /// <remarks>
        /// SetValuesFromXElementを呼び出して引数XElementの値を
        /// OptionUnitsオブジェクトのプロパティに設定
        /// </remarks>
        public static OptionUnitsCV1000 GetInstance(XElement element)
        {
            // Every attribute is required on read. A bool conversion throws ArgumentNullException
            // when an attribute is missing, and FormatException when its text is not a boolean.
            OptionUnitsCV1000 optionUnit = new OptionUnitsCV1000();
            optionUnit.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return optionUnit;
        }

        /// <summary>
        /// OptionUnitsオブジェクトからXElement要素を生成する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement OptionUnitsElement = new XElement(ns + Element_Name);
            // Every flag is written as a namespaced attribute in the form true or false, which the
            // bool conversion on read accepts.
            OptionUnitsElement.SetAttributeValue(ns + "IsTemperatureControlUnit", this.IsTemperatureControlUnit);
            OptionUnitsElement.SetAttributeValue(ns + "IsCO2ControlUnit", this.IsCO2ControlUnit);
            OptionUnitsElement.SetAttributeValue(ns + "IsEditableCO2Concentration", this.IsEditableCO2Concentration);
            OptionUnitsElement.SetAttributeValue(ns + "IsAutoFocusUnit", this.IsAutoFocusUnit);
            OptionUnitsElement.SetAttributeValue(ns + "IsPinholeDiskSelecterUnit", this.IsPinholeDiskSelecterUnit);
            OptionUnitsElement.SetAttributeValue(ns + "OfficialHousing", this.OfficialHousing);
            return OptionUnitsElement;
        }

        /// <summary>
        /// XElementの値をOptionUnitsオブジェクトに設定
        /// </summary>
        /// <param name="element">XElement</param>
        /// <param name="ns">XNamespace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // IsTemperatureControlUnit
            this.IsTemperatureControlUnit = (bool)element.Attribute(ns + "IsTemperatureControlUnit");

            // IsCO2ControlUnit
            this.IsCO2ControlUnit = (bool)element.Attribute(ns + "IsCO2ControlUnit");

            // IsEditableCO2Concentration
            this.IsEditableCO2Concentration = (bool)element.Attribute(ns + "IsEditableCO2Concentration");

            // IsAutoFocusUnit
            this.IsAutoFocusUnit = (bool)element.Attribute(ns + "IsAutoFocusUnit");

            // IsPinholeDiskSelecterUnit
            this.IsPinholeDiskSelecterUnit = (bool)element.Attribute(ns + "IsPinholeDiskSelecterUnit");

            // OfficialHousing
            this.OfficialHousing = (bool)element.Attribute(ns + "OfficialHousing");

        }

        /// <summary>
        /// 初期値設定
        /// </summary>
        /// <returns></returns>
        public static OptionUnitsCV1000 GenDefault()
        {
            // Preset with every unit present except the pinhole disk selector, and with CO2
            // correction editable.
            return new OptionUnitsCV1000()
            {
                IsTemperatureControlUnit = true,
                IsCO2ControlUnit = true,
                IsAutoFocusUnit = true,
                IsPinholeDiskSelecterUnit = false,
                OfficialHousing = true,
                IsEditableCO2Concentration = true
            };
        }
    }
}
