/*
 * Holds one camera shift diagnosis record, with its number, name, caption, the names of the merged
 * observation and recording images, and a nested CameraShiftResult with the shift amounts, and
 * converts it to and from XML. Scalars are attributes, while the result is a child element written
 * by CameraShiftResult.GetElement and read by CameraShiftResult.GetInstance. The two image names
 * are optional on both sides, and the result starts as an empty instance that reading replaces.
 * Clone copies the nested result as well, so a copy can be changed without touching the original.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary> CameraShiftDiagnosis スキーマです。 </summary>
	[Serializable]
	public class CameraShiftDiagnosis : ICloneable
  {
		/// <summary> ＸＭＬ要素名です。 </summary>
		public const string Element_Name = "CameraShiftDiagnosis";
		/// <summary> 番号です。 </summary>
		private int number;
		/// <summary> 自己診断名です。 </summary>
		private string name;
		/// <summary> キャプションです。 </summary>
		private string caption;
		/// <summary> 合成画像名です。観察用画像 </summary>
		private string mergedOriginalImageName;
		/// <summary> 合成画像名です。撮影用画像 </summary>
		private string mergedRecordingImageName;

    /// <summary> ずれ量です。</summary>
    private CameraShiftResult cameraShiftResult = new CameraShiftResult();

		/// <summary> 番号をアクセスするプロパティです。 </summary>
		public int Number
		{
			get
			{
				return this.number;
			}

			set
			{
				this.number = value;
			}
		}

		/// <summary> 自己診断名をアクセスするプロパティです。 </summary>
		public string Name
		{
			get
			{
				return this.name;
			}

			set
			{
				this.name = value;
			}
		}

		/// <summary> キャプションをアクセスするプロパティです。 </summary>
		public string Caption
		{
			get
			{
				return this.caption;
			}

			set
			{
				this.caption = value;
			}
		}

		/// <summary> 合成画像名 観察用画像 をアクセスするプロパティです。 </summary>
		public string MergedOriginalImageName
		{
			get
			{
				return this.mergedOriginalImageName;
			}

			set
			{
				this.mergedOriginalImageName = value;
			}
		}

		/// <summary> 合成画像名 撮影用画像 をアクセスするプロパティです。 </summary>
		public string MergedRecordingImageName
		{
			get
			{
				return this.mergedRecordingImageName;
			}

			set
			{
				this.mergedRecordingImageName = value;
			}
		}

		/// <summary> ずれ量をアクセスするプロパティです。 </summary>
		public CameraShiftResult CameraShiftResult
		{
			get
			{
				return this.cameraShiftResult;
			}

			set
			{
				this.cameraShiftResult = value;
			}
		}

		/// <summary> スキーマクラスをＸＭＬ要素から初期化するメソッドです。 </summary>
		public static CameraShiftDiagnosis GetInstance(XElement element)
		{
			// The new object is filled entirely from the element, including its nested result.
			CameraShiftDiagnosis autoFocusShiftDiagnosis = new CameraShiftDiagnosis();
			autoFocusShiftDiagnosis.SetValuesFromXElement(element, RSSSchemaUtil.NS);
			return autoFocusShiftDiagnosis;
		}
		/// <summary> ＸＭＬ要素を取得するメソッドです。 </summary>
		public XElement GetElement()
		{
			XNamespace ns = RSSSchemaUtil.NS;
			XElement element = new XElement(ns + Element_Name);

			// Number is always written, and a null Name or Caption drops its attribute.
			element.SetAttributeValue(ns + "Number", this.Number);
			element.SetAttributeValue(ns + "Name", this.Name);
			element.SetAttributeValue(ns + "Caption", this.Caption);

			// MergedRecordingImageName, MergedOriginalImageName は、不正な画像ファイルの時はnullがはいる
			if (this.MergedRecordingImageName != null)
            {
				// Writing these attributes only when set means an absent name comes back as null,
				// so present and absent names survive a round trip.
				element.SetAttributeValue(ns + "MergedRecordingImageName", this.MergedRecordingImageName);
			}
			if (this.MergedOriginalImageName != null)
			{
				element.SetAttributeValue(ns + "MergedOriginalImageName", this.MergedOriginalImageName);
			}

			// The nested result is written under the fixed name CameraShiftResult, which is also
			// the name the reader looks up, so the two must match.
			element.Add(this.CameraShiftResult.GetElement("CameraShiftResult"));

			return element;
		}

		/// <summary> ＸＭＬ要素から値をセットするメソッドです。 </summary>
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// Number is required, and a missing attribute makes the int cast throw.
			this.Number = (int)element.Attribute(ns + "Number");
			this.Name = (string)element.Attribute(ns + "Name");
			this.Caption = (string)element.Attribute(ns + "Caption");
			// MergedRecordingImageName, MergedOriginalImageName は、不正な画像ファイルの時はnullになる
			var tmpAttr1 = element.Attribute(ns + "MergedRecordingImageName");
			// An absent attribute gives null, while one that is present but empty gives "".
			this.MergedRecordingImageName = (tmpAttr1 != null) ? (string)tmpAttr1 : null;
			var tmpAttr2 = element.Attribute(ns + "MergedOriginalImageName");
			this.MergedOriginalImageName = (tmpAttr2 != null) ? (string)tmpAttr2 : null;

			// Reading replaces the initial empty result with a new one. If the CameraShiftResult
			// child is missing, null is passed on and reading fails inside CameraShiftResult.
			this.CameraShiftResult = CameraShiftResult.GetInstance(element.Element(ns + "CameraShiftResult"));
		}

		/// <summary>
		/// 複製物を取得する。
		/// </summary>
		/// <returns>複製物</returns>
		public object Clone()
		{
			// MemberwiseClone alone would leave both objects sharing one CameraShiftResult, so a
			// change to the copy's shifts would show in the original.
			var result = this.MemberwiseClone() as CameraShiftDiagnosis;
			// The null-conditional call keeps a null result null instead of throwing.
			result.CameraShiftResult = (this.CameraShiftResult?.Clone() as CameraShiftResult);
			return result;
		}
	}
}
