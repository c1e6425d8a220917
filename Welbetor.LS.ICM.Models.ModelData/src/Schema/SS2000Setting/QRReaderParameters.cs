/*
 * Settings for a serial QR reader and its available sampling tips, kept in one XML file at a fixed
 * path in the folder that FolderUtil.GetSS2000SettingFolder returns. The loading constructor
 * writes a default file first when none exists and then reads it. LoadOrDefault instead falls back
 * to defaults in memory without writing. Saving builds a root holding file information, a port
 * element and the tip list, and loading reads those parts back.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema.SS2000Setting
{
    /// <summary>
    /// QInstrument装置設置保存クラス
    /// </summary>
    /// <remarks>
    /// SS2000情報を保持する
    /// D25931:(初期リリース)
    /// </remarks>
    [Serializable]
    public class QRReaderParameters
    {
        /// <summary>
        /// Rebuilt on each access from the settings folder and the fixed file name.
        /// </summary>
        public static string FilePath
        {
            get
            {
                return System.IO.Path.Combine(FolderUtil.GetSS2000SettingFolder(), QRReaderParameters.filename);
            }
        }

        public const string filename = "QRReaderParameters.xml";
        private System.Xml.Linq.XNamespace xns = ICMSchemaUtil.NS;

        #region "構造"
        private const string nsBase = "SS2kQRParameter";

        //D25931:ファイル情報
        private const string nsFileInfo = "FileInformation";
        // ポート情報設定
        private const string nsCom = "ComPortInformation";
        // 挿入機構情報設定 
        private AvailableSamplingTipInfoList availableSamplingTipInfoList;
        #endregion
        #region "プロパティ"

        //D25931:ファイル情報
        public FileInformation FileInfo { get; set; }
        // ポート情報設定
        public string ComPort { get; set; }  // COMポート情報
        public int BaudRate { get; set; }    // ビットレート情報
        public bool DummyDevice { get; set; }// ダミー装置情報    
        // 挿入機構情報設定
        public AvailableSamplingTipInfoList AvailableSamplingTipInfoList { get { return availableSamplingTipInfoList; } set { availableSamplingTipInfoList = value; } }
        #endregion

        /// <summary>
        /// QRReaderParameters情報XMLファイルを読み込みコンストラクタ	
        /// </summary>
        /// <param name="isLoadSetting">XMLファイルを読み込むか</param>
        public QRReaderParameters(bool isLoadSetting = true)
        {
            // With false, every property stays unset, and FileInfo must be assigned before
            // SaveParamsToXml, as GenDefault does.
            if (!isLoadSetting) return;

            // The default file is written by a separate instance and then read into this one, so
            // both paths end with values taken from the file.
            if (!System.IO.File.Exists(QRReaderParameters.FilePath))
                GenDefault().SaveParamsToXml_Main();

            this.LoadParamsFromXml();
        } // Endsub New

        /// <summary>
        /// QRReaderParameters情報XMLファイルを保存する
        /// </summary>
        public void SaveParamsToXml()
        {
            //更新情報の取得
            this.FileInfo.LastUpdateTime = DateTimeOffset.Now;
            this.FileInfo.LastUpdateUser = System.Environment.UserName;

            // The update time and user are set first so that they are saved; the constructor's
            // default file skips them by calling this step directly.
            SaveParamsToXml_Main();

        }  // EndSub SaveParamsToXml

        private void SaveParamsToXml_Main()
        {
            var element = new XElement(xns + nsBase);

            #region fileinfo
            /*更新情報 保存*/
            element.Add(FileInfo.GetElement(nsFileInfo));
            #endregion

            #region com
            var comelem = new XElement(xns + nsCom);
            // The port name, baud rate and dummy flag are stored as attributes of one port
            // element.
            comelem.SetAttributeValue(xns + "ComPort", this.ComPort);
            comelem.SetAttributeValue(xns + "BaudRate", this.BaudRate);
            comelem.SetAttributeValue(xns + "DummyDevice", this.DummyDevice);

            element.Add(comelem);
            #endregion

            #region tip
            element.Add(AvailableSamplingTipInfoList.GetElement());
            #endregion

            ICMSchemaUtil.Save(FilePath, element);
        }

        /// <summary>
        /// XMLファイルから装置設置情報を読み込む。
        /// </summary>
        private void LoadParamsFromXml()
        {
            // A missing port element makes the attribute reads below throw.
            var element = ICMSchemaUtil.Load(FilePath);

            FileInfo = FileInformation.GetInstance(element.Element(xns + nsFileInfo));

            var comElem = element.Element(xns + nsCom);
            // A missing ComPort reads as null, but a missing BaudRate or DummyDevice makes its
            // cast throw.
            this.ComPort = (string)comElem.Attribute(xns + "ComPort");
            this.BaudRate = (int)comElem.Attribute(xns + "BaudRate");
            this.DummyDevice = (bool)comElem.Attribute(xns + "DummyDevice");

            // Looks the tip list up by the fixed name AvailableSamplingTipInfoList, so the element
            // that GetElement writes must carry that name.
            this.AvailableSamplingTipInfoList = AvailableSamplingTipInfoList.GetInstance(element.Element(xns + "AvailableSamplingTipInfoList"));
        }
        /// <summary>
        /// Unlike the loading constructor, this does not create the file when it is missing.
        /// </summary>
        public static QRReaderParameters LoadOrDefault()
        {
            QRReaderParameters val;
            if (System.IO.File.Exists(QRReaderParameters.FilePath))
            {
                val = new QRReaderParameters(false);
                val.LoadParamsFromXml();
            }
            else
            {
                val = GenDefault();
            }
            return val;
        }
        /// <summary>
        /// QRReaderParameters情報の空のXML情報を作成する。
        /// </summary>
        public static QRReaderParameters GenDefault()
        {
            // The defaults are COM5 at 115200 baud, a real device, file version 1.0 and a creation
            // time of now.
            return new QRReaderParameters(false)
            {
                FileInfo =
                new FileInformation()
                {
                    Name = nsBase,
                    Version = "1.0",
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor",
                }
                ,
                ComPort = "COM5",
                BaudRate = 115200,
                DummyDevice = false,
                AvailableSamplingTipInfoList = AvailableSamplingTipInfoList.GenDefault()
                ,};
        }

    } // Endclass
} // End Namespace
