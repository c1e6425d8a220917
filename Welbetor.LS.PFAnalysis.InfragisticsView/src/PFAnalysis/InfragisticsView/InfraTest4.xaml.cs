/*
 * Code-behind for a test window that drives a pie chart with three slices whose sizes follow a
 * counter. Update builds three integer lists: the first holds counter items, the second 5000 minus
 * counter, and the third always 40. It sets them as the chart's items source with red, blue and
 * green brushes. Two buttons step the counter up or down by one, redraw the chart and show the
 * value in tb.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Welbetor.LS.PFAnalysis.DBManager;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// InfraTest4.xaml の相互作用ロジック
    /// </summary>
    public partial class InfraTest4 : Window
    {
        int counter;

        public InfraTest4()
        {
            InitializeComponent();
            // A threshold of zero keeps small slices, such as the first one while the counter is
            // low, from being merged into an others slice.
            xamPieChart.OthersCategoryThreshold = 0;

            this.Closed += new EventHandler(Window_Closed);

            // counter is still 0 here, so the first slice starts empty and the second holds 5000
            // items.
            Update(counter);
        }
        void Update(int param)
        {
            List<List<int>> data = new List<List<int>>();
            List<int> list1 = new List<int>();
            for (int i = 0; i < param; i++)
            {
                list1.Add(i);
            }
            List<int> list2 = new List<int>();
            // When param exceeds 5000 this loop runs zero times, so 5001 leaves list2 empty;
            // likewise a negative param leaves list1 empty.
            for (int i = 0; i < 5000 - param; i++)
            {
                list2.Add(i);
            }
            List<int> list3 = new List<int>();
            for (int i = 0; i < 40; i++)
            {
                list3.Add(i);
            }
            data.Add(list1);
            data.Add(list2);
            data.Add(list3);
            xamPieChart.ItemsSource = data;
            xamPieChart.Brushes = new Infragistics.BrushCollection() { Brushes.Red, Brushes.Blue, Brushes.Green };

        }

        private void Window_Closed(object sender, EventArgs e)
        {
            this.Closed -= new EventHandler(Window_Closed);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            counter += 1;
            Update(counter);
            tb.Text = counter.ToString();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // At negative counts list1 is empty and list2 holds more than 5000 items; for example
            // -3 gives 5003.
            counter -= 1;
            Update(counter);
            tb.Text = counter.ToString();
        }
    }
}
