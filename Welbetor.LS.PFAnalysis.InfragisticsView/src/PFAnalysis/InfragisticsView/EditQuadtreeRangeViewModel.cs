/*
 * Holds the values edited in the quadtree range dialog: the chart's axis bounds, the center
 * coordinates, and tooltip text built from the center. The constructor sets each value through its
 * property, so notifications fire during construction. It also stores the callback and the
 * QuadtreeParameter that the inherited commands and UndoValue use. Cancel restores only the center
 * from that parameter, and Apply and OK are always enabled.
 */
using System;
using System.Text;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// QuadtreeRange編集画面データクラス
    /// </summary>
    public class EditQuadtreeRangeViewModel : EditChartRangeViewModel
    {
        #region ChartRange
        private decimal chartMinX;
        /// <summary>
        /// X軸最小値
        /// </summary>
        public decimal ChartMinX
        {
            get { return chartMinX; }
            set
            {

                chartMinX = value;
                RaisePropertyChanged("ChartMinX");
            }
        }
        private decimal chartMinY;
        /// <summary>
        /// Y軸最小値
        /// </summary>
        public decimal ChartMinY
        {
            get { return chartMinY; }
            set
            {

                chartMinY = value;
                RaisePropertyChanged("ChartMinY");
            }
        }
        private decimal chartMaxX;
        /// <summary>
        /// X軸最大値
        /// </summary>
        public decimal ChartMaxX
        {
            get { return chartMaxX; }
            set
            {

                chartMaxX = value;
                RaisePropertyChanged("ChartMaxX");
            }
        }
        private decimal chartMaxY;
        /// <summary>
        /// Y軸最大値
        /// </summary>
        public decimal ChartMaxY
        {
            get { return chartMaxY; }
            set
            {

                chartMaxY = value;
                RaisePropertyChanged("ChartMaxY");
            }
        }
        #endregion

        #region Gate Value
        private decimal centerX;
        /// <summary>
        /// 交点のX座標
        /// </summary>
        public decimal CenterX
        {
            get
            {
                return centerX;
            }
            set
            {

                centerX = value;
                RaisePropertyChanged("CenterX");
                // Both center setters notify ValueToolTip because its text is recomputed from
                // CenterX and CenterY on every read.
                RaisePropertyChanged("ValueToolTip");
            }
        }
        private decimal centerY;
        /// <summary>
        /// 交点のY座標
        /// </summary>
        public decimal CenterY
        {
            get
            {
                return centerY;
            }
            set
            {

                centerY = value;
                RaisePropertyChanged("CenterY");
                RaisePropertyChanged("ValueToolTip");
            }
        }

        /// <summary>
        /// ツールチップに表示する座標
        /// </summary>
        public string ValueToolTip
        {
            get
            {
                // Two lines with no newline after the second; for a center of (3, 4) the text is
                // "CenterX\t: 3", a line break, then "CenterY\t: 4", with numbers formatted by the
                // current culture.
                StringBuilder valueToolTip = new StringBuilder();
                valueToolTip.AppendLine("CenterX\t: " + CenterX.ToString());
                valueToolTip.Append("CenterY\t: " + CenterY.ToString());
                return valueToolTip.ToString();
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// QuadtreeRange編集画面データクラスコンストラクタ
        /// </summary>
        /// <param name="chartminX">X軸の最小値</param>
        /// <param name="chartmaxX">X軸の最大値</param>
        /// <param name="chartminY">Y軸の最小値</param>
        /// <param name="chartmaxY">Y軸の最大値</param>
        /// <param name="centerX">交点のX座標</param>
        /// <param name="centerY">交点のY座標</param>
        /// <param name="featureX">X軸の特徴量情報</param>
        /// <param name="featureY">Y軸の特徴量情報</param>
        /// <param name="updategate">Gate編集を更新するイベント</param>
        /// <param name="param">編集元のデータ</param>
        public EditQuadtreeRangeViewModel(double chartminX, double chartmaxX, double chartminY, double chartmaxY, decimal centerX, decimal centerY,
                                IFeatureInfo featureX, IFeatureInfo featureY,
                                Action<EditChartRangeViewModel> updategate, QuadtreeParameter param)
        {
            // The explicit double-to-decimal casts throw OverflowException for NaN, infinities or
            // values outside decimal's range.
            this.ChartMinX = (decimal)chartminX;
            this.ChartMaxX = (decimal)chartmaxX;
            this.ChartMinY = (decimal)chartminY;
            this.ChartMaxY = (decimal)chartmaxY;

            this.CenterX = centerX;
            this.CenterY = centerY;

            this.FeatureX = featureX;
            this.FeatureY = featureY;
            this.UpdateGate = updategate;
            this.Gateparamater = param;
        }
        #endregion

        #region public method
        /// <summary>
        /// 確定ボタンクリックイベント
        /// </summary>
        /// <returns></returns>
        public override bool CheckApplyOK()
        {
            // Always returns true, so Apply and OK stay enabled; the flags are set again on every
            // requery of the enabled state.
            this.IsOkClick = true;
            this.IsApplyClick = true;
            return true;
        }

        /// <summary>
        /// キャンセルボタンクリックイベント
        /// </summary>
        public override void UndoValue()
        {
            // The as cast gives null when Gateparamater is null or of another type, and reading
            // Center then throws NullReferenceException. Only the center is restored; chart bounds
            // and features are left as they are.
            var param = this.Gateparamater as QuadtreeParameter;

            CenterX = param.Center.X;
            CenterY = param.Center.Y;
        }
        #endregion
    }
}
