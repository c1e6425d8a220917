/*
 * Holds display settings for observation result images as a list of per-channel settings together
 * with file metadata, and loads and saves them as an XML file through ICMSchemaUtil. Load parses
 * the file and builds an instance. Save first creates FileInformation if there is none, stamps the
 * last-update fields, and then writes the element. GetElement needs FileInformation to be
 * non-null, which is true after GetInstance or Save but not straight after the constructor.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 観察結果画像の表示設定情報格納用
    /// </summary>
    [Serializable]
    public class ImageViewSetting
    {

        #region 定数 

        /// <summary>
        /// 構造バージョン (==1.0)
        /// </summary>
        public const string Struct_Version = "1.0";

        /// <summary>
        /// 現在バージョン (==1.0)
        /// </summary>
        public const string Current_Version = "1.0";

        /// <summary>
        /// エレメント名
        /// </summary>
        public const string Element_Name = "ImageViewSetting";

        /// <summary>
        /// ChannelViewSettingList エレメント名
        /// </summary>
        public const string ChannelViewSettingList_Element_Name = "ChannelViewSettingList";

        /// <summary>
        /// ファイル名
        /// </summary>
        public const string File_Name = "ImageViewSetting.xml";
        #endregion

        #region メンバ

        /// <summary>
        /// 構造バージョン
        /// </summary>
        private string structVersion;

        /// <summary>
        /// ファイル情報
        /// </summary>
        private FileInformation fileInformation;

        /// <summary>
        /// Ch別の表示設定情報
        /// </summary>
        private List<ChannelViewSetting> channelViewSettingList = new List<ChannelViewSetting>();
        #endregion

        #region  コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ImageViewSetting()
        {
            // New instances get version "1.0", and loading overwrites it with the stored
            // attribute.
            this.StructVersion = Struct_Version;
        }
        #endregion

        #region プロパティ

        /// <summary>構造バージョン</summary>
        public string StructVersion
        {
            get { return this.structVersion; }
            set { this.structVersion = value; }
        }

        /// <summary>ファイル情報</summary>
        public FileInformation FileInformation
        {
            get { return this.fileInformation; }
            set { this.fileInformation = value; }
        }

        /// <summary>Ch別の表示設定情報</summary>
        public List<ChannelViewSetting> ChannelViewSettingList
        {
            get { return this.channelViewSettingList; }
            set { this.channelViewSettingList = value; }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// XMLファイルのロード
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>XML格納モデルのインスタンス</returns>
        public static ImageViewSetting Load(string path)
        {
            // 特殊なため、別に実装
            return GetInstance(ICMSchemaUtil.Load(path));
        }

        /// <summary>
        /// XMLファイルのセーブ
        /// </summary>
        /// <param name="path">XML格納フォルダパス</param>
        public void Save(string path)
        {
            //ファイル情報の更新
            if (this.FileInformation == null)
            {
                // The creation fields are set only when no FileInformation exists, so a loaded
                // file keeps its original creator and creation time.
                this.FileInformation = new FileInformation()
                {
                    Version = Struct_Version,
                    Name = Element_Name,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = Environment.UserName
                };
            }
            // The last-update time and user are refreshed on every save.
            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            // An instance built with the constructor and never loaded gets a new FileInformation
            // above before it is stamped.
            this.FileInformation.LastUpdateUser = Environment.UserName;

            ICMSchemaUtil.Save(path, this.GetElement());
        }

        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <param name="element">XML Element情報</param>
        /// <returns>XML格納モデルのインスタンス</returns>
        public static ImageViewSetting GetInstance(XElement element)
        {
            ImageViewSetting imageViewSettingSheet = new ImageViewSetting();
            imageViewSettingSheet.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return imageViewSettingSheet;
        }

        /// <summary>
        /// XML Element取得
        /// </summary>
        /// <returns>XML Element情報</returns>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            XElement recipe = new XElement(ns + Element_Name);
            recipe.SetAttributeValue(ns + "StructVersion", this.StructVersion);

            // FileInformation is written without a null check, so calling GetElement directly on a
            // freshly constructed instance needs FileInformation assigned first.
            recipe.Add(this.FileInformation.GetElement("FileInformation"));
            recipe.Add(this.GetElementChannelViewSettingList());

            return recipe;
        }

        /// <summary>
        /// XMLから値を取り込むメソッド
        /// </summary>
        /// <param name="element">XML Element情報</param>
        /// <param name="ns">nameSpace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");

            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));

            // The ChannelViewSettingList element must be present, because its children are
            // enumerated directly.
            this.ChannelViewSettingList
              = GetInstanceChannelViewSettingList(element.Element(ns + ChannelViewSettingList_Element_Name));

        }

        /// <summary>
        /// ChannelViewSettingList XML Element取得
        /// </summary>
        /// <returns>ChannelViewSettingList XML Element</returns>
        private XElement GetElementChannelViewSettingList()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + ChannelViewSettingList_Element_Name);

            // Channels are written in list order, and the reader keeps document order.
            for (var i = 0; i < this.ChannelViewSettingList.Count; i++)
            {
                element.Add(this.ChannelViewSettingList[i].GetElement());
            }
            return element;
        }

        /// <summary>
        /// ChannelViewSettingList XML Element情報から値を所得する
        /// </summary>
        /// <param name="element"> ChannelViewSettingList XML Element情報</param>
        /// <returns>ChannelViewSettingListリスト</returns>
        private static List<ChannelViewSetting> GetInstanceChannelViewSettingList(XElement element)
        {
            var list = new List<ChannelViewSetting>();
            // Every child is parsed as a ChannelViewSetting whatever its element name.
            IEnumerable<XElement> elements = element.Elements();
            foreach (XElement ele in elements)
            {
                list.Add(ChannelViewSetting.GetInstance(ele));
            }

            return list;
        }
        #endregion

    }
}
