/*
 * Describes which extracted image an analysis targets, with a Z offset and optional histogram
 * thresholds, and converts itself to and from an ExtractionParameter XML element. GetInstance
 * fills a new object from the attributes and an optional nested HistogramExtractionParameter
 * element, and GetElement writes the same shape back. Clone gives a copy that does not share the
 * nested histogram object.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Base;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary>
	/// 抽出処理設定ファイルのスキーマ定義
	/// </summary>
	[Serializable]
	public class ExtractionParameter : ICloneable
	{
		public const string Element_Name = "ExtractionParameter";

		/// <summary>
		/// 解析対象となる抽出画像名称
		/// </summary>
		private string targetObjectName;

		/// <summary>
		/// 解析対象となる抽出画像説明
		/// </summary>
		private string targetObjectCaption;

		/// <summary>
		/// Z軸オフセット
		/// </summary>
		private decimal zOffset;

		/// <summary>
		/// ヒストグラムの抽出条件情報
		/// </summary>
		private HistogramExtractionParameter histogramExtractionParameter;

		/// <summary>
		/// 解析対象となる抽出画像名称
		/// </summary>
		public string TargetObjectName
		{
			get { return this.targetObjectName; }
			set { this.targetObjectName = value; }
		}

		/// <summary>
		/// 解析対象となる抽出画像説明
		/// </summary>
		public string TargetObjectCaption
		{
			get { return this.targetObjectCaption; }
			set { this.targetObjectCaption = value; }
		}

		/// <summary>
		/// Z軸オフセット
		/// </summary>
		public decimal ZOffset
		{
			get { return this.zOffset; }
			set { this.zOffset = value; }
		}

		/// <summary>
		/// ヒストグラムの抽出条件情報
		/// </summary>
		public HistogramExtractionParameter HistogramExtractionParameter
		{
			get { return this.histogramExtractionParameter; }
			set { this.histogramExtractionParameter = value; }
		}

		/// <summary>
		/// XMLのXElement型にシリアライズされた抽出処理情報から抽出処理対象オブジェクトを取得する
		/// </summary>
		/// <param name="element">XMLのXElement型にシリアライズされた抽出処理情報</param>
		/// <returns>抽出処理包装対象オブジェクト</returns>
		public static ExtractionParameter GetInstance(XElement element)
		{
			ExtractionParameter obj = new ExtractionParameter();

			obj.SetValuesFromXElement(element, ICMSchemaUtil.NS);

			return obj;
		}

		/// <summary>
		/// 抽出処理のXMLのXElement型の入れ物を取得する
		/// </summary>
		/// <returns>抽出処理のXMLのXElement型の入れ物</returns>
		public XElement GetElement()
		{
			XNamespace ns = ICMSchemaUtil.NS;

			XElement element = new XElement(ns + Element_Name);

			// SetAttributeValue leaves out an attribute whose value is null, so a null name or
			// caption is not written and reads back as null through the string casts.
			element.SetAttributeValue(ns + "TargetObjectName", this.TargetObjectName);
			element.SetAttributeValue(ns + "TargetObjectCaption", this.TargetObjectCaption);
			// The decimal is written in invariant XML form, so 1.5 becomes "1.5" whatever the
			// machine culture, and the decimal cast on read parses it back.
			element.SetAttributeValue(ns + "ZOffset", this.ZOffset);

			if (this.HistogramExtractionParameter != null)
			{
				element.Add(this.HistogramExtractionParameter.GetElement());
			}

			return element;
		}

		/// <summary>
		/// XMLのXElement型から抽出条件情報オブジェクトへの変換処理
		/// </summary>
		/// <param name="element">抽出条件の入っているXMLのXElement型</param>
		/// <param name="ns">名前空間</param>
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			this.TargetObjectName = (string)element.Attribute(ns + "TargetObjectName");
			this.TargetObjectCaption = (string)element.Attribute(ns + "TargetObjectCaption");
			// Unlike the two strings, ZOffset is required: the explicit decimal conversion throws
			// when the attribute is missing.
			this.ZOffset = (decimal)element.Attribute(ns + "ZOffset");

			XElement histogramExtractionParameterElement = element.Element(ns + HistogramExtractionParameter.Element_Name);

			// A missing histogram element leaves the property null. This matches GetElement, which
			// skips the child when the property is null.
			if (histogramExtractionParameterElement != null)
			{
				this.HistogramExtractionParameter = HistogramExtractionParameter.GetInstance(histogramExtractionParameterElement);
			}
		}

		/// <summary>
		/// 抽出処理情報のクローンを作成する
		/// </summary>
		/// <returns>クローンオブジェクト</returns>
		public object Clone()
		{
			ExtractionParameter obj = this.MemberwiseClone() as ExtractionParameter;

			// MemberwiseClone copies only the reference to the histogram object, so it is replaced
			// here with its own clone. The remaining fields are strings and a decimal, which need
			// no further copying.
			obj.HistogramExtractionParameter = this.HistogramExtractionParameter != null ? this.HistogramExtractionParameter.Clone() as HistogramExtractionParameter : null;

			return obj;
		}
	}
}
