/*
 * Holds the result rows that the texture preview view model fills and binds: FeatureData is one
 * analysed object measured with one texture method, and FeatureDataSTA is the minimum, maximum and
 * average of one quantity across all objects. Every setter raises change notification for its
 * value and, where one exists, for its formatted string twin, so bound text refreshes together
 * with the number. A null in FeatureDataSTA means no result is available and shows as "---".
 * Neither class computes anything itself; CalcFeature and ResetFeature in the main view model fill
 * and clear them.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class TexturePreviewWindowViewModel
    {
        /// ------------------------------------------------------------------------
        /// <summary>
        ///   テクスチャフィルタリング方法ごとの特徴量情報クラスです。</summary>
        /// ------------------------------------------------------------------------

        public class FeatureData : PF.ControlLibrary.ViewModelBase
        {
            #region メンバ変数

            /// <summary>
            /// Object identifier copied from the detected region's ObjectID by CalcFeature.
            /// </summary>
            private uint id;
            /// <summary>
            /// Null when regions are not split per Z; otherwise the starting Z index of the region
            /// the object came from.
            /// </summary>
            private int? zIndex;
            /// <summary>
            /// The method row that was selected when this object was measured; the same instance is
            /// shared, not copied.
            /// </summary>
            private TextureTypeViewModel textureType;
            /// <summary>
            /// Sum of the filtered image's values over every point of the object.
            /// </summary>
            private double total;
            /// <summary>
            /// Total divided by the number of points, or 0 when the object has no points.
            /// </summary>
            private double mean;

            #endregion メンバ変数
            #region プロパティ

            /// ----------------------------------------------------------------------
            /// <summary>
            /// 物体IDを取得または設定します。</summary>
            /// ------------------------------------------------------------------------

            public uint ID
            {
                get { return id; }
                set
                {
                    id = value;
                    RaisePropertyChanged(() => ID);
                }
            }

            /// ----------------------------------------------------------------------
            /// <summary>
            /// Zindexを取得または設定します。</summary>
            ///
            /// <remarks>
            ///   テクスチャフィルタリング方法には依存しない値です。</remarks>
            /// ------------------------------------------------------------------------

            public int? ZIndex
            {
                get { return zIndex; }
                set
                {
                    zIndex = value;
                    RaisePropertyChanged(() => ZIndex);
                }
            }

            /// ----------------------------------------------------------------------
            /// <summary>
            /// フィルタタイプ情報を取得または設定します。</summary>
            /// ------------------------------------------------------------------------

            public TextureTypeViewModel TextureType
            {
                get { return textureType; }
                set
                {
                    textureType = value;
                    RaisePropertyChanged(() => TextureType);
                }
            }

            /// ----------------------------------------------------------------------
            /// <summary>
            /// TOTAL値を取得または設定します。</summary>
            /// ------------------------------------------------------------------------

            public double Total
            {
                get { return total; }
                set
                {
                    total = value;
                    RaisePropertyChanged(() => Total);
                    // TotalStr has no backing field, so it has to be re-announced whenever total
                    // changes, or bound text would keep showing the old figure.
                    RaisePropertyChanged(() => TotalStr);
                }
            }

            /// <summary>
            /// Always four decimals: 12.345678 shows as 12.3457 and 3 shows as 3.0000.
            /// </summary>
            public string TotalStr { get { return total.ToString("0.0000"); } }

            /// ----------------------------------------------------------------------
            /// <summary>
            /// MEAN値を取得または設定します。</summary>
            /// ------------------------------------------------------------------------

            public double Mean
            {
                get { return mean; }
                set
                {
                    mean = value;
                    RaisePropertyChanged(() => Mean);
                    // MeanStr is computed from mean on each read, so it must be re-announced here
                    // alongside Mean.
                    RaisePropertyChanged(() => MeanStr);
                }
            }

            /// <summary>
            /// Formatted the same way as TotalStr, e.g. 0.5 shows as 0.5000.
            /// </summary>
            public string MeanStr { get { return mean.ToString("0.0000"); } }
            #endregion プロパティ
        }

        /// ------------------------------------------------------------------------
        /// <summary>
        ///   フィルタタイプごとの特徴量情報クラスです。</summary>
        ///
        /// <remarks>
        ///   最大値・最小値・平均値を保持しています。</remarks>
        /// ------------------------------------------------------------------------

        public class FeatureDataSTA : PF.ControlLibrary.ViewModelBase
        {
            #region メンバ変数

            /// <summary>
            /// Each value is null while no statistic exists; the matching string property then
            /// shows "---" instead of a number.
            /// </summary>
            private double? min;
            private double? max;
            private double? mean;

            #endregion メンバ変数
            #region プロパティ

            /// ----------------------------------------------------------------------
            /// <summary>
            /// 最小値を取得または設定します。</summary>
            /// ------------------------------------------------------------------------

            public double? Min
            {
                get { return min; }
                set
                {
                    min = value;
                    RaisePropertyChanged(() => Min);
                    // The string form depends on min, so both notifications are raised together.
                    RaisePropertyChanged(() => MinStr);
                }
            }

            public string MinStr
            {
                get
                {
                    // Null gives "---" (for instance after ResetFeature()); 1.23456 gives 1.2346.
                    return !min.HasValue ? "---" : min.Value.ToString("0.0000");
                }
            }

            /// ----------------------------------------------------------------------
            /// <summary>
            /// 最大値を取得または設定します。</summary>
            /// ------------------------------------------------------------------------

            public double? Max
            {
                get { return max; }
                set
                {
                    max = value;
                    RaisePropertyChanged(() => Max);
                    RaisePropertyChanged(() => MaxStr);
                }
            }

            public string MaxStr
            {
                get
                {
                    // Same rule as MinStr: null shows "---", otherwise four decimals.
                    return !max.HasValue ? "---" : max.Value.ToString("0.0000");
                }
            }

            /// ----------------------------------------------------------------------
            /// <summary>
            /// 平均値を取得または設定します。</summary>
            /// ------------------------------------------------------------------------

            public double? Mean
            {
                get { return mean; }
                set
                {
                    mean = value;
                    RaisePropertyChanged(() => Mean);
                    RaisePropertyChanged(() => MeanStr);
                }
            }

            public string MeanStr
            {
                get
                {
                    // Same rule as MinStr and MaxStr, applied to the average.
                    return !mean.HasValue ? "---" : mean.Value.ToString("0.0000");
                }
            }
            #endregion プロパティ
            #region メソッド

            /// ----------------------------------------------------------------------
            /// <summary>
            /// 測定値をリセットします。</summary>
            ///
            /// <param name="val">
            /// 値。</param>
            /// ------------------------------------------------------------------------

            public void ResetFeature(int val)
            {
                // Sets all three statistics to the same number; CalcFeature passes 0 when analysis
                // finished but produced no objects, so the view shows 0.0000 instead of "---".
                Min = val;
                Max = val;
                Mean = val;
            }

            /// ----------------------------------------------------------------------
            /// <summary>
            /// 特徴量統計をリセットします。</summary>
            /// ------------------------------------------------------------------------

            public void ResetFeature()
            {
                // Sets all three back to null so every string property shows "---"; each setter
                // raises its own pair of notifications.
                Min = null;
                Max = null;
                Mean = null;
            }
            #endregion メソッド
        }
    }
}
