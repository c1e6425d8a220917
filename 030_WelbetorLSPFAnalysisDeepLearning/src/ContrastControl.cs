using System;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    /// <summary>
    /// Interaction logic for ContrastControl.xaml
    /// </summary>
    public partial class ContrastControl : UserControl
    {
        /// <summary>
        /// Starting with an empty handler lets ContrastChanged be raised without a null check, even
        /// when no one has subscribed.
        /// </summary>
        public event Action ContrastChanged = new Action(() =>
          {

          });

        /// <summary>
        /// Initializes a new instance of the ContrastControl class.
        /// </summary>
        public ContrastControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Relays the inner item's change outward to this control's subscribers.
        /// </summary>
        private void ContrastItemControl_ContrastChanged()
        {
            this.ContrastChanged();
        }
    }
}
