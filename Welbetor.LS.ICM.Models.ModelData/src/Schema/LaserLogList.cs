/*
 * Keeps one LaserLog per laser light source, together with a struct version and FileInformation,
 * and saves and loads the whole set as a LaserLogList XML element in ICMSchemaUtil.NS. GenDefault
 * creates a fresh list from the equipment configuration. Load reads a file through ICMSchemaUtil
 * and rebuilds the list. Save stamps FileInformation with the current time and user before
 * writing. FileInformation must be set, by GenDefault, by loading or by the caller, before Save or
 * GetElement is called, because both dereference it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Device;
using Welbetor.LS.ICM.Models.ModelData.Device.LightSource;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [System.Serializable]
    public class LaserLogList : List<LaserLog>
    {
        #region 定数
        private const string Struct_Version = "1.0";
        /// <summary>
        /// The constructor uses Struct_Version and GenDefault uses Current_Version, and both
        /// currently hold the same text.
        /// </summary>
        private const string Current_Version = "1.0";

        /// <summary>
        /// Element name
        /// </summary>
        public const string Element_Name = "LaserLogList";
        public const string File_Name = "LaserLog.txt";
        #endregion

        #region プロパティアクセサ

        public static string FilePath
        {
            // Recomputed on every access from FolderUtil.GetLaserLogFolder joined with File_Name.
            get { return Path.Combine(FolderUtil.GetLaserLogFolder(), File_Name); }
        }

        #region バージョン情報に関すること StructVersion/FileInformation
        private string structVersion;
        public string StructVersion
        {
            get { return structVersion; }
            set { this.structVersion = value; }
        }

        private FileInformation fileInformation;
        public FileInformation FileInformation
        {
            get { return fileInformation; }
            set { fileInformation = value; }
        }

        #endregion


        #endregion


        /// <summary>
        /// Only StructVersion is set here, and FileInformation stays null until assigned.
        /// </summary>
        public LaserLogList()
        {
            this.StructVersion = Struct_Version;
        }

        /// <summary>
        /// xmlファイルをロードし、オブジェクトを返す
        /// </summary>
        /// <param name="path">パス</param>
        /// <returns>xmlファイルから取得されたオブジェクト</returns>
        public static LaserLogList Load(string path)
        {
            XElement root = ICMSchemaUtil.Load(path);
            return GetInstance(root);
        }

        /// <summary>
        /// Save XML file.
        /// </summary>
        /// <param name="path">xml file path.</param>
        public void Save(string path)
        {
            // The creation time and user are stamped only when no file exists at path yet. When
            // overwriting, the creation data already carried in FileInformation is kept, while the
            // last-update fields are refreshed on every save.
            if (!File.Exists(path))
            {
                this.FileInformation.CreateTime = DateTimeOffset.Now;
                this.FileInformation.CreateUser = Environment.UserName;
            }

            // 時刻とユーザ名を記録
            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = Environment.UserName;

            // Casting null to string picks the ICMSchemaUtil.Save overload whose third parameter
            // is a string.
            ICMSchemaUtil.Save(path, this.GetElement(), (string)null);
        }
        /// <summary>
        /// XElementからオブジェクトを取得する
        /// </summary>
        /// <param name="element">xmlから取得されたXElementオブジェクト</param>
        /// <returns>xmlファイルから取得されたオブジェクト</returns>
        public static LaserLogList GetInstance(XElement element)
        {
            LaserLogList resObj = new LaserLogList();
            resObj.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return resObj;
        }

        /// <summary>
        /// XElementオブジェクトを返す
        /// </summary>
        /// <returns>XElementオブジェクト</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement root = new XElement(ns + Element_Name);

            root.SetAttributeValue(ns + "StructVersion", this.StructVersion);

            root.Add(this.FileInformation.GetElement("FileInformation"));

            for (int i = 0; i < this.Count; i++)
            {
                root.Add(this[i].GetElement());
            }

            return root;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // If the attribute is missing, the explicit string cast of a null XAttribute gives
            // null, so StructVersion becomes null instead of keeping the constructor value.
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");

            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));

            foreach (XElement child in element.Elements(ns + "LaserLog"))
            {
                // Entries here are read with true as the second argument, whereas ResetHistory
                // reads the same LaserLog elements with false.
                this.Add(LaserLog.GetInstance(child, true));
            }
        }

        /// <summary>
        /// Laserログ情報を自機構成から生成する
        /// </summary>
        /// <param name="equipmentConfiguration"></param>
        /// <returns></returns>
        public static LaserLogList GenDefault(EquipmentConfiguration equipmentConfiguration)
        {
            LaserLogList resObj = new LaserLogList()
            {
                StructVersion = Current_Version,

                FileInformation = new FileInformation()
                {
                    Name = Element_Name,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor",
                },
            };

            // Entries follow the order of LightSourceList. Only sources whose parameter Type is
            // Laser get a log, keyed by their LightSourceIndex and Name.
            foreach (ILightSource lightSource in equipmentConfiguration.LightSourceList)
            {
                if (lightSource.ToLightSourceParameter().Type == LightSourceType.Laser)
                {
                    resObj.Add(LaserLog.GenDefault(lightSource.LightSourceIndex, lightSource.Name));
                }
            }

            return resObj;
        }
    }
}
