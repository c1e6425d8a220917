/*
 * Gathers the settings for neurite detection on top of the shared ClassifierParameter fields: a
 * reference region name, detection sizes and thresholds, a pickup count, machine-learning and
 * deep-judgement inputs, and two flags. Every property is a plain pass-through to its field, so
 * values are neither checked nor derived here. It resembles FilamentClassifierParameter, but it
 * has one reference region instead of two sub-regions and adds DeepParameter.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    using Welbetor.LS.PF.Utility;

    /// <summary>
    /// ニューライト認識方法
    /// </summary>
    public class NeuriteClassifierParameter : ClassifierParameter
    {
        /// <summary>
        /// 基準(1階層上)視野
        /// </summary>
        public string ReferenceRegion
        {
            // ReferenceRegion is kept as given, and an empty or unknown name is not rejected here.
            get { return this.referenceRegion; }
            set { this.referenceRegion = value; }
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
        ///ニューライト太さ
        /// </summary>
        public double NeuriteThickness
        {
            // NeuriteThickness and MinBranchLength are doubles with no bounds, so zero or negative
            // values are stored unchanged.
            get { return this.neuriteThickness; }
            set { this.neuriteThickness = value; }
        }

        /// <summary>
        /// 枝最小長
        /// </summary>
        public double MinBranchLength
        {
            get { return this.minBranchLength; }
            set { this.minBranchLength = value; }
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
        /// MLパス
        /// </summary>
        public string Ml
        {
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
            // DeepParameter stays at its type's default until it is set, because nothing here
            // creates it.
            get { return this.deepParameter; }
            set { this.deepParameter = value; }
        }

        /// <summary>
        /// 骨格化
        /// </summary>
        public bool IsSkeleton
        {
            // IsSkeleton and IsEmphasizeSmallObject start false and are set separately from each
            // other.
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
        /// No field has an initializer, so numbers start at zero, flags at false and strings at
        /// null.
        /// </summary>
        private string referenceRegion;
        private double detectFactor;
        private double grayOffset;
        private int pickupNumber;
        private double neuriteThickness;
        private double minBranchLength;
        private double userThreshold;
        private string ml;
        private MLParameter mLParameter;
        private DeepParameter deepParameter;
        private bool isSkeleton;
        private bool isEmphasizeSmallObject;
    }
}
