namespace Welbetor.LS.BTS.Measurement.Data
{
    /// <summary>
    /// <seealso cref="Welbetor.LS.BTS.Measurement.Data.ActionAcquire3D"/>専用のインターフェースです。
    /// </summary>
    public interface IActionAcquire3D
    {
        /// <summary>
        /// 頂部の情報を格納する変数を取得します。
        /// </summary>
        double TopDistance { get; }

        /// <summary>
        /// ボトムの情報を格納する変数を取得します。
        /// </summary>
        double BottomDistance { get; }

        /// <summary>
        /// スライスの情報を格納する変数を取得します。
        /// </summary>
        double SliceLength { get; }

        /// <summary>
        /// z方向のスライス数を取得します。
        /// </summary>
        /// <returns>z方向のスライス数。</returns>
        int GetZSliceCount();
    }    
}
