using System.Windows;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// CreateTemplateView.xaml の相互作用ロジック
    /// </summary>
    public partial class CreateTemplateView : Window
    {
        public CreateTemplateView()
        {
            // InitializeComponent builds the elements declared in the XAML, so it must run before
            // anything touches them.
            InitializeComponent();
        }
    }
}
