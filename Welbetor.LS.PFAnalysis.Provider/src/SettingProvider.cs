/*
 * Keeps the system-wide and per-user settings, loads them from XML files or creates and saves
 * defaults, and announces changes through events. LoadOrCreateSystemSetting should run before
 * LoadOrCreateWindowsUserSetting, because the user load reads SystemSetting.PythonSetting. The
 * deep-learning and curve-fit settings are derived from the system and user settings together, and
 * they are rebuilt after each load and on reset. The load methods assign the backing fields
 * directly and then raise the events once at the end, which avoids the events the property setters
 * would fire. Logging goes through an injected delegate, which does nothing by default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PF.ModelCommon;
using System.IO;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFData.MetaData.CQ1;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class SettingProvider
    {
        //Event.
        public event Action<SystemSetting> ChangeSystemSetting = (setting) => { };
        public event Action<UserSetting> ChangeUserSetting = (setting) => { };
        /// <summary>
        /// Raised once, at the end of LoadOrCreateWindowsUserSetting, with the user setting and the
        /// three settings it depends on.
        /// </summary>
        public event Action<UserSetting, PythonSetting, DeepLearningEngineSetting, CurveFitSetting> ChangeUserSettingAndPythonItems = (us, ps, ds, cs) => { };

        /// <summary>
        /// A delegate that does nothing, so an instance built with the parameterless constructor
        /// can run without a log target.
        /// </summary>
        Action<object, ILogObject> WriteLog = new Action<object, ILogObject>((object sender, ILogObject obj) => { });

        //Property.
        string systemSettingPath = Path.Combine(Welbetor.LS.PF.ModelCommon.FolderUtil.SystemSettingFolder, "SystemSetting.xml");
        public string SystemSettingPath
        {
            get
            {
                return this.systemSettingPath;
            }
            set
            {
                this.systemSettingPath = value;
            }
        }

        string localUserSettingPath;
        public string LocalUserSettingPath
        {
            get
            {
                return this.localUserSettingPath;
            }
            set
            {
                this.localUserSettingPath = value;
            }
        }

        SystemSetting systemSetting;
        /// <summary>
        /// Every assignment raises ChangeSystemSetting, even when the value is null or unchanged.
        /// </summary>
        public SystemSetting SystemSetting
        {
            get
            {
                return this.systemSetting;
            }
            set
            {
                this.systemSetting = value;
                this.ChangeSystemSetting(this.systemSetting);
            }
        }

        UserSetting userSetting;
        /// <summary>
        /// Every assignment goes through OnChangeUserSetting, which updates the CQ1 time mode and
        /// raises ChangeUserSetting.
        /// </summary>
        public UserSetting UserSetting
        {
            get
            {
                return this.userSetting;
            }
            set
            {
                this.userSetting = value;

                this.OnChangeUserSetting();
            }
        }

        ActivateOptionSetting activateOptionSetting;
        public ActivateOptionSetting ActivateOptionSetting
        {
            get
            {
                return this.activateOptionSetting;
            }
            set
            {
                this.activateOptionSetting = value;
            }
        }

        DeepLearningEngineSetting deepLearningEngineSetting;
        /// <summary>
        /// A derived value, rebuilt by UpdateDeepLearningSetting rather than loaded from a file.
        /// </summary>
        public DeepLearningEngineSetting DeepLearningEngineSetting
        {
            get
            {
                return this.deepLearningEngineSetting;
            }
            set
            {
                this.deepLearningEngineSetting = value;
            }
        }

        CurveFitSetting curveFitSetting;
        public CurveFitSetting CurveFitSetting
        {
            get
            {
                return this.curveFitSetting;
            }
            set
            {
                this.curveFitSetting = value;
            }
        }





        public SettingProvider()
        {

        }

        /// <summary>
        /// Every load, save and error message of this provider goes to logAction.
        /// </summary>
        public SettingProvider(Action<object, ILogObject> logAction)
        {
            this.WriteLog = logAction;
        }

        public void LoadOrCreateSystemSetting(AccountProvider account)
        {
            WriteLog(this, new TraceLog("LoadOrCreateSystemSetting:" + this.systemSettingPath));
            // If the file exists but fails to load, nothing is saved and the file on disk is left
            // as it is. If the file is missing, defaults are created and written to disk.
            if (File.Exists(this.systemSettingPath))
            {
                try
                {
                    this.LoadSystemSetting();
                }
                catch (Exception ex)
                {
                    WriteLog(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.SYSTEM_SETTING_LOAD_ERROR, ex));
                    // A setting loaded earlier is kept when a reload fails, and defaults are used
                    // only when nothing was ever loaded.
                    if (this.SystemSetting == null)
                    {
                        this.systemSetting = SystemSetting.GenDefault();
                        WriteLog(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.SET_DEFAULT_SYSTEM_SETTING));
                    }
                }
            }
            else
            {
                // The logged-in account's name is used when there is one, and otherwise the
                // Windows user name.
                string user = account.Account != null ? account.Account.UserName : System.Environment.UserName;
                // A save failure here is thrown on, so the derived updates and the event below are
                // skipped.
                this.CreateSystemSetting(user);
            }

            // The user setting may still be null at this point, so missing user defaults are
            // filled in only later, during the user-setting load.
            this.UpdateDeepLearningSetting();
            this.UpdateCurveFitSetting();

            // Raised directly because the field was assigned without going through the setter, so
            // the event fires exactly once.
            this.ChangeSystemSetting(this.systemSetting);
        }

        private void LoadSystemSetting()
        {
            WriteLog(this, new TraceLog("LoadSystemSetting:" + this.systemSettingPath));
            this.systemSetting = SystemSetting.Load(this.systemSettingPath);
        }

        private void CreateSystemSetting(string user)
        {
            this.systemSetting = SystemSetting.GenDefault();
            this.SaveSystemSetting(user);
        }


        public void SaveSystemSetting(string user)
        {
            if (this.systemSetting == null)
            {
                return;
            }

            try
            {
                SystemSetting.Save(this.systemSettingPath, user);
                WriteLog(this, new TraceLog("SaveSystemSetting:" + this.systemSettingPath));
            }
            catch (Exception ex)
            {
                WriteLog(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.SYSTEM_SETTING_SAVE_ERROR, ex));
                // The failure is wrapped in a new exception, whereas SaveUserSetting rethrows the
                // original exception.
                throw new Exception("Failed save system setting.", ex);
            }
        }

        internal void LoadOrCreateWindowsUserSetting(AccountProvider account)
        {
            // The path is always rebuilt from the user folder and replaces any value set earlier
            // through LocalUserSettingPath.
            this.localUserSettingPath = Path.Combine(Welbetor.LS.PF.ModelCommon.FolderUtil.UserSettingFolder, "UserSetting.xml");
            WriteLog(this, new TraceLog("LoadOrCreateUserSetting:" + this.localUserSettingPath));
            if (File.Exists(this.localUserSettingPath))
            {
                try
                {
                    this.LoadUserSetting();
                }
                catch (Exception ex)
                {
                    WriteLog(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.USER_SETTING_LOAD_ERROR, ex));
                    // Mirrors the system-setting fallback: a user setting loaded earlier is kept,
                    // and defaults are used only when none exists.
                    if (this.userSetting == null)
                    {
                        this.userSetting = UserSetting.GenDefault(null);
                        WriteLog(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.SET_DEFAULT_USER_SETTING));
                    }
                }
            }
            else
            {
                string user = account.Account != null ? account.Account.UserName : System.Environment.UserName;
                this.CreateUserSetting(user);
            }

            this.UpdateDeepLearningSetting();
            this.UpdateCurveFitSetting();
            // Raises ChangeUserSetting (the argument false means the event is not suppressed), and
            // then the combined event follows.
            this.OnChangeUserSetting(false);
            ChangeUserSettingAndPythonItems(UserSetting, SystemSetting.PythonSetting, this.DeepLearningEngineSetting, this.CurveFitSetting);
        }

        private void LoadUserSetting()
        {
            WriteLog(this, new TraceLog("LoadUserSetting:" + this.localUserSettingPath));
            this.userSetting = UserSetting.Load(this.localUserSettingPath);
        }

        private void CreateUserSetting(string user)
        {
            this.userSetting = UserSetting.GenDefault(null);
            this.SaveUserSetting(user);
        }


        /// <summary>
        /// When suspendEvent is true, only the shared converter state is refreshed and listeners
        /// are not told.
        /// </summary>
        private void OnChangeUserSetting(bool suspendEvent = false)
        {
            if(this.userSetting != null)
            {
                // Copies the user's default imaging time mode into a static member of the
                // converter, so it affects every conversion in the process. When the user setting
                // is null, the previous mode stays.
                CQ1MetaDataConvertor.DefaultTimeMode = UserSetting.ConvertParameter.CQ1ConvertParameter.DefaultImagingTimeMode;
            }

            if (!suspendEvent)
            {
                this.ChangeUserSetting(userSetting);
            }
        }

        public void SaveUserSetting(string user)
        {
            if (this.userSetting == null)
            {
                return;
            }

            try
            {
                this.userSetting.Save(this.LocalUserSettingPath, user);
                WriteLog(this, new TraceLog("SaveUserSetting:" + this.LocalUserSettingPath));
            }
            catch (Exception ex)
            {
                WriteLog(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.USER_SETTING_SAVE_ERROR, ex));
                // A bare throw keeps the original exception and its stack trace for the caller.
                throw;
            }
        }

        public void UpdateRootPathHistory(List<string> history)
        {
            if (this.UserSetting != null && history != null)
            {
                // A copy is stored, so later changes to the caller's list do not reach the
                // setting.
                this.UserSetting.UserFolderInfo.RootPathHistory = history.ToList<string>();
            }
        }

        public void UpdateConvertParameter(ConvertParameter convertParameter)
        {
            if (this.UserSetting != null && convertParameter != null)
            {
                this.UserSetting.ConvertParameter = convertParameter;

                // The CQ1 time mode is refreshed without raising ChangeUserSetting.
                this.OnChangeUserSetting(true);
            }
        }




        public void UpdateDeepLearningSetting()
        {
            // Fills in a missing deep-learning user setting from the engine defaults, and only
            // when both settings are present. An existing user setting is never overwritten.
            if(this.systemSetting != null && this.userSetting != null && this.userSetting.DeepLearningUserSetting == null)
            {
                this.userSetting.DeepLearningUserSetting = DeepLearningUserSetting.GenDefault(this.systemSetting.DeepLearningEngineSetting);
            }

            // Becomes null when there is no system setting. Otherwise the system engine setting is
            // combined with the user setting, which may be null after ResetUserSetting.
            this.DeepLearningEngineSetting = this.SystemSetting != null ? this.SystemSetting.DeepLearningEngineSetting.GetDeepLearningSetting(this.userSetting) : null;
        }

        public void UpdateCurveFitSetting()
        {
            // Works the same way as the deep-learning case: a missing curve-fit user setting is
            // created from the system curve-fit defaults.
            if (this.systemSetting != null && this.userSetting != null && this.userSetting.CurveFitUserSetting == null)
            {
                this.userSetting.CurveFitUserSetting = CurveFitUserSetting.GenDefault(this.systemSetting.CurveFitSetting);
            }

            this.CurveFitSetting = this.SystemSetting != null ? this.SystemSetting.CurveFitSetting.GetCurveFitSetting(this.userSetting) : null;
        }

        public void ResetUserSetting()
        {
            this.LocalUserSettingPath = null;
            // Assigning through the setter raises ChangeUserSetting with null, and the derived
            // settings that follow are rebuilt from the system setting alone.
            this.UserSetting = null;
            this.UpdateDeepLearningSetting();
            this.UpdateCurveFitSetting();
        }


    }
}
