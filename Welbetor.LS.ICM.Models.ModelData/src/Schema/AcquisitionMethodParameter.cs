/*
 * Holds one acquisition method's settings (method kind, exposure, power, binning and a camera gain
 * of either a value kind or a select kind) and converts them to and from an XML element in the
 * ICMSchemaUtil namespace. GetInstance builds an empty object and fills it from attributes, while
 * GetElement writes the same four attributes and then lets the gain add its own. The gain lives in
 * one field seen through three properties. Static GenDefault_ factories build presets for four
 * method types, and Clone gives a copy that has its own gain.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 計測ソフトメソッドとして利用するパラメーター
    /// </summary>
    /// <remarks>設定パックの要素としても不足しているパラメータは予約されます。</remarks>
    [Serializable]
    public class AcquisitionMethodParameter : ICloneable
    {
        #region フィールド
        MethodType method;
        int exposure;
        Decimal power;
        int binning;
        /// <summary>
        /// Single store behind Gain, GainValue and GainSelect, so at most one of the two typed
        /// views is non-null at a time.
        /// </summary>
        IGainParameter gain;
        #endregion

        #region constructors

        /// <summary>
        /// Leaves every number at zero, Method at its enum default and the gain null; GetInstance
        /// and the GenDefault_ factories start from this state and then assign each value.
        /// </summary>
        public AcquisitionMethodParameter()
        {
        }

        /// <summary>
        /// 初期値付きオブジェクトを生成します。
        /// </summary>
        public AcquisitionMethodParameter(MethodType method, Int32 exposure, Int32 power, IGainParameter gain, Int32 binning)
        {
            // Power arrives as Int32 and widens to decimal, so this constructor cannot give a
            // fractional percentage. Gain is assigned through the Gain property, which, unlike
            // GainValue and GainSelect, accepts null.
            this.Method = method;
            this.Exposure = exposure;
            this.Power = power;
            this.Gain = gain;
            this.Binning = binning;
        }
        #endregion

        #region プロパティー

        /// <summary>
        /// シーケンシャル取得において目的とするメソッドを示すように
        /// メソッド名を取得または設定します。
        /// </summary>
        public MethodType Method
        {
            get { return method; }
            set { method = value; }
        }

        /// <summary>
        /// 露光時間（単位：msec）を取得または設定します。
        /// </summary>
        public int Exposure
        {
            get { return exposure; }
            set { exposure = value; }
        }

        /// <summary>
        /// 最大光力に対し利用する光力の比を取得または設定します。
        /// 単位：%
        /// </summary>
        public Decimal Power
        {
            get { return power; }
            set { power = value; }
        }

        /// <summary>
        /// 画素結合
        /// </summary>
        public int Binning
        {
            get { return binning; }
            set { binning = value; }
        }

        /// <summary>
        /// カメラからの入力値ゲインを取得または設定します。
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public IGainParameter Gain
        {
            get { return this.gain; }
            set { this.gain = value; }
        }

        /// <summary>
        /// 予約されているプロパティである。
        /// </summary>
        public GainValueParameter GainValue
        {
            // The as cast yields null when the stored gain is a GainSelectParameter or is absent,
            // so only the view matching the stored kind returns a value.
            get { return this.gain as GainValueParameter; }
            // A null assignment is ignored rather than clearing the gain, so the XML serializer
            // cannot wipe a gain of the other kind by writing null here.
            set
            {
                if (value != null)
                {
                    this.gain = value;
                }
            }
        }

        /// <summary>
        /// 予約されているプロパティである。
        /// </summary>
        public GainSelectParameter GainSelect
        {
            // Mirrors GainValue: null unless the stored gain is a GainSelectParameter.
            get { return this.gain as GainSelectParameter; }
            set
            {
                if (value != null)
                {
                    this.gain = value;
                }
            }
        }
        #endregion

        #region インスタンスロジック

        public static AcquisitionMethodParameter GetInstance(XElement element)
        {
            AcquisitionMethodParameter result = new AcquisitionMethodParameter();
            // Attributes are looked up by namespace-qualified name, so attributes without
            // ICMSchemaUtil.NS are not found.
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        public XElement GetElement(string elementName)
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + elementName);

            // Attribute names and formats match what SetValuesFromXElement reads, so an element
            // written here can be read back by GetInstance.
            element.SetAttributeValue(ns + "Method", this.Method);
            element.SetAttributeValue(ns + "Exposure", this.Exposure);
            element.SetAttributeValue(ns + "Power", this.Power);
            element.SetAttributeValue(ns + "Binning", this.Binning);
            // Gain data goes onto this same element as further attributes, not into a child
            // element.
            SetGainAttribute(element, ns);

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing Method attribute makes Attribute return null, so .Value throws. Enum.Parse
            // is case-sensitive here and throws on a name that MethodType does not define.
            Method = (MethodType)Enum.Parse(typeof(MethodType), element.Attribute(ns + "Method").Value);
            // The explicit XAttribute-to-int cast throws when the attribute is missing and throws
            // FormatException when the text is not an integer; the same holds for Power and
            // Binning on the next lines.
            Exposure = (int)element.Attribute(ns + "Exposure");
            Power = (decimal)element.Attribute(ns + "Power");
            Binning = (int)element.Attribute(ns + "Binning");

            Gain = GetGainParameter(element);
        }

        /// <summary>
        /// Any gain that is not a GainValueParameter is treated as GainSelectParameter; a null Gain
        /// writes no gain attributes.
        /// </summary>
        private void SetGainAttribute(XElement element, XNamespace ns)
        {
            if (this.Gain is GainValueParameter)
            {
                (this.Gain as GainValueParameter).SetValuesToXElement(element, ns);
            }
            else if (this.Gain != null)
            {
                (this.Gain as GainSelectParameter).SetValuesToXElement(element, ns);
            }
        }

        /// <summary>
        /// Value-type gain is tried first; select-type is used only when
        /// GainValueParameter.GetInstance returns null, and the result may still be null.
        /// </summary>
        private IGainParameter GetGainParameter(XElement element)
        {
            IGainParameter param = GainValueParameter.GetInstance(element);

            if (param == null)
            {
                param = GainSelectParameter.GetInstance(element);
            }
            return param;
        }

        /// <summary>
        /// Default confocal preset: 10 ms exposure, 15 power, binning 4, gain value 66.
        /// </summary>
        public static AcquisitionMethodParameter GenDefault_Confocal()
        {
            return GenDefault_Confocal(10, 15, 4);
        }

        /// <summary>
        /// Only exposure, power and binning vary; the method kind and gain value 66 are fixed.
        /// </summary>
        public static AcquisitionMethodParameter GenDefault_Confocal(Int32 exposure, Int32 power, Int32 binning)
        {
            // The gain is set through GainValue, which stores a GainValueParameter in the shared
            // field. For example, GenDefault_Confocal() gives ConfocalFluorescence, exposure 10,
            // power 15, binning 4 and gain value 66.
            var result = new AcquisitionMethodParameter()
            {
                Method = MethodType.ConfocalFluorescence,
                Exposure = exposure,
                GainValue = new GainValueParameter() { Value = 66 },
                Power = power,
                Binning = binning
            };
            return result;
        }

        public static AcquisitionMethodParameter GenDefault_Epi()
        {
            // Same numbers as the confocal preset (10, 15, 4, gain 66); only Method differs.
            return GenDefault_Epi(10, 15, 4);
        }

        public static AcquisitionMethodParameter GenDefault_Epi(Int32 exposure, Int32 power, Int32 binning)
        {
            var result = new AcquisitionMethodParameter()
            {
                Method = MethodType.EpiFluorescence,
                Exposure = exposure,
                GainValue = new GainValueParameter() { Value = 66 },
                Power = power,
                Binning = binning
            };
            return result;
        }

        /// <summary>
        /// Phase contrast and bright field share shorter defaults: 2 ms exposure, 25 power, binning
        /// 4, gain value 10.
        /// </summary>
        public static AcquisitionMethodParameter GenDefault_PH()
        {
            return GenDefault_PH(2, 25, 4);
        }

        public static AcquisitionMethodParameter GenDefault_PH(Int32 exposure, Int32 power, Int32 binning)
        {
            // With the parameterless overload this gives PhaseContrast, exposure 2, power 25,
            // binning 4 and gain value 10.
            var result = new AcquisitionMethodParameter()
            {
                Method = MethodType.PhaseContrast,
                Exposure = exposure,
                GainValue = new GainValueParameter() { Value = 10 },
                Power = power,
                Binning = binning
            };
            return result;
        }

        public static AcquisitionMethodParameter GenDefault_BrightField()
        {
            return GenDefault_BrightField(2, 25, 4);
        }

        public static AcquisitionMethodParameter GenDefault_BrightField(Int32 exposure, Int32 power, Int32 binning)
        {
            // Identical to the phase-contrast preset except that Method is BrightField.
            var result = new AcquisitionMethodParameter()
            {
                Method = MethodType.BrightField,
                Exposure = exposure,
                GainValue = new GainValueParameter() { Value = 10 },
                Power = power,
                Binning = binning
            };
            return result;
        }
        #endregion

        #region ICloneable メンバー

        public object Clone()
        {
            // MemberwiseClone copies the value fields and the gain reference, so both objects
            // share one gain until the next line replaces it.
            var result = this.MemberwiseClone() as AcquisitionMethodParameter;
            // Gives the copy its own gain, so changing the copy's gain leaves the original
            // untouched; a null gain stays null.
            result.Gain = this.Gain == null ? null : this.Gain.Clone() as IGainParameter;
            return result;
        }
        #endregion
    }
}
