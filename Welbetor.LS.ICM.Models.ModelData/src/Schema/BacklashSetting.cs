using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Objective lens lag correction setting class
    /// </summary>
    [Serializable]
    public class BacklashSetting
    {
        /// <summary>" XML element name </summary>
        public const string Element_Name = "BacklashSetting";

        #region Field

        /// <summary>Z radial gap correction execution flag</summary>
        private bool doZBacklash;

        /// <summary>Z-direction backlash correction distance</summary>
        private int zBackDistance;

        /// <summary>XY diameter direction lag correction execution flag</summary>
        private bool doXYBacklash;

        /// <summary> XY radius direction lag correction execution flag</summary>
        private bool doEveryTimeXYBacklash;

        /// <summary>Distance to escape the XY diameter backlash correction</summary>
        private int xyBackDistance;

        #endregion

        /// <summary>
        /// This property is "DoZBacklash" accessor.
        /// </summary>
        public bool DoZBacklash
        {
            get
            {
                return this.doZBacklash;
            }

            set
            {
                this.doZBacklash = value;
            }
        }

        /// <summary>
        /// This property is "ZBackDistance" accessor.
        /// </summary>
        public int ZBackDistance
        {
            get
            {
                return this.zBackDistance;
            }

            set
            {
                this.zBackDistance = value;
            }
        }

        /// <summary>
        /// This property is "DoXYBacklash" accessor.
        /// </summary>
        public bool DoXYBacklash
        {
            get
            {
                return this.doXYBacklash;
            }

            set
            {
                this.doXYBacklash = value;
            }
        }

        /// <summary>
        /// This property is "DoEveryTimeXYBacklash" accessor.
        /// </summary>
        public bool DoEveryTimeXYBacklash
        {
            get
            {
                return this.doEveryTimeXYBacklash;
            }

            set
            {
                this.doEveryTimeXYBacklash = value;
            }
        }

        /// <summary>
        /// This property is "XYBackDistance" accessor.
        /// </summary>
        public int XYBackDistance
        {
            get
            {
                return this.xyBackDistance;
            }

            set
            {
                this.xyBackDistance = value;
            }
        }

        /// <summary>
        /// Generate instance from XElement
        /// </summary>
        public static BacklashSetting GetInstance(XElement element)
        {
            BacklashSetting instance = new BacklashSetting();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// Generate XElement from instance.
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + BacklashSetting.Element_Name);
            element.SetAttributeValue(ns + "DoZBacklash", this.DoZBacklash);
            element.SetAttributeValue(ns + "ZBackDistance", this.ZBackDistance);
            element.SetAttributeValue(ns + "DoXYBacklash", this.DoXYBacklash);
            element.SetAttributeValue(ns + "DoEveryTimeXYBacklash", this.DoEveryTimeXYBacklash);
            element.SetAttributeValue(ns + "XYBackDistance", this.XYBackDistance);
            return element;
        }

        /// <summary>
        /// Set values from XElement.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // All five attributes are required on read: the explicit casts to bool and int throw
            // when an attribute is missing or its text cannot be parsed.
            this.DoZBacklash = (bool)element.Attribute(ns + "DoZBacklash");
            this.ZBackDistance = (int)element.Attribute(ns + "ZBackDistance");
            this.DoXYBacklash = (bool)element.Attribute(ns + "DoXYBacklash");
            this.DoEveryTimeXYBacklash = (bool)element.Attribute(ns + "DoEveryTimeXYBacklash");
            this.XYBackDistance = (int)element.Attribute(ns + "XYBackDistance");
        }

        /// <summary>
        /// Default for ICM, SS2000 and CV1000: Z and XY correction are on, correcting every time is
        /// off, and the distances are 150 (Z) and 300 (XY) in whatever units the stage uses.
        /// </summary>
        public static BacklashSetting GenDefault()
        {
            return new BacklashSetting()
            {
                DoZBacklash = true,
                ZBackDistance = 150,
                DoXYBacklash = true,
                DoEveryTimeXYBacklash = false,
                XYBackDistance = 300,
            };
        }
        /// <summary>
        /// CQ V turns both corrections off; the distances are still written and read back, so
        /// turning a correction on later uses 150 for both unless they are changed.
        /// </summary>
        public static BacklashSetting GenDefaultCQV()
        {
            return new BacklashSetting()
            {
                DoZBacklash = false,
                ZBackDistance = 150,
                DoXYBacklash = false,
                DoEveryTimeXYBacklash = false,
                XYBackDistance = 150,
            };
        }
    }
}
