/*
 * Combines several grayscale byte images into one RGB byte buffer, each input tinted by its own
 * Color. CalcValueRatio first turns every input's Color into per-channel ratios; then, for each
 * pixel, value × ratio is summed in float over all inputs for r, g and b, and the sums are capped
 * at 255 and cast to bytes. The output size comes from the first image.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Correction
{
    /// <summary>
    /// 色指定によるチャンネル画像結合クラス
    /// </summary>
    public class RGBColorMerge
    {
        /// <summary>
        /// RGB 各色指定で複数チャンネル画像を1つの画像に合成する 
        /// クエリー名：   RGBMerge
        /// クエリーID：   Q-MergeImageListToRGB 
        /// </summary>
        /// <param name="channelImages">色結合入力画像データリスト</param>
        /// <returns>結合画像データ</returns>
        public byte[] RGBMerge(List<InputData> channelImages)
        {
            if (channelImages == null)
            {
                throw new ArgumentNullException("channelImages", "RGBColorMerge.RGBMerge() にnull が渡されました。");
            }
            if (channelImages.Count == 0)
            {
                throw new ArgumentException("RGBColorMerge.RGBMerge() に0個の画像が渡されました。", "channelImages");
            }
            // Only the first element is checked for null, because it supplies the output size.
            if (channelImages[0] == null)
            {
                throw new ArgumentNullException("channelImages", "RGBColorMerge.RGBMerge() にnull が渡されました。");
            }

            // Later images are read at the same indices, so any smaller image throws
            // IndexOutOfRangeException and larger ones are cropped to this size.
            int width = channelImages[0].Image.GetLength(1);
            int height = channelImages[0].Image.GetLength(0);
            //サイズは同じと見なす
            float[] byteResult = new float[height*width*3];

            foreach (InputData channelImage in channelImages)
            {
                // Overwrites any ratio values the caller set, so RGBColor alone decides each
                // input's tint.
                channelImage.CalcValueRatio();
            }

            //合成
            for (int y = 0; y < height; y++)
            {
                int posy = y * width * 3;
                for (int x = 0; x < width; x++)
                {
                    int posx = x * 3;
                    //入力データ数分合成してゆく
                    foreach (InputData channelImage in channelImages)
                    {
                        // Bytes go out in r, g, b order. Example: Color (255, 128, 0) on a pixel
                        // value of 200 adds 200, about 100.4 and 0.
                        byteResult[posy+posx] += channelImage.Image[y,x] * channelImage.ValueRatioR;
                        byteResult[posy+posx+1] += channelImage.Image[y, x] * channelImage.ValueRatioG;
                        byteResult[posy+posx+2] += channelImage.Image[y, x] * channelImage.ValueRatioB;
                    }
                }
            }

            byte[] result = new byte[byteResult.Length];
            for (int i = 0; i < result.Length; i++)
            {
                // Sums above 255, such as two full-red inputs of 200, become 255, and fractions
                // are dropped by the cast.
                result[i] = (byte)Math.Min(byteResult[i], 255f);
            }

            return result;
        }

        /// <summary>
        /// 入力データ
        /// </summary>
        public class InputData
        {
            /// <summary>
            /// 画像
            /// </summary>
            public byte[,] Image { get; set; }

            /// <summary>
            /// RGB 時の色
            /// </summary>
            public Color RGBColor { get; set; }

            /// <summary>
            /// R の割合
            /// </summary>
            public float ValueRatioR { get; set; }

            /// <summary>
            /// G の割合
            /// </summary>
            public float ValueRatioG { get; set; }

            /// <summary>
            /// B の割合
            /// </summary>
            public float ValueRatioB { get; set; }

            /// <summary>
            /// 割り当てたChannel番号のRGB割合を算出する
            /// </summary>
            public void CalcValueRatio()
            {
                // Example: a G of 128 gives a ratio of about 0.502.
                ValueRatioR = RGBColor.R / 255f;
                ValueRatioG = RGBColor.G / 255f; 
                ValueRatioB = RGBColor.B / 255f;
            }
        }
    }
}
