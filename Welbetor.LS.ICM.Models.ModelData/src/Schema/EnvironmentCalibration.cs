/*
 * Builds and locates the environment calibration settings, in which the CO2 gas mixer and the
 * Peltier controller calibrations hold their control and estimate formulas as lambda-style
 * strings. GenDefault fills these formulas according to the handling machine type. GetFilePath
 * names the file after the runtime type, inside the calibration folder.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// EnvironmentCalibration.xmlの情報を保持するクラス
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = ICMSchemaUtil.Default_Namespace)]
    public class EnvironmentCalibration : ElementsConvertibleFile
    {
        #region デフォルトパラメータ

        // CQV 値をサービスで動的に追加する際に使用
        public static readonly string Template_CO2ControlExpressionCQV = "(concentration) => (concentration - ({1})) / ({0})";
        /// <summary>
        /// Placeholder {0} takes the slope and {1} the intercept, and the estimate formula undoes
        /// the control formula. With 0.81 and -0.03, a concentration of 5.0 gives a control value
        /// of (5.0 + 0.03) / 0.81 ≈ 6.21, and estimating 6.21 gives 6.21 * 0.81 - 0.03 ≈ 5.0.
        /// </summary>
        public static readonly string Template_CO2EstimateExpressionCQV = "(concentration) => concentration * ({0}) + ({1})";

        // 現行の出荷時値
        private const double Default_CO2SlopeCQV = 0.81;
        private const double Default_CO2InterceptCQV = -0.03;

        #endregion

        /// <summary>
        /// ファイルパスを取得する
        /// </summary>
        /// <returns>ファイルパス</returns>
        public override string GetFilePath()
        {
            // GetType().Name is used, so a derived type resolves to a file named after itself
            // rather than EnvironmentCalibration.xml.
            return Path.Combine(FolderUtil.GetCalibrationFolder(), GetType().Name + ".xml");
        }

        /// <summary>
        /// EnvironmentCalibration.xmlのデフォルトパラメータ生成用子
        /// </summary>
        /// <returns>EnvironmentCalibration</returns>
        public static EnvironmentCalibration GenDefault(EHandlingMachineType handlingMachineType = EHandlingMachineType.SS2000)
        {
            // Both calibrations start as fresh ExpressionCalibration objects from the property
            // initialisers, and the branches below only overwrite their fields.
            EnvironmentCalibration ret = new EnvironmentCalibration();

            // SS / CQV で挙動を変更
            if (handlingMachineType.IsSS2000())
            {
                // For SS2000 the CO2 formulas are stored but UseExpression is off, while the
                // Peltier formulas below are switched on.
                ret.CO2GasMixerCalibration.UseExpression = false;
                ret.CO2GasMixerCalibration.ControlExpression = "(flow, concentration) => (-0.0053 * flow + 1.6734) * concentration + (0.0026 * flow + -0.2491)";
                ret.CO2GasMixerCalibration.EstimateExpression = "(flow, concentration) => concentration";

                ret.PeltierControllerCalibration.UseExpression = true;
                ret.PeltierControllerCalibration.ControlExpression = "(control, sensor) => control";
                // Piecewise offset: a reading below 30 is returned unchanged, a reading above 35
                // drops by 1.2, and in between the offset ramps linearly. For example, 32.5 gives
                // 32.5 - 2.5 / 5 * 1.2 = 31.9, and 35 gives 33.8, which meets the upper branch.
                ret.PeltierControllerCalibration.EstimateExpression = "(control, sensor) => (sensor > 35.0) ? sensor - 1.2 : ((sensor < 30.0) ? sensor : sensor - (sensor - 30.0) / 5 * 1.2)";
            }
            else
            {
                ret.CO2GasMixerCalibration.UseExpression = true;
                ret.CO2GasMixerCalibration.ControlExpression = string.Format(Template_CO2ControlExpressionCQV, Default_CO2SlopeCQV, Default_CO2InterceptCQV);
                ret.CO2GasMixerCalibration.EstimateExpression = string.Format(Template_CO2EstimateExpressionCQV, Default_CO2SlopeCQV, Default_CO2InterceptCQV);

                // Every other machine type carries no Peltier calibration, so readers of
                // PeltierControllerCalibration must allow for null.
                ret.PeltierControllerCalibration = null; // CQV では不要
            }

            return ret;
        }

        /// <summary>
        /// ファイル情報
        /// </summary>
        public override FileInformation FileInformation { get; set; } = new FileInformation();

        /// <summary>
        /// CO2ガスミキサー校正
        /// </summary>
        public ExpressionCalibration CO2GasMixerCalibration { get; set; } = new ExpressionCalibration();

        /// <summary>
        /// ペルチェ温度コントローラ校正
        /// </summary>
        public ExpressionCalibration PeltierControllerCalibration { get; set; } = new ExpressionCalibration();
    }
}
