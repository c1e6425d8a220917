namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// MinMax構造体のインターフェース
    /// </summary>
    public interface IMinMax
    {
        /// <summary>
        /// 文字列に変換する
        /// </summary>
        /// <param name="decimalPlace">小数点以下の桁</param>
        /// <returns>変換した結果</returns>
        string ToString(int decimalPlace);
    }
}
