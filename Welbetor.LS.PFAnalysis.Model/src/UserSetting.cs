/*
 * Per-user settings document holding a version, file metadata, folder info, login and analysis
 * sub-settings, and a debug parameter, stored as XML through PFSchemaUtil. LoadOrCreate loads the
 * file if it exists; if loading throws, it returns defaults without saving them. If the file does
 * not exist, LoadOrCreate creates defaults and saves them. Loading starts from GenDefault() with
 * no SystemSetting and overwrites only the sub-settings whose elements are present, except
 * FileInformation and DebugParameter, which are always read. Save stamps FileInformation with the
 * user and the current time before writing.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class UserSetting
    {
        #region 定数
        /// <summary>
        /// Struct_Version goes into the StructVersion attribute and Current_Version into
        /// FileInformation.Version; they are set separately even though both read "2.0".
        /// </summary>
        private const string Struct_Version = "2.0";
        private const string Current_Version = "2.0";
        public const string Element_Name = "UserSetting";
        public const string File_Name = "UserSetting.xml";
        #endregion

        public UserSetting()
        {
            this.StructVersion = Struct_Version;
        }
        #region プロパティ
        private string structVersion;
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
        private FileInformation fileInformation;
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
        private UserFolderInfo userFolderInfo;
        public UserFolderInfo UserFolderInfo
        {
            get
            {
                return this.userFolderInfo;
            }
            set
            {
                userFolderInfo = value;
            }
        }
        private DMSLoginSetting dmsLoginSetting;
        public DMSLoginSetting DMSLoginSetting
        {
            get
            {
                return this.dmsLoginSetting;
            }
            set
            {
                dmsLoginSetting = value;
            }
        }
        private AutoAnalysisSetting autoAnalysisSetting;
        public AutoAnalysisSetting AutoAnalysisSetting
        {
            get
            {
                return this.autoAnalysisSetting;
            }
            set
            {
                autoAnalysisSetting = value;
            }
        }

        private ConvertParameter convertParameter;
        public ConvertParameter ConvertParameter
        {
            get
            {
                return this.convertParameter;
            }
            set
            {
                convertParameter = value;
            }
        }


        /// <summary>
        /// アルゴリズム：ディープラーニング
        /// </summary>
        private DeepLearningUserSetting deepLearningUserSetting;
        public DeepLearningUserSetting DeepLearningUserSetting
        {
            get
            {
                return this.deepLearningUserSetting;
            }
            set
            {
                deepLearningUserSetting = value;
            }
        }
        /// <summary>
        /// カーブフィットツールパネル
        /// </summary>
        private CurveFitUserSetting curveFitUserSetting;
        public CurveFitUserSetting CurveFitUserSetting
        {
            get
            {
                return this.curveFitUserSetting;
            }
            set
            {
                curveFitUserSetting = value;
            }
        }

        private WelbetorServerLoginSetting welbetorServerLoginSetting = WelbetorServerLoginSetting.GenDefault();
        public WelbetorServerLoginSetting WelbetorServerLoginSetting
        {
            get
            {
                return this.welbetorServerLoginSetting;
            }
            set
            {
                welbetorServerLoginSetting = value;
            }
        }
        private DebugParameter debugParameter;
        public DebugParameter DebugParameter
        {
            get
            {
                return this.debugParameter;
            }
            set
            {
                debugParameter = value;
            }
        }
        #endregion

        #region メソッド
        #region s:XML

        public static UserSetting Load(string path)
        {
            // Any exception from reading or parsing propagates to the caller; LoadOrCreate catches
            // it and falls back to defaults.
            XElement element = PFSchemaUtil.Load(path, true);
            UserSetting result = GetInstance(element);

            return result;
        }

        /// <summary>
        /// 指定したファイルへ保存
        /// </summary>
        /// <param name="path"></param>
        /// <param name="user"></param>
        public void Save(string path, string user)
        {
            //ファイルが存在しない場合は、作成ユーザ、作成日時を更新
            if(!File.Exists(path))
            {
                // Creation stamps are written only when the target file is new, so a setting
                // loaded from disk and saved to the same path keeps its original creator.
                this.FileInformation.CreateTime = DateTimeOffset.Now;
                this.FileInformation.CreateUser = user;
            }
            //最終更新ユーザ、最終更新日時を更新
            this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
            this.FileInformation.LastUpdateUser = user;
            // GetElement calls FileInformation.GetElement and DebugParameter.GetElement without
            // null checks, so both must be set; GenDefault and loading set them.
            XElement element = this.GetElement();
            PFSchemaUtil.Save(path, element, null);
        }
        #region s:static
        public static UserSetting LoadOrCreate(string path, string user, SystemSetting systemSetting=null)
        {
            UserSetting userSetting = null;
            if (File.Exists(path))
            {
                // The catch returns defaults built from systemSetting but does not save them, so
                // the unreadable file stays on disk until a later Save overwrites it.
                try
                {
                    UserSetting setting = Load(path);

                    userSetting = setting;
                }
                catch
                {
                    UserSetting setting = GenDefault(systemSetting);
                    userSetting = setting;
                }
            }
            else
            {
                // A missing file is created at once with defaults. Because the file does not exist
                // yet, Save also stamps the creation time and user.
                UserSetting setting = GenDefault(systemSetting);
                setting.Save(path, user);
                userSetting = setting;
            }

            return userSetting;
        }



        public static UserSetting GetInstance(XElement element)
        {
            // Starts from GenDefault() without a SystemSetting. AutoAnalysisSetting,
            // DeepLearningUserSetting and CurveFitUserSetting therefore stay null unless their
            // elements are present, while UserFolderInfo and ConvertParameter keep their defaults
            // when absent.
            UserSetting result = GenDefault();
            result.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return result;
        }
        #endregion
        /// <summary>
        /// Writes StructVersion as an attribute and each sub-setting as a child element.
        /// SetValuesFromXElement looks children up by name, so their order does not matter when
        /// reading.
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "StructVersion", this.StructVersion);

            // Written under the name "FileInformation", which is the same name
            // SetValuesFromXElement looks up.
            element.Add(this.FileInformation.GetElement("FileInformation"));
            // Null sub-settings are simply left out; on reload, an absent element leaves whatever
            // GenDefault produced for that property.
            if (this.UserFolderInfo != null)
            {
                element.Add(this.UserFolderInfo.GetElement());
            }
            if (this.DMSLoginSetting!=null)
            {
                element.Add(this.DMSLoginSetting.GetElement());
            }
            if(this.AutoAnalysisSetting!=null)
            {
                element.Add(this.AutoAnalysisSetting.GetElement());
            }
            if (this.ConvertParameter != null)
            {
                element.Add(this.ConvertParameter.GetElement());
            }
            if (this.DeepLearningUserSetting != null)
            {
                element.Add(this.DeepLearningUserSetting.GetElement());
            }
            if (this.CurveFitUserSetting != null)
            {
                element.Add(this.CurveFitUserSetting.GetElement());
            }

            element.Add(this.DebugParameter.GetElement());

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing StructVersion attribute yields null, replacing the value set by
            // GenDefault.
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            // FileInformation and DebugParameter are read without checking that their elements
            // exist, unlike the sub-settings that follow.
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            // Each optional block replaces the default only when its element exists. For example,
            // a file with no ConvertParameter element keeps ConvertParameter.GenDefault().
            if (element.Element(ns + UserFolderInfo.Element_Name) != null)
            {
                this.UserFolderInfo = UserFolderInfo.GetInstance(element.Element(ns + UserFolderInfo.Element_Name));
            }
            if (element.Element(ns + "DMSLoginSetting") != null)
            {
                DMSLoginSetting = DMSLoginSetting.GetInstance(element.Element(ns + "DMSLoginSetting"));
            }
            if(element.Element(ns + "AutoAnalysisSetting") != null)
            {
                AutoAnalysisSetting = AutoAnalysisSetting.GetInstance(element.Element(ns + "AutoAnalysisSetting"));
            }

            if (element.Element(ns + "ConvertParameter") != null)
            {
                ConvertParameter = ConvertParameter.GetInstance(element.Element(ns + "ConvertParameter"));
            }
            if (element.Element(ns + "DeepLearningUserSetting") != null)
            {
                DeepLearningUserSetting = DeepLearningUserSetting.GetInstance(element.Element(ns + "DeepLearningUserSetting"));
            }
            if (element.Element(ns + "CurveFitUserSetting") != null)
            {
                CurveFitUserSetting = CurveFitUserSetting.GetInstance(element.Element(ns + "CurveFitUserSetting"));
            }
            
            this.DebugParameter = DebugParameter.GetInstance(element.Element(ns + "DebugParameter"));
        }
        #endregion
        #region s:static
        public static UserSetting GenDefault(SystemSetting systemSetting = null)
        {
            UserSetting userSetting = new UserSetting();
            userSetting.StructVersion = UserSetting.Struct_Version;
            #region FileInformation
            userSetting.FileInformation = new FileInformation();
            userSetting.FileInformation.Name = UserSetting.Element_Name;
            userSetting.FileInformation.Version = UserSetting.Current_Version;
            userSetting.FileInformation.CreateTime = DateTimeOffset.Now;
            // CreateUser starts empty; Save fills it in only if the target file does not exist
            // yet.
            userSetting.FileInformation.CreateUser = "";
            #endregion

            userSetting.UserFolderInfo = UserFolderInfo.GenDefault();
            userSetting.DebugParameter = DebugParameter.GenDefault();
            userSetting.ConvertParameter = ConvertParameter.GenDefault();

            // Without a SystemSetting, these three stay null and are omitted from the XML when
            // saved.
            if(systemSetting != null)
            {
                // Assigned directly from systemSetting, whereas the other two are built by their
                // own GenDefault calls.
                userSetting.AutoAnalysisSetting = systemSetting.AutoAnalysisSetting;
                userSetting.DeepLearningUserSetting = DeepLearningUserSetting.GenDefault(systemSetting.DeepLearningEngineSetting);
                userSetting.CurveFitUserSetting = CurveFitUserSetting.GenDefault(systemSetting.CurveFitSetting);
            }

            

            return userSetting;
        }
        #endregion
        #endregion
    }

}
