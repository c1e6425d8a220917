/*
 * Code-behind for the basic variant of the imaging method parameter control, using the same helper
 * type as the advanced view. As there, hovering the add control passes the view model to its
 * NotifyOnSelected, and losing keyboard focus in the item list flushes the numeric and range
 * editors' text bindings to their sources. It has no Region button. Each deep learning action has
 * a pair of handlers: the plain one passes false to the helper, and the Expand one passes true.
 * FindVisualChild locates the editors inside each generated item container.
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
    /// BasicImagingMethodView.xaml の相互作用ロジック
    /// </summary>
    public partial class BasicImagingMethodView : UserControl
    {
        /// <summary>
        /// Same helper type as AdvancedImagingMethodView, with a separate instance per view; all
        /// popup and window-opening handlers route through it.
        /// </summary>
        AdvancedImagingMethodViewMethod methodClass = new AdvancedImagingMethodViewMethod();

        public BasicImagingMethodView()
        {
            InitializeComponent();
        }

        private void ItemsControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void AddAnalysisMethodControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // The as cast expects an ImagingMethodViewModel DataContext, which then acts as both
            // caller and argument of NotifyOnSelected.
            ImagingMethodViewModel im = this.DataContext as ImagingMethodViewModel;
            im.NotifyOnSelected(im);
        }

        private void ItemsControl_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            //PreviewKeyDown等でなく、PreviewLostKeyboardFocusを使うと、「Deleteボタンを次にクリックしたら、最初にクリックしたときにはまだBindingが更新されていない」ことを防げる
            ItemsControl itemsControl = sender as ItemsControl;
            foreach (object obj in itemsControl.Items)
            {
                // An item without a generated container yields null here, and FindVisualChild
                // returns null for it, so nothing is updated for that item.
                DependencyObject item = itemsControl.ItemContainerGenerator.ContainerFromItem(obj);
                NumericParamEditControl numericParamEditControl = FindVisualChild<NumericParamEditControl>(item);
                if (numericParamEditControl != null)
                {
                    numericParamEditControl.textBox.NumericText.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                }
                // Checked independently of the numeric editor, so one container holding both kinds
                // gets both flushed, but only the first of each kind found.
                RangeParamEditControl rangeParamEditControl = FindVisualChild<RangeParamEditControl>(item);
                if (rangeParamEditControl != null)
                {
                    rangeParamEditControl.textBox.NumericText.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    rangeParamEditControl.textBoxEnd.NumericText.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                }
            }
        }

        /// <summary>
        /// Recursive pre-order walk: a child is checked before its descendants, and the first match
        /// ends the search, so a nearer match in an earlier branch beats a shallower one in a later
        /// branch.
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
            // The same popUp element is shown on enter and hidden on leave, with true and false
            // respectively.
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

        private void Button_FF_Click(object sender, RoutedEventArgs e)
        {
            methodClass.OpenFFWindow(this);
        }

        private void Button_DeepLearning_Click(object sender, RoutedEventArgs e)
        {
            // Plain handler: passes false; Button_DeepLearningExpand_Click calls the same method
            // with true.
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
        private void Button_DeepLearningExpand_Click(object sender, RoutedEventArgs e)
        {
            // Expand variant: identical to Button_DeepLearning_Click except that it passes true;
            // the Info and Train expand handlers below follow the same pattern.
            methodClass.OpenDeepLearningWindow(this, true);
        }

        private void Button_DeepLearningInfoExpand_Click(object sender, RoutedEventArgs e)
        {
            methodClass.OpenDeepLearningInfoWindow(this, true);
        }

        private void Button_DeepLearningExpand_Train_Click(object sender, RoutedEventArgs e)
        {
            methodClass.OpenDeepLearningTrainWindow(this, true);
        }
    }
}
