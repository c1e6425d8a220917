/*
 * Code-behind that only loads its XAML and exposes the DataContext as a WaterSupplyViewModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// WaterSupplyView.xaml の相互作用ロジック
    /// </summary>
    public partial class WaterSupplyView : UserControl
    {
        public WaterSupplyView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when the DataContext is unset or of another type, due to the as-cast.
        /// </summary>
        public ViewModel.WaterSupplyViewModel WaterSupplyViewModel
        {
            get { return this.DataContext as ViewModel.WaterSupplyViewModel; }
        }
    }
}
