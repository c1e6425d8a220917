/*
 * Builds twelve rotated copies of a single-channel 32-bit float image, at 30-degree steps from 0
 * to 330 degrees, each a displayWidth-square output. Create makes one 3x3 homogeneous matrix per
 * angle with GetRotationOpeator. For every output pixel it calls Rotation to find the source pixel
 * to copy. Each matrix is released once its image is filled, and the caller owns the returned
 * images.
 */
using System.Collections.Generic;
using OpenCvSharp;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    /// <summary>
    /// 回転処理図ウィンドウのためのプログラムソースコードです。
    /// </summary>
    public static class RotationImageCreater
    {
        /// <summary>
        /// 回転行列を求めます。
        /// </summary>
        /// <param name="s">拡大・縮小処理をした後の画像サイズ。</param>
        /// <param name="angle">(ラジアン)</param>
        /// <param name="d">回転する画像のサイズ。</param>
        /// <returns>回転演算子。</returns>
        static CvMat GetRotationOpeator(float s, double angle, float d)
        {
            // Translation by (s, s), which moves rotated points onto the centre of the source
            // image.
            var scaleMat = new CvMat(3, 3, MatrixType.F32C1, new float[] { 1, 0, s, 0, 1, s, 0, 0, 1 });
            var RotateMat = new CvMat(3, 3, MatrixType.F32C1,
                        new float[] { (float)System.Math.Cos(angle), (float)(System.Math.Sin(angle)), 0,
                            -(float)System.Math.Sin(angle), (float)(System.Math.Cos(angle)), 0,
                            0, 0, 1 });
            // Translation by (-d, -d), which puts the centre of the output image at the origin
            // before rotating.
            var parallelMov2Mat = new CvMat(3, 3, MatrixType.F32C1, new float[] { 1, 0, -d, 0, 1, -d, 0, 0, 1 });
            var tmpScale = Cv.CreateMat(3, 3, MatrixType.F32C1);
            var resultMat = Cv.CreateMat(3, 3, MatrixType.F32C1);
            Cv.MatMul(scaleMat, RotateMat, tmpScale);
            // With the product T(s)·R·T(-d), a point is shifted by -d, then rotated, then shifted
            // by s. For example, at angle 0 with d = 50 and s = 70, output (0, 0) maps to source
            // (20, 20).
            Cv.MatMul(tmpScale, parallelMov2Mat, resultMat);

            Cv.ReleaseMat(scaleMat);
            Cv.ReleaseMat(RotateMat);
            Cv.ReleaseMat(parallelMov2Mat);
            Cv.ReleaseMat(tmpScale);
            // The caller owns resultMat and must release it.
            return resultMat;
        }

        /// <summary>
        /// 回転した後の座標を求めます。
        /// </summary>
        static void Rotation(CvMat rotationOp, int x, int y, out int ansX, out int ansY)
        {
            // The point is a homogeneous column vector (x, y, 1), so the translations in
            // rotationOp take effect.
            var pointMat = new CvMat(3, 1, MatrixType.F32C1, new float[] { x, y, 1 });
            var resultMat = Cv.CreateMat(3, 1, MatrixType.F32C1);
            Cv.MatMul(rotationOp, pointMat, resultMat);

            var dx = (float)resultMat[0, 0];
            var dy = (float)resultMat[1, 0];
            var dz = (float)resultMat[2, 0];
            // The casts truncate toward zero rather than round, so the lookup is nearest-lower,
            // not interpolated.
            ansX = (int)dx;
            ansY = (int)dy;

            Cv.ReleaseMat(pointMat);
            Cv.ReleaseMat(resultMat);
        }

        /// <summary>
        /// 回転した画像を作ります。
        /// (0度、30度、60度、90度、120度、150度、180度、210度、240度、270度、300度、330度)
        /// </summary>
        /// <returns>回転した画像。</returns>
        public static List<IplImage> Create(IplImage src, int displayWidth, int saveWidth)
        {
            List<IplImage> bitmapList = new List<IplImage>();
            int diffImageWidth = (saveWidth - displayWidth) / 2;

            CvMat[] rotationOp = new CvMat[12];
            double angle = 0.0;

            for (int i = 0; i < 12; i++)
            {
                // saveWidth / 2 and displayWidth / 2 are integer divisions, so an odd width drops
                // half a pixel before the float conversion.
                rotationOp[i] = GetRotationOpeator(saveWidth / 2, System.Math.PI * angle / 180.0, displayWidth / 2);
                unsafe
                {
                    byte* pSrcImg = (byte*)src.ImageDataPtr;

                    IplImage outImage = new IplImage(new CvSize(displayWidth, displayWidth), BitDepth.F32, 1);

                    byte* pDstImg = (byte*)outImage.ImageDataPtr;

                    int _pStep = outImage.WidthStep;
                    int width = outImage.Width;
                    int height = outImage.Height;

                    for (int y = 0; y < height; y++)
                    {
                        float* pDst = (float*)pDstImg;
                        for (int x = 0; x < width; x++)
                        {
                            int sx = 0;
                            int sy = 0;
                            // Each output pixel looks up its source pixel, so every output pixel
                            // gets exactly one value and no holes appear.
                            Rotation(rotationOp[i], x, y, out sx, out sy);
                            // This offset treats src as rows of exactly saveWidth floats of 4
                            // bytes each, with no row padding.
                            int offsetSrc = sx * 4 + sy * saveWidth * 4;
                            float* pSrc = (float*)(pSrcImg + offsetSrc);
                            pDst[x] = *pSrc;
                        }
                        // The destination pointer advances by WidthStep, not by width * 4, because
                        // output rows may be padded.
                        pDstImg += _pStep;
                    }
                    bitmapList.Add(outImage);
                }
                Cv.ReleaseMat(rotationOp[i]);
                angle += 30.0;
            }


            // List index i holds the image rotated by i * 30 degrees.
            return bitmapList;
        }
    }
}
