/*
 * Holds three decimal wait-time settings and converts them to and from a single namespaced XML
 * element. GetInstance first builds an object with default values, then overwrites every property
 * from the element's attributes. GetElement writes those same three attributes back out, so each
 * can read what the other writes.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class SequentialAcquisitionWaitParameter
    {
        public SequentialAcquisitionWaitParameter() { }

        public const string Element_Name = "SequentialAcquisitionWaitParameter";

        /// <summary>
        /// These initializers supply the defaults: 2, 5 and 0.5.
        /// </summary>
        private decimal thresholdPostProcessTime = 2m;
        public decimal ThresholdPostProcessTime
        {
            set { thresholdPostProcessTime = value; }
            get { return thresholdPostProcessTime; }
        }

        private decimal waitTimeOrAboveThreshold = 5m;
        public decimal WaitTimeOrAboveThreshold
        {
            set { waitTimeOrAboveThreshold = value; }
            get { return waitTimeOrAboveThreshold; }
        }

        private decimal waitTimeBelowThreshold = 0.5m;
        public decimal WaitTimeBelowThreshold
        {
            set { waitTimeBelowThreshold = value; }
            get { return waitTimeBelowThreshold; }
        }

        /// <summary>
        /// Every attribute must be present, because SetValuesFromXElement throws rather than
        /// keeping a default for a missing one.
        /// </summary>
        public static SequentialAcquisitionWaitParameter GetInstance(XElement element)
        {
            SequentialAcquisitionWaitParameter result = new SequentialAcquisitionWaitParameter();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement result = new XElement(ns + Element_Name);
            // The attribute names are qualified with the same namespace that SetValuesFromXElement
            // reads from. Decimals are written in invariant XML form, so 0.5 becomes "0.5".
            result.SetAttributeValue(ns + "ThresholdPostProcessTime", ThresholdPostProcessTime);
            result.SetAttributeValue(ns + "WaitTimeOrAboveThreshold", WaitTimeOrAboveThreshold);
            result.SetAttributeValue(ns + "WaitTimeBelowThreshold", WaitTimeBelowThreshold);
            return result;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The explicit decimal cast throws ArgumentNullException when the attribute is absent.
            // It throws FormatException when the text is not a valid XML decimal.
            ThresholdPostProcessTime = (decimal)element.Attribute(ns + "ThresholdPostProcessTime");
            WaitTimeOrAboveThreshold = (decimal)element.Attribute(ns + "WaitTimeOrAboveThreshold");
            WaitTimeBelowThreshold = (decimal)element.Attribute(ns + "WaitTimeBelowThreshold");
        }

        /// <summary>
        /// Returns the same values the field initializers give.
        /// </summary>
        public static SequentialAcquisitionWaitParameter GenDefault()
        {
            return new SequentialAcquisitionWaitParameter
            {
                ThresholdPostProcessTime = 2,
                WaitTimeOrAboveThreshold = 5,
                WaitTimeBelowThreshold = 0.5m
            };
        }
    }
}
