/*
 * Holds the motor resolutions and Z travel limit of an instrument, and maps them to and from a
 * MotorsSpecification XML element whose values are child elements. Three values are required
 * decimals. The correction collar and ND filter resolutions are nullable: GetElement leaves out a
 * null one and SetValuesFromXElement turns an absent one back into null, so absence survives a
 * round trip. Two factories give the ICM and CV1000 defaults.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Class for MotorsSpecification Element.
    /// </summary>
    [Serializable]
    public class MotorsSpecification
    {
        /// <summary>
        /// A name of the XML element.
        /// </summary>
        public const string Element_Name = "MotorsSpecification";

        private decimal xyStageResolution;

        private decimal zMotorResolution;

        private decimal zMotorLimit;
        
        /// <summary>
        /// Null stands for the absence of the MSCorrectionCollarResolution element; no empty
        /// element is ever written for it.
        /// </summary>
        private decimal? msCorrectionCollarResolution;

        private decimal? ndFilterMotorResolution;

        public decimal XYStageResolution
        {
            get { return xyStageResolution; }
            set { xyStageResolution = value; }
        }

        public decimal ZMotorResolution
        {
            get { return zMotorResolution; }
            set { zMotorResolution = value; }
        }

        public decimal ZMotorLimit
        {
            get { return zMotorLimit; }
            set { zMotorLimit = value; }
        }

        public decimal? MSCorrectionCollarResolution
        {
            get { return msCorrectionCollarResolution; }
            set { msCorrectionCollarResolution = value; }
        }

        public decimal? NDFilterMotorResolution
        {
            get { return ndFilterMotorResolution; }
            set { ndFilterMotorResolution = value; }
        }

        /// <summary>
        /// Create instance from XElement.
        /// </summary>
        /// <param name="element">XElement.</param>
        /// <returns>MotorsSpecification.</returns>
        public static MotorsSpecification GetInstance(XElement element)
        {
            var ret = new MotorsSpecification();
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
            var ret = new XElement(ns + MotorsSpecification.Element_Name);
            // Decimal content is written with the XML conversion rules, which use the invariant
            // format, so 23.7 is stored as "23.7" whatever the current culture.
            ret.Add(new XElement(ns + "XYStageResolution", this.XYStageResolution));
            ret.Add(new XElement(ns + "ZMotorResolution", this.ZMotorResolution));
            ret.Add(new XElement(ns + "ZMotorLimit", this.ZMotorLimit));
            if (this.MSCorrectionCollarResolution.HasValue)
            {
                // The element is added only when HasValue is true, so the nullable passed here
                // always carries a value.
                ret.Add(new XElement(ns + "MSCorrectionCollarResolution", this.MSCorrectionCollarResolution));
            }
            if (this.NDFilterMotorResolution.HasValue)
            {
                ret.Add(new XElement(ns + "NDFilterMotorResolution", this.NDFilterMotorResolution));
            }
            return ret;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The explicit decimal conversions throw if a required element is missing or its text
            // is not a valid decimal.
            this.XYStageResolution = (decimal)element.Element(ns + "XYStageResolution");
            this.ZMotorResolution = (decimal)element.Element(ns + "ZMotorResolution");
            this.ZMotorLimit = (decimal)element.Element(ns + "ZMotorLimit");
            XElement mSCorrectionCollarResolutionXE = element.Element(ns + "MSCorrectionCollarResolution");
            // The else branch sets the property to null, so it reflects that the element is
            // absent.
            if (mSCorrectionCollarResolutionXE != null)
            {
                this.MSCorrectionCollarResolution = (decimal)mSCorrectionCollarResolutionXE;
            }
            else
            {
                this.MSCorrectionCollarResolution = null;
            }
            XElement ndFilterMotorResolutionXE = element.Element(ns + "NDFilterMotorResolution");
            if (ndFilterMotorResolutionXE != null)
            {
                this.NDFilterMotorResolution = (decimal)ndFilterMotorResolutionXE;
            }
            else
            {
                this.NDFilterMotorResolution = null;
            }
        }

        /// <summary>
        /// Generate default instance.
        /// </summary>
        /// <returns>MotorsSpecification.</returns>
        public static MotorsSpecification GenDefault_ICM()
        {
            var ret = new MotorsSpecification();
            ret.XYStageResolution = 0.1M;
            ret.ZMotorResolution = 0.1M;
            // The ICM and CV1000 defaults differ only in ZMotorLimit: 23.7 here against 28 for
            // CV1000. Both set the two optional resolutions, so both elements are written on save.
            ret.ZMotorLimit = 23.7M;
            ret.MSCorrectionCollarResolution = 0.0076335877862595419847328244m;
            ret.NDFilterMotorResolution = 0.0076335877862595419847328244m;
            return ret;
        }

        /// <summary>
        /// Generate default instance.
        /// </summary>
        /// <returns>MotorsSpecification.</returns>
        public static MotorsSpecification GenDefault_CV1000()
        {
            var ret = new MotorsSpecification();
            ret.XYStageResolution = 0.1M;
            ret.ZMotorResolution = 0.1M;
            ret.ZMotorLimit = 28M;
            ret.MSCorrectionCollarResolution = 0.0076335877862595419847328244m;
            ret.NDFilterMotorResolution = 0.0076335877862595419847328244m;
            return ret;
        }

    }
}
