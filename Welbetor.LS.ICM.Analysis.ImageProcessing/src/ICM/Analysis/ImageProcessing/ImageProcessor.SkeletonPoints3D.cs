/*
 * Finds characteristic voxels of a 3D binary skeleton stored as a stack of 8-bit slices. For each
 * foreground voxel it gathers 27 flags: nine from each of the previous, current and next slice.
 * From these it computes a connectivity number using the six face positions and the ring of
 * positions around the center, then writes 255 where a predicate accepts that number. The public
 * entry points pad the input with a one-voxel zero border and run the parallel scan in
 * ExtractPoints with a predicate (== 1, >= 3, < 3 or < 2), producing an unpadded result.
 * EndPoints3D, Junctions3D and Pruning3D run a skeletonization first, and the private int[27]
 * helpers decide whether a voxel may be deleted.
 */
using System;
using System.Linq;
using OpenCvSharp;
using System.Windows.Media.Media3D;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    /// <summary>
    /// 画像処理クラスです。
    /// </summary>
    public partial class ImageProcessor
    {
        #region 30.制限領域の２値画像を生成する
        /// <summary>
        /// Turns a padded float volume into an unpadded byte mask. Source slice cnt, row i, column
        /// j is written to destination slice cnt-1, row i-1, column j-1: a nonzero float becomes
        /// 255 and zero becomes 0. The outermost slices, rows and columns of the source are
        /// skipped, so the destination receives two fewer of each. For example, a 12-slice 102×82
        /// source fills 10 slices of 100×80.
        /// </summary>
        private unsafe void ConvertBinaryImageOfResult(IImageData src, IImageData dst)
        {
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            for (int cnt = 1; cnt < o_src.NumImages - 1; cnt++)
            {
                int w = o_src.OImage[cnt].Width;
                int h = o_src.OImage[cnt].Height;
                int imageWidthStep = o_src.OImage[cnt].WidthStep;
                byte* srcptr = o_src.OImage[cnt].ImageDataPtr;

                int dstWidth = o_dst.OImage[cnt - 1].Width;
                int dstHeight = o_dst.OImage[cnt - 1].Height;
                int dstWidthStep = o_dst.OImage[cnt - 1].WidthStep;
                byte* dstptr = o_dst.OImage[cnt - 1].ImageDataPtr;

                for (int i = 1; i < h - 1; i++)
                {
                    // The float pointer starts one element past the row start to skip the left
                    // border column. The destination row has no border, so it starts at column 0
                    // of row i-1.
                    float* srcrow = (float*)(srcptr + imageWidthStep * i + sizeof(float));
                    byte* dstrow = dstptr + dstWidthStep * (i - 1);
                    for (int j = 1; j < w - 1; j++)
                    {
                        *dstrow = (*srcrow != 0) ? (byte)255 : (byte)0;
                        ++srcrow;
                        ++dstrow;
                    }
                }
            }
        }

        //削除可能点か判定する
        private bool IsDeletable(int[] binaryNeighbor)
        {
            //つながり数Nは1であること
            if (CalculateNumberOfConnects(binaryNeighbor) != 1) return false;

            //つながり数N＝１の孤立点であるなら
            int M = binaryNeighbor[0] + binaryNeighbor[10] + binaryNeighbor[12] + binaryNeighbor[14] + binaryNeighbor[16] + binaryNeighbor[18];//注目点側のσV, 注目点裏側のσV
            // M counts the six positions that share a face with the center: n[0] and n[18] are the
            // centers of the first and last layers, and n[10], n[12], n[14] and n[16] are ring
            // positions 1, 3, 5 and 7 of the middle layer. Once the connectivity number is 1, up
            // to three set face positions are enough for deletion. M of 4, 5 and 6 go to further
            // tests, which assume 0/1 entries as produced by CreateBinaryNeighbor.
            if (M <= 3) return true;
            else if (M == 4)
            {
                //注目点周囲の26近傍の(εSx == 1)でないなら削除
                return CalculateSx(binaryNeighbor) != 1;
            }
            else if (M == 5)
            {
                // For M == 5, an Sx of exactly 1 keeps the voxel; any other Sx defers to
                // IsNonExistenceOfIsolatedPoint. With 0/1 entries the final else branch is reached
                // only for M == 6.
                if (CalculateSx(binaryNeighbor) == 1)
                {
                    //ステップ1:4近傍の(εSx == 1)のボクセルがないなら削除
                    return false;
                }
                //ステップ2:4近傍の（εSx == 2）のボクセルがあるなら、ステップ3へ
                return IsNonExistenceOfIsolatedPoint(binaryNeighbor);//ステップ3：孤立点がないなら削除
            }
            else
            {
                //連結射影グラフのときは削除可
                return IsConnectedProjectiveGraph(binaryNeighbor);
            }
        }

        //つながり数を計算する
        private unsafe int CalculateNumberOfConnects(int[] n)
        {
            // Computes a connectivity number N over the 27 entries. t points at the first layer
            // (n[0..8]), u at the middle layer (n[9..17]), and t + 18 at the last layer. In each
            // layer, entry 0 is the center and entries 1 to 8 are walked as a ring by the triplets
            // in pl.
            int N = 0;
            // s selects an outer layer by its offset 0 or 18 from t, and sl lists the odd ring
            // positions. pl holds four triplets (1,2,3), (3,4,5), (5,6,7), (7,8,1): each is an odd
            // position, the following even one and the next odd one, wrapping back to 1.
            int[] s = { 0, 18 };
            int[] sl = { 1, 3, 5, 7 };
            int[] pl = { 1, 2, 3, 3, 4, 5, 5, 6, 7, 7, 8, 1 };
            fixed (int* t = &n[0], u = &n[9], _s = &s[0], _sl = &sl[0], _pl = &pl[0])
            {
                // First term: each outer layer whose center is set adds 1 minus the number of odd
                // ring positions set in both that layer and the middle layer. Example: with only
                // n[0] set, the first layer adds 1 - 0 = 1 and the last layer adds 0.
                for (int cnt = 0; cnt < s.Length; cnt++)
                {
                    var _t = t + _s[cnt];
                    var add = 0;
                    for (int i = 0; i < sl.Length; i++)
                    {
                        add += _t[_sl[i]] * u[_sl[i]];
                    }
                    N += _t[0] * (1 - add);
                }

                // Second term: for triplet (a, b, c), if b or c is unset in the middle layer, the
                // contribution is u[a]. If both are set, it is u[a] times add, where add is the
                // number of outer layers that have their center and all of a, b and c set.
                for (int cnt = 0; cnt < sl.Length; cnt++)
                {
                    var _pln = _pl + 3 * cnt;
                    var add = 0;
                    for (int i = 0; i < s.Length; i++)
                    {
                        var _t = t + _s[i];
                        add += _t[0] * _t[_pln[0]] * _t[_pln[1]] * _t[_pln[2]];
                    }
                    N += u[_pln[0]] * (1 - u[_pln[1]] * u[_pln[2]] * (1 - add));
                }
            }
            // Example: with only n[10] set (middle position 1), the first term is 0. Triplet
            // (1,2,3) gives u[1] = 1 because u[2] is 0, and triplet (7,8,1) gives u[7] = 0, so N =
            // 1. With only n[0] and n[18] set, each outer layer adds 1, so N = 2.
            return N;
        }

        //4連結成分のつながり数を調べる
        private unsafe int CalculateSx(int[] n)
        {
            int[] s = { 0, 18 };
            int[] sl = { 1, 3, 5, 7 };
            int[] paletteList = { 1, 2, 3, 3, 4, 5, 5, 6, 7, 7, 8, 1 };

            // Sx counts pattern matches over four triplets (a, b, c) and both outer layers. A
            // match needs a, b and c all set in the middle layer, and the outer layer's center, a
            // and c set with b unset. Each term is then 0 or 1, so with 0/1 inputs Sx lies between
            // 0 and 8.
            int Sx = 0;
            fixed (int* t = &n[0], u = &n[9], _s = &s[0], pl = &paletteList[0])
            {
                int cnt, cntn;
                int* _slcn, _pl;
                for (cnt = 0, _pl = pl; cnt < sl.Length; cnt++, _pl += 3)
                {
                    for (cntn = 0, _slcn = _s; cntn < s.Length; cntn++, _slcn++)
                    {
                        // (t + *_slcn) is the current outer layer and t[*_slcn] is its center; the
                        // u[...] factors are the middle-layer entries.
                        Sx += (1 - (t + *_slcn)[_pl[1]]) * (t + *_slcn)[*_pl] * (t + *_slcn)[_pl[2]] * t[*_slcn] * u[*_pl] * u[_pl[1]] * u[_pl[2]];
                    }
                }
            }
            return Sx;
        }

        /// <summary>
        /// Fills the 27 entries from three float planes at the same nine offsets taken from
        /// constParam.neighbor9. Entries 0..8 come from imgPtrB, 9..17 from imgPtrC and 18..26 from
        /// imgPtrT. A value above zero becomes 1; zero or a negative value becomes 0. This layout,
        /// with the middle layer from imgPtrC, is the one IsDeletable and the connectivity
        /// functions index.
        /// </summary>
        private unsafe void CreateBinaryNeighbor(BorderParam borderParam, int[] binaryNeighbor, ref ConstParamInSequentialSkeleton constParam)
        {
            fixed (int* _bn = &binaryNeighbor[0], ptrBN = &constParam.neighbor9[0])
            {
                int* bnc = _bn;
                int* bnp = bnc + 9;
                int* bnn = bnp + 9;
                int* _ptrBN = ptrBN;
                for (int i = 0; i < 9; i++)
                {
                    *bnc = ((*(float*)(borderParam.imgPtrB + *_ptrBN)) > 0) ? 1 : 0;
                    *bnp = ((*(float*)(borderParam.imgPtrC + *_ptrBN)) > 0) ? 1 : 0;
                    *bnn = ((*(float*)(borderParam.imgPtrT + *_ptrBN)) > 0) ? 1 : 0;
                    // All four pointers advance together, so entry k of every layer uses the k-th
                    // offset.
                    bnc++; bnp++; bnn++; _ptrBN++;
                }
            }
        }
        /// <summary>
        /// Follows the same decision tree as the overload without constParam, but computes
        /// connectivity and Sx through constParam's index tables. The M sum still uses the fixed
        /// positions 0, 10, 12, 14, 16 and 18.
        /// </summary>
        private bool IsDeletable(int[] binaryNeighbor, ref ConstParamInSequentialSkeleton constParam)
        {
            //つながり数Nは1であること
            if (CalculateNumberOfConnects(binaryNeighbor, ref constParam) != 1) return false;

            //つながり数N＝１の孤立点であるなら
            int M = binaryNeighbor[0] + binaryNeighbor[10] +
                binaryNeighbor[12] + binaryNeighbor[14] + binaryNeighbor[16] + binaryNeighbor[18];//注目点側のσV, 注目点裏側のσV
            if (M <= 3) return true;
            else if (M == 4)
            {
                //注目点周囲の26近傍の(εSx == 1)でないなら削除
                return CalculateSx(binaryNeighbor, ref constParam) != 1;
            }
            else if (M == 5)
            {
                if (CalculateSx(binaryNeighbor, ref constParam) == 1)
                {
                    //ステップ1:4近傍の(εSx == 1)のボクセルがないなら削除
                    return false;
                }
                //ステップ2:4近傍の（εSx == 2）のボクセルがあるなら、ステップ3へ
                return IsNonExistenceOfIsolatedPoint(binaryNeighbor);//ステップ3：孤立点がないなら削除
            }
            else
            {
                //連結射影グラフのときは削除可
                return IsConnectedProjectiveGraph(binaryNeighbor);
            }
        }
        /// <summary>
        /// Computes the same two-term connectivity number as the array-literal overload, with w as
        /// the last layer. S is read as four side positions and SL as four triplets, so S needs at
        /// least 4 entries and SL at least 12.
        /// </summary>
        private unsafe int CalculateNumberOfConnects(int[] n, ref ConstParamInSequentialSkeleton constParam)
        {
            int N = 0;
            fixed (int* t = &n[0], u = &n[9], w = &n[18], _s = &constParam.S[0], _sl = &constParam.SL[0])
            {
                int i;
                int CN0 = 0, CN18 = 0;
                int* _sli;
                for (i = 0, _sli = _s; i < 4; i++, _sli++)
                {
                    CN0 += t[*_sli] * u[*_sli];
                    CN18 += w[*_sli] * u[*_sli];
                }
                // CN0 and CN18 count the side positions each outer layer shares with the middle
                // layer; each set outer center contributes 1 minus its count.
                N += t[0] * (1 - CN0) + w[0] * (1 - CN18);

                int* _pli;
                for (i = 0, _pli = _sl; i < 4; i++, _pli += 3)
                {
                    CN0 = t[0] * t[*_pli] * t[_pli[1]] * t[_pli[2]];
                    CN18 = w[0] * w[*_pli] * w[_pli[1]] * w[_pli[2]];
                    // CN0 and CN18 are each 0 or 1 here, so (1 - CN0 - CN18) plays the role of (1
                    // - add) in the other overload.
                    N += u[*_pli] * (1 - u[_pli[1]] * u[_pli[2]] * (1 - CN0 - CN18));
                }
            }
            return N;
        }
        #endregion


        /// <summary>
        /// 3次元画像の骨格構造の端点を抽出する。
        /// </summary>
        /// <param name="src">入力画像(BorderConstant.Zero)</param>
        /// <returns>端点の情報を持つ画像</returns>
        public IImageData OneConnectivityPoint3D(IImageData src)
        {
            // The result has the same width, height and slice count as src; the padded working
            // copy is handled inside the overload.
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                OneConnectivityPoint3D(src, dst);
            }
            catch (AbortedException e)
            {
                // dst is freed before an AbortedException propagates, so the caller does not
                // receive a half-written image in that case.
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }
        /// <summary>
        /// 3次元画像の骨格構造の端点を抽出する。
        /// </summary>
        /// <param name="src">入力画像</param>
        /// <param name="dst">出力画像 (入力に端点を書き込む場合は２値化等を行った入力と別のものにしなくてはなりません。)</param>
        public void OneConnectivityPoint3D(IImageData src, IImageData dst)
        {
            // Both images must be 8-bit; any nonzero source byte is treated as foreground later,
            // because the tests use > 0.
            if (src == null || src.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "src");
            if (dst == null || dst.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "dst");

            //入力画像の周囲に境界を付加した画像
            IImageData binSrc = CreateIImageData(ImageType.U8, src.Width + 2, src.Height + 2, src.NumImages + 2);
            try
            {
                // Copies src into the interior of binSrc, which is two voxels larger in each
                // dimension, so src voxel (x, y, z) sits at (x+1, y+1, z+1) and the border is 0.
                // Neighbor gathering in ExtractPoints can then read one voxel past every edge of
                // the original volume.
                ConvertBinaryImageWithBoundaryZero(src, binSrc);

                var iplimage = (binSrc as OcvImageData).OImage.First();
                // The padded row stride, not the pixel width, is passed on. ExtractPoints uses the
                // neighbor9 entries as byte offsets from the current voxel within one slice.
                int width = iplimage.WidthStep;

                ConstParamInSequentialSkeleton constParam = new ConstParamInSequentialSkeleton(width, 1);

                // A foreground voxel is marked only when its connectivity number is exactly 1.
                Func<int, bool> judge = (x) => x == 1;

                ExtractPoints(binSrc, dst, ref constParam, judge);
            }
            catch (AbortedException ex)
            {
                // On any exit path the finally block frees the padded copy; dst stays owned by the
                // caller.
                throw ex;
            }
            finally
            {
                ReleaseIImageData(binSrc);
            }
        }

        /// <summary>
        /// Scans every interior slice of the padded src. For each, the interior rows are split into
        /// numThread contiguous bands processed through ParallelFor. Each foreground voxel gets a
        /// 27-entry neighborhood from slices cnt-1, cnt and cnt+1 and the connectivity number from
        /// CalculateNumberOfConnects(n, ref constParam), computed inline. judge decides between 255
        /// and 0, and background voxels get 0. Output goes to dst slice cnt-1, row i-1, column j-1,
        /// so dst must be the unpadded size.
        /// </summary>
        private unsafe void ExtractPoints(IImageData src, IImageData dst, ref ConstParamInSequentialSkeleton constParam, Func<int, bool> judge)
        {
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            int srcWidth = o_src.OImage.First().Width;
            int srcHeight = o_src.OImage.First().Height;
            int srcWidthStep = o_src.OImage.First().WidthStep;
            int dstWidthStep = o_dst.OImage.First().WidthStep;

            // Each thread gets its own 27-int scratch array, so concurrent bands never write the
            // same buffer.
            int[][] binNeighborList = new int[numThread][];
            for (int i = 0; i < numThread; ++i)
            {
                binNeighborList[i] = new int[27];
            }

            int fromInclusive = 1;
            // numJob is the number of interior rows, the padded height minus the two border rows.
            int numJob = srcHeight - 1 - fromInclusive;

            {
                // The tables are copied into locals because a lambda cannot capture a ref
                // parameter such as constParam. The arrays are only read, so all threads can share
                // them.
                int[] neighbor9 = constParam.neighbor9;
                int[] S = constParam.S;
                int[] SL = constParam.SL;

                for (int cnt = 1; cnt < o_src.NumImages - 1; cnt++)
                {
                    // The stop condition is passed as a delegate, so isStoping is read whenever
                    // ParallelFor calls it rather than once here.
                    ParallelFor(0, numThread, numThread, () => this.isStoping, threadID =>
                    {
                        // Integer division makes the bands contiguous and disjoint across threadID
                        // 0 to numThread-1. Example: padded height 12 gives numJob 10, and with 4
                        // threads the bands are rows 1–2, 3–5, 6–7 and 8–10.
                        int fromInclusiveInThread = fromInclusive + (numJob * threadID) / numThread;
                        int toExclusiveInThread = fromInclusive + (numJob * (threadID + 1)) / numThread;

                        int[] __binNeighborList = binNeighborList[threadID];

                        // srcPlane のポインタ
                        int planeOffsetInSrcImageData = srcWidthStep * fromInclusiveInThread;
                        // srcc, srcCur and srcn point at the band's first row in the previous,
                        // current and next slice, matching the first, middle and last nine entries
                        // of the scratch array.
                        byte* srcc = o_src.OImage[cnt - 1].ImageDataPtr + planeOffsetInSrcImageData;
                        byte* srcCur = o_src.OImage[cnt].ImageDataPtr + planeOffsetInSrcImageData;
                        byte* srcn = o_src.OImage[cnt + 1].ImageDataPtr + planeOffsetInSrcImageData;

                        // dstPlane のポインタ
                        int planeOffsetInDstImageData = dstWidthStep * (fromInclusiveInThread - 1);
                        // The destination has no border, so padded row r is written to dst row r-1
                        // in slice cnt-1.
                        byte* dstrow = o_dst.OImage[cnt - 1].ImageDataPtr + planeOffsetInDstImageData;
                        for (int i = fromInclusiveInThread; i < toExclusiveInThread; i++)
                        {
                            byte* _srcc = srcc;
                            byte* _src = srcCur;
                            byte* _srcn = srcn;

                            byte* _dstrow = dstrow;

                            // Skips the left border column, so the three source pointers sit on
                            // column 1 while _dstrow sits on column 0.
                            _srcc++;
                            _src++;
                            _srcn++;

                            for (int j = 1; j < srcWidth - 1; j++)
                            {
                                // Background voxels are written as 0 without computing a
                                // neighborhood, so every dst voxel in the scanned region is
                                // overwritten.
                                if ((*_src) > 0)
                                {
                                    //新しい画素を作成し、8近傍画素情報をコピーする
                                    fixed (int* binNeighborPtr = &__binNeighborList[0])
                                    fixed (int* neighbor9Ptr = &neighbor9[0])
                                    {
                                        int* bnc = binNeighborPtr;
                                        int* bnp = bnc + 9;//レイヤーごとに9ずつオフセット
                                        int* bnn = bnp + 9;//前レイヤー、次レイヤーの順
                                        int* _neighbor9 = neighbor9Ptr;
                                        // Reads the same nine offsets in each slice. The zero
                                        // border keeps these reads inside the buffer for columns 1
                                        // to srcWidth-2 and rows 1 to srcHeight-2.
                                        for (int l = 0; l < 9; l++)
                                        {
                                            *bnc = ((_srcc[*_neighbor9]) > 0) ? 1 : 0;
                                            *bnp = ((_src[*_neighbor9]) > 0) ? 1 : 0;
                                            *bnn = ((_srcn[*_neighbor9]) > 0) ? 1 : 0;
                                            bnc++; bnp++; bnn++; _neighbor9++;
                                        }
                                    }

                                    // Same arithmetic as CalculateNumberOfConnects(n, ref
                                    // constParam): binNeighborPtr is the previous slice,
                                    // pBinNeighborPtr the current one, and bnPtr the next one.
                                    int bn = 0;
                                    fixed (int* binNeighborPtr = &__binNeighborList[0], pBinNeighborPtr = &__binNeighborList[9], bnPtr = &__binNeighborList[18])
                                    fixed (int* sPtr = &S[0])
                                    fixed (int* slPtr = &SL[0])
                                    {
                                        int k;
                                        int CN0 = 0, CN18 = 0;
                                        int* _sPtr;
                                        for (k = 0, _sPtr = sPtr; k < 4; k++, _sPtr++)
                                        {
                                            CN0 += binNeighborPtr[*_sPtr] * pBinNeighborPtr[*_sPtr];
                                            CN18 += bnPtr[*_sPtr] * pBinNeighborPtr[*_sPtr];
                                        }
                                        // Each set outer center adds 1 minus the number of S
                                        // positions it shares with the current slice.
                                        bn += (*binNeighborPtr) * (1 - CN0) + (*bnPtr) * (1 - CN18);

                                        int* _slPtr;
                                        for (k = 0, _slPtr = slPtr; k < 4; k++, _slPtr += 3)
                                        {
                                            CN0 = (*binNeighborPtr) * binNeighborPtr[*_slPtr] * binNeighborPtr[_slPtr[1]] * binNeighborPtr[_slPtr[2]];
                                            CN18 = (*bnPtr) * bnPtr[*_slPtr] * bnPtr[_slPtr[1]] * bnPtr[_slPtr[2]];
                                            // A set position a contributes 1 unless b and c are
                                            // also set in the current slice. In that case it
                                            // contributes CN0 + CN18, the number of outer slices
                                            // whose center and a, b and c are all set.
                                            bn += pBinNeighborPtr[*_slPtr] * (1 - pBinNeighborPtr[_slPtr[1]] * pBinNeighborPtr[_slPtr[2]] * (1 - CN0 - CN18));
                                        }
                                    }
                                    *_dstrow = judge(bn) ? (byte)255 : (byte)0;
                                }
                                else
                                {
                                    *_dstrow = 0;
                                }
                                _srcc++;
                                _src++;
                                _srcn++;
                                _dstrow++;
                            }
                            // Rows advance by the stride, so the padding bytes at the end of each
                            // row are stepped over.
                            srcc += srcWidthStep;
                            srcCur += srcWidthStep;
                            srcn += srcWidthStep;
                            dstrow += dstWidthStep;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Copies src into the interior of a destination that is two voxels larger in each
        /// dimension and writes 0 on every border voxel. For example, a 100×80×10 source fills a
        /// 102×82×12 destination, with src slice z, row y, column x landing at slice z+1, row y+1,
        /// column x+1. Values are copied unchanged, not binarized.
        /// </summary>
        private unsafe void ConvertBinaryImageWithBoundaryZero(IImageData src, IImageData dst)
        {
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // The first and last slices are entirely border.
            o_dst.OImage.First().SetZero();
            o_dst.OImage.Last().SetZero();

            for (int cnt = 1; cnt < o_dst.NumImages - 1; cnt++)
            {
                int w = o_dst.OImage[cnt].Width;
                int h = o_dst.OImage[cnt].Height;
                // The first slice's strides are reused for every slice, which assumes all slices
                // of an image share one stride.
                int dstWidthStep = o_dst.OImage.First().WidthStep;
                int srcWidthStep = o_src.OImage.First().WidthStep;

                byte* dstrow0 = o_dst.OImage[cnt].ImageDataPtr;//row top
                byte* dstrow1 = o_dst.OImage[cnt].ImageDataPtr + dstWidthStep * (h - 1);//row bottom
                // Zeroes the top and bottom rows of the slice across its full pixel width.
                for (int i = 0; i < w; ++i)
                {
                    *(dstrow0) = *(dstrow1) = 0;
                    ++dstrow0;
                    ++dstrow1;
                }
                for (int i = 1; i < h - 1; i++)
                {
                    // The interior row i of destination slice cnt receives row i-1 of source slice
                    // cnt-1.
                    byte* srcrow = o_src.OImage[cnt - 1].ImageDataPtr + srcWidthStep * (i - 1);
                    dstrow1 = o_dst.OImage[cnt].ImageDataPtr + dstWidthStep * i;
                    *dstrow1 = 0;//row left
                    ++dstrow1;
                    // The left border byte is written before this loop and the right one after it;
                    // w-2 source bytes are copied in between.
                    for (int j = 1; j < w - 1; ++j)
                    {
                        *dstrow1 = (*srcrow);
                        ++srcrow;
                        ++dstrow1;
                    }
                    *dstrow1 = 0;//row right
                }
            }
        }

        /// <summary>
        /// A single-threaded scan doing the same per-voxel work as ExtractPoints with the test
        /// fixed at bn == 1. One scratch array is reused for every voxel. src must be padded and
        /// dst unpadded.
        /// </summary>
        private unsafe void ExtractEndPoints(IImageData src, IImageData dst, ref ConstParamInSequentialSkeleton constParam)
        {
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            int[] binNeighbor = new int[27];
            int srcWidth = o_src.OImage.First().Width;
            int srcHeight = o_src.OImage.First().Height;
            int srcWidthStep = o_src.OImage.First().WidthStep;
            int dstWidthStep = o_dst.OImage.First().WidthStep;

            for (int cnt = 1; cnt < o_src.NumImages - 1; cnt++)
            {
                byte* srcc = o_src.OImage[cnt - 1].ImageDataPtr;
                byte* srcCur = o_src.OImage[cnt].ImageDataPtr;
                byte* srcn = o_src.OImage[cnt + 1].ImageDataPtr;
                byte* dstrow = o_dst.OImage[cnt - 1].ImageDataPtr;

                for (int i = 1; i < srcHeight - 1; i++)
                {
                    // The extra byte skips the left border column; the destination row, without
                    // border, is row i-1 starting at column 0.
                    int offset = srcWidthStep * i + sizeof(byte);//1(Setting for Boundary)
                    byte* _srcc = srcc + offset;
                    byte* _src = srcCur + offset;
                    byte* _srcn = srcn + offset;
                    byte* _dstrow = dstrow + dstWidthStep * (i - 1);
                    for (int j = 1; j < srcWidth - 1; j++)
                    {
                        if ((*_src) > 0)
                        {
                            //新しい画素を作成し、8近傍画素情報をコピーする
                            fixed (int* binNeighborPtr = &binNeighbor[0], neighbor9Ptr = &constParam.neighbor9[0])
                            {
                                int* bnc = binNeighborPtr;
                                int* bnp = bnc + 9;//レイヤーごとに9ずつオフセット
                                int* bnn = bnp + 9;//前レイヤー、次レイヤーの順
                                int* _neighbor9 = neighbor9Ptr;
                                for (int cnt2 = 0; cnt2 < 9; ++cnt2)
                                {
                                    *bnc = ((_srcc[*_neighbor9]) > 0) ? 1 : 0;
                                    *bnp = ((_src[*_neighbor9]) > 0) ? 1 : 0;
                                    *bnn = ((_srcn[*_neighbor9]) > 0) ? 1 : 0;
                                    bnc++; bnp++; bnn++; _neighbor9++;
                                }
                            }
                            // Connectivity number computed the same way as in ExtractPoints; 255
                            // is written only when it equals 1.
                            int bn = 0;
                            fixed (int* binNeighborPtr = &binNeighbor[0], pBinNeighborPtr = &binNeighbor[9], bnPtr = &binNeighbor[18])
                            fixed (int* sPtr = &constParam.S[0])
                            fixed (int* slPtr = &constParam.SL[0])
                            {
                                int k;
                                int CN0 = 0, CN18 = 0;
                                int* _sPtr;
                                for (k = 0, _sPtr = sPtr; k < 4; k++, _sPtr++)
                                {
                                    CN0 += (*(binNeighborPtr + *_sPtr)) * (*(pBinNeighborPtr + *_sPtr));
                                    CN18 += (*(bnPtr + *_sPtr)) * (*(pBinNeighborPtr + *_sPtr));
                                }
                                bn += (*binNeighborPtr) * (1 - CN0) + (*bnPtr) * (1 - CN18);

                                int* _slPtr;
                                for (k = 0, _slPtr = slPtr; k < 4; k++, _slPtr += 3)
                                {
                                    CN0 = (*binNeighborPtr) * (*(binNeighborPtr + *_slPtr)) * (*(binNeighborPtr + *(_slPtr + 1))) * (*(binNeighborPtr + *(_slPtr + 2)));
                                    CN18 = (*bnPtr) * (*(bnPtr + *_slPtr)) * (*(bnPtr + *(_slPtr + 1))) * (*(bnPtr + *(_slPtr + 2)));
                                    bn += (*(pBinNeighborPtr + *_slPtr)) * (1 - (*(pBinNeighborPtr + *(_slPtr + 1))) * (*(pBinNeighborPtr + *(_slPtr + 2))) * (1 - CN0 - CN18));
                                }
                            }
                            *_dstrow = (bn == 1) ? (byte)255 : (byte)0;
                        }
                        else
                        {
                            *_dstrow = 0;
                        }
                        ++_srcc;
                        ++_src;
                        ++_srcn;
                        ++_dstrow;
                    }
                }
            }
        }

        /// <summary>
        /// 境界を除いた２値画像に変換する
        /// </summary>
        /// <param name="src"></param>
        /// <param name="dst"></param>
        private unsafe void ConvertBinaryImageWithoutBoundaryZero(IImageData src, IImageData dst)
        {
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // Strips the one-voxel border from a padded byte volume: source slice cnt, row i,
            // column j goes to destination slice cnt-1, row i-1, column j-1, and nonzero becomes
            // 255.
            for (int cnt = 1; cnt < o_src.NumImages - 1; cnt++)
            {
                byte* srcw;

                int w = o_src.OImage[cnt].Width;
                int h = o_src.OImage[cnt].Height;
                int srcWidthStep = o_src.OImage[cnt].WidthStep;
                byte* srcrow = o_src.OImage[cnt].ImageDataPtr;

                int dstWidthStep = o_dst.OImage[cnt - 1].WidthStep;
                byte* dstrow = o_dst.OImage[cnt - 1].ImageDataPtr;

                for (int i = 1; i < h - 1; i++)
                {
                    // Starting one byte into the row skips the left border column; the destination
                    // row index is recomputed from the slice base for each row.
                    srcw = srcrow + srcWidthStep * i + sizeof(byte);
                    dstrow = o_dst.OImage[cnt - 1].ImageDataPtr + dstWidthStep * (i - 1);

                    for (int j = 1; j < w - 1; j++)
                    {
                        *dstrow = (*srcw != 0) ? (byte)255 : (byte)0;
                        ++srcw;
                        ++dstrow;
                    }
                }
            }
        }

        /// <summary>
        /// 分岐点を抽出する v2
        /// </summary>
        /// <param name="src"></param>
        /// <param name="dst"></param>
        /// <param name="constParam"></param>
        private unsafe void ExtractJuncPoints(IImageData src, IImageData dst, ref ConstParamInSequentialSkeleton constParam)
        {
            // Same sequential scan as ExtractEndPoints, except that a foreground voxel is marked
            // when its connectivity number is 3 or more.
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            int[] binNeighbor = new int[27];
            int srcWidth = o_src.OImage.First().Width;
            int srcHeight = o_src.OImage.First().Height;
            int srcWidthStep = o_src.OImage.First().WidthStep;
            int dstWidthStep = o_dst.OImage.First().WidthStep;

            for (int cnt = 1; cnt < o_src.NumImages - 1; cnt++)
            {
                byte* srcc = o_src.OImage[cnt - 1].ImageDataPtr;
                byte* srcCur = o_src.OImage[cnt].ImageDataPtr;
                byte* srcn = o_src.OImage[cnt + 1].ImageDataPtr;
                byte* dstrow = o_dst.OImage[cnt - 1].ImageDataPtr;

                for (int i = 1; i < srcHeight - 1; i++)
                {
                    int offset = srcWidthStep * i + sizeof(byte);//1(Setting for Boundary)
                    byte* _srcc = srcc + offset;
                    byte* _src = srcCur + offset;
                    byte* _srcn = srcn + offset;
                    byte* _dstrow = dstrow + dstWidthStep * (i - 1);

                    for (int j = 1; j < srcWidth - 1; j++)
                    {
                        if ((*_src) > 0)
                        {
                            //新しい画素を作成し、8近傍画素情報をコピーする
                            fixed (int* binNeighborPtr = &binNeighbor[0], neighbor9Ptr = &constParam.neighbor9[0])
                            {
                                int* bnc = binNeighborPtr;
                                int* bnp = bnc + 9;//レイヤーごとに9ずつオフセット
                                int* bnn = bnp + 9;//前レイヤー、次レイヤーの順
                                int* _neighbor9 = neighbor9Ptr;
                                for (int cnt2 = 0; cnt2 < 9; ++cnt2)
                                {
                                    *bnc = ((_srcc[*_neighbor9]) > 0) ? 1 : 0;
                                    *bnp = ((_src[*_neighbor9]) > 0) ? 1 : 0;
                                    *bnn = ((_srcn[*_neighbor9]) > 0) ? 1 : 0;
                                    bnc++; bnp++; bnn++; _neighbor9++;
                                }
                            }
                            // Same connectivity arithmetic as ExtractPoints; the result is
                            // compared with bn >= 3.
                            int bn = 0;
                            fixed (int* binNeighborPtr = &binNeighbor[0], pBinNeighborPtr = &binNeighbor[9], bnPtr = &binNeighbor[18])
                            fixed (int* sPtr = &constParam.S[0])
                            fixed (int* slPtr = &constParam.SL[0])
                            {
                                int k;
                                int CN0 = 0, CN18 = 0;
                                int* _sPtr;
                                for (k = 0, _sPtr = sPtr; k < 4; k++, _sPtr++)
                                {
                                    CN0 += (*(binNeighborPtr + *_sPtr)) * (*(pBinNeighborPtr + *_sPtr));
                                    CN18 += (*(bnPtr + *_sPtr)) * (*(pBinNeighborPtr + *_sPtr));
                                }
                                bn += (*binNeighborPtr) * (1 - CN0) + (*bnPtr) * (1 - CN18);

                                int* _slPtr;
                                for (k = 0, _slPtr = slPtr; k < 4; k++, _slPtr += 3)
                                {
                                    CN0 = (*binNeighborPtr) * (*(binNeighborPtr + *_slPtr)) * (*(binNeighborPtr + *(_slPtr + 1))) * (*(binNeighborPtr + *(_slPtr + 2)));
                                    CN18 = (*bnPtr) * (*(bnPtr + *_slPtr)) * (*(bnPtr + *(_slPtr + 1))) * (*(bnPtr + *(_slPtr + 2)));
                                    bn += (*(pBinNeighborPtr + *_slPtr)) * (1 - (*(pBinNeighborPtr + *(_slPtr + 1))) * (*(pBinNeighborPtr + *(_slPtr + 2))) * (1 - CN0 - CN18));
                                }
                            }
                            *_dstrow = (bn >= 3) ? (byte)255 : (byte)0;
                        }
                        else
                        {
                            *_dstrow = 0;
                        }
                        ++_srcc;
                        ++_src;
                        ++_srcn;
                        ++_dstrow;
                    }
                }
            }
        }

        /// <summary>
        /// 3次元画像の骨格構造の分岐点を抽出する。
        /// </summary>
        /// <param name="src">入力画像(BorderConstant.Zero)</param>
        /// <returns>分岐点の情報を持つ画像</returns>
        public IImageData ThreeOrMoreConnectivityPoint3D(IImageData src)
        {
            // dst is allocated with src's size and freed if an AbortedException escapes the
            // overload.
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                ThreeOrMoreConnectivityPoint3D(src, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }
        /// <summary>
        /// 3次元画像の骨格構造の分岐点を抽出する。
        /// </summary>
        /// <param name="src">入力画像(BorderConstant.Zero)</param>
        /// <param name="dst">出力画像 (入力に分岐点を書き込む場合は２値化等を行った入力と別のものにしなくてはなりません。)</param>
        public void ThreeOrMoreConnectivityPoint3D(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "src");
            if (dst == null || dst.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "dst");

            //入力画像の周囲に境界を付加した画像
            IImageData binSrc = CreateIImageData(ImageType.U8, src.Width + 2, src.Height + 2, src.NumImages + 2);
            try
            {
                ConvertBinaryImageWithBoundaryZero(src, binSrc);

                var iplimage = (binSrc as OcvImageData).OImage.First();
                int width = iplimage.WidthStep;

                ConstParamInSequentialSkeleton constParam = new ConstParamInSequentialSkeleton(width, 1);

                // Marks foreground voxels whose connectivity number is 3 or more; background stays
                // 0.
                Func<int, bool> judge = (x) => x >= 3;

                ExtractPoints(binSrc, dst, ref constParam, judge);
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
            finally
            {
                ReleaseIImageData(binSrc);
            }
        }

        /// <summary>
        /// 3次元画像の骨格構造の行き止まりの点と分岐点を抽出する。
        /// </summary>
        /// <param name="src">入力画像(BorderConstant.Zero)</param>
        /// <returns>つながり数が2以下の点の情報を持つ画像</returns>
        public IImageData TwoOrLessConnectivityPoint3D(IImageData src)
        {
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                TwoOrLessConnectivityPoint3D(src, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }

        /// <summary>
        /// 3次元画像の骨格構造の行き止まりの点と分岐点を抽出する。
        /// </summary>
        /// <param name="src">入力画像(BorderConstant.Zero)</param>
        /// <param name="dst">出力画像 (入力に行き止まりの点と分岐点を書き込む場合は２値化等を行った入力と別のものにしなくてはなりません。)</param>
        public void TwoOrLessConnectivityPoint3D(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "src");
            if (dst == null || dst.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "dst");

            //入力画像の周囲に境界を付加した画像
            IImageData binSrc = CreateIImageData(ImageType.U8, src.Width + 2, src.Height + 2, src.NumImages + 2);
            try
            {
                ConvertBinaryImageWithBoundaryZero(src, binSrc);

                var iplimage = (binSrc as OcvImageData).OImage.First();
                int width = iplimage.WidthStep;

                ConstParamInSequentialSkeleton constParam = new ConstParamInSequentialSkeleton(width, 1);

                // Marks foreground voxels whose connectivity number is below 3, so values 0, 1 and
                // 2 are all accepted; background stays 0.
                Func<int, bool> judge = (x) => x < 3;

                ExtractPoints(binSrc, dst, ref constParam, judge);
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
            finally
            {
                ReleaseIImageData(binSrc);
            }
        }

        /// <summary>
        /// 3次元画像の骨格構造の行き止まりの点を抽出する。
        /// </summary>
        /// <param name="src">入力画像(BorderConstant.Zero)</param>
        /// <returns>行き止まりの点の情報を持つ画像</returns>
        public IImageData OneOrLessConnectivityPoint3D(IImageData src)
        {
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                OneOrLessConnectivityPoint3D(src, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }
        /// <summary>
        /// 3次元画像の骨格構造の行き止まりの点を抽出する。
        /// </summary>
        /// <param name="src">入力画像(BorderConstant.Zero)</param>
        /// <param name="dst">出力画像 (入力に行き止まりの点を書き込む場合は２値化等を行った入力と別のものにしなくてはなりません。)</param>
        public void OneOrLessConnectivityPoint3D(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "src");
            if (dst == null || dst.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "dst");

            //入力画像の周囲に境界を付加した画像
            IImageData binSrc = CreateIImageData(ImageType.U8, src.Width + 2, src.Height + 2, src.NumImages + 2);
            try
            {
                ConvertBinaryImageWithBoundaryZero(src, binSrc);

                var iplimage = (binSrc as OcvImageData).OImage.First();
                int width = iplimage.WidthStep;

                ConstParamInSequentialSkeleton constParam = new ConstParamInSequentialSkeleton(width, 1);

                // Marks foreground voxels whose connectivity number is below 2.
                Func<int, bool> judge = (x) => x < 2;

                ExtractPoints(binSrc, dst, ref constParam, judge);
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
            finally
            {
                ReleaseIImageData(binSrc);
            }
        }

        /// <summary>
        /// 端点の抽出
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public IImageData EndPoints3D(IImageData src)
        {
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try { EndPoints3D(src, dst); }
            catch (AbortedException e) { ReleaseIImageData(dst); throw e; }
            return dst;
        }
        /// <summary>
        /// 端点の抽出
        /// </summary>
        /// <param name="src"></param>
        public void EndPoints3D(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "src");
            if (dst == null || dst.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "dst");

            // The skeleton is a temporary image owned here and freed in the finally block; only
            // dst reaches the caller.
            IImageData skeleton = Skeleton3D(src);

            try
            {
                // End points here are skeleton voxels with connectivity number exactly 1.
                OneConnectivityPoint3D(skeleton, dst);
            }
            catch (AbortedException e)
            {
                throw e;
            }
            finally
            {
                ReleaseIImageData(skeleton);
            }
        }

        /// <summary>
        /// 交点の抽出
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public IImageData Junctions3D(IImageData src)
        {
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try { Junctions3D(src, dst); }
            catch (AbortedException e) { ReleaseIImageData(dst); throw e; }
            return dst;
        }
        /// <summary>
        /// 交点の抽出
        /// </summary>
        /// <param name="src"></param>
        public void Junctions3D(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "src");
            if (dst == null || dst.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "dst");

            // Skeletonizes first, so connectivity numbers are taken on the skeleton rather than on
            // the raw input.
            IImageData skeleton = Skeleton3D(src);

            try
            {
                // Junctions here are skeleton voxels with connectivity number 3 or more.
                ThreeOrMoreConnectivityPoint3D(skeleton, dst);
            }
            catch (AbortedException e)
            {
                throw e;
            }
            finally
            {
                ReleaseIImageData(skeleton);
            }
        }

        /// <summary>
        /// 3次元画像の骨格構造のプルーニングをする。
        /// </summary>
        /// <param name="src">入力画像</param>
        /// <param name="length">プルーニング長さ(〜511)</param>
        /// <returns>プルーニング処理した骨格画像</returns>
        public IImageData Pruning3D(IImageData src, int length)
        {
            // The int overload below enforces the 1 to 511 range before any work.
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                Pruning3D(src, length, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }
        /// <summary>
        /// 3次元画像の骨格構造のプルーニングをする。
        /// </summary>
        /// <param name="src">入力画像</param>
        /// <param name="length">プルーニング長さ(〜511)</param>
        /// <param name="dst">出力画像 (入力にプルーニング処理した骨格画像を書き込む場合は２値化等を行った入力と別のものにしなくてはなりません。)</param>
        public void Pruning3D(IImageData src, int length, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "src");
            // This range check applies only to the int overload; the double overloads pass length
            // through without checking it.
            if (length < 1 || length > 511) throw new ArgumentException("Invalid Parameter", "length");
            if (dst == null || dst.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "dst");

            //外部から渡される画素間情報取得用関数
            Func<IImageData, double[]> getSkeLength = new ImageProcessor(numThread).GetSkeletonLength;
            //プルーニング
            Pruning3D(src, length, dst, getSkeLength);
        }
        /// <summary>
        /// 3次元画像の骨格構造のプルーニングをする。
        /// </summary>
        /// <param name="src">入力画像</param>
        /// <param name="length">プルーニング長さ(〜511)</param>
        /// <returns>プルーニング処理した骨格画像</returns>
        public IImageData Pruning3D(IImageData src, double length)
        {
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                // A null length function makes the four-argument overload fall back to this
                // instance's GetSkeletonLength.
                Pruning3D(src, length, dst, null);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }
        ///<summary>
        /// 3次元画像の骨格構造のプルーニングをする。
        /// </summary>
        /// <param name="src">入力画像</param>
        /// <param name="length">プルーニング長さ(〜511)</param>
        /// <param name="dst">出力画像 (入力にプルーニング処理した骨格画像を書き込む場合は２値化等を行った入力と別のものにしなくてはなりません。)</param>
        /// <param name="getSkeLength">画素間距離を取得するための関数</param>
        public void Pruning3D(IImageData src, double length, IImageData dst, Func<IImageData, double[]> getSkeLength = null)
        {
            if (src == null || src.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "src");
            if (dst == null || dst.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "dst");      

            // Writes the skeleton of src into dst, which then serves both as the input to the
            // connectivity scan and as the image Pruning3DBase updates by ref.
            Skeleton3Dv2(src, dst);

            // Keeps skeleton voxels with connectivity number below 3, so voxels at 3 or more are
            // dropped before labeling.
            IImageData skeleton = TwoOrLessConnectivityPoint3D(dst);
            IImageData labeled = LabelingSixConnected(skeleton);
            // Only the labeled image is needed afterwards; it is freed in the finally block.
            ReleaseIImageData(skeleton);

            try
            {
                if(getSkeLength == null)
                    getSkeLength = GetSkeletonLength;

                // Pruning3DBase receives dst by ref together with the labels, the length and the
                // function that returns per-image lengths.
                Pruning3DBase(ref dst, labeled, length, getSkeLength);
            }
            catch (AbortedException e)
            {
                throw e;
            }
            finally
            {
                ReleaseIImageData(labeled);
            }
        }
    }
}
