/*
 * Code-behind for a heat map view. When the DataContext becomes a HeatMapViewModel, it binds the
 * grid background to HeatMapBrush and the text block to HeatMapValue in code, then hands the view
 * model a callback that clears both bindings. Each binding's Source is fixed to the view model
 * current at that moment, so a new DataContext needs this handler to run again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;


namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// HeatMap.xaml 的交互逻辑
    /// </summary>
    public partial class HeatMap : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the HeatMap class.
        /// </summary>
        public HeatMap()
        {
            InitializeComponent();            
        }

        public HeatMapViewModel ViewModel
        {
            get
            {
                return this.DataContext as HeatMapViewModel;
            }
        }

        /// <summary>
        /// A DataContext that is null or not a HeatMapViewModel leaves any existing bindings in
        /// place.
        /// </summary>
        private void Grid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.ViewModel == null)
            {
                return;
            }
            else
            {
                this.SetBindingsAndDelegate();
            }
        }

        public void SetBindingsAndDelegate()
        {
            this.SetHeatMapBinding();
            // 设定各种delegate
            this.ViewModel.ClearAllBindingsAndDelegate = this.ClearAllBindingsAndDelegate;
        }

        /// <summary>
        /// Removes the bindings on both elements; the view model reaches this through the delegate
        /// assigned in SetBindingsAndDelegate.
        /// </summary>
        public void ClearAllBindingsAndDelegate()
        {            
            BindingOperations.ClearAllBindings(this.heatMapGrid);
            BindingOperations.ClearAllBindings(this.heatMapTB);
        }

        private void SetHeatMapBinding()
        {
            // OneWay: changes flow from the view model to the view only.
            Binding bindProp = new Binding("HeatMapBrush");
            bindProp.Source = this.ViewModel;
            bindProp.Mode = BindingMode.OneWay;
            bindProp.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            this.heatMapGrid.SetBinding(Grid.BackgroundProperty, bindProp);

            bindProp = new Binding("HeatMapValue");
            bindProp.Source = this.ViewModel;
            bindProp.Mode = BindingMode.OneWay;
            bindProp.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            this.heatMapTB.SetBinding(TextBlock.TextProperty, bindProp);
        }

    }
}
