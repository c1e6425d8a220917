/*
 * Collects per-blob 2D features from OpenCvSharp.Blob labeling results over a stack of slices,
 * where the index of each CvBlobs in the input list becomes the slice coordinate Z. Construction
 * from blobs first records each blob's bounding box and its outer and inner contours as Point3D
 * polygons. It then scans each box in a 32-bit label image to count matching pixels and sum their
 * X, Y and Z coordinates; intensity statistics come later from a float image of the same slices.
 * All feature dictionaries share LabelInfo keys, and labelInfoList fixes the order of the
 * per-index arrays used in the scans. The geometry and area dictionaries can be written to and
 * read back from a stream through a relative address table, and Clone gives the copy its own
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenCvSharp.Blob;
using OpenCvSharp;
using System.Windows.Media.Media3D;
using Welbetor.LS.PFAnalysis.Region;
using System.IO;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    /// <summary>
    /// Marked serializable for the runtime serializer; the binary stream format written by
    /// SetStream is a separate path.
    /// </summary>
    [Serializable]
    internal class OcvImageDataFeature2D : ICloneable
    {
        public const string Element_Name = "OcvImageDataFeature2D";

        /// <summary>
        /// Size of the region SetStream skips at the start of its output and later fills with the
        /// address table through info.SetStream; GetInstanceFromBinary reads that table back at the
        /// start position through OcvImageDataFeature2DAddressInfo.CreateInstance, so both sides
        /// must agree on this layout.
        /// </summary>
        const int AddressByte = 5120;
        public const string DllExtern = "OpenCvSharpExtern";

        #region const 変数
        /// <summary>
        /// P/Invoke bindings into the native OpenCvSharpExtern library using the cdecl convention;
        /// each takes a native object pointer, and CopyTo marshals the managed array both in and
        /// out so the native side can fill it from arrayIndex.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DllExtern, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern IntPtr CvContourChainCode_chainCode_get(/*Out*/IntPtr obj);
        [System.Runtime.InteropServices.DllImport(DllExtern, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CvChainCodes_Count(/*Out*/IntPtr obj);
        [System.Runtime.InteropServices.DllImport(DllExtern, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void CvChainCodes_CopyTo(IntPtr obj, /*In*/ /*Out*/ [System.Runtime.InteropServices.Out][System.Runtime.InteropServices.In] CvChainCode[] array, int arrayIndex);
        #endregion

        #region フィールド変数
        /// <summary>
        /// Fixes the order of all labels; the scan methods use position i in this list as the slot
        /// in their temporary arrays and rebuild dictionaries in this order, so every listed label
        /// must have a bounding box entry.
        /// </summary>
        List<LabelInfo> labelInfoList;
        /// <summary>
        /// Inclusive bounding box per label in whole-image pixel coordinates, already shifted by
        /// any offset passed to SetBlobFeature; the scans iterate from min to max including both
        /// ends.
        /// </summary>
        Dictionary<LabelInfo, uint> blobsMinX;
        Dictionary<LabelInfo, uint> blobsMaxX;
        Dictionary<LabelInfo, uint> blobsMinY;
        Dictionary<LabelInfo, uint> blobsMaxY;
        /// <summary>
        /// Outer contour per label as polygon vertices, with X and Y in pixels and Z set to the
        /// slice index.
        /// </summary>
        Dictionary<LabelInfo, List<Point3D>> blobsContourPolygon;
        /// <summary>
        /// Zero or more hole contours per label, one point list per inner contour of the blob.
        /// </summary>
        Dictionary<LabelInfo, List<List<Point3D>>> blobsInternalContourPolygon;
        /// <summary>
        /// Pixel count per label and the sums of X, Y and Z over those pixels; for a blob of pixels
        /// (2,3) and (3,3) on slice 1 these are 2, 5, 6 and 2, so dividing a sum by the area gives
        /// the mean coordinate.
        /// </summary>
        Dictionary<LabelInfo, double> blobsArea;
        Dictionary<LabelInfo, double> blobsSumX;
        Dictionary<LabelInfo, double> blobsSumY;
        Dictionary<LabelInfo, double> blobsSumZ;
        #endregion

        #region 特徴量変数
        /// <summary>
        /// Intensity statistics over each label's pixels, null until GetSumSqsumMinMaxIntensity
        /// (or, for the sum only, GetSumIntensity) has run; SetStream does not write them and
        /// GetInstanceFromBinary does not read them.
        /// </summary>
        Dictionary<LabelInfo, double> blobsSumIntensity;
        Dictionary<LabelInfo, double> blobsSqsumIntensity;
        Dictionary<LabelInfo, double> blobsMinIntensity;
        Dictionary<LabelInfo, double> blobsMaxIntensity;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// SetBlobsFeature must run before GetAreaSumXYZ because the pixel scan reads the bounding
        /// boxes and label list the first call builds; img[z] must be the label image from which
        /// blobs[z] was produced.
        /// </summary>
        public OcvImageDataFeature2D(List<CvBlobs> blobs, List<IplImage> img, int numThread = 1)
        {
            this.SetBlobsFeature(blobs);
            this.GetAreaSumXYZ(img, numThread);
        }

        /// <summary>
        /// Stores the given collections by reference without copying, so later changes by the
        /// caller show here; the intensity dictionaries stay null.
        /// </summary>
        public OcvImageDataFeature2D(List<LabelInfo> labelInfoList,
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
        /// Starts with empty collections so SetBlobFeature and SetAreaSumXYZ can add labels one at
        /// a time, and so sections absent from a stream read by GetInstanceFromBinary come back
        /// empty rather than null; intensity dictionaries stay null.
        /// </summary>
        internal OcvImageDataFeature2D()
        {
            this.labelInfoList = new List<LabelInfo>();
            this.blobsMinX = new Dictionary<LabelInfo, uint>();
            this.blobsMaxX = new Dictionary<LabelInfo, uint>();
            this.blobsMinY = new Dictionary<LabelInfo, uint>();
            this.blobsMaxY = new Dictionary<LabelInfo, uint>();
            this.blobsContourPolygon = new Dictionary<LabelInfo, List<Point3D>>();
            this.blobsInternalContourPolygon = new Dictionary<LabelInfo, List<List<Point3D>>>();
            this.blobsArea = new Dictionary<LabelInfo, double>();
            this.blobsSumX = new Dictionary<LabelInfo, double>();
            this.blobsSumY = new Dictionary<LabelInfo, double>();
            this.blobsSumZ = new Dictionary<LabelInfo, double>();
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// These properties return the live collections, so changes made through them alter this
        /// object's state directly.
        /// </summary>
        public List<LabelInfo> LabelInfoList
        {
            get { return this.labelInfoList; }
        }

        public Dictionary<LabelInfo, uint> BlobsMinX
        {
            get { return this.blobsMinX; }
        }
        public Dictionary<LabelInfo, uint> BlobsMaxX
        {
            get { return this.blobsMaxX; }
        }
        public Dictionary<LabelInfo, uint> BlobsMinY
        {
            get { return this.blobsMinY; }
        }
        public Dictionary<LabelInfo, uint> BlobsMaxY
        {
            get { return this.blobsMaxY; }
        }
        public Dictionary<LabelInfo, List<Point3D>> BlobsContourPolygon
        {
            get { return this.blobsContourPolygon; }
        }
        public Dictionary<LabelInfo, List<List<Point3D>>> BlobsInternalContourPolygon
        {
            get { return this.blobsInternalContourPolygon; }
        }
        public Dictionary<LabelInfo, double> BlobsArea
        {
            get { return this.blobsArea; }
        }
        public Dictionary<LabelInfo, double> BlobsSumX
        {
            get { return this.blobsSumX; }
        }
        public Dictionary<LabelInfo, double> BlobsSumY
        {
            get { return this.blobsSumY; }
        }
        public Dictionary<LabelInfo, double> BlobsSumZ
        {
            get { return this.blobsSumZ; }
        }
        public Dictionary<LabelInfo, double> BlobsSumIntensity
        {
            get { return this.blobsSumIntensity; }
        }
        public Dictionary<LabelInfo, double> BlobsSqsumIntensity
        {
            get { return this.blobsSqsumIntensity; }
        }
        public Dictionary<LabelInfo, double> BlobsMinIntensity
        {
            get { return this.blobsMinIntensity; }
        }
        public Dictionary<LabelInfo, double> BlobsMaxIntensity
        {
            get { return this.blobsMaxIntensity; }
        }
        #endregion

        #region ラベリング特徴量をセットする
        // ラベリングされたblobをリストに格納する
        private void SetBlobsFeature(List<CvBlobs> blobs)
        {
            // Replaces the label list and geometry dictionaries with fresh ones, discarding
            // earlier entries; area and intensity dictionaries are left as they are.
            this.labelInfoList = new List<LabelInfo>();
            this.blobsMinX = new Dictionary<LabelInfo, uint>();
            this.blobsMaxX = new Dictionary<LabelInfo, uint>();
            this.blobsMinY = new Dictionary<LabelInfo, uint>();
            this.blobsMaxY = new Dictionary<LabelInfo, uint>();
            this.blobsContourPolygon = new Dictionary<LabelInfo, List<Point3D>>();
            this.blobsInternalContourPolygon = new Dictionary<LabelInfo, List<List<Point3D>>>();

            // The list index z becomes the slice coordinate of every label found in blobs[z], so
            // the same label number in two slices yields two distinct keys.
            for (int z = 0; z < blobs.Count; z++)
            {
                foreach (CvBlob blob in blobs[z].Values)
                {
                    // The blob label is cast to uint to match the 32-bit unsigned values read from
                    // the label image in the scans.
                    LabelInfo label2D = new LabelInfo(z, (uint)blob.Label);
                    this.SetBlobFeature(label2D, blob);
                }
            }
        }

        // ラベリング特徴量をセットする
        internal void SetBlobFeature(LabelInfo label2D, CvBlob blob, uint blobOffseX = 0, uint blobOffsetY = 0)
        {
            // Dictionary.Add throws on a key already present, so each label can be set only once;
            // the offsets shift the blob's coordinates, e.g. MinX 4 with offset 100 stores 104.
            this.labelInfoList.Add(label2D);
            this.blobsMinX.Add(label2D, (uint)blob.MinX + blobOffseX);
            this.blobsMaxX.Add(label2D, (uint)blob.MaxX + blobOffseX);
            this.blobsMinY.Add(label2D, (uint)blob.MinY + blobOffsetY);
            this.blobsMaxY.Add(label2D, (uint)blob.MaxY + blobOffsetY);
            // Contour points get the same offsets and the label's Z, so they line up with the
            // shifted bounding box.
            this.blobsContourPolygon.Add(label2D, this.ConvertChainCodesToPoints(blob.Contour, label2D.Z, blobOffseX, blobOffsetY));

            // A blob without holes stores an empty list, not null, so readers can iterate it
            // without a check.
            List<List<Point3D>> internalPoints = new List<List<Point3D>>();
            foreach (CvContourChainCode internalCcc in blob.InternalContours)
            {
                internalPoints.Add(this.ConvertChainCodesToPoints(internalCcc, label2D.Z, blobOffseX, blobOffsetY));
            }
            this.blobsInternalContourPolygon.Add(label2D, internalPoints);
        }

        private List<Point3D> ConvertChainCodesToPoints(CvContourChainCode cvContourChainCode, int z, uint blobOffseX = 0, uint blobOffsetY = 0)
        {
            //輪郭チェーンを線形多角形に変換
            List<Point3D> points = new List<Point3D>();
            // ConvertToPolygon reduces the chain code to polygon vertices; each vertex becomes a
            // Point3D with the offsets added in double arithmetic and the slice index as Z.
            List<CvPoint> cvPoints = cvContourChainCode.ConvertToPolygon();
            foreach (CvPoint cvPoint in cvPoints)
            {
                Point3D point = new Point3D((double)cvPoint.X + (double)blobOffseX, (double)cvPoint.Y + (double)blobOffsetY, z);
                points.Add(point);
            }
            return points;
        }
        #endregion

        #region 画素値による特徴量⇒面積,重心x,重心y,恒星座標系_Zスタック処理
        //このラベリングで面積に関する特徴量を算出
        //このラベリングは全部分集合のopenCVのラベリング結果が対象

        private unsafe void GetAreaSumXYZ(List<IplImage> img, int numThread = 1)
        {
            // Per-label results go into arrays indexed like labelInfoList, so each parallel
            // iteration writes only its own slot and needs no lock; the dictionaries are only read
            // inside the loop.
            double[] area = new double[this.labelInfoList.Count];
            double[] sumX = new double[this.labelInfoList.Count];
            double[] sumY = new double[this.labelInfoList.Count];
            double[] sumZ = new double[this.labelInfoList.Count];
            ImageProcessor.ParallelFor(0, this.labelInfoList.Count, numThread, () => false, (i) =>
            {
                area[i] = 0;
                sumX[i] = 0;
                sumY[i] = 0;
                sumZ[i] = 0;
                // Z picks the label image for this slice and Label2D is the pixel value that marks
                // this blob in it.
                int z = this.labelInfoList[i].Z;
                uint label = this.labelInfoList[i].Label2D;
                // blobの矩形領域について、すべて調べ、ラベルの領域に該当する画素をカウント
                uint xMin = this.blobsMinX[this.labelInfoList[i]];
                uint xMax = this.blobsMaxX[this.labelInfoList[i]];
                uint yMin = this.blobsMinY[this.labelInfoList[i]];
                uint yMax = this.blobsMaxY[this.labelInfoList[i]];
                int widthStep = img[z].WidthStep;
                // Points to the first byte of row yMin; widthStep is the row length in bytes
                // including any padding, so rows are advanced by it rather than by width times
                // four.
                byte* p = (byte*)(img[z].ImageDataPtr + (yMin * widthStep));
                for (uint y = yMin; y <= yMax; y++)
                {
                    // Each label pixel is read as a 32-bit unsigned value, so q + x addresses
                    // column x of the current row.
                    uint* q = (uint*)(p);
                    for (uint x = xMin; x <= xMax; x++)
                    {
                        // Only pixels whose value equals the label count, so other blobs reaching
                        // into the bounding box are skipped; for a box of x 3..5 and y 7..8, six
                        // pixels are tested.
                        if (*(q + x) == label)
                        {
                            area[i]++;
                            sumX[i] += x;
                            sumY[i] += y;
                            sumZ[i] += z;
                        }
                    }
                    p += widthStep;
                }
            });
            // Dictionaries are rebuilt after the parallel pass in labelInfoList order, replacing
            // any earlier area and sum data; a duplicate LabelInfo in the list would make Add
            // throw.
            this.blobsArea = new Dictionary<LabelInfo, double>(this.labelInfoList.Count);
            this.blobsSumX = new Dictionary<LabelInfo, double>(this.labelInfoList.Count);
            this.blobsSumY = new Dictionary<LabelInfo, double>(this.labelInfoList.Count);
            this.blobsSumZ = new Dictionary<LabelInfo, double>(this.labelInfoList.Count);
            for (int i = 0; i < this.labelInfoList.Count; i++)
            {
                this.blobsArea.Add(this.labelInfoList[i], area[i]);
                this.blobsSumX.Add(this.labelInfoList[i], sumX[i]);
                this.blobsSumY.Add(this.labelInfoList[i], sumY[i]);
                this.blobsSumZ.Add(this.labelInfoList[i], sumZ[i]);
            }
        }
        /// <summary>
        /// Sequential variant for one slice: handles only labels whose Z equals z, reads the single
        /// label image for that slice, and adds results to the existing dictionaries. Those must
        /// already exist, as after the parameterless constructor, and Add throws if a label of this
        /// slice was already measured, so each slice can be passed only once.
        /// </summary>
        internal unsafe void SetAreaSumXYZ(IplImage img, int z)
        {
            byte* p = img.ImageDataPtr;
            int widthStep = img.WidthStep;
            // Bounding boxes must already be set for every listed label with this Z, e.g. by
            // SetBlobFeature, or the lookups throw KeyNotFoundException.
            foreach (LabelInfo labelInfo in this.labelInfoList.Where(labelInfo => labelInfo.Z == z))
            {
                double area = 0;
                double sumX = 0;
                double sumY = 0;
                // sumZ always ends as area times z, since every counted pixel lies in slice z.
                double sumZ = 0;
                // blobの矩形領域について、すべて調べ、ラベルの領域に該当する画素をカウント
                uint xMin = this.blobsMinX[labelInfo];
                uint xMax = this.blobsMaxX[labelInfo];
                uint yMin = this.blobsMinY[labelInfo];
                uint yMax = this.blobsMaxY[labelInfo];

                //全体画像のデータ処理なのでラべリングの領域に合わせた初期位置のPointerを取得する
                byte* ptrStep = p + (widthStep * yMin);
                for (uint y = yMin; y <= yMax; y++)
                {
                    uint* rowData = (uint*)(ptrStep);
                    for (uint x = xMin; x <= xMax; x++)
                    {
                        if (*(rowData + x) == labelInfo.Label2D)
                        {
                            area++;
                            sumX += x;
                            sumY += y;
                            sumZ += z;
                        }
                    }
                    ptrStep += widthStep;
                }
                this.blobsArea.Add(labelInfo, area);
                this.blobsSumX.Add(labelInfo, sumX);
                this.blobsSumY.Add(labelInfo, sumY);
                this.blobsSumZ.Add(labelInfo, sumZ);
            }
        }
        #endregion

        #region 画素値による特徴量⇒強度特徴量
        //特徴量 ① 強度の総和, ② 強度の二乗和, ③ 強度の最小値，④ 強度の最大値
        public unsafe void GetSumSqsumMinMaxIntensity(List<IplImage> img, List<IplImage> imgIntensity, int numThread = 1)
        {
            // Same parallel layout as GetAreaSumXYZ, reading each label's pixels from img[z] and
            // the matching values from imgIntensity[z]; both lists must be indexed by the same
            // slices and share pixel positions.
            double[] sum = new double[this.labelInfoList.Count];
            double[] sqsum = new double[this.labelInfoList.Count];
            double[] min = new double[this.labelInfoList.Count];
            double[] max = new double[this.labelInfoList.Count];
            ImageProcessor.ParallelFor(0, this.labelInfoList.Count, numThread, () => false, (i) =>
            {
                sum[i] = 0;
                sqsum[i] = 0;
                // Min and max start at the extreme doubles so the first matching pixel replaces
                // both; a label with no matching pixel in its box keeps sum 0, min Double.MaxValue
                // and max Double.MinValue.
                min[i] = Double.MaxValue;
                max[i] = Double.MinValue;
                int z = this.labelInfoList[i].Z;
                uint label = this.labelInfoList[i].Label2D;
                // blobの矩形領域について、すべて調べ、ラベルの領域に該当する画素の強度を集計
                uint xMin = this.blobsMinX[this.labelInfoList[i]];
                uint xMax = this.blobsMaxX[this.labelInfoList[i]];
                uint yMin = this.blobsMinY[this.labelInfoList[i]];
                uint yMax = this.blobsMaxY[this.labelInfoList[i]];
                int widthStep = img[z].WidthStep;
                byte* pLabel = (byte*)(img[z].ImageDataPtr + (yMin * widthStep));
                int widthStepIntensity = imgIntensity[z].WidthStep;
                // The intensity image keeps its own widthStep because its row length in bytes can
                // differ from the label image's, though both are walked with the same x and y.
                byte* pIntensity = (byte*)(imgIntensity[z].ImageDataPtr + (yMin * widthStepIntensity));
                for (uint y = yMin; y <= yMax; y++)
                {
                    uint* qLabel = (uint*)(pLabel);
                    // Intensity pixels are read as 32-bit floats and widened to double before
                    // summing, so the sum of squares accumulates in double precision.
                    float* qIntensity = (float*)(pIntensity);
                    for (uint x = xMin; x <= xMax; x++)
                    {
                        if (*(qLabel + x) == label)
                        {
                            double intensity = *(qIntensity + x);
                            sum[i] += intensity;
                            // With intensities 2 and 3 the sums are 5 and 13, so a variance
                            // follows as 13/2 − (5/2)² = 0.25.
                            sqsum[i] += intensity * intensity;
                            if (min[i] > intensity)
                                min[i] = intensity;
                            if (max[i] < intensity)
                                max[i] = intensity;
                        }
                    }
                    pLabel += widthStep;
                    pIntensity += widthStepIntensity;
                }
            });
            // Each call replaces all four intensity dictionaries with new ones built in
            // labelInfoList order.
            this.blobsSumIntensity = new Dictionary<LabelInfo, double>(this.labelInfoList.Count);
            this.blobsSqsumIntensity = new Dictionary<LabelInfo, double>(this.labelInfoList.Count);
            this.blobsMinIntensity = new Dictionary<LabelInfo, double>(this.labelInfoList.Count);
            this.blobsMaxIntensity = new Dictionary<LabelInfo, double>(this.labelInfoList.Count);
            for (int i = 0; i < this.labelInfoList.Count; i++)
            {
                this.blobsSumIntensity.Add(this.labelInfoList[i], sum[i]);
                this.blobsSqsumIntensity.Add(this.labelInfoList[i], sqsum[i]);
                this.blobsMinIntensity.Add(this.labelInfoList[i], min[i]);
                this.blobsMaxIntensity.Add(this.labelInfoList[i], max[i]);
            }
        }

        /// <summary>
        /// Computes only the intensity sum with the same scan; it replaces blobsSumIntensity alone,
        /// leaving the square sum, min and max from any earlier call as they were, or null.
        /// </summary>
        public unsafe void GetSumIntensity(List<IplImage> img, List<IplImage> imgIntensity, int numThread = 1)
        {
            double[] sum = new double[this.labelInfoList.Count];
            ImageProcessor.ParallelFor(0, this.labelInfoList.Count, numThread, () => false, (i) =>
            {
                sum[i] = 0;
                int z = this.labelInfoList[i].Z;
                uint label = this.labelInfoList[i].Label2D;
                // blobの矩形領域について、すべて調べ、ラベルの領域に該当する画素の強度を集計
                uint xMin = this.blobsMinX[this.labelInfoList[i]];
                uint xMax = this.blobsMaxX[this.labelInfoList[i]];
                uint yMin = this.blobsMinY[this.labelInfoList[i]];
                uint yMax = this.blobsMaxY[this.labelInfoList[i]];
                int widthStep = img[z].WidthStep;
                byte* pLabel = (byte*)(img[z].ImageDataPtr + (yMin * widthStep));
                int widthStepIntensity = imgIntensity[z].WidthStep;
                byte* pIntensity = (byte*)(imgIntensity[z].ImageDataPtr + (yMin * widthStepIntensity));
                for (uint y = yMin; y <= yMax; y++)
                {
                    uint* qLabel = (uint*)(pLabel);
                    float* qIntensity = (float*)(pIntensity);
                    for (uint x = xMin; x <= xMax; x++)
                    {
                        if (*(qLabel + x) == label)
                        {
                            double intensity = *(qIntensity + x);
                            sum[i] += intensity;
                        }
                    }
                    pLabel += widthStep;
                    pIntensity += widthStepIntensity;
                }
            });
            this.blobsSumIntensity = new Dictionary<LabelInfo, double>(this.labelInfoList.Count);
            for (int i = 0; i < this.labelInfoList.Count; i++)
            {
                this.blobsSumIntensity.Add(this.labelInfoList[i], sum[i]);
            }
        }

        #endregion

        #region feature2D update, remove

        #region remove feature2D

        /// <summary>
        /// Drops every non-intensity feature entry for the given labels; Dictionary.Remove ignores
        /// absent keys, so unknown labels do nothing. labelInfoList is not changed here, and the
        /// scan methods look up every listed label, so the list has to be replaced through
        /// UpdateLabelInfoList before they run again.
        /// </summary>
        public void RemoveFeature2D(List<LabelInfo> infoList)
        {
            for (int i = 0; i < infoList.Count; i++)
            {
                LabelInfo label2D = infoList[i];

                //Geometry Feature2D
                this.blobsMinX.Remove(label2D);
                this.blobsMaxX.Remove(label2D);
                this.blobsMinY.Remove(label2D);
                this.blobsMaxY.Remove(label2D);
                this.blobsContourPolygon.Remove(label2D);
                this.blobsInternalContourPolygon.Remove(label2D);
                this.blobsArea.Remove(label2D);
                this.blobsSumX.Remove(label2D);
                this.blobsSumY.Remove(label2D);
                this.blobsSumZ.Remove(label2D);
            }
        }

        /// <summary>
        /// Removes the given labels from the four intensity dictionaries, so all four must be
        /// non-null, meaning GetSumSqsumMinMaxIntensity has run; otherwise Remove on a null field
        /// throws NullReferenceException.
        /// </summary>
        public void RemoveFeature2DIntensity(List<LabelInfo> infoList)
        {
            for (int i = 0; i < infoList.Count; i++)
            {
                LabelInfo label2D = infoList[i];
                this.blobsSumIntensity.Remove(label2D);
                this.blobsSqsumIntensity.Remove(label2D);
                this.blobsMinIntensity.Remove(label2D);
                this.blobsMaxIntensity.Remove(label2D);
            }
        }
        #endregion

        #region update feature2D

        /// <summary>
        /// Each Update method stores the caller's collection by reference, replacing the field
        /// without copying it or checking that its keys match the other dictionaries.
        /// </summary>
        public void UpdateLabelInfoList(List<LabelInfo> infoList)
        {
            this.labelInfoList = infoList;
        }
        public void UpdateArea(Dictionary<LabelInfo, double> area)
        {
            this.blobsArea = area;
        }
        public void UpdateSumX(Dictionary<LabelInfo, double> sumX)
        {
            this.blobsSumX = sumX;
        }
        public void UpdateSumY(Dictionary<LabelInfo, double> sumY)
        {
            this.blobsSumY = sumY;
        }
        public void UpdateSumZ(Dictionary<LabelInfo, double> sumZ)
        {
            this.blobsSumZ = sumZ;
        }

        /// <summary>
        /// Replaces or adds the hole polygons of one label through the indexer, unlike the Add in
        /// SetBlobFeature, so it works for labels already set; the outer contour and bounding box
        /// stay unchanged.
        /// </summary>
        public void UpdateEachInternalContour(LabelInfo label2D, CvBlob blob, uint blobOffsetX = 0, uint blobOffsetY = 0)
        {
            List<List<Point3D>> internalPoints = new List<List<Point3D>>();
            foreach (CvContourChainCode internalCcc in blob.InternalContours)
            {
                internalPoints.Add(this.ConvertChainCodesToPoints(internalCcc, label2D.Z, blobOffsetX, blobOffsetY));
            }
            this.blobsInternalContourPolygon[label2D] = internalPoints;
        }


        #endregion
        #endregion

        #region Serializer, clone

        /// <summary>
        /// Reads the address table at the stream's current position, then seeks to each section at
        /// its address plus that start position. Sections of size 0 are skipped and keep the empty
        /// collections from the parameterless constructor, so a null collection written by
        /// SetStream reads back empty; intensity dictionaries are not read and stay null. The
        /// stream must support seeking.
        /// </summary>
        public static OcvImageDataFeature2D GetInstanceFromBinary(Stream stream)
        {
            OcvImageDataFeature2D feature2D = new OcvImageDataFeature2D();

            long startPosition = stream.Position;
            OcvImageDataFeature2DAddressInfo info = OcvImageDataFeature2DAddressInfo.CreateInstance(stream);

            if (info.LabelInfoListAddress.Size > 0)
            {
                stream.Seek(info.LabelInfoListAddress.Address + startPosition, SeekOrigin.Begin);
                feature2D.labelInfoList = OcvImageDataSerializeHelper.GetLabelListFromBinary(stream, info.LabelInfoListAddress.Size);
            }
            if (info.BlobsMinXAddress.Size > 0)
            {
                stream.Seek(info.BlobsMinXAddress.Address + startPosition, SeekOrigin.Begin);
                feature2D.blobsMinX = OcvImageDataSerializeHelper.GetLabelAndUIntFromBinary(stream, info.BlobsMinXAddress.Size);
            }
            if (info.BlobsMaxXAddress.Size > 0)
            {
                stream.Seek(info.BlobsMaxXAddress.Address + startPosition, SeekOrigin.Begin);
                feature2D.blobsMaxX = OcvImageDataSerializeHelper.GetLabelAndUIntFromBinary(stream, info.BlobsMaxXAddress.Size);
            }
            if (info.BlobsMinYAddress.Size > 0)
            {
                stream.Seek(info.BlobsMinYAddress.Address + startPosition, SeekOrigin.Begin);
                feature2D.blobsMinY = OcvImageDataSerializeHelper.GetLabelAndUIntFromBinary(stream, info.BlobsMinYAddress.Size);
            }
            if (info.BlobsMaxYAddress.Size > 0)
            {
                stream.Seek(info.BlobsMaxYAddress.Address + startPosition, SeekOrigin.Begin);
                feature2D.blobsMaxY = OcvImageDataSerializeHelper.GetLabelAndUIntFromBinary(stream, info.BlobsMaxYAddress.Size);
            }
            if (info.BlobsContourPolygonAddress.Size > 0)
            {
                stream.Seek(info.BlobsContourPolygonAddress.Address + startPosition, SeekOrigin.Begin);
                feature2D.blobsContourPolygon = OcvImageDataSerializeHelper.GetLabelAndPoint3DListFromBinary(stream, info.BlobsContourPolygonAddress.Size);
            }
            if (info.BlobsInternalContourPolygonAddress.Size > 0)
            {
                stream.Seek(info.BlobsInternalContourPolygonAddress.Address + startPosition, SeekOrigin.Begin);
                feature2D.blobsInternalContourPolygon = OcvImageDataSerializeHelper.GetLabelAndPoint3DListInListFromBinary(stream, info.BlobsInternalContourPolygonAddress.Size);
            }
            if (info.BlobsAreaAddress.Size > 0)
            {
                stream.Seek(info.BlobsAreaAddress.Address + startPosition, SeekOrigin.Begin);
                feature2D.blobsArea = OcvImageDataSerializeHelper.GetLabelAndDoubleFromBinary(stream, info.BlobsAreaAddress.Size);
            }
            if (info.BlobsSumXAddress.Size > 0)
            {
                stream.Seek(info.BlobsSumXAddress.Address + startPosition, SeekOrigin.Begin);
                feature2D.blobsSumX = OcvImageDataSerializeHelper.GetLabelAndDoubleFromBinary(stream, info.BlobsSumXAddress.Size);
            }
            if (info.BlobsSumYAddress.Size > 0)
            {
                stream.Seek(info.BlobsSumYAddress.Address + startPosition, SeekOrigin.Begin);
                feature2D.blobsSumY = OcvImageDataSerializeHelper.GetLabelAndDoubleFromBinary(stream, info.BlobsSumYAddress.Size);
            }
            if (info.BlobsSumZAddress.Size > 0)
            {
                stream.Seek(info.BlobsSumZAddress.Address + startPosition, SeekOrigin.Begin);
                feature2D.blobsSumZ = OcvImageDataSerializeHelper.GetLabelAndDoubleFromBinary(stream, info.BlobsSumZAddress.Size);
            }

            return feature2D;
        }

        /// <summary>
        /// Writes the layout GetInstanceFromBinary reads: reserves AddressByte bytes, writes each
        /// collection in a fixed order while recording its offset from the start position and its
        /// length, then goes back to write the address table into the reserved gap. The stream must
        /// be seekable, and the intensity dictionaries are not written.
        /// </summary>
        public void SetStream(Stream stream)
        {
            long startPosition = stream.Position;
            stream.Seek(AddressByte, SeekOrigin.Current);

            OcvImageDataFeature2DAddressInfo info = new OcvImageDataFeature2DAddressInfo();
            // Addresses are relative to startPosition, so the block can sit anywhere in a larger
            // stream; the first address equals AddressByte, and if the label list takes 40 bytes
            // its size is 40 and the next section starts at AddressByte plus 40.
            info.LabelInfoListAddress.Address = stream.Position - startPosition;
            // A null collection writes nothing and so records size 0, which the reader treats as
            // an absent section.
            if (this.LabelInfoList != null)
                OcvImageDataSerializeHelper.SetStream(this.LabelInfoList, stream);
            info.LabelInfoListAddress.Size = stream.Position - (info.LabelInfoListAddress.Address + startPosition);

            info.BlobsMinXAddress.Address = stream.Position - startPosition;
            if (this.BlobsMinX != null)
                OcvImageDataSerializeHelper.SetStream(this.BlobsMinX, stream);
            info.BlobsMinXAddress.Size = stream.Position - (info.BlobsMinXAddress.Address + startPosition);

            info.BlobsMaxXAddress.Address = stream.Position - startPosition;
            if (this.BlobsMaxX != null)
                OcvImageDataSerializeHelper.SetStream(this.BlobsMaxX, stream);
            info.BlobsMaxXAddress.Size = stream.Position - (info.BlobsMaxXAddress.Address + startPosition);

            info.BlobsMinYAddress.Address = stream.Position - startPosition;
            if (this.BlobsMinY != null)
                OcvImageDataSerializeHelper.SetStream(this.BlobsMinY, stream);
            info.BlobsMinYAddress.Size = stream.Position - (info.BlobsMinYAddress.Address + startPosition);

            info.BlobsMaxYAddress.Address = stream.Position - startPosition;
            if (this.BlobsMaxY != null)
                OcvImageDataSerializeHelper.SetStream(this.BlobsMaxY, stream);
            info.BlobsMaxYAddress.Size = stream.Position - (info.BlobsMaxYAddress.Address + startPosition);

            info.BlobsContourPolygonAddress.Address = stream.Position - startPosition;
            if (this.BlobsContourPolygon != null)
                OcvImageDataSerializeHelper.SetStream(this.BlobsContourPolygon, stream);
            info.BlobsContourPolygonAddress.Size = stream.Position - (info.BlobsContourPolygonAddress.Address + startPosition);

            info.BlobsInternalContourPolygonAddress.Address = stream.Position - startPosition;
            if (this.BlobsContourPolygon != null)
                OcvImageDataSerializeHelper.SetStream(this.BlobsInternalContourPolygon, stream);
            info.BlobsInternalContourPolygonAddress.Size = stream.Position - (info.BlobsInternalContourPolygonAddress.Address + startPosition);

            info.BlobsAreaAddress.Address = stream.Position - startPosition;
            if (this.BlobsArea != null)
                OcvImageDataSerializeHelper.SetStream(this.BlobsArea, stream);
            info.BlobsAreaAddress.Size = stream.Position - (info.BlobsAreaAddress.Address + startPosition);

            info.BlobsSumXAddress.Address = stream.Position - startPosition;
            if (this.BlobsSumX != null)
                OcvImageDataSerializeHelper.SetStream(this.BlobsSumX, stream);
            info.BlobsSumXAddress.Size = stream.Position - (info.BlobsSumXAddress.Address + startPosition);

            info.BlobsSumYAddress.Address = stream.Position - startPosition;
            if (this.BlobsSumY != null)
                OcvImageDataSerializeHelper.SetStream(this.BlobsSumY, stream);
            info.BlobsSumYAddress.Size = stream.Position - (info.BlobsSumYAddress.Address + startPosition);

            info.BlobsSumZAddress.Address = stream.Position - startPosition;
            if (this.BlobsSumZ != null)
                OcvImageDataSerializeHelper.SetStream(this.BlobsSumZ, stream);
            info.BlobsSumZAddress.Size = stream.Position - (info.BlobsSumZAddress.Address + startPosition);

            long lastPosition = stream.Position;
            // Returns to the reserved gap to write the table now that every address and size is
            // known.
            stream.Seek(startPosition, SeekOrigin.Begin);
            info.SetStream(stream);
            stream.Seek(lastPosition, SeekOrigin.Begin); // 念のためシーク位置を最後に戻しておく
        }

        /// <summary>
        /// MemberwiseClone copies the object, then each collection is replaced by a new one so
        /// adding or removing entries on the clone leaves the original alone; null collections stay
        /// null and keys are reused as they are.
        /// </summary>
        public OcvImageDataFeature2D Clone()
        {
            OcvImageDataFeature2D clone = (OcvImageDataFeature2D)this.MemberwiseClone();
            clone.labelInfoList = this.labelInfoList == null ? null : new List<LabelInfo>(this.labelInfoList);
            clone.blobsMinX = this.blobsMinX == null ? null : new Dictionary<LabelInfo, uint>(this.blobsMinX);
            clone.blobsMaxX = this.blobsMaxX == null ? null : new Dictionary<LabelInfo, uint>(this.blobsMaxX);
            clone.blobsMinY = this.blobsMinY == null ? null : new Dictionary<LabelInfo, uint>(this.blobsMinY);
            clone.blobsMaxY = this.blobsMaxY == null ? null : new Dictionary<LabelInfo, uint>(this.blobsMaxY);
            if (this.blobsContourPolygon != null)
            {
                clone.blobsContourPolygon = new Dictionary<LabelInfo, List<Point3D>>(this.blobsContourPolygon.Count);
                foreach (KeyValuePair<LabelInfo, List<Point3D>> point in this.blobsContourPolygon)
                {
                    // Each contour list is copied into a new list; Point3D is a struct, so the
                    // points themselves are copied by value.
                    clone.blobsContourPolygon[point.Key] = new List<Point3D>(point.Value);
                }
            }
            if (this.blobsInternalContourPolygon != null)
            {
                clone.blobsInternalContourPolygon = new Dictionary<LabelInfo, List<List<Point3D>>>(this.blobsInternalContourPolygon.Count);
                foreach (KeyValuePair<LabelInfo, List<List<Point3D>>> list2 in this.blobsInternalContourPolygon)
                {
                    // Inner contours are copied two levels deep, giving each hole of the clone its
                    // own point list.
                    clone.blobsInternalContourPolygon[list2.Key] = new List<List<Point3D>>(list2.Value.Count);
                    foreach (List<Point3D> point in list2.Value)
                    {
                        clone.blobsInternalContourPolygon[list2.Key].Add(new List<Point3D>(point));
                    }
                }
            }
            clone.blobsArea = this.blobsArea == null ? null : new Dictionary<LabelInfo, double>(this.blobsArea);
            clone.blobsSumX = this.blobsSumX == null ? null : new Dictionary<LabelInfo, double>(this.blobsSumX);
            clone.blobsSumY = this.blobsSumY == null ? null : new Dictionary<LabelInfo, double>(this.blobsSumY);
            clone.blobsSumZ = this.blobsSumZ == null ? null : new Dictionary<LabelInfo, double>(this.blobsSumZ);
            clone.blobsSumIntensity = this.blobsSumIntensity == null ? null : new Dictionary<LabelInfo, double>(this.blobsSumIntensity);
            clone.blobsSqsumIntensity = this.blobsSqsumIntensity == null ? null : new Dictionary<LabelInfo, double>(this.blobsSqsumIntensity);
            clone.blobsMinIntensity = this.blobsMinIntensity == null ? null : new Dictionary<LabelInfo, double>(this.blobsMinIntensity);
            clone.blobsMaxIntensity = this.blobsMaxIntensity == null ? null : new Dictionary<LabelInfo, double>(this.blobsMaxIntensity);
            return clone;
        }

        /// <summary>
        /// Explicit ICloneable implementation that returns the same copy as the typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
