/*
 * Passes contrast changes from the embedded contrast control to the view model held in
 * DataContext. The handler is hooked once, in the constructor, after InitializeComponent has
 * created the control.
 */
using ImageProcessor.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    /// <summary>
    /// Interaction logic for CommonToolControl.xaml
    /// </summary>
    public partial class CommonToolControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the CommonToolControl class.
        /// </summary>
        public CommonToolControl()
        {
            this.InitializeComponent();
            this.contrastControl.ContrastChanged += this.ContrastControl_ContrastChanged;
        }

        public CommonWindowViewModel CommonWindowViewModel
        {
            get
            {
                return this.DataContext as CommonWindowViewModel;
            }
        }

        private void ContrastControl_ContrastChanged()
        {
            // The property yields null when DataContext is not a CommonWindowViewModel, so a
            // contrast change then throws NullReferenceException.
            this.CommonWindowViewModel.ContrastChange();
        }
    }
}
