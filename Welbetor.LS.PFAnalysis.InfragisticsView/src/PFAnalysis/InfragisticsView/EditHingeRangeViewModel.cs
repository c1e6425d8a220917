/*
 * Holds the values edited in the hinge range dialog: the chart's axis bounds, the crossing point
 * (center), and four boundary coordinates, one per direction, each with an editable flag and a
 * visibility flag. The constructor fills every value through the property setters, so change
 * notifications and the tooltip refresh fire during construction. The editable flags drive the
 * visibility flags, so a visibility flag can never differ from its editable flag. Cancel restores
 * the center and boundary values from the QuadtreeWithHingeParameter passed in, while Apply and OK
 * are always enabled.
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
    /// HingeRange編集画面データクラス
    /// </summary>
    public class EditHingeRangeViewModel : EditChartRangeViewModel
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
                // Each of the six coordinate setters also notifies ValueToolTip, because the
                // tooltip text is rebuilt from all six values on every read.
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
        private decimal topX;
        /// <summary>
        /// 上部方向の境界線のX座標
        /// </summary>
        public decimal TopX
        {
            get
            {
                return topX;
            }
            set
            {

                // TopX and BottomX are X coordinates while LeftY and RightY are Y coordinates;
                // UndoValue fills them from the parameter's CrossXAxis and CrossYAxis values
                // respectively.
                topX = value;
                RaisePropertyChanged("TopX");
                RaisePropertyChanged("ValueToolTip");
            }
        }
        private decimal bottomX;
        /// <summary>
        /// 下部方向の境界線のX座標
        /// </summary>
        public decimal BottomX
        {
            get
            {
                return bottomX;
            }
            set
            {

                bottomX = value;
                RaisePropertyChanged("BottomX");
                RaisePropertyChanged("ValueToolTip");
            }
        }
        private decimal leftY;
        /// <summary>
        /// 左部方向の境界線のY座標
        /// </summary>
        public decimal LeftY
        {
            get
            {
                return leftY;
            }
            set
            {

                leftY = value;
                RaisePropertyChanged("LeftY");
                RaisePropertyChanged("ValueToolTip");
            }
        }
        private decimal rightY;
        /// <summary>
        /// 右部方向の境界線のY座標
        /// </summary>
        public decimal RightY
        {
            get
            {
                return rightY;
            }
            set
            {

                rightY = value;
                RaisePropertyChanged("RightY");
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
                // Built fresh on each read, one line per value in the order center X, center Y,
                // top, bottom, left, right, with no newline after the last. Decimal ToString
                // follows the current culture, so with CenterX = 1.5 and a period as the decimal
                // separator the first line is "X", a tab, then ": 1.5".
                StringBuilder valueToolTip = new StringBuilder();
                valueToolTip.AppendLine("X\t: " + CenterX.ToString());
                valueToolTip.AppendLine("Y\t: " + CenterY.ToString());
                valueToolTip.AppendLine("Top\t: " + TopX.ToString());
                valueToolTip.AppendLine("Bottom\t: " + BottomX.ToString());
                valueToolTip.AppendLine("Left\t: " + LeftY.ToString());
                valueToolTip.Append("Right\t: " + RightY.ToString());
                return valueToolTip.ToString();
            }
        }

        private bool isTopEditable;
        /// <summary>
        /// 上方向の境界線を編集するかどうか
        /// </summary>
        public bool IsTopEditable
        {
            get
            {
                return isTopEditable;
            }
            set
            {
                isTopEditable = value;
                // Writes the backing field of IsTopVisible directly, so the visible flag always
                // follows the editable flag, but no IsTopVisible notification is raised here. The
                // left, bottom and right setters work the same way.
                if (!isTopEditable)
                {
                    isTopVisible = false;
                }
                else
                {
                    isTopVisible = true;
                }
                RaisePropertyChanged("IsTopEditable");
            }
        }
        private bool isLeftEditable;
        /// <summary>
        /// 左方向の境界線を編集するかどうか
        /// </summary>
        public bool IsLeftEditable
        {
            get
            {
                return isLeftEditable;
            }
            set
            {
                isLeftEditable = value;
                if (!isLeftEditable)
                {
                    isLeftVisible = false;
                }
                else
                {
                    isLeftVisible = true;
                }
                RaisePropertyChanged("IsLeftEditable");
            }
        }
        private bool isBottomEditable;
        /// <summary>
        /// 下方向の境界線を編集するかどうか
        /// </summary>
        public bool IsBottomEditable
        {
            get
            {
                return isBottomEditable;
            }
            set
            {
                isBottomEditable = value;
                if (!isBottomEditable)
                {
                    isBottomVisible = false;
                }
                else
                {
                    isBottomVisible = true;
                }
                RaisePropertyChanged("IsBottomEditable");
            }
        }
        private bool isRightEditable;
        /// <summary>
        /// 右方向の境界線を編集するかどうか
        /// </summary>
        public bool IsRightEditable
        {
            get
            {
                return isRightEditable;
            }
            set
            {
                isRightEditable = value;
                if (!isRightEditable)
                {
                    isRightVisible = false;
                }
                else
                {
                    isRightVisible = true;
                }
                RaisePropertyChanged("IsRightEditable");
            }
        }

        private bool isTopVisible;
        /// <summary>
        /// 上方向の境界線を表示するかどうか
        /// </summary>
        public bool IsTopVisible
        {
            get
            {
                return isTopVisible;
            }
            set
            {
                isTopVisible = value;
                // The assigned value is overwritten by the editable flag: setting IsTopVisible to
                // true while isTopEditable is false still stores false, so the assignment only
                // re-raises notification with the editable state.
                if (isTopEditable)
                {
                    isTopVisible = true;
                }
                else
                {
                    isTopVisible = false;
                }
                RaisePropertyChanged("IsTopVisible");
            }
        }
        private bool isBottomVisible;
        /// <summary>
        /// 下方向の境界線を表示するかどうか
        /// </summary>
        public bool IsBottomVisible
        {
            get
            {
                return isBottomVisible;
            }
            set
            {
                isBottomVisible = value;
                // Same rule as IsTopVisible: the stored value always equals isBottomEditable.
                if (isBottomEditable)
                {
                    isBottomVisible = true;
                }
                else
                {
                    isBottomVisible = false;
                }
                RaisePropertyChanged("IsBottomVisible");
            }
        }
        private bool isLeftVisible;
        /// <summary>
        /// 左方向の境界線を表示するかどうか
        /// </summary>
        public bool IsLeftVisible
        {
            get
            {
                return isLeftVisible;
            }
            set
            {
                isLeftVisible = value;
                // Same rule as IsTopVisible: the stored value always equals isLeftEditable.
                if (isLeftEditable)
                {
                    isLeftVisible = true;
                }
                else
                {
                    isLeftVisible = false;
                }
                RaisePropertyChanged("IsLeftVisible");
            }
        }
        private bool isRightVisible;
        /// <summary>
        /// 右方向の境界線を表示するかどうか
        /// </summary>
        public bool IsRightVisible
        {
            get
            {
                return isRightVisible;
            }
            set
            {
                isRightVisible = value;
                // Same rule as IsTopVisible: the stored value always equals isRightEditable.
                if (isRightEditable)
                {
                    isRightVisible = true;
                }
                else
                {
                    isRightVisible = false;
                }
                RaisePropertyChanged("IsRightVisible");
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// HingeRange編集画面データクラスコンストラクタ
        /// </summary>
        /// <param name="chartminX">X軸の最小値</param>
        /// <param name="chartmaxX">X軸最大値</param>
        /// <param name="chartminY">Y軸の最小値</param>
        /// <param name="chartmaxY">Y軸の最大値</param>
        /// <param name="centerX">交点のX座標</param>
        /// <param name="centerY">交点のY座標</param>
        /// <param name="topX">上方向の境界線のX座標</param>
        /// <param name="bottomX">下方向の境界線のX座標</param>
        /// <param name="leftY">左部方向の境界線のY座標</param>
        /// <param name="rightY">右部方向の境界線のY座標</param>
        /// <param name="featureX">X軸の特徴量情報</param>
        /// <param name="featureY">Y軸の特徴量情報</param>
        /// <param name="isTopEditable">上方向の境界線を編集するかどうか</param>
        /// <param name="isLeftEditable">左方向の境界線を編集するかどうか</param>
        /// <param name="isBottomEditable">下方向の境界線を編集するかどうか</param>
        /// <param name="isRightEditable">右方向の境界線を編集するかどうか</param>
        /// <param name="updategate">Gate編集を更新するイベント</param>
        /// <param name="param">編集元のデータ</param>
        public EditHingeRangeViewModel(double chartminX, double chartmaxX, double chartminY, double chartmaxY, decimal centerX, decimal centerY,
                                decimal topX, decimal bottomX, decimal leftY, decimal rightY,
                                IFeatureInfo featureX, IFeatureInfo featureY, bool isTopEditable, bool isLeftEditable, bool isBottomEditable, bool isRightEditable,
                                Action<EditChartRangeViewModel> updategate, QuadtreeWithHingeParameter param)
        {
            // The explicit double-to-decimal casts throw OverflowException for NaN, infinities or
            // values beyond decimal's range; a bound of 12.5 becomes 12.5m.
            this.ChartMinX = (decimal)chartminX;
            this.ChartMaxX = (decimal)chartmaxX;
            this.ChartMinY = (decimal)chartminY;
            this.ChartMaxY = (decimal)chartmaxY;

            this.CenterX = centerX;
            this.CenterY = centerY;

            this.TopX = topX;
            this.BottomX = bottomX;
            this.LeftY = leftY;
            this.RightY = rightY;

            this.FeatureX = featureX;
            this.FeatureY = featureY;

            // The editable flags are set after the coordinates and fix all four visibility flags
            // as a side effect; no visibility value is passed in.
            this.IsTopEditable = isTopEditable;
            this.IsLeftEditable = isLeftEditable;
            this.IsBottomEditable = isBottomEditable;
            this.IsRightEditable = isRightEditable;

            this.UpdateGate = updategate;
            // param is stored as the base IGateParameter and cast back to
            // QuadtreeWithHingeParameter in UndoValue.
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
            // Always returns true, so Apply and OK are never disabled. Because it serves as the
            // commands' enabled check, the two flags are set to true again on each requery.
            this.IsOkClick = true;
            this.IsApplyClick = true;
            return true;
        }

        /// <summary>
        /// キャンセルボタンクリックイベント
        /// </summary>
        public override void UndoValue()
        {
            // The as cast yields null if Gateparamater is null or not a
            // QuadtreeWithHingeParameter, and the next line then throws NullReferenceException;
            // the constructor's typed parameter ensures the type unless the field is reassigned.
            var param = this.Gateparamater as QuadtreeWithHingeParameter;

            // Only the center and boundary coordinates are restored; chart bounds, features and
            // the editable and visible flags keep their current values. Each setter re-raises
            // ValueToolTip, so after Cancel the tooltip shows the original values.
            CenterX = param.Center.X;
            CenterY = param.Center.Y;

            TopX = param.CrossXAxisTop;
            BottomX = param.CrossXAxisBottom;
            LeftY = param.CrossYAxisLeft;
            RightY = param.CrossYAxisRight;
        }
        #endregion
    }
}
