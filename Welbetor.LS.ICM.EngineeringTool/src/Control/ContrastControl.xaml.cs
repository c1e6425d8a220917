/*
 * Draws an intensity histogram as one-pixel-wide gray bars, plus a line showing the current
 * contrast window. Initialize resamples the histogram range minContrast..maxContrast to one bin
 * per canvas pixel. CreateViewHistogram chooses between two ways of doing this, depending on
 * whether there are more pixels or more intensities. Initialize then draws the bars and calls
 * InitializeLine, which can be called again later to move only the line and the text boxes.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Welbetor.LS.ICM.ImageLib.Images;

namespace Welbetor.LS.ICM.EngineeringTool.Control
{
    /// <summary>
    /// Interaction logic for ContrastControl.xaml
    /// </summary>
    public partial class HistogramControl : UserControl
    {
        /// <summary>
        /// Intensity range covered by the histogram; Initialize sets it and InitializeLine reads it
        /// to place the line, so Initialize must run first.
        /// </summary>
        int minContrast;
        int maxContrast;
        public HistogramControl()
        {
            InitializeComponent();
            // Clips the line layer to the histogram area, so a line end that maps outside the
            // range is cut off at the edge.
            this.LineCanvas.Clip= new RectangleGeometry(new Rect {X = 0, Y = 0, Width = this.HistoCanvas.Width, Height = this.HistoCanvas.Height });
        }

        public void Initialize(int minContrastValue, int maxContrastValue,
                               int minContrast, int maxContrast,
                               Histogram histogram)
        {
            this.minContrast = minContrast;
            this.maxContrast = maxContrast;

            int width = (int)this.HistoCanvas.Width;
            int height = (int)this.HistoCanvas.Height;

            int[] data = CreateViewHistogram(minContrast, maxContrast, histogram, width);

            double dataMax = data.Max();
            // Scales the bars so that the largest bin reaches the full canvas height.
            double yScale = height / (double)dataMax;

            this.HistoCanvas.Children.Clear();
            for (int i = 0; i < width; i++)
            {
                Rectangle rect = new Rectangle();
                rect.Fill = Brushes.Gray;
                rect.Width = 1;
                rect.Height = yScale * data[i];

                Canvas.SetLeft(rect, i);
                // Canvas y grows downward, so each bar's top is set to height minus bar height to
                // stand it on the bottom edge.
                Canvas.SetTop(rect, height - rect.Height);

                this.HistoCanvas.Children.Add(rect);
            }

            InitializeLine(minContrastValue, maxContrastValue);
        }

        static int[] CreateViewHistogram(int minContrast, int maxContrast,
                                         Histogram histogram, int hPixel)
        {
            int[] data = new int[hPixel];
            // Gives the number of intensities per view pixel. Range 0..4095 on 256 pixels gives 16
            // and takes the spreading path. Range 0..99 on 200 pixels gives 0.5 and takes the
            // sampling path.
            double binRange = (maxContrast - minContrast + 1) / (double)hPixel;

            if (binRange <= 1)
            {
                CreateViewHistogramViewSize(minContrast, maxContrast, histogram, binRange, ref data);
            }
            else
            {
                CreateViewHistogramBaseIntensity(minContrast, maxContrast, histogram, binRange, ref data);
            }
            return data;
        }

        static void CreateViewHistogramBaseIntensity(int minContrast, int maxContrast,
                                                     Histogram histogram,
                                                     double binRange,
                                                     ref int[] data)
        {
            // Stops at the last histogram bin, so intensities beyond the data are skipped.
            int max = (maxContrast > histogram.Data.Length - 1) ? histogram.Data.Length - 1 : maxContrast;
            for (int intensity = minContrast; intensity <= max; intensity++)
            {
                // Fractional pixel position of this intensity within the view.
                double viewPixelIndex = (intensity - minContrast) / binRange;
                if (viewPixelIndex % 1 == 0)
                {
                    int index = (int)viewPixelIndex < data.Length - 1 ? (int)viewPixelIndex : data.Length - 1;
                    data[index] += histogram.Data[intensity];
                }
                else
                {
                    // A position between two pixels splits the count by distance. With binRange
                    // 2.5, intensity minContrast+3 falls at 1.2, so pixel 1 gets 80% and pixel 2
                    // gets 20%, each part rounded. Indices past the end are clamped to the last
                    // pixel.
                    int hViewIndex0 = (int)viewPixelIndex;
                    int hViewIndex1 = (int)viewPixelIndex + 1;

                    double modu = (viewPixelIndex % 1);
                    double modu_om = 1 - modu;
                    hViewIndex0 = (hViewIndex0 < data.Length - 1) ? hViewIndex0 : data.Length - 1;
                    data[hViewIndex0] += (int)(histogram.Data[intensity] * modu_om + 0.5);

                    hViewIndex1 = (hViewIndex1 < data.Length - 1) ? hViewIndex1 : data.Length - 1;
                    data[hViewIndex1] += (int)(histogram.Data[intensity] * modu + 0.5);

                }
            }
        }

        static void CreateViewHistogramViewSize(int minContrast, int maxContrast,
                                                Histogram histogram,
                                                double binRange,
                                                ref int[] data)
        {
            for (int x0 = 0; x0 < data.Length; x0++)
            {
                // Each pixel shows the count of its nearest intensity, clamped into the histogram.
                // With binRange 0.5, pixel 3 rounds 1.5 up to minContrast+2, so neighbouring
                // pixels can repeat a bin.
                int intensity = (int)(x0 * binRange + 0.5) + minContrast;
                if (intensity < 0)
                {
                    intensity = 0;
                }
                else if (intensity > histogram.Data.Length - 1)
                {
                    intensity = histogram.Data.Length - 1;
                }

                data[x0] += histogram.Data[intensity];
            }
        }

        // 現在のコントラスト値をラインで表示
        public void InitializeLine(int minContrastValue, int maxContrastValue)
        {
            double minPos = 0;
            double maxPos = 0;
            if (maxContrast > minContrast)
            {
                // Maps values linearly onto the canvas width; with range 0..4095 and width 256,
                // the value 1024 lands near 64. If the range is empty, both positions stay 0.
                minPos = (minContrastValue - minContrast) / (double)(maxContrast - minContrast) * this.HistoCanvas.Width;
                maxPos = (maxContrastValue - minContrast) / (double)(maxContrast - minContrast) * this.HistoCanvas.Width;
            }

            if (double.IsNaN(minPos))
            {
                minPos = (minContrast / 65535) * (int)this.HistoCanvas.Width;
                maxPos = minPos;
            }
            this.LineCanvas.Children.Clear();
            // The line rises from the min position at the bottom edge to the max position at the
            // top, so its slope shows the contrast window.
            Line maxline = new Line();
            maxline.Stroke = Brushes.Black;
            maxline.StrokeThickness = 1;
            maxline.X1 = minPos;
            maxline.X2 = maxPos;
            maxline.Y1 = this.HistoCanvas.Height;
            maxline.Y2 = 0;
            this.LineCanvas.Children.Add(maxline);

            this.MaxTB.Text = maxContrastValue.ToString();
            this.MinTB.Text = minContrastValue.ToString();
        }
    }
}
