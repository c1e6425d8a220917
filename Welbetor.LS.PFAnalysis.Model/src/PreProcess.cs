/*
 * Describes one pre-processing step whose ProcessType picks which of three optional settings
 * applies: response, threshold or train-only. Writing, reading and cloning all branch on
 * ProcessType in the same way. Only the matching setting is written to XML, read back or
 * deep-copied, and the other two are dropped on a round trip even when set. Adding a
 * PreProcessType value means extending all three branches together. Reading requires the IsValid
 * and ProcessType attributes, and the chosen setting is then parsed from its named child element.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    using System;
    using System.Xml.Linq;
    
    using Welbetor.LS.PF.ModelCommon;
    
    [Serializable]
    public class PreProcess : ICloneable
    {
        #region [constructor]

        #endregion

        #region [public property]
        public const string Element_Name = "PreProcess";

        private bool isValid;
        public bool IsValid
        {
            get { return this.isValid; }
            set { this.isValid = value; }
        }

        /// <summary>
        /// Decides which setting field is meaningful. All three setting fields start null and
        /// nothing in this type creates them, so the others may well be null.
        /// </summary>
        private PreProcessType processType;
        public PreProcessType ProcessType
        {
            get { return this.processType; }
            set { this.processType = value; }
        }

        private DeepImageResponseSetting deepImageResponseSetting;
        public DeepImageResponseSetting DeepImageResponseSetting
        {
            get { return this.deepImageResponseSetting; }
            set { this.deepImageResponseSetting = value; }
        }

        private DeepImageThresholdSetting deepImageThresholdSetting;
        public DeepImageThresholdSetting DeepImageThresholdSetting
        {
            get { return this.deepImageThresholdSetting; }
            set { this.deepImageThresholdSetting = value; }
        }

        private DeepLearningTrainSetting deepLearningTrainSetting;
        public DeepLearningTrainSetting DeepLearningTrainSetting
        {
            get { return this.deepLearningTrainSetting; }
            set { this.deepLearningTrainSetting = value; }
        }

        #endregion

        #region [public method]

        //XML 읽어들이는 method
        public static PreProcess GetInstance(XElement element)
        {
            PreProcess ret = new PreProcess();
            ret.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return ret;
        }

        //XML 생성하는 method
        public XElement GetElement()
        {
            XElement ret;
            XNamespace ns = PFSchemaUtil.NS;

            ret = new XElement(ns + Element_Name);
            ret.SetAttributeValue(ns + "IsValid", this.IsValid);
            // The enum goes out as its member name, for example DeepImageThreshold, and Enum.Parse
            // in SetValuesFromXElement reads that name back.
            ret.SetAttributeValue(ns + "ProcessType", this.ProcessType);

            // If the chosen setting is null, the element is written with no child. Reading it back
            // then hands a null element to that setting's GetInstance.
            if (this.ProcessType == PreProcessType.DeepImageResponse)
            {
                if (this.DeepImageResponseSetting != null)
                {
                    ret.Add(this.DeepImageResponseSetting.GetElement());
                }
            }
            else if (this.ProcessType == PreProcessType.DeepImageThreshold)
            {
                if (this.DeepImageThresholdSetting != null)
                {
                    ret.Add(this.DeepImageThresholdSetting.GetElement());
                }
            }
            else if (this.ProcessType == PreProcessType.DeepLearningTrainOnly)
            {
                if (this.DeepLearningTrainSetting != null)
                {
                    ret.Add(this.DeepLearningTrainSetting.GetElement());
                }
            }
            return ret;
        }

        //XML 설정하는 method
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The bool cast throws if IsValid is missing. Enum.Parse throws on a missing
            // ProcessType (through .Value on null), on an unknown name, and on a name that differs
            // only in case.
            this.IsValid = (bool)element.Attribute(ns + "IsValid");
            this.ProcessType = (PreProcessType)Enum.Parse(typeof(PreProcessType), element.Attribute(ns + "ProcessType").Value);
            if (ProcessType == PreProcessType.DeepImageResponse)
            {
                this.DeepImageResponseSetting =
                    DeepImageResponseSetting.GetInstance(element.Element(ns + DeepImageResponseSetting.Element_Name));
            }
            else if (ProcessType == PreProcessType.DeepImageThreshold)
            {
                this.DeepImageThresholdSetting =
                    DeepImageThresholdSetting.GetInstance(element.Element(ns + "DeepImageThresholdSetting"));
            }
            else if (ProcessType == PreProcessType.DeepLearningTrainOnly)
            {
                this.DeepLearningTrainSetting =
                    DeepLearningTrainSetting.GetInstance(element.Element(ns + "DeepLearningTrainSetting"));
            }
        }

        /// <summary>
        /// The response, threshold and train settings are cloned deeply. Any other reference stays
        /// shared between the clone and this instance. The response and threshold branches throw
        /// if the chosen setting is null.
        /// </summary>
        public object Clone()
        {
            // For example, a threshold-type step gets its own threshold setting, while a response
            // setting left on it stays the same object in both instances.
            PreProcess clone = this.MemberwiseClone() as PreProcess;

            if (this.ProcessType == PreProcessType.DeepImageResponse)
            {
                clone.DeepImageResponseSetting = this.DeepImageResponseSetting.Clone() as DeepImageResponseSetting;
            }
            else if (this.ProcessType == PreProcessType.DeepImageThreshold)
            {
                clone.DeepImageThresholdSetting = this.DeepImageThresholdSetting.Clone() as DeepImageThresholdSetting;
            }
            else if (this.ProcessType == PreProcessType.DeepLearningTrainOnly && this.DeepLearningTrainSetting != null)
            {
                clone.DeepLearningTrainSetting = this.DeepLearningTrainSetting.Clone() as DeepLearningTrainSetting;
            }

            return clone;
        }
        #endregion
    }
}
