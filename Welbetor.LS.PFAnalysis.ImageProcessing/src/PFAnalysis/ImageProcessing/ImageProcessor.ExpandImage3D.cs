/*
 * Grows labelled 3D objects through a stack of 32-bit label slices, then splits the result back
 * into per-slice 2D blobs. ExpandImage3D loops over a threshold list. Each time, it thresholds and
 * divides expandArea, then calls ExpandRegion3D, and each result feeds the next round. The
 * candidate builders paint each ZstackLink object into dst with index position+1. They also seed a
 * frontier dictionary keyed by (slice, byte offset within the slice). The expansion loops grow
 * that frontier wave by wave into pixels holding uint.MaxValue; the borderTypeLib value at a pixel
 * picks its neighbour offsets from offsetCashe. CreateFeature2DFromIplImageWithIndex relabels each
 * slice into connected blobs and fills zStack3D, which SetRepLabelAndZstackLink turns into
 * ZstackLink and RepLabel.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

using System.Threading;
using System.Threading.Tasks;

using System.Xml.Linq;

using OpenCvSharp;
using OpenCvSharp.Blob;

using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;


namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        /// <summary>
        /// Paints into dst the 2D blobs of each ZstackLink object i whose labelIndexList[i] is
        /// non-zero, using that value; objects with a zero entry are left untouched. labelIndexList
        /// needs at least ZstackLink.Count entries. Only pixels inside a blob's bounding box that
        /// carry that blob's 2D label in expandArea are written, so other blobs overlapping the box
        /// keep their values.
        /// </summary>
        unsafe private void LabelExpansionArea(OcvImageData expandArea, ref OcvImageData dst, uint[] labelIndexList)
        {
            for (int i = 0; i < expandArea.ZstackLink.Count; ++i)
            {
                uint markedIndex = labelIndexList[i];
                if (markedIndex != 0)
                {
                    for (int j = 0; j < expandArea.ZstackLink.Values[i].Count; ++j)
                    {
                        Welbetor.LS.PFAnalysis.Region.LabelInfo labelInfo = expandArea.ZstackLink.Values[i][j];
                        int z = labelInfo.Z;
                        uint label = labelInfo.Label2D;
                        int minX = (int)expandArea.Feature2D.BlobsMinX[labelInfo];//unit is pixel
                        int maxX = (int)expandArea.Feature2D.BlobsMaxX[labelInfo];//unit is pixel
                        int minY = (int)expandArea.Feature2D.BlobsMinY[labelInfo];//unit is pixel
                        int maxY = (int)expandArea.Feature2D.BlobsMaxY[labelInfo];//unit is pixel
                        uint* ptr = (uint*)expandArea.OImage[z].ImageDataPtr;
                        int* dp = (int*)dst.OImage[z].ImageDataPtr;
                        // Both images are read as 32-bit words; WidthStep is in bytes, so shifting
                        // right by 2 turns it into a row step counted in words.
                        int stride = expandArea.OImage[z].WidthStep >> 2;
                        int dstep = dst.OImage[z].WidthStep >> 2;
                        // Both pointers move to the first row of the bounding box; x then indexes
                        // from the row start, so no column offset is added.
                        ptr += stride * minY;
                        dp += dstep * minY;
                        for (int y = minY; y <= maxY; ++y)
                        {
                            for (int x = minX; x <= maxX; ++x)
                            {
                                if (ptr[x] == label)
                                {
                                    dp[x] = (int)markedIndex;
                                }
                            }
                            ptr += stride;
                            dp += dstep;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Paints each ZstackLink object into dst with index i+1 and seeds candidate with every
        /// pixel on its outer and internal contour polygons in that slice. Positions are set
        /// through the indexer, so where two objects share a contour pixel the later object's index
        /// remains.
        /// </summary>
        unsafe private void CreateFirstExpansionCandidate(OcvImageData src, ref OcvImageData dst, ref Dictionary<Tuple<int, int>, uint> candidate)
        {
            for (int i = 0; i < src.ZstackLink.Count(); ++i)
            {
                // Index is position+1, so no object gets 0, which the Z builders treat as an
                // unowned pixel.
                uint labelIndex = (uint)(i + 1);
                for (int j = 0; j < src.ZstackLink.Values[i].Count(); ++j)
                {
                    Welbetor.LS.PFAnalysis.Region.LabelInfo labelInfo = src.ZstackLink.Values[i][j];
                    int z = labelInfo.Z;
                    uint label = labelInfo.Label2D;
                    int minX = (int)src.Feature2D.BlobsMinX[labelInfo];//unit is pixel
                    int maxX = (int)src.Feature2D.BlobsMaxX[labelInfo];//unit is pixel

                    int minY = (int)src.Feature2D.BlobsMinY[labelInfo];//unit is pixel
                    int maxY = (int)src.Feature2D.BlobsMaxY[labelInfo];//unit is pixel
                    uint* srcPtr = (uint*)src.OImage[z].ImageDataPtr;
                    int* dstPtr = (int*)dst.OImage[z].ImageDataPtr;
                    int stride = src.OImage[z].WidthStep >> 2;
                    int dstep = dst.OImage[z].WidthStep >> 2;
                    srcPtr += stride * minY;
                    dstPtr += dstep * minY;
                    for (int y = minY; y <= maxY; ++y)
                    {
                        for (int x = minX; x <= maxX; ++x)
                        {
                            if (srcPtr[x] == label)
                            {
                                dstPtr[x] = (int)labelIndex;
                            }
                        }
                        srcPtr += stride;
                        dstPtr += dstep;
                    }
                    //create first candidate
                    List<Point3D> contour = src.Feature2D.BlobsContourPolygon[labelInfo];
                    CreateCandidateFromContour(contour, z, src.OImage[z].WidthStep, labelIndex, ref candidate);
                    // Each hole contour of the blob is seeded the same way as the outer contour,
                    // under the same index.
                    foreach (List<Point3D> intContour in src.Feature2D.BlobsInternalContourPolygon[labelInfo])
                    {
                        CreateCandidateFromContour(intContour, z, src.OImage[z].WidthStep, labelIndex, ref candidate);
                    }
                }
            }
        }

        /// <summary>
        /// Adds every pixel along the contour polygon to candidate under key (z, widthStep*y +
        /// 4*x), the byte offset of a 32-bit pixel. With more than two points the first vertex is
        /// appended so the last edge closes the ring; two points give a single segment and one
        /// point only its own pixel. Each edge is walked one pixel at a time by the sign of dx and
        /// dy, and the walk ends when the running offset equals the next vertex's offset.
        /// </summary>
        private void CreateCandidateFromContour(List<Point3D> contour, int z, int widthStep, uint labelIndex, ref Dictionary<Tuple<int, int>, uint> candidate)
        {
            if (contour.Count > 0)
            {
                // Example: widthStep 400 and vertex (2,3) give 400*3 + 4*2 = 1208.
                int ptrDelta = widthStep * (int)contour[0].Y + 4 * (int)contour[0].X;
                candidate[new Tuple<int, int>(z, ptrDelta)] = labelIndex;
                if (contour.Count > 1)
                {
                    var List = contour.Count == 2 ? contour : new List<Point3D>(contour) { contour[0] };
                    for (int ci = 1; ci < List.Count; ++ci)
                    {
                        int ptrRear = widthStep * (int)List[ci].Y + 4 * (int)List[ci].X;
                        Point3D direction = new Point3D();
                        if (List[ci - 1].X == List[ci].X)
                            direction.X = 0;
                        else if (List[ci - 1].X < List[ci].X)
                            direction.X = 1.0;
                        else
                            direction.X = -1.0;
                        if (List[ci - 1].Y == List[ci].Y)
                            direction.Y = 0;
                        else if (List[ci - 1].Y < List[ci].Y)
                            direction.Y = 1.0;
                        else
                            direction.Y = -1.0;
                        // One step in bytes: direction (1,0) gives 4, (0,1) gives widthStep, and
                        // (1,1) gives widthStep+4. From 1208 towards vertex (5,3), the walk visits
                        // 1212, 1216 and 1220, which equals that vertex's offset.
                        int ptrDeltaByDirection = widthStep * (int)direction.Y + 4 * (int)direction.X;
                        // ptrDelta is not reset per edge; it continues from the previous vertex,
                        // which is where this edge starts.
                        do
                        {
                            ptrDelta += ptrDeltaByDirection;
                            candidate[new Tuple<int, int>(z, ptrDelta)] = labelIndex;
                        } while (ptrDelta != ptrRear);
                    }
                }
            }
        }

        /// <summary>
        /// Paints each object's blobs with index i+1, but only over dst pixels that are 0 or
        /// uint.MaxValue, and adds every pixel it paints to candidate. A painted pixel no longer
        /// holds 0 or MaxValue, so one call cannot add the same position twice; Add throws only if
        /// the dictionary passed in already held that position. Pixels already owned by another
        /// index are neither overwritten nor seeded.
        /// </summary>
        unsafe private void CreateFirstExpansionCandidateZ(OcvImageData src, ref OcvImageData dst, ref Dictionary<Tuple<int, int>, uint> candidate)
        {
            for (int i = 0; i < src.ZstackLink.Count(); ++i)
            {
                uint labelIndex = (uint)(i + 1);
                for (int j = 0; j < src.ZstackLink.Values[i].Count(); ++j)
                {
                    Welbetor.LS.PFAnalysis.Region.LabelInfo labelInfo = src.ZstackLink.Values[i][j];
                    int z = labelInfo.Z;
                    uint label = labelInfo.Label2D;
                    int minX = (int)src.Feature2D.BlobsMinX[labelInfo];//unit is pixel
                    int maxX = (int)src.Feature2D.BlobsMaxX[labelInfo];//unit is pixel

                    int minY = (int)src.Feature2D.BlobsMinY[labelInfo];//unit is pixel
                    int maxY = (int)src.Feature2D.BlobsMaxY[labelInfo];//unit is pixel
                    uint* srcPtr = (uint*)src.OImage[z].ImageDataPtr;
                    int* dstPtr = (int*)dst.OImage[z].ImageDataPtr;
                    int stride = src.OImage[z].WidthStep >> 2;
                    int dstep = dst.OImage[z].WidthStep >> 2;
                    // Kept in bytes because candidate keys are byte offsets rather than word
                    // indices.
                    int dstWidthStep = dst.OImage[z].WidthStep;
                    srcPtr += stride * minY;
                    dstPtr += dstep * minY;
                    for (int y = minY; y <= maxY; ++y)
                    {
                        for (int x = minX; x <= maxX; ++x)
                        {
                            uint ipXY = srcPtr[x];
                            uint opXY = (uint)dstPtr[x];
                            if (ipXY == label)
                            {
                                if (opXY == 0 || opXY == uint.MaxValue)
                                {
                                    //create first candidate
                                    dstPtr[x] = (int)labelIndex;
                                    candidate.Add(new Tuple<int, int>(z, dstWidthStep * y + 4 * x), labelIndex);
                                }
                            }
                        }
                        srcPtr += stride;
                        dstPtr += dstep;
                    }
                }
            }
        }

        /// <summary>
        /// Parallel builder that seeds only frontier pixels. The first pass paints each object with
        /// index objID+1 over 0 or MaxValue pixels and records whether anything was painted. The
        /// second pass starts after the first has finished, so dst is stable. It keeps a blob pixel
        /// only if one of its offsetCashe neighbours in dst still holds uint.MaxValue. The incoming
        /// candidate content is discarded and replaced, keeping its comparer.
        /// </summary>
        unsafe private void CreateFirstExpansionCandidateZ(
            OcvImageData src, ref OcvImageData dst,  Dictionary<int, Tuple<int, int>[]> offsetCashe, OcvImageData borderTypeLib,
            ref Dictionary<Tuple<int, int>, uint> candidate)
        {
            // ref parameters cannot be captured by lambdas, so the lambdas work through this local
            // copy.
            var refDst = dst;
            // One flag per object, each written only by the iteration that owns that object, so no
            // locking is needed.
            bool[] labeled = new bool[src.ZstackLink.Count()];

            ParallelFor(
                0,
                src.ZstackLink.Count(),
                numThread,
                () => { return isStoping; },
                (objID) =>
                {
                    labeled[objID] = false;
                    uint labelIndex = (uint)(objID + 1);
                    for (int i = 0; i < src.ZstackLink.Values[objID].Count(); ++i)
                    {
                        Welbetor.LS.PFAnalysis.Region.LabelInfo labelInfo = src.ZstackLink.Values[objID][i];
                        int z = labelInfo.Z;
                        uint label = labelInfo.Label2D;
                        int minX = (int)src.Feature2D.BlobsMinX[labelInfo];//unit is pixel
                        int maxX = (int)src.Feature2D.BlobsMaxX[labelInfo];//unit is pixel

                        int minY = (int)src.Feature2D.BlobsMinY[labelInfo];//unit is pixel
                        int maxY = (int)src.Feature2D.BlobsMaxY[labelInfo];//unit is pixel
                        uint* srcPtr = (uint*)src.OImage[z].ImageDataPtr;
                        int* dstPtr = (int*)refDst.OImage[z].ImageDataPtr;
                        int stride = src.OImage[z].WidthStep >> 2;
                        int dstep = refDst.OImage[z].WidthStep >> 2;
                        srcPtr += stride * minY;
                        dstPtr += dstep * minY;
                        for (int y = minY; y <= maxY; ++y)
                        {
                            for (int x = minX; x <= maxX; ++x)
                            {
                                uint ipXY = srcPtr[x];
                                uint opXY = (uint)dstPtr[x];
                                if (ipXY == label)
                                {
                                    if (opXY == 0 || opXY == uint.MaxValue)
                                    {
                                        //create first candidate
                                        dstPtr[x] = (int)labelIndex;
                                        labeled[objID] = true;
                                    }
                                }
                            }
                            srcPtr += stride;
                            dstPtr += dstep;
                        }
                    }
                });

            // Each object collects into its own dictionary, so parallel iterations never share a
            // writable collection; candidateCount totals their sizes to presize the merged
            // dictionary.
            Dictionary<Tuple<int, int>, uint>[] candidateArray = new Dictionary<Tuple<int, int>, uint>[src.ZstackLink.Count()];
            int candidateCount = 0;
            ParallelFor(
                0,
                src.ZstackLink.Count(),
                numThread,
                () => { return isStoping; },
                (objID) =>
                {
                    candidateArray[objID] = new Dictionary<Tuple<int, int>, uint>();
                    // Objects that painted nothing in the first pass contribute no candidates, but
                    // still get an empty dictionary so the merge loop can enumerate every slot.
                    if (labeled[objID])
                    {
                        uint labelIndex = (uint)(objID + 1);
                        for (int i = 0; i < src.ZstackLink.Values[objID].Count(); ++i)
                        {
                            Welbetor.LS.PFAnalysis.Region.LabelInfo labelInfo = src.ZstackLink.Values[objID][i];
                            int z = labelInfo.Z;
                            uint label = labelInfo.Label2D;
                            int minX = (int)src.Feature2D.BlobsMinX[labelInfo];//unit is pixel
                            int maxX = (int)src.Feature2D.BlobsMaxX[labelInfo];//unit is pixel

                            int minY = (int)src.Feature2D.BlobsMinY[labelInfo];//unit is pixel
                            int maxY = (int)src.Feature2D.BlobsMaxY[labelInfo];//unit is pixel
                            uint* srcPtr = (uint*)src.OImage[z].ImageDataPtr;
                            int* libPtr = (int*)borderTypeLib.OImage[z].ImageDataPtr;

                            int stride = src.OImage[z].WidthStep >> 2;
                            int dstWidthStep = refDst.OImage[z].WidthStep;
                            int blep = borderTypeLib.OImage[z].WidthStep >> 2;
                            srcPtr += stride * minY;
                            libPtr += blep * minY;
                            for (int y = minY; y <= maxY; ++y)
                            {
                                for (int x = minX; x <= maxX; ++x)
                                {
                                    uint ipXY = srcPtr[x];

                                    if (ipXY == label)
                                    {
                                        // The borderTypeLib value at this pixel selects which
                                        // neighbour offsets apply, each given as (slice delta,
                                        // byte delta).
                                        int t = *(libPtr + x);
                                        Tuple<int, int>[] offset = offsetCashe[t];
                                        int ptrStride = dstWidthStep * y + 4 * x;
                                        for (int o = 0; o < offset.Length; ++o)
                                        {
                                            int z2 = z + offset[o].Item1;
                                            int ptrStride2 = ptrStride + offset[o].Item2;
                                            uint ipXY2 = *(uint*)(refDst.OImage[z2].ImageDataPtr + ptrStride2);
                                            // One free neighbour is enough; the break stops the
                                            // search so the pixel is added only once.
                                            if (ipXY2 == uint.MaxValue)
                                            {
                                                candidateArray[objID].Add(new Tuple<int, int>(z, ptrStride), labelIndex);
                                                break;
                                            }
                                        }
                                    }
                                }
                                srcPtr += stride;
                                libPtr += blep;
                            }
                        }
                        // Interlocked because several iterations add to the same counter
                        // concurrently.
                        Interlocked.Add(ref candidateCount, candidateArray[objID].Count);
                    }
                }
            );

            // Merged in object order through the indexer, so if two objects keyed the same
            // position the higher object index remains.
            candidate = new Dictionary<Tuple<int, int>, uint>(candidateCount, candidate.Comparer);
            for (int i = 0; i < src.ZstackLink.Count(); ++i)
            {
                foreach (KeyValuePair<Tuple<int, int>, uint> element in candidateArray[i])
                {
                    candidate[element.Key] = element.Value;
                }
            }
        }

        /// <summary>
        /// Grows labels breadth-first. Each wave collects every uint.MaxValue neighbour of the
        /// current candidates, then writes them all at once and makes them the next candidates.
        /// Because collecting finishes before writing, every pixel of a wave sees the same image,
        /// so enumeration order has no effect. The loop ends when a wave finds no MaxValue
        /// neighbour; each wave turns its pixels from MaxValue into an index, so the free pixels
        /// shrink every wave.
        /// </summary>
        unsafe private void ExpandIplImageWithIndex(ref OcvImageData dst, Dictionary<int, Tuple<int, int>[]> offsetCashe, OcvImageData borderTypeLib, ref Dictionary<Tuple<int, int>, uint> candidate)
        {
            CandidateComparer comparer = new CandidateComparer();

            while (true)
            {
                // Checked once per wave; stopping throws AbortedException and leaves dst partly
                // grown.
                if (isStoping) throw new AbortedException(System.Reflection.MethodBase.GetCurrentMethod().Name);

                Dictionary<Tuple<int, int>, uint> newCandidate = new Dictionary<Tuple<int, int>, uint>(candidate.Count, comparer);

                foreach (KeyValuePair<Tuple<int, int>, uint> element in candidate)
                {
                    Tuple<int, int> pos = element.Key;
                    uint labelIndex = element.Value;

                    int z = pos.Item1;
                    int ptrStride = pos.Item2;
                    int t = *(int*)(borderTypeLib.OImage[z].ImageDataPtr + ptrStride);
                    Tuple<int, int>[] offset = offsetCashe[t];

                    for (int i = 0; i < offset.Length; ++i)
                    {
                        int z2 = z + offset[i].Item1;
                        int ptrStride2 = ptrStride + offset[i].Item2;
                        if (*(uint*)(dst.OImage[z2].ImageDataPtr + ptrStride2) == uint.MaxValue)
                        {
                            Tuple<int, int> key = new Tuple<int, int>(z2, ptrStride2);
                            uint label;
                            // When two labels reach a pixel in the same wave the smaller index
                            // wins, for example 3 and 5 give 3, whatever the dictionary order.
                            if (newCandidate.TryGetValue(key, out label))
                            {
                                if (label > labelIndex)
                                    newCandidate[key] = labelIndex;
                            }
                            else
                                newCandidate.Add(key, labelIndex);
                        }
                    }
                }

                // candidate is by ref, so after the loop the caller holds the last non-empty wave.
                if (newCandidate.Count == 0)
                    break;
                else
                    candidate = newCandidate;

                foreach (KeyValuePair<Tuple<int, int>, uint> element in candidate)
                {
                    Tuple<int, int> pos = element.Key;
                    uint labelIndex = element.Value;
                    int z = pos.Item1;
                    int ptrStride = pos.Item2;
                    *(int*)(dst.OImage[z].ImageDataPtr + ptrStride) = (int)labelIndex;
                }
            }
        }

        /// <summary>
        /// Anisotropic variant of the expansion. Neighbours found each wave are sorted by axis, and
        /// each axis advances only when its accumulated step from GenerateDelta crosses a whole
        /// number. An axis with step 1 grows every wave and one with step 0.5 every second wave.
        /// Released lists are rechecked against dst and merged with the smaller index winning, then
        /// written in parallel.
        /// </summary>
        unsafe private void ExpandIplImageWithIndexUM(ref OcvImageData dst, Dictionary<int, Tuple<int, int>[]> offsetCashe, OcvImageData borderTypeLib, Dictionary<int, int[]> sixNeighbors, ref Dictionary<Tuple<int, int>, uint> candidate)
        {
            var refDst = dst;
            // Per-axis step per wave, at most 1; level holds the running sum per axis.
            Point3D delta = GenerateDelta(dst.NumImages);
            Point3D level = new Point3D(0, 0, 0);

            Queue<List<Tuple<Tuple<int, int>, uint>>> queX = new Queue<List<Tuple<Tuple<int, int>, uint>>>();
            Queue<List<Tuple<Tuple<int, int>, uint>>> queY = new Queue<List<Tuple<Tuple<int, int>, uint>>>();
            Queue<List<Tuple<Tuple<int, int>, uint>>> queZ = new Queue<List<Tuple<Tuple<int, int>, uint>>>();


            CandidateComparer comparer = new CandidateComparer();

            // Maps the direction code from sixNeighbors to an axis list: codes 2 and 3 go to the
            // list queued on queX, 1 and 4 to queY, and 0 and 5 to queZ. A code outside 0 to 5
            // throws KeyNotFoundException.
            Dictionary<int, List<Tuple<Tuple<int, int>, uint>>> dir = new Dictionary<int, List<Tuple<Tuple<int, int>, uint>>>(6);
            List<Tuple<Tuple<int, int>, uint>>[] list = new List<Tuple<Tuple<int, int>, uint>>[3];
            // Shared empty list, used for any axis that is not released this wave.
            List<Tuple<Tuple<int, int>, uint>> dur = new List<Tuple<Tuple<int, int>, uint>>(0);
            while (true)
            {
                if (isStoping)
                    throw new AbortedException(System.Reflection.MethodBase.GetCurrentMethod().Name);

                var newCandidate = new List<Tuple<Tuple<int, int>, uint>>();
                var newCandidate2 = new List<Tuple<Tuple<int, int>, uint>>();
                var newCandidate3 = new List<Tuple<Tuple<int, int>, uint>>();
                dir[3] = newCandidate;
                dir[2] = newCandidate;
                dir[1] = newCandidate2;
                dir[4] = newCandidate2;
                dir[5] = newCandidate3;
                dir[0] = newCandidate3;

                Point3D goal = new Point3D(level.X + delta.X, level.Y + delta.Y, level.Z + delta.Z);

                foreach (KeyValuePair<Tuple<int, int>, uint> element in candidate)
                {
                    Tuple<int, int> pos = element.Key;
                    uint labelIndex = element.Value;

                    int z = pos.Item1;
                    int ptrStride = pos.Item2;
                    int t = *(int*)(borderTypeLib.OImage[z].ImageDataPtr + ptrStride);
                    Tuple<int, int>[] offset = offsetCashe[t];
                    for (int i = 0; i < offset.Length; ++i)
                    {
                        int z2 = z + offset[i].Item1;
                        int ptrStride2 = ptrStride + offset[i].Item2;
                        if (*(uint*)(dst.OImage[z2].ImageDataPtr + ptrStride2) == uint.MaxValue)
                        {
                            Tuple<int, int> p = new Tuple<int, int>(z2, ptrStride2);
                            // sixNeighbors[t] runs parallel to offsetCashe[t], giving the
                            // direction code of the i-th offset.
                            int j = sixNeighbors[t][i];
                            dir[j].Add(new Tuple<Tuple<int, int>, uint>(p, labelIndex));
                        }
                    }
                }
                // An axis with step zero never queues its list, so those neighbours are dropped;
                // GenerateDelta gives a Z step of 0 when there is at most one slice.
                if (delta.X != 0 && newCandidate.Count > 0) queX.Enqueue(newCandidate);
                if (delta.Y != 0 && newCandidate2.Count > 0) queY.Enqueue(newCandidate2);
                if (delta.Z != 0 && newCandidate3.Count > 0) queZ.Enqueue(newCandidate3);
                // An axis releases one queued list when the integer part of goal exceeds that of
                // level by one. With a Y step of 0.5, level 0 to goal 0.5 gives (int)0.5 = 0, so
                // the list waits. Level 0.5 to goal 1.0 gives 1 = 0 + 1, so the list is released.
                list[0] = queX.Count > 0 && (int)goal.X == (int)level.X + 1 ? queX.Dequeue() : dur;
                list[1] = queY.Count > 0 && (int)goal.Y == (int)level.Y + 1 ? queY.Dequeue() : dur;
                list[2] = queZ.Count > 0 && (int)goal.Z == (int)level.Z + 1 ? queZ.Dequeue() : dur;

                var newCandidateSum = new Dictionary<Tuple<int, int>, uint>(
                    list[0].Count + list[1].Count + list[2].Count
                    , comparer);
                for (int j = 0; j < list.Length; ++j)
                {
                    foreach (Tuple<Tuple<int, int>, uint> element in list[j])
                    {
                        Tuple<int, int> pos = element.Item1;
                        uint labelIndex = element.Item2;
                        int z = pos.Item1;
                        int ptrStride = pos.Item2;
                        // Lists may have waited several waves, so a pixel taken meanwhile by
                        // another axis or wave is skipped here.
                        if (*(uint*)(dst.OImage[z].ImageDataPtr + ptrStride) == uint.MaxValue)
                        {
                            uint tmp;
                            if (newCandidateSum.TryGetValue(pos, out tmp) == false || tmp > labelIndex)
                                newCandidateSum[pos] = labelIndex;
                        }
                    }
                }
                // A wave can release nothing while lists are still queued; the loop then continues
                // with an empty candidate set, and only level advances until a queue is released.
                if (newCandidateSum.Count == 0 && queX.Count == 0 && queY.Count == 0 && queZ.Count == 0)
                    break;
                else
                    candidate = newCandidateSum;
                level = goal;
                // Dictionary keys are distinct positions, so each parallel iteration writes a
                // different pixel.
                Parallel.ForEach<KeyValuePair<Tuple<int, int>, uint>>(candidate, (item) =>
               {
                   Tuple<int, int> pos = item.Key;
                   uint labelIndex = item.Value;
                   int z = pos.Item1;
                   int ptrStride = pos.Item2;
                   *(int*)(refDst.OImage[z].ImageDataPtr + ptrStride) = (int)labelIndex;
               }
                    );

            }
        }

        /// <summary>
        /// Sets candidate[ptrIndex] to labelIndex unless it already holds a smaller index, keeping
        /// the minimum label per position, which is the rule the expansion loops apply inline.
        /// </summary>
        unsafe private void UpdateMinimumLabelOfCandidate(Tuple<int, int> ptrIndex, uint labelIndex, ref Dictionary<Tuple<int, int>, uint> candidate)
        {
            uint minimumLabel;
            if (candidate.TryGetValue(ptrIndex, out minimumLabel))
            {
                if (minimumLabel > labelIndex)
                    candidate[ptrIndex] = labelIndex;
            }
            else
            {
                candidate.Add(ptrIndex, labelIndex);
            }
        }


        /// <summary>
        /// Returns a per-axis step: the axis with the smallest pixelRate gets 1, and each other
        /// axis gets the smallest rate divided by its own rate. Axes tied for smallest all get 1.
        /// Example: pixelRate (0.2, 0.4, 1.0) with more than one slice gives (1, 0.5, 0.2). With
        /// depth at most 1, Z is 0 and only X and Y are compared, so (0.2, 0.4) gives (1, 0.5, 0).
        /// </summary>
        Point3D GenerateDelta(int depth)
        {
            // A zero X or Y rate would make the ratios below divide by zero.
            if (pixelRate.X == 0) throw new ArgumentException("Invalid Parameter", "pixelRate.X");
            if (pixelRate.Y == 0) throw new ArgumentException("Invalid Parameter", "pixelRate.Y");
            Point3D point;
            if (depth <= 1)
            {
                //Z方向処理を含まないパターン
                if (pixelRate.X < pixelRate.Y)
                {
                    point = new Point3D(1, pixelRate.X / pixelRate.Y, 0);
                }
                else if (pixelRate.X > pixelRate.Y)
                {
                    point = new Point3D(pixelRate.Y / pixelRate.X, 1, 0);
                }
                else
                {
                    point = new Point3D(1, 1, 0);
                }
            }
            else
            {
                if (pixelRate.X < pixelRate.Y)
                {
                    if (pixelRate.X < pixelRate.Z)
                    {
                        point = new Point3D(1, pixelRate.X / pixelRate.Y, pixelRate.X / pixelRate.Z);
                    }
                    else if (pixelRate.X > pixelRate.Z)
                    {
                        point = new Point3D(pixelRate.Z / pixelRate.X, pixelRate.Z / pixelRate.Y, 1);
                    }
                    else
                    {
                        point = new Point3D(1, pixelRate.Z / pixelRate.Y, 1);
                    }
                }
                else if (pixelRate.X > pixelRate.Y)
                {
                    if (pixelRate.Y < pixelRate.Z)
                    {
                        point = new Point3D(pixelRate.Y / pixelRate.X, 1, pixelRate.Y / pixelRate.Z);
                    }
                    else if (pixelRate.Y > pixelRate.Z)
                    {
                        point = new Point3D(pixelRate.Z / pixelRate.X, pixelRate.Z / pixelRate.Y, 1);
                    }
                    else
                    {
                        point = new Point3D(pixelRate.Y / pixelRate.X, 1, 1);
                    }
                }
                else
                {
                    if (pixelRate.X < pixelRate.Z)
                    {
                        point = new Point3D(1, 1, pixelRate.X / pixelRate.Z);
                    }
                    else if (pixelRate.X > pixelRate.Z)
                    {
                        point = new Point3D(pixelRate.Z / pixelRate.X, pixelRate.Z / pixelRate.Y, 1);
                    }
                    else
                    {
                        point = new Point3D(1, 1, 1);
                    }
                }
            }
            return point;
        }

        /// <summary>
        /// For every slice, finds the bounding box of each index value and relabels the slice into
        /// connected 2D blobs. Each new blob is added to zStack3D under the index it came from.
        /// Each slice's image is replaced during the call, so img.OImage entries change identity.
        /// </summary>
        internal void CreateFeature2DFromIplImageWithIndex(
    ref OcvImageData img, ref Dictionary<uint, List<Welbetor.LS.PFAnalysis.Region.LabelInfo>> zStack3D)
        {
            // 2D　Blob　のフィーチャを計算しつつ再ラベリング。
            for (int z = 0; z < img.NumImages; ++z)
            {
                // 外接矩形を乗っ取る
                Dictionary<uint, MinRect> minRectDic = this.GetMinRectangleOfIndex(img.OImage[z]);
                CreateIplImageWith2DLabel(ref img, z, minRectDic, ref zStack3D);
            }
        }

        // 同じ index で埋められた最小の矩形を返す。
        unsafe private Dictionary<uint, MinRect> GetMinRectangleOfIndex(IplImage img)
        {
            // Pixels holding 0 or uint.MaxValue are skipped and get no rectangle. Rows are scanned
            // top to bottom, so the first hit of a value already fixes MinY and only MaxY can grow
            // afterwards. In x, a value can lie left of MinX or right of MaxX, never both.
            Dictionary<uint, MinRect> rectDic = new Dictionary<uint, MinRect>();
            int width = img.Width;
            int widthStep = img.WidthStep;
            int height = img.Height;
            byte* ptr = img.ImageDataPtr;
            for (int y = 0; y < height; ++y)
            {
                // Each row is reinterpreted as 32-bit values, while ptr advances by the byte
                // stride.
                uint* pt = (uint*)ptr;
                for (int x = 0; x < width; ++x)
                {
                    uint tmp = pt[x];
                    if (tmp != 0 && tmp != uint.MaxValue)
                    {
                        MinRect rect;
                        if (rectDic.TryGetValue(tmp, out rect))
                        {
                            if (rect.MinX > x)
                                rect.MinX = x;
                            else if (rect.MaxX < x)
                                rect.MaxX = x;
                            if (rect.MaxY < y)
                                rect.MaxY = y;
                            else if (rect.MinY > y)
                                rect.MinY = y;
                        }
                        else
                        {
                            rectDic.Add(tmp, new MinRect(x, x, y, y));
                        }
                    }
                }
                ptr += widthStep;
            }

            return rectDic;
        }

        //同じ index で埋められた物に対して BLOB ラベリング
        unsafe private void CreateIplImageWith2DLabel(ref OcvImageData img, int z, Dictionary<uint, MinRect> minRectDic, ref Dictionary<uint, List<Welbetor.LS.PFAnalysis.Region.LabelInfo>> zStack3D)
        {
            // Relabels one slice. Each index, in ascending order, is cut to its bounding box as an
            // 8-bit mask and split into connected blobs by cvBlob; each blob is written into a
            // fresh zeroed image. The first blob of the i-th index gets i+1, and later blobs get
            // numbers above the index count. Example: indices {4, 9} where 9 splits in two give 1
            // for index 4, then 2 and 3 for index 9. Pixels that held 0 or MaxValue end up 0.
            IplImage src = img.OImage[z];
            // The F32 image serves only as 32-bit storage; labels are written as uint bit
            // patterns, not as float values.
            IplImage dst = Cv.CreateImage(new CvSize(src.Width, src.Height), BitDepth.F32, 1);
            dst.SetZero();
            int widthStep = src.WidthStep;
            byte* ptr = src.ImageDataPtr;
            byte* dstptr = dst.ImageDataPtr;
            SortedList<uint, MinRect> sortedList = new SortedList<uint, MinRect>(minRectDic);
            // Extra blobs are numbered upward from here; kz restarts at the index count for each
            // slice.
            uint kz = (uint)sortedList.Count;
            for (int i = 0; i < sortedList.Count; ++i)
            {
                uint labelIndex = sortedList.Keys[i];
                int minX = sortedList.Values[i].MinX;
                int maxX = sortedList.Values[i].MaxX;
                int minY = sortedList.Values[i].MinY;
                int maxY = sortedList.Values[i].MaxY;
                // Start of the bounding box in the source slice, 4 bytes per pixel.
                byte* pt = ptr + minY * widthStep + minX * 4;
                IplImage mono = Cv.CreateImage(new CvSize(maxX - minX + 1, maxY - minY + 1), BitDepth.U8, 1);

                // 1bit 画像にして
                int width = mono.Width;
                int monoWidthStep = mono.WidthStep;
                int height = mono.Height;
                byte* p2 = mono.ImageDataPtr;
                for (int y = 0; y < height; ++y)
                {
                    uint* p3 = (uint*)pt;
                    for (int x = 0; x < width; ++x)
                    {
                        uint tmp = p3[x];
                        if (tmp == labelIndex)
                            p2[x] = 255;
                        else
                            p2[x] = 0;
                    }
                    pt += widthStep;
                    p2 += monoWidthStep;
                }
                // 同じ　index で埋められた物に対して BLOB ラベリング
                IplImage labelImg = Cv.CreateImage(new CvSize(width, height), BitDepth.F32, 1);
                var blobs = new CvBlobs();
                blobs.Label(mono);
                LabelImageRender(blobs, labelImg);
                mono.Dispose();
                int labelWidthStep = labelImg.WidthStep;
                p2 = labelImg.ImageDataPtr;
                uint no = 0;
                foreach (CvBlob blob in blobs.Values)
                {
                    uint newLabelIndex;
                    if (no == 0)
                        newLabelIndex = (uint)(i + 1);
                    else
                    {
                        ++kz;
                        newLabelIndex = kz;
                    }
                    uint xMin = (uint)blob.MinX;
                    uint xMax = (uint)blob.MaxX;
                    uint yMin = (uint)blob.MinY;
                    uint yMax = (uint)blob.MaxY;
                    var labelIndex2d = (uint)blob.Label;
                    byte* p4 = p2 + yMin * labelWidthStep;
                    // Blob coordinates are relative to the mask, so the destination pointer adds
                    // the box origin minY and minX back.
                    byte* p5 = dstptr + (minY + yMin) * widthStep + minX * 4;
                    for (uint y = yMin; y <= yMax; ++y)
                    {
                        uint* p6 = (uint*)p4;
                        uint* p7 = (uint*)p5;
                        for (uint x = xMin; x <= xMax; ++x)
                        {
                            if (p6[x] == labelIndex2d)
                                p7[x] = newLabelIndex;
                        }
                        p4 += labelWidthStep;
                        p5 += widthStep;
                    }

                    var ll = new Welbetor.LS.PFAnalysis.Region.LabelInfo(z, newLabelIndex);

                    // The box origin is passed alongside the mask-relative blob.
                    img.Feature2D.SetBlobFeature(ll, blob, (uint)minX, (uint)minY);

                    // zStack3D must already hold a list for every index found in the slice; a
                    // missing key throws KeyNotFoundException.
                    zStack3D[labelIndex].Add(ll);

                    ++no;
                }
                labelImg.Dispose();
            }
            // The old slice is disposed before being replaced, so earlier references to it must
            // not be used afterwards.
            img.OImage[z].Dispose();
            img.OImage[z] = dst;
            // Area sums are taken from the relabelled image.
            img.Feature2D.SetAreaSumXYZ(img.OImage[z], z);
        }

        /// <summary>
        /// For each non-empty list in zStack3D, the first entry becomes the representative.
        /// ZstackLink maps it to the whole list, and RepLabel maps every member, the representative
        /// included, to it. Empty lists are skipped, so they produce no entries.
        /// </summary>
        internal void SetRepLabelAndZstackLink(ref OcvImageData img, Dictionary<uint, List<Welbetor.LS.PFAnalysis.Region.LabelInfo>> zStack3D)
        {
            foreach (List<Welbetor.LS.PFAnalysis.Region.LabelInfo> li in zStack3D.Values)
            {
                if (li.Count != 0)
                {
                    Welbetor.LS.PFAnalysis.Region.LabelInfo rep = li.First();
                    img.ZstackLink[rep] = li;
                    for (int j = 0; j < li.Count; ++j)
                    {
                        img.RepLabel[li[j]] = rep;
                    }
                }
            }
        }

        /// <summary>
        /// Expands src step by step into regions of expandArea. For each threshold from
        /// GenerateThresholdList, expandArea is thresholded and divided into regions, and
        /// ExpandRegion3D grows the previous result into them. Each step's output feeds the next.
        /// The finally blocks release the threshold image, the divided regions and the previous
        /// intermediate even when a step throws. src itself is never released, and with an empty
        /// threshold list it is returned as is.
        /// </summary>
        public IImageData ExpandImage3D(IImageData src, IImageData expandArea
            , double threshold, int iteration, bool mode)
        {
            // Both inputs must be 32-bit float images; any other type throws ArgumentException.
            if (src == null || src.Type != ImageType.F32) throw new ArgumentException("Invalid Parameter", "src");
            if (expandArea == null || expandArea.Type != ImageType.F32) throw new ArgumentException("Invalid Parameter", "expandArea");


            double[] thresholdList = GenerateThresholdList(src, expandArea, threshold, iteration);
            IImageData[] imageList = new IImageData[thresholdList.Length + 1];
            imageList[0] = src;
            for (int i = 0; i < thresholdList.Length; ++i)
            {
                IImageData threshed = Threshold(expandArea, thresholdList[i]);

                IImageData expandtmp;
                try
                {
                    expandtmp = DivideEachRegion(threshed);
                }
                catch (AbortedException e)
                {
                    throw e;
                }
                finally
                {
                    ReleaseIImageData(threshed);
                }
                try
                {
                    imageList[i + 1] = ExpandRegion3D(imageList[i], expandtmp, mode);
                }
                catch (AbortedException e)
                {
                    throw e;
                }
                finally
                {
                    ReleaseIImageData(expandtmp);
                    // Intermediate results are owned here and freed once consumed; imageList[0] is
                    // the caller's src and is kept.
                    if (i != 0) ReleaseIImageData(imageList[i]);
                }
            }
            return imageList[thresholdList.Length];
        }
    }
}
