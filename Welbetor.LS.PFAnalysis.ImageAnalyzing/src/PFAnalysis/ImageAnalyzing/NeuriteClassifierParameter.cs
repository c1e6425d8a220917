/*
 * Holds neurite detection settings on top of ClassifierParameter: thickness, reference region,
 * sensitivity, gray offset, pickup count, minimum branch length, user threshold, ML and deep
 * settings, and two option flags. Each property only stores and returns its field with no
 * validation, so unset values read as 0, false, or null for strings.
 */
using System;

using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    public class NeuriteClassifierParameter : ClassifierParameter
    {
        /// <summary>
        /// Get/Set 神経突起太さ
        /// </summary>
        private Double neuriteThickness;
        /// <summary>
        /// NeuriteThickness and MinBranchLength are independent doubles; nothing here checks one
        /// against the other.
        /// </summary>
        public Double NeuriteThickness
        {
            get
            {
                return neuriteThickness;
            }

            set
            {
                neuriteThickness = value;
            }
        }
        /// <summary>
        /// Get/Set 排他領域
        /// </summary>
        private String referenceRegion;
        /// <summary>
        /// Unlike CellClassifierParameter, this class has no flag that marks the region as
        /// exclusive; only the name is stored.
        /// </summary>
        public string ReferenceRegion
        {
            get
            {
                return referenceRegion;
            }

            set
            {
                referenceRegion = value;
            }
        }

        /// <summary>
        /// Get/Set 微細感度
        /// </summary>
        private Double detectFactor;
        /// <summary>
        /// Each parameter class keeps its own DetectFactor field; nothing is shared through the
        /// base class.
        /// </summary>
        public Double DetectFactor
        {
            get
            {
                return detectFactor;
            }

            set
            {
                detectFactor = value;
            }
        }

        /// <summary>
        /// Get/Set 輝度オフセット
        /// </summary>
        private Double grayOffset;
        public Double GrayOffset
        {
            get
            {
                return grayOffset;
            }

            set
            {
                grayOffset = value;
            }
        }

        /// <summary>
        /// Get/Set 抽出個数
        /// </summary>
        private int pickupNumber;
        /// <summary>
        /// An int that defaults to 0, with no range check.
        /// </summary>
        public int PickupNumber
        {
            get
            {
                return pickupNumber;
            }

            set
            {
                pickupNumber = value;
            }
        }

        /// <summary>
        /// Get/Set 最小枝長
        /// </summary>
        private Double minBranchLength;
        public Double MinBranchLength
        {
            get
            {
                return minBranchLength;
            }

            set
            {
                minBranchLength = value;
            }
        }

        private Double userThreshold;
        /// <summary>
        /// A double threshold, distinct from the inherited decimal Range; no conversion links the
        /// two.
        /// </summary>
        public Double UserThreshold
        {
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
        /// Get/Set ML設定
        /// </summary>
        private String ml;
        /// <summary>
        /// Ml, MLParameter and DeepParameter are assigned separately, and setting one never fills
        /// in another.
        /// </summary>
        public string Ml
        {
            get
            {
                return ml;
            }

            set
            {
                ml = value;
            }
        }

        /// <summary>
        /// Get/Set ML Parmeter設定
        /// </summary>
        private MLParameter mLParameter;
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
        /// Get/Set Deep Parmeter設定
        /// </summary>
        private DeepParameter deepParameter;
        public DeepParameter DeepParameter
        {
            get
            {
                return this.deepParameter;
            }
            set
            {
                this.deepParameter = value;
            }
        }

        /// <summary>
        /// Get/Set 骨格化オプション
        /// </summary>
        private Boolean isSkeleton;
        /// <summary>
        /// Defaults to false and is independent of IsEmphasizeSmallObject; both can be true at
        /// once.
        /// </summary>
        public Boolean IsSkeleton
        {
            get
            {
                return this.isSkeleton;
            }
            set
            {
                this.isSkeleton = value;
            }
        }

        private Boolean isEmphasizeSmallObject;
        public Boolean IsEmphasizeSmallObject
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
