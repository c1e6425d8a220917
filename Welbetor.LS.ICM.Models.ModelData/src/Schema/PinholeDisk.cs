/*
 * Describes a pinhole disk position as an XML-backed settings object. GetInstance reads a
 * PinholeDisk element through SetValuesFromXElement, and GetElement writes it back, including the
 * optional size and disk-speed attributes only when they have values. A null PinholeSize marks a
 * disk with no pinhole, as in the Through preset, and reading fills in default disk speeds only
 * for disks that have a pinhole. Identity is the position number alone, and the GenDefault methods
 * give fixed presets.
 */
using System;
using System.Xml.Linq;
using LocalizeResource;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class PinholeDisk : IEquatable<PinholeDisk>, ICloneable
    {
        public const string Element_Name = "PinholeDisk";

        #region プロパティ

        private int positionNumber;
        public int PositionNumber
        {
            get { return positionNumber; }
            set { positionNumber = value; }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        
        /// <summary>
        /// Null means no pinhole; SetValuesFromXElement then leaves any missing disk speeds as
        /// null.
        /// </summary>
        private int? pinholeSize;
        public int? PinholeSize
        {
            get { return pinholeSize; }
            set { pinholeSize = value; }
        }

        private int? minDiskSpeed;
        public int? MinDiskSpeed
        {
            get { return minDiskSpeed; }
            set { minDiskSpeed = value; }
        }

        private int? maxDiskSpeed;
        public int? MaxDiskSpeed
        {
            get { return maxDiskSpeed; }
            set { maxDiskSpeed = value; }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// PinholeDiskインスタンスを取得する
        /// </summary>
        /// <param name="element">XElement(PinholeDisk要素)</param>
        /// <returns>PinholeDiskインスタンス</returns>
        public static PinholeDisk GetInstance(XElement element)
        {
            var instance = new PinholeDisk();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// PinholeDisk要素を取得する
        /// </summary>
        /// <returns>XElement(PinholeDisk)</returns>
        public XElement GetElement()
        {
            // 名前空間
            XNamespace ns = ICMSchemaUtil.NS;

            // PinholeDisk要素作成
            XElement element = new XElement(ns + Element_Name);

            // 属性
            element.SetAttributeValue(ns + "PositionNumber", PositionNumber);
            element.SetAttributeValue(ns + "Name", Name);
            // Omitting null values lets the reader tell absent from zero. A disk whose PinholeSize
            // is set but whose speeds are null is written without speeds and read back with 1800
            // and 4000.
            if (this.PinholeSize.HasValue)
                element.SetAttributeValue(ns + "PinholeSize", this.PinholeSize);
            if (this.MinDiskSpeed.HasValue)
                element.SetAttributeValue(ns + "MinDiskSpeed", MinDiskSpeed);
            if (this.MaxDiskSpeed.HasValue)
                element.SetAttributeValue(ns + "MaxDiskSpeed", MaxDiskSpeed);

            return element;
        }

        /// <summary>
        /// メンバ値設定
        /// </summary>
        /// <param name="element">PinholeDisk要素</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // 属性
            this.PositionNumber = (int)element.Attribute(ns + "PositionNumber");
            // PositionNumber uses an int cast that throws if the attribute is missing, while
            // Name's string cast gives null instead.
            this.Name = (string)element.Attribute(ns + "Name");

            var pinholeSizeAttribute = element.Attribute(ns + "PinholeSize");
            if (pinholeSizeAttribute != null)
            {
                this.PinholeSize = (int)pinholeSizeAttribute;
            }
            else
            {
                this.PinholeSize = null;
            }

            var minDiskSpeedAttribute = element.Attribute(ns + "MinDiskSpeed");
            if (minDiskSpeedAttribute != null)
            {
                this.MinDiskSpeed = (int)minDiskSpeedAttribute;
            }
            else
            {
                // With no MinDiskSpeed attribute, a pinhole disk gets 1800 while a pinholeless
                // disk keeps null, which relies on PinholeSize being read first. Example:
                // PinholeSize="50" with no speeds gives 1800 to 4000, the same range as
                // GenDefault_WidePhi50um.
                if (this.PinholeSize != null)
                    this.MinDiskSpeed = 1800;
            }

            var maxDiskSpeedAttribute = element.Attribute(ns + "MaxDiskSpeed");
            if (maxDiskSpeedAttribute != null)
            {
                this.MaxDiskSpeed = (int)maxDiskSpeedAttribute;
            }
            else
            {
                // The same fallback applies to the upper speed: 4000 for a pinhole disk, null
                // otherwise.
                if (this.PinholeSize != null)
                    this.MaxDiskSpeed = 4000;
            }

        }

        public override string ToString()
        {
            // This may be null if the element had no Name attribute.
            return Name;
        }

        #endregion

        #region Equals,GetHashCodeオーバーライド

        public bool Equals(PinholeDisk other)
        {
            // Only PositionNumber counts, so GenDefault_Phi50um and GenDefault_WidePhi50um, both
            // at position 1, are equal despite their different speeds.
            return PositionNumber == other.PositionNumber;
        }

        public override bool Equals(object obj)
        {
            return (obj is PinholeDisk) && Equals(obj as PinholeDisk);
        }

        public override int GetHashCode()
        {
            // Returning the position number keeps hashing consistent with Equals.
            return PositionNumber;
        }

        #endregion

        #region デフォルト値生成メソッド

        /// <summary>
        /// Sits at position 3 with speeds from 1500 to 5100.
        /// </summary>
        public static PinholeDisk GenDefault_Phi25um()
        {
            return new PinholeDisk
                       {
                           Name = "Phi25um",
                           PositionNumber = 3,
                           PinholeSize = 25,
                           MinDiskSpeed = 1500,
                           MaxDiskSpeed = 5100
                       };
        }

        public static PinholeDisk GenDefault_Phi50um()
        {
            return new PinholeDisk
                       {
                           Name = "Phi50um",
                           PositionNumber = 1,
                           PinholeSize = 50,
                           MinDiskSpeed = 1500,
                           MaxDiskSpeed = 5100,
                       };
        }

        /// <summary>
        /// Shares position 1 with Phi50um but uses the narrower 1800 to 4000 range, the same values
        /// SetValuesFromXElement falls back to.
        /// </summary>
        public static PinholeDisk GenDefault_WidePhi50um()
        {
            return new PinholeDisk
                       {
                           Name = "WidePhi50um",
                           PositionNumber = 1,
                           PinholeSize = 50,
                           MinDiskSpeed = 1800,
                           MaxDiskSpeed = 4000
                       };
        }

        /// <summary>
        /// Position 2 with no pinhole and no speed limits, so GetElement writes only PositionNumber
        /// and Name for it.
        /// </summary>
        public static PinholeDisk GenDefault_Through()
        {
            return new PinholeDisk
                       {
                           Name = "Through",
                           PositionNumber = 2,
                           PinholeSize = null,
                           MinDiskSpeed = null,
                           MaxDiskSpeed = null
                       };
        }
        #endregion

        #region ICloneable メンバー

        public object Clone()
        {
            // The fields are ints, nullable ints and an immutable string, so a memberwise copy
            // shares no mutable state with the original.
            return MemberwiseClone();
        }

        #endregion
    }
}
