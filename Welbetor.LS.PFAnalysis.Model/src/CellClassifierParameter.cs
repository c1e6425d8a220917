/*
 * Collects the tuning values for one cell-detection step, on top of the image sources, method
 * choice, range and train flag inherited from ClassifierParameter. Every property passes straight
 * through to its own field, so nothing is validated, clamped or derived here, and a new instance
 * has zero numbers, false flags and null strings. It implements IClassifierParameterD2, as
 * NuclearClassifierParameter does, and the two classes expose the same property names. The four
 * properties marked XmlIgnore live only in memory, because XmlSerializer neither writes nor reads
 * them, so they are empty after loading.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    using System.ComponentModel;
    using System.Xml.Serialization;
    using Welbetor.LS.PF.Utility;

    /// <summary>
    /// 細胞認識方法
    /// </summary>
    public class CellClassifierParameter : ClassifierParameter, IClassifierParameterD2
    {
        /// <summary>
        /// 基準(1階層上)視野
        /// </summary>
        public string ReferenceRegion
        {
            // ReferenceRegion stores a region name as a plain string. It is not checked against
            // anything, so an empty or unknown name is kept as given.
            get { return this.referenceRegion; }
            set { this.referenceRegion = value; }
        }

        /// <summary>
        /// 細胞色素体径
        /// </summary>
        public double CellDiameter
        {
            get { return this.cellDiameter; }
            set { this.cellDiameter = value; }
        }

        /// <summary>
        /// DetectFactor
        /// </summary>
        public double DetectFactor
        {
            get { return this.detectFactor; }
            set { this.detectFactor = value; }
        }

        /// <summary>
        /// GrayOffset
        /// </summary>
        public double GrayOffset
        {
            get { return this.grayOffset; }
            set { this.grayOffset = value; }
        }

        /// <summary>
        /// 切出し数
        /// </summary>
        public int PickupNumber
        {
            // PickupNumber is an int while the sizes around it are doubles. No range is enforced,
            // so zero or negative counts are accepted.
            get { return this.pickupNumber; }
            set { this.pickupNumber = value; }
        }

        /// <summary>
        /// 物体最大径
        /// </summary>
        public double MaxCellDiameter
        {
            get { return this.maxCellDiameter; }
            set { this.maxCellDiameter = value; }
        }

        /// <summary>
        /// 物体最小距離
        /// </summary>
        public double MinCellDistance
        {
            get { return this.minCellDistance; }
            set { this.minCellDistance = value; }
        }

        /// <summary>
        /// 円形度
        /// </summary>
        public double CellRoundnessFactor
        {
            get { return this.cellRoundnessFactor; }
            set { this.cellRoundnessFactor = value; }
        }

        /// <summary>
        /// MLパス
        /// </summary>
        public string Ml
        {
            // Ml keeps a path string, while MLParameter below holds a separate object. Setting one
            // neither fills nor clears the other.
            get { return this.ml; }
            set { this.ml = value; }
        }

        /// <summary>
        /// ML情報
        /// </summary>
        public MLParameter MLParameter
        {
            get { return this.mLParameter; }
            set { this.mLParameter = value; }
        }

        /// <summary>
        /// ディープ判定
        /// </summary>
        public DeepParameter DeepParameter
        {
            // DeepParameter and ExpandDeepParameter are two independent settings. Each stays at
            // its type's default until it is assigned, and neither is filled from the other.
            get { return this.deepParameter; }
            set { this.deepParameter = value; }
        }

        /// <summary>
        /// 分割平均面積判定用ディープ判定
        /// </summary>
        public DeepParameter ExpandDeepParameter
        {
            get { return this.expandDeepParameter; }
            set { this.expandDeepParameter = value; }
        }

        /// <summary>
        /// 分割モード
        /// </summary>
        public KeyDataList DivisionMode
        {
            // DivisionMode uses KeyDataList, the same type as the inherited Method, and is stored
            // as given.
            get { return this.divisionMode; }
            set { this.divisionMode = value; }
        }

        /// <summary>
        /// SplitFactor
        /// </summary>
        public double SplitFactor
        {
            get { return this.splitFactor; }
            set { this.splitFactor = value; }
        }

        /// <summary>
        /// 反復回数
        /// </summary>
        public int Iteration
        {
            get { return this.iteration; }
            set { this.iteration = value; }
        }

        /// <summary>
        /// マスク拡張時使用GrayOffset
        /// </summary>
        public double ExpandGrayOffset
        {
            get { return this.expandGrayOffset; }
            set { this.expandGrayOffset = value; }
        }

        /// <summary>
        /// ユーザ閾値
        /// </summary>
        public double UserThreshold
        {
            get { return this.userThreshold; }
            set { this.userThreshold = value; }
        }

        /// <summary>
        /// 画像端をマスク面積計算から除外する。
        /// </summary>
        public bool IsExcludeEdge
        {
            // IsExcludeEdge and IsExclusiveOfReferenceRegion both start false until set.
            get { return this.isExcludeEdge; }
            set { this.isExcludeEdge = value; }
        }

        /// <summary>
        /// 基準視野とファジー部の排他的論理和
        /// </summary>
        public bool IsExclusiveOfReferenceRegion
        {
            // In NuclearClassifierParameter this property is fixed at false and has no setter.
            // Here it can be set, and it is kept in a field.
            get { return this.isExclusiveOfReferenceRegion; }
            set { this.isExclusiveOfReferenceRegion = value; }
        }

        /// <summary>
        /// XmlIgnore keeps this property and the next three out of XmlSerializer output and input,
        /// and EditorBrowsable(Never) hides them from IntelliSense. After deserialization they are
        /// null until code assigns them.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public string SoureName
        {
            get { return this.soureName; }
            set { this.soureName = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public string SoureName2
        {
            get { return this.soureName2; }
            set { this.soureName2 = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public string SoureName3
        {
            get { return this.soureName3; }
            set { this.soureName3 = value; }
        }

        /// <summary>
        /// MLName is separate from Ml, and neither is filled from the other.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public string MLName
        {
            get { return this.mlName; }
            set { this.mlName = value; }
        }

        /// <summary>
        /// ノイズ除去
        /// </summary>
        public double RemoveNoiseMask
        {
            // RemoveNoiseMask and SmoothMask are doubles with no range check, and each value is
            // stored exactly as given.
            get { return this.removeNoiseMask; }
            set { this.removeNoiseMask = value; }
        }

        /// <summary>
        /// 滑らか化
        /// </summary>
        public double SmoothMask
        {
            get { return this.smoothMask; }
            set { this.smoothMask = value; }
        }

        /// <summary>
        /// 核マスク拡張値
        /// </summary>
        public double ExpandCenterSize
        {
            get { return this.expandCenterSize; }
            set { this.expandCenterSize = value; }
        }

        /// <summary>
        /// 分割検出平均面積倍率
        /// </summary>
        public double SplitRatio
        {
            get { return this.splitRatio; }
            set { this.splitRatio = value; }
        }

        /// <summary>
        /// 分割サイズ
        /// </summary>
        public double DivisionSize
        {
            get { return this.divisionSize; }
            set { this.divisionSize = value; }
        }

        /// <summary>
        /// Backing fields with no initializers: numbers start at zero, bools at false and strings
        /// at null, and the other types at their default.
        /// </summary>
        private string referenceRegion;
        private double cellDiameter;
        private double detectFactor;
        private double grayOffset;
        private int pickupNumber;
        private double maxCellDiameter;
        private double minCellDistance;
        private double cellRoundnessFactor;
        private string ml;
        private MLParameter mLParameter;
        private DeepParameter deepParameter;
        private DeepParameter expandDeepParameter;
        private KeyDataList divisionMode;
        private double splitFactor;
        private int iteration;
        private double expandGrayOffset;
        private double userThreshold;
        private bool isExcludeEdge;
        private bool isExclusiveOfReferenceRegion;
        private string soureName;
        private string soureName2;
        private string soureName3;
        private string mlName;
        private double removeNoiseMask;
        private double smoothMask;
        private double expandCenterSize;
        private double splitRatio;
        private double divisionSize;
    }
}
