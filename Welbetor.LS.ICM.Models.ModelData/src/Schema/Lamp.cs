/*
 * Models a lamp light source as a settings object that round-trips through XML in the
 * ICMSchemaUtil.NS namespace. GetInstance builds one from a Lamp element via
 * SetValuesFromXElement, and GetElement writes the same attributes and child elements back.
 * ToLightSourceParameter flattens it into a LightSourceParameter that points back at this
 * instance. GenDefault supplies a preset with a power setting but no shutter. Equality and hashing
 * go by Name, and Clone deep-copies the Power and Shutter settings.
 */
using System;
using System.ComponentModel.DataAnnotations;
using LocalizeResource;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class Lamp : ILightSource, ICloneable, IEquatable<ILightSource>
    {
        public const string Element_Name = "Lamp";

        public const string Light_Source_Name = "Lamp";

        #region プロパティ

        private int lightSourceIndex;
        public int LightSourceIndex
        {
            get { return this.lightSourceIndex; }
            set { this.lightSourceIndex = value; }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private int aperture;
        public int Aperture
        {
            get { return aperture; }
            set { aperture = value; }
        }

        /// <summary>
        /// ToLightSourceParameter and GetElement read this without a null check, so it must be set
        /// before either is called.
        /// </summary>
        private NumericSettingItemBase<decimal> power;
        public NumericSettingItemBase<decimal> Power
        {
            get { return power; }
            set { power = value; }
        }

        /// <summary>
        /// Optional; null means the Lamp element has no Shutter child.
        /// </summary>
        private Shutter shutter;
        public Shutter Shutter
        {
            get { return shutter; }
            set { shutter = value; }
        }

        #endregion

        public LightSourceParameter ToLightSourceParameter()
        {
            // Power prefers the setting's default over its current value, so for GenDefault,
            // Default 20 gives Power 20 even after Value is changed. Exposure is a fixed 50, and
            // Target lets the parameter reach back to this lamp.
            var param = new LightSourceParameter
                            {
                                LightSourceIndex = this.LightSourceIndex,
                                Name = this.Name,
                                Caption = this.Name,
                                Type = LightSourceType.Lamp,
                                Power = this.power.Default != null ? this.power.Default.Value : this.power.Value,
                                Exposure = 50,

                                Target = this
                            };

            return param;
        }

        /// <summary>
        /// For GenDefault this gives "#4_Lamp"; the text uses the constant light source name, not
        /// Name.
        /// </summary>
        public override string ToString()
        {
            return string.Format("#{0}_{1}", this.LightSourceIndex, Light_Source_Name);
        }

        /// <summary>
        /// 波長取得
        /// </summary>
        /// <returns>波長、Noneはnull</returns>
        public int? GetWaveLength()
        {
            // Always null, the documented result for None.
            return null;
        }

        #region メソッド

        /// <summary>
        /// Lampインスタンスを取得する
        /// </summary>
        /// <param name="element">XElement(Lamp要素)</param>
        /// <returns>Lampインスタンス</returns>
        public static Lamp GetInstance(XElement element)
        {
            var instance = new Lamp();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// Lamp要素を取得する
        /// </summary>
        /// <returns>XElement(Lamp)</returns>
        public XElement GetElement()
        {
            // 名前空間
            XNamespace ns = ICMSchemaUtil.NS;

            // Lamp要素作成
            var element = new XElement(ns + Element_Name);

            // 属性
            element.SetAttributeValue(ns + "LightSourceIndex", this.LightSourceIndex);
            element.SetAttributeValue(ns + "Name", this.Name);
            element.SetAttributeValue(ns + "Aperture", this.Aperture);

            // 子要素
            element.Add(this.Power.GetElement("Power"));
            // Skipping a null Shutter keeps the round trip with SetValuesFromXElement intact,
            // since a missing Shutter element is read back as null.
            if (this.Shutter != null)
                element.Add(this.Shutter.GetElement());

            return element;
        }

        /// <summary>
        /// メンバ値設定
        /// </summary>
        /// <param name="element">Lamp要素</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            //属性
            this.LightSourceIndex = (int) element.Attribute(ns + "LightSourceIndex");
            // Name uses a string cast, which yields null when the attribute is missing, whereas
            // the int casts for LightSourceIndex and Aperture throw on a missing attribute.
            this.Name = (string) element.Attribute(ns + "Name");
            this.Aperture = (int) element.Attribute(ns + "Aperture");
            // A Power child is required here, since it is passed straight to
            // NumericSettingItemBase.GetInstance.
            this.Power = NumericSettingItemBase<decimal>.GetInstance(element.Element(ns + "Power"));
            var shutterElement = element.Element(ns + "Shutter");
            this.Shutter = shutterElement != null ? Shutter.GetInstance(shutterElement) : null;
        }
        #endregion

        #region デフォルト値生成メソッド

        /// <summary>
        /// Preset with index 4 and Aperture tied to the same limit of 100 as the power maximum.
        /// Power starts at 20 within 0 to 100, and there is no Shutter.
        /// </summary>
        public static Lamp GenDefault()
        {
            const int powerLimit = 100;
            const int powerDefault = 20;
            return new Lamp
                       {
                           LightSourceIndex = 4,
                           Name = Light_Source_Name,
                           Aperture = powerLimit,
                           Power = new NumericSettingItemBase<decimal>
                                       {
                                           Value = powerDefault,
                                           Minimum = 0,
                                           Maximum = powerLimit,
                                           Default = powerDefault,
                                           Attribute =
                                               new ItemAttr
                                                   {
                                                       Caption = "Power",
                                                       Unit = "%"
                                                   }
                                       }
                       };
        }
        #endregion

        #region ICloneable メンバー

        public object Clone()
        {
            // MemberwiseClone copies the ints and the immutable Name string. Power and Shutter are
            // then replaced by their own clones, so edits to the copy's settings don't reach the
            // original.
            var clone = (Lamp) this.MemberwiseClone();
            clone.Power = this.Power == null ? null : (NumericSettingItemBase<decimal>) this.Power.Clone();
            if (this.Shutter != null)
            {
                clone.Shutter = (Shutter) this.Shutter.Clone();
            }
            return clone;
        }

        #endregion
          
        #region Equals,GetHashCodeオーバーライド
        public override int GetHashCode()
        {
            // Hashing by Name matches Equals, which also compares Name, so equal lamps share a
            // hash.
            return this.Name.GetHashCode();
        }

        public override bool Equals(object obj) {
          return (obj is ILightSource) && Equals(obj as ILightSource);
        }

        public bool Equals(ILightSource other)
        {
            // Any ILightSource with the same Name counts as equal, whatever its type or index; the
            // hash check rejects most mismatches before the string compare.
            return this.GetHashCode() == other.GetHashCode() && this.Name == other.Name;
        }
        #endregion
    }
}
