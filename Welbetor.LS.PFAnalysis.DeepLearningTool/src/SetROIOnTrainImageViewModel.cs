using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    /// <summary>
    /// Edits a region of interest in original-image pixels and mirrors it as a rectangle in a
    /// display frame whose longer side is 800 units.
    /// </summary>
    public class SetROIOnTrainImageViewModel : ViewModelBase
    {
        private double rectX;
        private double rectY;
        private double rectHeight;
        private double rectWidth;

        private int startX;
        private int startY;
        private int width;
        private int height;
        private int xMax;
        private int yMax;
        private BitmapSource bitmapSource;
        private RelayCommand resetCommand;
        private RelayCommand<Window> okCommand;
        private RelayCommand<Window> cancelCommand;

        /// <summary>
        /// set image local Left at current image center coordinate
        /// </summary>
        public double RectX { get { return rectX; } set { rectX = value; RaisePropertyChanged("RectX"); } }

        /// <summary>
        /// set image local Top at current image center coordinate
        /// </summary>
        public double RectY { get { return rectY; } set { rectY = value; RaisePropertyChanged("RectY"); } }

        /// <summary>
        /// set image height at current image center coordinate
        /// </summary>
        public double RectHeight { get { return rectHeight; } set { rectHeight = value; RaisePropertyChanged("RectHeight"); } }

        /// <summary>
        /// set image width at current image center coordinate
        /// </summary>
        public double RectWidth { get { return rectWidth; } set { rectWidth = value; RaisePropertyChanged("RectWidth"); } }

        /// <summary>
        /// set image local X at original image coordinate
        /// </summary>
        public int StartX
        {
            get { return startX; }
            set
            {
                startX = value;
                if (startX < 0)
                {
                    startX = 0;
                }
                if (startX > bitmapSource.PixelWidth)
                {
                    startX = bitmapSource.PixelWidth;
                }

                // Re-assigning Width makes the width clamp again against the new start, so that
                // StartX + Width never passes the image edge.
                Width = width;
                UpdateRectangle();
                RaisePropertyChanged("StartX");
            }
        }

        /// <summary>
        /// set image local Y at original image coordinate
        /// </summary>
        public int StartY
        {
            get { return startY; }
            set
            {
                startY = value;
                if (startY < 0)
                {
                    startY = 0;
                }
                if (startY > bitmapSource.PixelHeight)
                {
                    startY = bitmapSource.PixelHeight;
                }

                Height = height;
                UpdateRectangle();
                RaisePropertyChanged("StartY");
            }
        }

        /// <summary>
        /// set image width at original image coordinate
        /// </summary>
        public int Width
        {
            get { return width; }
            set
            {
                width = value;

                // Only the upper bound is enforced. A negative value, or a start of PixelWidth,
                // gives zero or negative widths.
                if (width > bitmapSource.PixelWidth - StartX)
                {
                    width = bitmapSource.PixelWidth - StartX;
                }
                UpdateRectangle();
                RaisePropertyChanged("Width");
            }
        }

        /// <summary>
        /// set image height at original image coordinate
        /// </summary>
        public int Height
        {
            get { return height; }
            set
            {
                height = value;
                if (height > bitmapSource.PixelHeight - StartY)
                {
                    height = bitmapSource.PixelHeight - StartY;
                }
                UpdateRectangle();
                RaisePropertyChanged("Height");
            }
        }

        /// <summary>
        ///  maximum width original image
        /// </summary>
        public int XMax { get { return xMax; } set { xMax = value; RaisePropertyChanged("XMax"); } }

        /// <summary>
        /// maximum height original image
        /// </summary>
        public int YMax { get { return yMax; } set { yMax = value; RaisePropertyChanged("YMax"); } }

        /// <summary>
        ///  image source to draw
        /// </summary>
        public BitmapSource BitmapSource { get { return bitmapSource; } set { bitmapSource = value; RaisePropertyChanged("BitmapSource"); } }

        public SetROIOnTrainImageViewModel(BitmapSource bitmapSource, Rect rect)
        {
            // BitmapSource must be set first, because every coordinate setter reads its size.
            BitmapSource = bitmapSource;
            if (rect == Rect.Empty)
            {
                StartX = 0;
                StartY = 0;
                Width = bitmapSource.PixelWidth;
                Height = bitmapSource.PixelHeight;
            }
            else
            {
                // Width is assigned after StartX so that its clamp uses the final start.
                StartX = (int)rect.X;
                StartY = (int)rect.Y;
                Width = (int)rect.Width;
                Height = (int)rect.Height;
            }
            XMax = bitmapSource.PixelWidth;
            YMax = bitmapSource.PixelHeight;
        }

        /// <summary>
        /// get current setting roi to orignal image coordinate
        /// </summary>
        public Rect GetROI()
        {
            return new Rect(startX, startY, width, height);
        }

        /// <summary>
        /// update displayed rectangle from the roi in original image coordinate
        /// </summary>
        private void UpdateRectangle()
        {
            var ow = bitmapSource.PixelWidth;
            var oh = bitmapSource.PixelHeight;


            // fw and fh are aspect ratios, and the longer side maps to 800. For example, with a
            // 1600x800 image, fw is 0.5, so StartY 400 becomes 400 * 800 * 0.5 / 800 = 200.
            var fw = (double)oh / (double)ow;
            var fh = (double)ow / (double)oh;

            var max = 800.0;

            if (ow > oh)
            {
                RectX = StartX * max / ow;
                RectY = StartY * max * fw / oh;
                RectWidth = Width * max / ow;
                RectHeight = Height * max * fw / oh;
            }
            else
            {
                RectX = StartX * max * fh / ow;
                RectY = StartY * max / oh;
                RectWidth = Width * max * fh / ow;
                RectHeight = Height * max / oh;
            }
        }

        /// <summary>
        /// update rectangle by mouse
        /// </summary>
        public void UpdateRectanglebyMouse(Point startPoint, Point endPoint)
        {
            var ow = bitmapSource.PixelWidth;
            var oh = bitmapSource.PixelHeight;

            var fw = (double)oh / (double)ow;
            var fh = (double)ow / (double)oh;

            var max = 800.0;

            double xMin;
            double yMin;
            double xMax;
            double yMax;

            // Normalises the two points so that min is top-left in any drag direction. Equal
            // coordinates fall through to the last branch.
            if (endPoint.X > startPoint.X && endPoint.Y > startPoint.Y)
            {
                xMin = startPoint.X; yMin = startPoint.Y; xMax = endPoint.X; yMax = endPoint.Y;
            }
            else if (endPoint.X > startPoint.X && endPoint.Y < startPoint.Y)
            {
                xMin = startPoint.X; yMin = endPoint.Y; xMax = endPoint.X; yMax = startPoint.Y;
            }
            else if (endPoint.X < startPoint.X && endPoint.Y > startPoint.Y)
            {
                xMin = endPoint.X; yMin = startPoint.Y; xMax = startPoint.X; yMax = endPoint.Y;
            }
            else
            {
                xMin = endPoint.X; yMin = endPoint.Y; xMax = startPoint.X; yMax = startPoint.Y;
            }

            if (ow > oh)
            {
                StartX = (int)(xMin * ow / max);
                StartY = (int)(yMin * oh / (max * fw));
                Width = (int)((xMax - xMin) * ow / max);
                Height = (int)((yMax - yMin) * oh / (max * fw));
            }
            else
            {
                StartX = (int)(xMin * ow / (max * fh));
                StartY = (int)(yMin * oh / max);
                Width = (int)((xMax - xMin) * ow / (max * fh));
                Height = (int)((yMax - yMin) * oh / max);
            }
        }

        public ICommand ResetCommand
        {
            get
            {
                if (resetCommand == null)
                {
                    resetCommand = new RelayCommand
                        (() =>
                        {
                            StartX = 0;
                            StartY = 0;
                            Width = XMax;
                            Height = YMax;
                            return;
                        }
                       , () => { return true; }
                        );
                }
                return resetCommand;
            }
        }

        public ICommand OkCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new RelayCommand<Window>
                        ((window) =>
                        {
                            window.DialogResult = true;
                            window.Close();
                            return;
                        }
                       , (window) =>
                       {
                           // OK is enabled only when the ROI is larger than 500 pixels in both
                           // directions.
                           return Width > 500 && Height > 500;
                       });
                }
                return okCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new RelayCommand<Window>
                        ((window) =>
                        {
                            window.DialogResult = false;
                            window.Close();
                            return;
                        }
                       , (window) =>
                       {
                           return true;
                       });
                }
                return cancelCommand;
            }
        }
    }
}
