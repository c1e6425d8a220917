/*
 * Holds the grid settings: a field selection mode, a maximum field count per well, a minimum
 * object count, and a threshold flag with a minimum and maximum object count. GetElement writes
 * all six values as namespaced attributes, and GetInstance requires every one of them, so a
 * missing or malformed attribute stops reading with an exception. GenDefault supplies the starting
 * values. Clone and ReferClone both make memberwise copies, which is enough because every field is
 * a value type.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 要求仕様書で扱うグリッド方式の設定を定義する
    /// </summary>
    [Serializable]
    public class GridPatternParameter : ICloneable
    {
        /// <summary>
        /// XMLの要素名
        /// </summary>
        public const string Element_Name = "GridPatternParameter";

        /// <summary>
        /// 表示フィールド選択モード
        /// </summary>
        private GridPatternFieldSelectMode fieldSelectMode;

        /// <summary>
        /// 1ウエルあたりの最大フィールド数
        /// </summary>
        private int maxFieldNumber;

        /// <summary>
        /// 画像表示可能なフィールドとみなす最小の対象物体個数
        /// </summary>
        private int minObjectNumberInWell;

        /// <summary>
        /// 設定書に記載するのみ。1フィールドあたりの陽性対象物体の個数に関する閾値を使用して情報源とするか。
        /// trueの場合、フィールドを1ウエル内で選別する表示設定
        /// </summary>
        private bool isThresholdObjectNumber;

        /// <summary>
        /// 設定書に記載するのみ。
        /// 1フィールドあたりの陽性対象物体の個数に関する最小閾値
        /// </summary>
        private int minThresholdObjectNumber;

        /// <summary>
        /// 設定書に記載するのみ。
        /// 1フィールドあたりの陽性対象物体の個数に関する最大閾値
        /// </summary>
        private int maxThresholdObjectNumber = int.MaxValue;

        /// <summary>
        /// The mode is stored by enum member name and parsed back with Enum.Parse.
        /// </summary>
        public GridPatternFieldSelectMode FieldSelectMode
        {
            get => fieldSelectMode;
            set => fieldSelectMode = value;
        }

        public int MaxFieldNumber
        {
            get => maxFieldNumber;
            set => maxFieldNumber = value;
        }

        public int MinObjectNumberInWell
        {
            get => minObjectNumberInWell;
            set => minObjectNumberInWell = value;
        }

        public bool IsThresholdObjectNumber
        {
            get => isThresholdObjectNumber;
            set => isThresholdObjectNumber = value;
        }

        /// <summary>
        /// GenDefault sets this to 100, while a newly constructed instance starts at 0.
        /// </summary>
        public int MinThresholdObjectNumber
        {
            get => minThresholdObjectNumber;
            set => minThresholdObjectNumber = value;
        }

        /// <summary>
        /// Both the field initializer and GenDefault set int.MaxValue, meaning no upper limit is
        /// configured. That value is written as 2147483647 and reads back exactly.
        /// </summary>
        public int MaxThresholdObjectNumber
        {
            get => maxThresholdObjectNumber;
            set => maxThresholdObjectNumber = value;
        }

        /// <summary>
        /// XMLのElementから値を復元する
        /// </summary>
        /// <param name="element">XMLのElement</param>
        /// <returns></returns>
        public static GridPatternParameter GetInstance(XElement element)
        {
            // Every attribute read by SetValuesFromXElement is required, so the element passed in
            // must be non-null and complete.
            GridPatternParameter gridPatternParameter = new GridPatternParameter();
            gridPatternParameter.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return gridPatternParameter;
        }

        /// <summary>
        /// XMLElementを取得する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // The bool is written as "true" or "false" and each int in decimal digits. The
            // explicit conversions used on read accept these forms.
            element.SetAttributeValue(ns + "FieldSelectMode", FieldSelectMode);
            element.SetAttributeValue(ns + "MaxFieldNumber", MaxFieldNumber);
            element.SetAttributeValue(ns + "MinObjectNumberInWell", MinObjectNumberInWell);
            element.SetAttributeValue(ns + "IsThresholdObjectNumber", IsThresholdObjectNumber);
            element.SetAttributeValue(ns + "MinThresholdObjectNumber", MinThresholdObjectNumber);
            element.SetAttributeValue(ns + "MaxThresholdObjectNumber", MaxThresholdObjectNumber);
            return element;
        }

        /// <summary>
        /// XAttribute, XElementから値をセットする
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing FieldSelectMode attribute, or a value that is not a member name, stops
            // reading with an exception.
            this.FieldSelectMode = (GridPatternFieldSelectMode)Enum.Parse(
                typeof(GridPatternFieldSelectMode), element.Attribute(ns + "FieldSelectMode").Value);
            // The explicit int conversion parses the attribute text and throws if the attribute is
            // absent or the text is not an integer in the Int32 range.
            this.MaxFieldNumber = (int) element.Attribute(ns + "MaxFieldNumber");
            this.MinObjectNumberInWell = (int) element.Attribute(ns + "MinObjectNumberInWell");
            this.IsThresholdObjectNumber = (bool)element.Attribute(ns + "IsThresholdObjectNumber");
            this.MinThresholdObjectNumber = (int)element.Attribute(ns + "MinThresholdObjectNumber");
            this.MaxThresholdObjectNumber = (int)element.Attribute(ns + "MaxThresholdObjectNumber");
        }

        /// <summary>
        /// 初期値を生成する
        /// </summary>
        /// <returns></returns>
        public static GridPatternParameter GenDefault()
        {
            // The default selects by minimum object count, allows at most 10 fields with at least
            // 10 objects, and sets a threshold range of 100 to int.MaxValue with the threshold
            // flag off.
            GridPatternParameter gridPatternParameter = new GridPatternParameter
            {
                FieldSelectMode = GridPatternFieldSelectMode.MinObject,
                MaxFieldNumber = 10,
                MinObjectNumberInWell = 10,
                IsThresholdObjectNumber = false,
                MinThresholdObjectNumber = 100,
                MaxThresholdObjectNumber = int.MaxValue,
            };

            return gridPatternParameter;
        }

        /// <summary>
        /// プロパティ情報から強いクローンを作成する
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // All fields are value types, so the memberwise copy is fully independent; ReferClone
            // gives the same result.
            return this.MemberwiseClone() as GridPatternParameter;
        }

        /// <summary>
        /// プロパティ情報から弱いクローンを作成する
        /// </summary>
        /// <returns></returns>
        public object ReferClone()
        {
            return this.MemberwiseClone() as GridPatternParameter;
        }
    }
}
