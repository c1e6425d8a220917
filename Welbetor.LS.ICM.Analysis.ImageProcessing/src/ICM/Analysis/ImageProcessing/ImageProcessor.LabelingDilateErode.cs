/*
 * Builds 3-D connected-component labels over a stack of slices, and grows or shrinks labelled
 * regions slice by slice. LabelingSixConnected first labels slice 0 in a raster pass, then labels
 * each later slice against the one before it. Both passes record label equivalences in a
 * LabelingSixConnectedTable, and every pixel is then rewritten with its aligned representative
 * before features, representative labels and z-stack links are rebuilt. LabelingRoot and
 * LineLabelingBase spread labels from seeded segments through a segment/junction table and paint
 * junction points with the representative most of their labelled segments share. DilateRegion and
 * ErodeRegion copy each slice's blobs into the output, then work outward from, or along, each
 * blob's outer and inner contours. Label images keep raw uint labels in F32 buffers, accessed
 * through pointers and each image's WidthStep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using OpenCvSharp;
using OpenCvSharp.CPlusPlus;
using Welbetor.LS.ICM.Analysis.ImageProcessing;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        #region Labeling

        /// <summary>
        /// Marks as seeded every label that lies under a nonzero root pixel. img holds 4-byte uint
        /// labels while root has one byte per pixel, so the two pointers step by different amounts
        /// within a row and each row jumps by its own WidthStep. Labels 0 and uint.MaxValue are
        /// skipped. A label seen for the first time is added to labelingTable, and its SegmentInfo
        /// is flagged IsLabel so that LineLabelingBase treats it as an already-labelled seed.
        /// </summary>
        private unsafe void LabelingRoot(OcvImageData img, OcvImageData root, ref SegmentvsJuncPointTable table, ref LabelingSixConnectedTable labelingTable)
        {
            var nodes = table.SegInfo;

            int width = img.Width;
            int height = img.Height;
            int count = img.NumImages;

            // Row strides are read from the first slice and reused for every slice, so all slices
            // of one image are addressed with a single row layout.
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
                        if (*rootLine > 0 && *srcLine != 0 && *srcLine != uint.MaxValue)
                        {
                            // The RepLabel check means a label met at many pixels is added to the
                            // table only once.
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
                                // A label with no SegmentInfo gets one with an empty point list,
                                // so it counts as labelled but reaches no junction points in
                                // LineLabelingBase.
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
                    // The step is in bytes, so row padding is skipped; the cast to byte* keeps the
                    // uint pointer arithmetic from scaling it by four.
                    srcImagePointer = (byte*)srcImagePointer + imageStep;
                    rootImagePointer = (byte*)rootImagePointer + rootStep;
                }
            }
        }

        /// <summary>
        /// Spreads representative labels outward from the seeded segments through shared junction
        /// points, then paints each junction point into dst. Segments flagged IsLabel seed a
        /// breadth-first queue. Each dequeued segment takes its representative from the labelled
        /// partner it is paired with at one of its points, or else from the representative most
        /// common among the labelled segments touching its points, and then becomes labelled
        /// itself.
        /// </summary>
        private unsafe void LineLabelingBase(List<IplImage> dst, SegmentvsJuncPointTable table, ref LabelingSixConnectedTable labelingTable, out uint maxLabelIndex)
        {
            var pointInfos = table.PointInfo;
            var nodes = table.SegInfo;

            Queue<uint> labelQueue = new Queue<uint>();

            uint[] linkedLabels = new uint[labelingTable.LinkLabel.Keys.Count];
            linkedLabels = labelingTable.LinkLabel.Keys.ToArray<uint>();
            // After sorting, the smallest linked label comes first and the loop starts at index 1,
            // so that label never seeds the queue.
            Array.Sort<uint>(linkedLabels);

            for (int i = 1; i < linkedLabels.Length; i++)
            {
                uint label = linkedLabels[i];

                foreach (var point in nodes[label].PointList)
                {
                    foreach (var labelForPoint in pointInfos[point].SegLabel)
                    {
                        // A segment is enqueued only when it is neither labelled nor queued, and
                        // IsInQueue is set at once, so each segment enters the queue at most once
                        // however many points it shares.
                        if (labelForPoint != 0 && !(nodes[labelForPoint].IsLabel || nodes[labelForPoint].IsInQueue))
                        {
                            labelQueue.Enqueue(labelForPoint);
                            nodes[labelForPoint].IsInQueue = true;
                        }
                    }
                }
            }

            // Reused for each dequeued segment to count how many touching labelled segments map to
            // each representative.
            Dictionary<uint, int> neighborLabels = new Dictionary<uint, int>();

            while (labelQueue.Count > 0)
            {
                // neighborLabel keeps the paired segment's label once a labelled partner is found
                // and stays 0 otherwise, in which case the vote below decides.
                uint neighborLabel = 0;
                neighborLabels.Clear();

                uint targetLabel = labelQueue.Dequeue();

                // SegmentInfo is a class, since its properties are set through the dictionary
                // indexer, so setting IsLabel on this variable at the end updates the table entry
                // itself.
                SegmentvsJuncPointTable.SegmentInfo targetNodeInfo = nodes[targetLabel];

                foreach (var point in targetNodeInfo.PointList)
                {
                    // The code reads SegLabel as adjacent pairs (0,1), (2,3) and so on: the
                    // partner of entry i is entry i+1 when i is even and entry i-1 when i is odd.
                    uint[] LabelForPointList = pointInfos[point].SegLabel;

                    for (int i = 0; i < LabelForPointList.Length; i++)
                    {
                        uint labelForPoint = LabelForPointList[i];

                        if (labelForPoint != 0)
                        {
                            if (targetLabel == labelForPoint)
                            {
                                // Once a labelled partner has been found, later occurrences of the
                                // target are ignored. An unlabelled partner resets the value to 0,
                                // so a later point can still supply one.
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
                                // Votes are counted per representative rather than per raw label,
                                // so segments that are already merged in labelingTable count
                                // together.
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
                                // Unlabelled segments that are not yet queued and are reached
                                // through a point are queued, so the spread continues to every
                                // segment connected through junctions.
                                labelQueue.Enqueue(labelForPoint);
                                nodes[labelForPoint].IsInQueue = true;
                            }
                        }
                    }
                }

                // Fallback vote: the representative with the highest count wins, and the strict
                // comparison keeps the first one met in dictionary order on a tie. For counts
                // {4:2, 9:3} the result is 9. With no labelled neighbours the dictionary is empty,
                // the starting key 0 is kept, and the segment is linked to 0.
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

                // The target is registered and then linked to the chosen label. Setting IsLabel
                // afterwards lets later queue entries pair with it or vote for its representative.
                labelingTable.Add(targetLabel);
                labelingTable.Update(targetLabel, neighborLabel);
                targetNodeInfo.IsLabel = true;
            }

            // Second phase: each junction point is written with the representative held by most of
            // the labelled segments through it. Points with no labelled segment are not written.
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
                    // Picks the most frequent representative, keeping the first one in dictionary
                    // order on a tie. It is written as a raw uint into slice z at (x, y), with the
                    // row found through dst[0]'s WidthStep.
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

            // The painted representatives are then mapped through the aligned table in place.
            RelabelInLineLabelingBase(dst, ref labelingTable, out maxLabelIndex);
        }

        /// <summary>
        /// Rewrites every pixel of every dst slice in place with its entry in RepLabel after
        /// AlignRepLabel has run on the table.
        /// </summary>
        private unsafe void RelabelInLineLabelingBase(List<IplImage> dst, ref LabelingSixConnectedTable labelingTable, out uint maxLabelIndex)
        {
            int width = dst[0].Width;
            int height = dst[0].Height;
            int count = dst.Count;
            int dstStep = dst[0].WidthStep;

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
                        // TryGetValue is used instead of the indexer, so a pixel value missing
                        // from RepLabel is cleared to 0 rather than throwing. The remap in
                        // LabelingSixConnectedBase differs here.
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

            // maxLabelIndex is one less than the number of LinkLabel entries; with 5 entries it is
            // 4.
            maxLabelIndex = (uint)(labelingTable.LinkLabel.Count - 1);
        }

        /// <summary>
        /// Allocates an F32 result with the source's size and slice count. On AbortedException the
        /// buffer is released before the exception is rethrown; other exceptions pass through
        /// without that release.
        /// </summary>
        public IImageData LabelingSixConnected(IImageData src)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                LabelingSixConnected(src, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// Requires a U8 source, where any nonzero byte counts as foreground, and an F32
        /// destination that receives uint labels. After labelling, each id from 1 to maxLabelIndex
        /// gets an empty LabelInfo list. CreateFeature2DFromIplImageWithIndex fills these lists
        /// from the labelled image, and representative labels and z-stack links are then set from
        /// them.
        /// </summary>
        public void LabelingSixConnected(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.U8)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            OcvImageData srcOData = src as OcvImageData;
            OcvImageData dstOData = dst as OcvImageData;

            try
            {
                uint maxLabelIndex;
                LabelingSixConnectedBase(srcOData.OImage, dstOData.OImage, out maxLabelIndex);

                dstOData.Feature2D = new OcvImageDataFeature2D();
                var allLabelInfoList = new Dictionary<uint, List<LabelInfo>>();
                // With maxLabelIndex 3 the keys are 1, 2 and 3; id 0 gets no list.
                for (uint i = 1; i < maxLabelIndex + 1; i++)
                {
                    allLabelInfoList[i] = new List<LabelInfo>();
                }

                CreateFeature2DFromIplImageWithIndex(ref dstOData, ref allLabelInfoList);

                // Both collections are replaced with empty ones before SetRepLabelAndZstackLink
                // fills them, so anything an earlier run left on the same dst is dropped.
                dstOData.RepLabel = new SortedList<LabelInfo, LabelInfo>();
                dstOData.ZstackLink = new SortedList<LabelInfo, List<LabelInfo>>();

                SetRepLabelAndZstackLink(ref dstOData, allLabelInfoList);
            }
            catch (AbortedException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Two-pass labelling. The 2-D pass labels slice 0, and the 3-D pass labels slices 1 onward
        /// against the slice before. Both draw new ids from the shared counter and record
        /// equivalences in table. AlignRepLabel then runs, and every pixel of every slice is
        /// replaced through RepLabel.
        /// </summary>
        private unsafe void LabelingSixConnectedBase(List<IplImage> src, List<IplImage> dst, out uint maxLabelIndex)
        {
            LabelingSixConnectedTable table = new LabelingSixConnectedTable();

            // label holds the last id handed out and starts at 0, so the first foreground pixel
            // gets 1. The same counter continues into the 3-D pass, so ids stay unique across
            // slices.
            uint label = 0;
            LabelingSixConnectedBase2D(src, dst, ref label, ref table);
            LabelingSixConnectedBase3D(src, dst, ref label, ref table);

            int width = src[0].Width;
            int height = src[0].Height;
            int count = src.Count;
            int srcStep = src[0].WidthStep;
            int dstStep = dst[0].WidthStep;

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

                    // Every pixel, 0 included, goes through the Dictionary indexer, which throws
                    // KeyNotFoundException for any value that has no entry in RepLabel.
                    for (int x = 0; x < width; x++)
                    {
                        *dstLine = repLabels[*dstLine];

                        dstLine++;
                    }
                    dstImagePointer = (byte*)dstImagePointer + dstStep;
                }
            }

            maxLabelIndex = (uint)(table.LinkLabel.Count - 1);
        }

        /// <summary>
        /// Labels slice 0 only, in raster order, looking at the left and upper neighbours, which is
        /// 4-connectivity within the plane. A foreground pixel copies the label above if there is
        /// one, else the label to its left, else it takes a new id. When both neighbours are
        /// labelled, they are recorded as equivalent in table. Background pixels are written as 0.
        /// </summary>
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
            // The first pixel has no left or upper neighbour, so it either starts a new label or
            // becomes 0.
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
            // Row 0 has no upper row, so only the left neighbour can pass a label on, and a
            // horizontal run of foreground pixels shares one id.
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

            for (int y = 1; y < height; y++)
            {
                // 前ラインの処理をポインタで行うためにポインタを更新する。

                srcImagePointer = (byte*)srcImagePointer + srcStep;
                // nextDstLine is taken before dstImagePointer advances, so despite its name it
                // points at the row just finished, the row above the current one.
                nextDstLine = (uint*)dstImagePointer;
                dstImagePointer = (byte*)dstImagePointer + dstStep;

                srcLine = srcImagePointer;
                dstLine = (uint*)(dstImagePointer);
                // Column 0 has no left neighbour, so it copies the label above or starts a new
                // one.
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
                        // The label above takes precedence over the label to the left.
                        if (*nextDstLine != 0)
                        {
                            *dstLine = *nextDstLine;
                            // When the left pixel is also labelled, the two ids meet here and are
                            // linked. For example, with 0 above-left, 5 above and 7 to the left, 5
                            // is copied and Update(5, 7) runs. The link is skipped when the
                            // upper-left pixel is foreground, because left and above both touch
                            // that pixel and have already been joined through it.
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

        /// <summary>
        /// Labels slices 1 onward, each against the slice before it, which already holds ids from
        /// this pass or from the 2-D pass. The candidates are the same pixel in the previous slice,
        /// the pixel above and the pixel to the left, in that order of precedence, which gives
        /// 6-connectivity in 3-D. The other labelled candidates are linked to the chosen one in
        /// table, unless a foreground pixel that touches both already joins them.
        /// </summary>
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

            for (int z = 1; z < count; z++)
            {
                // 前ラインの処理をポインタで行うためにポインタを更新する。

                srcImagePointer = src[z].ImageDataPtr;
                dstImagePointer = dst[z].ImageDataPtr;
                // prevDstImagePointer walks slice z-1 row by row in step with the current slice,
                // and both slices use dst[0]'s WidthStep.
                prevDstImagePointer = dst[z - 1].ImageDataPtr;

                srcLine = srcImagePointer;
                dstLine = (uint*)dstImagePointer;
                pDstLine = (uint*)prevDstImagePointer;

                // Pixel (0,0) of a slice can only inherit from the same pixel of the previous
                // slice.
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
                // Row 0: the previous slice takes precedence, then the left pixel. The link
                // between those two is skipped when the left pixel's counterpart in the previous
                // slice is foreground, since that pixel touches both.
                for (int x = 1; x < width; x++)
                {
                    srcLine++;
                    prevDstLine = dstLine;
                    dstLine++;
                    pPrevDstLine = pDstLine;
                    pDstLine++;
                    if ((*srcLine) > 0)
                    {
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
                    // As in the 2-D pass, nextDstLine and pNextDstLine end up on the row above, in
                    // the current slice and the previous slice respectively.
                    nextDstLine = (uint*)dstImagePointer;
                    dstImagePointer = (byte*)dstImagePointer + dstStep;
                    pNextDstLine = (uint*)prevDstImagePointer;
                    prevDstImagePointer = (byte*)prevDstImagePointer + dstStep;

                    srcLine = srcImagePointer;
                    dstLine = (uint*)(dstImagePointer);
                    pDstLine = (uint*)(prevDstImagePointer);

                    // Column 0: the previous slice comes first, then the row above. The two are
                    // linked unless the pixel above in the previous slice is foreground, since it
                    // touches both.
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
                            // The previous-slice label wins. The pixel above is linked to it
                            // unless the previous slice's pixel above is foreground. The left
                            // pixel is then linked to the pixel above unless the upper-left pixel
                            // or the previous slice's left pixel is foreground, because either of
                            // those already bridges them.
                            if (*pDstLine != 0)
                            {
                                *dstLine = *pDstLine;
                                if (*nextDstLine != 0)
                                {
                                    if (*pNextDstLine == 0)
                                    {
                                        table.Update(*pDstLine, *nextDstLine);
                                    }
                                    if (*prevDstLine != 0 && *prevNextDstLine == 0 && *pPrevDstLine == 0)
                                    {
                                        table.Update(*nextDstLine, *prevDstLine);
                                    }
                                }
                                else if (*prevDstLine != 0 && *pPrevDstLine == 0)
                                {
                                    // With no pixel above, the left pixel is linked directly to
                                    // the previous-slice label unless the previous slice's left
                                    // pixel, which touches both, is foreground.
                                    table.Update(*pDstLine, *prevDstLine);
                                }
                            }
                            else if (*nextDstLine != 0)
                            {
                                *dstLine = *nextDstLine;
                                // No previous-slice label here: the label above was copied and is
                                // linked to the left one under the same upper-left test as the 2-D
                                // pass.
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
                                // A pixel with none of its three neighbours labelled starts a new
                                // component.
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

        #endregion Labeling

        #region DilateRegion

        /// <summary>
        /// 膨張フィルタ処理
        /// </summary>
        /// <param name="src">処理元データ</param>
        /// <param name="size">マスクサイズ</param>
        /// <returns>処理結果データ</returns>
        public IImageData DilateRegion(IImageData src, int size)
        {
            // Uses the same pattern as LabelingSixConnected(src): allocate, and release only when
            // an AbortedException occurs.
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
            // src is an F32 label image whose Feature2D bounding boxes and contours, and whose
            // ZstackLink keys, are read below. size is the number of one-pixel growth rings and
            // must be at least 1.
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

            // dst's z-stack links start with src's keys and empty lists, and are passed to
            // UpdateZStackLinkLabel once every slice has been processed.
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
                // The stop flag is checked once per slice, so an abort takes effect between slices
                // and leaves dst partly written. The single-argument overload then releases dst.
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

                // src's WidthStep also addresses dst, so the two images are read and written with
                // one row stride.
                int widthStep = oSrc.OImage[n].WidthStep;

                //対象データちゃんと映しておく
                foreach (var label in oSrc.Feature2D.LabelInfoList)
                {
                    // Only the bounding box of each blob on this slice is copied, so pixels
                    // outside every box stay 0. Inside a box every value is copied, including
                    // pixels of other blobs, and uint.MaxValue is stored as 0.
                    if (label.Z == n)
                    {
                        //ラベルが含まれる矩形の範囲だけループするようにしておく
                        uint minX = oSrc.Feature2D.BlobsMinX[label];
                        uint minY = oSrc.Feature2D.BlobsMinY[label];
                        uint maxX = oSrc.Feature2D.BlobsMaxX[label];
                        uint maxY = oSrc.Feature2D.BlobsMaxY[label];
                        for (uint y = minY; y <= maxY; y++)
                        {
                            // linePos is the byte offset of row y, and x * 4 steps across 4-byte
                            // label cells.
                            long linePos = widthStep * y;
                            for (uint x = minX; x <= maxX; x++)
                            {
                                srcLine = (byte*)srcImagePointer + linePos + (x * 4);

                                uint srcLabel = *(uint*)(srcLine);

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
                    // Each DilatePoint call grows the current frontier by one ring of 8-neighbours
                    // and returns only the pixels it newly filled, which become the next frontier.
                    // The loop ends after size rings, or earlier once a ring fills nothing. With
                    // size 3, a blob can grow by up to three pixels in every direction, diagonal
                    // steps included.
                    checkList = this.DilatePoint(checkList, dstImageData, width, height, widthStep);

                    if (checkList.Count == 0)
                    {
                        break;
                    }
                }

                // Runs once the growth of slice n is finished, so it sees that slice's final
                // labels.
                this.UpdateImageData(src, ref dst, n);
            }
            //ZStackLinkの更新
            this.UpdateZStackLinkLabel(ref dst);
        }

        /// <summary>
        /// Builds the starting frontier for dilation: every pixel on the outer contour and on each
        /// inner contour of every blob lying on slice z. The points are kept in a set, so a pixel
        /// shared by two contours appears once.
        /// </summary>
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

        /// <summary>
        /// Turns a contour polygon into pixel positions. Each edge adds its start and its steps
        /// toward its end, but not the end itself, which is the next edge's start; the last vertex
        /// reached is added after the loop. With three or more vertices the loop runs once more to
        /// trace the closing edge from the last vertex back to the first. With exactly two
        /// vertices, only the single edge between them is traced.
        /// </summary>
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

            // For vertices (0,0), (3,0), (3,2), count is 4. The edges add (0,0), (1,0), (2,0),
            // then (3,0), (3,1), and the closing edge from (3,2) adds (3,2), (2,1); (0,0) is added
            // again at the end.
            int count = contourList.Count > 2 ? contourList.Count + 1 : contourList.Count;

            for (int i = 1; i < count; i++)
            {
                Point3D endPoint = contourList[i % contourList.Count];

                // Contour coordinates are doubles truncated with (int) casts.
                int moveX = (int)(endPoint.X - startPoint.X);
                int moveY = (int)(endPoint.Y - startPoint.Y);
                if (moveX == 0 && moveY != 0)
                {
                    //垂直方向に移動
                    int countY = moveY > 0 ? 1 : -1;
                    int x = (int)startPoint.X;
                    int y = (int)startPoint.Y;
                    int endY = (int)endPoint.Y;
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

                    // Both coordinates step together and the walk stops as soon as either reaches
                    // its end, so it covers min(|moveX|, |moveY|) points. A repeated vertex, where
                    // both moves are 0, also lands in this branch and adds nothing.
                    while (x != endX && y != endY)
                    {
                        checkList.Add(new PointInt { X = x, Y = y });
                        x += countX;
                        y += countY;
                    }
                }

                // The next edge starts from the vertex itself, not from where the walk stopped.
                startPoint = endPoint;
            }

            // The last vertex reached is added here, since each edge leaves its end vertex out.
            checkList.Add(new PointInt { X = (int)startPoint.X, Y = (int)startPoint.Y });
        }

        /// <summary>
        /// Grows one ring: each frontier pixel offers its label to those of its 8 neighbours that
        /// lie inside the image. An empty (0) neighbour takes the label and joins the returned
        /// frontier. A neighbour already claimed in this same call can be retaken by a closer
        /// claimant, since the orthogonal step 1 beats the diagonal step √2, or by a smaller label
        /// at equal distance. Pixels filled by earlier calls or by the copy step are never changed,
        /// because setDistReference is created anew for each call.
        /// </summary>
        private unsafe HashSet<PointInt> DilatePoint(HashSet<PointInt> checkPointList, byte* dstImagePointer, int imageWidth, int imageHeight, int imageWidthStep)
        {
            HashSet<PointInt> setList = new HashSet<PointInt>();
            Dictionary<PointInt, double> setDistReference = new Dictionary<PointInt, double>();

            // Step lengths in the same neighbour order as xs and ys: √2 for the four diagonals and
            // 1 for the four edge neighbours.
            double[] dists = new double[]
            {
                1.41421356, 1, 1.41421356,
                1,                     1,
                1.41421356, 1, 1.41421356
            };

            foreach (var point in checkPointList)
            {
                // The label is read fresh for each frontier pixel, so it is the value that pixel
                // kept after the previous ring's tie-breaks.
                uint pointValue = ((uint*)((int*)((byte*)dstImagePointer + imageWidthStep * point.Y) + point.X))[0];

                int xLeft = point.X - 1;
                int xRight = point.X + 1;
                int yTop = point.Y - 1;
                int yBottom = point.Y + 1;

                int[] xs = new int[] { xLeft, point.X, xRight, xLeft, xRight, xLeft, point.X, xRight };
                int[] ys = new int[] { yTop, yTop, yTop, point.Y, point.Y, yBottom, yBottom, yBottom };

                // Neighbours outside the image are masked per side, so pixels on the border only
                // visit the neighbours that exist.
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

                        // Example: label 5 reaches an empty pixel diagonally (√2), and later in
                        // the same call label 7 reaches it orthogonally (1). Since √2 ≥ 1 and 1 <
                        // √2, 7 replaces 5 and the recorded distance becomes 1. Had both arrived
                        // orthogonally, the smaller label 5 would remain, whichever came first.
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

            // Only pixels that were 0 when reached are returned, so the next ring starts from the
            // newly filled band.
            return setList;
        }

        #endregion DilateRegion

        #region ErodeRegion

        /// <summary>
        /// 収縮フィルタ処理
        /// </summary>
        /// <param name="src">処理元データ</param>
        /// <param name="size">マスクサイズ</param>
        /// <returns>処理結果データ</returns>
        public IImageData ErodeRegion(IImageData src, int size)
        {
            // Uses the same pattern as DilateRegion(src, size): allocate, and release only when an
            // AbortedException occurs.
            IImageData dst = this.CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                ErodeRegion(src, size, dst);
            }
            catch (AbortedException ex)
            {
                this.ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// 収縮フィルタ処理
        /// </summary>
        /// <param name="src">処理元データ</param>
        /// <param name="size">マスクサイズ</param>
        /// <param name="dst">処理結果データ</param>
        public unsafe void ErodeRegion(IImageData src, int size, IImageData dst)
        {
            // Has the same input rules as DilateRegion. Here size - 1, rather than a ring count,
            // is passed to the contour walk, so size 1 passes 0.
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

            //実際の処理の為に-1する
            int relaCal = size - 1;

            oDst.RepLabel = new SortedList<LabelInfo, LabelInfo>();

            oDst.ZstackLink = new SortedList<LabelInfo, List<LabelInfo>>();
            foreach (var label in oSrc.ZstackLink)
            {
                //Zスタック同値ラベルも初期化
                oDst.ZstackLink.Add(label.Key, new List<LabelInfo>());
            }

            oDst.Feature2D = new OcvImageDataFeature2D();

            //2次元ローカルパターンで収縮処理する
            for (int n = 0; n < oSrc.NumImages; n++)
            {
                // The stop flag is checked once per slice, as in DilateRegion.
                if (isStoping)
                {
                    throw new AbortedException(System.Reflection.MethodInfo.GetCurrentMethod().Name);
                }

                //ラベル番号が分からない場合みんなダメだから、結果をゼロセットする
                oDst.OImage[n].SetZero();

                byte* srcImagePointer, srcLine;
                byte* dstImagePointer;
                int* dstLine;

                //収縮対象の画像データ
                srcImagePointer = oSrc.OImage[n].ImageDataPtr;

                //処理結果用の画像データ
                dstImagePointer = oDst.OImage[n].ImageDataPtr;

                int widthStep = oSrc.OImage[n].WidthStep;

                //対象データちゃんと映しておく
                foreach (var label in oSrc.Feature2D.LabelInfoList)
                {
                    // Uses the same bounding-box copy as in DilateRegion, with uint.MaxValue
                    // stored as 0.
                    if (label.Z == n)
                    {
                        //ラベルが含まれる矩形の範囲だけループするようにしておく
                        uint minX = oSrc.Feature2D.BlobsMinX[label];
                        uint minY = oSrc.Feature2D.BlobsMinY[label];
                        uint maxX = oSrc.Feature2D.BlobsMaxX[label];
                        uint maxY = oSrc.Feature2D.BlobsMaxY[label];
                        for (uint y = minY; y <= maxY; y++)
                        {
                            long linePos = widthStep * y;
                            for (uint x = minX; x <= maxX; x++)
                            {
                                srcLine = (byte*)srcImagePointer + linePos + (x * 4);

                                uint srcLabel = *(uint*)(srcLine);

                                if (srcLabel == uint.MaxValue)
                                {
                                    srcLabel = 0;
                                }

                                dstLine = (int*)((byte*)dstImagePointer + linePos + (x * 4));

                                *dstLine = (int)srcLabel;
                            }
                        }
                    }
                }

                // Erosion is driven from each blob's outer and inner contours and is bounded by
                // that blob's own box. The label at a contour is read from the unchanged src
                // slice, so pixels already cleared in dst do not affect it.
                foreach (var label in oSrc.Feature2D.LabelInfoList)
                {
                    if (label.Z == n)
                    {
                        int minX = (int)oSrc.Feature2D.BlobsMinX[label];
                        int minY = (int)oSrc.Feature2D.BlobsMinY[label];
                        int maxX = (int)oSrc.Feature2D.BlobsMaxX[label];
                        int maxY = (int)oSrc.Feature2D.BlobsMaxY[label];

                        this.SetErodeFromContourPoints(oSrc.Feature2D.BlobsContourPolygon[label], srcImagePointer, dstImagePointer, width, height, widthStep, relaCal, minX, maxX, minY, maxY);
                        foreach (var internalContour in oSrc.Feature2D.BlobsInternalContourPolygon[label])
                        {
                            this.SetErodeFromContourPoints(internalContour, srcImagePointer, dstImagePointer, width, height, widthStep, relaCal, minX, maxX, minY, maxY);
                        }
                    }
                }

                this.UpdateImageData(src, ref dst, n);
            }
            //ZStackLinkの更新
            this.UpdateZStackLinkLabel(ref dst);
        }

        /// <summary>
        /// Walks one contour the same way SetCheckPointFromContour does, including the extra
        /// closing edge for three or more vertices. Instead of collecting points, it passes each
        /// edge to a vertical, horizontal or diagonal erosion helper, together with the blob's box,
        /// size and the label original. A contour with one vertex just clears that pixel in dst.
        /// </summary>
        private unsafe void SetErodeFromContourPoints(List<Point3D> contourList, byte* srcImagePointer, byte* dstImagePointer, int imageWidth, int imageHeight, int imageWidthStep, int size, int startPointX, int endPointX, int startPointY, int endPointY)
        {
            if (contourList.Count == 0)
            {
                return;
            }

            Point3D startPoint = contourList.First();
            // The first vertex's coordinates are truncated to int and used to read one 4-byte
            // label from the src slice.
            uint original = *((uint*)((int*)((byte*)srcImagePointer + imageWidthStep * (int)startPoint.Y) + (int)startPoint.X));

            if (contourList.Count == 1)
            {
                ((int*)((byte*)dstImagePointer + imageWidthStep * (int)startPoint.Y) + (int)startPoint.X)[0] = 0;
                return;
            }

            // The start vertex is handled once, before any edge is processed.
            this.ErodeRectFromStartPoint(dstImagePointer, imageWidthStep, size, startPointX, endPointX, startPointY, endPointY, startPoint, original);

            int count = contourList.Count > 2 ? contourList.Count + 1 : contourList.Count;

            for (int i = 1; i < count; i++)
            {
                Point3D endPoint = contourList[i % contourList.Count];

                int moveX = (int)(endPoint.X - startPoint.X);
                int moveY = (int)(endPoint.Y - startPoint.Y);
                if (moveX == 0 && moveY != 0)
                {
                    ErodeMoveVertical(dstImagePointer, imageWidthStep, size, startPointX, endPointX, startPointY, endPointY, ref startPoint, original, ref endPoint, moveY);
                }
                else if (moveX != 0 && moveY == 0)
                {
                    ErodeMoveHorizontal(dstImagePointer, imageWidthStep, size, startPointX, endPointX, startPointY, endPointY, ref startPoint, original, ref endPoint, moveX);
                }
                else
                {
                    ErodeMoveDiagonal(srcImagePointer, dstImagePointer, imageWidth, imageHeight, imageWidthStep, size, startPointX, endPointX, startPointY, endPointY, ref startPoint, original, ref endPoint, moveX, moveY);
                }

                // The helpers take endPoint by ref, so the next edge starts from endPoint as the
                // helper left it.
                startPoint = endPoint;
            }
        }

        #endregion ErodeRegion
    }
}
