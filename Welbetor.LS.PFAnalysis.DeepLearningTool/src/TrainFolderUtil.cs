/*
 * Turns drag-and-drop data into a file or folder path and builds a preconfigured folder-picker
 * dialog. Only the first dropped item is examined. Both drop helpers return null when the data
 * holds no file list, or when the item is neither the expected file nor a folder.
 */
using System;
using System.IO;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    public static class TrainFolderUtil
    {
        /// <summary>
        /// ドラッグ＆ドロップからファイル又はフォルダを取得
        /// </summary>
        /// <param name="e">イベントデータ</param>
        /// <returns>文字列</returns>
        public static String GetFileString(DragEventArgs e)
        {
            // A dropped directory yields null here, since only an existing file passes the check.
            var pathAry = e.Data.GetData(DataFormats.FileDrop) as String[];
            if (pathAry != null)
            {
                var path = pathAry[0];
                if (File.Exists(path))
                {
                    //  ファイルの場合はフルパス取得。
                    return Path.GetFullPath(path);
                }
            }
            return null;
        }

        /// <summary>
        /// ドラッグ＆ドロップから最初にドロップされたファイルパスの1つ上位のフォルダパスを取得
        /// </summary>
        /// <param name="e">イベントデータ</param>
        /// <returns>文字列</returns>
        public static String GetFirstFolderString(DragEventArgs e)
        {
            var pathAry = e.Data.GetData(DataFormats.FileDrop) as String[];
            if (pathAry != null)
            {
                var path = pathAry[0];

                // A file maps to its containing folder's full path; a folder maps to its own full
                // path.
                if (File.Exists(path))
                {
                    //  ファイルの場合はファイルの1つ上位のフォルダパスを取得。
                    return new DirectoryInfo(Path.GetDirectoryName(path)).FullName;
                }
                if (Directory.Exists(path))
                {
                    //  フォルダの場合はそのまま。
                    return new DirectoryInfo(path).FullName;
                }
            }

            return null;
        }

        /// <summary>
        /// 「フォルダを指定してください。」
        /// のウィンドウを生成し返します。
        /// </summary>
        /// <returns>ウィンドウインスタンス</returns>
        public static System.Windows.Forms.FolderBrowserDialog GetSelectFolderWindow()
        {
            // The dialog is only constructed here: the caller shows it, reads SelectedPath and
            // disposes it. It starts from the desktop root with a fixed preselected path and a
            // Japanese prompt asking for a folder.
            return new System.Windows.Forms.FolderBrowserDialog()
            {
                Description = "フォルダを指定してください。",
                RootFolder = Environment.SpecialFolder.Desktop,
                SelectedPath = @"C:\Windows",
                ShowNewFolderButton = true,
            };
        }
    }
}
