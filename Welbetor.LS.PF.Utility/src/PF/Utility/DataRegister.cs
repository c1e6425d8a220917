/*
 * Computes an MD5 hash of text as a hex string and totals file sizes under a directory
 * recursively, with GetDirectorySizeKiB dividing GetDirectorySize by 1024.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace Welbetor.LS.PF.Utility
{
    public class DataRegister
    {
        public static string CreateHash(string str)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

            //文字列をbyte型配列に変換
            byte[] data = System.Text.Encoding.Default.GetBytes(str);

            //MD5作成
            byte[] retVal = md5.ComputeHash(data);

            // Gives two uppercase hex digits per byte joined by hyphens: 47 characters for the
            // 16-byte MD5 result.
            return BitConverter.ToString(retVal);
        }

        /// <summary>指定されたフォルダの合計バイト数を取得する。 (suffix有りも含む)</summary>
        public static long GetDirectorySizeKiB(DirectoryInfo dirInfo, string filter)
        {
            // Integer division truncates, so 1536 bytes gives 1.
            return DataRegister.GetDirectorySize(dirInfo, filter) / 1024;
        }

        /// <summary>指定されたフォルダの合計バイト数を取得する。</summary>
        public static long GetDirectorySize(DirectoryInfo dirInfo, string filter)
        {
            var size = (long)0;

            // A null or empty filter lists every file; a filter narrows the files in each
            // subdirectory too, while every subdirectory is still descended into.
            foreach (FileInfo f in filter == null || filter == "" ? dirInfo.GetFiles() : dirInfo.GetFiles(filter))
            {
                size += f.Length;
            }

            foreach (DirectoryInfo d in dirInfo.GetDirectories())
            {
                size += GetDirectorySize(d, filter);
            }

            return size;
        }
    }
}
