/*
 * Groups the settings for a deep image response step and maps them to and from one XML element: a
 * delete-train-data flag, a list of input channel numbers, the response groups and a deep learning
 * train setting. GetElement and SetValuesFromXElement must stay symmetric. The flag is an
 * attribute, while the channel list, group list and train setting are child elements whose writing
 * and reading are handed to their own types and to the DeepImageParameter helpers. Clone returns a
 * copy that shares no list or nested setting object with the original.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using Welbetor.LS.PF.ModelCommon;
    
    [Serializable]
    public class DeepImageResponseSetting : ICloneable
    {
        public const string Element_Name = "DeepImageResponseSetting";
        public const string InputChannelList_Element_Name = "InputChannelList";

        /// <summary>
        /// Defaults to true for objects built in code. When read from XML the attribute must be
        /// present, because the bool cast throws on a missing attribute.
        /// </summary>
        private bool deleteTrainData = true;
        public bool DeleteTrainData
        {
            get { return this.deleteTrainData; }
            set { this.deleteTrainData = value; }
        }

        private List<int> inputChannelList = new List<int>();
        public List<int> InputChannelList
        {
            get { return this.inputChannelList; }
            set { this.inputChannelList = value; }
        }

        private ResponseGroupList responseGroupList = new ResponseGroupList();
        public ResponseGroupList ResponseGroupList
        {
            get { return this.responseGroupList; }
            set { this.responseGroupList = value; }
        }

        private DeepLearningTrainSetting deepLearningTrainSetting = new DeepLearningTrainSetting();
        public DeepLearningTrainSetting DeepLearningTrainSetting
        {
            get { return this.deepLearningTrainSetting; }
            set { this.deepLearningTrainSetting = value; }
        }

        //XML 읽어들이는 method
        public static DeepImageResponseSetting GetInstance(XElement element)
        {
            DeepImageResponseSetting ret = new DeepImageResponseSetting();
            ret.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return ret;
        }

        //XML 생성하는 method
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement ret = new XElement(ns + Element_Name);
            ret.SetAttributeValue(ns + "DeleteTrainData", DeleteTrainData);

            ret.Add(DeepImageParameter.GetElementInputChannelList(ns, InputChannelList));

            ret.Add(this.ResponseGroupList.GetElement());
            ret.Add(this.DeepLearningTrainSetting.GetElement());
            return ret;
        }

        //XML 설정하는 method
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.DeleteTrainData = (bool)element.Attribute(ns + "DeleteTrainData");
            // The channel list is found by InputChannelList_Element_Name, so the element name that
            // DeepImageParameter writes in GetElement has to match this constant for a round trip
            // to work.
            this.InputChannelList = DeepImageParameter.GetInstanceInputChannelList(element.Element(ns + DeepImageResponseSetting.InputChannelList_Element_Name));

            this.ResponseGroupList
                = ResponseGroupList.GetInstance(element.Element(ns + ResponseGroupList.Element_Name));
            this.DeepLearningTrainSetting
                = DeepLearningTrainSetting.GetInstance(element.Element(ns + "DeepLearningTrainSetting"));
        }

        public object Clone()
        {
            // MemberwiseClone copies DeleteTrainData and all three references. The lines below
            // then replace each reference with a new object, so edits to the clone's channels,
            // groups or train setting do not reach this instance. DeepLearningTrainSetting must be
            // non-null when Clone is called.
            DeepImageResponseSetting clone = this.MemberwiseClone() as DeepImageResponseSetting;

            clone.InputChannelList = new List<int>();
            foreach (int val in this.InputChannelList)
            {
                clone.InputChannelList.Add(val);
            }

            clone.ResponseGroupList = new ResponseGroupList();
            foreach (ResponseGroup group in this.ResponseGroupList)
            {
                clone.ResponseGroupList.Add(group.Clone() as ResponseGroup);
            }
            clone.DeepLearningTrainSetting = this.DeepLearningTrainSetting.Clone() as DeepLearningTrainSetting;

            return clone;
        }
    }
}
