using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// カメラ像位置補正リスト。カメラのポジション(ポート番号)毎の像シフト量を持ち、
    /// CameraCalibrationList.xml として保存する。
    /// </summary>
    [Serializable]
    public class CameraCalibrationList : List<CameraCalibration>
    {
        #region "XML Element Name"
        /// <summary>
        /// Struct_Version goes to the StructVersion attribute. Current_Version is only the
        /// FileInformation version of a new default list.
        /// </summary>
        private const string Struct_Version = "1.0";
        private const string Current_Version = "1.0";

        public const string Element_Name = "CameraCalibrationList";
        public const string File_Name = "CameraCalibrationList.xml";
        #endregion

        #region "Fields"
        private string structVersion;
        private FileInformation fileInformation;
        #endregion

        public CameraCalibrationList()
        {
            // FileInformation stays null here. GetElement and Save dereference it, so it must be
            // set first, as GenDefault does.
            this.StructVersion = Struct_Version;
        }

        #region "Properties"
        public string StructVersion
        {
            get { return this.structVersion; }
            set { structVersion = value; }
        }

        public FileInformation FileInformation
        {
            get { return this.fileInformation; }
            set { fileInformation = value; }
        }
        #endregion

        #region "Public Methods"
        /// <summary>
        /// ポジションの像シフト量を更新する。ポジションがなければ末尾に追加する。
        /// </summary>
        public void UpdateImageShiftValue(int position, int imageShiftX, int imageShiftY)
        {
            // Find takes the first item with this position, so with duplicate positions only the
            // first one is updated. Example: for positions 0 and 1, updating position 2 appends a
            // new item.
            CameraCalibration calibration = this.Find(item => item.Position == position);
            if (calibration == null)
            {
                calibration = CameraCalibration.GenDefault(position);
                this.Add(calibration);
            }

            calibration.ImageShiftX = imageShiftX;
            calibration.ImageShiftY = imageShiftY;
        }
        #endregion

        #region "Load/Save"
        /// <summary>
        /// 指定したパスからXMLファイルを読み込んでインスタンスを作成する
        /// </summary>
        public static CameraCalibrationList Load(string path)
        {
            return GetInstance(ICMSchemaUtil.Load(path));
        }

        /// <summary>
        /// 指定したパスにインスタンスの情報をXMLファイルとして保存する
        /// </summary>
        public void Save(string path)
        {
            // Creation time and user are set only for a new file; an existing file keeps the
            // values loaded with the instance.
            if (!File.Exists(path))
            {
                FileInformation.CreateTime = DateTimeOffset.Now;
                FileInformation.CreateUser = Environment.UserName;
            }
            // These stamps change this instance before writing, even if the save then fails.
            FileInformation.LastUpdateTime = DateTimeOffset.Now;
            FileInformation.LastUpdateUser = Environment.UserName;
            ICMSchemaUtil.Save(path, GetElement(), null);
        }
        #endregion

        #region "Get XML Element From Instance"
        public static CameraCalibrationList GetInstance(XElement element)
        {
            CameraCalibrationList instance = new CameraCalibrationList();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "StructVersion", StructVersion);
            // FileInformation is written before the calibrations, which follow in list order.
            element.Add(FileInformation.GetElement("FileInformation"));
            foreach (CameraCalibration calibration in this)
            {
                element.Add(calibration.GetElement());
            }
            return element;
        }
        #endregion

        #region "Create Instance From XML Element"
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Overrides the constructor's value; a missing attribute gives null.
            StructVersion = (string)element.Attribute(ns + "StructVersion");
            FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            // Items are appended in document order to a fresh list, so nothing is duplicated.
            foreach (XElement item in element.Elements(ns + CameraCalibration.Element_Name))
            {
                this.Add(CameraCalibration.GetInstance(item));
            }
        }
        #endregion

        #region "Default values method"
        /// <summary>
        /// 補正なし(空のリスト)。呼び出し側がカメラ台数分のポジションを追加する。
        /// </summary>
        public static CameraCalibrationList GenDefault()
        {
            // Returns an empty list with FileInformation set, so Save and GetElement can run on
            // it.
            return new CameraCalibrationList()
            {
                StructVersion = Struct_Version,
                FileInformation = new FileInformation
                {
                    Name = Element_Name,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor",
                },
            };
        }
        #endregion
    }
}
