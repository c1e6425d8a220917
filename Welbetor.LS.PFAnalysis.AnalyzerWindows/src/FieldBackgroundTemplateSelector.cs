/*
 * Picks a field's background template from its shape. Rectangle gets the resource keyed
 * rectDataTemplate. Everything else gets circleDataTemplate: round shapes, other enum values, null
 * items and items that are not a ShapeType. Both keys are looked up from the container upward
 * through its resource tree.
 */
using Welbetor.LS.PFData.MetaData;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// フィールドの背景を<br />
    /// 形状ごとに異なるDataTemplateから<br />
    /// DataTemplateSelectorクラスを用いて選択する
    /// </summary>
    public class FieldBackgroundTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// 形状からDataTemplateを選択する<br />
        /// </summary>
        /// <param name="item">形状(ShapeType)</param>
        /// <param name="container"></param>
        /// <returns></returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item != null)
            {
                try
                {
                    // Unboxing an item that is not a ShapeType throws here, and the catch below
                    // turns that into the circle template.
                    ShapeType shape = (ShapeType)item;
                    if (shape == ShapeType.Rectangle)
                    {
                        return (container as FrameworkElement).TryFindResource("rectDataTemplate") as DataTemplate;
                    }
                    else if (shape == ShapeType.Round)
                    {
                        return (container as FrameworkElement).TryFindResource("circleDataTemplate") as DataTemplate;
                    }
                }
                catch
                {
                    return (container as FrameworkElement).TryFindResource("circleDataTemplate") as DataTemplate;
                }
            }
            return (container as FrameworkElement).TryFindResource("circleDataTemplate") as DataTemplate;
        }
    }
}
