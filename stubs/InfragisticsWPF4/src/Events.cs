// Stand-in for the Infragistics WPF controls, written for this project: event argument types and the brush list the views use.
using System.Windows;

namespace Infragistics
{
    public delegate void RectChangedEventHandler(object sender, RectChangedEventArgs e);

    public class RectChangedEventArgs : System.EventArgs
    {
        public RectChangedEventArgs(Rect oldRect, Rect newRect)
        {
            OldRect = oldRect;
            NewRect = newRect;
        }

        public Rect OldRect { get; }
        public Rect NewRect { get; }
    }

    /// <summary>A list of brushes, as charts take for their palettes.</summary>
    public class BrushCollection : System.Collections.ObjectModel.ObservableCollection<System.Windows.Media.Brush> { }
}
