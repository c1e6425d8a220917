/*
 * Captures a WPF element's on-screen pixels as a BitmapSource. FindArea turns the element's layout
 * size into device pixels and pairs it with its screen position, and CopyScreen copies that screen
 * region with GDI+ and converts the result to a WPF bitmap. The rectangle from FindArea is meant
 * to go straight into CopyScreen, which sizes its bitmap and its copy from the same truncated
 * width and height.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using DrawingImage = System.Drawing.Image;
using DrawingRectangel = System.Drawing.Rectangle;
using DrawingSize = System.Drawing.Size;
using DrawingPoint = System.Drawing.Point;
using DrawingColor = System.Drawing.Color;
using DrawingBitMapFormat = System.Drawing.Imaging;
using SDGraphics = System.Drawing.Graphics;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public static class SnapshotHelper
    {
        /// <summary>
        /// TransformToDevice scales DIPs to pixels, so at 150% scaling an element 200 DIP wide
        /// yields Width 300; with no presentation source the factor stays 1.0. PointToScreen
        /// already returns device pixels, so the corner is not scaled again.
        /// </summary>
        public static ScreenRect FindArea(Visual view, FrameworkElement targetUI)
        {
            var source = System.Windows.PresentationSource.FromVisual(view);
            var dpiX = 1.0;
            var dpiY = 1.0;
            if (source != null)
            {
                dpiX = source.CompositionTarget.TransformToDevice.M11;
                dpiY = source.CompositionTarget.TransformToDevice.M22;
            }

            return new ScreenRect
            {
                TopLeftPoint = targetUI.PointToScreen(new Point(0, 0)),
                Height = targetUI.ActualHeight * dpiY,
                Width = targetUI.ActualWidth * dpiX
            };
        }

        public static BitmapSource CopyScreen(ScreenRect screenRectangle)
        {
            // The bitmap has the same truncated size as the copied region, so copying to (0,0)
            // fills it exactly; a region under one pixel wide or high truncates to zero, and the
            // Bitmap constructor throws.
            using (var bitmap = GetBitMapInstance(screenRectangle))
            {
                using (var graphics = SDGraphics.FromImage(bitmap))
                {
                    graphics.CopyFromScreen((int)screenRectangle.TopLeftPoint.X,
                        (int)screenRectangle.TopLeftPoint.Y, 0, 0,
                        new DrawingSize
                        {
                            Height = (int)screenRectangle.Height,
                            Width = (int)screenRectangle.Width
                        });

                    // The returned BitmapSource keeps its own pixels, so disposing the bitmap and
                    // graphics and deleting the GDI handle afterwards leaves it valid.
                    var hBitmap = bitmap.GetHbitmap();
                    try
                    {
                        return Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                            System.IntPtr.Zero,
                            Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }
                    finally
                    {
                        // GetHbitmap creates a GDI object owned by the caller, so it is released
                        // here even if the conversion throws.
                        DeleteObject(hBitmap);
                    }
                }
            }
        }

        private static System.Drawing.Bitmap GetBitMapInstance(ScreenRect screenRectangle)
        {
            return new System.Drawing.Bitmap((int)screenRectangle.Width,
                    (int)screenRectangle.Height,
                    DrawingBitMapFormat.PixelFormat.Format32bppArgb);
        }

        /// <summary>
        /// Native GDI release for the handle made by GetHbitmap.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(System.IntPtr hObject);
    }
}
