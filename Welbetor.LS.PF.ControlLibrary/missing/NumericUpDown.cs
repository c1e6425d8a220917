using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// 数値の入力欄と増減ボタン
    /// Written for the build (no part holds it): what the analyzer views use — Value (two-way), Minimum, Maximum, ValueChanged.
    /// </summary>
    public class NumericUpDown : UserControl
    {
        private readonly NumericUpDownTextBox textBox;

        /// <summary>入力欄 (its Text is bound to Value; callers push a typed value with UpdateSource)</summary>
        public NumericUpDownTextBox NumericText
        {
            get { return this.textBox; }
        }

        public NumericUpDown()
        {
            // The text box takes this control, so its Min and Max read and write Minimum and
            // Maximum.
            this.textBox = new NumericUpDownTextBox(this) { MinWidth = 40, VerticalContentAlignment = VerticalAlignment.Center };
            var up = new RepeatButton { Content = "\u25B2", FontSize = 6, Padding = new Thickness(2, 0, 2, 0) };
            var down = new RepeatButton { Content = "\u25BC", FontSize = 6, Padding = new Thickness(2, 0, 2, 0) };
            // Steps are always 1, and coercion clamps the result, so at Maximum the up button
            // leaves Value unchanged. At decimal.MaxValue the addition itself throws
            // OverflowException.
            up.Click += (s, e) => this.Value += 1;
            down.Click += (s, e) => this.Value -= 1;

            var buttons = new UniformGrid { Rows = 2, Columns = 1 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetColumn(buttons, 1);
            grid.Children.Add(this.textBox);
            grid.Children.Add(buttons);
            this.Content = grid;

            // Text goes back to Value only on lost focus, and is parsed and shown in the current
            // culture. Text that does not convert leaves Value unchanged.
            this.textBox.SetBinding(TextBox.TextProperty, new Binding("Value")
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                ConverterCulture = CultureInfo.CurrentCulture,
            });
        }

        /// <summary>値 (Minimum..Maximum)</summary>
        public decimal Value
        {
            get { return (decimal)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }
        /// <summary>
        /// Coercion runs on every set, so Value stays within Minimum..Maximum.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(decimal), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        /// <summary>最小値</summary>
        public decimal Minimum
        {
            get { return (decimal)this.GetValue(MinimumProperty); }
            set { this.SetValue(MinimumProperty, value); }
        }
        /// <summary>
        /// The defaults span the whole decimal range, so Value is unclamped until a bound is set.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(decimal), typeof(NumericUpDown), new PropertyMetadata(decimal.MinValue, OnRangeChanged));

        /// <summary>最大値</summary>
        public decimal Maximum
        {
            get { return (decimal)this.GetValue(MaximumProperty); }
            set { this.SetValue(MaximumProperty, value); }
        }
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(decimal), typeof(NumericUpDown), new PropertyMetadata(decimal.MaxValue, OnRangeChanged));

        /// <summary>値が変わった</summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// With Minimum above Maximum, values below Minimum become Minimum and all others become
        /// Maximum.
        /// </summary>
        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var control = (NumericUpDown)d;
            decimal value = (decimal)baseValue;
            if (value < control.Minimum) return control.Minimum;
            if (value > control.Maximum) return control.Maximum;
            return value;
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Re-clamps the current Value to the new range. If that changes Value, ValueChanged is
            // raised as well.
            d.CoerceValue(ValueProperty);
        }

        /// <summary>
        /// Called only when the effective value changes after coercion. Setting a value that ends
        /// up equal to the current one raises nothing.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (NumericUpDown)d;
            control.ValueChanged?.Invoke(control, EventArgs.Empty);
        }
    }

    /// <summary>
    /// NumericUpDown の入力欄 (NumericUpDown.NumericText): Min/Max are the range its up-down accepts.
    /// </summary>
    public class NumericUpDownTextBox : TextBox
    {
        private readonly NumericUpDown owner;

        /// <summary>
        /// Min and Max keep no state here; the owner's Minimum and Maximum hold it.
        /// </summary>
        public NumericUpDownTextBox(NumericUpDown owner)
        {
            this.owner = owner;
        }

        /// <summary>最小値</summary>
        public decimal Min
        {
            get { return this.owner.Minimum; }
            set { this.owner.Minimum = value; }
        }

        /// <summary>最大値</summary>
        public decimal Max
        {
            get { return this.owner.Maximum; }
            set { this.owner.Maximum = value; }
        }
    }
}
