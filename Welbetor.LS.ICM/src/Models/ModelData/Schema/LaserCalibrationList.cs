/*
 * Stores power calibration settings keyed by a name string, and reads and writes them as one XML
 * document with file metadata. Load parses the file and GetInstance fills a new dictionary through
 * SetValuesFromXElement. Save stamps FileInformation and writes what GetElement builds. Each
 * dictionary entry becomes a LaserCalibration element whose Key attribute holds the dictionary
 * key, with the PowerCalibrationSetting element nested inside it. GenDefault forwards to
 * GenDefault_ICM, which keys four default settings by the names of the matching default lasers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// レーザー校正情報
    /// </summary>
    [Serializable]
    public class LaserCalibrationList : Dictionary<string, PowerCalibrationSetting>
    {
        #region XML定義名

        /// <summary>構造バージョン</summary>
        private const string Struct_Version = "1.0";
        /// <summary>現在バージョン</summary>
        public const string Current_Version = "2.0";
        /// <summary>要素名</summary>
        public const string Element_Name = "LaserCalibrationList";
        /// <summary>レーザー校正情報（要素Name/値）</summary>
        public const string Laser_Calibration_Element_Name = "LaserCalibration";
        /// <summary>キー属性Name</summary>
        public const string Laser_Key_Attribute_Name = "Key";

        /// <summary>ファイル名</summary> 
        public const string File_Name = "LaserCalibrationList.xml";
        #endregion

        /// <summary>構造バージョン</summary>
        private string structVersion;
        /// <summary>構造バージョン</summary>
        public string StructVersion
        {
            set { this.structVersion = value; }
            get { return this.structVersion; }
        }

        /// <summary>ファイル情報</summary>
        private FileInformation fileInformation;
        /// <summary>ファイル情報</summary>
        public FileInformation FileInformation
        {
            get { return this.fileInformation; }
            set { this.fileInformation = value; }
        }


        /// <summary>
        /// The constructor sets StructVersion, which SetValuesFromXElement later replaces with the
        /// file's value, or with null when the attribute is missing.
        /// </summary>
        public LaserCalibrationList()
        {
            // 構造バージョン
            this.StructVersion = LaserCalibrationList.Struct_Version;
        }

        /// <summary>
        /// ファイルよりLaserCalibrationList型のオブジェクトを生成する
        /// </summary>
        /// <param name="path">パス</param>
        /// <returns>LaserCalibrationList型のオブジェクト</returns>
        public static LaserCalibrationList Load(string path)
        {
            return GetInstance(ICMSchemaUtil.Load(path));
        }

        /// <summary>
        /// LaserCalibrationList型のオブジェクトをファイルへ保存する
        /// </summary>
        /// <param name="path">パス</param>
        public void Save(string path)
        {
            // ファイルが存在しない場合のみ設定する
            if (!File.Exists(path))
            {
                // As in the other schema lists, the creation stamp is set only when the target
                // file does not exist yet, and FileInformation must already be non-null.
                this.FileInformation.CreateTime = DateTimeOffset.Now;
                this.FileInformation.CreateUser = Environment.UserName;
            }

            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = Environment.UserName;
            ICMSchemaUtil.Save(path, this.GetElement());
        }

        /// <summary>
        /// XElement情報から、LaserCalibrationList型のオブジェクトを生成する。
        /// </summary>
        /// <param name="element">XElement</param>
        /// <returns>LaserCalibrationList型のオブジェクト</returns>
        public static LaserCalibrationList GetInstance(XElement element)
        {
            var ret = new LaserCalibrationList();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ret;
        }


        /// <summary>
        /// 自分自身をXElementにして返す。
        /// </summary>
        /// <returns>XElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            // The root name is the same Element_Name that GenDefault_ICM writes into
            // FileInformation.Name.
            XElement ret = new XElement(ns + Element_Name);

            ret.SetAttributeValue(ns + "StructVersion", this.StructVersion);           // 属性:構造化バージョン
            ret.Add(this.FileInformation.GetElement("FileInformation"));    // xml:ファイル情報

            // レーザー校正情報を処理する
            foreach (var item in this)
            {
                // The key lives on a wrapper element rather than inside the setting, so
                // PowerCalibrationSetting's own XML stays independent of the dictionary. Entries
                // are written in dictionary enumeration order.
                XElement element = new XElement(ns + LaserCalibrationList.Laser_Calibration_Element_Name);
                element.SetAttributeValue(ns + LaserCalibrationList.Laser_Key_Attribute_Name, item.Key);
                element.Add(item.Value.GetElement());
                ret.Add(element);
            }

            return ret;
        }

        /// <summary>
        /// XElement情報から、自身情報を設定する。
        /// </summary>
        /// <param name="element">XElement</param>
        /// <param name="ns">XNamespace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));

            // Only LaserCalibration children are read. Dictionary.Add throws ArgumentException on
            // a repeated Key and ArgumentNullException when the Key attribute is missing, so keys
            // in the file must be present and unique.
            foreach (XElement itemElement in element.Elements(ns + LaserCalibrationList.Laser_Calibration_Element_Name))
            {
                // レーザー校正情報のKey値を取得
                string key = (string)itemElement.Attribute(ns + LaserCalibrationList.Laser_Key_Attribute_Name);

                // レーザー校正情報のLaserCalibrationSettingを取得
                PowerCalibrationSetting item = PowerCalibrationSetting.GetInstance(itemElement.Element(ns + "PowerCalibrationSetting"));

                // リストに追加
                this.Add(key, item);
            }
        }

        /// <summary>
        /// デフォルトのLaserCalibrationList型のオブジェクトを生成する
        /// </summary>
        public static LaserCalibrationList GenDefault()
        {
            // The default is the GenDefault_ICM set.
            return GenDefault_ICM();
        }
        
        public static LaserCalibrationList GenDefault_ICM()
        {
            // Keys are taken from the Name of each default Laser so that they line up with those
            // lasers. If two of those names were equal, Add would throw on the second one.
            LaserCalibrationList ret = new LaserCalibrationList()
            {
                // 構造化バージョン
                StructVersion = LaserCalibrationList.Struct_Version
            };

            // ファイル情報
            ret.FileInformation = new FileInformation()
            {
                Name = LaserCalibrationList.Element_Name,
                Version = LaserCalibrationList.Current_Version,
                CreateTime = DateTimeOffset.Now,
                CreateUser = "Welbetor"
            };

            // レーザー校正情報
            ret.Add(Laser.GenDefault_405nm().Name, PowerCalibrationSetting.GenDefault_405nm());
            ret.Add(Laser.GenDefault_488nm().Name, PowerCalibrationSetting.GenDefault_488nm());
            ret.Add(Laser.GenDefault_561nm().Name, PowerCalibrationSetting.GenDefault_561nm());
            ret.Add(Laser.GenDefault_640nm().Name, PowerCalibrationSetting.GenDefault_640nm());
            
            return ret;
        }
        
        public static LaserCalibrationList GenDefault_CV1000()
        {
            return null;
        }
    }
}
