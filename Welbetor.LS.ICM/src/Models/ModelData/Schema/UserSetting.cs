/*
 * Represents the per-user settings file, named by File_Name, made of file metadata, user
 * information, user folder information, other user parameters and debug parameters. Load hands the
 * element returned by ICMSchemaUtil.Load to GetInstance, which builds each part from its child
 * element by name. GetElement and Save go the other way, with each part writing its own child.
 * Every part must be non-null before GetElement or Save, as GenDefault or Load leaves them.
 * GenDefault builds the first-run settings from each part's own GenDefault.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// ユーザー毎のセッティング
    /// </summary>
    [Serializable]
    public class UserSetting
    {
        private const string Struct_Version = "1.0";

        /// <summary>
        /// Configファイルのバージョン
        /// </summary>
        private const string Current_Version = "1.0";

        public const string Element_Name = "UserSetting";

        /// <summary>
        /// ファイル名
        /// </summary>
        public const string File_Name = "UserSetting.xml";

        /// <summary>
        /// 構造バージョン
        /// </summary>
        private string structVersion;

        /// <summary>
        /// ファイル情報
        /// </summary>
        private FileInformation fileInformation;

        /// <summary>
        /// ユーザー情報
        /// </summary>
        private UserInfo userInfo;

        private UserFolderInfo userFolderInfo;

        private OtherUserParameters otherUserParameters;

        private DebugParameter debugParameter;

        public UserSetting()
        {
            // StructVersion is preset for new objects; GetInstance then overwrites it with the
            // file's value, which is null when the attribute is missing.
            this.StructVersion = Struct_Version;
        }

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
        /// ファイル情報
        /// </summary>
        public FileInformation FileInformation
        {
            get
            {
                return this.fileInformation;
            }

            set
            {
                this.fileInformation = value;
            }
        }

        /// <summary>
        /// ユーザー情報
        /// </summary>
        public UserInfo UserInfo
        {
            get
            {
                return this.userInfo;
            }

            set
            {
                this.userInfo = value;
            }
        }

        /// <summary>
        /// ユーザーフォルダー情報
        /// </summary>
        public UserFolderInfo UserFolderInfo
        {
            get
            {
                return this.userFolderInfo;
            }

            set
            {
                this.userFolderInfo = value;
            }
        }

        /// <summary>
        /// その他ユーザーパラメーター
        /// </summary>
        public OtherUserParameters OtherUserParameters
        {
            get
            {
                return this.otherUserParameters;
            }

            set
            {
                this.otherUserParameters = value;
            }
        }

        /// <summary>
        /// デバッグパラメーター
        /// </summary>
        public DebugParameter DebugParameter
        {
            get
            {
                return debugParameter;
            }

            set
            {
                debugParameter = value;
            }
        }

        /// <summary>
        /// 設定値の読み込み
        /// </summary>
        /// <param name="path">XMLファイルパス</param>
        /// <returns>設定値</returns>
        public static UserSetting Load(string path)
        {
            return GetInstance(ICMSchemaUtil.Load(path));
        }

        /// <summary>
        /// 設定値の保存
        /// </summary>
        /// <param name="path"></param>
        public void Save(string path)
        {
            // Creation data is stamped only for a new file; saving over an existing file keeps the
            // loaded creation time and user.
            if (!File.Exists(path))
            {
                // 存在していない場合は作成日時を入力する。
                this.FileInformation.CreateTime = DateTimeOffset.Now;
                this.FileInformation.CreateUser = Environment.UserName;
            }

            // 最終更新日時を入力する
            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = Environment.UserName;

            // GetElement runs after the stamps, so the written file carries the new update time
            // and user.
            ICMSchemaUtil.Save(path, GetElement(), null);
        }

        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static UserSetting GetInstance(XElement element)
        {
            var value = new UserSetting();
            value.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return value;
        }

        /// <summary>
        /// XElement取得
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            // A null StructVersion writes no attribute.
            element.SetAttributeValue(ns + "StructVersion", this.StructVersion);

            // ファイル情報
            element.Add(this.FileInformation.GetElement("FileInformation"));

            // ユーザー情報
            element.Add(this.UserInfo.GetElement());

            // ユーザーフォルダー情報
            element.Add(this.UserFolderInfo.GetElement());

            // その他ユーザーパラメーター
            element.Add(this.OtherUserParameters.GetElement());

            // Each part writes its own child under its own element name, which
            // SetValuesFromXElement looks up again; a null part throws here.
            element.Add(this.DebugParameter.GetElement());

            return element;
        }

        /// <summary>
        /// 要素から値設定
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The version is read but not compared with Struct_Version. Children are found by
            // name, so their order in the file does not matter. A missing UserFolderInfo,
            // OtherUserParameters or DebugParameter child passes null, which makes those readers
            // throw.
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");

            // ファイル情報
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));

            // ユーザー情報
            this.UserInfo = UserInfo.GetInstance(element.Element(ns + "UserInfo"));

            // ユーザーフォルダー情報
            this.UserFolderInfo = UserFolderInfo.GetInstance(element.Element(ns + "UserFolderInfo"));

            // その他ユーザーパラメーター
            this.OtherUserParameters = OtherUserParameters.GetInstance(element.Element(ns + "OtherUserParameters"));

            // デバッグパラメーター
            this.DebugParameter = DebugParameter.GetInstance(element.Element(ns + "DebugParameter"));
        }

        /// <summary>
        /// デフォルト構成情報
        /// </summary>
        /// <returns>デフォルト値</returns>
        public static UserSetting GenDefault()
        {
            // Unlike MeasurementHistoryList.GenDefault, the creator here is the current
            // Environment.UserName. The last-update fields are not set here; Save fills them in.
            var ret = new UserSetting()
            {
                StructVersion = Struct_Version,
                FileInformation = new FileInformation
                {
                    Name = Element_Name,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = Environment.UserName
                },
                UserInfo = UserInfo.GenDefault(),
                UserFolderInfo = UserFolderInfo.GenDefault(),
                OtherUserParameters = OtherUserParameters.GenDefault(),
                DebugParameter = DebugParameter.GenDefault(),
            };

            return ret;
        }
    }
}
