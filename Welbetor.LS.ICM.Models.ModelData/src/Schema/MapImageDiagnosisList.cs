/*
 * Keeps an ordered list of MapImageDiagnosis records and a Message string, mapped to a
 * MapImageDiagnosisList element with one MapImageDiagnosis child per item. GetInstance and
 * GetElement mirror each other, and Clone chains them to make a deep copy through XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 自己診断結果(リスト)
    /// </summary>
    [Serializable]
    public class MapImageDiagnosisList : List<MapImageDiagnosis>, ICloneable, ISelfDiagnosisItem
    {
        #region ** 定数 **

        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "MapImageDiagnosisList";

        #endregion ** 定数 **

        #region ** Field **

        /// <summary>
        /// Empty for new lists. It becomes null when a loaded element has no Message attribute, and
        /// is then omitted on write.
        /// </summary>
        private string message = "";

        #endregion ** Field **

        #region ** Property **

        /// <summary>
        /// Message
        /// </summary>
        public string Message { get => message; set => message = value; }

        /// <summary>
        /// 診断リスト要素からアクセスするプロパティを取得するメソッド
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static MapImageDiagnosisList GetInstance(XElement element)
        {
            MapImageDiagnosisList diagList = new MapImageDiagnosisList();
            diagList.SetValuesFromXElement(element, RSSSchemaUtil.NS);
            return diagList;
        }


        /// <summary>
        /// MapImageDiagnosisList要素からアクセスするプロパティを取得するメソッド
        /// </summary>
        /// <returns></returns>
        public System.Xml.Linq.XElement GetElement()
        {
            XNamespace ns = RSSSchemaUtil.NS;
            XElement listElement = new XElement(ns + Element_Name);
            foreach (var item in this)
            {
                // Each item needs a non-null TileImageContrastInfo here, and so does every item
                // that Clone copies.
                listElement.Add(item.GetElement());
            }
            listElement.SetAttributeValue(ns + "Message", Message);
            return listElement;
        }

        /// <summary>
        /// MapImageDiagnosisList要素からアクセスするプロパティを設定するメソッド
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Only direct children with the qualified MapImageDiagnosis name count, taken in
            // document order. A null element throws NullReferenceException.
            foreach (XElement elem in element.Elements(ns + MapImageDiagnosis.Element_Name))
            {
                this.Add(MapImageDiagnosis.GetInstance(elem));
            }
            Message = (string)element.Attribute(ns + "Message");
        }

        /// <summary>
        /// ディープコピー
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // No item is shared with the source: each copied item is rebuilt from its own XML
            // element.
            return MapImageDiagnosisList.GetInstance(this.GetElement());
        }


        #endregion ** Property **
    }
}
