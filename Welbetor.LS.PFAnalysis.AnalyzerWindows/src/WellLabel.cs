/*
 * Holds a well's row, column, number and enabled flag, and builds its display name from the row
 * letters and the column number.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ウェルのラベル情報
    /// </summary>
    public class WellLabel
    {
        #region メンバー(プロパティ)

        /// <summary>
        /// 行名リスト(先頭は未使用)
        /// </summary>
        private static string[] RowNames = new string[]
        {
            "", "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P",
            "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z",
            "AA", "AB", "AC", "AD", "AE", "AF", "AG", "AH", "AI", "AJ", "AK", "AL"
        };

        /// <summary>
        /// ウェル名(行名 + 列番号)
        /// </summary>
        public string WellName { get { return RowNames[Row] + Col; } }

        /// <summary>
        /// 行
        /// </summary>
        public int Row { get; set; }

        /// <summary>
        /// 列
        /// </summary>
        public int Col { get; set; }

        /// <summary>
        /// 有効かどうか
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// ウェル番号
        /// </summary>
        public int WellNumber { get; set; }

        #endregion

        #region メソッド

        /// <summary>
        /// The column comes before the row in the argument order.
        /// </summary>
        public WellLabel(int col, int row, int wellNumber, bool isEnabled)
        {
            Row = row;
            Col = col;
            IsEnabled = isEnabled;
            WellNumber = wellNumber;
        }

        #endregion
    }
}
