/*
 * Code-behind for a temperature user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.ICM.EngineeringTool.View {
    /// <summary>
    /// SS2kTemperatureView.xaml の相互作用ロジック
    /// </summary>
    public partial class SS2kTemperatureView : UserControl {

        public SS2kTemperatureView() {
            InitializeComponent();
        }
    }
}
