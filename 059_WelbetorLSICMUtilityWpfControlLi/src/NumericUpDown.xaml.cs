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
    }
}
