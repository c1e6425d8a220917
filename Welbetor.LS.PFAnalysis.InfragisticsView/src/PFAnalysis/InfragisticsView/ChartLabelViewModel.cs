/*
 * Describes one chart label: its text, size, position, rotation, and the grid column and row it
 * belongs to. It derives from the control library's ViewModelBase, named in full because
 * GalaSoft.MvvmLight, also imported, has a class of the same name. The display properties raise a
 * change notification on every assignment. Index, RealCol and RealRow are plain auto-properties
 * that raise none.
 */
using Welbetor.LS.PF.ControlLibrary;
using GalaSoft.MvvmLight;
using System;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Chartラベル
    /// </summary>
    public class ChartLabelViewModel : PF.ControlLibrary.ViewModelBase
    {
        /// <summary>
        /// new
        /// </summary>
        public ChartLabelViewModel()
        {
        }

        /// <summary>
        /// new
        /// </summary>
        public ChartLabelViewModel(int col,int row)
        {
            // Only RealCol and RealRow are filled in. ColIndex and RowIndex remain null, and the
            // other values stay at zero or null until set.
            this.RealCol = col;
            this.RealRow = row;
        }

        /// <summary>
        /// Indexを返す
        /// </summary>
        public int Index
        {
            // Being an auto-property, Index raises no change notification, so bound views do not
            // see later changes to it.
            get;
            set;
        }

        public int RealCol
        {
            get;
            set;
        }

        public int RealRow
        {
            get;
            set;
        }

        /// <summary>
        /// Widthを返す
        /// </summary>
        private double viewWidth;
        /// <summary>
        /// Widthを返す
        /// </summary>
        public double ViewWidth
        {
            // Width and height are stored without checks, so negative or zero sizes are kept as
            // given.
            get { return viewWidth; }
            set
            {
                viewWidth = value;
                RaisePropertyChanged("ViewWidth");
            }
        }

        /// <summary>
        /// Heightを返す
        /// </summary>
        private double viewHeight;
        /// <summary>
        /// Heightを返す
        /// </summary>
        public double ViewHeight
        {
            get { return viewHeight; }
            set
            {
                viewHeight = value;
                RaisePropertyChanged("ViewHeight");
            }
        }

        /// <summary>
        /// ポジションX
        /// </summary>
        private double positionX;

        /// <summary>
        /// ポジションX
        /// </summary>
        public double PositionX
        {
            get { return positionX; }
            set
            {
                positionX = value;
                RaisePropertyChanged("PositionX");
            }
        }

        /// <summary>
        /// ポジションY
        /// </summary>
        private double positionY;

        /// <summary>
        /// ポジションY
        /// </summary>
        public double PositionY
        {
            get { return positionY; }
            set
            {
                positionY = value;
                RaisePropertyChanged("PositionY");
            }
        }

        /// <summary>
        /// ラベル文言
        /// </summary>
        private string moji;

        /// <summary>
        /// ラベル文言
        /// </summary>
        public string Moji
        {
            get { return moji; }
            set
            {
                moji = value;
                RaisePropertyChanged("Moji");
            }
        }

        /// <summary>
        /// Rotation
        /// </summary>
        private double rotation;

        /// <summary>
        /// Rotation
        /// </summary>
        public double Rotation
        {
            get { return rotation; }
            set
            {
                // The rotation is stored as a raw double, with no wrapping into a fixed range.
                rotation = value;
                RaisePropertyChanged("Rotation");
            }
        }

        /// <summary>
        /// 列番号
        /// </summary>
        private int? colIndex;

        /// <summary>
        /// 列番号
        /// </summary>
        public int? ColIndex
        {
            get { return colIndex; }
            set
            {
                // The column and row are nullable and independent of RealCol and RealRow; setting
                // one pair does not change the other.
                colIndex = value;
                RaisePropertyChanged("ColIndex");
            }
        }

        /// <summary>
        /// 行番号
        /// </summary>
        private int? rowIndex;

        /// <summary>
        /// 行番号
        /// </summary>
        public int? RowIndex
        {
            get { return rowIndex; }
            set
            {
                rowIndex = value;
                RaisePropertyChanged("RowIndex");
            }
        }

    }
}
