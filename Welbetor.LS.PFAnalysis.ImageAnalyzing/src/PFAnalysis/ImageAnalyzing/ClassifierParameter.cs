/*
 * Abstract base holding what every parameter class in these files shares: up to three source
 * names, a detection method as a KeyDataList, a decimal min/max range and two mode flags. The
 * properties only store and return their fields, with no validation. Because the class is
 * abstract, it is created only through a subclass, as GridClassifierInformation does when it fills
 * a GridClassifierParameter.
 */
using System;

using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    public abstract class ClassifierParameter
    {
        /// <summary>
        /// Get/Set 原画像
        /// </summary>
        private String src;
        public string Src
        {
            get
            {
                return src;
            }

            set
            {
                src = value;
            }
        }

        /// <summary>
        /// Get/Set 原画像2
        /// </summary>
        private string src2;
        public string Src2
        {
            get
            {
                return src2;
            }

            set
            {
                src2 = value;
            }
        }

        /// <summary>
        /// Get/Set 原画像3
        /// </summary>
        private string src3;
        public string Src3
        {
            get
            {
                return src3;
            }

            set
            {
                src3 = value;
            }
        }

        /// <summary>
        /// Get/Set 検出手法
        /// </summary>
        private KeyDataList method;
        /// <summary>
        /// GridClassifierInformation compares KeyName with G1 and G2 and loops over Param, so in
        /// that path a null Method or a null Param list fails when read.
        /// </summary>
        public KeyDataList Method
        {
            get
            {
                return method;
            }

            set
            {
                method = value;
            }
        }

        /// <summary>
        /// Get/Set 抽出閾値
        /// </summary>
        private MinMax<Decimal> range;
        public MinMax<Decimal> Range
        {
            get
            {
                return range;
            }

            set
            {
                range = value;
            }
        }

        /// <summary>
        /// Get/Set 範囲指定モード
        /// </summary>
        private Boolean isRangeMode;
        /// <summary>
        /// Both flags default to false and are independent of each other and of Range.
        /// </summary>
        public Boolean IsRangeMode
        {
            get
            {
                return isRangeMode;
            }

            set
            {
                isRangeMode = value;
            }
        }

        /// <summary>
        /// Get/Set 学習モード
        /// </summary>
        private Boolean isTrainMode;
        public Boolean IsTrainMode
        {
            get
            {
                return isTrainMode;
            }

            set
            {
                isTrainMode = value;
            }
        }
    }
}
