/*
 * Two helpers: one packs a Version into decimal digits, the other copies a slice of an array.
 */
using System;

namespace Welbetor.LS.PF.ControlLibrary
{
    internal static class Extensions
    {
        /// <summary>
        /// VersionをLicenseManager内で使用しているバージョン値に変換します
        /// </summary>
        /// <param name="version">Version</param>
        /// <returns>バージョン値</returns>
        public static uint ToVersionBinary(this Version version)
        {
            string[] verStr = version.ToString().Split('.');
            string result = string.Empty;

            foreach (var item in verStr)
            {
                result += int.Parse(item).ToString("00");
            }

            return uint.Parse(result);
        }

        /// <summary>
        /// 指定したポジションから長さ分コピーして新しい配列を作る
        /// </summary>
        /// <param name="index">コピー開始インデックス</param>
        /// <param name="length">配列サイズ</param>
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            T[] result = new T[length];
            // Array.Copy throws when index plus length runs past the end of the source.
            Array.Copy(data, index, result, 0, length);
            return result;
        }
    }
}
