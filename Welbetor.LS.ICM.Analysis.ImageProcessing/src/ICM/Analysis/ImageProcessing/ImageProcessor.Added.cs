using System;
using System.Collections.Generic;
using System.Reflection;
using OpenCvSharp;
using OpenCvSharp.Blob;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    /// <summary>
    /// Members that the other ImageProcessor files call, made out of the class's own routines.
    /// </summary>
    public partial class ImageProcessor
    {
        /// <summary>
        /// Splits a binary (U8) stack into its six-connected regions and returns them as an F32
        /// label image with RepLabel, ZstackLink and features, as LabelingSixConnected makes it.
        /// </summary>
        public IImageData DivideEachRegion(IImageData src)
        {
            return LabelingSixConnected(src);
        }

        /// <summary>
        /// Writes the label of each pixel of blobs into dst, an F32 image whose pixels hold the
        /// labels as uint (0 is background), the form the label images are read in.
        /// </summary>
        private static unsafe void LabelImageRender(CvBlobs blobs, IplImage dst)
        {
            int[,] labels = blobs.Labels;
            int height = Math.Min(dst.Height, labels.GetLength(0));
            int width = Math.Min(dst.Width, labels.GetLength(1));
            for (int y = 0; y < height; y++)
            {
                uint* row = (uint*)(dst.ImageDataPtr + y * dst.WidthStep);
                for (int x = 0; x < width; x++)
                {
                    row[x] = (uint)labels[y, x];
                }
            }
        }

        /// <summary>
        /// Counts the voxels of object objID (by position in ZstackLink) by their connectivity
        /// number, taken over the object's own voxels with CalculateNumberOfConnects: 1 end point,
        /// 2 line point, 3 or more junction.
        /// </summary>
        private unsafe Dictionary<int, double> GetObjectConnectivityNumberCount(OcvImageData img, int objID)
        {
            var count = new Dictionary<int, double>();
            List<LabelInfo> parts = img.ZstackLink.Values[objID];
            var members = new HashSet<LabelInfo>(parts);
            var n = new int[27];
            foreach (LabelInfo label in parts)
            {
                int z = label.Z;
                for (int y = (int)img.Feature2D.BlobsMinY[label]; y <= (int)img.Feature2D.BlobsMaxY[label]; y++)
                {
                    for (int x = (int)img.Feature2D.BlobsMinX[label]; x <= (int)img.Feature2D.BlobsMaxX[label]; x++)
                    {
                        if (LabelAt(img, x, y, z) != label.Label2D) continue;
                        // n holds the layers z-1, z and z+1, each as the centre and then its eight
                        // neighbours in the order of ConstParamInSequentialSkeleton.neighbor9.
                        for (int layer = 0; layer < 3; layer++)
                        {
                            for (int k = 0; k < 9; k++)
                            {
                                int xx = x + Neighbor9X[k], yy = y + Neighbor9Y[k], zz = z - 1 + layer;
                                n[layer * 9 + k] = (xx >= 0 && yy >= 0 && zz >= 0 && xx < img.Width && yy < img.Height && zz < img.NumImages
                                    && members.Contains(new LabelInfo(zz, LabelAt(img, xx, yy, zz)))) ? 1 : 0;
                            }
                        }
                        int cn = CalculateNumberOfConnects(n);
                        double c;
                        count.TryGetValue(cn, out c);
                        count[cn] = c + 1;
                    }
                }
            }
            return count;
        }

        private static readonly int[] Neighbor9X = { 0, 0, -1, -1, -1, 0, 1, 1, 1 };
        private static readonly int[] Neighbor9Y = { 0, 1, 1, 0, -1, -1, -1, 0, 1 };

        private static unsafe uint LabelAt(OcvImageData img, int x, int y, int z)
        {
            IplImage plane = img.OImage[z];
            return ((uint*)(plane.ImageDataPtr + y * plane.WidthStep))[x];
        }

        /// <summary>
        /// Solves for dIdz with the abridged DCT. With useAperture the image is first set in a
        /// zero border of 20% of its width, as QPM_4THOrder does, and the result is cut back to
        /// imageWidth x imageHeight. The caller owns the returned image.
        /// </summary>
        private IplImage TIEFilter(IplImage dIdz, int highPassParameter, int imageWidth, int imageHeight, bool useAperture)
        {
            if (!useAperture)
            {
                return TIEAdridgedDCTBase(dIdz, highPassParameter, imageWidth, imageHeight);
            }
            int apertureWidth = (int)(imageWidth * 0.2);
            IplImage applyCvImage = MakeImageWithAperture(dIdz, imageWidth, imageHeight, apertureWidth);
            IplImage calcImage = TIEAdridgedDCTBase(applyCvImage, highPassParameter, imageWidth + 2 * apertureWidth, imageHeight + 2 * apertureWidth);
            IplImage result = Cv.CreateImage(new CvSize(imageWidth, imageHeight), BitDepth.F32, 1);
            CvMat region;
            Cv.GetSubRect(calcImage, out region, new CvRect(apertureWidth, apertureWidth, imageWidth, imageHeight));
            Cv.Copy(region, result);
            Cv.ReleaseImage(applyCvImage);
            Cv.ReleaseImage(calcImage);
            return result;
        }

        /// <summary>
        /// Removes from the skeleton dst (U8) every end branch shorter than length. labeled holds
        /// the skeleton's segments without junction points; a segment is an end branch when one
        /// of its voxels has a single skeleton neighbour (26-neighbourhood) and another touches a
        /// junction point (a skeleton voxel of no segment). getSkeLength gives the segment lengths.
        /// </summary>
        private unsafe void Pruning3DBase(ref IImageData dst, IImageData labeled, double length, Func<IImageData, double[]> getSkeLength)
        {
            OcvImageData o_dst = dst as OcvImageData;
            OcvImageData o_lbl = labeled as OcvImageData;
            double[] segmentLength = getSkeLength(labeled);

            var voxels = new List<int>();
            for (int i = 0; i < o_lbl.ZstackLink.Count; i++)
            {
                if (isStoping) throw new AbortedException(MethodBase.GetCurrentMethod().Name);
                if (segmentLength[i] >= length) continue;

                voxels.Clear();
                bool hasEndPoint = false;
                bool touchesJunction = false;
                foreach (LabelInfo label in o_lbl.ZstackLink.Values[i])
                {
                    int z = label.Z;
                    for (int y = (int)o_lbl.Feature2D.BlobsMinY[label]; y <= (int)o_lbl.Feature2D.BlobsMaxY[label]; y++)
                    {
                        for (int x = (int)o_lbl.Feature2D.BlobsMinX[label]; x <= (int)o_lbl.Feature2D.BlobsMaxX[label]; x++)
                        {
                            if (LabelAt(o_lbl, x, y, z) != label.Label2D) continue;
                            voxels.Add(x); voxels.Add(y); voxels.Add(z);
                            int neighbors = 0;
                            for (int zz = Math.Max(z - 1, 0); zz <= Math.Min(z + 1, o_dst.NumImages - 1); zz++)
                                for (int yy = Math.Max(y - 1, 0); yy <= Math.Min(y + 1, o_dst.Height - 1); yy++)
                                    for (int xx = Math.Max(x - 1, 0); xx <= Math.Min(x + 1, o_dst.Width - 1); xx++)
                                    {
                                        if ((xx == x && yy == y && zz == z) || SkeletonAt(o_dst, xx, yy, zz) == 0) continue;
                                        neighbors++;
                                        if (LabelAt(o_lbl, xx, yy, zz) == 0) touchesJunction = true;
                                    }
                            if (neighbors == 1) hasEndPoint = true;
                        }
                    }
                }
                if (!(hasEndPoint && touchesJunction)) continue;
                for (int v = 0; v < voxels.Count; v += 3)
                {
                    IplImage plane = o_dst.OImage[voxels[v + 2]];
                    *(plane.ImageDataPtr + voxels[v + 1] * plane.WidthStep + voxels[v]) = 0;
                }
            }
        }

        private static unsafe byte SkeletonAt(OcvImageData img, int x, int y, int z)
        {
            IplImage plane = img.OImage[z];
            return *(plane.ImageDataPtr + y * plane.WidthStep + x);
        }
    }
}
