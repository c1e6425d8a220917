using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// ターゲットサーチプロトコル（*.tpr）。計測ジョブを順に並べたもの
    /// </summary>
    [Serializable]
    public class TargetSearchProtocol
    {
        public const string Element_Name = "TargetSearchProtocol";
        public const string Struct_Version = "1.0";
        public const string File_Extension = ".tpr";

        /// <summary>
        /// Loading overwrites this with the file's attribute, which becomes null if absent.
        /// </summary>
        public string StructVersion { get; set; } = Struct_Version;

        /// <summary>プロトコルのファイル情報</summary>
        public FileInformation ProtocolInformation { get; set; }

        /// <summary>計測対象（アタッチメント・容器）。null ならジョブの計測プロトコルから取る</summary>
        public MeasurementTarget MeasurementTarget { get; set; }

        /// <summary>計測ジョブの設定（実行順）</summary>
        public List<MeasurementJobSetting> MeasurementJobSettingList { get; set; } = new List<MeasurementJobSetting>();

        #region I/O
        public static TargetSearchProtocol Load(string path)
        {
            return GetInstance(ICMSchemaUtil.Load(path));
        }

        public void Save(string path)
        {
            ICMSchemaUtil.Save(path, GetElement());
        }

        public static TargetSearchProtocol GetInstance(XElement element)
        {
            var result = new TargetSearchProtocol();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "StructVersion", StructVersion);
            // ProtocolInformation must be set before saving. GenDefault sets it.
            element.Add(ProtocolInformation.GetElement("ProtocolInformation"));
            if (MeasurementTarget != null)
            {
                element.Add(MeasurementTarget.GetElement());
            }
            // The list element is written even when empty, and a missing one reads back as an
            // empty list.
            var listElement = new XElement(ns + "MeasurementJobSettingList");
            foreach (var setting in MeasurementJobSettingList)
            {
                // List order is the execution order and round-trips unchanged.
                listElement.Add(setting.GetElement(MeasurementJobSetting.Element_Name));
            }
            element.Add(listElement);
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The version is read as is, and no check against Struct_Version is made here.
            StructVersion = (string)element.Attribute(ns + "StructVersion");
            ProtocolInformation = FileInformation.GetInstance(element.Element(ns + "ProtocolInformation"));
            // MeasurementTarget here names the type, so this is its constant, not the property.
            var targetElement = element.Element(ns + MeasurementTarget.Element_Name);
            MeasurementTarget = targetElement != null ? MeasurementTarget.GetInstance(targetElement) : null;
            MeasurementJobSettingList = new List<MeasurementJobSetting>();
            var listElement = element.Element(ns + "MeasurementJobSettingList");
            if (listElement != null)
            {
                foreach (var settingElement in listElement.Elements(ns + MeasurementJobSetting.Element_Name))
                {
                    MeasurementJobSettingList.Add(MeasurementJobSetting.GetInstance(settingElement));
                }
            }
        }
        #endregion

        /// <summary>
        /// デフォルトパラメータ生成（ジョブなし、計測対象なし）
        /// </summary>
        public static TargetSearchProtocol GenDefault()
        {
            // Creation time and user come from the current moment and the current Windows user.
            // MeasurementTarget stays null and the job list empty.
            return new TargetSearchProtocol()
            {
                ProtocolInformation = new FileInformation()
                {
                    Name = string.Empty,
                    Version = "1.0",
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = Environment.UserName,
                },
            };
        }
    }
}
