/*
 * Gathers the settings for filament detection on top of the shared ClassifierParameter fields. Two
 * region names, sizes and thresholds, a pickup count, machine-learning inputs and two flags are
 * each held in their own field and passed through unchanged, with no validation or derived values.
 * Unlike the cell and nuclear classes, it has no deep-parameter, splitting or XmlIgnore members,
 * and it does not implement IClassifierParameterD2.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    using Welbetor.LS.PF.Utility;

    /// <summary>
    /// 線維認識方法
    /// </summary>
    public class FilamentClassifierParameter : ClassifierParameter
    {
        /// <summary>
        /// 基準視野1
        /// </summary>
        public string SubRegion1
        {
            // SubRegion1 and SubRegion2 are independent strings. Either may be null or empty, and
            // neither is checked against the other.
            get { return this.subRegion1; }
            set { this.subRegion1 = value; }
        }

        /// <summary>
        /// 基準視野2
        /// </summary>
        public string SubRegion2
        {
            get { return this.subRegion2; }
            set { this.subRegion2 = value; }
        }

        /// <summary>
        /// 線維太さ
        /// </summary>
        public double FilamentThickness
        {
            get { return this.filamentThickness; }
            set { this.filamentThickness = value; }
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
            get { return this.pickupNumber; }
            set { this.pickupNumber = value; }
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
        /// 枝最小長
        /// </summary>
        public double MinBranchLength
        {
            // MinBranchLength is a double with no lower bound here, so a zero or negative value is
            // stored as given.
            get { return this.minBranchLength; }
            set { this.minBranchLength = value; }
        }

        /// <summary>
        /// MLパス
        /// </summary>
        public string Ml
        {
            // Ml holds a path string while MLParameter holds an object, and the two are set
            // separately.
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
        /// 骨格化
        /// </summary>
        public bool IsSkeleton
        {
            // IsSkeleton and IsEmphasizeSmallObject start false and are independent of each other.
            get { return this.isSkeleton; }
            set { this.isSkeleton = value; }
        }

        /// <summary>
        /// 小物体強調
        /// </summary>
        public bool IsEmphasizeSmallObject
        {
            get { return this.isEmphasizeSmallObject; }
            set { this.isEmphasizeSmallObject = value; }
        }

        /// <summary>
        /// Backing fields without initializers: numbers start at zero, flags at false and strings
        /// at null.
        /// </summary>
        private string subRegion1;
        private string subRegion2;
        private double filamentThickness;
        private double detectFactor;
        private double grayOffset;
        private int pickupNumber;
        private double userThreshold;
        private double minBranchLength;
        private string ml;
        private MLParameter mLParameter;
        private bool isSkeleton;
        private bool isEmphasizeSmallObject;
    }
}
