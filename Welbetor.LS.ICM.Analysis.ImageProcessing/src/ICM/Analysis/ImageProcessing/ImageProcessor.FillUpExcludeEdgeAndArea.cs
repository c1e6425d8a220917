/*
 * Edits and measures label images in which each z slice stores one 32-bit label number per pixel,
 * with 0 and uint.MaxValue treated as non-label. The code keeps three structures aligned with
 * those pixels: Feature2D (per-label bounding boxes, area, coordinate sums and contours), RepLabel
 * (each 2D label mapped to its group's representative) and ZstackLink (each representative mapped
 * to its group). Holes are filled from internal contours. Groups are dropped by a per-group value
 * range, and ExcludeEdge uses this to remove groups that touch the border. A slice is relabelled
 * into connected pieces, and per-group volume and centroids are read out scaled by pixelRate.
 */
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using OpenCvSharp;
using OpenCvSharp.Blob;
using OpenCvSharp.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Media3D;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        #region Private Method
        /// <summary>
        /// Shifts each point by the offsets and truncates it to int, so (12.7, 4.2) with offsets
        /// (10, 4) gives (2, 0). With loopMode the array is one longer and repeats the first point
        /// at the end, closing the polygon. With loopMode on an empty list, reading point3D[0]
        /// throws.
        /// </summary>
        private PointInt[] ConvertContourList(List<Point3D> point3D, int offsetX, int offsetY, bool loopMode)
        {
            int count = loopMode ? point3D.Count + 1 : point3D.Count;
            PointInt[] convertData = new PointInt[count];

            for (int i = 0; i < point3D.Count; i++)
            {
                convertData[i].X = (int)point3D[i].X - offsetX;
                convertData[i].Y = (int)point3D[i].Y - offsetY;
            }

            if (loopMode)
            {
                convertData[count - 1].X = (int)point3D[0].X - offsetX;
                convertData[count - 1].Y = (int)point3D[0].Y - offsetY;
            }

            return convertData;
        }

        /// <summary>
        /// Works in two phases. When labels were removed, it rebuilds LabelInfoList, drops their
        /// features and rewrites each affected ZstackLink group. Then, for each updated label that
        /// still exists, it rebuilds the internal contour from the current pixels inside the
        /// label's bounding box.
        /// </summary>
        private unsafe void UpdateFeature2DInFillUp(ref OcvImageData img,
                                                    List<LabelInfo> updateLabelInfo,
                                                    HashSet<LabelInfo> removedLabelInfo,
                                                    Dictionary<LabelInfo, Tuple<HashSet<LabelInfo>, bool>> removedZStack)
        {
            OcvImageDataFeature2D ocvImgDataFeature2D = img.Feature2D;
            // With nothing removed, LabelInfoList, RepLabel and ZstackLink are left as they are.
            if (removedLabelInfo.Count != 0)
            {
                //update all LabeInfo
                List<LabelInfo> updatedLabelInfo = new List<LabelInfo>(ocvImgDataFeature2D.LabelInfoList.Count - removedLabelInfo.Count);
                // Survivors keep their original order in LabelInfoList.
                for (int i = 0; i < ocvImgDataFeature2D.LabelInfoList.Count; i++)
                {
                    LabelInfo label = ocvImgDataFeature2D.LabelInfoList[i];
                    if (!removedLabelInfo.Contains(label))
                    {
                        updatedLabelInfo.Add(label);
                    }
                }
                ocvImgDataFeature2D.UpdateLabelInfoList(updatedLabelInfo);
                //remove feature
                List<LabelInfo> labelInfos = removedLabelInfo.ToList();
                ocvImgDataFeature2D.RemoveFeature2D(labelInfos);
                //update RepLabel and ZStackLink
                foreach (var item in removedZStack)
                {
                    LabelInfo repLabel = item.Key;
                    HashSet<LabelInfo> removedLabels = item.Value.Item1;

                    List<LabelInfo> updatedLabels = new List<LabelInfo>();
                    // The representative must still be a ZstackLink key, otherwise the indexer
                    // throws KeyNotFoundException.
                    List<LabelInfo> labels = img.ZstackLink[repLabel];
                    for (int i = 0; i < labels.Count; i++)
                    {
                        LabelInfo label = labels[i];
                        if (removedLabels.Contains(label))
                        {
                            // A removed member is also dropped from RepLabel, so no pixel lookup
                            // can reach it any more.
                            img.RepLabel.Remove(label);
                            continue;
                        }
                        updatedLabels.Add(label);
                    }

                    // Item2 set means the representative has to be replaced. The first surviving
                    // member becomes the new key, every survivor is pointed at it, and the old key
                    // is removed. If no member survived, updatedLabels[0] throws.
                    if (item.Value.Item2)
                    {
                        LabelInfo newRepLabel = updatedLabels[0];
                        for (int i = 0; i < updatedLabels.Count; i++)
                        {
                            img.RepLabel[updatedLabels[i]] = newRepLabel;
                        }
                        img.ZstackLink[newRepLabel] = updatedLabels;
                        img.ZstackLink.Remove(repLabel);
                    }
                    else
                    {
                        img.ZstackLink[repLabel] = updatedLabels;
                    }
                }
            }

            //update Feature2DInternalContour
            foreach (var item in updateLabelInfo)
            {
                // A removed label no longer has bounding-box features, so its lookups below would
                // fail.
                if (removedLabelInfo.Contains(item))
                {
                    continue;
                }
                int z = item.Z;
                uint label = item.Label2D;

                uint BMinX = img.Feature2D.BlobsMinX[item];
                uint BMaxX = img.Feature2D.BlobsMaxX[item];
                uint BMinY = img.Feature2D.BlobsMinY[item];
                uint BMaxY = img.Feature2D.BlobsMaxY[item];

                int widthStep = img.OImage[z].WidthStep;
                // Points at the box's top-left pixel, four bytes per pixel. Example: BMinX 10,
                // BMinY 5, widthStep 2048 gives byte offset 5*2048 + 10*4 = 10280.
                byte* pImg = (byte*)img.OImage[z].ImageDataPtr + BMinY * widthStep + BMinX * sizeof(uint);

                using IplImage tmpGray = Cv.CreateImage(new CvSize((int)(BMaxX - BMinX) + 1, (int)(BMaxY - BMinY) + 1), BitDepth.U8, 1);
                int tmpGrayWidth = tmpGray.Width;
                int tmpGrayWidthStep = tmpGray.WidthStep;
                int tmpHeight = tmpGray.Height;
                byte* pTmpGray = tmpGray.ImageDataPtr;

                // Builds an 8-bit mask of the box: 255 where the pixel holds this label, 0 for
                // background and other labels.
                for (int row = 0; row < tmpHeight; row++)
                {
                    uint* pLine = (uint*)pImg;
                    for (int col = 0; col < tmpGrayWidth; col++)
                    {
                        uint pixel = pLine[col];
                        pTmpGray[col] = (pixel == label) ? (byte)255 : (byte)0;
                    }
                    pImg += widthStep;
                    pTmpGray += tmpGrayWidthStep;
                }

                using IplImage tmpLabel = Cv.CreateImage(new CvSize(tmpGrayWidth, tmpHeight), BitDepth.F32, 1);
                CvBlobs blobs = new CvBlobs();
                // Connected-component labelling of the mask. Only the blob numbered 1 is passed
                // on, as the label's region.
                blobs.Label(tmpGray);
                LabelImageRender(blobs, tmpLabel);

                // The box origin is passed so the contour can be placed back in image coordinates.
                img.Feature2D.UpdateEachInternalContour(item, blobs[1], BMinX, BMinY);
            }
        }

        /// <summary>
        /// For each label that has internal contours (holes), paints the hole pixels with the label
        /// number. Each painted pixel adds one to the label's area and its coordinates to the X, Y
        /// and Z sums. The label's contour is then rebuilt from the filled pixels. All changed sums
        /// are written back to Feature2D after the loop over labels.
        /// </summary>
        private unsafe void FillUpInRegion(ref OcvImageData img)
        {
            OcvImageDataFeature2D ocvImgDataFeature2D = img.Feature2D;
            // These dictionaries are incremented per filled pixel and then written back through
            // the Update calls at the end.
            Dictionary<LabelInfo, double> blobsArea = ocvImgDataFeature2D.BlobsArea;
            Dictionary<LabelInfo, double> blobsCentX = ocvImgDataFeature2D.BlobsSumX;
            Dictionary<LabelInfo, double> blobsCentY = ocvImgDataFeature2D.BlobsSumY;
            Dictionary<LabelInfo, double> blobsCentZ = ocvImgDataFeature2D.BlobsSumZ;

            //each label
            for (int label = 0; label < ocvImgDataFeature2D.LabelInfoList.Count; label++)
            {
                LabelInfo labelInfo = ocvImgDataFeature2D.LabelInfoList[label];
                List<List<Point3D>> contour = ocvImgDataFeature2D.BlobsInternalContourPolygon[labelInfo];

                // A label without internal contours has no hole to fill.
                if (contour.Count != 0)
                {
                    int z = labelInfo.Z;
                    uint labelNum = labelInfo.Label2D;

                    uint BMinX = img.Feature2D.BlobsMinX[labelInfo];
                    uint BMaxX = img.Feature2D.BlobsMaxX[labelInfo];
                    uint BMinY = img.Feature2D.BlobsMinY[labelInfo];
                    uint BMaxY = img.Feature2D.BlobsMaxY[labelInfo];

                    int widthStep = img.OImage[z].WidthStep;
                    byte* pImg = (byte*)img.OImage[z].ImageDataPtr + BMinY * widthStep + BMinX * sizeof(uint);
                    byte* pTgtImg = pImg;

                    using IplImage tmpGray = Cv.CreateImage(new CvSize((int)(BMaxX - BMinX) + 1, (int)(BMaxY - BMinY) + 1), BitDepth.U8, 1);
                    int tmpGrayWidth = tmpGray.Width;
                    int tmpGrayWidthStep = tmpGray.WidthStep;
                    int tmpHeight = tmpGray.Height;
                    byte* pTmpGray = tmpGray.ImageDataPtr;

                    #region Fill BG Label
                    //Fill BG Label
                    for (int row = 0; row < tmpHeight; row++)
                    {
                        uint* pLine = (uint*)pTgtImg;
                        for (int col = 0; col < tmpGrayWidth; col++)
                        {
                            uint pixel = pLine[col];
                            // Inverse mask: 255 on pixels that hold no label (0 or uint.MaxValue),
                            // 0 on every labelled pixel. Its connected components inside the box
                            // include each hole enclosed by the label.
                            pTmpGray[col] = (pixel != 0 && pixel != uint.MaxValue) ? (byte)0 : (byte)255;
                        }
                        pTgtImg += widthStep;
                        pTmpGray += tmpGrayWidthStep;
                    }
                    #endregion

                    #region Fill Internal Contour
                    using IplImage tmpLabel = Cv.CreateImage(new CvSize(tmpGrayWidth, tmpHeight), BitDepth.F32, 1);
                    CvBlobs blobs = new CvBlobs();
                    blobs.Label(tmpGray);
                    // tmpLabel is then read as one uint component number per pixel, which the next
                    // loop relies on.
                    LabelImageRender(blobs, tmpLabel);
                    //add contour inner
                    int tmpLabelWidthStep = tmpLabel.WidthStep;
                    byte* pTmpLabel = tmpLabel.ImageDataPtr;

                    for (int i = 0; i < contour.Count; i++)
                    {
                        // The component filled for this contour is the one found one row below the
                        // contour's first point, in box coordinates. Example: point (14, 7) with
                        // BMinX 10 and BMinY 5 reads tmpLabel at column 4, row 3.
                        Point3D firstPoint = contour[i][0];
                        uint firstPointX = (uint)firstPoint.X - BMinX;
                        uint firstPointY = (uint)firstPoint.Y - BMinY + 1;
                        byte* ptmp = pTmpLabel + firstPointY * tmpLabelWidthStep + firstPointX * sizeof(uint);
                        uint tmpLabelNum = *((uint*)ptmp);

                        // The bounding box of that component, in box coordinates, limits the fill
                        // scan.
                        uint minX = (uint)blobs[(int)tmpLabelNum].MinX;
                        uint maxX = (uint)blobs[(int)tmpLabelNum].MaxX;
                        uint minY = (uint)blobs[(int)tmpLabelNum].MinY;
                        uint maxY = (uint)blobs[(int)tmpLabelNum].MaxY;

                        //Caculate in BoundingRect
                        pTgtImg = pImg + minY * widthStep;
                        ptmp = pTmpLabel + minY * tmpLabelWidthStep;

                        for (uint row = minY; row <= maxY; row++)
                        {
                            uint* pLine = (uint*)pTgtImg;
                            uint* tLine = (uint*)ptmp;
                            for (uint col = minX; col <= maxX; col++)
                            {
                                // Only pixels of the chosen component are written, so other
                                // background pieces in the box, such as the area outside the
                                // label, stay unchanged.
                                if (*(uint*)(tLine + col) == tmpLabelNum)
                                {
                                    *(int*)(pLine + col) = (int)labelNum;

                                    // Sums are in image pixel units; col and row here are
                                    // relative to BMinX and BMinY, so the box origin is added.
                                    blobsArea[labelInfo]++;
                                    blobsCentX[labelInfo] += col + BMinX;
                                    blobsCentY[labelInfo] += row + BMinY;
                                    blobsCentZ[labelInfo] += z;
                                }
                            }
                            pTgtImg += widthStep;
                            ptmp += tmpLabelWidthStep;
                        }
                    }
                    #endregion

                    #region Fill region contour
                    // Third pass: a fresh mask of the label after filling, so the rebuilt contour
                    // reflects the filled region.
                    pTgtImg = pImg;
                    pTmpGray = tmpGray.ImageDataPtr;
                    for (int row = 0; row < tmpHeight; row++)
                    {
                        uint* pLine = (uint*)pTgtImg;
                        for (int col = 0; col < tmpGrayWidth; col++)
                        {
                            uint pixel = pLine[col];
                            pTmpGray[col] = (pixel == labelNum) ? (byte)255 : (byte)0;
                        }
                        pTgtImg += widthStep;
                        pTmpGray += tmpGrayWidthStep;
                    }

                    // The labelling is redone on the new mask. tmpLabel is rendered again and
                    // reused.
                    blobs = new CvBlobs();
                    blobs.Label(tmpGray);

                    LabelImageRender(blobs, tmpLabel);
                    ocvImgDataFeature2D.UpdateEachInternalContour(labelInfo, blobs[1], BMinX, BMinY);
                    #endregion
                }
            }

            // Writes the accumulated area and sums back once, after every label has been
            // processed.
            ocvImgDataFeature2D.UpdateArea(blobsArea);
            ocvImgDataFeature2D.UpdateSumX(blobsCentX);
            ocvImgDataFeature2D.UpdateSumY(blobsCentY);
            ocvImgDataFeature2D.UpdateSumZ(blobsCentZ);
        }
        #endregion

        #region Public Method
        /// <summary>
        /// Allocates an F32 image of the same size and slice count and fills it through the
        /// two-argument overload. If that aborts, the new image is released before the exception is
        /// passed on.
        /// </summary>
        public IImageData ExcludeEdge(IImageData src)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);

            try
            {
                ExcludeEdge(src, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }

            return dst;
        }

        /// <summary>
        /// Copies src into dst (pixels of every slice, cloned features, RepLabel and ZstackLink),
        /// then removes from dst every group that reaches any of the four image borders. src itself
        /// is not modified by this method.
        /// </summary>
        public void ExcludeEdge(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            // as gives null for any other IImageData type, which then fails at the first member
            // access.
            OcvImageData ocvSrc = src as OcvImageData;
            OcvImageData ocvDst = dst as OcvImageData;

            #region Copy Image
            for (int z = 0; z < ocvSrc.OImage.Count; z++)
            {
                Cv.Copy(ocvSrc.OImage[z], ocvDst.OImage[z]);
            }
            ocvDst.Feature2D = ocvSrc.Feature2D.Clone();
            ocvDst.RepLabel = new SortedList<LabelInfo, LabelInfo>(ocvSrc.RepLabel);
            // The SortedList constructor copies the entries, but the group lists inside ZstackLink
            // are the same List objects as in src.
            ocvDst.ZstackLink = new SortedList<LabelInfo, List<LabelInfo>>(ocvSrc.ZstackLink);
            #endregion

            // Pixel rate is set to 1 so the edge features are compared in pixel units; it is put
            // back at the end, also when a filter throws.
            Point3D preValue = this.pixelRate;
            try
            {
                // Point3D is a struct, so preValue is an independent copy, and assigning the
                // components changes this.pixelRate in place.
                this.pixelRate.X = 1;
                this.pixelRate.Y = 1;
                this.pixelRate.Z = 1;
                //FILTER 1st EDGE (MIN X)
                var minX = GetMinX(dst);
                // Keeps groups whose minimum X is at least 1, dropping those that touch column 0.
                FilterByFeature(ocvDst, minX, 1, double.MaxValue);
                //FILTER 2nd EDGE (MAX X)
                var maxX = GetMaxX(dst);
                // Keeps groups whose maximum X is at most Width-2. For width 512, a maximum of 511
                // is removed and 510 is kept.
                FilterByFeature(ocvDst, maxX, double.MinValue, dst.Width - 2);
                //FILTER 3rd EDGE (MIN Y)
                var minY = GetMinY(dst);
                FilterByFeature(ocvDst, minY, 1, double.MaxValue);
                //FILTER 4th EDGE (MAX Y)
                var maxY = GetMaxY(dst);
                // Same rule on rows: a maximum Y of Height-1 means the group touches the bottom
                // edge.
                FilterByFeature(ocvDst, maxY, double.MinValue, dst.Height - 2);
            }
            finally
            {
                this.pixelRate = preValue;
            }
        }

        /// <summary>
        /// Relabels slice z of updateImage. Its labels are grouped by representative from source,
        /// and each group's bounding box and pixel count are measured on the current slice pixels.
        /// The slice is then cleared and each group's pixels are split into connected blobs. Each
        /// blob gets a new label number, counting from 1 across the whole slice, and is registered
        /// under the group's representative. Area and sums for the slice are recomputed at the end,
        /// even when source has no labels.
        /// </summary>
        private unsafe void UpdateImageData(IImageData source, ref IImageData updateImage, int z)
        {
            OcvImageData ocvSrc = source as OcvImageData;
            OcvImageData ocvDst = updateImage as OcvImageData;

            int width = ocvSrc.Width;
            int height = ocvSrc.Height;

            //Clear Label Image From Z-stack
            byte* pImage = (byte*)ocvDst.OImage[z].ImageDataPtr;
            int widthStep = ocvDst.OImage[z].WidthStep;

            // With no labels in source, only the final area and sum recomputation runs.
            if (ocvSrc.Feature2D.LabelInfoList.Count != 0)
            {
                Dictionary<LabelInfo, uint[]> boundingRect = new Dictionary<LabelInfo, uint[]>();
                Dictionary<LabelInfo, uint> labelPixelCount = new Dictionary<LabelInfo, uint>();
                Dictionary<LabelInfo, List<uint>> repLabelLink = new Dictionary<LabelInfo, List<uint>>();
                foreach (var item in ocvSrc.Feature2D.LabelInfoList)
                {
                    if (item.Z == z)
                    {
                        // Every label on this slice must be in source.RepLabel. The first label of
                        // a group creates its entry, later labels are only appended to
                        // repLabelLink.
                        LabelInfo repLabel = ocvSrc.RepLabel[item];
                        if (!boundingRect.ContainsKey(repLabel))
                        {
                            //          MinX         MaxX              MinY         MaxY
                            boundingRect.Add(repLabel, new uint[4] { uint.MaxValue, 0, uint.MaxValue, 0 });
                            labelPixelCount.Add(repLabel, 0);
                            repLabelLink.Add(repLabel, new List<uint> { item.Label2D });
                        }
                        else
                        {
                            repLabelLink[repLabel].Add(item.Label2D);
                        }
                    }
                }

                // The box is initialised to MinX/MinY uint.MaxValue and MaxX/MaxY 0, so the first
                // pixel found sets all four values.
                for (uint row = 0; row < height; row++)
                {
                    long rowOffset = widthStep * row;
                    for (uint col = 0; col < width; col++)
                    {
                        uint pixel = *(uint*)(pImage + rowOffset + col * sizeof(uint));
                        if (pixel != 0 && pixel != uint.MaxValue)
                        {
                            // A pixel's label must map to a representative that was registered
                            // above, otherwise this lookup or boundingRect[label] throws.
                            LabelInfo label = ocvSrc.RepLabel[new LabelInfo(z, pixel)];
                            uint[] rect = boundingRect[label];
                            if (rect[0] > col)
                            {
                                rect[0] = col;
                            }
                            if (rect[1] < col)
                            {
                                rect[1] = col;
                            }
                            if (rect[2] > row)
                            {
                                rect[2] = row;
                            }
                            if (rect[3] < row)
                            {
                                rect[3] = row;
                            }
                            labelPixelCount[label]++;
                        }
                    }
                }

                byte* pSrc;
                uint labelNum = 1;
                using IplImage imgSrc = ocvDst.OImage[z].Clone();

                ocvDst.OImage[z].SetZero();
                pSrc = (byte*)imgSrc.ImageDataPtr;

                foreach (var pair in boundingRect)
                {
                    LabelInfo key = pair.Key;
                    // A group with no pixels on this slice still has its initial box, so it is
                    // skipped before any size is derived from it.
                    if (labelPixelCount[key] == 0)
                    {
                        continue;
                    }

                    uint bRectMinX = pair.Value[0];
                    uint bRectMaxX = pair.Value[1];
                    uint bRectMinY = pair.Value[2];
                    uint bRectMaxY = pair.Value[3];

                    // Inclusive bounds: MinX 3 and MaxX 7 give width 5.
                    uint bRectWidth = bRectMaxX - bRectMinX + 1;
                    uint bRectHeight = bRectMaxY - bRectMinY + 1;

                    using IplImage temp1 = Cv.CreateImage(Cv.Size((int)bRectWidth, (int)bRectHeight), BitDepth.F32, 1);
                    temp1.SetZero();

                    byte* pTemp = temp1.ImageDataPtr;
                    int tempWidthStep = temp1.WidthStep;

                    // All member labels of the group are painted 255 into one float image, so
                    // pieces of different members that touch merge into one blob.
                    foreach (var lNum in repLabelLink[key])
                    {
                        for (uint row = bRectMinY; row <= bRectMaxY; row++)
                        {
                            long srcRowOffset = widthStep * row;
                            long tmpRowOffset = tempWidthStep * (row - bRectMinY);
                            for (uint col = bRectMinX; col <= bRectMaxX; col++)
                            {
                                if (*(uint*)(pSrc + srcRowOffset + col * sizeof(uint)) == lNum)
                                {
                                    *(float*)(pTemp + tmpRowOffset + col * sizeof(uint) - bRectMinX * sizeof(uint)) = 255;
                                }
                            }
                        }
                    }

                    using IplImage temp2 = Cv.CreateImage(Cv.Size((int)bRectWidth, (int)bRectHeight), BitDepth.U8, 1);
                    // Converts the float mask to an 8-bit binary image (values above 10 become
                    // 255) for blob labelling.
                    Cv.Threshold(temp1, temp2, 10, 255, ThresholdType.Binary);

                    CvBlobs blobs = new CvBlobs();

                    using IplImage imgGray = Cv.CreateImage(Cv.Size((int)bRectWidth, (int)bRectHeight), BitDepth.F32, 1);
                    blobs.Label(temp2);
                    LabelImageRender(blobs, imgGray);

                    if (blobs.Count > 0)
                    {
                        byte* pGray = imgGray.ImageDataPtr;
                        int grayWidthStep = imgGray.WidthStep;

                        // labelNum is shared by all groups on the slice, so each blob gets a
                        // distinct number. RepLabel.Add throws if (z, labelNum) is already a key,
                        // and ZstackLink must already hold key.
                        foreach (var item in blobs)
                        {
                            LabelInfo updateLabel = new LabelInfo(z, labelNum);
                            labelNum++;
                            ocvDst.RepLabel.Add(updateLabel, key);
                            ocvDst.ZstackLink[key].Add(updateLabel);
                            // The box origin is passed, and the bounds read back right after are
                            // used as image coordinates in the loop.
                            ocvDst.Feature2D.SetBlobFeature(updateLabel, item.Value, bRectMinX, bRectMinY);

                            uint minX = ocvDst.Feature2D.BlobsMinX[updateLabel];
                            uint minY = ocvDst.Feature2D.BlobsMinY[updateLabel];
                            uint maxX = ocvDst.Feature2D.BlobsMaxX[updateLabel];
                            uint maxY = ocvDst.Feature2D.BlobsMaxY[updateLabel];

                            int itemLabel = item.Value.Label;

                            for (uint row = minY; row <= maxY; row++)
                            {
                                uint srcOffset = (uint)widthStep * row;
                                uint pRectOffset = (uint)grayWidthStep * (row - bRectMinY);
                                for (uint col = minX; col <= maxX; col++)
                                {
                                    // Reads the rendered blob number in box coordinates and writes
                                    // the new label into the zeroed slice at image coordinates.
                                    if (*(uint*)(pGray + pRectOffset + col * sizeof(uint) - bRectMinX * sizeof(uint)) == itemLabel)
                                    {
                                        *(int*)(pImage + srcOffset + col * sizeof(uint)) = (int)updateLabel.Label2D;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Area and coordinate sums for the slice come from its final pixels.
            ocvDst.Feature2D.SetAreaSumXYZ(ocvDst.OImage[z], z);
        }

        /// <summary>
        /// Rebuilds ZstackLink without empty groups. When a group no longer contains its own key,
        /// its first member becomes the key and every member is pointed at it in RepLabel. Two
        /// groups ending up with the same key would make Add throw.
        /// </summary>
        private void UpdateZStackLinkLabel(ref IImageData updateImage)
        {
            OcvImageData ocvDst = updateImage as OcvImageData;
            SortedList<LabelInfo, List<LabelInfo>> zstackLink = new();
            foreach (var pair in ocvDst.ZstackLink)
            {
                if (pair.Value.Count > 0)
                {
                    LabelInfo label = pair.Key;
                    if (!pair.Value.Contains(label))
                    {
                        label = pair.Value.First();
                        foreach(var item in pair.Value)
                        {
                            ocvDst.RepLabel[item] = label;
                        }
                    }
                    zstackLink.Add(label, pair.Value);
                }
            }
            ocvDst.ZstackLink = zstackLink;
        }

        /// <summary>
        /// value[i] belongs to the i-th ZstackLink entry, so value must be built in ZstackLink
        /// order. A group is kept when lower &lt;= value[i] &lt;= upper, both ends inclusive.
        /// Otherwise its pixels are zeroed and its features removed. RepLabel, ZstackLink and
        /// LabelInfoList are then rebuilt from the kept groups only, and LabelInfoList follows
        /// group order.
        /// </summary>
        public void FilterByFeature(IImageData imgLabel, double[] value, double lower, double upper)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }
            OcvImageData ocvSrc = imgLabel as OcvImageData;

            SortedList<LabelInfo, LabelInfo> repLabel = ocvSrc.RepLabel;
            SortedList<LabelInfo, List<LabelInfo>> zStackLink = ocvSrc.ZstackLink;
            OcvImageDataFeature2D imgFeature2D = ocvSrc.Feature2D;

            
            Dictionary<LabelInfo, LabelInfo> tmpRepLabel = new Dictionary<LabelInfo, LabelInfo>(repLabel.Count);
            SortedList<LabelInfo, List<LabelInfo>> tmpZStackLink = new SortedList<LabelInfo, List<LabelInfo>>(zStackLink.Count);
            List<LabelInfo> tmpLabelInfoList = new List<LabelInfo>(imgFeature2D.LabelInfoList.Count);
            // One keep flag per group index, handed to UpdateFeature3D once the loop is done.
            bool[] updateFeature3D = new bool[value.Length];

            for (int i = 0; i < value.Length; i++)
            {
                // Checked before each group. An abort leaves the erasures already made, while
                // RepLabel and ZstackLink are still the old ones.
                if (isStoping)
                {
                    throw new AbortedException(MethodBase.GetCurrentMethod().Name);
                }

                if (lower <= value[i] && value[i] <= upper)
                {
                    tmpZStackLink.Add(zStackLink.Keys[i], zStackLink.Values[i]);
                    foreach (var item in zStackLink.Values[i])
                    {
                        // Add throws if a label appears in two kept groups.
                        tmpRepLabel.Add(item, zStackLink.Keys[i]);
                        tmpLabelInfoList.Add(item);
                    }
                    updateFeature3D[i] = true;
                }
                else
                {
                    // The pixels must be erased before the features are removed, because
                    // RemoveLabelImage reads each member's bounding box from Feature2D.
                    RemoveLabelImage(ref ocvSrc, i);
                    //remove features
                    imgFeature2D.RemoveFeature2D(zStackLink.Values[i]);
                    updateFeature3D[i] = false;
                }
            }
            ocvSrc.UpdateFeature3D(updateFeature3D);

            ocvSrc.RepLabel = new SortedList<LabelInfo, LabelInfo>(tmpRepLabel);
            ocvSrc.ZstackLink = tmpZStackLink;
            ocvSrc.Feature2D.UpdateLabelInfoList(tmpLabelInfoList);
        }

        /// <summary>
        /// Zeroes, on its own slice, every pixel of each label in group index, scanning only that
        /// label's bounding box. Other labels inside the box are left alone.
        /// </summary>
        private unsafe void RemoveLabelImage(ref OcvImageData img, int index)
        {
            List<LabelInfo> labelGroup = img.ZstackLink.Values[index];
            for (int i = 0; i < labelGroup.Count; i++)
            {
                LabelInfo labelInfo = labelGroup[i];
                int z = labelInfo.Z;
                uint label = labelInfo.Label2D;

                uint BMinX = img.Feature2D.BlobsMinX[labelInfo];
                uint BMaxX = img.Feature2D.BlobsMaxX[labelInfo];
                uint BMinY = img.Feature2D.BlobsMinY[labelInfo];
                uint BMaxY = img.Feature2D.BlobsMaxY[labelInfo];

                int widthStep = img.OImage[z].WidthStep;
                // The row pointer starts at row BMinY. Columns are then indexed absolutely through
                // pLine + col.
                byte* pImg = (byte*)img.OImage[z].ImageDataPtr + BMinY * widthStep;
                for (uint row = BMinY; row <= BMaxY; row++)
                {
                    uint* pLine = (uint*)pImg;
                    for (uint col = BMinX; col <= BMaxX; col++)
                    {
                        if (*(pLine + col) == label)
                        {
                            *(int*)(pLine + col) = 0;
                        }
                    }
                    pImg += widthStep;
                }
            }
        }

        public double[] GetArea(IImageData imgLabel)
        {
            GetArea(imgLabel, out double[] area);
            return area;
        }

        /// <summary>
        /// Only for a single-slice image. pixelRate.Z is set to 1 while the volume is computed, so
        /// the result is pixel count times X times Y. Example: rates 0.5 and 0.5 with 100 pixels
        /// give 25.
        /// </summary>
        public void GetArea(IImageData imgLabel, out double[] area)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }
            if (imgLabel.NumImages != 1)
            {
                throw new ArgumentException("Invalid Parameter (NumImages != 1)", "imgLabel");
            }

            double zScale = pixelRate.Z;
            pixelRate.Z = 1;
            GetVolume(imgLabel, out area);
            // Restores the Z rate for later measurements.
            pixelRate.Z = zScale;
        }

        public double[] GetVolume(IImageData imgLabel)
        {
            GetVolume(imgLabel, out double[] volume);
            return volume;
        }

        /// <summary>
        /// Each group's voxel count in ZVolume is multiplied by the product of the three rates, in
        /// ZVolume's order. Example: rates 0.5, 0.5, 2 and 40 voxels give 20.
        /// </summary>
        public void GetVolume(IImageData imgLabel, out double[] volume)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }
            OcvImageData ocvImg = imgLabel as OcvImageData;

            volume = new double[ocvImg.ZVolume.Count];
            double pixelRateXYZ = pixelRate.X * pixelRate.Y * pixelRate.Z;
            // A null ZstackLink is rejected even though volume has already been allocated.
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

        public double[] GetCentroidX(IImageData imgLabel)
        {
            GetCentroidX(imgLabel, out double[] centroidX);
            return centroidX;
        }

        /// <summary>
        /// X of each group centroid, in ZCentroid order, scaled by pixelRate.X. Example: centroid X
        /// 120 at rate 0.25 gives 30.
        /// </summary>
        public void GetCentroidX(IImageData imgLabel, out double[] centroidX)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }
            OcvImageData ocvImg = imgLabel as OcvImageData;

            centroidX = new double[ocvImg.ZCentroid.Count];
            double pixelRateX = pixelRate.X;
            if (ocvImg.ZstackLink != null)
            {
                for (int i = 0; i < ocvImg.ZCentroid.Count; i++)
                {
                    centroidX[i] = pixelRateX * ocvImg.ZCentroid.Values[i].X;
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", "imgLabel");
            }
        }

        public double[] GetCentroidY(IImageData imgLabel)
        {
            GetCentroidY(imgLabel, out double[] centroidY);
            return centroidY;
        }

        /// <summary>
        /// Same as GetCentroidX, but for the Y component scaled by pixelRate.Y.
        /// </summary>
        public void GetCentroidY(IImageData imgLabel, out double[] centroidY)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }
            OcvImageData ocvImg = imgLabel as OcvImageData;

            centroidY = new double[ocvImg.ZCentroid.Count];
            double pixelRateY = pixelRate.Y;
            if (ocvImg.ZstackLink != null)
            {
                for (int i = 0; i < ocvImg.ZCentroid.Count; i++)
                {
                    centroidY[i] = pixelRateY * ocvImg.ZCentroid.Values[i].Y;
                }
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink == null)", "imgLabel");
            }
        }

        /// <summary>
        /// Delegates to the overload with an out parameter and returns its array.
        /// </summary>
        public double[] GetCentroidZ(IImageData imgLabel)
        {
            GetCentroidZ(imgLabel, out double[] centroidZ);
            return centroidZ;
        }
        #endregion
    }
}
