/*
 * Holds the layout and color state shared by a chart cell: the overall view size, the space kept
 * for axis labels, and the chart area left once that space is taken off. Setting AxesWidth or
 * AxesHeight writes the same value into the Extent of the current Y, or X and S, label settings.
 * It also raises notifications for the derived area properties, so views bound to the computed
 * ChartArea values refresh even though those values are never stored. Data holds one feature list
 * per series, with Color and Brush as per-series collections beside it, and derived view models
 * fill them through the protected constructor.
 */
using GalaSoft.MvvmLight;
using Infragistics.Controls.Charts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DataDiscovery.Setting;
using Welbetor.LS.PFAnalysis.DBManager;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public abstract class ChartPositionColorViewModelBase : Welbetor.LS.PF.ControlLibrary.ViewModelBase
    {


        public ChartSettingViewModelBase SettingBase { get; set; }

        /// <summary>
        /// Typed view of ChartKey. The getter casts, so it throws InvalidCastException when
        /// ChartKey holds another ChartKeyBase type and returns null when ChartKey is null. The
        /// setter stores straight into ChartKey.
        /// </summary>
        public CellChartKey CellChartKey
        {
            get { return (CellChartKey)ChartKey; }
            set { ChartKey = value; }
        }

        public ChartKeyBase ChartKey { get; set; }

        /// <summary>
        /// One feature list per series. The setter raises no notification, so bindings see only
        /// changes made inside the collection, not a replaced instance.
        /// </summary>
        private ObservableCollection<List<IFeatureData>> data = new ObservableCollection<List<IFeatureData>>();

        public ObservableCollection<List<IFeatureData>> Data
        {
            get { return data; }
            set
            {
                data = value;
            }
        }

        public int Index { get; set; }
        public int IndexCol { get; set; }
        public int IndexRow { get; set; }
        public int Col { get; set; }
        public int Row { get; set; }

        private double viewWidth;
        private double viewHeight;
        private double axesWidth;
        private double axesHeight;
        private double positionX;
        private double positionY;

        public double ViewWidth
        {
            get { return viewWidth; }
            set
            {
                viewWidth = value;
                RaisePropertyChanged(() => ViewWidth);
                // ChartAreaWidth is computed from ViewWidth and has no setter of its own, so it is
                // notified here.
                RaisePropertyChanged(() => ChartAreaWidth);
            }
        }

        public double ViewHeight
        {
            get { return viewHeight; }
            set
            {
                viewHeight = value;
                RaisePropertyChanged(() => ViewHeight);
                RaisePropertyChanged(() => ChartAreaHeight);
            }
        }

        /// <summary>
        /// AxesWidth is the space kept for the Y axis labels. It is copied into the Y label Extent,
        /// and it moves the chart area, so ChartAreaPositionX is notified as well.
        /// </summary>
        public double AxesWidth
        {
            get { return axesWidth; }
            set
            {
                axesWidth = value;
                // Written into whichever object axisLabelSettingsY holds at this moment; a
                // settings object assigned later through AxisLabelSettingsY keeps its own Extent
                // until AxesWidth is set again.
                axisLabelSettingsY.Extent = value;
                RaisePropertyChanged(() => AxisLabelSettingsY);
                RaisePropertyChanged(() => ChartAreaWidth);
                RaisePropertyChanged(() => ChartAreaPositionX);
            }
        }

        public double AxesHeight
        {
            get { return axesHeight; }
            set
            {
                axesHeight = value;
                // The X and S label bands share one height, so both get the same Extent from this
                // value.
                axisLabelSettingsX.Extent = value;
                axisLabelSettingsS.Extent = value;
                RaisePropertyChanged(() => AxisLabelSettingsX);
                RaisePropertyChanged(() => AxisLabelSettingsS);
                RaisePropertyChanged(() => ChartAreaHeight);
                RaisePropertyChanged(() => ChartAreaPositionY);
            }
        }


        public double PositionX
        {
            get { return positionX; }
            set
            {
                positionX = value;
                RaisePropertyChanged(() => PositionX);
            }
        }

        public double PositionY
        {
            get { return positionY; }
            set
            {
                positionY = value;
                RaisePropertyChanged(() => PositionY);
            }
        }

        private AxisLabelSettings axisLabelSettingsX = new AxisLabelSettings();

        public AxisLabelSettings AxisLabelSettingsX
        {
            get { return axisLabelSettingsX; }
            set
            {
                axisLabelSettingsX = value;
                RaisePropertyChanged(() => AxisLabelSettingsX);
            }
        }

        private AxisLabelSettings axisLabelSettingsY = new AxisLabelSettings();

        public AxisLabelSettings AxisLabelSettingsY
        {
            get { return axisLabelSettingsY; }
            set
            {
                axisLabelSettingsY = value;
                RaisePropertyChanged(() => AxisLabelSettingsY);
            }
        }

        /// <summary>
        /// S labels are placed outside at the bottom, while X and Y keep the default location of
        /// AxisLabelSettings.
        /// </summary>
        private AxisLabelSettings axisLabelSettingsS = new AxisLabelSettings() { Location = AxisLabelsLocation.OutsideBottom };

        public AxisLabelSettings AxisLabelSettingsS
        {
            get { return axisLabelSettingsS; }
            set
            {
                axisLabelSettingsS = value;
                RaisePropertyChanged(() => AxisLabelSettingsS);
            }
        }

        /// <summary>
        /// Example: ViewWidth 400 with AxesWidth 50 gives 350, starting at ChartAreaPositionX 50.
        /// No clamp is applied, so axes wider than the view give a negative width.
        /// </summary>
        public double ChartAreaWidth
        {
            get
            {
                return ViewWidth - AxesWidth;
            }
        }

        /// <summary>
        /// Height is reduced by AxesHeight while ChartAreaPositionY stays 0, so the area starts at
        /// the top and the remaining AxesHeight lies below it; ViewHeight 300 with AxesHeight 40
        /// gives 260.
        /// </summary>
        public double ChartAreaHeight
        {
            get
            {
                return ViewHeight - AxesHeight;
            }
        }

        public double ChartAreaPositionX
        {
            get
            {
                return AxesWidth;
            }
        }

        /// <summary>
        /// Always 0, because only the horizontal side is offset by the axis band.
        /// </summary>
        public double ChartAreaPositionY
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Stored and notified only; nothing in this class ties it to the size of Color.
        /// </summary>
        private int colorCount;

        public int ColorCount
        {
            get { return colorCount; }
            set
            {
                colorCount = value;
                RaisePropertyChanged(() => ColorCount);
            }
        }

        /// <summary>
        /// Per-series colors, replaced without notification like Data, so bindings follow only
        /// in-place changes.
        /// </summary>
        private ObservableCollection<Color> color = new ObservableCollection<Color>();

        public ObservableCollection<Color> Color
        {
            get { return color; }
            set { color = value; }
        }

        private Color maxColor = Colors.Black;

        public Color MaxColor
        {
            get { return maxColor; }
            set
            {
                maxColor = value;
                RaisePropertyChanged(() => MaxColor);
            }
        }

        private ObservableCollection<Brush> brush = new ObservableCollection<Brush>();

        public ObservableCollection<Brush> Brush
        {
            get { return brush; }
            set { brush = value; }
        }

        /// <summary>
        /// Callback slot filled by a caller; this class only stores it and never invokes it.
        /// </summary>
        public Action ClearAllBindingsAndDelegate { get; set; }

        protected ChartPositionColorViewModelBase()
        {

        }
    }
}
