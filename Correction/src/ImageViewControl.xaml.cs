namespace Correction {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;

    /// <summary>
    /// Shows an image on a scaled canvas and keeps named overlay items (images, rectangles,
    /// circles) placed in image coordinates.
    /// </summary>
    public partial class ImageViewControl : UserControl, IDisposable {
        private Dictionary<string, UIElement> canvasElementDic = new Dictionary<string, UIElement>();

        public ImageViewControl() {
            this.InitializeComponent();

            // The bindings resolve against this control through mainPanel, while the control's own
            // DataContext is still inherited from its host.
            this.mainPanel.DataContext = this;
        }

        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(
            "ImageSource", typeof(BitmapSource), typeof(ImageViewControl));

        public BitmapSource ImageSource {
            get { return (BitmapSource)this.GetValue(ImageSourceProperty); }
            set { this.SetValue(ImageSourceProperty, value); }
        }

        public static readonly DependencyProperty ImageScaleProperty = DependencyProperty.Register(
            "ImageScale", typeof(double), typeof(ImageViewControl), new PropertyMetadata(1.0));

        public double ImageScale {
            get { return (double)this.GetValue(ImageScaleProperty); }
            set { this.SetValue(ImageScaleProperty, value); }
        }

        /// <summary>
        /// Raised with the pixel column and row under the mouse.
        /// </summary>
        public event Action<int, int> ImageArea_MouseMove = delegate { };

        private void Image_MouseMove(object sender, MouseEventArgs e) {
            // The canvas is scaled through its LayoutTransform, so positions on it are in image units.
            Point p = e.GetPosition(this.canvas);
            this.ImageArea_MouseMove((int)p.X, (int)p.Y);
        }

        public void AddImage(string name, double x, double y, double width, double height, ref Image image) {
            image.Width = width;
            image.Height = height;
            this.AddCanvasItem(name, image, x, y);
        }

        public void AddRectangle(string name, double x, double y, double width, double height, Color color) {
            Rectangle rectangle = new Rectangle() { Width = width, Height = height, Fill = new SolidColorBrush(color) };
            this.AddCanvasItem(name, rectangle, x, y);
        }

        public void AddCircle(string name, double centerX, double centerY, double width, double height, Color color) {
            Ellipse ellipse = new Ellipse() { Width = width, Height = height, Fill = new SolidColorBrush(color) };
            this.AddCanvasItem(name, ellipse, centerX - width / 2, centerY - height / 2);
        }

        private void AddCanvasItem(string name, UIElement element, double x, double y) {
            // An item of the same name is replaced.
            this.RemoveCanvasItem(name);

            Canvas.SetLeft(element, x);
            Canvas.SetTop(element, y);
            Panel.SetZIndex(element, 1);
            this.canvas.Children.Add(element);
            this.canvasElementDic.Add(name, element);
        }

        /// <summary>
        /// An unknown name gives null.
        /// </summary>
        public UIElement GetCanvasItem(string name) {
            UIElement element;
            return this.canvasElementDic.TryGetValue(name, out element) ? element : null;
        }

        public void RemoveCanvasItem(string name) {
            UIElement element;
            if (this.canvasElementDic.TryGetValue(name, out element)) {
                this.canvas.Children.Remove(element);
                this.canvasElementDic.Remove(name);
            }
        }

        /// <summary>
        /// Removes every overlay item; the image stays.
        /// </summary>
        public void ResetCanvas() {
            foreach (UIElement element in this.canvasElementDic.Values) {
                this.canvas.Children.Remove(element);
            }
            this.canvasElementDic.Clear();
        }

        /// <summary>
        /// Renders the image with its overlays at scale 1; null when there is no image.
        /// </summary>
        public BitmapSource GetScreenshot() {
            try {
                int width = (int)this.canvas.Width;
                int height = (int)this.canvas.Height;
                RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                DrawingVisual visual = new DrawingVisual();
                using (DrawingContext context = visual.RenderOpen()) {
                    context.DrawRectangle(new VisualBrush(this.canvas), null, new Rect(0, 0, width, height));
                }
                bitmap.Render(visual);
                return bitmap;
            }
            catch {
                return null;
            }
        }

        public void Dispose() {
            this.ImageArea_MouseMove = null;
            this.mainPanel.DataContext = null;
            this.ImageSource = null;
            this.ResetCanvas();
        }
    }
}
