/*
 * Edits the parameters of an imaging method whose view model is this control's DataContext. On
 * mouse entry it reports that view model back to itself as selected. When keyboard focus is about
 * to leave the item list, it walks each item's generated container and forces the text bindings of
 * numeric and range editors to push their current text to the source.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;
using System.Windows.Controls.Primitives;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// KeyDataEditControl.xaml の相互作用ロジック
    /// </summary>
    public partial class KeyDataEditControl : UserControl
    {
        public KeyDataEditControl()
        {
            InitializeComponent();
        }

        private void ItemsControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void AddAnalysisMethodControl_MouseEnter(object sender, MouseEventArgs e)
        {
            var viewModel = this.DataContext as ImagingMethodViewModel;
            // Requires DataContext to be an ImagingMethodViewModel. Any other value leaves
            // viewModel null and this call throws.
            viewModel.NotifyOnSelected(viewModel);
        }

        private void ItemsControl_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // 明示的にNumericUpDownのSourceに対して更新処理をかけておく
            ItemsControl ic = sender as ItemsControl;
            foreach (object obj in ic.Items)
            {
                // Items without a generated container return null here, and FindVisualChild then
                // returns null, so those items are skipped.
                DependencyObject item = ic.ItemContainerGenerator.ContainerFromItem(obj);
                // Only the first matching editor found in each container is updated.
                NumericParamEditControl npec = FindVisualChild<NumericParamEditControl>(item);

                if (npec != null)
                {
                    npec.textBox.NumericText.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                }

                RangeParamEditControl rpec = FindVisualChild<RangeParamEditControl>(item);
                if (rpec != null)
                {
                    rpec.textBox.NumericText.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    // A range editor has two boxes, start and end, and both are pushed to their
                    // sources.
                    rpec.textBoxEnd.NumericText.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                }
            }
        }

        /// <summary>
        /// 子要素を探索する。
        /// ※子要素の中からDependencyObject派生クラスの子要素を探索する。
        /// ※見つからなかったらnullを返す。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="depObj"></param>
        /// <returns></returns>
        public static T FindVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                // The search is depth-first: each child is tested, then its whole subtree is
                // searched before the next sibling. The first match in that order is returned.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }

                    T childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }
    }
}
