/*
 * Holds a free-text description with file metadata and stores it as an XML file through
 * PFSchemaUtil. Load reads a file into an element and builds the object with GetInstance; Save
 * stamps FileInformation with creation and update details and writes GetElement's output. The text
 * lives in an optional Text child element, so a null text is stored as a missing element.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 説明クラス
    /// </summary>
    [Serializable]
    public class MeasurementDescription
    {
        #region 定数定義

        /// <summary>
        /// 構造体のバージョン番号を表す文字列定数
        /// </summary>
        public const string Struct_Version = "1.0";

        /// <summary>
        /// 現在の設定ファイルのバージョン番号を表す文字列
        /// </summary>
        public const string Current_Version = "1.0";

        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "MeasurementDescription";

        /// <summary>
        /// 本文要素名
        /// </summary>
        public const string Text_Element_Name = "Text";

        /// <summary>
        /// ファイル名Prefix
        /// </summary>
        public const string File_Name_Prefix = "Description_";

        /// <summary>
        /// ファイル拡張子
        /// </summary>
        public const string File_Extension = ".xml";

        #endregion

        #region メンバー変数

        /// <summary>
        /// 構造体のバージョン番号
        /// </summary>
        private string structVersion;

        /// <summary>
        /// ファイル情報
        /// </summary>
        private FileInformation fileInformation;

        /// <summary>
        /// テキスト
        /// </summary>
        private string text;

        #endregion

        #region プロパティ

        /// <summary>
        /// 構造体のバージョン番号
        /// </summary>
        public string StructVersion
        {
            get { return this.structVersion; }
            set { this.structVersion = value; }
        }

        /// <summary>
        /// ファイル情報
        /// </summary>
        public FileInformation FileInformation
        {
            get { return this.fileInformation; }
            set { this.fileInformation = value; }
        }

        /// <summary>
        /// 本文
        /// </summary>
        public string Text
        {
            get { return this.text; }
            set { this.text = value; }
        }
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MeasurementDescription()
        {
            // SetValuesFromXElement overwrites this version with the file's value when reading.
            this.StructVersion = MeasurementDescription.Struct_Version;
        }

        #endregion

        #region メソッド

        #region 入出力

        /// <summary>
        /// XMLファイルから取得
        /// </summary>
        /// <param name="path">ファイル出力先</param>
        public static MeasurementDescription Load(string path)
        {
            return MeasurementDescription.GetInstance(PFSchemaUtil.Load(path, true));
        }
        /// <summary>
        /// XMLファイルに保存
        /// </summary>
        /// <param name="path">ファイル出力先</param>
        /// <param name="user">ユーザ名</param>
        public void Save(string path, string user)
        {
            // Creation details are set only when path has no file yet, while the update details
            // below are set on every save. FileInformation must be set before Save, since the
            // constructor leaves it null.
            if (!System.IO.File.Exists(path))
            {
                this.FileInformation.CreateTime = System.DateTimeOffset.Now;
                this.FileInformation.CreateUser = user;
            }

            this.FileInformation.LastUpdateTime = System.DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = user;

            PFSchemaUtil.Save(path, this.GetElement(), null);
        }
        #endregion

        #region XML

        /// <summary>
        /// XMLElementから本クラスのインスタンスを取得する
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <returns>本クラスのインスタンス</returns>
        public static MeasurementDescription GetInstance(XElement element)
        {
            var instance = new MeasurementDescription();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// XElementを取得する
        /// </summary>
        /// <returns>取得したXElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            var element = new XElement(ns + MeasurementDescription.Element_Name);
            element.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            element.Add(this.FileInformation.GetElement("FileInformation"));
            // A null text writes no Text element; an empty string writes an empty element, which
            // reads back as an empty string.
            if (text != null)
            {
                var tElm = new XElement(ns + Text_Element_Name);
                tElm.Value = this.Text;
                element.Add(tElm);
            }
            return element;
        }


        /// <summary>
        /// XElementから値を設定する
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <param name="ns">XNamespace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing StructVersion reads as null, because the string conversion of a null
            // attribute gives null.
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            var tElm = element.Element(ns + Text_Element_Name);
            // Without a Text element, Text keeps its current value, which is null for an instance
            // from GetInstance.
            if (tElm != null)
            {
                this.Text = tElm.Value;
            }
        }
        #endregion

        #endregion
    }
}
