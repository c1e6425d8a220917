/*
 * Holds adjustment parameters and converts them to and from XML in the ICMSchemaUtil namespace. An
 * instance has a structure version, file information and a list of laser specifications. Load
 * reads a file through ICMSchemaUtil.Load and passes the root to GetInstance, which builds a new
 * instance and fills it from the StructVersion attribute, the FileInformation child and the laser
 * list child. Save always stamps the last-update time and user, adds creation data only when the
 * target file does not exist yet, then builds the tree with GetElement and writes it. The
 * GenDefault_ICM overloads build a new instance whose laser list comes from a camera-specific
 * generator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using static Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 補正データ（調整パラメータ）
    /// </summary>
    [Serializable]
    public class AdjustmentParameter
    {
        /// <summary>
        /// Struct_Version is what the constructor assigns, while Current_Version is what
        /// GenDefault_ICM uses for both StructVersion and FileInformation.Version; the two
        /// constants are separate even though they hold the same text.
        /// </summary>
        private const string Struct_Version = "1.0";
        public const string Current_Version = "1.0";
        public const string Element_Name = "AdjustmentParameter";
        /// <summary>
        /// This name is used both when writing and when reading the laser list, so changing it
        /// means files written under the old name are no longer found on load.
        /// </summary>
        public const string Laser_Specification_List_Element_Name = "LaserSpecificationList";
        public const string File_Name = "AdjustmentParameter.xml";

        /// <summary>構造のバージョン情報</summary>
        private string structVersion;
        /// <summary>ファイル情報</summary>
        private FileInformation fileInformation;
        /// <summary>レーザー光設定情報のリスト</summary>
        private List<LaserSpecification> laserSpecificationList;

        /// <summary>
        /// コンストラクター
        /// </summary>
        public AdjustmentParameter()
        {
            // Gives a new instance a version before anything else runs; SetValuesFromXElement
            // overwrites it with whatever the loaded file holds.
            this.StructVersion = Struct_Version;
        }

        /// <summary>
        /// 構造のバージョン情報 の取得、設定を行います。
        /// </summary>
        /// <value>StructVersion</value>
        public string StructVersion
        {
            get { return this.structVersion; }
            set { this.structVersion = value; }
        }

        /// <summary>
        /// ファイル情報 の取得、設定を行います。
        /// </summary>
        /// <value>FileInformation</value>
        public FileInformation FileInformation
        {
            get { return this.fileInformation; }
            set { this.fileInformation = value; }
        }

        /// <summary>
        /// レーザー光設定情報のリスト の取得、設定を行います。
        /// </summary>
        /// <value>LaserSpecificationList</value>
        public List<LaserSpecification> LaserSpecificationList
        {
            get { return this.laserSpecificationList; }
            set { this.laserSpecificationList = value; }
        }

        /// <summary>
        /// 補正データ（調整パラメータ）のインスタンスを取得します。
        /// </summary>
        /// <param name="path">補正データ（調整パラメータ）のファイルパス</param>
        public static AdjustmentParameter Load(string path)
        {
            XElement element = ICMSchemaUtil.Load(path);
            return GetInstance(element);
        }

        /// <summary>
        /// 補正データ（調整パラメータ）を保存します。
        /// </summary>
        /// <param name="path">補正データ（調整パラメータ）のファイルパス</param>
        public void Save(string path)
        {
            // Creation time and user are set only for a new file; when overwriting, the values
            // already in FileInformation (for example from Load) are kept. FileInformation must be
            // non-null here, so the instance must come from Load, GetInstance or GenDefault_ICM,
            // or have it set by hand.
            if (!File.Exists(path))
            {
                this.FileInformation.CreateTime = DateTimeOffset.Now;
                this.FileInformation.CreateUser = Environment.UserName;
            }

            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = Environment.UserName;

            // The element is built after the stamps are set, so the written XML contains the new
            // times and user names.
            XElement element = GetElement();
            ICMSchemaUtil.Save(path, element, null);
        }

        /// <summary>
        /// Builds an empty instance and fills it from the element, which lets containers of this
        /// type read it without going through a file.
        /// </summary>
        public static AdjustmentParameter GetInstance(XElement element)
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var result = new AdjustmentParameter();
            result.SetValuesFromXElement(element, ns);
            return result;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            // The child is named "FileInformation", the same name SetValuesFromXElement looks up,
            // so the two must change together.
            element.Add(this.FileInformation.GetElement("FileInformation"));
            // Output order is the StructVersion attribute, then FileInformation, then the laser
            // list container.
            element.Add(GetElementLaserSpecificationList());
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The explicit string conversion yields null when the attribute is absent, so such a
            // file loads with a null StructVersion rather than the constructor's value.
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            // If the list element is absent, element.Element returns null and the Elements() call
            // in GetInstanceLaserSpecificationList throws a NullReferenceException.
            this.LaserSpecificationList = GetInstanceLaserSpecificationList(element.Element(ns + AdjustmentParameter.Laser_Specification_List_Element_Name));
        }

        private XElement GetElementLaserSpecificationList()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + Laser_Specification_List_Element_Name);
            // LaserSpecificationList must be non-null; an empty list produces an empty container
            // element, which loads back as an empty list.
            foreach (var ls in LaserSpecificationList)
            {
                element.Add(ls.GetElement());
            }
            return element;
        }

        private static List<LaserSpecification> GetInstanceLaserSpecificationList(XElement element)
        {
            var n = new List<LaserSpecification>();
            // Every child is read as a LaserSpecification whatever its name, in document order.
            foreach (var item in element.Elements())
            {
                n.Add(LaserSpecification.GetInstance(item));
            }
            return n;
        }

        /// <summary>基本仕様に（カメラOrca用）記載されていた初期値を生成する</summary>
        public static AdjustmentParameter GenDefault_ICM(CameraName camera)
        {
            Func<List<LaserSpecification>> func;

            // Only Zyla_55 selects the Zyla generator; every other camera value gets the Orca
            // defaults.
            if (camera == CameraName.Zyla_55)
            {
                func = LaserSpecification.GenDefault_Zyla;
            }
            else
            {
                func = LaserSpecification.GenDefault_Orca;
            }
            return GenDefault_ICM(func);
        }
        public static AdjustmentParameter GenDefault_ICM(Func<List<LaserSpecification>> genDefaultLaserSpecificationFunc)
        {
            // StructVersion is set to Current_Version, replacing the constructor's value. Only the
            // creation fields are filled here; Save adds the last-update fields the first time the
            // instance is written.
            return new AdjustmentParameter()
            {
                StructVersion = Current_Version,
                FileInformation = new FileInformation()
                {
                    Name = Element_Name,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor",
                },
                LaserSpecificationList = genDefaultLaserSpecificationFunc(),
            };
        }

        /// <summary>基本仕様に（カメラOrca用）記載されていた初期値を生成する</summary>
        public static AdjustmentParameter GenDefault_CV1000(CameraName camera)
        {
            // CV1000用は廃止
            return null;
        }
    }
}
