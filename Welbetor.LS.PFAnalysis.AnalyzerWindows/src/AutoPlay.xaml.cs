/*
 * Code-behind for an auto-play control that creates its own AutoPlayViewModel3D and passes the
 * button actions to it by setting its start, stop, reset and speed flags. It also enables and
 * disables the buttons and angle controls to match the current state. The view model can drive the
 * control back through two-way bound triggers: setting IsStopRequested or ResetStatus to true runs
 * a stop or a full reset, and the control then writes false back. The stop button and the stop
 * trigger share StopAutoPlay, and a reset through the trigger also puts Angle back to 0 and
 * AutoPlaySpeed to 1.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class AutoPlay : UserControl
    {
        /// <summary>
        /// The default is false, and the callback fires on every change of value, including the
        /// write back to false that the handler makes itself.
        /// </summary>
        public static readonly DependencyProperty IsStopRequestedProperty = DependencyProperty.Register(nameof(IsStopRequested), typeof(bool), typeof(AutoPlay), new PropertyMetadata(false, (o, args) =>
        {
            (o as AutoPlay)?.OnStopRequestedChanged();
        }));

        public static readonly DependencyProperty ResetStatusProperty = DependencyProperty.Register(nameof(ResetStatus), typeof(bool), typeof(AutoPlay), new PropertyMetadata(false, (o, args) =>
        {
            (o as AutoPlay)?.OnResetStatusChanged();
        }));

        public AutoPlay()
        {
            InitializeComponent();

            // DataContext must be assigned before CreateBinding runs, because each binding reads
            // its Source from DataContext when it is created and keeps that one instance from then
            // on.
            DataContext = new AutoPlayViewModel3D();

            CreateBinding(nameof(ResetStatus), ResetStatusProperty, BindingMode.TwoWay);
            CreateBinding(nameof(IsStopRequested), IsStopRequestedProperty, BindingMode.TwoWay);



        }

        public bool IsStopRequested
        {
            get { return (bool)GetValue(IsStopRequestedProperty); }
            set { SetValue(IsStopRequestedProperty, value); }
        }

        private void OnStopRequestedChanged()
        {
            // The handler acts only on true, so writing false back does not loop: that write
            // re-enters the callback, finds false and does nothing. The two-way binding then
            // pushes false to the view model, so the next true counts as a change again.
            if (IsStopRequested)
            {
                StopAutoPlay(this, null);
                IsStopRequested = false;
            }

        }

        public bool ResetStatus
        {
            get { return (bool)GetValue(ResetStatusProperty); }
            set { SetValue(ResetStatusProperty, value); }
        }

        private void OnResetStatusChanged()
        {

            // A reset also stops playback and re-enables the angle controls that StartAutoPlay
            // disabled, then restores the defaults before it clears the trigger.
            if (ResetStatus)
            {
                AngleCombobox.IsEnabled = true;
                AngleSlider.IsEnabled = true;
                StopAutoPlay(this, null);
                this.ChangeAllControlValuesToDefault();
                ResetStatus = false;
            }
        }

        private void ChangeAllControlValuesToDefault()
        {
            if (this.ViewModel != null)
            {
                this.ViewModel.Angle = 0;
                this.ViewModel.AutoPlaySpeed = 1;
            }
        }

        private void CreateBinding(string sourceProperty, DependencyProperty dp, BindingMode mode)
        {
            var binding = new Binding(sourceProperty)
            {
                Mode = mode,
                Source = DataContext as AutoPlayViewModel3D
            };
            BindingOperations.SetBinding(this, dp, binding);
        }

        public AutoPlayViewModel3D ViewModel => DataContext as AutoPlayViewModel3D;

        private void StartAutoPlay(object sender, RoutedEventArgs e)
        {
            AngleCombobox.IsEnabled = false;
            AngleSlider.IsEnabled = false;
            ResetButton.IsEnabled = false;
            ViewModel.IsStartAutoPlay = true;
            StartAutoPlayBtn.IsEnabled = false;
            StopAutoPlayBtn.IsEnabled = true;
        }

        private void StopAutoPlay(object sender, RoutedEventArgs e)
        {
            ResetButton.IsEnabled = true;
            ViewModel.IsStopAutoPlay = true;
            StartAutoPlayBtn.IsEnabled = true;
            StopAutoPlayBtn.IsEnabled = false;
        }

        private void ResetAutoPlay(object sender, RoutedEventArgs e)
        {
            AngleCombobox.IsEnabled = true;
            AngleSlider.IsEnabled = true;
            ViewModel.IsResetAutoPlay = true;
        }

        private void ChangeSpeed(object sender, RoutedEventArgs e)
        {
            ViewModel.IsChangeSpeed = true;
        }
    }
}
