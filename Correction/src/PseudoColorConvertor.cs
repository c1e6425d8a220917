/*
 * Turns a double[,] intensity image into a 3-byte-per-pixel pseudo-color buffer: values at or
 * above maxIntensity and at or below minIntensity get fixed colors, and values between are rounded
 * to a step grid and then mapped onto a ramp through red, yellow, green, cyan and blue. The public
 * overloads only choose the step, either one intensity unit or (max − min) / (stepCount − 1) to
 * give stepCount levels. Rows are packed at width × 3 bytes.
 */
using System;

namespace Correction
{
    /// <summary>
    /// カラー置換クラス
    /// </summary>
    public class PseudoColorConvertor
    {

        /// <summary>
        /// カラー置換を行い、 結果をポインタで返す。
        /// </summary>
        /// <param name="source">double型のpixel値</param>
        /// <param name="minIntensity">階調の開始地点</param>
        /// <param name="maxIntensity">階調の終了地点</param>
        /// <returns></returns>
        public byte[] Convert(double[,] source, double minIntensity, double maxIntensity)
        {
            // A step of 1.0 rounds each value to the nearest whole intensity.
            return Convert(source, minIntensity, maxIntensity, 1.0);
        }

        /// <summary>
        /// 階数のレベル数も指定してカラー置換を行い、結果をポインタで返す。
        /// </summary>
        /// <param name="source">double型のpixel値</param>
        /// <param name="minIntensity">階調の開始地点</param>
        /// <param name="maxIntensity">階調の終了地点</param>
        /// <param name="stepCount">階調のレベル数</param>
        /// <returns></returns>
        public byte[] Convert(double[,] source, double minIntensity, double maxIntensity, int stepCount)
        {
            // stepCount 11 over 0..1000 gives steps of 100, so intensities snap to 0, 100, ...,
            // 1000.
            double levelRatio = (maxIntensity - minIntensity) / (stepCount - 1);
            return Convert(source, minIntensity, maxIntensity, levelRatio);
        }

        /// <summary>
        /// 実際にカラー置換を行い、結果をポインタで返す。
        /// </summary>
        /// <param name="source">double型のpixel値</param>
        /// <param name="minIntensity">階調の開始地点</param>
        /// <param name="maxIntensity">階調の終了地点</param>
        /// <param name="levelRatio">レベル比</param>
        /// <returns></returns>
        private byte[] Convert(double[,] source, double minIntensity, double maxIntensity, double levelRatio)
        {
            int height = source.GetLength(0);
            int width = source.GetLength(1);
            byte[] result = new byte[height * width * 3];

            //カラー番号(byte)を取得する r=0,0,255 ～ 0,255,0 の 384 通りの値を、VPU が指定した画素値の範囲で分配。4バイト境界対応
            double count = maxIntensity - minIntensity + 1;
            double minus1 = count - 1;
            // Maps the intensity range onto levels 0..255; when max equals min it stays 0, and
            // every pixel then takes one of the two out-of-range branches anyway.
            double levelPerIntensity = (minus1 != 0) ? (255.0 / minus1) : 0;  //255.0/0
            // Each quarter of the 0..255 level range (64 levels) moves one channel fully between 0
            // and 255.
            double channelStep = 255.0 / 64.0;

            for (int y = 0; y < height; y++)
            {
                int pos1 = y * width * 3; //3チャンネル分なので
                for (int x = 0; x < width; x++)
                {
                    int pos2 = pos1 + x * 3;
                    // Each pixel's bytes are written as b, g, r, so this makes values at or above
                    // max blue, and the branch below makes values at or below min red.
                    if (source[y, x] >= maxIntensity)                  //maxIntensity <= 画素値 の場合
                    {
                        result[pos2] = 255;
                        result[pos2 + 1] = 0;
                        result[pos2 + 2] = 0;
                    }
                    else if (source[y, x] <= minIntensity)          //画素値 <= minIntensity の場合
                    {
                        result[pos2] = 0;
                        result[pos2 + 1] = 0;
                        result[pos2 + 2] = 255;
                    }
                    else
                    {
                        // Example with min 0, max 1000 and step 100: 449 rounds to 400, level =
                        // 400 × 0.255 = 102, so r = round(255 − 39 × 3.984) = 100, g = 255 and b =
                        // 0, a yellow-green.
                        double porm = System.Math.Round(((source[y, x] - minIntensity) / levelRatio), System.MidpointRounding.AwayFromZero) * levelRatio;
                        double level = porm * levelPerIntensity;
                        int r = (level <= 63) ? 255 : (level <= 127) ? (int)System.Math.Round(255 - (level - 63) * channelStep, System.MidpointRounding.AwayFromZero) : 0;
                        int g = (level <= 63) ? (int)System.Math.Round(level * channelStep, System.MidpointRounding.AwayFromZero) : (level <= 191) ? 255 : (int)System.Math.Round(255 - (level - 191) * channelStep, System.MidpointRounding.AwayFromZero);
                        int b = (level <= 127) ? 0 : (level <= 191) ? (int)System.Math.Round((level - 127) * channelStep, System.MidpointRounding.AwayFromZero) : 255;

                        //画素値が255を超えた場合は255とする
                        result[pos2] = (byte)((b > 255) ? 255 : b);
                        result[pos2 + 1] = (byte)((g > 255) ? 255 : g);
                        result[pos2 + 2] = (byte)((r > 255) ? 255 : r);
                    }
                }
            }
            return result;
        }
    }
}
