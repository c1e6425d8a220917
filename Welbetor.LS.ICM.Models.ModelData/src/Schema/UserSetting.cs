/*
 * Gathers a user's settings into one XML document: file header, user and folder info, image
 * compression, metadata, other parameters, water immersion lens, target search, exit, debug and
 * language. Load reads a file through ICMSchemaUtil, and GetInstance passes each child element to
 * the matching type's GetInstance. Save stamps creation and update details on FileInformation,
 * then writes GetElement's output. Four children (ImageCompressParameter, CVMetadataParameter,
 * WaterImmersionLensParameter and TargetSearchParameter) may be missing on read and are then
 * replaced by defaults. GenDefault builds a complete instance from each member's own default.
 */
using System;
using System.IO;
using System.Linq;

using System.Xml.Linq;
using System.Xml.Serialization;

using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Define class of UserSetting.  The class is shown by Property grid.
    /// </summary>
    [Serializable]
    public class UserSetting
    {
        /// <summary>
        /// Struct_Version
        /// </summary>
        private const string Struct_Version = "2.0";

        /// <summary>
        /// Current_Version
        /// </summary>
        private const string Current_Version = "1.0";

        /// <summary>
        /// Element_Name
        /// </summary>
        public const string Element_Name = "UserSetting";

        /// <summary>
        /// File_Name
        /// </summary>
        public const string File_Name = "UserSetting.xml";

        #region Serialize

        /// <summary>
        /// Backing fields for the serialised properties; TargetSearchParameter alone uses an
        /// auto-property instead.
        /// </summary>
        private string structVersion;

        private FileInformation fileInformation;

        private UserInfo userInfo;

        private UserFolderInfo userFolderInfo;

        private ImageCompressParameter imageCompressParameter;

        private CV8kMetadataParameter cv8kMetadataParameter;
        
        private OtherUserParameters otherUserParameters;
        
        private DebugParameter debugParameter;
        
        private ExitParameter exitParameter;

        private Language language;

        private WaterImmersionLensParameter waterImmersionLensParameter;
        #endregion Serialize

        #region Serialize Properties

        /// <summary>
        /// StructVersion starts at Struct_Version, but SetValuesFromXElement overwrites it with the
        /// file's attribute, which is null when the attribute is absent.
        /// </summary>
        public UserSetting()
        {
            this.StructVersion = Struct_Version;
        }

        /// <summary>
        /// Gets or sets シリアライズされたファイルの構造Version.
        /// </summary>
        /// <value>
        /// The struct version.
        /// </value>
        /// <see cref="Struct_Version"/>
        public string StructVersion
        {
            get
            {
                return this.structVersion;
            }
            set
            {
                this.structVersion = value;
            }
        }

        /// <summary>
        /// Gets or sets IC 情報.
        /// </summary>
        /// <value>
        /// <see cref="FileInformation"/> オブジェクトのインスタンス.
        /// </value>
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
        /// Gets or sets ユーザ情報.
        /// </summary>
        /// <value>
        /// <see cref="UserInfo"/> オブジェクトのインスタンス.
        /// </value>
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
        /// Gets or sets フォルダ情報.
        /// </summary>
        /// <value>
        /// <see cref="UserFolderInfo"/> オブジェクトのインスタンス.
        /// </value>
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
        /// Gets or sets 画像圧縮情報.
        /// </summary>
        /// <value>
        /// <see cref="ImageCompressParameter"/> のインスタンス.
        /// </value>
        public ImageCompressParameter ImageCompressParameter
        {
            get
            {
                return this.imageCompressParameter;
            }
            set
            {
                this.imageCompressParameter = value;
            }
        }

        public CV8kMetadataParameter CV8kMetadataParameter
        {
            get
            {
                return this.cv8kMetadataParameter;
            }
            set
            {
                this.cv8kMetadataParameter = value;
            }
        }

        /// <summary>
        /// Gets or sets その他のユーザ設定.
        /// </summary>
        /// <value>
        /// <see cref="OtherUserParameters"/> オブジェクトのインスタンス.
        /// </value>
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
        /// Gets or sets デバッグ設定.
        /// </summary>
        /// <value>
        /// <see cref="DebugParameter"/> オブジェクトのインスタンス.
        /// </value>
        public DebugParameter DebugParameter
        {
            get
            {
                return this.debugParameter;
            }
            set
            {
                this.debugParameter = value;
            }
        }
        
        /// <summary>
        /// Gets or sets 終了設定.
        /// </summary>
        /// <value>
        /// <see cref="ExitParameter"/> オブジェクトのインスタンス.
        /// </value>
        public ExitParameter ExitParameter
        {
            get
            {
                return this.exitParameter;
            }
            set
            {
                this.exitParameter = value;
            }
        }

        /// <summary>
        ///  language
        /// </summary>
        public Language Language
        {
            get
            {
                return this.language;
            }
            set
            {
                this.language = value;
            }
        }

        /// <summary>
        /// Gets or sets water Immersion Lens
        /// </summary>
        public WaterImmersionLensParameter WaterImmersionLensParameter
        {
            get
            {
                return this.waterImmersionLensParameter;
            }
            set
            {
                this.waterImmersionLensParameter = value;
            }
        }

        /// <summary>
        /// Gets or sets target search setting.
        /// </summary>
        public TargetSearchParameter TargetSearchParameter
        {
            get;set;
        }
        #endregion Serialize Properties
        #region XML-IO
        public static UserSetting Load(string path)
        {
            // Nothing is caught here, so a missing or malformed file surfaces to the caller as an
            // exception instead of a null result.
            return UserSetting.GetInstance(ICMSchemaUtil.Load(path));
        }

        public void Save(string path)
        {
            // Creation time and user are stamped only when the target file does not exist yet, so
            // overwriting a file keeps the creation details already held. Update time and user are
            // stamped on every save. FileInformation must be non-null.
            if (!File.Exists(path))
            {
                this.FileInformation.CreateTime = DateTimeOffset.Now;
                this.FileInformation.CreateUser = Environment.UserName;
            }

            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = Environment.UserName;
            ICMSchemaUtil.Save(path, this.GetElement(), null);
        }

        /// <summary>
        /// Create instance by specified XElement. 
        /// </summary>
        /// <param name="element">XElement to create instance</param>
        public static UserSetting GetInstance(XElement element)
        {
            var ret = new UserSetting();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ret;
        }
        /// <summary>
        /// Create XML Element from this property
        /// </summary>
        /// <returns>XML Element</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            // Every member is added without a null check, so each must be set, which GenDefault
            // and GetInstance both do, or this throws.
            element.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            element.Add(this.FileInformation.GetElement("FileInformation"));
            element.Add(this.Language.GetElement());
            element.Add(this.UserInfo.GetElement());
            element.Add(this.UserFolderInfo.GetElement());
            element.Add(this.ImageCompressParameter.GetElement());
            element.Add(this.CV8kMetadataParameter.GetElement());
            element.Add(this.OtherUserParameters.GetElement());
            element.Add(this.WaterImmersionLensParameter.GetElement());
            element.Add(this.TargetSearchParameter.GetElement());
            element.Add(this.ExitParameter.GetElement());
            element.Add(this.DebugParameter.GetElement());
            return element;
        }
        /// <summary>
        /// Set property value from XML Element
        /// </summary>
        /// <param name="element">XML element to set values</param>
        /// <param name="ns">XML namespace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The attribute is taken as it is, or null if absent, and is not compared against
            // Struct_Version.
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            // Unlike the four children below, these seven have no presence check and are passed to
            // their GetInstance as whatever element.Element returns. For example, a document
            // without a DebugParameter child makes DebugParameter.GetInstance throw on its null
            // element.
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            this.UserInfo = Schema.UserInfo.GetInstance(element.Element(ns + "UserInfo"));
            this.UserFolderInfo = Schema.UserFolderInfo.GetInstance(element.Element(ns + "UserFolderInfo"));
            this.OtherUserParameters = Schema.OtherUserParameters.GetInstance(element.Element(ns + "OtherUserParameters"));
            this.ExitParameter = Schema.ExitParameter.GetInstance(element.Element(ns + "ExitParameter"));
            this.DebugParameter = Schema.DebugParameter.GetInstance(element.Element(ns + "DebugParameter"));
            this.Language = Schema.Language.GetInstance(element.Element(ns + "Language"));

            
            // 旧ファイルとの互換性保持の為nullの場合はDefault オブジェクトを生成する
            if (element.Element(ns + "ImageCompressParameter") != null)
            {
                this.ImageCompressParameter = Schema.ImageCompressParameter.GetInstance(element.Element(ns + "ImageCompressParameter"));
            }
            else
            {
                // GenDefault(false) is used both here and in GenDefault, so a file without this
                // child loads the same compression settings as a new default instance.
                this.ImageCompressParameter = Schema.ImageCompressParameter.GenDefault(false);
            }
            // On read this value comes from a child named CVMetadataParameter, not from the
            // property's own name.
            if (element.Element(ns + "CVMetadataParameter") != null)
            {
                this.CV8kMetadataParameter = Schema.CV8kMetadataParameter.GetInstance(element.Element(ns + "CVMetadataParameter"));
            }
            else
            {
                this.CV8kMetadataParameter = Schema.CV8kMetadataParameter.GenDefault();
            }
            if (element.Element(ns + "WaterImmersionLensParameter") != null)
            {
                this.WaterImmersionLensParameter = Schema.WaterImmersionLensParameter.GetInstance(element.Element(ns + "WaterImmersionLensParameter"));
            }
            else
            {
                this.WaterImmersionLensParameter = Schema.WaterImmersionLensParameter.GenDefault();
            }

            // A document without this child gets the same target search settings that GenDefault
            // uses.
            if (element.Element(ns + "TargetSearchParameter") != null)
            {
                this.TargetSearchParameter = Schema.TargetSearchParameter.GetInstance(element.Element(ns + "TargetSearchParameter"));
            }
            else
            {
                this.TargetSearchParameter = Schema.TargetSearchParameter.GenDefault();
            }
        }
        #endregion

        /// <summary>
        /// 初期状態のユーザー設定を生成.
        /// </summary>
        /// <returns>初期状態のユーザー設定.</returns>
        public static UserSetting GenDefault()
        {
            // FileInformation gets its name, its version from Current_Version, and its creation
            // time and user, but no update time or user; Save fills those in.
            var userSetting = new UserSetting
            {
                StructVersion = Struct_Version,
                FileInformation = new FileInformation
                {
                    Name = UserSetting.Element_Name,
                    Version = UserSetting.Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = Environment.UserName,
                },
                UserInfo = Schema.UserInfo.GenDefault(),
                UserFolderInfo = Schema.UserFolderInfo.GenDefault(),
                ImageCompressParameter = Schema.ImageCompressParameter.GenDefault(false),
                CV8kMetadataParameter = Schema.CV8kMetadataParameter.GenDefault(),
                OtherUserParameters = Schema.OtherUserParameters.GenDefault(),
                WaterImmersionLensParameter = Schema.WaterImmersionLensParameter.GenDefault(),
                TargetSearchParameter = Schema.TargetSearchParameter.GenDefault(),
                ExitParameter = Schema.ExitParameter.GenDefault(),
                DebugParameter = Schema.DebugParameter.GenDefault(),
                Language = Schema.Language.GenDefault(),
            };

            return userSetting;
        }

    }
}
