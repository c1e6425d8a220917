/*
 * Dialog code-behind for editing a list of trees through the AssembleLinkViewModel held in
 * DataContext. The Add and Remove buttons and the Delete key change the list. OK and Next push the
 * edits with UpdateSource before closing with DialogResult true, while Cancel or Escape close with
 * false without calling it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// AssembleLinkWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AssembleLinkWindow : Window
    {
        public AssembleLinkWindow()
        {
            InitializeComponent();
        }

        public AssembleLinkViewModel ViewModel
        {
            get { return DataContext as AssembleLinkViewModel; }
            set { DataContext = value; }
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                DialogResult = false;
                this.Close();
                e.Handled = true;
            }
        }

        private void ListBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Delete is consumed only when removal is enabled; otherwise the key passes on
            // unhandled.
            if (e.Key == Key.Delete && ViewModel.IsEnableRemoveButton)
            {
                if (ViewModel.IsEnableRemoveButton)
                {
                    ViewModel.RemoveTree();
                }
                e.Handled = true;
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // UpdateSource runs before DialogResult is set, so Next, which routes through here,
            // also commits the edits.
            ViewModel.UpdateSource();
            DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.IsClickNext = true;
            OKButton_Click(sender, e);
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Menu entries carry a Tuple<string, ICommand> as DataContext; any other sender keeps
            // the previous SelectedNextCommand.
            FrameworkElement element = sender as FrameworkElement;
            if (element != null && element.DataContext is Tuple<string, ICommand>)
            {
                ViewModel.SelectedNextCommand = element.DataContext as Tuple<string, ICommand>;
            }
            NextButton_Click(sender, e);
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AddTree();
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.RemoveTree();
        }
    }
}
