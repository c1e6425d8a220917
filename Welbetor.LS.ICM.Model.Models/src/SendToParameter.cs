/*
 * Holds two editable path settings, one for launching an external application and one for running
 * macros. The macro execution folder defaults to the user's Documents folder. The application
 * executable defaults to Fiji.app under Documents, using ImageJ-win64.exe or, on a 32-bit OS,
 * ImageJ-win32.exe. Each instance builds its own TextSettingItemBase objects, whose defaults are
 * computed when the instance is created. The two Set methods replace the value and recompute the
 * default, so a Documents folder that has changed is picked up at that point.
 */
using System;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using System.IO;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// アプリケーション起動パス指定・コメント指定アイテム
    /// </summary>
    [Serializable]
    public class SendToParameter
    {
        /// <summary>
        /// マージ可能な最大チャンネル数
        /// </summary>
        public const int MAX_MERGE_CHENNEL_NUM = 7;

        /// <summary>
        /// マクロ実行フォルダ指定
        /// </summary>
        public TextSettingItemBase MacroExecutionFolderPath { get { return macroExecutionFolderPath; } set { macroExecutionFolderPath = value; } }

        /// <summary>
        /// Read from Environment.SpecialFolder.Personal on every access, so the value is never
        /// cached.
        /// </summary>
        [XmlIgnore]
        public static string MacroExecutionDefaultFolderPath { get { return Environment.GetFolderPath(Environment.SpecialFolder.Personal); } }

        /// <summary>
        /// アプリケーション起動パス指定
        /// </summary>
        public TextSettingItemBase ApplicationInstalledPath { get { return applicationInstalledPath; } set { applicationInstalledPath = value; } }

        /// <summary>
        /// <see cref="SendToParameter.ApplicationInstalledPath"/>を更新する処理
        /// </summary>
        /// <param name="path"></param>
        public void SetApplicationInstalledPath(string path)
        {
            // Value takes the given path, and Default is recomputed from the current Documents
            // folder.
            ApplicationInstalledPath.Value = path;
            ApplicationInstalledPath.Default = fijiExeFilePath;
        }

        /// <summary>
        /// マクロ実行フォルダ指定
        /// </summary>
        /// <param name="path"></param>
        public void SetMacroExecutionPath(string path)
        {
            // Same as SetApplicationInstalledPath, for the macro execution folder.
            MacroExecutionFolderPath.Value = path;
            MacroExecutionFolderPath.Default = MacroExecutionDefaultFolderPath;
        }

        /// <summary>
        /// メンバ変数用 呼ぶたびに新規インスタンスを生成する。
        /// </summary>
        [XmlIgnore]
        TextSettingItemBase macroExecutionFolderPath = new TextSettingItemBase
        {
            Default = MacroExecutionDefaultFolderPath,
            Value = MacroExecutionDefaultFolderPath,

            Attribute = new ItemAttr
            {
                Caption = "Folder Path Of Macro Execution",
                Description = "Folder path of macro execution."
            }
        };

        /// <summary>
        /// メンバ変数用 呼ぶたびに新規インスタンスを生成する。
        /// </summary>
        [XmlIgnore]
        TextSettingItemBase applicationInstalledPath = new TextSettingItemBase
        {
            Default = fijiExeFilePath,
            Value = fijiExeFilePath,

            Attribute = new ItemAttr
            {
                Caption = "Folder Path Of Application.",
                Description = "Folder path of Application."
            }
        };

        [XmlIgnore]
        private static string fijiExeFilePath
        {
            get
            {
                string fijiInstalledDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // When the Documents folder does not exist, the literal "nothing" is returned in
                // place of a path. It then becomes both Default and Value of a new application
                // setting.
                if (Directory.Exists(fijiInstalledDir) == false) return "nothing"; // デフォルトパスが取得できないのであればどうしようもない。

                fijiInstalledDir = Path.Combine(fijiInstalledDir, @"Fiji.app");
                string exefileName = "ImageJ-win64.exe";
                // The executable name follows the operating system's bitness, not the bitness of
                // this process.
                if (Environment.Is64BitOperatingSystem == false) exefileName = "ImageJ-win32.exe";
                return Path.Combine(fijiInstalledDir, exefileName);
            }
        }
    }
}
