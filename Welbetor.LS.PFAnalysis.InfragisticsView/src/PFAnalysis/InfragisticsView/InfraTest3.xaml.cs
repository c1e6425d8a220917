/*
 * Code-behind for a test window that shows a stacked column chart with error bars. When the chart
 * loads, the error bar setting gets a vertical DataCalculator that reads the X member of the
 * points in the chart's LineTestModel data context. LineTestModel supplies four fixed points for
 * that purpose.
 */
using Infragistics.Controls.Charts;
using Infragistics.Math.Calculators;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// InfraTest3.xaml の相互作用ロジック
    /// </summary>
    public partial class InfraTest3 : Window
    {
        public InfraTest3()
        {
            InitializeComponent();

            this.Closed += new EventHandler(Window_Closed);

            ErrorBarSetting.VerticalCalculator.Changed += new EventHandler<EventArgs>(VerticalCalculator_Changed);
        }

        void VerticalCalculator_Changed(object sender, EventArgs e)
        {
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            this.Closed -= new EventHandler(Window_Closed);
        }

        private void StackedColumnChart_Loaded(object sender, RoutedEventArgs e)
        {
            // The sender must be a XamDataChart whose DataContext is a LineTestModel; otherwise
            // viewModel is null and reading Datas throws.
            var viewModel = (sender as XamDataChart).DataContext as LineTestModel;

            var setting = ErrorBarSetting;
            // ValueMemberPath "X" makes the calculator read each Point's X coordinate, here 1
            // through 4.
            setting.VerticalCalculator = new DataCalculator() { ItemsSource = viewModel.Datas, ValueMemberPath = "X" };
        }

        private void StackedColumnChart_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void Grid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }

    public class LineTestModel
    {
        public List<Point> Datas { get; set; }

        public LineTestModel()
        {
            // Four points on the line y = x, from (1,1) to (4,4), in that order.
            Datas = new List<Point>();
            Datas.Add(new Point(1, 1));
            Datas.Add(new Point(2, 2));
            Datas.Add(new Point(3, 3));
            Datas.Add(new Point(4, 4));
        }

    }
}
