/*
 * Holds the pixel data of a color map bitmap and answers which color lies under a given point.
 * Setting ImageSource turns the bitmap into a two-dimensional PixelColor array through
 * BitmapPixelAccesser. Setting LocalPointedPosition notifies listeners, and reading PointedColor
 * looks up the pixel at that position. Before an image is assigned, reads yield Transparent.
 */
using System.ComponentModel;
using System;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PF.ControlLibrary
{
    public class ColorCircleViewModel : INotifyPropertyChanged
    {
        #region definition

        /// <summary>
        /// This is the last color seen or assigned, returned unchanged when the pointed pixel has
        /// zero alpha.
        /// </summary>
        private Color pointedColor;  // 指し示された色情報

        private Point localPointedPosition;  // マウスで指し示されたControl内部の座標

        private PixelColor[,] colorPixels;  // イメージの画素単位の色情報

        private BitmapSource imageSource;  // 画素単位の色情報を取得するためのイメージ

        #endregion

        #region property
        /// <summary>
        /// Both events start with an empty handler, so raising them needs no null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (s, a) => { };

        public event EventHandler OnPointedColorChanged = (s, a) => { };

        // constructor
        public ColorCircleViewModel()
        {
        }

        /// <summary>
        /// Local座標で指し示されている色に変更
        /// </summary>
        public Color PointedColor
        {
            get
            {
                if (this.colorPixels == null)
                {
                    return Colors.Transparent;
                }

                // Coordinates are truncated toward zero and the array is indexed row first, so
                // position (12.7, 3.2) reads colorPixels[3, 12].
                int x = (int)this.LocalPointedPosition.X;
                int y = (int)this.LocalPointedPosition.Y;

                var pixel = new PixelColor();
                pixel = this.colorPixels[y, x];
                // A pixel with alpha 0 keeps the previous color, so moving over transparent areas
                // leaves the result as it was.
                if (pixel.Alpha > 0) 
                {
                    this.pointedColor = System.Windows.Media.Color.FromArgb(pixel.Alpha, pixel.Red, pixel.Green, pixel.Blue);
                }
                
                return this.pointedColor;
            }
            set
            {
                this.pointedColor = value;
                // Raises only OnPointedColorChanged, not PropertyChanged.
                OnPointedColorChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// マウスで指し示されたControl内部の座標に変更
        /// </summary>
        public Point LocalPointedPosition
        {
            get
            {
                return this.localPointedPosition;
            }
            set
            {
                this.localPointedPosition = value;
                OnPropertyChanged("LocalPointedPosition");
                // PointedColor is computed from the position, so bindings to it are told to
                // re-read it as well.
                OnPropertyChanged("PointedColor");
                OnPointedColorChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// image of colors
        /// </summary>
        public PixelColor[,] ColorPixels
        {
            get
            {
                return this.colorPixels;
            }
        }

        public BitmapSource ImageSource
        {
            get
            {
                return this.imageSource;
            }
            set
            {
                this.imageSource = value;
                // The pixel array is rebuilt on each assignment and replaces the previous one.
                this.colorPixels = BitmapPixelAccesser.GetPixels(this.imageSource);
            }
        }

        #endregion

        // 変更通知
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
