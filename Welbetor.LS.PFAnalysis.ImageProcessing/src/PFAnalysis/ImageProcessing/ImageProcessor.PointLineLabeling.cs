/*
 * Turns float and binary image stacks into labeled regions, labeled points and labeled skeleton
 * segments, and builds convolution kernels and a symmetry-weighted sum used for cell-center
 * detection. Most public operations come in pairs: one allocates an F32 output and releases it if
 * an AbortedException escapes, and the other checks the image types and writes into a
 * caller-supplied OcvImageData. Slice-parallel and row-parallel loops go through ParallelFor with
 * numThread and a callback returning isStoping. Region labeling first labels each slice on its
 * own, then builds Feature2D, and only then merges labels across neighbouring slices into RepLabel
 * and ZstackLink. Line labeling skeletonizes, cuts the skeleton at junctions, labels the pieces,
 * records which segments touch each junction and rebuilds features from the final labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Media.Media3D;

using System.Windows.Threading;

using OpenCvSharp;
using OpenCvSharp.Blob;
using OpenCvSharp.Extensions;
using OpenCvSharp.CPlusPlus;

using Welbetor.LS.PFAnalysis.Region;


namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    public partial class ImageProcessor
    {

        /// <summary>
        /// Returns four single-channel float kernels, one per edge direction: index 0 takes left
        /// minus right columns, index 2 takes top minus bottom rows, and indices 1 and 3 are the
        /// two diagonals. maskSize only picks the kernel size, for example 9 gives 3x3 kernels and
        /// 15 gives 5x5 kernels.
        /// </summary>
        CvMat[] CreateGradinetKernelForCellCenter( int maskSize )
        {
            CvMat[] retMats = new CvMat[ 4 ];

            // Any maskSize below 10, including zero or negative values, selects the 3x3 set.
            if ( maskSize < 10 ) {
                var data0 = new float[ 9 ] {
                                1,0,-1,
                                1,0,-1,
                                1,0,-1
                            };
                retMats[ 0 ] = new CvMat( 3, 3, MatrixType.F32C1, data0 );

                var data1 = new float[ 9 ] {
                                1,1,0,
                                1,0,-1,
                                0,-1,-1
                            };
                retMats[ 1 ] = new CvMat( 3, 3, MatrixType.F32C1, data1 );

                var data2 = new float[ 9 ] {
                                1,1,1,
                                0,0,0,
                                -1,-1,-1
                            };
                retMats[ 2 ] = new CvMat( 3, 3, MatrixType.F32C1, data2 );

                var data3 = new float[ 9 ] {
                                0,1,1,
                                -1,0,1,
                                -1,-1,0
                            };
                retMats[ 3 ] = new CvMat( 3, 3, MatrixType.F32C1, data3 );
            }
            else {
                // The 5x5 versions put their weights one pixel in from the border, so the outer
                // ring of each kernel mostly stays zero.
                var data0 = new float[ 25 ] {
                                0,1,0,-1,0,
                                0,1,0,-1,0,
                                0,1,0,-1,0,
                                0,1,0,-1,0,
                                0,1,0,-1,0,
                            };
                retMats[ 0 ] = new CvMat( 5, 5, MatrixType.F32C1, data0 );

                var data1 = new float[ 25 ] {
                                0,0,0,1,0,
                                0,1,1,0,-1,
                                0,1,0,-1,0,
                                1,0,-1,-1,0,
                                0,-1,0,0,0
                            };
                retMats[ 1 ] = new CvMat( 5, 5, MatrixType.F32C1, data1 );

                var data2 = new float[ 25 ] {
                                0,0,0,0,0,
                                1,1,1,1,1,
                                0,0,0,0,0,
                                -1,-1,-1,-1,-1,
                                0,0,0,0,0,
                            };
                retMats[ 2 ] = new CvMat( 5, 5, MatrixType.F32C1, data2 );

                var data3 = new float[ 25 ] {
                                0,1,0,0,0,
                                -1,0,1,1,0,
                                0,-1,0,1,0,
                                0,-1,-1,0,1,
                                0,0,0,-1,0
                            };
                retMats[ 3 ] = new CvMat( 5, 5, MatrixType.F32C1, data3 );
            }

            return retMats;
        }


        /// <summary>
        /// Builds eight maskSize x maskSize averaging kernels, each covering one angular sector of
        /// a disc centered at maskSize/2. Pattern i+1 picks the angle test from sectorFuncDic, so
        /// that dictionary must hold keys 1 to 8.
        /// </summary>
        CvMat[] CreateSectorKernelForCellCenter( int maskSize )
        {

            CvMat[] retMats = new CvMat[ 8 ];

            // 扇領域のパラメータ作製
            for ( int i = 0; i < 8; i++ ) {
                int pattern = i + 1;
                // The test receives Math.Atan2(gy, gx) in radians, in the range -π to π, with y
                // growing downward in image rows.
                Func<double, bool> checkValue = sectorFuncDic[ pattern ];

                // 出力カーネルの作製
                CvMat retMat = new CvMat( maskSize, maskSize, MatrixType.F32C1 );
                retMat.SetZero();
                retMats[ i ] = retMat;

                // 作製するマスクの1辺の長さ
                // 中心位置とサイズの半分
                int size = maskSize / 2;
                // A pixel is kept only when its squared distance from the center is strictly below
                // size², for example maskSize 7 gives size 3, so (gx 2, gy 0) with distance 4 is
                // kept and (gx 3, gy 0) with distance 9 is dropped.
                int sizeSquare = size * size;

                // 扇のパラメータを格納する
                int count = 0;
                for ( int y = 0; y < maskSize; y++ ) {
                    int gy = y - size;
                    for ( int x = 0; x < maskSize; x++ ) {
                        int gx = x - size;
                        int distance = (int)( ( gx * gx ) + ( gy * gy ) );
                        double angle = Math.Atan2( gy, gx );
                        if ( distance < sizeSquare && checkValue( angle ) ) {
                            retMat[ y, x ] = 1.0;
                            count++;
                        }
                    }
                }

                // 総和を1にして正規化する
                if ( count != 0 ) {
                    for ( int y = 0; y < maskSize; y++ ) {
                        for ( int x = 0; x < maskSize; x++ ) {
                            if ( retMat[ y, x ] != 0 ) {
                                retMat[ y, x ] /= count;
                            }
                        }
                    }
                }
            }

            return retMats;

        }


        /// <summary>
        /// Combines eight response images pixel by pixel into dstImage as sum × (1 − f + f × symF),
        /// where symF = sum / max / 8. With f = 0 the output is the plain sum. Equal responses give
        /// symF = 1 and leave the sum unchanged. For example, one image at 8 and the rest at 0
        /// gives sum 8, max 8, symF 0.125, and with f = 0.5 the output is 8 × 0.5625 = 4.5.
        /// </summary>
        void ApplyCellSymetry( IplImage[] DSymmetryImages, IplImage dstImage, double symetryFactor )
        {
            // All eight inputs are walked with dstImage's row step, so they must be 32-bit float
            // images with the same size and WidthStep as dstImage.
            var step = dstImage.WidthStep;
            unsafe {
                // ポインタ代入
                var dsymPtrs = new float*[ 8 ];
                for ( int i = 0; i < 8; i++ ) {
                    var curPtr = (float*)DSymmetryImages[ i ].ImageDataPtr;
                    dsymPtrs[ i ] = curPtr;
                }

                float* dstPtr = (float*)dstImage.ImageDataPtr;

                int linelimit = dstImage.Height;
                int pixelimit = dstImage.Width;
                for ( int y = 0; y < linelimit; y++ ) {
                    for ( int x = 0; x < pixelimit; x++ ) {
                        // Starting from float.MinValue lets the maximum be found even when every
                        // response is negative.
                        float maxValue = float.MinValue;
                        float sumValue = 0;

                        dstPtr[ x ] = 0;

                        for ( int i = 0; i < 8; i++ ) {

                            if ( dsymPtrs[ i ][ x ] > maxValue ) {

                                maxValue = dsymPtrs[ i ][ x ];

                            }

                            sumValue += dsymPtrs[ i ][ x ];

                        }

                        // A zero maximum yields symF 0, so the output becomes sum × (1 − f) and no
                        // division by zero happens.
                        float symF = maxValue != 0 ? ( sumValue / maxValue / 8f ) : 0f;
                        dstPtr[ x ] = sumValue * ( 1f - (float)symetryFactor + (float)symetryFactor * symF );
                    }

                    // Row pointers move by bytes rather than by floats because WidthStep may
                    // include padding past Width × 4.
                    for ( int i = 0; i < 8; i++ ) {
                        dsymPtrs[ i ] = (float*)( (byte*)dsymPtrs[ i ] + step );
                    }

                    dstPtr = (float*)( ( (byte*)dstPtr ) + step );
                }
            }
        }

        # region externalProcess

        /// <summary>
        /// 抽出処理
        /// </summary>
        /// <param name="src">画像データ</param>
        /// <param name="pixelValue">抽出画素値</param>
        /// <returns>出力画像データ</returns>
        public IImageData ExtractionImage(IImageData src, int pixelValue)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                this.ExtractionImage(src, pixelValue, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }

            return dst;
        }



        /// <summary>
        /// 抽出処理(出力image対応)
        /// </summary>
        /// <param name="src">画像データ</param>
        /// <param name="pixelValue">抽出画素値</param>
        /// <param name="dst">出力画像データ</param>
        public void ExtractionImage(IImageData src, int pixelValue, IImageData dst)
        {
            // Source and destination must both be F32, and both are cast to OcvImageData to reach
            // their IplImage lists.
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;
            ExtractionImageBase(o_src.OImage, pixelValue, o_dst.OImage);
        }


        /// <summary>
        /// 抽出処理
        /// </summary>
        /// <param name="src">入力OpenCVの配列</param>
        /// <param name="pixelValue">抽出画素値</param>
        /// <param name="dst">出力OpenCVの配列</param>
        unsafe void ExtractionImageBase(List<IplImage> src, int pixelValue, List<IplImage> dst) 
        {
            // Width, height and row step come from the first source slice and are applied to every
            // source and destination slice, so all slices must share that layout.
            int width = src.First().Width;
            int height = src.First().Height;
            int numImages = src.Count;
            int widthStep = src.First().WidthStep;
            float lower = (float)pixelValue;
            float upper = (float)(pixelValue + 1);
            for (int i = 0; i < numImages; i++)
            {
                byte* srcImgPointer = src[i].ImageDataPtr;
                byte* dstImgPointer = dst[i].ImageDataPtr;

                // Rows of one slice run in parallel. Slices run one after another, and a stop
                // request is checked through the isStoping callback.
                ParallelFor(0, height, numThread, () => { return isStoping;}, y => {

                        float* lineSrcPointer = (float*)(srcImgPointer + y * widthStep);
                        float* lineDstPointer = (float*)(dstImgPointer + y * widthStep);

                        for (int x = 0; x < width; x++)
                        {
                            // 値が完全に一致しなければ出力値を0にする
                            *lineDstPointer = (lower <= *lineSrcPointer && *lineSrcPointer < upper) ? lower : 0;
                            ++lineSrcPointer;
                            ++lineDstPointer;
                        }
                    });
            }
        }

        /// <summary>
        /// 領域抽出・分割(必ずOcvImageDataで構成されていることが前提)
        /// </summary>
        /// <param name="src">領域抽出するOcvImageData</param>
        /// <returns>領域抽出したOcvImageData</returns>
        public IImageData DivideEachRegion(IImageData src)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                this.DivideEachRegion(src, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }

            return dst;
        }


        /// <summary>
        /// 領域抽出・分割(必ずOcvImageDataで構成されていることが前提)
        /// </summary>
        /// <param name="src">領域抽出するOcvImageData</param>
        /// <param name="dst">領域抽出したOcvImageData</param>
        public void DivideEachRegion(IImageData src, IImageData dst)
        {
            if( src == null || src.Type != ImageType.U8 )
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // One CvBlobs per slice is created up front, so the parallel workers below only index
            // into the list and never add to it concurrently.
            List<CvBlobs> blobsList = new List<CvBlobs>();
            for (int i = 0; i < o_src.OImage.Count; i++)
            {
                blobsList.Add(new CvBlobs());
            }
            try
            {
                // Each slice is labeled and rendered into the matching destination slice on its
                // own, so slices can run in parallel.
                ParallelFor(0, o_src.OImage.Count, numThread, () => { return isStoping; }, i => {

                                blobsList[i].Label(o_src.OImage[i]);
                                LabelImageRender(blobsList[i], o_dst.OImage[i]);
                                });
  
                o_dst.Feature2D = new OcvImageDataFeature2D(blobsList, o_dst.OImage, numThread);

                // Cross-slice linking reads Feature2D.LabelInfoList and its bounding boxes, so it
                // must run after Feature2D is assigned.
                ZstackLabering(o_dst);
            }
            catch (AbortedException e)
            {
                throw e;
            }

            // The skeleton flag is carried over from the source so later steps treat the label
            // volume like its input.
            o_dst.IsSkeleton = o_src.IsSkeleton;

        }



        /// <summary>
        /// Starts a union structure in which every label is its own representative in RepLabel and
        /// the only member of its group in ZstackLink. Overlapping labels are then merged only when
        /// there are at least two slices.
        /// </summary>
        void ZstackLabering(OcvImageData imgData)
        {
            #region Z-stack Labering

            imgData.RepLabel = new SortedList<LabelInfo, LabelInfo>(imgData.Feature2D.LabelInfoList.Count);
            imgData.ZstackLink = new SortedList<LabelInfo, List<LabelInfo>>(imgData.Feature2D.LabelInfoList.Count);

            // Rに全Labelを登録する.
            for (int i = 0; i < imgData.Feature2D.LabelInfoList.Count; i++)
            {
                LabelInfo key = imgData.Feature2D.LabelInfoList[i];

                imgData.RepLabel.Add(key, key);
                List<LabelInfo> val = new List<LabelInfo>();
                val.Add(key);
                imgData.ZstackLink.Add(key, val);
            }

            if( imgData.OImage.Count > 1)
            {
                // 各のiLabelの各領域の座標データ
                RelabelingEachBlob(imgData);
            }

            #endregion
        }



        /// <summary>
        /// Merges each label with every label in the slice directly above that overlaps it at the
        /// same (x, y). The group representative is the label that CompareTo ranks lower. For
        /// example, if (z 0, label 5) overlaps (z 1, label 2) and the first ranks lower, every
        /// member of the second group is remapped to it, its member list is appended, and its key
        /// is removed from the link table.
        /// </summary>
        unsafe void RelabelingEachBlob(OcvImageData imgData)
        {
            object lockObject = new object();

            // ロック頻発するので、Sortedを使わないで、Dictionaryにする
            Dictionary<LabelInfo, LabelInfo> tmpRepLavel = new Dictionary<LabelInfo, LabelInfo>(imgData.RepLabel);
            Dictionary<LabelInfo, List<LabelInfo>> tmpZstackLink = new Dictionary<LabelInfo, List<LabelInfo>>(imgData.ZstackLink);

            int maxZ = imgData.OImage.Count - 1;

            ParallelFor(0, imgData.Feature2D.LabelInfoList.Count, numThread, () => { return isStoping; }, i => {
                LabelInfo label = imgData.Feature2D.LabelInfoList[i];
                // Labels in the top slice have no slice above them, so they start no merges,
                // although labels from below can still merge into them.
                if (label.Z < maxZ)
                {
                // 対象レイヤーの境界ボックスの座標。
                uint minX = imgData.Feature2D.BlobsMinX[label];
                uint maxX = imgData.Feature2D.BlobsMaxX[label];
                uint minY = imgData.Feature2D.BlobsMinY[label];
                uint maxY = imgData.Feature2D.BlobsMaxY[label];

                // 一段上のレイヤーでの前記の境界ボックスについて同値探し。
                uint labelID = label.Label2D;

                // 一層下のラベルインフォ
                int layerA = label.Z;
                // 一層上のラベルインフォ
                int layerB = label.Z + 1;

                // 入力
                IplImage imageDataL = imgData.OImage[layerA];
                IplImage imageDataH = imgData.OImage[layerB];

                int widthStepL = imageDataL.WidthStep;
                int widthStepH = imageDataH.WidthStep;

                // Both row pointers start at the top of the bounding box. Label values are read as
                // uint through these byte pointers, matching how label IDs are stored in the
                // 32-bit label slices.
                byte* rawDataPtrL = imageDataL.ImageDataPtr + (long)minY * widthStepL;
                byte* rawDataPtrH = imageDataH.ImageDataPtr + (long)minY * widthStepH;

                HashSet<uint> linkedLabels = new HashSet<uint>();

                // Bounding box limits from Feature2D are inclusive, so the loops run through maxY
                // and maxX.
                for (uint cy = minY; cy <= maxY; cy++)
                {
                    uint* rawLPtr = (uint*)rawDataPtrL;
                    uint* rawHPtr = (uint*)rawDataPtrH;
                    for (uint cx = minX; cx <= maxX; cx++)
                    {
                        uint labelV0 = rawLPtr[cx];
                        uint labelV0P1 = rawHPtr[cx];
                        // A pixel links only when it belongs to this label in the lower slice and
                        // the pixel above holds a label other than 0 or uint.MaxValue. The upper
                        // label must also not have been linked yet for this label, which keeps
                        // each pair from taking the lock more than once.
                        if (labelV0 == labelID && labelV0P1 != 0 && labelV0P1 != uint.MaxValue && (!linkedLabels.Contains(labelV0P1)))
                        {
                            // 排他的にしないと、Repの中に無いKeyを入れてしまう場合が発生する。
                            lock (lockObject)
                            {
                                // 呼び出し
                                LabelInfo orgLabel = tmpRepLavel[new LabelInfo(layerA, labelV0)];// RepからLを取り出す。
                                LabelInfo secLabel = tmpRepLavel[new LabelInfo(layerB, labelV0P1)];// RepからL+1を取り出す。

                                // accessすごく多くならないように。
                                Int32 check = orgLabel.CompareTo(secLabel);

                                // A result of zero means both labels already share a
                                // representative, so nothing changes.
                                if (check != 0)
                                {

                                    // Swapping keeps orgLabel as the lower-ranked representative,
                                    // so the surviving key is chosen the same way whichever label
                                    // was found first.
                                    if (check > 0)
                                    {
                                        LabelInfo x = orgLabel;
                                        orgLabel = secLabel;
                                        secLabel = x;
                                    }

                                    List<LabelInfo> sLinkedLabels = tmpZstackLink[secLabel];

                                    foreach (LabelInfo secL in sLinkedLabels)
                                    {
                                        // Every member of the absorbed group is pointed at the
                                        // survivor, so later lookups of any member go straight to
                                        // orgLabel.
                                        tmpRepLavel[secL] = orgLabel;
                                    }

                                    // The absorbed group's list is appended before its key is
                                    // removed, so no member drops out of the link table.
                                    tmpZstackLink[orgLabel].AddRange(tmpZstackLink[secLabel]);
                                    tmpZstackLink.Remove(secLabel);
                                }

                            }

                            // The upper label is remembered even when no merge happened, so later
                            // pixels of the same pair skip the lock.
                            linkedLabels.Add(labelV0P1);
                        }
                    }
                    rawDataPtrL += widthStepL;
                    rawDataPtrH += widthStepH;
                }
                }
            });

            imgData.RepLabel = new SortedList<LabelInfo, LabelInfo>(tmpRepLavel);
            imgData.ZstackLink = new SortedList<LabelInfo, List<LabelInfo>>(tmpZstackLink);
        }

        #region new code

        /// <summary>
        /// 擬似点処理
        /// </summary>
        /// <param name="src">bwイメージ</param>
        /// <returns>出力画像データ</returns>
        public IImageData PointLabeling(IImageData src)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                this.PointLabeling(src, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }

            return dst;
        }

        /// <summary>
        /// 擬似点処理(出力image対応)
        /// </summary>
        /// <param name="src">bwイメージ</param>
        /// <param name="dst">出力画像データ</param>
        public void PointLabeling(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            try
            {
                PointLabelingBase(o_src, o_dst);
            }
            catch (AbortedException e)
            {
                throw e;
            }
        }

        #endregion
        /// <summary>
        /// 擬似点処理
        /// </summary>
        /// <param name="src">源画像</param>
        /// <param name="dst">ターゲット画像</param>
        unsafe void PointLabelingBase(OcvImageData src, OcvImageData dst)
        {
            // Each new label is its own representative and the only member of its group, so no
            // labels are linked across slices.
            dst.RepLabel = new SortedList<LabelInfo, LabelInfo>();
            dst.ZstackLink = new SortedList<LabelInfo, List<LabelInfo>>();

            // ラベルの初期化
            List<LabelInfo> labelInfoList = new List<LabelInfo>();
            Dictionary<LabelInfo, uint> labelInfoMinX = new Dictionary<LabelInfo, uint>();
            Dictionary<LabelInfo, uint> labelInfoMaxX = new Dictionary<LabelInfo, uint>();
            Dictionary<LabelInfo, uint> labelInfoMinY = new Dictionary<LabelInfo, uint>();
            Dictionary<LabelInfo, uint> labelInfoMaxY = new Dictionary<LabelInfo, uint>();
            Dictionary<LabelInfo, List<Point3D>> labelInfoPointVector = new Dictionary<LabelInfo, List<Point3D>>();
            Dictionary<LabelInfo, List<List<Point3D>>> labelInfoContour = new Dictionary<LabelInfo, List<List<Point3D>>>();
            Dictionary<LabelInfo, double> labelInfoArea = new Dictionary<LabelInfo, double>();
            Dictionary<LabelInfo, double> labelInfoCenterX = new Dictionary<LabelInfo, double>();
            Dictionary<LabelInfo, double> labelInfoCenterY = new Dictionary<LabelInfo, double>();
            Dictionary<LabelInfo, double> labelInfoCenterZ = new Dictionary<LabelInfo, double>();

            int width = src.Width;
            int height = src.Height;
            int depth = src.NumImages;
            for (int z = 0; z < depth; z++)
            {
                byte* rawsrcImgPtr = src.OImage[z].ImageDataPtr;
                byte* rawdstImgPtr = dst.OImage[z].ImageDataPtr;

                int srcWidthStep = src.OImage[z].WidthStep;
                int dstWidthStep = dst.OImage[z].WidthStep;

                uint labelCount = 0;
                for (uint y = 0; y < height; y++)
                {
                    byte* lineSrcPtr = rawsrcImgPtr;
                    // The destination slice is written as uint label IDs through its float buffer,
                    // with 0 for background.
                    uint* lineDstPtr = (uint*)rawdstImgPtr;
                    for (uint x = 0; x < width; x++)
                    {
                        if (*lineSrcPtr > 0)
                        {
                            // 源画像に値がある場合
                            labelCount++;
                            *lineDstPtr = labelCount;

                            LabelInfo newLabel = new LabelInfo(z, labelCount);
                            dst.RepLabel.Add(newLabel, newLabel);
                            dst.ZstackLink.Add(newLabel, new List<LabelInfo>(1) { newLabel });

                            //2D特徴量
                            labelInfoList.Add(newLabel);
                            // Each point's features describe one pixel: a bounding box of that
                            // pixel, a one-point list, no contour, area 1 and a center at the
                            // pixel itself.
                            labelInfoMinX.Add(newLabel, x);
                            labelInfoMaxX.Add(newLabel, x);
                            labelInfoMinY.Add(newLabel, y);
                            labelInfoMaxY.Add(newLabel, y);
                            labelInfoPointVector.Add(newLabel, new List<Point3D>(1) { new Point3D(x, y, z) });
                            labelInfoContour.Add(newLabel, new List<List<Point3D>>(0));
                            labelInfoArea.Add(newLabel, 1.0);
                            labelInfoCenterX.Add(newLabel, x);
                            labelInfoCenterY.Add(newLabel, y);
                            labelInfoCenterZ.Add(newLabel, z);
                        }
                        else
                        {
                            // 源画像に値がない場合
                            *lineDstPtr = 0;
                        }

                        ++lineSrcPtr;
                        ++lineDstPtr;
                    }
                    // Source and destination rows advance by their own steps, because the U8 and
                    // F32 slices have different WidthStep values.
                    rawsrcImgPtr += srcWidthStep;
                    rawdstImgPtr += dstWidthStep;
                }
            }

            // 特徴量のインスタンス作成
            dst.Feature2D = new OcvImageDataFeature2D(labelInfoList,
                                                      labelInfoMinX,
                                                      labelInfoMaxX,
                                                      labelInfoMinY,
                                                      labelInfoMaxY,
                                                      labelInfoPointVector,
                                                      labelInfoContour,
                                                      labelInfoArea,
                                                      labelInfoCenterX,
                                                      labelInfoCenterY,
                                                      labelInfoCenterZ);
        }

        #region new code

        /// <summary>
        /// 先端点ラベリング
        /// </summary>
        /// <param name="src">Skeleton画像</param>
        /// <returns>Junction点画像</returns>
        public IImageData EndPointLabeling(IImageData src)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                this.EndPointLabeling(src, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }

            return dst;
        }

        /// <summary>
        /// 先端点ラベリング(出力image対応)
        /// </summary>
        /// <param name="src">Skeleton画像</param>
        /// <param name="dst">出力画像データ</param>
        public void EndPointLabeling(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }
            IImageData endPoints = EndPoints3D(src);

            try
            {
                PointLabeling(endPoints, dst);
            }
            catch (AbortedException e)
            {
                throw e;
            }
            finally
            {
                ReleaseIImageData(endPoints);
            }
        }

        /// <summary>
        /// 分岐点ラベリング
        /// </summary>
        /// <param name="src">Skeleton画像</param>
        /// <returns>Junction点画像</returns>
        public IImageData JuncPointLabeling(IImageData src)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                this.JuncPointLabeling(src, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }

            return dst;
        }

        /// <summary>
        /// 分岐点ラベリング(出力image対応)
        /// </summary>
        /// <param name="src">Skeleton画像</param>
        /// <param name="dst">出力画像データ</param>
        public void JuncPointLabeling(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }
            IImageData juncPoints = Junctions3D(src);

            try
            {
                PointLabeling(juncPoints, dst);
            }
            catch (AbortedException e)
            {
                throw e;
            }
            finally
            {
                ReleaseIImageData(juncPoints);
            }
        }

        #endregion
        /// <summary>
        /// Lineラベリング
        /// </summary>
        /// <param name="src">2値化処理結果</param>
        /// <param name="root">Root画像</param>
        /// <returns>出力画像データ</returns>
        public IImageData LineLabeling(IImageData src, IImageData root)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                this.LineLabeling(src, root, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }

            return dst;
        }

        /// <summary>
        /// Lineラベリング(出力image対応)
        /// </summary>
        /// <param name="src">2値化処理結果</param>
        /// <param name="root">Root画像</param>
        /// <param name="dst">出力画像データ</param>
        public void LineLabeling(IImageData src, IImageData root, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (root == null || root.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "root");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            IImageData skeletonImg = Skeleton3D(src);
            IImageData juncImg = Junctions3D(skeletonImg);
            SegmentvsJuncPointTable table = new SegmentvsJuncPointTable();
            // This call changes skeletonImg in place, clearing junction and root pixels so the
            // skeleton splits into separate pieces before labeling.
            CreateJuncPointInfo((OcvImageData)juncImg, (OcvImageData)root, (OcvImageData)skeletonImg, ref table);
            //６連結ラベリング
            ReleaseIImageData(juncImg);
            OcvImageData output = dst as OcvImageData;
            uint labelCount;
            // Labeling must read the cut skeleton, so the skeleton may be released only after this
            // call.
            LabelingSixConnectedBase(((OcvImageData)skeletonImg).OImage, output.OImage, out labelCount);
            ReleaseIImageData(skeletonImg);
            // Segment lookup reads labels next to each recorded junction, so it needs the labeled
            // dst and the table already filled with junctions.
            CreateSegmentInfo((OcvImageData)dst, ref table);
            IImageData dilRootImg = DilationRectangle(root, 3);
            LabelingSixConnectedTable linkTable3 = new LabelingSixConnectedTable();
            LabelingRoot((OcvImageData)dst, (OcvImageData)dilRootImg, ref table, ref linkTable3);
            ReleaseIImageData(dilRootImg);
            //ラベル修正

            LineLabelingBase(output.OImage, table, ref linkTable3, out labelCount);
            output.IsSkeleton = true;

            output.Feature2D = new OcvImageDataFeature2D();

            #region <Labele抽出数>

            // Holds one list for each final label ID from 1 to labelCount. A labelCount of 0
            // leaves the dictionary empty.
            Dictionary<uint, List<LabelInfo>> newInfos = new Dictionary<uint,List<LabelInfo>>();
            for (uint i = 1; i < labelCount + 1; i++)
            {
                newInfos[i] = new List<LabelInfo>();
            }

            CreateFeature2DFromIplImageWithIndex(ref output, ref newInfos);
            
            #endregion

            // Fresh tables are filled from newInfos, so representatives follow the corrected
            // labels.
            output.RepLabel = new SortedList<LabelInfo, LabelInfo>();
            output.ZstackLink = new SortedList<LabelInfo, List<LabelInfo>>();
            SetRepLabelAndZstackLink(ref output, newInfos);
        }

        /// <summary>
        /// ジャンクション点情報を取ってくる
        /// </summary>
        /// <param name="point">ジャンクション点画像(OcvImageData)</param>
        /// <param name="root">root画像(OcvImageData)</param>
        /// <param name="skeleton">細線化画像(OcvImageData)</param>
        /// <param name="table">情報格納先テーブル</param>
        private unsafe void CreateJuncPointInfo(OcvImageData point, OcvImageData root, OcvImageData skeleton, ref SegmentvsJuncPointTable table)
        {
            int width = skeleton.Width;
            int height = skeleton.Height;
            // Width, height and depth come from the skeleton and are used for all three volumes,
            // so they must match in size. Each volume still advances by its own row step.
            int depth = skeleton.NumImages;

            Dictionary<SegmentvsJuncPointTable.JuncPoint,SegmentvsJuncPointTable.JuncPointInfo> dict = table.PointInfo;
            for (int z = 0; z < depth; z++)
            {
                int juncWidthStep = point.OImage[z].WidthStep;
                int rootWidthStep = root.OImage[z].WidthStep;
                int skeleWidthStep = skeleton.OImage[z].WidthStep;

                byte* rawJuncPtr = point.OImage[z].ImageDataPtr;
                byte* rawRootPtr = root.OImage[z].ImageDataPtr;
                byte* rawSkelePtr = skeleton.OImage[z].ImageDataPtr;

                for (int y = 0; y < height; y++ )
                {
                    byte* lineJuncPtr = rawJuncPtr;
                    byte* lineRootPtr = rawRootPtr;
                    byte* lineSkelePtr = rawSkelePtr;
                    for (int x = 0; x < width; x++)
                    {
                        if (*lineSkelePtr > 0)
                        {
                            if (*lineRootPtr > 0)
                            {
                                //Rootと重なっていた場合ジャンクション点ではないの除く
                                *lineSkelePtr = 0;
                            }
                            else if (*lineJuncPtr > 0)
                            {
                                // 座標とかを入れる
                                SegmentvsJuncPointTable.JuncPoint pos = new SegmentvsJuncPointTable.JuncPoint();
                                pos.x = x;
                                pos.y = y;
                                pos.z = z;
                                // Dictionary.Add throws if the coordinate is already present, so
                                // the table must not already hold these junction keys.
                                dict.Add(pos, new SegmentvsJuncPointTable.JuncPointInfo());
                                *lineSkelePtr = 0;
                            }
                        }

                        ++lineJuncPtr;
                        ++lineRootPtr;
                        ++lineSkelePtr;
                    }
                    rawJuncPtr += juncWidthStep;
                    rawRootPtr += rootWidthStep;
                    rawSkelePtr += skeleWidthStep;
                }

            }
        }

        /// <summary>
        /// ジャンクション点情報を取ってくる
        /// </summary>
        /// <param name="img">ジャンクション点画像(OcvImageData)</param>
        /// <param name="table">情報格納先テーブル</param>
        unsafe void CreateJuncPointInfo(OcvImageData img, ref SegmentvsJuncPointTable table)
        {
            int width = img.Width;
            int height = img.Height;
            int depth = img.NumImages;

            Dictionary<SegmentvsJuncPointTable.JuncPoint, SegmentvsJuncPointTable.JuncPointInfo> dict = table.PointInfo;
            for (int z = 0; z < depth; z++)
            {
                int juncWidthStep = img.OImage[z].WidthStep;
                byte* rawJuncPtr = img.OImage[z].ImageDataPtr;
                for (int y = 0; y < height; y++)
                {
                    byte* lineJuncPtr = rawJuncPtr;
                    for (int x = 0; x < width; x++)
                    {
                        if (*lineJuncPtr > 0)
                        {
                            // 座標とかを入れる
                            SegmentvsJuncPointTable.JuncPoint pos = new SegmentvsJuncPointTable.JuncPoint();
                            pos.x = x;
                            pos.y = y;
                            pos.z = z;
                            dict.Add(pos, new SegmentvsJuncPointTable.JuncPointInfo());
                        }

                        ++lineJuncPtr;
                    }
                    rawJuncPtr += juncWidthStep;
                }

            }
        }
        

        /// <summary>
        /// セグメント情報を取ってくる
        /// </summary>
        /// <param name="img">ラベル画像</param>
        /// <param name="table">情報格納先テーブル</param>
        unsafe void CreateSegmentInfo(OcvImageData img, ref SegmentvsJuncPointTable table)
        {
            int width = img.Width;
            int height = img.Height;
            int depth = img.NumImages;
            // The byte offset uses the first slice's step and 4 bytes per pixel, and the same
            // offset is reused in the neighbouring slices, so every slice must share that step.
            // For example, with step 64 the junction (4, 7) sits at 7 × 64 + 16 = 464, its left
            // neighbour at 460 and the one above at 400.
            int step = img.OImage.First().WidthStep;

            Dictionary<SegmentvsJuncPointTable.JuncPoint, SegmentvsJuncPointTable.JuncPointInfo> dict = table.PointInfo;
            foreach (SegmentvsJuncPointTable.JuncPoint key in dict.Keys)
            {
                int x = key.x;
                int y = key.y;
                int z = key.z;
                int pos = y * step + x * 4;

                byte* ptr = img.OImage[z].ImageDataPtr + pos;
                uint[] label = dict[key].SegLabel;

                if (x - 1 >= 0)
                {
                    uint val = *(uint*)(ptr - 4);
                    if (val != 0 && val != uint.MaxValue)
                    {
                        label[0] = val;
                        table.AddSegInfo(val, key);
                    }
                }
                if (x + 1 < width)
                {
                    uint val = *(uint*)(ptr + 4);
                    if (val != 0 && val != uint.MaxValue)
                    {
                        label[1] = val;
                        table.AddSegInfo(val, key);
                    }
                }
                if (y - 1 >= 0)
                {
                    uint val = *(uint*)(ptr - step);
                    if (val != 0 && val != uint.MaxValue)
                    {
                        label[2] = val;
                        table.AddSegInfo(val, key);
                    }
                }
                if (y + 1 < height)
                {
                    uint val = *(uint*)(ptr + step);
                    if (val != 0 && val != uint.MaxValue)
                    {
                        label[3] = val;
                        table.AddSegInfo(val, key);
                    }
                }
                // The slices below and above are read at the same in-slice offset, so the z
                // neighbours are the pixels directly beneath and directly above the junction.
                if (z - 1 >= 0)
                {
                    uint val = *(uint*)(img.OImage[z - 1].ImageDataPtr + pos);
                    if (val != 0 && val != uint.MaxValue)
                    {
                        label[4] = val;
                        table.AddSegInfo(val, key);
                    }
                }
                if (z + 1 < depth)
                {
                    uint val = *(uint*)(img.OImage[z + 1].ImageDataPtr + pos);
                    if (val != 0 && val != uint.MaxValue)
                    {
                        label[5] = val;
                        table.AddSegInfo(val, key);
                    }
                }
            }
        }

        #endregion

    }
}
