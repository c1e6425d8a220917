/*
 * Collects per-blob 2D features for a stack of labeled image slices, keyed by a LabelInfo made
 * from the slice index and the blob label. SetBlobsFeature, or repeated SetBlobFeature calls,
 * first fill the label list, bounding boxes and contour polygons. GetAreaSumXYZ or SetAreaSumXYZ
 * then scan each box in a 32-bit label image to count pixels and sum their coordinates, and
 * GetSumSqsumMinMaxIntensity does the same over a float image for intensity statistics. The
 * dictionaries share the same LabelInfo keys, so the pixel passes need the bounds to be present
 * already. SetStream and GetInstanceFromBinary save and load the geometry, areas and sums as
 * sections located through a fixed-size address header, and Clone copies every collection so the
 * copy can change on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media.Media3D;
using OpenCvSharp;
using OpenCvSharp.Blob;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    /// <summary>
    /// 2Dの座標情報を扱うクラス
    /// </summary>
    [Serializable]
    internal class OcvImageDataFeature2D : ICloneable
    {
        #region Constants & Static fields
        /// <summary>
        /// シリアライズ時の識別名
        /// </summary>
        public const string Element_Name = "OcvImageDataFeature2D";
        /// <summary>
        /// シリアライズ時の領域
        /// </summary>
        private const int AddressByte = 5120;

        /// <summary>
        /// 外部呼出しのためのDLL
        /// </summary>
        public const string DllExtern = "OpenCvSharpExtern";

        /// <summary>
        /// 輪郭ポリゴン構成点の取得
        /// </summary>
        [DllImport(DllExtern, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CvContourChainCode_chainCode_get(IntPtr obj);

        /// <summary>
        /// 輪郭ポリゴン構成点の取得
        /// </summary>
        [DllImport(DllExtern, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CvChainCodes_Count(IntPtr obj);

        /// <summary>
        /// 輪郭ポリゴン構成点の取得
        /// </summary>
        [DllImport(DllExtern, CallingConvention = CallingConvention.Cdecl)]
        public static extern void CvChainCodes_CopyTo(
            IntPtr obj,
            [Out][In] CvChainCode[] array,
            int arrayIndex);
        #endregion

        #region Private member fields
        /// <summary>
        /// ラベル情報のリスト
        /// </summary>
        private List<LabelInfo> labelInfoList;

        /// <summary>
        /// 最小X座標
        /// </summary>
        private Dictionary<LabelInfo, uint> blobsMinX;
        /// <summary>
        /// 最大X座標
        /// </summary>
        private Dictionary<LabelInfo, uint> blobsMaxX;
        /// <summary>
        /// 最小Y座標
        /// </summary>
        private Dictionary<LabelInfo, uint> blobsMinY;
        /// <summary>
        /// 最大Y座標
        /// </summary>
        private Dictionary<LabelInfo, uint> blobsMaxY;
        /// <summary>
        /// 外形輪郭ラインのリスト
        /// </summary>
        private Dictionary<LabelInfo, List<Point3D>> blobsContourPolygon;
        /// <summary>
        /// 内部輪郭ラインのリスト
        /// </summary>
        private Dictionary<LabelInfo, List<List<Point3D>>> blobsInternalContourPolygon;
        /// <summary>
        /// エリア面積
        /// </summary>
        private Dictionary<LabelInfo, double> blobsArea;
        /// <summary>
        /// X座標合計
        /// </summary>
        private Dictionary<LabelInfo, double> blobsSumX;
        /// <summary>
        /// Y座標合計
        /// </summary>
        private Dictionary<LabelInfo, double> blobsSumY;
        /// <summary>
        /// Z座標合計
        /// </summary>
        private Dictionary<LabelInfo, double> blobsSumZ;
        /// <summary>
        /// 面積内データの合計値
        /// </summary>
        private Dictionary<LabelInfo, double> blobsSumIntensity;
        /// <summary>
        /// 面積内データの二乗の合計値
        /// </summary>
        private Dictionary<LabelInfo, double> blobsSqsumIntensity;
        /// <summary>
        /// 面積内データの最小値
        /// </summary>
        private Dictionary<LabelInfo, double> blobsMinIntensity;
        /// <summary>
        /// 面積内データの最大値
        /// </summary>
        private Dictionary<LabelInfo, double> blobsMaxIntensity;
        #endregion

        #region Constructors
        /// <summary>
        /// ブロブ検出クラスから特徴抽出を行うためのコンストラクタ
        /// </summary>
        public OcvImageDataFeature2D(List<CvBlobs> blobs, List<IplImage> img, int numThread = 1)
        {
            // ブロブ情報
            SetBlobsFeature(blobs);
            // 面積、重心座標
            GetAreaSumXYZ(img, numThread);
        }

        /// <summary>
        /// 内部解析用コンストラクタ
        /// </summary>
        public OcvImageDataFeature2D(
            List<LabelInfo> labelInfoList,
            Dictionary<LabelInfo, uint> blobsMinX,
            Dictionary<LabelInfo, uint> blobsMaxX,
            Dictionary<LabelInfo, uint> blobsMinY,
            Dictionary<LabelInfo, uint> blobsMaxY,
            Dictionary<LabelInfo, List<Point3D>> blobsContourPolygon,
            Dictionary<LabelInfo, List<List<Point3D>>> blobsInternalContourPolygon,
            Dictionary<LabelInfo, double> blobsArea,
            Dictionary<LabelInfo, double> blobsSumX,
            Dictionary<LabelInfo, double> blobsSumY,
            Dictionary<LabelInfo, double> blobsSumZ)
        {
            // Stores the caller's collections by reference, not as copies, so later changes made
            // through either side are seen by both; the four intensity dictionaries are not set
            // here and stay null until GetSumSqsumMinMaxIntensity runs.
            this.labelInfoList = labelInfoList;
            this.blobsMinX = blobsMinX;
            this.blobsMaxX = blobsMaxX;
            this.blobsMinY = blobsMinY;
            this.blobsMaxY = blobsMaxY;
            this.blobsContourPolygon = blobsContourPolygon;
            this.blobsInternalContourPolygon = blobsInternalContourPolygon;
            this.blobsArea = blobsArea;
            this.blobsSumX = blobsSumX;
            this.blobsSumY = blobsSumY;
            this.blobsSumZ = blobsSumZ;
        }

        /// <summary>
        /// 空のインスタンス化
        /// </summary>
        internal OcvImageDataFeature2D()
        {
            // Starts every geometry and area dictionary empty, so SetBlobFeature and SetAreaSumXYZ
            // can Add into them and GetInstanceFromBinary can leave a section empty when its
            // stored size is zero; the intensity dictionaries stay null.
            labelInfoList = new List<LabelInfo>();
            blobsMinX = new Dictionary<LabelInfo, uint>();
            blobsMaxX = new Dictionary<LabelInfo, uint>();
            blobsMinY = new Dictionary<LabelInfo, uint>();
            blobsMaxY = new Dictionary<LabelInfo, uint>();
            blobsContourPolygon = new Dictionary<LabelInfo, List<Point3D>>();
            blobsInternalContourPolygon = new Dictionary<LabelInfo, List<List<Point3D>>>();
            blobsArea = new Dictionary<LabelInfo, double>();
            blobsSumX = new Dictionary<LabelInfo, double>();
            blobsSumY = new Dictionary<LabelInfo, double>();
            blobsSumZ = new Dictionary<LabelInfo, double>();
        }
        #endregion

        #region Public properties
        /// <summary>
        /// ラベル情報のリスト
        /// </summary>
        public List<LabelInfo> LabelInfoList
        {
            // Returns the live list rather than a copy, and the dictionary properties below do the
            // same, so a caller's edits change this instance.
            get { return labelInfoList; }
        }

        /// <summary>
        /// 最小X座標
        /// </summary>
        public Dictionary<LabelInfo, uint> BlobsMinX
        {
            get { return blobsMinX; }
        }
        /// <summary>
        /// 最大X座標
        /// </summary>
        public Dictionary<LabelInfo, uint> BlobsMaxX
        {
            get { return blobsMaxX; }
        }
        /// <summary>
        /// 最小Y座標
        /// </summary>
        public Dictionary<LabelInfo, uint> BlobsMinY
        {
            get { return blobsMinY; }
        }
        /// <summary>
        /// 最大Y座標
        /// </summary>
        public Dictionary<LabelInfo, uint> BlobsMaxY
        {
            get { return blobsMaxY; }
        }
        /// <summary>
        /// 外形輪郭ラインのリスト
        /// </summary>
        public Dictionary<LabelInfo, List<Point3D>> BlobsContourPolygon
        {
            get { return blobsContourPolygon; }
        }
        /// <summary>
        /// 内部輪郭ラインのリスト
        /// </summary>
        public Dictionary<LabelInfo, List<List<Point3D>>> BlobsInternalContourPolygon
        {
            get { return blobsInternalContourPolygon; }
        }
        /// <summary>
        /// エリア面積
        /// </summary>
        public Dictionary<LabelInfo, double> BlobsArea
        {
            get { return blobsArea; }
        }
        /// <summary>
        /// X座標合計
        /// </summary>
        public Dictionary<LabelInfo, double> BlobsSumX
        {
            get { return blobsSumX; }
        }
        /// <summary>
        /// Y座標合計
        /// </summary>
        public Dictionary<LabelInfo, double> BlobsSumY
        {
            get { return blobsSumY; }
        }
        /// <summary>
        /// Z座標合計
        /// </summary>
        public Dictionary<LabelInfo, double> BlobsSumZ
        {
            get { return blobsSumZ; }
        }
        /// <summary>
        /// 面積内データの合計値
        /// </summary>
        public Dictionary<LabelInfo, double> BlobsSumIntensity
        {
            // Null until GetSumSqsumMinMaxIntensity has run, and also after GetInstanceFromBinary,
            // which does not restore intensity data; the same holds for the other three intensity
            // properties.
            get { return blobsSumIntensity; }
        }
        /// <summary>
        /// 面積内データの二乗の合計値
        /// </summary>
        public Dictionary<LabelInfo, double> BlobsSqsumIntensity
        {
            get { return blobsSqsumIntensity; }
        }
        /// <summary>
        /// 面積内データの最小値
        /// </summary>
        public Dictionary<LabelInfo, double> BlobsMinIntensity
        {
            get { return blobsMinIntensity; }
        }
        /// <summary>
        /// 面積内データの最大値
        /// </summary>
        public Dictionary<LabelInfo, double> BlobsMaxIntensity
        {
            get { return blobsMaxIntensity; }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// ブロブ情報から特徴量を取得する
        /// </summary>
        /// <param name="blobs">ブロブ情報</param>
        private void SetBlobsFeature(List<CvBlobs> blobs)
        {
            // Replaces any earlier geometry with fresh empty dictionaries, so calling this again
            // starts over instead of throwing on duplicate keys inside SetBlobFeature.
            labelInfoList = new List<LabelInfo>();
            blobsMinX = new Dictionary<LabelInfo, uint>();
            blobsMaxX = new Dictionary<LabelInfo, uint>();
            blobsMinY = new Dictionary<LabelInfo, uint>();
            blobsMaxY = new Dictionary<LabelInfo, uint>();
            blobsContourPolygon = new Dictionary<LabelInfo, List<Point3D>>();
            blobsInternalContourPolygon = new Dictionary<LabelInfo, List<List<Point3D>>>();

            // The position of each CvBlobs in the list becomes the Z of its labels, so the images
            // later given to GetAreaSumXYZ must be in the same order: labels from blobs[z] are
            // counted in img[z].
            for (int zIndex = 0; zIndex < blobs.Count; zIndex++)
            {
                // labelInfoList takes the order in which the blobs are enumerated here, and that
                // order fixes the array index of each label in the later pixel passes.
                foreach (CvBlob blob in blobs[zIndex].Values)
                {
                    // The same label number can occur on several slices; pairing it with zIndex
                    // tells label 3 on slice 0 apart from label 3 on slice 2.
                    LabelInfo labelInfo = new LabelInfo(zIndex, (uint)blob.Label);
                    SetBlobFeature(labelInfo, blob);
                }
            }
        }

        /// <summary>
        /// 各ブロブ情報から特徴量を取得する（OcvBuild用）
        /// </summary>
        /// <param name="blob">ブロブ情報</param>
        internal void SetBlobFeature(LabelInfo label2D, CvBlob blob, uint blobOffseX = 0, uint blobOffsetY = 0)
        {
            // Each collection is filled with Add, so a key given twice makes the first dictionary
            // Add throw ArgumentException, after the label has already been appended to the list.
            // The offsets shift the box and contour from sub-image coordinates into those of a
            // larger image; for example MinX 4 with blobOffseX 100 is stored as 104. The
            // dictionaries must exist first, which the empty constructor or SetBlobsFeature
            // ensures.
            labelInfoList.Add(label2D);
            blobsMinX.Add(label2D, (uint)blob.MinX + blobOffseX);
            blobsMaxX.Add(label2D, (uint)blob.MaxX + blobOffseX);
            blobsMinY.Add(label2D, (uint)blob.MinY + blobOffsetY);
            blobsMaxY.Add(label2D, (uint)blob.MaxY + blobOffsetY);
            // Each contour point gets label2D.Z as its third coordinate, so every polygon carries
            // its slice index.
            blobsContourPolygon.Add(label2D, ConvertChainCodesToPoints(blob.Contour, label2D.Z, blobOffseX, blobOffsetY));

            // Each internal contour becomes its own point list; a blob with no internal contours
            // still gets an empty list, so every label has a key in this dictionary.
            List<List<Point3D>> internalContour = new List<List<Point3D>>();
            foreach (CvContourChainCode internalChainCode in blob.InternalContours)
            {
                internalContour.Add(ConvertChainCodesToPoints(internalChainCode, label2D.Z, blobOffseX, blobOffsetY));
            }
            blobsInternalContourPolygon.Add(label2D, internalContour);
        }

        /// <summary>
        /// 輪郭情報をPoint配列に変換する
        /// </summary>
        private List<Point3D> ConvertChainCodesToPoints(
            CvContourChainCode cvContourChainCode,
            int z,
            uint blobOffseX = 0,
            uint blobOffsetY = 0)
        {
            // ConvertToPolygon turns the chain-coded contour into vertex points; each point is
            // shifted by the offsets and lifted into 3D with the slice index as Z, and offsets of
            // 0 leave blob coordinates unchanged.
            List<Point3D> countourPolygon = new List<Point3D>();
            foreach (CvPoint cvPoint in cvContourChainCode.ConvertToPolygon())
            {
                Point3D point3D = new Point3D(cvPoint.X + blobOffseX, cvPoint.Y + blobOffsetY, z);
                countourPolygon.Add(point3D);
            }
            return countourPolygon;
        }

        /// <summary>
        /// 面積、重心を取得する
        /// </summary>
        /// <param name="img">対象画像群</param>
        private void GetAreaSumXYZ(List<IplImage> img, int numThread = 1)
        {
            // One slot per label, indexed like labelInfoList, so each parallel iteration writes
            // only its own slot and needs no locking; the dictionaries are built afterwards on a
            // single thread.
            double[] area = new double[labelInfoList.Count];
            double[] sumX = new double[labelInfoList.Count];
            double[] sumY = new double[labelInfoList.Count];
            double[] sumZ = new double[labelInfoList.Count];
            ImageProcessor.ParallelFor(0, labelInfoList.Count, numThread
            , () =>
            {
                return false;
            }
            , (i) =>
            {
                area[i] = 0;
                sumX[i] = 0;
                sumY[i] = 0;
                sumZ[i] = 0;
                // The label's slice chooses the image, and only the blob's bounding box is
                // visited, which keeps the cost proportional to the box rather than the whole
                // image.
                int z = labelInfoList[i].Z;
                uint label = labelInfoList[i].Label2D;
                uint minX = blobsMinX[labelInfoList[i]];
                uint minY = blobsMinY[labelInfoList[i]];
                uint maxX = blobsMaxX[labelInfoList[i]];
                uint maxY = blobsMaxY[labelInfoList[i]];
                // WidthStep is the row length in bytes, which can exceed width times pixel size
                // because of row padding, so rows are stepped with it rather than with the image
                // width.
                int widthStep = img[z].WidthStep;
                unsafe
                {
                    // Points at the first row of the box; no X offset is added here because ptr[x]
                    // indexes from the start of the row.
                    byte* src = (byte*)img[z].ImageDataPtr + widthStep * minY;
                    // Both bounds are inclusive: rows minY through maxY and columns minX through
                    // maxX are all scanned.
                    for (uint y = minY; y <= maxY; y++)
                    {
                        // Reads the row as 32-bit unsigned pixels, so the label image must hold a
                        // 4-byte label per pixel; ptr[x] is then column x of the current row.
                        uint* ptr = (uint*)src;
                        for (uint x = minX; x <= maxX; x++)
                        {
                            // Only pixels carrying this blob's label count, so other blobs
                            // reaching into the box are excluded. Example: box x 2..3, y 5..5 on
                            // slice 1 with both pixels labeled gives area 2, sumX 5, sumY 10, sumZ
                            // 2, and dividing by area gives the mean point (2.5, 5, 1). A box with
                            // no matching pixel keeps area 0.
                            if (ptr[x] == label)
                            {
                                area[i]++;
                                sumX[i] += x;
                                sumY[i] += y;
                                sumZ[i] += z;
                            }
                        }
                        // Advances one row in bytes; it moves the byte pointer, since adding
                        // widthStep to the uint pointer would skip four times too far.
                        src += widthStep;
                    }
                }
                return;
            });

            // The dictionaries are replaced rather than added to, so any earlier area and sums are
            // dropped; capacity is preset to the label count.
            blobsArea = new Dictionary<LabelInfo, double>(labelInfoList.Count);
            blobsSumX = new Dictionary<LabelInfo, double>(labelInfoList.Count);
            blobsSumY = new Dictionary<LabelInfo, double>(labelInfoList.Count);
            blobsSumZ = new Dictionary<LabelInfo, double>(labelInfoList.Count);
            // Copies in labelInfoList order, so the keys are the same LabelInfo objects used for
            // the bounding boxes.
            for (int i = 0; i < labelInfoList.Count; i++)
            {
                blobsArea.Add(labelInfoList[i], area[i]);
                blobsSumX.Add(labelInfoList[i], sumX[i]);
                blobsSumY.Add(labelInfoList[i], sumY[i]);
                blobsSumZ.Add(labelInfoList[i], sumZ[i]);
            }
        }

        /// <summary>
        /// 各画像データの面積、面積内合計X、面積内合計Yを取得する(OcvBuild用)
        /// </summary>
        /// <param name="img">対象画像</param>
        internal void SetAreaSumXYZ(IplImage img, int z)
        {
            // Builds the result one slice at a time: only labels whose Z equals z are handled, and
            // their results are added into the existing dictionaries. Each slice must therefore be
            // passed exactly once, because a second call for the same z throws on duplicate keys.
            unsafe
            {
                byte* imgPtr = (byte*)img.ImageDataPtr;
                int widthStep = img.WidthStep;
                foreach (LabelInfo labelInfo in labelInfoList.Where(labelInfo => labelInfo.Z == z))
                {
                    double area = 0;
                    double sumX = 0;
                    double sumY = 0;
                    double sumZ = 0;
                    uint minX = blobsMinX[labelInfo];
                    uint maxX = blobsMaxX[labelInfo];
                    uint minY = blobsMinY[labelInfo];
                    uint maxY = blobsMaxY[labelInfo];
                    for (uint y = minY; y <= maxY; y++)
                    {
                        // Computes each row address in 64-bit arithmetic from the image start, so
                        // widthStep times a large y cannot overflow a 32-bit int before it is
                        // added.
                        uint* imgPtrYIndex = (uint*)((long)imgPtr + (long)widthStep * y);
                        for (uint x = minX; x <= maxX; x++)
                        {
                            // Uses the same label test and sums as GetAreaSumXYZ; a label with no
                            // matching pixel still gets an entry, with area 0.
                            if (imgPtrYIndex[x] == labelInfo.Label2D)
                            {
                                area++;
                                sumX += x;
                                sumY += y;
                                sumZ += z;
                            }
                        }
                    }
                    // Add throws if the label already has an area, for example one set by
                    // GetAreaSumXYZ or an earlier call for this slice.
                    blobsArea.Add(labelInfo, area);
                    blobsSumX.Add(labelInfo, sumX);
                    blobsSumY.Add(labelInfo, sumY);
                    blobsSumZ.Add(labelInfo, sumZ);
                }
            }
        }

        /// <summary>
        /// 面積内データの合計値、二乗の合計値、最小値、最大値を取得する
        /// </summary>
        /// <param name="img">対象画像群</param>
        /// <param name="imgIntensity">対象画像群</param>
        public void GetSumSqsumMinMaxIntensity(List<IplImage> img, List<IplImage> imgIntensity, int numThread = 1)
        {
            // Per-label slots as in GetAreaSumXYZ; img selects the pixels by label, and
            // imgIntensity supplies values at the same positions, so both lists must be indexed by
            // slice in the same way and cover the same boxes.
            double[] sum = new double[labelInfoList.Count];
            double[] sqsum = new double[labelInfoList.Count];
            double[] min = new double[labelInfoList.Count];
            double[] max = new double[labelInfoList.Count];
            ImageProcessor.ParallelFor(0, labelInfoList.Count, numThread
            , () =>
            {
                return false;
            }
            , (i) =>
            {
                sum[i] = 0;
                sqsum[i] = 0;
                // min starts at double.MaxValue and max at double.MinValue so that the first
                // matching pixel sets both; if no pixel matches, these starting values are what
                // gets stored.
                min[i] = double.MaxValue;
                max[i] = double.MinValue;
                int z = labelInfoList[i].Z;
                uint label = labelInfoList[i].Label2D;
                uint minX = blobsMinX[labelInfoList[i]];
                uint minY = blobsMinY[labelInfoList[i]];
                uint maxX = blobsMaxX[labelInfoList[i]];
                uint maxY = blobsMaxY[labelInfoList[i]];
                int widthStep = img[z].WidthStep;
                // The two images can have different row strides, so each pointer advances with its
                // own WidthStep.
                int intensityWidthStep = imgIntensity[z].WidthStep;
                unsafe
                {
                    byte* src = (byte*)img[z].ImageDataPtr + widthStep * minY;
                    byte* srcIntensity = (byte*)imgIntensity[z].ImageDataPtr + intensityWidthStep * minY;
                    for (uint y = minY; y <= maxY; y++)
                    {
                        uint* ptr = (uint*)src;
                        // The intensity image is read as one 32-bit float per pixel, at the same
                        // column index as the label image.
                        float* ptrIntensity = (float*)srcIntensity;
                        for (uint x = minX; x <= maxX; x++)
                        {
                            if (ptr[x] == label)
                            {
                                // Example: matching values 1 and 3 give sum 4, sqsum 10, min 1 and
                                // max 3; with the pixel count 2, the mean is 4/2 = 2 and the
                                // variance is 10/2 - 2² = 1.
                                double val = ptrIntensity[x];
                                sum[i] += val;
                                sqsum[i] += val * val;
                                if (min[i] > val)
                                {
                                    min[i] = val;
                                }
                                if (max[i] < val)
                                {
                                    max[i] = val;
                                }
                            }
                        }
                        src += widthStep;
                        srcIntensity += intensityWidthStep;
                    }
                }
                return;
            });

            // As with the area dictionaries, these are replaced on every call, so earlier
            // intensity results are dropped.
            blobsSumIntensity = new Dictionary<LabelInfo, double>(labelInfoList.Count);
            blobsSqsumIntensity = new Dictionary<LabelInfo, double>(labelInfoList.Count);
            blobsMinIntensity = new Dictionary<LabelInfo, double>(labelInfoList.Count);
            blobsMaxIntensity = new Dictionary<LabelInfo, double>(labelInfoList.Count);
            for (int i = 0; i < labelInfoList.Count; i++)
            {
                blobsSumIntensity.Add(labelInfoList[i], sum[i]);
                blobsSqsumIntensity.Add(labelInfoList[i], sqsum[i]);
                blobsMinIntensity.Add(labelInfoList[i], min[i]);
                blobsMaxIntensity.Add(labelInfoList[i], max[i]);
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// 特徴情報を削除
        /// </summary>
        /// <param name="infoList">削除Labelリスト</param>
        public void RemoveFeature2D(List<LabelInfo> infoList)
        {
            // Dictionary.Remove ignores absent keys, so labels already removed or never added
            // cause no error. labelInfoList and the intensity dictionaries are not changed here;
            // RemoveFeature2DIntensity handles the latter.
            for (int i = 0; i < infoList.Count; i++)
            {
                LabelInfo label = infoList[i];
                blobsMinX.Remove(label);
                blobsMaxX.Remove(label);
                blobsMinY.Remove(label);
                blobsMaxY.Remove(label);
                blobsContourPolygon.Remove(label);
                blobsInternalContourPolygon.Remove(label);
                blobsArea.Remove(label);
                blobsSumX.Remove(label);
                blobsSumY.Remove(label);
                blobsSumZ.Remove(label);
            }
        }

        /// <summary>
        /// 特徴情報の削除(輝度情報のみ)
        /// </summary>
        /// <param name="infoList">削除Labelリスト</param>
        public void RemoveFeature2DIntensity(List<LabelInfo> infoList)
        {
            // Needs GetSumSqsumMinMaxIntensity to have run first; before that the intensity
            // dictionaries are null, and a non-empty infoList makes the first Remove throw
            // NullReferenceException.
            for (int i = 0; i < infoList.Count; i++)
            {
                LabelInfo label = infoList[i];
                blobsSumIntensity.Remove(label);
                blobsSqsumIntensity.Remove(label);
                blobsMinIntensity.Remove(label);
                blobsMaxIntensity.Remove(label);
            }
        }

        /// <summary>
        /// FeatureのLabelの置き換え
        /// </summary>
        /// <param name="infoList">置換後のLabelリスト</param>
        public void UpdateLabelInfoList(List<LabelInfo> infoList)
        {
            // Keeps the caller's list by reference; the dictionaries are not rekeyed, so entries
            // for labels missing from the new list stay until they are removed.
            labelInfoList = infoList;
        }

        /// <summary>
        /// FeatureのAreaの置き換え
        /// </summary>
        /// <param name="area">置換後のArea</param>
        public void UpdateArea(Dictionary<LabelInfo, double> area)
        {
            // Replaces the reference outright and uses the given dictionary as is, without copying
            // it; UpdateSumX, UpdateSumY and UpdateSumZ work the same way.
            blobsArea = area;
        }

        /// <summary>
        /// FeatureのSumXの置き換え
        /// </summary>
        /// <param name="sumX">置換後のSumX</param>
        public void UpdateSumX(Dictionary<LabelInfo, double> sumX)
        {
            blobsSumX = sumX;
        }

        /// <summary>
        /// FeatureのSumYの置き換え
        /// </summary>
        /// <param name="sumY">置換後のSumY</param>
        public void UpdateSumY(Dictionary<LabelInfo, double> sumY)
        {
            blobsSumY = sumY;
        }

        /// <summary>
        /// FeatureのSumZの置き換え
        /// </summary>
        /// <param name="sumZ">置換後のSumZ</param>
        public void UpdateSumZ(Dictionary<LabelInfo, double> sumZ)
        {
            blobsSumZ = sumZ;
        }

        /// <summary>
        /// 穴埋め後のInternalContourを更新する
        /// </summary>
        public void UpdateEachInternalContour(
            LabelInfo label2D,
            CvBlob blob,
            uint blobOffsetX = 0,
            uint blobOffsetY = 0)
        {
            // Rebuilds only the hole outlines from the updated blob, with the same offsets and
            // slice Z that SetBlobFeature uses; the outer contour, the bounds and the area are
            // left as they were.
            List<List<Point3D>> internalContour = new List<List<Point3D>>();
            foreach (CvContourChainCode internalChainCode in blob.InternalContours)
            {
                internalContour.Add(ConvertChainCodesToPoints(internalChainCode, label2D.Z, blobOffsetX, blobOffsetY));
            }
            // The indexer inserts the key if it is absent and overwrites it otherwise, unlike the
            // Add used in SetBlobFeature.
            blobsInternalContourPolygon[label2D] = internalContour;
        }
        #endregion

        #region IO methods
        /// <summary>
        /// バイナリデータより、クラスを取得
        /// </summary>
        /// <param name="stream">バイナリデータのストリーム</param>
        /// <returns>OcvImageDataFeature2Dクラス</returns>
        public static OcvImageDataFeature2D GetInstanceFromBinary(Stream stream)
        {
            // Starts from the empty instance, so a section stored with size 0 keeps its empty
            // dictionary.
            OcvImageDataFeature2D retVal = new OcvImageDataFeature2D();
            // Section addresses are stored relative to the block start, so adding topIndex lets
            // the block sit at any offset in a larger stream. Example: for a block starting at
            // 1000, a label list written right after the 5120-byte header has Address 5120 and is
            // read from 6120.
            long topIndex = stream.Position;
            // Reads the address header first; each section below is then reached by its own Seek,
            // so reading does not depend on the current stream position.
            OcvImageDataFeature2DAddressInfo addressInfo = OcvImageDataFeature2DAddressInfo.CreateInstance(stream);

            // LabelInfoList
            if (addressInfo.LabelInfoListAddress.Size > 0)
            {
                stream.Seek(addressInfo.LabelInfoListAddress.Address + topIndex, SeekOrigin.Begin);
                retVal.labelInfoList = OcvImageDataSerializeHelper.GetLabelListFromBinary(stream, addressInfo.LabelInfoListAddress.Size);
            }

            // blobsMinX
            if (addressInfo.BlobsMinXAddress.Size > 0)
            {
                stream.Seek(addressInfo.BlobsMinXAddress.Address + topIndex, SeekOrigin.Begin);
                retVal.blobsMinX = OcvImageDataSerializeHelper.GetLabelAndUIntFromBinary(stream, addressInfo.BlobsMinXAddress.Size);
            }

            // blobsMaxX
            if (addressInfo.BlobsMaxXAddress.Size > 0)
            {
                stream.Seek(addressInfo.BlobsMaxXAddress.Address + topIndex, SeekOrigin.Begin);
                retVal.blobsMaxX = OcvImageDataSerializeHelper.GetLabelAndUIntFromBinary(stream, addressInfo.BlobsMaxXAddress.Size);
            }

            // blobsMinY
            if (addressInfo.BlobsMinYAddress.Size > 0)
            {
                stream.Seek(addressInfo.BlobsMinYAddress.Address + topIndex, SeekOrigin.Begin);
                retVal.blobsMinY = OcvImageDataSerializeHelper.GetLabelAndUIntFromBinary(stream, addressInfo.BlobsMinYAddress.Size);
            }

            // blobsMaxY
            if (addressInfo.BlobsMaxYAddress.Size > 0)
            {
                stream.Seek(addressInfo.BlobsMaxYAddress.Address + topIndex, SeekOrigin.Begin);
                retVal.blobsMaxY = OcvImageDataSerializeHelper.GetLabelAndUIntFromBinary(stream, addressInfo.BlobsMaxYAddress.Size);
            }

            // BlobsContourPolygon
            if (addressInfo.BlobsContourPolygonAddress.Size > 0)
            {
                stream.Seek(addressInfo.BlobsContourPolygonAddress.Address + topIndex, SeekOrigin.Begin);
                retVal.blobsContourPolygon = OcvImageDataSerializeHelper.GetLabelAndPoint3DListFromBinary(stream, addressInfo.BlobsContourPolygonAddress.Size);
            }

            // BlobsInternalContourPolygon
            if (addressInfo.BlobsInternalContourPolygonAddress.Size > 0)
            {
                stream.Seek(addressInfo.BlobsInternalContourPolygonAddress.Address + topIndex, SeekOrigin.Begin);
                retVal.blobsInternalContourPolygon = OcvImageDataSerializeHelper.GetLabelAndPoint3DListInListFromBinary(stream, addressInfo.BlobsInternalContourPolygonAddress.Size);
            }

            // blobsArea
            if (addressInfo.BlobsAreaAddress.Size > 0)
            {
                stream.Seek(addressInfo.BlobsAreaAddress.Address + topIndex, SeekOrigin.Begin);
                retVal.blobsArea = OcvImageDataSerializeHelper.GetLabelAndDoubleFromBinary(stream, addressInfo.BlobsAreaAddress.Size);
            }

            // blobsSumX
            if (addressInfo.BlobsSumXAddress.Size > 0)
            {
                stream.Seek(addressInfo.BlobsSumXAddress.Address + topIndex, SeekOrigin.Begin);
                retVal.blobsSumX = OcvImageDataSerializeHelper.GetLabelAndDoubleFromBinary(stream, addressInfo.BlobsSumXAddress.Size);
            }

            // blobsSumY
            if (addressInfo.BlobsSumYAddress.Size > 0)
            {
                stream.Seek(addressInfo.BlobsSumYAddress.Address + topIndex, SeekOrigin.Begin);
                retVal.blobsSumY = OcvImageDataSerializeHelper.GetLabelAndDoubleFromBinary(stream, addressInfo.BlobsSumYAddress.Size);
            }

            // blobsSumZ
            if (addressInfo.BlobsSumZAddress.Size > 0)
            {
                stream.Seek(addressInfo.BlobsSumZAddress.Address + topIndex, SeekOrigin.Begin);
                retVal.blobsSumZ = OcvImageDataSerializeHelper.GetLabelAndDoubleFromBinary(stream, addressInfo.BlobsSumZAddress.Size);
            }

            // The intensity dictionaries are not stored in the stream, so they are null in the
            // returned instance.
            return retVal;
        }

        /// <summary>
        /// バイナリデータに、変換
        /// </summary>
        public void SetStream(Stream stream)
        {
            // 現在位置をバックアップ
            long topIndex = stream.Position;

            // Address情報分だけシフトし、Blob情報を書き込む
            stream.Seek(AddressByte, SeekOrigin.Current);


            // The header is written last, once every address and size is known, which is why
            // AddressByte bytes were skipped first; the written header must fit in that space or
            // it would overlap the first section.
            OcvImageDataFeature2DAddressInfo addressInfo = new OcvImageDataFeature2DAddressInfo();
            // LabelInfoListAddress情報の設定
            addressInfo.LabelInfoListAddress.Address = stream.Position - topIndex;
            // A null collection writes nothing, so its Size comes out 0 and GetInstanceFromBinary
            // skips that section.
            if (LabelInfoList != null)
            {
                OcvImageDataSerializeHelper.SetStream(LabelInfoList, stream);
            }
            // Size is the number of bytes the helper wrote: the current position minus the
            // absolute section start. Example: topIndex 1000, Address 5120, position 6320 after
            // writing gives Size 200.
            addressInfo.LabelInfoListAddress.Size = stream.Position - (addressInfo.LabelInfoListAddress.Address + topIndex);

            // BlobsMinXAddress情報の設定
            addressInfo.BlobsMinXAddress.Address = stream.Position - topIndex;
            if (BlobsMinX != null)
            {
                OcvImageDataSerializeHelper.SetStream(BlobsMinX, stream);
            }
            addressInfo.BlobsMinXAddress.Size = stream.Position - (addressInfo.BlobsMinXAddress.Address + topIndex);

            // BlobsMaxXAddress情報の設定
            addressInfo.BlobsMaxXAddress.Address = stream.Position - topIndex;
            if (BlobsMaxX != null)
            {
                OcvImageDataSerializeHelper.SetStream(BlobsMaxX, stream);
            }
            addressInfo.BlobsMaxXAddress.Size = stream.Position - (addressInfo.BlobsMaxXAddress.Address + topIndex);

            // BlobsMinYAddress情報の設定
            addressInfo.BlobsMinYAddress.Address = stream.Position - topIndex;
            if (BlobsMinY != null)
            {
                OcvImageDataSerializeHelper.SetStream(BlobsMinY, stream);
            }
            addressInfo.BlobsMinYAddress.Size = stream.Position - (addressInfo.BlobsMinYAddress.Address + topIndex);

            // BlobsMaxYAddress情報の設定
            addressInfo.BlobsMaxYAddress.Address = stream.Position - topIndex;
            if (BlobsMaxY != null)
            {
                OcvImageDataSerializeHelper.SetStream(BlobsMaxY, stream);
            }
            addressInfo.BlobsMaxYAddress.Size = stream.Position - (addressInfo.BlobsMaxYAddress.Address + topIndex);

            // BlobsContourPolygonAddress情報の設定
            addressInfo.BlobsContourPolygonAddress.Address = stream.Position - topIndex;
            if (BlobsContourPolygon != null)
            {
                OcvImageDataSerializeHelper.SetStream(BlobsContourPolygon, stream);
            }
            addressInfo.BlobsContourPolygonAddress.Size = stream.Position - (addressInfo.BlobsContourPolygonAddress.Address + topIndex);

            // BlobsInternalContourPolygonAddress情報の設定
            addressInfo.BlobsInternalContourPolygonAddress.Address = stream.Position - topIndex;
            if (BlobsInternalContourPolygon != null)
            {
                OcvImageDataSerializeHelper.SetStream(BlobsInternalContourPolygon, stream);
            }
            addressInfo.BlobsInternalContourPolygonAddress.Size = stream.Position - (addressInfo.BlobsInternalContourPolygonAddress.Address + topIndex);

            // BlobsAreaAddress情報の設定
            addressInfo.BlobsAreaAddress.Address = stream.Position - topIndex;
            // Each section begins where the previous one ended, so its Address equals the previous
            // Address plus Size.
            if (BlobsArea != null)
            {
                OcvImageDataSerializeHelper.SetStream(BlobsArea, stream);
            }
            addressInfo.BlobsAreaAddress.Size = stream.Position - (addressInfo.BlobsAreaAddress.Address + topIndex);

            // BlobsSumXインデックス情報の設定
            addressInfo.BlobsSumXAddress.Address = stream.Position - topIndex;
            if (BlobsSumX != null)
            {
                OcvImageDataSerializeHelper.SetStream(BlobsSumX, stream);
            }
            addressInfo.BlobsSumXAddress.Size = stream.Position - (addressInfo.BlobsSumXAddress.Address + topIndex);

            // BlobsSumYインデックス情報の設定
            addressInfo.BlobsSumYAddress.Address = stream.Position - topIndex;
            if (BlobsSumY != null)
            {
                OcvImageDataSerializeHelper.SetStream(BlobsSumY, stream);
            }
            addressInfo.BlobsSumYAddress.Size = stream.Position - (addressInfo.BlobsSumYAddress.Address + topIndex);

            // BlobsSumZインデックス情報の設定
            addressInfo.BlobsSumZAddress.Address = stream.Position - topIndex;
            if (BlobsSumZ != null)
            {
                OcvImageDataSerializeHelper.SetStream(BlobsSumZ, stream);
            }
            // This is the last section; the intensity dictionaries have none, so only the label
            // list, bounds, contours, area and coordinate sums are written.
            addressInfo.BlobsSumZAddress.Size = stream.Position - (addressInfo.BlobsSumZAddress.Address + topIndex);

            // 現在位置をバックアップ
            long endIndex = stream.Position;

            // StreamをAddressの前にシーク
            stream.Seek(topIndex, SeekOrigin.Begin);

            // AddressInfoを書き込む
            addressInfo.SetStream(stream);

            // シーク位置を終端に戻す
            stream.Seek(endIndex, SeekOrigin.Begin);
        }
        #endregion

        #region # Implementation of ICloneable interface
        /// <summary>
        /// オブジェクトのコピーを作成します。
        /// </summary>
        /// <returns></returns>
        public OcvImageDataFeature2D Clone()
        {
            // 簡易コピーを作る
            OcvImageDataFeature2D retVal = (OcvImageDataFeature2D)MemberwiseClone();

            // インスタンス生成
            retVal.labelInfoList = labelInfoList == null ? null : new List<LabelInfo>(labelInfoList);
            // Copying a dictionary duplicates its entries, so adding or removing entries on the
            // clone does not affect this instance; keys and values are carried over as they are.
            retVal.blobsMinX = blobsMinX == null ? null : new Dictionary<LabelInfo, uint>(blobsMinX);
            retVal.blobsMaxX = blobsMaxX == null ? null : new Dictionary<LabelInfo, uint>(blobsMaxX);
            retVal.blobsMinY = blobsMinY == null ? null : new Dictionary<LabelInfo, uint>(blobsMinY);
            retVal.blobsMaxY = blobsMaxY == null ? null : new Dictionary<LabelInfo, uint>(blobsMaxY);

            // Contours need a loop because copying only the outer dictionary would leave both
            // instances holding the same point lists; each list is copied, and Point3D is a
            // struct, so its points are copied by value.
            if (blobsContourPolygon != null)
            {
                retVal.blobsContourPolygon = new Dictionary<LabelInfo, List<Point3D>>(blobsContourPolygon.Count);
                foreach (var pairOfContourPolygon in blobsContourPolygon)
                {
                    retVal.blobsContourPolygon[pairOfContourPolygon.Key] = new List<Point3D>(pairOfContourPolygon.Value);
                }
            }
            // Both list levels are copied, so editing one hole outline on the clone leaves the
            // original's outlines unchanged.
            if (blobsInternalContourPolygon != null)
            {
                retVal.blobsInternalContourPolygon = new Dictionary<LabelInfo, List<List<Point3D>>>(blobsInternalContourPolygon.Count);
                foreach (var pairOfInternalContour in blobsInternalContourPolygon)
                {
                    retVal.blobsInternalContourPolygon[pairOfInternalContour.Key] = new List<List<Point3D>>(pairOfInternalContour.Value.Count);
                    foreach (var point3dList in pairOfInternalContour.Value)
                    {
                        retVal.blobsInternalContourPolygon[pairOfInternalContour.Key].Add
                            (new List<Point3D>(point3dList));
                    }
                }
            }

            retVal.blobsArea = blobsArea == null ? null : new Dictionary<LabelInfo, double>(blobsArea);
            retVal.blobsSumX = blobsSumX == null ? null : new Dictionary<LabelInfo, double>(blobsSumX);
            retVal.blobsSumY = blobsSumY == null ? null : new Dictionary<LabelInfo, double>(blobsSumY);
            retVal.blobsSumZ = blobsSumZ == null ? null : new Dictionary<LabelInfo, double>(blobsSumZ);
            // Null intensity dictionaries stay null in the copy, so a clone taken before
            // GetSumSqsumMinMaxIntensity also lacks them.
            retVal.blobsSumIntensity = blobsSumIntensity == null ? null : new Dictionary<LabelInfo, double>(blobsSumIntensity);
            retVal.blobsSqsumIntensity = blobsSqsumIntensity == null ? null : new Dictionary<LabelInfo, double>(blobsSqsumIntensity);
            retVal.blobsMinIntensity = blobsMinIntensity == null ? null : new Dictionary<LabelInfo, double>(blobsMinIntensity);
            retVal.blobsMaxIntensity = blobsMaxIntensity == null ? null : new Dictionary<LabelInfo, double>(blobsMaxIntensity);

            return retVal;
        }

        /// <summary>
        /// オブジェクトのコピーを作成します。
        /// </summary>
        object ICloneable.Clone()
        {
            // Sends the untyped interface call to the typed Clone, so both return the same kind of
            // copy.
            return Clone();
        }
        #endregion
    }
}
