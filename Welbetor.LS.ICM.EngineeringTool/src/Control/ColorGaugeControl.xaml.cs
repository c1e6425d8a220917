/*
 * Builds a one-pixel-tall colour strip for a contrast range and lays minimum, centre and maximum
 * value labels over it. Initialize samples 255 evenly spaced luminance values and passes them
 * through the PseudoColorConvertor. It wraps the returned bytes as an Rgb24 bitmap exposed through
 * Gauge, then groups runs of identical colour into star-sized grid columns that place the labels.
 * The control is its own DataContext, so XAML binds straight to Gauge, ToolTipValue and the size
 * and ratio properties, whose setters raise PropertyChanged. Initialize must run before the gauge
 * or labels appear, and each call rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using Welbetor.LS.ICM.EngineeringTool.Model;
using System.Windows.Input;


namespace Welbetor.LS.ICM.EngineeringTool.Control
{
    /// <summary>
    /// Interaction logic for ColorGauge.xaml
    /// </summary>
    public partial class ColorGaugeControl : UserControl, INotifyPropertyChanged, IDisposable
    {

        /// <summary>
        /// Labels created by Initialize and replaced on every call.
        /// </summary>
        TextBlock minText;
        TextBlock maxText;
        TextBlock centerText;

        public ColorGaugeControl()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// Starts with an empty handler so the setters can raise the event without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (sender, e) => { };

        PseudoColorConvertor con = new PseudoColorConvertor();
        BitmapSource gauge;
        public BitmapSource Gauge
        {
            get { return gauge; }
            set
            {
                gauge = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Gauge"));
            }
        }

        /// <summary>
        /// Bytes from the latest conversion, three per sample, or null when the conversion returned
        /// none.
        /// </summary>
        private byte[] conertData;

        int toolTipValue;
        public int ToolTipValue
        {
            get { return toolTipValue; }
            set
            {
                toolTipValue = value;
                
                PropertyChanged(this, new PropertyChangedEventArgs("ToolTipValue"));
            }
        }

        int minContrast;
        public int MinContrast
        {
            get { return minContrast; }
            set { minContrast = value; }
        }


        /// <summary>
        /// Upper bound used until Initialize sets the range.
        /// </summary>
        int maxContrast = 1000;
        public int MaxContrast
        {
            get { return maxContrast; }
            set { maxContrast = value; }
        }

        /// <summary>
        /// tempLength is the number of samples, so it is the bitmap's pixel width and the
        /// denominator for the column widths and for ImageXRatio.
        /// </summary>
        int tempLength = 255; 
        int hierarchicalCount = 255;

        double imageXSize = 255;
        double imageYSize = 15;
        public double ImageXSize
        {
            get { return imageXSize; }
            set
            {
                imageXSize = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ImageXSize"));
                // ImageXRatio is derived from ImageXSize, so listeners are told that it changed
                // too.
                PropertyChanged(this, new PropertyChangedEventArgs("ImageXRatio"));
            }
        }
        public double ImageYSize
        {
            get { return imageYSize; }
            set
            {
                imageYSize = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ImageYSize"));
                PropertyChanged(this, new PropertyChangedEventArgs("ImageYRatio"));
            }
        }
        public double ImageXRatio
        {
            get
            {
                // Scale that stretches the 255-pixel bitmap to the displayed width: the default
                // 255 gives 1, and 510 gives 2.
                return imageXSize / tempLength; 
            }
        }
        public double ImageYRatio
        {
            // The bitmap is one pixel tall, so the vertical scale equals the displayed height.
            get { return imageYSize / 1; }
        }


        public void Initialize(int minContrast, int maxContrast, int hierarchicalCount)
        {
            this.minContrast = minContrast;
            this.maxContrast = maxContrast;
            this.hierarchicalCount = hierarchicalCount;
            // Example: the range 0..1000 gives 1001/255 ≈ 3.925 per sample, so sample 254 becomes
            // (int)996.97 = 996 plus minContrast, and the top value is not reached exactly.
            double temp = (double)(maxContrast - minContrast + 1) / (double)tempLength; // luminance value per scale 

            // c: Luminance info from left to right; 1 column of horizontal pixel 
            var c = new double[1, tempLength];
            for (int i = 0; i < tempLength; i++)
            {
                c[0, i] = (int)(i * temp) + minContrast;
            }
            // The result is read as Rgb24 pixel data, three bytes per sample, so the stride is 255
            // × 3 = 765. A null result leaves Gauge null and skips the labels.
            var pics = con.Convert(c, minContrast, maxContrast, hierarchicalCount);

            // Update color gauge 
            Gauge = pics != null ? BitmapSource.Create(c.Length, 1, 96, 96, PixelFormats.Rgb24, null, pics, c.Length * 3) : null;
            this.conertData = pics;
            if (pics == null)
            {
                return;
            }
            int dataLen = pics.GetLength(0);
            // With less than one whole pixel there is no colour to group.
            if (dataLen < 3)
            {
                return;
            }

            var columnDefinitionList = new List<int>();
            int rgbCnt = 0;
            // Seeding with the first pixel makes the first iteration count as a match, so the
            // first run starts at 1 instead of an empty run being recorded.
            byte?[] rgbData = new byte?[3] { pics[0], pics[1], pics[2] };
            // Color determination 
            for (int dataCnt = 0; dataCnt < dataLen; dataCnt += 3)
            {
                byte r = pics[dataCnt];
                byte g = pics[dataCnt + 1];
                byte b = pics[dataCnt + 2];

                // Run-length grouping: equal consecutive colours extend the current run and a
                // change closes it. Example: colours A,A,B,B,B,A give runs 2,3,1.
                if ((r == rgbData[0]) && (g == rgbData[1]) && (b == rgbData[2]))
                {
                    rgbCnt++;
                    continue;
                }
                else
                {
                    if (rgbCnt > 0)
                    {
                        columnDefinitionList.Add(rgbCnt);
                    }
                    rgbCnt = 1;
                    rgbData[0] = pics[dataCnt];
                    rgbData[1] = pics[dataCnt + 1];
                    rgbData[2] = pics[dataCnt + 2];
                }
            }

            // Closes the last run, because the loop never meets a colour change after it.
            if (rgbCnt > 0)
            {
                columnDefinitionList.Add(rgbCnt);
            }

            // Clearing both collections lets Initialize be called again without stacking labels.
            valueGrid.Children.Clear();
            valueGrid.ColumnDefinitions.Clear();
            for (int i = 0; i < columnDefinitionList.Count; i++)
            {
                // Each column's star width is its run length over 255, so the columns line up with
                // the colour bands of the stretched bitmap.
                valueGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength((double)columnDefinitionList[i] / tempLength, GridUnitType.Star) });
            }

            // Set the display area to 20%. 
            // However, if the area is less than 1 column of grid, the display area will be 1 column fixed due to restrictions. 
            int showIndexNum = (int)(columnDefinitionList.Count * 0.2);
            // Example: 12 runs give (int)2.4 = 2 columns per label, and 4 runs give 0, which is
            // raised to 1.
            if (showIndexNum < 1)
            {
                showIndexNum = 1;
            }

            var white = new SolidColorBrush(Colors.Wheat);

            minText = new TextBlock { Text = MinContrast.ToString(), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left, Foreground = white };
            var minViewbox = new Viewbox { StretchDirection = StretchDirection.Both, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left };
            minViewbox.Child = minText;
            var minDock = new DockPanel();
            DockPanel.SetDock(minViewbox, Dock.Left);
            minDock.Children.Add(minViewbox);
            Grid.SetColumn(minDock, 0);
            Grid.SetRow(minDock, 0);
            Grid.SetColumnSpan(minDock, showIndexNum);
            valueGrid.Children.Add(minDock);

            maxText = new TextBlock { Text = MaxContrast.ToString(), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Right, FlowDirection = FlowDirection.RightToLeft, Foreground = white };
            var maxViewbox = new Viewbox { StretchDirection = StretchDirection.Both, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Right };
            maxViewbox.Child = maxText;
            var maxDock = new DockPanel();
            DockPanel.SetDock(maxViewbox, Dock.Right);
            maxDock.Children.Add(maxViewbox);
            // The max label covers the last showIndexNum columns, mirroring the min label that
            // starts at column 0.
            Grid.SetColumn(maxDock, columnDefinitionList.Count - showIndexNum);
            Grid.SetRow(maxDock, 0);
            Grid.SetColumnSpan(maxDock, showIndexNum);
            valueGrid.Children.Add(maxDock);

            // Example: the range 0..1000 gives 1001/2 = 500 by integer division, plus 0, so the
            // centre label reads 500.
            int center = (MaxContrast - MinContrast + 1) / 2 + MinContrast;
            centerText = new TextBlock { Text = center.ToString(), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, };
            var centerViewbox = new Viewbox { StretchDirection = StretchDirection.Both, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            centerViewbox.Child = centerText;
            var amari = columnDefinitionList.Count % 2;
            var size = ((decimal)showIndexNum) / (decimal)2.0;
            // Centres the label span on the middle column, where the count/2 step uses integer
            // division. Example: 12 runs with showIndexNum 2 give size 1, column 5 and span 2
            // (columns 5–6). With 13 runs, column 5 and span 3, because amari adds the odd extra
            // column.
            Grid.SetColumn(centerViewbox, (int)(columnDefinitionList.Count / 2 - size));
            Grid.SetRow(centerViewbox, 0);
            Grid.SetColumnSpan(centerViewbox, (int)(Math.Round(size, MidpointRounding.AwayFromZero) * 2 + amari));
            valueGrid.Children.Add(centerViewbox);

            // Sets the control again as its own binding source.
            this.DataContext = this;
            // Lays out the gauge canvas at the current ImageXSize by ImageYSize.
            canvasGage.Arrange(new Rect(0, 0, imageXSize, imageYSize));
        }

        void UpdateContrastValue(int minContrast, int maxContrast)
        {
            // Rebuilds the gauge and labels for a new range and keeps the current
            // hierarchicalCount.
            Initialize(minContrast, maxContrast, hierarchicalCount);
        }

        public void Dispose()
        {
            // Exceptions raised while clearing the binding source are swallowed, so Dispose does
            // not throw.
            try
            {
                this.DataContext = null;
            }
            catch
            {
            }
            GC.SuppressFinalize(this);
        }

        void parent_MouseMove(object sender, MouseEventArgs e)
        {
            // Maps the cursor's fraction of the control width linearly onto the range. Example:
            // Width 255, x 127.5 and range 0..1000 give 500. This uses max − min, whereas
            // Initialize samples over max − min + 1.
            int x = (int)(Mouse.GetPosition(this).X / (this.Width) * (maxContrast - minContrast) + minContrast);
            ToolTipValue = x;
        }
    }
}
