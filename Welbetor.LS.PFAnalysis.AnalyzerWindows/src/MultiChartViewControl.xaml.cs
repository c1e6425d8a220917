/*
 * Hosts four chart controls and moves them between the grids of a tabbed layout. When a
 * MultiChartViewModelBase arrives as DataContext, four ChartBaseControl instances are bound to its
 * ChartVMs entries 0 to 3, and the view model receives a callback that returns the grid for its
 * SelectedIndex. On a tab change, or when the option toggle is unchecked, ChangeLayout empties the
 * layout grids and places the charts again: one chart on each single tab, two chosen by check
 * flags on the split tabs, and all four on the last tab. ChangeLayout indexes the chart list, so a
 * DataContext change must have created the charts before any layout runs.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Welbetor.LS.PF.CommandBase.Command;
using Welbetor.LS.PFAnalysis;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PF.MeasurementMetaData;
using Welbetor.LS.PF.MeasurementMetaData.CellFolderContainer;
using Welbetor.LS.PF.MeasurementMetaData.Container;
using Welbetor.LS.PFAnalysis.TableTheme;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PF.MessageBox;


namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// MultiChartViewControl.xaml の相互作用ロジック
    /// </summary>
    public partial class MultiChartViewControl : UserControl
    {
        /// <summary>
        /// Null whenever the DataContext is not a MultiChartViewModelBase; GetFrameworkElemnt and
        /// the two split-layout methods read it without a null check.
        /// </summary>
        public MultiChartViewModelBase ViewModel
        {
            get { return this.DataContext as MultiChartViewModelBase; }
        }

        /// <summary>
        /// ChartBaseControlリスト
        /// </summary>
        private List<ChartBaseControl> CellChartControllList = new List<ChartBaseControl>();

        public MultiChartViewControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs again on every DataContext change; the four controls are created once and rebound
        /// to the current view model on each run.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A cleared context, or one of another type, has nothing to bind.
            if (ViewModel == null) return;

            // Gives the view model a way to ask this view for its target grid; it is reassigned on
            // each context change, so the newest view model gets it.
            ViewModel.GetFrameworkElement = this.GetFrameworkElemnt;

            //ChartBaseControlを4つ作成する
            for (int i = 0; i < 4; i++)
            {
                // Reuses the control at index i if one exists, so repeated context changes keep
                // the same four instances and only refresh their bindings.
                ChartBaseControl view = i < this.CellChartControllList.Count ? this.CellChartControllList[i] : new ChartBaseControl();
                // For i = 2 the path is ChartVMs[2], so that control's DataContext follows element
                // 2 of the view model's ChartVMs; because Source is set explicitly, the binding
                // does not depend on the control's inherited DataContext.
                Binding _binding = new Binding("ChartVMs[" + i + "]");
                _binding.Source = this.ViewModel;
                _binding.Mode = BindingMode.OneWay;
                _binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                view.SetBinding(UserControl.DataContextProperty, _binding);

                // Adds the control only on the first pass, so the list never holds more than four
                // entries.
                if (i >= this.CellChartControllList.Count) this.CellChartControllList.Add(view);

            }
        }

        /// <summary>
        /// ChartBaseControlを格納するするフレームワークエレメントを返す
        /// </summary>
        /// <returns></returns>
        public FrameworkElement GetFrameworkElemnt()
        {
            // Maps SelectedIndex to a grid: 0 to 3 give Grid1 to Grid4, 4 gives Grid201 and 5
            // gives Grid202. Any other value, such as 6 or -1, falls through to Grid301.
            if (ViewModel.SelectedIndex == 0)
            {
                return Grid1;
            }
            else if (ViewModel.SelectedIndex == 1)
            {
                return Grid2;
            }
            else if (ViewModel.SelectedIndex == 2)
            {
                return Grid3;
            }
            else if (ViewModel.SelectedIndex == 3)
            {
                return Grid4;
            }
            else if (ViewModel.SelectedIndex == 4)
            {
                return Grid201;
            }
            else if (ViewModel.SelectedIndex == 5)
            {
                return Grid202;
            }
            return Grid301;

        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeLayout();
        }

        /// <summary>
        /// 表示されるチャートの切り替え
        /// </summary>
        private void ChangeLayout()
        {
            //レイアウトに入っているGridを全て空にする
            Grid1.Children.Clear();
            // Every layout grid is emptied first because a chart can have only one parent; adding
            // a chart that still sits in a grid of the previous tab would throw.
            Grid2.Children.Clear();
            Grid3.Children.Clear();
            Grid4.Children.Clear();

            Grid21.Children.Clear();
            Grid22.Children.Clear();
            Grid23.Children.Clear();
            Grid24.Children.Clear();

            Grid31.Children.Clear();
            Grid32.Children.Clear();
            Grid33.Children.Clear();
            Grid34.Children.Clear();

            // Tabs 0 to 3 show one chart each, tabs 4 and 5 show two charts picked by the check
            // flags, and tab 6 shows all four; any other index leaves every layout grid empty.
            if (this.tabControl1.SelectedIndex == 0)
            {
                Grid1.Children.Add(CellChartControllList[0]);
            }
            else if (this.tabControl1.SelectedIndex == 1)
            {
                Grid2.Children.Add(CellChartControllList[1]);
            }
            else if (this.tabControl1.SelectedIndex == 2)
            {
                Grid3.Children.Add(CellChartControllList[2]);
            }
            else if (this.tabControl1.SelectedIndex == 3)
            {
                Grid4.Children.Add(CellChartControllList[3]);
            }
            else if (this.tabControl1.SelectedIndex == 4)
            {
                ChangeLayoutLeftRight();
            }
            else if (this.tabControl1.SelectedIndex == 5)
            {
                ChangeLayoutTopBottom();
            }
            else if (this.tabControl1.SelectedIndex == 6)
            {
                Grid31.Children.Add(CellChartControllList[0]);
                Grid32.Children.Add(CellChartControllList[1]);
                Grid33.Children.Add(CellChartControllList[2]);
                Grid34.Children.Add(CellChartControllList[3]);
            }
        }

        /// <summary>
        /// 2パターンの左右合成チャートの切り替え
        /// </summary>
        private void ChangeLayoutLeftRight()
        {
            // The first slot takes the chart of the first true flag among IsCheck11, IsCheck12 and
            // IsCheck13, and falls back to chart 3 when none is set.
            if (ViewModel.IsCheck11) Grid21.Children.Add(CellChartControllList[0]);
            else if (ViewModel.IsCheck12) Grid21.Children.Add(CellChartControllList[1]);
            else if (ViewModel.IsCheck13) Grid21.Children.Add(CellChartControllList[2]);
            else Grid21.Children.Add(CellChartControllList[3]);

            // If both slots pick the same chart, it stays in the first slot only, because an
            // element can have just one parent.
            if (ViewModel.IsCheck21) AddChart(Grid22, CellChartControllList[0]);
            else if (ViewModel.IsCheck22) AddChart(Grid22, CellChartControllList[1]);
            else if (ViewModel.IsCheck23) AddChart(Grid22, CellChartControllList[2]);
            else AddChart(Grid22, CellChartControllList[3]);
        }

        /// <summary>
        /// Adds the chart to the panel unless it already has a parent.
        /// </summary>
        private void AddChart(Panel panel, ChartBaseControl chart)
        {
            if (chart.Parent == null) panel.Children.Add(chart);
        }

        /// <summary>
        /// 2パターンの上下合成チャートの切り替え
        /// </summary>
        private void ChangeLayoutTopBottom()
        {
            if (ViewModel.IsCheck11) Grid23.Children.Add(CellChartControllList[0]);
            else if (ViewModel.IsCheck12) Grid23.Children.Add(CellChartControllList[1]);
            else if (ViewModel.IsCheck13) Grid23.Children.Add(CellChartControllList[2]);
            else Grid23.Children.Add(CellChartControllList[3]);

            // The same single-parent rule applies as in the left/right pair: with IsCheck12 and
            // IsCheck22 both true, chart 1 fills Grid23 and Grid24 stays empty.
            if (ViewModel.IsCheck21) AddChart(Grid24, CellChartControllList[0]);
            else if (ViewModel.IsCheck22) AddChart(Grid24, CellChartControllList[1]);
            else if (ViewModel.IsCheck23) AddChart(Grid24, CellChartControllList[2]);
            else AddChart(Grid24, CellChartControllList[3]);
        }


        private void toggleButtonOption_Unchecked(object sender, RoutedEventArgs e)
        {
            // Re-applies the layout of the current tab so that changed check flags take effect.
            ChangeLayout();
        }
    }
}
