/*
 * Holds one imaged field as a rectangle on a well map. Initialize copies the index and centre from
 * an ImageInfo, sizes the field in micrometres from either its ROI or its full pixel dimensions,
 * places the top-left corner relative to the well's centre, and builds the Info text.
 * UpdateGUILocation then converts that micrometre rectangle into display coordinates. The
 * selection state drives the fill colour, border colour and Z order, and the colours are read from
 * the parent FieldMapViewModel, so Parent must be set before they are bound. Every setter stores
 * its value and raises PropertyChanged without an equality check, so assigning an unchanged value
 * still notifies.
 */
using System;
using GalaSoft.MvvmLight;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// FieldMapItemViewModelクラス
    /// 撮像したFieldを矩形表示で表すView用のViewModel
    /// </summary>
    public class FieldMapItemViewModel : Welbetor.LS.PF.ControlLibrary.ViewModelBase
    {
        /// <summary>
        /// Field Index
        /// </summary>
        private int index;

        /// <summary>
        /// Indexを取得/設定
        /// </summary>
        public int Index
        {
            get { return this.index; }
            set
            {
                this.index = value;
                RaisePropertyChanged("Index");
            }
        }

        /// <summary>
        /// リストビューの選択状態
        /// </summary>
        private bool isSelected;

        /// <summary>
        /// IsSelectedを取得/設定
        /// </summary>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                // ViewColor, ViewBorderColor and ViewZIndex have no backing fields and are
                // computed from isSelected, so they must be re-announced here or bound views keep
                // showing the old selection look.
                this.isSelected = value;
                RaisePropertyChanged("IsSelected");

                RaisePropertyChanged("ViewColor");
                RaisePropertyChanged("ViewBorderColor");
                RaisePropertyChanged("ViewZIndex");
            }
        }

        /// <summary>
        /// 選択状態に対しZIndexを取得（フィールド選択した時にフィールドが最前面に来るように制御）
        /// </summary>
        public int ViewZIndex
        {
            // Selected gives 1 and unselected gives 0, so among siblings drawn in the same panel a
            // selected rectangle is drawn above the others.
            get { return (this.isSelected ? 1 : 0); }
        }

        /// <summary>
        /// 親
        /// </summary>
        private FieldMapViewModel parent;

        /// <summary>
        /// Parentを取得/設定
        /// </summary>
        public FieldMapViewModel Parent
        {
            get { return this.parent; }
            set
            {
                // The colour getters dereference this reference without a null check, so reading
                // ViewColor or ViewBorderColor before a parent is assigned throws a
                // NullReferenceException.
                this.parent = value;
                RaisePropertyChanged("Parent");
            }
        }

        /// <summary>
        /// 情報
        /// </summary>
        private string info;

        /// <summary>
        /// Infoを取得/設定
        /// </summary>
        public string Info
        {
            get { return this.info; }
            set
            {
                this.info = value;
                RaisePropertyChanged("Info");
            }
        }

        /// <summary>
        /// ビュー表示/非表示
        /// </summary>
        private bool isVisible = true;

        /// <summary>
        /// IsVisibleを取得/設定
        /// </summary>
        public bool IsVisible
        {
            get { return this.isVisible; }
            set
            {
                // Initialize does not touch this flag, so a reinitialised item keeps whatever
                // visibility it had, starting at true.
                this.isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Fieldの中心位置X[um]
        /// </summary>
        private double fieldCemterX_um;

        /// <summary>
        /// FieldCemterX_umを取得/設定
        /// </summary>
        public double FieldCemterX_um
        {
            get { return this.fieldCemterX_um; }
            set
            {
                this.fieldCemterX_um = value;
                RaisePropertyChanged("FieldCemterX_um");
            }
        }

        /// <summary>
        /// Fieldの中心位置Y[um]
        /// </summary>
        private double fieldCemterY_um;

        /// <summary>
        /// FieldCemterY_umを取得/設定
        /// </summary>
        public double FieldCemterY_um
        {
            get { return this.fieldCemterY_um; }
            set
            {
                this.fieldCemterY_um = value;
                RaisePropertyChanged("FieldCemterY_um");
            }
        }

        /// <summary>
        /// Fieldの矩形表示左上X位置[um]
        /// </summary>
        private double rectX_um;

        /// <summary>
        /// RectX_umを取得/設定
        /// </summary>
        public double RectX_um
        {
            get { return this.rectX_um; }
            set
            {
                this.rectX_um = value;
                RaisePropertyChanged("RectX_um");
            }
        }

        /// <summary>
        /// Fieldの矩形表示左上Y位置[um]
        /// </summary>
        private double rectY_um;

        /// <summary>
        /// RectY_umを取得/設定
        /// </summary>
        public double RectY_um
        {
            get { return this.rectY_um; }
            set
            {
                this.rectY_um = value;
                RaisePropertyChanged("RectY_um");
            }
        }

        /// <summary>
        /// Fieldの矩形表示横幅[um]
        /// </summary>
        private double width_um;

        /// <summary>
        /// Width_umを取得/設定
        /// </summary>
        public double Width_um
        {
            get { return this.width_um; }
            set
            {
                this.width_um = value;
                RaisePropertyChanged("Width_um");
            }
        }

        /// <summary>
        /// Fieldの矩形表示縦幅[um]
        /// </summary>
        private double height_um;

        /// <summary>
        /// Height_umを取得/設定
        /// </summary>
        public double Height_um
        {
            get { return this.height_um; }
            set
            {
                this.height_um = value;
                RaisePropertyChanged("Height_um");
            }
        }

        /// <summary>
        /// 初期化済み
        /// </summary>
        private bool initializedFieldLocation;

        /// <summary>
        /// 初期化したかを取得/設定
        /// </summary>
        public bool InitializedFieldLocation
        {
            // Initialize resets this to false, and only UpdateGUILocation sets it back to true, so
            // while it is false the _pix values are zero or left over from an earlier layout.
            get { return this.initializedFieldLocation; }
            set
            {
                this.initializedFieldLocation = value;
                RaisePropertyChanged("InitializedFieldLocation");
            }
        }

        /// <summary>
        /// Fieldの矩形表示左上X位置（GUI表示の座標系）
        /// </summary>
        private double rectX_pix;

        /// <summary>
        /// RectX_pixを取得/設定
        /// </summary>
        public double RectX_pix
        {
            get { return this.rectX_pix; }
            set
            {
                this.rectX_pix = value;
                RaisePropertyChanged("RectX_pix");
            }
        }

        /// <summary>
        /// Fieldの矩形表示左上Y位置（GUI表示の座標系）
        /// </summary>
        private double rectY_pix;

        /// <summary>
        /// RectY_pixを取得/設定
        /// </summary>
        public double RectY_pix
        {
            get { return this.rectY_pix; }
            set
            {
                this.rectY_pix = value;
                RaisePropertyChanged("RectY_pix");
            }
        }

        /// <summary>
        /// Fieldの矩形表示右下X位置（GUI表示の座標系）
        /// </summary>
        private double rectXEnd_pix;

        /// <summary>
        /// RectXEnd_pixを取得/設定
        /// </summary>
        public double RectXEnd_pix
        {
            get { return this.rectXEnd_pix; }
            set
            {
                this.rectXEnd_pix = value;
                RaisePropertyChanged("RectXEnd_pix");
            }
        }

        /// <summary>
        /// Fieldの矩形表示右下Y位置（GUI表示の座標系）
        /// </summary>
        private double rectYEnd_pix;

        /// <summary>
        /// RectYEnd_pixを取得/設定
        /// </summary>
        public double RectYEnd_pix
        {
            get { return this.rectYEnd_pix; }
            set
            {
                this.rectYEnd_pix = value;
                RaisePropertyChanged("RectYEnd_pix");
            }
        }

        /// <summary>
        /// Fieldの矩形表示横幅（GUI表示の座標系）
        /// </summary>
        private double width_pix;

        /// <summary>
        /// Width_pixを取得/設定
        /// </summary>
        public double Width_pix
        {
            get { return this.width_pix; }
            set
            {
                this.width_pix = value;
                RaisePropertyChanged("Width_pix");
            }
        }

        /// <summary>
        /// Fieldの矩形表示縦幅（GUI表示の座標系）
        /// </summary>
        private double height_pix;

        /// <summary>
        /// Height_pixを取得/設定
        /// </summary>
        public double Height_pix
        {
            get { return this.height_pix; }
            set
            {
                this.height_pix = value;
                RaisePropertyChanged("Height_pix");
            }
        }

        /// <summary>
        /// 矩形エリアの表示色（塗りつぶし部分）
        /// </summary>
        public System.Windows.Media.Brush ViewColor
        {
            get
            {
                // The brush is looked up on each read rather than cached, so changes to the
                // parent's brushes show up here only when this property is re-announced, for
                // example by setting IsSelected.
                if (!this.IsSelected)
                {
                    return this.parent.UnselectedColor;
                }
                else
                {
                    return this.parent.SelectedColor;
                }
            }
        }

        /// <summary>
        /// 矩形エリアの表示色（線の部分）
        /// </summary>
        public System.Windows.Media.Brush ViewBorderColor
        {
            get
            {
                if (!this.IsSelected)
                {
                    return this.parent.UnselectedBorderColor;
                }
                else
                {
                    return this.parent.SelectedBorderColor;
                }
            }
        }

        /// <summary>
        /// Must run before UpdateGUILocation, because that method reads the RectX_um, RectY_um,
        /// Width_um and Height_um values set here. Setting IsSelected to false also raises the
        /// colour notifications, which is safe only because Parent was already assigned on the line
        /// above.
        /// </summary>
        public void Initialize(FieldMapViewModel parent, ImageInfo source, double pixelSizeOfMeasurement_um)
        {
            this.Parent = parent;
            this.Index = source.FieldIndex;
            this.IsSelected = false;
            this.InitializedFieldLocation = false;
            this.FieldCemterX_um = source.X;
            this.FieldCemterY_um = source.Y;
            // When EnabledROI is set, the ROI dimensions are used instead of the full image
            // dimensions and are read through .Value. Either way, the pixel count times the
            // measurement pixel size gives the field size, for example 512 pixels at 0.65 um gives
            // 332.8 um.
            if (source.Size.EnabledROI)
            {
                this.Width_um = source.Size.ROIWidth.Value * pixelSizeOfMeasurement_um;
                this.Height_um = source.Size.ROIHeight.Value * pixelSizeOfMeasurement_um;
            }
            else
            {
                this.Width_um = source.Size.PixelWidth * pixelSizeOfMeasurement_um;
                this.Height_um = source.Size.PixelHeight * pixelSizeOfMeasurement_um;
            }
            // WellWidth times 1000, halved, gives the well's mid-point in this coordinate system,
            // so a field centred at X 0 sits mid-well. Example: WellWidth 6, centre 100 and width
            // 200 give 3000 + 100 - 100 = 3000.
            this.RectX_um = parent.WellWidth * 1000 / 2 + this.FieldCemterX_um - this.Width_um / 2;
            // The centre Y is subtracted rather than added, which flips the axis so larger Y
            // values move up on a display whose Y grows downward. Example: WellHeight 6, centre
            // 100 and height 200 give 3000 - 100 - 100 = 2800.
            this.RectY_um = parent.WellHeight * 1000 / 2 - this.FieldCemterY_um - this.Height_um / 2;

            // Builds three lines with one decimal place each. The last line uses Append, so the
            // text has no trailing line break. The numbers are formatted with the current
            // culture's decimal separator.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("Index \t: " + this.Index);
            sb.AppendLine("Center\t: (" + this.FieldCemterX_um.ToString("0.0") + ", " + this.FieldCemterY_um.ToString("0.0") + ") [um]");
            sb.Append("Size  \t: (" + this.Width_um.ToString("0.0") + ", " + this.Height_um.ToString("0.0") + ") [um]");
            this.Info = sb.ToString();
        }

        /// <summary>
        /// フィールドの座標を更新
        /// </summary>
        /// <param name="pixelSizeOfGUI_um">GUI用のピクセルサイズ[um]</param>
        /// <param name="offsetX">GUI表示の表示原点ピクセルX</param>
        /// <param name="offsetY">GUI表示の表示原点ピクセルY</param>
        internal void UpdateGUILocation(double pixelSizeOfGUI_um, double offsetX, double offsetY)
        {
            // Set first, so the flag is already true by the time the coordinate notifications
            // below fire.
            this.InitializedFieldLocation = true;
            // Each micrometre value is multiplied by pixelSizeOfGUI_um and shifted by the display
            // origin. Example: RectX_um 3000, factor 0.05 and offsetX 10 give 160.
            this.RectX_pix = this.RectX_um * pixelSizeOfGUI_um + offsetX;
            this.RectY_pix = this.RectY_um * pixelSizeOfGUI_um + offsetY;
            double tmpWidth = this.Width_um * pixelSizeOfGUI_um;
            // 小さすぎて選択できなくなると困るので、最低サイズを確保
            this.Width_pix = tmpWidth > 3.0 ? tmpWidth : 3.0;
            double tmpHeight = this.Height_um * pixelSizeOfGUI_um;
            // 小さすぎて選択できなくなると困るので、最低サイズを確保
            this.Height_pix = tmpHeight > 3.0 ? tmpHeight : 3.0;
            // The end points are derived from the clamped width and height, so they always match
            // the drawn rectangle even when it was enlarged to 3.
            this.RectXEnd_pix = this.RectX_pix + this.Width_pix;
            this.RectYEnd_pix = this.RectY_pix + this.Height_pix;
        }
    }
}
