/*
 * Groups the training settings: a structure type, two trigger counts and a nested option setting.
 * An instance can be built from a file path through PFSchemaUtil.Load or from an XML element,
 * turned back into an element or a string, and cloned. Every path in and out goes through
 * GetElement or SetValuesFromXElement, and the option setting travels as a child element of this
 * one. DeepImageThresholdSetting owns one instance and delegates to these same methods.
 */
using System;
using System.Text;
using Welbetor.LS.PF.ModelCommon;
using System.Xml.Linq;

namespace Welbetor.LS.PFAnalysis.Model 
{
    /// <summary>
    /// DeepLearningTrainの設定
    /// </summary>
    [Serializable]
    public class DeepLearningTrainSetting : ICloneable
    {
        /// <summary>
        /// XMLのタグ名（DeepLearningTrainSetting）
        /// </summary>
        public const string Element_Name = "DeepLearningTrainSetting";

        /// <summary>
        /// Trainのオプション設定
        /// </summary>
        private DeepLearningTrainOptionSetting optionSetting = new DeepLearningTrainOptionSetting();
        /// <summary>
        /// Created with defaults so that GetElement and Clone, which dereference it, also work
        /// before any XML is read.
        /// </summary>
        public DeepLearningTrainOptionSetting OptionSetting
        {
            get { return this.optionSetting; }
            set { this.optionSetting = value; }
        }

        /// <summary>
        /// 推論対象データの判定タイプ
        /// </summary>
        private DeepLearningStructureType structureType;
        public DeepLearningStructureType StructureType
        {
            get
            {
                return this.structureType;
            }
            set
            {
                this.structureType = value;
            }
        }

        /// <summary>
        /// The defaults of 100 and 200 hold only until XML is read, because SetValuesFromXElement
        /// requires both attributes and overwrites them.
        /// </summary>
        private int saveTrigger = 100;
        public int SaveTrigger
        {
            get { return this.saveTrigger; }
            set { this.saveTrigger = value; }
        }

        private int stopTrigger = 200;
        public int StopTrigger
        {
            get { return this.stopTrigger; }
            set { this.stopTrigger = value; }
        }

        /// <summary>
        /// ファイルパスから初期化
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public static DeepLearningTrainSetting Load(string path)
        {
            // The loaded element goes straight to GetInstance, so it must carry the attributes and
            // the option child that SetValuesFromXElement reads.
            XElement element = PFSchemaUtil.Load(path, true);
            return GetInstance(element);
        }

        /// <summary>
        /// 文字列の取得
        /// </summary>
        /// <returns>文字列</returns>
        public string GetString()
        {
            // Serializes the current values through GetElement and passes the class name to
            // PFSchemaUtil.GetString along with them.
            return PFSchemaUtil.GetString(GetElement(), typeof(DeepLearningTrainSetting).Name);
        }

        /// <summary>
        /// XML要素データから初期化
        /// </summary>
        /// <param name="element">XML要素データ</param>
        public static DeepLearningTrainSetting GetInstance(XElement element)
        {
            DeepLearningTrainSetting setting = new DeepLearningTrainSetting();

            setting.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return setting;
        }

        /// <summary>
        /// XML要素データの取得
        /// </summary>
        /// <returns>XML要素データ</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            // パラメーターを追加
            element.SetAttributeValue(ns + "StructureType", StructureType);
            element.SetAttributeValue(ns + "SaveTrigger", SaveTrigger);
            element.SetAttributeValue(ns + "StopTrigger", StopTrigger);
            // The option setting becomes a child named DeepLearningTrainOptionSetting, the same
            // name SetValuesFromXElement looks up.
            element.Add(OptionSetting.GetElement());

            return element;
        }

        /// <summary>
        /// XML要素データから初期化
        /// </summary>
        /// <param name="element">XML要素データ</param>
        /// <param name="ns">XML名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // StructureType, SaveTrigger and StopTrigger are all required. A missing one throws,
            // because Enum.Parse needs the value and the int casts do not accept a missing
            // attribute.
            this.StructureType = (DeepLearningStructureType)Enum.Parse(typeof(DeepLearningStructureType), element.Attribute(ns + "StructureType").Value);
            this.SaveTrigger = (int)element.Attribute(ns + "SaveTrigger");
            this.StopTrigger = (int)element.Attribute(ns + "StopTrigger");
            // A missing option child makes the option reader fail when it reads attributes from
            // the null element.
            this.OptionSetting = DeepLearningTrainOptionSetting.GetInstance(element.Element(ns + "DeepLearningTrainOptionSetting"));
        }

        /// <summary>
        /// インスタンス複製
        /// </summary>
        /// <returns>インスタンスの新しいコピー</returns>
        public object Clone()
        {
            DeepLearningTrainSetting setting = this.MemberwiseClone() as DeepLearningTrainSetting;
            // The copy gets its own option setting, so a change to the options on one instance
            // does not show in the other.
            setting.OptionSetting = this.OptionSetting.Clone() as DeepLearningTrainOptionSetting;

            return setting;
        }
    }
}
