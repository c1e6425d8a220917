/*
 * Samples colors from a bitmap at a pointer position for data binding. Setting ImageSource
 * converts the bitmap into a pixel array. Setting LocalPointedPosition raises change notifications
 * for the position and for PointedColor, then fires OnPointedColorChanged. The PointedColor getter
 * then reads the pixel under the stored position.
 */
using Welbetor.LS.ICM.ImageLib.ImageProcessingLib;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace Welbetor.LS.ICM.Utility.WpfControlLibrary
{
    public class ColorCircleViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>
        /// 色の点が変更されたときのイベント。Colorプロパティを参照して処理を行えばリアルタイムで動作する
        /// </summary>
        public event EventHandler OnPointedColorChanged = delegate { };

        private Color pointedColor;
        private Point localPointedPosition;


        /// <summary>
        /// Indexed as [row, column], that is [y, x]; null until ImageSource is set.
        /// </summary>
        private PixelColor[,] colorPixels;
        private BitmapSource imageSource;

        public Color PointedColor
        {
            get
            {
                // Before any image is set there is nothing to sample, so Transparent is returned.
                if (this.colorPixels == null) return Colors.Transparent;

                // The cast truncates toward zero, so a position of (12.7, 40.2) samples column 12
                // of row 40.
                int x = (int)this.LocalPointedPosition.X;
                int y = (int)this.LocalPointedPosition.Y;
                PixelColor pixelColor = new PixelColor();
                pixelColor = this.colorPixels[y, x];
                // A fully transparent pixel leaves the cached color unchanged, so pointing at an
                // empty area keeps returning the last opaque color.
                if (pixelColor.Alpha > 0)
                {
                    this.pointedColor = Color.FromArgb(pixelColor.Alpha, pixelColor.Red, pixelColor.Green, pixelColor.Blue);
                }
                return this.pointedColor;
            }
            // Setting stores the color and fires OnPointedColorChanged but not PropertyChanged;
            // the next get replaces it with the pixel under the current position unless that pixel
            // is fully transparent.
            set
            {
                this.pointedColor = value;
                this.OnPointedColorChanged(this, EventArgs.Empty);
            }
        }

        public Point LocalPointedPosition
        {
            get { return this.localPointedPosition; }
            set
            {
                this.localPointedPosition = value;
                this.OnPropertyChanged("LocalPointedPosition");
                this.OnPropertyChanged("PointedColor");
                //PointedColorが動的に変化したときにバインディング先のPointedColorも変更しなければならず、
                //LocalPointedPositionは連動しているためにPointedColorが無変更でイベントが呼ばれないのでPointedColorChangedで可能なようにプロパティのセッターのここから呼ぶHack
                this.OnPointedColorChanged(this, EventArgs.Empty);
            }
        }

        public PixelColor[,] ColorPixels
        {
            get { return this.colorPixels; }
        }

        public BitmapSource ImageSource
        {
            set
            {
                this.imageSource = value;
                this.colorPixels = BitmapPixelAccesser.GetPixels(this.imageSource);
            }
            get { return this.imageSource; }
        }


        private void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
