/*
 * Packs a one-byte assembly value and a four-part version into one uint as ten decimal digits, two
 * per number, and unpacks them again.
 */
using System;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// バージョンに関するユーティリティ
    /// </summary>
    public static class VersionUtil
    {
        /// <summary>
        /// 文字列で数値として書くときに必要な桁数
        /// </summary>
        private const int NUM_LENGTH = 2;

        /// <summary>
        /// 文字列フォーマット(Asm)
        /// </summary>
        private const string ASM_FORMAT = "00";

        /// <summary>
        /// 文字列フォーマット(ver)
        /// </summary>
        private const string VER_FORMAT = "00000000";

        /// <summary>
        /// 文字列フォーマットの構文
        /// </summary>
        private static string FORMAT
        {
            get
            {
                // Ten zeros: two digits for each of five numbers.
                return new string('0', NUM_LENGTH * 5);
            }
        }

        /// <summary>
        /// Asm.Versionをバイナリ(uint)に変更します
        /// </summary>
        /// <param name="asm">アセンブリ値</param>
        /// <param name="varsion">バージョン</param>
        /// <returns>uint値</returns>
        public static uint ToBinary(byte asm, Version varsion)
        {
            int maxValue = int.Parse(uint.MaxValue.ToString(FORMAT).Substring(0, ASM_FORMAT.Length)) - 1;
            if (asm > maxValue)
            {
                throw new System.ArgumentException(string.Format("Assembly value[{0}] is greater than max.", asm));
            }

            return uint.Parse(asm.ToString(ASM_FORMAT) + varsion.ToVersionBinary().ToString(VER_FORMAT));
        }

        /// <summary>
        /// バイナリからバージョンを生成する
        /// </summary>
        /// <param name="bin">バージョンを含んだバイト情報</param>
        /// <param name="asm">アセンブリ値</param>
        /// <param name="version">バージョン</param>
        public static void FromBinary(uint bin, out byte asm, out Version version)
        {
            // Left-padding to ten digits restores leading zeros; for example, 501020304 becomes
            // "0501020304" and yields 5, 1, 2, 3, 4.
            string str = bin.ToString(FORMAT);
            int[] numbers = new int[FORMAT.Length/ NUM_LENGTH];

            // 入れ込み作業
            int i = 0;
            int j = 0;
            while (i < numbers.Length)
            {
                numbers[i] = int.Parse(str.Substring(j, NUM_LENGTH));
                i++;
                j += 2;
            }

            // バージョンを生成する
            asm = (byte)numbers[0];
            version = new Version(numbers[1], numbers[2], numbers[3], numbers[4]);
        }
    }
}
