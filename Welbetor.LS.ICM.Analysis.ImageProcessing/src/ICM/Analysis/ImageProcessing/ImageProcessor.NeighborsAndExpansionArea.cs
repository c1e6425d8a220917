/*
 * Supports 3D region growing over a z-stack of 32-bit label planes. Border-type images give each
 * pixel a code for where it sits on the stack's boundary, and per-code tables turn that code into
 * the (plane delta, byte offset) steps to its in-bounds six-connected neighbours.
 * CreateFirstExpansionCandidate or its Z variant paints each large-label object into the
 * destination with its 1-based index and collects seed pixels keyed by (plane, byte offset).
 * ExpandIplImageWithIndex takes those seeds and grows them, ring by ring, into pixels that hold
 * uint.MaxValue. SetExpansionArea separately gives each expansion-area object one label (a large
 * label's index, 0, a new number or uint.MaxValue) and paints it, and FilterLabels reduces a label
 * stack to a 0/255 byte mask. The parallel loops and the growth loop watch isStoping and end with
 * AbortedException, releasing any image they created.
 */
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using OpenCvSharp;
using OpenCvSharp.Blob;
using OpenCvSharp.Extensions;
using System.Collections.Generic;
using System;
using Welbetor.LS.ICM.Models.ModelData;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    /// <summary>
    /// 画像処理ライブラリの処理を提供するクラスです。
    /// </summary>
    public partial class ImageProcessor
    {
        /// <summary>
        /// 指定した境界セルの内容をもとに、全６近傍のインデックスを算出します
        /// </summary>
        /// <param name="poly">境界セルの境界タイプ</param>
        /// <returns>境界セルの全６近傍                                                                                                                                                                                            のインデックス</returns>
        private Dictionary<int, int[]> GetSixNeighborList(Polytope poly)
        {
            // Keys are border-type codes as written by the SetBorderTypeOf methods. Values list
            // the direction ids of CreateSixNeighborOffset that stay inside the image from that
            // position: 0 is the previous plane, 1 the row above, 2 the pixel to the left, 3 the
            // pixel to the right, 4 the row below and 5 the next plane.
            Dictionary<int, int[]> sixNeighborList;

            if (poly == Polytope.Vertex)
            {
                // A single-pixel image has no neighbours, so its only code, 0, maps to an empty
                // array.
                sixNeighborList = new Dictionary<int, int[]>(1) { { 0, new int[] { } } };
            }
            else if (poly == Polytope.EdgeX)
            {
                // Along a line of pixels, code 1 is the first end (only direction 3 is open), 0 is
                // the inside (both directions) and 2 is the last end (only direction 2).
                sixNeighborList = new Dictionary<int, int[]>(3);
                sixNeighborList.Add(1, new int[] { 3 });
                sixNeighborList.Add(0, new int[] { 2, 3 });
                sixNeighborList.Add(2, new int[] { 2 });
            }
            else if (poly == Polytope.EdgeY)
            {
                // Same 1/0/2 scheme along the column: code 1 can only step to the next row (4),
                // and code 2 only to the previous row (1).
                sixNeighborList = new Dictionary<int, int[]>(3);
                sixNeighborList.Add(1, new int[] { 4 });
                sixNeighborList.Add(0, new int[] { 1, 4 });
                sixNeighborList.Add(2, new int[] { 1 });
            }
            else if (poly == Polytope.EdgeZ)
            {
                // Same 1/0/2 scheme across planes: code 1 can only step forward (5), and code 2
                // only back (0).
                sixNeighborList = new Dictionary<int, int[]>(3);
                sixNeighborList.Add(1, new int[] { 5 });
                sixNeighborList.Add(0, new int[] { 0, 5 });
                sixNeighborList.Add(2, new int[] { 0 });
            }
            else if (poly == Polytope.FaceXY)
            {
                // Codes follow the layout SetBorderTypeOfFaceXY writes: 4 3 5 on the top row, 1 0
                // 2 on middle rows and 7 6 8 on the bottom row. Each code drops the directions
                // that would leave the plane. For example, the top-left corner 4 keeps only right
                // (3) and down (4), while the interior code 0 keeps all four in-plane directions.
                sixNeighborList = new Dictionary<int, int[]>(9);
                sixNeighborList.Add(4, new int[] { 3, 4 });
                sixNeighborList.Add(3, new int[] { 2, 3, 4 });
                sixNeighborList.Add(5, new int[] { 2, 4 });
                sixNeighborList.Add(1, new int[] { 1, 3, 4 });
                sixNeighborList.Add(0, new int[] { 1, 2, 3, 4 });
                sixNeighborList.Add(2, new int[] { 1, 2, 4 });
                sixNeighborList.Add(7, new int[] { 1, 3 });
                sixNeighborList.Add(6, new int[] { 1, 2, 3 });
                sixNeighborList.Add(8, new int[] { 1, 2 });
            }
            else if (poly == Polytope.FaceXZ)
            {
                // Same nine-code layout, but the grid's rows run along z: direction 0 takes the
                // place of 1 and direction 5 the place of 4. So code 4 keeps 3 and 5, and code 8
                // keeps 0 and 2.
                sixNeighborList = new Dictionary<int, int[]>(9);
                sixNeighborList.Add(4, new int[] { 3, 5 });
                sixNeighborList.Add(3, new int[] { 2, 3, 5 });
                sixNeighborList.Add(5, new int[] { 2, 5 });
                sixNeighborList.Add(1, new int[] { 0, 3, 5 });
                sixNeighborList.Add(0, new int[] { 0, 2, 3, 5 });
                sixNeighborList.Add(2, new int[] { 0, 2, 5 });
                sixNeighborList.Add(7, new int[] { 0, 3 });
                sixNeighborList.Add(6, new int[] { 0, 2, 3 });
                sixNeighborList.Add(8, new int[] { 0, 2 });
            }
            else if (poly == Polytope.FaceYZ)
            {
                // Here the grid's columns run along y and its rows along z. Directions 1 and 4
                // stand in for left and right, and 0 and 5 for up and down; code 4 keeps 4 and 5.
                sixNeighborList = new Dictionary<int, int[]>(9);
                sixNeighborList.Add(4, new int[] { 4, 5 });
                sixNeighborList.Add(3, new int[] { 1, 4, 5 });
                sixNeighborList.Add(5, new int[] { 1, 5 });
                sixNeighborList.Add(1, new int[] { 0, 4, 5 });
                sixNeighborList.Add(0, new int[] { 0, 1, 4, 5 });
                sixNeighborList.Add(2, new int[] { 0, 1, 5 });
                sixNeighborList.Add(7, new int[] { 0, 4 });
                sixNeighborList.Add(6, new int[] { 0, 1, 4 });
                sixNeighborList.Add(8, new int[] { 0, 1 });
            }
            else if (poly == Polytope.Cell)
            {
                // Codes match SetBorderTypeOfCell: 9–17 on the first plane (no direction 0, as no
                // plane precedes it), 0–8 on middle planes (both 0 and 5) and 18–26 on the last
                // plane (no direction 5). Within a plane the nine codes repeat the FaceXY pattern
                // shifted by 9 or 18. For example, 13, the first plane's top-left corner, keeps
                // only 3, 4 and 5.
                sixNeighborList = new Dictionary<int, int[]>(27);
                sixNeighborList.Add(13, new int[] { 3, 4, 5 });
                sixNeighborList.Add(12, new int[] { 2, 3, 4, 5 });
                sixNeighborList.Add(14, new int[] { 2, 4, 5 });
                sixNeighborList.Add(10, new int[] { 1, 3, 4, 5 });
                sixNeighborList.Add(9, new int[] { 1, 2, 3, 4, 5 });
                sixNeighborList.Add(11, new int[] { 1, 2, 4, 5 });
                sixNeighborList.Add(16, new int[] { 1, 3, 5 });
                sixNeighborList.Add(15, new int[] { 1, 2, 3, 5 });
                sixNeighborList.Add(17, new int[] { 1, 2, 5 });
                sixNeighborList.Add(4, new int[] { 0, 3, 4, 5 });
                sixNeighborList.Add(3, new int[] { 0, 2, 3, 4, 5 });
                sixNeighborList.Add(5, new int[] { 0, 2, 4, 5 });
                sixNeighborList.Add(1, new int[] { 0, 1, 3, 4, 5 });
                sixNeighborList.Add(0, new int[] { 0, 1, 2, 3, 4, 5 });
                sixNeighborList.Add(2, new int[] { 0, 1, 2, 4, 5 });
                sixNeighborList.Add(7, new int[] { 0, 1, 3, 5 });
                sixNeighborList.Add(6, new int[] { 0, 1, 2, 3, 5 });
                sixNeighborList.Add(8, new int[] { 0, 1, 2, 5 });
                sixNeighborList.Add(22, new int[] { 0, 3, 4 });
                sixNeighborList.Add(21, new int[] { 0, 2, 3, 4 });
                sixNeighborList.Add(23, new int[] { 0, 2, 4 });
                sixNeighborList.Add(19, new int[] { 0, 1, 3, 4 });
                sixNeighborList.Add(18, new int[] { 0, 1, 2, 3, 4 });
                sixNeighborList.Add(20, new int[] { 0, 1, 2, 4 });
                sixNeighborList.Add(25, new int[] { 0, 1, 3 });
                sixNeighborList.Add(24, new int[] { 0, 1, 2, 3 });
                sixNeighborList.Add(26, new int[] { 0, 1, 2 });
            }
            else
            {
                // Any Polytope value not handled above is rejected rather than given an empty
                // table.
                throw new ArgumentException("Invalid Parameter", "poly");
            }

            return sixNeighborList;
        }

        /// <summary>
        /// 近傍座標のインデックスと画像のインデックスの相対位置をあらかじめ計算してディクショナリに入れておく
        /// </summary>
        /// <param name="widthStep"></param>
        /// <returns></returns>
        private Dictionary<int, Tuple<int, int>> CreateSixNeighborOffset(int widthStep)
        {
            // Each entry is (plane delta, byte offset within the plane). Pixels are 4-byte ints,
            // so a horizontal step is ±4 bytes and a vertical step is ±widthStep; with widthStep
            // 400, direction 4 from offset 1208 lands on 1608 in the same plane. Plane steps keep
            // the byte offset, so the stride must be the same on every plane.
            Dictionary<int, Tuple<int, int>> result = new Dictionary<int, Tuple<int, int>>(6)
                { {0, new Tuple<int, int>(-1, 0) },
                  {1, new Tuple<int, int>(0,-widthStep) },
                  {2, new Tuple<int, int>(0,-4) },
                  {3, new Tuple<int, int>(0,4) },
                  {4, new Tuple<int, int>(0,widthStep) },
                  {5, new Tuple<int, int>(1, 0) }
                };

            return result;

        }

        /// <summary>
        /// 境界タイプごとの近傍ピクセルのオフセットを生成する
        /// </summary>
        /// <param name="widthStep"></param>
        /// <param name="sixNeighborList"></param>
        private Dictionary<int, Tuple<int, int>[]> CreateOffsetCashe(int widthStep, Dictionary<int, int[]> sixNeighborList)
        {
            // あらかじめ近傍方向による画素値のオフセットをディクショナリしておいて必要な近傍のオフセットだけを
            // 近傍リストに抽出する。これを境界タイプごとに事前に生成しておく。
            Dictionary<int, Tuple<int, int>> sixNeighborOffset = CreateSixNeighborOffset(widthStep);
            // Maps each border code straight to its offset tuples, so the growth loop can index
            // this table with the code it reads from the border-type image, with no second lookup
            // through direction ids. Only codes present in sixNeighborList become keys.
            Dictionary<int, Tuple<int, int>[]> result = new Dictionary<int, Tuple<int, int>[]>();
            foreach (KeyValuePair<int, int[]> item in sixNeighborList)
            {
                int length = item.Value.Length;
                Tuple<int, int>[] tmp = new Tuple<int, int>[length];
                for (int i = 0; i < length; ++i)
                {
                    // A direction id outside 0–5 would throw KeyNotFoundException here; the tables
                    // in GetSixNeighborList use only 0–5.
                    tmp[i] = sixNeighborOffset[item.Value[i]];
                }
                result.Add(item.Key, tmp);
            }

            return result;
        }
        /// <summary>
        /// 境界点セルの境界タイプを算出します。
        /// </summary>
        /// <param name="img">画像（TYPE_MIX）</param>
        /// <returns>境界タイプ（TYPE_INT）</returns>
        unsafe private OcvImageData SetBorderTypeOfVertex(OcvImageData img)
        {
            // The destination copies the source's type, size and plane count. Only its first
            // 4-byte pixel is set, giving the one-pixel image code 0, whose offset list is empty.
            OcvImageData dst = (OcvImageData)CreateIImageData(img.Type, img.Width, img.Height, img.NumImages);

            // index = 0 (-1→0, 0) :  0th-Neighbor;
            *((int*)dst.OImage[0].ImageDataPtr) = 0;

            return dst;
        }


        /// <summary>
        /// 与えられた画像のX軸Y軸平面上の境界タイプを算出します
        /// </summary>
        /// <param name="img">画像（TYPE_MIX）</param>
        /// <returns>境界タイプ（TYPE_STANDARD）</returns>
        unsafe private OcvImageData SetBorderTypeOfFaceXY(OcvImageData img)
        {
            // Only plane 0 is filled. Corner codes go in the first and last column of the first
            // and last row, edge codes between them, and 0 fills the interior.
            OcvImageData dst = (OcvImageData)CreateIImageData(img.Type, img.Width, img.Height, img.NumImages);

            // fill the image with border id

            int width_1 = img.Width - 1;
            int height_1 = img.Height - 1;
            // The stride is read from img while the writes go to dst, which was created with img's
            // type, size and plane count.
            int widthStep = img.OImage[0].WidthStep;
            byte* imageDataPtr = dst.OImage[0].ImageDataPtr;

            // 最初の行
            int index1 = 0;
            // index1 tracks the byte offset where the current row starts, and index2 the current
            // pixel; each pixel is a 4-byte int, hence the +4 steps.
            int index2 = index1;

            *((int*)(imageDataPtr + index2)) = 4;

            // Columns 1 to width-2 of the top row get code 3; the corner code 5 then goes into
            // column width-1.
            for (int xIndex = 1; xIndex < width_1; xIndex++)
            {
                index2 = index2 + 4;
                *((int*)(imageDataPtr + index2)) = 3;
            }

            index2 = index2 + 4;
            *((int*)(imageDataPtr + index2)) = 5;


            // 中間
            for (int yIndex = 1; yIndex < height_1; yIndex++)
            {
                // Each middle row starts one stride after the previous row start, so padding bytes
                // at the end of a row are never written.
                index1 = index1 + widthStep;
                index2 = index1;
                *((int*)(imageDataPtr + index2)) = 1;

                for (int xIndex = 1; xIndex < width_1; xIndex++)
                {
                    index2 = index2 + 4;
                    *((int*)(imageDataPtr + index2)) = 0;
                }

                index2 = index2 + 4;
                *((int*)(imageDataPtr + index2)) = 2;
            }

            // 最後の行
            index1 = index1 + widthStep;
            // index1 has moved one stride past the last middle row onto the bottom row; with
            // height 5 this is row 4, after middle rows 1–3.
            index2 = index1;
            *((int*)(imageDataPtr + index2)) = 7;

            for (int xIndex = 1; xIndex < width_1; xIndex++)
            {
                index2 = index2 + 4;
                *((int*)(imageDataPtr + index2)) = 6;
            }

            index2 = index2 + 4;
            *((int*)(imageDataPtr + index2)) = 8;

            return dst;
        }

        /// <summary>
        /// 与えられた画像のX軸Y軸Z軸方向の境界セルの境界タイプを算出します
        /// </summary>
        /// <param name="img">画像（TYPE_MIX）</param>
        /// <returns>境界タイプ（TYPE_STANDARD）</returns>
        unsafe private OcvImageData SetBorderTypeOfCell(OcvImageData img)
        {
            // Every plane gets a nine-code grid: the first plane uses 9–17, planes between use 0–8
            // and the last plane uses 18–26. A code therefore also tells whether a previous or
            // next plane exists.
            OcvImageData borderTypeLib = (OcvImageData)CreateIImageData(img.Type, img.Width, img.Height, img.NumImages);

            int width_1 = img.Width - 1;
            int height_1 = img.Height - 1;
            // depth_1 is the index of the last plane. Plane 0 is written before the parallel pass
            // and plane depth_1 after it, each with its own code range.
            int depth_1 = img.NumImages - 1;

            // 最初の画像平面
            byte* dst = borderTypeLib.OImage[0].ImageDataPtr;
            int widthStep = img.OImage[0].WidthStep;

            int index1 = 0;
            int index2 = index1;
            *((int*)(dst + index2)) = 13;

            for (int xIndex = 1; xIndex < width_1; xIndex++)
            {
                index2 = index2 + 4;
                *((int*)(dst + index2)) = 12;
            }
            index2 = index2 + 4;
            *((int*)(dst + index2)) = 14;

            for (int yIndex = 1; yIndex < height_1; yIndex++)
            {
                index1 = index1 + widthStep;
                index2 = index1;
                *((int*)(dst + index2)) = 10;

                for (int xIndex = 1; xIndex < width_1; xIndex++)
                {
                    index2 = index2 + 4;
                    *((int*)(dst + index2)) = 9;
                }
                index2 = index2 + 4;
                *((int*)(dst + index2)) = 11;
            }

            index1 = index1 + widthStep;
            index2 = index1;
            *((int*)(dst + index2)) = 16;

            for (int xIndex = 1; xIndex < width_1; xIndex++)
            {
                index2 = index2 + 4;
                *((int*)(dst + index2)) = 15;
            }
            index2 = index2 + 4;
            *((int*)(dst + index2)) = 17;

            // 中間の画像平面
            try
            {
                // Each worker writes only its own plane z, through locals of its own, so planes
                // can be filled concurrently. The () => isStoping callback is handed to
                // ParallelFor, and cancellation reaches this method as the AbortedException caught
                // below.
                ParallelFor(1, depth_1, numThread, () => isStoping, (z) =>
                {
                    byte* dst2 = borderTypeLib.OImage[z].ImageDataPtr;
                    // The stride is read per plane, so each plane's own row layout is followed.
                    int widthstep2 = img.OImage[z].WidthStep;

                    int idx1 = 0;
                    int idx2 = idx1;
                    *((int*)(dst2 + idx2)) = 4;

                    for (int xIndex = 1; xIndex < width_1; xIndex++)
                    {
                        idx2 = idx2 + 4;
                        *((int*)(dst2 + idx2)) = 3;
                    }

                    idx2 = idx2 + 4;
                    *((int*)(dst2 + idx2)) = 5;

                    for (int yIndex = 1; yIndex < height_1; yIndex++)
                    {
                        idx1 = idx1 + widthstep2;
                        idx2 = idx1;
                        *((int*)(dst2 + idx2)) = 1;

                        for (int xIndex = 1; xIndex < width_1; xIndex++)
                        {
                            idx2 = idx2 + 4;
                            *((int*)(dst2 + idx2)) = 0;
                        }

                        idx2 = idx2 + 4;
                        *((int*)(dst2 + idx2)) = 2;
                    }

                    idx1 = idx1 + widthstep2;
                    idx2 = idx1;
                    *((int*)(dst2 + idx2)) = 7;

                    for (int xIndex = 1; xIndex < width_1; xIndex++)
                    {
                        idx2 = idx2 + 4;
                        *((int*)(dst2 + idx2)) = 6;
                    }

                    idx2 = idx2 + 4;
                    *((int*)(dst2 + idx2)) = 8;
                });
            }
            catch (AbortedException e)
            {
                // The partly filled border-type image never reaches the caller, so it is passed to
                // ReleaseIImageData before the exception propagates.
                ReleaseIImageData(borderTypeLib);
                throw e;
            }



            //最後の画像平面
            dst = borderTypeLib.OImage[depth_1].ImageDataPtr;
            // The last-plane pass reuses dst and widthStep from the first-plane pass, now pointed
            // at plane depth_1.
            widthStep = img.OImage[depth_1].WidthStep;

            index1 = 0;
            index2 = index1;
            *((int*)(dst + index2)) = 22;

            for (int xIndex = 1; xIndex < width_1; xIndex++)
            {
                index2 = index2 + 4;
                *((int*)(dst + index2)) = 21;
            }

            index2 = index2 + 4;
            *((int*)(dst + index2)) = 23;

            for (int yIndex = 1; yIndex < height_1; yIndex++)
            {
                index1 = index1 + widthStep;
                index2 = index1;
                *((int*)(dst + index2)) = 19;

                for (int xIndex = 1; xIndex < width_1; xIndex++)
                {
                    index2 = index2 + 4;
                    *((int*)(dst + index2)) = 18;
                }

                index2 = index2 + 4;
                *((int*)(dst + index2)) = 20;
            }

            index1 = index1 + widthStep;
            index2 = index1;
            *((int*)(dst + index2)) = 25;

            for (int xIndex = 1; xIndex < width_1; xIndex++)
            {
                index2 = index2 + 4;
                *((int*)(dst + index2)) = 24;
            }

            index2 = index2 + 4;
            *((int*)(dst + index2)) = 26;

            return borderTypeLib;
        }

        /// <summary>
        /// 指定されたPolytope型の境界タイプを計算する処理を委譲するデリゲートメソッドを取得します
        /// </summary>
        /// <param name="poly">境界タイプの境界要素型</param>
        /// <returns>境界要素型に応じた境界タイプを計算する処理を委譲するデリゲートメソッド</returns>
        private Func<OcvImageData, OcvImageData> GetSetBorderTypeDelegate(Polytope poly)
        {
            // Only Vertex, FaceXY and Cell have border-type writers. The edge types and the XZ/YZ
            // faces have neighbour tables in GetSixNeighborList but throw NotSupportedException
            // here.
            Func<OcvImageData, OcvImageData> result;

            if (poly == Polytope.Vertex)
            {
                result = SetBorderTypeOfVertex;
            }
            else if (poly == Polytope.EdgeX)
            {
                throw new NotSupportedException();
            }
            else if (poly == Polytope.EdgeY)
            {
                throw new NotSupportedException();
            }
            else if (poly == Polytope.EdgeZ)
            {
                throw new NotSupportedException();
            }
            else if (poly == Polytope.FaceXY)
            {
                result = SetBorderTypeOfFaceXY;
            }
            else if (poly == Polytope.FaceXZ)
            {
                throw new NotSupportedException();
            }
            else if (poly == Polytope.FaceYZ)
            {
                throw new NotSupportedException();
            }
            else if (poly == Polytope.Cell)
            {
                result = SetBorderTypeOfCell;
            }
            else
            {
                throw new ArgumentException("Invalid Parameter", "poly");
            }

            return result;
        }

        /// <summary>
        /// 一枚以上の奥行き情報を含んだ立体画像のLabeling結果を背景(0)前景(255)のU8画像に落とし込みます
        /// </summary>
        /// <param name="src">立体画像のLabeling結果</param>
        /// <returns>背景(0)前景(255)の画像</returns>
        unsafe private IImageData FilterLabels(IImageData src)
        {
            // The mask is one byte per pixel while source labels are 4 bytes, so the two images
            // use separate strides and separate per-pixel steps (4 and 1).
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            int imageWidth = o_src.Width;
            int imageHeight = o_src.Height;
            int numImages = o_src.NumImages;

            try
            {
                // Planes are independent, so each z is converted by its own worker.
                ParallelFor(0, numImages, numThread, () => isStoping, (z) =>
                {
                    byte* srcPtr = o_src.OImage[z].ImageDataPtr;
                    byte* dstPtr = o_dst.OImage[z].ImageDataPtr;
                    int srcWidthStep = o_src.OImage[z].WidthStep;
                    int dstWidthStep = o_dst.OImage[z].WidthStep;

                    int srcIdx = 0;
                    int dstIdx = 0;

                    for (int y = 0; y < imageHeight; ++y)
                    {
                        int sIdx = srcIdx;
                        int dIdx = dstIdx;
                        for (int x = 0; x < imageWidth; ++x)
                        {
                            uint value = *((uint*)(srcPtr + sIdx));
                            // Both 0 and uint.MaxValue count as background. uint.MaxValue is the
                            // value the growth loop still fills into, so pixels left holding it
                            // are also 0 in the mask.
                            if (value == 0 || value == uint.MaxValue)
                            {
                                dstPtr[dIdx] = 0;
                            }
                            else
                            {
                                dstPtr[dIdx] = 255;
                            }

                            sIdx = sIdx + 4;
                            dIdx = dIdx + 1;
                        }

                        srcIdx = srcIdx + srcWidthStep;
                        dstIdx = dstIdx + dstWidthStep;
                    }
                });
            }
            catch (AbortedException e)
            {
                // dst never reaches the caller on cancellation, so it is passed to
                // ReleaseIImageData before rethrowing.
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }

        /// <summary>
        /// 拡張エリアにラベルを設定する
        /// </summary>
        /// <param name="src">原画像</param>
        /// <param name="expandArea">拡張エリア</param>
        /// <param name="dst">結果画像</param>
        /// <param name="maxLabelIndex">小ラベルの始点</param>
        /// <param name="type">演算方法</param>
        private void SetExpansionArea(OcvImageData src, OcvImageData expandArea, ref OcvImageData dst, ref int maxLabelIndex, OperationTypeOfExpandRegion3D type)
        {
            // The table has one entry per expansion object, in ZstackLink order, and
            // LabelExpansionArea reads it with the same object index. All labels are decided
            // first; painting happens in a second pass.
            uint[] lookupTable = new uint[expandArea.ZstackLink.Count];
            for (int idx = 0; idx < expandArea.ZstackLink.Count; idx++)
            {
                // maxLabelIndex is passed by ref, so with the Or type each object touching no
                // large label takes the next number in object order. Starting from 5, two such
                // objects get 6 and 7.
                lookupTable[idx] = GetLabelIndexFromEachExpansionArea(src, expandArea, idx, ref maxLabelIndex, type);
            }
            LabelExpansionArea(expandArea, ref dst, lookupTable);
        }


        /// <summary>
        /// 拡張エリアから小ラベルを作成
        /// </summary>
        /// <param name="src"></param>
        /// <param name="expandArea"></param>
        /// <param name="objID"></param>
        /// <param name="maxLabelIndex"></param>
        /// <param name="type"></param>
        unsafe private uint GetLabelIndexFromEachExpansionArea(OcvImageData src, OcvImageData expandArea, int objID, ref int maxLabelIndex, OperationTypeOfExpandRegion3D type)
        {

            // Z == -1 means no large label has been met yet; the first representative label found
            // replaces it.
            LabelInfo repLabelRefer = new LabelInfo(-1, 0);
            // Walks every 2D blob that makes up this 3D expansion object; each blob lies on one
            // plane z and has its own bounding box.
            for (int idx = 0; idx < expandArea.ZstackLink.Values[objID].Count; idx++)
            {
                LabelInfo label = expandArea.ZstackLink.Values[objID][idx];
                int z = label.Z;
                uint label2d = label.Label2D;

                byte* expandPtr = expandArea.OImage[z].ImageDataPtr;
                int expandWidthStep = expandArea.OImage[z].WidthStep;

                // Bounding boxes include both ends, matching the <= loops below. Only the box is
                // scanned, so the cost follows the blob's size rather than the plane's.
                int minX = (int)(expandArea.Feature2D.BlobsMinX[label]);
                int maxX = (int)(expandArea.Feature2D.BlobsMaxX[label]);
                int minY = (int)(expandArea.Feature2D.BlobsMinY[label]);
                int maxY = (int)(expandArea.Feature2D.BlobsMaxY[label]);

                byte* srcPtr = src.OImage[z].ImageDataPtr;
                int srcWidthStep = src.OImage[z].WidthStep;

                // Byte offset of (minX, minY): row stride times y plus 4 bytes per x, computed
                // separately for each image because their strides are read separately.
                int expandIdx = expandWidthStep * minY + 4 * minX;
                int srcIdx = srcWidthStep * minY + 4 * minX;

                for (int y = minY; y <= maxY; ++y)
                {
                    int eIdx = expandIdx;
                    int sIdx = srcIdx;

                    for (int x = minX; x <= maxX; ++x)
                    {
                        uint expandValue = *((uint*)(expandPtr + eIdx));
                        uint srcValue = *((uint*)(srcPtr + sIdx));

                        // Other blobs inside the box carry different 2D labels, so only this
                        // blob's pixels are tested against src.
                        if (expandValue == label2d)
                        {
                            // Pixels where src holds 0 or uint.MaxValue belong to no large label
                            // and do not take part in the decision.
                            if (srcValue != 0 && srcValue != uint.MaxValue)
                            {
                                // 閾値二値化以外の拡張エリアの場合はrepLabelから、最初に見つかった正式なラベルの物を
                                // 正式なラベルを持たない拡張エリアの場合は空ラベルを返す。
                                LabelInfo repLabel = src.RepLabel[new LabelInfo(z, srcValue)];
                                // Several 2D labels can share one representative. Comparing
                                // representatives, not raw pixel values, tells whether the object
                                // overlaps one large label or more than one.
                                if (!repLabelRefer.Equals(repLabel))
                                {
                                    // On a second, different representative the scan stops at once
                                    // and returns uint.MaxValue. LabelExpansionArea paints that
                                    // value because it is non-zero, and it is the marker
                                    // ExpandIplImageWithIndex grows into.
                                    if (repLabelRefer.Z == -1)
                                    {
                                        repLabelRefer = repLabel;
                                    }
                                    else
                                    {
                                        // 拡張3次元エリアは異なる大ラベルを含んではならない
                                        return uint.MaxValue;
                                    }
                                }
                            }
                        }

                        eIdx = eIdx + 4;
                        sIdx = sIdx + 4;
                    }

                    expandIdx = expandIdx + expandWidthStep;
                    srcIdx = srcIdx + srcWidthStep;
                }
            }

            uint labelIndex;
            if (repLabelRefer.Z == -1)
            {
                // With Original, an object touching no large label gets 0 and is left
                // unpainted. With Or, it becomes a new label. The pre-increment leaves
                // maxLabelIndex equal to the last label handed out: starting from 5, the object
                // gets 6 and maxLabelIndex becomes 6.
                if (type == OperationTypeOfExpandRegion3D.Original)
                {
                    labelIndex = 0;
                }
                else if (type == OperationTypeOfExpandRegion3D.Or)
                {
                    labelIndex = (uint)(++maxLabelIndex);
                }
                else
                {
                    throw new ArgumentException("Invalid Parameter", "type");
                }
            }
            else
            {
                // Large labels are numbered by their position in src.ZstackLink plus one, the same
                // 1-based scheme CreateFirstExpansionCandidate paints; a representative at index 2
                // yields label 3.
                labelIndex = (uint)(src.ZstackLink.IndexOfKey(repLabelRefer) + 1);
            }

            return labelIndex;
        }

        /// <summary>
        /// 拡張エリアをラベリング
        /// </summary>
        /// <param name="expandArea"></param>
        /// <param name="dst"></param>
        /// <param name="labelIndexList"></param>
        unsafe private void LabelExpansionArea(OcvImageData expandArea, ref OcvImageData dst, uint[] labelIndexList)
        {
            // Objects whose table entry is 0 are skipped, so their pixels in dst keep whatever
            // they held. Any other entry, including uint.MaxValue, is written.
            for (int idx = 0; idx < expandArea.ZstackLink.Count; idx++)
            {
                uint lut = labelIndexList[idx];
                if (lut != 0)
                {
                    for (int idx2d = 0; idx2d < expandArea.ZstackLink.Values[idx].Count; idx2d++)
                    {
                        LabelInfo label = expandArea.ZstackLink.Values[idx][idx2d];
                        int z = label.Z;
                        uint val = label.Label2D;

                        byte* expandPtr = expandArea.OImage[z].ImageDataPtr;
                        byte* dstPtr = dst.OImage[z].ImageDataPtr;
                        int expandWidthStep = expandArea.OImage[z].WidthStep;
                        int dstWidthStep = dst.OImage[z].WidthStep;

                        // The same inclusive bounding box as in GetLabelIndexFromEachExpansionArea
                        // limits the scan to this blob.
                        int minX = (int)(expandArea.Feature2D.BlobsMinX[label]);
                        int maxX = (int)(expandArea.Feature2D.BlobsMaxX[label]);
                        int minY = (int)(expandArea.Feature2D.BlobsMinY[label]);
                        int maxY = (int)(expandArea.Feature2D.BlobsMaxY[label]);

                        int eIdx = expandWidthStep * minY + 4 * minX;
                        int dIdx = dstWidthStep * minY + 4 * minX;
                        for (int y = minY; y <= maxY; ++y)
                        {
                            int idx1 = eIdx;
                            int idx2 = dIdx;
                            for (int x = minX; x <= maxX; ++x)
                            {
                                // Only pixels carrying this blob's 2D label are painted. The store
                                // goes through an int pointer, so uint.MaxValue is written as -1,
                                // the same bit pattern the uint reads elsewhere compare against.
                                if (*((uint*)(expandPtr + idx1)) == val)
                                {
                                    *((int*)(dstPtr + idx2)) = (int)lut;
                                }

                                idx1 = idx1 + 4;
                                idx2 = idx2 + 4;
                            }

                            eIdx = eIdx + expandWidthStep;
                            dIdx = dIdx + dstWidthStep;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 各閾値処理大ラベル画像のラベルを元に1回目の展開シードを生成します
        /// </summary>
        /// <param name="src">二値化を行う閾値設定情報</param>
        /// <param name="dst">各閾値処理大ラベル画像の探索済み展開シード情報</param>
        /// <param name="candidate">欠陥部検索に使用するインデックスのIEnumerable型</param>
        unsafe private void CreateFirstExpansionCandidate(OcvImageData src, ref OcvImageData dst,
                                                          ref Dictionary<Tuple<int, int>, uint> candidate)
        {

            // Object index objIdx becomes label objIdx + 1, leaving 0 for background;
            // GetLabelIndexFromEachExpansionArea uses the same numbering.
            for (int objIdx = 0; objIdx < src.ZstackLink.Count; objIdx++)
            {
                uint srcLabel = (uint)(objIdx + 1);

                for (int labelIdx = 0; labelIdx < src.ZstackLink.Values[objIdx].Count; labelIdx++)
                {
                    LabelInfo label = src.ZstackLink.Values[objIdx][labelIdx];
                    int z = label.Z;
                    uint val = label.Label2D;

                    int minX = (int)src.Feature2D.BlobsMinX[label];
                    int maxX = (int)src.Feature2D.BlobsMaxX[label];
                    int minY = (int)src.Feature2D.BlobsMinY[label];
                    int maxY = (int)src.Feature2D.BlobsMaxY[label];

                    byte* srcPtr = src.OImage[z].ImageDataPtr;
                    byte* dstPtr = dst.OImage[z].ImageDataPtr;
                    int srcWidthStep = src.OImage[z].WidthStep;
                    int dstWidthStep = dst.OImage[z].WidthStep;

                    int srcIdx = srcWidthStep * minY + 4 * minX;
                    int dstIdx = dstWidthStep * minY + 4 * minX;

                    for (int y = minY; y <= maxY; ++y)
                    {
                        int idx1 = srcIdx;
                        int idx2 = dstIdx;

                        for (int x = minX; x <= maxX; ++x)
                        {
                            // Unlike the Z variant, pixels of the blob are written whatever dst
                            // already holds there.
                            if (*((uint*)(srcPtr + idx1)) == val)
                            {
                                *((int*)(dstPtr + idx2)) = (int)srcLabel;
                            }

                            idx1 = idx1 + 4;
                            idx2 = idx2 + 4;
                        }

                        srcIdx = srcIdx + srcWidthStep;
                        dstIdx = dstIdx + dstWidthStep;
                    }

                    // Seeds come from the outer contour and from every internal contour (holes),
                    // so growth can start from each boundary of the blob, not only its outside.
                    List<Point3D> contour = src.Feature2D.BlobsContourPolygon[label];
                    // The seed offsets are built with src's stride, while the growth loop applies
                    // them to dst and to the border-type image, so all three need the same row
                    // layout.
                    CreateCandidateFromContour(contour, z, srcWidthStep, srcLabel, ref candidate);

                    foreach (List<Point3D> internalContour in src.Feature2D.BlobsInternalContourPolygon[label])
                    {
                        CreateCandidateFromContour(internalContour, z, srcWidthStep, srcLabel, ref candidate);
                    }
                }
            }
        }


        /// <summary>
        /// 各閾値処理大ラベル画像のラベルを元に，輪郭情報から展開シードを作成します．
        /// </summary>
        /// <param name="contour">輪郭情報</param>
        /// <param name="z">z</param>
        /// <param name="widthStep">画像の横幅 * 画素数</param>
        /// <param name="labelIndex">大ラベルインデックス値</param>
        /// <param name="candidate">欠陥部検索に使用するインデックスのIEnumerable型</param>
        private void CreateCandidateFromContour(List<Point3D> contour, int z, int widthStep, uint labelIndex,
                                                ref Dictionary<Tuple<int, int>, uint> candidate)
        {
            // Seeds are set through the indexer, so a (plane, offset) key that is already present
            // keeps only the label written last.
            if (contour.Count > 0)
            {
                // First vertex: with widthStep 400 and vertex (2, 3), the offset is 400*3 + 4*2 =
                // 1208.
                int idx = widthStep * ((int)contour[0].Y) + 4 * (int)(contour[0].X);
                candidate[new Tuple<int, int>(z, idx)] = labelIndex;

                if (contour.Count > 1)
                {
                    List<Point3D> closedCcontour;
                    // Two points form a single segment, so the polygon is not closed; closing it
                    // would walk the same pixels back again.
                    if (contour.Count == 2)
                    {
                        closedCcontour = contour;
                    }
                    else
                    {
                        closedCcontour = new List<Point3D>(contour);
                        // Appending the first vertex makes the last segment return to the start,
                        // so the edge from the final vertex back to vertex 0 is walked too.
                        closedCcontour.Add(contour[0]);
                    }

                    // idx carries over between segments: after each walk it equals the current
                    // vertex, where the next segment begins.
                    for (int i = 1; i < closedCcontour.Count; ++i)
                    {
                        int idx2 = widthStep * ((int)closedCcontour[i].Y) + 4 * (int)(closedCcontour[i].X);

                        // tmp holds only the sign of the step along each axis, so every move goes
                        // to one of the 8 surrounding pixels.
                        Point3D tmp = new Point3D();
                        if (closedCcontour[i - 1].X == closedCcontour[i].X)
                        {
                            tmp.X = 0;
                        }
                        else if (closedCcontour[i - 1].X < closedCcontour[i].X)
                        {
                            tmp.X = 1;
                        }
                        else
                        {
                            tmp.X = -1;
                        }

                        if (closedCcontour[i - 1].Y == closedCcontour[i].Y)
                        {
                            tmp.Y = 0;
                        }
                        else if (closedCcontour[i - 1].Y < closedCcontour[i].Y)
                        {
                            tmp.Y = 1;
                        }
                        else
                        {
                            tmp.Y = -1;
                        }

                        // Byte delta of one step. From (2, 3) to (5, 6) with widthStep 400 the
                        // signs are (1, 1) and diff is 404, taking idx from 1208 to 1612, 2016 and
                        // 2420, which equals idx2 after three seeds.
                        int diff = widthStep * ((int)tmp.Y) + 4 * (int)(tmp.X);

                        // The loop stops only when idx lands exactly on idx2, which happens when
                        // the segment is horizontal, vertical or at 45 degrees. A repeated vertex
                        // gives diff 0 and ends after one pass.
                        do
                        {
                            idx += diff;
                            candidate[new Tuple<int, int>(z, idx)] = labelIndex;
                        } while (idx != idx2);

                    }
                }
            }
        }

        /// <summary>
        /// 各閾値処理大ラベル画像のラベルを元に1回目の展開シードを生成します【Z方向検査用】
        /// </summary>
        /// <param name="src">二値化を行う閾値設定情報</param>
        /// <param name="dst">各閾値処理大ラベル画像の探索済み展開シード情報</param>
        /// <param name="candidate">欠陥部検索に使用するインデックスのIEnumerable型</param>
        unsafe private void CreateFirstExpansionCandidateZ(OcvImageData src, ref OcvImageData dst,
                                                         ref Dictionary<Tuple<int, int>, uint> candidate)
        {
            for (int objIdx = 0; objIdx < src.ZstackLink.Count; objIdx++)
            {
                // Same 1-based numbering as CreateFirstExpansionCandidate: object index objIdx
                // paints label objIdx + 1.
                uint srcLabel = (uint)(objIdx + 1);

                for (int labelIdx = 0; labelIdx < src.ZstackLink.Values[objIdx].Count; labelIdx++)
                {
                    LabelInfo label = src.ZstackLink.Values[objIdx][labelIdx];
                    int z = label.Z;
                    uint val = label.Label2D;

                    int minX = (int)src.Feature2D.BlobsMinX[label];
                    int maxX = (int)src.Feature2D.BlobsMaxX[label];
                    int minY = (int)src.Feature2D.BlobsMinY[label];
                    int maxY = (int)src.Feature2D.BlobsMaxY[label];

                    byte* srcPtr = src.OImage[z].ImageDataPtr;
                    byte* dstPtr = dst.OImage[z].ImageDataPtr;
                    int srcWidthStep = src.OImage[z].WidthStep;
                    int dstWidthStep = dst.OImage[z].WidthStep;

                    int srcIdx = srcWidthStep * minY + 4 * minX;
                    int dstIdx = dstWidthStep * minY + 4 * minX;

                    for (int y = minY; y <= maxY; ++y)
                    {
                        int idx1 = srcIdx;
                        int idx2 = dstIdx;

                        for (int x = minX; x <= maxX; ++x)
                        {
                            uint srcPixelValue = *((uint*)(srcPtr + idx1));
                            // dst is read before writing, so pixels that already hold a label
                            // other than 0 or uint.MaxValue are left untouched.
                            uint dstPixelValue = *((uint*)(dstPtr + idx2));

                            if (srcPixelValue == val)
                            {
                                // 領域がすでに広がっているのか，まだ未探索なのかについてはZ方向は調べる必要がない。
                                if (dstPixelValue == 0 || dstPixelValue == uint.MaxValue)
                                {
                                    *((int*)(dstPtr + idx2)) = (int)srcLabel;
                                    // Every written pixel becomes a seed, not only contour pixels,
                                    // and the key uses dst's offset. A written pixel no longer
                                    // reads 0 or uint.MaxValue, so a later blob on the same plane
                                    // skips it, and this loop does not hand Add the same key
                                    // twice.
                                    candidate.Add(new Tuple<int, int>(z, idx2), srcLabel);
                                }
                            }

                            idx1 = idx1 + 4;
                            idx2 = idx2 + 4;
                        }

                        srcIdx = srcIdx + srcWidthStep;
                        dstIdx = dstIdx + dstWidthStep;
                    }
                }
            }
        }
        /// <summary>
        /// Z-Stack全体を使ったウィスキー処理を行う
        /// </summary>
        /// <param name="dst">各閾値処理大ラベル画像</param>
        /// <param name="offsetCashe">境界タイプごとの近傍ピクセルのオフセット</param>
        /// <param name="borderTypeLib">境界タイプ画像</param>
        /// <param name="candidate">欠陥部検索に使用するシードのディクショナリ</param>
        unsafe private void ExpandIplImageWithIndex(ref OcvImageData dst, Dictionary<int, Tuple<int, int>[]> offsetCashe,
            OcvImageData borderTypeLib, ref Dictionary<Tuple<int, int>, uint> candidate)
        {
            // The comparer is used for each round's frontier dictionary keyed by (plane, byte
            // offset).
            CandidateComparer comparer = new CandidateComparer();

            // Each pass is one ring of growth. New pixels are collected from the whole frontier
            // first and painted afterwards, so every seed advances exactly one neighbour step per
            // pass, and no label reads pixels painted in the same pass.
            while (true)
            {
                // Cancellation is checked once per ring; the method's name goes into the
                // AbortedException.
                if (isStoping)
                {
                    throw new AbortedException(System.Reflection.MethodBase.GetCurrentMethod().Name);
                }

                // 解消対象候補点をWhiskerの探索領域外に書いた画素データで上書き
                Dictionary<Tuple<int, int>, uint> temp = new Dictionary<Tuple<int, int>, uint>(candidate.Count, comparer);
                foreach (KeyValuePair<Tuple<int, int>, uint> item in candidate)
                {
                    Tuple<int, int> indexTuple = item.Key;
                    uint label = item.Value;

                    int z = indexTuple.Item1;
                    int idx = indexTuple.Item2;

                    // The border code at the same offset selects only the neighbour steps that
                    // stay inside the stack, so n_z and n_idx need no bounds checks. For an
                    // interior pixel of a middle plane (Cell code 0) all six are tried.
                    int border = *((int*)(borderTypeLib.OImage[z].ImageDataPtr + idx));
                    Tuple<int, int>[] nbList = offsetCashe[border];

                    for (int i = 0; i < nbList.Length; i++)
                    {
                        int n_z = z + nbList[i].Item1;
                        int n_idx = idx + nbList[i].Item2;
                        // Only pixels holding uint.MaxValue are claimed; other labels and 0 act as
                        // walls. A claimed pixel stops reading uint.MaxValue once it is painted,
                        // so the fillable area shrinks every ring.
                        byte* ptr = dst.OImage[n_z].ImageDataPtr;

                        // 現在見ている範囲外にすでに色を付けているところなら
                        if (*((uint*)(ptr + n_idx)) == uint.MaxValue)
                        {
                            Tuple<int, int> index = new Tuple<int, int>(n_z, n_idx);

                            // 2度登場する座標であれば、近回りになるほうを優先的に扱う。
                            uint value;
                            // When two frontier pixels reach the same neighbour in one ring, the
                            // smaller label value wins: labels 3 and 7 meeting there leave 3.
                            if (temp.TryGetValue(index, out value))
                            {
                                if (value > label)
                                {
                                    temp[index] = label;
                                }
                            }
                            else
                            {
                                temp.Add(index, label);
                            }
                        }
                    }
                }

                // 見ている領域についてこれ以上画素値を拡張できないところまで来たらループから抜ける
                if (temp.Count == 0)
                {
                    // candidate is replaced only when the ring found pixels. On return it
                    // therefore holds the last ring that was painted, or the incoming seeds if
                    // nothing grew.
                    break;
                }
                candidate = temp;

                // 画像上のラベリング情報を更新していく
                foreach (KeyValuePair<Tuple<int, int>, uint> item in candidate)
                {
                    Tuple<int, int> indexTuple = item.Key;
                    uint label = item.Value;

                    int z = indexTuple.Item1;
                    int idx = indexTuple.Item2;
                    // Painting after the collection pass turns these pixels from uint.MaxValue
                    // into labels, so the next ring neither revisits them nor treats them as
                    // fillable.
                    byte* ptr = dst.OImage[z].ImageDataPtr;

                    *((int*)(ptr + idx)) = (int)label;
                }
            }
        }
    }
}
