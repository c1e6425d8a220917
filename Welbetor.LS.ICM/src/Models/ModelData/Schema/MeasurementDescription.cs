/*
 * Stores a dated description list for a measurement: each Description has a timestamp, a user and
 * free text. MeasurementDescription wraps the list with file metadata and loads and saves it as an
 * XML file through ICMSchemaUtil. Save creates FileInformation if there is none, stamps the
 * last-update fields, and writes the element, with each Description becoming one child in list
 * order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>MeasurementDescriptionクラス
    /// </summary>
    [Serializable]
    public class MeasurementDescription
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
        public const string Element_Name = "MeasurementDescription";

        /// <summary>
        /// DescriptionList エレメント名
        /// </summary>
        public const string DescriptionList_Element_Name = "DescriptionList";

        /// <summary>
        /// ファイル名
        /// </summary>
        public const string File_Name = "MeasurementDescription.xml";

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
        /// 説明リスト
        /// </summary>
        private List<Description> descriptionList = new List<Description>();

        #endregion

        #region  コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MeasurementDescription()
        {
            // New instances get version "1.0", and loading replaces it with the stored attribute.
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

        /// <summary>説明リスト</summary>
        public List<Description> DescriptionList
        {
            get { return this.descriptionList; }
            set { this.descriptionList = value; }
        }

        #endregion

        #region メソッド
        /// <summary>
        /// XMLファイルのロード
        /// </summary>
        /// <param name="path">Msファイルパス</param>
        /// <returns>XML格納モデルのインスタンス</returns>
        public static MeasurementDescription Load(string path)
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
                // The creation fields are set only when there is no FileInformation yet, so a
                // loaded file keeps its original creator and time.
                this.FileInformation = new FileInformation()
                {
                    Version = Struct_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = Environment.UserName,
                    Name = Element_Name
                };
            }
            // The last-update user and time are refreshed on every save.
            this.FileInformation.LastUpdateUser = Environment.UserName;
            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;

            ICMSchemaUtil.Save(path, this.GetElement());
        }

        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <param name="element">XML Element情報</param>
        /// <returns>XML格納モデルのインスタンス</returns>
        public static MeasurementDescription GetInstance(XElement element)
        {
            MeasurementDescription measurementDescriptionSheet = new MeasurementDescription();
            measurementDescriptionSheet.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return measurementDescriptionSheet;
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

            // FileInformation is written without a null check, so it must be set before GetElement
            // runs outside Save.
            recipe.Add(this.FileInformation.GetElement("FileInformation"));
            recipe.Add(this.GetElementDescriptionList());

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

            // The DescriptionList element must be present, because the helper enumerates its
            // children directly.
            this.DescriptionList
              = GetInstanceDescriptionList(element.Element(ns + DescriptionList_Element_Name));

        }

        /// <summary>
        /// DescriptionList XML Element取得
        /// </summary>
        /// <returns>DescriptionList XML Element</returns>
        private XElement GetElementDescriptionList()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + DescriptionList_Element_Name);

            // Descriptions are written in list order, and reading keeps document order.
            for (var i = 0; i < this.DescriptionList.Count; i++)
            {
                element.Add(this.DescriptionList[i].GetElement());
            }
            return element;
        }

        /// <summary>
        /// DescriptionList XML Element情報から値を所得する
        /// </summary>
        /// <param name="element"> DescriptionList XML Element情報</param>
        /// <returns>DescriptionListリスト</returns>
        private static List<Description> GetInstanceDescriptionList(XElement element)
        {
            var list = new List<Description>();
            // Every child is parsed as a Description whatever its element name.
            IEnumerable<XElement> elements = element.Elements();
            foreach (XElement ele in elements)
            {
                list.Add(Description.GetInstance(ele));
            }
            return list;
        }
        #endregion

    }

    /// <summary>Descriptionクラス
    /// </summary>
    [Serializable]
    public class Description
    {
        #region 定数 

        /// <summary>
        /// エレメント名
        /// </summary>
        public const string Element_Name = "Description";

        #endregion
        #region プロパティ

        /// <summary>日付</summary>
        public DateTimeOffset Date
        {
            get { return this.date; }
            set { this.date = value; }
        }

        /// <summary>ユーザ</summary>
        public string User
        {
            get { return this.user; }
            set { this.user = value; }
        }

        /// <summary>内容</summary>
        public String Text
        {
            get { return this.text; }
            set { this.text = value; }
        }
        #endregion
        #region メソッド
        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <param name="element">XML Element情報</param>
        /// <returns>XML格納モデルのインスタンス</returns>
        public static Description GetInstance(XElement element)
        {
            Description e = new Description();
            e.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return e;
        }

        /// <summary>
        /// XML Element取得
        /// </summary>
        /// <returns>XML Element情報</returns>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            XElement descriotion = new XElement(ns + Element_Name);
            // The date is written with its offset in the XML date-time format and read back by the
            // DateTimeOffset cast. A null User leaves the attribute out, so it reloads as null.
            descriotion.SetAttributeValue(ns + "Date", Date);
            descriotion.SetAttributeValue(ns + "User", User);
            // Null text is written as empty text, so it reloads as "".
            descriotion.Value = Text == null ? "" : Text;
            return descriotion;
        }

        /// <summary>
        /// XMLから値を取り込むメソッド
        /// </summary>
        /// <param name="element">XML Element情報</param>
        /// <param name="ns">nameSpace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Date is required, and a missing attribute makes the cast throw
            // ArgumentNullException.
            this.Date = (DateTimeOffset)element.Attribute(ns + "Date");
            this.User = (string)element.Attribute(ns + "User");
            // Value joins all descendant text of the element.
            this.Text = element.Value;
        }
        #endregion
        #region メンバ

        /// <summary>
        /// 日付
        /// </summary>
        private DateTimeOffset date;

        /// <summary>
        /// ユーザ
        /// </summary>
        private string user;

        /// <summary>
        /// 内容
        /// </summary>
        private string text = "";
        #endregion

    }
}
