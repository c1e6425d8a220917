/*
 * Holds the bindable axis settings for a chart view model. These include the gate analysis type,
 * logarithm flags, label angles, data member paths and captions, decimal places, axis ranges and
 * intervals, scale modes, zoom flags, units, the min/max and window rectangles, and the list of
 * gate shapes. Every setter stores the value and raises a change notification under the property's
 * own name, with no equality check, so assigning an unchanged value still notifies. The gate
 * analysis type is the one property whose setter changes others: it switches both zoom flags.
 * Other values are stored as given, with no range checks or cross-property rules.
 */
using GalaSoft.MvvmLight;
using Infragistics.Controls.Charts;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.ModelCommon.Device;
using Welbetor.LS.PFAnalysis.Provider;
using System.Collections.ObjectModel;
using System.Windows;
using Welbetor.LS.PF.ControlLibrary;
using System;


namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Chart軸共通Base
    /// </summary>
    public abstract class ChartAxiesViewModelBase : ChartPositionColorViewModelBase
    {
        #region GateAnalysisType、IsPowAxisX、IsPowAxisY、AngleX、AngleY
        /// <summary>
        /// GateAnalysisType
        /// </summary>
        public GateAnalysisType? GateAnalysisType
        {
            get
            {
                return gateAnalysisType;
            }
            set
            {
                // The gate type's notification is raised before the zoom flags are updated, so a
                // listener on GateAnalysisType still reads the old zoom values. Any non-null type
                // turns both zoom directions off, and null turns them back on. For example,
                // assigning a gate type gives IsHorizontalZoom = false and IsVerticalZoom = false,
                // and assigning null afterwards gives true and true, each with its own
                // notification.
                gateAnalysisType = value;
                this.RaisePropertyChanged("GateAnalysisType");
                this.IsHorizontalZoom = value == null;
                this.IsVerticalZoom = value == null;
            }
        }

        /// <summary>
        /// Starting as null agrees with both zoom fields starting as true, so the initial state
        /// matches what the setter would produce.
        /// </summary>
        private GateAnalysisType? gateAnalysisType = null;

        /// <summary>
        /// ChartのX軸を常用対数とします。
        /// </summary>
        public bool IsPowAxisX
        {
            get { return isPowAxisX; }
            set
            {
                // The flag is only stored and announced; nothing in this class links it to
                // ScaleModeX, which keeps its own value.
                isPowAxisX = value;
                this.RaisePropertyChanged("IsPowAxisX");
            }
        }

        /// <summary>
        /// ChartのY軸を常用対数とします。
        /// </summary>
        public bool IsPowAxisY
        {
            get { return isPowAxisY; }
            set
            {
                isPowAxisY = value;
                this.RaisePropertyChanged("IsPowAxisY");
            }
        }

        /// <summary>
        /// Chart軸ラベルのX軸角度
        /// </summary>
        public int AngleX
        {
            get { return angleX; }
            set
            {
                angleX = value;
                this.RaisePropertyChanged("AngleX");
            }
        }

        /// <summary>
        /// Chart軸ラベルのY軸角度
        /// </summary>
        public int AngleY
        {
            get { return angleY; }
            set
            {
                angleY = value;
                this.RaisePropertyChanged("AngleY");
            }
        }

        private bool isPowAxisX = false;
        private bool isPowAxisY = false;
        private int angleX = 0;
        private int angleY = 0;
        #endregion
        #region XMemberPath、YMemberPath

        public string XMemberPath
        {
            get
            {
                return xMemberPath;
            }
            set
            {
                // The path and the member name are independent properties, so setting one leaves
                // the other unchanged.
                xMemberPath = value;
                this.RaisePropertyChanged("XMemberPath");
            }
        }

        public string YMemberPath
        {
            get
            {
                return yMemberPath;
            }
            set
            {
                yMemberPath = value;
                this.RaisePropertyChanged("YMemberPath");
            }
        }

        public string XMemberName
        {
            get
            {
                return xMemberName;
            }
            set
            {
                xMemberName = value;
                this.RaisePropertyChanged("XMemberName");
            }
        }

        public string YMemberName
        {
            get
            {
                return yMemberName;
            }
            set
            {
                yMemberName = value;
                this.RaisePropertyChanged("YMemberName");
            }
        }

        public string XCaptionName
        {
            get
            {
                return xCaptionName;
            }
            set
            {
                xCaptionName = value;
                this.RaisePropertyChanged("XCaptionName");
            }
        }

        public string YCaptionName
        {
            get
            {
                return yCaptionName;
            }
            set
            {
                yCaptionName = value;
                this.RaisePropertyChanged("YCaptionName");
            }
        }

        /// <summary>
        /// Chart点座標の小数点以下の桁数
        /// </summary>
        public int XDecimalPlace
        {
            get { return xDecimalPlace; }
            set
            {
                // Any int is accepted here, including negatives, without clamping.
                xDecimalPlace = value;
                this.RaisePropertyChanged("XDecimalPlace");
            }
        }

        /// <summary>
        /// Chart点座標の小数点以下の桁数
        /// </summary>
        public int YDecimalPlace
        {
            get { return yDecimalPlace; }
            set
            {
                yDecimalPlace = value;
                this.RaisePropertyChanged("YDecimalPlace");
            }
        }

        /// <summary>
        /// X軸のFeatureSetting
        /// </summary>
        public FeatureSetting FeatureSettingX
        {
            get { return featureSettingX; }
            set
            {
                featureSettingX = value;
                this.RaisePropertyChanged("FeatureSettingX");
            }
        }

        /// <summary>
        /// Y軸のFeatureSetting
        /// </summary>
        public FeatureSetting FeatureSettingY
        {
            get { return featureSettingY; }
            set
            {
                featureSettingY = value;
                this.RaisePropertyChanged("FeatureSettingY");
            }
        }

        /// <summary>
        /// Each default path wraps its member name in the indexer form "DataDic[...]". Both axes
        /// start on the same member, so the initial chart plots one value against itself.
        /// </summary>
        private string xMemberPath = "DataDic[CytoMeanIntensityCH2]";
        private string yMemberPath = "DataDic[CytoMeanIntensityCH2]";
        private string xMemberName = "CytoMeanIntensityCH2";
        private string yMemberName = "CytoMeanIntensityCH2";
        private string xCaptionName = "CytoMeanIntensityCH2";
        private string yCaptionName = "CytoMeanIntensityCH2";
        /// <summary>
        /// Chart点座標の小数点以下の桁数
        /// </summary>
        private int xDecimalPlace = 0;
        /// <summary>
        /// Chart点座標の小数点以下の桁数
        /// </summary>
        private int yDecimalPlace = 0;

        private FeatureSetting featureSettingX;
        private FeatureSetting featureSettingY;

        #endregion
        #region MinAxesX、MaxAxesX、IntervalX、MinAxesY、MaxAxesY、IntervalY
        /// <summary>
        /// ChartのXの最小値
        /// </summary>
        public double MinAxesX
        {
            get
            {
                return minAxesX;
            }
            set
            {
                // Min and max are set one at a time, with no check between them, and listeners are
                // notified after each assignment. Moving X from 0–10 to 20–30 by setting MinAxesX
                // first briefly leaves min 20 above max 10. Setting MaxAxesX first avoids that
                // state.
                minAxesX = value;
                this.RaisePropertyChanged("MinAxesX");
            }
        }
        /// <summary>
        /// ChartのXの最大値
        /// </summary>
        public double MaxAxesX
        {
            get
            {
                return maxAxesX;
            }
            set
            {
                maxAxesX = value;
                this.RaisePropertyChanged("MaxAxesX");
            }
        }
        /// <summary>
        /// ChartのXの間隔
        /// </summary>
        public double IntervalX
        {
            get
            {
                return intervalX;
            }
            set
            {
                // The interval is stored as given; zero or negative values are not rejected here.
                intervalX = value;
                this.RaisePropertyChanged("IntervalX");
            }
        }
        /// <summary>
        /// ChartのYの最小値
        /// </summary>
        public double MinAxesY
        {
            get
            {
                return minAxesY;
            }
            set
            {
                minAxesY = value;
                this.RaisePropertyChanged("MinAxesY");
            }
        }
        /// <summary>
        /// ChartのYの最大値
        /// </summary>
        public double MaxAxesY
        {
            get
            {
                return maxAxesY;
            }
            set
            {
                maxAxesY = value;
                this.RaisePropertyChanged("MaxAxesY");
            }
        }
        /// <summary>
        /// ChartのYの間隔
        /// </summary>
        public double IntervalY
        {
            get
            {
                return intervalY;
            }
            set
            {
                intervalY = value;
                this.RaisePropertyChanged("IntervalY");
            }
        }

        /// <summary>
        /// All bounds and intervals start at 0, so both axes describe a 0-to-0 range until they are
        /// assigned.
        /// </summary>
        private double minAxesX = 0;
        private double maxAxesX = 0;
        private double intervalX = 0;
        private double minAxesY = 0;
        private double maxAxesY = 0;
        private double intervalY = 0;

        #endregion

        #region ScaleModeX、ScaleModeY
        /// <summary>
        /// ChartのX軸のスケールモード
        /// </summary>
        public NumericScaleMode ScaleModeX
        {
            get
            {
                return scaleModeX;
            }
            set
            {
                scaleModeX = value;
                RaisePropertyChanged("ScaleModeX");
            }
        }
        /// <summary>
        /// ChartのY軸のスケールモード
        /// </summary>
        public NumericScaleMode ScaleModeY
        {
            get
            {
                return scaleModeY;
            }
            set
            {
                scaleModeY = value;
                RaisePropertyChanged("ScaleModeY");
            }
        }

        /// <summary>
        /// Both axes start on a linear scale.
        /// </summary>
        private NumericScaleMode scaleModeX = NumericScaleMode.Linear;
        private NumericScaleMode scaleModeY = NumericScaleMode.Linear;
        #endregion

        #region IsHorizontalZoom、IsVerticalZoom

        /// <summary>
        /// X軸ズームを行うかの設定
        /// </summary>
        public bool IsHorizontalZoom
        {
            get
            {
                return isHorizontalZoom;
            }
            set
            {
                // This can also be set directly, but the next assignment to GateAnalysisType
                // overwrites it.
                isHorizontalZoom = value;
                RaisePropertyChanged("IsHorizontalZoom");
            }
        }

        /// <summary>
        /// Y軸ズームを行うかの設定
        /// </summary>
        public bool IsVerticalZoom
        {
            get
            {
                return isVerticalZoom;
            }
            set
            {
                isVerticalZoom = value;
                RaisePropertyChanged("IsVerticalZoom");
            }
        }

        //ズームを行うかの設定
        private bool isHorizontalZoom = true;
        /// <summary>
        /// Both zoom directions start enabled, matching the null initial gate type.
        /// </summary>
        private bool isVerticalZoom = true;

        #endregion

        #region XUnit、YUnit
        public string XUnit
        {
            get
            {
                return xUnit;
            }
            set
            {
                xUnit = value;
                RaisePropertyChanged("XUnit");
            }
        }
        public string YUnit
        {
            get
            {
                return yUnit;
            }
            set
            {
                yUnit = value;
                RaisePropertyChanged("YUnit");
            }
        }

        /// <summary>
        /// Both units stay null until assigned.
        /// </summary>
        private string xUnit;
        private string yUnit;

        #endregion

        #region MinMaxRect

        ///<summary>最大値最小値Rect</summary>
        public Rect MinMaxRect
        {
            get { return minmaxRect; }
            set
            {
                this.minmaxRect = value;
                RaisePropertyChanged("MinMaxRect");
            }
        }

        /// <summary>
        /// The rectangle starts with zero size at the origin. The event declared next starts with a
        /// no-op handler, so MinMaxRectChanged can raise it even when nothing has subscribed. That
        /// method passes both rectangles to listeners but does not assign MinMaxRect or WindowRect
        /// itself.
        /// </summary>
        private Rect minmaxRect = new Rect();

        ///<summary>最大値最小値Rectの変更を通知する</summary>
        public event Action<System.Windows.Rect, System.Windows.Rect> MinMaxRect_Changed =(item1,item2) => { };

        /// <summary>
        /// 最大値最小値Rectの変更を通知する
        /// </summary>
        /// <param name="minMaxRect"></param>
        /// <param name="windowRect"></param>
        public void MinMaxRectChanged(Rect minMaxRect, Rect windowRect)
        {
            //最大値最小値Rectの変更を通知する
            //既存Chartはこちらを使用する。
            MinMaxRect_Changed(minMaxRect, windowRect);
        }
        #endregion
        #region WindowRect
        /// <summary>
        /// WindowRect
        /// </summary>
        public Rect WindowRect
        {
            get { return windowRect; }
            set
            {
                this.windowRect = value;
                this.RaisePropertyChanged("WindowRect");
            }
        }

        /// <summary>
        /// The window starts as the unit rectangle from (0,0) to (1,1), not the zero-size rectangle
        /// that MinMaxRect uses.
        /// </summary>
        private Rect windowRect = new Rect(0d, 0d, 1d, 1d);

        #endregion

        #region CanSetttingMultiGate
        /// <summary>
        /// Gate繰り返し処理可能・不可の設定
        /// </summary>
        public bool CanSetttingMultiGate
        {
            get
            {
                return canSetttingMultiGate;
            }
            set
            {
                // The flag is only stored and announced here; it starts as false.
                canSetttingMultiGate = value;
                this.RaisePropertyChanged("CanSetttingMultiGate");
            }
        }
        private bool canSetttingMultiGate = false;
        #endregion

        #region GateShapeViewModels
        /// <summary>
        /// 図形一覧
        /// </summary>
        public ObservableCollection<GateShapeViewModelBase> GateShapeViewModels
        {
            get
            {
                return gateShapeViewModels;
            }
            set
            {
                // Unlike the other properties, replacing the collection raises no change
                // notification. Additions and removals are reported through the collection's own
                // CollectionChanged event, and the field starts as an empty collection, never
                // null.
                gateShapeViewModels = value;
            }
        }
        /// <summary>
        /// 図形一覧
        /// </summary>
        private ObservableCollection<GateShapeViewModelBase> gateShapeViewModels = new ObservableCollection<GateShapeViewModelBase>();
        #endregion
    }
}
