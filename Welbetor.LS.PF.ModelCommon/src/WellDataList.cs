/*
 * Holds an ordered list of WellData together with plate dimensions and a concentration unit,
 * serialized as one "WellDataList" element. GetElement writes the three attributes, then one child
 * per item in list order. SetValuesFromXElement reads the attributes and appends a WellData for
 * each matching child in document order, so item order survives a round trip. Clone copies the
 * attributes and clones each item. ColumnCount and RowCount are stored as given and are not
 * checked against the items' Column and Row values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Welbetor.LS.PF.ModelCommon
{
    /// <summary>
    /// Wellデータリスト
    /// </summary>
    [Serializable]
    public class WellDataList : List<WellData>, ICloneable
    {
        /// <summary>ExperimentInfoにおいて、WellDataリストを表す要素名</summary>
        public const string Element_Name = "WellDataList";

        /// <summary>実験に使用したWellの列数</summary>
        private int columnCount;

        /// <summary>実験に使用したWellの行数。</summary>
        private int rowCount;

        /// <summary>濃度単位</summary>
        private string densityUnit;




        /// <summary>
        /// 実験に使用したWellの列数
        /// </summary>
        public int ColumnCount
        {
            get { return columnCount; }
            set { columnCount = value; }
        }


        /// <summary>
        /// 実験に使用したWellの行数
        /// </summary>
        public int RowCount
        {
            get { return rowCount; }
            set { rowCount = value; }
        }


        /// <summary>
        /// 濃度単位
        /// </summary>
        public string DensityUnit
        {
            get { return densityUnit; }
            set { densityUnit = value; }
        }


        /// <summary>
        /// XElementからのインスタンス生成
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static WellDataList GetInstance(XElement element)
        {
            // A fresh list is filled, so the result contains only the wells found in this element.
            var instance = new WellDataList();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }



        /// <summary>
        /// XML要素生成
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;

            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "ColumnCount", ColumnCount);
            element.SetAttributeValue(ns + "RowCount", RowCount);
            element.SetAttributeValue(ns + "DensityUnit", DensityUnit);

            // Children are appended in index order. A list with zero items writes an element with
            // attributes only.
            for (int i = 0; i < this.Count; i++)
            {
                element.Add(this[i].GetElement());
            }

            return element;
        }

        /// <summary>
        /// XMLデータから値の取得
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // ColumnCount and RowCount are required, and the int casts throw if either is missing
            // or not an integer. DensityUnit may be absent and then becomes null.
            ColumnCount = (int)element.Attribute(ns + "ColumnCount");
            RowCount = (int)element.Attribute(ns + "RowCount");
            DensityUnit = (string)element.Attribute(ns + "DensityUnit");
            
            // Only direct children named WellData in the schema namespace are read. Other child
            // elements are ignored.
            foreach (XElement item in element.Elements(ns + WellData.Element_Name))
            {
                Add(WellData.GetInstance(item));
            }
        }


        public object Clone()
        {
            // This is a deep copy: each WellData is cloned, so changing a well in the copy leaves
            // the original list unchanged.
            WellDataList r = new WellDataList();

            r.RowCount = this.RowCount;
            r.ColumnCount = this.ColumnCount;
            r.DensityUnit = this.DensityUnit;
            foreach (WellData item in this)
            {
                r.Add((WellData)item.Clone());
            }

            return r;
        }
    }
}
