/*
 * Describes one laser light source and converts it to and from an XML element in the
 * ICMSchemaUtil.NS namespace. GetInstance builds a Laser from an element through
 * SetValuesFromXElement, and GetElement writes the same attributes back out along with Power,
 * Shutter and TransmissionNDFilter children. The static GenDefault methods build preset lasers for
 * 405, 488, 561 and 640 nm, each with a Power setting of 20 within 0 to 100 percent.
 * ToLightSourceParameter turns a laser into a LightSourceParameter that points back at it. Clone
 * deep-copies the nested settings, and equality and hashing depend on Name alone.
 */
using System;
using System.Xml.Linq;

using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary>
	/// レーザーの情報
	/// </summary>
	[System.Serializable]
	public class Laser : ILightSource
	{
		/// <summary>
		/// The GenDefault methods use these strings as Name. Because equality and hashing go by
		/// Name, these strings also decide which lasers compare as equal.
		/// </summary>
		public const string LaserName405nm = "405nm/100mW";
		public const string LaserName488nm = "488nm/60mW";
		public const string LaserName488nm150mw = "488nm/150mW";
		public const string LaserName561nm = "561nm/50mW";
		public const string LaserName561nm150mw = "561nm/150mW";
		public const string LaserName640nm = "640nm/100mW";

		/// <summary>
		/// This is the local name of the element that GetElement creates, and it is also the middle
		/// part of the ToString text.
		/// </summary>
		public const string Element_Name = "Laser";

		#region メンバ変数
		/// <summary>
		/// 光源インデックス
		/// </summary>
		private int lightSourceIndex = 0;

		/// <summary>
		/// レーザーの名前
		/// </summary>
		private string name;

		/// <summary>
		/// 波長
		/// </summary>
		private int waveLength = 0;

		/// <summary>
		/// 出力ワット数
		/// </summary>
		private int outputPower = 0;

		/// <summary>
		/// Power（%）
		/// </summary>
		private NumericSettingItemBase<decimal> power;

		/// <summary>
		/// シャッター
		/// </summary>
		private Shutter shutter;

		/// <summary>
		/// NDフィルタ情報
		/// </summary>
		private TransmissionNDFilter ndFilter;

		/// <summary>
		/// PowerCalibrationSetting情報
		/// </summary>
		private PowerCalibrationSetting powerCalibrationSetting;
		#endregion

		#region プロパティ
		/// <summary>
		/// 光源インデックス
		/// </summary>
		public int LightSourceIndex
		{
			get { return this.lightSourceIndex; }
			set { this.lightSourceIndex = value; }
		}

		/// <summary>
		/// レーザーの名前
		/// </summary>
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		/// <summary>
		/// 波長
		/// </summary>
		public int WaveLength
		{
			get { return this.waveLength; }
			set { this.waveLength = value; }
		}

		/// <summary>
		/// 出力ワット数
		/// </summary>
		public int OutputPower
		{
			get { return this.outputPower; }
			set { this.outputPower = value; }
		}

		/// <summary>
		/// Power（%）
		/// </summary>
		public NumericSettingItemBase<decimal> Power
		{
			get { return this.power; }
			set { this.power = value; }
		}

		/// <summary>
		/// シャッター
		/// </summary>
		public Shutter Shutter
		{
			get { return this.shutter; }
			set { this.shutter = value; }
		}

		/// <summary>
		/// NDフィルタ情報
		/// </summary>
		public TransmissionNDFilter NDFilter
		{
			get { return this.ndFilter; }
			set { this.ndFilter = value; }
		}
		
		/// <summary>
		/// PowerCalibrationSetting情報
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public PowerCalibrationSetting PowerCalibrationSetting
		{
			// GetElement does not write this property and SetValuesFromXElement does not read it,
			// so a Laser built by GetInstance has it null. Clone is the only method here that
			// carries it over to another instance.
			get { return this.powerCalibrationSetting; }
			set { this.powerCalibrationSetting = value; }
		}
		
		#endregion

		/// <summary>
		/// LightSourceParameterに変換
		/// </summary>
		/// <returns></returns>
		public LightSourceParameter ToLightSourceParameter()
		{
			// Caption repeats Name. Power takes Default when it is set and falls back to the
			// current Value otherwise, so a GenDefault laser yields 20. Power must be non-null.
			// Exposure is always 200. Target holds this instance itself, so later changes to the
			// laser are visible through the parameter.
			var p = new LightSourceParameter()
			{
				LightSourceIndex = this.LightSourceIndex,
				Name = this.Name,
				Caption = this.Name,
				Type = LightSourceType.Laser,
				
				Power = this.Power.Default ?? this.power.Value,
				Exposure = 200,
				Target = this
			};

			return p;
		}

		/// <summary>
		/// (デバッグ用)デフォルト値の製品名を文字列化して返す
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// For GenDefault_405nm this gives "#1_Laser_405nm/100mW".
			return string.Format("#{0}_{1}_{2}", this.LightSourceIndex, Laser.Element_Name, this.name);
		}

		/// <summary>
		/// 波長を取得するメソッド
		/// </summary>
		/// <returns></returns>
		public int? GetWaveLength()
		{
			// The backing field is a plain int, so the result always has a value. It is 0 when no
			// wavelength was set.
			return this.waveLength;
		}

		/// <summary>
		/// Laser のインスタンスを取得
		/// </summary>
		/// <param name="element">XElement</param>
		/// <returns>Laser</returns>
		public static Laser GetInstance(XElement element)
		{
			// XMLNamespaces取得
			XNamespace ns = ICMSchemaUtil.NS;

			// Laser取得
			Laser l = new Laser();
			l.SetValuesFromXElement(element, ns);
			
			return l;
		}

		/// <summary>
		/// Laser のXElementを取得
		/// </summary>
		/// <returns>XElement Laser</returns>
		public XElement GetElement()
		{
			//XMLNamespaces取得
			XNamespace ns = ICMSchemaUtil.NS;

			//要素生成
			XElement elmLaser = new XElement(ns + Laser.Element_Name);

			//属性設定
			elmLaser.SetAttributeValue(ns + "LightSourceIndex", this.LightSourceIndex);
			// SetAttributeValue adds no attribute for a null value, so a null Name produces no
			// Name attribute. WaveLength and OutputPower are always written, as 0 when unset.
			elmLaser.SetAttributeValue(ns + "Name", this.Name);
			elmLaser.SetAttributeValue(ns + "WaveLength", this.WaveLength);
			elmLaser.SetAttributeValue(ns + "OutputPower", this.OutputPower);

			// 子要素設定
			elmLaser.Add(this.Power.GetElement("Power"));

			// Power is written unconditionally above, so it must be set before calling this
			// method. Shutter and NDFilter are optional and are omitted when null.
			if (this.Shutter != null)
				elmLaser.Add(this.Shutter.GetElement());
            
			if (this.NDFilter != null)
				elmLaser.Add(this.NDFilter.GetElement());

			return elmLaser;
		}

		/// <summary>
		/// XElementから値をセットする
		/// </summary>
		/// <param name="element">Laser要素</param>
		/// <param name="ns">名前空間</param>
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			//属性取得
			this.LightSourceIndex = (int)element.Attribute(ns + "LightSourceIndex");
			// Casting a missing XAttribute to int throws, so LightSourceIndex and WaveLength must
			// be present in the element. Casting to string instead yields null, so a missing Name
			// leaves Name null.
			this.Name = (string)element.Attribute(ns + "Name");
			this.WaveLength = (int)element.Attribute(ns + "WaveLength");
			// OutputPower is optional in the XML and falls back to 0, the same value as the
			// field's default.
			this.OutputPower = element.Attribute(ns + "OutputPower") != null ? (int)element.Attribute(ns + "OutputPower") : 0;

			// 子要素の取得
			this.Power = NumericSettingItemBase<decimal>.GetInstance(element.Element(ns + "Power"));

			XElement elmShutter = element.Element(ns + "Shutter");
			// A missing Shutter or TransmissionNDFilter child leaves the property null, which
			// mirrors GetElement omitting them when null, so XML round trips keep those properties
			// absent.
			this.Shutter = elmShutter == null ? null : Shutter.GetInstance(elmShutter);

            XElement elmNDFilter = element.Element(ns + "TransmissionNDFilter");
			this.NDFilter = elmNDFilter == null ? null : TransmissionNDFilter.GetInstance(elmNDFilter);

		}

		#region デフォルト値生成メソッド
		/// <summary>
		/// デフォルトの光源パラメータを取得
		/// </summary>
		/// <returns></returns>
		public static ICM.Models.ModelData.Schema.Laser GenDefault_405nm()
		{
			// Every preset shares the Power setting of Value and Default 20 within 0 to 100
			// percent. Only the index, name, wavelength, output power and the optional ND filter
			// differ between them.
			int MAX_BOUND = 100;
			int DEF_VALUE = 20;
			ICM.Models.ModelData.Schema.Laser myLaser = new ICM.Models.ModelData.Schema.Laser()
			{
				LightSourceIndex = 1,
				Name = LaserName405nm,
				WaveLength = 405,
				OutputPower = 100,
				Power = new NumericSettingItemBase<decimal>()
				{
					Value = 20,
					Minimum = 0,
					Maximum = MAX_BOUND,
					Default = DEF_VALUE,
					Attribute = new ItemAttr()
					{
						Caption = "Power",
						Unit = "%"
					}
				},
			};

			return myLaser;
		}

		/// <summary>
		/// デフォルトの光源パラメータを取得
		/// </summary>
		/// <param name="wattType">ワット数タイプ</param>
		/// <returns></returns>
		public static ICM.Models.ModelData.Schema.Laser GenDefault_488nm(int wattType = 0)
		{
			int MAX_BOUND = 100;
			int DEF_VALUE = 20;
			ICM.Models.ModelData.Schema.Laser myLaser = new ICM.Models.ModelData.Schema.Laser()
			{
				LightSourceIndex = 2,
				Name = wattType == 1 ? LaserName488nm150mw : LaserName488nm,
				WaveLength = 488,
				OutputPower = wattType == 1 ? 150 : 60,
				Power = new NumericSettingItemBase<decimal>()
				{
					Value = 20,
					Minimum = 0,
					Maximum = MAX_BOUND,
					Default = DEF_VALUE,
					Attribute = new ItemAttr()
					{
						Caption = "Power",
						Unit = "%"
					}
				},
			};

			return myLaser;
		}

		/// <summary>
		/// デフォルトの光源パラメータを取得
		/// </summary>
		/// <param name="wattType">ワット数タイプ</param>
		/// <returns></returns>
		public static ICM.Models.ModelData.Schema.Laser GenDefault_CV1k_561nm(int wattType = 0)
		{
			int MAX_BOUND = 100;
			int DEF_VALUE = 20;
			// This has the same names and wavelength as GenDefault_561nm but uses index 3 and adds
			// an ND filter with Transmission 20. Since equality goes by Name, both presets called
			// with wattType 0 are named "561nm/50mW" and compare equal despite indexes 3 and 4.
			ICM.Models.ModelData.Schema.Laser myLaser = new ICM.Models.ModelData.Schema.Laser()
			{
				LightSourceIndex = 3,
				Name = wattType == 1 ? LaserName561nm150mw : LaserName561nm,
				WaveLength = 561,
				OutputPower = wattType == 1 ? 150 : 50,
				Power = new NumericSettingItemBase<decimal>()
				{
					Value = 20,
					Minimum = 0,
					Maximum = MAX_BOUND,
					Default = DEF_VALUE,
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

			return myLaser;
		}

		/// <summary>
		/// デフォルトの光源パラメータを取得
		/// </summary>
		/// <param name="wattType">ワット数タイプ</param>
		/// <returns></returns>
		public static ICM.Models.ModelData.Schema.Laser GenDefault_561nm(int wattType = 0)
		{
			int MAX_BOUND = 100;
			int DEF_VALUE = 20;
			ICM.Models.ModelData.Schema.Laser myLaser = new ICM.Models.ModelData.Schema.Laser()
			{
				LightSourceIndex = 4,
				Name = wattType == 1 ? LaserName561nm150mw : LaserName561nm,
				WaveLength = 561,
				OutputPower = wattType == 1 ? 150 : 50,
				Power = new NumericSettingItemBase<decimal>()
				{
					Value = 20,
					Minimum = 0,
					Maximum = MAX_BOUND,
					Default = DEF_VALUE,
					Attribute = new ItemAttr()
					{
						Caption = "Power",
						Unit = "%"
					}
				},
			};

			return myLaser;
		}

		/// <summary>
		/// デフォルトの光源パラメータを取得
		/// </summary>
		/// <returns></returns>
		public static ICM.Models.ModelData.Schema.Laser GenDefault_640nm()
		{
			int MAX_BOUND = 100;
			int DEF_VALUE = 20;
			ICM.Models.ModelData.Schema.Laser myLaser = new ICM.Models.ModelData.Schema.Laser()
			{
				LightSourceIndex = 5,
				Name = LaserName640nm,
				WaveLength = 640,
				OutputPower = 100,
				Power = new NumericSettingItemBase<decimal>()
				{
					Value = 20,
					Minimum = 0,
					Maximum = MAX_BOUND,
					Default = DEF_VALUE,
					Attribute = new ItemAttr()
					{
						Caption = "Power",
						Unit = "%"
					}
				},
			};

			return myLaser;
		}
		#endregion

		#region IClonable メンバ
		/// <summary>
		/// System.ObjectのMemberwiseClone()メソッドを呼び出す
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// MemberwiseClone copies the ints and the Name reference. Each nested object is then
			// replaced by its own clone, so changing the copy's Power, Shutter, NDFilter or
			// PowerCalibrationSetting does not touch the original. Null members stay null.
			Laser l = (Laser)this.MemberwiseClone();

			// 個々の要素のクローン
			l.Power = this.Power == null ? null : (NumericSettingItemBase<decimal>)this.Power.Clone();

			if (this.Shutter != null)
				l.Shutter = (Shutter)this.Shutter.Clone();
			
			if (this.NDFilter != null)
				l.NDFilter = (TransmissionNDFilter)this.NDFilter.Clone();
			
            if (this.PowerCalibrationSetting != null)
				l.PowerCalibrationSetting = (PowerCalibrationSetting)this.PowerCalibrationSetting.Clone();

			return l;
		}
		#endregion

		#region IEquatable<ILightSource> メンバ
		public override int GetHashCode()
		{
			// The hash comes from Name only, which keeps it consistent with Equals. Two lasers
			// that differ only in index, wavelength or power therefore hash and compare as equal.
			return this.Name.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			// The object must be an ILightSource of any kind, not only a Laser. The decision is
			// then made by Equals(ILightSource).
			return ((obj is ILightSource) && this.Equals(obj as ILightSource));
		}

		public bool Equals(ILightSource other)
		{
			// The hash comparison rejects quickly when the hashes differ, and the Name comparison
			// settles cases where different names happen to share a hash.
			return (this.GetHashCode() == other.GetHashCode() && this.Name == other.Name);
		}
		#endregion
	}
}
