/*
 * Applies 2D affine transforms, held as 3x3 matrices, to points and to images, and fits such
 * matrices from point pairs. Point conversion multiplies by the matrix directly. Image conversion
 * first inverts the matrix with GaussJordan, then samples the source at the back-mapped position
 * of each output pixel through PixelInterpolation, using outRangeValue for positions off the
 * image. Overloads that take a list first compose the matrices with MultMatrix. The mode set by
 * SetPixelInterpolation governs the instance image overloads, while the ushort overloads take the
 * mode as an argument.
 */
using System;
using System.Collections.Generic;

namespace Correction
{
    public partial class ImageAffineConvertor
    {
        #region パブリック列挙型

        /// <summary>
        /// Sampling modes for image conversion. An instance starts with NearestNeighbor.
        /// </summary>
        public enum PixelInterpolationEnum
        {
            NearestNeighbor,
            Bilinear,
        }

        #endregion

        #region プライベート変数

        private PixelInterpolationEnum interpolation = PixelInterpolationEnum.NearestNeighbor;
        /// <summary>
        /// Shared signature of the int-pointer samplers, which lets the pointer warp pick a sampler
        /// once before its pixel loop instead of switching for every pixel.
        /// </summary>
        private unsafe delegate int PixelInterpolationFunc_IntPointerDelegate(int* pointer, int width, int height, double x, double y, int outRangeValue);

        #endregion

        #region パブリックメソッド

        public void SetPixelInterpolation(PixelInterpolationEnum pixelInterpolation)
        {
            this.interpolation = pixelInterpolation;
        }

        /// <summary>
        /// Composes the list left to right into M0·M1·…·Mn, so the last matrix in the list acts on
        /// the point first. For example, the list [scale by 2, shift x by +3] maps x=1 to
        /// 2·(1+3)=8. An empty list throws ArgumentException, and a single matrix is used as is.
        /// </summary>
        public void Convert(double x, double y, List<double[,]> matrixList, out double moveX, out double moveY)
        {
            if (matrixList.Count < 1)
            {
                throw new ArgumentException();
            }

            double[,] matrix = matrixList[0];
            for (int index = 1; index < matrixList.Count; index++)
            {
                matrix = this.MultMatrix(matrix, matrixList[index]);
            }

            this.Convert(x, y, matrix, out moveX, out moveY);
        }

        public void Convert(double x, double y, double[,] matrix, out double moveX, out double moveY)
        {
            // Computes x' = a·x + b·y + c and y' = d·x + e·y + f; the third row is not read. For
            // example, [[1,0,5],[0,1,-2]] maps (3,4) to (8,2).
            moveX = matrix[0, 0] * x + matrix[0, 1] * y + matrix[0, 2];
            moveY = matrix[1, 0] * x + matrix[1, 1] * y + matrix[1, 2];
        }

        public double[,] Convert(double[,] image, List<double[,]> matrixList)
        {
            return this.Convert(image, matrixList, 0);
        }

        public double[,] Convert(double[,] image, double[,] matrix)
        {
            return this.Convert(image, matrix, 0);
        }

        public double[,] Convert(double[,] image, List<double[,]> matrixList, double outRangeValue)
        {
            if (matrixList.Count < 1)
            {
                throw new ArgumentException();
            }

            double[,] matrix = matrixList[0];
            for (int index = 1; index < matrixList.Count; index++)
            {
                matrix = this.MultMatrix(matrix, matrixList[index]);
            }

            return this.Convert(image, matrix, outRangeValue);
        }

        /// <summary>
        /// Uses backward mapping: for each output pixel (x, y), the inverse matrix gives the source
        /// position to sample, so every output pixel gets exactly one value and no holes appear.
        /// With a matrix that shifts x by +10, output (15, y) reads source (5, y), and output
        /// columns 0–9 fall off the image and get outRangeValue. The output has the input's size,
        /// indexed [row, column].
        /// </summary>
        public double[,] Convert(double[,] image, double[,] matrix, double outRangeValue)
        {
            int width = image.GetLength(1);
            int height = image.GetLength(0);

            GaussJordan gaussJordan = new GaussJordan();
            double[,] inverseMatrix = gaussJordan.InverseMatrix(matrix);
            double[,] resultImage = new double[height, width];

            for (int y = 0; y < height; y++)
            {
                // The y-dependent terms of the inverse mapping are computed once per row, so the
                // inner loop only adds the x terms.
                double mat2 = inverseMatrix[0, 1] * y + inverseMatrix[0, 2];
                double mat5 = inverseMatrix[1, 1] * y + inverseMatrix[1, 2];

                for (int x = 0; x < width; x++)
                {
                    double moveX = inverseMatrix[0, 0] * x + mat2;
                    double moveY = inverseMatrix[1, 0] * x + mat5;

                    // For a mode outside these two cases the pixel keeps its initial value of 0.
                    switch (this.interpolation)
                    {
                        case PixelInterpolationEnum.NearestNeighbor:
                            resultImage[y, x] = PixelInterpolation.NearestNeighbor(image, moveX, moveY, outRangeValue);
                            break;
                        case PixelInterpolationEnum.Bilinear:
                            resultImage[y, x] = PixelInterpolation.Bilinear(image, moveX, moveY, outRangeValue);
                            break;
                    }
                }
            }

            return resultImage;
        }

        public int[,] Convert(int[,] image, List<double[,]> matrixList)
        {
            return this.Convert(image, matrixList, 0);
        }

        public int[,] Convert(int[,] image, double[,] matrix)
        {
            return this.Convert(image, matrix, 0);
        }

        public int[,] Convert(int[,] image, List<double[,]> matrixList, int outRangeValue)
        {
            if (matrixList.Count < 1)
            {
                throw new ArgumentException();
            }

            double[,] matrix = matrixList[0];
            for (int index = 1; index < matrixList.Count; index++)
            {
                matrix = this.MultMatrix(matrix, matrixList[index]);
            }

            return this.Convert(image, matrix, outRangeValue);
        }

        public int[,] Convert(int[,] image, double[,] matrix, int outRangeValue)
        {
            int width = image.GetLength(1);
            int height = image.GetLength(0);

            GaussJordan gaussJordan = new GaussJordan();
            double[,] inverseMatrix = gaussJordan.InverseMatrix(matrix);
            int[,] resultImage = new int[height, width];

            for (int y = 0; y < height; y++)
            {
                double mat2 = inverseMatrix[0, 1] * y + inverseMatrix[0, 2];
                double mat5 = inverseMatrix[1, 1] * y + inverseMatrix[1, 2];

                for (int x = 0; x < width; x++)
                {
                    double moveX = inverseMatrix[0, 0] * x + mat2;
                    double moveY = inverseMatrix[1, 0] * x + mat5;

                    switch (this.interpolation)
                    {
                        case PixelInterpolationEnum.NearestNeighbor:
                            resultImage[y, x] = PixelInterpolation.NearestNeighbor(image, moveX, moveY, outRangeValue);
                            break;
                        case PixelInterpolationEnum.Bilinear:
                            resultImage[y, x] = PixelInterpolation.Bilinear(image, moveX, moveY, outRangeValue);
                            break;
                    }
                }
            }

            return resultImage;
        }

        /// <summary>
        /// outPointer is written at width·y + x for every row and column, so it must hold
        /// width*height values. Off-image pixels get 0.
        /// </summary>
        public unsafe void Convert(int* pointer, int width, int height, List<double[,]> matrixList, int* outPointer)
        {
            this.Convert(pointer, width, height, matrixList, 0, outPointer);
        }

        public unsafe void Convert(int* pointer, int width, int height, double[,] matrix, int* outPointer)
        {
            this.Convert(pointer, width, height, matrix, 0, outPointer);
        }

        public unsafe void Convert(int* pointer, int width, int height, List<double[,]> matrixList, int outRangeValue, int* outPointer)
        {
            if (matrixList.Count < 1)
            {
                throw new ArgumentException();
            }

            double[,] matrix = matrixList[0];
            for (int index = 1; index < matrixList.Count; index++)
            {
                matrix = this.MultMatrix(matrix, matrixList[index]);
            }

            this.Convert(pointer, width, height, matrix, outRangeValue, outPointer);
        }

        /// <summary>
        /// Pointer counterpart of the int warp, with the same inverse mapping; the buffers are
        /// row-major, width*height values each.
        /// </summary>
        public unsafe void Convert(int* pointer, int width, int height, double[,] matrix, int outRangeValue, int* outPointer)
        {
            GaussJordan gaussJordan = new GaussJordan();
            double[,] inverseMatrix = gaussJordan.InverseMatrix(matrix);

            PixelInterpolationFunc_IntPointerDelegate func;
            // Any mode other than Bilinear falls back to nearest-neighbour sampling, so here every
            // output pixel is written.
            if (this.interpolation == PixelInterpolationEnum.Bilinear)
            {
                func = PixelInterpolation.Bilinear;
            }
            else
            {
                func = PixelInterpolation.NearestNeighbor;
            }

            for (int y = 0; y < height; y++)
            {
                double mat2 = inverseMatrix[0, 1] * y + inverseMatrix[0, 2];
                double mat5 = inverseMatrix[1, 1] * y + inverseMatrix[1, 2];

                for (int x = 0; x < width; x++)
                {
                    double moveX = inverseMatrix[0, 0] * x + mat2;
                    double moveY = inverseMatrix[1, 0] * x + mat5;

                    // Index width·y + x addresses row y, column x of the row-major output buffer.
                    outPointer[width * y + x] = func(pointer, width, height, moveX, moveY, outRangeValue);
                }
            }
        }

        /// <summary>
        /// Composes the list like the other overloads, then forwards to the static ushort warp,
        /// which uses the interpolation argument instead of this instance's setting.
        /// </summary>
        public unsafe void Convert(ushort* pointer, int width, int height, List<double[,]> matrixList, ushort outRangeValue, ushort* outPointer, PixelInterpolationEnum interpolation)
        {
            if (matrixList.Count < 1)
            {
                throw new ArgumentException();
            }

            double[,] matrix = matrixList[0];
            for (int index = 1; index < matrixList.Count; index++)
            {
                matrix = this.MultMatrix(matrix, matrixList[index]);
            }

            ImageAffineConvertor.Convert(pointer, width, height, matrix, outRangeValue, outPointer, interpolation);
        }

        /// <summary>
        /// Inverts the matrix and copies its six mapping coefficients into locals used by the row
        /// lambdas. It then fills outPointer through ThreadUtil.ParallelFor, each callback covering
        /// rows startY to endY−1. Each output row depends only on its own y and on the source,
        /// which is only read. A mode outside the two cases writes nothing.
        /// </summary>
        public static unsafe void Convert(ushort* pointer, int width, int height, double[,] matrix, ushort outRangeValue, ushort* outPointer, PixelInterpolationEnum interpolation)
        {
            GaussJordan gaussJordan = new GaussJordan();
            double[,] inverseMatrix = gaussJordan.InverseMatrix(matrix);

            double m1 = inverseMatrix[0, 0];
            double m2 = inverseMatrix[0, 1];
            double m3 = inverseMatrix[0, 2];
            double m4 = inverseMatrix[1, 0];
            double m5 = inverseMatrix[1, 1];
            double m6 = inverseMatrix[1, 2];

            switch (interpolation)
            {
                case PixelInterpolationEnum.NearestNeighbor:
                    ThreadUtil.ParallelFor(height, (startY, endY) =>
                    {
                        ushort* pTarget;
                        ushort* pSource = pointer;
                        ushort* pOut;
                        double mat2;
                        double mat5;
                        for (int y = startY; y < endY; ++y)
                        {
                            pOut = outPointer + width * y;

                            mat2 = m2 * y + m3;
                            mat5 = m5 * y + m6;

                            for (int x = 0; x < width; ++x)
                            {
                                // The (int) cast truncates toward zero rather than rounding. So
                                // 3.7 becomes 3, and −0.6 becomes 0, which means positions just
                                // left of or above the image still read column or row 0.
                                int moveX = (int)(m1 * x + mat2);
                                int moveY = (int)(m4 * x + mat5);

                                // The bounds test uses the truncated indices, so only 0..width−1
                                // and 0..height−1 reach the pointer offset below.
                                if (moveX < 0 || moveX > width - 1 || moveY < 0 || moveY > height - 1)
                                {
                                    pOut[x] = outRangeValue;
                                }
                                else
                                {
                                    pTarget = pSource + width * moveY + moveX;
                                    pOut[x] = pTarget[0];
                                }
                            }
                        }
                    });
                    break;


                //バイリニア補間
                case PixelInterpolationEnum.Bilinear:
                    ThreadUtil.ParallelFor(height, (startY, endY) =>
                    {
                        for (int y = startY; y < endY; ++y)
                        {
                            ushort* pOut = outPointer + width * y;

                            double mat2 = m2 * y + m3;
                            double mat5 = m5 * y + m6;

                            for (int x = 0; x < width; x++)
                            {
                                double moveX = m1 * x + mat2;
                                double moveY = m4 * x + mat5;

                                // PixelInterpolation.Bilinear handles the blending and the
                                // treatment of positions at or beyond the image edge.
                                pOut[x] = PixelInterpolation.Bilinear(pointer, width, height, moveX, moveY, outRangeValue);
                            }
                        }
                    });
                    break;
            }
        }

        /// <summary>
        /// Least-squares fit of an affine matrix from point pairs. Each row of points is [X, Y,
        /// PlateX, PlateY], and the result maps (X, Y) toward (PlateX, PlateY). The loop
        /// accumulates the normal-equation sums ΣX², ΣXY, ΣX, ΣY² and ΣY. The right-hand column
        /// holds Σ(PlateX·X), Σ(PlateX·Y) and ΣPlateX in arrayX, and the PlateY counterparts in
        /// arrayY.
        /// </summary>
        public double[,] CalcAffineParamter(double[,] points)
        {
            double[,] arrayX = new double[3, 4];
            double[,] arrayY = new double[3, 4];
            int pointsLength = points.GetLength(0);
            for (int i = 0; i < pointsLength; i++)
            {
                double X = points[i, 0];
                double Y = points[i, 1];
                double PlateX = points[i, 2];
                double PlateY = points[i, 3];

                // Coefficient sums go only into arrayX; inside the loop, arrayY receives only its
                // right-hand column.
                arrayX[0, 0] += X * X;
                arrayX[0, 1] += X * Y;
                arrayX[0, 2] += X;
                arrayX[0, 3] += PlateX * X;

                arrayY[0, 3] += PlateY * X;

                arrayX[1, 0] += X * Y;
                arrayX[1, 1] += Y * Y;
                arrayX[1, 2] += Y;
                arrayX[1, 3] += PlateX * Y;

                arrayY[1, 3] += PlateY * Y;

                arrayX[2, 0] += X;
                arrayX[2, 1] += Y;
                arrayX[2, 3] += PlateX;

                arrayY[2, 3] += PlateY;
            }

            // The point count n has to be stored before the copy below, because arrayY takes its
            // whole coefficient block from arrayX.
            arrayX[2, 2] = pointsLength;

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    arrayY[i, j] = arrayX[i, j];
                }
            }

            GaussJordan gaussJordan = new GaussJordan();

            // Each 3x4 augmented system goes to GaussJordan.CalcParameter. The first three
            // returned values become row a, b, c for x and row d, e, f for y, and a fixed 0 0 1
            // row completes the matrix. Exactly three non-collinear points are fitted exactly,
            // while fewer points or collinear points make the system singular.
            double[] parameterX = gaussJordan.CalcParameter(arrayX);      //パラメータ
            double[] parameterY = gaussJordan.CalcParameter(arrayY);      //パラメータ
            double[,] result = new double[,] {
                { parameterX[0], parameterX[1], parameterX[2] },
                { parameterY[0], parameterY[1], parameterY[2] },
                { 0.0, 0.00, 1.00 }
            };

            return result;
        }

        /// <summary>
        /// Exact fit from three point pairs. Each augmented row is [xS, yS, 1 | xR] (or yR), so the
        /// solution satisfies a·xS + b·yS + c = xR for all three points. For example, S (0,0),
        /// (1,0), (0,1) and R (5,5), (7,5), (5,8) give a=2, b=0, c=5, d=0, e=3, f=5. The S points
        /// must not be collinear.
        /// </summary>
        public double[,] CalcAffineParamter(
            double point1X_S,
            double point1Y_S,
            double point2X_S,
            double point2Y_S,
            double point3X_S,
            double point3Y_S,
            double point1X_R,
            double point1Y_R,
            double point2X_R,
            double point2Y_R,
            double point3X_R,
            double point3Y_R)
        {
            GaussJordan gaussJordan = new GaussJordan();

            //行列
            double[,] arrayX = new double[3, 4];
            double[,] arrayY = new double[3, 4];

            arrayX[0, 0] = point1X_S;    //1行1列
            arrayX[0, 1] = point1Y_S;    //1行2列
            arrayX[0, 2] = 1;    //1行3列
            arrayX[0, 3] = point1X_R;    //1行4列
            arrayX[1, 0] = point2X_S;    //2行1列
            arrayX[1, 1] = point2Y_S;    //2行2列
            arrayX[1, 2] = 1;    //2行3列
            arrayX[1, 3] = point2X_R;    //2行4列
            arrayX[2, 0] = point3X_S;    //3行1列
            arrayX[2, 1] = point3Y_S;    //3行2列
            arrayX[2, 2] = 1;    //3行3列
            arrayX[2, 3] = point3X_R;    //3行4列

            arrayY[0, 0] = point1X_S;    //1行1列
            arrayY[0, 1] = point1Y_S;    //1行2列
            arrayY[0, 2] = 1;    //1行3列
            arrayY[0, 3] = point1Y_R;    //1行4列
            arrayY[1, 0] = point2X_S;    //2行1列
            arrayY[1, 1] = point2Y_S;    //2行2列
            arrayY[1, 2] = 1;    //2行3列
            arrayY[1, 3] = point2Y_R;    //2行4列
            arrayY[2, 0] = point3X_S;    //3行1列
            arrayY[2, 1] = point3Y_S;    //3行2列
            arrayY[2, 2] = 1;    //3行3列
            arrayY[2, 3] = point3Y_R;    //3行4列

            double[] parameterX = gaussJordan.CalcParameter(arrayX);      //パラメータ
            double[] parameterY = gaussJordan.CalcParameter(arrayY);      //パラメータ
            double[,] result = new double[,] {
                { parameterX[0], parameterX[1], parameterX[2] },
                { parameterY[0], parameterY[1], parameterY[2] },
                { 0.0, 0.00, 1.00 }
            };

            return result;
        }

        /// <summary>
        /// Row-by-column product in which the summation index runs over matrix1's row count and the
        /// result takes matrix1's shape. That is the ordinary product for equal square matrices
        /// such as the 3x3 ones used here. Order matters: applying MultMatrix(A, B) to a point
        /// applies B first.
        /// </summary>
        public double[,] MultMatrix(double[,] matrix1, double[,] matrix2)
        {
            int width = matrix1.GetLength(1);    //行列1の行の長さ
            int height = matrix1.GetLength(0);   //行列1の列の長さ

            double[,] resultMatrix = new double[height, width];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    double sum = 0.0;
                    for (int k = 0; k < height; k++)
                    {
                        sum = sum + (matrix1[y, k] * matrix2[k, x]);
                    }
                    resultMatrix[y, x] = sum;
                }
            }

            return resultMatrix;
        }

        #endregion
    }
}
