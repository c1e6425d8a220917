/*
 * Lets the user drag a rectangle over a displayed bitmap and saves that part of the bitmap as a
 * template image file. The constructor takes the bitmap and detection parameters from a
 * CreateTemplateMessage and builds a WPF image from them. A mouse-down on the canvas anchors a new
 * outline, and each mouse-move with the left button held resizes it and updates ClippingRect and
 * the oversize flags. CreateTemplateCommand, enabled only while an outline exists and fits, clips
 * the bitmap and writes the file. The close command only sends a message.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Welbetor.LS.ICM.Analysis.TipImageAnalyzer;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using Rectangle = System.Drawing.Rectangle;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public class CreateTemplateViewModel : ViewModelBase
    {
        #region プロパティ用の変数定義

        private BitmapSource displayedImage;
        private int displayedWidth;
        private int displayedHeight;

        /// <summary>
        /// Set by VerifyTemplateImageSize on each drag; while this flag or isOverHeight is true,
        /// the create command is disabled.
        /// </summary>
        private bool isOverWidth;

        private bool isOverHeight;

        private Bitmap templateSourceImage;
        private TemplateImage selectedTemplate;
        /// <summary>
        /// Canvas position of the last mouse-down; GetRectangle measures the drag from this point.
        /// </summary>
        private System.Windows.Point clickPoint;
        /// <summary>
        /// Null until the first mouse-down; whether it is set is part of the create command's
        /// can-execute test.
        /// </summary>
        private System.Windows.Shapes.Rectangle drawingRectangle;
        /// <summary>
        /// Canvas coordinates of the selection, later used unchanged as pixel coordinates into the
        /// source bitmap.
        /// </summary>
        private Rectangle clippingRect;

        /// <summary>
        /// 零張力取得用の検出パラメータ
        /// </summary>
        private DetectionParameters parameter;

        #endregion プロパティ用の変数定義

        #region プロパティ

        public BitmapSource DisplayedImage
        {
            get => displayedImage;
            set
            {
                displayedImage = value;
                RaisePropertyChanged(nameof(DisplayedImage));
            }
        }
        public int DisplayedWidth
        {
            get => displayedWidth;
            set
            {
                displayedWidth = value;
                RaisePropertyChanged(nameof(DisplayedWidth));
            }
        }
        public int DisplayedHeight
        {
            get => displayedHeight;
            set
            {
                displayedHeight = value;
                RaisePropertyChanged(nameof(DisplayedHeight));
            }
        }

        public bool IsOverWidth
        {
            get => isOverWidth;
            set
            {
                isOverWidth = value;
                RaisePropertyChanged(nameof(IsOverWidth));
            }
        }

        public bool IsOverHeight
        {
            get => isOverHeight;
            set
            {
                isOverHeight = value;
                RaisePropertyChanged(nameof(IsOverHeight));
            }
        }

        public TemplateImage SelectedTemplate
        {
            get => selectedTemplate;
            set
            {
                selectedTemplate = value;
                RaisePropertyChanged(nameof(SelectedTemplate));
            }
        }
        public Rectangle ClippingRect
        {
            get => clippingRect;
            set
            {
                clippingRect = value;
                RaisePropertyChanged(nameof(ClippingRect));
            }
        }

        #endregion プロパティ

        #region コマンドハンドラ

        /// <summary>
        /// マウス左ボタン押下時の処理
        /// </summary>
        private RelayCommand<MouseEventArgs> mouseDownOnCanvasEvent;

        /// <summary>
        /// マウス移動時の処理
        /// </summary>
        private RelayCommand<MouseEventArgs> mouseMoveOnCanvasEvent;

        /// <summary>
        /// テンプレートイメージ作成
        /// </summary>
        private RelayCommand createTemplateCommand;

        /// <summary>
        /// 画面を閉じる
        /// </summary>
        private RelayCommand closeViewCommand;

        #endregion コマンドハンドラ

        #region イベントハンドラ定義

        public RelayCommand<MouseEventArgs> MouseDownOnCanvasEvent =>
            mouseDownOnCanvasEvent ?? (mouseDownOnCanvasEvent = new RelayCommand<MouseEventArgs>
                (args =>
                    {
                        // Events whose Source is not a Canvas are ignored.
                        if (!(args.Source is Canvas canvas))
                        {
                            return;
                        }

                        clickPoint = args.GetPosition(canvas);

                        drawingRectangle = new System.Windows.Shapes.Rectangle
                        {
                            Stroke = System.Windows.Media.Brushes.Blue,
                            StrokeThickness = 1
                        };


                        Canvas.SetLeft(drawingRectangle, clickPoint.X);
                        Canvas.SetTop(drawingRectangle, clickPoint.Y);
                        // Clearing the canvas removes the previous outline, so only one selection
                        // is shown at a time.
                        canvas.Children.Clear();
                        canvas.Children.Add(drawingRectangle);
                    }
                    ,
                    args => true));

        public RelayCommand<MouseEventArgs> MouseMoveOnCanvasEvent =>
            mouseMoveOnCanvasEvent ?? (mouseMoveOnCanvasEvent = new RelayCommand<MouseEventArgs>
                (args =>
                    {
                        // Moves without the left button held, or before any mouse-down, are
                        // ignored.
                        if (args.LeftButton == MouseButtonState.Pressed && drawingRectangle != null)
                        {
                            if (!(args.Source is Canvas canvas))
                            {
                                return;
                            }

                            var currentPoint = args.GetPosition(canvas);

                            //矩形を作成する枠を取得
                            ClippingRect = GetRectangle(currentPoint);

                            // The size checks run on every move, so the create command's enabled
                            // state follows the current outline.
                            VerifyTemplateImageSize();

                            //マウス座標に応じて矩形の制御開始座標と枠の座標を指定
                            drawingRectangle.Width = ClippingRect.Width;
                            drawingRectangle.Height = ClippingRect.Height;
                            Canvas.SetLeft(drawingRectangle, ClippingRect.X);
                            Canvas.SetTop(drawingRectangle, ClippingRect.Y);
                        }
                    }
                    ,
                    args => true));

        private void ConfirmCreateTemplateImage()
        {
            var userDefaultFolder = FolderUtil.GetUserBufferTemplateFolder();
            // The file goes into the user's template buffer folder, named after the selected
            // template.
            var saveFilePath = Path.Combine(userDefaultFolder, EnumExtendMethod.GetFileName(selectedTemplate));


            // ClippingRect is cut to the bitmap; an empty result creates no template.
            var rect = Rectangle.Intersect(ClippingRect, new Rectangle(0, 0, templateSourceImage.Width, templateSourceImage.Height));
            // For example, a selection at (-10, 5) sized 50 x 20 on a 640 x 480 bitmap is cut to
            // (0, 5) sized 40 x 20.
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            // The clipped copy keeps the source's pixel format and is disposed after saving.
            using (var output = templateSourceImage.Clone(rect, templateSourceImage.PixelFormat))
            {
                if (File.Exists(saveFilePath))
                {
                    // An existing file is overwritten only after OK; Cancel returns without
                    // writing anything.
                    if (MessageBox.Show("The following template-image as below already exists." + Environment.NewLine + "・" +
                            EnumExtendMethod.GetFileName(selectedTemplate), "Confirm - Overwrite",
                            MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                    {
                        return;
                    }
                }
                output.Save(saveFilePath);
            }
        }

        private void VerifyTemplateImageSize()
        {
            // QRA and Reflect templates are checked against the size of BufferAPosition, and every
            // other template against BufferBPosition. For example, a selection 120 wide against a
            // buffer 100 wide sets IsOverWidth.
            if (selectedTemplate == TemplateImage.QRA || selectedTemplate == TemplateImage.Reflect)
            {
                IsOverWidth = ClippingRect.Width > parameter.BufferAPosition.Width;
                IsOverHeight = ClippingRect.Height > parameter.BufferAPosition.Height;
            }
            else
            {
                IsOverWidth = ClippingRect.Width > parameter.BufferBPosition.Width;
                IsOverHeight = ClippingRect.Height > parameter.BufferBPosition.Height;
            }
        }

        #endregion イベントハンドラ定義

        #region コマンド定義

        public RelayCommand CreateTemplateCommand => createTemplateCommand ?? (createTemplateCommand = new RelayCommand
        (ConfirmCreateTemplateImage
            ,
            () => drawingRectangle != null && !IsOverWidth && !IsOverHeight));

        /// <summary>
        /// Sends a CreateTemplateMessage with null contents under the Close token; the view model
        /// closes no window itself.
        /// </summary>
        public RelayCommand CloseViewCommand => closeViewCommand ?? (closeViewCommand = new RelayCommand(() => MessengerInstance.Send(new CreateTemplateMessage(null,null), CreateTemplateToken.Close), () => true));
        #endregion コマンド定義

        #region デフォルトコンストラクタ

        public CreateTemplateViewModel(CreateTemplateMessage msg)
        {
            templateSourceImage = msg.SourceImage;
            GC.SuppressFinalize(msg);
            // These parameters supply the buffer sizes that VerifyTemplateImageSize checks
            // against.
            parameter = msg.Parameter;

            // The handle returned by GetHbitmap is a GDI object that is released once the source is built.
            var hBitmap = msg.SourceImage.GetHbitmap();
            try
            {
                // Int32Rect.Empty converts the whole bitmap rather than a part of it.
                DisplayedImage = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }

            // The window size is the image plus fixed margins: a 640 x 480 image gives 720 x 640.
            DisplayedWidth = DisplayedImage.PixelWidth + 80;
            DisplayedHeight = DisplayedImage.PixelHeight + 160;
        }

        /// <summary>
        /// The source bitmap is disposed only when this object is finalised; the message's finaliser
        /// is suppressed so it does not dispose the same bitmap.
        /// </summary>
        ~CreateTemplateViewModel()
        {
            templateSourceImage?.Dispose();
        }

        #endregion デフォルトコンストラクタ

        #region メソッド

        /// <summary>
        /// Builds a rectangle from the anchor and the current point for any drag direction,
        /// truncating to whole units. For example, anchor (50, 80) and point (20, 100) give (20,
        /// 80) sized 30 x 20.
        /// </summary>
        private Rectangle GetRectangle(System.Windows.Point currentPoint)
        {
            //四角を書く左上の座標(XとY)を計算
            //(xとyの座標はどこから四角を書いても左上座標)
            var x = (int)Math.Min(currentPoint.X, clickPoint.X);
            var y = (int)Math.Min(currentPoint.Y, clickPoint.Y);

            //マウスの座標によって四角の長さを計算
            var w = (int)Math.Max(currentPoint.X, clickPoint.X) - x;

            var h = (int)Math.Max(currentPoint.Y, clickPoint.Y) - y;

            return new Rectangle(x, y, w, h);
        }

        /// <summary>
        /// GDI call that frees the bitmap handle created by GetHbitmap in the constructor.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        #endregion メソッド
    }

    /// <summary>
    /// Carries the bitmap and detection parameters used to open the template view. The same type
    /// with null contents is sent to close it.
    /// </summary>
    public class CreateTemplateMessage : MessageBase
    {
        public Bitmap SourceImage { set; get; }

        /// <summary>
        /// 零張力取得用の検出パラメータ
        /// </summary>
        public DetectionParameters Parameter { set; get; }

        public CreateTemplateMessage(Bitmap sourceImage, DetectionParameters param)
        {
            SourceImage = sourceImage;
            Parameter = param;
        }

        /// <summary>
        /// Disposes the bitmap when the message is finalised, unless a CreateTemplateViewModel has
        /// suppressed this finaliser after taking the bitmap.
        /// </summary>
        ~CreateTemplateMessage()
        {
            SourceImage?.Dispose();
        }
    }
}
