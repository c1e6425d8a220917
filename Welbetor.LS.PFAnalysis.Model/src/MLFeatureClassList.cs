/*
 * Holds an ordered list of MLFeatureClass items and maps it to one XML element. Reading, writing
 * and cloning of each item are handled by MLFeatureClass.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;


namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 機械学習用クラスを管理するリスト。
    /// </summary>
    [Serializable]
    public class MLFeatureClassList : List<MLFeatureClass>, ICloneable
    {
        /// <summary> エレメント名</summary>
        public const string Element_Name = "MLFeatureClassList";

        /// <summary>
        /// xml要素からオブジェクトを取得する。
        /// </summary>
        /// <param name="element">xml要素</param>
        /// <returns>オブジェクト</returns>
        public static MLFeatureClassList GetInstance(XElement element)
        {
            MLFeatureClassList mLFeatureClassList = new MLFeatureClassList();
            mLFeatureClassList.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return mLFeatureClassList;
        }

        /// <summary>
        /// xml要素を取得する。
        /// </summary>
        /// <returns>xml要素</returns>
        public XElement GetElement(bool lightDataMode = false)
        {
            // An empty list still writes the container element.
            XElement xele = new XElement(PFSchemaUtil.NS + Element_Name);
            foreach (var mLFeatureClass in this)
            {
                // The lightDataMode flag is passed to every item, so in light mode none of the
                // BitmapInfo lists are written.
                xele.Add(mLFeatureClass.GetElement(lightDataMode));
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
            // Only direct children named MLFeatureClass in the schema namespace are read, in
            // document order, and an element without such children gives an empty list.
            foreach (var mLFeatureClassEle in element.Elements(ns + MLFeatureClass.Element_Name))
            {
                this.Add(MLFeatureClass.GetInstance(mLFeatureClassEle));
            }
        }

        /// <summary>
        /// オブジェクトを複製する。
        /// </summary>
        /// <returns>複製したオブジェクト</returns>
        public object Clone()
        {
            MLFeatureClassList mLFeatureClassList = new MLFeatureClassList();
            foreach (var mLFeatureClass in this)
            {
                // Each item is cloned, so the copy's items and their BitmapInfo lists are separate
                // from the source.
                mLFeatureClassList.Add(mLFeatureClass.Clone() as MLFeatureClass);
            }
            return mLFeatureClassList;
        }
    }
}
