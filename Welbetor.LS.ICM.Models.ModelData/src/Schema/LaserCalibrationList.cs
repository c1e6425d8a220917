/*
 * Keeps laser power calibration settings keyed by laser name and persists them as one XML file.
 * Load parses a file through ICMSchemaUtil and GetInstance. Save stamps the FileInformation with
 * creation data (only for a new file) and update data, then writes the tree built by GetElement.
 * That tree has a root carrying StructVersion, a FileInformation child, and one LaserCalibration
 * element per entry, holding a Key attribute and the entry's PowerCalibrationSetting element.
 * GenDefault_ICM fills six default lasers, scaled by a ratio that GetLaserCalibrationRatio derives
 * from the camera.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Welbetor.LS.ICM.Util;
using System.Xml.Linq;
using static Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Laser校正リスト情報。
    /// </summary>
    [Serializable]
    public class LaserCalibrationList : Dictionary<string, PowerCalibrationSetting>
    {
        /// <summary>
        /// This is the structure version written to the StructVersion attribute, kept apart from
        /// Current_Version, which goes into FileInformation.Version.
        /// </summary>
        private const string Struct_Version = "1.0";

        /// <summary>
        /// 現在のバージョン。
        /// CV1000はver1.0
        /// CV7000はver2.0
        /// </summary>
        public const string Current_Version = "2.0";

        /// <summary>
        /// XmlのElement名。
        /// </summary>
        public const string Element_Name = "LaserCalibrationList";

        public const string Laser_Calibration_Element_Name = "LaserCalibration";
        public const string Laser_Key_Attribute_Name = "Key";

        /// <summary>
        /// ファイル名
        /// </summary>
        public const string File_Name = "LaserCalibrationList.xml";

        private string structVersion;

        /// <summary>
        /// ファイル情報
        /// </summary>
        private FileInformation fileInformation;

        /// <summary>
        /// 构造方法，用于设置StructVersion版本，用于XML中StructVersion属性
        /// </summary>
        public LaserCalibrationList()
        {
            // Makes every list created with new, including the one inside GetInstance, carry "1.0"
            // before any XML is read; SetValuesFromXElement then replaces it with the file's
            // value.
            StructVersion = Struct_Version;
        }

        /// <summary>
        /// 構造のバージョン
        /// </summary>
        public string StructVersion
        {
            get
            {
                return structVersion;
            }
            set
            {
                structVersion = value;
            }
        }

        /// <summary>
        /// ファイル情報を取得します。
        /// </summary>
        public FileInformation FileInformation
        {
            get
            {
                return fileInformation;
            }
            set
            {
                fileInformation = value;
            }
        }

        /// <summary>
        /// Andor_Ultra897のカメラなら0.8m
        /// それ以外は1.0mを返す
        /// </summary>
        /// <param name="cameraName"></param>
        /// <returns></returns>
        public static decimal GetLaserCalibrationRatio(CameraName cameraName)
        {
            // For example, CameraName.Andor_Ultra897 returns 0.8, and every other camera returns
            // 1.0.
            decimal ratio = 1.0m;

            if (cameraName == CameraName.Andor_Ultra897)
            {
                ratio = 0.8m;
            }

            return ratio;
        }           


        #region I/Oメソッド

        /// <summary>
        /// 指定されたパスよりLaserCalibrationListファイルを読み込んでLaserCalibrationList型でListを返す
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static LaserCalibrationList Load(string path)
        {
            return GetInstance(ICMSchemaUtil.Load(path));
        }


        /// <summary>
        /// Laser校正リストを保存します。
        /// </summary>
        /// <param name="path"></param>
        public void Save(string path)
        {
            // CreateTime and CreateUser are set only when no file exists yet at path, so
            // overwriting an existing file keeps its original creation stamp. FileInformation must
            // be non-null, or this throws NullReferenceException.
            if (!File.Exists(path))
            {
                FileInformation.CreateTime = DateTimeOffset.Now;
                FileInformation.CreateUser = Environment.UserName;
            }
            FileInformation.LastUpdateTime = DateTimeOffset.Now;
            FileInformation.LastUpdateUser = Environment.UserName;
            ICMSchemaUtil.Save(path, GetElement());
        }

        /// <summary>
        /// XMLファイルからインスタンスを作成します。
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static LaserCalibrationList GetInstance(XElement element)
        {
            LaserCalibrationList calibrationList = new LaserCalibrationList();
            calibrationList.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return calibrationList;
        }

        /// <summary>
        /// XML要素を作成します。
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement root = new XElement(ns + Element_Name);
            root.SetAttributeValue(ns + "StructVersion", this.StructVersion);

            root.Add(FileInformation.GetElement("FileInformation"));

            foreach (KeyValuePair<string, PowerCalibrationSetting> pair in this)
            {
                XElement element = new XElement(ns + Laser_Calibration_Element_Name);
                element.SetAttributeValue(ns + Laser_Key_Attribute_Name, pair.Key);
                // The reader looks for a child named PowerCalibrationSetting in ns, so the element
                // returned by the setting's GetElement must carry that name to load back.
                element.Add(pair.Value.GetElement());
                root.Add(element);
            }
            return root;
        }


        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing StructVersion attribute leaves StructVersion null, overwriting the "1.0"
            // set by the constructor.
            StructVersion = (string)element.Attribute(ns + "StructVersion");
            
            FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));

            foreach (XElement laserCalirationElement in element.Elements(ns + Laser_Calibration_Element_Name))
            {
                string laserKey = (string)laserCalirationElement.Attribute(ns + Laser_Key_Attribute_Name);
                PowerCalibrationSetting calibration = PowerCalibrationSetting.GetInstance(laserCalirationElement.Element(ns + "PowerCalibrationSetting"));
                // Dictionary.Add throws ArgumentException for a repeated Key and
                // ArgumentNullException when the Key attribute is missing, so a file with
                // duplicate or absent keys fails to load.
                this.Add(laserKey, calibration);
            }
        }

        #endregion




        /// <summary>
        /// CV7000初期値（2.0仕様）の作成
        /// </summary>
        /// <param name="ratio"> レーザー校正の倍率 </param>
        /// <returns>初期値のLaser校正リスト</returns>
        public static LaserCalibrationList GenDefault_ICM(decimal ratio = 1)
        {
            // StructVersion gets Struct_Version ("1.0") while FileInformation.Version records
            // Current_Version ("2.0"); LastUpdateTime and LastUpdateUser are filled in only by
            // Save.
            LaserCalibrationList newList = new LaserCalibrationList()
            {
                StructVersion = Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = LaserCalibrationList.Element_Name,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
            };
            
            newList.Add(Laser.GenDefault_405nm().Name, PowerCalibrationSetting.GenDefault_405nm(ratio));
            // The two 488 nm entries and the two 561 nm entries rely on the Laser factories
            // returning different names for arguments 0 and 1; a repeated name would make Add
            // throw ArgumentException.
            newList.Add(Laser.GenDefault_488nm(0).Name, PowerCalibrationSetting.GenDefault_488nm_60mW(ratio));
            newList.Add(Laser.GenDefault_488nm(1).Name, PowerCalibrationSetting.GenDefault_488nm_150mW(ratio));
            newList.Add(Laser.GenDefault_561nm(0).Name, PowerCalibrationSetting.GenDefault_561nm_50mW(ratio));
            newList.Add(Laser.GenDefault_561nm(1).Name, PowerCalibrationSetting.GenDefault_561nm_150mW(ratio));
            newList.Add(Laser.GenDefault_640nm().Name, PowerCalibrationSetting.GenDefault_640nm(ratio));

            return newList;
        }


        /// <summary>
        /// CV1000初期値（1.0仕様）。作成せずnullを返す
        /// </summary>
        /// <param name="ratio"> レーザー校正の倍率 </param>
        /// <returns> null </returns>
        public static LaserCalibrationList GenDefault_CV1000(decimal ratio = 1)
        {
            // Returns null rather than a list, whatever ratio is passed, so callers of the 1.0
            // layout must handle a null result.
            return null;
        }
    }
}
