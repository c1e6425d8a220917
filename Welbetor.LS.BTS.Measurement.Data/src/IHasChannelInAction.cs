using System.Collections.Generic;

namespace Welbetor.LS.BTS.Measurement.Data
{
    /// <summary>
    /// 測定時に使用する情報のインターフェースです。
    /// </summary>
    public interface IHasChannelInAction
    {
        /// <summary>
        /// CH情報、IsDisplayがTrueのみ入っています。
        /// </summary>
        List<int> Ch { get; }
    }   
}
