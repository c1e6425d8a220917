/*
 * Holds six MinMax<int> values, W, A, F, T, Z and C, and maps them to and from named child
 * elements of a namespaced XML element. GetInstance fills a new object from those children.
 * GetElement writes them back in W, A, F, T, Z, C order and can leave T out, and ToString formats
 * a count per dimension for logs. Clone rebuilds each of the six from its Min and Max. ChLabel is
 * not touched by GetElement or SetValuesFromXElement.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 次元情報
    /// </summary>
    [Serializable]
    public class DimensionsInfo : ICloneable
    {
        /// <summary>
        /// エレメント名
        /// </summary>
        public const string Element_Name = "DimensionsInfo";

        /// <summary>
        /// X座標情報
        /// </summary>
        private MinMax<int> w;

        /// <summary>
        /// レーン情報
        /// </summary>
        private MinMax<int> a;

        /// <summary>
        /// 視野情報
        /// </summary>
        private MinMax<int> f;

        /// <summary>
        /// タイムフレーム情報
        /// </summary>
        private MinMax<int> t;

        /// <summary>
        /// Z平面情報
        /// </summary>
        private MinMax<int> z;

        /// <summary>
        /// チャンネル情報
        /// </summary>
        private MinMax<int> c;


        /// <summary>
        /// X座標情報
        /// </summary>
        public MinMax<int> W
        {
            get { return w; }
            set { w = value; }
        }

        /// <summary>
        /// レーン情報
        /// </summary>
        public MinMax<int> A
        {
            get { return a; }
            set { a = value; }
        }

        /// <summary>
        /// 視野情報
        /// </summary>
        public MinMax<int> F
        {
            get { return f; }
            set { f = value; }
        }

        /// <summary>
        /// タイムフレーム情報
        /// </summary>
        public MinMax<int> T
        {
            get { return t; }
            set { t = value; }
        }

        /// <summary>
        /// Z平面情報
        /// </summary>
        public MinMax<int> Z
        {
            get { return z; }
            set { z = value; }
        }

        /// <summary>
        /// チャンネル情報
        /// </summary>
        public MinMax<int> C
        {
            get { return c; }
            set { c = value; }
        }

        /// <summary>
        /// チャンネル ラベル（英語）
        /// </summary>
        public MinMax<int> ChLabel { get; set; }

        /// <summary>
        /// ログ出力などに使用する各次元の数量を示す文字列を取得する
        /// </summary>
        /// <returns>各次元の数量を示す文字列</returns>
        public override string ToString()
        {
            // Prints Range + 1 for each dimension in the order W, T, A, F, Z, C, which differs
            // from the XML child order; a dimension whose Range is 0 prints as 1. All six must be
            // non-null or this throws.
            return string.Format("W{0}, T{1}, A{2}, F{3}, Z{4}, C{5}", W.Range + 1, T.Range + 1, A.Range + 1, F.Range + 1, Z.Range + 1, C.Range + 1);
        }


        /// <summary>
        /// インスタンス生成
        /// </summary>
        /// <param name="element"><see cref="DimensionsInfo"/>エレメント</param>
        /// <returns>インスタンス</returns>
        public static DimensionsInfo GetInstance(XElement element)
        {
            var instance = new DimensionsInfo();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// エレメント取得
        /// </summary>
        /// <returns>エレメント</returns>
        public XElement GetElement(bool isTimelapseConvertCompare = false)
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            element.Add(W.GetElement("W"));
            element.Add(A.GetElement("A"));
            element.Add(F.GetElement("F"));
            // Passing true drops the T child, and T is then not read at all, so it may be null.
            // The other five are always written and must be non-null.
            if (!isTimelapseConvertCompare)
            {
                element.Add(T.GetElement("T"));
            }
            element.Add(Z.GetElement("Z"));
            element.Add(C.GetElement("C"));

            return element;
        }

        /// <summary>
        /// リスト要素から値を設定します。
        /// </summary>
        /// <param name="element"><see cref="DimensionsInfo"/>エレメント</param>
        /// <param name="ns">ネームスペース</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Each child is looked up by name in the shared namespace, so child order in the file
            // does not matter.
            W = MinMax<int>.GetInstance(element.Element(ns + "W"));
            A = MinMax<int>.GetInstance(element.Element(ns + "A"));
            F = MinMax<int>.GetInstance(element.Element(ns + "F"));
            T = MinMax<int>.GetInstance(element.Element(ns + "T"));
            Z = MinMax<int>.GetInstance(element.Element(ns + "Z"));
            C = MinMax<int>.GetInstance(element.Element(ns + "C"));
        }

        #region ICloneable メンバ

        /// <summary>
        /// コピーを作成します
        /// </summary>
        /// <returns>このインスタンスと同じ型、同じ値を所有するインスタンスを返します。</returns>
        public object Clone()
        {
            DimensionsInfo instance = this.MemberwiseClone() as DimensionsInfo;
            // Each dimension is rebuilt from only its Min and Max, so the copy does not share
            // these six values with the original. ChLabel keeps whatever MemberwiseClone copied.
            // This throws if any of the six is null.
            instance.W = new MinMax<int> { Min = W.Min, Max = W.Max };
            instance.A = new MinMax<int> { Min = A.Min, Max = A.Max };
            instance.F = new MinMax<int> { Min = F.Min, Max = F.Max };
            instance.T = new MinMax<int> { Min = T.Min, Max = T.Max };
            instance.Z = new MinMax<int> { Min = Z.Min, Max = Z.Max };
            instance.C = new MinMax<int> { Min = C.Min, Max = C.Max };
            return instance;
        }
        #endregion
    }
}
