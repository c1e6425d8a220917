/*
 * Converts bytes to and from a Base64 variant whose characters are substituted one for one. The
 * private constructor builds the standard 64-character alphabet, reorders it with keys drawn from
 * ShuffledIndex, and fills two dictionaries with the pairing in each direction, with '=' mapped to
 * itself. A single instance is created on first use and cached. Encoding runs standard Base64 and
 * then substitutes each character; decoding substitutes back and then runs standard Base64
 * decoding.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// MrHのBase64変換クラス
    /// </summary>
    internal class MrHBase64Convert
    {
        private static MrHBase64Convert cache;
        private Dictionary<char, char> originalToMrhDic;
        private Dictionary<char, char> mrhToOriginalDic;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private MrHBase64Convert()
        {
            {
                List<char> list = new List<char>();

                foreach (var item in Enumerable.Range(0, 64))
                {
                    // Shifting left by two puts item in the top six bits of the first
                    // little-endian byte, so the first Base64 character is the alphabet entry for
                    // item. For example, item 1 gives bytes 4,0,0,0 and the character 'B'.
                    var data = (uint)(item << 2);
                    var src = System.BitConverter.GetBytes(data);
                    var base64 = System.Convert.ToBase64String(src);
                    var base64Array = base64.ToCharArray();

                    list.Add(base64Array[0]);
                }

                this.originalToMrhDic = new Dictionary<char, char>();
                this.mrhToOriginalDic = new Dictionary<char, char>();

                var count = list.Count();
                var si = new ShuffledIndex();
                // OrderBy asks for one key per element, which makes 64 calls to Next and matches
                // the seed array's size. Elements with equal keys keep their original order
                // because the sort is stable.
                var carray = list.OrderBy(v => si.Next()).ToArray();

                for (int i = 0; i < count; i++)
                {
                    this.originalToMrhDic.Add(list[i], carray[i]);
                    this.mrhToOriginalDic.Add(carray[i], list[i]);
                }

                // 特殊文字を追加
                char specialChar = '=';
                this.originalToMrhDic.Add(specialChar, specialChar);
                this.mrhToOriginalDic.Add(specialChar, specialChar);

                // ロジック検査
                foreach (var item in list)
                {
                    // Confirms that the two dictionaries invert each other for every alphabet
                    // character before the instance is used.
                    if (this.mrhToOriginalDic[this.originalToMrhDic[item]] != item)
                    {
                        throw new System.FormatException("mrh dic error.");
                    }
                }
            }
        }

        /// <summary>
        /// インスタンスの取得
        /// </summary>
        private static MrHBase64Convert MrHB64
        {
            get
            {
                // Built on the first conversion; later calls reuse the same tables.
                if (cache == null)
                {
                    cache = new MrHBase64Convert();
                }

                return cache;
            }
        }

        /// <summary>
        /// MrH.Base64形式に変換します
        /// </summary>
        /// <param name="bs">バイト配列</param>
        /// <returns>Base64文字列</returns>
        public static string ToBase64String(byte[] bs)
        {
            string org = System.Convert.ToBase64String(bs);
            string result = string.Empty;

            foreach (var o in org.ToCharArray())
            {
                result += MrHB64.originalToMrhDic[o].ToString();
            }

            return result;
        }

        /// <summary>
        /// Base64形式に変換して、バイト配列にして返します
        /// </summary>
        /// <param name="str">Base64に変換したい文字列</param>
        /// <returns>バイト配列</returns>
        public static byte[] FromBase64String(string str)
        {
            byte[] result = null;

            // Text that fails the shape check gives null rather than an exception; a character
            // outside the tables throws from the dictionary lookup.
            if (LicenseCodeUtil.IsBase64Match(str))
            {
                string org = string.Empty;

                foreach (var item in str.ToCharArray())
                {
                    var b = MrHB64.mrhToOriginalDic[item];

                    org += b.ToString();
                }

                result = System.Convert.FromBase64String(org);
            }

            return result;
        }

        /// <summary>
        /// シャッフルした数列を作る
        /// </summary>
        private class ShuffledIndex
        {
            private int index;
            private int[] seedArray;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public ShuffledIndex()
            {
                this.seedArray = new int[64];
            }

            /// <summary>
            /// 数値を取得します
            /// </summary>
            public int Next()
            {
                // Throws once all 64 values have been handed out.
                if (index < this.seedArray.Count())
                {
                    return this.seedArray[index++];
                }
                else
                {
                    throw new System.IndexOutOfRangeException("Index is out of range of seed array.");
                }
            }
        }
    }
}
