/*
 * A list of RegionClass items that converts to and from an XML element with one RegionClass child
 * per item, in list order, and clones item by item.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;


namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 領域情報のリスト
    /// </summary>
    [System.Serializable]
    public class RegionClassList : List<RegionClass>, System.ICloneable
    {
        public const string Element_Name = "RegionClassList";
        public static RegionClassList GetInstance(XElement element)
        {
            var res = new RegionClassList();
            res.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return res;
        }
        public XElement GetElement()
        {
            var ns = PFSchemaUtil.NS;
            var res = new XElement(ns + Element_Name);
            foreach (var r in this)
            {
                res.Add(r.GetElement());
            }
            return res;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            foreach (var e in element.Elements(ns + RegionClass.Element_Name))
            {
                this.Add(RegionClass.GetInstance(e));
            }
        }
        public object Clone()
        {
            // A new list is built instead of using MemberwiseClone, which would share the
            // underlying item storage; each region is cloned as well, so polygons are not shared
            // either.
            var res = new RegionClassList();
            foreach (var r in this)
                res.Add((RegionClass)r.Clone());
            return res;
        }
    }
}
