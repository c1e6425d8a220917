/*
 * Code-behind for a gate chart window whose DataContext is an AssembleGateCharViewModel, exposed
 * through the ViewModel property. When the DataContext changes, the window sets the chart
 * control's item template from the view model's CellChartMode and gives the view model a delegate
 * to ChangeWindowSize. Through that delegate the view model can make the window re-raise
 * SizeChanged on each generated chart item's gate canvas content. List selection is copied into
 * ViewModel.SelectedItem, and the OK button runs OkCommand only when CanExecute allows it.
 */
using PFProvider;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Interaction logic for AssembleGateChartWindow.xaml
    /// </summary>
    public partial class AssembleGateChartWindow : Window
    {
        public AssembleGateChartWindow()
        {
            InitializeComponent();

            // The handler removes itself once the window has closed, so the window holds no
            // subscription to its own Closed event afterwards.
            this.Closed += new System.EventHandler(this.Window_Closed);
            
        }

        public AssembleGateCharViewModel ViewModel
        {
            get { return DataContext as AssembleGateCharViewModel; }
            set { DataContext = value; }
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            // ここでイベントを解除
            this.Closed -= new System.EventHandler(this.Window_Closed);
        }

        private void AssembleGateChartWindow1_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var mode = ViewModel.CellChartMode;
            // The enum mode is passed as its int value, so the template chosen depends on the
            // enum's numeric values.
            CellChartControl1.ChangeItemTemplate((int)mode);

            // Each DataContext change replaces the delegate, so the current view model is the one
            // that can start the resize pass.
            ViewModel.ChangeWindowSize = new Action(ChangeWindowSize);
        }

        /// <summary>
        /// OK follows CanCommit, which changes as gates are drawn, removed and renamed; OkCommand then returns the gates.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.OkCommand.CanExecute(this))
            {
                ViewModel.OkCommand.Execute(this);
            }
        }

        private void ListBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A DataContext of any other type makes ViewModel null, and the selection is then
            // ignored; a selected item of another type sets SelectedItem to null.
            if (ViewModel != null && sender is ListView)
            {
                ViewModel.SelectedItem = (sender as ListView).SelectedItem as AssembleGateChartInfoViewModel;
            }
        }

        public void ChangeWindowSize()
        {
            var ig = CellChartControl1.itemControl.ItemContainerGenerator;
            // If item containers are not generated yet, the call does nothing and does not retry
            // later.
            if (ig.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                for (int i = 0; i < ig.Items.Count; i++)
                {
                    var cp = ig.ContainerFromIndex(i);
                    // The item's first ContentPresenter is located, and its Content is the element
                    // that holds the named gate canvas.
                    var panel = cp.FindVisualChild<ContentPresenter>().Content as FrameworkElement;

                    var uc = panel.FindName("GateCanvas") as System.Windows.Controls.UserControl;
                    var element = uc.Content as FrameworkElement;

                    //FrameworkElementのSizeChangedイベントを強制的に発生させる処理
                    var sizeChangedInfo = new SizeChangedInfo(this, new Size(element.ActualWidth, element.ActualHeight), false, false);
                    // SizeChangedEventArgs has no public constructor, so reflection calls the
                    // first non-public instance constructor with the element and the size info.
                    var sizeChangedEventArgs = (SizeChangedEventArgs)typeof(SizeChangedEventArgs).GetConstructors(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)[0].Invoke(new object[] { element, sizeChangedInfo });
                    (sizeChangedEventArgs as RoutedEventArgs).RoutedEvent = FrameworkElement.SizeChangedEvent;
                    element.RaiseEvent(sizeChangedEventArgs);
                }
            }
        }
    }
}
