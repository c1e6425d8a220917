/*
 * Chooses the DataTemplate for each gate hierarchy tree node by looking up a named resource that
 * matches the node's kind. Root nodes get one fixed template. Other nodes are read as
 * GateNodeViewModel and dispatched on their gate analysis type. For logic gates and the two
 * quadtree types, the choice is refined further by the operator or section held in the node's
 * Source parameters. Each lookup starts at the container element and searches up the resource tree
 * via TryFindResource, so the templates can live in any enclosing XAML resource dictionary.
 */
using Welbetor.LS.PFAnalysis.Model;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 階層ノード表示テンプレートを定義するクラス
    /// </summary>
    public class GateNodeTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// 階層ノードに表示テンプレートを割り当てる
        /// </summary>
        /// <param name="item"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item has nothing to present, so no template is chosen.
            if (item == null)
            {
                return null;
            }

            // ルートノードを選択したとき
            if (item is GateRootNodeViewModel)
            {
                // Root nodes are matched first and never reach the gate type dispatch below.
                return ((FrameworkElement)container).TryFindResource("rootTemplate") as DataTemplate;
            }

            var viewmodel = item as GateNodeViewModel;
            // Nodes of other types, or nodes whose GateAnalysis is not set, get no template; this
            // check keeps the .Value reads below from running on null.
            if (viewmodel == null || viewmodel.GateAnalysis == null)
            {
                return null;
            }

            // Each gate analysis type maps to one resource key. The key must match the name
            // declared in XAML exactly, for example "linerTemplate" for Linear, or TryFindResource
            // returns null.
            if (viewmodel.GateAnalysis.Value == GateAnalysisType.Ellipse)
            {
                return ((FrameworkElement)container).TryFindResource("ellipseTemplate") as DataTemplate;
            }
            else if (viewmodel.GateAnalysis.Value == GateAnalysisType.Linear)
            {
                return ((FrameworkElement)container).TryFindResource("linerTemplate") as DataTemplate;
            }
            else if (viewmodel.GateAnalysis.Value == GateAnalysisType.LogicGate)
            {
                // Logic gate nodes share one gate type but get a template per operator; an
                // operator other than And, Or or Sub leaves this branch and reaches the final null
                // return.
                if (viewmodel.Source.LogicGateParameter.LogicalFormula == LogicOperator.And)
                {
                    return ((FrameworkElement)container).TryFindResource("logicANDTemplate") as DataTemplate;
                }
                else if (viewmodel.Source.LogicGateParameter.LogicalFormula == LogicOperator.Or)
                {
                    return ((FrameworkElement)container).TryFindResource("logicORTemplate") as DataTemplate;
                }
                else if (viewmodel.Source.LogicGateParameter.LogicalFormula == LogicOperator.Sub)
                {
                    return ((FrameworkElement)container).TryFindResource("logicSUBTemplate") as DataTemplate;
                }
            }
            else if (viewmodel.GateAnalysis.Value == GateAnalysisType.Polygon)
            {
                return ((FrameworkElement)container).TryFindResource("polygonTemplate") as DataTemplate;
            }
            else if (viewmodel.GateAnalysis.Value == GateAnalysisType.Quadtree)
            {
                // Quadtree nodes pick one of four templates by section, S1 to S4; any other
                // section value falls through to the final null return.
                if (viewmodel.Source.QuadtreeParameter.Section == SectionType.S1)
                {
                    return ((FrameworkElement)container).TryFindResource("quadtreeS1Template") as DataTemplate;
                }
                else if (viewmodel.Source.QuadtreeParameter.Section == SectionType.S2)
                {
                    return ((FrameworkElement)container).TryFindResource("quadtreeS2Template") as DataTemplate;
                }
                else if (viewmodel.Source.QuadtreeParameter.Section == SectionType.S3)
                {
                    return ((FrameworkElement)container).TryFindResource("quadtreeS3Template") as DataTemplate;
                }
                else if (viewmodel.Source.QuadtreeParameter.Section == SectionType.S4)
                {
                    return ((FrameworkElement)container).TryFindResource("quadtreeS4Template") as DataTemplate;
                }
            }
            else if (viewmodel.GateAnalysis.Value == GateAnalysisType.QuadtreeWithHinge)
            {
                // This branch uses the same section dispatch as the plain quadtree branch, but
                // reads QuadtreeWithHingeParameter and uses the "quadtreeHS" keys.
                if (viewmodel.Source.QuadtreeWithHingeParameter.Section == SectionType.S1)
                {
                    return ((FrameworkElement)container).TryFindResource("quadtreeHS1Template") as DataTemplate;
                }
                else if (viewmodel.Source.QuadtreeWithHingeParameter.Section == SectionType.S2)
                {
                    return ((FrameworkElement)container).TryFindResource("quadtreeHS2Template") as DataTemplate;
                }
                else if (viewmodel.Source.QuadtreeWithHingeParameter.Section == SectionType.S3)
                {
                    return ((FrameworkElement)container).TryFindResource("quadtreeHS3Template") as DataTemplate;
                }
                else if (viewmodel.Source.QuadtreeWithHingeParameter.Section == SectionType.S4)
                {
                    return ((FrameworkElement)container).TryFindResource("quadtreeHS4Template") as DataTemplate;
                }
            }
            else if (viewmodel.GateAnalysis.Value == GateAnalysisType.Rectangle)
            {
                return ((FrameworkElement)container).TryFindResource("rectangleTemplate") as DataTemplate;
            }
            else if (viewmodel.GateAnalysis.Value == GateAnalysisType.MLFeature)
            {
                return ((FrameworkElement)container).TryFindResource("mlFeatureTemplate") as DataTemplate;
            }
            else if (viewmodel.GateAnalysis.Value == GateAnalysisType.DeepImage)
            {
                return ((FrameworkElement)container).TryFindResource("deepImageTemplate") as DataTemplate;
            }
            // Reached by an unmatched gate type, operator or section, and signals that none of
            // these templates applies.
            return null;
        }
    }
}
