/*
 * Keeps an ordered list of RegionViewSetting items that is read from and written to a
 * RegionViewSettingList XML element, with one child element per item. The list can be cloned item
 * by item or indexed by a combined key. It mirrors GateViewSettingList, except that ToDictionary
 * keys each item by ParentName and Name together. RegionViewTarget sets ParentName from its own
 * name when it loads the list.
 */
using Welbetor.LS.PF.ModelCommon;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class RegionViewSettingList : List<RegionViewSetting>, ICloneable 
    {
        /// <summary>XElement名</summary>
        public const string Element_Name = "RegionViewSettingList";
        
        public Dictionary<string, RegionViewSetting> ToDictionary()
        {
            Dictionary<string, RegionViewSetting> ret = new Dictionary<string, RegionViewSetting>();
            foreach (RegionViewSetting item in this)
            {
                // The key joins ParentName and Name with no separator, so ParentName "Target1" and
                // Name "R1" give "Target1R1". Keys must be unique after joining, because
                // Dictionary.Add throws ArgumentException on a duplicate. For example, "A" with
                // "BC" and "AB" with "C" both give "ABC".
                ret.Add(item.ParentName + item.Name, item);
            }
            return ret;
        }

        /// <summary>
        /// XElementからRegionViewSettingListを生成します
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static RegionViewSettingList GetInstance(XElement element)
        {
            RegionViewSettingList ret = new RegionViewSettingList();
            ret.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// RegionViewSettingListのXElementを返します
        /// </summary>
        public XElement GetElement()
        {
            XElement ret = new XElement(PFSchemaUtil.NS + Element_Name);
            for (int i = 0; i < this.Count; i++)
            {
                ret.Add(this[i].GetElement());
            }
            return ret;
        }

        /// <summary>
        /// XMLの設定値から表示項目パラメータクラスを設定します。
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {

            // Only direct children named RegionViewSetting in this namespace are read, in document
            // order.
            foreach (XElement item in element.Elements(ns + RegionViewSetting.Element_Name))
            {
                this.Add(RegionViewSetting.GetInstance(item));
            }
        }

        public object Clone()
        {
            // Each item is cloned through RegionViewSetting.Clone, so the new list holds different
            // item instances from this one.
            RegionViewSettingList ret = new RegionViewSettingList();
            foreach (var item in this)
            {
                ret.Add((RegionViewSetting)item.Clone());
            }
            return ret;
        }
    }
}
