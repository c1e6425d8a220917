/*
 * Holds a list of Coord test points and converts it to and from an element in which
 * Coord.GetElement writes each point under the TestPoint name. Reading turns every child element
 * into a Coord through Coord.GetInstance and keeps document order.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>テストポイントの集合</summary>
    [System.Serializable]
    public class SampleContainerTestPointList : List<Coord>
    {
        /// <summary>エレメント名</summary>
        public const string Element_Name = "SampleContainerTestPointList";
        /// <summary>サブエレメント名</summary>
        public const string Sub_Element_Name = "TestPoint";

        /// <summary>XElementインスタンスを取得</summary>
        public static SampleContainerTestPointList GetInstance(XElement element)
        {
            SampleContainerTestPointList retobj = new SampleContainerTestPointList();
            retobj.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return retobj;
        }
        /// <summary>XElementオブジェクトを取得</summary>
        public XElement GetElement()
        {
            XElement retelem = new XElement(ICMSchemaUtil.NS + Element_Name);
            for (int i = 0; i < this.Count; i++)
            {
                retelem.Add(this[i].GetElement( Sub_Element_Name));
            }
            return retelem;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Children are not filtered by name, so any child element, not only TestPoint, is
            // passed to Coord.GetInstance.
            foreach (XElement subelement in element.Elements())
            {
                this.Add(Coord.GetInstance(subelement));
            }
        }
        /// <summary>デフォルトパラメータ生成</summary>
        public static SampleContainerTestPointList GenDefault()
        {
            // The eight defaults come in pairs whose second point is the first shifted by 1000 in
            // both X and Y, for example (-5380, 19760) and (-4380, 20760).
            return new SampleContainerTestPointList()
            {
                new Coord(){ X=-5380, Y=19760 },
                new Coord(){ X=-4380, Y=20760 },
                new Coord(){ X=-7260, Y=13150 },
                new Coord(){ X=-6260, Y=14150 },
                new Coord(){ X=-9860, Y=15300 },
                new Coord(){ X=-8860, Y=16300 },
                new Coord(){ X=-13810, Y=6150 },
                new Coord(){ X=-12810, Y=7150 }
            };
        }
    }
}
