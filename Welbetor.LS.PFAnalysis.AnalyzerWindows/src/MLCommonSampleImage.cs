/*
 * Bindable entry for one sample image of a class: the bitmap, its display width and height, a
 * selection flag and an object ID used for segmentation. Every setter stores the value and raises
 * change notification, with no validation or range checks.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ML共通クラスのサンプルイメージです。
    /// </summary>
    public class MLCommonSampleImage : ViewModelBase
    {
        private double width;
        private double height;
        private bool isSelected;
        private BitmapSource bitmapSource;
        /// <summary>
        /// Reads -1 until an object ID is assigned.
        /// </summary>
        private long objectID = -1;

        /// <summary>
        /// Widthのプロパティを取得、設定します。
        /// </summary>
        public double Width
        {
            get { return width; }
            set
            {
                // Any value is accepted, including zero or negative sizes; checking them is left
                // to the code that sets or displays them.
                width = value;
                RaisePropertyChanged("Width");
            }
        }

        /// <summary>
        /// Heightのプロパティを取得、設定します。
        /// </summary>
        public double Height
        {
            get { return height; }
            set
            {
                height = value;
                RaisePropertyChanged("Height");
            }
        }

        /// <summary>
        /// IsSelectedプロパティを取得、設定します。
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// BitmapSourceのプロパティを取得、設定します。
        /// </summary>
        public BitmapSource BitmapSource
        {
            get { return bitmapSource; }
            set
            {
                // The bitmap is stored by reference, so the entry shows whatever image object the
                // caller supplies.
                bitmapSource = value;
                RaisePropertyChanged("BitmapSource");
            }
        }

        /// <summary>
        ///　セグメンテーション用のオブジェクトIDを取得、設定します。
        /// </summary>
        public long ObjectID
        {
            get { return objectID; }
            set
            {
                objectID = value;
                RaisePropertyChanged("ObjectID");
            }
        }
    }
}
