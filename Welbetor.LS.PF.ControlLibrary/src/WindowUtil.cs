/*
 * Static helpers for desktop UI tasks built on Windows Forms and WPF. The three dialog methods
 * configure a Windows Forms dialog and start it in startFolder only when that folder exists. They
 * return the chosen path, or null for any result other than OK, and dispose the dialog before
 * returning. Other helpers open Explorer on an existing folder, find the smallest working-area
 * width and height across screens, and turn the first dropped item into a folder path. The last
 * one runs an action on the WPF dispatcher after a delay, starting from a thread-pool thread.
 */
using System.IO;
using System;
using System.Windows;
using System.Windows.Forms;
using System.Threading;

namespace Welbetor.LS.PF.ControlLibrary
{
    public class WindowUtil
    {
        /// <summary>
        /// open file selection dialog
        /// </summary>
        /// <param name="title"></param>
        /// <param name="filter"></param>
        /// <param name="startFolder"></param>
        /// <returns></returns>
        public static string OpenFileSelectDialog(string title, string filter, string startFolder, string defFileName = null)
        {
            // With Multiselect off, FileName holds the single choice; CheckFileExists makes the
            // dialog itself refuse names of files that do not exist.
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog
            {
                Title = title,
                Filter = filter,
                FileName = defFileName,

                Multiselect = false, // disallow multiple selection
                ValidateNames = true, // check file name including shortcut
                CheckFileExists = true // check existence
            };

            // if start folder exists, set the folder as the initial folder
            if (startFolder != null && Directory.Exists(startFolder))
            {
                // A null or missing startFolder leaves the dialog at its default location.
                dialog.InitialDirectory = startFolder;
            }

            // ShowDialog blocks the calling thread until the user closes the dialog.
            DialogResult result = dialog.ShowDialog();
            string fileName = null;

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                fileName = dialog.FileName;
            }
            dialog.Dispose();
            return fileName;
        }

        /// <summary>
        /// Unlike the open dialog there is no existence check, since a save target may be new;
        /// overwritePrompt defaults to asking before an existing file is replaced.
        /// </summary>
        public static string SaveFileSelectDialog(string title, string filter, string startFolder, string defFileName = null, bool overwritePrompt = true)
        {
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog
            {
                Title = title,
                Filter = filter,
                FileName = defFileName,
                ValidateNames = true, // check file name including shortcut
                OverwritePrompt = overwritePrompt,

            };

            // if start folder exists, set the folder as the initial folder
            if (startFolder != null && Directory.Exists(startFolder))
            {
                dialog.InitialDirectory = startFolder;
            }

            DialogResult result = dialog.ShowDialog();
            string fileName = null;

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                fileName = dialog.FileName;
            }
            dialog.Dispose();
            return fileName;
        }

        /// <summary>
        /// 指定したフォルダを起点としたフォルダブラウザダイアログボックスを表示する
        /// </summary>
        /// <param name="description">表示するフォルダブラウザダイアログボックスに表示する説明テキスト</param>
        /// <param name="startFolder">起点とするフォルダ</param>
        /// <param name="showNewFolderButton">新規作成ボタンを表示するか</param>
        /// <returns></returns>
        public static string OpenFolderDialog(string description, string startFolder = null, bool showNewFolderButton = true)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();

            folderBrowserDialog.Description =
              // フォルダ・ブラウザ・ダイアログに表示する説明テキスト
              description;

            folderBrowserDialog.ShowNewFolderButton =
                // [新しいフォルダ]ボタンを表示する/しない
                showNewFolderButton;

            // 起点とするフォルダを指定する
            if (startFolder != null && Directory.Exists(startFolder))
            {
                // SelectedPath serves as the start folder here and is read back as the result.
                folderBrowserDialog.SelectedPath = startFolder;
            }

            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                // The path is read before Dispose.
                string resultPath = folderBrowserDialog.SelectedPath;
                folderBrowserDialog.Dispose();
                return resultPath;
            }
            else
            {
                folderBrowserDialog.Dispose();
                return null;
            }
        }

        /// <summary>
        /// エクスプローラを開く
        /// </summary>
        /// <param name="path"></param>
        public static void OpenExplorer(string path)
        {
            // Does nothing for files or missing paths; the quotes keep a path with spaces as one
            // argument.
            if (Directory.Exists(path))
            {
                System.Diagnostics.Process.Start("Explorer.exe", "\"" + path + "\"");
            }
        }

        /// <summary>
        /// 画面の表示領域のサイズのうち最小となるサイズを返す
        /// </summary>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        public static void GetMinDisplaySize(out int? width, out int? height)

        {
            // Both outputs are null when no screen is reported.
            if (Screen.AllScreens.Length == 0)
            {
                width = null;
                height = null;
                return;
            }
            try
            {
                // Starting at int.MaxValue lets the first screen always lower both values. With
                // working areas of 1920x1040 and 1280x984, the result is 1280 by 984, and the
                // width and height may come from different screens.
                width = int.MaxValue;
                height = int.MaxValue;
                foreach (Screen rScreen in Screen.AllScreens)
                {
                    if (width > rScreen.WorkingArea.Width)
                    {
                        width = rScreen.WorkingArea.Width;
                    }
                    if (height > rScreen.WorkingArea.Height)
                    {
                        height = rScreen.WorkingArea.Height;
                    }
                }
            }
            catch
            {
                // Any exception while reading screens yields null for both, as with no screens.
                width = null;
                height = null;
                return;
            }          
        }

        public static string GetFirstFolderString(System.Windows.DragEventArgs e)
        {
            // Data that is not a file drop gives null here, and the method then returns null.
            string[] drags = e.Data.GetData(System.Windows.DataFormats.FileDrop) as string[];

            if (drags != null)
            {
                // get first
                var path = drags[0];

                // Only the first dropped item counts: a file yields its containing folder, a
                // folder yields its own full path, and anything else yields null.
                if (File.Exists(path))
                {
                    return new DirectoryInfo(Path.GetDirectoryName(path)).FullName;
                }
                else if (Directory.Exists(path))
                {
                    return new DirectoryInfo(path).FullName;
                }
            }
            return null;
        }

        /// <summary>
        /// execute action on the main thread after the delay
        /// </summary>
        /// <param name="act_MainThread">action executed on the main thread</param>
        /// <param name="delay_msec">delay time</param>
        public static void StopMomentThread(Action act_MainThread, int delay_msec)
        {
            // The wait runs on a thread-pool thread, so the UI thread keeps processing during the
            // delay.
            ThreadPool.QueueUserWorkItem(new WaitCallback((context) =>
                {
                    // Zero or negative delays skip the sleep.
                    if (delay_msec > 0)
                    {
                        Thread.Sleep(delay_msec);
                    }

                    /////////////////////////////////////
                    //// Main Thread
                    if (System.Windows.Application.Current != null)
                    {
                        // Invoke is synchronous, so the pool thread waits until the action
                        // finishes on the UI thread; with no current Application the action is not
                        // run.
                        System.Windows.Application.Current.Dispatcher.Invoke(act_MainThread);
                    }
                    //// Main Thread
                    /////////////////////////////////////
                }));
        }
    }
}
