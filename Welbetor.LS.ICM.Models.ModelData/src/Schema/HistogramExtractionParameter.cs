/*
 * Holds one histogram threshold rule, made of a method, an order and a decimal threshold, and
 * converts it to and from a single XML element with one attribute for each value. All three
 * attributes are required on read, and Clone returns an independent copy.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Base;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary>
	/// ヒストグラムの抽出条件情報
	/// </summary>
	[Serializable]
	public class HistogramExtractionParameter : ICloneable
	{
		public const string Element_Name = "HistogramExtractionParameter";

		/// <summary>
		/// 閾値決定方法
		/// </summary>
		private ExtractionMethod method;

		/// <summary>
		/// 抽出方法
		/// </summary>
		private ExtractionOrder order;

		/// <summary>
		/// 閾値
		/// </summary>
		private decimal parameter;

		/// <summary>
		/// 閾値決定方法
		/// </summary>
		public ExtractionMethod Method
		{
			get { return this.method; }
			set { this.method = value; }
		}

		/// <summary>
		/// 抽出方法
		/// </summary>
		public ExtractionOrder Order
		{
			get { return this.order; }
			set { this.order = value; }
		}

		/// <summary>
		/// 閾値
		/// </summary>
		public decimal Parameter
		{
			get { return this.parameter; }
			set { this.parameter = value; }
		}

		/// <summary>
		/// XMLのXElement型にシリアライズされたヒストグラムの抽出条件情報からヒストグラムの抽出条件情報オブジェクトを取得する
		/// </summary>
		/// <param name="element">XMLのXElement型にシリアライズされたヒストグラムの抽出条件情報</param>
		/// <returns>ヒストグラムの抽出条件情報包装対象オブジェクト</returns>
		public static HistogramExtractionParameter GetInstance(XElement element)
		{
			HistogramExtractionParameter output = new HistogramExtractionParameter();

			output.SetValuesFromXElement(element, ICMSchemaUtil.NS);

			return output;
		}

		/// <summary>
		/// ヒストグラムの抽出条件情報のXMLのXElement型の入れ物を取得する
		/// </summary>
		/// <returns>ヒストグラムの抽出条件情報のXMLのXElement型の入れ物</returns>
		public XElement GetElement()
		{
			XNamespace ns = ICMSchemaUtil.NS;

			XElement element = new XElement(ns + Element_Name);

			// Enum values are written by member name, which is the form Enum.Parse reads back.
			element.SetAttributeValue(ns + "Method", this.Method);
			element.SetAttributeValue(ns + "Order", this.Order);
			element.SetAttributeValue(ns + "Parameter", this.Parameter);

			return element;
		}

		/// <summary>
		/// XMLのXElement型からヒストグラムの抽出条件情報オブジェクトへの変換処理
		/// </summary>
		/// <param name="element">ヒストグラムの抽出条件情報オブジェクトの入っているXMLのXElement型</param>
		/// <param name="ns">名前空間</param>
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// Enum.Parse here is case-sensitive. It also accepts a numeric string, even one that
			// matches no defined member. A missing attribute makes .Value throw.
			this.Method = (ExtractionMethod)Enum.Parse(typeof(ExtractionMethod), element.Attribute(ns + "Method").Value);
			this.Order = (ExtractionOrder)Enum.Parse(typeof(ExtractionOrder), element.Attribute(ns + "Order").Value);
			// The threshold goes through invariant XML number format, so a saved 0.25 reads back
			// as 0.25 regardless of machine culture. A missing attribute throws.
			this.Parameter = (decimal)element.Attribute(ns + "Parameter");
		}

		/// <summary>
		/// ヒストグラム抽出条件情報のクローンを作成する
		/// </summary>
		/// <returns>クローンオブジェクト</returns>
		public object Clone()
		{
			// All three fields are value types, so the shallow copy shares no state with the
			// original.
			return this.MemberwiseClone() as HistogramExtractionParameter;
		}
	}
}
