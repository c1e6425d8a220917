using System;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Timelaps Event
    /// </summary>
    [Serializable]
    public class TimelapsEvent : ICloneable
    {
        /// <summary>
        /// XElement Name (Can not be change)
        /// </summary>
        public const string Element_Name = "TimelapsEvent";

        /// <summary>
        /// NumberTrigger
        /// </summary>
        private int numberTrigger;
        public int NumberTrigger
        {
            get { return numberTrigger; }
            set { numberTrigger = value; }
        }

        /// <summary>
        /// ChangingInterval
        /// </summary>
        private TimeSpan changingInterval;
        public TimeSpan ChangingInterval
        {
            get { return changingInterval; }
            set { changingInterval = value; }
        }

        /// <summary>
        /// Get instance from XElement
        /// </summary>
        /// <param name="element">XElement to use</param>
        public static TimelapsEvent GetInstance(XElement element)
        {
            TimelapsEvent timeEvent = new TimelapsEvent();
            timeEvent.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return timeEvent;
        }

        /// <summary>
        /// Create XElement
        /// </summary>
        /// <returns>XElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // ChangingInterval is written as the XML TimeSpan form that the TimeSpan cast in
            // SetValuesFromXElement parses back.
            element.SetAttributeValue(ns + "NumberTrigger", this.NumberTrigger);
            element.SetAttributeValue(ns + "ChangingInterval", this.ChangingInterval);
            return element;
        }

        /// <summary>
        /// Set elements from XElement.
        /// </summary>
        /// <param name="element">XElement to use</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Both attributes are required; the explicit casts throw when either is missing.
            this.NumberTrigger = (int)element.Attribute(ns + "NumberTrigger");
            this.ChangingInterval = (TimeSpan)element.Attribute(ns + "ChangingInterval");
        }

        /// <summary>
        /// Clone object
        /// </summary>
        /// <returns>cloned object</returns>
        public object Clone()
        {
            // A shallow copy is enough because both fields are value types.
            return this.MemberwiseClone();
        }
    }
}
