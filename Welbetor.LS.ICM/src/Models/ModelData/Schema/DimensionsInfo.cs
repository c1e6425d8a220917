/*
 * Holds a min/max range for each of six image axes (W, A, F, T, Z, C) and converts them to and
 * from a DimensionsInfo XML element. Each range is a MinMax<int> that writes and reads its own
 * child element, named after the property through nameof. GetElement can leave out the T range
 * when it builds an element for timelapse conversion comparison. Clone gives the copy new MinMax
 * instances, so changing a range on the copy does not affect the original.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 画像サイズ情報
    /// </summary>
    [Serializable]
    public class DimensionsInfo : ICloneable
    {
        /// <summary>
        /// エレメント名
        /// </summary>
        public const string Element_Name = "DimensionsInfo";

        /// <summary>
        /// 画像の幅
        /// </summary>
        private MinMax<int> w;
        /// <summary>
        /// マルチポイント情報
        /// </summary>
        private MinMax<int> a;
        /// <summary>
        /// スライス情報
        /// </summary>
        private MinMax<int> f;
        /// <summary>
        /// タイムラプス情報
        /// </summary>
        private MinMax<int> t;
        /// <summary>
        /// ステージ位置情報
        /// </summary>
        private MinMax<int> z;
        /// <summary>
        /// チャンネル情報
        /// </summary>
        private MinMax<int> c;

        /// <summary>
        /// 画像の幅情報
        /// </summary>
        public MinMax<int> W { get { return this.w; } set { this.w = value; } }
        /// <summary>
        /// マルチポイント情報
        /// </summary>
        public MinMax<int> A { get { return this.a; } set { this.a = value; } }
        /// <summary>
        /// スライス情報
        /// </summary>
        public MinMax<int> F { get { return this.f; } set { this.f = value; } }
        /// <summary>
        /// タイムラプス情報
        /// </summary>
        public MinMax<int> T { get { return this.t; } set { this.t = value; } }
        /// <summary>
        /// ステージ位置情報
        /// </summary>
        public MinMax<int> Z { get { return this.z; } set { this.z = value; } }
        /// <summary>
        /// チャンネル情報
        /// </summary>
        public MinMax<int> C { get { return this.c; } set { this.c = value; } }
        /// <summary>
        /// ChLabel(CQ1Bでm2500を出力するために使用)
        /// </summary>
        public MinMax<int> ChLabel { get; set; }

        /// <summary>
        /// DimensionsInfo要素クラスを生成
        /// </summary>
        /// <param name="element">LINQ to XMLの要素</param>
        /// <returns>DimensionsInfo要素クラス</returns>
        public static DimensionsInfo GetInstance(XElement element)
        {
            // The new object starts with all six ranges null and gets them only from the element,
            // so the element passed in must not be null.
            DimensionsInfo dimensionsInfo = new DimensionsInfo();
            dimensionsInfo.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return dimensionsInfo;
        }

        /// <summary>
        /// DimensionsInfo要素クラスをXElementにする
        /// </summary>
        /// <param name="isTimelapseConvertCompare">Timelapse変換比較インスタンスか</param>
        /// <returns>DimensionsInfo要素クラスのXElement</returns>
        public XElement GetElement(bool isTimelapseConvertCompare = false)
        {
            // Children are added in the order W, A, F, T, Z, C; the reader looks each one up by
            // name, so this order is not needed for reading back.
            XElement element = new XElement(ICMSchemaUtil.NS + DimensionsInfo.Element_Name);
            element.Add(this.W.GetElement(nameof(this.W)));
            element.Add(this.A.GetElement(nameof(this.A)));
            element.Add(this.F.GetElement(nameof(this.F)));
            // In comparison mode the T range is left out. For example, two instances that differ
            // only in T.Max produce the same element, so a comparison ignores the number of time
            // points.
            if (!isTimelapseConvertCompare)
            {
                element.Add(this.T.GetElement(nameof(this.T)));
            }
            element.Add(this.Z.GetElement(nameof(this.Z)));
            element.Add(this.C.GetElement(nameof(this.C)));

            return element;
        }

        /// <summary>
        /// DimensionsInfo要素クラスのXElementから値を取得し、各プロパティに値をセットする
        /// </summary>
        /// <param name="element">DimensionsInfo要素クラスのXElement</param>
        /// <param name="ns">ICMスキーマの名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // All six children, T included, are read on every call, whatever mode was used to
            // write the element.
            this.W = MinMax<int>.GetInstance(element.Element(ns + nameof(this.W)));
            this.A = MinMax<int>.GetInstance(element.Element(ns + nameof(this.A)));
            this.F = MinMax<int>.GetInstance(element.Element(ns + nameof(this.F)));
            this.T = MinMax<int>.GetInstance(element.Element(ns + nameof(this.T)));
            this.Z = MinMax<int>.GetInstance(element.Element(ns + nameof(this.Z)));
            this.C = MinMax<int>.GetInstance(element.Element(ns + nameof(this.C)));
        }

        /// <summary>
        /// ディープコピーを行い、生成したオブジェクトを返す
        /// </summary>
        /// <returns>ディープコピー後のオブジェクト</returns>
        public Object Clone()
        {
            // MemberwiseClone copies the references, and the following lines replace the six
            // ranges with new MinMax objects copying Min and Max. All six must be non-null,
            // because each one is dereferenced here.
            DimensionsInfo clone = (DimensionsInfo)this.MemberwiseClone();
            clone.W = new MinMax<int>() { Min = this.W.Min, Max = this.W.Max };
            clone.A = new MinMax<int>() { Min = this.A.Min, Max = this.A.Max };
            clone.F = new MinMax<int>() { Min = this.F.Min, Max = this.F.Max };
            clone.T = new MinMax<int>() { Min = this.T.Min, Max = this.T.Max };
            clone.Z = new MinMax<int>() { Min = this.Z.Min, Max = this.Z.Max };
            clone.C = new MinMax<int>() { Min = this.C.Min, Max = this.C.Max };
            return clone;
        }
    }
}
