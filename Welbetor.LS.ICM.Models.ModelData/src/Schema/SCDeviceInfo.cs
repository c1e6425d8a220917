/*
 * Describes the SCDeviceInfo settings file that records device status: waste disposal container,
 * water supply, Peltier temperature control, gas mixer and temperature. Every section property
 * starts as a new object, so a fresh instance, including the one returned by GenDefault, already
 * has each part filled in. The file is found in the SS2000 settings folder and named after the
 * runtime type. The XmlRoot attribute puts the root element in the ICMSchemaUtil default
 * namespace.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// SCDeviceInfo.xml設定ファイル
    /// </summary>
    [Serializable, XmlRoot(Namespace = ICMSchemaUtil.Default_Namespace)]
    public class SCDeviceInfo : ElementsConvertibleFile
    {
        /// <summary>
        /// SCDeviceInfo.xmlデフォルト値を生成する
        /// </summary>
        /// <returns>デフォルト値を持つクラスを返す</returns>
        public static SCDeviceInfo GenDefault(bool save = true)
        {
            return new SCDeviceInfo();
        }

        /// <summary>
        /// デバイスの状態を記録したXMLファイル(ファイル名はXMLデシリアライズする前に決定する)
        /// </summary>
        /// <returns></returns>
        public override string GetFilePath()
        {
            // Uses the runtime type name, so this class maps to "SCDeviceInfo.xml" and a derived
            // class would get a file named after itself.
            return Path.Combine(FolderUtil.GetSS2000SettingFolder(), this.GetType().Name + ".xml");
        }

        /// <summary>
        /// ファイル情報
        /// </summary>
        public override FileInformation FileInformation { get; set; } = new FileInformation();

        /// <summary>
        /// 廃棄容器情報
        /// </summary>
        public WasteDisposalContainerInfo WasteDisposalContainerInfo { get; set; } = new WasteDisposalContainerInfo();

        /// <summary>
        /// 水源情報
        /// </summary>
        public WaterSupplierInfo WaterSupplierInfo { get; set; } = new WaterSupplierInfo();

        /// <summary>
        /// ペルチェ温調情報
        /// </summary>
        public PeltierControlSystemInfo PeltierControlSystemInfo { get; set; } = new PeltierControlSystemInfo();

        /// <summary>
        /// ガスミキサー情報
        /// </summary>
        public GasMixerInfo GasMixerInfo { get; set; } = new GasMixerInfo();

        /// <summary>
        /// 温調温度情報
        /// </summary>
        public TemperatureInfo TemperatureInfo { get; set; } = new TemperatureInfo();

        /// <summary>
        /// デフォルトのコンストラクタ
        /// </summary>
        public SCDeviceInfo()
        { }
    }
}
