using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using OpenCvSharp;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    // The point and line labelings the image analyzer calls; they follow the PF
    // ImageProcessor, which holds the same members.
    public partial class ImageProcessor
    {
        /// <summary>
        /// 擬似点処理
        /// </summary>
        /// <param name="src">bwイメージ</param>
        /// <returns>出力画像データ</returns>
        public IImageData PointLabeling(IImageData src)
        {
            // On abort, dst is released before rethrowing.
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
            // src must be an 8-bit image. dst must be F32 because the labels are written into it
            // as 32-bit values.
            if (src == null || src.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            // The as casts give null for any IImageData that is not an OcvImageData, so both
            // images must be OcvImageData.
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            try
            {
                // Both images were checked above, so the base routine runs only on a U8 source and
                // an F32 target.
                PointLabelingBase(o_src, o_dst);
            }
            catch (AbortedException e)
            {
                throw e;
            }
        }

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
            // The end-point image is a temporary. The finally block releases it on success and on
            // any exception.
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
            // dst matches src in width, height and layer count.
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
            // The junction image is a temporary. The finally block releases it on success and on
            // any exception.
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

        /// <summary>
        /// Lineラベリング
        /// </summary>
        /// <param name="src">2値化処理結果</param>
        /// <param name="root">Root画像</param>
        /// <returns>出力画像データ</returns>
        public IImageData LineLabeling(IImageData src, IImageData root)
        {
            // dst matches src in width, height and layer count. root is not checked here, only in
            // the overload called below.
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
            // Junctions are taken from the skeleton before CreateJuncPointInfo clears pixels in
            // it. Doing these steps the other way round would lose the junctions.
            IImageData juncImg = Junctions3D(skeletonImg);
            SegmentvsJuncPointTable table = new SegmentvsJuncPointTable();
            // This also changes skeletonImg by clearing the junction and root pixels.
            CreateJuncPointInfo((OcvImageData)juncImg, (OcvImageData)root, (OcvImageData)skeletonImg, ref table);
            //６連結ラベリング
            ReleaseIImageData(juncImg);
            OcvImageData output = dst as OcvImageData;
            uint labelCount;
            // labelCount is overwritten by LineLabelingBase below. The feature table is sized from
            // the final count.
            LabelingSixConnectedBase(((OcvImageData)skeletonImg).OImage, output.OImage, out labelCount);
            ReleaseIImageData(skeletonImg);
            // This reads the labels around each junction from dst. It must run after the labeling
            // above and before LineLabelingBase rewrites the labels.
            CreateSegmentInfo((OcvImageData)dst, ref table);
            // The root is widened by a 3-pixel rectangle so that segments ending next to the root
            // still touch it.
            IImageData dilRootImg = DilationRectangle(root, 3);
            // The link table starts empty. LabelingRoot fills it and LineLabelingBase reads it.
            LabelingSixConnectedTable linkTable3 = new LabelingSixConnectedTable();
            LabelingRoot((OcvImageData)dst, (OcvImageData)dilRootImg, ref table, ref linkTable3);
            ReleaseIImageData(dilRootImg);
            //ラベル修正

            LineLabelingBase(output.OImage, table, ref linkTable3, out labelCount);

            // Feature2D is replaced with an empty instance, which
            // CreateFeature2DFromIplImageWithIndex then fills.
            output.Feature2D = new OcvImageDataFeature2D();

            #region <Labele抽出数>

            // If labelCount is uint.MaxValue, labelCount + 1 wraps to 0 and the loop below adds
            // nothing. When labelCount is 0 the loop also does not run.
            Dictionary<uint, List<LabelInfo>> newInfos = new Dictionary<uint,List<LabelInfo>>();
            // Labels run from 1 to labelCount inclusive. Label 0 is the background.
            for (uint i = 1; i < labelCount + 1; i++)
            {
                // Each label from 1 to labelCount gets an empty list as its key before the feature
                // pass fills it.
                newInfos[i] = new List<LabelInfo>();
            }

            CreateFeature2DFromIplImageWithIndex(ref output, ref newInfos);
            
            #endregion

            // RepLabel and ZstackLink are replaced and rebuilt from newInfos, so nothing from an
            // earlier call survives.
            output.RepLabel = new SortedList<LabelInfo, LabelInfo>();
            output.ZstackLink = new SortedList<LabelInfo, List<LabelInfo>>();
            SetRepLabelAndZstackLink(ref output, newInfos);
        }

        /// <summary>
        /// 擬似点処理
        /// </summary>
        /// <param name="src">源画像</param>
        /// <param name="dst">ターゲット画像</param>
        unsafe void PointLabelingBase(OcvImageData src, OcvImageData dst)
        {
            // Any RepLabel or ZstackLink already on dst is replaced, not extended.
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

                // The two row steps differ because src has 1 byte per pixel and dst has 4, and
                // rows may carry padding. Each pointer advances by its own step.
                int srcWidthStep = src.OImage[z].WidthStep;
                int dstWidthStep = dst.OImage[z].WidthStep;

                // The counter is reset per layer, so LabelInfo(z, n) stays unique while n alone
                // does not.
                uint labelCount = 0;
                for (uint y = 0; y < height; y++)
                {
                    byte* lineSrcPtr = rawsrcImgPtr;
                    // dst is an F32 image, but labels are written through a uint pointer. Each
                    // pixel holds the label's integer bit pattern, not a float value.
                    uint* lineDstPtr = (uint*)rawdstImgPtr;
                    for (uint x = 0; x < width; x++)
                    {
                        // Every nonzero pixel becomes its own label with no merging of neighbours,
                        // so two touching pixels get two labels.
                        if (*lineSrcPtr > 0)
                        {
                            // 源画像に値がある場合
                            labelCount++;
                            *lineDstPtr = labelCount;

                            LabelInfo newLabel = new LabelInfo(z, labelCount);
                            // Each label is its own representative and its z-stack link holds only
                            // itself, so nothing is linked across layers.
                            dst.RepLabel.Add(newLabel, newLabel);
                            dst.ZstackLink.Add(newLabel, new List<LabelInfo>(1) { newLabel });

                            //2D特徴量
                            labelInfoList.Add(newLabel);
                            labelInfoMinX.Add(newLabel, x);
                            labelInfoMaxX.Add(newLabel, x);
                            labelInfoMinY.Add(newLabel, y);
                            labelInfoMaxY.Add(newLabel, y);
                            labelInfoPointVector.Add(newLabel, new List<Point3D>(1) { new Point3D(x, y, z) });
                            // A single point has no contour, so an empty list is stored.
                            labelInfoContour.Add(newLabel, new List<List<Point3D>>(0));
                            // A single pixel has area 1, and its center is the pixel itself.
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

        /// <summary>
        /// ジャンクション点情報を取ってくる
        /// </summary>
        /// <param name="point">ジャンクション点画像(OcvImageData)</param>
        /// <param name="root">root画像(OcvImageData)</param>
        /// <param name="skeleton">細線化画像(OcvImageData)</param>
        /// <param name="table">情報格納先テーブル</param>
        private unsafe void CreateJuncPointInfo(OcvImageData point, OcvImageData root, OcvImageData skeleton, ref SegmentvsJuncPointTable table)
        {
            // Width, height and layer count come from the skeleton, so the junction and root
            // images must be at least as large in every dimension.
            int width = skeleton.Width;
            int height = skeleton.Height;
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
                        // Only skeleton pixels are considered. A junction or root pixel off the
                        // skeleton is left alone and not recorded.
                        if (*lineSkelePtr > 0)
                        {
                            // The root is tested before the junction image. A junction pixel that
                            // lies on the root is cleared from the skeleton but never entered in
                            // the table.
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
                                // Add throws on a duplicate key. Each coordinate is visited once
                                // per call, so a repeat can only come from a table that was
                                // already filled.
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
                            // Unlike the other overload, this one records every nonzero pixel,
                            // with no skeleton or root test and no clearing. A coordinate already
                            // in the table makes Add throw.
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
            // The first layer's row step is used for every layer, so all layers must share it.
            // First() throws on an image with no layers, even when the table is empty.
            int step = img.OImage.First().WidthStep;

            Dictionary<SegmentvsJuncPointTable.JuncPoint, SegmentvsJuncPointTable.JuncPointInfo> dict = table.PointInfo;
            foreach (SegmentvsJuncPointTable.JuncPoint key in dict.Keys)
            {
                int x = key.x;
                int y = key.y;
                int z = key.z;
                // Example: with step 1024, the junction (x=5, y=2) is at byte 2 * 1024 + 5 * 4 =
                // 2068. The same offset is used on the neighbouring layers.
                int pos = y * step + x * 4;

                // The pointer is the base of layer z plus the offset of (x, y) within it.
                byte* ptr = img.OImage[z].ImageDataPtr + pos;
                uint[] label = dict[key].SegLabel;

                // Each bounds check stops the read from going past the image edge or past the
                // first or last layer.
                if (x - 1 >= 0)
                {
                    // Pixels are 4 bytes wide, so the left and right neighbours are 4 bytes away.
                    // The previous and next rows are one step away.
                    uint val = *(uint*)(ptr - 4);
                    // Both 0 and uint.MaxValue are skipped, so neither value is ever recorded as a
                    // segment label or passed to AddSegInfo.
                    if (val != 0 && val != uint.MaxValue)
                    {
                        // Each direction has a fixed slot: 0 left, 1 right, 2 previous row, 3 next
                        // row, 4 previous layer, 5 next layer. A skipped neighbour leaves its slot
                        // as it was.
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
                if (z - 1 >= 0)
                {
                    // The neighbouring layer is read at the same byte offset. That offset is the
                    // same (x, y) only because every layer uses the same step.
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
    }
}
