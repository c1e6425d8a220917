/*
 * Maps a list of correction collar positions and one motor channel number to and from an XML
 * element in the ICMSchemaUtil.NS namespace. GetInstance builds an empty list and fills it through
 * SetValuesFromXElement. GetElement writes the channel as an attribute, followed by one child per
 * item in list order. Clone copies the channel and each item's own clone, so the copy shares no
 * item objects with the source.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 補正環位置情報のリスト
    /// </summary>
    /// <remarks>
    /// 180 CQV向け機種対応(CX-Interの実装に合わせる形で変更している)
    /// </remarks>
    [Serializable]
    public class CorrectionCollarPositionList : List<CorrectionCollarPosition>, ICloneable
    {
        /// <summary>
        /// XMLのルート要素名
        /// </summary>
        public const string Element_Name = "CorrectionCollarPositionList";

        /// <summary>
        /// Stored as the MotorChannelNumber attribute on the list element rather than on each
        /// position, so every item in the list shares this one channel.
        /// </summary>
        private int motorChannelNumber;
        public int MotorChannelNumber
        {
            get { return motorChannelNumber; }
            set { motorChannelNumber = value; }
        }

        /// <summary>
        /// XMLのエレメントから値を取得する
        /// </summary>
        /// <param name="element">XMLのルート要素</param>
        public static CorrectionCollarPositionList GetInstance(XElement element)
        {
            CorrectionCollarPositionList instance = new CorrectionCollarPositionList();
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
            ele.SetAttributeValue(ns + "MotorChannelNumber", MotorChannelNumber);
            for (int i = 0; i < this.Count; i++)
            {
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
            // The explicit int conversion of XAttribute throws if the attribute is missing, so a
            // list element without MotorChannelNumber cannot be read.
            MotorChannelNumber = (int)element.Attribute(ns + "MotorChannelNumber");
            // Only child elements with this exact name in the namespace become items, in document
            // order. Any other children are skipped, and an element with none yields an empty
            // list.
            IEnumerable<XElement> eles = element.Elements(ns + "CorrectionCollarPosition");
            foreach (XElement ele in eles)
            {
                this.Add(CorrectionCollarPosition.GetInstance(ele));
            }
        }

        public object Clone()
        {
            CorrectionCollarPositionList clone = new CorrectionCollarPositionList();
            clone.motorChannelNumber = this.motorChannelNumber;
            foreach (CorrectionCollarPosition pos in this)
            {
                // Each item is copied through its own Clone, so changing a position in the clone
                // does not change the source list.
                clone.Add((CorrectionCollarPosition)pos.Clone());
            }
            return clone;
        }
    }
}
