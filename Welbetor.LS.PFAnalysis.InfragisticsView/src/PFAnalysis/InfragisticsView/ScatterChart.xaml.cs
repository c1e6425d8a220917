/*
 * Builds and maintains the series of an Infragistics XamDataChart scatter plot from a
 * ScatterChartViewModel taken from the DataContext. When the DataContext changes, time-ordered
 * line series, heat-map point series with a highlight layer, and average, curve-fit and fit-point
 * series are added with one-way bindings into indexed view-model collections. The view model is
 * also handed a callback that strips those bindings again. Zoom and pan events turn the chart's
 * normalized window rectangle into axis values, pass them to the view model, and rebind the
 * existing line series to the lines inside the visible area. Mouse handlers track the point under
 * the pointer across press and release to raise PointClick, and axis label handlers hide, rotate
 * and format tick labels as a mantissa times ten to a power.
 */
using Infragistics;
using Infragistics.Controls.Charts;
using Infragistics.Math.Calculators;
using Welbetor.LS.PFAnalysis.DBManager;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
	public partial class ScatterChart : UserControl
	{
		/// <summary>
		/// ポイントクリック通知．
		/// </summary>
		public event Action<ScatterChartViewModel, IFeatureData> PointClick = (vm, point) => { };
		//対象取得のためにクリックされた対象を保持する．
		IFeatureData p, p2;
		/// <summary>
		/// Re-entry guard for WindowRectChnaged; it is true except while that method is notifying
		/// the view model and rebinding lines.
		/// </summary>
		bool canWindowsRectChange = true;
		/// <summary>
		/// True until the first Loaded event has reset the zoom; while it is true,
		/// WindowRectChnaged updates the view model but leaves the line series untouched.
		/// </summary>
		bool firstLoaded = true;

		/// <summary>
		/// LineDataから線を描く場合の1チャートにおける最大のライン数．
		/// </summary>
		private static int maxLineCount = 500;

		/// <summary>
		/// TimePointLineのタグ．
		/// </summary>
		const string timeLineTag = "TimepointLine";

		public ScatterChart()
		{
			InitializeComponent();
		}

		/// <summary>
		/// ViewModel．
		/// </summary>
		public ScatterChartViewModel ViewModel
		{
			// Null when the DataContext is anything other than a ScatterChartViewModel; the
			// DataContext handler returns early in that case, while the members that build series
			// or handle zoom read it without a check.
			get { return this.DataContext as ScatterChartViewModel; }
		}

		/// <summary>
		/// DataContextが切り替わったタイミングでBindingとDelegateを再設定する．
		/// </summary>
		private void XamDataChart_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (ViewModel == null) return;

			// Runs on every DataContext switch to a view model, and each run adds series to the
			// chart's Series collection.
			SetBindingsAndDelegate();
		}

		/// <summary>
		/// ロード完了時ズームが1倍（WindowRect(0.0, 0.0, 1.0, 1.0)）でない場合は1倍にする．
		/// </summary>
		private void XamDataChart_Loaded(object sender, RoutedEventArgs e)
		{
			if (firstLoaded)
			{
				// Passes the full-range rectangle while firstLoaded is still true, so the view
				// model receives the full axis range but the line series are not rebound on this
				// pass.
				WindowRectChnaged(this.xamDataChart, new Rect(0, 0, 1, 1));
				firstLoaded = false;
			}
		}

		/// <summary>
		/// All bindings and delegate are to be set.
		/// </summary>
		public void SetBindingsAndDelegate()
		{
			// Line series are inserted at the front of the Series collection while the others are
			// appended; UpdateScatterLineSeries later walks the collection from index 0 and picks
			// out the line series by their tag.
			AddScatterLineSeries();
			AddHighDensityScatterSeries();
			AddCorrectionLine();

			//ClearDeledgateはViewModelから呼ぶので設定する．
			ViewModel.ClearAllBindingsAndDelegate = ClearAllBindingsAndDelegate;
		}

		/// <summary>
		/// Clear All Binding and delegate.
		/// </summary>
		public void ClearAllBindingsAndDelegate()
		{
			// Only bindings are removed here; the series themselves stay in the chart's Series
			// collection.
			foreach (Series series in this.xamDataChart.Series)
			{
				BindingOperations.ClearAllBindings(series);
			}

			//すべてのBindingを解除する．
			BindingOperations.ClearAllBindings(this.xamDataChart);
			BindingOperations.ClearAllBindings(this.GateCanvas);
			BindingOperations.ClearAllBindings(this.HighLightCanvas);

			//データテンプレートはProperty値なのでClearAllBindingsしないとクリアされない．
			this.xamDataChart.CircleMarkerTemplate = null;
		}

		#region Series Add

		/// <summary>
		/// スキャッタープロットを作成する．
		/// </summary>
		private void AddHighDensityScatterSeries()
		{
			// Each heat-map layer i is bound to DataColorGroup[i] for its points and Color[i] for
			// HeatMinimumColor, so the two view-model collections must share indexes; with
			// IsHideOriginalData or IsHidePoint set, no point, highlight or tooltip series is
			// added at all.
			XamDataChart chart = this.xamDataChart;
			chart.DataContext = ViewModel;

			//x,y軸の取得と設定．
			NumericXAxis xaxis = this.scatterXAxis;
			NumericYAxis yaxis = this.scatterYAxis;

			//オリジナルデータを描写しないを優先する．
			if (!ViewModel.IsHideOriginalData && !ViewModel.IsHidePoint)
			{
				//ヒートマップの色の数分スキャッタープロットを作成する．
				for (int i = 0; i < ViewModel.DataColorGroup.Count; i++)
				{
					//スキャッタープロットのスタイル取得
					HighDensityScatterSeries series = this.FindResource("highDensityScatter") as HighDensityScatterSeries;

					//スキャッタープロットにx,y軸を設定
					series.XAxis = xaxis;
					series.YAxis = yaxis;

					//ヒートマップの番号を設定
					series.Index = i;

					//ヒートマップに表示するデータのバインディングの作成
					Binding binding = new Binding(string.Format("DataColorGroup[{0}]", i));
					binding.Source = ViewModel;
					binding.Mode = BindingMode.OneWay;
					binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
					series.SetBinding(HighDensityScatterSeries.ItemsSourceProperty, binding);

					//ヒートマップの下限の色のバインディングの作成
					Binding colorbinding = new Binding(string.Format("Color[{0}]", i));
					colorbinding.Source = ViewModel;
					colorbinding.Mode = BindingMode.OneWay;
					colorbinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
					series.SetBinding(HighDensityScatterSeries.HeatMinimumColorProperty, colorbinding);
					//chartにヒートマップを追加.
					chart.Series.Add(series);
				}

				//ハイライトのスキャッタープロットの作成．
				HighDensityScatterSeries highLightSeries = this.FindResource("highDensityScatter") as HighDensityScatterSeries;

				//スキャッタープロットにx,y軸を設定
				highLightSeries.XAxis = xaxis;
				highLightSeries.YAxis = yaxis;

				//ハイライトデータのバインディングの作成
				Binding highLightbinding = new Binding("HighLightData");
				// The highlight layer draws HighLightData and uses MaxColor as its
				// HeatMinimumColor.
				highLightbinding.Source = ViewModel;
				highLightbinding.Mode = BindingMode.OneWay;
				highLightbinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
				highLightSeries.SetBinding(HighDensityScatterSeries.ItemsSourceProperty, highLightbinding);

				//ハイライトの下限の色のバインディングの作成
				Binding highLightcolorbinding = new Binding("MaxColor");
				highLightcolorbinding.Source = ViewModel;
				highLightcolorbinding.Mode = BindingMode.OneWay;
				highLightcolorbinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
				highLightSeries.SetBinding(HighDensityScatterSeries.HeatMinimumColorProperty, highLightcolorbinding);
				//chartにハイライトを追加
				chart.Series.Add(highLightSeries);

				// The tooltip overlay gets the view model as its DataContext and shares the axes
				// but receives no ItemsSource binding here; it is added last, after the highlight
				// layer.
				HighDensityScatterSeries highLightSeriesForTooltip = this.FindResource("overlayhighDensityScatterForTooltip") as HighDensityScatterSeries;
				highLightSeriesForTooltip.DataContext = ViewModel;
				highLightSeriesForTooltip.XAxis = xaxis;
				highLightSeriesForTooltip.YAxis = yaxis;
				chart.Series.Add(highLightSeriesForTooltip);
			}
		}

		/// <summary>
		/// LineDataをもとに線の集まりを描く．
		/// </summary>
		private void AddScatterLineSeries()
		{
			// Nothing is drawn as lines when original data is hidden or IsLine is false;
			// UpdateScatterLineSeries applies the same test.
			if (ViewModel.IsHideOriginalData || !ViewModel.IsLine) return;

			// Selects the lines with at least one point inside the full axis range, passing
			// maxLineCount as the threshold at or below which every line is kept.
			List<int> linetargets = GetLineTargetIndex(ViewModel.LineData, ViewModel.XMemberName, ViewModel.MinAxesX, ViewModel.MaxAxesX, ViewModel.YMemberName, ViewModel.MinAxesY, ViewModel.MaxAxesY, maxLineCount);

			int lineTargetCount = linetargets.Count;
			int interval = 1;
			// Integer division thins the targets when there are too many: 1200 targets give
			// interval 2, so series are built for targets 0, 2, …, 1198, which is 600 series.
			if (lineTargetCount > maxLineCount)
			{
				interval = lineTargetCount / maxLineCount;
			}

			XamDataChart chart = this.xamDataChart;
			chart.DataContext = ViewModel;
			NumericXAxis xaxis = this.scatterXAxis;
			NumericYAxis yaxis = this.scatterYAxis;
			for (int i = 0; i < lineTargetCount; i += interval)
			{
				ScatterLineSeries series = this.FindResource("scatterLineSeries") as ScatterLineSeries;
				// The tag is how UpdateScatterLineSeries and its clean-up loop tell these series
				// apart from the other series in the chart.
				series.Tag = timeLineTag;

				series.XAxis = xaxis;
				series.YAxis = yaxis;

				Binding binding = new Binding(string.Format("LineData[{0}]", linetargets[i]));
				binding.Source = ViewModel;
				binding.Mode = BindingMode.OneWay;
				binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
				series.SetBinding(ScatterLineSeries.ItemsSourceProperty, binding);

				Binding brushbinding = new Binding(string.Format("LineBrush[{0}]", linetargets[i]));
				brushbinding.Source = ViewModel;
				brushbinding.Mode = BindingMode.OneWay;
				brushbinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

				series.SetBinding(ScatterLineSeries.BrushProperty, brushbinding);
				series.SetBinding(ScatterLineSeries.MarkerBrushProperty, brushbinding);


				// Inserting at index 0 puts each new line ahead of the earlier ones, so the tagged
				// series sit at the start of the collection in reverse order of i.
				chart.Series.Insert(0, series);
			}
		}

		/// <summary>
		/// LineDataをもとに線の集まりを再描画する．
		/// </summary>
		private void UpdateScatterLineSeries(double minX, double maxX, double minY, double maxY)
		{
			if (ViewModel.IsHideOriginalData || !ViewModel.IsLine) return;

			// Same selection as AddScatterLineSeries, but against the visible range computed by
			// WindowRectChnaged.
			List<int> linetargets = GetLineTargetIndex(ViewModel.LineData, ViewModel.XMemberName, minX, maxX, ViewModel.YMemberName, minY, maxY, maxLineCount);

			int lineTargetCount = linetargets.Count;
			int interval = 1;
			if (lineTargetCount > maxLineCount)
			{
				interval = lineTargetCount / maxLineCount;
			}

			XamDataChart chart = this.xamDataChart;
			// startIndex is the scan position in chart.Series and is shared by the rebinding loop
			// and the clean-up loop; it only moves forward, so each tagged series is rebound at
			// most once per call.
			int startIndex = 0;
			for (int i = 0; i < lineTargetCount; i += interval)
			{
				ScatterLineSeries series = null;

				//時間順にならべるためチャートの最初にあるはずの線をみつける．
				for (int j = startIndex; j < chart.Series.Count; j++)
				{
					// Advanced before the tag test so that the next search begins just after the
					// series taken here.
					startIndex++;

					//Tagがついているのが時間順に並べたscatterLineSeriesである．
					if ((string)((FrameworkElement)chart.Series[j]).Tag == timeLineTag)
					{
						series = chart.Series[j] as ScatterLineSeries;
						break;
					}
				}

				// No tagged series remain, so targets beyond the number of series built by
				// AddScatterLineSeries are dropped; this method never adds series.
				if (series == null) break;

				Binding binding = new Binding(string.Format("LineData[{0}]", linetargets[i]));
				binding.Source = ViewModel;
				binding.Mode = BindingMode.OneWay;
				binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
				series.SetBinding(ScatterLineSeries.ItemsSourceProperty, binding);

				Binding brushbinding = new Binding(string.Format("LineBrush[{0}]", linetargets[i]));
				brushbinding.Source = ViewModel;
				brushbinding.Mode = BindingMode.OneWay;
				brushbinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

				series.SetBinding(ScatterLineSeries.BrushProperty, brushbinding);
				series.SetBinding(ScatterLineSeries.MarkerBrushProperty, brushbinding);

				series = null;
			}

			//足りない線があればbindingを解除して時間順chartで非表示とする．
			for (int i = startIndex; i < chart.Series.Count; i++)
			{
				//Tagがついているのが時間順に並べたscatterLineSeriesである．
				if ((string)((FrameworkElement)chart.Series[i]).Tag == timeLineTag)
				{
					// Tagged series after the last one reused lose their data and brush bindings,
					// so they draw nothing but stay in the chart, where a later call can rebind
					// them.
					ScatterLineSeries series = chart.Series[i] as ScatterLineSeries;

					BindingOperations.ClearBinding(series, ScatterLineSeries.ItemsSourceProperty);
					BindingOperations.ClearBinding(series, ScatterLineSeries.BrushProperty);
					BindingOperations.ClearBinding(series, ScatterLineSeries.MarkerBrushProperty);
				}
			}
		}

		/// <summary>
		/// 指定されたlineDataの範囲から取得されたインデックスのリストを返す．
		/// </summary>
		private List<int> GetLineTargetIndex(ObservableCollection<List<IFeatureData>> lineData, string xKey, double minX, double maxX, string yKey, double minY, double maxY, int minCount)
		{
			// Returns indexes into lineData: every index when the count is at most minCount,
			// otherwise each line that has more than one point and at least one point whose xKey
			// and yKey values lie inside the closed ranges.
			List<int> indexList = new List<int>();

			//最大数より小さな値になっていれば
			if (lineData.Count <= minCount)
			{
				for (int i = 0; i < lineData.Count; i++)
				{
					indexList.Add(i);
				}

				return indexList;
			}

			// Ranges of indexes are scanned in parallel, and the lock serialises additions to the
			// shared list; the order of the returned indexes therefore depends on thread timing.
			OrderablePartitioner<Tuple<int, int>> rangePartitioner = Partitioner.Create(0, lineData.Count);
			object lockObject = new object();
			Parallel.ForEach(rangePartitioner, (range, loopState) =>
			{
				for (int i = range.Item1; i < range.Item2; i++)
				{
					// On this path, lines with zero or one point are never selected.
					if (lineData[i].Count > 1)
					{
						foreach (IFeatureData data in lineData[i])
						{
							// Example: with minX 0 and maxX 10, a point at x = 10 passes and one
							// at x = 10.5 is skipped; the first point that passes both tests
							// selects the line and ends its scan.
							double x = Convert.ToDouble(data.DataDic[xKey]);
							if (x < minX || maxX < x)
							{
								continue;
							}

							double y = Convert.ToDouble(data.DataDic[yKey]);
							if (y < minY || maxY < y)
							{
								continue;
							}

							lock (lockObject)
							{
								indexList.Add(i);
							}
							break;
						}
					}
				}
			});

			return indexList;
		}

		/// <summary>
		/// Add correction line.
		/// </summary>
		public void AddCorrectionLine()
		{
			XamDataChart chart = this.xamDataChart;
			chart.DataContext = ViewModel;
			NumericXAxis xaxis = this.scatterXAxis;
			NumericYAxis yaxis = this.scatterYAxis;

			// Average series and the circle marker template depend on IsEnabledAverage, while
			// curve-fit and fit-point series are added whenever their collections have entries.
			if (ViewModel.SettingBase.IsEnabledAverage)
			{
				if (ViewModel.AverageData.Count > 0)
				{
					// The chart applies this template to circle markers, and
					// ClearAllBindingsAndDelegate resets it to null.
					var circleTemplate = CreateCircleTemplate(ViewModel);
					chart.CircleMarkerTemplate = circleTemplate;
				}

				for (int i = 0; i < ViewModel.AverageData.Count; i++)
				{
					var series = GetAverageSeries(xaxis, yaxis, i);
					chart.Series.Add(series);
				}
			}

			for (int i = 0; i < ViewModel.CurveFitData.Count; i++)
			{
				var series = GetCurveFitSeries(xaxis, yaxis, i);
				chart.Series.Add(series);
			}

			if (ViewModel.FitPointData.Count > 0)
			{
				// Set only when fit points exist, and sized from DotSize like the circles.
				var template = CreateTriangleTemplate(ViewModel);
				chart.TriangleMarkerTemplate = template;
			}

			for (int i = 0; i < ViewModel.FitPointData.Count; i++)
			{
				var series = GetFitPointSeries(xaxis, yaxis, i);
				chart.Series.Add(series);
			}
		}

		/// <summary>
		/// Average Seriesの作成.
		/// </summary>
		private ScatterLineSeries GetAverageSeries(NumericXAxis xaxis, NumericYAxis yaxis, int i)
		{
			// Average series i binds AverageData[i] for its points and AverageBrush[i] for both
			// line and markers; the curve-fit and fit-point series with the same index reuse
			// AverageBrush[i], so all three share one colour.
			var series = this.FindResource("scatterLineSeriesAverage") as ScatterLineSeries;

			series.XAxis = xaxis;
			series.YAxis = yaxis;

			var binding = new Binding(string.Format("AverageData[{0}]", i));
			binding.Source = ViewModel;
			binding.Mode = BindingMode.OneWay;
			binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
			series.SetBinding(ScatterLineSeries.ItemsSourceProperty, binding);

			var brushbinding = new Binding(string.Format("AverageBrush[{0}]", i));
			brushbinding.Source = ViewModel;
			brushbinding.Mode = BindingMode.OneWay;
			brushbinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
			series.SetBinding(ScatterLineSeries.BrushProperty, brushbinding);
			series.SetBinding(ScatterLineSeries.MarkerBrushProperty, brushbinding);

			ScatterLineSeries ls = series as ScatterLineSeries;
			// With IsEnabledCurveFitOnAverage set, thickness 0 leaves only the circle markers
			// visible.
			ls.Thickness = ViewModel.SettingBase.IsEnabledCurveFitOnAverage ? 0 : ViewModel.LineThickness;
			ls.MarkerType = MarkerType.Circle;

			// Vertical error bars come from ErrorData[i] through a DataCalculator on YMemberPath,
			// and are skipped when the Y axis is logarithmic.
			if (ViewModel.IsShowAverageErrorBar && !ViewModel.SettingBase.IsLogScaleY)
			{
				DataCalculator errorCalc = new DataCalculator() { ItemsSource = ViewModel.ErrorData[i], ValueMemberPath = ViewModel.YMemberPath };
				series.ErrorBarSettings.VerticalCalculator = errorCalc;
				series.ErrorBarSettings.EnableErrorBarsVertical = EnableErrorBars.Both;
			}

			return series;
		}
		/// <summary>
		/// CurveFitのSeriesの作成.
		/// </summary>
		private ScatterLineSeries GetCurveFitSeries(NumericXAxis xaxis, NumericYAxis yaxis, int i)
		{
			var series = this.FindResource("scatterLineSeriesCurveFit") as ScatterLineSeries;

			series.XAxis = xaxis;
			series.YAxis = yaxis;

			var binding = new Binding(string.Format("CurveFitData[{0}]", i));
			binding.Source = ViewModel;
			binding.Mode = BindingMode.OneWay;
			binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
			series.SetBinding(ScatterLineSeries.ItemsSourceProperty, binding);

			var brushbinding = new Binding(string.Format("AverageBrush[{0}]", i));
			brushbinding.Source = ViewModel;
			brushbinding.Mode = BindingMode.OneWay;
			brushbinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
			series.SetBinding(ScatterLineSeries.BrushProperty, brushbinding);

			series.Thickness = ViewModel.LineThickness;
			series.MarkerType = MarkerType.Diamond;
			// A transparent outline and fill hide the diamond markers, so only the fitted line
			// shows.
			series.MarkerOutline = Brushes.Transparent;
			series.MarkerBrush = Brushes.Transparent;
			return series;
		}
		/// <summary>
		/// FitPointのSeriesの作成.
		/// </summary>
		private ScatterSeries GetFitPointSeries(NumericXAxis xaxis, NumericYAxis yaxis, int i)
		{
			// Markers are triangles; AddCorrectionLine sets the chart's TriangleMarkerTemplate
			// before these series are added.
			var series = this.FindResource("scatterHalfPoint") as ScatterSeries;

			series.XAxis = xaxis;
			series.YAxis = yaxis;

			var binding = new Binding(string.Format("FitPointData[{0}]", i));
			binding.Source = ViewModel;
			binding.Mode = BindingMode.OneWay;
			binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
			series.SetBinding(ScatterLineSeries.ItemsSourceProperty, binding);

			var brushbinding = new Binding(string.Format("AverageBrush[{0}]", i));
			brushbinding.Source = ViewModel;
			brushbinding.Mode = BindingMode.OneWay;
			brushbinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
			series.SetBinding(ScatterLineSeries.BrushProperty, brushbinding);
			series.SetBinding(ScatterLineSeries.MarkerBrushProperty, brushbinding);

			series.MarkerType = MarkerType.Triangle;
			return series;
		}

		/// <summary>
		/// Builds an ellipse whose diameter is twice DotSize, filled from the marker's
		/// ActualItemBrush; for example, DotSize 3 gives a 6 by 6 circle.
		/// </summary>
		private static DataTemplate CreateCircleTemplate(ScatterChartViewModel vm)
		{
			DataTemplate circleTemplate = new DataTemplate();
			FrameworkElementFactory circleFactory = new FrameworkElementFactory(typeof(Ellipse));
			circleFactory.SetBinding(Ellipse.FillProperty, new Binding("ActualItemBrush"));
			circleFactory.SetValue(FrameworkElement.WidthProperty, vm.DotSize * 2.0);
			circleFactory.SetValue(FrameworkElement.HeightProperty, vm.DotSize * 2.0);
			circleTemplate.VisualTree = circleFactory;
			return circleTemplate;
		}

		/// <summary>
		/// Builds a polygon with vertices (0,0), (1.5d,3d) and (3d,0) for DotSize d; with d = 2
		/// that is (0,0), (3,6), (6,0), a triangle 6 wide with its apex at the bottom because WPF y
		/// grows downward.
		/// </summary>
		private static DataTemplate CreateTriangleTemplate(ScatterChartViewModel vm)
		{
			DataTemplate squareTemplate = new DataTemplate();
			FrameworkElementFactory squareFactory = new FrameworkElementFactory(typeof(Polygon));
			squareFactory.SetBinding(Polygon.FillProperty, new Binding("ActualItemBrush"));
			squareFactory.SetValue(Polygon.PointsProperty, new PointCollection(new List<Point>(){
                                                                                    new Point(0, 0),
                                                                                    new Point(vm.DotSize * 1.5, vm.DotSize * 3),
                                                                                    new Point(vm.DotSize * 3, 0)
                                                                                }));
			squareTemplate.VisualTree = squareFactory;
			return squareTemplate;
		}

		#endregion

		/// <summary>
		/// ScatterChart点が左ボタン押下時に情報を保持する．
		/// </summary>
		private void HighDensityScatter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Snapshots the point currently under the pointer, as last set by the StackPanel
			// DataContext handler.
			p2 = p;
		}

		/// <summary>
		/// ScatterChart点が左ボタン押下後に解除後PointClickを呼び出す．
		/// </summary>
		private void HighDensityScatter_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// A click counts only if the point held at press time is an ObjectData or
			// ObjectTrackingData with a non-zero ID; the handler then passes p, the point held at
			// release time, and every other case raises PointClick with null.
			if (p2 != null && (p2 is ObjectData || p2 is ObjectTrackingData))
			{
				//IDが0だったら無視する
				if ((Int64)p2.DataDic["ID"] != 0)
				{
					PointClick(ViewModel, p);
					return;
				}
			}

			PointClick(ViewModel, null);
		}


		/// <summary>
		/// ScatterChartの点がアタッチされた時のイベント．
		/// </summary>
		private void StackPanel_HighDensityScatter_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Sets p to the IFeatureData behind the StackPanel, or to null when the panel has no
			// data context or its Item is not IFeatureData.
			if ((sender as StackPanel).DataContext == null)
			{
				p = null;
				return;
			}
			// The panel's DataContext is an Infragistics DataContext wrapping the bound item.
			object o = ((sender as StackPanel).DataContext as DataContext).Item;
			if (o != null && o is IFeatureData)
			{
				p = (IFeatureData)o;
				return;
			}
			else
			{
				p = null;
			}
		}

		/// <summary>
		/// スキャッタープロットのチャートのウインドウが変更された場合数値に変更内容を反映する．
		/// </summary>
		private void xamDataChart_WindowRectChanged(object sender, RectChangedEventArgs e)
		{
			XamDataChart chart = sender as XamDataChart;

			// Forwards only real changes, so an event carrying an identical rectangle does
			// nothing.
			if (e.NewRect != e.OldRect)
			{
				WindowRectChnaged(chart, e.NewRect);
			}
		}

		/// <summary>
		/// スキャッタープロットのチャートのウインドウが変更された場合数値に変更内容を反映する．
		/// </summary>
		private void WindowRectChnaged(XamDataChart chart, Rect windowRect)
		{
			if (!canWindowsRectChange) return;

			// Axes are found by exact type, and SingleOrDefault throws if the chart holds two axes
			// of the same type.
			NumericXAxis xaxis = (NumericXAxis)(chart.Axes.Where(item => item.GetType() == typeof(NumericXAxis)).SingleOrDefault());
			NumericYAxis yaxis = (NumericYAxis)(chart.Axes.Where(item => item.GetType() == typeof(NumericYAxis)).SingleOrDefault());

			double minX, maxX, minY, maxY;

			//axisについて
			double axminX = this.ViewModel.MinAxesX;
			double axminY = this.ViewModel.MinAxesY;
			double axmaxX = this.ViewModel.MaxAxesX;
			double axmaxY = this.ViewModel.MaxAxesY;

			// With a NaN MinAxesX, the method returns before notifying the view model.
			if (Double.IsNaN(axminX)) return;

			//X軸のスケールモードによって見ている範囲がかわるため補正する．
			if (xaxis.ScaleMode == NumericScaleMode.Linear)
			{
				// Window values are fractions of the full range: with an axis from 0 to 100 and a
				// window from 0.2 to 0.5, minX is 20 and maxX is 50.
				minX = axminX + (windowRect.Left) * (axmaxX - axminX);
				maxX = axminX + (windowRect.Right) * (axmaxX - axminX);
			}
			else
			{
				// On a log axis the fraction applies to decades: an axis from 1 to 1000 with Left
				// at 1/3 gives 10^(0 + 1/3 × 3) = 10. The bounds must be positive for Math.Log to
				// give finite values.
				minX = Math.Pow(10, Math.Log(axminX, 10) + (windowRect.Left) * (Math.Log(axmaxX, 10) - Math.Log(axminX, 10)));
				maxX = Math.Pow(10, Math.Log(axminX, 10) + (windowRect.Right) * (Math.Log(axmaxX, 10) - Math.Log(axminX, 10)));
			}
			//Y軸のスケールモードによって見ている範囲がかわるため補正する．
			if (yaxis.ScaleMode == NumericScaleMode.Linear)
			{
				// The window's Top is 0 at the top of the plot while Y values grow upward, so the
				// fractions are flipped: a range of 0 to 100 with Top 0.1 and Bottom 0.4 gives
				// minY 60 and maxY 90.
				minY = axminY + (1.0 - windowRect.Bottom) * (axmaxY - axminY);
				maxY = axminY + (1.0 - windowRect.Top) * (axmaxY - axminY);
			}
			else
			{
				minY = Math.Pow(10, Math.Log(axminY, 10) + (1.0 - windowRect.Bottom) * (Math.Log(axmaxY, 10) - Math.Log(axminY, 10)));
				maxY = Math.Pow(10, Math.Log(axminY, 10) + (1.0 - windowRect.Top) * (Math.Log(axmaxY, 10) - Math.Log(axminY, 10)));
			}

			//X,Yの小数点桁数の設定に応じて丸める．
			if (this.ViewModel.FeatureSettingX != null && this.ViewModel.FeatureSettingY != null)
			{
				// An axis whose feature has DecimalPlace 0 is rounded to 2 places and any other
				// axis to 10; for example, minX 12.3456 on such an axis becomes 12.35. If either
				// FeatureSetting is null, no rounding happens.
				if (this.ViewModel.FeatureSettingX.GetIFeatureInfoForGate().DecimalPlace == 0 && this.ViewModel.FeatureSettingY.GetIFeatureInfoForGate().DecimalPlace == 0)
				{
					minX = Math.Round(minX, 2);
					maxX = Math.Round(maxX, 2);
					minY = Math.Round(minY, 2);
					maxY = Math.Round(maxY, 2);
				}
				else if (this.ViewModel.FeatureSettingX.GetIFeatureInfoForGate().DecimalPlace == 0 && this.ViewModel.FeatureSettingY.GetIFeatureInfoForGate().DecimalPlace != 0)
				{
					minX = Math.Round(minX, 2);
					maxX = Math.Round(maxX, 2);
					minY = Math.Round(minY, 10);
					maxY = Math.Round(maxY, 10);
				}
				else if (this.ViewModel.FeatureSettingX.GetIFeatureInfoForGate().DecimalPlace != 0 && this.ViewModel.FeatureSettingY.GetIFeatureInfoForGate().DecimalPlace == 0)
				{
					minX = Math.Round(minX, 10);
					maxX = Math.Round(maxX, 10);
					minY = Math.Round(minY, 2);
					maxY = Math.Round(maxY, 2);
				}
				else
				{
					minX = Math.Round(minX, 10);
					maxX = Math.Round(maxX, 10);
					minY = Math.Round(minY, 10);
					maxY = Math.Round(maxY, 10);
				}
			}

			// midRect holds axis values, not fractions: its origin is at the minima and its size
			// is the two spans.
			var midRect = new Rect(minX, minY, maxX - minX, maxY - minY);

			// ViewModelに変更した値を反映．
			// ViewModelにてモデルの値が切り替わると，再度WindowRectChnagedが呼び出される．
			// canWindowsRectChangeを一時的にfalseにしておき，再呼出しを防ぐ．
			canWindowsRectChange = false;
			ViewModel.MinMaxRectChanged(midRect, windowRect);
			// Skipped on the first-load call from XamDataChart_Loaded, when the line series were
			// already built for the full range.
			if (!firstLoaded)
			{
				UpdateScatterLineSeries(minX, maxX, minY, maxY);
			}
			canWindowsRectChange = true;
		}

		/// <summary>
		/// 目盛線が設定最大値な場合目盛線を非表示とする．
		/// </summary>
		private void AxisPannel_Loaded(object sender, RoutedEventArgs e)
		{
			FrameworkElement fe = sender as FrameworkElement;

			AxisItemDataContext axisData = (sender as FrameworkElement).DataContext as AxisItemDataContext;

			StraightNumericAxisBase axis = axisData.Axis as StraightNumericAxisBase;
			// A tick label whose value equals the axis MaximumValue is collapsed, so the top tick
			// shows no label.
			if (axis.MaximumValue == (double)(Convert.ChangeType(axisData.Item, typeof(double))))
			{
				fe.Visibility = Visibility.Collapsed;
			}

			// Rotation angles come from the view model; if it is null, the labels are left
			// unrotated.
			if (ViewModel != null)
			{
				//x,y軸の設定．
				if (axis is NumericXAxis)
				{
					fe.LayoutTransform = new RotateTransform(ViewModel.AngleX);

				}
				if (axis is NumericYAxis)
				{
					fe.LayoutTransform = new RotateTransform(ViewModel.AngleY);
				}
			}
		}

		/// <summary>
		/// ScatterPlotの目盛文字を整形する．
		/// </summary>
		private void AxisText_Loaeded(object sender, RoutedEventArgs e)
		{
			AxisItemDataContext axisData = ((sender as FrameworkElement).DataContext as AxisItemDataContext);
			StraightNumericAxisBase axis = axisData.Axis as StraightNumericAxisBase;
			double a = (double)(Convert.ChangeType(axisData.Item, typeof(double)));

			TextBlock tbItem = sender as TextBlock;

			// Writes the label as the mantissa, "x10" and a superscript exponent: 12345 formats as
			// "1.2e4" and shows as 1.2x10 with a small 4, and 0.00123 shows as 1.2x10 with -3.
			string kasuu = GetKasuuValue(a);
			string sisuu = GetSisuuValue(a);
			kasuu = kasuu + "x10";

			tbItem.Inlines.Add(kasuu);

			Span span = new Span();
			span.BaselineAlignment = BaselineAlignment.Superscript;
			span.FontSize = 8;
			span.Inlines.Add(sisuu);

			tbItem.Inlines.Add(span);

		}

		private string GetKasuuValue(object value)
		{
			// Returns the part before 'e' in the "0.0e0" format, which is the mantissa rounded to
			// one decimal place.
			string valueString = ((double)Convert.ChangeType(value, typeof(double))).ToString("0.0e0");
			int pos = valueString.IndexOf('e');
			return valueString.Remove(pos);
		}

		private string GetSisuuValue(object value)
		{
			// Returns the part after 'e', the exponent, which carries a minus sign only when it is
			// negative.
			string valueString = ((double)Convert.ChangeType(value, typeof(double))).ToString("0.0e0");
			int pos = valueString.IndexOf('e');
			return valueString.Remove(0, pos + 1);
		}

		private void Canvas_MouseWheel(object sender, MouseWheelEventArgs e)
		{
		}
	}
}
