/*
 * Builds short binary codes from machine and GUID data and helps with their text form. The two
 * Create methods hash their inputs with SHA-256 and keep at most six bytes, which CodeHolder
 * renders as eight Base64-style characters. The padding, hyphen-joining and shape check support
 * CodeHolder's conversions in both directions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// ライセンスコードの生成を行うクラス
    /// </summary>
    public static class LicenseCodeUtil
    {
        /// <summary>
        /// コード分割サイズ
        /// </summary>
        private const int SPLIT_LEN = 4;

        /// <summary>
        /// Guidの使用サイズ
        /// </summary>
        private const int GUID_USE_LEN = 3;

        /// <summary>
        /// Base64として文字列をパディングします
        /// </summary>
        /// <returns>パディングした文字列</returns>
        public static string PadRightForBase64(string val)
        {
            // Pads up to the next multiple of four but adds at most two '=' characters. For
            // example, 6 characters become 8 and 8 stay 8. 5 characters would need three, so
            // padding stops at 7, and the length check in IsBase64Match then rejects the result.
            int max = (val.Length - 1) / 4 * 4 + 4;
            int max2 = val.Length + 2;
            return val.PadRight(System.Math.Min(max, max2), '=');
        }

        /// <summary>
        /// 指定の文字数ごとにハイフンで連結した文字列を返します
        /// </summary>
        /// <param name="str">連結する文字列</param>
        /// <returns>ハイフン区切りの文字列</returns>
        public static string JoinhifenBySPLIT_LEN(string str)
        {
            var splitStr = Split(str, SPLIT_LEN);

            return string.Join("-", splitStr.ToArray());
        }

        /// <summary>
        /// 文字列がBase64の形式に沿っているかを調べます
        /// </summary>
        /// <returns>true:一致、false:不一致</returns>
        public static bool IsBase64Match(string str)
        {
            // Checks shape only: a length that is a multiple of four, alphabet characters, then up
            // to three '='. An empty string passes.
            if ((str.Length % 4 == 0) && System.Text.RegularExpressions.Regex.IsMatch(str, @"^[a-zA-Z0-9\+/]*={0,3}$", System.Text.RegularExpressions.RegexOptions.None))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 指定サイズで分割します
        /// </summary>
        /// <param name="chunksize">分割サイズ</param>
        private static IEnumerable<string> Split(string str, int chunksize)
        {
            // The last chunk holds the remainder; for example, "ABCDEF" yields "ABCD" and "EF".
            for (int i = 0; i < str.Length; i += chunksize)
                yield return str.Substring(i, System.Math.Min(chunksize, str.Length - i));
        }

        /// <summary>
        /// アクティベーションIDコードを作成します
        /// </summary>
        /// <param name="middata">MIDのデータ</param>
        /// <param name="guiddata">GUIDのデータ</param>
        public static CodeHolder CreateActiovationIDCode(byte[] middata, byte[] guiddata)
        {
            List<byte> data = new List<byte>();

            using (var sha256 = SHA256.Create())
            {
                var hash = sha256.ComputeHash(middata);

                // Resize cuts the 32-byte hash down to its first three bytes.
                System.Array.Resize(ref hash, GUID_USE_LEN);

                data.AddRange(hash);

                // Adds at most three GUID bytes. With a GUID of three or more bytes, the code is
                // six bytes, which is eight characters in CodeHolder's text form.
                data.AddRange(guiddata.Take(GUID_USE_LEN));

                return new CodeHolder() { Source = data.ToArray() };
            }
        }

        /// <summary>
        /// 削除コードを作成します
        /// </summary>
        /// <param name="middata">MIDのデータ</param>
        /// <param name="guiddata">GUIDのデータ</param>
        public static CodeHolder CreateRemovalCode(byte[] middata, byte[] guiddata)
        {
            List<byte> tmp = new List<byte>();
            tmp.AddRange(middata);
            // Only the first three GUID bytes enter the hash, so GUIDs that share them give the
            // same removal code for the same machine data.
            tmp.AddRange(guiddata.Take(GUID_USE_LEN));

            using (var sha256 = SHA256.Create())
            {
                var data = sha256.ComputeHash(tmp.ToArray());

                // バイト上限が６まで
                System.Array.Resize(ref data, 6);

                return new CodeHolder() { Source = data };
            }
        }
    }
}
