/*
 * A WPF user control that draws a plate as a grid of wells with row and column captions, and lets
 * the user select wells with the mouse. Dependency properties for size, shape, colors, caption
 * mode and selection mode feed Initialize, which rebuilds the captions and well data only once the
 * control is loaded. All wells of one build share one ViewParameter, so a color change updates
 * that object and asks each well to re-read ColorBrush. Mouse handlers capture the mouse on press,
 * turn the drag into a rectangle in wellControl coordinates, map it to array indices and set or
 * clear Selected, raising SelectionChanged per well.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
	public partial class MeasurementContainerControl : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Item1 is the row count and Item2 the column count, so the default builds 8 rows by 12
		/// columns.
		/// </summary>
		public static readonly DependencyProperty RowColumnPairProperty = DependencyProperty.Register(
			 nameof(RowColumnPair),
			 typeof(Tuple<int, int>),
			 typeof(MeasurementContainerControl),
			 new FrameworkPropertyMetadata(new Tuple<int, int>(8, 12), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRowColumnPairChanged));

		public Tuple<int, int> RowColumnPair {
			get { return (Tuple<int, int>)GetValue(RowColumnPairProperty); }
			set { SetValue(RowColumnPairProperty, value); }
		}

		private static void OnRowColumnPairChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			(obj as MeasurementContainerControl).OnRowColumnPairChanged(args);
		}

		private void OnRowColumnPairChanged(DependencyPropertyChangedEventArgs args)
		{
			// Both values are typed as object here, so == compares references; a null new value is
			// ignored and the previous Rows and Columns stay in effect.
			if (args.NewValue == args.OldValue || args.NewValue == null) {
				return;
			}

			// Rows and Columns must be updated before Initialize, because the caption and well
			// builders read them.
			Rows = RowColumnPair.Item1;
			Columns = RowColumnPair.Item2;
			// Before the control is loaded this only clears the built flag, and the Loaded handler
			// performs the build.
			Initialize(true);
		}

		private int columns;

		/// <summary>
		/// CaptionColumns is derived from Columns, so both are announced together.
		/// </summary>
		public int Columns {
			get {
				return columns;
			}

			set {
				columns = value;
				OnPropertyChanged(nameof(Columns));
				OnPropertyChanged(nameof(CaptionColumns));
			}
		}

		private int rows;

		/// <summary>
		/// CaptionRows is derived from Rows, so both are announced together.
		/// </summary>
		public int Rows {
			get {
				return rows;
			}

			set {
				rows = value;
				OnPropertyChanged(nameof(Rows));
				OnPropertyChanged(nameof(CaptionRows));
			}
		}

		public static readonly DependencyProperty ShapeProperty = DependencyProperty.Register(
			nameof(Shape),
			typeof(ShapeType),
			typeof(MeasurementContainerControl),
			new FrameworkPropertyMetadata(ShapeType.Round, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnShapeChanged));

		public ShapeType Shape {
			get { return (ShapeType)GetValue(ShapeProperty); }
			set { SetValue(ShapeProperty, value); }
		}

		private static void OnShapeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			(obj as MeasurementContainerControl).OnShapeChanged(args);
		}

		private void OnShapeChanged(DependencyPropertyChangedEventArgs args)
		{
			if (args.NewValue == args.OldValue) {
				return;
			}

			// Shape is copied into each WellData at build time, so the grid has to be rebuilt for
			// a new shape to show.
			OnPropertyChanged(nameof(Shape));
			Initialize(true);
		}

		public static readonly DependencyProperty PlateBorderColorProperty = DependencyProperty.Register(
			 nameof(PlateBorderColor),
			 typeof(Brush),
			 typeof(MeasurementContainerControl),
			 new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPlateBorderColorChanged));

		public Brush PlateBorderColor {
			get { return (Brush)GetValue(PlateBorderColorProperty); }
			set { SetValue(PlateBorderColorProperty, value); }
		}

		private static void OnPlateBorderColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			(obj as MeasurementContainerControl).OnPlateBorderColorChanged(args);
		}

		private void OnPlateBorderColorChanged(DependencyPropertyChangedEventArgs args)
		{
			if (args.NewValue == args.OldValue) {
				return;
			}

			// Only a notification is raised; no rebuild is needed for this brush.
			OnPropertyChanged(nameof(PlateBorderColor));
		}

		public static readonly DependencyProperty PlateFillColorProperty = DependencyProperty.Register(
			 nameof(PlateFillColor),
			 typeof(Brush),
			 typeof(MeasurementContainerControl),
			 new FrameworkPropertyMetadata(Brushes.DimGray, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPlateFillColorChanged));

		public Brush PlateFillColor {
			get { return (Brush)GetValue(PlateFillColorProperty); }
			set { SetValue(PlateFillColorProperty, value); }
		}

		private static void OnPlateFillColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			(obj as MeasurementContainerControl).OnPlateFillColorChanged(args);
		}

		private void OnPlateFillColorChanged(DependencyPropertyChangedEventArgs args)
		{
			if (args.NewValue == args.OldValue) {
				return;
			}

			// Only a notification is raised; no rebuild is needed for this brush.
			OnPropertyChanged(nameof(PlateFillColor));
		}

		public static readonly DependencyProperty DefaultColorProperty = DependencyProperty.Register(
			 nameof(DefaultColor),
			 typeof(Brush),
			 typeof(MeasurementContainerControl),
			 new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDefaultColorChanged));

		public Brush DefaultColor {
			get { return (Brush)GetValue(DefaultColorProperty); }
			set { SetValue(DefaultColorProperty, value); }
		}

		private static void OnDefaultColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			(obj as MeasurementContainerControl).OnDefaultColorChanged(args);
		}

		private void OnDefaultColorChanged(DependencyPropertyChangedEventArgs args)
		{
			if (args.NewValue == args.OldValue) {
				return;
			}

			OnPropertyChanged(nameof(DefaultColor));
			// Before loading there is no grid yet and GetViewParameter reads this brush at build
			// time; afterwards the shared parameter is changed in place and each well re-raises
			// ColorBrush so bindings pick up the brush.
			if (IsLoaded) {
				PlateViewParameter.DefaultColor = DefaultColor;
				foreach (var data in wellDataList) {
					data.UpdateColor();
				}
			}
		}

		public static readonly DependencyProperty CanSelectColorProperty = DependencyProperty.Register(
			 nameof(CanSelectColor),
			 typeof(Brush),
			 typeof(MeasurementContainerControl),
			 new FrameworkPropertyMetadata(Brushes.DimGray, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCanSelectColorChanged));

		public Brush CanSelectColor {
			get { return (Brush)GetValue(CanSelectColorProperty); }
			set { SetValue(CanSelectColorProperty, value); }
		}

		private static void OnCanSelectColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			(obj as MeasurementContainerControl).OnCanSelectColorChanged(args);
		}

		private void OnCanSelectColorChanged(DependencyPropertyChangedEventArgs args)
		{
			if (args.NewValue == args.OldValue) {
				return;
			}

			OnPropertyChanged(nameof(CanSelectColor));
			// Same in-place update as for DefaultColor, used by wells that are selectable but not
			// selected.
			if (IsLoaded) {
				PlateViewParameter.CanSelectColor = CanSelectColor;
				foreach (var data in wellDataList) {
					data.UpdateColor();
				}
			}
		}

		public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
			 nameof(SelectedColor),
			 typeof(Brush),
			 typeof(MeasurementContainerControl),
			 new FrameworkPropertyMetadata(Brushes.Pink, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

		public Brush SelectedColor {
			get { return (Brush)GetValue(SelectedColorProperty); }
			set { SetValue(SelectedColorProperty, value); }
		}

		private static void OnSelectedColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			(obj as MeasurementContainerControl).OnSelectedColorChanged(args);
		}

		private void OnSelectedColorChanged(DependencyPropertyChangedEventArgs args)
		{
			if (args.NewValue == args.OldValue) {
				return;
			}

			OnPropertyChanged(nameof(SelectedColor));
			// Same in-place update as for DefaultColor, used by selected wells.
			if (IsLoaded) {
				PlateViewParameter.SelectedColor = SelectedColor;
				foreach (var data in wellDataList) {
					data.UpdateColor();
				}
			}
		}

		public static readonly DependencyProperty WellCaptionModeProperty = DependencyProperty.Register(
			 nameof(WellCaptionMode),
			 typeof(WellNameConvertor.ConvertMode),
			 typeof(MeasurementContainerControl),
			 new FrameworkPropertyMetadata(WellNameConvertor.ConvertMode.BlockNumber, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnWellCaptionModeChanged));

		public WellNameConvertor.ConvertMode WellCaptionMode {
			get { return (WellNameConvertor.ConvertMode)GetValue(WellCaptionModeProperty); }
			set { SetValue(WellCaptionModeProperty, value); }
		}

		private static void OnWellCaptionModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			(obj as MeasurementContainerControl).OnWellCaptionModeChanged(args);
		}

		private void OnWellCaptionModeChanged(DependencyPropertyChangedEventArgs args)
		{
			if (args.NewValue == args.OldValue) {
				return;
			}	

			// The caption counts and the well names both depend on the mode, so the caption counts
			// are re-announced and the grid is rebuilt.
			OnPropertyChanged(nameof(WellCaptionMode));
			OnPropertyChanged(nameof(CaptionRows));
			OnPropertyChanged(nameof(CaptionColumns));
			Initialize(true);
		}

		/// <summary>
		/// Outside Normal mode each caption covers this many rows or columns of wells.
		/// </summary>
		private readonly int subBlockCount = 4;

		/// <summary>
		/// Integer division drops a remainder: 12 columns give 3 captions outside Normal mode, and
		/// 14 columns also give 3.
		/// </summary>
		public int CaptionColumns {
			get {
				if (WellCaptionMode != WellNameConvertor.ConvertMode.Normal) {
					return Columns / subBlockCount;
				}

				return Columns;
			}
		}

		/// <summary>
		/// With 8 rows outside Normal mode this yields 2 row captions.
		/// </summary>
		public int CaptionRows {
			get {
				if (WellCaptionMode != WellNameConvertor.ConvertMode.Normal) {
					return Rows / subBlockCount;
				}

				return Rows;
			}
		}

		/// <summary>
		/// Single selects the well under the pointer on mouse up; Multi selects or clears wells by
		/// dragging with the left or right button.
		/// </summary>
		public enum SelectOperationType
		{
			Single,
			Multi
		}

		public static readonly DependencyProperty SelectOperationProperty = DependencyProperty.Register(
			 nameof(SelectOperation),
			 typeof(SelectOperationType),
			 typeof(MeasurementContainerControl),
			 new FrameworkPropertyMetadata(SelectOperationType.Multi, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectOperationChanged));

		public SelectOperationType SelectOperation {
			get { return (SelectOperationType)GetValue(SelectOperationProperty); }
			set { SetValue(SelectOperationProperty, value); }
		}

		private static void OnSelectOperationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			(obj as MeasurementContainerControl).OnSelectOperationChanged(args);
		}

		private void OnSelectOperationChanged(DependencyPropertyChangedEventArgs args)
		{
			if (args.NewValue == args.OldValue) {
				return;
			}

			OnPropertyChanged(nameof(SelectOperation));
		}

		public static readonly DependencyProperty CanChangeSelectionProperty = DependencyProperty.Register(
			 nameof(CanChangeSelection),
			 typeof(bool),
			 typeof(MeasurementContainerControl),
			 new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCanChangeSelectionChanged));

		public bool CanChangeSelection {
			get { return (bool)GetValue(CanChangeSelectionProperty); }
			set { SetValue(CanChangeSelectionProperty, value); }
		}

		private static void OnCanChangeSelectionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			(obj as MeasurementContainerControl).OnCanChangeSelectionChanged(args);
		}

		private void OnCanChangeSelectionChanged(DependencyPropertyChangedEventArgs args)
		{
			if (args.NewValue == args.OldValue) {
				return;
			}

			OnPropertyChanged(nameof(CanChangeSelection));
		}

		/// <summary>
		/// One per well; ColorBrush is derived from CanSelect, Selected and the shared
		/// ViewParameter. The empty delegate lets setters raise PropertyChanged without a null
		/// check, including while an object initializer runs before anyone has subscribed.
		/// </summary>
		public class WellData : INotifyPropertyChanged
		{
			private int row;

			public int Row {
				get {
					return row;
				}

				set {
					row = value;
					this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(Row)));
				}
			}

			private int column;

			public int Column {
				get {
					return column;
				}

				set {
					column = value;
					this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(Column)));
				}
			}

			private string name;

			public string Name {
				get {
					return name;
				}

				set {
					name = value;
					this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(Name)));
				}
			}

			private ShapeType shape;

			public ShapeType Shape {
				get {
					return shape;
				}

				set {
					shape = value;
					this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(Shape)));
				}
			}

			private ViewParameter viewParameter;

			public ViewParameter ViewParameter {
				get {
					return viewParameter;
				}

				set {
					viewParameter = value;
					this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(ViewParameter)));
				}
			}

			private bool canSelect;

			public bool CanSelect {
				get {
					return canSelect;
				}

				set {
					canSelect = value;
					this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(CanSelect)));
					// ColorBrush depends on this flag, so it is re-announced as well.
					this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(ColorBrush)));
				}
			}

			private bool selected;

			public bool Selected {
				get {
					return selected;
				}

				set {
					selected = value;
					this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(Selected)));
					// ColorBrush depends on this flag, so it is re-announced as well.
					this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(ColorBrush)));
				}
			}

			/// <summary>
			/// A non-selectable well shows the default brush even if Selected is true; otherwise
			/// Selected picks the selected brush over the selectable brush. It needs ViewParameter
			/// to be set, which every build does.
			/// </summary>
			public Brush ColorBrush {
				get {
					if (!canSelect) {
						return viewParameter.DefaultColor;
					} else if (selected) {
						return viewParameter.SelectedColor;
					} else {
						return viewParameter.CanSelectColor;
					}
				}
			}

			/// <summary>
			/// Changing a brush on the shared ViewParameter does not raise ColorBrush on the wells,
			/// so the control calls this for each well afterwards.
			/// </summary>
			internal void UpdateColor()
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(ColorBrush)));
			}

			public event PropertyChangedEventHandler PropertyChanged = delegate { };
		}

		/// <summary>
		/// One row or column header entry; Index is 1-based.
		/// </summary>
		public class PlateCaption : INotifyPropertyChanged
		{
			private int index;

			public int Index {
				get {
					return index;
				}

				set {
					index = value;
					this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(Index)));
				}
			}

			private string caption;

			public string Caption {
				get {
					return caption;
				}

				set {
					caption = value;
					this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(Caption)));
				}
			}

			private ViewParameter viewParameter;

			public ViewParameter ViewParameter {
				get {
					return viewParameter;
				}

				set {
					viewParameter = value;
					this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(ViewParameter)));
				}
			}

			public event PropertyChangedEventHandler PropertyChanged = delegate { };
		}

		/// <summary>
		/// Pixel sizes and brushes; all wells of one build hold the same instance, while captions
		/// receive a separate instance from GetViewParameterCaption.
		/// </summary>
		public class ViewParameter : INotifyPropertyChanged
		{
			private int width;

			public int Width {
				get {
					return width;
				}

				set {
					width = value;
					this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(Width)));
				}
			}

			private int height;

			public int Height {
				get {
					return height;
				}

				set {
					height = value;
					this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(Height)));
				}
			}

			private int marginCaption;

			public int MarginCaption {
				get {
					return marginCaption;
				}

				set {
					marginCaption = value;
					this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(MarginCaption)));
					this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(OffsetMargin)));
				}
			}

			/// <summary>
			/// Only the top side is set, pushing content down by MarginCaption.
			/// </summary>
			public Thickness OffsetMargin {
				get {
					return new Thickness(0, marginCaption, 0d, 0d);
				}
			}

			private Brush defaultColor;

			public Brush DefaultColor {
				get {
					return defaultColor;
				}

				set {
					defaultColor = value;
					this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(DefaultColor)));
				}
			}

			private Brush canSelectColor;

			public Brush CanSelectColor {
				get {
					return canSelectColor;
				}

				set {
					canSelectColor = value;
					this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(CanSelectColor)));
				}
			}

			private Brush selectedColor;

			public Brush SelectedColor {
				get {
					return selectedColor;
				}

				set {
					selectedColor = value;
					this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(SelectedColor)));
				}
			}

			public event PropertyChangedEventHandler PropertyChanged = delegate { };

		}

		/// <summary>
		/// Raised at the end of each well rebuild with the new array, so listeners can set
		/// CanSelect and Selected on the fresh wells.
		/// </summary>
		public event Action<MeasurementContainerControl, WellData[,]> InitializedWell = delegate { };

		/// <summary>
		/// Raised for each well whose Selected was assigned, even when the assigned value equals
		/// the current one.
		/// </summary>
		public event Action<MeasurementContainerControl, WellData> SelectionChanged = delegate { };

		/// <summary>
		/// Well edge length in pixels for plates with 8 or more rows; smaller plates are scaled up
		/// from it.
		/// </summary>
		private readonly int viewWellSize = 18;

		/// <summary>
		/// Stops a repeated Loaded event from rebuilding; cleared by Initialize(true).
		/// </summary>
		private bool isInitialized;

		private List<WellData> wellDataList;

		private WellData[,] wellDataArray;

		private ViewParameter plateViewParameter;

		public List<WellData> WellDataList {
			get {
				return wellDataList;
			}

			set {
				wellDataList = value;
				PropertyChanged(this, new PropertyChangedEventArgs(nameof(WellDataList)));
			}
		}

		public WellData[,] WellDataArray {
			get {
				return wellDataArray;
			}

			set {
				wellDataArray = value;
				PropertyChanged(this, new PropertyChangedEventArgs(nameof(WellDataArray)));
			}
		}

		public ViewParameter PlateViewParameter {
			get {
				return plateViewParameter;
			}

			set {
				plateViewParameter = value;
				PropertyChanged(this, new PropertyChangedEventArgs(nameof(PlateViewParameter)));
			}
		}

		private List<PlateCaption> columnList;

		public List<PlateCaption> ColumnList {
			get {
				return columnList;
			}

			set {
				columnList = value;
				PropertyChanged(this, new PropertyChangedEventArgs(nameof(ColumnList)));
			}
		}

		private List<PlateCaption> rowList;

		public List<PlateCaption> RowList {
			get {
				return rowList;
			}

			set {
				rowList = value;
				PropertyChanged(this, new PropertyChangedEventArgs(nameof(RowList)));
			}
		}

		/// <summary>
		/// mainPanel binds to this control; Rows and Columns are seeded from the default pair
		/// because the change callback does not run for a default value.
		/// </summary>
		public MeasurementContainerControl()
		{
			InitializeComponent();
			mainPanel.DataContext = this;
			Rows = RowColumnPair.Item1;
			Columns = RowColumnPair.Item2;
		}

		/// <summary>
		/// First build; property changes made before loading only cleared the flag.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			Initialize(false);
		}

		/// <summary>
		/// Captions are built before wells. If the control is not loaded, nothing is built and
		/// isInitialized stays false, so the next loaded call builds.
		/// </summary>
		private void Initialize(bool resetFlag)
		{
			if (resetFlag) {
				isInitialized = false;
			}

			if (!isInitialized && IsLoaded) {
				isInitialized = true;
				InitializeCaption();
				InitializeWell();
			}
		}

		/// <summary>
		/// Creates fresh WellData objects, so selection and selectability from a previous build are
		/// lost until InitializedWell listeners set them again.
		/// </summary>
		private void InitializeWell()
		{
			var viewParameter = GetViewParameter(Rows);
			var wellArray = new WellData[Rows, Columns];
			var wellList = new List<WellData>();

			for (var rowIndex = 0; rowIndex < Rows; rowIndex++) {
				for (var colIndex = 0; colIndex < Columns; colIndex++) {
					// Row and Column are 1-based, while the array and its consumers index from 0.
					// Well (Row 1, Column 1) sits at wellArray[0, 0].
					wellArray[rowIndex, colIndex] = new WellData {
						Row = rowIndex + 1,
						Column = colIndex + 1,
						Name = WellNameConvertor.ColRowToWellName(colIndex + 1, rowIndex + 1, WellCaptionMode, "."),
						Shape = Shape,
						ViewParameter = viewParameter
					};
					// The list holds the same objects as the array in row-major order, so a change
					// made through either is seen in both.
					wellList.Add(wellArray[rowIndex, colIndex]);
				}
			}

			WellDataList = wellList;
			WellDataArray = wellArray;
			// This is the instance the wells share, which lets the color handlers update every
			// well by changing it in place.
			PlateViewParameter = viewParameter;
			InitializedWell(this, wellArray);
		}

		private void InitializeCaption()
		{
			// Column captions are plain numbers from 1, while row captions come from
			// ConvertRowNormal; in BlockNumber mode both use the enlarged caption size.
			var viewParameter = GetViewParameterCaption(Rows, WellCaptionMode);
			var colList = new List<PlateCaption>();

			for (var i = 1; i <= CaptionColumns; i++) {
				colList.Add(new PlateCaption {
					Index = i, Caption = i.ToString(), ViewParameter = viewParameter
				});
			}

			var rowList = new List<PlateCaption>();
			for (var rowIndex = 1; rowIndex <= CaptionRows; rowIndex++) {
				rowList.Add(new PlateCaption {
					Index = rowIndex,
					Caption = WellNameConvertor.ConvertRowNormal(rowIndex),
					ViewParameter = viewParameter
				});
			}

			RowList = rowList;
			ColumnList = colList;
		}

		/// <summary>
		/// Plates with fewer than 8 rows get larger wells so the grid stays as tall as an 8-row
		/// plate: 4 rows give 8/4*18 = 36, and 5 rows give 28.8, rounded to 29. Zero rows falls
		/// back to 18, which also avoids dividing by zero.
		/// </summary>
		private ViewParameter GetViewParameter(int rowCount)
		{
			var size = 0;
			if (8 > rowCount && 0 != rowCount) {
				size = (int)Math.Round(8d / rowCount * viewWellSize, MidpointRounding.AwayFromZero);
			} else {
				size = viewWellSize;
			}


			// MarginCaption follows the size but is capped at 20: size 18 gives 18 and size 36
			// gives 20.
			return new ViewParameter {
				Height = size,
				Width = size,
				MarginCaption = size >= 20 ? 20 : size,
				DefaultColor = DefaultColor,
				CanSelectColor = CanSelectColor,
				SelectedColor = SelectedColor
			};
		}

		/// <summary>
		/// Only BlockNumber mode enlarges the caption to span subBlockCount wells plus three
		/// 4-pixel gaps: 18*4 + 12 = 84. Other non-Normal modes keep the single-well size.
		/// </summary>
		private ViewParameter GetViewParameterCaption(int rowCount, WellNameConvertor.ConvertMode viewMode)
		{
			var viewParameter = GetViewParameter(rowCount);
			if (viewMode == WellNameConvertor.ConvertMode.BlockNumber) {
				var margin = (subBlockCount - 1) * 4;
				viewParameter.Width = (viewParameter.Width * subBlockCount) + margin;
				viewParameter.Height = (viewParameter.Height * subBlockCount) + margin;
			}

			return viewParameter;
		}

		/// <summary>
		/// If the pointer comes back with a drag flag set but that button already up, the release
		/// was missed, so capture and flags are cleared; otherwise the next move would keep
		/// selecting.
		/// </summary>
		private void ContainerControl_MouseEnter(object sender, MouseEventArgs e)
		{
			if ((hasMouseLeftButtonDown && Mouse.LeftButton == MouseButtonState.Released)
				|| (hasMouseRightButtonDown && Mouse.RightButton == MouseButtonState.Released)) {
				ReleaseMouseButton(this);
			}
		}

		/// <summary>
		/// Drag state; only one of the two flags is true at a time, and startPoint is in
		/// wellControl coordinates.
		/// </summary>
		bool hasMouseLeftButtonDown;
		bool hasMouseRightButtonDown;
		Point startPoint;

		/// <summary>
		/// Capturing the mouse keeps move and up events coming if the pointer leaves the control
		/// mid-drag. Left takes precedence: right-drag starts only when the left button is not
		/// pressed. The press is always marked handled, so child elements do not react to it.
		/// </summary>
		private void ContainerControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			hasMouseLeftButtonDown = false;
			hasMouseRightButtonDown = false;

			if (CanChangeSelection && SelectOperation == SelectOperationType.Multi) {
				this.CaptureMouse();

				startPoint = Mouse.GetPosition(wellControl);
				hasMouseLeftButtonDown = e.LeftButton == MouseButtonState.Pressed;
				hasMouseRightButtonDown = !hasMouseLeftButtonDown && e.RightButton == MouseButtonState.Pressed;
			}

			e.Handled = true;
		}

		/// <summary>
		/// A Multi drag ends here, while Single mode selects on release rather than on press.
		/// </summary>
		private void ContainerControl_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (hasMouseLeftButtonDown || hasMouseRightButtonDown) {
				ReleaseMouseButton(this);
			}

			if (CanChangeSelection && SelectOperation == SelectOperationType.Single) {
				SelectMousePointWell(Mouse.GetPosition(wellControl));
			}

			e.Handled = true;
		}

		/// <summary>
		/// The rectangle is rebuilt from startPoint on every move and applied whole, so shrinking
		/// the drag does not undo wells already changed. The left button selects, the right button
		/// clears.
		/// </summary>
		private void ContainerControl_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (SelectOperation == SelectOperationType.Multi) {
				if (hasMouseLeftButtonDown || hasMouseRightButtonDown) {
					var endPoint = Mouse.GetPosition(wellControl);
					var rect = GetDragRectangle(startPoint, endPoint);
					if (hasMouseLeftButtonDown) {
						ChangeSelectRectangleWells(rect, true);
					} else if (hasMouseRightButtonDown) {
						ChangeSelectRectangleWells(rect, false);
					}
				}
			}
		}

		/// <summary>
		/// Orders the corners so width and height are never negative, which the Rect constructor
		/// requires. A drag from (50,40) to (10,60) gives x 10, y 40, width 40, height 20.
		/// </summary>
		private Rect GetDragRectangle(Point startPoint, Point endPoint)
		{
			var x = 0d;
			var y = 0d;
			var width = 0d;
			var height = 0d;

			if (startPoint.X < endPoint.X) {
				x = startPoint.X;
				width = endPoint.X - startPoint.X;
			} else {
				x = endPoint.X;
				width = startPoint.X - endPoint.X;
			}

			if (startPoint.Y < endPoint.Y) {
				y = startPoint.Y;
				height = endPoint.Y - startPoint.Y;
			} else {
				y = endPoint.Y;
				height = startPoint.Y - endPoint.Y;
			}

			return new Rect(x, y, width, height);
		}

		/// <summary>
		/// Treats each well as taking its size plus 4 pixels; with size 18 the pitch is 22, so a
		/// rectangle spanning X 30 to 70 covers columns 1 to 3. Negative starts clamp to 0 and ends
		/// clamp to the last row or column; a start beyond the grid leaves the loops empty. Wells
		/// with CanSelect false are never changed.
		/// </summary>
		private void ChangeSelectRectangleWells(Rect rect, bool setValue)
		{
			if (rect.Right < 0 || rect.Bottom < 0) {
				return;
			}

			var width = plateViewParameter.Width + 4;
			var height = plateViewParameter.Height + 4;

			var left = rect.X > 0 ? (int)(rect.X / width) : 0;
			var top = rect.Y > 0 ? (int)(rect.Y / height) : 0;
			var right = (int)(rect.Right / width);
			if (right > (Columns - 1)) {
				right = Columns - 1;
			}

			var bottom = (int)(rect.Bottom / height);
			if (bottom > (Rows - 1)) {
				bottom = Rows - 1;
			}

			for (var rowIndex = top; rowIndex <= bottom; rowIndex++) {
				for (var colIndex = left; colIndex <= right; colIndex++) {
					var well = wellDataArray[rowIndex, colIndex];
					if (well.CanSelect) {
						well.Selected = setValue;
						SelectionChanged(this, well);
					}
				}
			}
		}

		/// <summary>
		/// Acts only when the hit element's DataContext is a selectable WellData. Other selected,
		/// selectable wells are cleared first, each raising SelectionChanged; selected
		/// non-selectable wells stay as they are. Clicking the already selected well clears it and
		/// sets it again, raising two events.
		/// </summary>
		private void SelectMousePointWell(Point point)
		{
			var element = wellControl.InputHitTest(point) as FrameworkElement;
			var data = element?.DataContext as WellData;
			if (data != null && data.CanSelect) {
				foreach (var well in WellDataList) {
					if (well.Selected && well.CanSelect) {
						well.Selected = false;
						SelectionChanged(this, well);
					}
				}

				data.Selected = true;
				SelectionChanged(this, data);
			}
		}

		/// <summary>
		/// Used both on mouse up and on re-entry after a missed release, so both paths leave the
		/// same state.
		/// </summary>
		private void ReleaseMouseButton(UIElement element)
		{
			element.ReleaseMouseCapture();
			hasMouseLeftButtonDown = false;
			hasMouseRightButtonDown = false;
		}

		/// <summary>
		/// The attribute targets the event's backing field, keeping handlers out of serialization.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged = delegate { };

		/// <summary>
		/// Only IsBackground is checked: a background thread posts the event to the application
		/// dispatcher asynchronously, while any other thread raises it directly. The setters that
		/// call PropertyChanged themselves bypass this path.
		/// </summary>
		public void OnPropertyChanged(string name)
		{
			if (Application.Current != null && System.Threading.Thread.CurrentThread.IsBackground) {
				Action method = () => { this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)); };
				Application.Current.Dispatcher.BeginInvoke(method, null);
			} else {
				this.PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}
	}
}
