/*
 * Groups the settings that decide analyzed-area bounds: the method, whether areas may cross the
 * well edge, the data source settings, and the object-center and grid settings. GetElement writes
 * the two scalar values as attributes and nests one element for each of the three child settings.
 * GetInstance reverses this, but only the data source child is optional when reading; the
 * object-center and grid children must be present. Clone deep-copies the three children, while
 * ReferClone shares them.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 要求仕様書で扱う解析区画の範囲決定設定を定義する
    /// </summary>
    [Serializable]
    public class AnalyzedAreaParameter : ICloneable
    {
        /// <summary>
        /// XMLの要素名
        /// </summary>
        public const string Element_Name = "AnalyzedAreaParameter";

        /// <summary>
        /// 解析区画の範囲決定方式
        /// </summary>
        private AreaDeterminationMethod areaDeterminationMethod;

        /// <summary>
        /// ウエル端に解析区画を交差させるか否か 
        /// [true] ウエル端に解析区画を交差可能
        /// [false] ウエル端に解析区画を交差不可
        /// </summary>
        private bool isAllowIntersectingWellEdge = true;
        /// <summary>
        /// ウエル端に解析区画を交差させるか否か 
        /// [true] ウエル端に解析区画を交差可能
        /// [false] ウエル端に解析区画を交差不可
        /// </summary>
        public bool IsAllowIntersectingWellEdge
        {
            // A newly constructed instance starts with true from the field initializer, but
            // GenDefault sets it to false. GetInstance always overwrites it from the XML
            // attribute.
            get => isAllowIntersectingWellEdge;
            set => isAllowIntersectingWellEdge = value;
        }


        /// <summary>
        /// 解析区画の範囲決定のデータソース設定
        /// </summary>
        private AnalyzedAreaDataSourceParameter analyzedAreaDataSourceParameter;

        /// <summary>
        /// オブジェクト中心方式の設定
        /// </summary>
        private ObjectCenterParameter objectCenterParameter;

        /// <summary>
        /// グリッド方式の設定
        /// </summary>
        private GridPatternParameter gridPatternParameter;

        public AreaDeterminationMethod AreaDeterminationMethod
        {
            get => areaDeterminationMethod;
            set => areaDeterminationMethod = value;
        }

        public AnalyzedAreaDataSourceParameter AnalyzedAreaDataSourceParameter
        {
            get => analyzedAreaDataSourceParameter;
            set => analyzedAreaDataSourceParameter = value;
        }

        public ObjectCenterParameter ObjectCenterParameter
        {
            get => objectCenterParameter;
            set => objectCenterParameter = value;
        }

        public GridPatternParameter GridPatternParameter
        {
            get => gridPatternParameter;
            set => gridPatternParameter = value;
        }

        /// <summary>
        /// XMLのElementから値を復元する
        /// </summary>
        /// <param name="element">XMLのElement</param>
        /// <returns></returns>
        public static AnalyzedAreaParameter GetInstance(XElement element)
        {
            AnalyzedAreaParameter analyzedAreaParameter = new AnalyzedAreaParameter();
            analyzedAreaParameter.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return analyzedAreaParameter;
        }

        /// <summary>
        /// XMLElementを取得する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // The enum is written by member name and the bool as "true" or "false", matching the
            // Enum.Parse and bool conversions used when reading.
            element.SetAttributeValue(ns + "AreaDeterminationMethod", AreaDeterminationMethod);
            element.SetAttributeValue(ns + "IsAllowIntersectingWellEdge", IsAllowIntersectingWellEdge);
            // All three child objects must be non-null, since each GetElement is called without a
            // check. GenDefault, GetInstance and Clone all leave them set.
            element.Add(this.AnalyzedAreaDataSourceParameter.GetElement());
            element.Add(this.ObjectCenterParameter.GetElement());
            element.Add(this.GridPatternParameter.GetElement());
            return element;
        }

        /// <summary>
        /// XAttribute, XElementから値をセットする
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The method attribute is required; a missing attribute or an unknown member name
            // stops reading with an exception.
            this.AreaDeterminationMethod = (AreaDeterminationMethod)Enum.Parse(typeof(AreaDeterminationMethod),
                element.Attribute(ns + "AreaDeterminationMethod").Value);
            // The explicit bool conversion throws when the attribute is absent, so XML written
            // before this attribute existed cannot be read here.
            this.IsAllowIntersectingWellEdge = (bool)element.Attribute(ns + "IsAllowIntersectingWellEdge");
            XElement analyzedAreaDataSourceParameterElement = element.Element(ns + "AnalyzedAreaDataSourceParameter");
            // Only the data source child has a fallback. When it is missing, GenDefault supplies a
            // Database source with default settings.
            this.AnalyzedAreaDataSourceParameter = analyzedAreaDataSourceParameterElement != null
                ? AnalyzedAreaDataSourceParameter.GetInstance(analyzedAreaDataSourceParameterElement)
                : AnalyzedAreaDataSourceParameter.GenDefault();
            // These two children have no fallback. A missing element passes null to GetInstance,
            // whose attribute lookups then fail, so both elements are required.
            this.ObjectCenterParameter = ObjectCenterParameter.GetInstance(element.Element(ns + "ObjectCenterParameter"));
            this.GridPatternParameter = GridPatternParameter.GetInstance(element.Element(ns + "GridPatternParameter"));
        }

        /// <summary>
        /// 初期値を生成する
        /// </summary>
        /// <returns></returns>
        public static AnalyzedAreaParameter GenDefault()
        {
            // By default the method is ObjectCenter and edge crossing is off. Each child comes
            // from its own GenDefault.
            AnalyzedAreaParameter analyzedAreaParameter = new AnalyzedAreaParameter
            {
                AreaDeterminationMethod = AreaDeterminationMethod.ObjectCenter,
                IsAllowIntersectingWellEdge = false,
                AnalyzedAreaDataSourceParameter = AnalyzedAreaDataSourceParameter.GenDefault(),
                ObjectCenterParameter = ObjectCenterParameter.GenDefault(),
                GridPatternParameter = GridPatternParameter.GenDefault(),
            };

            return analyzedAreaParameter;
        }

        /// <summary>
        /// プロパティ情報から強いクローンを作成する
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Each nested settings object is cloned through its own Clone, so the copy's data
            // source, object-center and grid settings can change on their own. The data source
            // clone also deep-copies its database and CSV objects.
            AnalyzedAreaParameter result = MemberwiseClone() as AnalyzedAreaParameter;
            result.AnalyzedAreaDataSourceParameter = AnalyzedAreaDataSourceParameter.Clone() as AnalyzedAreaDataSourceParameter;
            result.ObjectCenterParameter = ObjectCenterParameter.Clone() as ObjectCenterParameter;
            result.GridPatternParameter = GridPatternParameter.Clone() as GridPatternParameter;
            return result;
        }

        /// <summary>
        /// プロパティ情報から弱いクローンを作成する
        /// </summary>
        /// <returns></returns>
        public object ReferClone()
        {
            // The copy shares all three child objects with the original; only the enum and bool
            // are independent.
            return this.MemberwiseClone() as AnalyzedAreaParameter;
        }
    }
}
