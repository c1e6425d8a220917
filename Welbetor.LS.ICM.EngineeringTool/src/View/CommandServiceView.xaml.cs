/*
 * Switches the cursor to a cross while the mouse is over a "hole" element and back to the arrow
 * when it leaves; the constructor only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// Interaction logic for CommandServiceView.xaml
    /// </summary>
    public partial class CommandServiceView : UserControl
    {
        public CommandServiceView()
        {
            this.InitializeComponent();
            
        }

        /// <summary>
        /// The cursor is set on the whole control, so it shows wherever the mouse is until the
        /// paired MouseLeave handler restores the arrow.
        /// </summary>
        private void Hole_MouseEnter(object sender, MouseEventArgs e)
            {
                this.Cursor = Cursors.Cross;
            }

            private void Hole_MouseLeave(object sender, MouseEventArgs e)
            {
                this.Cursor = Cursors.Arrow;
            }
        }
}
