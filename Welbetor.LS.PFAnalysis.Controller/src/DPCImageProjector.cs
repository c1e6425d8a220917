/*
 * Builds differential phase contrast (DPC) images from a Z stack of images, and picks the pair of
 * Z planes whose pixel difference varies most. Projection hands the image buffers to DPCCreator,
 * which writes a 32-bit float result. That result is then converted to a 16-bit image, and the
 * float buffer is disposed. SearchZIndex loads planes through the caller's function and scores
 * each pair spaced range apart. It caches the second image of each pair so that the image is
 * loaded only once when it becomes a first image.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.DPC;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Controller
{
    public class DPCImageProjector
    {
        /// <summary>
        /// DPC画像を生成する
        /// </summary>
        /// <param name="imageList">対象画像</param>
        /// <param name="parameter">DPC投影パラメータ</param>
        /// <returns>DPC画像</returns>
        public static IImage Projection(List<ImageData> imageList, IProjectionParameter parameter)
        {
            // An empty list gives null rather than an image, so callers must check the result.
            if (imageList.Count == 0)
            {
                return null;
            }

            // Only the first and last images are checked for null. Their size and stride are taken
            // as the layout of every input buffer.
            IImage image1 = imageList[0].Data;
            IImage image2 = imageList[imageList.Count - 1].Data;
            if (image1 == null || image2 == null)
            {
                return null;
            }

            DPCParameter dpcParam = parameter as DPCParameter;

            int width = image1.Width;
            int height = image1.Height;
            int stride = image1.Stride;
            // Enum.Parse throws if the filter string does not name a FilterType member.
            FilterType filter = (FilterType)Enum.Parse(typeof(FilterType), dpcParam.Filter);

            // DPC画像を作成
            YImage dpcImage = new YImage(ImageType.F32, width, height);
            int dpcStride = dpcImage.Stride;
            // Simple mode uses only the first and last planes. Any other mode passes every plane's
            // buffer together with the multi-plane settings.
            if (dpcParam.DPCMode == DPCModeType.Simple)
            {
                DPCCreator.CreateDPCImage(image1.ImageData, image2.ImageData, dpcImage.ImageData, width, height, stride, dpcStride, filter, dpcParam.Alpha, dpcParam.Beta);
            }
            else
            {
                var imageDatalist = new IntPtr[imageList.Count];
                for (int i = 0; i < imageList.Count; i++)
                {
                    imageDatalist[i] = imageList[i].Data.ImageData;
                }

                DPCCreator.CreateDPCImage(imageDatalist, dpcImage.ImageData, width, height, stride, dpcStride, filter, dpcParam.Alpha, dpcParam.Beta
                                                                , (double)dpcParam.DPCMultiParameter.NormalizeEnergy, dpcParam.DPCMultiParameter.GridSize, dpcParam.DPCMultiParameter.ZStep);
            }
            // 16bitのDPC画像を作成
            YImage dpcImage16 = new YImage(ImageType.U16, dpcImage.Width, dpcImage.Height);
            int dpc16Stride = dpcImage16.Stride;
            // The contrast and scale settings control how float values map into the 16-bit range.
            DPCCreator.ConvertImageFolatToUshort(dpcImage.ImageData, dpcImage16.ImageData, width, height, dpcStride, dpc16Stride, dpcParam.ContrastAbsValue, dpcParam.Scale);

            dpcImage.Dispose();

            return dpcImage16;
        }

        /// <summary>
        /// 差分に具合がよいZスタック番号を探査する
        /// </summary>
        /// <param name="loadImageFunc">画像の読込関数（内部での画像の破棄を考えると、Disposeが必要ない読込関数）</param>
        /// <param name="zMin">探査対象の最小のZ番号</param>
        /// <param name="zMax">探査対象の最大のZ番号</param>
        /// <param name="range">探査対象のZ番号の間隔</param>
        /// <returns>選択された2つのZ番号</returns>
        public static int[] SearchZIndex(Func<int, IImage> loadImageFunc, int zMin, int zMax, int range)
        {
            // This pair is returned when no pair scores above zero or when zMax - range < zMin, so
            // the loop never runs.
            int[] resionalZIndex = new int[] { zMin, zMin + range };
            double maxIS = 0;

            var cacheDic = new Dictionary<int, IImage>();
            // With zMin=0, zMax=5 and range=2, the pairs are (0,2), (1,3), (2,4) and (3,5).
            for (int z = zMin; z <= zMax - range; z++)
            {
                // In the example, image 2 is loaded for z=0 and reused from the cache at z=2.
                IImage z1Image = cacheDic.ContainsKey(z) ? cacheDic[z] : loadImageFunc(z);

                int z2 = z + range;
                IImage z2Image = loadImageFunc(z2);

                if (z1Image != null && z2Image != null)
                {
                    unsafe
                    {
                        byte* z1Image_byte = (byte*)z1Image.ImageData.ToPointer();
                        byte* z2Image_byte = (byte*)z2Image.ImageData.ToPointer();
                        int z1Image_stride = z1Image.Stride;
                        int z2Image_stride = z2Image.Stride;
                        int tWidth = z1Image.Width;
                        int tHeight = z1Image.Height;

                        double S = 0;
                        double SS = 0;
                        for (int y = 0; y < tHeight; y++)
                        {
                            // Each pixel is read as one ushort, so 16-bit single-channel images
                            // with equal sizes are assumed.
                            ushort* z1Line = (ushort*)(z1Image_byte + y * z1Image_stride);
                            ushort* z2Line = (ushort*)(z2Image_byte + y * z2Image_stride);
                            for (int x = 0; x < tWidth; x++)
                            {
                                int val = *z1Line - *z2Line;
                                S += val;
                                SS += val * val;
                                z1Line++;
                                z2Line++;
                            }
                        }

                        double Mean = S / (tWidth * tHeight);
                        double sampleVarianceScale = tWidth * tHeight - 1 == 0 ? 0 : 1 / (tWidth * tHeight - 1.0);
                        // The score is the sample variance of the differences; a one-pixel plane
                        // scores zero.
                        double IS = ((SS / (tWidth * tHeight)) - (Mean * Mean)) * (tWidth * tHeight) * sampleVarianceScale;
                        if (IS < 0) IS = 0; //結果的に小さすぎる値というだけで、演算ミスとかそういうのではない。-0と出たら補正必要

                        // A strict comparison keeps the earliest pair when two pairs have equal
                        // scores.
                        if (maxIS < IS)//最大値更新
                        {
                            resionalZIndex[0] = z;
                            resionalZIndex[1] = z2;
                            maxIS = IS;
                        }
                        z1Image.Dispose();

                        cacheDic.Remove(z);
                        // The z2 image is cached only if z2 will later be a first image; otherwise
                        // it is disposed at once.
                        if (zMax - range >= z2)
                        {
                            cacheDic.Add(z2, z2Image);
                        }
                        else
                        {
                            z2Image.Dispose();
                        }

                    }
                }
            }

            // Disposes any cached images the loop did not consume.
            foreach (var item in cacheDic.Values)
            {
                item.Dispose();
            }

            return resionalZIndex;
        }
    }
}
