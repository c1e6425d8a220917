/*
 * Holds an ordered list of correction collar positions tied to one motor channel number, and
 * converts it to and from an XML element in the shared schema namespace. GetInstance builds an
 * empty list and fills it from the element. GetElement writes the channel as a namespace-qualified
 * attribute, followed by one child per item in list order. Clone produces a copy whose items are
 * cloned one by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Class for CorrectionCollarPositionList Element.
    /// </summary>
    [Serializable]
    public class CorrectionCollarPositionList : List<CorrectionCollarPosition>, ICloneable
    {
        /// <summary>
        /// A name of the XML element.
        /// </summary>
        public const string Element_Name = "CorrectionCollarPositionList";

        private int motorChannelNumber;

        /// <summary>
        /// MotorChannelNumber.
        /// </summary>
        public int MotorChannelNumber
        {
            get { return motorChannelNumber; }
            set { motorChannelNumber = value; }
        }

        /// <summary>
        /// Create instance from XElement.
        /// </summary>
        /// <param name="element">XElement.</param>
        /// <returns>CorrectionCollarPositionList.</returns>
        public static CorrectionCollarPositionList GetInstance(XElement element)
        {
            var ret = new CorrectionCollarPositionList();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// Get XElement of this instance.
        /// </summary>
        /// <returns>XElement.</returns>
        public XElement GetElement()
        {
            XNamespace ns = (XNamespace)ICMSchemaUtil.NS;
            var ret = new XElement(ns + CorrectionCollarPositionList.Element_Name);
            ret.SetAttributeValue(ns + "MotorChannelNumber", MotorChannelNumber);
            for (var i = 0; i < this.Count; i++)
            {
                ret.Add(this[i].GetElement());
            }
            return ret;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The explicit int conversion throws if the MotorChannelNumber attribute is missing.
            // The attribute is looked up with the namespace prefix, which matches how GetElement
            // writes it.
            this.MotorChannelNumber = (int)element.Attribute(ns + "MotorChannelNumber");
            // Only children named CorrectionCollarPosition are parsed, in document order. Any
            // other child element is ignored, and a list element with no such children gives an
            // empty list.
            foreach (XElement e in element.Elements(ns + "CorrectionCollarPosition"))
            {
                this.Add(CorrectionCollarPosition.GetInstance(e));
            }
        }

        #region ICloneable メンバ

        /// <summary>
        /// コピーします。
        /// </summary>
        /// <returns>コピーしたオブジェクト。</returns>
        public object Clone()
        {
            var ret = new CorrectionCollarPositionList();
            ret.motorChannelNumber = this.motorChannelNumber;
            foreach (var item in this)
            {
                // Each item goes through its own Clone instead of being added by reference, so the
                // copy holds different item objects from the source.
                ret.Add((CorrectionCollarPosition)item.Clone());
            }
            return ret;
        }
        #endregion

    }
}
