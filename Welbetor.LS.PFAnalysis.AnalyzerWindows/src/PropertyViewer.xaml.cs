/*
 * Hands its view model two callbacks for reading the selected tab, and provides the double-click
 * command dispatcher shared with other analyzer views. Both callbacks go through
 * GetSelectedTabItem, which returns a tab only once the tab control's containers are generated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for PropertyViewer.xaml
    /// </summary>
    public partial class PropertyViewer : UserControl
    {
        public PropertyViewer()
        {
            InitializeComponent();
        }

        public PropertyViewerViewModel ViewModel
        {
            get { return this.DataContext as PropertyViewerViewModel; }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            // Rewired on each context change so a new view model also gets the callbacks; a null
            // or other-typed context is skipped.
            ViewModel.GetSelectTabNameFunc = GetSelectTabName;
            ViewModel.GetFrameworkElementFunc = GetFrameworkElement;
        }

        private void DetectAlgorithmViewControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DetectAlgorithmViewModel vm = (sender as FrameworkElement).DataContext as DetectAlgorithmViewModel;
            string targetName = vm == null ? null : vm.Source.Name;

            SendCommand(AppProvider.Current.WindowItem.ViewCommands.AssembleAlgorithmCommand, e, targetName);
        }

        /// <summary>
        /// Acts only while the left button is down; a command that cannot execute shows a non-empty
        /// errorMessage in a modal box owned by the main window, and otherwise does nothing.
        /// </summary>
        internal static void SendCommand(ICommand command, MouseButtonEventArgs e, object param = null, string errorMessage = null)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (command.CanExecute(param))
                {
                    command.Execute(param);
                }
                else if(errorMessage != null  && errorMessage != "")
                {
                    MessageBox.Show(Application.Current.MainWindow, errorMessage, AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        private string GetSelectTabName()
        {
            TabItem tabItem = GetSelectedTabItem();
            if (tabItem == null) { return ""; }

            return tabItem.Header.ToString();
        }

        private FrameworkElement GetFrameworkElement()
        {
            TabItem tabItem = GetSelectedTabItem();
            if (tabItem == null) { return null; }

            string name = GetSelectTabName();
            // Removes spaces from the header and appends Item, e.g. header "Detect Algorithm"
            // gives "DetectAlgorithmItem", then looks that name up in the tab's name scope.
            string ArgumentName = 
                (!string.IsNullOrEmpty(name))
                ? name.Replace(" ", "") + "Item"
                : null;

            if (ArgumentName == null)
            {
                return null;
            }

            return tabItem.FindName(ArgumentName) as FrameworkElement;
        }

        private TabItem GetSelectedTabItem()
        {
            // Before the containers exist, the callers receive null, which becomes empty header
            // text or no element.
            if (this.tabControl.ItemContainerGenerator.Status
                    != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated) { return null; }

            return this.tabControl.ItemContainerGenerator.
                    ContainerFromIndex(ViewModel.SelectedTabIndex) as TabItem;
        }
    }
}
