/*
 * Describes a post-processing step by a validity flag, a process type and a feature output setting
 * list. Reading takes the flag and the type from attributes and reads the feature output list only
 * when the type is OutputFeature. Writing always includes the list as a child element. Clone gives
 * the copy its own cloned list.
 */
using System;
using Welbetor.LS.PF.ModelCommon;
using System.Xml.Linq;

namespace Welbetor.LS.PFAnalysis.Model 
{
    /// <summary>
    /// 出力設定
    /// </summary>
    [Serializable]
    public class PostProcess : ICloneable
    {
        /// <summary>
        /// XMLのタグ名（PostProcess）
        /// </summary>
        public const string Element_Name = "PostProcess";

        /// <summary>
        /// 有効フラグ
        /// </summary>
        private bool isValid;
        /// <summary>
        /// 有効フラグ
        /// </summary>
        public bool IsValid
        {
            get
            {
                return this.isValid;
            }
            set
            {
                this.isValid = value;
            }
        }

        /// <summary>
        /// 後処理タイプ
        /// </summary>
        private PostProcessType processType;
        /// <summary>
        /// 後処理タイプ
        /// </summary>
        public PostProcessType ProcessType
        {
            get
            {
                return this.processType;
            }
            set
            {
                this.processType = value;
            }
        }

        /// <summary>
        /// 出力特徴量設定リスト
        /// </summary>
        private OutputFeatureSettingList outputFeatureSettingList = new OutputFeatureSettingList();
        /// <summary>
        /// 出力特徴量設定リスト
        /// </summary>
        public OutputFeatureSettingList OutputFeatureSettingList
        {
            // Created empty, so a PostProcess whose type is not OutputFeature still has a list to
            // write and to clone.
            get
            {
                return this.outputFeatureSettingList;
            }
            set
            {
                this.outputFeatureSettingList = value;
            }
        }

        /// <summary>
        /// XML要素データから初期化
        /// </summary>
        /// <param name="element">XML要素データ</param>
        public static PostProcess GetInstance(XElement element)
        {
            PostProcess postProcess = new PostProcess();

            postProcess.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return postProcess;
        }

        /// <summary>
        /// XML要素データの取得
        /// </summary>
        /// <returns>XML要素データ</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement outputSettingElement = new XElement(ns + Element_Name);
            outputSettingElement.SetAttributeValue(ns + "IsValid", this.IsValid);
            outputSettingElement.SetAttributeValue(ns + "ProcessType", this.ProcessType);
            // The list is written whatever the process type; when such an element is read back
            // with a type other than OutputFeature, this child is ignored.
            outputSettingElement.Add(this.OutputFeatureSettingList.GetElement());

            return outputSettingElement;
        }

        /// <summary>
        /// XML要素データから初期化
        /// </summary>
        /// <param name="element">XML要素データ</param>
        /// <param name="ns">XML名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // IsValid and ProcessType are required, and a missing attribute makes the bool cast or
            // Enum.Parse throw.
            this.IsValid = (bool)element.Attribute(ns + "IsValid");
            this.ProcessType = (PostProcessType)Enum.Parse(typeof(PostProcessType), element.Attribute(ns + "ProcessType").Value);
            // For OutputFeature the child element must be present, because the list reader reads
            // attributes from it; for any other type the list stays the empty default. For
            // example, ProcessType OutputFeature with no OutputFeatureSettingList child fails to
            // load.
            if(this.ProcessType == PostProcessType.OutputFeature)
            {
                this.OutputFeatureSettingList = OutputFeatureSettingList.GetInstance(element.Element(PFSchemaUtil.NS + OutputFeatureSettingList.Element_Name));
            }
        }

        /// <summary>
        /// インスタンス複製
        /// </summary>
        /// <returns>インスタンスの新しいコピー</returns>
        public object Clone()
        {
            PostProcess postProcess = this.MemberwiseClone() as PostProcess;
            // The list is cloned because MemberwiseClone would leave both instances pointing at
            // the same list.
            postProcess.OutputFeatureSettingList = (this.OutputFeatureSettingList.Clone()) as OutputFeatureSettingList;

            return postProcess;
        }
    }
}
