/*
 * Implements a rectangular on/off switch whose visuals follow the IsOn dependency property, which
 * binds two-way by default. A click flips IsOn. The property-changed callback then calls
 * UpdateControl, which swaps the visible on/off text, recolours the thumb, animates the track
 * background colour and slides the thumb with a TranslateTransform, and finally raises
 * SwitchChanged. Colour properties are kept in private fields and pushed to the visuals only while
 * they match the current state, so the other state's colours take effect on the next toggle. The
 * slide distance depends on ActualWidth, so the first update is made in the Loaded handler, after
 * layout.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;

namespace Welbetor.LS.ICM.Utility.WpfControlLibrary
{
    public partial class RectangleToggleSwitch : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// IsOn defaults to false and binds two-way by default, so a toggle made by clicking is
        /// written back to a bound source; every change is routed through OnIsOnChanged.
        /// </summary>
        public static readonly DependencyProperty IsOnProperty = DependencyProperty.Register(
            "IsOn", typeof(bool), typeof(RectangleToggleSwitch), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOnChanged));
        /// <summary>
        /// Holds a command for consumers to bind; this code-behind never reads it.
        /// </summary>
        public static readonly DependencyProperty SwitchCommandProperty =
            DependencyProperty.Register(
                "SwitchCommand",
                typeof(ICommand),
                typeof(RectangleToggleSwitch),
                new PropertyMetadata());

        /// <summary>
        /// Raised after the visuals have been updated for a new IsOn value, with that new value as
        /// the argument.
        /// </summary>
        public event EventHandler<bool> SwitchChanged;

        /// <summary>
        /// Has no initializer and is applied to textBlockOff only when TextOffColor is set.
        /// </summary>
        private System.Windows.Media.Color textOffColor;
        private System.Windows.Media.Color textOnColor = System.Windows.Media.Colors.Black;
        private System.Windows.Media.Color trackBackgroundColorOn = System.Windows.Media.Colors.LightSteelBlue;
        private System.Windows.Media.Color switchColorON = System.Windows.Media.Colors.GreenYellow;
        private System.Windows.Media.Color switchBorderColorON = System.Windows.Media.Colors.DimGray;
        private System.Windows.Media.Color trackBackgroundColorOff = System.Windows.Media.Colors.LightGray;
        private System.Windows.Media.Color switchColorOFF = System.Windows.Media.Colors.Gray;
        private System.Windows.Media.Color switchBorderColorOFF = System.Windows.Media.Colors.DimGray;
        private bool isStatusOnRight = true;
        /// <summary>
        /// Duration in seconds of both the track colour animation and the thumb slide; 0.03 is 30
        /// ms.
        /// </summary>
        private double animationTime = 0.03;

        public RectangleToggleSwitch()
        {
            InitializeComponent();
        }
        [System.ComponentModel.Category("RectangleToggleSwitch")]
        public string TextOn
        {
            get { return this.textBlockOn.Text.ToString(); }
            set { this.textBlockOn.Text = value; }
        }

        [System.ComponentModel.Category("RectangleToggleSwitch")]
        public System.Windows.Media.Color TextOnColor
        {
            get { return this.textOnColor; }
            set
            {
                this.textOnColor = value;
                this.textBlockOn.Foreground = new SolidColorBrush(value);
            }
        }
        [System.ComponentModel.Category("RectangleToggleSwitch")]
        public System.Windows.Media.Color TrackBackgroundColorOn
        {
            get { return this.trackBackgroundColorOn; }
            // Replaces the track brush only while on; when off, the stored colour is picked up by
            // the next UpdateControl(true).
            set
            {
                this.trackBackgroundColorOn = value;
                if (this.IsOn)
                {
                    this.borderTrack.Background = new SolidColorBrush(value);
                }
            }
        }
        [System.ComponentModel.Category("RectangleToggleSwitch")]
        public System.Windows.Media.Color SwitchColorON
        {
            get { return this.switchColorON; }
            set
            {
                this.switchColorON = value;
                if (this.IsOn)
                {
                    this.toggleSwich.Fill = new SolidColorBrush(value);
                }
            }
        }
        [System.ComponentModel.Category("RectangleToggleSwitch")]
        public System.Windows.Media.Color SwitchBorderColorON
        {
            get { return this.switchBorderColorON; }
            set
            {
                this.switchBorderColorON = value;
                if (this.IsOn)
                {
                    this.toggleSwich.Stroke = new SolidColorBrush(value);
                }
            }
        }
        [System.ComponentModel.Category("RectangleToggleSwitch")]
        public string TextOff
        {
            get { return this.textBlockOff.Text.ToString(); }
            set { this.textBlockOff.Text = value; }
        }

        [System.ComponentModel.Category("RectangleToggleSwitch")]
        public System.Windows.Media.Color TextOffColor
        {
            get { return this.textOffColor; }
            set
            {
                this.textOffColor = value;
                this.textBlockOff.Foreground = new SolidColorBrush(value);
            }
        }
        [System.ComponentModel.Category("RectangleToggleSwitch")]
        public System.Windows.Media.Color TrackBackgroundColorOff
        {
            get { return this.trackBackgroundColorOff; }
            // Mirror of the on-state setter: the brush is replaced only while off, otherwise the
            // colour waits for the next switch to off.
            set
            {
                this.trackBackgroundColorOff = value;
                if (!this.IsOn)
                {
                    this.borderTrack.Background = new SolidColorBrush(value);
                }
            }
        }
        [System.ComponentModel.Category("RectangleToggleSwitch")]
        public System.Windows.Media.Color SwitchColorOFF
        {
            get { return this.switchColorOFF; }
            set
            {
                this.switchColorOFF = value;
                if (!this.IsOn)
                {
                    this.toggleSwich.Fill = new SolidColorBrush(value);
                }
            }
        }
        [System.ComponentModel.Category("RectangleToggleSwitch")]
        public System.Windows.Media.Color SwitchBorderColorOFF
        {
            get { return this.switchBorderColorOFF; }
            set
            {
                this.switchBorderColorOFF = value;
                if (!this.IsOn)
                {
                    this.toggleSwich.Stroke = new SolidColorBrush(value);
                }
            }
        }

        [System.ComponentModel.Category("RectangleToggleSwitch")]
        public bool IsStatusOnRight
        {
            get { return this.isStatusOnRight; }
            // Redraws only after Loaded, because before layout the ActualWidth values are zero and
            // the slide distance would come out as 0.
            set
            {
                this.isStatusOnRight = value;
                if (this.IsLoaded)
                {
                    this.UpdateControl(this.IsOn);
                }
            }
        }

        [System.ComponentModel.Category("RectangleToggleSwitch")]
        public double AnimationTime
        {
            get { return this.animationTime; }
            // Read each time an animation starts, so a change affects the next toggle, not an
            // animation already running.
            set { this.animationTime = value; }
        }


        public Boolean IsOn
        {
            get { return (Boolean)GetValue(IsOnProperty); }
            set { SetValue(IsOnProperty, value); }
        }

        /// <summary>
        /// Static callback registered in the IsOn metadata; it forwards to the instance overload.
        /// </summary>
        private static void OnIsOnChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as RectangleToggleSwitch).OnIsOnChanged(args);
        }

        private void OnIsOnChanged(DependencyPropertyChangedEventArgs args)
        {
            if (args.OldValue == args.NewValue)
            {
                return;
            }

            // A frozen brush, such as one shared from a resource, cannot be animated and
            // BeginAnimation would throw; cloning gives a mutable copy that UpdateControl can
            // animate.
            if (this.borderTrack.Background != null && this.borderTrack.Background.IsFrozen)
            {
                this.borderTrack.Background = this.borderTrack.Background.CloneCurrentValue();
            }
            this.UpdateControl(this.IsOn);

            // Raised after the visual update, so handlers see the control already showing the new
            // state.
            if (this.SwitchChanged != null)
            {
                this.SwitchChanged(this, this.IsOn);
            }
        }
        
        public ICommand SwitchCommand
        {
            get { return (ICommand)GetValue(SwitchCommandProperty); }
            set { SetValue(SwitchCommandProperty, value); }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts from a fresh off-colour brush so the track has an unfrozen brush to animate;
            // UpdateControl then animates it to the colour of the current state.
            this.borderTrack.Background = new SolidColorBrush(this.trackBackgroundColorOff);
            // Done here rather than in the constructor because the slide distance needs the
            // ActualWidth values of a laid-out control.
            this.UpdateControl(this.IsOn);
        }
        private void ToggleSwitch_Changed(object sender, System.Windows.RoutedEventArgs e)
        {
            // Flipping the dependency property drives everything else through OnIsOnChanged and,
            // through the default two-way binding, updates the source.
            this.IsOn = !this.IsOn;
        }
        private void UpdateControl(bool status)
        {
            // The distance is truncated when cast to int, e.g. 39.6 becomes 39.
            double moveValue = this.GetMoveValue(status);
            if (status)
            {
                this.UpdateControl(Visibility.Visible, Visibility.Hidden,
                    this.switchColorON, this.switchBorderColorON,
                    this.trackBackgroundColorOn, (int)moveValue);
                return;
            }

            this.UpdateControl(Visibility.Hidden, Visibility.Visible,
                    this.switchColorOFF, this.switchBorderColorOFF,
                    this.trackBackgroundColorOff, (int)moveValue);
        }

        /// <summary>
        /// Applies one state. Text visibility and thumb colours change at once, while the track
        /// colour and the thumb offset animate over AnimationTime seconds. A new animation replaces
        /// the one running on the same property and starts from its current value.
        /// </summary>
        private void UpdateControl(Visibility textBlockOnVisibility, Visibility textBlockOffVisibility, Color switchColor, Color switchBorderColor, Color toTrackBackgroundColor, int moveValue)
        {
            this.textBlockOn.Visibility = textBlockOnVisibility;
            this.textBlockOff.Visibility = textBlockOffVisibility;
            this.toggleSwich.Fill = new SolidColorBrush(switchColor);
            this.toggleSwich.Stroke = new SolidColorBrush(switchBorderColor);
            
            // Animates the Color of the existing track brush rather than replacing it, so
            // Background must be non-null and unfrozen, which Loaded and OnIsOnChanged arrange.
            this.borderTrack.Background.BeginAnimation(SolidColorBrush.ColorProperty, new System.Windows.Media.Animation.ColorAnimation(toTrackBackgroundColor, TimeSpan.FromSeconds(this.AnimationTime)));
            this.translateTransform.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(moveValue, TimeSpan.FromSeconds(this.AnimationTime)));
        }

        /// <summary>
        /// Returns the thumb X offset for a state: the full free travel when the state matches the
        /// side chosen by IsStatusOnRight, otherwise 0. Example: a track 60 wide and a thumb grid
        /// 20 wide give 40 for on and 0 for off when IsStatusOnRight is true; with it false the two
        /// are swapped.
        /// </summary>
        private double GetMoveValue(bool status)
        {
            double moveValue = 0;
            if (status == this.IsStatusOnRight)
            {
                moveValue = this.borderTrack.ActualWidth - this.gridSwich.ActualWidth;
            }

            return moveValue;
        }

        private void buttonToggle_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Dims the whole control to half opacity while disabled and restores full opacity when
            // enabled.
            this.Opacity = this.IsEnabled ? 1 : 0.5;
        }


    }
}
