using System;

namespace Welbetor.LS.ICM.ActivationView
{
    /// <summary>
    /// ソフトウェア番号とバージョンを1つのuint値にするユーティリティ
    /// 10進10桁で、先頭2桁がソフトウェア番号、続く2桁ずつがバージョンの各値
    /// </summary>
    public static class VersionUtil
    {
        private const int NUM_LENGTH = 2;
        private const string FORMAT = "0000000000";

        /// <summary>
        /// 番号とバージョンをuint値にする
        /// </summary>
        public static uint ToBinary(byte number, Version version)
        {
            // 10桁の先頭2桁は uint.MaxValue(4294967295)の "42" 未満でなければならない
            int maxValue = int.Parse(uint.MaxValue.ToString(FORMAT).Substring(0, NUM_LENGTH)) - 1;
            // maxValue is 41, so the leading pair stays below 42 and the result cannot pass
            // uint.MaxValue through it.
            if (number > maxValue)
            {
                throw new ArgumentException(string.Format("Assembly value[{0}] is greater than max.", number));
            }

            string str = number.ToString("00");
            foreach (var item in version.ToString().Split('.'))
            {
                str += int.Parse(item).ToString("00");
            }
            return uint.Parse(str.PadRight(FORMAT.Length, '0'));
        }

        /// <summary>
        /// uint値から番号とバージョンを取り出す
        /// </summary>
        public static void FromBinary(uint bin, out byte number, out Version version)
        {
            // FORMAT restores leading zeros so the pairs line up; the version always comes back
            // with four parts.
            string str = bin.ToString(FORMAT);
            int[] numbers = new int[FORMAT.Length / NUM_LENGTH];
            for (int i = 0; i < numbers.Length; i++)
            {
                numbers[i] = int.Parse(str.Substring(i * NUM_LENGTH, NUM_LENGTH));
            }

            number = (byte)numbers[0];
            version = new Version(numbers[1], numbers[2], numbers[3], numbers[4]);
        }
    }
}
