/*
 * Computes the application's folder layout once, in the static constructor, across three roots.
 * The system root is under the common application data folder, the user root is under the roaming
 * application data folder, and the share root is on the system drive. Each public property returns
 * a path and first creates the folder if it is missing, so every read can touch the file system.
 * Share subfolders go through CheakDirectoryInShareFolder, which makes sure the share root exists
 * first using an ACL-setting routine. The class also has helpers to test whether a folder is
 * writable, to delete a folder with short retries, and to validate folder-name characters.
 */
using System;
using System.IO;
using System.Reflection;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PF.ModelCommon
{
    public class FolderUtil
    {
        /// <summary>
        /// This separator is used in every path concatenation in Initialize instead of
        /// Path.Combine.
        /// </summary>
        public static readonly char DSC = Path.DirectorySeparatorChar;
        /// <summary>
        /// This value is replaced in Initialize by the SystemDrive environment variable plus the
        /// separator.
        /// </summary>
        public static string Root_Drive  = @"C:\";
        /// <summary>
        /// These name fields are public and writable, but they are read only once, when the static
        /// constructor runs. Changing them later does not change any computed path.
        /// </summary>
        public static string Company = "Welbetor";
        public static string Software_Name = "CellPathfinder";
        public static string System_Template_Protocol = "TemplateProtocol";
        public static string System_Application_Protocol = "ApplicationProtocol";
        public static string System_Template_Experiment_Info = "TemplateExperimentInfo";
        public static string System_DockManager_Layout = "DockManagerLayout";
        
        /// <summary>
        /// Share subfolder names are relative to the share root, "PFAnalysisShare" on the system
        /// drive.
        /// </summary>
        public static string Share_Folder_Name = "PFAnalysisShare";
        public static string Share_Protocol = "Protocol"; 
        public static string Share_Experiment_Info = "ExperimentInfo";
        public static string Share_Activation = "Activation";
        public static string System_Log = "SystemLog";
        public static string Share_Manual = "Manual";
        public static string Share_Deep_Learning_Parameter = "DeepLearningParameter";
        public static string Share_Python_Log = "PythonLog";

        public static string User_Protocol = "Protocol";
        public static string User_Experiment_Info = "ExperimentInfo";
        public static string User_DockManager_Layout = "DockManagerLayout";
        public static string User_Auto_Analysis_Protocol = "AutoAnalysisProtocol";
        public static string User_Batch_Job_Protocol = "BatchJobProtocol";
        public static string User_Work = "Work";
        public static string User_Exe_Manager = "UserExeManager";

        /// <summary>
        /// Unlike the other properties, this one does not create anything. It returns whatever
        /// VersionInfoCollecter.AssemblyFolder gives.
        /// </summary>
        public static string ApplicationFolder
        {
            get { return VersionInfoCollecter.AssemblyFolder; }
        }

        /// <summary>
        /// Each of the following system and user getters calls CheakDirectory on every access.
        /// Reading a path therefore creates the folder as a side effect and can throw if creation
        /// fails.
        /// </summary>
        public static string SystemSettingFolder
        {
            get
            {
                CheakDirectory(systemSettingFolder);
                return systemSettingFolder;
            }
        }

        public static string SystemTemplateProtocol
        {
            get
            {
                CheakDirectory(systemTemplateProtocol);
                return systemTemplateProtocol;
            }
        }
        public static string SystemApplicationProtocol
        {
            get
            {
                CheakDirectory(systemApplicationProtocol);
                return systemApplicationProtocol;
            }
        }
        public static string SystemTemplateExperimentInfo
        {
            get
            {
                CheakDirectory(systemTemplateExperimentInfo);
                return systemTemplateExperimentInfo;
            }
        }
        public static string SystemDockManagerLayout
        {
            get
            {
                CheakDirectory(systemDockManagerLayout);
                return systemDockManagerLayout;
            }
        }

        public static string UserSettingFolder
        {
            get
            {
                CheakDirectory(userSettingFolder);
                return userSettingFolder;
            }
        }
        public static string UserProtocol
        {
            get
            {
                CheakDirectory(userProtocol);
                return userProtocol;
            }
        }
        public static string UserExperimentInfo
        {
            get
            {
                CheakDirectory(userExperimentInfo);
                return userExperimentInfo;
            }
        }
        public static string UserDockManagerLayout
        {
            get
            {
                CheakDirectory(userDockManagerLayout);
                return userDockManagerLayout;
            }
        }
        public static string UserAutoAnalysisProtocol
        {
            get
            {
                CheakDirectory(userAutoAnalysisProtocol);
                return userAutoAnalysisProtocol;
            }
        }
        public static string UserBatchJobProtocol
        {
            get
            {
                CheakDirectory(userBatchJobProtocol);
                return userBatchJobProtocol;
            }
        }

        public static string UserWork
        {
            get
            {
                CheakDirectory(userWork);
                return userWork;
            }
        }

        /// <summary>
        /// The share root goes through the ACL routine instead of plain creation. See
        /// CheakAndCreatePFAnalysisShareDirectory for when the folder actually gets created.
        /// </summary>
        public static string ShareSettingFolder
        {
            get
            {
                CheakAndCreatePFAnalysisShareDirectory(shareSettingFolder);
                return shareSettingFolder;
            }
        }
        /// <summary>
        /// Share subfolders make sure the share root exists before creating their own folder.
        /// </summary>
        public static string ShareProtocol
        {
            get
            {
                CheakDirectoryInShareFolder(shareProtocol);
                return shareProtocol;
            }
        }
        public static string ShareExperimentInfo
        {
            get
            {
                CheakDirectoryInShareFolder(shareExperimentInfo);
                return shareExperimentInfo;
            }
        }
        public static string ShareActivation
        {
            get
            {
                CheakDirectoryInShareFolder(shareActivation);
                return shareActivation;
            }
        }
        public static string SystemLog
        {
            get
            {
                CheakDirectoryInShareFolder(systemLog);
                return systemLog;
            }
        }
        public static string Manual
        {
            get
            {
                CheakDirectoryInShareFolder(manual);
                return manual;
            }
        }
        public static string DeepLearningParameter
        {
            get
            {
                CheakDirectoryInShareFolder(deepLearningParameter);
                return deepLearningParameter;
            }
        }
        public static string PythonLog
        {
            get
            {
                CheakDirectoryInShareFolder(pythonLog);
                return pythonLog;
            }
        }
        

        /// <summary>
        /// These backing fields are assigned only in Initialize, so all properties return the same
        /// paths for the life of the process.
        /// </summary>
        private static string systemSettingFolder;
        private static string systemTemplateProtocol;
        private static string systemApplicationProtocol;
        private static string systemTemplateExperimentInfo;
        private static string systemDockManagerLayout;

        private static string userSettingFolder;
        private static string userProtocol;
        private static string userExperimentInfo;
        private static string userDockManagerLayout;
        private static string userAutoAnalysisProtocol;
        private static string userBatchJobProtocol;
        private static string userWork;

        private static string shareSettingFolder;
        private static string shareProtocol; 
        private static string shareExperimentInfo;
        private static string shareActivation;
        private static string systemLog;
        private static string manual;
        private static string deepLearningParameter;
        private static string pythonLog;

        //不正文字の判定用
        private static readonly char[] InvalidCharsOfFolder = new char[] { '*', '?', '"', '<', '>', '|', '\r', '\n', '\t' };
        public static string Error_InvalidChar_Message = "Invalid character is used.";

        


        /// <summary>
        /// The static constructor runs Initialize before the first member access. Field
        /// initializers such as Company run before it, so Initialize sees their declared values.
        /// </summary>
        static FolderUtil()
        {
            Initialize();

        }

        private static void Initialize()
        {
            // When SystemDrive is "C:", this yields "C:\" and the share root becomes
            // "C:\PFAnalysisShare". If the variable is unset, the null concatenates as empty, and
            // the root is just the separator.
            Root_Drive = GetRootDrive() + DSC.ToString();
            // On a typical Windows setup this gives a path like
            // "C:\ProgramData\Welbetor\CellPathfinder".
            systemSettingFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + DSC.ToString() + Company + DSC.ToString() + Software_Name;
            systemTemplateProtocol = systemSettingFolder + DSC.ToString() + System_Template_Protocol;
            systemApplicationProtocol = systemSettingFolder + DSC.ToString() + System_Application_Protocol;
            systemTemplateExperimentInfo = systemSettingFolder + DSC.ToString() + System_Template_Experiment_Info;
            systemDockManagerLayout = systemSettingFolder + DSC.ToString() + System_DockManager_Layout;


            // The user root uses the roaming application data folder, so each Windows user gets a
            // separate set of user folders.
            userSettingFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + DSC.ToString() + Company + DSC.ToString() + Software_Name;
            userProtocol = userSettingFolder + DSC.ToString() + User_Protocol;
            userExperimentInfo = userSettingFolder + DSC.ToString() + User_Experiment_Info;
            userDockManagerLayout = userSettingFolder + DSC.ToString() + User_DockManager_Layout;
            userAutoAnalysisProtocol = userSettingFolder + DSC.ToString() + User_Auto_Analysis_Protocol;
            userBatchJobProtocol = userSettingFolder + DSC.ToString() + User_Batch_Job_Protocol;
            userWork = userSettingFolder + DSC.ToString() + User_Work;

            shareSettingFolder = Root_Drive + Share_Folder_Name;
            shareProtocol = shareSettingFolder + DSC.ToString() + Share_Protocol;
            shareExperimentInfo = shareSettingFolder + DSC.ToString() + Share_Experiment_Info;
            shareActivation = shareSettingFolder + DSC.ToString() + Share_Activation;
            systemLog = shareSettingFolder + DSC.ToString() + System_Log;
            manual = shareSettingFolder + DSC.ToString() + Share_Manual;
            deepLearningParameter = shareSettingFolder + DSC.ToString() + Share_Deep_Learning_Parameter;
            pythonLog = shareSettingFolder + DSC.ToString() + Share_Python_Log;
            
        }
        /// <summary>
        /// システムのルートドライブを返す
        /// </summary>
        /// <returns></returns>
        public static string GetRootDrive()
        {
            // This returns null when the environment variable is not defined.
            return Environment.GetEnvironmentVariable("SystemDrive");
        }

        /// <summary>
        /// 実行ファイルが格納されたフォルダを返す。
        /// （エントリアセンブリの出力パス（出力先ディレクトリ）を返す
        /// </summary>
        /// <returns></returns>
        public static string GetAppStartupFolder()
        {
            // GetEntryAssembly can return null, for example when managed code is started from an
            // unmanaged host. The method then returns an empty string instead of throwing.
            Assembly asm = Assembly.GetEntryAssembly();
            if (asm == null)
            {
                return string.Empty;
            }
            return (Path.GetDirectoryName(asm.Location));
        }

        /// <summary>
        /// フォルダの存在チェックと作成
        /// </summary>
        /// <param name="target"></param>
        public static void CheakDirectory(string target)
        {
            // Directory.CreateDirectory also creates any missing parent folders. A system
            // subfolder can therefore be created before its system root was ever requested.
            if (Directory.Exists(target) == false)
            {
                Directory.CreateDirectory(target);
            }
        }

        /// <summary>
        /// The share root is created first (via the ACL routine), and then the target. The target
        /// is created even if the ACL step did not create the root, because CreateDirectory makes
        /// missing parents itself.
        /// </summary>
        public static void CheakDirectoryInShareFolder(string target)
        {
            //共有フォルダが存在しなければ作成する
            if (Directory.Exists(shareSettingFolder) == false)
            {
                CheakAndCreatePFAnalysisShareDirectory(shareSettingFolder);
            }

            //ターゲットフォルダが存在しなければ作成する
            if (Directory.Exists(target) == false)
            {
                Directory.CreateDirectory(target);
            }
        }

        public static void CheakAndCreatePFAnalysisShareDirectory(string target)
        {
            //直下のディレクトリにアクセスできないユーザーが作成した可能性があるため先にフルアクセスに設定する。
            //ACLのエラーはアプリ起動に影響がないため戻り値のチェックはしない。
            if (Directory.Exists(target) == false)
            {
                //作成に成功したら対象フォルダを作る
                //直下のディレクトリにアクセスできないユーザーが作成した可能性があるため
                //一度ACLをフルアクセスに戻す。
                //ACLのエラーはアプリ起動に影響がないため戻り値のチェックはしない。
                //一般ユーザー以上権限なら失敗しない。
                if (ACLManager.SetDirectoryAccessRuleToFullControl(target, "Everyone"))
                {
                    CheakDirectory(manual);
                }
            }
        }


        /// <summary>
        /// 対象フォルダのアクセスが可能かどうかチェック
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool CheckAccessFolder(string path, out string message)
        {
            // Writability is tested by actually creating and deleting a small file in the folder.
            // Only UnauthorizedAccessException is turned into a false result, and other IO
            // exceptions propagate to the caller.
            string testFileName = @"file_writing_test._txt_";
            try
            {
                string testFilePath = Path.Combine(path, testFileName);
               
                using (StreamWriter sw = File.CreateText(testFilePath))
                    sw.WriteLine("test");
                System.Threading.Thread.Sleep(10); //直後に削除するとエラーになることがあるため少し待つ
                File.Delete(testFilePath); //テスト用のファイルを削除して処理終了
            }
            catch (UnauthorizedAccessException e)
            {
                // The test file name is removed from the exception text so the message shown to
                // callers refers only to the folder.
                message = e.Message.Replace(testFileName, "");
                return false;
            }

            message = null;
            return true; // エラーが発生しなかったのでOK
        }

        /// <summary>
        /// フォルダを削除する
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool DeleteFolder(string path, out Exception exception)
        {
            // After the delete, existence is polled up to 5 more times, 50 ms apart. That is about
            // 250 ms at most before the method reports failure.
            int retryMax = 5;
            int retryCount = 0;
            bool result = true;
            exception = null;

            //削除
            try
            {
                Directory.Delete(path, true);
                // Directory.Delete can return before the folder has disappeared from the file
                // system, so success is judged by existence and not by the absence of an
                // exception.
                result = !Directory.Exists(path);

                //削除完了チェック
                while (result == false && retryMax > retryCount)
                {
                    System.Threading.Thread.Sleep(50);
                    retryCount++;
                    result = !Directory.Exists(path);
                }
            }
            catch (Exception ex)
            {
                result = false;
                exception = ex;
            }

            return result;
        }



        /// <summary>
        /// フォルダ用の不正文字列を含んでいないか確認
        /// </summary>
        /// <param name="str"></param>
        /// <returns>フォルダに使用不可な不正文字列が含まれている場合はfalseを返す</returns>
        public static bool CheckInvalidCharInFolder(string str)
        {
            // 入力値に不正文字列が含まれていないか確認
            if (str == null || str == "")
            {
                return false;
            }

            // Returns true only for a non-empty string that contains none of the extra characters
            // and none of the platform's invalid path characters. For example, "Plate_01" gives
            // true, while "a*b", "" and null give false.
            return str.IndexOfAny(InvalidCharsOfFolder) < 0 && str.IndexOfAny(System.IO.Path.GetInvalidPathChars()) < 0;
        }
    }
}
