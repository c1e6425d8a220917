using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.ICM.Utility.WpfControlLibrary
{
    /// <summary>
    /// NumericUpDown.xaml の相互作用ロジック
    /// 数値の入力欄と、増減用のスクロールバー(scrollBar1)を持つ
    /// </summary>
    public partial class NumericUpDown : UserControl
    {
        public NumericUpDown()
        {
            InitializeComponent();
            // Edits reach Value only when focus leaves the box, not on every keystroke.
            this.textBox1.LostFocus += this.TextBox1_LostFocus;
            this.ShowValue();
        }

        /// <summary>
        /// 最小値
        /// </summary>
        public decimal Min { get; set; }

        /// <summary>
        /// 最大値
        /// </summary>
        public decimal Max { get; set; }

        /// <summary>
        /// 小数点以下の桁数
        /// </summary>
        public int DecimalPlaces { get; set; }

        /// <summary>
        /// 値(入力欄に表示している数値。Min～Maxの範囲に収める。範囲未設定(Min >= Max)ならそのまま)。
        /// 画面から束縛できるよう依存関係プロパティで、入力欄の編集はフォーカスを離れた時に反映する
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(decimal), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((NumericUpDown)d).ShowValue(), (d, value) => ((NumericUpDown)d).Clamp((decimal)value)));

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Min and Max are plain properties, so changing them does not re-coerce a Value that is
        /// already set.
        /// </summary>
        private decimal Clamp(decimal value)
        {
            // Clamps only when Min < Max. With both at the default 0, any value passes. Example:
            // Min 0, Max 10 and value 15 give 10.
            return this.Min < this.Max ? System.Math.Max(this.Min, System.Math.Min(this.Max, value)) : value;
        }

        private void ShowValue()
        {
            // Example: DecimalPlaces 2 and Value 3.5 show "3.50". At 0 or below, the decimal's own
            // scale decides the digits.
            this.textBox1.Text = this.DecimalPlaces > 0 ? this.Value.ToString("F" + this.DecimalPlaces) : this.Value.ToString();
        }

        private void TextBox1_LostFocus(object sender, RoutedEventArgs e)
        {
            decimal value;
            // Unparsable text leaves Value as it was, and ShowValue below puts the current value
            // back in the box.
            if (decimal.TryParse(this.textBox1.Text, out value))
            {
                // SetCurrentValue keeps any binding on Value in place, and coercion still clamps
                // the parsed number.
                this.SetCurrentValue(ValueProperty, value);
            }
            this.ShowValue();
        }
    }
}
