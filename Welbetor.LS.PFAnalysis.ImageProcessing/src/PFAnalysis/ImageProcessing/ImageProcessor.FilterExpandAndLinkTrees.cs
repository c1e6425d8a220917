/*
 * Splits, filters, expands and links labeled 3D stacks. Each slice is a 32-bit image whose pixels
 * hold 2D labels, with 0 and uint.MaxValue skipped as background, and RepLabel and ZstackLink
 * group 2D labels into 3D objects. UpdateImageData splits each object's pixels in one slice into
 * connected blobs with fresh labels, and UpdateZStackLinkLabel then re-keys the groups it
 * extended. FilterByFeature erases groups whose feature value falls outside a range, and
 * ExpandDistanceImage3D chains binarization, a 3D distance transform, normalization and expansion.
 * CreateLinkTrees must run on the root image first, since the Include and Neighbor variants need
 * the LinkTrees and TemplateNode it stores to assign each child group a parent's link label by
 * centroid hit or by overlap with a dilated parent.
 */
using OpenCvSharp;
using OpenCvSharp.CPlusPlus;
using OpenCvSharp.Blob;
using OpenCvSharp.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Media3D;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        #region Analysis Method
            /// <summary>
            /// Relabels slice z of updateImage so that each representative object's pixels there
            /// are split into the connected blobs found by CvBlobs. Each blob is written back under
            /// a new 2D label numbered from 1 in this slice. Representatives are read from source,
            /// but the new labels are recorded in update.RepLabel under the old representative and
            /// appended to update.ZstackLink[rep], so UpdateZStackLinkLabel has to run afterwards
            /// to re-key those groups.
            /// </summary>
            private unsafe void UpdateImageData(IImageData source, ref IImageData updateImage, int z)
            {
                OcvImageData img = source as OcvImageData;
                OcvImageData update = updateImage as OcvImageData;

                int Lx = img.Width;
                int Ly = img.Height;

                byte* updatePtr = update.OImage[z].ImageDataPtr;
                int updWidthStep = update.OImage[z].WidthStep;

                // With no labels in source nothing is relabeled, but the slice's area and sum
                // features are still recomputed at the end.
                if (img.Feature2D.LabelInfoList.Count != 0)
                {
                    // Each representative gets a bounding box stored as {minX, maxX, minY, maxY},
                    // started inverted at (MaxValue, 0) so that the first pixel seen sets all four
                    // values.
                    Dictionary<LabelInfo, uint[]> rangeOfLabeInfo = new Dictionary<LabelInfo, uint[]>();   //範囲 minX, maxX, minY, maxY


                    //範囲初期化
                    Dictionary<LabelInfo, uint> areaOfLabeInfo = new Dictionary<LabelInfo, uint>();     //面積
                    // labelInfoDivide gathers every 2D label of this slice that shares a
                    // representative, so all of them are cut out together into one crop below.
                    Dictionary<LabelInfo, List<uint>> labelInfoDivide = new Dictionary<LabelInfo, List<uint>>();

                    foreach (LabelInfo labelInfo in img.Feature2D.LabelInfoList)
                    {
                        if (labelInfo.Z == z)
                        {
                            // Several 2D labels in one slice can map to the same representative;
                            // the first one creates the entries and later ones only join the list.
                            LabelInfo rep = img.RepLabel[labelInfo];

                            if (!rangeOfLabeInfo.ContainsKey(rep))
                            {
                                rangeOfLabeInfo.Add(rep, new uint[] { uint.MaxValue, 0, uint.MaxValue, 0 });
                                areaOfLabeInfo.Add(rep, 0);
                                labelInfoDivide.Add(rep, new List<uint> { labelInfo.Label2D });
                            }
                            else
                            {
                                labelInfoDivide[rep].Add(labelInfo.Label2D);
                            }
                        }
                    }

                    // Box and area come from the pixels actually present in update, looked up
                    // through source's RepLabel. The rangeOfLabeInfo lookup needs every labeled
                    // pixel's representative to have been registered from LabelInfoList above.
                    for (uint y = 0; y < Ly; y++)
                    {
                        long row = updWidthStep * y;
                        for (uint x = 0; x < Lx; x++)
                        {
                            // Pixels are 4-byte labels, so a pixel sits at x*4 bytes within a row
                            // of WidthStep bytes.
                            uint label = *(uint*)(updatePtr + row + x * 4);
                            if (label != 0 && label != uint.MaxValue)
                            {
                                LabelInfo rep = img.RepLabel[new LabelInfo(z, label)];

                                uint[] range = rangeOfLabeInfo[rep];

                                if (range[0] > x) range[0] = x; //minX
                                if (range[1] < x) range[1] = x; //maxX
                                if (range[2] > y) range[2] = y; //minY
                                if (range[3] < y) range[3] = y; //maxY

                                areaOfLabeInfo[rep]++;
                                
                            }

                        }
                    }

                    // Numbering restarts at 1 on every call, so new labels are unique within slice
                    // z only.
                    uint newLabel = 1;
                    // Old labels are read from the clone while the live slice is zeroed and
                    // rewritten, so new labels written back can never be mistaken for old labels
                    // still to be read.
                    IplImage updateClone = update.OImage[z].Clone();
                    update.OImage[z].SetZero();
                    byte* updateClonePtr = updateClone.ImageDataPtr;



                    foreach (KeyValuePair<LabelInfo, uint[]> item in rangeOfLabeInfo)
                    {
                        LabelInfo key = item.Key;

                        //Repです
                        if (areaOfLabeInfo[key] == 0) continue;

                        uint minX = item.Value[0];
                        uint maxX = item.Value[1];
                        uint minY = item.Value[2];
                        uint maxY = item.Value[3];

                        // Example: minX=10 and maxX=14 give w=5, so the crop covers columns 10 to
                        // 14.
                        uint w = maxX - minX + 1;
                        uint h = maxY - minY + 1;

                        // The float crop is marked with 255 wherever a member label lies, then
                        // thresholded above 10 into the 8-bit mask that CvBlobs needs.
                        IplImage lowerImg = Cv.CreateImage(Cv.Size((int)w, (int)h), BitDepth.F32, 1);
                        lowerImg.SetZero();
                        byte* lowerImgPtr = lowerImg.ImageDataPtr;
                        int lowerWidthStep = lowerImg.WidthStep;
                        // Every member 2D label paints into the same crop, so pieces of one object
                        // that touch fall into one shared blob.
                        foreach (uint label in labelInfoDivide[key])
                        {
                            for (uint y = minY; y <= maxY; y++)
                            {
                                long row = updWidthStep * y;
                                long lowerrow = lowerWidthStep * (y - minY);
                                for (uint x = minX; x <= maxX; x++)
                                {
                                    // Reads from the clone in full-image coordinates and writes
                                    // into the crop at (x-minX, y-minY).
                                    uint pix = *(uint*)(updateClonePtr + row + x * 4);
                                    if (pix == label)
                                    {
                                        *(float*)(lowerImgPtr + lowerrow + x * 4 - minX * 4) = 255.0f;
                                    }
                                }
                            }
                        }

                        IplImage lowerImgU8 = Cv.CreateImage(Cv.Size((int)w, (int)h), BitDepth.U8, 1);
                        Cv.Threshold(lowerImg, lowerImgU8, 10, 255, ThresholdType.Binary);
                        lowerImg.Dispose();
                        // CvBlobs labels the connected regions of the mask, and LabelImageRender
                        // draws their labels into labeledImage in crop coordinates.
                        CvBlobs blob = new CvBlobs();
                        IplImage labeledImage = Cv.CreateImage(Cv.Size((int)w, (int)h), BitDepth.F32, 1);
                        blob.Label(lowerImgU8);
                        LabelImageRender(blob, labeledImage);
                        lowerImgU8.Dispose();

                        // A crop with no blob writes nothing back, so those pixels stay 0 in the
                        // zeroed slice.
                        if (blob.Count > 0)
                        {
                            byte* labeledImgPtr = labeledImage.ImageDataPtr;
                            int labeledWidthStep = labeledImage.WidthStep;
                            foreach (var subItem in blob)
                            {
                                // Each blob becomes a new 2D object in slice z that points to the
                                // old representative in RepLabel and joins its ZstackLink group.
                                LabelInfo newLabelInfo = new LabelInfo(z, newLabel);
                                newLabel++;
                                update.RepLabel.Add(newLabelInfo, key);
                                update.ZstackLink[key].Add(newLabelInfo);
                                // minX and minY are passed as the offset, and the box read back is
                                // then used in full-image coordinates. That is why the labeled
                                // crop is indexed with x-minX and y-minY below; for example, crop
                                // column 2 with minX=10 lands at image column 12.
                                update.Feature2D.SetBlobFeature(newLabelInfo, subItem.Value, minX, minY);

                                uint blobMinX = update.Feature2D.BlobsMinX[newLabelInfo];
                                uint blobMinY = update.Feature2D.BlobsMinY[newLabelInfo];
                                uint blobMaxX = update.Feature2D.BlobsMaxX[newLabelInfo];
                                uint blobMaxY = update.Feature2D.BlobsMaxY[newLabelInfo];
                                int label = subItem.Value.Label;

                                for (uint y = blobMinY; y <= blobMaxY; y++)
                                {
                                    long row = updWidthStep * y;
                                    // The labeled crop is addressed with its own WidthStep and a
                                    // row of y - minY.
                                    long lowerrow = labeledWidthStep * (y - minY);
                                    for (uint x = blobMinX; x <= blobMaxX; x++)
                                    {
                                        uint pix = *(uint*)(labeledImgPtr + lowerrow + x * 4 - minX * 4);
                                        if (pix == label)
                                        {
                                            *(int*)(updatePtr + row + x * 4) = (int)newLabelInfo.Label2D;
                                        }
                                    }
                                }
                            }
                        }

                        labeledImage.Dispose();
                    }

                    updateClone.Dispose();
                }

                // Recomputes the slice-z features from the relabeled image, also when no labels
                // existed.
                update.Feature2D.SetAreaSumXYZ(update.OImage[z], z);
            }



            //新しく生成されたラベル情報が大本のZstackLinkに登録する処理
            private void UpdateZStackLinkLabel(ref IImageData updateImage)
            {
                // Groups whose key is no longer among their own members, such as those extended by
                // UpdateImageData, are re-keyed to their first member, and every member's RepLabel
                // entry is repointed to it. Groups that still contain their key keep it.
                OcvImageData update = updateImage as OcvImageData;

                SortedList<LabelInfo, List<LabelInfo>> newZstackLink = new SortedList<LabelInfo, List<LabelInfo>>();

                foreach (var item in update.ZstackLink)
                {
                    // Empty groups are dropped from the rebuilt list.
                    if (item.Value.Count == 0) continue;

                    LabelInfo newKey = item.Key;
                    if (!item.Value.Contains(newKey))
                    {
                        //is keyRep
                        newKey = item.Value.First();

                        foreach (LabelInfo it in item.Value)
                        {
                            update.RepLabel[it] = newKey;
                        }
                    }

                    // SortedList.Add throws if two groups end up with the same key. The rebuilt
                    // list sorts groups by their new keys, which sets the index order that
                    // FilterByFeature and the link methods use.
                    newZstackLink.Add(newKey, item.Value);
                }
                update.ZstackLink = newZstackLink;
            }

        #endregion

        #region FilterByFeature
        /// <summary>
        /// value[i] belongs to the i-th ZstackLink group by sorted-list index, so value must follow
        /// img.ZstackLink's order. Groups with lower &lt;= value &lt;= upper, both ends inclusive,
        /// are kept; the others have their pixels zeroed and their 2D features removed. Example:
        /// value {5, 12, 20} with lower 10 and upper 20 keeps groups 1 and 2 and erases group 0.
        /// </summary>
        public void FilterByFeature(IImageData imgLabel, double[] value, double lower, double upper)
        {
            if (imgLabel == null || imgLabel.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imgLabel");
            }

            OcvImageData img = imgLabel as OcvImageData;
            SortedList<LabelInfo, LabelInfo> repLabel = img.RepLabel;
            SortedList<LabelInfo, List<LabelInfo>> zstackLink = img.ZstackLink;
            OcvImageDataFeature2D imgParamList = img.Feature2D;

            Dictionary<LabelInfo, LabelInfo> newRepLabel = new Dictionary<LabelInfo, LabelInfo>(repLabel.Count);
            SortedList<LabelInfo, List<LabelInfo>> newZstackLink = new SortedList<LabelInfo, List<LabelInfo>>(zstackLink.Count);
            List<LabelInfo> newLabelInfoList = new List<LabelInfo>(imgParamList.LabelInfoList.Count);

            // enableFlag records the keep or drop decision per group so that UpdateFeature3D can
            // drop the matching 3D features.
            bool[] enableFlag = new bool[value.Length];

            for (int imgId = 0; imgId < value.Length; imgId++)
            {
                // The abort check runs once per group, so an abort leaves the groups before this
                // index already erased from the image.
                if (isStoping) throw new AbortedException(MethodBase.GetCurrentMethod().Name);

                if (lower <= value[imgId] && value[imgId] <= upper)
                {
                    newZstackLink.Add(zstackLink.Keys[imgId], zstackLink.Values[imgId]);
                    foreach (LabelInfo li in zstackLink.Values[imgId])
                    {
                        // RepLabel is rebuilt from the kept groups so that every member points at
                        // its group key; Add throws if a 2D label sits in two kept groups.
                        newRepLabel.Add(li, zstackLink.Keys[imgId]);
                        newLabelInfoList.Add(li);
                    }

                    enableFlag[imgId] = true;
                }
                else
                {
                    // This must run before img.ZstackLink is replaced below, because
                    // RemoveLabelImage finds the group by index in the current list.
                    RemoveLabelImage(ref img, imgId);
                    imgParamList.RemoveFeature2D(zstackLink.Values[imgId]);

                    enableFlag[imgId] = false;
                }
            }

            img.UpdateFeature3D(enableFlag);

            // Replacing the maps only after the loop keeps every imgId index valid for the whole
            // loop.
            img.RepLabel = new SortedList<LabelInfo, LabelInfo>(newRepLabel);
            img.ZstackLink = newZstackLink;
            img.Feature2D.UpdateLabelInfoList(newLabelInfoList);
        }

        /// <summary>
        /// Zeroes each member's pixels inside its stored bounding box on its own slice, leaving
        /// other labels that share the box untouched. Every member needs BlobsMinX, BlobsMaxX,
        /// BlobsMinY and BlobsMaxY entries.
        /// </summary>
        private unsafe void RemoveLabelImage(ref OcvImageData img, int index)
        {
            List<LabelInfo> list = img.ZstackLink.Values[index];

            for (int i = 0; i < list.Count; i++)
            {
                LabelInfo li = list[i];
                int z = li.Z;
                uint label = li.Label2D;
                uint minWidth = img.Feature2D.BlobsMinX[li];
                uint maxWidth = img.Feature2D.BlobsMaxX[li];
                uint minHeight = img.Feature2D.BlobsMinY[li];
                uint maxHeight = img.Feature2D.BlobsMaxY[li];
                int widthStep = img.OImage[z].WidthStep;

                // ptr starts at row minHeight and advances one WidthStep per row. xptr is a uint
                // pointer, so xptr + x steps over x whole pixels.
                byte* ptr = (byte*)img.OImage[z].ImageDataPtr + minHeight * widthStep;
                for (uint y = minHeight; y <= maxHeight; y++)
                {
                    uint* xptr = (uint*)ptr;
                    for (uint x = minWidth; x <= maxWidth; x++)
                    {
                        if (*(uint*)(xptr + x) == label)
                        {
                            *(int*)(xptr + x) = 0;
                        }
                    }

                    ptr += widthStep;
                }
            }
        }


        #endregion

        #region  ExpandByDistanceTransform
        /// <summary>
        /// Binarizes expandArea, takes its 3D distance transform and rescales that to 0..65535,
        /// then passes the result with src, 0, iteration and mode to ExpandImage3D. Its output is
        /// returned and the caller owns it. Each intermediate is released as soon as the next stage
        /// exists, and finally releases them on the failure paths too.
        /// </summary>
        public IImageData ExpandDistanceImage3D(IImageData src, IImageData expandArea, int iteration, bool mode = false)
        {
            if (src == null || src.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "src");
            if (expandArea == null || expandArea.Type != ImageType.F32)
                throw new ArgumentException("Invalid Parameter", "expandArea");

            IImageData binarizeArea = null;
            IImageData binaryDistance = null;
            IImageData normalized = null;

            IImageData dst = null;
            try
            {
                binarizeArea = BinarizeRegion(expandArea);
                binaryDistance = DistanceImage3D(binarizeArea);
                ReleaseIImageData(binarizeArea);

                normalized = NormalizedImage3D(binaryDistance, 0, 65535);
                ReleaseIImageData(binaryDistance);

                dst = ExpandImage3D(src, normalized, 0, iteration, mode);
                ReleaseIImageData(normalized);

                return dst;
            }
            catch (AbortedException ae)
            {
                throw ae;
            }
            finally
            {
                ReleaseIImageData(binarizeArea);
                ReleaseIImageData(binaryDistance);
                ReleaseIImageData(normalized);
            }
        }

        /// <summary>
        /// Allocates an F32 image matching src's width, height and slice count. If the fill is
        /// aborted, dst is released before rethrowing, so the caller never receives a partly filled
        /// image.
        /// </summary>
        private IImageData NormalizedImage3D(IImageData src, double lower, double upper)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);

            try
            {
                NormalizedImage3D(src, dst, lower, upper);
            }
            catch (AbortedException ae)
            {
                ReleaseIImageData(dst);
                throw ae;
            }

            return dst;
        }

        /// <summary>
        /// Maps src linearly so that the global minimum over all slices goes to lower and the
        /// maximum to upper. Example: min 0, max 10 and range 0..65535 give a=6553.5, so a pixel of
        /// 4 becomes 26214. lower equal to upper is allowed and sets every pixel to lower, since a
        /// is then 0.
        /// </summary>
        private unsafe void NormalizedImage3D(IImageData src, IImageData dst, double lower, double upper)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            if (upper - lower < 0)
            {
                throw new ArgumentException("Invalid Parameter", "lowerupper");
            }

            OcvImageData img = src as OcvImageData;
            OcvImageData img_dst = dst as OcvImageData;

            int imageWidth = img.Width;
            int imageHeight = img.Height;
            int numImages = img.NumImages;

            float minimumF;
            float maximumF;

            OcvImageDataMinMax(img, out minimumF, out maximumF);

            float lowerF = (float)lower;
            float upperF = (float)upper;

            float signum = maximumF - minimumF;
            float scale = upperF - lowerF;

            // A constant image gives no scale, so every pixel is filled with lower if the constant
            // is 0 and with upper otherwise. For example, an all-zero input becomes all lower, and
            // a constant 3 becomes all upper.
            if (signum == 0.0f)
            {
                float value = minimumF == 0.0f ? lowerF : upperF;
                ParallelFor(0, numImages, numThread, () => isStoping, z =>
                {
                    Cv.Set(img_dst.OImage[z], new CvScalar(value));
                });
                return;
            }

            float a = scale / signum;

            // Slices are processed one after another with each slice's rows in parallel, and each
            // row writes only its own dst row.
            for (int z = 0; z < numImages; z++)
            {
                byte* srcImagePointer = img.OImage[z].ImageDataPtr;
                byte* dstImagePointer = img_dst.OImage[z].ImageDataPtr;
                int srcWidthStep = img.OImage[z].WidthStep;
                int dstWidthStep = img_dst.OImage[z].WidthStep;

                ParallelFor(0, imageHeight, numThread, () => isStoping, y =>
                {
                    float* srcPointer = (float*)(srcImagePointer + y * srcWidthStep);
                    float* dstPointer = (float*)(dstImagePointer + y * dstWidthStep);

                    for (int x = 0; x < imageWidth; x++)
                    {
                        *dstPointer = (*srcPointer - minimumF) * a + lowerF;
                        srcPointer++;
                        dstPointer++;
                    }
                });
            }

        }

        /// <summary>
        /// Per-slice minima and maxima are computed in parallel into separate array entries, so no
        /// thread shares a slot, and are then reduced serially. The image needs at least one slice,
        /// because the reduction starts from entry 0.
        /// </summary>
        private unsafe void OcvImageDataMinMax(OcvImageData img, out float min, out float max)
        {
            int imageWidth = img.Width;
            int imageHeight = img.Height;
            int numImage = img.NumImages;

            float[] minList = new float[numImage];
            float[] maxList = new float[numImage];

            ParallelFor(0, numImage, numThread, () => isStoping, z => {
                // The start values are float.MaxValue and float.MinValue, the most negative float,
                // so the first pixel replaces both.
                minList[z] = float.MaxValue;
                maxList[z] = float.MinValue;

                byte* imagePointer = img.OImage[z].ImageDataPtr;
                int widthStep = img.OImage[z].WidthStep;

                for (int y = 0; y < imageHeight; y++)
                {
                    float* pointer = (float*)imagePointer;

                    for (int x = 0; x < imageWidth; x++)
                    {
                        if (minList[z] > *pointer) minList[z] = *pointer;
                        if (maxList[z] < *pointer) maxList[z] = *pointer;

                        pointer++;
                    }

                    // imagePointer is local to this slice's lambda and moves by WidthStep because
                    // rows may be padded beyond Width*4 bytes.
                    imagePointer += widthStep;
                }
            });

            min = minList[0];
            max = maxList[0];
            for (int i = 1; i < numImage; i++)
            {
                if (min > minList[i])
                    min = minList[i];

                if (max < maxList[i])
                    max = maxList[i];
            }
        }
        #endregion

        #region CreateLinkTreesMethod

        /// <summary>
        /// Builds the link forest for a root image. Each ZstackLink group becomes its own channel
        /// through RootLabeling and gets a clone of the template tree whose ObjectID equals its
        /// index. The forest and the template root are stored on the image, and the Include and
        /// Neighbor variants throw unless their parent image carries both.
        /// </summary>
        public LinkTrees CreateLinkTrees(IImageData img, LinkTreesTemplate tempTree)
        {
            if (img == null || img.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "img");
            }

            if (tempTree == null)
            {
                throw new ArgumentException("Invalid Parameter", "tempTree");
            }

            OcvImageData ocvimg = img as OcvImageData;
            RootLabeling(ocvimg);

            LinkTrees lt = tempTree.CloneStructure();

            // Every link name gets empty ID and UID lookups, and only the root link's ID lookup is
            // filled here.
            foreach (var key in lt.LinkNodeInfoOfLink.Keys)
            {
                lt.TreeFromNodeIDDic.Add(key, new Dictionary<int, LinkTree>());
                lt.TreeFromNodeUIDDic.Add(key, new Dictionary<long, LinkTree>());
            }

            // The root link is found through the template root's InfoKey, and channel i maps to
            // tree i in both TreeIDDic and this lookup.
            string keyLink = tempTree.LinkNodeInfoOfInfoKey[tempTree.TemplateTree.Root.InfoKey].LinkName;
            Dictionary<int, LinkTree> dic = lt.TreeFromNodeIDDic[keyLink];

            for (int i = 0; i < ocvimg.ChannelLinkSet.Count; i++)
            {
                LinkTree tempLinkTree = tempTree.TemplateTree.CloneStructure();
                tempLinkTree.ObjectID = i;
                tempLinkTree.Root.ObjectID = i;
                lt.TreeIDDic.Add(i, tempLinkTree);
                dic.Add(i, tempLinkTree);
            }

            ocvimg.LinkTrees = lt;
            ocvimg.TemplateNode = tempTree.TemplateTree.Root;

            return lt;
        }

        /// <summary>
        /// Group i gets link label i and sits alone in channel i, so link labels and channels match
        /// ZstackLink indexes. Example: 3 groups give LinkLabel {0,1,2} and ChannelLinkSet
        /// {{0},{1},{2}}.
        /// </summary>
        private void RootLabeling(OcvImageData img)
        {
            img.LinkLabel = new List<int>(img.ZstackLink.Count);
            img.ChannelLinkSet = new List<List<int>>(img.ZstackLink.Count);

            for (int i = 0; i < img.ZstackLink.Count; i++)
            {
                img.LinkLabel.Add(i);
                img.ChannelLinkSet.Add(new List<int> { i });
            }
        }

        #endregion

        #region LinkFunction
        /// <summary>
        /// Links each linkNode group one-to-one to the parent group under its rounded centroid.
        /// Labels are written on a new image for the target link, and that image is returned.
        /// </summary>
        public IImageData Include(IImageData parentNode, IImageData linkNode, string targetName)
        {
            if (parentNode == null || parentNode.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "parentNode");
            }

            if (linkNode == null || linkNode.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "linkNode");
            }

            if (targetName == null)
            {
                throw new ArgumentException("Invalid Parameter", "targetName");
            }

            return IncludeProcess(parentNode, linkNode, targetName, IncludeLabeling);
        }

        private void IncludeLabeling(OcvImageData parent, OcvImageData child)
        {
            InitializeChildLinkLabelChannelLinkSet(parent, child);

            Point3D[] parentListXYZ = GetCentroidXYZ(parent);
            Point3D[] childListXYZ = GetCentroidXYZ(child);

            // line holds one value per parent group, starting at double.MaxValue. It is shared
            // across all child iterations and passed to SetLabelOneToOne together with both
            // centroid arrays.
            double[] line = new double[parent.ZstackLink.Count];

            for (int i = 0; i < parent.ZstackLink.Count; i++)
            {
                line[i] = double.MaxValue;
            }

            for (int i = 0; i < child.ZstackLink.Count; i++)
            {
                // ZCentroid.Values[i] is taken as the centroid of ZstackLink group i, so both
                // lists share index order. pIndex is -1 when the centroid falls on background.
                int parentLinkLabel = GetParentLinkLabelInInclude(parent, child.ZCentroid.Values[i], out int pIndex);

                SetLabelOneToOne(parentLinkLabel, pIndex, parentListXYZ, child, i, childListXYZ, line);
            }
        }

        public IImageData IncludeToMany(IImageData parentNode, IImageData linkNode, string targetName)
        {
            if (parentNode == null || parentNode.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "parentNode");
            }

            if (linkNode == null || linkNode.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "linkNode");
            }

            if (targetName == null)
            {
                throw new ArgumentException("Invalid Parameter", "targetName");
            }

            // Uses the same centroid lookup as Include but assigns through SetLabelOneToMany, with
            // no centroid arrays or per-parent values.
            return IncludeProcess(parentNode, linkNode, targetName, IncludeToManyLabeling);
        }

        private void IncludeToManyLabeling(OcvImageData parent, OcvImageData child)
        {
            InitializeChildLinkLabelChannelLinkSet(parent, child);

            for (int i = 0; i < child.ZstackLink.Count; i++)
            {
                int parentLinkLabel = GetParentLinkLabelInInclude(parent, child.ZCentroid.Values[i]);

                SetLabelOneToMany(parentLinkLabel, child, i);
            }
        }

        public IImageData Neighbor(IImageData parentNode, IImageData linkNode, string targetName)
        {
            // Uses a neighborhood size of 1.
            return Neighbor(parentNode, linkNode, targetName, 1);
        }

        /// <summary>
        /// Assigns each child group one-to-one to the already linked parent whose dilated region
        /// covers most of its pixels.
        /// </summary>
        public IImageData Neighbor(IImageData parentNode, IImageData linkNode, string targetName, int size)
        {
            if (parentNode == null || parentNode.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "parentNode");
            }

            if (linkNode == null || linkNode.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "linkNode");
            }

            if (targetName == null)
            {
                throw new ArgumentException("Invalid Parameter", "targetName");
            }

            return NeighborProcess(parentNode, linkNode, targetName, size, NeighborLabeling);
        }

        private void NeighborLabeling(OcvImageData parent, OcvImageData child, int size)
        {
            InitializeChildLinkLabelChannelLinkSet(parent, child);

            Point3D[] parentListXYZ = GetCentroidXYZ(parent);
            Point3D[] childListXYZ = GetCentroidXYZ(child);

            double[] line = new double[parent.ZstackLink.Count];

            for (int i = 0; i < parent.ZstackLink.Count; i++)
            {
                line[i] = double.MaxValue;
            }

            // Only a temporary dilated copy of parent is made; parent itself is not dilated, and
            // the copy is released after the loop.
            OcvImageData dilatedParent = DilateRegion(parent, size) as OcvImageData;

            for (int i = 0; i < child.ZstackLink.Count; i++)
            {
                int parentLinkLabel = GetParentLinkLabelNeighbor(parent, dilatedParent, child, i, out int pIndex);

                SetLabelOneToOne(parentLinkLabel, pIndex, parentListXYZ, child, i, childListXYZ, line);
            }

            ReleaseIImageData(dilatedParent);
        }

        public IImageData NeighborToMany(IImageData parentNode, IImageData linkNode, string targetName)
        {
            return NeighborToMany(parentNode, linkNode, targetName, 1);
        }

        /// <summary>
        /// Unlike the overload above, this one rejects a size below 1 before dilating.
        /// </summary>
        public IImageData NeighborToMany(IImageData parentNode, IImageData linkNode, string targetName, int size)
        {
            if (parentNode == null || parentNode.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "parentNode");
            }

            if (linkNode == null || linkNode.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "linkNode");
            }

            if (targetName == null)
            {
                throw new ArgumentException("Invalid Parameter", "targetName");
            }

            if (size < 1)
            {
                throw new ArgumentException("Invalid Parameter", "size");
            }

            return NeighborProcess(parentNode, linkNode, targetName, size, NeighborToManyLabeling);
        }

        private void NeighborToManyLabeling(OcvImageData parent, OcvImageData child, int size)
        {
            InitializeChildLinkLabelChannelLinkSet(parent, child);

            OcvImageData dilatedParent = DilateRegion(parent, size) as OcvImageData;

            for (int i = 0; i < child.ZstackLink.Count; i++)
            {
                int parentLinkLabel = GetParentLinkLabelNeighbor(parent, dilatedParent, child, i);

                SetLabelOneToMany(parentLinkLabel, child, i);
            }

            ReleaseIImageData(dilatedParent);
        }

        /// <summary>
        /// Clears LinkLabel and ChannelLinkSet; LinkTrees and TemplateNode are left in place.
        /// </summary>
        public void InitializeLinkParameter(IImageData image)
        {
            if (image == null || image.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "image");
            }

            (image as OcvImageData).LinkLabel = null;
            (image as OcvImageData).ChannelLinkSet = null;
        }

        /// <summary>
        /// Makes a copy of child for the target link and runs the labeling on parent and that copy.
        /// It then calls ChangeLinkLabelAndChannelLinkSet with the original child and the copy,
        /// followed by SetNodeIndex on the copy. The labeling method receives the copy as its child
        /// argument.
        /// </summary>
        private IImageData IncludeProcess(IImageData parentNode, IImageData linkNode, string targetName, Action<OcvImageData, OcvImageData> method)
        {
            OcvImageData parent = parentNode as OcvImageData;
            OcvImageData child = linkNode as OcvImageData;
            OcvImageData result = CreateLinkedOcvImageData(parent, child, targetName);

            method(parent, result);

            ChangeLinkLabelAndChannelLinkSet(child, result);
            SetNodeIndex(result);

            return result;
        }

        private IImageData NeighborProcess(IImageData parentNode, IImageData linkNode, string targetName, int size, Action<OcvImageData, OcvImageData, int> method)
        {
            OcvImageData parent = parentNode as OcvImageData;
            OcvImageData child = linkNode as OcvImageData;
            // The steps match IncludeProcess, with size passed through to the labeling method.
            OcvImageData result = CreateLinkedOcvImageData(parent, child, targetName);

            method(parent, result, size);

            ChangeLinkLabelAndChannelLinkSet(child, result);
            SetNodeIndex(result);

            return result;
        }

        /// <summary>
        /// Throws unless parent went through CreateLinkTrees or an earlier link step. result shares
        /// parent's LinkTrees and takes as TemplateNode the first child of parent's template node
        /// whose InfoKey matches targetName's link info. That lets result serve as parent for the
        /// next link step.
        /// </summary>
        private OcvImageData CreateLinkedOcvImageData(OcvImageData parent, OcvImageData child, string targetName)
        {
            if (parent.LinkTrees == null || parent.TemplateNode == null)
            {
                throw new ArgumentException("Invalid Parameter", "parent");
            }

            OcvImageData result = child.ShallowCopy();

            LinkNodeInfo info = parent.LinkTrees.LinkNodeInfoOfLink[targetName];
            result.LinkTrees = parent.LinkTrees;

            foreach (INode n in parent.TemplateNode.Children)
            {
                if (n.InfoKey == info.Key)
                {
                    result.TemplateNode = n;
                    break;
                }
            }

            return result;
        }

        private void InitializeChildLinkLabelChannelLinkSet(OcvImageData parent, OcvImageData child)
        {
            // -1 marks a child group that is not yet linked.
            child.LinkLabel = new List<int>(child.ZstackLink.Count);

            for (int i = 0; i < child.ZstackLink.Count; i++)
            {
                child.LinkLabel.Add(-1);
            }

            // One empty list per parent channel keeps channel indexes aligned between parent and
            // child.
            child.ChannelLinkSet = new List<List<int>>(parent.ChannelLinkSet.Count);

            for (int i = 0; i < parent.ChannelLinkSet.Count; i++)
            {
                child.ChannelLinkSet.Add(new List<int>());
            }
        }

        private int GetParentLinkLabelInInclude(OcvImageData parent, Point3D childCentroid)
        {
            return GetParentLinkLabelInInclude(parent, childCentroid, out _);
        }

        private unsafe int GetParentLinkLabelInInclude(OcvImageData parent, Point3D childCentroid, out int parentIndex)
        {
            // Rounds by adding 0.5 and truncating, so for non-negative coordinates 3.5 becomes 4
            // and 3.49 becomes 3.
            int x = (int)(childCentroid.X + 0.5);
            int y = (int)(childCentroid.Y + 0.5);
            int z = (int)(childCentroid.Z + 0.5);

            // Reads parent's 32-bit label at that voxel, so the rounded centroid has to lie inside
            // the image.
            uint pixel = *(uint*)((int*)(parent.OImage[z].ImageDataPtr + parent.OImage[z].WidthStep * y) + x);

            int parentLinkLabel;
            // A background pixel gives -1 for both outputs. A labeled parent whose LinkLabel is -1
            // also returns -1, while parentIndex is still set.
            if (pixel != 0 && pixel != uint.MaxValue)
            {
                LabelInfo pRep = parent.RepLabel[new LabelInfo(z, pixel)];
                parentIndex = parent.ZstackLink.IndexOfKey(pRep);
                parentLinkLabel = parent.LinkLabel[parentIndex];
            }
            else
            {
                parentIndex = -1;
                parentLinkLabel = -1;
            }

            return parentLinkLabel;
        }

        private int GetParentLinkLabelNeighbor(OcvImageData parent, OcvImageData dilatedParent, OcvImageData child, int id)
        {
            return GetParentLinkLabelNeighbor(parent, dilatedParent, child, id, out _);
        }

        private unsafe int GetParentLinkLabelNeighbor(OcvImageData parent, OcvImageData dilatedParent, OcvImageData child, int id, out int maxParentIndex)
        {
            // Counts, per parent group, the pixels of child group id's 2D members that land on
            // labeled pixels of dilatedParent, counting only parents already linked. The index
            // comes from dilatedParent's RepLabel and ZstackLink but is used on parent.LinkLabel,
            // so both images must order their groups alike.
            var dic = new Dictionary<int, double>();

            for (int index = 0; index < child.ZstackLink.Values[id].Count; index++)
            {
                LabelInfo li = child.ZstackLink.Values[id][index];
                int z = li.Z;
                uint label = li.Label2D;
                int minWidth = (int)child.Feature2D.BlobsMinX[li];
                int maxWidth = (int)child.Feature2D.BlobsMaxX[li];
                int minHeight = (int)child.Feature2D.BlobsMinY[li];
                int maxHeight = (int)child.Feature2D.BlobsMaxY[li];

                byte* pChild = child.OImage[z].ImageDataPtr;
                byte* pDilParent = dilatedParent.OImage[z].ImageDataPtr;
                int childWidthStep = child.OImage[z].WidthStep;
                int dilParentWidthStep = dilatedParent.OImage[z].WidthStep;

                // These are byte offsets of the box's top-left pixel in each image, advanced 4 per
                // pixel and one WidthStep per row.
                int childPtr = childWidthStep * minHeight + 4 * minWidth;
                int dilParentPtr = dilParentWidthStep * minHeight + 4 * minWidth;
                for (int y = minHeight; y <= maxHeight; y++)
                {
                    int childX = childPtr;
                    int dilX = dilParentPtr;
                    for (int x = minWidth; x <= maxWidth; x++)
                    {
                        uint cPix = *(uint*)(pChild + childX);
                        uint dPix = *(uint*)(pDilParent + dilX);
                        if (cPix == label && dPix != 0 && dPix != uint.MaxValue)
                        {

                            LabelInfo dParentLI = dilatedParent.RepLabel[new LabelInfo(z, dPix)];
                            int dParentIndex = dilatedParent.ZstackLink.IndexOfKey(dParentLI);
                            if (parent.LinkLabel[dParentIndex] != -1)
                            {
                                if (dic.ContainsKey(dParentIndex))
                                {
                                    dic[dParentIndex]++;
                                }
                                else
                                {
                                    dic.Add(dParentIndex, 1);
                                }
                            }
                        }

                        childX += 4;
                        dilX += 4;
                    }

                    childPtr += childWidthStep;
                    dilParentPtr += dilParentWidthStep;
                }
            }

            // The largest count wins, and because the comparison is strict, a tie keeps the parent
            // enumerated first. Example: 30 pixels over parent 2 and 12 over parent 5 return
            // parent.LinkLabel[2] with maxParentIndex 2, while no overlap returns -1.
            maxParentIndex = -1;
            double maxLine = double.MinValue;
            foreach (KeyValuePair<int, double> item in dic)
            {
                double value = item.Value;
                if (maxLine < value)
                {
                    maxLine = value;
                    maxParentIndex = item.Key;
                }
            }

            if (maxParentIndex != -1)
            {
                return parent.LinkLabel[maxParentIndex];
            }
            else
            {
                return -1;
            }
        }
        #endregion
    }
}
