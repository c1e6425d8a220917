/*
 * Holds the object-center settings: a sort order, a large- or small-area choice, whether areas may
 * cross field edges, an optional limit on the number of areas with its count, an optimized Z
 * calculation flag, and a Z bottom offset. GetElement writes all seven values as namespaced
 * attributes, and GetInstance requires every one of them. GenDefault supplies the starting values.
 * Every field is a value type, so Clone and ReferClone both produce fully independent memberwise
 * copies.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 要求仕様書で扱うオブジェクト中心方式の設定を定義する
    /// </summary>
    [Serializable]
    public class ObjectCenterParameter : ICloneable
    {
        /// <summary>
        /// XMLの要素名
        /// </summary>
        public const string Element_Name = "ObjectCenterParameter";

        /// <summary>
        /// 並び順
        /// </summary>
        private TargetSortType targetSort;

        /// <summary>
        /// true:大きい解析区画を有効とする
        /// false:小さい解析区画を有効とする
        /// </summary>
        private bool isLargeObjects;

        /// <summary>
        /// false:有効視野境界で描画を抑制する
        /// true:有効視野境界でも描画する
        /// </summary>
        private bool isAllowIntersectingFields;

        /// <summary>
        /// 対象枚数制限を有効にするか
        /// true:採用枚数制限有効
        /// false:採用枚数制限無効
        /// </summary>
        private bool isLimitMaxNumAreas;

        /// <summary>
        /// 表示枚数
        /// </summary>
        private int limitMaxNumAreasCount;

        /// <summary>
        /// 設定書のみ。最適化オブジェクト中心計算を使用するか。
        /// true:最適化オブジェクト中心計算を使用する
        /// </summary>
        private bool isOptimizedZCalculation;

        /// <summary>
        /// 設定書のみ。Z軸最低値側のオフセットの依拠値
        /// </summary>
        private decimal zBottomOffset;

        public TargetSortType TargetSort
        {
            get => targetSort;
            set => targetSort = value;
        }

        public bool IsLargeObjects
        {
            get => isLargeObjects;
            set => isLargeObjects = value;
        }

        public bool IsAllowIntersectingFields
        {
            get => isAllowIntersectingFields;
            set => isAllowIntersectingFields = value;
        }

        public bool IsLimitMaxNumAreas
        {
            get => isLimitMaxNumAreas;
            set => isLimitMaxNumAreas = value;
        }

        /// <summary>
        /// The count is stored and serialized whether or not IsLimitMaxNumAreas is set; GenDefault
        /// gives 10 with the limit off.
        /// </summary>
        public int LimitMaxNumAreasCount
        {
            get => limitMaxNumAreasCount;
            set => limitMaxNumAreasCount = value;
        }

        public bool IsOptimizedZCalculation
        {
            get => isOptimizedZCalculation;
            set => isOptimizedZCalculation = value;
        }

        /// <summary>
        /// The offset is a decimal, which keeps the written text exact rather than rounding it as a
        /// binary floating-point value would.
        /// </summary>
        public decimal ZBottomOffset
        {
            get => zBottomOffset;
            set => zBottomOffset = value;
        }

        /// <summary>
        /// XMLのElementから値を復元する
        /// </summary>
        /// <param name="element">XMLのElement</param>
        /// <returns></returns>
        public static ObjectCenterParameter GetInstance(XElement element)
        {
            // The element must be non-null and carry all seven attributes, because
            // SetValuesFromXElement reads each one without a fallback.
            ObjectCenterParameter objectCenterParameter = new ObjectCenterParameter();
            objectCenterParameter.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return objectCenterParameter;
        }

        /// <summary>
        /// XMLElementを取得する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // The sort type is written by enum member name and the bools as "true" or "false", the
            // forms read back below.
            element.SetAttributeValue(ns + "TargetSort", TargetSort);
            element.SetAttributeValue(ns + "IsLargeObjects", IsLargeObjects);
            element.SetAttributeValue(ns + "IsAllowIntersectingFields", IsAllowIntersectingFields);
            element.SetAttributeValue(ns + "IsLimitMaxNumAreas", IsLimitMaxNumAreas);
            element.SetAttributeValue(ns + "LimitMaxNumAreasCount", LimitMaxNumAreasCount);
            element.SetAttributeValue(ns + "IsOptimizedZCalculation", IsOptimizedZCalculation);
            // The decimal is formatted in invariant XML form, so a value like 1.5 is written with
            // a dot whatever the machine's culture.
            element.SetAttributeValue(ns + "ZBottomOffset", ZBottomOffset);
            return element;
        }

        /// <summary>
        /// XAttribute, XElementから値をセットする
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing TargetSort attribute, or a name that is not a TargetSortType member, stops
            // reading with an exception.
            this.TargetSort = (TargetSortType)Enum.Parse(typeof(TargetSortType), element.Attribute(ns + "TargetSort").Value);
            this.IsLargeObjects = (bool) element.Attribute(ns + "IsLargeObjects");
            this.IsAllowIntersectingFields = (bool) element.Attribute(ns + "IsAllowIntersectingFields");
            this.IsLimitMaxNumAreas = (bool) element.Attribute(ns + "IsLimitMaxNumAreas");
            this.LimitMaxNumAreasCount = (int) element.Attribute(ns + "LimitMaxNumAreasCount");
            this.IsOptimizedZCalculation = (bool) element.Attribute(ns + "IsOptimizedZCalculation");
            // The explicit decimal conversion parses invariant XML number text and throws if the
            // attribute is absent.
            this.ZBottomOffset = (decimal) element.Attribute(ns + "ZBottomOffset");
        }

        /// <summary>
        /// 初期値を生成する
        /// </summary>
        /// <returns></returns>
        public static ObjectCenterParameter GenDefault()
        {
            // The default uses no sorting, favors large areas, suppresses field-edge crossing,
            // leaves the area limit off with a count of 10, enables optimized Z calculation, and
            // uses a zero offset.
            ObjectCenterParameter objectCenterParameter = new ObjectCenterParameter
            {
                TargetSort = TargetSortType.None,
                IsLargeObjects = true,
                IsAllowIntersectingFields = false,
                IsLimitMaxNumAreas = false,
                LimitMaxNumAreasCount = 10,
                IsOptimizedZCalculation = true,
                ZBottomOffset = Convert.ToDecimal(0),
            };

            return objectCenterParameter;
        }

        /// <summary>
        /// プロパティ情報から強いクローンを作成する
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Every field is a value type or enum, so this copy shares nothing with the original.
            return this.MemberwiseClone() as ObjectCenterParameter;
        }

        /// <summary>
        /// プロパティ情報から弱いクローンを作成する
        /// </summary>
        /// <returns></returns>
        public object ReferClone()
        {
            return this.MemberwiseClone() as ObjectCenterParameter;
        }
    }
}
