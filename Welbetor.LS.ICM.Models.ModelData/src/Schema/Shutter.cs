/*
 * Holds a shutter Delay and round-trips it through the Delay attribute of a namespaced Shutter
 * element. GetInstance reads what GetElement writes.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class Shutter:ICloneable
    {
        public const string Element_Name = "Shutter";

        private int delay;

        #region Properties

        public int Delay
        {
            get { return delay; }
            set { delay = value; }
        }
        #endregion

        public static Shutter GetInstance(XElement element)
        {
            Shutter ins = new Shutter();
            ins.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ins;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Delay", Delay);
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Delay is required. A missing attribute throws, and non-integer text throws
            // FormatException.
            Delay = (int)element.Attribute(ns + "Delay");
        }

        public object Clone()
        {
            // The only field is an int, so this shallow copy is fully independent.
            return (Shutter)this.MemberwiseClone();
        }
    }
}
