/*
 * Shows one chart for a chart view model, picking its item template by a chart type number. When
 * the DataContext changes, the old view model loses its GetMainGridSize, SetChartSize and
 * ChangeItemTemplate delegates. The new view model gets them, then the template is switched and
 * CreateChart runs once the axis columns that chart type needs are selected. On a MainGrid resize,
 * an inset size goes to the view model's Resize, and the view model sizes the chart and axis grids
 * back through SetChartSize. Clicks on scatter, histogram or pie items clear earlier highlights,
 * highlight the clicked data and publish jump info items, and context menu handlers change the
 * font and color of a TextBlock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.ModelCommon;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Utility;
using System.Windows.Controls.Primitives;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// CellChartControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CellChartControl : UserControl
    {
        /// <summary>
        /// Maps a chart type number to an action that swaps the item template of itemControl. Only
        /// the keys added in the parameterless constructor exist, so an unlisted type throws in
        /// ChangeItemTemplate.
        /// </summary>
        private Dictionary<int, Action> changeItemTemplateDic;

        /// <summary>
        /// Null whenever the DataContext is not a ChartViewModelBase; the mouse, context menu and
        /// click handlers use it without a null check, so they rely on a view model being attached.
        /// </summary>
        public ChartViewModelBase VM => this.DataContext as ChartViewModelBase;

        public CellChartControl()
        {
            InitializeComponent();

            // Types 1, 21 and 22 all share the Scatter template. 24 is Bar.
            this.changeItemTemplateDic = new Dictionary<int, Action>
                {
                    { 1, () => 
                        { 
                            this.itemControl.ItemTemplate = (DataTemplate)this.Resources["Scatter"]; 
                        }
                    },
                    { 2, () => 
                        { 
                            this.itemControl.ItemTemplate = (DataTemplate)this.Resources["Histogram"];
                        }
                    },
                    { 3, () => 
                        { 
                            this.itemControl.ItemTemplate = (DataTemplate)this.Resources["Pie"]; 
                        }
                    },
                    { 22, () => 
                        { 
                            this.itemControl.ItemTemplate = (DataTemplate)this.Resources["Scatter"]; 
                        }
                    },
                    { 21, () => 
                        { 
                            this.itemControl.ItemTemplate = (DataTemplate)this.Resources["Scatter"]; 
                        }
                    },
                    { 23, () => 
                        { 
                            this.itemControl.ItemTemplate = (DataTemplate)this.Resources["HeatMap"]; 
                        }
                    },
                    { 24, () => 
                        { 
                            this.itemControl.ItemTemplate = (DataTemplate)this.Resources["Bar"]; 
                        }
                    }
                };

            // Starts on the Scatter template until the chartType constructor or an attached view
            // model picks another.
            this.changeItemTemplateDic[1].Invoke();

        }
        /// <summary>
        /// Chaining to the parameterless constructor builds the dictionary and sets the Scatter
        /// default first, so the lookup here can succeed and then replace that default.
        /// </summary>
        public CellChartControl(int chartType) : this()
        {
            this.ChangeItemTemplate(chartType);

        }

        public void ChangeItemTemplate(int chartType)
        {
            // Throws KeyNotFoundException for any chart type not registered by the parameterless
            // constructor.
            this.changeItemTemplateDic[chartType].Invoke();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clearing the three delegates on the replaced view model stops it from calling back
            // into this control, or keeping it reachable, after another view model takes over.
            if (e.OldValue is ChartViewModelBase)
            {
                (e.OldValue as ChartViewModelBase).GetMainGridSize = null;
                (e.OldValue as ChartViewModelBase).SetChartSize = null;
                (e.OldValue as ChartViewModelBase).ChangeItemTemplate = null;
            }

            // When the new DataContext is null or not a chart view model, only the detaching above
            // happens and the current template stays.
            if (this.VM == null) return;

            this.VM.GetMainGridSize = this.GetMainGridSize;
            this.VM.SetChartSize = this.SetChartSize;
            this.VM.ChangeItemTemplate = this.ChangeItemTemplate;

            bool f1 = this.VM.SelectedXColumnInfo != null;
            bool f2 = this.VM.SelectedYColumnInfo != null;

            // The template is switched before any chart is built, and an unregistered ChartType
            // throws here before CreateChart is reached.
            this.ChangeItemTemplate(this.VM.ChartType);

            // Scatter types 1, 21 and 22 and bar type 24 need both X and Y columns; histogram 2
            // and heat map 23 need only X; pie 3 needs none. For example, type 23 with an X column
            // and no Y column still builds, while any other type number builds nothing.
            if (this.VM.ChartType == 1 || this.VM.ChartType == 21 || this.VM.ChartType == 22 || this.VM.ChartType == 24)
            {
                if (f1 && f2)
                {
                    this.VM.CreateChart();
                }
            }
            else if (this.VM.ChartType == 2 || this.VM.ChartType == 23)
            {
                if (f1)
                {
                    this.VM.CreateChart();
                }
            }
            else if (this.VM.ChartType == 3)
            {
                this.VM.CreateChart();
            }
        }

        private void MainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.VM != null)
            {
                // The plot area is the grid less 30 horizontally and 60 vertically, and Resize is
                // called only when both results are positive. A 130 by 160 grid gives Resize(100,
                // 100); a grid 25 wide gives no call.
                if (MainGrid.ActualWidth - 30 > 0 && MainGrid.ActualHeight - 60 > 0)
                {
                    this.VM.Resize(new Size(MainGrid.ActualWidth - 30, MainGrid.ActualHeight - 60));
                }
            }
        }

        /// <summary>
        /// Uses the same 30 and 60 inset as MainGrid_SizeChanged, and returns an empty Size of 0 by
        /// 0 when the grid is too small or not yet laid out, so callers must allow for zero.
        /// </summary>
        public Size GetMainGridSize()
        {
            if (MainGrid.ActualWidth - 30 > 0 && MainGrid.ActualHeight - 60 > 0)
            {
                return new Size(MainGrid.ActualWidth - 30, MainGrid.ActualHeight - 60);
            }

            return new Size();
        }

        /// <summary>
        /// Negative sizes are clamped to 0 because WPF rejects a negative Width or Height. The X
        /// axis and object grids follow only the width and the Y axis grid follows only the height,
        /// so the axes stay matched to the chart grid.
        /// </summary>
        public void SetChartSize(double w, double h)
        {
            if (w < 0) w = 0;
            if (h < 0) h = 0;

            this.ChartGrid.Width = w;
            this.ChartGrid.Height = h;

            this.XAxisGrid.Width = w;
            this.objectGrid.Width = w;

            this.YAxisGrid.Height = h;
        }


        private void objectGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Each pair of On and Out flags is always set to opposite values; like every mouse
            // handler here, this needs VM to be non-null.
            this.VM.IsOnMouseObjectGrid = true;
            this.VM.IsOutMouseObjectGrid = false;
        }

        private void objectGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            this.VM.IsOnMouseObjectGrid = false;
            this.VM.IsOutMouseObjectGrid = true;
        }

        private void XAxisGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            this.VM.IsOnMouseXAxisGrid = true;
            this.VM.IsOutMouseXAxisGrid = false;
        }

        private void XAxisGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            this.VM.IsOnMouseXAxisGrid = false;
            this.VM.IsOutMouseXAxisGrid = true;
        }

        private void YAxisGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            this.VM.IsOnMouseYAxisGrid = true;
            this.VM.IsOutMouseYAxisGrid = false;
        }

        private void YAxisGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            this.VM.IsOnMouseYAxisGrid = false;
            this.VM.IsOutMouseYAxisGrid = true;
        }

        /// <summary>
        /// Hooks the click of the chart an item template holds to Scatter_Click, Histogram_Click or Pie_Click. An item
        /// loads again when it is shown again, so each handler is removed before it is added and is hooked once.
        /// </summary>
        private void ChartItem_Loaded(object sender, RoutedEventArgs e)
        {
            // The ContentControl's Content is the chart itself, and content of any other type gets
            // no click handler.
            object chart = (sender as ContentControl).Content;
            if (chart is ScatterChart scatter)
            {
                scatter.PointClick -= this.Scatter_Click;
                scatter.PointClick += this.Scatter_Click;
            }
            else if (chart is HistogramChart histogram)
            {
                histogram.binClick -= this.Histogram_Click;
                histogram.binClick += this.Histogram_Click;
            }
            else if (chart is PieChart pie)
            {
                pie.SliceClick -= this.Pie_Click;
                pie.SliceClick += this.Pie_Click;
            }
        }

        /// <summary>
        /// Runs only for CellChartViewModel or TrackingChartViewModel. Every component view model
        /// must be a ScatterChartViewModel, because each one is cast and has its marker point and
        /// highlights cleared before the new selection is applied.
        /// </summary>
        public void Scatter_Click(ScatterChartViewModel vm, IFeatureData p)
        {
            if (this.VM is CellChartViewModel || this.VM is TrackingChartViewModel)
            {
                foreach (ChartPositionColorViewModelBase cvm in this.VM.ChartConponentVMs)
                {
                    var scatter = (ScatterChartViewModel)cvm;
                    scatter.Point = null;
                    scatter.HighLightData.Clear();
                }

                var sc = vm as ScatterChartViewModel;
                // A null point leaves every scatter cleared and publishes an empty jump list.
                if (p != null)
                {
                    // Jump items are given their tree and node names before they are published.
                    List<JumpInfoItem> items = this.VM.MakeJumpInfoItems(new List<IFeatureData>() { p });

                    this.VM.SetTreeNameAndNodeNameForJumpInfoItems(items);
                    this.VM.JumpInfoItemsChanged(items);

                    // The marker position comes from the clicked object's values under the
                    // selected X and Y column names, each converted to double; both columns must
                    // be present in its DataDic.
                    double x = (double)Convert.ChangeType(p.DataDic[this.VM.SelectedXColumnInfo.Name], typeof(double));
                    double y = (double)Convert.ChangeType(p.DataDic[this.VM.SelectedYColumnInfo.Name], typeof(double));
                    Point point = new Point { X = x, Y = y };
                    sc.Point = point;
                    sc.HighLightData.Add(p);

                    // With the tracking line setting on, every object in the selected table that
                    // shares the clicked object's track ID is highlighted too; the unboxing cast
                    // requires that ID to be stored as a long.
                    if (this.VM.SettingBase.IsCellTrackingLine)
                    {
                        long trackId = (long)p.DataDic[ObjectData.GetTrackIDColumnName()];
                        IEnumerable<IFeatureData> others = ChartViewModelBase.featureDBChartManager.GetObjectDataInTrackingNumber(this.VM.SelectedTableInfo.SourceName, trackId);
                        foreach (IFeatureData i in others)
                        {
                            sc.HighLightData.Add(i);
                        }
                    }
                }
                else
                {
                    this.VM.JumpInfoItemsChanged(new List<JumpInfoItem>());
                }
            }
        }

        public void Histogram_Click(HistogramChartViewModel vm, List<IFeatureData> featuredatas, HistFeature histFeature)
        {
            if (this.VM is CellChartViewModel || this.VM is TrackingChartViewModel)
            {
                // Every component must be a HistogramChartViewModel, and all of their highlights
                // are cleared before the clicked bin is marked.
                foreach (ChartPositionColorViewModelBase cvm in this.VM.ChartConponentVMs)
                {
                    var hist = (HistogramChartViewModel)cvm;
                    hist.HighLightDatas = null;
                }

                // A null or empty bin list leaves nothing highlighted and publishes an empty jump
                // list.
                if (featuredatas != null && featuredatas.Count > 0)
                {
                    List<JumpInfoItem> items = this.VM.MakeJumpInfoItems(featuredatas);
                    this.VM.SetTreeNameAndNodeNameForJumpInfoItems(items);
                    this.VM.JumpInfoItemsChanged(items);

                    // Only one value, the middle of the clicked bin's range, is highlighted. For
                    // example, a bin spanning 10 to 20 highlights 15.
                    double xvalue = histFeature.RangeMiddle;
                    vm.HighLightDatas = new List<double> { xvalue };
                }
                else
                {
                    this.VM.JumpInfoItemsChanged(new List<JumpInfoItem>());
                }
            }


        }

        private void Pie_Click(PieChartViewModel vm, List<IFeatureData> featureDatas)
        {
            // Pie clicks are handled only for CellChartViewModel, unlike the scatter and histogram
            // clicks, which also accept TrackingChartViewModel. Every component must be a
            // PieChartViewModel, and each one has its slice colors reset.
            if (this.VM is CellChartViewModel == false) return;
            foreach (ChartPositionColorViewModelBase cvm in this.VM.ChartConponentVMs)
            {
                var pie = (PieChartViewModel)cvm;
                pie.ResetColor();
            }

            if (featureDatas != null)
            {
                List<JumpInfoItem> items = this.VM.MakeJumpInfoItems(featureDatas);
                this.VM.SetTreeNameAndNodeNameForJumpInfoItems(items);

                // The slice index is the position of the clicked slice's data list within vm.Data.
                // List<T> does not override Equals, so the match is by reference to that same list
                // object.
                int n = vm.Data.IndexOf(featureDatas);
                List<int> idx = new List<int> { n };
                vm.HighLightColor(idx);

                // Jump items are published only after the slice is recolored.
                this.VM.JumpInfoItemsChanged(items);
            }
            else
            {
                this.VM.JumpInfoItemsChanged(new List<JumpInfoItem>());
            }
        }

        private void MenuItem_TimeStampFont_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's DataContext is the TextBlock whose font is being edited.
            TextBlock mItem = (sender as MenuItem).DataContext as TextBlock;

            System.Windows.Forms.FontDialog fontDialog = new System.Windows.Forms.FontDialog();
            try
            {
                // The dialog starts from the TextBlock's current family and size, while its color
                // is taken from this control's Foreground, which must be a SolidColorBrush.
                var dfont = new System.Drawing.Font(mItem.FontFamily.ToString(), (float)mItem.FontSize);
                fontDialog.Font = dfont;

                var b = this.Foreground as SolidColorBrush;
                fontDialog.Color = System.Drawing.Color.FromArgb(b.Color.R, b.Color.G, b.Color.B);

                fontDialog.AllowVerticalFonts = false;
                fontDialog.ShowEffects = false;
                fontDialog.FixedPitchOnly = false;
                fontDialog.AllowVectorFonts = true;

                if (fontDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    System.Drawing.Font font = fontDialog.Font;

                    // GetName(0) gives the family name for language 0, which is then turned into a
                    // WPF FontFamily.
                    mItem.FontFamily = new FontFamily(font.FontFamily.GetName(0));
                    mItem.FontSize = font.Size;

                    // FontStyle's ToString lists combined flags, such as "Bold, Italic". Bold and
                    // Italic each set their own setting, and Regular has neither.
                    mItem.FontWeight = font.Style.ToString().Contains("Bold") ? FontWeights.Bold : FontWeights.Normal;
                    mItem.FontStyle = font.Style.ToString().Contains("Italic") ? FontStyles.Italic : FontStyles.Normal;

                    var ff = new System.Drawing.Font(mItem.FontFamily.ToString(), (float)mItem.FontSize);
                }
            }
            catch
            {
                // Any exception in the try block, whether from building the first font, showing
                // the dialog or applying the result, resets the family to Meiryo UI and reports an
                // error; the size, weight and style are left as they were.
                mItem.FontFamily = new FontFamily("Meiryo UI");

                MessageBox.Show("This font setting is invalid.", AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // The dialog is disposed on every path, including after an error.
                fontDialog.Dispose();
            }
        }

        private void MenuItem_TimeStampColor_Click(object sender, RoutedEventArgs e)
        {
            // The TextBlock's Foreground must be a SolidColorBrush, so that its RGB can start the
            // dialog; the starting color is set as fully opaque.
            TextBlock mItem = (sender as MenuItem).DataContext as TextBlock;

            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();

            SolidColorBrush b = mItem.Foreground as SolidColorBrush;
            colorDialog.Color = System.Drawing.Color.FromArgb(b.Color.R, b.Color.G, b.Color.B);

            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SolidColorBrush brush = new SolidColorBrush();
                // The channels are copied one by one because System.Drawing.Color and
                // System.Windows.Media.Color are separate types. Alpha is taken from the dialog's
                // color.
                Color color = new Color();
                color.B = colorDialog.Color.B;
                color.R = colorDialog.Color.R;
                color.G = colorDialog.Color.G;
                color.A = colorDialog.Color.A;
                brush.Color = color;
                mItem.Foreground = brush;
            }
        }

        /// <summary>
        /// Works the same as the timestamp font handler, for the text box menu's TextBlock.
        /// </summary>
        private void MenuItem_TextBoxFont_Click(object sender, RoutedEventArgs e)
        {
            TextBlock mItem = (sender as MenuItem).DataContext as TextBlock;

            System.Windows.Forms.FontDialog fontDialog = new System.Windows.Forms.FontDialog();
            try
            {
                var dfont = new System.Drawing.Font(mItem.FontFamily.ToString(), (float)mItem.FontSize);
                fontDialog.Font = dfont;

                var b = this.Foreground as SolidColorBrush;
                fontDialog.Color = System.Drawing.Color.FromArgb(b.Color.R, b.Color.G, b.Color.B);

                fontDialog.AllowVerticalFonts = false;
                fontDialog.ShowEffects = false;
                fontDialog.FixedPitchOnly = false;
                fontDialog.AllowVectorFonts = true;

                if (fontDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    System.Drawing.Font font = fontDialog.Font;

                    mItem.FontFamily = new FontFamily(font.FontFamily.GetName(0));
                    mItem.FontSize = font.Size;

                    mItem.FontWeight = font.Style.ToString().Contains("Bold") ? FontWeights.Bold : FontWeights.Normal;
                    mItem.FontStyle = font.Style.ToString().Contains("Italic") ? FontStyles.Italic : FontStyles.Normal;

                    var ff = new System.Drawing.Font(mItem.FontFamily.ToString(), (float)mItem.FontSize);
                }
            }
            catch
            {
                mItem.FontFamily = new FontFamily("Meiryo UI");

                MessageBox.Show("This font setting is invalid.", AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                fontDialog.Dispose();
            }
        }

        /// <summary>
        /// Works the same as the timestamp color handler, for the text box menu's TextBlock.
        /// </summary>
        private void MenuItem_TextBoxColor_Click(object sender, RoutedEventArgs e)
        {
            TextBlock mItem = (sender as MenuItem).DataContext as TextBlock;
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            SolidColorBrush b = mItem.Foreground as SolidColorBrush;

            colorDialog.Color = System.Drawing.Color.FromArgb(b.Color.R, b.Color.G, b.Color.B);

            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SolidColorBrush brush = new SolidColorBrush();
                Color color = new Color();
                color.B = colorDialog.Color.B;
                color.R = colorDialog.Color.R;
                color.G = colorDialog.Color.G;
                color.A = colorDialog.Color.A;
                brush.Color = color;
                mItem.Foreground = brush;
            }
        }

        private void MainGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Records where the menu was opened, relative to subGrid, so the view model can use
            // that point for its menu commands.
            this.VM.ContextMenuOpenPoint = Mouse.GetPosition(this.subGrid);
        }
    }
}
