/*
 * Describes the light source a channel uses (index, internal and display names, type, power and
 * exposure), all written as attributes of one XML element. Target links to a runtime ILightSource
 * that is never persisted and is consulted only by WaveLength. GetElement and
 * SetValuesFromXElement handle the same six attributes, with Type stored as its enum name and
 * parsed back with Enum.Parse.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable()]
    public class LightSourceParameter : ICloneable
    {
        #region X書き込みのためのメンバ
        public  const string Element_Name = "LightSourceParameter";
        #endregion

        /// <summary>
        /// 使用光源No
        /// </summary>
        private int lightSourceIndex;

        /// <summary>
        /// 使用光源名（内部で利用）
        /// </summary>
        private string name;

        /// <summary>
        /// 使用光源名（表示用）
        /// </summary>
        private string caption;

        /// <summary>
        /// 光源タイプ
        /// </summary>
        private LightSourceType type;

        /// <summary>
        /// パワー
        /// </summary>
        private decimal power;

        /// <summary>
        /// 露光時間
        /// </summary>
        private int exposure;

        /// <summary>
        /// Runtime link to the device. It is not persisted, and Clone shares it between a setting
        /// and its copy.
        /// </summary>
        private ILightSource target;

        #region XML出力のためのプロパティ
        public int LightSourceIndex
        {
            set { this.lightSourceIndex = value; }
            get { return this.lightSourceIndex; }
        }

        public string Name
        {
            set { this.name = value; }
            get { return this.name; }
        }

        public string Caption 
        {
            set { this.caption = value; }
            get { return this.caption; }
        }

        public LightSourceType Type
        {
            set { this.type = value; }
            get { return this.type; }
        }

        public decimal Power
        {
            set { this.power = value; }
            get { return this.power; }
        }
        
        public int Exposure
        {
            set { this.exposure = value; }
            get { return this.exposure; }
        }

        #endregion
        [XmlIgnore]
        public ILightSource Target
        {
            set { this.target = value; }
            get { return this.target; }
        }

        /// <summary>
        /// Only a Laser target supplies a wavelength; any other target, or no target, gives 0.
        /// </summary>
        [XmlIgnore]
        public int WaveLength
        {
            get
            {
                if (this.target != null)
                {
                    if (this.target is Laser)
                    {
                        return ((Laser)this.target).WaveLength;
                    }
                }
                return 0;
            }
        }

        #region publicメソッド
        public static LightSourceParameter GetInstance(XElement element)
        {
            LightSourceParameter ret = new LightSourceParameter();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// A null Name or Caption omits that attribute, since SetAttributeValue with null removes
        /// it.
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "LightSourceIndex", this.LightSourceIndex);
            element.SetAttributeValue(ns + "Name", this.Name);
            element.SetAttributeValue(ns + "Caption", this.Caption);
            element.SetAttributeValue(ns + "Type", this.Type);
            element.SetAttributeValue(ns + "Power", this.Power);
            element.SetAttributeValue(ns + "Exposure", this.Exposure);

            return element;
        }

        /// <summary>
        /// LightSourceIndex, Power and Exposure are required, since their explicit casts throw on a
        /// missing attribute. Name and Caption may be absent and load as null.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            LightSourceIndex = (int)element.Attribute(ns + "LightSourceIndex");
            Name = (string)element.Attribute(ns + "Name");
            Caption = (string)element.Attribute(ns + "Caption");
            // A missing Type attribute throws when .Value is read, and a name that is not a
            // LightSourceType member makes Enum.Parse throw ArgumentException.
            Type = (LightSourceType)Enum.Parse(typeof(LightSourceType), element.Attribute(ns + "Type").Value);
            Power = (decimal)element.Attribute(ns + "Power");
            Exposure = (int)element.Attribute(ns + "Exposure");
        }

        /// <summary>
        /// Shallow copy: the scalar values are duplicated, but Target refers to the same object.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion

        #region Memberメソッド
        #endregion
    }

}
