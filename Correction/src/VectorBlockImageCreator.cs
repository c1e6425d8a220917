/*
 * Builds a layered WPF picture of a block grid and renders it to a bitmap. Initialize creates a
 * StackPanel holding one background canvas, sized to the requested size times canvasSizeRatio.
 * Each Add or View method stacks a new transparent, full-size canvas on it with the next z-index,
 * so later layers draw over earlier ones. AddTextGrid must run before AddScaleText, AddPointText
 * or AddText, which fill its cells and otherwise return without drawing. GetBitmap lays the panel
 * out and renders it, and ResetItem or Dispose drops every layer.
 */
using System;


using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;

using System.IO.MemoryMappedFiles;


namespace Correction
{
    public class VectorBlockImageCreator : IDisposable
    {
        /// <summary>
        /// Scaled canvas size in whole pixels. ResetItem sets both to 0.
        /// </summary>
        private int width = 0;
        private int height = 0;

        private StackPanel mainStackPanel = null;
        private Canvas mainCanvas = null;

        /// <summary>
        /// Text cells indexed [row, column], created by AddTextGrid and null until then.
        /// </summary>
        private DockPanel[,] textPanel = null;

        private bool isDispose = false;
        /// <summary>
        /// Factor applied to incoming coordinates. For example, 640 x 480 with a ratio of 1.5 gives
        /// a 960 x 720 canvas.
        /// </summary>
        private double canvasSizeRatio = 1;

        /// <summary>
        /// Z-index for the next layer. It starts at 1 and grows by one per added layer, so layers
        /// stack in call order above the background canvas.
        /// </summary>
        private int zIndexCounter = 1;

        public VectorBlockImageCreator(int width, int height, System.Windows.Media.Brush backGroundColor)
        {
            Initialize(width, height, backGroundColor, 1);
        }

        public VectorBlockImageCreator(int width, int height, System.Windows.Media.Brush backGroundColor, double canvasSizeRatio)
        {
            Initialize(width, height, backGroundColor, canvasSizeRatio);
        }

        ~VectorBlockImageCreator()
        {
            Dispose();
        }



        public void Initialize(int width,int height,Brush backGroundColor)
        {
            Initialize(width, height, backGroundColor, 1);
        }



        /// <summary>
        /// Throws once disposed. ResetItem runs first, so initializing again discards earlier
        /// layers and text cells. Rounding is away from zero, so 101 x 0.5 = 50.5 becomes 51.
        /// </summary>
        public void Initialize(int width, int height, Brush backGroundColor, double canvasSizeRatio)
        {
            if (isDispose) throw new Exception("This is disposed.");

            ResetItem();

            this.width = (int)Math.Round(width * canvasSizeRatio, MidpointRounding.AwayFromZero);
            this.height = (int)Math.Round(height * canvasSizeRatio, MidpointRounding.AwayFromZero);
            this.canvasSizeRatio = canvasSizeRatio;

            mainStackPanel = new StackPanel();
            // Aliased edge mode is set on each created element so shapes keep hard pixel edges
            // instead of antialiased ones.
            System.Windows.Media.RenderOptions.SetEdgeMode(mainStackPanel, System.Windows.Media.EdgeMode.Aliased);

            mainCanvas = new Canvas()
            {
                Width = this.width,
                Height = this.height,
                Background = backGroundColor,
            };
            System.Windows.Media.RenderOptions.SetEdgeMode(mainCanvas, System.Windows.Media.EdgeMode.Aliased);

            mainStackPanel.Children.Add(mainCanvas);
        }


        /// <summary>
        /// Clears children before dropping each reference. isDispose and canvasSizeRatio are left
        /// as they are, and GetBitmap fails until Initialize runs again.
        /// </summary>
        public void ResetItem()
        {
            if (mainStackPanel != null)
            {
                mainStackPanel.Children.Clear();
                mainStackPanel = null;
            }
            if (mainCanvas != null)
            {
                mainCanvas.Children.Clear();
                mainCanvas = null;
            }

            if (textPanel != null)
            {
                for (int y = 0; y < textPanel.GetLength(1); y++)
                {
                    for (int x = 0; x < textPanel.GetLength(0); x++)
                    {
                        if (textPanel[x, y] != null)
                        {
                            textPanel[x, y].Children.Clear();
                            textPanel[x, y] = null;
                        }
                    }
                }
                textPanel = null;
            }

            width = 0;
            height = 0;
            zIndexCounter = 1;
        }

        /// <summary>
        /// Only GetBitmap calls this check.
        /// </summary>
        private void CheckError()
        {
            if (isDispose) throw new Exception("This is disposed.");
            if (mainStackPanel == null || mainCanvas == null) throw new Exception("No initializing.");
            return;
        }

        /// <summary>
        /// Renders the whole panel through a VisualBrush into a DrawingVisual and then into a
        /// bitmap. An exception thrown while rendering gives null, but the CheckError exceptions
        /// are not caught.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource GetBitmap()
        {
            CheckError();

            // The panel is never hosted in a window, so arranging it at the canvas size is what
            // gives it the ActualWidth and ActualHeight used below.
            mainStackPanel.Arrange(new Rect(0, 0, width, height));
            mainStackPanel.UpdateLayout();

            try
            {
                // At 96 DPI one device-independent unit maps to one bitmap pixel, so the bitmap
                // matches the canvas size.
                System.Windows.Media.Imaging.RenderTargetBitmap rtb = new System.Windows.Media.Imaging.RenderTargetBitmap((int)mainStackPanel.ActualWidth, (int)mainStackPanel.ActualHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
                DrawingVisual v = new DrawingVisual();
                using(DrawingContext d = v.RenderOpen())
                {
                    VisualBrush vb = new VisualBrush(mainStackPanel);
                    d.DrawRectangle(vb, null, new Rect(new Point(), new Size((int)mainStackPanel.ActualWidth, (int)mainStackPanel.ActualHeight)));
                }
                rtb.Render(v);

                return rtb;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Draws one filled triangle per grid point. Its base of bottomLength is centred on the
        /// start point and runs at right angles to the vector, and its apex sits at the vector
        /// times canvasSizeRatio times scale. Both arrays are indexed [row, column], and
        /// pointVector must be at least as large as startPoint. bottomLength is not scaled by the
        /// ratio.
        /// </summary>
        public void AddVectorBlock(int bottomLength, Point[,] startPoint, Point[,] pointVector, Brush brush, double scale)
        {
            Canvas cp = new Canvas()
            {
                Width = width,
                Height = height,
                Background = Brushes.Transparent,
            };
            System.Windows.Media.RenderOptions.SetEdgeMode(cp, System.Windows.Media.EdgeMode.Aliased);

            double halfLength = bottomLength / 2;

            for(int y=0; y < startPoint.GetLength(0); y++)
            {
                for(int x=0; x < startPoint.GetLength(1); x++)
                {
                    double ex = pointVector[y, x].X * canvasSizeRatio;
                    double ey = pointVector[y, x].Y * canvasSizeRatio;

                    // The angle turns the base at right angles to the vector. For a vector of (1,
                    // 1), theta2 is 45 and angle is 315. The base then runs from (-0.71h, 0.71h)
                    // to (0.71h, -0.71h), where h is halfLength. When only Y is zero the base is
                    // vertical; when X is zero the base stays horizontal.
                    double theta = ex==0 ? 0 : Math.Atan(Math.Abs(ey) / Math.Abs(ex));
                    if (theta == double.NaN) theta = 0;
                    double theta2 = theta * 180.0 / Math.PI;

                    //angle
                    double angle = 0;
                    // Example: for the vector (-2, 2), theta2 is 45 and angle is 45, so the base
                    // runs from (-0.71h, -0.71h) to (0.71h, 0.71h), at right angles to the vector.
                    // A zero vector keeps angle 0, so its apex lands on the start point.
                    if (ex > 0 && ey > 0) angle = 270 + theta2;
                    else if (ex > 0 && ey < 0) angle = 270 - theta2;
                    else if (ex < 0 && ey > 0) angle = 90 - theta2;
                    else if (ex < 0 && ey < 0) angle = 90 + theta2;
                    else if (ex > 0) angle = 270;
                    else if (ex < 0) angle = 90;

                    double u = Math.Cos(angle * Math.PI / 180.0);
                    double v = Math.Sin(angle * Math.PI / 180.0);

                    // The triangle points are relative to the polygon's Canvas Left and Top, so
                    // the base centre and the apex offset are measured from the start point.
                    Point p1 = new Point(-halfLength * u, -halfLength * v);
                    Point p2 = new Point(halfLength * u, halfLength * v);

                    //Polygon
                    Polygon pg = new Polygon();
                    pg.Fill = brush;
                    pg.Points.Add(p1);
                    pg.Points.Add(p2);
                    pg.Points.Add(new Point(ex * scale, ey * scale));
                    System.Windows.Media.RenderOptions.SetEdgeMode(pg, System.Windows.Media.EdgeMode.Aliased);

                    // The start point is scaled and then rounded to a whole pixel. For example,
                    // 10.25 with a ratio of 2 gives 20.5, which becomes 21.
                    Canvas.SetLeft(pg, Math.Round(startPoint[y, x].X * canvasSizeRatio, MidpointRounding.AwayFromZero));
                    Canvas.SetTop(pg, Math.Round(startPoint[y, x].Y * canvasSizeRatio, MidpointRounding.AwayFromZero));
                    cp.Children.Add(pg);
                }
            }

            Canvas.SetLeft(cp, 0);
            Canvas.SetTop(cp, 0);
            // Each layer takes the current counter, so this one draws over every layer added
            // before it.
            Panel.SetZIndex(cp, zIndexCounter);
            mainCanvas.Children.Add(cp);

            zIndexCounter++;
        }


        /// <summary>
        /// Draws only interior lines: blockCountY - 1 horizontal lines and blockCountX - 1 vertical
        /// lines, with no outer border. For example, a width of 960 with 4 blocks puts vertical
        /// lines at 240, 480 and 720. A count of 1 gives no lines in that direction. The thickness
        /// is not scaled.
        /// </summary>
        public void AddGrid(int blockCountX,int blockCountY,Brush brush,int tickness)
        {
            Canvas cp = new Canvas()
            {
                Width = width,
                Height = height,
                Background = Brushes.Transparent,
            };
            System.Windows.Media.RenderOptions.SetEdgeMode(cp, System.Windows.Media.EdgeMode.Aliased);

            double blockSizeX = (double)width / (double)blockCountX;
            double blockSizeY = (double)height / (double)blockCountY;

            for(int i=1; i < blockCountY; i++)
            {
                Line line = new Line()
                {
                    X1 = 0,
                    X2 = width,
                    Y1 = blockSizeY * i,
                    Y2 = blockSizeY * i,
                    Stroke = brush,
                    StrokeThickness = tickness
                };
                cp.Children.Add(line);
            }

            for(int i=1; i < blockCountX; i++)
            {
                Line line = new Line()
                {
                    X1 = blockSizeX * i,
                    X2 = blockSizeX * i,
                    Y1 = 0,
                    Y2 = height,
                    Stroke = brush,
                    StrokeThickness = tickness
                };
                cp.Children.Add(line);
            }

            Canvas.SetLeft(cp, 0);
            Canvas.SetTop(cp, 0);
            Panel.SetZIndex(cp, zIndexCounter);
            mainCanvas.Children.Add(cp);

            zIndexCounter++;
        }


        /// <summary>
        /// Places one ellipse per point, with the point times canvasSizeRatio as its centre. The
        /// half-size offsets move the ellipse's top-left corner there. The circle sizes are used
        /// unscaled.
        /// </summary>
        public void ViewPoint(Point[,] centerPoint, double circleWidth, double circleHeight, Brush brush)
        {
            Canvas cp = new Canvas()
            {
                Width = width,
                Height = height,
                Background = Brushes.Transparent,
            };
            System.Windows.Media.RenderOptions.SetEdgeMode(cp, System.Windows.Media.EdgeMode.Aliased);

            for (int y = 0; y < centerPoint.GetLength(0); y++)
            {
                for (int x = 0; x < centerPoint.GetLength(1); x++)
                {
                    Ellipse e = new Ellipse();
                    e.Width = circleWidth;
                    e.Height = circleHeight;
                    e.Fill = brush;
                    Canvas.SetLeft(e, centerPoint[y, x].X * canvasSizeRatio - circleWidth / 2.0);
                    Canvas.SetTop(e, centerPoint[y, x].Y * canvasSizeRatio - circleHeight / 2.0);
                    cp.Children.Add(e);
                }
            }
            Canvas.SetLeft(cp, 0);
            Canvas.SetTop(cp, 0);
            Panel.SetZIndex(cp, zIndexCounter);
            mainCanvas.Children.Add(cp);

            zIndexCounter++;
        }


        /// <summary>
        /// Creates one DockPanel per cell, with the same block size and positions as AddGrid, so
        /// text lines up with the grid lines. A second call replaces textPanel, and later text then
        /// goes only to the new cells; the old layer stays on the canvas.
        /// </summary>
        public void AddTextGrid(int blockCountX,int blockCountY)
        {
            Canvas cp = new Canvas()
            {
                Width = width,
                Height = height,
                Background = Brushes.Transparent,
            };
            System.Windows.Media.RenderOptions.SetEdgeMode(cp, System.Windows.Media.EdgeMode.Aliased);

            double blockSizeX = (double)width / (double)blockCountX;
            double blockSizeY = (double)height / (double)blockCountY;

            textPanel = new DockPanel[blockCountY, blockCountX];

            for (int y = 0; y < blockCountY; y++)
            {
                for (int x = 0; x < blockCountX; x++)
                {
                    // LastChildFill is false so each docked Viewbox keeps its own size instead of
                    // the last one filling the cell.
                    textPanel[y, x] = new DockPanel()
                    {
                        Width = blockSizeX,
                        Height = blockSizeY,
                        LastChildFill=false
                    };
                    Canvas.SetLeft(textPanel[y, x], blockSizeX * x );
                    Canvas.SetTop(textPanel[y, x], blockSizeY * y );

                    cp.Children.Add(textPanel[y, x]);
                }
            }

            Canvas.SetLeft(cp, 0);
            Canvas.SetTop(cp, 0);
            Panel.SetZIndex(cp, zIndexCounter);
            mainCanvas.Children.Add(cp);

            zIndexCounter++;
        }


        /// <summary>
        /// Writes the same label into every cell: scale times canvasSizeRatio with one decimal. For
        /// example, a scale of 2 with a ratio of 1.5 gives "Scale : 3.0".
        /// </summary>
        public void AddScaleText(double scale,Dock dock,Brush brush)
        {
            if (textPanel == null) return;

            string[,] s = new string[textPanel.GetLength(0), textPanel.GetLength(1)];
            double scaleC = scale*canvasSizeRatio;

            for(int y=0; y < s.GetLength(0); y++)
            {
                for(int x=0; x < s.GetLength(1); x++)
                {
                    s[y, x] = "Scale : " + scaleC.ToString("F1");
                }
            }

            AddText(s, dock, brush);
        }



        /// <summary>
        /// Works only when point has exactly the text grid's [row, column] dimensions; otherwise it
        /// returns without drawing. Each cell shows the unscaled input with two decimals, so
        /// (3.456, 7) becomes "3.46, 7.00".
        /// </summary>
        public void AddPointText(Point[,] point,Dock dock,Brush brush)
        {
            if (textPanel == null || textPanel.GetLength(0) != point.GetLength(0) || textPanel.GetLength(1) != point.GetLength(1)) return;

            string[,] s = new string[point.GetLength(0), point.GetLength(1)];

            for(int y=0; y < point.GetLength(0); y++)
            {
                for(int x=0; x < point.GetLength(1); x++)
                {
                    s[y, x] = point[y, x].X.ToString("F2") + ", " + point[y, x].Y.ToString("F2");
                }
            }

            AddText(s, dock, brush);
        }



        /// <summary>
        /// Returns silently unless a text grid exists with the same dimensions as text. Each call
        /// adds one more Viewbox per cell, so repeated calls stack their labels along the chosen
        /// edge.
        /// </summary>
        public void AddText(string[,] text,Dock dock,Brush brush)
        {
            if (textPanel == null || textPanel.GetLength(0) != text.GetLength(0) || textPanel.GetLength(1) != text.GetLength(1)) return;

            for(int y=0; y < textPanel.GetLength(0); y++)
            {
                for(int x=0; x < textPanel.GetLength(1); x++)
                {
                    TextBlock tb = new TextBlock()
                    {
                        Text = text[y, x],
                        Foreground=brush
                    };

                    // DownOnly shrinks text that is too large for its cell but never enlarges
                    // short text beyond its natural size.
                    Viewbox vb = new Viewbox()
                    {
                        StretchDirection = StretchDirection.DownOnly,
                        Child = tb
                    };

                    DockPanel.SetDock(vb, dock);

                    textPanel[y, x].Children.Add(vb);
                }
            }

            return;
        }

        /// <summary>
        /// Drops all layers and marks the object disposed, after which Initialize and GetBitmap
        /// throw. Exceptions are swallowed. SuppressFinalize stops the finalizer from calling this
        /// again.
        /// </summary>
        public void Dispose()
        {
            try
            {
                ResetItem();

                GC.SuppressFinalize(this);
                isDispose = true;
            }
            catch { }
        }
    }
}
