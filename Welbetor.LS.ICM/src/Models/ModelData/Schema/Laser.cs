/*
 * Describes one illumination laser: index, name, wavelength, a power setting with range and
 * default, an optional shutter and transmission ND filter, and a calibration setting that this
 * class neither writes to XML nor reads from it. GetInstance and SetValuesFromXElement read a
 * Laser element in ICMSchemaUtil.NS, and GetElement writes one. ToLightSourceParameter projects
 * the laser into a LightSourceParameter that keeps a reference back to this object. Static
 * GenDefault methods create the preset lasers, and equality and hashing depend only on Name.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// イルミネーション用レーザービーム情報
    /// </summary>
    [Serializable()]
    public class Laser : ILightSource, ICloneable, IEquatable<ILightSource>
    {
        #region レーザー名称定義
        /// <summary>
        /// 405nm名称
        /// </summary>
        private const string LaserName405nm = "405nm";
        /// <summary>
        /// 488nm名称
        /// </summary>
        private const string LaserName488nm = "488nm";
        /// <summary>
        /// 561nm名称
        /// </summary>
        private const string LaserName561nm = "561nm";
        /// <summary>
        /// 640nm名称
        /// </summary>
        private const string LaserName640nm = "640nm";
        #endregion

        /// <summary>
        /// XML要素/属性
        /// </summary>
        public const string Element_Name                = "Laser";

        /// <summary>
        /// 光源ID
        /// </summary>
        private int lightSourceIndex;
        /// <summary>
        /// 光源ID
        /// </summary>
        public int LightSourceIndex
        {
            get { return lightSourceIndex; }
            set { lightSourceIndex = value; }
        }

        /// <summary>
        /// 表示名
        /// </summary>
        private string name;

        /// <summary>
        /// 表示名
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 波長
        /// </summary>
        private int waveLength;

        /// <summary>
        /// 波長
        /// </summary>
        public int WaveLength
        {
            get { return waveLength; }
            set { waveLength = value; }
        }

        /// <summary>
        /// レーザーパワー
        /// </summary>
        private NumericSettingItemBase<decimal> power;

        /// <summary>
        /// レーザーパワー
        /// </summary>
        public NumericSettingItemBase<decimal> Power
        {
            // Must be set before GetElement or ToLightSourceParameter is called, since both read
            // it without a null check.
            get { return power; }
            set { power = value; }
        }
        /// <summary>
        /// シャッタ情報
        /// </summary>
        private Shutter shutter;
        /// <summary>
        /// シャッタ情報
        /// </summary>
        public Shutter Shutter
        {
            // Optional. When null, GetElement omits the element, and reading restores null.
            get { return shutter; }
            set { shutter = value; }
        }
        /// <summary>
        /// 透過率NDフィルタ情報
        /// </summary>
        private TransmissionNDFilter ndFilter;
        /// <summary>
        /// 透過率NDフィルタ情報
        /// </summary>
        public TransmissionNDFilter NDFilter
        {
            // Optional, and stored under the element name TransmissionNDFilter. When null, it is
            // omitted on write and restored as null on read.
            get { return ndFilter; }
            set { ndFilter = value; }
        }

        /// <summary>
        /// 出射レーザーパワー
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]        
        public PowerCalibrationSetting PowerCalibrationSetting
        {
            // Neither GetElement nor SetValuesFromXElement handles this property, so it is lost in
            // an XML round trip. Clone copies it.
            get { return powerCalibrationSetting; }
            set { powerCalibrationSetting = value; }
        }
        /// <summary>
        /// 出射レーザーパワー
        /// </summary>
        private PowerCalibrationSetting powerCalibrationSetting;
        

        /// <summary>
        /// LightSourceParameterに変換
        /// </summary>
        /// <returns></returns>
        public LightSourceParameter ToLightSourceParameter()
        {
            // Power takes the Default when one is set and otherwise the current Value. For
            // example, the 405nm preset yields 20. Caption repeats Name, Exposure is fixed at 500,
            // and Target refers back to this laser.
            return new LightSourceParameter()
            {
                LightSourceIndex = this.LightSourceIndex,
                Name = this.Name,
                Caption = this.Name,
                Type = LightSourceType.Laser,
                Power = this.Power.Default.HasValue ? this.Power.Default.Value : this.power.Value,
                Exposure = 500,
                Target = this
            };
        }

        /// <summary>
        /// XMLを解析してLaserModelオブジェクトに変換
        /// </summary>
        /// <param name="element">XMLの要素</param>
        /// <returns></returns>
        public static Laser GetInstance(XElement element)
        {
            Laser result = new Laser();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        /// <summary>
        /// LaserModelオブジェクトをXMLに変換
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // Index, name and wavelength are stored as namespaced attributes. A null Name leaves
            // its attribute out.
            element.SetAttributeValue(ns + "LightSourceIndex", this.LightSourceIndex);
            element.SetAttributeValue(ns + "Name", this.Name);
            element.SetAttributeValue(ns + "WaveLength", this.WaveLength);
            // Power is always written, as a child element named Power.
            element.Add(this.Power.GetElement("Power"));
            if (this.Shutter != null)
            {
                element.Add(this.Shutter.GetElement());
            }
            if (this.NDFilter != null)
            {
                element.Add(this.NDFilter.GetElement());
            }

            return element;
        }

        /// <summary>
        /// XMLの要素値をオブジェクトに設定
        /// </summary>
        /// <param name="element">XMLの要素</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The int casts throw ArgumentNullException when an attribute is missing and
            // FormatException when it is not an integer. A missing Name reads as null.
            this.LightSourceIndex = (int)element.Attribute(ns + "LightSourceIndex");
            this.Name             = (string)element.Attribute(ns + "Name");
            this.WaveLength       = (int)element.Attribute(ns + "WaveLength");
            this.Power            = NumericSettingItemBase<decimal>.GetInstance(element.Element(ns + "Power"));
            // A missing Shutter or TransmissionNDFilter element sets the property to null rather
            // than keeping an earlier value.
            Shutter = (element.Element(ns + "Shutter") is XElement xElementShutter) ?
                ICM.Models.ModelData.Schema.Shutter.GetInstance(xElementShutter) : null;
            NDFilter = (element.Element(ns + "TransmissionNDFilter") is XElement xElementTransmissionNDFilter) ?
                TransmissionNDFilter.GetInstance(xElementTransmissionNDFilter) : null;
        }

        /// <summary>
        /// 405nm初期値取得
        /// </summary>
        /// <returns></returns>
        public static Laser GenDefault_405nm()
        {
            // Power range is 0 to 100 percent, with Value and Default both 20. The int values
            // convert implicitly to decimal.
            int MaxPower = 100;
            int DefaultPower = 20;

            return new Laser()
            {
                LightSourceIndex = 1,
                Name = LaserName405nm,
                WaveLength = 405,
                Power = new NumericSettingItemBase<decimal>()
                {
                    Value = (int)DefaultPower,                
                    Minimum = (int)0,
                    Maximum = (int)MaxPower,
                    Default = (int)DefaultPower,
                    Attribute = new ItemAttr()
                    {
                        Caption = "Power",
                        Unit = "%"
                    }
                }
            };
        }
        /// <summary>
        /// Index 2, 488 nm, with the same 0 to 100 percent range and a default of 20.
        /// </summary>
        public static Laser GenDefault_488nm()
        {
            int MaxPower = 100;
            int DefaultPower = 20;

            return new Laser()
            {
                LightSourceIndex = 2,
                Name = LaserName488nm,
                WaveLength = 488,
                Power = new NumericSettingItemBase<decimal>()
                {
                    Value = (int)DefaultPower,
                    Minimum = (int)0,
                    Maximum = (int)MaxPower,
                    Default = (int)DefaultPower,
                    Attribute = new ItemAttr()
                    {
                        Caption = "Power",
                        Unit = "%"
                    }
                }
            };
        }

        /// <summary>
        /// Index 3, and the only preset with an ND filter (transmission 20). It shares the name
        /// 561nm with GenDefault_561nm (index 4), so under Name-based equality the two compare
        /// equal.
        /// </summary>
        public static Laser GenDefault_CV1k_561nm()
        {
            int MaxPower = 100;
            int DefaultPower = 20;

            return new Laser()
            {
                LightSourceIndex = 3,
                Name = LaserName561nm,
                WaveLength = 561,
                Power = new NumericSettingItemBase<decimal>()
                {
                    Value = 20,
                    Minimum = 0,
                    Maximum = MaxPower,
                    Default = DefaultPower,
                    Attribute = new ItemAttr()
                    {
                        Caption = "Power",
                        Unit = "%"
                    }
                },
                NDFilter = new TransmissionNDFilter()
                {
                    Transmission = 20
                }
            };
        }

        /// <summary>
        /// Index 4, 561 nm, without an ND filter.
        /// </summary>
        public static Laser GenDefault_561nm()
        {
            int MaxPower = 100;
            int DefaultPower = 20;

            return new Laser()
            {
                LightSourceIndex = 4,
                Name = LaserName561nm,
                WaveLength = 561,
                Power = new NumericSettingItemBase<decimal>()
                {
                    Value = (int)DefaultPower,
                    Minimum = (int)0,
                    Maximum = (int)MaxPower,
                    Default = (int)DefaultPower,
                    Attribute = new ItemAttr()
                    {
                        Caption = "Power",
                        Unit = "%"
                    }
                }
            };
        }

        /// <summary>
        /// Index 5, 640 nm, with the same power defaults.
        /// </summary>
        public static Laser GenDefault_640nm()
        {
            int MaxPower = 100;
            int DefaultPower = 20;

            return new Laser()
            {
                LightSourceIndex = 5,
                Name = LaserName640nm,
                WaveLength = 640,
                Power = new NumericSettingItemBase<decimal>()
                {
                    Value = (int)DefaultPower,
                    Minimum = (int)0,
                    Maximum = (int)MaxPower,
                    Default = (int)DefaultPower,
                    Attribute = new ItemAttr()
                    {
                        Caption = "Power",
                        Unit = "%"
                    }
                }
            };
        }

        #region ICloneable メンバ
        /// <summary>
        /// MemberwiseClone copies the scalar fields. Power, Shutter, NDFilter and
        /// PowerCalibrationSetting are then replaced by the results of their own Clone, so the copy
        /// does not hold the same references. Null members stay null.
        /// </summary>
        public object Clone()
        {
            Laser laser      = (Laser)this.MemberwiseClone();
            laser.Power      = this.Power == null ?
                null : (NumericSettingItemBase<decimal>)this.Power.Clone();
            if (this.Shutter != null)
            {
                laser.Shutter = (Shutter)this.Shutter.Clone();
            }
            if (this.NDFilter != null)
            {
                laser.NDFilter = (TransmissionNDFilter)this.NDFilter.Clone();
            }
            if (this.PowerCalibrationSetting != null)
            {
                laser.PowerCalibrationSetting = (PowerCalibrationSetting)this.PowerCalibrationSetting.Clone();
            }
            return laser;
        }
        #endregion

        /// <summary>
        /// Hashes only Name, so lasers with equal names hash alike whatever their index or
        /// wavelength. Name must not be null here.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Name.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Any ILightSource, not only a Laser, can compare equal. Other types give false.
            return obj is ILightSource ? this.Equals(obj as ILightSource) : false;
        }

        #region IEquatable<LightSource> メンバ

        public bool Equals(ILightSource other)
        {
            // Equal when the hash codes match and the names match. other must not be null.
            return ((this.GetHashCode() == other.GetHashCode()) && (this.Name == other.Name));
        }
        #endregion
    }
}
