/*
 * Grows labeled regions through a volume of 32-bit labels. The public ExpandRegion3D and
 * OrExpandRegion3D entry points both run ExpandRegionBase3D. It checks that the images are F32 and
 * zeroes the destination. It masks and divides the expand area, then gives each expand object the
 * 1-based index of the source object it overlaps. It then classifies every voxel by where it sits
 * on the volume border, builds byte-offset tables for the six face neighbors, and expands the
 * labels before rebuilding Feature2D, RepLabel and ZstackLink on the result. Pixels are read
 * through raw pointers with 4-byte pixels and one width step. The Original and Or types differ
 * only for expand objects that overlap no source object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenCvSharp.CPlusPlus;
using Welbetor.LS.PFAnalysis.Region;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Welbetor.LS.PFAnalysis.Image;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        /// <summary>
        /// For slice z, groups each check point (a byte offset into the slice) by its expand-area
        /// label and then by the value already in dst, and fills expandLabelToObjectLabel. A label
        /// whose points all see one dst value resolves to that value. A label whose points see two
        /// or more values stays unresolved, and its points come back as one candidate set. Example:
        /// label 5 on two points that both hold dst 3 maps to 3, while label 6 on points holding 3
        /// and 4 yields a set of both points.
        /// </summary>
        private unsafe List<HashSet<int>> InitExpandPoint(int z,
            HashSet<PointInt> ckeckPointList,
            byte* dstImagePointer,
            OcvImageData o_expandArea,
            int imageWidth, int imageHeight, int imageWidthStep, int byteSize,
            out Dictionary<uint, int> expandLabelToObjectLabel)
        {
            // dstImagePointer is indexed with the same offsets as this slice, so it must address
            // the matching dst slice with the same width step.
            var expandAreaPointer = o_expandArea.OImage[z].ImageDataPtr;
            var pointToLabelDic = new Dictionary<int, uint>();
            var candLabelPoints = new Dictionary<uint, Dictionary<uint, HashSet<int>>>();
            foreach (var checkPoint in ckeckPointList)
            {
                // Byte offset of the point, for example x 3, y 2 with widthStep 64 and byteSize 4
                // gives 140.
                var index = imageWidthStep * checkPoint.Y + checkPoint.X * byteSize;
                var pointer = expandAreaPointer + index;
                uint labelIndex = *(uint*)(pointer);
                // Background 0 and uint.MaxValue points take no part in resolving labels.
                if (labelIndex == 0 || labelIndex == uint.MaxValue)
                {
                    continue;
                }
                uint* dstPointer = (uint*)(dstImagePointer + index);
                pointToLabelDic.Add(index, labelIndex);
                // The first time a label is seen, its inner dictionary is created, keyed by the
                // dst value read through dstPointer.
                if (!candLabelPoints.ContainsKey(labelIndex))
                {
                    candLabelPoints.Add(labelIndex, new Dictionary<uint, HashSet<int>>());
                    candLabelPoints[labelIndex].Add(*dstPointer, new HashSet<int>());
                }
                else
                {
                    if (!candLabelPoints[labelIndex].ContainsKey(*dstPointer))
                    {
                        candLabelPoints[labelIndex].Add(*dstPointer, new HashSet<int>());
                    }
                }
                // Points end up grouped per pair of expand label and current dst value.
                candLabelPoints[labelIndex][*dstPointer].Add(index);
            }
            // -1 marks labels that are never written to dst, and int.MinValue marks labels of this
            // slice not yet resolved. Both are negative, so the > -1 test in the writers skips
            // them.
            expandLabelToObjectLabel = new Dictionary<uint, int>()
            {
                {0, -1},
                {uint.MaxValue, -1}
            };
            foreach (var labelInfo in o_expandArea.Feature2D.LabelInfoList)
            {
                if (labelInfo.Z == z)
                {
                    // Each Label2D must appear once for this slice, or Add throws.
                    expandLabelToObjectLabel.Add(labelInfo.Label2D, int.MinValue);
                }
            }
            var candPoints = new List<HashSet<int>>();
            foreach (var candLabelPoint in candLabelPoints)
            {
                // A single dst value means every point of this label agrees, so the label resolves
                // directly. The indexer also adds labels missing from LabelInfoList.
                if (candLabelPoint.Value.Count == 1)
                {
                    expandLabelToObjectLabel[candLabelPoint.Key] 
                        = (int)candLabelPoint.Value.First().Key;
                }
                else
                {
                    // Conflicting dst values: the label's points are merged across all its dst
                    // values into one set, which is left for ExpandPoint to settle.
                    var candPoint = new HashSet<int>();
                    foreach (var points in candLabelPoint.Value.Values)
                    {
                        foreach (var point in points)
                        {
                            candPoint.Add(point);
                        }
                    }
                    candPoints.Add(candPoint);
                }
            }
            // Only unresolved labels come back as point sets. Resolved labels are reported only
            // through expandLabelToObjectLabel.
            return candPoints;
        }

        /// <summary>
        /// Writes the resolved object label into dst for every pixel whose expand label maps to a
        /// value of 0 or more. Pixels mapped to -1 or int.MinValue keep their dst value. Every
        /// expand-area value met must be a key of expandLabelToObjectLabel, or the lookup throws.
        /// Threads get disjoint row bands and only read the dictionary, so each one writes only its
        /// own rows.
        /// </summary>
        private unsafe void WriteNoExpandLabel(
            byte* dst_pointer,
            byte* expandAreaPointer,
            int width, int height,
            int imageWidthStep,
            Dictionary<uint, int> expandLabelToObjectLabel)
        {
            // Partitioner.Create(0, height) splits the rows into contiguous [Item1, Item2) ranges,
            // one per parallel work item.
            var dstParts = Partitioner.Create(0, height);
            Parallel.ForEach(dstParts, (range, loopState) =>
            {
                for (int y = range.Item1; y < range.Item2; y++)
                {
                    // dst and the expand area are addressed with one width step, so both images
                    // need the same row layout.
                    int* dstPointer = (int*)(dst_pointer + imageWidthStep * y);
                    uint* expandAreaPointer1 = (uint*)(expandAreaPointer + imageWidthStep * y);
                    for (int x = 0; x < width; x++)
                    {
                        if (expandLabelToObjectLabel[*expandAreaPointer1] > -1)
                        {
                            *dstPointer
                                = expandLabelToObjectLabel[*expandAreaPointer1];
                        }
                        // Both pointers step one 4-byte pixel at a time, matching the int and uint
                        // element sizes.
                        ++dstPointer;
                        ++expandAreaPointer1;
                    }
                }
            });
        }

        /// <summary>
        /// Same pass as WriteNoExpandLabel, but the map pixel is also set to -1 wherever the expand
        /// label is 0, uint.MaxValue or resolved, which closes those pixels to ExpandPoint. Pixels
        /// of unresolved labels keep their map value and stay open.
        /// </summary>
        private unsafe void WriteNoExpandLabelAndExpandMap(
            byte* dst_pointer,
            byte* expandAreaPointer,
            byte* map_pointer,
            int width, int height,
            int imageWidthStep,
            Dictionary<uint, int> expandLabelToObjectLabel)
        {
            var dstParts = Partitioner.Create(0, height);
            Parallel.ForEach(dstParts, (range, loopState) =>
            {
                for (int y = range.Item1; y < range.Item2; y++)
                {
                    int* dstPointer = (int*)(dst_pointer + imageWidthStep * y);
                    // The map shares dst's width step and also holds 4-byte int pixels.
                    int* mapPointer = (int*)(map_pointer + imageWidthStep * y);
                    uint* expandAreaPointer1 = (uint*)(expandAreaPointer + imageWidthStep * y);
                    for (int x = 0; x < width; ++x)
                    {
                        // 0 and uint.MaxValue are tested first, so those pixels only close the map
                        // and never touch dst.
                        if (*expandAreaPointer1 == 0 || *expandAreaPointer1 == uint.MaxValue)
                        {
                            *mapPointer = -1;
                        }
                        else if (expandLabelToObjectLabel[*expandAreaPointer1] > -1)
                        {
                            *dstPointer
                                = expandLabelToObjectLabel[*expandAreaPointer1];
                            *mapPointer = -1;
                        }
                        ++dstPointer;
                        ++mapPointer;
                        ++expandAreaPointer1;
                    }
                }
            });
        }

        /// <summary>
        /// Grows labels one step from each check point. The map value at the point selects an
        /// offset table. For each table row, an open neighbor (map value of 0 or more) that is
        /// unlabeled in dst, or that a larger label already claimed in this call, takes the point's
        /// label. Its map value is reduced by the row's column 0, and it joins the returned set,
        /// which is the frontier for the next call. Example: a neighbor claimed earlier in this
        /// call with label 7 is relabeled by a check point holding 3.
        /// </summary>
        private unsafe HashSet<int> ExpandPoint(
            HashSet<int> checkPointList,
            byte* dstImagePointer,
            int imageWidth, int imageHeight, int imageWidthStep,
            byte* mapImagePointer,
            Dictionary<int, int[,]> offsetPointerDic)
        {
            //チェックリストにあるポイントから近傍点を探す
            var nextCheckPoints = new HashSet<int>();
            foreach (var checkPoint in checkPointList)
            {
                //近傍点を探すためのオフセットを取得
                //mapの値と共有できるので同じやり方で使える。
                //共通の8近傍点リストからオフセットの配列を取得する。
                var sixNeighborOffset = offsetPointerDic[*(int*)(mapImagePointer + checkPoint)];
                var count = sixNeighborOffset.GetLength(0);
                for (var i = 0; i < count; ++i)
                {
                    // Column 1 is added to the point's byte offset, so the same neighbor offset
                    // addresses both dst and the map.
                    var inspectionPoint = checkPoint + sixNeighborOffset[i, 1];

                    var inspectionMap = ((int*)(mapImagePointer + inspectionPoint));
                    // A negative map value means the neighbor is closed, for example set to -1 by
                    // WriteNoExpandLabelAndExpandMap.
                    if ((*inspectionMap) < 0) continue;
                    var inspection = (uint*)(dstImagePointer + inspectionPoint);
                    // The Contains test allows overwriting only for points claimed during this
                    // same call, so labels settled in earlier calls are never replaced. Among
                    // rival labels in one call, the smallest one wins whatever the visiting order.
                    if ((*inspection) == 0 || ((*(uint*)(dstImagePointer + checkPoint)) < (*inspection)
                            && nextCheckPoints.Contains(inspectionPoint)))
                    {
                        (*inspection) = ((uint*)(dstImagePointer + checkPoint))[0];
                        // Joining the set also lets a smaller label from a later check point in
                        // this call take this neighbor over.
                        nextCheckPoints.Add(inspectionPoint);
                        (* inspectionMap) -= sixNeighborOffset[i, 0];
                    }
                }
            }
            return nextCheckPoints;
        }

        //-------------------------------------------------------------
        // ident.
        //      K2954P829AA ExpandRegion3D
        //      K2954P829AB Expand a region of border from start border region
        //      K2954P829AC OR Expand a region of border from start border region
        // summary.
        //      This method has been improved from the original work :
        //      K2954P829AA ExpandRegion3D

        //Legacy
        private void ExpandRegionTest(IImageData src, IImageData expandArea)
        {
            //3D変換（3D変換はZ=1の2D）からラベリングした状態と
            //2Dの効率的なアルゴリズム処理を高速化するパターンの2種類を比較
            //速さを比較

            Func<IImageData, OcvImageData> f2 = (image) =>
            {
                // Each lambda allocates its own F32 output sized from src, so the 2D and 3D runs
                // write to separate images that can be compared.
                var dummy = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages) as OcvImageData;
                this.ExpandRegion2D(image, expandArea, dummy);
                return dummy;
            };

            Func<IImageData, OcvImageData> f3 = (image) =>
            {
                var dummy = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages) as OcvImageData;
                // false selects the default expansion mode for the 3D run.
                this.ExpandRegion3D(image, expandArea, false, dummy);
                return dummy;
            };

            var ary = new[] { 3 };
            foreach (var a in ary)
            {
                // ary holds one element, so this check runs once.
                this.SpeedAndValueCheck(src, f2, f3, "2D", "3D", true, 2);
            }
        }
        //-------------------------------------------------------------

        /// <summary>
        /// Expand a region of border from start border region
        /// </summary>
        /// <param name="src">input IImageData</param>
        /// <param name="expandArea">start border region</param>
        /// <param name="mode">mode false is default, and true is more powerful expansion</param>
        /// <returns>labeled result IImageData</returns>
        /// <exception cref="System.ArgumentException">invalid image</exception>
        public IImageData ExpandRegion3D(IImageData src, IImageData expandArea, bool mode = false)
        {
            // The caller owns the returned image. Only AbortedException releases it before
            // rethrowing.
            var dstImage = this.CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                this.ExpandRegion3D(src, expandArea, mode, dstImage);
            }
            catch (AbortedException x)
            {
                this.ReleaseIImageData(dstImage);
                throw x;
            }
            return dstImage;
        }
        //-------------------------------------------------------------

        /// <summary>
        /// Expand a region of border from start border region
        /// </summary>
        /// <param name="src">input IImageData</param>
        /// <param name="expandArea">start border region</param>
        /// <param name="dst">labeled result IImageData</param>
        /// <param name="mode">normal or more powerful expansion</param>
        /// <exception cref="System.ArgumentException">invalid image</exception>
        public void ExpandRegion3D(IImageData src, IImageData expandArea, bool mode, IImageData dst)
        {
            // The Original type gives 0 to expand objects that overlap no source object, and
            // leaves maxLabelIndex unchanged.
            this.ExpandRegionBase3D(src, expandArea, dst, OperationTypeOfExpandRegion3D.Original, mode);
        }
        //-------------------------------------------------------------

        /// <summary>
        /// Expand a region of border from start border region (OR Expand a region of border from start border region)
        /// </summary>
        /// <param name="src">input IImageData</param>
        /// <param name="expandArea">start border region</param>
        /// <param name="mode">mode false is default, and true is more powerful expansion</param>
        /// <returns>labeled result IImageData</returns>
        /// <exception cref="System.ArgumentException">invalid image</exception>
        public IImageData OrExpandRegion3D(IImageData src, IImageData expandArea, bool mode = false)
        {
            // Same ownership rules as ExpandRegion3D: only AbortedException releases the new
            // image.
            var dstImage = this.CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                this.OrExpandRegion3D(src, expandArea, mode, dstImage);
            }
            catch (AbortedException x)
            {
                this.ReleaseIImageData(dstImage);
                throw x;
            }
            return dstImage;
        }
        //-------------------------------------------------------------

        /// <summary>
        /// Expand a region of border from start border region (OR Expand a region of border from start border region)
        /// </summary>
        /// <param name="src">input IImageData</param>
        /// <param name="expandArea">start border region</param>
        /// <param name="dst">labeled result IImageData</param>
        /// <param name="mode">normal or more powerful expansion</param>
        /// <exception cref="System.ArgumentException">invalid image</exception>
        public void OrExpandRegion3D(IImageData src, IImageData expandArea, bool mode, IImageData dst)
        {
            // The Or type gives each expand object that overlaps no source object a new label
            // numbered after the source objects.
            this.ExpandRegionBase3D(src, expandArea, dst, OperationTypeOfExpandRegion3D.Or, mode);
        }
        //-------------------------------------------------------------

        private void ExpandRegionBase3D(IImageData src, IImageData expandArea, IImageData dst, OperationTypeOfExpandRegion3D type, bool mode)
        {
            // argument check
            if (src == null || src.Type != ImageType.F32)
            {
                // $P2826
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (expandArea == null || expandArea.Type != ImageType.F32)
            {
                // $P2826
                throw new ArgumentException("Invalid Parameter", "expandArea");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                // $P2826
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            // src and dst must be OcvImageData instances, because slices, links and features are
            // read through that type.
            var srcImg = src as OcvImageData;
            var dstImg = dst as OcvImageData;
            // Geometry comes from dst alone, so src and expandArea must match its width, height
            // and slice count.
            var width = dstImg.Width;
            var height = dstImg.Height;
            var numImages = dstImg.NumImages;
            // get polytope
            var polyType = this.GetPolytope(width, height, numImages);
            // get six neighborhood (point type to point list)
            var pt2ngborhood = this.GetSixNeighborList(polyType);
            // get offset
            var widthStep = dstImg.OImage[0].WidthStep;
            // get six neignbor offsets (point type to point list)
            var offsetCash = this.CreateOffsetCashe(widthStep, pt2ngborhood);
            // Starts at the number of source objects. In Or mode, each unmatched expand object
            // raises it by one, and it later fixes how many label lists are made. Example: 5
            // source objects and two unmatched objects give 7.
            var maxLabelIndex = srcImg.ZstackLink.Count;

            // candidate comparer
            var comparer = new CandidateComparer();
            // candidate dictionary
            var candidate = new Dictionary<Tuple<int, int>, uint>(comparer);

            // allocate memory and initialize values
            for (var z = 0; z < numImages; z++)
            {
                // Every slice is zeroed first, so a voxel the labeling and expansion never reach
                // stays 0.
                dstImg.OImage[z].Zero();
            }

            // create temporary image, BackgroundLabelAndMask
            var tmpImage = this.FilterLabels(expandArea);

            // tmpImage is released in the finally even if DivideEachRegion throws, and only
            // tmpImage2 outlives this block.
            IImageData tmpImage2;
            try
            {
                // create temporary image, SegmentedLabel
                tmpImage2 = this.DivideEachRegion(tmpImage);
            }
            finally
            {
                this.ReleaseIImageData(tmpImage);
            }
            // The divided image must be an OcvImageData, because SetExpansionArea reads its
            // ZstackLink, Feature2D and slice data.
            var tmpImg = tmpImage2 as OcvImageData;

            // set expansion area
            this.SetExpansionArea(srcImg, tmpImg, ref dstImg, ref maxLabelIndex, type);

            // release memory
            this.ReleaseIImageData(tmpImage2);

            // The delegate lookup throws NotSupportedException for the edge polytopes and for
            // FaceXZ and FaceYZ, so only Vertex, FaceXY and Cell volumes get past this line.
            var borderTypeLib = this.GetSetBorderTypeDelegate(polyType)(dstImg);
            // For the single-slice polytopes the first candidates are built without the offset
            // table or the border image. The other branch passes both.
            if (polyType == Polytope.Vertex
                || polyType == Polytope.EdgeX
                || polyType == Polytope.EdgeY
                || polyType == Polytope.FaceXY)
            {
                this.CreateFirstExpansionCandidate(srcImg, ref dstImg, ref candidate);
            }
            else
            {
                this.CreateFirstExpansionCandidateZ(srcImg, ref dstImg, offsetCash, borderTypeLib, ref candidate);
            }

            // expand region
            try
            {
                // true selects the variant that also receives the neighbor list by border code.
                if (mode)
                {
                    this.ExpandIplImageWithIndexUM(ref dstImg, offsetCash, borderTypeLib, pt2ngborhood, ref candidate);
                }
                else
                {
                    this.ExpandIplImageWithIndex(ref dstImg, offsetCash, borderTypeLib, ref candidate);
                }
            }
            finally
            {
                // The border image is released even if expansion throws.
                this.ReleaseIImageData(borderTypeLib);
            }

            // create feature info
            dstImg.Feature2D = new OcvImageDataFeature2D();
            var dstLabel2D = new Dictionary<uint, List<LabelInfo>>();
            // One list per label 1 to maxLabelIndex is made up front, so labels with no voxels
            // still have an entry. Example: maxLabelIndex 3 gives keys 1, 2 and 3.
            for (int i = 0; i < maxLabelIndex; i++)
            {
                dstLabel2D[(uint)(i + 1)] = new List<LabelInfo>();
            }
            this.CreateFeature2DFromIplImageWithIndex(ref dstImg, ref dstLabel2D);
            // create link and representative info
            dstImg.RepLabel = new SortedList<LabelInfo, LabelInfo>();
            // RepLabel and ZstackLink start empty, and SetRepLabelAndZstackLink fills both from
            // the per-label lists.
            dstImg.ZstackLink = new SortedList<LabelInfo, List<LabelInfo>>();
            this.SetRepLabelAndZstackLink(ref dstImg, dstLabel2D);
        }
        //-------------------------------------------------------------

        // example of polytope
        //
        //   O : row pixel
        //   o : row voxel whose is not located in the end
        //   * : row voxel whose is located in the end
        //   ----
        //  -:- first row
        //
        //   Name          |           O row            :            O row
        //   voxel sxample | *--*--* O o--o--o *--*--* : *--*--* O o--o--o *--*--*
        //                 | *--*--* O o--o--o *--*--* : *--*--* O o--o--o *--*--*
        //                 | *--*--* O o--o--o *--*--* : *--*--* O o--o--o *--*--*
        //   ------------------------------------------:
        //   voxel 0       | *--*--* O o--o--o *--*--* : *--*--* O O--o--o O--O--O
        //   Vertex        | *--*--* O o--o--o *--*--* : *--*--* O O--O--O O--O--O
        //                 | *--*--* O o--o--o *--*--* : *--*--* O O--O--O O--O--O
        //   ------------------------------------------:
        //   voxel 1       | *--*--o O o--o--o--O--o-* : *--*--* O O--o--o O--O--O
        //   EdgeX         | *--*--o O o--o--o--O--o-* : *--*--* O O--O--O O--O--O
        //                 | *--*--o O o--o--o--O--o-* : *--*--* O O--O--O O--O--O
        //   ------------------------------------------:
        //   voxel 2       | *--*--o O-O+O--O-+O--O-* : *--*--* O O--o--o O--O--O
        //   FaceXY        |---+--+--+--+--+--+--+---- : *--*--* O O--O--O O--O--O
        //                 |---+--+--+--+--+--+--+---- : *--*--* O O--O--O O--O--O
        //   ------------------------------------------:
        //   voxel 3       | *--*--o O-O+O--O-+O--O-* : *--*--* O O--o--o O--O--O
        //   Cell          |-----------------------+-- : *--*--* O O--o--o O--O--O
        //                 |-----------------------+-- : *--*--* O O--o--o O--O--O

        //-------------------------------------------------------------
        // description
        //      get polytope type from size of image
        //-------------------------------------------------------------
        private Polytope GetPolytope(int width, int height, int depth)
        {
            // The polytope records which axes have length above 1. GetSixNeighborList and
            // GetSetBorderTypeDelegate both branch on it.
            Polytope type;
            // One slice selects one of the 2D types, and any other slice count selects one of the
            // 3D types.
            if (depth == 1)
            {
                if (height == 1 && height == 1)
                {
                    type = Polytope.Vertex;
                }
                else if (height == 1)
                {
                    type = Polytope.EdgeX;
                }
                else if (width == 1)
                {
                    type = Polytope.EdgeY;
                }
                else
                {
                    type = Polytope.FaceXY;
                }
            }
            else
            {
                if (height == 1 && height == 1)
                // $P2605
                {
                    type = Polytope.EdgeZ;
                }

                if (height == 1)
                {
                    type = Polytope.FaceXZ;
                }
                else if (width == 1)
                {
                    type = Polytope.FaceYZ;
                }
                else
                {
                    // Width and height both other than 1 with several slices is the full 3D case.
                    type = Polytope.Cell;
                }
            }

            return type;
        }
        //-------------------------------------------------------------

        //-------------------------------------------------------------
        //
        // getSixNeighborList :
        // description
        //      ある点から見た近傍点のリストを取得する
        //      根拠：この参照過程をのぞいていこなえる処理を専用にするのはオーバーヘッドが大きいため
        //
        //-------------------------------------------------------------
        private Dictionary<int, int[]> GetSixNeighborList(Polytope poly)
        {
            // Maps each border code to the face directions that stay inside the volume, so a voxel
            // on a border never looks past it. For the 2D types, the codes follow the numbering
            // drawn in SetBorderTypeOfFaceXY. Example: FaceXY code 4 (top-left) lists only Right
            // and Bottom, and code 0 (inside) lists all four.
            Dictionary<int, int[]> sixNeighborList;
            // Vertex has one code, 0, with no directions, since a one-pixel image has no
            // neighbors. FaceXZ and FaceYZ reuse the FaceXY pattern with Forward and Backward in
            // place of the axis of length 1.
            if (poly == Polytope.Vertex)
            {
                // C.70
                sixNeighborList = new Dictionary<int, int[]>(1) {
                    {0, new int[]{}},
                    };
            }
            else if (poly == Polytope.EdgeX)
            {
                // C.70
                sixNeighborList = new Dictionary<int, int[]>(3) {
                    {1, new int[] {(int)SixNeighbor.Right}},
                    {0, new int[] {(int)SixNeighbor.Left, (int)SixNeighbor.Right}},
                    {2, new int[] {(int)SixNeighbor.Left}},
                    };
            }
            else if (poly == Polytope.EdgeY)
            {
                // C.70
                sixNeighborList = new Dictionary<int, int[]>(3) {
                    {1, new int[] {(int)SixNeighbor.Bottom}},
                    {0, new int[] {(int)SixNeighbor.Top, (int)SixNeighbor.Bottom}},
                    {2, new int[] {(int)SixNeighbor.Top}},
                    };
            }
            else if (poly == Polytope.EdgeZ)
            {
                // C.70
                sixNeighborList = new Dictionary<int, int[]>(3) {
                    {1, new int[] {(int)SixNeighbor.Backward}},
                    {0, new int[] {(int)SixNeighbor.Forward, (int)SixNeighbor.Backward}},
                    {2, new int[] {(int)SixNeighbor.Forward}},
                    };
            }
            else if (poly == Polytope.FaceXY)
            {
                // C.70
                sixNeighborList = new Dictionary<int, int[]>(9) {
                    {4,new int[]{ (int)SixNeighbor.Right, (int)SixNeighbor.Bottom }},
                    {3,new int[]{ (int)SixNeighbor.Left, (int)SixNeighbor.Right, (int)SixNeighbor.Bottom }},
                    {5,new int[]{ (int)SixNeighbor.Left, (int)SixNeighbor.Bottom }},
                    {1,new int[]{ (int)SixNeighbor.Top, (int)SixNeighbor.Right, (int)SixNeighbor.Bottom }},
                    {0,new int[]{ (int)SixNeighbor.Top, (int)SixNeighbor.Left, (int)SixNeighbor.Right, (int)SixNeighbor.Bottom }},
                    {2,new int[]{ (int)SixNeighbor.Top, (int)SixNeighbor.Left, (int)SixNeighbor.Bottom }},
                    {7,new int[]{ (int)SixNeighbor.Top, (int)SixNeighbor.Right }},
                    {6,new int[]{ (int)SixNeighbor.Top, (int)SixNeighbor.Left, (int)SixNeighbor.Right }},
                    {8,new int[]{ (int)SixNeighbor.Top, (int)SixNeighbor.Left }},
                    };
            }
            else if (poly == Polytope.FaceXZ)
            {
                // C.70
                sixNeighborList = new Dictionary<int, int[]>(9) {
                    {4,new int[]{ (int)SixNeighbor.Right, (int)SixNeighbor.Backward }},
                    {3,new int[]{ (int)SixNeighbor.Left, (int)SixNeighbor.Right, (int)SixNeighbor.Backward }},
                    {5,new int[]{ (int)SixNeighbor.Left, (int)SixNeighbor.Backward }},
                    {1,new int[]{ (int)SixNeighbor.Forward, (int)SixNeighbor.Right, (int)SixNeighbor.Backward }},
                    {0,new int[]{ (int)SixNeighbor.Forward, (int)SixNeighbor.Left, (int)SixNeighbor.Right, (int)SixNeighbor.Backward }},
                    {2,new int[]{ (int)SixNeighbor.Forward, (int)SixNeighbor.Left, (int)SixNeighbor.Backward }},
                    {7,new int[]{ (int)SixNeighbor.Forward, (int)SixNeighbor.Right }},
                    {6,new int[]{ (int)SixNeighbor.Forward, (int)SixNeighbor.Left, (int)SixNeighbor.Right }},
                    {8,new int[]{ (int)SixNeighbor.Forward, (int)SixNeighbor.Left }},
                    };
            }
            else if (poly == Polytope.FaceYZ)
            {
                // C.70
                sixNeighborList = new Dictionary<int, int[]>(9) {
                    {4,new int[]{ (int)SixNeighbor.Bottom, (int)SixNeighbor.Backward }},
                    {3,new int[]{ (int)SixNeighbor.Top, (int)SixNeighbor.Bottom, (int)SixNeighbor.Backward }},
                    {5,new int[]{ (int)SixNeighbor.Top, (int)SixNeighbor.Backward }},
                    {1,new int[]{ (int)SixNeighbor.Forward, (int)SixNeighbor.Bottom, (int)SixNeighbor.Backward }},
                    {0,new int[]{ (int)SixNeighbor.Forward, (int)SixNeighbor.Top, (int)SixNeighbor.Bottom, (int)SixNeighbor.Backward }},
                    {2,new int[]{ (int)SixNeighbor.Forward, (int)SixNeighbor.Top, (int)SixNeighbor.Backward }},
                    {7,new int[]{ (int)SixNeighbor.Forward, (int)SixNeighbor.Bottom }},
                    {6,new int[]{ (int)SixNeighbor.Forward, (int)SixNeighbor.Top, (int)SixNeighbor.Bottom }},
                    {8,new int[]{ (int)SixNeighbor.Forward, (int)SixNeighbor.Top }},
                    };
            }
            else if (poly == Polytope.Cell)
            {
                // C.70
                sixNeighborList = new Dictionary<int, int[]>(27) {

                    {13, new int[] {
                    (int)SixNeighbor.Right, (int)SixNeighbor.Bottom, (int)SixNeighbor.Backward}},
                    {12, new int[] {
                    (int)SixNeighbor.Left,  (int)SixNeighbor.Right,  (int)SixNeighbor.Bottom, (int)SixNeighbor.Backward}},
                    {14, new int[] {
                    (int)SixNeighbor.Left,  (int)SixNeighbor.Bottom, (int)SixNeighbor.Backward}},
                    {10, new int[] {
                    (int)SixNeighbor.Top,   (int)SixNeighbor.Right,  (int)SixNeighbor.Bottom, (int)SixNeighbor.Backward}},
                    {9,  new int[] {
                    (int)SixNeighbor.Top,   (int)SixNeighbor.Left,   (int)SixNeighbor.Right,  (int)SixNeighbor.Bottom, (int)SixNeighbor.Backward}},
                    {11, new int[] {
                    (int)SixNeighbor.Top,   (int)SixNeighbor.Left,   (int)SixNeighbor.Bottom, (int)SixNeighbor.Backward}},
                    {16, new int[] {
                    (int)SixNeighbor.Top,   (int)SixNeighbor.Right,  (int)SixNeighbor.Backward}},
                    {15, new int[] {
                    (int)SixNeighbor.Top,   (int)SixNeighbor.Left,   (int)SixNeighbor.Right,  (int)SixNeighbor.Backward}},
                    {17, new int[] {
                    (int)SixNeighbor.Top,   (int)SixNeighbor.Left,   (int)SixNeighbor.Backward}},

                    {04, new int[] {
                    (int)SixNeighbor.Forward,(int)SixNeighbor.Right, (int)SixNeighbor.Bottom, (int)SixNeighbor.Backward}},
                    {03, new int[] {
                    (int)SixNeighbor.Forward,(int)SixNeighbor.Left,  (int)SixNeighbor.Right,  (int)SixNeighbor.Bottom, (int)SixNeighbor.Backward}},
                    {05, new int[] {
                    (int)SixNeighbor.Forward,(int)SixNeighbor.Left,  (int)SixNeighbor.Bottom, (int)SixNeighbor.Backward}},
                    {01, new int[] {
                    (int)SixNeighbor.Forward,(int)SixNeighbor.Top,   (int)SixNeighbor.Right,  (int)SixNeighbor.Bottom, (int)SixNeighbor.Backward}},
                    {00, new int[] {
                    (int)SixNeighbor.Forward,(int)SixNeighbor.Top,   (int)SixNeighbor.Left,   (int)SixNeighbor.Right,  (int)SixNeighbor.Bottom, (int)SixNeighbor.Backward}},
                    {02, new int[] {
                    (int)SixNeighbor.Forward,(int)SixNeighbor.Top,   (int)SixNeighbor.Left,   (int)SixNeighbor.Bottom, (int)SixNeighbor.Backward}},
                    {07, new int[] {
                    (int)SixNeighbor.Forward,(int)SixNeighbor.Top,   (int)SixNeighbor.Right, (int)SixNeighbor.Backward}},
                    {06, new int[] {
                    (int)SixNeighbor.Forward, (int)SixNeighbor.Top,  (int)SixNeighbor.Left,   (int)SixNeighbor.Right, (int)SixNeighbor.Backward}},
                    {08, new int[] {
                    (int)SixNeighbor.Forward,(int)SixNeighbor.Top,   (int)SixNeighbor.Left, (int)SixNeighbor.Backward}},

                    {22, new int[] {
                    (int)SixNeighbor.Forward,(int)SixNeighbor.Right, (int)SixNeighbor.Bottom}},
                    {21, new int[] {
                    (int)SixNeighbor.Forward,(int)SixNeighbor.Left,  (int)SixNeighbor.Right, (int)SixNeighbor.Bottom}},
                    {23, new int[] {
                    (int)SixNeighbor.Forward,(int)SixNeighbor.Left,  (int)SixNeighbor.Bottom}},
                    {19, new int[] {
                    (int)SixNeighbor.Forward,(int)SixNeighbor.Top,   (int)SixNeighbor.Right, (int)SixNeighbor.Bottom}},
                    {18, new int[] {
                    (int)SixNeighbor.Forward,(int)SixNeighbor.Top,   (int)SixNeighbor.Left,  (int)SixNeighbor.Right,  (int)SixNeighbor.Bottom}},
                    {20, new int[] {
                    (int)SixNeighbor.Forward,(int)SixNeighbor.Top,   (int)SixNeighbor.Left,  (int)SixNeighbor.Bottom}},
                    {25, new int[] {
                    (int)SixNeighbor.Forward,(int)SixNeighbor.Top,   (int)SixNeighbor.Right}},
                    {24, new int[] {
                    (int)SixNeighbor.Forward,(int)SixNeighbor.Top,   (int)SixNeighbor.Left,  (int)SixNeighbor.Right}},
                    {26, new int[] {
                    (int)SixNeighbor.Forward,(int)SixNeighbor.Top,   (int)SixNeighbor.Left}},
                };
            }
            else
            {
                // $P2826
                throw new ArgumentException("Invalid Parameter", "poly");
            }

            // For Cell, codes 9 to 17 lack Forward (first slice), 0 to 8 have both Forward and
            // Backward (middle slices), and 18 to 26 lack Backward (last slice). Each group
            // repeats the 2D pattern. Example: 13 = 9 + 4 lists Right, Bottom and Backward. Any
            // other polytope throws ArgumentException.
            return sixNeighborList;
        }
        //-------------------------------------------------------------

        private Dictionary<int, Tuple<int, int>> CreateSixNeighborOffset(int widthStep)
        {
            // Each entry is a pair of slice step and byte offset within the slice. Left and Right
            // move one 4-byte pixel and Top and Bottom one row. Forward and Backward keep x and y
            // and change only the slice, which relies on all slices sharing widthStep. Example:
            // with widthStep 64, Bottom is (0, 64).
            return new Dictionary<int, Tuple<int, int>>(6) {
                {(int)SixNeighbor.Forward,  new Tuple<int,int>(    -1,            0)},
                {(int)SixNeighbor.Top,      new Tuple<int,int>(     0, -widthStep)},
                {(int)SixNeighbor.Left,     new Tuple<int,int>(     0,           -4)},
                {(int)SixNeighbor.Right,    new Tuple<int,int>(     0,            4)},
                {(int)SixNeighbor.Bottom,   new Tuple<int,int>(     0,  widthStep)},
                {(int)SixNeighbor.Backward, new Tuple<int,int>(     1,            0)},
                };

        }
        //-------------------------------------------------------------

        private Dictionary<int, Tuple<int, int>[]> CreateOffsetCashe(int widthStep,
          Dictionary<int, int[]> sixNeighborList)
        {
            // create six neighbor offset opencv index to maitrix and RefAreaList with offset
            var sixNeighborOffset = this.CreateSixNeighborOffset(widthStep);
            // Turns each code's direction list into an array of (slice step, byte offset) pairs,
            // so the expansion reads offsets without resolving directions per voxel. Example:
            // FaceXY code 4 becomes [(0, 4), (0, widthStep)].
            var cacheOffsetList = new Dictionary<int, Tuple<int, int>[]>();
            // create offset of six neighbor to (y,x) list
            foreach (KeyValuePair<int, int[]> keyValue in sixNeighborList)
            {
                var count = keyValue.Value.Length;
                var offsets = new Tuple<int, int>[count];
                for (var i = 0; i < count; i++)
                {
                    // Order follows the direction list, so index i of the offsets matches index i
                    // of the code's directions.
                    offsets[i] = sixNeighborOffset[keyValue.Value[i]];
                }
                cacheOffsetList.Add(keyValue.Key, offsets);
            }
            return cacheOffsetList;
        }
        //-------------------------------------------------------------

        private unsafe OcvImageData SetBorderTypeOfVertex(OcvImageData img)
        {
            // A one-pixel image has a single voxel, so only its code, Inside, is written.
            var borderTypeLib = this.CreateIImageData(img.Type, img.Width, img.Height, img.NumImages) as OcvImageData;
            *(int*)borderTypeLib.OImage[0].ImageDataPtr = (int)BorderType.Inside;
            return borderTypeLib;
        }
        //-------------------------------------------------------------

        private unsafe OcvImageData SetBorderTypeOfFaceXY(OcvImageData img)
        {
            //border
            //		4	3	3	3	3	3	5
            //		1	0	0	0	0	0	2
            //		1	0	0	0	0	0	2
            //		1	0	0	0	0	0	2
            //		1	0	0	0	0	0	2
            //		1	0	0	0	0	0	2
            //		7	6	6	6	6	6	8
            //	or
            //
            //		0(InSide)
            //		1(Left)		2(Right)
            //		3(Top)		4(TopLeft)			5(TopRight)
            //		6(Bottom)	7(BottomLeft)		8(BottomRight)

            var borderTypeLib = this.CreateIImageData(img.Type, img.Width, img.Height, img.NumImages) as OcvImageData;
            // Codes are written row by row with byte offsets: typePointer holds the row start and
            // ind the current pixel, moving in 4-byte steps. FaceXY means width and height are
            // both at least 2, so the corner codes never overwrite each other. Example: a 3×3
            // image gets TopLeft, Top, TopRight / Left, Inside, Right / BottomLeft, Bottom,
            // BottomRight.
            var lastWidth = img.Width - 1;
            var lastHeight = img.Height - 1;
            // Only slice 0 is written, because FaceXY has one slice.
            var widthStep = img.OImage[0].WidthStep;
            var typePointer1 = borderTypeLib.OImage[0].ImageDataPtr;
            var typePointer = 0;
            var ind = typePointer;
            *(int*)(typePointer1 + ind) = (int)BorderType.TopLeft;
            for (var i = 1; i < lastWidth; i++)
            {
                ind += 4;
                *(int*)(typePointer1 + ind) = (int)BorderType.Top;
            }
            ind += 4;
            *(int*)(typePointer1 + ind) = (int)BorderType.TopRight;
            // Middle rows get Left, then Inside across, then Right.
            for (var i = 1; i < lastHeight; i++)
            {
                typePointer += widthStep;
                ind = typePointer;
                *(int*)(typePointer1 + ind) = (int)BorderType.Left;
                for (var j = 1; j < lastWidth; j++)
                {
                    ind += 4;
                    *(int*)(typePointer1 + ind) = (int)BorderType.Inside;
                }
                ind += 4;
                *(int*)(typePointer1 + ind) = (int)BorderType.Right;
            }
            // The last row gets the bottom codes.
            typePointer += widthStep;
            ind = typePointer;
            *(int*)(typePointer1 + ind) = (int)BorderType.BottomLeft;
            for (var i = 1; i < lastWidth; i++)
            {
                ind += 4;
                *(int*)(typePointer1 + ind) = (int)BorderType.Bottom;
            }
            ind += 4;
            *(int*)(typePointer1 + ind) = (int)BorderType.BottomRight;
            return borderTypeLib;

        }
        //-------------------------------------------------------------
        private unsafe OcvImageData SetBorderTypeOfCell(OcvImageData img)
        {
            // Writes border codes slice by slice. The first slice gets the Forward variants,
            // middle slices get the plain 2D codes and the last slice gets the Backward variants.
            // These three groups match the code groups of the Cell table in GetSixNeighborList.
            // Row and pixel stepping work as in SetBorderTypeOfFaceXY.
            var borderTypeLib = this.CreateIImageData(img.Type, img.Width, img.Height, img.NumImages) as OcvImageData;
            var lastWidth = img.Width - 1;
            var lastHeight = img.Height - 1;
            var lastNum = img.NumImages - 1;
            var typePointer1 = borderTypeLib.OImage[0].ImageDataPtr;
            var widthStep = img.OImage[0].WidthStep;
            var typePointer = 0;
            var ind = typePointer;
            // --- 1st slice ---
            *(int*)(typePointer1 + ind) = (int)BorderType.LeftTopForward;
            for (var i = 1; i < lastWidth; i++)
            {
                ind += 4;
                *(int*)(typePointer1 + ind) = (int)BorderType.TopForward;
            }
            ind += 4;
            *(int*)(typePointer1 + ind) = (int)BorderType.RightTopForward;
            // Inner rows of the first slice get LeftForward, then Forward across, then
            // RightForward.
            for (var i = 1; i < lastHeight; i++)
            {
                typePointer += widthStep;
                ind = typePointer;
                *(int*)(typePointer1 + ind) = (int)BorderType.LeftForward;
                for (var j = 1; j < lastWidth; j++)
                {
                    ind += 4;
                    *(int*)(typePointer1 + ind) = (int)BorderType.Forward;
                }
                ind += 4;
                *(int*)(typePointer1 + ind) = (int)BorderType.RightForward;
            }
            typePointer += widthStep;
            ind = typePointer;
            *(int*)(typePointer1 + ind) = (int)BorderType.LeftBottomForward;
            for (var i = 1; i < lastWidth; i++)
            {
                ind += 4;
                *(int*)(typePointer1 + ind) = (int)BorderType.BottomForward;
            }
            ind += 4;
            *(int*)(typePointer1 + ind) = (int)BorderType.RightBottomForward;

            //N.63
            Action<int> action = (z) =>
            {
                // Each middle slice writes only its own buffer with its own width step, so slices
                // can be filled in parallel without shared state.
                var typePointer2 = borderTypeLib.OImage[z].ImageDataPtr;
                var widthStep2 = img.OImage[z].WidthStep;
                var typePointer3 = 0;
                var ind2 = typePointer3;
                *(int*)(typePointer2 + ind2) = (int)BorderType.TopLeft;
                for (var i = 1; i < lastWidth; i++)
                {
                    ind2 += 4;
                    *(int*)(typePointer2 + ind2) = (int)BorderType.Top;
                }
                ind2 += 4;
                *(int*)(typePointer2 + ind2) = (int)BorderType.TopRight;
                for (var i = 1; i < lastHeight; i++)
                {
                    typePointer3 += widthStep2;
                    ind2 = typePointer3;
                    *(int*)(typePointer2 + ind2) = (int)BorderType.Left;
                    for (var j = 1; j < lastWidth; j++)
                    {
                        ind2 += 4;
                        *(int*)(typePointer2 + ind2) = (int)BorderType.Inside;
                    }
                    ind2 += 4;
                    *(int*)(typePointer2 + ind2) = (int)BorderType.Right;
                }
                typePointer3 += widthStep2;
                ind2 = typePointer3;
                *(int*)(typePointer2 + ind2) = (int)BorderType.BottomLeft;
                for (var i = 1; i < lastWidth; i++)
                {
                    ind2 += 4;
                    *(int*)(typePointer2 + ind2) = (int)BorderType.Bottom;
                }
                ind2 += 4;
                *(int*)(typePointer2 + ind2) = (int)BorderType.BottomRight;
            };
            try
            {
                // Runs the action for the middle slices from 1 up to lastNum, checking isStoping.
                // AbortedException releases the partly filled border image before rethrowing.
                ParallelFor(1, lastNum, this.numThread, () => { return this.isStoping; }, action);
            }
            catch (AbortedException x)
            {
                this.ReleaseIImageData(borderTypeLib);
                throw x;
            }
            // The last slice uses the same layout with the Backward codes.
            typePointer1 = borderTypeLib.OImage[lastNum].ImageDataPtr;
            widthStep = img.OImage[lastNum].WidthStep;
            typePointer = 0;
            ind = typePointer;
            // --- end slice ---
            *(int*)(typePointer1 + ind) = (int)BorderType.LeftTopBackward;
            for (var i = 1; i < lastWidth; i++)
            {
                ind += 4;
                *(int*)(typePointer1 + ind) = (int)BorderType.TopBackward;
            }
            ind += 4;
            *(int*)(typePointer1 + ind) = (int)BorderType.RightTopBackward;
            for (var j = 1; j < lastHeight; j++)
            {
                typePointer += widthStep;
                ind = typePointer;
                *(int*)(typePointer1 + ind) = (int)BorderType.LeftBackward;
                for (var i = 1; i < lastWidth; i++)
                {
                    ind += 4;
                    *(int*)(typePointer1 + ind) = (int)BorderType.Backward;
                }
                ind += 4;
                *(int*)(typePointer1 + ind) = (int)BorderType.RightBackward;
            }
            typePointer += widthStep;
            ind = typePointer;
            *(int*)(typePointer1 + ind) = (int)BorderType.LeftBottomBackward;
            for (var i = 1; i < lastWidth; i++)
            {
                ind += 4;
                *(int*)(typePointer1 + ind) = (int)BorderType.BottomBackward;
            }
            ind += 4;
            *(int*)(typePointer1 + ind) = (int)BorderType.RightBottomBackward;
            return borderTypeLib;
        }
        //-------------------------------------------------------------

        private Func<OcvImageData, OcvImageData> GetSetBorderTypeDelegate(Polytope poly)
        {
            // $I2017-12-14
            Func<OcvImageData, OcvImageData> dele;
            // Only Vertex, FaceXY and Cell have border writers. The other named polytopes throw
            // NotSupportedException, and unknown values throw ArgumentException.
            if (poly == Polytope.Vertex)
            {
                dele = this.SetBorderTypeOfVertex;
            }
            else if (poly == Polytope.EdgeX)
            {
                // $I2017-12-14
                throw new NotSupportedException();
            }
            else if (poly == Polytope.EdgeY)
            {
                // $I2017-12-14
                throw new NotSupportedException();
            }
            else if (poly == Polytope.EdgeZ)
            {
                // $I2017-12-14
                throw new NotSupportedException();
            }
            else if (poly == Polytope.FaceXY)
            {
                dele = this.SetBorderTypeOfFaceXY;
            }
            else if (poly == Polytope.FaceXZ)
            {
                // $I2017-12-14
                throw new NotSupportedException();
            }
            else if (poly == Polytope.FaceYZ)
            {
                // $I2017-12-14
                throw new NotSupportedException();
            }
            else if (poly == Polytope.Cell)
            {
                dele = this.SetBorderTypeOfCell;
            }
            else
            {
                // $P2826
                throw new ArgumentException("Invalid Parameter", "poly");
            }

            return dele;
        }
        //-------------------------------------------------------------

        private unsafe IImageData FilterLabels(IImageData src)
        {
            // $P1544
            var backgroundLabelAndMask = this.CreateIImageData(ImageType.U8, src.Width, src.Height, src.NumImages);
            // Builds a U8 mask of the expand area in parallel over slices: label 0 and
            // uint.MaxValue become 0, and any other label becomes 255.
            var o_src = src as OcvImageData;
            var o_dst = backgroundLabelAndMask as OcvImageData;
            var imageWidth = o_src.Width;
            var imageHeight = o_src.Height;
            var numImages = o_src.NumImages;
            try
            {
                ParallelFor(0, numImages, this.numThread, () => { return this.isStoping; }, (z) =>
                {
                    var srcdata = o_src.OImage[z].ImageDataPtr;
                    var dstdata = o_dst.OImage[z].ImageDataPtr;
                    var srcstep = o_src.OImage[z].WidthStep;
                    var dststep = o_dst.OImage[z].WidthStep;
                    // Source and mask differ in pixel size (4 bytes and 1 byte) and in width step,
                    // so each keeps its own running offset.
                    var srcind = 0;
                    var dstind = 0;
                    for (var j = 0; j < imageHeight; ++j)
                    {
                        var srci = srcind;
                        var dsti = dstind;
                        for (var i = 0; i < imageWidth; ++i)
                        {
                            var labelno = *(uint*)(srcdata + srci);
                            if (labelno == 0 || labelno == uint.MaxValue)
                            {
                                dstdata[dsti] = 0;
                            }
                            else
                            {
                                dstdata[dsti] = 255;
                            }
                            // to current step
                            srci += 4;
                            ++dsti;
                        }
                        // to next step
                        srcind += srcstep;
                        dstind += dststep;
                    }
                });
            }
            catch (AbortedException x)
            {
                // On abort the partly filled mask is released before rethrowing, so the caller
                // receives no image.
                this.ReleaseIImageData(backgroundLabelAndMask);
                throw x;
            }
            return backgroundLabelAndMask;
        }
        //-------------------------------------------------------------

        private void SetExpansionArea(OcvImageData src, OcvImageData expandArea, ref OcvImageData dst,
          ref int maxLabelIndex, OperationTypeOfExpandRegion3D type)
        {
            // First one destination label per expand object is computed, indexed like ZstackLink.
            // Then LabelExpansionArea paints the expand area with those labels. maxLabelIndex is
            // passed by ref so that Or mode keeps numbering across objects.
            var dstLabelForZlink = new uint[expandArea.ZstackLink.Count];
            for (var i = 0; i < expandArea.ZstackLink.Count; i++)
            {
                dstLabelForZlink[i] = this.GetLabelIndexFromEachExpansionArea(src, expandArea, i, ref maxLabelIndex, type);
            }
            this.LabelExpansionArea(expandArea, ref dst, dstLabelForZlink);
        }
        //-------------------------------------------------------------

        private unsafe uint GetLabelIndexFromEachExpansionArea(OcvImageData src, OcvImageData expandArea,
          int objID, ref int maxLabelIndex, OperationTypeOfExpandRegion3D type)
        {
            // Decides which source object an expand object overlaps. In each slice piece of the
            // object, it scans the piece's bounding box and maps every valid overlapped source
            // label to its representative through RepLabel. One representative gives that object's
            // 1-based index in src.ZstackLink. Two different ones return uint.MaxValue at once.
            // None gives 0 for Original or a new label for Or.
            const uint outsideImageLabelIndex = 0;
            // default is not deteremined
            var candidateInfo = new LabelInfo(-1, 0);
            // Each entry of ZstackLink.Values[objID] is one 2D piece of the object, given by its
            // slice and 2D label.
            for (var num_localArea = 0; num_localArea < expandArea.ZstackLink.Values[objID].Count; num_localArea++)
            {
                var localAreaInfo = expandArea.ZstackLink.Values[objID][num_localArea];
                var z = localAreaInfo.Z;
                var targetLocalArea = localAreaInfo.Label2D;
                // The bounds are inclusive, which is why both scan loops use <=.
                var minx = (int)expandArea.Feature2D.BlobsMinX[localAreaInfo];
                var maxx = (int)expandArea.Feature2D.BlobsMaxX[localAreaInfo];
                var miny = (int)expandArea.Feature2D.BlobsMinY[localAreaInfo];
                var maxy = (int)expandArea.Feature2D.BlobsMaxY[localAreaInfo];
                // pointer to image adress
                var expandAreaData = expandArea.OImage[z].ImageDataPtr;
                var srcData = src.OImage[z].ImageDataPtr;
                var expandAreaWidthstep = expandArea.OImage[z].WidthStep;
                var srcWidthstep = src.OImage[z].WidthStep;
                // set column start to current index
                // to x minimam point
                var ind_expandArea = expandAreaWidthstep * miny + 4 * minx;
                // Both images start at (minx, miny) with 4-byte pixels, but each uses its own
                // width step.
                var ind_input = srcWidthstep * miny + 4 * minx;
                for (var yy = miny; yy <= maxy; yy++)
                {
                    // row start index
                    var indcurrent_expandArea = ind_expandArea;
                    var indcurrent_input = ind_input;
                    for (var xx = minx; xx <= maxx; xx++)
                    {
                        var m_expandArea = *(uint*)(expandAreaData + indcurrent_expandArea);
                        var m_input = *(uint*)(srcData + indcurrent_input);
                        // pick up local
                        if ((m_expandArea == targetLocalArea) &&
                            (m_input != outsideImageLabelIndex && m_input != uint.MaxValue))
                        {
                            // RepLabel must hold every valid source label met in the slice, or the
                            // SortedList indexer throws.
                            var sl = src.RepLabel[new LabelInfo(z, m_input)];
                            if (candidateInfo.Equals(sl) == false)
                            {
                                // Z of -1 marks the starting LabelInfo(-1, 0), meaning no source
                                // object has been met yet.
                                if (candidateInfo.Z == -1)
                                {
                                    candidateInfo = sl;
                                }
                                else
                                { // belong to other ZstackLink
                                    // A second, different representative means the expand object
                                    // spans two source objects. The scan stops and uint.MaxValue
                                    // is returned.
                                    return uint.MaxValue;
                                }
                            }
                        }
                        // to next point in row
                        indcurrent_expandArea += 4;
                        indcurrent_input += 4;
                    }
                    // to next row in rectangle
                    ind_expandArea += expandAreaWidthstep;
                    ind_input += srcWidthstep;
                }
            }
            // set dstLabel
            uint dstLabel;
            if (candidateInfo.Z == -1)
            {
                if (type == OperationTypeOfExpandRegion3D.Original)
                {
                    dstLabel = outsideImageLabelIndex;
                }
                else if (type == OperationTypeOfExpandRegion3D.Or)
                {
                    // The pre-increment hands out the next unused label. Example: with 5 source
                    // objects, the first unmatched object gets 6 and the next gets 7.
                    dstLabel = (uint)(++maxLabelIndex);
                }
                else
                {
                    throw new ArgumentException("Invalid Parameter", "type");
                }
            }
            else
            {
                // IndexOfKey gives the representative's position in the sorted ZstackLink, and +1
                // keeps 0 free for background. Example: index 2 gives label 3.
                dstLabel = (uint)(src.ZstackLink.IndexOfKey(candidateInfo) + 1);
            }
            return dstLabel;
        }
    }
}
