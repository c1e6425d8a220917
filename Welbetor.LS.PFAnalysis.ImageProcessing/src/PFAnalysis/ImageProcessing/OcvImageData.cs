/*
 * Holds a z-stack of OpenCV images along with per-label data and provides 3D measurements derived
 * from that data. The Feature2D object and the zLink grouping are the inputs from which the
 * calculator field derives volume, centroid, bounding, polygon and intensity lists. Each list is
 * computed on first request and kept in a z-field cache. The intensity methods measure this
 * object's images against those of a second instance, and they reuse the cached results while that
 * instance's image list is the same object; UpdateFeature3D filters the caches by position, and
 * Dispose, ShallowCopy and Clone decide which instance releases the native images.
 */
using OpenCvSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Media.Media3D;

using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    /// <summary>
    /// Fields marked NonSerialized, which include the images, zLink and every derived z-list, are
    /// not written by serialization. A deserialized instance therefore starts with them null, while
    /// fea2D, repLabel and the calculator are kept.
    /// </summary>
    [Serializable]
    internal class OcvImageData : IImageData, IDisposable, ICloneable
    {
        internal const int IImageDataNumber = 1;
        internal const int Current_Version = 1;

        /// <summary>
        /// One image per z slice, indexed by z in the indexer. This instance owns them, and Dispose
        /// releases each one.
        /// </summary>
        [NonSerialized]
        private List<IplImage> img = new List<IplImage>();

        private ImageType type;
        private int width;
        private int height;
        private int numImages;

        private OcvImageDataFeature2D fea2D;
        /// <summary>
        /// Reference to the image list of the last intensity source passed to a Get*Intensity
        /// method. It is compared by reference to decide whether the cached intensity lists can be
        /// reused. It belongs to that other instance and is never released here.
        /// </summary>
        [NonSerialized]
        private List<IplImage> imgIntensity;

        private bool isSkeleton = false;

        // Extremity
        private SortedList<LabelInfo, LabelInfo> repLabel = null;  // Representative node

        // Z Stack Information
        [NonSerialized]
        private SortedList<LabelInfo, List<LabelInfo>> zLink = null;  // Link IDs
        /// <summary>
        /// The z-lists from here on are caches in which null means not yet computed. The member
        /// that reads one fills it together with its partner: volume with centroid, minimum with
        /// maximum XYZ, polygon with contour polygon, and the five intensity lists as a group.
        /// </summary>
        [NonSerialized]
        private SortedList<LabelInfo, double> zVolume = null;         // int must convert double
        [NonSerialized]
        private SortedList<LabelInfo, Point3D> zCentroid = null;
        private OcvImageDataFeatureCalculator FeatureCalculator = new OcvImageDataFeatureCalculator();
        [NonSerialized]
        private SortedList<LabelInfo, Point3D> zMinXYZ = null;
        [NonSerialized]
        private SortedList<LabelInfo, Point3D> zMaxXYZ = null;
        [NonSerialized]
        private SortedList<LabelInfo, List<Point3D>> zPolygon = null;
        [NonSerialized]
        private SortedList<LabelInfo, SortedList<LabelInfo, List<Point3D>>> zContourPolygon = null;
        [NonSerialized]
        private SortedList<LabelInfo, double> zSumIntensity = null;
        [NonSerialized]
        private SortedList<LabelInfo, double> zMeanIntensity = null;
        [NonSerialized]
        private SortedList<LabelInfo, double> zSdvIntensity = null;
        [NonSerialized]
        private SortedList<LabelInfo, double> zMinIntensity = null;
        [NonSerialized]
        private SortedList<LabelInfo, double> zMaxIntensity = null;

        // Trees
        [NonSerialized]
        private LinkTrees linkTrees = null;
        [NonSerialized]
        private INode templateNode = null;

        // New algorithm
        [NonSerialized]
        private List<int> linkLabel = null;
        [NonSerialized]
        private List<List<int>> channelLinkSet = null;

        // Tracking
        [NonSerialized]
        private SortedList<LabelInfo, LabelInfo> parLabel = null;     // Parent label for tracking
        [NonSerialized]
        private SortedList<LabelInfo, List<LabelInfo>> chLink = null; //Child channel link ID for tracking

        /// <summary>
        /// Type, Width, Height and NumImages are plain stored values that nothing here derives from
        /// the images, yet the indexer checks its coordinates against them.
        /// </summary>
        public ImageType Type { get { return type; } set { type = value; } }
        public int Width { get { return width; } set { width = value; } }
        public int Height { get { return height; } set { height = value; } }
        public int NumImages { get { return numImages; } set { numImages = value; } }

        /// <summary>
        /// Returns the first channel value of the pixel at column x and row y on slice z; Get2D
        /// takes the row first, hence the swapped argument order. For a 640 by 480 stack, x = 639
        /// is the last valid column and x = 640 throws; z is checked against NumImages rather than
        /// against the list length.
        /// </summary>
        public double this[int x, int y, int z]
        {
            get
            {
                if (img.Count <= 0)
                    throw new Exception("No IplImage");

                if (x < 0 || x > width - 1)
                    throw new IndexOutOfRangeException("Invalid Parameter x");
                if (y < 0 || y > height - 1)
                    throw new IndexOutOfRangeException("Invalid Parameter y");
                if (z < 0 || z > numImages - 1)
                    throw new IndexOutOfRangeException("Invalid Parameter z");

                return Cv.Get2D(img[z], y, x).Val0;
            }
        }

        /// <summary>
        /// Assigning a new list does not release the images of the old one, and Dispose releases
        /// only the list held when it runs.
        /// </summary>
        public List<IplImage> OImage { get { return img; } set { img = value; } }

        public OcvImageDataFeature2D Feature2D { get { return fea2D; } set { fea2D = value; } }

        public bool IsSkeleton { get { return isSkeleton; } set { isSkeleton = value; } }

        // Extremity
        public SortedList<LabelInfo, LabelInfo> RepLabel { get { return repLabel; } set { repLabel = value; } }

        // Z Link
        public SortedList<LabelInfo, List<LabelInfo>> ZstackLink { get { return zLink; } set { zLink = value; } }
        /// <summary>
        /// One calculator call fills both zVolume and zCentroid, so reading either caches the
        /// other. Reassigning ZstackLink or Feature2D does not clear these caches, so they keep
        /// reflecting the inputs seen at the first read.
        /// </summary>
        public SortedList<LabelInfo, double> ZVolume
        {
            get
            {
                if (zVolume == null)
                    FeatureCalculator.GetZVolumeCentroid(fea2D, zLink, out zVolume, out zCentroid);
                return zVolume;
            }
        }
        public SortedList<LabelInfo, Point3D> ZCentroid
        {
            get
            {
                if (zCentroid == null)
                    FeatureCalculator.GetZVolumeCentroid(fea2D, zLink, out zVolume, out zCentroid);
                return zCentroid;
            }
        }
        /// <summary>
        /// Same pairing as volume and centroid: reading the minimum or maximum fills both, and only
        /// while the cache is null.
        /// </summary>
        public SortedList<LabelInfo, Point3D> ZMinXYZ
        {
            get
            {
                if (zMinXYZ == null)
                    FeatureCalculator.GetZMinMaxXYZ(fea2D, zLink, out zMinXYZ, out zMaxXYZ);
                return zMinXYZ;
            }
        }
        public SortedList<LabelInfo, Point3D> ZMaxXYZ
        {
            get
            {
                if (zMaxXYZ == null)
                    FeatureCalculator.GetZMinMaxXYZ(fea2D, zLink, out zMinXYZ, out zMaxXYZ);
                return zMaxXYZ;
            }
        }
        /// <summary>
        /// Polygon and contour polygon are produced by one call and cached together under the same
        /// null-only rule.
        /// </summary>
        public SortedList<LabelInfo, List<Point3D>> ZPolygon
        {
            get
            {
                if (zPolygon == null)
                    FeatureCalculator.GetZPolygon(fea2D, zLink, out zPolygon, out zContourPolygon);
                return zPolygon;
            }
        }
        public SortedList<LabelInfo, SortedList<LabelInfo, List<Point3D>>> ZContourPolygon
        {
            get
            {
                if (zContourPolygon == null)
                    FeatureCalculator.GetZPolygon(fea2D, zLink, out zPolygon, out zContourPolygon);
                return zContourPolygon;
            }
        }

        /// <summary>
        /// Recomputes only when the source's image list is a different object from the one last
        /// used; passing the same instance again returns the cached sum and mean, even if its
        /// pixels changed in place. The slice counts must match, but width and height are not
        /// compared.
        /// </summary>
        public void GetSumMeanIntensity(OcvImageData intensityOImageData, out SortedList<LabelInfo, double> sum, out SortedList<LabelInfo, double> mean, int numThread = 1)
        {
            if (intensityOImageData == null)
                throw new ArgumentNullException("intensityOImageData");
            if (img.Count != intensityOImageData.img.Count)
                throw new ArgumentException("img.Count != intensityOImageData.img.Count", "intensityOImageData");

            if (imgIntensity != intensityOImageData.img)
            {
                imgIntensity = intensityOImageData.img;
                Feature2D.GetSumIntensity(img, imgIntensity, numThread);
                FeatureCalculator.GetZSumMean(fea2D, zLink, out zSumIntensity, out zMeanIntensity);
            }

            sum = zSumIntensity;
            mean = zMeanIntensity;
            // This clearing runs on every call, so the next GetSumMeanSdvIntensity or
            // GetMinMaxIntensity call recomputes all five lists even for the same source.
            zSdvIntensity = null;
            zMinIntensity = null;
            zMaxIntensity = null;
        }
        /// <summary>
        /// Recomputes when the source changed or no standard deviation is cached; the sum,
        /// square-sum and extrema pass fills all five intensity lists at once. Example: after
        /// GetSumMeanSdvIntensity(A), a GetMinMaxIntensity(A) call computes nothing, but a
        /// GetSumMeanIntensity(A) between them makes the last call recompute.
        /// </summary>
        public void GetSumMeanSdvIntensity(OcvImageData intensityOImageData, out SortedList<LabelInfo, double> sum, out SortedList<LabelInfo, double> mean, out SortedList<LabelInfo, double> sdv, int numThread = 1)
        {
            if (intensityOImageData == null)
                throw new ArgumentNullException("intensityOImageData");
            if (img.Count != intensityOImageData.img.Count)
                throw new ArgumentException("img.Count != intensityOImageData.img.Count", "intensityOImageData");

            if (imgIntensity != intensityOImageData.img || zSdvIntensity == null)
            {
                imgIntensity = intensityOImageData.img;
                Feature2D.GetSumSqsumMinMaxIntensity(img, imgIntensity, numThread);
                FeatureCalculator.GetZSumMeanSdvMinMax(fea2D, zLink, out zSumIntensity, out zMeanIntensity, out zSdvIntensity, out zMinIntensity, out zMaxIntensity);
            }

            sum = zSumIntensity;
            mean = zMeanIntensity;
            sdv = zSdvIntensity;
        }
        /// <summary>
        /// Uses the same full pass as GetSumMeanSdvIntensity, so a recompute here also refreshes
        /// sum, mean and standard deviation.
        /// </summary>
        public void GetMinMaxIntensity(OcvImageData intensityOImageData, out SortedList<LabelInfo, double> min, out SortedList<LabelInfo, double> max, int numThread = 1)
        {
            if (intensityOImageData == null)
                throw new ArgumentNullException("intensityOImageData");
            if (img.Count != intensityOImageData.img.Count)
                throw new ArgumentException("img.Count != intensityOImageData.img.Count", "intensityOImageData");

            if (imgIntensity != intensityOImageData.img || zMinIntensity == null || zMaxIntensity == null)
            {
                imgIntensity = intensityOImageData.img;
                Feature2D.GetSumSqsumMinMaxIntensity(img, imgIntensity, numThread);
                FeatureCalculator.GetZSumMeanSdvMinMax(fea2D, zLink, out zSumIntensity, out zMeanIntensity, out zSdvIntensity, out zMinIntensity, out zMaxIntensity);
            }

            min = zMinIntensity;
            max = zMaxIntensity;
        }

        // Trees
        public LinkTrees LinkTrees
        {
            get { return linkTrees; }
            set { linkTrees = value; }
        }
        public INode TemplateNode
        {
            get { return this.templateNode; }
            set { this.templateNode = value; }
        }

        // Link Label
        public List<int> LinkLabel { get { return linkLabel; } set { linkLabel = value; } }
        public List<List<int>> ChannelLinkSet { get { return channelLinkSet; } set { channelLinkSet = value; } }

        //Tracking
        public SortedList<LabelInfo, LabelInfo> ParentLabel { get { return parLabel; } set { parLabel = value; } }
        public SortedList<LabelInfo, List<LabelInfo>> ChannelLink { get { return chLink; } set { chLink = value; } }
        /// <summary>
        /// Keeps entry i of every cached 3D list when flag[i] is true and drops it otherwise, where
        /// i is the position in each list's sorted key order, so all lists must hold the same keys
        /// in the same order. Positions at or beyond flag.Length are dropped as well, and a flag
        /// longer than a list makes Keys[i] throw. Caches that are still null stay null and are
        /// later computed from fea2D and zLink, which this method does not filter.
        /// </summary>
        public void UpdateFeature3D(bool[] flag)
        {
            if (fea2D == null)
                throw new Exception("fea2D == null");
            if (zLink == null)
                throw new Exception("zlink == null");
            if (repLabel == null)
                throw new Exception("repLabel == null");

            UpdateZVolumeCentroid(flag);
            UpdateZMinMaxXYZ(flag);
            UpdateZPolygon(flag);
            UpdateZSumMeanSdvMinMax(flag);
        }
        /// <summary>
        /// Both lists are filled together, so the pass is skipped unless both exist.
        /// </summary>
        private void UpdateZVolumeCentroid(bool[] flag)
        {
            if (zVolume == null || zCentroid == null)
                return;

            SortedList<LabelInfo, double> zVol = new SortedList<LabelInfo, double>(zVolume.Count);
            SortedList<LabelInfo, Point3D> zCen = new SortedList<LabelInfo, Point3D>(zCentroid.Count);
            // For flag {true, false, true} over three labels, the new lists hold the first and
            // third entries and the second is gone.
            for (int i = 0; i < flag.Length; i++)
            {
                if (flag[i])
                {
                    zVol.Add(zVolume.Keys[i], zVolume.Values[i]);
                    zCen.Add(zCentroid.Keys[i], zCentroid.Values[i]);
                }
            }

            zVolume = zVol;
            zCentroid = zCen;
        }
        private void UpdateZMinMaxXYZ(bool[] flag)
        {
            if (zMinXYZ == null || zMaxXYZ == null)
                return;

            SortedList<LabelInfo, Point3D> zMinP = new SortedList<LabelInfo, Point3D>(zMinXYZ.Count);
            SortedList<LabelInfo, Point3D> zMaxP = new SortedList<LabelInfo, Point3D>(zMaxXYZ.Count);
            for (int i = 0; i < flag.Length; i++)
            {
                if (flag[i])
                {
                    zMinP.Add(zMinXYZ.Keys[i], zMinXYZ.Values[i]);
                    zMaxP.Add(zMaxXYZ.Keys[i], zMaxXYZ.Values[i]);
                }
            }

            zMinXYZ = zMinP;
            zMaxXYZ = zMaxP;
        }
        private void UpdateZPolygon(bool[] flag)
        {
            if (zPolygon == null || zContourPolygon == null)
                return;

            SortedList<LabelInfo, List<Point3D>> zPoly = new SortedList<LabelInfo, List<Point3D>>(zPolygon.Count);
            SortedList<LabelInfo, SortedList<LabelInfo, List<Point3D>>> zCUPoly = new SortedList<LabelInfo, SortedList<LabelInfo, List<Point3D>>>(zContourPolygon.Count);
            for (int i = 0; i < flag.Length; i++)
            {
                if (flag[i])
                {
                    zPoly.Add(zPolygon.Keys[i], zPolygon.Values[i]);
                    zCUPoly.Add(zContourPolygon.Keys[i], zContourPolygon.Values[i]);
                }
            }

            zPolygon = zPoly;
            zContourPolygon = zCUPoly;
        }
        /// <summary>
        /// Gated on imgIntensity rather than on the lists: once a source has been used, sum and
        /// mean are expected to be non-null. Standard deviation, minimum and maximum may have been
        /// cleared by GetSumMeanIntensity and then stay null.
        /// </summary>
        private void UpdateZSumMeanSdvMinMax(bool[] flag)
        {
            if (imgIntensity == null)
                return;

            SortedList<LabelInfo, double> zSumInt = new SortedList<LabelInfo, double>(zSumIntensity.Count);
            SortedList<LabelInfo, double> zMeanInt = new SortedList<LabelInfo, double>(zMeanIntensity.Count);
            SortedList<LabelInfo, double> zSdvInt = zSdvIntensity == null ? null : new SortedList<LabelInfo, double>(zSdvIntensity.Count);
            SortedList<LabelInfo, double> zMinInt = zMinIntensity == null ? null : new SortedList<LabelInfo, double>(zMinIntensity.Count);
            SortedList<LabelInfo, double> zMaxInt = zMaxIntensity == null ? null : new SortedList<LabelInfo, double>(zMaxIntensity.Count);
            for (int i = 0; i < flag.Length; i++)
            {
                if (flag[i])
                {
                    zSumInt.Add(zSumIntensity.Keys[i], zSumIntensity.Values[i]);
                    zMeanInt.Add(zMeanIntensity.Keys[i], zMeanIntensity.Values[i]);
                    if (zSdvInt != null)
                        zSdvInt.Add(zSdvIntensity.Keys[i], zSdvIntensity.Values[i]);
                    if (zMinInt != null)
                        zMinInt.Add(zMinIntensity.Keys[i], zMinIntensity.Values[i]);
                    if (zMaxInt != null)
                        zMaxInt.Add(zMaxIntensity.Keys[i], zMaxIntensity.Values[i]);
                }
                else
                {
                    // Dropped entries also have their intensity data removed from fea2D, using
                    // zLink's value at the same position i, so zLink must be ordered like the
                    // intensity lists.
                    fea2D.RemoveFeature2DIntensity(zLink.Values[i]);
                }
            }

            zSumIntensity = zSumInt;
            zMeanIntensity = zMeanInt;
            zSdvIntensity = zSdvInt;
            zMinIntensity = zMinInt;
            zMaxIntensity = zMaxInt;
        }

        /// <summary>
        /// The copy shares the image list, fea2D and every cache by reference. UpdateFeature3D on
        /// one instance replaces only that instance's cache fields, but work done through the
        /// shared Feature2D object or image list affects both.
        /// </summary>
        public OcvImageData ShallowCopy()
        {
            OcvImageData copy = (OcvImageData)this.MemberwiseClone();
            // The copy does not own the shared native images, so it must not release them when
            // finalized.
            GC.SuppressFinalize(copy);
            // Dispose on either instance still releases the shared images; the other instance
            // keeps its list, but the images in it are released.
            return copy;
        }

        //Implement IDispose
        public void Dispose()
        {
            // Setting img to null makes a repeated Dispose do nothing. After it, the indexer and
            // intensity methods, which read img.Count, cannot be used.
            if (img != null)
            {
                for (int i = 0; i < img.Count; i++)
                    Cv.ReleaseImage(img[i]);
                img = null;
            }
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Releases the images of an instance that was never disposed; copies from ShallowCopy have
        /// this suppressed.
        /// </summary>
        ~OcvImageData()
        {
            this.Dispose();
        }

        /// <summary>
        /// Clone
        /// </summary>
        public OcvImageData Clone()
        {
            // Starts from a memberwise copy, then gives the clone its own image list, fea2D and
            // new containers for the labels, links and caches, so filtering or disposing the clone
            // leaves this instance's lists alone. imgIntensity, the link trees, template node,
            // link labels, tracking lists and the calculator stay shared, and unlike ShallowCopy
            // the clone keeps its finalizer.
            OcvImageData refImgData = (OcvImageData)this.MemberwiseClone();

            if (img != null)
            {
                // Each slice is replaced by its own Clone() result, so the clone releases those
                // images and not this instance's.
                refImgData.img = new List<IplImage>();
                for (int i = 0; i < img.Count; i++)
                    refImgData.img.Add(img[i].Clone());
            }

            refImgData.fea2D = fea2D == null ? null : fea2D.Clone();
            refImgData.repLabel = repLabel == null ? null : new SortedList<LabelInfo, LabelInfo>(repLabel);
            if (zLink != null)
            {
                refImgData.zLink = new SortedList<LabelInfo, List<LabelInfo>>(zLink.Count);
                // Each inner list is new, so adding or removing links on the clone leaves this
                // instance's zLink unchanged.
                foreach (KeyValuePair<LabelInfo, List<LabelInfo>> pair in zLink)
                    refImgData.zLink[pair.Key] = new List<LabelInfo>(pair.Value);
            }
            refImgData.zVolume = zVolume == null ? null : new SortedList<LabelInfo, double>(zVolume);
            refImgData.zCentroid = zCentroid == null ? null : new SortedList<LabelInfo, Point3D>(zCentroid);
            refImgData.zMinXYZ = zMinXYZ == null ? null : new SortedList<LabelInfo, Point3D>(zMinXYZ);
            refImgData.zMaxXYZ = zMaxXYZ == null ? null : new SortedList<LabelInfo, Point3D>(zMaxXYZ);
            if (zPolygon != null)
            {
                refImgData.zPolygon = new SortedList<LabelInfo, List<Point3D>>(zPolygon.Count);
                foreach (KeyValuePair<LabelInfo, List<Point3D>> pair in zPolygon)
                    refImgData.zPolygon[pair.Key] = new List<Point3D>(pair.Value);
            }
            if (zContourPolygon != null)
            {
                refImgData.zContourPolygon = new SortedList<LabelInfo, SortedList<LabelInfo, List<Point3D>>>(zContourPolygon.Count);
                // Both nesting levels are rebuilt, down to each point list.
                foreach (KeyValuePair<LabelInfo, SortedList<LabelInfo, List<Point3D>>> top in zContourPolygon)
                {
                    refImgData.zContourPolygon[top.Key] = new SortedList<LabelInfo, List<Point3D>>(top.Value.Count);
                    foreach (KeyValuePair<LabelInfo, List<Point3D>> medium in top.Value)
                        refImgData.zContourPolygon[top.Key][medium.Key] = new List<Point3D>(medium.Value);
                }
            }
            // Because imgIntensity stays shared, the clone's first intensity request with the same
            // source reuses these copied results.
            refImgData.zSumIntensity = zSumIntensity == null ? null : new SortedList<LabelInfo, double>(zSumIntensity);
            refImgData.zMeanIntensity = zMeanIntensity == null ? null : new SortedList<LabelInfo, double>(zMeanIntensity);
            refImgData.zSdvIntensity = zSdvIntensity == null ? null : new SortedList<LabelInfo, double>(zSdvIntensity);
            refImgData.zMinIntensity = zMinIntensity == null ? null : new SortedList<LabelInfo, double>(zMinIntensity);
            refImgData.zMaxIntensity = zMaxIntensity == null ? null : new SortedList<LabelInfo, double>(zMaxIntensity);

            return refImgData;
        }
        /// <summary>
        /// Explicit interface form that returns the same copy as Clone().
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}
