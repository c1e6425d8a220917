using System;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 計測ジョブの計測データ保存設定（MeasurementJobSetting の SaveMeasurementDataParameter 要素）
    /// </summary>
    [Serializable]
    public class SaveMeasurementDataParameter : ElementsConvertible
    {
        /// <summary>
        /// プレート名（プレートID）。空なら計測できない
        /// </summary>
        public string PlateName { get; set; } = string.Empty;

        public static SaveMeasurementDataParameter GenDefault()
        {
            // No GetInstance is needed here. As a property of an ElementsConvertible, this is
            // created and filled by reflection.
            return new SaveMeasurementDataParameter();
        }
    }
}
