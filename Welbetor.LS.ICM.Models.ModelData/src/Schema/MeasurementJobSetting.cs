using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// ターゲットサーチプロトコルの1計測ジョブの設定（TargetSearchProtocol の MeasurementJobSettingList 要素）
    /// </summary>
    [Serializable]
    public class MeasurementJobSetting : ElementsConvertible
    {
        /// <summary>
        /// TargetSearchProtocol uses this name to write each job and to find jobs when reading.
        /// Children with other names are skipped.
        /// </summary>
        public const string Element_Name = "MeasurementJobSetting";

        /// <summary>
        /// 計測プロトコルの格納先。null なら未設定
        /// </summary>
        public PathData ProtocolPath { get; set; }

        /// <summary>
        /// 計測プロトコルの更新設定
        /// </summary>
        public UpdateProtocolOption UpdateProtocolOption { get; set; } = UpdateProtocolOption.GenDefault();

        /// <summary>
        /// 計測データの保存設定
        /// </summary>
        public SaveMeasurementDataParameter SaveMeasurementDataParameter { get; set; } = SaveMeasurementDataParameter.GenDefault();

        /// <summary>
        /// PathDataから完全なパスを取得。PathData が null か値が空なら null
        /// </summary>
        public static string GetPath(PathData pathdata)
        {
            // Null is answered here and never passed on to CellPathfinderSetting.GetPath.
            if (pathdata == null)
            {
                return null;
            }
            return CellPathfinderSetting.GetPath(pathdata);
        }

        public static MeasurementJobSetting GetInstance(XElement element)
        {
            var result = new MeasurementJobSetting();
            // Absent children keep the initializer defaults, and ProtocolPath stays null.
            result.SetElement(element, ICMSchemaUtil.NS);
            return result;
        }

        public static MeasurementJobSetting GenDefault()
        {
            return new MeasurementJobSetting();
        }
    }
}
