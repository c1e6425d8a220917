/*
 * Hosts a user control whose dependency properties hold one contrast item's settings: an index, an
 * enabled flag, an auto-adjust flag, a chosen range from MinValue to MaxValue kept inside outer
 * bounds Min and Max, and a display color. Each property binds two-way by default, and each change
 * callback writes the new value back, clamping it first for the chosen range. Changes to IsAuto,
 * MinValue, MaxValue and Color raise the parameterless ContrastChanged event so a listener can
 * react. MinValue, MaxValue, Min and Max also raise PropertyChanged for the control's own XAML,
 * whose main panel uses the control as its data context.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    public partial class ContrastItemControl : UserControl, INotifyPropertyChanged
    {
        #region プロパティ
        /// <summary>
        /// Defaults to 0; its change callback only stores the value and raises neither
        /// ContrastChanged nor PropertyChanged.
        /// </summary>
        public static readonly DependencyProperty NumberProperty =
                DependencyProperty.Register("Number", typeof(Int32), typeof(ContrastItemControl),
                                             new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                           new PropertyChangedCallback(OnNumberChanged)));

        public Int32 Number
        {
            get { return (Int32)GetValue(NumberProperty); }
            set { SetValue(NumberProperty, value); }
        }

        /// <summary>
        /// Every static callback here has the same shape: WPF passes the instance whose property
        /// changed, which for these registrations is a ContrastItemControl, and the instance
        /// overload does the work.
        /// </summary>
        private static void OnNumberChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var ctl = obj as ContrastItemControl;
            ctl.OnNumberChanged(args);
        }

        private void OnNumberChanged(DependencyPropertyChangedEventArgs args)
        {
            this.Number = (Int32)args.NewValue;
        }

        /// <summary>
        /// 描画
        /// </summary>
        public static readonly DependencyProperty IsEnableProperty =
                DependencyProperty.Register("IsEnable", typeof(Boolean), typeof(ContrastItemControl),
                                             new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                           new PropertyChangedCallback(OnIsEnableChanged)));

        /// <summary>
        /// Defaults to true; like Number, a change is only stored back, with no ContrastChanged or
        /// PropertyChanged.
        /// </summary>
        public Boolean IsEnable
        {
            get { return (Boolean)GetValue(IsEnableProperty); }
            set { SetValue(IsEnableProperty, value); }
        }

        private static void OnIsEnableChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var ctl = obj as ContrastItemControl;
            ctl.OnIsEnableChanged(args);
        }

        private void OnIsEnableChanged(DependencyPropertyChangedEventArgs args)
        {
            this.IsEnable = (Boolean)args.NewValue;
        }

        /// <summary>
        /// 視認性調整対象フラグ
        /// </summary>
        public static readonly DependencyProperty IsAutoProperty =
                DependencyProperty.Register("IsAuto", typeof(Boolean), typeof(ContrastItemControl),
                                             new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                           new PropertyChangedCallback(OnIsAutoChanged)));

        public Boolean IsAuto
        {
            get { return (Boolean)GetValue(IsAutoProperty); }
            set { SetValue(IsAutoProperty, value); }
        }

        private static void OnIsAutoChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var ctl = obj as ContrastItemControl;
            ctl.OnIsAutoChanged(args);
        }

        /// <summary>
        /// Among the flags, only IsAuto raises ContrastChanged when it changes.
        /// </summary>
        private void OnIsAutoChanged(DependencyPropertyChangedEventArgs args)
        {
            this.IsAuto = (Boolean)args.NewValue;
            this.ContrastChanged.Invoke();
        }

        /// <summary>
        /// 最小値
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
                DependencyProperty.Register("MinValue", typeof(Decimal), typeof(ContrastItemControl),
                                             new FrameworkPropertyMetadata(0M, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                           new PropertyChangedCallback(OnMinValueChanged)));

        /// <summary>
        /// 最小値
        /// </summary>
        public Decimal MinValue
        {
            get { return (Decimal)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        private static void OnMinValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var ctl = obj as ContrastItemControl;
            ctl.OnMinValueChanged(args);
        }

        /// <summary>
        /// Clamps the requested lower bound first against MaxValue, then against Min; the second
        /// branch uses Math.Min, so the result stays at or below MaxValue even when Min is above
        /// it. Example with Min=0 and MaxValue=1000: 1500 becomes 1000, -5 becomes 0, and 300 stays
        /// 300.
        /// </summary>
        private void OnMinValueChanged(DependencyPropertyChangedEventArgs args)
        {
            Decimal txt = (Decimal)args.NewValue;
            if (txt > this.MaxValue)
            {
                txt = this.MaxValue;
            }
            else if (txt < this.Min)
            {
                txt = Math.Min(this.Min, this.MaxValue);
            }
            // When the clamped value differs from the incoming one, writing it runs this callback
            // again with the clamped value, which passes unchanged, so listeners can see
            // PropertyChanged and ContrastChanged twice; an unchanged value raises no further
            // callback.
            this.MinValue = txt;
            this.OnPropertyChanged("MinValue");
            this.ContrastChanged.Invoke();
        }

        /// <summary>
        /// 最大値
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
                DependencyProperty.Register("MaxValue", typeof(Decimal), typeof(ContrastItemControl),
                                             new FrameworkPropertyMetadata(65535M, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                           new PropertyChangedCallback(OnMaxValueChanged)));

        public Decimal MaxValue
        {
            get { return (Decimal)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        private static void OnMaxValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var ctl = obj as ContrastItemControl;
            ctl.OnMaxValueChanged(args);
        }

        /// <summary>
        /// Mirrors the MinValue clamp: first against MinValue, then against Max, with Math.Max
        /// keeping the result at or above MinValue. Example with MinValue=100 and Max=65535: 50
        /// becomes 100, 70000 becomes 65535, and 2000 stays 2000.
        /// </summary>
        private void OnMaxValueChanged(DependencyPropertyChangedEventArgs args)
        {
            Decimal txt = (Decimal)args.NewValue;
            if (txt < this.MinValue)
            {
                txt = this.MinValue;
            }
            else if (txt > this.Max)
            {
                txt = Math.Max(this.Max, this.MinValue);
            }
            this.MaxValue = txt;
            this.OnPropertyChanged("MaxValue");
            this.ContrastChanged.Invoke();
        }

        /// <summary>
        /// 最小値
        /// </summary>
        public static readonly DependencyProperty MinProperty =
                DependencyProperty.Register("Min", typeof(Decimal), typeof(ContrastItemControl),
                                             new FrameworkPropertyMetadata(0M, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                           new PropertyChangedCallback(OnMinChanged)));

        /// <summary>
        /// 最小値
        /// </summary>
        public Decimal Min
        {
            get { return (Decimal)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        private static void OnMinChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var ctl = obj as ContrastItemControl;
            ctl.OnMinChanged(args);
        }

        /// <summary>
        /// Changing the outer lower bound raises PropertyChanged only; an existing MinValue or
        /// MaxValue is not re-clamped, and ContrastChanged is not raised.
        /// </summary>
        private void OnMinChanged(DependencyPropertyChangedEventArgs args)
        {
            this.Min = (Decimal)args.NewValue;
            this.OnPropertyChanged("Min");
        }

        /// <summary>
        /// 最大値
        /// </summary>
        public static readonly DependencyProperty MaxProperty =
                DependencyProperty.Register("Max", typeof(Decimal), typeof(ContrastItemControl),
                                             new FrameworkPropertyMetadata(65535M, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                           new PropertyChangedCallback(OnMaxChanged)));

        public Decimal Max
        {
            get { return (Decimal)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        private static void OnMaxChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var ctl = obj as ContrastItemControl;
            ctl.OnMaxChanged(args);
        }

        /// <summary>
        /// As with Min, the outer upper bound does not re-clamp MaxValue and does not raise
        /// ContrastChanged.
        /// </summary>
        private void OnMaxChanged(DependencyPropertyChangedEventArgs args)
        {
            this.Max = (Decimal)args.NewValue;
            this.OnPropertyChanged("Max");
        }

        /// <summary>
        /// Defaults to gray; setting the same color again runs no callback, because WPF calls it
        /// only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
                DependencyProperty.Register("Color", typeof(Color), typeof(ContrastItemControl),
                                             new FrameworkPropertyMetadata(Colors.Gray, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                           new PropertyChangedCallback(OnColorChanged)));

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        private static void OnColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var ctl = obj as ContrastItemControl;
            ctl.OnColorChanged(args);
        }

        private void OnColorChanged(DependencyPropertyChangedEventArgs args)
        {
            this.Color = (Color)args.NewValue;
            this.ContrastChanged.Invoke();
        }

        /// <summary>
        /// Starts with an empty handler, so the Invoke calls in the callbacks have a target even
        /// before any subscriber attaches.
        /// </summary>
        public event Action ContrastChanged = () => { };
        #endregion

        public ContrastItemControl()
        {
            InitializeComponent();

            // Setting the inner panel's DataContext, rather than the control's own, lets the XAML
            // bind to these properties. The control's own DataContext stays inherited from its
            // parent, so outside bindings to Number or MinValue still resolve.
            mainPanel.DataContext = this;
        }

        #region コントロール処理機能

        #region Buttonクリック
        /// <summary>
        /// Each color handler assigns a fixed color, which goes through OnColorChanged and raises
        /// ContrastChanged.
        /// </summary>
        private void Button_Color_Red_Click(object sender, RoutedEventArgs e)
        {
            this.Color = Colors.Red;
        }
        private void Button_Color_Green_Click(object sender, RoutedEventArgs e)
        {
            this.Color = Colors.Green;
        }
        private void Button_Color_Blue_Click(object sender, RoutedEventArgs e)
        {
            this.Color = Colors.Blue;
        }
        private void Button_Color_Gray_Click(object sender, RoutedEventArgs e)
        {
            this.Color = Colors.Gray;
        }
        private void Button_Color_Yellow_Click(object sender, RoutedEventArgs e)
        {
            this.Color = Colors.Yellow;
        }
        private void Button_Color_Cyan_Click(object sender, RoutedEventArgs e)
        {
            this.Color = Colors.Cyan;
        }
        private void Button_Color_Magenta_Click(object sender, RoutedEventArgs e)
        {
            this.Color = Colors.Magenta;
        }
        #endregion
        #endregion

        /// <summary>
        /// Raises PropertyChanged on the calling thread. When an application exists and the caller
        /// is a background thread, the raise is instead queued on the application's dispatcher and
        /// happens later.
        /// </summary>
        public void OnPropertyChanged(String name)
        {
            if (Application.Current != null && System.Threading.Thread.CurrentThread.IsBackground)
            {
                Action action = () => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
                Application.Current.Dispatcher.BeginInvoke(action, null);
            }
            else
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// NonSerialized on the backing field keeps subscribers out of any serialization of the
        /// control; the empty initial handler lets the synchronous branch invoke without a null
        /// check.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = (sender, arg) => { };
    }
}
