/*
 * Scales a two-dimensional array so that its largest value maps to a caller-given upper limit,
 * then rounds each scaled value. GetNormalizeValue scans for the maximum and returns the
 * multiplier. NormalizeAndRound applies that multiplier to every element, writing into a new array
 * of the same shape and leaving the source untouched.
 */
using System;

namespace Correction
{
    /// <summary>
    /// 正規化のためのクラス
    /// </summary>
    public class Normalizer
    {
        /// <summary>
        /// 配列内の最大値を正規化上限値になるように正規化した配列を返す
        /// </summary>
        /// <param name="src"></param>
        /// <param name="normalizeValue"></param>
        /// <returns>正規化結果</returns>
        public static double[,] NormalizeAndRound(double[,] src, int normalizeValue)
        {
            //NOTE: normalizeValueをここで指定しておくことも考えたが、範囲ごとに正規化する場合を考慮し
            //ここでは指定しないことにし、呼び出し元で指定するようにした

            // 正規化値を求める
            double normalVal = GetNormalizeValue(src, normalizeValue);

            // 配列サイズを取得
            int width = src.GetLength(1);
            int height = src.GetLength(0);
            // 結果を格納するための配列を用意
            double[,] irradiationNormalized = new double[height, width];
            // 配列内の最大値が正規化上限値になるよう演算して丸める
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Rounding is away from zero: with normalizeValue 255 and maximum 510 the
                    // factor is 0.5, so a value of 5 gives 2.5, which rounds to 3 rather than 2.
                    irradiationNormalized[y, x] = Math.Round(src[y, x] * normalVal, MidpointRounding.AwayFromZero);
                }
            }
            return irradiationNormalized;
        }



        /// <summary>
        /// 配列内の最大値を正規化上限値になるように正規化するための数値を返す
        /// </summary>
        /// <param name="src"></param>
        /// <param name="normalizeValue"></param>
        /// <returns></returns>
        public static double GetNormalizeValue(double[,] src, int normalizeValue)
        {
            // 配列サイズを取得
            int width = src.GetLength(1);
            int height = src.GetLength(0);
            // 配列内の最大値を検索
            double max = 0;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    if (max < src[i, j])
                    {
                       max = src[i, j];
                    }
                }
            }
            // 計算速度を高めるため除算から乗算に変更
            double normalVal = max > 0 ? normalizeValue / max : 0;

            return normalVal;
        }
    }
}
