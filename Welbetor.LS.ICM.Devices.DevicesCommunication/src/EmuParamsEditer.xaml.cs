/*
 * Shows a window whose controls bind to the view model passed to the constructor, and whose button
 * saves that view model's Source through EmuCommandsMaker.SaveEmuCommands.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    /// <summary>
    /// EmuParamsEditer.xaml の相互作用ロジック
    /// </summary>
    public partial class EmuParamsEditer : Window
    {
        private EmurateParamsViewModel emurateParamsViewModel;
        public EmurateParamsViewModel EmurateParamsViewModel
        {
            get { return emurateParamsViewModel; }
            // Setting the property also sets DataContext, so the XAML bindings follow whichever
            // view model is assigned.
            private set { emurateParamsViewModel = value; this.DataContext = emurateParamsViewModel; }
        }

        public EmuParamsEditer(IEmurateParamsViewModelAccessable vm)
        {
            InitializeComponent();
            this.EmurateParamsViewModel = vm as EmurateParamsViewModel;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            EmuCommandsMaker.SaveEmuCommands(emurateParamsViewModel.Source);
        }
    }
}
