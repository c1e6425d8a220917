/*
 * Forwards the buttons, keys and menu items of the channel-editing dialog to the
 * AssembleChannelViewModel held in DataContext. OK commits the edits with UpdateSourceObject, then
 * closes with DialogResult true. Next and the menu items set IsClickNext, and optionally
 * SelectedNextCommand, before taking the same OK path. ChProjectionTemplateSelector picks the
 * parameter template for a row from the row's HasParameter flag and the runtime type of its
 * Parameter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// AssembleChannelWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AssembleChannelWindow : Window
    {
        #region === Constructor ===
        public AssembleChannelWindow()
        {
            this.InitializeComponent();

        }
        #endregion

        #region === Public properties ===
        public AssembleChannelViewModel ViewModel
        {
            // Returns null when DataContext is unset or of another type, and the handlers below
            // call into it without checking.
            get { return this.DataContext as AssembleChannelViewModel; }
            set { this.DataContext = value; }
        }
        #endregion

        #region === Private event methods ===
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Escape cancels the dialog and is marked handled so it goes no further.
            if (e.Key == Key.Escape)
            {
                this.DialogResult = false;
                this.Close();
                e.Handled = true;
            }
        }

        private void ListView_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Delete removes a channel only while the view model's IsEnableRemoveButton flag is
            // true.
            if ((e.Key == Key.Delete) && (this.ViewModel.IsEnableRemoveButton == true))
            {
                this.ViewModel.RemoveChannel();
                e.Handled = true;
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Committing before setting DialogResult ensures the edits are applied by the time
            // ShowDialog returns.
            this.ViewModel.UpdateSourceObject();
            this.DialogResult = true;

            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;

            this.Close();
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before the OK path, so the caller sees both IsClickNext and
            // DialogResult true.
            this.ViewModel.IsClickNext = true;
            this.OKButton_Click(sender, e);
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if(fe != null)
            {
                // Only a Tuple<string, ICommand> data context replaces SelectedNextCommand;
                // otherwise the previous selection is kept and the click still acts as Next.
                if(fe.DataContext is Tuple<string, ICommand>)
                {
                    this.ViewModel.SelectedNextCommand = fe.DataContext as Tuple<string, ICommand>;
                }
            }
            this.NextButton_Click(sender, e);
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.AddChannel();
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.RemoveChannel();
        }

        private void DefaultButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.SetDefaultChannel();
        }

        private void upButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.IndexUpChannel();
        }

        private void downButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.IndexDownChannel();
        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's DataContext is the row item, and its
            // UpdateProjectionAndSelectionChange is passed as the callback together with its
            // ChSetting.
            AssembleChannelItemViewModel vm = (sender as FrameworkElement).DataContext as AssembleChannelItemViewModel;
            vm.SelectedProjection.ShowParameterWindow(vm.UpdateProjectionAndSelectionChange, vm.ChSetting);
        }
        #endregion
    }

    public class ChProjectionTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var checkItem = this.GetCheckItem(item);

            // Item types that GetCheckItem does not recognise get null, so the default template is
            // used.
            if (checkItem == null)
            {
                return null;
            }
            // A row without a parameter always gets projectionParameterTemplate, whatever its
            // Parameter type; with a parameter, a ProjectionParameter also gets it and a
            // DPCParameter gets dpcParameterTemplate.
            if (!checkItem.Item1 || checkItem.Item2 is ProjectionParameter)
            {
                return (container as FrameworkElement).TryFindResource("projectionParameterTemplate") as DataTemplate;
            }
            else if (checkItem.Item2 is DPCParameter)
            {
                return (container as FrameworkElement).TryFindResource("dpcParameterTemplate") as DataTemplate;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reduces a recognised row to a (HasParameter, Parameter) pair, or returns null for
        /// anything else.
        /// </summary>
        private Tuple<bool, IProjectionParameter> GetCheckItem(object src)
        {
            if (src is AssembleProjectionItemViewModel)
            {
                var item = src as AssembleProjectionItemViewModel;
                return new Tuple<bool, IProjectionParameter>(item.HasParameter, item.Parameter);
            }
            else if (src is ChannelSettingItemViewModel || src is TrainChanelItemViewModel)
            {
                // Items of either matched type are read through a ChannelSettingItemViewModel
                // cast.
                var item = src as ChannelSettingItemViewModel;
                return new Tuple<bool, IProjectionParameter>(item.HasParameter, item.Parameter);
            }
            return null;
        }
    }
}
