// Stand-in for the Infragistics WPF pie chart (XamPieChart), written for this project:
// a plain control with the members the views call; nothing is drawn.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Charts
{
    public class XamPieChart : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(XamPieChart));
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public static readonly DependencyProperty ValueMemberPathProperty =
            DependencyProperty.Register(nameof(ValueMemberPath), typeof(string), typeof(XamPieChart));
        public string ValueMemberPath { get => (string)GetValue(ValueMemberPathProperty); set => SetValue(ValueMemberPathProperty, value); }

        public static readonly DependencyProperty BrushesProperty =
            DependencyProperty.Register(nameof(Brushes), typeof(BrushCollection), typeof(XamPieChart));
        public BrushCollection Brushes { get => (BrushCollection)GetValue(BrushesProperty); set => SetValue(BrushesProperty, value); }

        public static readonly DependencyProperty ExplodedSlicesProperty =
            DependencyProperty.Register(nameof(ExplodedSlices), typeof(IndexCollection), typeof(XamPieChart));
        public IndexCollection ExplodedSlices { get => (IndexCollection)GetValue(ExplodedSlicesProperty); set => SetValue(ExplodedSlicesProperty, value); }

        public static readonly DependencyProperty OthersCategoryThresholdProperty =
            DependencyProperty.Register(nameof(OthersCategoryThreshold), typeof(double), typeof(XamPieChart), new PropertyMetadata(3.0));
        public double OthersCategoryThreshold { get => (double)GetValue(OthersCategoryThresholdProperty); set => SetValue(OthersCategoryThresholdProperty, value); }

        /// <summary>
        /// SliceClick is never raised in this stub, unlike the Infragistics chart, which raises it
        /// when a slice is clicked.
        /// </summary>
        public event SliceClickEventHandler SliceClick;
    }

    /// <summary>Indices of pie slices.</summary>
    public class IndexCollection : ObservableCollection<int> { }

    public delegate void SliceClickEventHandler(object sender, SliceClickEventArgs e);

    public class SliceClickEventArgs : EventArgs
    {
        public SliceClickEventArgs(object dataContext)
        {
            DataContext = dataContext;
        }

        /// <summary>The data item of the clicked slice.</summary>
        public object DataContext { get; }
    }
}
