/*
 * Records the outcome of one measurement and maps it to a ResultInfo element: begin and end time,
 * result, software, plate ID and protocol path. The times and the result are required attributes,
 * the software fields and plate ID are optional, and the protocol path is a nested element handled
 * by ValueData. GetInstance lets the caller supply a plate ID that is used only when the element
 * has none. Clone copies the object and gives the copy its own ProtocolPath.
 */
using System;
using System.Xml.Linq;
using System.Windows;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	[Serializable]
    public class ResultInfo : ICloneable
	{
        public const string Element_Name = "ResultInfo";
        public const string No_Plate_ID = "NoPlateID";

        private DateTimeOffset beginTime;
		private DateTimeOffset endTime;
		private EMeasurementResult result;
		private string softwareVersion;
		private string plateID;
        private ValueData<string> protocolPath;

		//--------------------------------------------------------------------------------
        /// <summary>
        /// 計測データが構成されたかどうかで処理を分けるため、この計測が開始された日時になる。計測終了時の日時ではない。
        /// </summary>
        public DateTimeOffset BeginTime
        {
            get { return this.beginTime; }
            set { this.beginTime = value; }
        }
        /// <summary>
        /// 計測終了した時刻。同一ウェルが存在しなくても計測終了扱いになる。
        /// </summary>
        public DateTimeOffset EndTime
        {
            get { return this.endTime; }
            set { this.endTime = value; }
        }
        public EMeasurementResult Result
		{
			get { return this.result; }
			set { this.result = value; }
		}
		/// <summary>
		/// Written only when non-null and read only when present, like SoftwareVersion.
		/// </summary>
		public string Software { get; set; }
		public string SoftwareVersion
		{
			get { return this.softwareVersion; }
			set { this.softwareVersion = value; }
		}
		public string PlateID
		{
			get { return this.plateID; }
			set { this.plateID = value; }
		}
		/// <summary>
		/// プロトコルファイルのパス、RelativePath or DefaultPath or EmbeddedPath
		/// </summary>
		public ValueData<string> ProtocolPath
		{
			get { return this.protocolPath; }
			set { this.protocolPath = value; }
		}

        //--------------------------------------------------------------------------------
       /// <summary>
        /// インスタンスを取得
        /// </summary>
        /// <param name="element">このクラスに対応する要素</param>
        /// <param name="defaultPlateID">
        /// 解析結果情報(AnalysisResult.xml) からの読み込み処理の場合、計測結果情報(ResultInfo.xml)にプレートIDとして書き出されなかったコンボで変換して計測されたプレートの場合に解析結果情報でプレートIDを上書きしています。
        /// 使わないときは nullを指定してください。
        /// </param>
        /// <remarks>
        /// 解析結果のプレートIDを互換定義で古いまま保持している場合に変換後の新しいServiceConsoleでプレートに基づいた表示処理を行う場合に
        /// プレートが異なる整合性が取れないエラーが発生するので、計測結果情報のプレートIDがあれば常にそちらから引き継がせます。
        /// </remarks>
        public static ResultInfo GetInstance(XElement element, string defaultPlateID)
        {
			var instance = new ResultInfo();
			instance.SetValuesFromXElement(element, ICMSchemaUtil.NS, defaultPlateID);
            return instance;
        }
        
        /// <summary>
        /// XElementを取得
        /// </summary>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

			// DateTimeOffset values are written in XML round-trip form, which the DateTimeOffset
			// cast in SetValuesFromXElement reads back with the offset intact.
			element.SetAttributeValue(ns + "BeginTime", this.BeginTime);
			element.SetAttributeValue(ns + "EndTime", this.EndTime);
			element.SetAttributeValue(ns + "Result", this.Result);
			if (this.Software != null)
			{ element.SetAttributeValue(ns + "Software", this.Software); }
			if (this.SoftwareVersion != null)
			{ element.SetAttributeValue(ns + "SoftwareVersion", this.SoftwareVersion); }
			if (this.PlateID != null)
			{ element.SetAttributeValue(ns + "PlateID", this.PlateID); }
			// ProtocolPath is dereferenced without a check, so it must be set before GetElement is
			// called.
			element.Add(this.ProtocolPath.GetElement("ProtocolPath"));

			return element;
		}

		/// <summary>
		/// XElementからメンバを設定
		/// </summary>
		private void SetValuesFromXElement(XElement element, XNamespace ns, string defaultPlateID)
		{
			this.BeginTime = (DateTimeOffset)element.Attribute(ns + "BeginTime");
			this.EndTime = (DateTimeOffset)element.Attribute(ns + "EndTime");
			// Enum.Parse is case-sensitive and throws on a missing or unknown Result, so that
			// attribute is required.
			this.Result = (EMeasurementResult)Enum.Parse(typeof(EMeasurementResult), element.Attribute(ns + "Result").Value);

			var softwareElement = element.Attribute(ns + "Software");
			if (softwareElement != null)
			{ this.Software = (string)softwareElement; }

			var softWareVersionElement = element.Attribute(ns + "SoftwareVersion");
			if (softWareVersionElement != null)
			{ this.SoftwareVersion = (string)softWareVersionElement; }

			var plateIDElement = element.Attribute(ns + "PlateID");
			// The file's plate ID always wins, and defaultPlateID fills in only when the attribute
			// is absent. With defaultPlateID "P1", an element carrying PlateID "P2" gives "P2" and
			// one without it gives "P1"; AnalysisResult's call passes null and so leaves PlateID
			// null.
			if (plateIDElement != null)
			{ this.PlateID = (string)plateIDElement; }
			else
			{ this.PlateID = defaultPlateID; }

			this.ProtocolPath = ValueData<string>.GetInstance(element.Element(ns + "ProtocolPath"));
		}

		/// <summary>
		/// ディープコピーを取得
		/// </summary>
		public object Clone()
		{
			// MemberwiseClone is enough for the DateTimeOffset, enum and string fields.
			// ProtocolPath is cloned separately so the copy does not share it, and it must be
			// non-null because it is cloned without a check.
			var clone = this.MemberwiseClone() as ResultInfo;
			clone.ProtocolPath = this.ProtocolPath.Clone() as ValueData<string>;
			return clone;
		}
    }
}
