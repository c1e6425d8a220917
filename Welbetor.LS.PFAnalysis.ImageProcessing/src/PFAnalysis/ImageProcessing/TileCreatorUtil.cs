/*
 * Computes a border-shading score for a set of 16-bit images and forwards shift-estimation calls
 * to one shared TileCorrector. Each image is converted to float and blurred with a small and a
 * large box filter. The small blur is divided by the large one and squared, and the values in a
 * band around the border are summed. The score is the mean of these sums over all images.
 * TileCorrector has no fields, so the shared instance carries no state between calls.
 */
namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    using System;
    using OpenCvSharp;
    using System.Collections.Generic;
    using System.Windows.Media.Media3D;

	/// <summary>
	/// TileCreatorUtil
	/// </summary>
	public class TileCreatorUtil
    {
        /// <summary>
        /// タイル特徴量算出に使用するインスタンス
        /// </summary>
        private static TileCorrector tileCorrector = new TileCorrector();

		/// <summary>
		/// タイル特徴量算出
		/// </summary>
		/// <param name="imageList"></param>
		/// <param name="checkPer"></param>
		/// <returns></returns>
		public static double CalcTileFeature(IEnumerable<Welbetor.LS.PFAnalysis.Image.IImage> imageList, double checkPer = 0.05)
        {
            double result = 0;
            int count = 0;
            foreach (var image in imageList)
            {
                // 変換用Image作成
                var maxImage = Cv.CreateImage(Cv.Size(image.Width, image.Height), BitDepth.F32, 1);
                // Widening the 16-bit source to float lets the blurs and the division keep
                // fractions.
                CopyImage(image.ImageData, maxImage.ImageData, image.Width, image.Height, image.Stride, maxImage.WidthStep);

                // Smoothに使用する画像作成
                var smoothImage = Cv.CreateImage(Cv.Size(image.Width, image.Height), BitDepth.F32, 1);
                // The small kernel is 2% of a quarter of width plus height, made odd and capped at
                // 1001. For 1024x1024, 512*0.02 gives 10, which becomes 11. Tiny images round to
                // 0, which becomes 1 and leaves the image unblurred.
                int maskSizeS = (int)((image.Width + image.Height) / 4 * 0.02);
                maskSizeS = maskSizeS < 1001 ? maskSizeS / 2 * 2 + 1 : 1001;
                Cv.Smooth(maxImage, smoothImage, SmoothType.Blur, maskSizeS);

                // Smoothに使用する画像作成
                var aveImage = Cv.CreateImage(Cv.Size(image.Width, image.Height), BitDepth.F32, 1);
                // The large kernel is a quarter of width plus height, made odd and capped the same
                // way; 1024x1024 gives 513.
                int maskSizeA = (image.Width + image.Height) / 4;
                maskSizeA = maskSizeA < 1001 ? maskSizeA / 2 * 2 + 1 : 1001;
                Cv.Smooth(maxImage, aveImage, SmoothType.Blur, maskSizeA);

				// Smoothの計算
				var divImage = Cv.CreateImage(Cv.Size(image.Width, image.Height), BitDepth.F32, 1);
                // The ratio is 1 where the small-window mean equals the wide-window mean, and
                // departs from 1 where local brightness differs from its surroundings.
                Cv.Div(smoothImage, aveImage, divImage);

                // 二乗
                var mulImage = Cv.CreateImage(Cv.Size(image.Width, image.Height), BitDepth.F32, 1);
                // Squaring makes every value non-negative and weights larger departures more.
                Cv.Mul(divImage, divImage, mulImage);

				// 不要になった画像を解放
				Cv.ReleaseImage(maxImage);
                Cv.ReleaseImage(smoothImage);
                Cv.ReleaseImage(aveImage);
                Cv.ReleaseImage(divImage);

				// 周辺部分での値を取得
				var resultVal = GetBoundaryIntensity(mulImage, checkPer);
                result += resultVal;

                count++;

				// 不要になった画像を解放
				Cv.ReleaseImage(mulImage);
            }

            // An empty sequence returns 0 instead of dividing by zero.
            if (count == 0)
            {
                return 0;
            }

            return result / count;
        }

		/// <summary>
		/// 画像のコピー
		/// </summary>
		/// <param name="srcImage"></param>
		/// <param name="dstImage"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <param name="srcStride"></param>
		/// <param name="dstStride"></param>
		private static unsafe void CopyImage(IntPtr srcImage, IntPtr dstImage, int width, int height, int srcStride, int dstStride)
        {
            // Does the same 16-bit to float widening as TileCorrector's conversion, but over the
            // whole image from its origin. Strides are byte counts, so padded row ends are
            // skipped.
            byte* srcImagePtr = (byte*)srcImage.ToPointer();
            byte* dstImagePtr = (byte*)dstImage.ToPointer();

            for (int y = 0; y < height; y++)
            {
                ushort* srcPixelPtr = (ushort*)(srcImagePtr);
                float* dstPixelPtr = (float*)dstImagePtr;

                for (int x = 0; x < width; x++)
                {
                    *dstPixelPtr = *srcPixelPtr;

                    srcPixelPtr++;
                    dstPixelPtr++;
                }

                srcImagePtr += srcStride;
                dstImagePtr += dstStride;
            }
        }

		/// <summary>
		/// 周辺部分での値を取得
		/// </summary>
		/// <param name="image"></param>
		/// <param name="checkPer"></param>
		/// <returns></returns>
		private static unsafe double GetBoundaryIntensity(IplImage image, double checkPer)
        {
            byte* imagePtr = image.ImageDataPtr;
            int stride = image.WidthStep;
            int width = image.Width;
            int height = image.Height;

            // The band thickness per side is half of checkPer of each dimension. With width 1000
            // and the default 0.05, 50 columns are split into 25 on the left and 25 on the right.
            int wConstPix = (int)(image.Width * checkPer) / 2;
            int hConstPix = (int)(image.Height * checkPer) / 2;

            double intensity = 0;

            // 幅を取得する範囲が超えるとき
            // 高さを取得する範囲が超えるとき
            if (wConstPix * 2 > image.Width || hConstPix * 2 > image.Height)
            {
                // This branch is reached only when checkPer exceeds 1, since otherwise twice the
                // halved band cannot exceed the dimension; the whole image is then summed.
                intensity = Cv.Sum(image).Val0;
            }
            else
            {
                // The top and bottom bands span the full width, so the corners are counted here
                // and not again in the side loop.
                for (int y = 0; y < hConstPix; y++)
                {
                    float* offset0 = (float*)(imagePtr + stride * y);
					// Bottom band rows are the last hConstPix rows, including the final
					// row.
					float* offset1 = (float*)(imagePtr + stride * (height - hConstPix + y));
					for (int x = 0; x < width; x++)
                    {
                        intensity += *offset0;
                        intensity += *offset1;

                        offset0++;
                        offset1++;
                    }
                }

                // The side bands cover only the rows between the top and bottom bands; if those
                // bands meet, this loop does nothing.
                for (int y = hConstPix; y < height - hConstPix; y++)
                {
                    float* outLineLeft = (float*)(imagePtr + stride * y);
                    // The right band starts wConstPix floats before the row's end, counted in
                    // pixels rather than bytes.
                    float* outLineRight = (float*)(imagePtr + stride * y) + (width - wConstPix);
                    for (int x = 0; x < wConstPix; x++)
                    {
                        intensity += *outLineLeft;
                        intensity += *outLineRight;

                        outLineLeft++;
                        outLineRight++;
                    }
                }
            }
            return intensity;
        }

		/// <summary>
		/// タイルの補正値を算出して、戻す
		/// </summary>
		/// <param name="img"></param>
		/// <param name="imgRB"></param>
		/// <param name="cropXY"></param>
		/// <param name="offsetRB"></param>
		/// <returns></returns>
		public static Point3D CalcTileCorrection(Image.IImage img, Image.IImage[] imgRB, int[] cropXY, Point3D?[] offsetRB)
        {
            // The array overload adds any offsets and averages the right and bottom shifts, and
            // its result is not range-checked.
            return tileCorrector.CalculateTileCorrection(img, imgRB, cropXY, offsetRB);
        }

		public static Point3D? CalcTileCorrectionR(Image.IImage img, Image.IImage rImg, int cropX)
        {
            return tileCorrector.CalculateTileCorrectionR(img, rImg, cropX);
        }

		public static Point3D? CalcTileCorrectionB(Image.IImage img, Image.IImage bImg, int cropY)
        {
            return tileCorrector.CalculateTileCorrectionB(img, bImg, cropY);
        }

		/// <summary>
		/// 補正値を算出
		/// </summary>
		/// <param name="img1">比較する画像１</param>
		/// <param name="img2">比較する画像２</param>
		/// <returns>補正値</returns>
		public static Point3D CalcTimeImageCorrection(Image.IImage img1, Image.IImage img2)
        {
            return tileCorrector.CalculateTimeImageCorrection(img1, img2);
        }
    }
}
