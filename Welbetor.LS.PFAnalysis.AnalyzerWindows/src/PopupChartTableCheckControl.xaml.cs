/*
 * A check-list popup control whose dependency properties bind two-way by default: a CheckViewModel
 * list, current-option and data flags, chart type, header and caption. Each property's change
 * callback raises PropertyChanged under the same name. The constructor makes the control itself
 * the DataContext of stackPannel, so the inner XAML binds to these properties. Opening the popup
 * asks chartTableCheckControl to update its button visibility, and closing it raises PopupClosed.
 * The toggle button is enabled only while CheckViewModelList is non-null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Welbetor.LS.PFAnalysis.InfragisticsView;
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class PopupChartTableCheckControl : UserControl, INotifyPropertyChanged
    {
        //デフォルトのCheckViewModelList用プロパティを登録
        public static readonly DependencyProperty CheckViewModelListProperty =
            DependencyProperty.Register("CheckViewModelList",
                                        typeof(List<CheckViewModel>),
                                        typeof(PopupChartTableCheckControl),
                                        new FrameworkPropertyMetadata(null,
                                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCheckViewModelList));
        /// <summary>
        /// Assigning null disables toggleButton and any non-null list enables it. Only assigning a
        /// different list instance fires the callback; adding or removing items in the same List
        /// raises nothing.
        /// </summary>
        public List<CheckViewModel> CheckViewModelList
        {
            get { return (List<CheckViewModel>)GetValue(CheckViewModelListProperty); }
            set { SetValue(CheckViewModelListProperty, value); }
        }
        /// <summary>
        /// WPF calls this static callback with the control whose value changed, and the callback
        /// hands off to the instance method that does the work.
        /// </summary>
        private static void OnCheckViewModelList(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as PopupChartTableCheckControl).OnCheckViewModelList(args);
        }
        private void OnCheckViewModelList(DependencyPropertyChangedEventArgs args)
        { 
            this.toggleButton.IsEnabled = args.NewValue != null;
            // These callbacks call PropertyChanged directly, so unlike OnPropertyChanged they
            // never go through the dispatcher; they run on the thread that set the property.
            PropertyChanged(this, new PropertyChangedEventArgs("CheckViewModelList"));
        }
        //デフォルトのIsCurrentOption用プロパティを登録
        public static readonly DependencyProperty IsCurrentOptionProperty =
            DependencyProperty.Register("IsCurrentOption",
                                        typeof(bool),
                                        typeof(PopupChartTableCheckControl),
                                        new FrameworkPropertyMetadata(false,
                                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnOnIsCurrentOptionChangedChanged));
        /// <summary>
        /// This defaults to false, and a change only raises PropertyChanged, with no other effect
        /// inside this control.
        /// </summary>
        public bool IsCurrentOption
        {
            get { return (bool)GetValue(IsCurrentOptionProperty); }
            set { SetValue(IsCurrentOptionProperty, value); }

        }
        private static void OnOnIsCurrentOptionChangedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as PopupChartTableCheckControl).OnIsCurrentOptionChanged(args);
        }
        private void OnIsCurrentOptionChanged(DependencyPropertyChangedEventArgs args)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("IsCurrentOption"));
        }

        //デフォルトのIsData用プロパティを登録
        public static readonly DependencyProperty IsDataProperty =
                DependencyProperty.Register("IsData",
                                            typeof(bool),
                                            typeof(PopupChartTableCheckControl),
                                            new FrameworkPropertyMetadata(false,
                                                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnIsDataPropertyChanged)));
        /// <summary>
        /// This defaults to false and, like IsCurrentOption, has no behaviour here beyond the
        /// notification.
        /// </summary>
        public bool IsData
        {
            get { return (bool)GetValue(IsDataProperty); }
            set { SetValue(IsDataProperty, value); }
        }

        private static void OnIsDataPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as PopupChartTableCheckControl).OnOnIsDataPropertyChangedChanged(args);
        }

        private void OnOnIsDataPropertyChangedChanged(DependencyPropertyChangedEventArgs args)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("IsData"));
        }

        //デフォルトのChartType用プロパティを登録
        public static readonly DependencyProperty ChartTypeProperty =
            DependencyProperty.Register("ChartType",
                                        typeof(int),
                                        typeof(PopupChartTableCheckControl),
                                        new FrameworkPropertyMetadata(1,
                                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnChartTypeChanged));
        /// <summary>
        /// This is stored as a plain int with a default of 1, and this control does not check the
        /// value against any range.
        /// </summary>
        public int ChartType
        {
            get { return (int)GetValue(ChartTypeProperty); }
            set { SetValue(ChartTypeProperty, value); }
        }

        private static void OnChartTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as PopupChartTableCheckControl).OnChartTypeChanged(args);
        }

        private void OnChartTypeChanged(DependencyPropertyChangedEventArgs args)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("ChartType"));
        }

        //デフォルトのHeader用プロパティを登録
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header",
                                        typeof(string),
                                        typeof(PopupChartTableCheckControl),
                                        new FrameworkPropertyMetadata("",
                                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnHeaderChanged));
        /// <summary>
        /// This defaults to an empty string rather than null.
        /// </summary>
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        private static void OnHeaderChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as PopupChartTableCheckControl).OnHeaderChanged(args);
        }

        private void OnHeaderChanged(DependencyPropertyChangedEventArgs args)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("Header"));
        }

        //デフォルトのCaption用プロパティを登録
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption",
                                        typeof(string),
                                        typeof(PopupChartTableCheckControl),
                                        new FrameworkPropertyMetadata("Current",
                                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCaptionChanged));
        /// <summary>
        /// This defaults to the text Current when no caption is bound.
        /// </summary>
        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        private static void OnCaptionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as PopupChartTableCheckControl).OnCaptionChanged(args);
        }

        private void OnCaptionChanged(DependencyPropertyChangedEventArgs args)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("Caption"));
        }

        /// <summary>
        /// The event starts with an empty handler, so popup_Closed can raise it unconditionally. A
        /// parameterless handler fits this Action, like the one in ChartBaseControl that calls
        /// CreateChart.
        /// </summary>
        public event Action PopupClosed = () => { };
        /// <summary>
        /// This runs on every opening, so chartTableCheckControl recomputes its button visibility
        /// each time and not just once.
        /// </summary>
        void Popup_Opened(object sender, EventArgs e)
        {
            this.chartTableCheckControl.UpdateButtonVisible();
        }
        void popup_Closed(object sender, EventArgs e)
        {
            this.PopupClosed();
        }

        /// <summary>
        /// This applies NonSerialized to the event's backing field, so its subscribers are left out
        /// of serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        public PopupChartTableCheckControl()
        {
            this.InitializeComponent();
            // Only stackPannel gets the control as its DataContext, so the control's own
            // DataContext is still inherited from its parent for the outer bindings.
            this.stackPannel.DataContext = this;
        }
        /// <summary>
        /// On a background thread with an Application present, the event is posted with BeginInvoke
        /// and raised later. On any other thread, or with no Application, it is raised at once on
        /// the caller.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            //非同期処理に対してもバインドするため必要
            if (Application.Current != null && System.Threading.Thread.CurrentThread.IsBackground)
            {
                Action action = () => { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)); };
                Application.Current.Dispatcher.BeginInvoke(action);
            }
            else
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

    }
}
