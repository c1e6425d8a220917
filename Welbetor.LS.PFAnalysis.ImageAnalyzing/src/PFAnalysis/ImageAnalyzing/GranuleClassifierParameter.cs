/*
 * Holds granule detection settings on top of the ClassifierParameter base: diameter, sensitivity,
 * gray offset, division mode, split factor, user threshold and two flags. The properties store and
 * return values without checks, so unset numbers read as 0 and unset flags read as false.
 */
using System;

using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    public class GranuleClassifierParameter : ClassifierParameter
    {
        /// <summary>
        /// Get/Set 粒子径
        /// </summary>
        private Double granuleDiameter;
        /// <summary>
        /// No bound is applied, so 0 or a negative diameter is stored as given.
        /// </summary>
        public Double GranuleDiameter
        {
            get
            {
                return granuleDiameter;
            }

            set
            {
                granuleDiameter = value;
            }
        }
        /// <summary>
        /// Get/Set 微細感度
        /// </summary>
        private Double detectFactor;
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
        /// Get/Set 分割モード
        /// </summary>
        private KeyDataList divisionMode;
        /// <summary>
        /// Stores the KeyDataList as given, without checking its KeyName or Param list.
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

        private Double splitFactor;
        /// <summary>
        /// Not tied to DivisionMode here; either one can be set without the other.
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

        private Double userThreshold;
        /// <summary>
        /// A double threshold, separate from the base class's decimal Range; neither setter updates
        /// the other.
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

        private Boolean isEmphasizeSmallObject;
        /// <summary>
        /// Both flags start as false and are set independently.
        /// </summary>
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
    }
}
