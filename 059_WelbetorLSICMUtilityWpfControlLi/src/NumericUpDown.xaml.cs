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
        /// 値(入力欄に表示している数値。Min～Maxの範囲に収める。範囲未設定(Min >= Max)ならそのまま)
        /// </summary>
        public decimal Value
        {
            get
            {
                decimal value;
                return decimal.TryParse(this.textBox1.Text, out value) ? value : this.Min;
            }
            set
            {
                if (this.Min < this.Max)
                {
                    value = System.Math.Max(this.Min, System.Math.Min(this.Max, value));
                }
                this.textBox1.Text = value.ToString("F" + this.DecimalPlaces);
            }
        }
    }
}
