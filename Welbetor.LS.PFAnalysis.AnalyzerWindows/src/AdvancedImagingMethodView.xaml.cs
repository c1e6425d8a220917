/*
 * Code-behind for a control that edits imaging method parameters. Hovering the add control hands
 * the DataContext view model to its own NotifyOnSelected. When keyboard focus leaves the item
 * list, each parameter editor's text binding is forced to write back to its source. Button clicks
 * are forwarded to one helper object, with this control passed in, to open the ML, Region, FF and
 * deep learning windows, and hovering a button toggles a popup through the same helper.
 * FindVisualChild is the recursive visual-tree search that finds the editors inside each generated
 * item container.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using Microsoft.Win32;
using PFAnalysisLibrary;
using PFBindingResource.Resources;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// AdvancedImagingMethodView.xaml の相互作用ロジック
    /// </summary>
    public partial class AdvancedImagingMethodView : UserControl
    {
        /// <summary>
        /// One helper per view; every popup and button handler below goes through it, passing
        /// either this control or the popUp element.
        /// </summary>
        AdvancedImagingMethodViewMethod methodClass = new AdvancedImagingMethodViewMethod();

        public AdvancedImagingMethodView()
        {
            InitializeComponent();
        }

        private void AddAnalysisMethodControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // The view model is both the target and the argument of NotifyOnSelected.
            ImagingMethodViewModel im = this.DataContext as ImagingMethodViewModel;
            im.NotifyOnSelected(im);
        }

        private void ItemsControl_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            //PreviewKeyDown等でなく、PreviewLostKeyboardFocusを使うと、「Deleteボタンを次にクリックしたら、最初にクリックしたときにはまだBindingが更新されていない」ことを防げる
            ItemsControl itemsControl = sender as ItemsControl;
            foreach (object obj in itemsControl.Items)
            {
                // ContainerFromItem gives null for an item whose container has not been generated;
                // FindVisualChild then returns null, so both branches are skipped for that item.
                DependencyObject item = itemsControl.ItemContainerGenerator.ContainerFromItem(obj);
                // Only the first match in depth-first order is updated for each item container.
                NumericParamEditControl numericParamEditControl = FindVisualChild<NumericParamEditControl>(item);
                if (numericParamEditControl != null)
                {
                    numericParamEditControl.textBox.NumericText.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                }
                RangeParamEditControl rangeParamEditControl = FindVisualChild<RangeParamEditControl>(item);
                if (rangeParamEditControl != null)
                {
                    // A range editor has two text boxes, so both the start box and the end box are
                    // pushed to their sources.
                    rangeParamEditControl.textBox.NumericText.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    rangeParamEditControl.textBoxEnd.NumericText.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                }
            }
        }

        /// <summary>
        /// Depth-first, pre-order search: each child is tested before its own subtree. For a node A
        /// with children B (holding T1) and T2, the result is T1, because B's subtree is searched
        /// before T2 is reached. A null start returns null.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }
                    T childItem = FindVisualChild<T>(child);
                    if (childItem != null) return childItem;
                }
            }
            return null;
        }

        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            // Shows the popup on enter; Button_MouseLeave passes false to the same helper call.
            methodClass.SetPopupValue(popUp, true);

        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            methodClass.SetPopupValue(popUp, false);
        }

        private void Button_ML_Click(object sender, RoutedEventArgs e)
        {
            methodClass.OpenMLWindow(this);
        }

        private void Button_Region_Click(object sender, RoutedEventArgs e)
        {
            methodClass.OpenRegionWindow(this);
        }

        private void Button_FF_Click(object sender, RoutedEventArgs e)
        {
            methodClass.OpenFFWindow(this);
        }

        private void Button_DeepLearning_Click(object sender, RoutedEventArgs e)
        {
            // This view passes false here; the Expand handlers in BasicImagingMethodView pass true
            // to the same helper method.
            methodClass.OpenDeepLearningWindow(this, false);
        }

        private void Button_DeepLearningInfo_Click(object sender, RoutedEventArgs e)
        {
            methodClass.OpenDeepLearningInfoWindow(this, false);
        }

        private void Button_DeepLearning_Train_Click(object sender, RoutedEventArgs e)
        {
            methodClass.OpenDeepLearningTrainWindow(this, false);
        }

    }
}
