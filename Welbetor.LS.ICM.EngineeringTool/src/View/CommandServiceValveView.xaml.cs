/*
 * Code-behind for a WPF user control that sets the whole control's cursor to a crosshair while the
 * pointer is over an element wired to these handlers, and back to the arrow when it leaves.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// Interaction logic for CommandServiceValveView.xaml
    /// </summary>
    public partial class CommandServiceValveView : UserControl
    {
        public CommandServiceValveView()
        {
            InitializeComponent();

        }

        private void Hole_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Cross;
        }

        private void Hole_MouseLeave(object sender, MouseEventArgs e)
        {
            // Sets a fixed arrow rather than restoring the earlier value, so any other cursor set
            // on the control beforehand is replaced.
            this.Cursor = Cursors.Arrow;
        }
    }
}
