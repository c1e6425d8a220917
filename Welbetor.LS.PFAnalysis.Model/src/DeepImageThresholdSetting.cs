/*
 * Holds the settings for a threshold step that takes images as input: the train type, whether
 * generated inference data is removed after training, the input channel numbers and a nested
 * training setting. GetInstance builds a default instance and then overwrites it from an XML
 * element. GetElement writes the same values back as attributes and child elements in the
 * PFSchemaUtil namespace. Clone returns a copy that shares neither the channel list nor the nested
 * setting with the original.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PF.ModelCommon;
using System.Xml.Linq;

namespace Welbetor.LS.PFAnalysis.Model 
{
    /// <summary>
    /// 画像を入力とする閾値処理の条件設定
    /// </summary>
    [Serializable]
    public class DeepImageThresholdSetting : ICloneable
    {
        /// <summary>
        /// XMLのタグ名（DeepImageThresholdSetting）
        /// </summary>
        public const string Element_Name = "DeepImageThresholdSetting";

        /// <summary>
        /// Name of the child element that SetValuesFromXElement looks up to read the channel
        /// numbers.
        /// </summary>
        public const string InputChannelList_Element_Name = "InputChannelList";

        public const string InputChannelListItem_Element_Name = "Value";

        /// <summary>
        /// TrainType
        /// </summary>
        private DeepImageThresholdTrainType trainType;
        public DeepImageThresholdTrainType TrainType
        {
            get { return this.trainType; }
            set { this.trainType = value; }
        }

        /// <summary>
        /// 学習成功後、生成した推論用データを削除する。
        /// </summary>
        private bool deleteTrainData = true;
        /// <summary>
        /// Starts as true, and SetValuesFromXElement keeps that value when the XML has no
        /// DeleteTrainData attribute.
        /// </summary>
        public bool DeleteTrainData
        {
            get { return this.deleteTrainData; }
            set { this.deleteTrainData = value; }
        }

        /// <summary>
        /// 入力対象のチャネル番号リスト
        /// </summary>
        private List<int> inputChannelList;
        /// <summary>
        /// Starts out null, and Clone keeps it null in the copy until a value is assigned.
        /// </summary>
        public List<int> InputChannelList
        {
            get { return this.inputChannelList; }
            set { this.inputChannelList = value; }
        }

        /// <summary>
        /// 学習の設定
        /// </summary>
        public DeepLearningTrainSetting DeepLearningTrainSetting
        {
            get { return this.deepLearningTrainSetting; }
            set { this.deepLearningTrainSetting = value; }
        }
        /// <summary>
        /// Created with the instance so that GetElement and Clone, which both dereference it, also
        /// work on an instance that never went through GetInstance.
        /// </summary>
        private DeepLearningTrainSetting deepLearningTrainSetting = new DeepLearningTrainSetting();

        /// <summary>
        /// XML要素データから初期化
        /// </summary>
        /// <param name="element">XML要素データ</param>
        public static DeepImageThresholdSetting GetInstance(XElement element)
        {
            DeepImageThresholdSetting deepImageThresholdSetting = new DeepImageThresholdSetting();

            // GetElement writes with the same namespace that is passed here, so an element it
            // produced reads back.
            deepImageThresholdSetting.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return deepImageThresholdSetting;
        }

        /// <summary>
        /// XML要素データの取得
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // An enum is written by its member name, which is the form Enum.Parse expects in
            // SetValuesFromXElement.
            element.SetAttributeValue(ns + "TrainType", TrainType);
            element.SetAttributeValue(ns + "DeleteTrainData", this.DeleteTrainData);
            element.Add(DeepImageParameter.GetElementInputChannelList(ns, InputChannelList));
            // SetValuesFromXElement finds this child by its element name rather than by position,
            // so the order of children does not matter on read.
            element.Add(this.DeepLearningTrainSetting.GetElement());

            return element;
        }

        /// <summary>
        /// XML要素データから初期化
        /// </summary>
        /// <param name="element">XML要素データ</param>
        /// <param name="ns">XML名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // TrainType is required: if the attribute is missing, reading Value on the null
            // attribute throws before any field is set.
            this.TrainType = (DeepImageThresholdTrainType)Enum.Parse(typeof(DeepImageThresholdTrainType), element.Attribute(ns + "TrainType").Value);
            var typeAttribute = element.Attribute(ns + "DeleteTrainData");
            // Only an attribute that is present overwrites the field; the explicit bool cast
            // accepts XML boolean text such as true, false, 1 or 0.
            if (typeAttribute != null)
            {
                this.DeleteTrainData = (bool)element.Attribute(ns + "DeleteTrainData");
            }
            this.InputChannelList = DeepImageParameter.GetInstanceInputChannelList(element.Element(ns + InputChannelList_Element_Name));
            // The DeepLearningTrainSetting child must exist, because the nested reader reads
            // attributes from the element it is given.
            this.DeepLearningTrainSetting = DeepLearningTrainSetting.GetInstance(element.Element(ns + "DeepLearningTrainSetting"));
        }

        /// <summary>
        /// インスタンス複製
        /// </summary>
        /// <returns>インスタンスの新しいコピー</returns>
        public object Clone()
        {
            // MemberwiseClone already copies TrainType and DeleteTrainData; the two reference
            // fields it would otherwise share are replaced below.
            var setting = this.MemberwiseClone() as DeepImageThresholdSetting;
            // A fresh list of the same channel numbers keeps the copy independent. A null
            // InputChannelList stays null in the copy.
            if (this.InputChannelList != null)
            {
                setting.InputChannelList = new List<int>();
                foreach (var num in this.InputChannelList)
                {
                    setting.InputChannelList.Add(num);
                }
            }
            // Cloning the nested setting also gives the copy its own option setting, because
            // DeepLearningTrainSetting.Clone clones that in turn.
            setting.DeepLearningTrainSetting = this.DeepLearningTrainSetting.Clone() as DeepLearningTrainSetting;
            return setting;
        }
    }
}
