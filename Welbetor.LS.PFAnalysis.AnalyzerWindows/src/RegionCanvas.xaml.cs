/*
 * Provides a WPF overlay on which the user draws polygon regions by clicking vertices, drags whole
 * regions and drags single vertices of the region view models bound through RegionShapeViewModels.
 * On button-down the handlers choose a mode by hit-testing the item containers. A hit on an
 * Ellipse starts vertex editing and a hit on a Polygon or Rectangle starts moving; otherwise a new
 * shape is drawn if IsRegionWrite is true after the Event_CanRegionWrite subscribers have run.
 * Each mode then dispatches through dictionaries keyed by RegionAnalysisType, and the isDrawing,
 * isMoviving and isEditing flags plus a snapshot of the dragged points carry state from
 * button-down through the moves to button-up or mouse-leave. A finished polygon has its points
 * copied into a PolygonInfo source as decimal coordinates and is handed out through
 * Event_AddRegion, while moves and vertex edits rewrite the points and raise Event_MoveRegion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// RegionCanvas.xaml の相互作用ロジック
    /// </summary>
    public partial class RegionCanvas : UserControl, INotifyPropertyChanged
    {
        #region イベントハンドラ

        /// <summary>
        /// PropertyChanged
        /// </summary>
        [field: NonSerializedAttribute()]
        public event PropertyChangedEventHandler PropertyChanged = (sender, arg) => { };


        #endregion

        #region プライベートフィールド

        /// <summary>
        /// 描画中フラグ
        /// </summary>
        private bool isDrawing;

        /// <summary>
        /// 移動中フラグ
        /// </summary>
        private bool isMoviving;

        /// <summary>
        /// 編集中フラグ
        /// </summary>
        private bool isEditing;

        /// <summary>
        /// 点ｚIndex
        /// </summary>
        private int pointZIndex = 15;

        /// <summary>
        /// 始点ｚIndex
        /// </summary>
        private int firstPointZIndex = 20;

        /// <summary>
        /// ひとつ前の座標
        /// </summary>
        private Point beforePoint;

        /// <summary>
        /// DragDropするElement
        /// </summary>
        private FrameworkElement dragElement;


        /// <summary>
        /// Drag Dropするヒエラルキー
        /// </summary>
        private RegionShapeViewModelBase dragRegionShapeViewModel;

        /// <summary>
        /// Drag時のオフセット
        /// </summary>
        private Point dragOffset;

        /// <summary>
        /// ConvasのDrag時のポイント
        /// </summary>
        private PointCollection dragOffsetCollection;

        /// <summary>
        /// Polygonの点
        /// </summary>
        private List<Ellipse> ellipseList = new List<Ellipse>();

        /// <summary>
        /// 矩形線(X）
        /// </summary>
        private Rectangle drawLinearXRectangle;

        /// <summary>
        /// 矩形
        /// </summary>
        private Rectangle drawRectangle;

        /// <summary>
        /// ポリゴン また 始点
        /// </summary>
        private Ellipse firstEllipse;


        /// <summary>
        /// 描画対象
        /// </summary>
        private RegionShapeViewModelBase regionShapeViewModelBase;

        /// <summary>
        /// 描画時のマウス押下処理
        /// </summary>
        private Dictionary<RegionAnalysisType, Action<Point>> MouseDownDrawingDic;

        /// <summary>
        /// 描画時のマウス移動処理
        /// </summary>
        private Dictionary<RegionAnalysisType, Action<Point>> MouseMoveDrawingDic;

        /// <summary>
        /// 描画時のマウス離し処理
        /// </summary>
        private Dictionary<RegionAnalysisType, Action<Point>> MouseUpDrawingDic;

        /// <summary>
        /// 移動時のマウス移動処理
        /// </summary>
        private Dictionary<RegionAnalysisType, Action<Point>> MouseMoveMovingDic;

        /// <summary>
        /// 編集時のマウス移動処理
        /// </summary>
        private Dictionary<RegionAnalysisType, Action<Point>> MouseMoveEditingDic;

        /// <summary>
        /// 領域の描画処理
        /// </summary>
        private Dictionary<RegionAnalysisType, Action<RegionShapeViewModelBase, double, double>> DrawRegionShapeDic;

        #endregion

        #region 編集時のイベント

        /// <summary>
        /// ユーザーが領域を追加したタイミングでイベント
        /// </summary>
        public event Action<RegionShapeViewModelBase> Event_AddRegion = (vmBase) => { };

        /// <summary>
        /// ユーザーが領域を移動したタイミングでイベント
        /// </summary>
        public event Action<RegionShapeViewModelBase> Event_MoveRegion = (vmBase) => { };

        /// <summary>
        /// 領域記録できるか判定するタイミングでイベント
        /// </summary>
        public event Action Event_CanRegionWrite = () => { };

        #endregion

        #region コンストラクタ

        /// <summary>
        /// Maps each RegionAnalysisType to its handler for every mouse phase and for redraw. The
        /// mouse handlers index these dictionaries without a ContainsKey check, so an analysis type
        /// with no entry here throws KeyNotFoundException there, while Canvas_SizeChanged skips
        /// types it lacks.
        /// </summary>
        public RegionCanvas()
        {
            InitializeComponent();
            // Every handler here receives the cursor position relative to this control.
            this.MouseDownDrawingDic = new Dictionary<RegionAnalysisType, Action<Point>>()
            {
                { PFAnalysis.Model.RegionAnalysisType.Rectangle, this.Canvas_MouseLeftButtonDown_Rectangle },
                { PFAnalysis.Model.RegionAnalysisType.Polygon, this.Canvas_MouseLeftButtonDown_Polygon }
            };

            this.MouseMoveDrawingDic = new Dictionary<RegionAnalysisType, Action<Point>>()
            {
                { PFAnalysis.Model.RegionAnalysisType.Rectangle, this.Canvas_MouseMove_Rectangle },
                { PFAnalysis.Model.RegionAnalysisType.Polygon, this.Canvas_MouseMove_Polygon }
            };

            // The Polygon entry does nothing on release, so a polygon stays in drawing mode across
            // clicks and ends only when its first marker is clicked or the mouse leaves the
            // control.
            this.MouseUpDrawingDic = new Dictionary<RegionAnalysisType, Action<Point>>()
            {
                { PFAnalysis.Model.RegionAnalysisType.Rectangle, this.Canvas_MouseUp_Rectangle },
                { PFAnalysis.Model.RegionAnalysisType.Polygon,(para)=> {} }
            };

            this.MouseMoveMovingDic = new Dictionary<RegionAnalysisType, Action<Point>>()
            {
                { PFAnalysis.Model.RegionAnalysisType.Rectangle, this.Moving_Rectangle },
                { PFAnalysis.Model.RegionAnalysisType.Polygon, this.Moving_Polygon }
            };

            this.MouseMoveEditingDic = new Dictionary<RegionAnalysisType, Action<Point>>()
            {
                { PFAnalysis.Model.RegionAnalysisType.Rectangle, this.Editing_Rectangle },
                { PFAnalysis.Model.RegionAnalysisType.Polygon, this.Editing_Polygon }
            };

            // Used on resize to rebuild each bound region's points and size from its stored source
            // data.
            this.DrawRegionShapeDic = new Dictionary<RegionAnalysisType, Action<RegionShapeViewModelBase, double, double>>()
            {
                { PFAnalysis.Model.RegionAnalysisType.Rectangle, this.DrawRectangle },
                { PFAnalysis.Model.RegionAnalysisType.Polygon, this.DrawPolygon }
            };
        }

        #endregion

        #region 依存プロパティ

        /// <summary>
        /// ユーザーが設定した描画対象リスト
        /// </summary>
        public static readonly DependencyProperty RegionShapeViewModelsProperty =
            DependencyProperty.Register(
                "RegionShapeViewModels",
                typeof(ObservableCollection<RegionShapeViewModelBase>),
                typeof(RegionCanvas),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    new PropertyChangedCallback(OnOnItemsSourceChartChangedChartChanged)
                )
            );



        /// <summary>
        /// 描画対象リスト
        /// </summary>
        public ObservableCollection<RegionShapeViewModelBase> RegionShapeViewModels
        {
            get
            {
                return (ObservableCollection<RegionShapeViewModelBase>)GetValue(RegionShapeViewModelsProperty);
            }
            set
            {
                this.SetValue(RegionShapeViewModelsProperty, value);
            }
        }

        /// <summary>
        /// Static callback required by the dependency property system; it forwards to the instance
        /// so PropertyChanged is raised for the bound list.
        /// </summary>
        private static void OnOnItemsSourceChartChangedChartChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as RegionCanvas).OnItemsSourceChartChanged(args);
        }

        private void OnItemsSourceChartChanged(DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == args.OldValue) return;

            // Only a swap of the whole collection is reported here; items added to or removed from
            // the same collection don't change the property value and don't pass through this
            // method.
            this.PropertyChanged(this, new PropertyChangedEventArgs("RegionShapeViewModels"));
        }

        /// <summary>
        /// 現在の解析対象のデータID
        /// </summary>
        public static readonly DependencyProperty RegionAnalysisTypeProperty = DependencyProperty.Register(
             "RegionAnalysisType",
             typeof(RegionAnalysisType?),
             typeof(RegionCanvas),
             new FrameworkPropertyMetadata(
                 null,
                 FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                 new PropertyChangedCallback(OnRegionShapeChanged)
             )
         );

        /// <summary>
        /// 現在の解析対象のデータID
        /// </summary>
        public RegionAnalysisType? RegionAnalysisType
        {
            get
            {
                return (RegionAnalysisType?)GetValue(RegionAnalysisTypeProperty);
            }
            set
            {
                this.SetValue(RegionAnalysisTypeProperty, value);
            }
        }

        /// <summary>
        /// データIDが変更された際に描画を行う
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        private static void OnRegionShapeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as RegionCanvas).OnRegionShapeChanged(args);
        }

        /// <summary>
        /// データIDが変更された際に描画を行う
        /// </summary>
        /// <param name="args"></param>
        private void OnRegionShapeChanged(DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == args.OldValue) return;

            // A null background leaves empty areas out of hit testing, while Transparent lets them
            // receive mouse input, so clicks on empty space reach the handlers only while an
            // analysis type is set.
            this.Background = args.NewValue == null ? null : Brushes.Transparent;
            // The same brush is copied to the inner layers so each follows the same hit-test rule
            // as the control itself.
            this.regionCanvas.Background = this.Background;
            this.regionItem.Background = this.Background;
            this.DrawCanvas.Background = this.Background;
            this.PropertyChanged(this, new PropertyChangedEventArgs("RegionAnalysisType"));
        }


        /// <summary>
        /// 領域設定時にmouseDownごとにRegionを追加
        /// </summary>
        public static readonly DependencyProperty CanSettingMultiRegionProperty = DependencyProperty.Register(
                    "CanSettingMultiRegion",
                    typeof(bool),
                    typeof(RegionCanvas),
                    new FrameworkPropertyMetadata(
                        false,
                        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                        new PropertyChangedCallback(OnCanSettingMultiRegionChanged)
                    )
                );

        /// <summary>
        /// CanSettingMultiRegionが変更された際に通知を行う
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        private static void OnCanSettingMultiRegionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as RegionCanvas).OnCanSettingMultiRegionChanged(args);
        }

        /// <summary>
        /// 領域設定時にmouseDownごとにRegionを追加
        /// </summary>
        public bool CanSettingMultiRegion
        {
            get
            {
                return (bool)GetValue(CanSettingMultiRegionProperty);
            }
            set
            {
                this.SetValue(CanSettingMultiRegionProperty, value);
            }
        }

        /// <summary>
        /// CanSettingMultiRegionが変更された際に通知を行う
        /// </summary>
        /// <param name="args"></param>
        private void OnCanSettingMultiRegionChanged(DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == args.OldValue) return;

            this.PropertyChanged(this, new PropertyChangedEventArgs("CanSettingMultiRegion"));
        }

        /// <summary>
        /// PropertyChangedイベントのイベントハンドラ
        /// </summary>
        /// <param name="name"></param>
        public void OnPropertyChanged(string name)
        {
            // From a background thread with a running application, the notification is queued on
            // the application dispatcher with BeginInvoke, which returns without waiting for
            // subscribers to run.
            if (Application.Current != null && System.Threading.Thread.CurrentThread.IsBackground)
            {
                Action action = () =>
                {
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
                };

                Application.Current.Dispatcher.BeginInvoke(action, null);
            }
            else
            {
                // Other threads raise the event synchronously; the field starts with an empty
                // handler, so it is raised without a null check.
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region メンバ

        //領域記録できるか判定するプロパティ
        public bool IsRegionWrite { get; set; }

        //選択した色
        private System.Windows.Media.Color selectColor;
        /// <summary>
        /// Colour used for vertex markers and lines while drawing and for the Stroke of a finished
        /// polygon; a new brush is built from it each time an element is made, so changing it
        /// doesn't recolour elements that already exist.
        /// </summary>
        public System.Windows.Media.Color SelectColor { get => selectColor; set => selectColor = value; }

        #endregion

        #region 描画時のイベント


        #region 共通


        /// <summary>
        /// 左ボタンを押したときのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Nothing happens without a chosen analysis type, which matches the null background
            // that keeps empty areas from receiving clicks.
            if (this.RegionAnalysisType == null) return;

            //Ellipseイベントは後
            for (int i = 0; i < RegionShapeViewModels.Count; i++)
            {
                // InputHitTest returns the topmost element under the cursor within one region's
                // container, and this first pass looks only for vertex handles across all regions
                // before any region body is considered.
                var shape = ((ContentPresenter)regionItem.ItemContainerGenerator.ContainerFromIndex(i)).InputHitTest(e.GetPosition(this));

                // The GetType comparison matches Ellipse exactly, not subclasses; the first
                // container with such a hit wins and the loop stops.
                if (shape != null && shape.GetType() == typeof(Ellipse))
                {
                    this.isEditing = true;

                    //シャイプの特定
                    this.dragElement = (FrameworkElement)shape;
                    // The region view model is taken from the DataContext of the nearest enclosing
                    // Canvas, found by walking up the tree with FindAncestorOrSelf, rather than
                    // from the handle itself.
                    var parent = FindAncestorOrSelf<Canvas>(dragElement).DataContext as RegionShapeViewModelBase;
                    this.dragRegionShapeViewModel = parent;
                    // The dragged element is dimmed to 0.3; Canvas_MouseLeftButtonUp and
                    // Canvas_MouseLeave set it back to 1.0.
                    this.dragElement.Opacity = 0.3;
                    // dragOffset is the press position. Moves compute the total displacement from
                    // it rather than the step since the last event, so each move starts again from
                    // the snapshot taken next.
                    this.dragOffset = e.GetPosition(this);

                    //DragDropが終わった後の座標を取得する用
                    this.GetDragCollection(parent);

                    ((Canvas)sender).CaptureMouse();
                    break;
                }
            }

            //EllipseでなければShape判定
            if (this.isEditing == false)
            {
                // Only reached when no vertex handle was hit, so a handle lying over a region body
                // is edited instead of the whole region being moved.
                for (int i = 0; i < RegionShapeViewModels.Count; i++)
                {
                    var shape = ((ContentPresenter)regionItem.ItemContainerGenerator.ContainerFromIndex(i)).InputHitTest(e.GetPosition(this));
                    // For a region body the view model is the hit shape's own DataContext.
                    if (shape != null && (shape.GetType() == typeof(Polygon) || shape.GetType() == typeof(Rectangle)))
                    {
                        this.isMoviving = true;

                        //シャイプの特定
                        this.dragElement = (FrameworkElement)shape;
                        var parent = this.dragElement.DataContext as RegionShapeViewModelBase;
                        this.dragRegionShapeViewModel = parent;
                        this.dragElement.Opacity = 0.3;
                        this.dragOffset = e.GetPosition(this);

                        //DragDropが終わった後の座標を取得する用
                        this.GetDragCollection(parent);

                        ((Canvas)sender).CaptureMouse();
                        break;
                    }
                }
            }

            // Raised before the write check so a subscriber can set IsRegionWrite for this click;
            // without such a subscriber the property keeps whatever value it last had.
            Event_CanRegionWrite();

            // A refusal blocks only drawing; editing or moving started above still goes on.
            if (!IsRegionWrite) return;

            // Drawing starts only from a click that hit neither a region nor a vertex handle.
            if (!this.isEditing && !this.isMoviving)
            {
                var p = e.GetPosition(this);
                this.beforePoint = p;

                // Dispatches on the selected type; for Polygon this either starts a new shape or
                // appends a vertex to the one in progress.
                this.MouseDownDrawingDic[this.RegionAnalysisType.Value].Invoke(p);
            }
        }

        /// <summary>
        /// マウス移動イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.RegionAnalysisType == null) return;

            var p = e.GetPosition(this);

            // Moving and editing dispatch on the type of the dragged region, not on the type
            // currently chosen for drawing.
            var analysisType = this.GetAnalysisType();

            // Drawing takes priority and uses the selected type, because the shape being drawn is
            // not among the bound regions.
            if (this.isDrawing)
            {
                this.MouseMoveDrawingDic[this.RegionAnalysisType.Value].Invoke(p);
                return;
            }

            //マウス移動イベントで判定しているので、押して抜いた時に飛ばないよう判定追加
            //この判定がないと、引っ張って離した後にマウスを動かすとElementが動く
            if (this.isMoviving && e.MouseDevice.LeftButton == MouseButtonState.Pressed)
            {
                this.MouseMoveMovingDic[analysisType.Value].Invoke(p);
                return;
            }
            // Editing doesn't check the button state; it stops only when button-up or mouse-leave
            // clears isEditing.
            if (this.isEditing)
            {
                this.MouseMoveEditingDic[analysisType.Value].Invoke(p);
            }
        }

        /// <summary>
        /// 左ボタンから離したときのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.RegionAnalysisType == null) return;

            ((Canvas)sender).ReleaseMouseCapture();
            Point p = e.GetPosition(this);

            if (this.isDrawing)
            {
                this.MouseUpDrawingDic[this.RegionAnalysisType.Value].Invoke(p);
            }

            // Any release ends moving and editing, but isDrawing is left alone, so polygon drawing
            // carries on to the next click.
            this.isMoviving = false;
            this.isEditing = false;
            // dragElement keeps its last reference after release; only its opacity and mouse
            // capture are restored.
            if (this.dragElement != null)
            {
                this.dragElement.Opacity = 1.0;
                this.dragElement.ReleaseMouseCapture();
            }
            if (this.dragRegionShapeViewModel != null)
            {
                this.dragRegionShapeViewModel = null;
            }
        }

        /// <summary>
        /// MouseLeaveでの初期化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Canvas_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the control abandons everything in progress. An unfinished polygon is
            // discarded without Event_AddRegion, its markers and lines are removed, and a drag
            // ends where it stands.
            this.isDrawing = false;
            this.isMoviving = false;
            this.isEditing = false;
            if (this.dragElement != null)
            {
                this.dragElement.Opacity = 1.0;
                this.dragElement.ReleaseMouseCapture();
            }
            this.regionShapeViewModelBase = null;
            if (this.drawLinearXRectangle != null)
            {
                this.drawLinearXRectangle = null;
            }
            if (this.drawRectangle != null)
            {
                this.drawRectangle = null;
            }
            if (this.firstEllipse != null)
            {
                // The close handler is detached so the discarded first marker can no longer finish
                // a polygon.
                this.firstEllipse.MouseLeftButtonDown -= this.firstEllipse_MouseLeftButtonDown;
                this.firstEllipse = null;
            }
            this.ellipseList.Clear();
            // Within this class only the drawing helpers add children to DrawCanvas, so clearing
            // it removes the temporary markers and lines and leaves the bound regions alone.
            this.DrawCanvas.Children.Clear();
        }
        #endregion

        #region Moving、Editing用

        /// <summary>
        /// ドラッグ＆ドロップの対象を取得して、後のマウス移動イベントに引き継ぐ
        /// </summary>
        /// <param name="vm"></param>
        private void GetDragCollection(RegionShapeViewModelBase vm)
        {
            // Copies each polygon vertex as it was at the press into dragOffsetCollection. Moves
            // and edits always rebuild from this snapshot plus the total displacement, so it must
            // stay unchanged for the whole drag. For any other view model type the previous
            // snapshot is left in place.
            if (vm is PolygonRegionShapeViewModel)
            {
                var pVm = vm as PolygonRegionShapeViewModel;
                this.dragOffsetCollection = new PointCollection();
                foreach (Point item in pVm.Points)
                {
                    this.dragOffsetCollection.Add(new Point() { X = item.X, Y = item.Y });
                }
            }
        }


        /// <summary>
        /// AnalysisTypeを渡す
        /// </summary>
        /// <returns></returns>
        private RegionAnalysisType? GetAnalysisType()
        {
            // Returns null when no drag is in progress.
            if (this.dragRegionShapeViewModel == null) return null;

            // A PolygonRegionShapeViewModel is treated as Polygon because of its class, whatever
            // RegionAnalysisType value it carries.
            if (this.dragRegionShapeViewModel is PolygonRegionShapeViewModel)
            {
                return PFAnalysis.Model.RegionAnalysisType.Polygon;
            }
            else
            {
                return this.dragRegionShapeViewModel.RegionAnalysisType;
            }
        }



        #endregion

        #region 矩形

        /// <summary>
        /// 左ボタンを押したときのイベント
        /// </summary>
        /// <param name="p"></param>
        private void Canvas_MouseLeftButtonDown_Rectangle(Point p)
        {
        }

        /// <summary>
        /// マウス移動イベント
        /// </summary>
        /// <param name="p"></param>
        private void Canvas_MouseMove_Rectangle(Point p)
        {
            if (this.isDrawing)
            {
                this.Canvas_Draw_Rectangle(p);
            }
        }


        /// <summary>
        /// 左ボタンから離したときのイベント
        /// </summary>
        /// <param name="p"></param>
        private void Canvas_MouseUp_Rectangle(Point p)
        {
        }


        /// <summary>
        /// Ｘ軸を固定した矩形描画処理
        /// </summary>
        /// <param name="p"></param>
        private void Canvas_Draw_Rectangle(Point p)
        {
        }


        #endregion

        #region ポリゴン

        /// <summary>
        /// マウス左ボタンを押したときのイベント
        /// </summary>
        private void Canvas_MouseLeftButtonDown_Polygon(Point p)
        {
            //始点クリックの処理追加で記述
            if (!this.isDrawing)
            {
                // On the first click a new polygon view model is created with one vertex and
                // drawing mode begins. It is not put into RegionShapeViewModels here;
                // Event_AddRegion hands it to subscribers once it is closed.
                this.beforePoint = p;
                this.regionShapeViewModelBase = new PolygonRegionShapeViewModel();
                PolygonRegionShapeViewModel vm = (PolygonRegionShapeViewModel)regionShapeViewModelBase;
                vm.Points = new PointCollection();
                vm.Points.Add(new Point() { X = p.X, Y = p.Y });

                this.isDrawing = true;
                this.MakeEllipse(p);
            }
            //押した後は２点目を打ったあと扱いに
            else
            {
                // Later clicks append a vertex and a marker. This keeps ellipseList in the same
                // order as Points, which Canvas_Draw_Polygon_Line relies on when it pairs
                // ellipseList[i] with Points[i].
                this.beforePoint = p;
                ((PolygonRegionShapeViewModel)regionShapeViewModelBase).Points.Add(new Point() { X = p.X, Y = p.Y });
                this.MakeEllipse(p);
            }

        }

        /// <summary>
        /// マウス移動イベント（線構成）
        /// </summary>
        /// <param name="p"></param>
        private void Canvas_MouseMove_Polygon(Point p)
        {
            if (this.isDrawing)
            {
                this.Canvas_Draw_Polygon_Line(p);
            }
        }

        /// <summary>
        /// 点と始点の生成
        /// </summary>
        /// <param name="p"></param>
        private void MakeEllipse(Point p)
        {
            // Builds the marker for the vertex just added, which is always the last point.
            PolygonRegionShapeViewModel vm = (PolygonRegionShapeViewModel)regionShapeViewModelBase;
            int index = vm.Points.Count - 1;
            Point coord = vm.Points[index];
            SolidColorBrush colorBrush = new SolidColorBrush(selectColor);

            int zIndex = 0;
            // The first vertex gets an orange marker whose click closes the polygon; every other
            // vertex uses the selected colour.
            if (index == 0)
            {
                Ellipse e = new Ellipse() { Width = 20, Height = 20, Fill = Brushes.Orange, Stroke = Brushes.Orange };
                this.firstEllipse = e;
                this.firstEllipse.MouseLeftButtonDown += new MouseButtonEventHandler(firstEllipse_MouseLeftButtonDown);
                this.SetEllipse(zIndex, e, coord);
            }
            else
            {
                Ellipse e = new Ellipse() { Width = 20, Height = 20, Fill = colorBrush, Stroke = colorBrush };
                this.SetEllipse(zIndex, e, coord);
            }
        }


        /// <summary>
        /// 点の設定
        /// </summary>
        /// <param name="zIndex"></param>
        /// <param name="e"></param>
        /// <param name="coord"></param>
        private void SetEllipse(int zIndex, Ellipse e, Point coord)
        {
            // The zIndex argument is replaced by pointZIndex (15), so every marker starts at 15.
            // Canvas_Draw_Polygon_Line later lifts the first one to firstPointZIndex (20) so it
            // lies above overlapping markers.
            zIndex = this.pointZIndex;
            // Markers are 20 wide and high, so subtracting 10 centres them on the vertex: a vertex
            // at (100, 50) puts the marker's top-left corner at (90, 40).
            Canvas.SetLeft(e, coord.X - 10);
            Canvas.SetTop(e, coord.Y - 10);
            Panel.SetZIndex(e, zIndex);
            this.DrawCanvas.Children.Add(e);
            this.ellipseList.Add(e);
            this.DrawCanvas.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// ポリゴン座標に合わせた線の描画を行う
        /// </summary>
        /// <param name="p"></param>
        private void Canvas_Draw_Polygon_Line(Point p)
        {
            // Rebuilds the drawing layer from scratch on every mouse move. Markers are re-added
            // from ellipseList, then one line joins each pair of consecutive vertices; no closing
            // line back to the first vertex is drawn.
            PolygonRegionShapeViewModel vm = (PolygonRegionShapeViewModel)regionShapeViewModelBase;
            var minX = vm.Points.Min(item => item.X);
            var minY = vm.Points.Min(item => item.Y);

            //ポリゴン座標を元に、再描画
            this.DrawCanvas.Children.Clear();
            for (int i = 0; i < vm.Points.Count; i++)
            {
                Point coord = vm.Points[i];
                Ellipse e = ellipseList[i];
                int zIndex = i == 0 ? this.firstPointZIndex : this.pointZIndex;
                Canvas.SetLeft(e, coord.X - 10);
                Canvas.SetTop(e, coord.Y - 10);
                Panel.SetZIndex(e, zIndex);
                this.DrawCanvas.Children.Add(e);
            }

            SolidColorBrush colorBrush = new SolidColorBrush(selectColor);

            for (int i = 0; i < vm.Points.Count - 1; i++)
            {
                Point startCoord = vm.Points[i];
                Point endCoord = vm.Points[i + 1];
                // Each Line sits at its start vertex and uses coordinates relative to it: a
                // segment from (10, 20) to (40, 60) gets Left 10, Top 20 and an end point at (30,
                // 40).
                Line line = new Line()
                {
                    StrokeThickness = 3, Fill = colorBrush, Opacity = 1, Stroke = colorBrush,
                    X1 = 0,
                    Y1 = 0,
                    X2 = endCoord.X - startCoord.X,
                    Y2 = endCoord.Y - startCoord.Y
                };
                Canvas.SetLeft(line, startCoord.X);
                Canvas.SetTop(line, startCoord.Y);
                this.DrawCanvas.Children.Add(line);
            }
            this.DrawCanvas.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// 始点クリック時の描画が終了する処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void firstEllipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the first marker ends drawing. Two vertices or fewer can't enclose an area,
            // so such a shape is dropped; three or more are finalised and passed to
            // Event_AddRegion.
            this.isDrawing = false;
            PolygonRegionShapeViewModel vm = (PolygonRegionShapeViewModel)regionShapeViewModelBase;
            if (vm.Points.Count <= 2)
            {
                this.regionShapeViewModelBase = null;
            }
            else
            {
                SetPolygonParameter(vm);
                Event_AddRegion(vm);
            }
            firstEllipse.MouseLeftButtonDown -= firstEllipse_MouseLeftButtonDown;
            firstEllipse = null;
            ellipseList.Clear();
            this.DrawCanvas.Children.Clear();

            // Marks the click handled so later handlers on its route that honour Handled skip it;
            // a mouse-down handler that still saw it, now with isDrawing false, would start a new
            // polygon.
            e.Handled = true;
        }
        #endregion Ploygonのアイテム作成

        /// <summary>
        /// Polygonのパラメータをセットする
        /// </summary>
        /// <param name="para"></param>
        public void SetPolygonParameter(PolygonRegionShapeViewModel para)
        {
            // Turns a finished drawing into stored region data. A PolygonInfo is appended to
            // Sources, the stroke is fixed from the selected colour and the points are copied in.
            // DrawPolygon then rebuilds Points from that copy and records the control's current
            // size as the region's Width and Height. SetPolygonParameterSource reads Sources[0],
            // which is the PolygonInfo added here only if Sources was empty before.
            RegionShapeViewModelBase vm = para;
            vm.Sources.Add(new PolygonInfo());
            vm.Stroke = new SolidColorBrush(selectColor);
            this.SetPolygonParameterSource(para);
            this.DrawPolygon(vm, this.ActualWidth, this.ActualHeight);
        }


        /// <summary>
        /// Overwrites the first source's PointList with the current Points converted to decimal; it
        /// runs after every move and edit, so the stored data follows the shape on screen.
        /// </summary>
        private void SetPolygonParameterSource(PolygonRegionShapeViewModel para)
        {
            var source = (PolygonInfo)para.Sources[0];

            source.PointList.Clear();

            foreach (Point item in para.Points)
            {
                var c = new Coord { X = (decimal)item.X, Y = (decimal)item.Y };
                source.PointList.Add(c);
            }
        }

        #endregion

        #region Moving時の処理

        private void Moving_Rectangle(Point p)
        {
        }

        private void Editing_Rectangle(Point p)
        {
        }

        /// <summary>
        /// Moves the whole polygon by the total displacement since the press, taken from
        /// Mouse.GetPosition rather than from p, and keeps it inside 0..Width and 0..Height of the
        /// dragged region. Because each event starts again from the snapshot, corrections from
        /// earlier events don't add up.
        /// </summary>
        private void Moving_Polygon(Point p)
        {
            //ドラッグ先座標を取得
            Point currentPoint = Mouse.GetPosition(this);
            //ドラッグ先をもとに賞味のドラッグ幅を計算
            double x = currentPoint.X - this.dragOffset.X;
            double y = currentPoint.Y - this.dragOffset.Y;

            //対象のドラッグアンドドロップ用Dataを変数にいれる。
            PolygonRegionShapeViewModel vm = this.dragElement.DataContext as PolygonRegionShapeViewModel;

            PointCollection newPointCollection = new PointCollection();
            double xMove = 0;
            double yMove = 0;

            //ドラッグ元の座標とDataからの座標に差異を算出
            foreach (Point item in this.dragOffsetCollection)
            {
                // xMove and yMove start at 0. A dragged point outside 0..Width or 0..Height sets
                // the shift that would bring it back to that edge, and a later offending point
                // overwrites an earlier one. For example, with Width 500 and X 520, xMove is -20.
                var headX = item.X + x;
                var headY = item.Y + y;

                if (headX < 0)
                {
                    xMove = 0 - headX;
                }
                else if (headX > this.dragRegionShapeViewModel.Width)
                {
                    xMove = this.dragRegionShapeViewModel.Width - headX;
                }

                if (headY < 0)
                {
                    yMove = 0 - headY;
                }
                else if (headY > this.dragRegionShapeViewModel.Height)
                {
                    yMove = this.dragRegionShapeViewModel.Height - headY;
                }
            }

            //vmを取る前の変数に、ドラッグ前のデータを入れる
            foreach (Point item in this.dragOffsetCollection)
            {
                // Every vertex gets the same displacement plus the correction, so the shape keeps
                // its form. For example, with snapshot points (10, 10) and (100, 50), a press at
                // (200, 200) and the cursor at (180, 230), x is -20 and y is 30. The first vertex
                // would land at X -10, so xMove is 10, and with a Height of at least 80 the points
                // become (0, 40) and (90, 80).
                newPointCollection.Add(new Point() { X = item.X + xMove + x, Y = item.Y + yMove + y });
            }

            //Vmに変数のデータを引き継ぎ。
            vm.Points = newPointCollection;
            // The stored PointList is brought in step with the new points before subscribers are
            // told of the move.
            this.SetPolygonParameterSource(vm);
            Event_MoveRegion(vm);
        }
        /// <summary>
        /// Moves the single vertex nearest the press point by the total displacement since the
        /// press. The other vertices are copied from the snapshot, and no bounds correction is
        /// applied.
        /// </summary>
        private void Editing_Polygon(Point p)
        {
            //ドラッグ先座標を取得
            Point currentPoint = Mouse.GetPosition(this);
            //ドラッグ先をもとに賞味のドラッグ幅を計算
            double x = currentPoint.X - this.dragOffset.X;
            double y = currentPoint.Y - this.dragOffset.Y;

            PolygonRegionShapeViewModel vm = (PolygonRegionShapeViewModel)this.dragRegionShapeViewModel;
            List<double> listDistance = new List<double>();

            foreach (Point item in this.dragOffsetCollection)
            {
                // Squared distances are enough to find the nearest vertex, so no square root is
                // taken.
                listDistance.Add(Math.Pow(item.X - this.dragOffset.X, 2) + Math.Pow(item.Y - this.dragOffset.Y, 2));
            }

            // IndexOf returns the first of equal minima, and since dragOffset stays fixed the same
            // vertex is chosen on every event of a drag. With snapshot (0, 0), (100, 0), (100,
            // 100) and a press at (98, 3), the squared distances are 9613, 13 and 9413, so index 1
            // is chosen. Dragging to (110, 13) gives x 12 and y 10 and moves that vertex to (112,
            // 10).
            int minIndex = listDistance.IndexOf(listDistance.Min());
            double minX = this.dragOffsetCollection[minIndex].X;
            double minY = this.dragOffsetCollection[minIndex].Y;

            PointCollection newPointCollection = new PointCollection();

            // The loop runs over vm.Points.Count but reads the snapshot, so both must hold the
            // same number of vertices.
            for (int i = 0; i < vm.Points.Count; i++)
            {
                if (minIndex == i)
                {
                    newPointCollection.Add(new Point() { X = this.dragOffsetCollection[i].X + x, Y = this.dragOffsetCollection[i].Y + y });
                }
                else
                {
                    newPointCollection.Add(this.dragOffsetCollection[i]);
                }
            }

            //Vmに変数のデータを引き継ぎ。
            vm.Points = newPointCollection;
            this.SetPolygonParameterSource(vm);
            Event_MoveRegion(vm);
        }
        #endregion

        #region 描画処理

        /// <summary>
        /// キャンバス全体の描画処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Returns when no list is bound; regions whose type has no entry in DrawRegionShapeDic
            // are skipped rather than throwing.
            if (this.RegionShapeViewModels == null) return;

            foreach (RegionShapeViewModelBase vm in this.RegionShapeViewModels)
            {
                var analysisType = vm.RegionAnalysisType;
                var frameworkElement = sender as FrameworkElement;
                // The sender's actual size is passed on; DrawPolygon stores it as the region's
                // Width and Height, which later limit how far a polygon can be moved.
                if (this.DrawRegionShapeDic.ContainsKey(analysisType)) this.DrawRegionShapeDic[analysisType](vm, frameworkElement.ActualWidth, frameworkElement.ActualHeight);
            }
        }

        /// <summary>
        /// 矩形の描画
        /// </summary>
        /// <param name="vm"></param>
        private void DrawRectangle(RegionShapeViewModelBase vm, double width, double height)
        {
        }

        /// <summary>
        /// 多角形の描画
        /// </summary>
        /// <param name="vm"></param>
        private void DrawPolygon(RegionShapeViewModelBase vm, double width, double height)
        {
            // Coordinates are not scaled to the new size. Points is replaced by a new collection
            // built one to one from the stored PointList, converted from decimal back to double,
            // and only Width and Height change.
            var source = (PolygonInfo)vm.Sources[0];
            vm.Width = width;
            vm.Height = height;

            ((PolygonRegionShapeViewModel)vm).Points = new PointCollection();

            foreach (var item in source.PointList)
            {
                ((PolygonRegionShapeViewModel)vm).Points.Add(new Point { X = (double)item.X, Y = (double)item.Y });
            }
        }



        /// <summary>
        /// 指定したヒエラルキーから特定のオブジェクトを探索する
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T FindAncestorOrSelf<T>(DependencyObject obj) where T : DependencyObject
        {
            // Tests obj itself first, then each parent in turn, and returns the first that is a T,
            // or null once the top of the tree is passed.
            while (obj != null)
            {
                T objTest = obj as T;
                if (objTest != null)
                    return objTest;

                obj = GetParent(obj);
            }

            return null;
        }


        /// <summary>
        /// 指定したヒエラルキーの一つ上を探索する
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static DependencyObject GetParent(DependencyObject obj)
        {
            if (obj == null)
                return null;

            // Content elements are not visuals, so their parent comes from
            // ContentOperations.GetParent, falling back to the logical Parent of a
            // FrameworkContentElement; every other object is walked through the visual tree.
            ContentElement ce = obj as ContentElement;
            if (ce != null)
            {
                DependencyObject parent = ContentOperations.GetParent(ce);
                if (parent != null)
                    return parent;

                FrameworkContentElement fce = ce as FrameworkContentElement;
                return fce != null ? fce.Parent : null;
            }

            return VisualTreeHelper.GetParent(obj);
        }

        #endregion
    }
}
