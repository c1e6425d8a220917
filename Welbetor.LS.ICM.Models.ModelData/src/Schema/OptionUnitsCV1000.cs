/*
 * Stores six on/off flags for the CV1000 option units and converts them to and from an
 * OptionUnitsCV1000 XML element. Each flag is written as a namespaced attribute in
 * ICMSchemaUtil.NS. Reading requires all six attributes, because each one goes through an explicit
 * bool conversion. The field initializers and GenDefault give different starting values, so a
 * plain constructor and GenDefault do not produce the same object.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// CV1000専用のオプションユニット情報
    /// </summary>
    [Serializable]
    public class OptionUnitsCV1000
    {
        /// <summary>
        /// Element name
        /// </summary>
        public const string Element_Name = "OptionUnitsCV1000";

        #region プロパティアクセサ

        /// <summary>
        /// Defaults to false with a plain constructor, but GenDefault sets it to true.
        /// </summary>
        private bool isTemperatureControlUnit;
        public bool IsTemperatureControlUnit
        {
            get { return this.isTemperatureControlUnit; }
            set { this.isTemperatureControlUnit = value; }
        }

        /// <summary>
        /// Defaults to false with a plain constructor, but GenDefault sets it to true.
        /// </summary>
        private bool isCO2ControlUnit;
        public bool IsCO2ControlUnit
        {
            get { return this.isCO2ControlUnit; }
            set { this.isCO2ControlUnit = value; }
        }

        private bool isEditableCO2Concentration = true;
        /// <summary>
        /// 編集画面でのCO2濃度を入力する項目を表示するか否か
        /// </summary>
        public bool IsEditableCO2Concentration
        {
            get { return this.isEditableCO2Concentration; }
            set { this.isEditableCO2Concentration = value; }
        }

        private bool isAutoFocusUnit = true;
        public bool IsAutoFocusUnit
        {
            get { return this.isAutoFocusUnit; }
            set { this.isAutoFocusUnit = value; }
        }

        /// <summary>
        /// Initialized to true, but GenDefault sets it to false.
        /// </summary>
        private bool isPinholeDiskSelecterUnit = true;
        public bool IsPinholeDiskSelecterUnit
        {
            get { return this.isPinholeDiskSelecterUnit; }
            set { this.isPinholeDiskSelecterUnit = value; }
        }
        private bool officialHousing = true;
        public bool OfficialHousing
        {
            get { return officialHousing; }
            set { officialHousing = value; }
        }
        #endregion

        /// <summary>
        /// OptionUnitsCV1000に変換します
        /// </summary>
        /// <param name="element">最初のElementがOptionUnitsCV1000を想定</param>
        /// <returns>OptionUnitsCV1000 objects</returns>
        public static OptionUnitsCV1000 GetInstance(XElement element)
        {
            OptionUnitsCV1000 resOptionUnitsCV1000 = new OptionUnitsCV1000();
            resOptionUnitsCV1000.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return resOptionUnitsCV1000;
        }

        /// <summary>
        /// Create XElement object from this object.
        /// </summary>
        /// <returns> XElement object.</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement root = new XElement(ns + Element_Name);

            // The attributes are namespaced, so SetValuesFromXElement must look them up with the
            // same ns. Bool values are written as "true" or "false".
            root.SetAttributeValue(ns + "IsTemperatureControlUnit", this.IsTemperatureControlUnit);
            root.SetAttributeValue(ns + "IsCO2ControlUnit", this.IsCO2ControlUnit);
            root.SetAttributeValue(ns + "IsEditableCO2Concentration", this.IsEditableCO2Concentration);
            root.SetAttributeValue(ns + "IsAutoFocusUnit", this.IsAutoFocusUnit);
            root.SetAttributeValue(ns + "IsPinholeDiskSelecterUnit", this.IsPinholeDiskSelecterUnit);
            root.SetAttributeValue(ns + "OfficialHousing", this.OfficialHousing);
            return root;
        }

        /// <summary>
        /// Set values from XElement.
        /// </summary>
        /// <param name="element">XElement object.</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The explicit bool cast throws ArgumentNullException when an attribute is missing and
            // FormatException when its text is not a valid XML boolean. One bad attribute
            // therefore fails the whole read, and the defaults are not used as a fallback.
            this.IsTemperatureControlUnit = (bool)element.Attribute(ns + "IsTemperatureControlUnit");
            this.IsCO2ControlUnit = (bool)element.Attribute(ns + "IsCO2ControlUnit");
            this.IsEditableCO2Concentration = (bool)element.Attribute(ns + "IsEditableCO2Concentration");
            this.IsAutoFocusUnit = (bool)element.Attribute(ns + "IsAutoFocusUnit");
            this.IsPinholeDiskSelecterUnit = (bool)element.Attribute(ns + "IsPinholeDiskSelecterUnit");
            this.OfficialHousing = (bool)element.Attribute(ns + "OfficialHousing");
        }

        /// <summary>
        /// Creates the default OptionUnitsCV1000 object.
        /// </summary>
        /// <returns>Default object.</returns>
        public static OptionUnitsCV1000 GenDefault()
        {
            // Differs from the field initializers by enabling the temperature and CO2 units and
            // disabling the pinhole disk selecter unit.
            OptionUnitsCV1000 option = new OptionUnitsCV1000()
            {
                IsTemperatureControlUnit = true,
                IsCO2ControlUnit = true,
                IsAutoFocusUnit = true,
                IsPinholeDiskSelecterUnit = false,
                OfficialHousing = true,
                IsEditableCO2Concentration = true,
            };

            return option;
        }
    }
}
