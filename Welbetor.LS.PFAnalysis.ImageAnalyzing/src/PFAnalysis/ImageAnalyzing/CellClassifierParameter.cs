/*
 * Holds the settings for cell detection as plain fields behind get/set properties, added to the
 * source, method, range and mode fields inherited from ClassifierParameter. No setter validates,
 * converts or rounds, so a value read back is the one last written. An instance that is never
 * written keeps the type defaults: 0 for numbers, false for flags and null for strings. Nothing
 * ties related values together, such as the two diameters or the two deep parameter slots, so any
 * such rule must be checked by the code that fills or reads the object.
 */
using System;

using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// Implements IClassifierParameterD2 as well as the abstract base; the other parameter classes
    /// here derive from the base alone.
    /// </summary>
    public class CellClassifierParameter : ClassifierParameter, IClassifierParameterD2
    {
        /// <summary>
        /// Get/Set 排他領域
        /// </summary>
        private String referenceRegion;
        /// <summary>
        /// Independent of the IsExclusiveOfReferenceRegion flag further down: setting one never
        /// changes the other, so a caller that relies on both has to set both.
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
        /// Get/Set 細胞径
        /// </summary>
        private Double cellDiameter;
        /// <summary>
        /// No lower bound is applied, so 0 (the default) or a negative diameter is stored as given.
        /// MaxCellDiameter is a separate field, and no order between the two is enforced.
        /// </summary>
        public Double CellDiameter
        {
            get
            {
                return cellDiameter;
            }

            set
            {
                cellDiameter = value;
            }
        }

        /// <summary>
        /// Get/Set 微細感度
        /// </summary>
        private Double detectFactor;
        /// <summary>
        /// The filament, granule and neurite parameter classes each declare their own DetectFactor
        /// field; the value is not shared through the base class.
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
        /// <summary>
        /// ExpandGrayOffset further down is a separate field, so changing this one leaves that one
        /// at its old value.
        /// </summary>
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
        /// An int that defaults to 0 with no range check, so 0 or a negative count reaches the
        /// reader unchanged.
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
        /// Get/Set 抽出個数2
        /// </summary>
        private int pickupNumber2;
        /// <summary>
        /// Independent of PickupNumber; the setter of either one leaves the other untouched.
        /// </summary>
        public int PickupNumber2
        {
            get
            {
                return pickupNumber2;
            }

            set
            {
                pickupNumber2 = value;
            }
        }

        /// <summary>
        /// Get/Set  最大細胞径
        /// </summary>
        private Double maxCellDiameter;
        public Double MaxCellDiameter
        {
            get
            {
                return maxCellDiameter;
            }

            set
            {
                maxCellDiameter = value;
            }
        }

        /// <summary>
        /// Get/Set 最小細胞間距離
        /// </summary>
        private Double minCellDistance;
        public Double MinCellDistance
        {
            get
            {
                return minCellDistance;
            }

            set
            {
                minCellDistance = value;
            }
        }

        /// <summary>
        /// Get/Set 細胞丸み割合
        /// </summary>
        private Double cellRoundnessFactor;
        public Double CellRoundnessFactor
        {
            get
            {
                return cellRoundnessFactor;
            }

            set
            {
                cellRoundnessFactor = value;
            }
        }

        /// <summary>
        /// Get/Set ML設定
        /// </summary>
        private String ml;
        /// <summary>
        /// A string kept apart from the MLParameter object and the MLName string; the three are
        /// assigned separately and never derived from one another.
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
        /// <summary>
        /// DeepParameter and ExpandDeepParameter share a type but not a field, so assigning one
        /// leaves the other at its earlier value.
        /// </summary>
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
        /// Get/Set ExpandDeep Parmeter設定
        /// </summary>
        private DeepParameter expandDeepParameter;
        public DeepParameter ExpandDeepParameter
        {
            get
            {
                return this.expandDeepParameter;
            }
            set
            {
                this.expandDeepParameter = value;
            }
        }

        /// <summary>
        /// Get/Set 分割モード
        /// </summary>
        private KeyDataList divisionMode;
        /// <summary>
        /// A KeyDataList, the type that GridClassifierInformation builds with a KeyName and a Param
        /// list; this property stores it without inspecting either.
        /// </summary>
        public KeyDataList DivisionMode
        {
            get
            {
                return this.divisionMode;
            }
            set
            {
                this.divisionMode = value;
            }
        }

        /// <summary>
        /// Get/Set 分割強度
        /// </summary>
        private Double splitFactor;
        /// <summary>
        /// SplitFactor and SplitRatio near the end are two distinct doubles, and neither setter
        /// touches the other.
        /// </summary>
        public Double SplitFactor
        {
            get
            {
                return splitFactor;
            }

            set
            {
                splitFactor = value;
            }
        }

        private int iteration;
        public int Iteration
        {
            get
            {
                return this.iteration;
            }
            set
            {
                this.iteration = value;
            }
        }

        private Double expandGrayOffset;
        public Double ExpandGrayOffset
        {
            get
            {
                return this.expandGrayOffset;
            }
            set
            {
                this.expandGrayOffset = value;
            }
        }

        private Double userThreshold;
        /// <summary>
        /// A double, while the inherited Range is a MinMax&lt;Decimal&gt;; the two threshold values
        /// use different numeric types and are never converted into each other here.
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

        private Boolean isExcludeEdge;
        public Boolean IsExcludeEdge
        {
            get
            {
                return this.isExcludeEdge;
            }
            set
            {
                this.isExcludeEdge = value;
            }
        }

        private Boolean isExclusiveOfReferenceRegion;
        public Boolean IsExclusiveOfReferenceRegion
        {
            get
            {
                return this.isExclusiveOfReferenceRegion;
            }
            set
            {
                this.isExclusiveOfReferenceRegion = value;
            }
        }

        private String soureName;
        /// <summary>
        /// SoureName, SoureName2 and SoureName3 are three separate string slots, each null until
        /// assigned.
        /// </summary>
        public String SoureName
        {
            get
            {
                return this.soureName;
            }
            set
            {
                this.soureName = value;
            }
        }

        private String soureName2;
        public String SoureName2
        {
            get
            {
                return this.soureName2;
            }
            set
            {
                this.soureName2 = value;
            }
        }

        private String soureName3;
        public String SoureName3
        {
            get
            {
                return this.soureName3;
            }
            set
            {
                this.soureName3 = value;
            }
        }

        private String mlName;
        public String MLName
        {
            get
            {
                return this.mlName;
            }
            set
            {
                this.mlName = value;
            }
        }

        private Double removeNoiseMask;
        /// <summary>
        /// RemoveNoiseMask and SmoothMask are plain doubles that default to 0; no range check or
        /// rounding is applied when they are set.
        /// </summary>
        public Double RemoveNoiseMask
        {
            get
            {
                return this.removeNoiseMask;
            }
            set
            {
                this.removeNoiseMask = value;
            }
        }

        private Double smoothMask;
        public Double SmoothMask
        {
            get
            {
                return this.smoothMask;
            }
            set
            {
                this.smoothMask = value;
            }
        }

        private Double expandCenterSize;
        public Double ExpandCenterSize
        {
            get
            {
                return this.expandCenterSize;
            }
            set
            {
                this.expandCenterSize = value;
            }
        }

        private Double splitRatio;
        /// <summary>
        /// Stored exactly as given. Unlike the values GridClassifierInformation writes into
        /// methods, nothing here rounds it.
        /// </summary>
        public Double SplitRatio
        {
            get
            {
                return this.splitRatio;
            }
            set
            {
                this.splitRatio = value;
            }
        }

        private Double divisionSize;
        public Double DivisionSize
        {
            get
            {
                return this.divisionSize;
            }
            set
            {
                this.divisionSize = value;
            }
        }
    }
}
