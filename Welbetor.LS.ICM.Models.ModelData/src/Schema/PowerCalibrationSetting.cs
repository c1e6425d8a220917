/*
 * Holds one power-calibration setting and converts it to and from a single XML element that keeps
 * every value as an attribute in the ICMSchemaUtil.NS namespace. The setting is a target value
 * with lower and upper limits, plus a linearity level and two monitor settings. GetInstance reads
 * through SetValuesFromXElement, and GetElement writes the same six attributes. The GenDefault
 * factories build in-memory defaults, one per named variant, and scale only the target by a ratio.
 * Clone gives an independent copy.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Field initializers give LinearityPermissionLevel 8, MonitorPowerStep 2 and
    /// MonitorAverageCount 10; the factories rely on these, since they set only the target and the
    /// two limits.
    /// </summary>
    [Serializable]
    public class PowerCalibrationSetting : ICloneable
    {
        #region 定数定義
        /// <summary> エレメント名 </summary>
        public const string Element_Name = "PowerCalibrationSetting";

        /// <summary> LinearityPermissionLevel のデフォルト値 </summary>
        private const decimal defaultlinearityPermissionLevel = 8M;
        #endregion

        #region テーブル項目
        /// <summary> TargetValue </summary>
        private decimal targetValue;
        /// <summary> Min </summary>
        private decimal min;
        /// <summary> Max </summary>
        private decimal max;
        /// <summary> LinearityPermissionLevel </summary>
        private decimal linearityPermissionLevel = defaultlinearityPermissionLevel;
        /// <summary> MonitorPowerStep </summary>
        private int monitorPowerStep = 2;
        /// <summary> MonitorAverageCount </summary>
        private int monitorAverageCount = 10;

        /// <summary>
        /// 目標値
        /// </summary>
        public decimal TargetValue
        {
            get
            {
                return this.targetValue;
            }
            set
            {
                this.targetValue = value;
            }
        }
        /// <summary>
        /// 許容下限
        /// </summary>
        public decimal Min
        {
            get
            {
                return this.min;
            }
            set
            {
                this.min = value;
            }
        }
        /// <summary>
        /// 許容上限
        /// </summary>
        public decimal Max
        {
            get
            {
                return this.max;
            }
            set
            {
                this.max = value;
            }
        }
        /// <summary>
        /// 直線性許容 更新値
        /// </summary>
        public decimal LinearityPermissionLevel
        {
            get
            {
                return this.linearityPermissionLevel;
            }
            set
            {
                // The setter accepts any value; the floor of 8 is applied only when reading XML in
                // SetValuesFromXElement.
                this.linearityPermissionLevel = value;
            }
        }
        /// <summary>
        /// 光出力モニタステップ
        /// </summary>
        public int MonitorPowerStep
        {
            get
            {
                return this.monitorPowerStep;
            }
            set
            {
                this.monitorPowerStep = value;
            }
        }
        /// <summary>
        /// 光出力モニタ平均数
        /// </summary>
        public int MonitorAverageCount
        {
            get
            {
                return this.monitorAverageCount;
            }
            set
            {
                this.monitorAverageCount = value;
            }
        }

        #endregion

        /// <summary>
        /// 指定された XElement の情報から PowerCalibrationSetting クラスのインスタンスを取得する。
        /// </summary>
        /// <param name="element"> 変更元の XElement </param>
        /// <returns> PowerCalibrationSetting クラスのインスタンス </returns>
        public static PowerCalibrationSetting GetInstance(XElement element)
        {
            // Builds a new object and fills it from the element's attributes. Every property is
            // overwritten, so the field-initializer values are replaced on load, and the namespace
            // used is always ICMSchemaUtil.NS.
            var props = new PowerCalibrationSetting();
            props.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return props;
        }

        /// <summary>
        /// 指定された PowerCalibrationSetting から XML出力用のXElementを生成する。
        /// </summary>
        /// <returns> 機能制御文書の XML に含める XElement </returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            // The element is named Element_Name in ICMSchemaUtil.NS, and a parent document must
            // look it up under that qualified name.
            var element = new XElement(ns + PowerCalibrationSetting.Element_Name);

            // Decimal and int values are written in invariant XML number form, for example 2.5, so
            // the file does not depend on the machine's culture.
            element.SetAttributeValue(ns + "TargetValue", this.TargetValue);
            element.SetAttributeValue(ns + "Min", this.Min);
            element.SetAttributeValue(ns + "Max", this.Max);
            element.SetAttributeValue(ns + "LinearityPermissionLevel", this.LinearityPermissionLevel);
            element.SetAttributeValue(ns + "MonitorPowerStep", this.MonitorPowerStep);
            element.SetAttributeValue(ns + "MonitorAverageCount", this.MonitorAverageCount);

            return element;
        }

        /// <summary>
        /// 指定された XElement から PowerCalibrationSetting クラスの各メンバを設定する。
        /// </summary>
        /// <param name="element">変更元の XElement</param>
        /// <param name="ns">XElement の持つ名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // All six attributes are required: each explicit decimal or int conversion throws when
            // its attribute is missing or not a number.
            this.TargetValue = (decimal)element.Attribute(ns + "TargetValue");
            this.Min = (decimal)element.Attribute(ns + "Min");
            this.Max = (decimal)element.Attribute(ns + "Max");
            this.LinearityPermissionLevel = (decimal)element.Attribute(ns + "LinearityPermissionLevel");
            // Values below 8 are raised to the default of 8: a stored 5 loads as 8, while 8 or 12
            // load unchanged. Only this load path applies the floor.
            this.LinearityPermissionLevel = LinearityPermissionLevel < 8 ? defaultlinearityPermissionLevel
                                                                       : LinearityPermissionLevel;
            this.MonitorPowerStep = (int)element.Attribute(ns + "MonitorPowerStep");
            // The two monitor settings are read as plain integers with no range adjustment, unlike
            // the linearity level above.
            this.MonitorAverageCount = (int)element.Attribute(ns + "MonitorAverageCount");
        }

        /// <summary>
        /// コピーを作成する。
        /// </summary>
        /// <returns> PowerCalibrationSetting型のインスタンス </returns>
        public object Clone()
        {
            // Every field is a decimal or an int, so the memberwise copy is fully independent of
            // the original.
            return (PowerCalibrationSetting)this.MemberwiseClone();
        }


        /// <summary>
        /// デフォルト作成_405nm
        /// </summary>
        /// <param name="ratio"></param>
        /// <returns></returns>
        public static PowerCalibrationSetting GenDefault_405nm(decimal ratio = 1.0M)
        {
            // Only TargetValue is scaled: a ratio of 0.8 gives a target of 2.00 while Min stays
            // 0.4 and Max 2.5, and the other three settings keep their field-initializer values.
            return new PowerCalibrationSetting
            {
                TargetValue = 2.5M * ratio,
                Min = 0.4M,
                Max = 2.5M,
            };
        }


        /// <summary>
        /// デフォルト作成_488nm_60mW
        /// </summary>
        /// <param name="ratio"></param>
        /// <returns></returns>
        public static PowerCalibrationSetting GenDefault_488nm_60mW(decimal ratio = 1.0M)
        {
            // As in the other factories, only TargetValue depends on ratio; with the default ratio
            // 1.0, it comes out equal to Max at 3.0.
            return new PowerCalibrationSetting
            {
                TargetValue = 3.0M * ratio,
                Min 		= 0.5M,
                Max         = 3.0M,
            };
        }


        /// <summary>
        /// デフォルト作成_488nm_150mW
        /// </summary>
        /// <param name="ratio"></param>
        /// <returns></returns>
        public static PowerCalibrationSetting GenDefault_488nm_150mW(decimal ratio = 1.0M)
        {
            return new PowerCalibrationSetting
            {
                TargetValue = 7.5M * ratio,
                Min         = 0.5M,
                Max         = 6.5M,
            };
        }


        /// <summary>
        /// デフォルト作成_CV1K_561nm
        /// </summary>
        /// <param name="ratio"></param>
        /// <returns></returns>
        public static PowerCalibrationSetting GenDefault_CV1K_561nm(decimal ratio = 1.0M)
        {
            return null;
        }


        /// <summary>
        /// デフォルト作成_561nm_50mW
        /// </summary>
        /// <param name="ratio"></param>
        /// <returns></returns>
        public static PowerCalibrationSetting GenDefault_561nm_50mW(decimal ratio = 1.0M)
        {
            return new PowerCalibrationSetting
            {
                TargetValue = 2.5M * ratio,
                Min         = 0.4M,
                Max         = 2.5M,
            };
        }


        /// <summary>
        /// デフォルト作成_561nm_150mW
        /// </summary>
        /// <param name="ratio"></param>
        /// <returns></returns>
        public static PowerCalibrationSetting GenDefault_561nm_150mW(decimal ratio = 1.0M)
        {
            return new PowerCalibrationSetting
            {
                TargetValue = 7.5M * ratio,
                Min         = 0.5M,
                Max         = 6.5M,
            };
        }


        /// <summary>
        /// デフォルト作成_640nm
        /// </summary>
        /// <param name="ratio"></param>
        /// <returns></returns>
        public static PowerCalibrationSetting GenDefault_640nm(decimal ratio = 1.0M)
        {
            return new PowerCalibrationSetting
            {
                TargetValue = 4.5M * ratio,
                Min = 0.5M,
                Max = 4.5M,
            };
        }


        public override string ToString()
        {
            // Shows only the target and the two limits and leaves out the linearity level and
            // monitor settings; for example, Min 0.4 and Max 2.5 appear as (0.4,2.5).
            return string.Format("Targer:{0}, (Min,Max):({1},{2})", TargetValue, Min, Max);
        }
    }
}
