using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for DeepParameterHearderInformationControl.xaml
    /// </summary>
    public partial class DeepParameterHearderInformationControl : UserControl
    {
        /// <summary>
        /// Gets or sets the view model
        /// </summary>
        public DeepParameterHeaderInformationViewModel ViewModel
        {
            get
            {
                // Returns null when the DataContext is not this view model type.
                return this.DataContext as DeepParameterHeaderInformationViewModel;
            }

            set
            {
                // The view model is stored as DataContext so that child bindings inherit it.
                this.DataContext = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the DeepParameterHearderInformationControl class.
        /// </summary>
        public DeepParameterHearderInformationControl()
        {
            this.InitializeComponent();
        }
    }
}
