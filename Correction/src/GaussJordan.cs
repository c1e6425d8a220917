/*
 * Solves square linear systems and inverts square matrices by Gauss-Jordan elimination without row
 * swapping. Both methods work on a clone of the argument, so the caller's array is left unchanged.
 * Both throw DivideByZeroException when a pivot is exactly zero at the moment it is reached, even
 * if swapping rows would have made the system solvable.
 */
namespace Correction
{
    /// <summary>
    /// ガウスジョルダン法を提供するクラス。
    /// </summary>
    public class GaussJordan
    {
 
        /// <summary>
        /// 引数は、行列最後の列がy、それ以外がxの行列。行列のサイズは（未知の係数の数）行（未知の係数の数+1）。
        /// 最後の列は、データ数に関わらず省略不可。
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public double[] CalcParameter(double[,] values)
        {
            int width = values.GetLength(1);
            int height = values.GetLength(0);

            // widthがheight+1と等しくなくなくなければ計算不可能。
            if (width != (height + 1))
            {
                throw new System.ArgumentException();
            }

            // メソッド内でパラメータの値を変更するので、変更前の値をクローンにコピーしておく。
            // パラメータ名は数学のアルゴリズム計算として一般的なものにしてある。
            var abc = (double[,])values.Clone();

            // 対角成分が1になるように行列abcをスカラ積（係数x代数行列）で変形していく。演算の最終結果として、abc=Eとなることが望ましい。
            for (int rowCount = 0; rowCount < height; rowCount++)
            {
                // Rows are handled in order. After step i, column i is a unit column, and later
                // steps keep it that way because each later pivot row already has zero in the
                // earlier pivot columns.
                double diagonal = abc[rowCount, rowCount];

                // 対角行列の値が0であった時、変形前の行列が特異行列でないとき、行の入れ替えによって値をかえることができる。
                // しかし、未定乗数法のような場合に逆行列を計算する際に使われるガウスジョルダン法では、特異行列はありえない。
                // したがって、不正な引数として例外処理するのが良い。
                if (diagonal == 0)
                {
                    throw new System.DivideByZeroException();
                }

                // 対角行列の値で行列abcの各行の値をそれぞれ割っていく。その結果、対角行列の値は全て1となる。
                for (int colCount = 0; colCount < width; colCount++)
                {
                    abc[rowCount, colCount] = abc[rowCount, colCount] / diagonal;
                }

                // 対角行列の値dr以外の対角行列の項を掃き出し法で0にする。
                for (int rowCount2 = 0; rowCount2 < height; rowCount2++)
                {
                    if (rowCount != rowCount2)
                    {
                        // この計算ではまず、rowCount2列にでてくる数を特定の係数にして、単に足していくことで掃き出しを行っている。
                        // （単に係数をかけて差し引く、ではない。）
                        double value = abc[rowCount2, rowCount];
                        // value is read before this loop because the loop overwrites
                        // abc[rowCount2, rowCount] when colCount equals rowCount; reading it
                        // inside the loop would use the already reduced entry.
                        for (int colCount = 0; colCount < width; colCount++)
                        {
                            abc[rowCount2, colCount] = abc[rowCount2, colCount] - abc[rowCount, colCount] * value;
                        }
                    }
                }
            }

            // 最後の1列に、abc1列目に由来する各係数がどうなるかの計算結果が格納された状態になっている。
            // 低次の係数から順番に列挙された配列を作り、それで計算結果を返す。
            var xy = new double[height];
            for (int i = 0; i < height; i++)
            {
                xy[i] = abc[i, width - 1];
            }
            // Example: values {{2, 0, 4}, {0, 1, 3}}, meaning 2x = 4 and y = 3, become {{1, 0, 2},
            // {0, 1, 3}}, so the result is {2, 3}, with one entry per row in row order.
            return xy;
        }

        /// <summary>
        /// 与えられた正方行列の逆行列を計算する。
        /// </summary>
        public double[,] InverseMatrix(double[,] matrix)
        {
            int width = matrix.GetLength(1);
            int height = matrix.GetLength(0);

            // widthがheightと等しくなくなくなければ計算不可能。
            if (width != height)
            {
                throw new System.ArgumentException();
            }

            // メソッド内でパラメータの値を変更するので、変更前の値をクローンにコピーしておく。
            // パラメータ名は数学のアルゴリズム計算として一般的なものにしてある。
            var A = (double[,])matrix.Clone();
            // B starts as the identity and receives exactly the same row operations as A, so when
            // A has become the identity, B holds the inverse.
            var B = new double[width, height];

            // Bを単位行列とする。
            for (int rowCount = 0; rowCount < width; rowCount++)
            {
                for (int colCount = 0; colCount < height; colCount++)
                {
                    B[rowCount, colCount] = (colCount == rowCount) ? 1 : 0;
                }
            }

            // 対角成分が1になるように行列Aを変形していく。演算の最終結果として、A=Eとなることが望ましい。
            for (int i = 0; i < width; i++)
            {
                // Example: {{2, 0}, {0, 4}} has row 0 divided by 2 and row 1 divided by 4, and the
                // method returns {{0.5, 0}, {0, 0.25}}. A 0 x 0 matrix skips every loop and
                // returns an empty array.
                double diagonal = A[i, i];
                if (diagonal == 0)
                {
                    // 逆行列の計算に用いるガウスジョルダンでは、逆行列の存在が前提であるため、特異行列は考えない。
                    // よって不正な引数として例外を発生させる。
                    throw new System.DivideByZeroException();
                }

                for (int j = 0; j < height; j++)
                {
                    A[i, j] = A[i, j] / diagonal;
                    B[i, j] = B[i, j] / diagonal;
                }

                // 対角行列の値i以外の対角行列の項を掃き出し法で0にする。
                for (int k = 0; k < width; k++)
                {
                    if (i != k)
                    {
                        // この計算ではまず、rowCount2列にでてくる数を特定の係数にして、単に足していくことで掃き出しを行っている。
                        // （単に係数をかけて差し引く、ではない。）
                        double value = A[k, i];
                        // value is captured before the loop because A[k, i] itself is overwritten
                        // when j reaches i.
                        for (int j = 0; j < height; j++)
                        {
                            A[k, j] = A[k, j] - A[i, j] * value;
                            B[k, j] = B[k, j] - B[i, j] * value;
                        }
                    }
                }
            }

            return B;
        }
    }
}
