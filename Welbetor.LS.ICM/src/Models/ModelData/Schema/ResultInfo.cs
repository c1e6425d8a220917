/*
 * Holds the start and end time, the outcome and the protocol file path of a measurement, and maps
 * them to and from a ResultInfo XML element. The times and outcome are attributes, while
 * ProtocolPath is a ValueData<string> child that writes and reads itself. GetInstance builds a new
 * object from an element, GetElement builds the element, and Clone copies ProtocolPath so the copy
 * can be changed on its own.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 結果情報
    /// </summary>
    [Serializable]
    public class ResultInfo : ICloneable
    {
        /// <summary>
        /// エレメント名
        /// </summary>
        public const string Element_Name = "ResultInfo";

        /// <summary>
        /// 測定開始時刻
        /// </summary>
        private DateTimeOffset beginTime;
        /// <summary>
        /// 測定終了時刻
        /// </summary>
        private DateTimeOffset endTime;
        /// <summary>
        /// 測定結果
        /// </summary>
        private EMeasurementResult result;
        /// <summary>
        /// プロトコルファイル作成が不要の場合は、絶対パスでなく.icmlのみとする
        /// プロトコルファイル※ファイル名のみを記録、プロトコルファイルと結果ファイルと
        /// 同じパスに配置されていることを前提とする
        /// </summary>
        private ValueData<string> protocolPath;

        /// <summary>
        /// 測定開始時刻
        /// </summary>
        public DateTimeOffset BeginTime { get { return this.beginTime; } set { this.beginTime = value; } }
        /// <summary>
        /// 測定終了時刻
        /// </summary>
        public DateTimeOffset EndTime { get { return this.endTime; } set { this.endTime = value; } }
        /// <summary>
        /// 測定結果
        /// </summary>
        public EMeasurementResult Result { get { return this.result; } set { this.result = value; } }
        /// <summary>
        /// プロトコルファイル作成が不要の場合は、絶対パスでなく.icmlのみとする
        /// プロトコルファイル※ファイル名のみを記録、プロトコルファイルと結果ファイルと
        /// 同じパスに配置されていることを前提とする
        /// </summary>
        public ValueData<string> ProtocolPath { get { return this.protocolPath; } set { this.protocolPath = value; } }

        /// <summary>
        /// ResultInfo要素クラスを生成
        /// </summary>
        /// <param name="element">LINQ to XMLの要素</param>
        /// <returns>ResultInfo要素クラス</returns>
        public static ResultInfo GetInstance(XElement element)
        {
            // The element must not be null, because every value is read from it with no fallback.
            ResultInfo resultInfo = new ResultInfo();
            resultInfo.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return resultInfo;
        }

        /// <summary>
        /// ResultInfo要素クラスをXElementにする
        /// </summary>
        /// <returns>ResultInfo要素クラスのXElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + ResultInfo.Element_Name);
            // LINQ to XML writes DateTimeOffset values in XML Schema date-time form with the
            // offset included, and the cast in the reader parses that form back with the offset
            // kept.
            element.SetAttributeValue(ns + nameof(this.BeginTime), this.BeginTime);
            element.SetAttributeValue(ns + nameof(this.EndTime), this.EndTime);
            // The enum is written by member name, which Enum.Parse in the reader matches.
            element.SetAttributeValue(ns + nameof(this.Result), this.Result);
            // ProtocolPath is required: it is dereferenced here, read unconditionally on load and
            // cloned without a null check.
            element.Add(this.ProtocolPath.GetElement(nameof(this.ProtocolPath)));
            return element;
        }

        /// <summary>
        /// ResultInfo要素クラスのXElementから値を取得し、各プロパティに値をセットする
        /// </summary>
        /// <param name="element">ResultInfo要素クラスのXElement</param>
        /// <param name="ns">ICMスキーマの名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The DateTimeOffset casts throw when an attribute is missing, so both times must be
            // present in every file.
            this.BeginTime = (DateTimeOffset)element.Attribute(ns + nameof(this.BeginTime));
            this.EndTime = (DateTimeOffset)element.Attribute(ns + nameof(this.EndTime));
            // A missing Result attribute fails on .Value, and a name that matches no enum member
            // makes Enum.Parse throw.
            this.Result = (EMeasurementResult)Enum.Parse(typeof(EMeasurementResult), element.Attribute(ns + nameof(this.Result)).Value);
            this.ProtocolPath = ValueData<string>.GetInstance(element.Element(ns + nameof(this.ProtocolPath)));
        }

        /// <summary>
        /// ディープコピーを行い、生成したオブジェクトを返す
        /// </summary>
        /// <returns>ディープコピー後のオブジェクト</returns>
        public Object Clone()
        {
            ResultInfo clone = (ResultInfo)this.MemberwiseClone();
            // The times and the enum are value types copied by MemberwiseClone; only ProtocolPath
            // needs its own copy, and it must be non-null here.
            clone.ProtocolPath = this.ProtocolPath.Clone() as ValueData<string>;
            return clone;
        }
    }
}
