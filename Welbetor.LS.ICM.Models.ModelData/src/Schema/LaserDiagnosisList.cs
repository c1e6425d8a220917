/*
 * Keeps an ordered list of LaserDiagnosis records together with ApertureType and Message strings.
 * They map to a LaserDiagnosisList element with those two attributes and one LaserDiagnosis child
 * per item. GetInstance reads the children in document order and GetElement writes them in list
 * order. Clone serializes and reparses, producing an independent copy.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// レーザーに関する自己診断結果(リスト)
    /// </summary>
    [Serializable]
    public class LaserDiagnosisList : List<LaserDiagnosis>, ICloneable, ISelfDiagnosisItem
    {
        #region ** 定数 **

        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "LaserDiagnosisList";

        #endregion ** 定数 **

        #region ** Field **
        /// <summary>
        /// "-" and "" are defaults for new lists only. Loading an element that lacks either
        /// attribute sets that property to null, and GetElement then omits it.
        /// </summary>
        private string apertureType = "-";
        private string message = "";

        #endregion ** Field **

        #region ** Property **

        /// <summary>
        /// ApertureType
        /// </summary>
        public string ApertureType { get => apertureType; set => apertureType = value; }
        /// <summary>
        /// Message
        /// </summary>
        public string Message { get => message; set => message = value; }

        /// <summary>
        /// 診断リスト要素からアクセスするプロパティを取得するメソッド
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static LaserDiagnosisList GetInstance(XElement element)
        {
            LaserDiagnosisList diagList = new LaserDiagnosisList();
            diagList.SetValuesFromXElement(element, RSSSchemaUtil.NS);
            return diagList;
        }

        /// <summary>
        /// LaserDiagnosisList要素からアクセスするプロパティを取得するメソッド
        /// </summary>
        /// <returns></returns>
        public System.Xml.Linq.XElement GetElement()
        {
            XNamespace ns = RSSSchemaUtil.NS;
            XElement listElement = new XElement(ns + Element_Name);
            listElement.SetAttributeValue(ns + "ApertureType", ApertureType);
            listElement.SetAttributeValue(ns + "Message", Message);
            for (int i = 0; i < Count; i++)
            {
                listElement.Add(this[i].GetElement());
            }
            return listElement;
        }

        /// <summary>
        /// LaserDiagnosisList要素からアクセスするプロパティを設定するメソッド
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Because the attributes are read first, a null element throws NullReferenceException
            // before any item is added.
            ApertureType = (string)element.Attribute(ns + "ApertureType");
            Message = (string)element.Attribute(ns + "Message");
            // Only direct children with the qualified LaserDiagnosis name are taken; none gives an
            // empty list.
            foreach (XElement elem in element.Elements(ns + LaserDiagnosis.Element_Name))
            {
                this.Add(LaserDiagnosis.GetInstance(elem));
            }
        }

        /// <summary>
        /// ディープコピー
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // This goes through XML, so any exception that GetElement or GetInstance throws for an
            // item also surfaces here.
            return LaserDiagnosisList.GetInstance(this.GetElement());
        }
        #endregion ** Property **
    }
}
