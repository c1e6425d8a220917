/*
 * Holds imaging method settings (method type, exposure, power, binning and one gain parameter),
 * read from and written to attributes of an SFMethodParameter element. The gain is a single
 * IGainParameter that is either a GainValueParameter or a GainSelectParameter. Gain exposes it
 * directly, while GainValue and GainSelect each show it only when it is of their type. The static
 * GenDefault_ methods build preset instances per method, and an implicit conversion turns an
 * instance into an AcquisitionMethodParameter.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

using Welbetor.LS.ICM.Util;


namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary>
	/// イメージング（測定方法）設定。
	/// </summary>
	[Serializable]
	public class SFMethodParameter : ICloneable
	{
		public const string	Element_Name = "SFMethodParameter";

		private MethodType			method;
		private int					exposure;		// 露光時間[1/100mSec].
		private decimal				power;			// 光量.[%]
		private int					binning;		// カメラ解像度.
		/// <summary>
		/// gain starts null, and GetElement needs it set before writing.
		/// </summary>
		private IGainParameter	gain = null;
		
		/// <summary>
		/// イメージング方式.
		/// </summary>
		public MethodType	Method
		{
			get {return method;}
			set {method = value;}
		}

		/// <summary>
		/// 露光時間[1/100mSec].
		/// </summary>
		public int	Exposure
		{
			get {return exposure;}
			set {exposure = value;}
		}

		/// <summary>
		/// 光量 [%]
		/// </summary>
		public decimal Power
		{
			get {return power;}
			set {power = value;}
		}

		/// <summary>
		/// カメラ解像度.
		/// </summary>
		public int Binning
		{
			get {return binning;}
			set {binning = value;}
		}

		[XmlIgnore]
		public IGainParameter Gain
		{
			get { return this.gain; }
			set { this.gain = value; }
		}

		//----------------------------
		// Xml シリアス化のために用意
		// MethodParameterは、GainValue/GainStepを現在使用していないため、
		// Deserializeするときに、メソッドの振る舞いが変わって、例外が発生する。
		// [XmlIgnore]していない状態で、gainがnullのまま、Serializeしていたら、gainがnullの解釈で、
		// デフォルトのGainValue がDeserializeされていた。
		// それをGainValue/GainStepプロパティに対応したタグから、Deserializeするように変更した。
		// Gainプロパティ[XmlIgnore]で完成させたので、ラップしたプロパティは不要だが
		// Xmlスキーマ上、Element_Nameで指定しているタグを避けようとすると、Xmlシリアス化ができなくなるので、対処

		/// <summary>
		/// 感度ゲイン
		/// </summary>
		public GainValueParameter GainValue
		{
			get 
			{ 
				// Returns null when the gain is a GainSelectParameter, so at most one of GainValue
				// and GainSelect is non-null at a time.
				return this.gain as GainValueParameter; 
			}
			set 
			{ 
				// A null assignment is ignored. This way, a serializer setting the absent kind to
				// null cannot erase a gain already set through the other property.
				if (value != null)	
					this.gain = value; 
			}
		}

		/// <summary>
		/// Gain Select.
		/// </summary>
		public GainSelectParameter GainSelect
		{
			get 
			{ 
				return this.gain as GainSelectParameter; 
			}
			set 
			{ 
				if (value != null)	
					this.gain = value; 
			}
		}
		

		public static SFMethodParameter GetInstance(XElement element)
		{
            SFMethodParameter instance = new SFMethodParameter();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
		}
		public XElement GetElement()
		{
			XNamespace ns = ICMSchemaUtil.NS;
			XElement element = new XElement(ns + Element_Name);
				
            // Method is written as its enum name and read back with Enum.Parse, which matches
            // names case-sensitively.
            element.SetAttributeValue(ns + "Method", this.Method);
            element.SetAttributeValue(ns + "Exposure", this.Exposure);
            element.SetAttributeValue(ns + "Power", this.Power);
            element.SetAttributeValue(ns + "Binning", this.Binning);

            SetGainAttribute(element, ns);

			return element;
		}
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
            // Method, Exposure, Power and Binning are required attributes. A missing Method makes
            // .Value fail, and the numeric casts throw on a missing attribute.
            var method = (MethodType)Enum.Parse(typeof(MethodType), element.Attribute(ns + "Method").Value);

            this.Method = method;
            this.Exposure = (int)element.Attribute(ns + "Exposure");
            this.Power = (decimal)element.Attribute(ns + "Power");
            this.Binning = (int)element.Attribute(ns + "Binning");
            this.Gain = GetGainParameter(element);
		}

        private void SetGainAttribute(XElement element, XNamespace ns)
        {
            // Gain must be set here. Anything that is not a GainValueParameter, including null,
            // goes to the GainSelectParameter branch.
            if (this.Gain is GainValueParameter)
                (this.Gain as GainValueParameter).SetValuesToXElement(element, ns);
            else
                (this.Gain as GainSelectParameter).SetValuesToXElement(element, ns);  
        }

        private IGainParameter GetGainParameter(XElement element)
        {
            // The value form is tried first, and the element is read as a select gain only when
            // GainValueParameter.GetInstance returns null. An element that fits both forms is
            // therefore read as a value gain.
            IGainParameter gain = GainValueParameter.GetInstance(element);

            if (gain == null)
                gain = GainSelectParameter.GetInstance(element);

            return gain;
        }

        public static SFMethodParameter GenDefault_Confocal()
        {
            // The confocal preset is exposure 10, power 15, binning 4 and gain value 66. The epi
            // preset below uses the same numbers.
            return GenDefault_Confocal(10, 15, 4);
        }

        public static SFMethodParameter GenDefault_Confocal(int exposure, int power, int binning)
        {
            return new SFMethodParameter()
            {
                Method = MethodType.ConfocalFluorescence,
                Exposure = exposure,
                GainValue = new GainValueParameter() { Value = 66 },
                Power = power,
                Binning = binning,
            };
        }

        public static SFMethodParameter GenDefault_Epi()
        {
            return GenDefault_Epi(10, 15, 4);
        }

        public static SFMethodParameter GenDefault_Epi(int exposure, int power, int binning)
        {
            return new SFMethodParameter()
            {
                Method = MethodType.EpiFluorescence,
                Exposure = exposure,
                GainValue = new GainValueParameter() { Value = 66 },
                Power = power,
                Binning = binning,
            };
        }
        public static SFMethodParameter GenDefault_PH()
        {
            // Phase contrast and bright field share the preset exposure 2, power 25, binning 4 and
            // gain value 10.
            return GenDefault_PH(2, 25, 4);
        }

        public static SFMethodParameter GenDefault_PH(int exposure, int power, int binning)
        {
            return new SFMethodParameter()
            {
                Method = MethodType.PhaseContrast,
                Exposure = exposure,
                GainValue = new GainValueParameter() { Value = 10 },
                Power = power,
                Binning = binning,
            };
        }


        public static SFMethodParameter GenDefault_BrightField()
        {
            return GenDefault_BrightField(2, 25, 4);
        }

        public static SFMethodParameter GenDefault_BrightField(int exposure, int power, int binning)
        {
            return new SFMethodParameter()
            {
                Method = MethodType.BrightField,
                Exposure = exposure,
                GainValue = new GainValueParameter() { Value = 10 },
                Power = power,
                Binning = binning,
            };
        }

        /// <summary>
        /// The action list maker (002) takes a soft-focus method entry as the acquisition parameter of
        /// its method (the same fields; the power as a whole number).
        /// </summary>
        public static implicit operator AcquisitionMethodParameter(SFMethodParameter parameter)
        {
            // Casting the decimal power to int drops the fraction, so 15.7 becomes 15. The Gain
            // object itself is passed on, not a clone of it.
            return parameter == null ? null
                : new AcquisitionMethodParameter(parameter.Method, parameter.Exposure, (int)parameter.Power, parameter.Gain, parameter.Binning);
        }

        #region ICloneable メンバ

		public object Clone()
		{
            // Method, exposure, power and binning come over with MemberwiseClone, and the gain is
            // cloned so that the two instances do not share it.
            SFMethodParameter clone = this.MemberwiseClone() as SFMethodParameter;
            clone.Gain = this.Gain == null ? null : this.Gain.Clone() as IGainParameter;
            return clone;
        }

		#endregion
    }
}
