/*
 * Describes the light source chosen for a channel: its list index, name, caption, type, power and
 * exposure, plus a runtime link to an ILightSource object. GetElement and GetInstance turn the six
 * stored values into one XML element and back. Target, and the wavelength derived from it, live
 * only in memory and are never written. Clone gives a separate parameter object that still points
 * at the same Target.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 光源パラメーター
    /// </summary>
    [Serializable]
    public class LightSourceParameter : ICloneable
    {
        /// <summary>
        /// XML要素としてのオブジェクト名
        /// </summary>
        public const string Element_Name = "LightSourceParameter";

        /// <summary>
        /// 最小露光時間 [ms]
        /// </summary>
        public const int DEFAULT_MIN_EXPOSURE_MS = 5;

        /// <summary>
        /// 最大露光時間 [ms]
        /// </summary>
        public const int DEFAULT_MAX_EXPOSURE_MS = 10000;

        #region フィールド

        int lightSourceIndex;
        string name;
        string caption;
        LightSourceType type;
        decimal power;
        int exposure;

        /// <summary>
        /// Link to the live light source object; it is not part of the XML form and must be
        /// assigned after loading.
        /// </summary>
        ILightSource target;

        #endregion

        #region プロパティー

        /// <summary>
        /// ILightSourceの親リスト上でのインデックスを取得または設定します。
        /// </summary>
        public int LightSourceIndex
        {
            get { return lightSourceIndex; }
            set { lightSourceIndex = value; }
        }

        /// <summary>
        /// 光源の名称を取得または設定します。
        /// </summary>
        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// キャリブレーション結果に付与する光源選択リストのキャプションを取得または設定します。
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        /// <summary>
        /// 光源の種類を取得または設定します。
        /// </summary>
        public LightSourceType Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// 光力を取得または設定します。[mW]
        /// </summary>
        public Decimal Power
        {
            get { return power; }
            set { power = value; }
        }

        /// <summary>
        /// ターゲットの光源に適合した露光時間を取得または設定します。[ms]
        /// </summary>
        public int Exposure
        {
            get { return exposure; }
            set { exposure = value; }
        }

        /// <summary>
        /// LightSourceの親からリンクを張られたILightSourceを取得または設定します。
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ILightSource Target
        {
            get { return target; }
            set { target = value; }
        }

        /// <summary>
        /// 波長長さ[nm]
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public int WaveLength
        {
            get
            {
                // Wavelength comes from Target only when it is a Laser; a non-laser target or no
                // target gives 0.
                if (target != null)
                {
                    if (target is Laser)
                        return ((Laser)target).WaveLength;
                    else
                        return 0;  // 暫定として
                }
                else
                    return 0;
            }
        }
        #endregion


        #region インスタンスロジック

        public static LightSourceParameter GetInstance(XElement element)
        {
            LightSourceParameter result = new LightSourceParameter();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        public XElement GetElement()
        {
            ///例：
            ///<LightSourceParameter LightSourceIndex="0" Name="LA" Caption="WL 488" Type="Laser" Power="20" Exposure="10" />

            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + LightSourceParameter.Element_Name);

            // Power, a decimal, goes through SetAttributeValue's XmlConvert formatting, so the
            // decimal cast in the loader reads it back; Target is not written.
            element.SetAttributeValue(ns + "LightSourceIndex", this.LightSourceIndex);
            element.SetAttributeValue(ns + "Name", this.Name);
            element.SetAttributeValue(ns + "Caption", this.Caption);
            element.SetAttributeValue(ns + "Type", this.Type);
            element.SetAttributeValue(ns + "Power", this.Power);
            element.SetAttributeValue(ns + "Exposure", this.Exposure);

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // LightSourceIndex, Power and Exposure use non-nullable casts and throw when missing.
            // Name and Caption become null when absent, and Type must exactly match a
            // LightSourceType name. Target stays null after loading.
            LightSourceIndex = (int)element.Attribute(ns + "LightSourceIndex");
            Name = (string)element.Attribute(ns + "Name");
            Caption = (string)element.Attribute(ns + "Caption");
            Type = (LightSourceType)Enum.Parse(typeof(LightSourceType), element.Attribute(ns + "Type").Value);
            Power = (decimal)element.Attribute(ns + "Power");
            Exposure = (int)element.Attribute(ns + "Exposure");
        }

        #endregion


        #region ICloneable メンバー

        public object Clone()
        {
            // A shallow copy: value fields are independent and strings cannot change in place, but
            // the clone shares the same Target object as the original.
            return this.MemberwiseClone();
        }

        #endregion ICloneable メンバー
    }
}
