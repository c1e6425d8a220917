/*
 * Wraps a RegionClassList as the single child of a RegionParameter XML element, with conversion in
 * both directions and a deep copy through the list's own Clone.
 */
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 細胞領域パラメーター
    /// </summary>
    [System.Serializable]
    public class RegionParameter:System.ICloneable
    {
        public const string Element_Name = "RegionParameter";
        /// <summary>
        /// 物体情報
        /// </summary>
        private RegionClassList regionClassList;

        /// <summary>
        /// 物体情報
        /// </summary>
        public RegionClassList RegionClassList { get => regionClassList; set => regionClassList = value; }

        public RegionParameter()
        {
            regionClassList = new RegionClassList();
        }

        public static RegionParameter GetInstance(XElement element)
        {
            var res = new RegionParameter();
            res.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return res;
        }
        public virtual XElement GetElement()
        {
            var ns = PFSchemaUtil.NS;
            var name = Element_Name;
            var res = new XElement(ns +name);
            res.Add(this.RegionClassList.GetElement());
            return res;
        }
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The RegionClassList child is required: without it element.Element returns null and
            // RegionClassList.GetInstance fails on it.
            this.RegionClassList = RegionClassList.GetInstance(element.Element(ns + RegionClassList.Element_Name));
        }

        public virtual object Clone()
        {
            // MemberwiseClone keeps the runtime type, so a derived class calling this still gets
            // an object of its own type; the list is then replaced by a copy.
            var res = this.MemberwiseClone() as RegionParameter;
            res.RegionClassList = this.RegionClassList.Clone() as RegionClassList;
            return res;
        }
    }
}
