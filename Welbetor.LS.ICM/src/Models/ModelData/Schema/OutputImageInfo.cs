/*
 * Holds which kinds of image to save (a SaveImageFileInfo), together with a structure version and
 * file-management info, and stores them as an OutputImageInfo XML document. Load parses the file
 * through ICMSchemaUtil.Load and then GetInstance. Save fills in the creation fields only when
 * nothing exists yet at the path, always fills in the update fields, and writes the output of
 * GetElement. Reading expects both the FileInformation and SaveImageFileInfo children, and
 * GetElement always writes both.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 出力する画像ファイル情報
    /// </summary>
    [Serializable()]
    public class OutputImageInfo
    {
        /// <summary>
        /// このライブラリが使用するSchema Version
        /// </summary>
        public const string Struct_Version = "1.0";

        /// <summary>
        /// 最新のSchema Version
        /// </summary>
        public const string Current_Version = "1.0";

        /// <summary>
        /// XML要素名
        /// </summary>
        public const string Element_Name = "OutputImageInfo";

        /// <summary>
        /// 保存ファイル名
        /// </summary>
        public const string File_Name = "OutputImageInfo.xml";

        /// <summary>
        /// 構造バージョン
        /// </summary>
        private string structVersion;

        /// <summary>
        /// ファイル管理情報
        /// </summary>
        private FileInformation fileInformation;

        /// <summary>
        /// 保存ファイル設定
        /// </summary>
        private SaveImageFileInfo imageFileInfo = new SaveImageFileInfo();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OutputImageInfo()
        {
            // Sets the library's structure version for objects built in code. Reading replaces it
            // with the file's attribute.
            this.StructVersion = Struct_Version;
        }

        /// <summary>
        /// 構造バージョン
        /// </summary>
        public string StructVersion
        {
            get { return structVersion; }
            set { structVersion = value; }
        }

        /// <summary>
        /// ファイル管理情報
        /// </summary>
        public FileInformation FileInformation
        {
            get { return fileInformation; }
            set { fileInformation = value; }
        }

        /// <summary>
        /// 保存ファイル設定
        /// </summary>
        public SaveImageFileInfo ImageFileInfo
        {
            // Starts as a new SaveImageFileInfo with all three flags false, not the all-true
            // GenDefault. Reading replaces it.
            get { return imageFileInfo; }
            set { imageFileInfo = value; }
        }

        #region Load/Save

        /// <summary>
        /// XMLファイルを読み込んでOutputImageInfoモデルオブジェクトに変換
        /// </summary>
        /// <param name="path">XMLファイルのパス</param>
        /// <returns></returns>
        public static OutputImageInfo Load(string path)
        {
            return OutputImageInfo.GetInstance(ICMSchemaUtil.Load(path));
        }

        /// <summary>
        /// OutputImageInfoモデルオブジェクトをXMLに変換してファイルを書き込み
        /// </summary>
        /// <param name="path">XMLファイルのパス</param>
        /// <returns></returns>
        public void Save(string path)
        {
            // The creation stamp is written only on the first save to a path. When an existing
            // file is overwritten, the creation values already held in FileInformation are kept.
            // FileInformation must be non-null before Save is called.
            if (!File.Exists(path))
            {
                // ファイル管理情報の作成情報（新規保存時のみ）
                this.FileInformation.CreateTime = DateTimeOffset.Now;
                this.FileInformation.CreateUser = System.Environment.UserName;
            }
            // The update time and user are refreshed on every save, whether or not the file is
            // new.
            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = System.Environment.UserName;
            ICMSchemaUtil.Save(path, this.GetElement(), null);
        }

        #endregion

        /// <summary>
        /// XMLを解析してOutputImageInfoのオブジェクトに変換
        /// </summary>
        /// <param name="element">XMLの要素</param>
        /// <returns></returns>
        public static OutputImageInfo GetInstance(XElement element)
        {
            OutputImageInfo imageSetting = new OutputImageInfo();
            imageSetting.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return imageSetting;
        }

        /// <summary>
        /// OutputImageInfoのオブジェクトをXMLに変換
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement xElement = new XElement(ns + Element_Name);
            xElement.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            // FileInformation is always written here; this class has no option to omit it.
            xElement.Add(this.FileInformation.GetElement("FileInformation"));
            xElement.Add(this.ImageFileInfo.GetElement());

            return xElement;
        }

        /// <summary>
        /// XMLの要素値をオブジェクトに設定
        /// </summary>
        /// <param name="element">XMLの要素</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // StructVersion
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");

            // FileInfomation
            FileInformation = ICM.Models.ModelData.Schema.FileInformation.GetInstance(element.Element(ns + "FileInformation"));

            // SaveImageFileInfo
            ImageFileInfo = SaveImageFileInfo.GetInstance(element.Element(ns + "SaveImageFileInfo"));
        }
    }
}
