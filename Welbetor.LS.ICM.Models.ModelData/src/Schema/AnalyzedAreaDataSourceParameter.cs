/*
 * Holds the setting that chooses where analyzed-area bounds come from: a data source type, two
 * optional paths to existing measurement and analysis data, and one parameter object each for the
 * database and CSV sources. GetElement writes the type and any non-null path as namespaced
 * attributes, then adds only the child element that matches the type. GetInstance reads the same
 * shape back, and builds a default for any child element that is missing. As a result, after a
 * round trip the source that was not selected comes back at its GenDefault values. Clone copies
 * both nested source objects, while ReferClone shares them with the original.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 要求仕様書で扱う解析区画の範囲決定のデータソース設定を定義する
    /// </summary>
    [Serializable]
    public class AnalyzedAreaDataSourceParameter : ICloneable
    {
        /// <summary>
        /// XMLの要素名
        /// </summary>
        public const string Element_Name = "AnalyzedAreaDataSourceParameter";

        /// <summary>
        /// 解析区画の範囲決定のデータソース種別
        /// </summary>
        private AnalyzedAreaDataSourceType analyzedAreaDataSourceType;

        /// <summary>
        /// 既存測定データのパス(データソース種別がCSVかつ、既存データから設定書きする場合のみ使用)
        /// </summary>
        private string measurementDataSourcePath;

        /// <summary>
        /// 既存解析データのパス(データソース種別がCSVかつ、既存データから設定書きする場合のみ使用)
        /// </summary>
        private string analysisDataSourcePath;

        /// <summary>
        /// データベースからViewer側で必要なデータを取得するために使用するデータベースのLink名やObject名の情報(解析区画の範囲決定のデータソース種別が
        /// Databaseの場合のみ使用)
        /// </summary>
        private DBDataSourceParameter dbDataSourceParameter;

        /// <summary>
        /// CSVからViewer側で必要なデータを取得するために使用するCSVファイルのFile検索キーやColumn名の情報(解析区画の範囲決定のデータソース種別が
        /// CSVの場合のみ使用)
        /// </summary>
        private CSVDataSourceParameter csvDataSourceParameter;

        /// <summary>
        /// 解析区画の範囲決定のデータソース種別
        /// </summary>
        public AnalyzedAreaDataSourceType AnalyzedAreaDataSourceType
        {
            get => analyzedAreaDataSourceType;
            set => analyzedAreaDataSourceType = value;
        }

        /// <summary>
        /// 既存測定データのパス(データソース種別がCSVかつ、既存データから設定書きする場合のみ使用)
        /// </summary>
        public string MeasurementDataSourcePath
        {
            get => measurementDataSourcePath;
            set => measurementDataSourcePath = value;
        }

        /// <summary>
        /// 既存解析データのパス(データソース種別がCSVかつ、既存データから設定書きする場合のみ使用)
        /// </summary>
        public string AnalysisDataSourcePath
        {
            get => analysisDataSourcePath;
            set => analysisDataSourcePath = value;
        }

        /// <summary>
        /// データベースからViewer側で必要なデータを取得するために使用するデータベースのLink名やObject名の情報(解析区画の範囲決定のデータソース種別が
        /// Databaseの場合のみ使用)
        /// </summary>
        public DBDataSourceParameter DBDataSourceParameter
        {
            get => dbDataSourceParameter;
            set => dbDataSourceParameter = value;
        }

        /// <summary>
        /// CSVからViewer側で必要なデータを取得するために使用するCSVファイルのFile検索キーやColumn名の情報(解析区画の範囲決定のデータソース種別が
        /// CSVの場合のみ使用)
        /// </summary>
        public CSVDataSourceParameter CSVDataSourceParameter
        {
            get => csvDataSourceParameter;
            set => csvDataSourceParameter = value;
        }

        /// <summary>
        /// 既存データを参照する形で設定書を作成したか
        /// </summary>
        public bool HasDataSourcePath
        {
            // True when either path holds text; a path that is null or "" counts as absent, so an
            // object read back with an empty path attribute still reports false.
            get => !string.IsNullOrEmpty(measurementDataSourcePath) || !string.IsNullOrEmpty(analysisDataSourcePath);
        }

        /// <summary>
        /// XMLのElementから値を復元する
        /// </summary>
        /// <param name="element">XMLのElement</param>
        /// <returns></returns>
        public static AnalyzedAreaDataSourceParameter GetInstance(XElement element)
        {
            // Reading always uses ICMSchemaUtil.NS, so elements written under another namespace
            // are not found.
            AnalyzedAreaDataSourceParameter analyzedAreaDataSourceParameter = new AnalyzedAreaDataSourceParameter();
            analyzedAreaDataSourceParameter.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return analyzedAreaDataSourceParameter;
        }

        /// <summary>
        /// XMLElementを取得する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            // Element and attribute names all carry the namespace, so attribute names are
            // qualified and must be matched with the same namespace on read.
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // The enum is stored as its member name, which Enum.Parse in SetValuesFromXElement
            // turns back into the value.
            element.SetAttributeValue(ns + "AnalyzedAreaDataSourceType", this.AnalyzedAreaDataSourceType);
            // A null path writes no attribute and reads back as null, while an empty string writes
            // an empty attribute and reads back as "".
            if (MeasurementDataSourcePath != null)
            {
                element.SetAttributeValue(ns + "MeasurementDataSourcePath", MeasurementDataSourcePath);
            }
            if (AnalysisDataSourcePath != null)
            {
                element.SetAttributeValue(ns + "AnalysisDataSourcePath", AnalysisDataSourcePath);
            }
            // Only the active source's settings are written. For example, a Database-typed object
            // writes DBDataSourceParameter and omits its CSV settings, which are rebuilt by
            // GenDefault on read.
            switch (this.AnalyzedAreaDataSourceType)
            {
                case AnalyzedAreaDataSourceType.Database:
                    // Requires DBDataSourceParameter to be non-null when the type is Database; the
                    // CSV branch below has the same need.
                    element.Add(this.DBDataSourceParameter.GetElement());
                    break;
                case AnalyzedAreaDataSourceType.CSV:
                    element.Add(this.CSVDataSourceParameter.GetElement());
                    break;
            }
            return element;
        }

        /// <summary>
        /// XAttribute, XElementから値をセットする
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The type attribute is required: a missing attribute ends reading with an exception,
            // and a name that is not an enum member makes Enum.Parse throw.
            this.AnalyzedAreaDataSourceType = (AnalyzedAreaDataSourceType)Enum.Parse(
                typeof(AnalyzedAreaDataSourceType), element.Attribute(ns + "AnalyzedAreaDataSourceType").Value);
            XAttribute measurementDataSourcePathAttribute = element.Attribute(ns + "MeasurementDataSourcePath");
            // The explicit string conversion of an XAttribute returns its text, and the null check
            // keeps the path null when the attribute is absent.
            this.MeasurementDataSourcePath = measurementDataSourcePathAttribute != null ? (string) measurementDataSourcePathAttribute : null;
            XAttribute analysisDataSourcePathAttribute = element.Attribute(ns + "AnalysisDataSourcePath");
            this.AnalysisDataSourcePath = analysisDataSourcePathAttribute != null ? (string)analysisDataSourcePathAttribute : null;
            XElement dbDataSourceParameterElement = element.Element(ns + "DBDataSourceParameter");
            // A missing child element falls back to the type's default instead of leaving the
            // property null. This keeps Clone and GetElement usable on objects read from older or
            // partial XML.
            this.DBDataSourceParameter = dbDataSourceParameterElement != null
                ? DBDataSourceParameter.GetInstance(dbDataSourceParameterElement)
                : Models.ModelData.Schema.DBDataSourceParameter.GenDefault();
            XElement csvDataSourceParameterElement = element.Element(ns + "CSVDataSourceParameter");
            this.CSVDataSourceParameter = csvDataSourceParameterElement != null
                ? CSVDataSourceParameter.GetInstance(csvDataSourceParameterElement)
                : Models.ModelData.Schema.CSVDataSourceParameter.GenDefault();
        }

        /// <summary>
        /// 初期値を生成する
        /// </summary>
        /// <returns></returns>
        public static AnalyzedAreaDataSourceParameter GenDefault()
        {
            // By default the source is Database and no paths are set, so HasDataSourcePath is
            // false. Both nested source objects are non-null.
            AnalyzedAreaDataSourceParameter analyzedAreaDataSourceParameter = new AnalyzedAreaDataSourceParameter
            {
                AnalyzedAreaDataSourceType = AnalyzedAreaDataSourceType.Database,
                MeasurementDataSourcePath = null,
                AnalysisDataSourcePath = null,
                DBDataSourceParameter = DBDataSourceParameter.GenDefault(),
                CSVDataSourceParameter = CSVDataSourceParameter.GenDefault(),
            };

            return analyzedAreaDataSourceParameter;
        }

        /// <summary>
        /// プロパティ情報から強いクローンを作成する
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone copies the enum and path strings. The two nested objects are then
            // replaced with their own clones, so editing the copy's source settings leaves the
            // original unchanged. Both nested objects must be non-null.
            AnalyzedAreaDataSourceParameter result = MemberwiseClone() as AnalyzedAreaDataSourceParameter;
            result.DBDataSourceParameter = DBDataSourceParameter.Clone() as DBDataSourceParameter;
            result.CSVDataSourceParameter = CSVDataSourceParameter.Clone() as CSVDataSourceParameter;
            return result;
        }

        /// <summary>
        /// プロパティ情報から弱いクローンを作成する
        /// </summary>
        /// <returns></returns>
        public object ReferClone()
        {
            // The copy shares its DBDataSourceParameter and CSVDataSourceParameter instances with
            // the original, so changes made through either object are seen by both.
            return this.MemberwiseClone() as AnalyzedAreaDataSourceParameter;
        }
    }
}
