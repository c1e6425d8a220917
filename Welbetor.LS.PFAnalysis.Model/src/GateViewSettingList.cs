/*
 * Keeps an ordered list of GateViewSetting items that is read from and written to a
 * GateViewSettingList XML element, with one child GateViewSetting element per item. The list can
 * be cloned item by item or indexed by name. GetInstance and GetElement hand each item to
 * GateViewSetting's own GetInstance and GetElement.
 */
using Welbetor.LS.PF.ModelCommon;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class GateViewSettingList : List<GateViewSetting>, ICloneable 
    {
        /// <summary>XElement名</summary>
        public const string Element_Name = "GateViewSettingList";
        
        /// <summary>
        /// Builds a name-to-setting map. Dictionary.Add throws ArgumentException if two items share
        /// a Name, and ArgumentNullException if a Name is null.
        /// </summary>
        public Dictionary<string, GateViewSetting> ToDictionary()
        {
            Dictionary<string, GateViewSetting> ret = new Dictionary<string, GateViewSetting>();
            foreach (GateViewSetting item in this)
            {
                ret.Add(item.Name, item);
            }
            return ret;
        }

        /// <summary>
        /// XElementからGateViewSettingListを生成します
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static GateViewSettingList GetInstance(XElement element)
        {
            GateViewSettingList ret = new GateViewSettingList();
            ret.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// GateViewSettingListのXElementを返します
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
            // Only direct children named GateViewSetting in this namespace are read, in document
            // order. Any other children are ignored.
            foreach (XElement item in element.Elements(ns + GateViewSetting.Element_Name))
            {
                this.Add(GateViewSetting.GetInstance(item));
            }
        }

        public object Clone()
        {
            // Each item is cloned through GateViewSetting.Clone, so the new list holds different
            // item instances from this one.
            GateViewSettingList ret = new GateViewSettingList();
            foreach (var item in this)
            {
                ret.Add((GateViewSetting)item.Clone());
            }
            return ret;
        }
    }
}
