/*
 * Holds the metadata validation and output options and maps them to attributes of one XML element.
 * The options are XML validation, tile-index output, projection renaming, a suffix for
 * auto-detected projection names and a folder/file separator character. GetInstance starts from
 * the field initializers and overwrites them from the element. The two older flags are required,
 * while the three later attributes are applied only when present, so files lacking them keep the
 * initializer values. GetElement writes all five attributes back, and GenDefault sets the same
 * values as the initializers explicitly.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>CV8kMetadataの検証オプション</summary>
    [Serializable]
    public class CV8kMetadataOption
    {
        /// <summary>
        /// The element name differs from the class name; CV8kMetadataSystemParameter finds this
        /// child through the constant, so it must match what existing files contain.
        /// </summary>
        public const string Element_Name = "CVMetadataOption";
        /// <summary>未設定時の自動検出Projection名に付けるサフィックスのデフォルト値</summary>
        public const string Default_WPI_Name_Suffix = "_Projection";
        /// <summary>フォルダ名とファイル名の区切り文字のデフォルト値</summary>
        public const char Default_MLF_Directory_Separator = '/';

        // IsValidateXML の初期値は、ユーザーマニュアルのデフォルト動作に合わせて false に変更
        private bool isValidateXML = false;
        /// <summary>
        /// Defaults to false, and loading always overwrites it, because the attribute is required.
        /// </summary>
        private bool isAlwaysOutputTileIndex = false;
        // 初期値はデフォルト動作に合わせて true にするが、後方互換性のためfalseにできるように残す
        private bool isRenameProjectionInMetadata = true;
        /// <summary>
        /// These initializers matter for loading: when their attributes are missing,
        /// SetValuesFromXElement leaves the fields at these values.
        /// </summary>
        private string wpiNameSuffixWithDuplicate = Default_WPI_Name_Suffix;
        // フォルダ名とファイル名の区切り文字（指定されるまでのデフォルト値は"/"）
        private char mflDirectorySeparator = Default_MLF_Directory_Separator;

        /// <summary>
        /// メタデータチェックの有効化
        /// </summary>
        public bool IsValidateXML
        {
            get { return this.isValidateXML; }
            set { this.isValidateXML = value; }
        }
        /// <summary>
        /// 常にタイルインデックスを出力
        /// </summary>
        public bool IsAlwaysOutputTileIndex
        {
            get { return this.isAlwaysOutputTileIndex; }
            set { this.isAlwaysOutputTileIndex = value; }
        }
        /// <summary>
        /// メタデータのProjectionの画像名変更
        /// </summary>
        public bool IsRenameProjectionInMetadata
        {
            get { return this.isRenameProjectionInMetadata; }
            set { this.isRenameProjectionInMetadata = value; }
        }
        /// <summary>
        /// 設定値未設定時の自動検出Projection名に付けるサフィックス
        /// 但しProjection名は@MLFとしてユーザ未入力の時のみ自動生成
        /// </summary>
        public string WPINameSuffixWithDuplicate
        {
            get { return this.wpiNameSuffixWithDuplicate; }
            set { this.wpiNameSuffixWithDuplicate = value; }
        }
        /// <summary>
        /// フォルダ名とファイル名の区切り文字
        /// </summary>
        public char MLFDirectorySeparator
        {
            get { return this.mflDirectorySeparator; }
            set { this.mflDirectorySeparator = value; }
        }

        /// <summary>
        /// メタデータチェック・出力オプションのインスタンスを取得
        /// </summary>
        public static CV8kMetadataOption GetInstance(XElement element)
        {
            CV8kMetadataOption result = new CV8kMetadataOption();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        /// <summary>
        /// メタデータチェック・出力オプションの XELement を取得
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // SetAttributeValue writes bools in XML form, "true" or "false", which the explicit
            // bool conversion on load reads back.
            element.SetAttributeValue(ns + "IsValidateXML", this.IsValidateXML);
            element.SetAttributeValue(ns + "IsAlwaysOutputTileIndex", this.IsAlwaysOutputTileIndex);
            element.SetAttributeValue(ns + "IsRenameProjectionInMetadata", this.IsRenameProjectionInMetadata);
            element.SetAttributeValue(ns + "WPINameSuffixWithDuplicate", this.WPINameSuffixWithDuplicate);
            // The char is written as its one-character string, so the default '/' becomes "/".
            element.SetAttributeValue(ns + "MLFDirectorySeparator", this.MLFDirectorySeparator);

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Both flags are required: the explicit bool conversion throws ArgumentNullException
            // when the attribute is absent, and FormatException when the text is not a valid XML
            // boolean.
            this.IsValidateXML = (bool)element.Attribute(ns + "IsValidateXML");
            this.IsAlwaysOutputTileIndex = (bool)element.Attribute(ns + "IsAlwaysOutputTileIndex");

            // 下記属性を MetadataのVersion2.0から変更
            // 2.0でのDefaultの動作に合わせて、属性がない場合は変更した値に設定する
            var isRenameProjectionInMetadata = element.Attribute(ns + "IsRenameProjectionInMetadata");
            // When the attribute is absent, the field keeps its initializer value of true.
            if (isRenameProjectionInMetadata != null)
            {
                this.IsRenameProjectionInMetadata = (bool)isRenameProjectionInMetadata;
            }

            var wpiNameSuffixWithDuplicate = element.Attribute(ns + "WPINameSuffixWithDuplicate");
            if (wpiNameSuffixWithDuplicate != null)
            {
                // A present but empty attribute is taken as an empty suffix; unlike the separator
                // below, the suffix has no length check.
                this.WPINameSuffixWithDuplicate = wpiNameSuffixWithDuplicate.Value;
            }

            var mflDirectorySeparator = element.Attribute(ns + "MLFDirectorySeparator");
            if (mflDirectorySeparator != null)
            {
                // Only the first character is used, so "ab" gives 'a'. An empty value keeps the
                // current separator, which is '/' on a fresh instance.
                this.MLFDirectorySeparator = mflDirectorySeparator.Value.Length > 0 ? mflDirectorySeparator.Value[0] : this.MLFDirectorySeparator;
            }
        }

        /// <summary>
        /// メタデータチェック・出力オプションの初期値を生成する
        /// </summary>
        public static CV8kMetadataOption GenDefault()
        {
            // Equivalent to the field initializers, but it states each default in one place.
            return new CV8kMetadataOption()
            {
                IsValidateXML = false,
                IsAlwaysOutputTileIndex = false,
                IsRenameProjectionInMetadata = true,
                WPINameSuffixWithDuplicate = Default_WPI_Name_Suffix,
                MLFDirectorySeparator = Default_MLF_Directory_Separator,
            };
        }
    }
}
