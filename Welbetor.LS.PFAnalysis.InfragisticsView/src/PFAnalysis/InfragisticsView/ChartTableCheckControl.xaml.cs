/*
 * A user control that lets the user check a list of CheckViewModel items. Its dependency
 * properties bind two-way by default, and each change callback re-raises INotifyPropertyChanged
 * under the same name, because groupBox binds to the control itself. IsCurrent is recomputed after
 * every check change and is true exactly when no item is checked. Buttons check all items, clear
 * all items, or check a start/step/count pattern. When IsData is set and ChartType is 23, a
 * checkbox click leaves at most the clicked caption checked, and IsButtonVisible turns false.
 */
using PFUtility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// ChartTableCheckControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ChartTableCheckControl : UserControl, INotifyPropertyChanged
    {
        public List<CheckViewModel> CheckViewModelList
        {
            get { return (List<CheckViewModel>)GetValue(CheckViewModelListProperty); }
            set  { SetValue(CheckViewModelListProperty, value); }
        }
        public static readonly DependencyProperty CheckViewModelListProperty = DependencyProperty.Register("CheckViewModelList", typeof(List<CheckViewModel>), typeof(ChartTableCheckControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnCheckViewModelList)));

        private static void OnCheckViewModelList(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ChartTableCheckControl).OnCheckViewModelList(args);
        }
        private void OnCheckViewModelList(DependencyPropertyChangedEventArgs args)
        {
            // DataCount is derived from the list, so it is notified along with the list.
            PropertyChanged(this, new PropertyChangedEventArgs("CheckViewModelList"));
            PropertyChanged(this, new PropertyChangedEventArgs("DataCount"));

            // A null list leaves IsCurrent unchanged; an empty list sets it to true, since All
            // over no items is true.
            if (args.NewValue != null)
            {
                IsCurrent = CheckViewModelList.All(item => !item.IsChecked);
            }
        }
        

        public bool IsCurrentOption
        {
            get { return (bool)GetValue(IsCurrentOptionProperty); }
            set { SetValue(IsCurrentOptionProperty, value); }
        }
        public static readonly DependencyProperty IsCurrentOptionProperty = DependencyProperty.Register("IsCurrentOption", typeof(bool), typeof(ChartTableCheckControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnOnIsCurrentOptionChangedChanged)));

        private static void OnOnIsCurrentOptionChangedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ChartTableCheckControl).OnIsCurrentOptionChanged(args);
        }
        private void OnIsCurrentOptionChanged(DependencyPropertyChangedEventArgs args)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("IsCurrentOption"));
        }
        

        public bool IsData
        {
            get { return (bool)GetValue(IsDataProperty); }
            set { SetValue(IsDataProperty, value); }
        }
        public static readonly DependencyProperty IsDataProperty = DependencyProperty.Register("IsData", typeof(bool), typeof(ChartTableCheckControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnIsDataPropertyChanged)));

        private static void OnIsDataPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ChartTableCheckControl).OnOnIsDataPropertyChangedChanged(args);
        }
        private void OnOnIsDataPropertyChangedChanged(DependencyPropertyChangedEventArgs args)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("IsData"));
        }
        

        public int ChartType
        {
            get { return (int)GetValue(ChartTypeProperty); }
            set { SetValue(ChartTypeProperty, value); }
        }
        /// <summary>
        /// ChartType defaults to 1; the value 23 switches the control to single selection and hides
        /// the buttons.
        /// </summary>
        public static readonly DependencyProperty ChartTypeProperty = DependencyProperty.Register("ChartType", typeof(int), typeof(ChartTableCheckControl), new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnChartTypeChanged)));

        private static void OnChartTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ChartTableCheckControl).OnChartTypeChanged(args);
        }
        private void OnChartTypeChanged(DependencyPropertyChangedEventArgs args)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("ChartType"));
            // IsButtonVisible reads ChartType, so its binding is refreshed here.
            PropertyChanged(this, new PropertyChangedEventArgs("IsButtonVisible"));
        }
        

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(ChartTableCheckControl), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnHeaderChanged)));

        private static void OnHeaderChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ChartTableCheckControl).OnHeaderChanged(args);
        }
        private void OnHeaderChanged(DependencyPropertyChangedEventArgs args)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("Header"));
        }


        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(ChartTableCheckControl), new FrameworkPropertyMetadata("Current", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnCaptionChanged)));

        private static void OnCaptionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ChartTableCheckControl).OnCaptionChanged(args);
        }
        private void OnCaptionChanged(DependencyPropertyChangedEventArgs args)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("Caption"));
        }

        /// <summary>
        /// The empty-lambda initializer lets PropertyChanged be invoked without a null check;
        /// NonSerialized on the field keeps the delegate out of serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = (sender, arg) => { };

        public ChartTableCheckControl()
        {
            InitializeComponent();

            // Only groupBox binds to the control itself, so the control's own DataContext stays
            // inherited for outside bindings.
            groupBox.DataContext = this;
        }

        private void Button_ALL_Click(object sender, RoutedEventArgs e)
        {
            // CheckViewModelList must be set before this runs, and IsCurrent becomes false for a
            // non-empty list.
            CheckViewModelList.ForEach(item => item.IsChecked = true);
            UpdateIsCurrent();
        }

        private void Button_CLA_Click(object sender, RoutedEventArgs e)
        {
            CheckViewModelList.ForEach(item => item.IsChecked = false);
            UpdateIsCurrent();
        }

        /// <summary>
        /// Any radio toggle recomputes IsCurrent from the current check states.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            UpdateIsCurrent();
        }

        private void RadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdateIsCurrent();
        }

        private bool isCurrent = false;
        /// <summary>
        /// IsCurrent is a plain property and raises PropertyChanged on every set, even when the
        /// value is unchanged.
        /// </summary>
        public bool IsCurrent
        {
            get { return isCurrent; }
            set 
            {
                isCurrent = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsCurrent"));
            }
        }

        private void UpdateIsCurrent()
        {
            IsCurrent = CheckViewModelList.All(item => !item.IsChecked);
        }

        public void UpdateButtonVisible()
        {
            PropertyChanged(this, new PropertyChangedEventArgs("IsButtonVisible"));
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            IsCurrent = CheckViewModelList.All(item => !item.IsChecked);

            // In single-selection mode the other items are cleared after IsCurrent has already
            // been computed from the states before clearing.
            if (IsData && ChartType == 23)
            {
                CheckViewModel vm = (sender as CheckBox).DataContext as CheckViewModel;
                // Items are matched by Caption, so an item that shares the clicked item's caption
                // keeps its state.
                CheckViewModelList.Where(item => item.Caption != vm.Caption).ToList().ForEach(item => item.IsChecked = false);
            }
        }

        /// <summary>
        /// StartPoint is one-based; with the defaults 1, 5 and 10, Apply checks indices 0, 5, ...,
        /// 45.
        /// </summary>
        private int startPoint = 1;
        public int StartPoint
        {
            get { return startPoint; }
            set
            {
                startPoint = value;
                PropertyChanged(this, new PropertyChangedEventArgs("StartPoint"));
            }
        }
        private int step = 5;
        public int Step
        {
            get { return step; }
            set
            {
                step = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Step"));
            }
        }
        private int maxCount =10;
        public int MaxCount
        {
            get { return maxCount; }
            set
            {
                maxCount = value;
                PropertyChanged(this, new PropertyChangedEventArgs("MaxCount"));
            }
        }

        public int DataCount
        {
            get { return CheckViewModelList != null ? CheckViewModelList.Count : 0; }
        }

        public bool IsButtonVisible
        {
            // False only when IsData is set and ChartType is 23.
            get { return !IsData || ChartType != 23; }
        }
        
        private void Button_Apply_Click(object sender, RoutedEventArgs e)
        {
            HashSet<int> hashset = new HashSet<int>();
            for (int i = 0; i < MaxCount; i++)
            {
                // Example: StartPoint 2, Step 3, MaxCount 4 gives indices 1, 4, 7, 10; with Step 0
                // every pass adds the same index, and the set keeps one copy.
                hashset.Add((StartPoint - 1) + Step * i);
            }

            for (int i = 0; i < CheckViewModelList.Count; i++)
            {
                // Items outside the pattern are unchecked, and pattern indices past the list's end
                // have no effect.
                CheckViewModelList[i].IsChecked = hashset.Contains(i);
            }
            UpdateIsCurrent();
        }

        /// <summary>
        /// When an application exists and the caller is a background thread, the notification is
        /// queued on the dispatcher and sent later; any other thread raises it at once on itself.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (Application.Current != null && System.Threading.Thread.CurrentThread.IsBackground)
            {
                System.Action notify = () => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
                Application.Current.Dispatcher.BeginInvoke(notify);
            }
            else
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
