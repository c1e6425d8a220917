/*
 * Builds a horizontal pseudo-color gauge bitmap from a contrast range and lays out minimum, center
 * and maximum value labels in a grid beneath it. Initialize fills a one-row array of tempLength
 * contrast samples that step evenly up from the minimum. It passes them to PseudoColorConvertor,
 * wraps the returned RGB24 bytes as the Gauge bitmap, then merges runs of identical adjacent
 * colors into proportional star-sized grid columns that position the labels. Setting MinContrast
 * or MaxContrast re-runs the whole build with the stored hierarchicalCount. The control is its own
 * DataContext, and it raises change notifications through a private delegate field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Correction
{
	/// <summary>
	/// Interaction logic for ColorGaugeControl.xaml
	/// </summary>
	public partial class ColorGaugeControl : UserControl, INotifyPropertyChanged, IDisposable
	{
        #region Private Members
        private TextBlock minText;
	    private TextBlock maxText;
	    private TextBlock centerText;
        private BitmapSource gauge;
	    private PseudoColorConvertor con = new PseudoColorConvertor();
	    private int minContrast;
        /// <summary>
        /// Number of samples in the gauge: the bitmap's pixel width, the denominator of each
        /// column's star width, and the divisor of ImageXRatio.
        /// </summary>
        private int tempLength = 255;
        /// <summary>
        /// Passed to the converter; every three-argument Initialize call overwrites it, and the
        /// property setters reuse it.
        /// </summary>
        private int hierarchicalCount = 255;
        private int maxContrast = 1000;
	    private double imageXSize = 255;
	    private double imageYSize = 15;
        #endregion

        #region Public Event Handlers
        public event PropertyChangedEventHandler PropertyChanged
		{
			// Handlers are combined onto cm, which starts as an empty delegate, so cm is never
			// null when raised.
			add { this.cm = (PropertyChangedEventHandler) Delegate.Combine(this.cm, value); }
			remove {
				if (value != null)
				{
					this.cm = (PropertyChangedEventHandler)Delegate.Remove(this.cm, value);
				}
			}
		}
		#endregion
	
        /// <summary>
        /// Constructor
        /// </summary>
		public ColorGaugeControl()
		{
            this.InitializeComponent();
            this.DataContext = this;
		}
        /// <summary>
        /// Destructor
        /// </summary>
		~ColorGaugeControl()
		{
		    // Dispose swallows any exception from clearing DataContext, so the finalizer does not
		    // throw from there.
		    this.Dispose();
		}

    	#region Class Properties
		public BitmapSource Gauge
		{
			get
			{
				return gauge;
			}
            set
			{
				gauge = value;
				OnPropertyChanged("Gauge");
			}
		}
        public int MinContrast
		{
			get
			{
				return minContrast;
			}
            // Raises no notification itself; the rebuild it triggers raises Gauge through that
            // property's setter.
            set
            {
                minContrast = value;
                UpdateContrastValue(minContrast, maxContrast);
            }
		}
        public int MaxContrast
        {
            get
            {
                return maxContrast;
            }
            set
            {
                this.maxContrast = value;
                UpdateContrastValue(minContrast, maxContrast);         
            }
        }
        public double ImageXSize
        {
            get { return imageXSize; }
            set
            {
                imageXSize = value;
                OnPropertyChanged("ImageXSize");
                OnPropertyChanged("ImageXRatio");
            }
        }
        public double ImageYSize
        {
            get { return imageYSize; }
            set
            {
                imageYSize = value;
                OnPropertyChanged("ImageYSize");
                OnPropertyChanged("ImageYRatio");
            }
        }
        public double ImageXRatio
        {
            // Pixels per gauge sample, 255 / 255 = 1 with the defaults.
            get { return imageXSize / tempLength; }
        }
        public double ImageYRatio
        {
            // Equals imageYSize, since the bitmap is a single row tall.
            get { return imageYSize / (double)1; }
        }
		#endregion

        public void Initialize(int minContrast, int maxContrast)
        {
            // Passes tempLength (255) as the hierarchical count, not the stored hierarchicalCount.
            Initialize(minContrast, maxContrast, tempLength);
        }
        public void Initialize(int minContrast, int maxContrast, int hierarchicalCount)
        {
            this.minContrast = minContrast;
            this.maxContrast = maxContrast;
            this.hierarchicalCount = hierarchicalCount;
            //1階調で変化するコントラスト値
            double unitContrastValue = (double)(maxContrast - minContrast + 1) / (double)tempLength;
            //テンポラリ配列に使うコントラスト値を入れる
            double[,] tempFloats = new double[1, this.tempLength];
            for (int i = 0; i < this.tempLength; i++)
            {
                // The product is truncated before adding the minimum. For min 0 and max 1000 the
                // step is 1001 / 255 ≈ 3.925, so i = 100 gives 392 and the last sample, i = 254,
                // gives 997.
                tempFloats[0, i] = (int)(i * unitContrastValue) + minContrast;
            }

            // The stride given to BitmapSource.Create assumes three bytes per sample.
            byte[] rgb = this.con.Convert(tempFloats, minContrast, maxContrast, this.hierarchicalCount);

            //キャストしてGaugeプロパティに渡す
            this.Gauge = (rgb != null) ? BitmapSource.Create(tempFloats.GetLength(1), tempFloats.GetLength(0), 96, 96, PixelFormats.Rgb24, null, rgb, tempFloats.GetLength(1) * 3) : null;
            int rgbLength = (rgb != null) ? rgb.GetLength(0) : 0;
            // With no full pixel there is nothing to compare, so the grid keeps whatever labels an
            // earlier call built.
            if (rgbLength < 3)
            {
                return;
            }
            //同じ色の配置を同じ配置ラベルにしたい
            List<int> sameCounts = new List<int>();
            int sameCount = 0;
            // Seeded with the first pixel, so the first loop pass extends this run instead of
            // flushing an empty one.
            byte?[] tempRGB = new byte?[] { rgb[0], rgb[1], rgb[2] };
            // Run-length grouping: pixel colors A A B B B C yield sameCounts [2, 3, 1].
            for (int i = 0; i < rgbLength; i += 3)
            {
                if (rgb[i] == tempRGB[0] && rgb[i + 1] == tempRGB[1] && rgb[i + 2] == tempRGB[2])
                {
                    sameCount += 1;
                    continue;
                }
                if (sameCount > 0)
                {
                    sameCounts.Add(sameCount);
                }
                sameCount = 1;
                tempRGB[0] = rgb[i];
                tempRGB[1] = rgb[i + 1];
                tempRGB[2] = rgb[i + 2];
            }
            // Flushes the final run, which the loop never reaches a color change for.
            if (sameCount > 0)
            {
                sameCounts.Add(sameCount);
            }

            //列長さの変更をhoge.Remove(ColumnDefinition);する必要は無さそうだったので、削除して0から追加する形にしてます。
            this.valueGrid.Children.Clear();
            this.valueGrid.ColumnDefinitions.Clear();
            // One column per run. A run of 51 of 255 samples gets 0.2 star, and the weights sum to
            // 1.
            for (int i = 0; i < sameCounts.Count; i++)
            {
                this.valueGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength((double)sameCounts[i] / (double)tempLength, GridUnitType.Star) });
            }

            //下面テキストの位置を書きたい。
            //下面テキストの表示がぎりぎりとかだとうるさいので良い感じの余白が1文字両言語取れるようになる表示ラベルの占有を
            int labelCount = (int)(sameCounts.Count * 0.2);
            // Each label spans a fifth of the columns, at least one: 12 runs give 2 and 4 runs
            // give 1.
            if (labelCount < 1) labelCount = 1;

            var br = new SolidColorBrush(Colors.Wheat);
            this.minText = new TextBlock
            {
                Text = this.MinContrast.ToString(),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Foreground = br
            };
            var minViewbox = new Viewbox
            {
                StretchDirection = StretchDirection.Both,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Child = minText
            };
            var minPanel = new DockPanel();
            DockPanel.SetDock(minViewbox, Dock.Left);
            minPanel.Children.Add(minViewbox);
            Grid.SetColumn(minPanel, 0);
            Grid.SetRow(minPanel, 0);
            // The minimum label starts at the first column and spans labelCount columns.
            Grid.SetColumnSpan(minPanel, labelCount);
            this.valueGrid.Children.Add(minPanel);

            this.maxText = new TextBlock
            {
                Text = this.MaxContrast.ToString(),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
                FlowDirection = FlowDirection.RightToLeft,
                Foreground = br
            };
            var maxViewbox = new Viewbox
            {
                StretchDirection = StretchDirection.Both,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
                Child = maxText
            };
            var maxPanel = new DockPanel();
            DockPanel.SetDock(maxViewbox, Dock.Right);
            maxPanel.Children.Add(maxViewbox);
            // Ends the maximum label at the last column. With a single run, both labels share
            // column 0.
            Grid.SetColumn(maxPanel, sameCounts.Count - labelCount);
            Grid.SetRow(maxPanel, 0);
            Grid.SetColumnSpan(maxPanel, labelCount);
            this.valueGrid.Children.Add(maxPanel);

            // Integer midpoint: 0 to 1000 gives 1001 / 2 + 0 = 500.
            int centerValue = (this.MaxContrast - this.MinContrast + 1) / 2 + this.MinContrast;
            this.centerText = new TextBlock
            {
                Text = centerValue.ToString(),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            var centerViewbox = new Viewbox
            {
                StretchDirection = StretchDirection.Both,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Child = centerText
            };
            int reminder = sameCounts.Count % 2;
            decimal lablelSizeRatio = (decimal)labelCount / 2.0m;
            // Starts the center label labelCount / 2 columns before the middle. With 12 runs and
            // labelCount 2 it starts at 6 − 1 = 5. With 15 runs and labelCount 3 it starts at
            // (int)(7 − 1.5) = 5.
            Grid.SetColumn(centerViewbox, (int)((decimal)(sameCounts.Count / 2) - lablelSizeRatio));
            Grid.SetRow(centerViewbox, 0);
            // Twice the rounded half-count, plus one for an odd column count, keeps the span
            // around the middle. The 12-run case spans 2 columns (5–6). The 15-run case spans 2 ×
            // 2 + 1 = 5 columns (5–9), centered on 7.
            Grid.SetColumnSpan(centerViewbox, (int)(Math.Round(lablelSizeRatio, MidpointRounding.AwayFromZero) * 2 + reminder));
            this.valueGrid.Children.Add(centerViewbox);

            //  Gaugeプロパティ更新する
            this.DataContext = this;
            // Arranges canvasGage in a rectangle at the origin sized to the current image
            // dimensions.
            this.canvasGage.Arrange(new Rect(0, 0, this.imageXSize, this.imageYSize));
        }


        #region Private Methods
        private void UpdateContrastValue(int minContrast, int maxContrast)
        {
            // Unlike the two-argument Initialize, this reuses the stored hierarchicalCount.
            this.Initialize(minContrast, maxContrast, hierarchicalCount);
        }

        #endregion

        #region PropertyChanged
        /// <summary>
        /// The no-op initial handler lets OnPropertyChanged invoke cm without a null check. The
        /// event's remove cannot drop it, because only outside handlers are ever removed.
        /// </summary>
        private PropertyChangedEventHandler cm = delegate(object sender, PropertyChangedEventArgs e)
        {
        };
        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.cm(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region IDisposeable
        public void Dispose()
        {
            try
            {
                // Clearing DataContext releases the self-reference set in the constructor; any
                // exception is ignored.
                this.DataContext = null;
            }
            catch
            {
            }
            // Stops the finalizer from running Dispose a second time.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
