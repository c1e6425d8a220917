/*
 * Implements a pill-style toggle switch with a circle that slides along a track, on/off labels and
 * a status lamp colour. The IsOn setter does all state work. It picks labels, circle colours,
 * track colours and the target offset, sets the track to the other state's colour and animates it
 * to the new one, and slides the circle. It then records Status, OnOffParameter and the dependency
 * value before raising SwitchedChanged. Changes that arrive through bindings or SetValue reach
 * property-changed callbacks that re-enter the CLR setters, so the same visual logic runs. The
 * private Status flag, not the dependency value, decides whether a set is a real change, which
 * stops that re-entry from looping.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.ComponentModel;

namespace Welbetor.LS.ICM.Utility.WpfControlLibrary
{
    /// <summary>
    /// ToggleSwitch.xaml の相互作用ロジック
    /// </summary>
    public partial class ToggleSwitch : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Defaults to orange. Changes made through binding or SetValue reach OnStatusLampProperty,
        /// which re-runs the CLR setter so the circle is repainted.
        /// </summary>
        public static readonly DependencyProperty StatusLampProperty =
            DependencyProperty.Register(
                "StatusLamp",
                typeof(Color),
                typeof(ToggleSwitch),
                new FrameworkPropertyMetadata(Colors.Orange, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnStatusLampProperty));

        /// <summary>
        /// Holds "ON" or "OFF" after each state change made by the IsOn setter.
        /// </summary>
        public static readonly DependencyProperty OnOffParameterProperty =
          DependencyProperty.Register(
              "OnOffParameter",
              typeof(string),
              typeof(ToggleSwitch),
              new PropertyMetadata(OnOnOffParameterProperty));

        /// <summary>
        /// Two-way by default, so a click-driven toggle flows back to a bound source;
        /// OnIsOnProperty routes external changes into the IsOn setter.
        /// </summary>
        public static readonly DependencyProperty IsOnProperty =
          DependencyProperty.Register(
              "IsOn",
              typeof(bool),
              typeof(ToggleSwitch),
              new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOnProperty));
        /// <summary>
        /// Kept for binding together with SwitchCommandParameter; this code-behind does not read
        /// either of them.
        /// </summary>
        public static readonly DependencyProperty SwitchCommandProperty =
          DependencyProperty.Register(
              "SwitchCommand",
              typeof(ICommand),
              typeof(ToggleSwitch),
              new PropertyMetadata());
        public static readonly DependencyProperty SwitchCommandParameterProperty =
            DependencyProperty.Register(
                "SwitchCommandParameter",
                typeof(string),
                typeof(ToggleSwitch),
                new PropertyMetadata());

        /// <summary>
        /// Hold the on-state and off-state circle offsets, captured once in the constructor from
        /// the markup's initial values before any animation moves the transform.
        /// </summary>
        private readonly double borderTrackCornerRadius;
        private readonly double translateTransformX;
        private System.Windows.Media.Color txtOnColor = System.Windows.Media.Colors.Black;
        private System.Windows.Media.Color txtOffColor = System.Windows.Media.Colors.Black;
        /// <summary>
        /// Both track colours start as LightGray, so until one of them is changed the track colour
        /// does not differ between states.
        /// </summary>
        private System.Windows.Media.Color trackBackgroundColorOn = System.Windows.Media.Colors.LightGray;
        private System.Windows.Media.Color trackBackgroundColorOff = System.Windows.Media.Colors.LightGray;
        private System.Windows.Media.Color circleBackgroundColorON = System.Windows.Media.Colors.Orange;
        private System.Windows.Media.Color circleBackgroundColorOFF = System.Windows.Media.Colors.Gray;
        private System.Windows.Media.Color circleBorderColorON = System.Windows.Media.Colors.DimGray;
        private System.Windows.Media.Color circleBorderColorOFF = System.Windows.Media.Colors.DimGray;


        /// <summary>
        /// ステータスランプ色が変更されるときに発生するイベント
        /// </summary>
        public event EventHandler<EventArgs> StatusLampChanged;
        /// <summary>
        /// トグルスイッチ状態が変更されるときに発生するイベント
        /// </summary>
        public event EventHandler<EventArgs> SwitchedChanged;

        /// <summary>
        /// スイッチ ○ のアニメーション時間
        /// </summary>
        [System.ComponentModel.Category("ToggleSwitch")]
        [Description("スイッチ ○ のアニメーション時間")]
        public double AnimaTimeSpan { get; set; } = 0.25;


        public ToggleSwitch()
        {
            InitializeComponent();
            // Status is false at this point, so the off label shows and the on label is hidden,
            // matching the IsOn default.
            this.lblOn.Visibility = this.Status ? Visibility.Visible : Visibility.Hidden;
            this.lblOff.Visibility = this.Status ? Visibility.Hidden : Visibility.Visible;

            // The on-state offset is the track's top-right corner radius plus 2; for a radius of
            // 10 the circle slides to X = 12.
            this.borderTrackCornerRadius = this.borderTrack.CornerRadius.TopRight + 2;
            // The off-state offset is the X the transform has in the markup, so switching off
            // restores the initial position.
            this.translateTransformX = this.translateTransform.X;
        }
        /// <summary>
        /// スイッチボタン CLICK イベントハンドラ
        /// </summary>
        private void ToggleSwitch_Changed(object sender, RoutedEventArgs e)
        {
            // Toggling through the CLR property runs the full visual update in the setter.
            this.IsOn = !this.IsOn;
        }

        /// <summary>
        /// ボタン使用可否の変更イベントハンドラ
        /// </summary>
        private void Root_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Disabled controls are dimmed to the shared opacity used by VisualEffectClass.
            VisualEffectClass.SetEnableDisableOpacityValue(sender);
        }


        /// <summary>
        /// ステータスランプ色
        /// </summary>
        public Color StatusLamp
        {
            get => (Color)this.GetValue(StatusLampProperty);
            set
            {
                // Painted before the value is stored, so the lamp colour overrides the circle's
                // state colour until the next toggle repaints it.
                this.ellipseToggle.Fill = new SolidColorBrush(value);
                this.SetValue(StatusLampProperty, value);
                this.OnStatusLampChanged(EventArgs.Empty);
            }
        }
        /// <param name="dep">変更された依存関係プロパティを含むクラスへの参照。 </param>
        /// <param name="e">依存関係プロパティの有効/無効状態が変わったときに、使われるステータス情報。</param>
        private static void OnStatusLampProperty(DependencyObject dep, DependencyPropertyChangedEventArgs e)
        {
            // Runs after the dependency value has already changed. Calling the setter with that
            // same value repaints the circle and raises StatusLampChanged, while the inner
            // SetValue causes no further callback because the value is unchanged.
            ToggleSwitch wnd = dep as ToggleSwitch;
            if (wnd != null)
            {
                Color color = wnd.StatusLamp;
                // The current lamp colour is also mirrored into the ellipse's Tag.
                wnd.ellipseToggle.Tag = wnd.StatusLamp;
                wnd.StatusLamp = color;
            }
        }
        [Browsable(true)]
        [Description("ステータスランプ色が変更されるときに発生するイベント")]
        protected virtual void OnStatusLampChanged(EventArgs e)
        {
            if (this.StatusLampChanged != null)
            {
                this.StatusLampChanged(this, e);
            }
        }
        /// <summary>
        /// スイッチON 状態の表示テキスト
        /// </summary>
        [System.ComponentModel.Category("ToggleSwitch")]
        [Description("スイッチON 状態の表示テキスト")]
        public string TxtOn
        {
            get { return this.lblOn.Content.ToString(); }
            set { this.lblOn.Content = value; }
        }
        /// <summary>
        /// スイッチON 状態の表示テキスト文字色
        /// </summary>
        [System.ComponentModel.Category("ToggleSwitch")]
        [Description("スイッチON 状態の表示テキスト文字色")]
        public System.Windows.Media.Color TxtOnColor
        {
            get { return this.txtOnColor; }
            set
            {
                this.txtOnColor = value;
                this.lblOn.Foreground = new SolidColorBrush(value);
            }
        }
        /// <param name="dep">変更された依存関係プロパティを含むクラスへの参照。 </param>
        /// <param name="e">依存関係プロパティの有効/無効状態が変わったときに、使われるステータス情報。</param>
        private static void OnOnOffParameterProperty(DependencyObject dep, DependencyPropertyChangedEventArgs e)
        {
            ToggleSwitch wnd = dep as ToggleSwitch;
            if (wnd != null)
            {
                // Re-assigning the value it already holds leaves the property unchanged, so no
                // further callback follows.
                string OnOff = wnd.OnOffParameter;
                wnd.OnOffParameter = OnOff;
            }
        }
        /// <summary>
        /// スイッチ状態のカスタム情報
        /// </summary>
        public string OnOffParameter
        {
            get => (string)this.GetValue(OnOffParameterProperty);
            set
            {
                this.SetValue(OnOffParameterProperty, value);
            }
        }

        /// <summary>
        /// スイッチOFF 状態の表示テキスト
        /// </summary>
        [System.ComponentModel.Category("ToggleSwitch")]
        [Description("スイッチOFF 状態の表示テキスト")]
        public string TxtOff
        {
            get { return this.lblOff.Content.ToString(); }
            set { this.lblOff.Content = value; }
        }
        /// <summary>
        /// スイッチOFF 状態の表示テキスト文字色
        /// </summary>
        [System.ComponentModel.Category("ToggleSwitch")]
        [Description("スイッチON 状態の表示テキスト文字色")]
        public System.Windows.Media.Color TxtOffColor
        {
            get => this.txtOffColor;
            set
            {
                this.txtOffColor = value;
                this.lblOff.Foreground = new SolidColorBrush(value);
            }
        }
        /// <summary>
        /// スイッチON 状態の背景色
        /// </summary>
        [System.ComponentModel.Category("ToggleSwitch")]
        [Description("スイッチON 状態の背景色")]
        public System.Windows.Media.Color TrackBackgroundColorOn
        {
            get => this.trackBackgroundColorOn;
            set
            {
                this.trackBackgroundColorOn = value;
                // Replaces the track brush only while on; otherwise the colour is used the next
                // time the IsOn setter switches to on.
                if (this.IsOn)
                {
                    this.borderTrack.Background = new SolidColorBrush(value);
                }
            }
        }
        /// <summary>
        /// スイッチOFF 状態の背景色
        /// </summary>
        [System.ComponentModel.Category("ToggleSwitch")]
        [Description("スイッチOFF 状態の背景色")]
        public System.Windows.Media.Color TrackBackgroundColorOff
        {
            get => this.trackBackgroundColorOff;
            set
            {
                this.trackBackgroundColorOff = value;
                // Replaces the track brush only while off; otherwise the colour is used the next
                // time the IsOn setter switches to off.
                if (!this.IsOn)
                {
                    this.borderTrack.Background = new SolidColorBrush(value);
                }
            }
        }
        /// <summary>
        /// スイッチボタン ○ ON 状態の色
        /// </summary>
        [System.ComponentModel.Category("ToggleSwitch")]
        [Description("スイッチボタン ○ ON 状態の色")]
        public System.Windows.Media.Color CircleBackgroundColorON
        {
            get => this.circleBackgroundColorON;
            set
            {
                this.circleBackgroundColorON = value;
                // Repaints the circle at once whatever the current state; the IsOn setter applies
                // each state's own colour on the next toggle.
                this.ellipseToggle.Fill = new SolidColorBrush(value);
            }
        }
        /// <summary>
        /// スイッチボタン ○ OFF 状態の色
        /// </summary>
        [System.ComponentModel.Category("ToggleSwitch")]
        [Description("スイッチボタン ○ OFF 状態の色")]
        public System.Windows.Media.Color CircleBackgroundColorOFF
        {
            get => this.circleBackgroundColorOFF;
            set
            {
                this.circleBackgroundColorOFF = value;
                this.ellipseToggle.Fill = new SolidColorBrush(value);
            }
        }
        /// <summary>
        /// スイッチボタン ◎ ON 状態の枠の色
        /// </summary>
        [System.ComponentModel.Category("ToggleSwitch")]
        [Description("スイッチボタン ◎ ON 状態の枠の色")]
        public System.Windows.Media.Color CircleBorderColorON
        {
            get => this.circleBorderColorON;
            set
            {
                this.circleBorderColorON = value;
                // Like the fill colours, both border setters restroke the circle at once
                // regardless of state; the IsOn setter reapplies the state's border on the next
                // toggle.
                this.ellipseToggle.Stroke = new SolidColorBrush(value);
            }
        }
        /// <summary>
        /// スイッチボタン ◎ OFF 状態の枠の色
        /// </summary>
        [System.ComponentModel.Category("ToggleSwitch")]
        [Description("スイッチボタン ◎ OFF 状態の枠の色")]
        public System.Windows.Media.Color CircleBorderColorOFF
        {
            get =>  this.circleBorderColorOFF;
            set
            {
                this.circleBorderColorOFF = value;
                this.ellipseToggle.Stroke = new SolidColorBrush(value);
            }
        }
        /// <summary>
        /// スイッチ ○ の状態設定
        /// </summary>
        [System.ComponentModel.Category("ToggleSwitch")]
        [Description("スイッチ ○ の状態設定")]
        public bool IsOn
        {
            get => (bool)this.GetValue(IsOnProperty);
            set
            {
                // Compares against Status rather than the dependency value. When a binding changes
                // the property, the dependency value is already new but Status is still old, so
                // the update runs. A repeated value returns here with no visual work and no event.
                if (value == this.Status)
                {
                    return;
                }

                Visibility lblOnVisibility, lblOffVisibility;
                Color circleBackgroundColorToggle;
                Color circleBorderColorToggle;
                Color trackColor;
                Color circleColor;
                double translateTransformXTo;

                if (value)
                {
                    lblOnVisibility = Visibility.Visible;
                    lblOffVisibility = Visibility.Hidden;
                    circleBackgroundColorToggle = this.circleBackgroundColorON;
                    circleBorderColorToggle = this.circleBorderColorON;
                    trackColor = this.trackBackgroundColorOff;
                    circleColor = this.trackBackgroundColorOn;
                    // On slides the circle to the corner-radius offset; off returns it to the
                    // offset captured at construction.
                    translateTransformXTo = this.borderTrackCornerRadius;
                }
                else
                {
                    lblOnVisibility = Visibility.Hidden;
                    lblOffVisibility = Visibility.Visible;
                    circleBackgroundColorToggle = this.circleBackgroundColorOFF;
                    circleBorderColorToggle = this.circleBorderColorOFF;
                    trackColor = this.trackBackgroundColorOn;
                    circleColor = this.trackBackgroundColorOff;
                    translateTransformXTo = this.translateTransformX;
                }

                this.lblOn.Visibility = lblOnVisibility;
                this.lblOff.Visibility = lblOffVisibility;
                this.ellipseToggle.Fill = new SolidColorBrush(circleBackgroundColorToggle);
                this.ellipseToggle.Stroke = new SolidColorBrush(circleBorderColorToggle);
                // The track is first set to the opposite state's colour and then animated to this
                // state's colour, giving a fade from old to new over AnimaTimeSpan seconds.
                this.borderTrack.Background = new SolidColorBrush(trackColor);
                this.borderTrack.Background.BeginAnimation(SolidColorBrush.ColorProperty,
                    new ColorAnimation(circleColor, TimeSpan.FromSeconds(this.AnimaTimeSpan)));
                this.translateTransform.BeginAnimation(TranslateTransform.XProperty,
                    new DoubleAnimation(translateTransformXTo, TimeSpan.FromSeconds(this.AnimaTimeSpan)));
                // Status must change before SetValue. SetValue triggers OnIsOnProperty, which
                // calls this setter again, and the check above must then see no change and return,
                // or the animations and the event would run twice.
                this.Status = value;
                // The OnOffParameter callback re-sets this same value and does nothing more.
                this.OnOffParameter = value ? "ON" : "OFF";

                this.SetValue(IsOnProperty, value);
                //状態変更イベント発信
                OnIsOnChanged(EventArgs.Empty);
            }
        }
        /// <param name="dep">変更された依存関係プロパティを含むクラスへの参照。 </param>
        /// <param name="e">依存関係プロパティの有効/無効状態が変わったときに、使われるステータス情報。</param>
        private static void OnIsOnProperty(DependencyObject dep, DependencyPropertyChangedEventArgs e)
        {
            // Runs when IsOn changes through binding, style or SetValue. The dependency value is
            // already new, so passing it to the setter performs the visual update and raises
            // SwitchedChanged; when the change came from the setter itself, Status already matches
            // and the re-entry returns at once. The button's Tag mirrors the state.
            ToggleSwitch wnd = dep as ToggleSwitch;
            if (wnd != null)
            {
                bool isOn = wnd.IsOn;
                wnd.buttonToggle.Tag = wnd.IsOn;
                wnd.IsOn = isOn;
            }
        }
        [Browsable(true)]
        [Description("トグルスイッチ状態が変更されるときに発生するイベント")]
        protected virtual void OnIsOnChanged(EventArgs e)
        {
            if (this.SwitchedChanged != null)
            {
                this.SwitchedChanged(this, e);
            }
        }
        /// <summary>
        /// Last state the visuals were updated for. It starts false to match the IsOn default and
        /// guards the setter against repeated or re-entrant sets.
        /// </summary>
        private bool Status { get; set; }


        public ICommand SwitchCommand
        {
            get { return (ICommand)GetValue(SwitchCommandProperty); }
            set { SetValue(SwitchCommandProperty, value); }
        }
        public string SwitchCommandParameter
        {
            get { return (string)GetValue(SwitchCommandParameterProperty); }
            set { SetValue(SwitchCommandParameterProperty, value); }
        }

    }
}
