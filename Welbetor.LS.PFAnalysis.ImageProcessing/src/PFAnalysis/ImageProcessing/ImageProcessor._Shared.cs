using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using OpenCvSharp;
using OpenCvSharp.Blob;
using Welbetor.LS.PFAnalysis.Region;
using Point = System.Windows.Media.Media3D.Point3D;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    /// <summary>
    /// Members that the other files of ImageProcessor call. They are
    /// taken over from the instrument-side copy of ImageProcessor (ICM), with its types changed to
    /// the ones this side uses.
    /// </summary>
    public partial class ImageProcessor
    {
        /// <summary>
        /// Marks every label in img that lies under a nonzero root pixel as a seed. Each seed is
        /// added to the labelling table and flagged IsLabel in the segment table. A segment entry
        /// with an empty point list is created if it is absent. Values 0 and uint.MaxValue are
        /// treated as no label. img holds uint pixels and root holds byte pixels, walked in step.
        /// </summary>
        private unsafe void LabelingRoot(OcvImageData img, OcvImageData root, ref SegmentvsJuncPointTable table, ref LabelingSixConnectedTable labelingTable)
        {
            var nodes = table.SegInfo;

            int width = img.Width;
            int height = img.Height;
            int count = img.NumImages;

            int imageStep = img.OImage.First().WidthStep;
            int rootStep = root.OImage.First().WidthStep;

            for (int i = 0; i < count; i++)
            {
                var srcImagePointer = img.OImage[i].ImageDataPtr;

                var rootImagePointer = root.OImage[i].ImageDataPtr;

                for (int h = 0; h < height; h++)
                {
                    uint* srcLine = (uint*)srcImagePointer;
                    byte* rootLine = rootImagePointer;

                    for (int w = 0; w < width; w++)
                    {
                        // A label can be hit many times across its pixels. The ContainsKey checks
                        // keep the table Add and the segment entry creation to once per label.
                        if (*rootLine > 0 && *srcLine != 0 && *srcLine != uint.MaxValue)
                        {
                            if (!labelingTable.RepLabel.ContainsKey(*srcLine))
                            {
                                labelingTable.Add(*srcLine);
                            }

                            if (nodes.ContainsKey(*srcLine))
                            {
                                nodes[*srcLine].IsLabel = true;
                            }
                            else
                            {
                                nodes[*srcLine] = new SegmentvsJuncPointTable.SegmentInfo()
                                {
                                    PointList = new List<SegmentvsJuncPointTable.JuncPoint>(),
                                    IsLabel = true,
                                    IsInQueue = false
                                };
                            }
                        }
                        srcLine++;
                        rootLine++;
                    }
                    srcImagePointer = (byte*)srcImagePointer + imageStep;
                    rootImagePointer = (byte*)rootImagePointer + rootStep;
                }
            }
        }

        /// <summary>
        /// Spreads seed labels along line segments breadth-first through their junction points.
        /// Each unlabelled segment takes the representative of a labelled neighbour, and each
        /// junction pixel in dst then gets the representative most common among its segments. The
        /// result is relabelled to consecutive numbers.
        /// </summary>
        private unsafe void LineLabelingBase(List<IplImage> dst, SegmentvsJuncPointTable table, ref LabelingSixConnectedTable labelingTable, out uint maxLabelIndex)
        {
            var pointInfos = table.PointInfo;
            var nodes = table.SegInfo;

            Queue<uint> labelQueue = new Queue<uint>();

            uint[] linkedLabels = new uint[labelingTable.LinkLabel.Keys.Count];
            linkedLabels = labelingTable.LinkLabel.Keys.ToArray<uint>();
            Array.Sort<uint>(linkedLabels);

            // Starts at index 1 to skip the smallest key after sorting, which is expected to be
            // the background entry. Segments touching a seed through a shared point are queued
            // once, guarded by IsInQueue.
            for (int i = 1; i < linkedLabels.Length; i++)
            {
                uint label = linkedLabels[i];

                foreach (var point in nodes[label].PointList)
                {
                    foreach (var labelForPoint in pointInfos[point].SegLabel)
                    {
                        if (labelForPoint != 0 && !(nodes[labelForPoint].IsLabel || nodes[labelForPoint].IsInQueue))
                        {
                            labelQueue.Enqueue(labelForPoint);
                            nodes[labelForPoint].IsInQueue = true;
                        }
                    }
                }
            }

            Dictionary<uint, int> neighborLabels = new Dictionary<uint, int>();

            while (labelQueue.Count > 0)
            {
                uint neighborLabel = 0;
                neighborLabels.Clear();

                uint targetLabel = labelQueue.Dequeue();

                SegmentvsJuncPointTable.SegmentInfo targetNodeInfo = nodes[targetLabel];

                foreach (var point in targetNodeInfo.PointList)
                {
                    uint[] LabelForPointList = pointInfos[point].SegLabel;

                    for (int i = 0; i < LabelForPointList.Length; i++)
                    {
                        uint labelForPoint = LabelForPointList[i];

                        if (labelForPoint != 0)
                        {
                            // SegLabel is read as pairs: index 2k and 2k+1 are the two segments
                            // meeting at that point. When the target is one member of the pair,
                            // its partner is the direct continuation, and it is taken only if
                            // already labelled.
                            if (targetLabel == labelForPoint)
                            {
                                if ((neighborLabel) == 0)
                                {
                                    neighborLabel = (i % 2 == 0) ?
                                        (LabelForPointList[i + 1]) : (LabelForPointList[i - 1]);

                                    if (!nodes[neighborLabel].IsLabel)
                                    {
                                        neighborLabel = 0;
                                    }

                                }

                            }
                            else if (nodes[labelForPoint].IsLabel)
                            {
                                uint repLabel = labelingTable.RepLabel[labelForPoint];

                                if (neighborLabels.ContainsKey(repLabel))
                                {
                                    neighborLabels[repLabel]++;
                                }
                                else
                                {
                                    neighborLabels[repLabel] = 1;
                                }
                            }
                            else if (!nodes[labelForPoint].IsInQueue)
                            {
                                // Unlabelled segments found while processing are queued, so the
                                // spread keeps walking outward from the seeds until it reaches
                                // every connected segment.
                                labelQueue.Enqueue(labelForPoint);
                                nodes[labelForPoint].IsInQueue = true;
                            }
                        }
                    }
                }

                // With no labelled direct partner, the target joins the representative seen most
                // often among labelled segments at its points. Ties keep the first one met in
                // dictionary order. If none is seen, the key stays 0 and the target is linked to
                // label 0.
                if (neighborLabel == 0)
                {
                    KeyValuePair<uint, int> repLabelForTargetLabel = new KeyValuePair<uint, int>(0, int.MinValue);

                    foreach (var addRepLabel in neighborLabels)
                    {
                        if (repLabelForTargetLabel.Value < addRepLabel.Value)
                        {
                            repLabelForTargetLabel = addRepLabel;
                        }
                    }

                    neighborLabel = repLabelForTargetLabel.Key;
                }

                labelingTable.Add(targetLabel);
                labelingTable.Update(targetLabel, neighborLabel);
                targetNodeInfo.IsLabel = true;
            }

            int dstStep = dst[0].WidthStep;
            
            foreach (var pointInfo in pointInfos)
            {
                neighborLabels.Clear();

                foreach (uint pointLabel in pointInfo.Value.SegLabel)
                {
                    if (pointLabel != 0 && nodes[pointLabel].IsLabel)
                    {
                        uint repLabel = labelingTable.RepLabel[pointLabel];
                        if (neighborLabels.ContainsKey(repLabel))
                        {
                            neighborLabels[repLabel]++;
                        }
                        else
                        {
                            neighborLabels[repLabel] = 1;
                        }
                    }
                }

                if (neighborLabels.Count > 0)
                {
                    KeyValuePair<uint, int> repLabelForPoint = new KeyValuePair<uint, int>(0, int.MinValue);

                    foreach (var neighborLabel in neighborLabels)
                    {
                        if (repLabelForPoint.Value < neighborLabel.Value)
                        {
                            repLabelForPoint = neighborLabel;
                        }
                    }

                    ((uint*)((int*)((byte*)dst[pointInfo.Key.z].ImageDataPtr + dstStep * pointInfo.Key.y) + pointInfo.Key.x))[0] = repLabelForPoint.Key;

                }
            }

            RelabelInLineLabelingBase(dst, ref labelingTable, out maxLabelIndex);
        }

        /// <summary>
        /// Six-connected 3D labelling: a voxel joins the left, upper and lower-slice neighbours
        /// only, not diagonals. Any nonzero byte in src counts as foreground. dst holds uint labels
        /// written into F32 images, and all slices must share width, height and step.
        /// </summary>
        private unsafe void LabelingSixConnectedBase(List<IplImage> src, List<IplImage> dst, out uint maxLabelIndex)
        {
            LabelingSixConnectedTable table = new LabelingSixConnectedTable();

            uint label = 0;
            // 2D labelling of slice 0 must run first. The 3D pass reads slice z-1 of dst as
            // already labelled, and the label counter carries over so provisional numbers stay
            // unique.
            LabelingSixConnectedBase2D(src, dst, ref label, ref table);
            LabelingSixConnectedBase3D(src, dst, ref label, ref table);

            int width = src[0].Width;
            int height = src[0].Height;
            int count = src.Count;
            int srcStep = src[0].WidthStep;
            int dstStep = dst[0].WidthStep;

            // After the passes every provisional label is mapped to its representative. Every
            // value written in dst (including 0) is expected to be a key of RepLabel, or the
            // lookup below throws.
            table.AlignRepLabel();

            byte* dstImagePointer;
            uint* dstLine;

            var repLabels = table.RepLabel;

            for (int z = 0; z < count; z++)
            {
                dstImagePointer = dst[z].ImageDataPtr;

                for (int y = 0; y < height; y++)
                {
                    dstLine = (uint*)dstImagePointer;

                    for (int x = 0; x < width; x++)
                    {
                        *dstLine = repLabels[*dstLine];

                        dstLine++;
                    }
                    dstImagePointer = (byte*)dstImagePointer + dstStep;
                }
            }

            // The count excludes one entry of LinkLabel, so final labels run from 1 to
            // maxLabelIndex. For example, 4 entries give labels 1 to 3.
            maxLabelIndex = (uint)(table.LinkLabel.Count - 1);
        }

        /// <summary>
        /// 膨張フィルタ処理
        /// </summary>
        /// <param name="src">処理元データ</param>
        /// <param name="size">マスクサイズ</param>
        /// <returns>処理結果データ</returns>
        public IImageData DilateRegion(IImageData src, int size)
        {
            IImageData dst = this.CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                DilateRegion(src, size, dst);
            }
            catch (AbortedException ex)
            {
                this.ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// 膨張フィルタ処理
        /// </summary>
        /// <param name="src">処理元データ</param>
        /// <param name="size">マスクサイズ</param>
        /// <param name="dst">処理結果データ</param>
        public unsafe void DilateRegion(IImageData src, int size, IImageData dst)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (size < 1)
            {
                throw new ArgumentException("Invalid Parameter", "size");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }
            OcvImageData oSrc = src as OcvImageData;
            OcvImageData oDst = dst as OcvImageData;

            int width = oSrc.Width;
            int height = oSrc.Height;
            int relaCal = size;

            oDst.RepLabel = new SortedList<LabelInfo, LabelInfo>();

            oDst.ZstackLink = new SortedList<LabelInfo, List<LabelInfo>>();
            foreach (var label in oSrc.ZstackLink)
            {
                //Zスタック同値ラベルも初期化
                oDst.ZstackLink.Add(label.Key, new List<LabelInfo>());
            }

            oDst.Feature2D = new OcvImageDataFeature2D();

            //2次元ローカルパターンで膨張処理する
            for (int n = 0; n < oSrc.NumImages; n++)
            {
                // Abort is checked once per slice. The public overload then releases dst.
                if (isStoping)
                {
                    throw new AbortedException(System.Reflection.MethodInfo.GetCurrentMethod().Name);
                }

                //ラベル番号が分からない場合みんなダメだから、結果をゼロセットする
                oDst.OImage[n].SetZero();

                byte* srcImagePointer, srcLine;
                byte* dstImageData;
                int* dstLine;

                //膨張対象の画像データ
                srcImagePointer = oSrc.OImage[n].ImageDataPtr;

                //処理結果用の画像データ
                dstImageData = oDst.OImage[n].ImageDataPtr;

                int widthStep = oSrc.OImage[n].WidthStep;

                //対象データちゃんと映しておく
                foreach (var label in oSrc.Feature2D.LabelInfoList)
                {
                    if (label.Z == n)
                    {
                        //ラベルが含まれる矩形の範囲だけループするようにしておく
                        uint minX = oSrc.Feature2D.BlobsMinX[label];
                        uint minY = oSrc.Feature2D.BlobsMinY[label];
                        uint maxX = oSrc.Feature2D.BlobsMaxX[label];
                        uint maxY = oSrc.Feature2D.BlobsMaxY[label];
                        // Only the bounding box of each label in this slice is copied. Everything
                        // else stays at the zero set above.
                        for (uint y = minY; y <= maxY; y++)
                        {
                            long linePos = widthStep * y;
                            for (uint x = minX; x <= maxX; x++)
                            {
                                srcLine = (byte*)srcImagePointer + linePos + (x * 4);

                                uint srcLabel = *(uint*)(srcLine);

                                // uint.MaxValue in the source is treated as background and copied
                                // as 0.
                                if (srcLabel == uint.MaxValue)
                                {
                                    srcLabel = 0;
                                }

                                dstLine = (int*)((byte*)dstImageData + linePos + (x * 4));

                                *dstLine = (int)srcLabel;
                            }
                        }
                    }
                }

                //膨張を行うピクセルを取得
                HashSet<PointInt> checkList = this.GetCheckPoint(oSrc, n);

                //チェック点が1つでも存在する場合は続行する
                for (int i = 1; i <= relaCal; i++)
                {
                    checkList = this.DilatePoint(checkList, dstImageData, width, height, widthStep);

                    if (checkList.Count == 0)
                    {
                        break;
                    }
                }

                // Has to run after every slice so the per-slice features exist before ZstackLink
                // is rebuilt below.
                this.UpdateImageData(src, ref dst, n);
            }
            //ZStackLinkの更新
            this.UpdateZStackLinkLabel(ref dst);
        }

        private HashSet<PointInt> GetCheckPoint(OcvImageData image, int z)
        {
            HashSet<PointInt> checkList = new HashSet<PointInt>();

            foreach (var label in image.Feature2D.LabelInfoList)
            {
                if (label.Z == z)
                {
                    this.SetCheckPointFromContour(image.Feature2D.BlobsContourPolygon[label], image.Width, image.Height, ref checkList);
                    foreach (var internalContour in image.Feature2D.BlobsInternalContourPolygon[label])
                    {
                        this.SetCheckPointFromContour(internalContour, image.Width, image.Height, ref checkList);
                    }
                }
            }

            return checkList;
        }

        public double[] GetArea(IImageData imgLabel)
        {
            GetArea(imgLabel, out double[] area);
            return area;
        }

        public void GetArea(IImageData imgLabel, out double[] area)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }
            // Area is only defined for a single slice.
            if (imgLabel.NumImages != 1)
            {
                throw new ArgumentException("Invalid Parameter (NumImages != 1)", "imgLabel");
            }

            // Area reuses volume with the z scale set to 1, so it is the pixel count times X and Y
            // rate only; the z rate is restored afterwards.
            double zScale = pixelRate.Z;
            pixelRate.Z = 1;
            GetVolume(imgLabel, out area);
            pixelRate.Z = zScale;
        }

        public double[] GetVolume(IImageData imgLabel)
        {
            GetVolume(imgLabel, out double[] volume);
            return volume;
        }

        public void GetVolume(IImageData imgLabel, out double[] volume)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }
            OcvImageData ocvImg = imgLabel as OcvImageData;

            volume = new double[ocvImg.ZVolume.Count];
            // Volume scale is the product of the three rates, e.g. 0.5 x 0.5 x 2 gives 0.5 per
            // voxel.
            double pixelRateXYZ = pixelRate.X * pixelRate.Y * pixelRate.Z;
            if (ocvImg.ZstackLink != null)
            {
                for (int i = 0; i < ocvImg.ZVolume.Count; i++)
                {
                    volume[i] = pixelRateXYZ * ocvImg.ZVolume.Values[i];
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", "imgLabel");
            }
        }

        /// <summary>
        /// Get the Centroid of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public Point[] GetCentroidXYZ(IImageData imgLabel)
        {
            // Thin wrapper that returns the out result of the overload below. The same checks and
            // exceptions apply.
            GetCentroidXYZ(imgLabel, out Point[] centroid);
            return centroid;
        }

        /// <summary>
        /// Get the Centroid of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="centroid">Centroid of each image object.</param>
        public void GetCentroidXYZ(IImageData imgLabel, out Point[] centroid)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            OcvImageData oImg = imgLabel as OcvImageData;
            // Result index i always describes the same object as ZCentroid.Values[i].
            centroid = new Point[oImg.ZCentroid.Count];
            if (oImg.ZstackLink != null)
            {
                // Caculate Centroid
                for (int i = 0; i < oImg.ZCentroid.Count; i++)
                {
                    // Each axis is scaled by its own pixel size because voxels need not be cubic.
                    // (10, 20, 3) with pixelRate (0.2, 0.2, 1.5) gives (2, 4, 4.5).
                    double X = (pixelRate.X * oImg.ZCentroid.Values[i].X);
                    double Y = (pixelRate.Y * oImg.ZCentroid.Values[i].Y);
                    double Z = (pixelRate.Z * oImg.ZCentroid.Values[i].Z);
                    centroid[i] = new Point(X, Y, Z);
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// Get the MinX of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public double[] GetMinX(IImageData imgLabel)
        {
            // Wrapper over the out overload.
            GetMinX(imgLabel, out double[] minX);
            return minX;
        }

        /// <summary>
        /// Get the MinX of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="minX">MinX of the image.</param>
        public void GetMinX(IImageData imgLabel, out double[] minX)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            OcvImageData oImg = imgLabel as OcvImageData;
            // Only the X component of ZMinXYZ is read. The Y and Z bounds come from GetMinY and
            // GetMinZ.
            minX = new double[oImg.ZMinXYZ.Count];
            if (oImg.ZstackLink != null)
            {
                for (int i = 0; i < oImg.ZMinXYZ.Count; i++)
                {
                    // X index 12 with pixelRate.X 0.25 gives 3.0.
                    minX[i] = (pixelRate.X * oImg.ZMinXYZ.Values[i].X);
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// Get the MinY of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public double[] GetMinY(IImageData imgLabel)
        {
            // Wrapper over the out overload.
            GetMinY(imgLabel, out double[] minY);
            return minY;
        }

        /// <summary>
        /// Get the MinY of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="minY">MinY of the image.</param>
        public void GetMinY(IImageData imgLabel, out double[] minY)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            OcvImageData oImg = imgLabel as OcvImageData;
            minY = new double[oImg.ZMinXYZ.Count];
            if (oImg.ZstackLink != null)
            {
                for (int i = 0; i < oImg.ZMinXYZ.Count; i++)
                {
                    // Y index 8 with pixelRate.Y 0.25 gives 2.0.
                    minY[i] = (pixelRate.Y * oImg.ZMinXYZ.Values[i].Y);
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// Get the MaxX of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public double[] GetMaxX(IImageData imgLabel)
        {
            // Wrapper over the out overload.
            GetMaxX(imgLabel, out double[] maxX);
            return maxX;
        }

        /// <summary>
        /// Get the MaxX of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="maxX">MaxX of the image.</param>
        public void GetMaxX(IImageData imgLabel, out double[] maxX)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            OcvImageData oImg = imgLabel as OcvImageData;
            // The bounds are inclusive voxel indices, as the <= loops in GetObjectToparea show.
            // The scaled max is therefore the start of the last voxel, not its far edge.
            maxX = new double[oImg.ZMaxXYZ.Count];
            if (oImg.ZstackLink != null)
            {
                for (int i = 0; i < oImg.ZMaxXYZ.Count; i++)
                {
                    // MaxX 9 with pixelRate.X 0.5 gives 4.5, although that voxel extends to 5.0.
                    maxX[i] = (pixelRate.X * oImg.ZMaxXYZ.Values[i].X);
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// Get the MaxY of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public double[] GetMaxY(IImageData imgLabel)
        {
            // Wrapper over the out overload.
            GetMaxY(imgLabel, out double[] maxY);
            return maxY;
        }

        /// <summary>
        /// Get the MaxY of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="maxY">MaxY of the image.</param>
        public void GetMaxY(IImageData imgLabel, out double[] maxY)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            OcvImageData oImg = imgLabel as OcvImageData;
            maxY = new double[oImg.ZMaxXYZ.Count];
            if (oImg.ZstackLink != null)
            {
                for (int i = 0; i < oImg.ZMaxXYZ.Count; i++)
                {
                    maxY[i] = (pixelRate.Y * oImg.ZMaxXYZ.Values[i].Y);
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// Returns a new list scaled per axis from voxel to physical units. The input list is not
        /// changed.
        /// </summary>
        private List<Point> ConvertZPolygonToZPolygonPixelRate(List<Point> zPolygon)
        {
            List<Point> _zPolygon = new List<Point>(zPolygon.Count);
            for (int i = 0; i < zPolygon.Count; i++)
            {
                Point p = new Point(pixelRate.X * zPolygon[i].X, pixelRate.Y * zPolygon[i].Y, pixelRate.Z * zPolygon[i].Z);
                _zPolygon.Add(p);
            }
            return _zPolygon;
        }

        /// <summary>
        /// Get the Coutour Length of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public double[] GetContlength(IImageData imgLabel)
        {
            GetContlength(imgLabel, out double[] contlength);
            return contlength;
        }

        /// <summary>
        /// Get the Coutour Length of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="contlength">Coutour length of each image object.</param>
        public void GetContlength(IImageData imgLabel, out double[] contlength)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            if (imgLabel.NumImages != 1)
                throw new ArgumentException("Invalid Parameter (NumImages != 1)", nameof(imgLabel));
            // Lateral area is pixelRate.Z times the summed slice perimeters. With the Z rate set
            // to 1 it yields just the perimeter sum, and the rate is put back afterwards.
            double _piexelZ = pixelRate.Z;
            pixelRate.Z = 1;
            GetLateralarea(imgLabel, out contlength);
            // ================================================
            pixelRate.Z = _piexelZ;
        }

        private unsafe bool IsNonExistenceOfIsolatedPoint(int[] n)
        {
            fixed (int* a = &n[0])
            fixed (int* b = &n[9])
            fixed (int* c = &n[18])
            {
                if (*b == 0)
                    return false;
                if (*a != 0)
                    if (a[1] * b[1] + a[3] * b[3] + a[5] * b[5] + a[7] * b[7] == 0)
                        return false;
                if (*c != 0)
                    if (c[1] * b[1] + c[3] * b[3] + c[5] * b[5] + c[7] * b[7] == 0)
                        return false;
                if (b[1] != 0)
                    if (*a * a[1] + *c * c[1] + b[8] * b[7] + b[2] * b[3] == 0)
                        return false;
                if (b[3] != 0)
                    if (*a * a[3] + *c * c[3] + b[2] * b[1] + b[4] * b[5] == 0)
                        return false;
                if (b[5] != 0)
                    if (*a * a[5] + *c * c[5] + b[4] * b[3] + b[6] * b[7] == 0)
                        return false;
                if (b[7] != 0)
                    if (*a * a[7] + *c * c[7] + b[6] * b[5] + b[8] * b[1] == 0)
                        return false;
            }
            return true;
        }

        private unsafe bool IsConnectedProjectiveGraph(int[] n)
        {
            var mA = (int[])new int[]
            {
                1,  0,  0,  0,  0,  0,
                0,  1,  0,  0,  0,  0,
                0,  0,  1,  0,  0,  0,
                0,  0,  0,  1,  0,  0,
                0,  0,  0,  0,  1,  0,
                0,  0,  0,  0,  0,  1
            }.Clone();
            var matA = Cv.Mat<int>(6, 6, MatrixType.S32C1, mA);
            CvMat matAt = Cv.CreateMat(6, 6, MatrixType.S32C1);
            var mAN = new int[]
            {
                0, n[1], n[3], n[7], n[5], 0,
                n[1], 0, n[11], n[17], 0, n[19],
                n[3], n[11], 0, 0, n[13], n[21],
                n[7], n[17], 0, 0, n[15], n[25],
                n[5], 0, n[13], n[15], 0, n[23],
                0, n[19], n[21], n[25], n[23], 0
            };
            var matAN = Cv.Mat<int>(6, 6, MatrixType.S32C1, mAN);
            matAt = matAN * (matA + matAN * (matA + matAN * (matA + matAN * (matA + matAN))));
            var matAnP = matAt.DataInt32;
            int i;
            bool retVal = true;
            for (i = 0; i < 36; i++)
                if (*(matAnP++) == 0)
                {
                    retVal = false;
                    break;
                }
            Cv.ReleaseMat(matAN);
            Cv.ReleaseMat(matAt);
            Cv.ReleaseMat(matA);
            return retVal;
        }

        private unsafe void DeletePixelInSkeleton(List<BorderParam> borderList, List<BorderParam>[] sList, List<IplImage> img, int[] binNeighbor, ConstParamInSequentialSkeleton constParam)
        {
            int widthStep = constParam.widthStep;
            int numByte = constParam.numByte;
            for (int s_i = 0; s_i < 9; s_i++)
            {
                var sListsi = sList[s_i];
                for (int s_j = 0; s_j < sListsi.Count; s_j++)
                {
                    BorderParam borderParam = sListsi[s_j];
                    if (IsDeletable(borderParam, binNeighbor, constParam) == false)
                    {
                        borderParam.pending = true;
                        borderList.Add(borderParam);
                        continue;
                    }
                    var nonZeroCount = 0;
                    fixed (int* binNeighPointer = &binNeighbor[0])
                    {
                        int* binNeighPointer2 = binNeighPointer;
                        for (int i = 0; (i < 9) && (nonZeroCount < 2); i++)
                        {
                            nonZeroCount += *(binNeighPointer2++);
                        }
                        binNeighPointer2 = binNeighPointer + 10;
                        for (int i = 10; (i < 27) && (nonZeroCount < 2); i++)
                        {
                            nonZeroCount += *(binNeighPointer2++);
                        }
                    }
                    if (nonZeroCount <= 1) continue;
                    *(float*)borderParam.imgPtrC = 0.0f;
                    byte* ptrB = borderParam.imgPtrB;
                    byte* ptrC = borderParam.imgPtrC;
                    byte* ptrT = borderParam.imgPtrT;
                    var pendingX = borderParam.x;
                    var pendingY = borderParam.y;
                    var pendingZ = borderParam.z;

                    var ptrCx = ptrC - widthStep;
                    var ptrCy = ptrC - numByte;
                    var ptrCy1 = ptrC + numByte;
                    var ptrCx1 = ptrC + widthStep;
                    int widthStepAdd = widthStep * pendingY + numByte * pendingX;
                    if (*(float*)ptrB > 20.0f)
                    {
                        borderList.Add(new BorderParam { imgPtrB = img[pendingZ - 2].ImageDataPtr + widthStepAdd, imgPtrC = ptrB, imgPtrT = ptrC, x = pendingX, y = pendingY, z = pendingZ - 1, distance = *(float*)ptrB, pending = false });
                        *(float*)ptrB = 1.0f;
                    }
                    if (*(float*)ptrT > 20.0f)
                    {
                        borderList.Add(new BorderParam { imgPtrB = ptrC, imgPtrC = ptrT, imgPtrT = img[pendingZ + 2].ImageDataPtr + widthStepAdd, x = pendingX, y = pendingY, z = pendingZ + 1, distance = *(float*)ptrT, pending = false });
                        *(float*)ptrT = 1.0f;
                    }
                    if (*(float*)ptrCx > 20.0f)
                    {
                        borderList.Add(new BorderParam { imgPtrB = ptrB - widthStep, imgPtrC = ptrCx, imgPtrT = ptrT - widthStep, x = pendingX, y = pendingY - 1, z = pendingZ, distance = *(float*)ptrCx, pending = false });
                        *(float*)ptrCx = 1.0f;
                    }
                    if (*(float*)ptrCy > 20.0f)
                    {
                        borderList.Add(new BorderParam { imgPtrB = ptrB - numByte, imgPtrC = ptrCy, imgPtrT = ptrT - numByte, x = pendingX - 1, y = pendingY, z = pendingZ, distance = *(float*)ptrCy, pending = false });
                        *(float*)ptrCy = 1.0f;
                    }
                    if (*(float*)ptrCy1 > 20.0f)
                    {
                        borderList.Add(new BorderParam { imgPtrB = ptrB + numByte, imgPtrC = ptrCy1, imgPtrT = ptrT + numByte, x = pendingX + 1, y = pendingY, z = pendingZ, distance = *(float*)ptrCy1, pending = false });
                        *(float*)ptrCy1 = 1.0f;
                    }
                    if (*(float*)ptrCx1 > 20.0f)
                    {
                        borderList.Add(new BorderParam { imgPtrB = ptrB + widthStep, imgPtrC = ptrCx1, imgPtrT = ptrT + widthStep, x = pendingX, y = pendingY + 1, z = pendingZ, distance = *(float*)ptrCx1, pending = false });
                        *(float*)ptrCx1 = 1.0f;
                    }
                }
                sList[s_i].Clear();
            }
        }

        /// <summary>
        /// This is the reverse of adding the border. It reads float planes, skips one voxel on each
        /// side, and writes 255 for any non-zero value and 0 for zero into dst, which is 2 smaller
        /// in each dimension.
        /// </summary>
        private unsafe void ConvertBinaryImageOfResult(IImageData src, IImageData dst)
        {
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // The first and last source planes are border and have no output plane.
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
                    // The sizeof(float) skips the left border column.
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

            // The skeleton is computed first, so end points are taken from the thinned structure
            // and not from the raw mask. It is released in finally.
            IImageData skeleton = Skeleton3D(src);

            try
            {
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

            // The skeleton is computed first, so junctions are taken from the thinned structure
            // and not from the raw mask. It is released in finally.
            IImageData skeleton = Skeleton3D(src);

            try
            {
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

            private unsafe void RelabelInLineLabelingBase(List<IplImage> dst, ref LabelingSixConnectedTable labelingTable, out uint maxLabelIndex)
        {
            int width = dst[0].Width;
            int height = dst[0].Height;
            int count = dst.Count;
            int dstStep = dst[0].WidthStep;

            // Aligns representatives to consecutive numbers before rewriting. Pixel values with no
            // entry in RepLabel are cleared to 0 rather than throwing.
            labelingTable.AlignRepLabel();

            Dictionary<uint, uint> repLabels = labelingTable.RepLabel;

            for (int z = 0; z < count; z++)
            {
                byte* dstImagePointer = dst[z].ImageDataPtr;

                for (int y = 0; y < height; y++)
                {
                    uint* dstLine = (uint*)dstImagePointer;

                    for (int x = 0; x < width; x++)
                    {
                        uint repLabel;
                        if (repLabels.TryGetValue(*dstLine, out repLabel))
                        {
                            *dstLine = repLabel;
                        }
                        else
                        {
                            *dstLine = 0;
                        }

                        dstLine++;
                    }
                    dstImagePointer = (byte*)dstImagePointer + dstStep;
                }
            }

            maxLabelIndex = (uint)(labelingTable.LinkLabel.Count - 1);
        }

        private unsafe void LabelingSixConnectedBase2D(List<IplImage> src, List<IplImage> dst, ref uint label, ref LabelingSixConnectedTable table)
        {
            int width = src[0].Width;
            int height = src[0].Height;
            int count = src.Count;
            int srcStep = src[0].WidthStep;
            int dstStep = dst[0].WidthStep;

            byte* srcImagePointer = src[0].ImageDataPtr;
            byte* dstImagePointer = dst[0].ImageDataPtr;

            byte* srcLine;
            uint* dstLine;
            uint* nextDstLine;
            uint* prevDstLine;
            uint* prevNextDstLine;

            srcLine = srcImagePointer;
            dstLine = (uint*)dstImagePointer;
            // The first pixel of slice 0 has no earlier neighbour, so any foreground pixel there
            // opens a new label.
            if ((*srcLine) > 0)
            {
                label++;
                *dstLine = label;
                table.Add(label);
            }
            else
            {
                *dstLine = 0;
            }
            for (int x = 1; x < width; x++)
            {
                srcLine++;
                prevDstLine = dstLine;
                dstLine++;
                if ((*srcLine) > 0)
                {
                    if (*prevDstLine != 0)
                    {
                        *dstLine = *prevDstLine;
                    }
                    else
                    {
                        label++;
                        *dstLine = label;
                        table.Add(label);
                    }
                }
                else
                {
                    *dstLine = 0;
                }
            }

            // The row that was just written becomes nextDstLine, the "row above" for this row.
            // dstImagePointer must move only after that pointer is taken, or the row above would
            // point at the row being written.
            for (int y = 1; y < height; y++)
            {
                // 前ラインの処理をポインタで行うためにポインタを更新する。

                srcImagePointer = (byte*)srcImagePointer + srcStep;
                nextDstLine = (uint*)dstImagePointer;
                dstImagePointer = (byte*)dstImagePointer + dstStep;

                srcLine = srcImagePointer;
                dstLine = (uint*)(dstImagePointer);
                // The first column has no left neighbour, so only the row above can pass its label
                // on.
                if ((*srcLine) > 0)
                {
                    if (*nextDstLine != 0)
                    {
                        *dstLine = *nextDstLine;
                    }
                    else
                    {
                        label++;
                        *dstLine = label;
                        table.Add(label);
                    }
                }
                else
                {
                    *dstLine = 0;
                }
                for (int x = 1; x < width; x++)
                {
                    srcLine++;
                    prevDstLine = dstLine;
                    prevNextDstLine = nextDstLine;
                    dstLine++;
                    nextDstLine++;
                    if ((*srcLine) > 0)
                    {
                        if (*nextDstLine != 0)
                        {
                            *dstLine = *nextDstLine;
                            // In 2D the row above wins and the left pixel is merged into it. This
                            // happens only when the above-left pixel is background, since a
                            // foreground above-left pixel means all three already share one chain.
                            if (*prevDstLine != 0 && *prevNextDstLine == 0)
                            {
                                table.Update(*nextDstLine, *prevDstLine);
                            }
                        }
                        else if (*prevDstLine != 0)
                        {
                            *dstLine = *prevDstLine;
                        }
                        else
                        {
                            label++;
                            *dstLine = label;
                            table.Add(label);
                        }
                    }
                    else
                    {
                        *dstLine = 0;
                    }
                }
            }
        }

        private unsafe void LabelingSixConnectedBase3D(List<IplImage> src, List<IplImage> dst, ref uint label, ref LabelingSixConnectedTable table)
        {

            int width = src[0].Width;
            int height = src[0].Height;
            int count = src.Count;
            int srcStep = src[0].WidthStep;
            int dstStep = dst[0].WidthStep;

            byte* srcImagePointer = src[0].ImageDataPtr;
            byte* dstImagePointer = dst[0].ImageDataPtr;

            byte* srcLine, prevDstImagePointer;
            uint* dstLine;
            uint* prevDstLine, nextDstLine, prevNextDstLine;
            uint* pDstLine, pPrevDstLine, pNextDstLine;

            // Slice 0 is already labelled in 2D. This pass relabels slices 1 and up, overwriting
            // their 2D labels, so provisional labels keep rising from the counter shared with the
            // 2D pass.
            for (int z = 1; z < count; z++)
            {
                // 前ラインの処理をポインタで行うためにポインタを更新する。

                srcImagePointer = src[z].ImageDataPtr;
                dstImagePointer = dst[z].ImageDataPtr;
                prevDstImagePointer = dst[z - 1].ImageDataPtr;

                srcLine = srcImagePointer;
                dstLine = (uint*)dstImagePointer;
                pDstLine = (uint*)prevDstImagePointer;

                // The first pixel of a slice can only inherit from the same position in the slice
                // below.
                if ((*srcLine) > 0)
                {
                    if (*pDstLine != 0)
                    {
                        *dstLine = *pDstLine;
                    }
                    else
                    {
                        label++;
                        *dstLine = label;
                        table.Add(label);
                    }
                }
                else
                {
                    *dstLine = 0;
                }
                for (int x = 1; x < width; x++)
                {
                    srcLine++;
                    prevDstLine = dstLine;
                    dstLine++;
                    pPrevDstLine = pDstLine;
                    pDstLine++;
                    if ((*srcLine) > 0)
                    {
                        // Six-connected rule in 3D for the first row of a slice: the same pixel in
                        // the slice below is checked first, then the left neighbour. The two are
                        // merged only when the pixel diagonally below-left is background, because
                        // otherwise they are already joined through it.
                        if (*pDstLine != 0)
                        {
                            *dstLine = *pDstLine;
                            if (*prevDstLine != 0 && *pPrevDstLine == 0)
                            {
                                table.Update(*pDstLine, *prevDstLine);
                            }
                        }
                        else if (*prevDstLine != 0)
                        {
                            *dstLine = *prevDstLine;
                        }
                        else
                        {
                            label++;
                            *dstLine = label;
                            table.Add(label);
                        }
                    }
                    else
                    {
                        *dstLine = 0;
                    }
                }

                for (int y = 1; y < height; y++)
                {
                    // 前ラインの処理をポインタで行うためにポインタを更新する。

                    srcImagePointer = (byte*)srcImagePointer + srcStep;
                    // Same row-above handoff as in 2D, done for both the current slice and the
                    // slice below, so that each pixel sees above, left and the slice below.
                    nextDstLine = (uint*)dstImagePointer;
                    dstImagePointer = (byte*)dstImagePointer + dstStep;
                    pNextDstLine = (uint*)prevDstImagePointer;
                    prevDstImagePointer = (byte*)prevDstImagePointer + dstStep;

                    srcLine = srcImagePointer;
                    dstLine = (uint*)(dstImagePointer);
                    pDstLine = (uint*)(prevDstImagePointer);

                    if ((*srcLine) > 0)
                    {
                        if (*pDstLine != 0)
                        {
                            *dstLine = *pDstLine;
                            if (*nextDstLine != 0 && *pNextDstLine == 0)
                            {
                                table.Update(*pDstLine, *nextDstLine);
                            }
                        }
                        else if (*nextDstLine != 0)
                        {
                            *dstLine = *nextDstLine;
                        }
                        else
                        {
                            label++;
                            *dstLine = label;
                            table.Add(label);
                        }
                    }
                    else
                    {
                        *dstLine = 0;
                    }
                    for (int x = 1; x < width; x++)
                    {
                        srcLine++;
                        prevDstLine = dstLine;
                        prevNextDstLine = nextDstLine;
                        dstLine++;
                        nextDstLine++;
                        pPrevDstLine = pDstLine;
                        pDstLine++;
                        pNextDstLine++;
                        if ((*srcLine) > 0)
                        {
                            // The label is taken in a fixed order: slice below first, then the row
                            // above, then the left pixel. Each other labelled neighbour is merged
                            // only when no already-labelled pixel between them (in the shared 2x2
                            // or 2x2x2 corner) has joined them before.
                            if (*pDstLine != 0)
                            {
                                *dstLine = *pDstLine;
                                if (*nextDstLine != 0)
                                {
                                    if (*pNextDstLine == 0)
                                    {
                                        table.Update(*pDstLine, *nextDstLine);
                                    }
                                    // The left pixel is merged with the row above only when the
                                    // above-left pixel in this slice and the left pixel in the
                                    // slice below are both background. If either is foreground,
                                    // the chain has already merged them.
                                    if (*prevDstLine != 0 && *prevNextDstLine == 0 && *pPrevDstLine == 0)
                                    {
                                        table.Update(*nextDstLine, *prevDstLine);
                                    }
                                }
                                else if (*prevDstLine != 0 && *pPrevDstLine == 0)
                                {
                                    table.Update(*pDstLine, *prevDstLine);
                                }
                            }
                            else if (*nextDstLine != 0)
                            {
                                *dstLine = *nextDstLine;
                                if (*prevDstLine != 0 && *prevNextDstLine == 0)
                                {
                                    table.Update(*nextDstLine, *prevDstLine);
                                }
                            }
                            else if (*prevDstLine != 0)
                            {
                                *dstLine = *prevDstLine;
                            }
                            else
                            {
                                label++;
                                *dstLine = label;
                                table.Add(label);
                            }
                        }
                        else
                        {
                            *dstLine = 0;
                        }
                    }
                }
            }

        }

        private void SetCheckPointFromContour(List<Point3D> contourList, int imageWidth, int imageHeight, ref HashSet<PointInt> checkList)
        {
            if (contourList.Count == 0)
            {
                return;
            }

            Point3D startPoint = contourList.First();

            if (contourList.Count == 1)
            {
                checkList.Add(new PointInt { X = (int)startPoint.X, Y = (int)startPoint.Y });
                return;
            }

            // A closed polygon with more than two vertices is walked back to its first vertex. Two
            // vertices give a single segment, because walking both ways would be redundant.
            int count = contourList.Count > 2 ? contourList.Count + 1 : contourList.Count;

            for (int i = 1; i < count; i++)
            {
                Point3D endPoint = contourList[i % contourList.Count];

                int moveX = (int)(endPoint.X - startPoint.X);
                int moveY = (int)(endPoint.Y - startPoint.Y);
                if (moveX == 0 && moveY != 0)
                {
                    //垂直方向に移動
                    int countY = moveY > 0 ? 1 : -1;
                    int x = (int)startPoint.X;
                    int y = (int)startPoint.Y;
                    int endY = (int)endPoint.Y;
                    // The end vertex is left out. It is added as the start of the next edge, and
                    // the closing edge adds the first vertex again with no duplicate in the
                    // HashSet.
                    while (y != endY)
                    {
                        checkList.Add(new PointInt { X = x, Y = y });
                        y += countY;
                    }
                }
                else if (moveX != 0 && moveY == 0)
                {
                    //横方向に移動
                    int countX = moveX > 0 ? 1 : -1;
                    int x = (int)startPoint.X;
                    int endX = (int)endPoint.X;
                    int y = (int)startPoint.Y;
                    while (x != endX)
                    {
                        checkList.Add(new PointInt { X = x, Y = y });
                        x += countX;
                    }
                }
                else
                {
                    //斜め移動
                    int countX = moveX > 0 ? 1 : -1;
                    int countY = moveY > 0 ? 1 : -1;
                    int x = (int)startPoint.X;
                    int endX = (int)endPoint.X;
                    int y = (int)startPoint.Y;
                    int endY = (int)endPoint.Y;

                    // Diagonal edges are assumed to be at 45 degrees. The loop stops when either
                    // axis reaches its end, so an uneven step would stop short.
                    while (x != endX && y != endY)
                    {
                        checkList.Add(new PointInt { X = x, Y = y });
                        x += countX;
                        y += countY;
                    }
                }

                startPoint = endPoint;
            }

            // The last vertex reached is added here, since each edge leaves its end vertex out.
            checkList.Add(new PointInt { X = (int)startPoint.X, Y = (int)startPoint.Y });
        }

        /// <summary>
        /// One dilation step. Every background neighbour of a frontier pixel takes that pixel's
        /// label and joins the next frontier. Pixels already filled in this step may be reclaimed
        /// by a nearer source (edge 1 beats diagonal 1.414). At equal distance the smaller label
        /// wins, so the result does not depend on the HashSet order.
        /// </summary>
        private unsafe HashSet<PointInt> DilatePoint(HashSet<PointInt> checkPointList, byte* dstImagePointer, int imageWidth, int imageHeight, int imageWidthStep)
        {
            HashSet<PointInt> setList = new HashSet<PointInt>();
            Dictionary<PointInt, double> setDistReference = new Dictionary<PointInt, double>();

            double[] dists = new double[]
            {
                1.41421356, 1, 1.41421356,
                1,                     1,
                1.41421356, 1, 1.41421356
            };

            foreach (var point in checkPointList)
            {
                // Reads the frontier pixel's label as uint from the 32-bit dst row. The width step
                // is in bytes and x is in 4-byte pixels.
                uint pointValue = ((uint*)((int*)((byte*)dstImagePointer + imageWidthStep * point.Y) + point.X))[0];

                int xLeft = point.X - 1;
                int xRight = point.X + 1;
                int yTop = point.Y - 1;
                int yBottom = point.Y + 1;

                int[] xs = new int[] { xLeft, point.X, xRight, xLeft, xRight, xLeft, point.X, xRight };
                int[] ys = new int[] { yTop, yTop, yTop, point.Y, point.Y, yBottom, yBottom, yBottom };

                bool isLeftInImage = (xLeft > -1);
                bool isRightInImage = (xRight < imageWidth);
                bool isTopInImage = (yTop > -1);
                bool isBottomInImage = (yBottom < imageHeight);

                bool[] isInImages = new bool[] {
                isLeftInImage && isTopInImage, isTopInImage, isRightInImage && isTopInImage,
                isLeftInImage,               isRightInImage,
                isLeftInImage & isBottomInImage, isBottomInImage, isRightInImage && isBottomInImage
            };

                for (int i = 0; i < 8; i++)
                {
                    if (isInImages[i])
                    {
                        uint* targetPointer = (uint*)((int*)((byte*)dstImagePointer + imageWidthStep * ys[i]) + xs[i]);
                        uint targetValue = *targetPointer;

                        PointInt targetPoint = new PointInt { X = xs[i], Y = ys[i] };

                        if (targetValue == 0)
                        {
                            *targetPointer = pointValue;
                            setList.Add(targetPoint);
                            setDistReference.Add(targetPoint, dists[i]);
                        }
                        else if (setDistReference.ContainsKey(targetPoint) && setDistReference[targetPoint] >= dists[i])
                        {
                            //pixel値が標準ではない、かつ、現pixel値が最上位または左側
                            if (setDistReference[targetPoint] > dists[i] || (pointValue < targetValue && setDistReference[targetPoint] == dists[i]))
                            {
                                *targetPointer = pointValue;
                            }
                            setDistReference[targetPoint] = dists[i];
                        }
                    }
                }
            }

            return setList;
        }

        /// <summary>
        /// Get the Lateral Area of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        public double[] GetLateralarea(IImageData imgLabel)
        {
            GetLateralarea(imgLabel, out double[] lateralarea);
            return lateralarea;
        }

        /// <summary>
        /// Get the Lateral Area of each object in the binary image (ImageType == F32).
        /// </summary>
        /// <param name="imgLabel">Input binary image.</param>
        /// <param name="lateralarea">Lateral area of each image object.</param>
        public void GetLateralarea(IImageData imgLabel, out double[] lateralarea)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", nameof(imgLabel));
            // ================================================
            OcvImageData oImg = imgLabel as OcvImageData;
            lateralarea = new double[oImg.ZstackLink.Count];
            if (oImg.ZstackLink != null)
            {
                // GetLateralarea
                for (int objID = 0; objID < oImg.ZstackLink.Count; objID++)
                {
                    // Each slice's contour perimeter is treated as a band one slice thick.
                    // Perimeters 10 and 12 with pixelRate.Z 2 give 44.
                    lateralarea[objID] = pixelRate.Z * GetObjectContlength(oImg.ZContourPolygon.Values[objID]);
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", nameof(imgLabel));
            }
        }

        /// <summary>
        /// 3次元画像の骨格構造の端点を抽出する。
        /// </summary>
        /// <param name="src">入力画像(BorderConstant.Zero)</param>
        /// <returns>端点の情報を持つ画像</returns>
        public IImageData OneConnectivityPoint3D(IImageData src)
        {
            IImageData dst = CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            try
            {
                OneConnectivityPoint3D(src, dst);
            }
            catch (AbortedException e)
            {
                // The new dst is released only for AbortedException, before it is rethrown.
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
            if (src == null || src.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "src");
            if (dst == null || dst.Type != ImageType.U8) throw new ArgumentException("Invalid Parameter", "dst");

            //入力画像の周囲に境界を付加した画像
            IImageData binSrc = CreateIImageData(ImageType.U8, src.Width + 2, src.Height + 2, src.NumImages + 2);
            try
            {
                ConvertBinaryImageWithBoundaryZero(src, binSrc);

                var iplimage = (binSrc as OcvImageData).OImage.First();
                int width = iplimage.WidthStep;

                // WidthStep is passed so that the neighbour offsets in constParam follow the row
                // stride of the bordered image.
                ConstParamInSequentialSkeleton constParam = new ConstParamInSequentialSkeleton(width, 1);

                // A connectivity number of exactly 1 marks end points.
                Func<int, bool> judge = (x) => x == 1;

                ExtractPoints(binSrc, dst, ref constParam, judge);
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
            finally
            {
                // The temporary bordered copy is always released, whether the run finishes or is
                // aborted.
                ReleaseIImageData(binSrc);
            }
        }

        /// <summary>
        /// 3次元画像の骨格構造の分岐点を抽出する。
        /// </summary>
        /// <param name="src">入力画像(BorderConstant.Zero)</param>
        /// <returns>分岐点の情報を持つ画像</returns>
        public IImageData ThreeOrMoreConnectivityPoint3D(IImageData src)
        {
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

                // A connectivity number of 3 or more marks junctions.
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
        /// Sums the closed XY perimeter of every slice contour in physical units, ignoring Z in
        /// distances. A slice with fewer than two points adds 0.
        /// </summary>
        private double GetObjectContlength(SortedList<LabelInfo, List<Point>> zContourPolygon)
        {
            double contlen = 0;
            for (int z = 0; z < zContourPolygon.Count; z++)
            {
                List<Point> _zcontPoly = ConvertZPolygonToZPolygonPixelRate(zContourPolygon.Values[z]);
                double _tmpCor = 0;
                if (_zcontPoly.Count > 1)
                {
                    for (int i = 0; i < _zcontPoly.Count - 1; i++)
                    {
                        var p1 = _zcontPoly[i];
                        var p2 = _zcontPoly[i + 1];
                        var sqDist = (p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y);
                        _tmpCor += Math.Sqrt(sqDist);
                    }
                    // Closing edge from the last point back to the first. A two-point contour
                    // therefore counts its segment twice.
                    var p3 = _zcontPoly[_zcontPoly.Count - 1];
                    var p4 = _zcontPoly[0];
                    var sqDist2 = (p3.X - p4.X) * (p3.X - p4.X) + (p3.Y - p4.Y) * (p3.Y - p4.Y);
                    _tmpCor += Math.Sqrt(sqDist2);
                }
                contlen += _tmpCor;
            }
            return contlen;
        }

        /// <summary>
        /// Writes 255 where a foreground voxel's connectivity number passes judge, and 0 everywhere
        /// else. src must already carry the one-voxel zero border, and dst has the unbordered size,
        /// so source plane cnt, row i, column j maps to dst plane cnt-1, row i-1, column j-1.
        /// Reading the neighbours of border voxels would go outside the planes, so the loops stay
        /// inside the border.
        /// </summary>
        private unsafe void ExtractPoints(IImageData src, IImageData dst, ref ConstParamInSequentialSkeleton constParam, Func<int, bool> judge)
        {
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            int srcWidth = o_src.OImage.First().Width;
            int srcHeight = o_src.OImage.First().Height;
            int srcWidthStep = o_src.OImage.First().WidthStep;
            int dstWidthStep = o_dst.OImage.First().WidthStep;

            // Each thread gets its own 27-cell buffer, because threads run at the same time and
            // must never share one.
            int[][] binNeighborList = new int[numThread][];
            for (int i = 0; i < numThread; ++i)
            {
                binNeighborList[i] = new int[27];
            }

            int fromInclusive = 1;
            // This is the number of interior rows, srcHeight-2. Example: srcHeight 12 with 4
            // threads gives numJob 10. The threads then take rows 1-2, 3-5, 6-7 and 8-10. The
            // integer split covers every row exactly once, even when numJob does not divide
            // evenly.
            int numJob = srcHeight - 1 - fromInclusive;

            {
                int[] neighbor9 = constParam.neighbor9;
                int[] S = constParam.S;
                int[] SL = constParam.SL;

                // Planes are processed one after another, and inside each plane the rows run in
                // parallel. The first and last planes are the zero border, so they only act as
                // neighbours.
                for (int cnt = 1; cnt < o_src.NumImages - 1; cnt++)
                {
                    // The second lambda reports isStoping, which lets the run be cancelled between
                    // planes.
                    ParallelFor(0, numThread, numThread, () => this.isStoping, threadID =>
                    {
                        int fromInclusiveInThread = fromInclusive + (numJob * threadID) / numThread;
                        int toExclusiveInThread = fromInclusive + (numJob * (threadID + 1)) / numThread;

                        int[] __binNeighborList = binNeighborList[threadID];

                        // srcPlane のポインタ
                        int planeOffsetInSrcImageData = srcWidthStep * fromInclusiveInThread;
                        // srcc is the previous plane and srcn the next. All three pointers move
                        // together, so the same offset addresses the same column and row in each
                        // plane.
                        byte* srcc = o_src.OImage[cnt - 1].ImageDataPtr + planeOffsetInSrcImageData;
                        byte* srcCur = o_src.OImage[cnt].ImageDataPtr + planeOffsetInSrcImageData;
                        byte* srcn = o_src.OImage[cnt + 1].ImageDataPtr + planeOffsetInSrcImageData;

                        // dstPlane のポインタ
                        int planeOffsetInDstImageData = dstWidthStep * (fromInclusiveInThread - 1);
                        byte* dstrow = o_dst.OImage[cnt - 1].ImageDataPtr + planeOffsetInDstImageData;
                        for (int i = fromInclusiveInThread; i < toExclusiveInThread; i++)
                        {
                            byte* _srcc = srcc;
                            byte* _src = srcCur;
                            byte* _srcn = srcn;

                            byte* _dstrow = dstrow;

                            // This skips the left border column. The dst row has no border column,
                            // so it does not advance.
                            _srcc++;
                            _src++;
                            _srcn++;

                            for (int j = 1; j < srcWidth - 1; j++)
                            {
                                // Background voxels are written as 0 without building a
                                // neighbourhood.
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
                                        for (int l = 0; l < 9; l++)
                                        {
                                            *bnc = ((_srcc[*_neighbor9]) > 0) ? 1 : 0;
                                            *bnp = ((_src[*_neighbor9]) > 0) ? 1 : 0;
                                            *bnn = ((_srcn[*_neighbor9]) > 0) ? 1 : 0;
                                            bnc++; bnp++; bnn++; _neighbor9++;
                                        }
                                    }

                                    int bn = 0;
                                    // The same computation as CalculateNumberOfConnects(int[],
                                    // ref), written inline here to avoid a call per voxel.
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
                                        bn += (*binNeighborPtr) * (1 - CN0) + (*bnPtr) * (1 - CN18);

                                        int* _slPtr;
                                        for (k = 0, _slPtr = slPtr; k < 4; k++, _slPtr += 3)
                                        {
                                            CN0 = (*binNeighborPtr) * binNeighborPtr[*_slPtr] * binNeighborPtr[_slPtr[1]] * binNeighborPtr[_slPtr[2]];
                                            CN18 = (*bnPtr) * bnPtr[*_slPtr] * bnPtr[_slPtr[1]] * bnPtr[_slPtr[2]];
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
        /// Makes dst the source volume with one zero voxel added on every side. dst must be 2
        /// larger than src in width, height and plane count. Values are copied as they are, not
        /// binarised, and later stages test them only for &gt; 0.
        /// </summary>
        private unsafe void ConvertBinaryImageWithBoundaryZero(IImageData src, IImageData dst)
        {
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // These two planes are the front and back border. The remaining planes are zeroed on
            // their edges below.
            o_dst.OImage.First().SetZero();
            o_dst.OImage.Last().SetZero();

            for (int cnt = 1; cnt < o_dst.NumImages - 1; cnt++)
            {
                int w = o_dst.OImage[cnt].Width;
                int h = o_dst.OImage[cnt].Height;
                // The row stride of the first plane is used for every plane, so all planes are
                // assumed to share one layout.
                int dstWidthStep = o_dst.OImage.First().WidthStep;
                int srcWidthStep = o_src.OImage.First().WidthStep;

                byte* dstrow0 = o_dst.OImage[cnt].ImageDataPtr;//row top
                byte* dstrow1 = o_dst.OImage[cnt].ImageDataPtr + dstWidthStep * (h - 1);//row bottom
                for (int i = 0; i < w; ++i)
                {
                    *(dstrow0) = *(dstrow1) = 0;
                    ++dstrow0;
                    ++dstrow1;
                }
                for (int i = 1; i < h - 1; i++)
                {
                    // Source plane cnt-1, row i-1 fills the interior of destination plane cnt, row
                    // i, shifted one column to the right.
                    byte* srcrow = o_src.OImage[cnt - 1].ImageDataPtr + srcWidthStep * (i - 1);
                    dstrow1 = o_dst.OImage[cnt].ImageDataPtr + dstWidthStep * i;
                    *dstrow1 = 0;//row left
                    ++dstrow1;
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


}
}
