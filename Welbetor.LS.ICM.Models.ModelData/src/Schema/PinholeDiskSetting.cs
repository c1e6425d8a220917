/*
 * Holds the pinhole disk rotation speed and an optional disk description, and converts them to and
 * from one XML element with an optional PinholeDisk child.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class PinholeDiskSetting : ICloneable
    {
        /// <summary>
        /// XML要素としてのオブジェクト名
        /// </summary>
        public const string Element_Name = "PinholeDiskSetting";

        /// <summary>
        /// CQ1標準回転速度
        /// </summary>
        public const int DefaultSpeed_CQ1 = 3600;

        /// <summary>
        /// SS2000標準回転速度
        /// </summary>
        public const int DefaultSpeed_SS2000 = 4000;

        /// <summary>
        /// CV1000標準回転速度
        /// </summary>
        public const int DefaultSpeed_CV1000 = 5000;

        /// <summary>
        /// CQV標準回転速度
        /// </summary>
        public const int DefaultSpeed_CQV = 4000;

        #region フィールド

        /// <summary>
        /// A new setting starts at the CV1000 default of 5000 rpm until Speed is set or loaded.
        /// </summary>
        int speed = DefaultSpeed_CV1000;
        PinholeDisk pinholeDisk;

        #endregion

        #region プロパティー

        public PinholeDisk PinholeDisk
        {
            get { return pinholeDisk; }
            set { pinholeDisk = value; }
        }

        /// <summary>
        /// 回転数[rpm]
        /// </summary>
        public int Speed
        {
            get { return speed; }
            set { speed = value; }
        }
        #endregion

        #region インスタンスロジック

        public static PinholeDiskSetting GetInstance(XElement element)
        {
            PinholeDiskSetting result = new PinholeDiskSetting();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        public XElement GetElement()
        {
            //<PinholeDiskSetting Speed="5000">
            //  <PinholeDisk Name="PD" Angle="10"/>
            //</PinholeDiskSetting>

            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + PinholeDiskSetting.Element_Name);

            element.SetAttributeValue(ns + "Speed", this.Speed);
            // The PinholeDisk child is written only when a disk is set, giving the nested shape
            // above; otherwise only the Speed attribute appears.
            if (this.PinholeDisk != null)
            {
                element.Add(this.PinholeDisk.GetElement());
            }

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Speed is required and its cast throws when missing. A missing PinholeDisk child
            // leaves the property null, matching what GetElement writes.
            Speed = (int)element.Attribute(ns + "Speed");
            var pd = element.Element(ns + "PinholeDisk");
            if (pd != null)
            {
                this.PinholeDisk = PinholeDisk.GetInstance(pd);

            }
        }

        #endregion

        #region ICloneable メンバー

        public object Clone()
        {
            var result = this.MemberwiseClone() as PinholeDiskSetting;
            // The disk is cloned too, so changing the copy's disk does not affect the original; a
            // null disk stays null.
            result.PinholeDisk = this.PinholeDisk == null ? null : this.PinholeDisk.Clone() as PinholeDisk;
            return result;
        }
        #endregion
    }
}
