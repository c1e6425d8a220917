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
        /// Subscribes the row's ContrastChanged, which a handler set on the row inside the template
        /// would not hook; removing first keeps one subscription when the row is loaded again.
        /// </summary>
        private void ContrastItemHost_Loaded(object sender, RoutedEventArgs e)
        {
            var item = (ContrastItemControl)((ContentControl)sender).Content;
            item.ContrastChanged -= this.ContrastItemControl_ContrastChanged;
            item.ContrastChanged += this.ContrastItemControl_ContrastChanged;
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
