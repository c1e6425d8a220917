/*
 * Keeps an ordered list of DustImageDiagnosis records plus a Message string and maps them to a
 * DustImageDiagnosisList element with one DustImageDiagnosis child per item. GetInstance reads the
 * children in document order and GetElement writes them in list order. Clone chains the two, so
 * the copy is a deep copy made through XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// ゴミに関する自己診断結果(リスト)
    /// </summary>
    [Serializable]
    public class DustImageDiagnosisList : List<DustImageDiagnosis>, ICloneable, ISelfDiagnosisItem
    {
        #region ** 定数 **

        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "DustImageDiagnosisList";

        #endregion ** 定数 **

        #region ** Field **
        /// <summary>
        /// Empty for a new list. Loading an element without a Message attribute sets it to null,
        /// and GetElement then omits the attribute.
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
        public static DustImageDiagnosisList GetInstance(XElement element)
        {
            DustImageDiagnosisList diagList = new DustImageDiagnosisList();
            diagList.SetValuesFromXElement(element, RSSSchemaUtil.NS);
            return diagList;
        }

        /// <summary>
        /// DustImageDiagnosisList要素からアクセスするプロパティを取得するメソッド
        /// </summary>
        /// <returns></returns>
        public System.Xml.Linq.XElement GetElement()
        {
            XNamespace ns = RSSSchemaUtil.NS;
            XElement listElement = new XElement(ns + Element_Name);
            for (int i = 0; i < Count; i++)
            {
                // Each item's GetElement throws if its ContrastInfo is null, so this method, and
                // Clone through it, needs every item to have one.
                listElement.Add(this[i].GetElement());
            }
            listElement.SetAttributeValue(ns + "Message", Message);
            return listElement;
        }

        /// <summary>
        /// DustImageDiagnosisList要素からアクセスするプロパティを設定するメソッド
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Only direct children with the exact qualified DustImageDiagnosis name are read, and
            // any other children are ignored. No match leaves the list empty, and a null element
            // throws NullReferenceException.
            foreach (XElement elem in element.Elements(ns + DustImageDiagnosis.Element_Name))
            {
                this.Add(DustImageDiagnosis.GetInstance(elem));
            }
            Message = (string)element.Attribute(ns + "Message");
        }

        /// <summary>
        /// ディープコピー
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            return DustImageDiagnosisList.GetInstance(this.GetElement());
        }
        #endregion ** Property **
    }
}
