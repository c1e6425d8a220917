using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Welbetor.LS.PF.Utility
{
    /// <summary>
    /// File helpers of the PF side.
    /// </summary>
    public class FileUtil
    {
        //不正文字の判定用
        public static readonly char[] InvalidCharsOfFile = Path.GetInvalidFileNameChars();

        public static string Error_InvalidChar_Message = "Invalid character is used.";

        /// <summary>
        /// ファイル名用の不正文字を含んでいないか確認
        /// </summary>
        /// <returns>ファイル名に使用不可な文字を含む場合、または空の場合はfalseを返す</returns>
        public static bool CheckInvalidCharInFileName(string str)
        {
            if (str == null || str == "")
            {
                return false;
            }
            return str.IndexOfAny(InvalidCharsOfFile) < 0;
        }

        /// <summary>
        /// Deletes the file; a failure is handed back in exception instead of being thrown. A file
        /// that does not exist counts as deleted.
        /// </summary>
        public static bool DeleteFile(string path, out Exception exception)
        {
            exception = null;
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        /// <summary>
        /// Files under the folder that match the search pattern, the folder itself and at most
        /// depth levels of subfolders below it, in the order of their full paths.
        /// </summary>
        public static List<FileInfo> SerchFileInfoList(string path, string searchPattern, int depth)
        {
            var list = new List<FileInfo>();
            SerchFileInfoList(new DirectoryInfo(path), searchPattern, depth, list);
            return list.OrderBy(item => item.FullName, StringComparer.Ordinal).ToList();
        }

        private static void SerchFileInfoList(DirectoryInfo dir, string searchPattern, int depth, List<FileInfo> list)
        {
            list.AddRange(dir.GetFiles(searchPattern));
            if (depth <= 0)
            {
                return;
            }
            foreach (DirectoryInfo sub in dir.GetDirectories())
            {
                SerchFileInfoList(sub, searchPattern, depth - 1, list);
            }
        }
    }
}
