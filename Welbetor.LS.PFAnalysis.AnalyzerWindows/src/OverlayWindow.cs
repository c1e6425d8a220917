using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Wait overlay of WaitWindowService: a borderless, half-transparent window laid over an element, shown on a
    /// thread and dispatcher of its own so that it stays responsive while the element's thread works. Shutting down
    /// its dispatcher closes it.
    /// </summary>
    public class OverlayWindow : Window
    {
        public OverlayWindow()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            ShowInTaskbar = false;
            ShowActivated = false;
            Topmost = true;
            Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(64, 0, 0, 0));
            Content = new System.Windows.Controls.ProgressBar { IsIndeterminate = true, Width = 200, Height = 16 };
        }

        /// <summary>
        /// Shows an overlay over the element on a new thread and returns it once it is shown.
        /// </summary>
        public static OverlayWindow ShowWindowAsync(FrameworkElement element)
        {
            // The element's screen rectangle is read on its own thread, in device-independent units as windows are placed.
            Point topLeft = element.PointToScreen(new Point(0, 0));
            Point bottomRight = element.PointToScreen(new Point(element.ActualWidth, element.ActualHeight));
            var source = PresentationSource.FromVisual(element);
            if (source != null && source.CompositionTarget != null)
            {
                topLeft = source.CompositionTarget.TransformFromDevice.Transform(topLeft);
                bottomRight = source.CompositionTarget.TransformFromDevice.Transform(bottomRight);
            }

            OverlayWindow window = null;
            using (var shown = new ManualResetEventSlim(false))
            {
                var thread = new Thread(() =>
                {
                    window = new OverlayWindow
                    {
                        Left = topLeft.X,
                        Top = topLeft.Y,
                        Width = bottomRight.X - topLeft.X,
                        Height = bottomRight.Y - topLeft.Y,
                    };
                    window.Show();
                    shown.Set();
                    Dispatcher.Run();
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                shown.Wait();
            }
            return window;
        }
    }
}
