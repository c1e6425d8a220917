/*
 * Window code-behind that exposes its DataContext as an AssembleGateCharViewModel. The same file
 * holds a template selector that picks a DataTemplate by resource key according to the runtime
 * type of an EditChartRangeViewModel item.
 */
using PFProvider;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// EditChartRangeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditChartRangeWindow : Window
    {
        public EditChartRangeWindow()
        {
            InitializeComponent();
        }

        public AssembleGateCharViewModel ViewModel
        {
            get { return DataContext as AssembleGateCharViewModel; }
            set { DataContext = value; }
        }
    }

    public class EditChartDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// The checks run in order, so a type that matches more than one test gets the first key;
        /// items of any other type, or null, return null. FindResource searches up from the
        /// container and throws if the key is missing.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;
            var viewModel = item as EditChartRangeViewModel;

            if (viewModel is EditLinerRangeViewModel)
            {
                return element.FindResource("Liner") as DataTemplate;
            }

            if (viewModel is EditRectangleRangeViewModel)
            {
                return element.FindResource("Rectangle") as DataTemplate;
            }
            if (viewModel is EditQuadtreeRangeViewModel)
            {
                return element.FindResource("Quadtree") as DataTemplate;
            }
            if (viewModel is EditHingeRangeViewModel)
            {
                return element.FindResource("Hinge") as DataTemplate;
            }
            return null;
        }
    }
}
