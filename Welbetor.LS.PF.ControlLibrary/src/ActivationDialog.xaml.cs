/*
 * Code-behind for the activation window, plus a template selector for its mode items. The window's
 * DataContext is expected to be an ActivationSettingViewModel, which receives this window as its
 * Owner whenever the context changes. Continue saves the activation info through the view model
 * and closes with DialogResult true, unless the view model has set IsCancelRemove. Cancel closes
 * with false.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// ActivationDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class ActivationDialog : Window
    {
        #region 
        public ActivationDialog()
        {
            InitializeComponent();
        }
        #endregion
        #region 
        public ActivationSettingViewModel ViewModel { get { return this.DataContext as ActivationSettingViewModel; } }
        #endregion
        #region
        private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var tt = sender as System.Windows.Controls.TextBox;
            // Strips leading and trailing whitespace on every edit, including pasted text.
            tt.Text = tt.Text.Trim();
        }
        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.Owner = this;
            }
        }
        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveActivationInfo();
            // When IsCancelRemove is set after saving, the window stays open so the user can
            // continue.
            if (!ViewModel.IsCancelRemove)
            {
                this.DialogResult = true;
                this.Close();
            }
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        #endregion
    }

    public class ActivationTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var model = item as ActivationModeViewModel;
            if (model == null) { return null; }
            // Modes with removal data get the "removetemplate" resource and all others get
            // "unlocktemplate". TryFindResource yields null when the key is missing, and then no
            // template is applied.
            if (model.HasRemovalData)
            {
                return (container as FrameworkElement).TryFindResource("removetemplate") as DataTemplate;
            }
            else
            {
                return (container as FrameworkElement).TryFindResource("unlocktemplate") as DataTemplate;
            }
        }
    }
}
