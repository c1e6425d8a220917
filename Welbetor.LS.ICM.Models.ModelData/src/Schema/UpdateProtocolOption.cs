using System;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 計測ジョブの計測プロトコル更新設定（MeasurementJobSetting の UpdateProtocolOption 要素）
    /// </summary>
    [Serializable]
    public class UpdateProtocolOption : ElementsConvertible
    {
        /// <summary>
        /// プロトコルの更新方法。PreMeasurement なら前のジョブの解析結果で計測区画を決める
        /// </summary>
        public ProtocolUpdateMode Mode { get; set; } = ProtocolUpdateMode.FixedArea;

        /// <summary>
        /// 解析区画の範囲決定設定
        /// </summary>
        public AnalyzedAreaParameter AnalyzedAreaParameter { get; set; } = AnalyzedAreaParameter.GenDefault();

        public static UpdateProtocolOption GenDefault()
        {
            // FixedArea is the default. Only PreMeasurement takes the area from the previous job's
            // analysis.
            return new UpdateProtocolOption();
        }
    }
}
