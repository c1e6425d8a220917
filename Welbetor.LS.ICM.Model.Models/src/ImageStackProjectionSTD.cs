/*
 * Computes a per-pixel standard deviation across a stack of 16-bit images keyed 1 to N. Exec takes
 * its size from image 1, gathers each pixel's value from every image and writes the population
 * standard deviation, truncated to ushort, into a new image. The class derives from a dictionary,
 * but Exec works only on the dictionary passed to it.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.ImageLib.Images;

namespace Welbetor.LS.ICM.Model.Models
{
    public class ImageStackProjectionSTD : Dictionary<int, YCVImage>
    {
        public YCVImage Exec(Dictionary<int, YCVImage> dic)
        {
            // Keys must run without gaps from 1 to Count, and every image must be at least as
            // large as image 1.
            var Width = dic[1].Width;
            var Height = dic[1].Height;
            var ImageCount = dic.Count;
            var CapImage = new YCVImage(Width, Height);

            for (int h = 0; h < Height; h++)
            {
                for (int w = 0; w < Width; w++)
                {
                    var VarianceList = new List<ushort>();
                    // Row-major index: with Width 10, pixel w=3, h=2 is element 23.
                    int index = w + h * Width;

                    for (int i = 1; i <= ImageCount; i++)
                    {
                        VarianceList.Add(dic[i].data[index]);
                    }

                    double ave;
                    double sum;
                    double std;

                    ave = 0;//平均の初期化
                    sum = 0;//二乗総和の初期化
                    foreach (ushort img in VarianceList)
                    {
                        ave += img;
                        // Each value is widened to ulong before squaring, because 65535 × 65535
                        // does not fit in an int.
                        sum += ((ulong)img * (ulong)img);
                    }

                    ave /= ImageCount;//平均値
                    // Variance is taken as mean of squares minus squared mean; for values 2 and 4
                    // that is 20/2 − 3² = 1, so the pixel becomes 1.
                    std = Math.Sqrt(sum / ImageCount - ave * ave);//標準偏差
                    CapImage.data[index] = (ushort)std;
                }
            }
            return CapImage;
        }
    }
}
