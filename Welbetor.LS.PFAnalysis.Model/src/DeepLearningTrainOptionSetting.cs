/*
 * Carries the option values for deep learning training: automatic batch sizing, batch size,
 * annotation use, crop ratio bounds, label image and weight map use, optimizer type, and whether
 * data is held in memory. GetInstance starts from the field defaults and overwrites only the
 * values found in the XML element. GetElement writes the optimizer type, the in-memory flag and
 * the lower crop ratio as attributes, and Clone returns a shallow copy. DeepLearningTrainSetting
 * owns one instance and reads, writes and clones it as part of its own element.
 */
using System;
using Welbetor.LS.PF.ModelCommon;
using System.Xml.Linq;

namespace Welbetor.LS.PFAnalysis.Model 
{
    /// <summary>
    /// DeepLearningのオプション設定
    /// </summary>
    [Serializable]
    public class DeepLearningTrainOptionSetting : ICloneable
    {
        /// <summary>
        /// XMLのタグ名（DeepLearningTrainOptionSetting）
        /// </summary>
        public const string Element_Name = "DeepLearningTrainOptionSetting";

        /// <summary>
        /// 自動でバッチサイズ調整を行うかどうかのフラグ
        /// </summary>
        private bool isAutoBatch = true;
        public bool IsAutoBatch
        {
            get { return this.isAutoBatch; }
            set { this.isAutoBatch = value; }
        }

        private int batchSize = 5;
        public int BatchSize
        {
            get { return this.batchSize; }
            set { this.batchSize = value; }
        }

        private bool useAnnotation = true;
        public bool UseAnnotation
        {
            get { return this.useAnnotation; }
            set { this.useAnnotation = value; }
        }

        /// <summary>
        /// 切り出しの下限
        /// </summary>
        private decimal minCropRatio = 0.7M;
        /// <summary>
        /// The 0.7 default is the value a loaded instance keeps when the MinCropRatio attribute is
        /// missing.
        /// </summary>
        public decimal MinCropRatio
        {
            get { return this.minCropRatio; }
            set { this.minCropRatio = value; }
        }

        /// <summary>
        /// 切り出しの上限
        /// </summary>
        private decimal maxCropRatio = 1.0M;
        public decimal MaxCropRatio
        {
            get { return this.maxCropRatio; }
            set { this.maxCropRatio = value; }
        }

        private bool useLabelImage = true;
        public bool UseLabelImage
        {
            get { return this.useLabelImage; }
            set { this.useLabelImage = value; }
        }

        private bool useWeightMap = false;
        public bool UseWeightMap
        {
            get { return this.useWeightMap; }
            set { this.useWeightMap = value; }
        }

        /// <summary>
        /// 最適化手法タイプ
        /// </summary>
        private DeepLearningOptimizerType optimizerType;
        public DeepLearningOptimizerType OptimizerType
        {
            get
            {
                return this.optimizerType;
            }
            set
            {
                this.optimizerType = value;
            }
        }

        /// <summary>
        /// データをメモリ上に乗せるかどうかのフラグ
        /// </summary>
        private bool isDataOnMemory = true;
        public bool IsDataOnMemory
        {
            get { return this.isDataOnMemory; }
            set { this.isDataOnMemory = value; }
        }

        /// <summary>
        /// XML要素データから初期化
        /// </summary>
        /// <param name="element">XML要素データ</param>
        public static DeepLearningTrainOptionSetting GetInstance(XElement element)
        {
            DeepLearningTrainOptionSetting deepLearningTrainOptionSetting = new DeepLearningTrainOptionSetting();
            deepLearningTrainOptionSetting.SetValuesFromXElement(element, PFSchemaUtil.NS);

            return deepLearningTrainOptionSetting;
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
            element.SetAttributeValue(ns + "OptimizerType", OptimizerType);
            element.SetAttributeValue(ns + "IsDataOnMemory", IsDataOnMemory);
            // A decimal is written in invariant XML form, so 0.7 stays "0.7" on any machine
            // culture; this matches the decimal cast used when reading.
            element.SetAttributeValue(ns + "MinCropRatio", MinCropRatio);

            return element;
        }

        /// <summary>
        /// XML要素データから初期化
        /// </summary>
        /// <param name="element">XML要素データ</param>
        /// <param name="ns">XML名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // OptimizerType and IsDataOnMemory are required, and a missing attribute makes
            // Enum.Parse or the bool cast throw.
            OptimizerType = (DeepLearningOptimizerType)Enum.Parse(typeof(DeepLearningOptimizerType), element.Attribute(ns + "OptimizerType").Value);
            IsDataOnMemory = (bool)element.Attribute(ns + "IsDataOnMemory");
            var minCropRatioAttribute = element.Attribute(ns + "MinCropRatio");
            // MinCropRatio is optional. For example, an element with only OptimizerType and
            // IsDataOnMemory leaves MinCropRatio at 0.7.
            if (minCropRatioAttribute != null)
            {
                MinCropRatio = (decimal)element.Attribute(ns + "MinCropRatio");
            }
        }

        /// <summary>
        /// インスタンス複製
        /// </summary>
        /// <returns>インスタンスの新しいコピー</returns>
        public object Clone()
        {
            // A shallow copy is complete here because every field is a bool, int, decimal or enum,
            // so no reference is shared.
            return this.MemberwiseClone() as DeepLearningTrainOptionSetting;
        }
    }
}
