/*
 * Holds the settings of each revolver position as a list of ObjectiveLensRevolverOption and
 * converts it to and from an XML element in the ICMSchemaUtil.NS namespace. GetInstance collects
 * one option per matching child element, and GetElement writes one child per option in list order.
 * GenDefaultICM builds the six-position default.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    ///  対物レンズレボルバーの設定情報のリストを表すクラス
    /// </summary>
    [Serializable]
    public class ObjectiveLensRevolverOptionList : List<ObjectiveLensRevolverOption>
    {
        /// <summary>
        /// XMLのルート要素名
        /// </summary>
        public const string Element_Name = "ObjectiveLensRevolverOptionList";

        /// <summary>
        /// XMLのエレメントから値を取得する
        /// </summary>
        /// <param name="element">XMLのルート要素</param>
        public static ObjectiveLensRevolverOptionList GetInstance(XElement element)
        {
            ObjectiveLensRevolverOptionList instance = new ObjectiveLensRevolverOptionList();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// XMLのエレメントを取得する
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement ele = new XElement(ns + Element_Name);
            for (int i = 0; i < this.Count; i++)
            {
                // Items are written in list order with no sorting by Position, so the XML order is
                // whatever order the list holds.
                ele.Add(this[i].GetElement());
            }
            return ele;
        }

        /// <summary>
        /// XMLのエレメントから値を取得する
        /// </summary>
        /// <param name="element">XMLのルート要素</param>
        /// <param name="ns">XML名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Children are matched by ObjectiveLensRevolverOption.Element_Name, the same name each
            // option writes in GetElement, so a list written here reads back with the same items
            // in the same order. Other children are ignored, and no match gives an empty list.
            IEnumerable<XElement> items = element.Elements(ns + ObjectiveLensRevolverOption.Element_Name);
            foreach (XElement item in items)
            {
                this.Add(ObjectiveLensRevolverOption.GetInstance(item));
            }
        }

        public static ObjectiveLensRevolverOptionList GenDefaultICM()
        {
            ObjectiveLensRevolverOptionList list = new ObjectiveLensRevolverOptionList();
            //対物レンズレボルバの6ポジション分の設定をする
            for (int i = 1; i <= 6; i++)
            {
                ObjectiveLensRevolverOption option = new ObjectiveLensRevolverOption();
                option.Position = i;
                option.CanUseWaterImmersionLens = (i >= 5); // 5, 6
                // For example, i = 5 fails i < 5, matches i == 5 and gets index 1, while i = 6
                // gets 2 and i = 1 to 4 get 0. Positions start at 1, not 0.
                option.WaterImmersionLensIndex = ((i < 5) ? 0 : ((i == 5) ? 1 : 2)); // 0, 0, 0, 0, 1, 2
                list.Add(option);
            }
            return list;
        }
    }
}
