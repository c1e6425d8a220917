/*
 * Holds the fixed names of image processing methods as string constants for comparison and storage
 * elsewhere.
 */
using System;

namespace Welbetor.LS.BTS.Measurement.Data
{
    public static class ImageProcessing
    {
        #region 画像処理方法の名前
        public const String MAXIMUM = "Maximum";
        public const String MINIMUM = "Minimum";
        public const String AVERAGE = "Average";
        public const String MAXIMAGE = "MaxImage";
        public const String SUM = "Sum";
        #endregion
    }
}
