/*
 * Holds one integer, StopWaitingTime, which defaults to 10000, and maps it to and from an XML
 * attribute in the PFSchemaUtil.NS namespace.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    using System;
    using System.Linq;
    using System.Xml.Linq;
    using Welbetor.LS.PF.ModelCommon;

    [Serializable()]
    public class TrainProcessSetting : ICloneable
    {
        #region [const]
        public const string Element_Name = "TrainProcessSetting";

        private int stopWaitingTime = 10000;
        #endregion

        #region [public property]
        public int StopWaitingTime
        {
            get { return this.stopWaitingTime; }
            set { this.stopWaitingTime = value; }
        }
        #endregion

        #region [public method]

        //Get Instance from XML element
        public static TrainProcessSetting GetInstance(XElement element)
        {
            TrainProcessSetting ret = new TrainProcessSetting();

            ret.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return ret;

        }

        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement ret = new XElement(ns + Element_Name);

            ret.SetAttributeValue(ns + "StopWaitingTime", this.StopWaitingTime);

            return ret;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The int cast throws if the attribute is missing. The 10000 default therefore applies
            // only to objects built in code or through GenDefault.
            this.StopWaitingTime = (int)element.Attribute(ns + "StopWaitingTime");
        }
        #endregion

        public static TrainProcessSetting GenDefault()
        {
            TrainProcessSetting ret = new TrainProcessSetting();
            // Writes the field directly with the same value the field initializer already gives,
            // so GenDefault matches a plain new object.
            ret.stopWaitingTime = 10000;
            return ret;
        }

        public object Clone()
        {
            // The only field is an int, so the shallow copy is complete.
            TrainProcessSetting clone = this.MemberwiseClone() as TrainProcessSetting;

            return clone;
        }
    }
}
