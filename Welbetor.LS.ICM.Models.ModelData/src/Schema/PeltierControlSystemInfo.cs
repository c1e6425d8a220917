using System.Xml.Serialization;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>ペルチエ制御系情報</summary>
    public class PeltierControlSystemInfo : ElementsConvertible
    {
        /// <summary>温度推定の過去時刻実行時刻(秒:デフォは60秒)</summary>
        public double TemperatureEstimateTimeRange { get; set; } = 60;
        /// <summary>ペルチエ制御系 > ファン > ファンエラー検知 > ファンの風速低下を検知する連続回数のデフォルト20</summary>
        public int FanHistoricalAverageCount { get; set; } = 20;
        /// <summary>ペルチエ制御系 > ファン > ファンエラー検知 > ファンのエラー値の下限値で0.30m/sのデフォルト値(m/s)</summary>
        public decimal FanLowerWindSpeedLimits { get; set; } = 0.30m;
        /// <summary>警告表示</summary>
        [XmlIgnore]
        public BoolSettingItemBase WarningDisplay { get; set; } = new BoolSettingItemBase()
        {
            Attribute = new ItemAttr()
            {
                Caption = "PELTIER",
                Description = "Peltier controller or fan status is abnormal.",
                Unit = "m/s"
            }
        };
    }
}
