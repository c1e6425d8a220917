/*
 * A list of SamplingRestrictionParameter items that also carries four fallback values, stored as
 * attributes on the list's own XML element. The fallbacks are a target distance limit, an image
 * area ratio and lower and upper Z limits. GetElement writes the four attributes and then one
 * child per item in list order. SetValuesFromXElement reads the attributes, clears the list and
 * adds an item for every child element. GenDefault adds three preset items and sets the fallbacks
 * from the Default_ constants.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 標本制限パラメーター情報のリスト
    /// </summary>
    [Serializable]
    public class SamplingRestrictionParameterList : List<SamplingRestrictionParameter>
    {
        /// <summary>
        /// The name of the list's own element; the items are its direct children.
        /// </summary>
        public const string Element_Name = "SamplingRestrictionParameterList";

        #region Default const

        /// <summary>デフォルトのTarget位置の制限値[m] ウエルの場合は、ウエルBottomの外接円の直径の中心の外縁から中心まで距離</summary>
        public const decimal Default_Restriction_Distance_Well = 1.0m;

        /// <summary>デフォルトの面積比率[%]</summary>
        public const decimal Default_Image_Area_Scale = 2.0m;

        /// <summary>デフォルトのTarget位置の最小Z座標</summary>
        public const decimal Default_Minimum_Z_Bottom = 15m;

        /// <summary>デフォルトのTarget位置の最大Z座標</summary>
        public const decimal Default_Maximum_Z_Top = 50m;

        #endregion

        /// <summary>清楚ウェル前提のリミットエラー(Target位置の制限値[m])範囲に外れたときの設定値）</summary>
        private decimal defaultRestrictionDistanceWell;

        /// <summary>清楚ウェル前提の面積比率[%]を満たせなかったときの設定値</summary>
        private decimal defaulImageAreaScale;

        /// <summary>Z座標最小値位置取得限界</summary>
        private decimal defaultMinimumZBottom;

        /// <summary>Z座標最大値位置取得限界</summary>
        private decimal defaultMaximumZTop;

        /// <summary>
        /// 清楚ウェル前提のリミットエラー(Target位置の制限値[m])範囲に外れたときの設定値）
        /// </summary>
        public decimal DefaultRestrictionDistanceWell
        {
            get { return this.defaultRestrictionDistanceWell; }
            set { this.defaultRestrictionDistanceWell = value; }
        }

        /// <summary>
        /// 清楚ウェル前提の面積比率[%]を満たせなかったときの設定値
        /// </summary>
        public decimal DefaulImageAreaScale
        {
            get { return this.defaulImageAreaScale; }
            set { this.defaulImageAreaScale = value; }
        }

        /// <summary>Z座標最小値位置取得限界 の取得、設定を行います。</summary>
        public decimal DefaultMinimumZBottom
        {
            get { return this.defaultMinimumZBottom; }
            set { this.defaultMinimumZBottom = value; }
        }

        /// <summary>Z座標最大値位置取得限界 の取得、設定を行います。</summary>
        public decimal DefaultMaximumZTop
        {
            get { return this.defaultMaximumZTop; }
            set { this.defaultMaximumZTop = value; }
        }

        public static SamplingRestrictionParameterList GetInstance(XElement element)
        {
            var result = new SamplingRestrictionParameterList();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "DefaultRestrictionDistanceWell", this.DefaultRestrictionDistanceWell);
            // This attribute name is spelled exactly as the property and as read in
            // SetValuesFromXElement; existing files depend on that spelling.
            element.SetAttributeValue(ns + "DefaulImageAreaScale", this.DefaulImageAreaScale);
            element.SetAttributeValue(ns + "DefaultMinimumZBottom", this.DefaultMinimumZBottom);
            element.SetAttributeValue(ns + "DefaultMaximumZTop", this.DefaultMaximumZTop);

            // Items follow the attributes, one child each, in list order, and load back in the
            // same order.
            foreach (var item in this)
            {
                element.Add(item.GetElement());
            }

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // All four attributes are required; a missing one makes the explicit decimal
            // conversion throw ArgumentNullException.
            this.DefaultRestrictionDistanceWell = (decimal)element.Attribute(ns + "DefaultRestrictionDistanceWell");
            this.DefaulImageAreaScale = (decimal)element.Attribute(ns + "DefaulImageAreaScale");
            this.DefaultMinimumZBottom = (decimal)element.Attribute(ns + "DefaultMinimumZBottom");
            this.DefaultMaximumZTop = (decimal)element.Attribute(ns + "DefaultMaximumZTop");

            // Clearing first makes loading replace the items instead of adding to any already
            // present.
            Clear();

            // Every child element is taken as an item without a name check; this works because the
            // fallback values are attributes, so items are the only children.
            foreach (var item in element.Elements())
            {
                Add(SamplingRestrictionParameter.GetInstance(item));
            }
        }

        /// <summary>初期値を生成する</summary>
        public static SamplingRestrictionParameterList GenDefault()
        {
            SamplingRestrictionParameterList result = new SamplingRestrictionParameterList();

            // The three presets are added in this order, and GetElement writes them in the same
            // order.
            result.Add(SamplingRestrictionParameter.GenDefaultMictoPlate());
            result.Add(SamplingRestrictionParameter.GenDefaultDish());
            result.Add(SamplingRestrictionParameter.GenDefaultDish60());

            // The fallbacks become 1.0 for distance, 2.0 for area ratio, 15 for minimum Z and 50
            // for maximum Z.
            result.DefaultRestrictionDistanceWell = Default_Restriction_Distance_Well;
            result.DefaulImageAreaScale = Default_Image_Area_Scale;
            result.DefaultMinimumZBottom = Default_Minimum_Z_Bottom;
            result.DefaultMaximumZTop = Default_Maximum_Z_Top;

            return result;
        }
    }
}
