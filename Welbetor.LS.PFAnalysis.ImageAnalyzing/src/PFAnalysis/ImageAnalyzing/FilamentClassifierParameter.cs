/*
 * Holds the settings for filament detection on top of the ClassifierParameter base: two sub-region
 * mask names, thickness, sensitivity and offset values, a pickup count, a user threshold, a
 * minimum branch length, ML settings and two option flags. Compared with
 * NeuriteClassifierParameter, it adds the two sub-region masks and has no reference region or
 * DeepParameter. Each property only stores and returns its field, so unset members read as 0,
 * false or null.
 */
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// Derives only from ClassifierParameter, so Src, Src2, Src3, Method, Range and the two mode
    /// flags come from the base.
    /// </summary>
    public class FilamentClassifierParameter : ClassifierParameter
    {
        /// <summary>
        /// 細胞質マスク
        /// </summary>
        private string subRegion1;

        /// <summary>
        /// 核マスク
        /// </summary>
        private string subRegion2;

        /// <summary>
        /// 糸状体太さ
        /// </summary>
        private double filamentThickness;

        /// <summary>
        /// 微細感度
        /// </summary>
        private double detectFactor;

        /// <summary>
        /// 輝度オフセット
        /// </summary>
        private double grayOffset;

        /// <summary>
        /// 抽出個数
        /// </summary>
        private int pickupNumber;

        /// <summary>
        /// ユーザー閾値
        /// </summary>
        private double userThreshold;

        /// <summary>
        /// 最小枝長
        /// </summary>
        private double minBranchLength;

        /// <summary>
        /// ML設定
        /// </summary>
        private string ml;

        /// <summary>
        /// ML Parmeter設定
        /// </summary>
        private MLParameter mLParameter;

        /// <summary>
        /// 骨格化オプション
        /// </summary>
        private bool isSkeleton;

        /// <summary>
        /// 小物体重視オプション
        /// </summary>
        private bool isEmphasizeSmallObject;

        /// <summary>
        /// 細胞質マスクを取得/設定します
        /// </summary>
        public string SubRegion1
        {
            // Returns null until assigned. SubRegion1 and SubRegion2 are separate strings, and
            // setting one never affects the other.
            get
            {
                return this.subRegion1;
            }
            set
            {
                this.subRegion1 = value;
            }
        }

        /// <summary>
        /// 核マスクを取得/設定します
        /// </summary>
        public string SubRegion2
        {
            get
            {
                return this.subRegion2;
            }
            set
            {
                this.subRegion2 = value;
            }
        }

        /// <summary>
        /// 糸状体太さを取得/設定します
        /// </summary>
        public double FilamentThickness
        {
            // No minimum thickness is enforced; if nothing was set, the default 0 is returned.
            get
            {
                return this.filamentThickness;
            }
            set
            {
                this.filamentThickness = value;
            }
        }

        /// <summary>
        /// 微細感度を取得/設定します
        /// </summary>
        public double DetectFactor
        {
            get
            {
                return this.detectFactor;
            }
            set
            {
                this.detectFactor = value;
            }
        }

        /// <summary>
        /// 輝度オフセットを取得/設定します
        /// </summary>
        public double GrayOffset
        {
            get
            {
                return this.grayOffset;
            }
            set
            {
                this.grayOffset = value;
            }
        }

        /// <summary>
        /// 抽出個数を取得/設定します
        /// </summary>
        public int PickupNumber
        {
            // An int that defaults to 0; negative values are kept as written.
            get
            {
                return this.pickupNumber;
            }
            set
            {
                this.pickupNumber = value;
            }
        }

        /// <summary>
        /// ユーザー閾値を取得/設定します
        /// </summary>
        public double UserThreshold
        {
            // Held as a double, while the inherited Range is a MinMax<Decimal>; no conversion
            // between the two happens here.
            get
            {
                return this.userThreshold;
            }
            set
            {
                this.userThreshold = value;
            }
        }

        /// <summary>
        /// 最小枝長を取得/設定します
        /// </summary>
        public double MinBranchLength
        {
            // Stored without being compared to FilamentThickness or any other length.
            get
            {
                return this.minBranchLength;
            }
            set
            {
                this.minBranchLength = value;
            }
        }

        /// <summary>
        /// ML設定を取得/設定します
        /// </summary>
        public string Ml
        {
            // A string kept separately from the MLParameter object below; setting either one
            // leaves the other as it was.
            get
            {
                return this.ml;
            }
            set
            {
                this.ml = value;
            }
        }

        /// <summary>
        /// ML Parmeter設定を取得/設定します
        /// </summary>
        public MLParameter MLParameter
        {
            get
            {
                return this.mLParameter;
            }
            set
            {
                this.mLParameter = value;
            }
        }

        /// <summary>
        /// 骨格化オプションを取得/設定します
        /// </summary>
        public bool IsSkeleton
        {
            // IsSkeleton and IsEmphasizeSmallObject both default to false and can be true
            // together; the class does not make them exclusive.
            get
            {
                return this.isSkeleton;
            }
            set
            {
                this.isSkeleton = value;
            }
        }

        /// <summary>
        /// 小物体重視オプションを取得/設定します
        /// </summary>
        public bool IsEmphasizeSmallObject
        {
            get
            {
                return this.isEmphasizeSmallObject;
            }
            set
            {
                this.isEmphasizeSmallObject = value;
            }
        }
    }
}
