/*
 * Holds the settings for a machine-learning pass: window sizes, the intensity and morphology
 * switches with their recognition areas, a gamma weight, and the current feature vectors and class
 * list. GetInstance starts from a default instance and lets SetValuesFromXElement overwrite the
 * attributes and two child lists that GetElement writes, all in the PFSchemaUtil namespace. The
 * lightDataMode flag only reaches the class list in both directions. Clone gives a copy with its
 * own feature-vector and class lists. ParameterClone keeps the scalar settings but starts both
 * lists empty. SaveWidth, DisplayWidth and DisplayInWidth are derived from AverageSizeOut and
 * AverageSizeIn rather than stored.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// Machine Learning Processing Parameter
    /// </summary>
    [Serializable]
    public class MLParameter : ICloneable
    {
        #region Variables
        /// <summary>
        /// XML File Element Name
        /// </summary>
        public const string Element_Name = "MLParameter";
        /// <summary>
        /// 2Dマップの区切りピクセル数の１辺のサイズ
        /// </summary>
        /// <remarks>処理速度優先の場合は画面分割より、小さい値にして2D展開してください。</remarks>
        private int binning = 1;
        /// <summary>
        /// FV検索範囲のサイズ
        /// </summary>
        /// <remarks>測定対象の細胞の大きさ</remarks>
        private int averageSizeOut = 30;
        /// <summary>
        /// FV検索範囲のサイズ
        /// </summary>
        /// <remarks>測定対象の細胞の大きさ</remarks>
        private int averageSizeIn = 15;
        /// <summary>
        /// FV検索範囲のサイズ
        /// </summary>
        /// <remarks>測定対象の細胞の大きさ</remarks>
        private int calculateSize = 30;
        /// <summary>
        /// 強度解析
        /// </summary>
        private bool isIntensity = true;
        /// <summary>
        /// 画素の輝度値に応じた重み付け値
        /// </summary>
        private double gamma = 0.7;
        /// <summary>
        /// 強度解析範囲
        /// </summary>
        private RecognitionArea intensityArea;
        /// <summary>
        /// 形態解析
        /// </summary>
        private bool isMorophology = false;
        /// <summary>
        /// 形態解析範囲
        /// </summary>
        private RecognitionArea morophologyArea;
        /// <summary>
        /// 現在の特徴量の状態
        /// </summary>
        private FeatureVectorList featureVectorList = new FeatureVectorList();
        /// <summary>
        /// 識別クラスリスト
        /// </summary>
        private MLClassList mlClassList = new MLClassList();
        #endregion

        #region Properties
        /// <summary>
        /// 2Dマップの区切りピクセル数の１辺のサイズ
        /// </summary>
        /// <remarks>処理速度優先の場合は画面分割より、小さい値にして2D展開してください。</remarks>
        public int Binning
        {
            get
            {
                return binning;
            }
            set
            {
                binning = value;
            }
        }
        /// <summary>
        /// FV検索範囲のサイズ
        /// </summary>
        /// <remarks>測定対象の細胞の大きさ</remarks>
        public int AverageSizeOut
        {
            get
            {
                return averageSizeOut;
            }
            set
            {
                averageSizeOut = value;
            }
        }
        /// <summary>
        /// FV検索範囲のサイズ
        /// </summary>
        /// <remarks>測定対象の細胞の大きさ</remarks>
        public int AverageSizeIn
        {
            get
            {
                return averageSizeIn;
            }
            set
            {
                averageSizeIn = value;
            }
        }
        /// <summary>
        /// FV検索範囲のサイズ
        /// </summary>
        /// <remarks>測定対象の細胞の大きさ</remarks>
        public int CalculateSize
        {
            get
            {
                return calculateSize;
            }
            set
            {
                calculateSize = value;
            }
        }
        /// <summary>
        /// 強度解析
        /// </summary>
        public bool IsIntensity
        {
            get
            {
                return isIntensity;
            }
            set
            {
                isIntensity = value;
            }
        }
        /// <summary>
        /// 強度解析範囲
        /// </summary>
        public RecognitionArea IntensityArea
        {
            get
            {
                return intensityArea;
            }
            set
            {
                intensityArea = value;
            }
        }
        /// <summary>
        /// 形態解析
        /// </summary>
        public bool IsMorophology
        {
            get
            {
                return isMorophology;
            }
            set
            {
                isMorophology = value;
            }
        }
        /// <summary>
        /// 形態解析範囲
        /// </summary>
        public RecognitionArea MorophologyArea
        {
            get
            {
                return morophologyArea;
            }
            set
            {
                morophologyArea = value;
            }
        }
        /// <summary>
        /// 画素の輝度値に応じた重み付け値
        /// </summary>
        public double Gamma
        {
            get { return gamma; }
            set { gamma = value; }
        }
        /// <summary>
        /// 現在の特徴量の状態
        /// </summary>
        public FeatureVectorList FeatureVectorList
        {
            get { return featureVectorList; }
            // GetElement and Clone call methods on this list without a null check, so it must be
            // non-null when they run.
            set { featureVectorList = value; }
        }
        /// <summary>
        /// 識別クラスリスト
        /// </summary>
        public MLClassList MLClassList
        {
            get { return mlClassList; }
            // Like FeatureVectorList, this must be non-null before GetElement or Clone is called,
            // since both dereference it.
            set { mlClassList = value; }
        }
        /// <summary>
        /// 画像保存範囲
        /// </summary>
        public int SaveWidth
        {
            get
            {
                // AverageSizeOut / 2 is integer division, and the cast truncates after adding 0.5,
                // which rounds the √2-scaled half size. Example with 30: 15 × 1.4142 = 21.21, plus
                // 0.5 gives 21.71, truncated to 21, doubled to 42, plus 2 gives 44. An input of 31
                // also halves to 15 and gives 44, and the result is always even.
                return 2 + (2 * (int)(0.5 + Math.Sqrt(2) * (this.AverageSizeOut / 2)));
            }
        }
        /// <summary>
        /// 表示範囲
        /// </summary>
        public int DisplayWidth
        {
            get
            {
                // Unlike SaveWidth, no scaling is applied, so the display window is exactly the
                // outer averaging size.
                return this.AverageSizeOut;
            }
        }
        /// <summary>
        /// 内側の表示範囲
        /// </summary>
        public int DisplayInWidth
        {
            get
            {
                return this.AverageSizeIn;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// An object creation method from an XElement object.
        /// </summary>
        /// <param name="element"></param>
        /// <returns>An XML element with model data or null if it is not suitable for generating a model.</returns>
        public static MLParameter GetInstance(XElement element, bool lightDataMode = false)
        {
            // Field initialisers supply the defaults, such as binning 1 and outer size 30. Any
            // value the reader assigns replaces them.
            MLParameter parameter = new MLParameter();
            parameter.SetValuesFromXElement(element, PFSchemaUtil.NS, lightDataMode);
            return parameter;
        }

        /// <summary>
        /// Method of converting an object into an XElement object
        /// </summary>
        /// <returns>XElement Object</returns>
        public virtual XElement GetElement(bool lightDataMode = false)
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // Each scalar setting becomes an attribute in the schema namespace.
            // SetValuesFromXElement reads these same names back.
            element.SetAttributeValue(ns + "Binning", this.Binning);
            element.SetAttributeValue(ns + "AverageSizeOut", this.AverageSizeOut);
            element.SetAttributeValue(ns + "AverageSizeIn", this.AverageSizeIn);
            element.SetAttributeValue(ns + "CalculateSize", this.CalculateSize);
            element.SetAttributeValue(ns + "IsIntensity", this.IsIntensity);
            // RecognitionArea is an enum, so this stores its name. That is the form Enum.Parse
            // expects when the file is read back.
            element.SetAttributeValue(ns + "IntensityArea", this.IntensityArea);
            element.SetAttributeValue(ns + "IsMorophology", this.IsMorophology);
            element.SetAttributeValue(ns + "MorophologyArea", this.MorophologyArea);
            // The lists are child elements, and the reader finds them by name. Only MLClassList
            // receives lightDataMode, so the feature vectors are written the same way in either
            // mode.
            element.Add(this.FeatureVectorList.GetElement());
            element.Add(this.MLClassList.GetElement(lightDataMode));
            return element;
        }

        /// <summary>
        /// An object set method from an XElement object.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode)
        {
            // The explicit XAttribute-to-int and bool casts throw if the attribute is absent or
            // its text does not convert. Loading therefore fails on a file lacking any of these
            // attributes, rather than falling back to the defaults.
            this.Binning = (int)element.Attribute(ns + "Binning");
            this.AverageSizeOut = (int)element.Attribute(ns + "AverageSizeOut");
            this.AverageSizeIn = (int)element.Attribute(ns + "AverageSizeIn");
            this.CalculateSize = (int)element.Attribute(ns + "CalculateSize");
            this.IsIntensity = (bool)element.Attribute(ns + "IsIntensity");
            // Enum.Parse here is case-sensitive and throws on an unknown name. Reading .Value
            // throws if the attribute is missing altogether.
            this.IntensityArea = (RecognitionArea)Enum.Parse(typeof(RecognitionArea), element.Attribute(ns + "IntensityArea").Value);
            this.IsMorophology = (bool)element.Attribute(ns + "IsMorophology");
            this.MorophologyArea = (RecognitionArea)Enum.Parse(typeof(RecognitionArea), element.Attribute(ns + "MorophologyArea").Value);
            // The element names are literals that must match what FeatureVectorList.GetElement and
            // MLClassList.GetElement produce, or Element returns null.
            this.FeatureVectorList = FeatureVectorList.GetInstance(element.Element(ns + "FeatureVectorList"));
            this.MLClassList = MLClassList.GetInstance(element.Element(ns + "MLClassList"), lightDataMode);
        }

        /// <summary>
        /// Virtual, like GetElement, so a derived type can extend copying with its own members.
        /// </summary>
        public virtual object Clone()
        {
            // MemberwiseClone copies the ints, bools, double and enums by value, but the two list
            // references would still be shared with the original.
            MLParameter cp = this.MemberwiseClone() as MLParameter;
            // Replacing both references with the lists' own Clone results keeps edits to the
            // copy's lists out of the original.
            cp.FeatureVectorList = this.FeatureVectorList.Clone() as FeatureVectorList;
            cp.MLClassList = this.MLClassList.Clone() as MLClassList;
            return cp;
        }

        /// <summary>
        /// 変数を除くクローン
        /// </summary>
        /// <returns></returns>
        public MLParameter ParameterClone()
        {
            // Same shallow copy as Clone for the scalar settings.
            MLParameter cp = this.MemberwiseClone() as MLParameter;
            // New empty lists are assigned so the copy never shares, or carries, the feature
            // vectors and classes of the source.
            cp.FeatureVectorList = new FeatureVectorList();
            cp.MLClassList = new MLClassList();
            return cp;
        }
        #endregion
    }
}
