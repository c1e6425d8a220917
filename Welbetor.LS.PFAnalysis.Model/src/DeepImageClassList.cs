/*
 * Holds an ordered list of DeepImageClass items and maps it to one XML element whose children are
 * the items' own elements. Reading and writing delegate each item to DeepImageClass, and cloning
 * copies every item. Equality is checked item by item in list order, so two lists with the same
 * classes in a different order are unequal, although their hash codes match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;


namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 深層学習用クラスを管理するリスト。
    /// </summary>
    [Serializable]
    public class DeepImageClassList : List<DeepImageClass>, IEquatable<DeepImageClassList>, ICloneable
    {
        /// <summary> エレメント名</summary>
        public const string Element_Name = "DeepImageClassList";

        /// <summary>
        /// xml要素からオブジェクトを取得する。
        /// </summary>
        /// <param name="element">xml要素</param>
        /// <returns>オブジェクト</returns>
        public static DeepImageClassList GetInstance(XElement element)
        {
            DeepImageClassList deepImageClassList = new DeepImageClassList();
            deepImageClassList.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return deepImageClassList;
        }

        /// <summary>
        /// xml要素を取得する。
        /// </summary>
        /// <returns>xml要素</returns>
        public XElement GetElement()
        {
            // An empty list still produces the container element with no children, and that
            // element reads back as an empty list.
            XElement xele = new XElement(PFSchemaUtil.NS + Element_Name);
            foreach (var deepImageClass in this)
            {
                xele.Add(deepImageClass.GetElement());
            }
            return xele;
        }

        /// <summary>
        /// xml要素からオブジェクトの属性を設定する。
        /// </summary>
        /// <param name="element">xml要素</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Only direct children named DeepImageClass in the schema namespace are read, in
            // document order, and any other children are ignored. Items are appended to whatever
            // the list already holds, which is nothing when this is called from GetInstance.
            foreach (var deepImageClassEle in element.Elements(ns + DeepImageClass.Element_Name))
            {
                this.Add(DeepImageClass.GetInstance(deepImageClassEle));
            }
        }

        /// <summary>
        /// オブジェクトを複製する。
        /// </summary>
        /// <returns>複製したオブジェクト</returns>
        public object Clone()
        {
            DeepImageClassList deepImageClassList = new DeepImageClassList();
            foreach (var deepImageClass in this)
            {
                // Each item is cloned, so editing a class in the copy does not change the original
                // list's class.
                deepImageClassList.Add(deepImageClass.Clone() as DeepImageClass);
            }
            return deepImageClassList;
        }

        /// <summary>
        /// ハッシュコードを取得する。
        /// </summary>
        /// <returns>ハッシュコード</returns>
        public override int GetHashCode()
        {
            // Combines the count with every item's hash by XOR, so the result does not depend on
            // order. This stays consistent with Equals, because equal lists hold equal items.
            // Example: two items with hashes 5 and 3 give 2 ^ 5 ^ 3 = 4.
            int hash = this.Count.GetHashCode();
            foreach (var item in this)
            {
                hash ^= item.GetHashCode();
            }
            return hash;
        }

        /// <summary>
        /// 等価演算
        /// </summary>
        /// <param name="obj">オブジェクト</param>
        /// <returns>判定結果</returns>
        public override bool Equals(object obj)
        {
            return obj != null &&
                obj is DeepImageClassList &&
                this.Equals(obj as DeepImageClassList);
        }

        /// <summary>
        /// 等価演算
        /// </summary>
        /// <param name="other">オブジェクト</param>
        /// <returns>判定結果</returns>
        public bool Equals(DeepImageClassList other)
        {
            // The count is checked here and again in CheckList, and CheckList is only reached with
            // both lists non-null.
            return other != null &&
                this.Count == other.Count &&
                CheckList(this, other);
        }

        /// <summary>
        /// 深層学習用クラスリストの比較
        /// </summary>
        /// <param name="item1"></param>
        /// <param name="item2"></param>
        /// <returns> true=一致</returns>
        public bool CheckList(DeepImageClassList item1, DeepImageClassList item2)
        {
            // Two null lists count as equal, and exactly one null list makes the pair unequal.
            if (item1 == null && item2 == null)
            {
                return true;
            }
            else if ((item1 != null && item2 == null) || (item1 == null && item2 != null))
            {
                return false;
            }

            // リストの件数
            if (item1.Count != item2.Count)
            { return false; }

            // リストの値
            bool retbool = true;
            for (int i = 0; i < item1.Count; i++)
            {
                // object.Equals handles null items and otherwise calls DeepImageClass.Equals, so
                // the items at each index are compared by value.
                if (!object.Equals(item1[i], item2[i]))
                { retbool = false; break; }
            }

            return retbool;
        }
    }
}
