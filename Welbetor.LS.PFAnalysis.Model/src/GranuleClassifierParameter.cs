/*
 * Holds the settings for granule detection on top of the shared ClassifierParameter fields. Each
 * property reads and writes its own field with no checks, so a new object has zero sizes and
 * thresholds, false flags and an unset DivisionMode. Unlike the filament, neurite, cell and
 * nuclear classes, it has no pickup count, no region names and no machine-learning inputs.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 粒子認識方法
    /// </summary>
    public class GranuleClassifierParameter : ClassifierParameter
    {
        /// <summary>
        /// 粒子径
        /// </summary>
        public double GranuleDiameter
        {
            get { return this.granuleDiameter; }
            set { this.granuleDiameter = value; }
        }

        /// <summary>
        /// 感度
        /// </summary>
        public double DetectFactor
        {
            get { return this.detectFactor; }
            set { this.detectFactor = value; }
        }

        /// <summary>
        /// 粒子基準輝度
        /// </summary>
        public double GrayOffset
        {
            get { return this.grayOffset; }
            set { this.grayOffset = value; }
        }

        /// <summary>
        /// 分割モード
        /// </summary>
        public KeyDataList DivisionMode
        {
            // DivisionMode and SplitFactor are stored apart, and SplitFactor can be set whichever
            // mode is chosen.
            get { return this.divisionMode; }
            set { this.divisionMode = value; }
        }

        /// <summary>
        /// 分離幅
        /// </summary>
        public double SplitFactor
        {
            get { return this.splitFactor; }
            set { this.splitFactor = value; }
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
        /// 小物体強調
        /// </summary>
        public bool IsEmphasizeSmallObject
        {
            get { return this.isEmphasizeSmallObject; }
            set { this.isEmphasizeSmallObject = value; }
        }

        /// <summary>
        /// 画像端を計算から除外する
        /// </summary>
        public bool IsExcludeEdge
        {
            // IsExcludeEdge starts false, as every bool field here does.
            get { return this.isExcludeEdge; }
            set { this.isExcludeEdge = value; }
        }

        /// <summary>
        /// No field has an initializer, so each starts at its type's default.
        /// </summary>
        private double granuleDiameter;
        private double detectFactor;
        private double grayOffset;
        private KeyDataList divisionMode;
        private double splitFactor;
        private double userThreshold;
        private bool isEmphasizeSmallObject;
        private bool isExcludeEdge;
    }
}
