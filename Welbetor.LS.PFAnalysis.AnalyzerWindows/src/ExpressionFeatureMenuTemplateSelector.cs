/*
 * Picks a menu template from the runtime type of each bound item. MenuViewModel entries get the
 * hierarchical "menuSubMenuItem" template so they can hold nested items.
 * PreviewFeatureRowViewModel entries get the leaf "menuEndPointItem" template, and anything else,
 * including null, gets no template.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 式フィーチャのメニューテンプレートセレクタ
    /// </summary>
    /// <remarks>
    /// インスタンス側で切り分けできれば、こんなややこしい処理はなしにできる
    /// </remarks>
    public class ExpressionFeatureMenuTemplateSelector : DataTemplateSelector
    {

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item == null) return null;

            //項目によるテンプレート選択
            if (item is ExpressionTableViewModel.MenuViewModel)
            {
                // TryFindResource searches the resources upward from the container and yields null
                // when the key is not found.
                return (container as FrameworkElement).TryFindResource("menuSubMenuItem") as HierarchicalDataTemplate;
            }
            else if (item is PreviewFeatureRowViewModel)
            {
                return (container as FrameworkElement).TryFindResource("menuEndPointItem") as DataTemplate;
            }
            else
            {
                return null;
            }
        }
    }
}
