/*
 * WPF window for editing emulator parameters: the view model passed to the constructor becomes the
 * data context for its bindings, and the button saves commands from that model's Source.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    /// <summary>
    /// ICMEmuParamsEditer.xaml の相互作用ロジック
    /// </summary>
    public partial class ICMEmuParamsEditer : Window
    {
        #region FieldProperies

        private ICMEmurateParamsViewModel _emurateParamsViewModel;

        #endregion FieldProperies

        #region Properies

        public ICMEmurateParamsViewModel EmurateParamsViewModel
        {
            private set
            {
                _emurateParamsViewModel = value;
                DataContext = _emurateParamsViewModel;
            }
            get
            {
                return _emurateParamsViewModel;
            }
        }

        #endregion Properies

        public ICMEmuParamsEditer(IEmurateParamsViewModelAccessable vm)
        {
            // Runs before the view model is assigned, so the window's elements exist when
            // DataContext is set.
            this.InitializeComponent();
            // The as cast yields null for any other type, leaving DataContext null; a click would
            // then throw when reading Source.
            EmurateParamsViewModel = vm as ICMEmurateParamsViewModel;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ICMEmuCommandsMaker.SaveEmuCommands(this.EmurateParamsViewModel.Source);
        }
    }
}
