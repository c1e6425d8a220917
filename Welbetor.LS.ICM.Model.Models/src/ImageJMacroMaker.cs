/*
 * Finds where ImageJ is installed and launches a program with a macro argument. The install folder
 * is read lazily from the InstallLocation value of an uninstall key under HKEY_LOCAL_MACHINE. The
 * plain key is tried first; if that yields null, the key chosen by OS bitness is tried, and the
 * result is cached in a static field. LunchProcess starts an executable with an argument string
 * such as the one GetImageJExecArgments builds. It then restores the program's main window and
 * brings it to the front through WinAPI calls. The static fields are shared by every caller in the
 * process.
 */
using System;
using System.Diagnostics;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.WindowsAPI;
using Microsoft.Win32;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// ImageJのインストール先取得と起動処理
    /// </summary>
    public class ImageJMacroMaker
    {
        /// <summary>
        /// コマンドライン引数の最大文字数
        /// </summary>
        private const int MaxArgumentLength = 8191;

        /// <summary>
        /// 最小化されたウィンドウを元に戻す表示指定
        /// </summary>
        private const int SW_RESTORE = 9;

        /// <summary>
        /// ImageJのアンインストール情報レジストリキー
        /// </summary>
        private const string ImageJUninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\ImageJ_is1";

        /// <summary>
        /// 64bit OS上の32bitアプリ用ImageJのアンインストール情報レジストリキー
        /// </summary>
        private const string ImageJWow64UninstallKey = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\ImageJ_is1";

        /// <summary>
        /// インストール先を保持するレジストリ値の名前
        /// </summary>
        private const string InstallLocationValueName = "InstallLocation";

        /// <summary>
        /// ImageJのインストール先
        /// </summary>
        private static string imageJInstalledPath = string.Empty;

        /// <summary>
        /// ImageJの実行ファイル名
        /// </summary>
        private static string imageJExeName = "ImageJ.exe";

        /// <summary>
        /// ImageJのインストール先。未取得であればレジストリから取得する
        /// </summary>
        public static string ImageJInstalledPath
        {
            get
            {
                // A null or empty cache triggers the registry lookup. If both lookups return null
                // the field stays null, so the next read searches the registry again.
                if (string.IsNullOrEmpty(imageJInstalledPath))
                {
                    imageJInstalledPath = GetImageJ146installedFolderpath();
                    if (imageJInstalledPath == null) imageJInstalledPath = GetImageJ143installedFolderpath();
                }
                return imageJInstalledPath;
            }
            set
            {
                // Assigning a path overrides the registry result. Assigning null or empty makes
                // the next read look it up again.
                imageJInstalledPath = value;
            }
        }

        /// <summary>
        /// ImageJ 1.46のインストール先を取得する
        /// </summary>
        /// <returns>インストール先。見つからなければnull</returns>
        public static string GetImageJ146installedFolderpath()
        {
            return GetRegistryValue(ImageJUninstallKey, InstallLocationValueName);
        }

        /// <summary>
        /// ImageJ 1.43のインストール先を取得する
        /// </summary>
        /// <returns>インストール先。見つからなければnull</returns>
        public static string GetImageJ143installedFolderpath()
        {
            // On a 64-bit OS the Wow6432Node copy of the key is read. On a 32-bit OS this is the
            // same key GetImageJ146installedFolderpath reads.
            string keyName = Environment.Is64BitOperatingSystem ? ImageJWow64UninstallKey : ImageJUninstallKey;
            return GetRegistryValue(keyName, InstallLocationValueName);
        }

        /// <summary>
        /// HKEY_LOCAL_MACHINE下のレジストリ値を取得する
        /// </summary>
        /// <param name="rKeyName">キー名</param>
        /// <param name="rGetValueName">値の名前</param>
        /// <returns>値。キーが存在しなければnull</returns>
        public static string GetRegistryValue(string rKeyName, string rGetValueName)
        {
            // OpenSubKey returns null for a missing key, which becomes a null result. A key that
            // exists but lacks the named value also gives null, through GetValue.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(rKeyName))
            {
                string value = string.Empty;
                if (key != null) value = (string)key.GetValue(rGetValueName);
                else value = null;
                return value;
            }
        }

        /// <summary>
        /// ImageJの実行ファイル名
        /// </summary>
        public static string ImageJExeName
        {
            get
            {
                return imageJExeName;
            }
            set
            {
                imageJExeName = value;
            }
        }

        /// <summary>
        /// 指定のアプリケーションを起動し、前面に表示する
        /// </summary>
        /// <param name="path">実行ファイルパス</param>
        /// <param name="arg">起動引数</param>
        public static void LunchProcess(string path, string arg)
        {
            // A null or empty path makes the call a no-op: nothing starts and no exception is
            // raised.
            if (string.IsNullOrEmpty(path)) return;

            string exePath = path;
            // arg must not be null. An argument longer than the limit is rejected before any
            // process starts, with a localized message giving the actual and allowed lengths.
            if (arg.Length > MaxArgumentLength)
            {
                throw new ArgumentOutOfRangeException(string.Format(Resources.EXEC_ImageJ_LunchProcess_Count, arg.Length, MaxArgumentLength));
            }

            // Disposing the Process object only releases this side's handle; the started program
            // keeps running.
            using (Process process = Process.Start(exePath, arg))
            {
                WakeupWindow(process.MainWindowHandle);
            }
        }

        /// <summary>
        /// ウィンドウを元に戻して前面に表示する
        /// </summary>
        /// <param name="hWnd">ウィンドウハンドル</param>
        private static void WakeupWindow(IntPtr hWnd)
        {
            // A minimized window is first restored asynchronously, then brought to the foreground.
            if (WinAPI.IsIconic(hWnd)) WinAPI.ShowWindowAsync(hWnd, SW_RESTORE);
            WinAPI.SetForegroundWindow(hWnd);
        }

        /// <summary>
        /// ImageJにマクロを実行させる起動引数を作る
        /// </summary>
        /// <param name="macroFilePath">マクロファイルパス</param>
        /// <returns>起動引数</returns>
        public static string GetImageJExecArgments(string macroFilePath)
        {
            // Each of the four parts is quoted separately, so a macro path containing spaces stays
            // one argument. The Java file.encoding=UTF-8 option matches the UTF-8 macro files
            // written by ImageJMacroWriter.
            return "\"-Dfile.encoding=UTF-8\" \"-port0\" \"-macro\" \"" + macroFilePath + "\"";
        }
    }
}
