/*
 * Holds the target and allowed range for a monitored light intensity, plus the parameters of a
 * linearity test, converts them to and from one XML element, and supplies defaults for each
 * wavelength. GetInstance fills a new instance from six required attributes and raises any
 * linearity level below the standard value of 8 up to 8. GetElement writes the same six attributes
 * back. The GenDefault methods set only the target and range, leaving the test parameters at their
 * field initializers.
 */
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// パワー較正設定
    /// </summary>
    [System.Serializable()]
    public class PowerCalibrationSetting : System.ICloneable
    {
        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "PowerCalibrationSetting";

        /// <summary>
        /// 線形性判定に使用する検定レベルの標準値
        /// </summary>
        private const decimal defaultlinearityPermissionLevel = 8;

        /// <summary>
        /// モニタ光強度の目標値
        /// </summary>
        public decimal TargetValue
        {
            get { return targetValue; }
            set { targetValue = value; }
        }

        /// <summary>
        /// 目標値許容範囲の下限
        /// </summary>
        public decimal Min
        {
            get { return min; }
            set { min = value; }
        }

        /// <summary>
        /// 目標値許容範囲の上限
        /// </summary>
        public decimal Max
        {
            get { return max; }
            set { max = value; }
        }

        /// <summary>
        /// 線形性判定に使用する検定レベル。
        /// </summary>
        public decimal LinearityPermissionLevel
        {
            get { return linearityPermissionLevel; }
            set { linearityPermissionLevel = value; }
        }

        /// <summary>
        /// 線形性判定時のモニタ光強度変化の割合
        /// </summary>
        public int MonitorPowerStep
        {
            get { return monitorPowerStep; }
            set { monitorPowerStep = value; }
        }

        /// <summary>
        /// 線形性判定時のモニタ光強度計測平均回数
        /// </summary>
        public int MonitorAverageCount
        {
            get { return monitorAverageCount; }
            set { monitorAverageCount = value; }
        }

        #region インスタンス取得・保存用

        /// <summary>
        /// XElementからインスタンスを取得します
        /// </summary>

        public static PowerCalibrationSetting GetInstance(XElement element)
        {
            // Every attribute is converted without a presence check, so a missing one throws, and
            // no defaults apply to values read from an element.
            var ret = new PowerCalibrationSetting();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return ret;
        }

        /// <summary>
        /// インスタンスからXElementを取得します
        /// </summary>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            element.SetAttributeValue(ns + "TargetValue", this.TargetValue);
            element.SetAttributeValue(ns + "Min", this.Min);
            element.SetAttributeValue(ns + "Max", this.Max);
            element.SetAttributeValue(ns + "LinearityPermissionLevel", this.LinearityPermissionLevel);
            element.SetAttributeValue(ns + "MonitorPowerStep", this.MonitorPowerStep);
            element.SetAttributeValue(ns + "MonitorAverageCount", this.MonitorAverageCount);

            return element;
        }

        /// <summary>
        /// XElementから各プロパティの値を設定します
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.TargetValue = (decimal)element.Attribute(ns + "TargetValue");
            this.Min = (decimal)element.Attribute(ns + "Min");
            this.Max = (decimal)element.Attribute(ns + "Max");
            this.LinearityPermissionLevel = (decimal)element.Attribute(ns + "LinearityPermissionLevel");
            // The clamp raises the level but never lowers it: a file value of 5 becomes 8, while
            // 12 stays 12. It runs only when reading, so the setter can still hold a value below 8
            // and GetElement will write it.
            if (defaultlinearityPermissionLevel > LinearityPermissionLevel)
            {
                this.LinearityPermissionLevel = defaultlinearityPermissionLevel;
            }
            this.MonitorPowerStep = (int)element.Attribute(ns + "MonitorPowerStep");
            this.MonitorAverageCount = (int)element.Attribute(ns + "MonitorAverageCount");
        }
        #endregion

        /// <summary>
        /// 現在のインスタンスのコピーである新しいオブジェクトを生成します。
        /// </summary>
        public object Clone()
        {
            // All fields are decimals and ints, so the copy is independent of the original.
            return (this.MemberwiseClone() as PowerCalibrationSetting);
        }

        #region 標準データの生成
        public static PowerCalibrationSetting GenDefault_405nm()
        {
            // In each wavelength default the target equals Max, so the allowed range runs from Min
            // up to the target. The linearity level, power step and average count come from the
            // initializers 8, 2 and 10.
            return new PowerCalibrationSetting()
            {
                TargetValue = 2.5m,
                Min = 0.4m,
                Max = 2.5m,
            };
        }

        public static PowerCalibrationSetting GenDefault_488nm()
        {
            return new PowerCalibrationSetting()
            {
                TargetValue = 3.0m,
                Min = 0.5m,
                Max = 3.0m,
            };
        }

        public static PowerCalibrationSetting GenDefault_CV1K_561nm()
        {
            // This variant returns null, so its callers must handle a missing setting instead of
            // using the result directly.
            return null;
        }

        public static PowerCalibrationSetting GenDefault_561nm()
        {
            return new PowerCalibrationSetting()
            {
                TargetValue = 2.5m,
                Min = 0.4m,
                Max = 2.5m,
            };
        }

        public static PowerCalibrationSetting GenDefault_640nm()
        {
            // This default has the highest target and the widest range of the shown defaults, 0.5
            // to 4.5.
            return new PowerCalibrationSetting()
            {
                TargetValue = 4.5m,
                Min = 0.5m,
                Max = 4.5m,
            };
        }
        #endregion

        #region フィールド
        /// <summary>
        /// モニタ光強度の目標値
        /// </summary>
        private decimal targetValue;
        /// <summary>
        /// 目標値許容範囲の下限
        /// </summary>
        private decimal min;
        /// <summary>
        /// 目標値許容範囲の上限
        /// </summary>
        private decimal max;
        /// <summary>
        /// 線形性判定に使用する検定レベル。
        /// </summary>
        private decimal linearityPermissionLevel = defaultlinearityPermissionLevel;
        /// <summary>
        /// 線形性判定時のモニタ光強度変化の割合
        /// </summary>
        private int monitorPowerStep = 2;
        /// <summary>
        /// 線形性判定時のモニタ光強度計測平均回数
        /// </summary>
        private int monitorAverageCount = 10;
        #endregion
    }
}
