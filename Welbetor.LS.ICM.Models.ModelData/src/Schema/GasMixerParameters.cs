/*
 * Keeps the gas mixer's serial-port settings in an XML file under the folder returned by
 * FolderUtil.GetSS2000SettingFolder. The constructor with its default argument loads that file,
 * first writing defaults when it does not exist. Passing false gives an empty object, which
 * GenDefault and LoadOrDefault build on. The file holds a root with a file-information child and a
 * port child whose attributes carry ComPort, BaudRate and DummyDevice.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>ガス混合器パラメータ</summary>
    [System.Serializable]
    public class GasMixerParameters
    {
        /// <summary>ファイル名</summary>
        public const string filename = "GasMixerParameters.xml";

        /// <summary>ファイルパス</summary>
        public static string FilePath   
        {
            // The path is combined on each access, so it follows whatever folder the helper
            // returns at that time.
            get { return Path.Combine(FolderUtil.GetSS2000SettingFolder(), filename); }
        }

        /// <summary>ファイル情報</summary>
        public FileInformation FileInfo { get; set; }
        /// <summary>ポート名</summary>
        public string ComPort { get; set; }
        /// <summary>ボーレート(115200固定)</summary>
        public int BaudRate { get; set; }
        /// <summary>ダミーデバイスの有無</summary>
        public bool DummyDevice { get; set; }

        private XNamespace xns = ICMSchemaUtil.NS;

        private const string nsBase = "SS2kGMParameter";
        private const string nsFileInfo = "FileInformation";
        private const string nsCom = "ComPortInformation";

        /// <summary>コンストラクタ</summary>
        public GasMixerParameters(bool isLoadSetting=true)
        {
            // With false no file is touched, and every property, including FileInfo, stays at its
            // default.
            if (isLoadSetting == false) { 
                return; }
            // A missing file is first created from GenDefault through SaveParamsToXml_Main, which
            // keeps the creation stamp and sets no update time. The new file is then read back
            // like an existing one.
            if (File.Exists(FilePath) == false) {
                GenDefault().SaveParamsToXml_Main();
            }
            LoadParamsFromXml();
        }
        /// <summary>XML保存</summary>
        public void SaveParamsToXml()
        {
            // FileInfo must be set; the update time and the current user name are stamped before
            // the write.
            this.FileInfo.LastUpdateTime = DateTimeOffset.Now;
            this.FileInfo.LastUpdateUser = Environment.UserName;
            this.SaveParamsToXml_Main();
        }
        private void SaveParamsToXml_Main()
        {
            XNamespace ns = xns;
            XElement root = new XElement(ns + nsBase);
            root.Add(FileInfo.GetElement(nsFileInfo));
            XElement comElement = new XElement(ns + nsCom);
            comElement.SetAttributeValue(ns + "ComPort", this.ComPort);
            comElement.SetAttributeValue(ns + "BaudRate", this.BaudRate);
            comElement.SetAttributeValue(ns + "DummyDevice", this.DummyDevice);
            root.Add(comElement);
            ICMSchemaUtil.Save(FilePath, root, null);
        }
        private void LoadParamsFromXml()
        {
            XNamespace ns = xns;
            XElement root = ICMSchemaUtil.Load(FilePath);
            this.FileInfo = FileInformation.GetInstance(root.Element(ns + nsFileInfo));
            // The port element must exist, because its attributes are read without a null check. A
            // missing ComPort reads as null, while a missing BaudRate or DummyDevice makes its
            // cast throw.
            XElement comElement = root.Element(ns + nsCom);
            this.ComPort = (string)comElement.Attribute(ns + "ComPort");
            this.BaudRate = (int)comElement.Attribute(ns + "BaudRate");
            this.DummyDevice = (bool)comElement.Attribute(ns + "DummyDevice");
        }
        /// <summary>ファイルが存在しない場合はデフォルト返却</summary>
        public static GasMixerParameters LoadOrDefault()
        {
            GasMixerParameters retvalue;
            // Unlike the constructor, LoadOrDefault never writes the file: when the file is absent
            // the defaults stay in memory only.
            if (File.Exists(FilePath) == true)
            {
                retvalue = new GasMixerParameters(false);
                retvalue.LoadParamsFromXml();
            }
            else
            {
                retvalue = GasMixerParameters.GenDefault();
            }
            return retvalue;
        }
        /// <summary>デフォルトパラメータ生成</summary>
        public static GasMixerParameters GenDefault() {
            // isLoadSetting false keeps this from reading or writing the file, so the
            // constructor's call to GenDefault does not call back into file loading.
            return new GasMixerParameters(isLoadSetting:false)
            {
                FileInfo = new FileInformation()
                {
                    Name = nsBase,
                    Version = "1.0",
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor",
                },
                ComPort = "COM4",
                BaudRate = 115200,
                DummyDevice = false
            };
        }
    }
}
