using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Utility.CV8kMetadataCreator
{
    /// <summary>
    /// SoftFocusのメソッドパラメータ取得
    /// </summary>
    internal static class SFParameterExtension
    {
        /// <summary>
        /// SoftFocus対象Chと、そのChのMethodに合うパラメータを取得する
        /// (AcquisitionMethodParameterList.GetAcquisitionMethodParameterと同じ規則)
        /// </summary>
        /// <param name="sfParameter">SFParameter</param>
        /// <param name="chSetting">計測プロトコルのChannelList</param>
        /// <param name="targetCh">[out] SoftFocus対象Ch</param>
        /// <returns>対象ChのMethodのパラメータ(無い場合はnull)</returns>
        public static SFMethodParameter GetSFMethodParameter(this SFParameter sfParameter, ChannelList chSetting, out Channel targetCh)
        {
            // Throws unless exactly one channel has the number TargetCh. targetCh is assigned
            // before the method lookup, so it is set even when the result is null.
            var ch = chSetting.Single(item => item.Number == sfParameter.TargetCh);
            targetCh = ch;
            // Throws if two parameters share the channel's Method.
            return sfParameter.SingleOrDefault(item => item.Method == ch.Method);
        }
    }
}
