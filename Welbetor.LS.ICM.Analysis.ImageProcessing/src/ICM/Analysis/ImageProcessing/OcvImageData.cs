/*
 * Holds a z-stack of OpenCV images, one IplImage per frame, together with per-label features built
 * from a 2D feature object (fea2D) and a map from each representative label to its z-linked labels
 * (zLink). Volume, centroid, bounds and contour polygons are computed lazily in pairs the first
 * time a getter finds them null. Intensity statistics are cached against the identity of a second
 * image list. UpdateFeature3D filters every computed cache by position with a flag array. Clone
 * deep-copies images and caches, ShallowCopy shares them, and Dispose or the finalizer releases
 * the unmanaged images.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using OpenCvSharp;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Data;
#endregion

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    /// <summary>
    /// Only the fields without [NonSerialized] are written: repLabel, the feature calculator, type,
    /// width, height, numImages and fea2D. Binary deserialization runs no field initializers, so
    /// every other field, including img, comes back null.
    /// </summary>
    [Serializable]
    internal class OcvImageData : IImageData, IDisposable, ICloneable
    {
        internal const int IImageDataNumber = 1;            // DataLayerIO にて区別子として扱う
        internal const int Current_Version = 1;

        #region Member Variables

        #region Transient Properties

        /// <summary>
        /// This instance owns these images and Dispose releases them. ShallowCopy shares the same
        /// list, and Clone gives the copy its own image copies.
        /// </summary>
        [NonSerialized]
        private List<IplImage> img = new List<IplImage>();      // IplImage のインスタンス

        // ラベルナンバー毎の特徴計算クラス
        private OcvImageDataFeatureCalculator FeatureCalculator = new OcvImageDataFeatureCalculator();

        #region Label_info & Working_Variable

        /// <summary>
        /// Unlike zLink, this map is serialized. UpdateFeature3D requires it to be set, although
        /// its cache filtering does not read it.
        /// </summary>
        private SortedList<LabelInfo, LabelInfo> repLabel = null;       // Z 下限値フレーム目の LabelInfo -> 代表 LabelInfo (ソートされている)
        [NonSerialized]
        private SortedList<LabelInfo, List<LabelInfo>> zLink = null;    // 代表 LabelInfo -> Zstack で Link しているラベル (ソートされている)

        /// <summary>
        /// A null value here means "not yet computed". The ZVolume or ZCentroid getter then fills
        /// this field and zCentroid together from fea2D and zLink.
        /// </summary>
        [NonSerialized]
        private SortedList<LabelInfo, double> zVolume = null;               // Volume
        [NonSerialized]
        private SortedList<LabelInfo, Point3D> zCentroid = null;            // 重心 Point3D
        [NonSerialized]
        private SortedList<LabelInfo, Point3D> zMinXYZ = null;              // ラベルの最小値 Point3D
        [NonSerialized]
        private SortedList<LabelInfo, Point3D> zMaxXYZ = null;              // ラベルの最大値 Point3D
        [NonSerialized]
        private SortedList<LabelInfo, List<Point3D>> zPolygon = null;       // ここに zContourPolygon の最初の [0][0] を格納
        [NonSerialized]
        private SortedList<LabelInfo, SortedList<LabelInfo, List<Point3D>>> zContourPolygon = null;     // 代表 LabelInfo -> (含まれている LabelInfo -> その輪郭)

        /// <summary>
        /// Compared by reference, not by content, to decide whether the five intensity lists below
        /// are still valid for a given source image list.
        /// </summary>
        [NonSerialized]
        private List<IplImage> imgIntensity = null;                                             // 輝度情報を処理の IplImage のインスタンス
        /// <summary>
        /// These five lists are always assigned together by one FeatureCalculator call, so they are
        /// either all filled or all unset.
        /// </summary>
        [NonSerialized]
        private SortedList<LabelInfo, double> zSumIntensity = null;                              // z スライスをまとめた総和輝度
        [NonSerialized]
        private SortedList<LabelInfo, double> zMeanIntensity = null;                             // z スライスをまとめた平均輝度
        [NonSerialized]
        private SortedList<LabelInfo, double> zSdvIntensity = null;                              // z スライスでの Intensity の標準偏差
        [NonSerialized]
        private SortedList<LabelInfo, double> zMinIntensity = null;                              // z スライスをまとめた最小輝度
        [NonSerialized]
        private SortedList<LabelInfo, double> zMaxIntensity = null;                              // z スライスをまとめた最大輝度

        // ラベリングフォーマットがカメラシステムと異なるので注意
        // Lv1 だけ Link-Tree の情報を持ち，Lv2 以上は No parent & Root Level なので通常の ImageData に存在しない情報
        [NonSerialized]
        private LinkTrees linkTrees = null;
        /// <summary>
        /// Like the link fields below, this is only stored and returned here; no computation in
        /// this class reads it. Clone leaves it shared with the copy.
        /// </summary>
        [NonSerialized]
        private INode templateNode = null;      // テンプレートノードの INode クラスのインスタンス，リンクされているノードを保持

        [NonSerialized]
        private List<int> linkLabel = null;
        [NonSerialized]
        private List<List<int>> channelLinkSet = null;
        [NonSerialized]
        private SortedList<LabelInfo, LabelInfo> parLabel = null;
        [NonSerialized]
        private SortedList<LabelInfo, List<LabelInfo>> chLink = null;

        #endregion

        #endregion

        #region Serialize Properties

        /// <summary>
        /// Together with width, height and numImages, this is kept across serialization even though
        /// the images themselves are not.
        /// </summary>
        private ImageType type;     // 画像の種類

        // pregenerative 画像の大きさ
        private int width;
        /// <summary>
        /// The indexer checks x, y and z against these stored sizes, not against the sizes of the
        /// IplImages themselves, so they need to match the images.
        /// </summary>
        private int height;
        private int numImages;

        /// <summary> 2D Feature. (to-remember, 複数の img が存在するときの代表画像の反転上下左右処理などはない視野計算処理スレッドで取得するためあくまで img[0] 取得時点での視野画像となる) </summary>
        private OcvImageDataFeature2D fea2D = null;

        #endregion

        #endregion

        #region Properties

        #region Max size, Image Type, IplImages, and operator[x, y, z]

        // 画像の種類
        public ImageType Type
        {
            get { return type; }
            set { type = value; }
        }

        // 画像の最大の横幅
        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        // 画像の最大の縦幅
        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        // 画像の Z 方向 (num of frames)
        public int NumImages
        {
            get { return numImages; }
            set { numImages = value; }
        }

        // 画像データの参照，[x, y, z]の形で値を参照できる．最初の画素[0, 0, 0]
        public double this[int x, int y, int z]
        {
            get
            {
                // The empty-stack check runs first, so an instance with no frames reports that
                // before any coordinate is checked.
                if (img.Count <= 0)
                {
                    throw new Exception("No IplImage");     // 情報不足
                }
                if ((x < 0) || (x > width - 1))
                {
                    throw new IndexOutOfRangeException("Invalid Parameter x");
                }
                if ((y < 0) || (y > height - 1))
                {
                    throw new IndexOutOfRangeException("Invalid Parameter y");
                }
                if ((z < 0) || (z > numImages - 1))
                {
                    throw new IndexOutOfRangeException("Invalid Parameter z");
                }

                // Cv.Get2D takes row then column, so y comes before x here. Val0 is the first
                // channel of the pixel, returned as a double.
                return Cv.Get2D(img[z], y, x).Val0;
            }
        }

        // IplImage クラスのインスタンス
        //
        //   0000000000 -> img[0]
        //   0000000000
        //   0000000000
        //   0000000000
        //   0000000000 -> img[numImages-1]
        //
        // (x, y, z) とした時の 原点 (0, 0, 0) は左上奥の [0][0]
        //   x -> → 0000000000
        //   y -> ↓ 0000000000
        //   z -> ← 0000000000
        //
        public List<IplImage> OImage
        {
            // Setting this only replaces the reference; Dispose later releases whichever list is
            // current at that moment.
            get { return img; }
            set { img = value; }
        }

        #endregion

        #region Feature2D Properties

        /// <summary> 2D Feature Get / Set </summary>
        public OcvImageDataFeature2D Feature2D
        {
            // Replacing fea2D does not clear the cached z features. Those are rebuilt from the new
            // value only for caches that are still null.
            get          { return fea2D; }
            set          { fea2D = value; }
        }
        
        #endregion

        #region Label_info Getter

        /// <summary> RepLabel から下限のフレームの TagPos 情報だけ取得したい場合を除き，基本使わないという方針で！ ←言ってはみたものの，1フレームに複数の粒が存在する TagPos で使う場面もある． </summary>        
        public SortedList<LabelInfo, LabelInfo> RepLabel
        {
            get          { return repLabel; }
            set          { repLabel = value; }
        }

        /// <summary> 代表 LabelInfo の zLabeling 情報 </summary>
        public SortedList<LabelInfo, List<LabelInfo>> ZstackLink
        {
            // Like fea2D, a new link map affects only caches that are still null, because every
            // lazy getter passes zLink to the calculator at that moment.
            get          { return zLink; }
            set          { zLink = value; }
        }

        /// <summary>
        /// ラベルナンバー毎の Volume
        /// </summary>
        public SortedList<LabelInfo, double> ZVolume
        {
            get
            {
                // Volume and centroid come from one calculator call that fills both fields, so
                // reading either getter first also fills the other. fea2D and zLink must be set
                // before the first read.
                if (zVolume == null)
                {
                    FeatureCalculator.GetZVolumeCentroid(fea2D, zLink, out zVolume, out zCentroid);
                }

                return zVolume;
            }
        }

        /// <summary>
        /// ラベルナンバー毎の重心 Point3D
        /// </summary>
        public SortedList<LabelInfo, Point3D> ZCentroid
        {
            get
            {
                if (zCentroid == null)
                {
                    FeatureCalculator.GetZVolumeCentroid(fea2D, zLink, out zVolume, out zCentroid);
                }

                return zCentroid;
            }
        }

        /// <summary> ラベルナンバー毎の最小 Point3D </summary>
        public SortedList<LabelInfo, Point3D> ZMinXYZ
        {
            get
            {
                if (zMinXYZ == null)
                {
                    // Min and max bounds are computed as a pair, the same way as volume and
                    // centroid.
                    FeatureCalculator.GetZMinMaxXYZ(fea2D, zLink, out zMinXYZ, out zMaxXYZ);
                }

                return zMinXYZ;
            }
        }

        /// <summary> ラベルナンバー毎の最大 Point3D </summary>        
        public SortedList<LabelInfo, Point3D> ZMaxXYZ
        {
            get
            {
                if (zMaxXYZ == null)
                {
                    FeatureCalculator.GetZMinMaxXYZ(fea2D, zLink, out zMinXYZ, out zMaxXYZ);
                }

                return zMaxXYZ;
            }
        }

        /// <summary> ラベルナンバー毎の輪郭抽出ポリゴン </summary>
        public SortedList<LabelInfo, List<Point3D>> ZPolygon
        {
            get
            {
                if (zPolygon == null)
                {
                    // One call fills both the first-contour list and the full contour map, which
                    // is why either getter can trigger it.
                    FeatureCalculator.GetZPolygon(fea2D, zLink, out zPolygon, out zContourPolygon);
                }

                return zPolygon;
            }
        }

        /// <summary>
        /// 代表 LabelInfo -> (含まれている LabelInfo -> その輪郭)
        /// </summary>
        public SortedList<LabelInfo, SortedList<LabelInfo, List<Point3D>>> ZContourPolygon
        {
            get
            {
                if (zContourPolygon == null)
                {
                    FeatureCalculator.GetZPolygon(fea2D, zLink, out zPolygon, out zContourPolygon);
                }

                return zContourPolygon;
            }
        }

        #endregion

        #region Intensity-info getter

        /// <summary>
        /// 輝度和、平均、標準偏差
        /// </summary>
        /// <param name="intensityOImageData">z スタックソース画像</param>
        /// <param name="sum">代表 LabelInfo -> 輝度総和</param>
        /// <param name="mean">代表 LabelInfo -> 輝度平均</param>
        /// <param name="sdv">代表 LabelInfo -> 輝度標準偏差</param>
        /// <param name="numThread">スレッド並列数</param>
        public void GetSumMeanSdvIntensity(OcvImageData intensityOImageData, out SortedList<LabelInfo, double> sum, out SortedList<LabelInfo, double> mean, out SortedList<LabelInfo, double> sdv, int numThread = 1)
        {
            // ノードの外から Intensity の変更は ChangeChannel で行われる
            // 上記 ChangeChannel は本 OcvImageData のクローンしたインスタンスを返すが
            // (配列 img や feature などの) 重い要素は共有したままなので intensityOImageData 変数が突然変わっても問題ない
            if (intensityOImageData == null)
            {
                throw new ArgumentNullException("intensityOImageData");
            }

            // Both stacks must have the same number of frames; for example, 10 frames here against
            // 8 in the source throws. Width and height are not compared.
            if (this.img.Count != intensityOImageData.img.Count)
            {
                throw new ArgumentException("img.Count != intensityOImageData.img.Count", "intensityOImageData");
            }

            // ノードの外から Intensity の変更は ChangeChannel で行われるが，モデルタイプが変更して一旦計算済みの内容を
            // 参照を渡しているだけなのでそのあと ChangeChannels されても imgIntensity は null ではない別参照になる
            // イメージデータのインスタンスとして別物になった時点で video とかも一旦フラグを立てて更新しているので
            // 先頭アドレスの参照先が異なるかどうかでフレーム数や幅や高さが同じサイズでも区別つく
            if (this.imgIntensity != intensityOImageData.img)
            {
                // The cache is keyed by list identity. A first call always recomputes because
                // imgIntensity starts null, and later calls with the same list object return the
                // stored results even if fea2D or zLink changed since then.
                imgIntensity = intensityOImageData.img;
                // fea2D is passed to the next call, so its intensity values for the new source
                // must be rebuilt first; reversing the two calls would aggregate values left from
                // the previous source.
                fea2D.GetSumSqsumMinMaxIntensity(img, this.imgIntensity, numThread);
                FeatureCalculator.GetZSumMeanSdvMinMax(fea2D, zLink, out zSumIntensity, out zMeanIntensity, out zSdvIntensity, out zMinIntensity, out zMaxIntensity);
            }

            // The cached lists themselves are handed out, not copies, so a caller that edits them
            // changes what later calls and UpdateFeature3D see.
            sum = this.zSumIntensity;
            mean = this.zMeanIntensity;
            sdv = this.zSdvIntensity;
        }

        /// <summary>
        /// 輝度最大最小
        /// </summary>
        /// <param name="intensityOImageData"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="numThread"></param>
        public void GetMinMaxIntensity(OcvImageData intensityOImageData, out SortedList<LabelInfo, double> min, out SortedList<LabelInfo, double> max, int numThread = 1)
        {
            // ノードの外から Intensity の変更は ChangeChannel で行われる
            // 上記 ChangeChannel は本 OcvImageData のクローンしたインスタンスを返すが
            // (配列 img や feature などの) 重い要素は共有したままなので intensityOImageData 変数が突然変わっても問題ない
            if (intensityOImageData == null)
            {
                throw new ArgumentNullException("intensityOImageData");
            }

            if (this.img.Count != intensityOImageData.img.Count)
            {
                throw new ArgumentException("img.Count != intensityOImageData.img.Count", "intensityOImageData");
            }

            // ノードの外から Intensity の変更は ChangeChannel で行われるが，モデルタイプが変更して一旦計算済みの内容を
            // 参照を渡しているだけなのでそのあと ChangeChannels されても imgIntensity は null ではない別参照になる
            // イメージデータのインスタンスとして別物になった時点で video とかも一旦フラグを立てて更新しているので
            // 先頭アドレスの参照先が異なるかどうかでフレーム数や幅や高さが同じサイズでも区別つく
            if (this.imgIntensity != intensityOImageData.img)
            {
                // This shares its cache with GetSumMeanSdvIntensity. After either method has run
                // with a given source list, the other returns its results without recomputing.
                imgIntensity = intensityOImageData.img;
                fea2D.GetSumSqsumMinMaxIntensity(img, this.imgIntensity, numThread);
                FeatureCalculator.GetZSumMeanSdvMinMax(fea2D, zLink, out zSumIntensity, out zMeanIntensity, out zSdvIntensity, out zMinIntensity, out zMaxIntensity);
            }

            // Min and max come from the same computation that produced sum, mean and standard
            // deviation; only these two are returned here.
            min = this.zMinIntensity;
            max = this.zMaxIntensity;
        }


        #endregion

        #region Arborescence-info getter

        public LinkTrees LinkTrees { get { return linkTrees; } set { linkTrees = value; } }   // 木構造
        public INode TemplateNode { get { return templateNode; } set { templateNode = value; } }    // テンプレートノード

        public List<int> LinkLabel { get { return linkLabel; } set { linkLabel = value; } }
        public List<List<int>> ChannelLinkSet { get { return channelLinkSet; } set { channelLinkSet = value; } }
        public SortedList<LabelInfo, LabelInfo> ParentLabel { get { return parLabel; } set { parLabel = value; } }
        public SortedList<LabelInfo, List<LabelInfo>> ChannelLink { get { return chLink; } set { chLink = value; } }

        #endregion

        #endregion

        #region Methods

        #region 木構造 水面処理，ラベリング情報にそって，特徴量の不要部分を消去・追加する

        /// <summary>
        /// Link3D 機能による，選択部分の導出，およびリンク解除時に，総和平均標準偏差最小最大の計算部分を更新する
        /// </summary>
        /// <param name="flag">選択部分なら true</param>
        public void UpdateFeature3D(bool[] flag)
        {
            // All three must be set even though only some caches may exist. A missing one throws
            // before any cache is touched.
            if (fea2D == null) throw new Exception("fea2D == null");
            if (zLink == null) throw new Exception("zlink == null");
            if (repLabel == null) throw new Exception("repLabel == null");

            // Each of the four updates filters its own caches by the same flag positions, so every
            // cache must list the same representative labels in the same sorted order. A cache
            // that was never computed stays null.
            UpdateZVolumeCentroid(flag);
            UpdateZMinMaxXYZ(flag);
            UpdateZPolygon(flag);
            UpdateZSumMeanSdvMinMax(flag);
        }

        /// <summary>
        /// Link3D 機能による，選択部分の導出，およびリンク解除時に，Volume および Centroid を更新する
        /// </summary>
        /// <param name="flag">選択部分なら true</param>
        private void UpdateZVolumeCentroid(bool[] flag)
        {
            // Nothing to filter until the lazy getter has run; the later computation will then
            // work from fea2D and zLink as they are.
            if ((zVolume == null) || (zCentroid == null))
            {
                return;
            }

            // The old count is only a starting capacity; the result holds just the flagged
            // entries.
            SortedList<LabelInfo, double> outZVolume = new SortedList<LabelInfo, double>(this.zVolume.Count);
            SortedList<LabelInfo, Point3D> outZCentroid = new SortedList<LabelInfo, Point3D>(this.zCentroid.Count);

            // flag is matched to entries by position in key order. For example, with sorted keys
            // A, B, C and flag {true, false, true}, A and C are kept and B is dropped.
            for (int i = 0; i < flag.Length; i++)
            {
                if (flag[i])
                {
                    // Entries are added in ascending key order from a list with unique keys, so
                    // Add never meets a duplicate, and the new list keeps the original order.
                    outZVolume.Add(this.zVolume.Keys[i], this.zVolume.Values[i]);
                    outZCentroid.Add(this.zCentroid.Keys[i], this.zCentroid.Values[i]);
                }
            }

            this.zVolume = outZVolume;
            this.zCentroid = outZCentroid;
        }

        /// <summary>
        /// Link3D 機能による，選択部分の導出，およびリンク解除時に，最小最大を更新する
        /// </summary>
        /// <param name="flag">選択部分なら true</param>
        private void UpdateZMinMaxXYZ(bool[] flag)
        {
            if ((zMinXYZ == null) || (zMaxXYZ == null))
            {
                return;
            }

            SortedList<LabelInfo, Point3D> outZMinXYZ = new SortedList<LabelInfo, Point3D>(this.zMinXYZ.Count);
            SortedList<LabelInfo, Point3D> outZMaxXYZ = new SortedList<LabelInfo, Point3D>(this.zMaxXYZ.Count);

            // Min and max share one loop, so both stay aligned entry for entry.
            for (int i = 0; i < flag.Length; i++)
            {
                if (flag[i])
                {
                    outZMinXYZ.Add(this.zMinXYZ.Keys[i], this.zMinXYZ.Values[i]);
                    outZMaxXYZ.Add(this.zMaxXYZ.Keys[i], this.zMaxXYZ.Values[i]);
                }
            }

            this.zMinXYZ = outZMinXYZ;
            this.zMaxXYZ = outZMaxXYZ;
        }

        /// <summary>
        /// Link3D 機能による，選択部分の導出，およびリンク解除時に，輪郭ポリゴンを更新する
        /// </summary>
        /// <param name="flag"></param>
        private void UpdateZPolygon(bool[] flag)
        {
            if ((zPolygon == null) || (zContourPolygon == null))
            {
                return;
            }

            SortedList<LabelInfo, List<Point3D>> outZPolygon = new SortedList<LabelInfo, List<Point3D>>(this.zPolygon.Count);
            SortedList<LabelInfo, SortedList<LabelInfo, List<Point3D>>> outZConPolygon = new SortedList<LabelInfo, SortedList<LabelInfo, List<Point3D>>>(this.zContourPolygon.Count);

            // Each kept entry's contour data is reused by reference; only the outer maps are
            // rebuilt.
            for (int i = 0; i < flag.Length; i++)
            {
                if (flag[i])
                {
                    outZPolygon.Add(this.zPolygon.Keys[i], this.zPolygon.Values[i]);
                    outZConPolygon.Add(this.zContourPolygon.Keys[i], this.zContourPolygon.Values[i]);
                }
            }

            this.zPolygon = outZPolygon;
            this.zContourPolygon = outZConPolygon;
        }

        /// <summary>
        /// 特徴量の不要部分を消去，総和平均標準偏差更新
        /// </summary>
        /// <param name="flag">選択部分なら true</param>
        private void UpdateZSumMeanSdvMinMax(bool[] flag)
        {
            // imgIntensity becomes non-null only in the two intensity getters, just before all
            // five intensity lists are assigned. Checking it alone is therefore enough to know the
            // lists exist.
            if (imgIntensity == null)
            {
                return;
            }

            SortedList<LabelInfo, double> out_zSumIntensity = new SortedList<LabelInfo, double>(this.zSumIntensity.Count);
            SortedList<LabelInfo, double> out_zMeanIntensity = new SortedList<LabelInfo, double>(this.zMeanIntensity.Count);
            SortedList<LabelInfo, double> out_zSdvIntensity = new SortedList<LabelInfo, double>(this.zSdvIntensity.Count);
            SortedList<LabelInfo, double> out_zMinIntensity = new SortedList<LabelInfo, double>(this.zMinIntensity.Count);
            SortedList<LabelInfo, double> out_zMaxIntensity = new SortedList<LabelInfo, double>(this.zMaxIntensity.Count);

            for (int i = 0; i < flag.Length; i++)
            {
                if (flag[i])
                {
                    out_zSumIntensity.Add(this.zSumIntensity.Keys[i], this.zSumIntensity.Values[i]);
                    out_zMeanIntensity.Add(this.zMeanIntensity.Keys[i], this.zMeanIntensity.Values[i]);
                    out_zSdvIntensity.Add(this.zSdvIntensity.Keys[i], this.zSdvIntensity.Values[i]);
                    out_zMinIntensity.Add(this.zMinIntensity.Keys[i], this.zMinIntensity.Values[i]);
                    out_zMaxIntensity.Add(this.zMaxIntensity.Keys[i], this.zMaxIntensity.Values[i]);
                }
                else    // flag[i] == false
                {   // 不要な部分の輝度特徴量をリリース
                    // The i-th zLink entry is the representative at the same position as the
                    // dropped intensity entry. Its linked labels have their intensity features
                    // removed from fea2D.
                    fea2D.RemoveFeature2DIntensity(zLink.Values[i]);
                }
            }

            this.zSumIntensity = out_zSumIntensity;
            this.zMeanIntensity = out_zMeanIntensity;
            this.zSdvIntensity = out_zSdvIntensity;
            this.zMinIntensity = out_zMinIntensity;
            this.zMaxIntensity = out_zMaxIntensity;
        }

        #endregion

        /// <summary>
        /// メンバ変数に参照しているオブジェクトの参照のみのクローンを行い，新インスタンスを返すメソッド.
        /// </summary>
        public OcvImageData ShallowCopy()
        {
            // The copy shares every reference, including the image list and all caches, with this
            // instance.
            OcvImageData returnOImageData = (OcvImageData)this.MemberwiseClone();
            // Without this, the copy's finalizer would call Dispose and release the IplImages that
            // this instance still uses.
            GC.SuppressFinalize(returnOImageData);

            return returnOImageData;
        }

        /// <summary>
        /// リソース開放（unmanaged のみで managed はいじらない）
        /// </summary>
        public void Dispose()
        {
            // vector
            if (img != null)
            {
                // Only the unmanaged images are released; caches and fea2D are left to the garbage
                // collector.
                for (int i = 0; i < img.Count; i++)
                {
                    Cv.ReleaseImage(img[i]);
                }

                // Clearing the reference makes a second Dispose call skip the release loop.
                img = null;
            }

            // The images are already released, so the finalizer has nothing left to do for this
            // instance.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~OcvImageData()
        {
            // This is a fallback for instances that were never disposed; it releases their
            // IplImages through the same path.
            this.Dispose();
        }

        #region ICloneable 実装部分

        /// <summary>
        /// OcvImageDataのインスタンスとコンテンツの複製を行うためのメソッド
        /// </summary>
        /// <returns>複製されたオブジェクトインスタンスの参照</returns>
        public OcvImageData Clone()
        {
            // The member-wise copy is the starting point; the fields below are then replaced with
            // independent copies.
            OcvImageData result = (OcvImageData)MemberwiseClone();

            // img
            if (this.img != null)
            {
                result.img = new List<IplImage>();
                for (int i = 0; i < this.img.Count; i++)
                {
                    // Each frame is copied, so disposing either instance leaves the other's images
                    // intact. If img is null, the copy keeps the same null.
                    result.img.Add(this.img[i].Clone());
                }
            }

            result.fea2D = this.fea2D == null ? null : this.fea2D.Clone();
            // This copies the map's entries into a new list; the LabelInfo objects used as keys
            // and values are not copied.
            result.repLabel = this.repLabel == null ? null : new SortedList<LabelInfo, LabelInfo>(this.repLabel);

            if (zLink != null)
            {
                result.zLink = new SortedList<LabelInfo, List<LabelInfo>>(this.zLink.Count);
                foreach (KeyValuePair<LabelInfo, List<LabelInfo>> i in zLink)
                {
                    // The inner label lists are copied too, so the z links of the copy and the
                    // original can be changed separately.
                    result.zLink[i.Key] = new List<LabelInfo>(i.Value);
                }
            }

            // Point3D is a value type, so copying the list also copies the coordinates.
            result.zVolume = this.zVolume == null ? null : new SortedList<LabelInfo, double>(this.zVolume);
            result.zCentroid = this.zCentroid == null ? null : new SortedList<LabelInfo, Point3D>(this.zCentroid);
            result.zMinXYZ = this.zMinXYZ == null ? null : new SortedList<LabelInfo, Point3D>(this.zMinXYZ);
            result.zMaxXYZ = this.zMaxXYZ == null ? null : new SortedList<LabelInfo, Point3D>(this.zMaxXYZ);

            if (zPolygon != null)
            {
                result.zPolygon = new SortedList<LabelInfo, List<Point3D>>(this.zPolygon.Count);
                foreach (KeyValuePair<LabelInfo, List<Point3D>> i in zPolygon)
                {
                    result.zPolygon[i.Key] = new List<Point3D>(i.Value);
                }
            }

            if (zContourPolygon != null)
            {
                result.zContourPolygon = new SortedList<LabelInfo, SortedList<LabelInfo, List<Point3D>>>(this.zContourPolygon.Count);
                foreach (KeyValuePair<LabelInfo,SortedList<LabelInfo,List<Point3D>>> i in zContourPolygon)
                {
                    // The contour map is two levels deep; both the inner maps and their point
                    // lists are rebuilt.
                    result.zContourPolygon[i.Key] = new SortedList<LabelInfo, List<Point3D>>(i.Value.Count);
                    foreach (KeyValuePair<LabelInfo, List<Point3D>> j in i.Value)
                    {
                        result.zContourPolygon[i.Key][j.Key] = new List<Point3D>(j.Value);
                    }
                }
            }

            // The intensity statistics are copied, but imgIntensity stays the same reference. A
            // clone asked about the same source list therefore returns these copies without
            // recomputing.
            result.zSumIntensity = this.zSumIntensity == null ? null : new SortedList<LabelInfo, double>(this.zSumIntensity);
            result.zMeanIntensity = this.zMeanIntensity == null ? null : new SortedList<LabelInfo, double>(this.zMeanIntensity);
            result.zSdvIntensity = this.zSdvIntensity == null ? null : new SortedList<LabelInfo, double>(this.zSdvIntensity);
            result.zMinIntensity = this.zMinIntensity == null ? null : new SortedList<LabelInfo, double>(this.zMinIntensity);
            result.zMaxIntensity = this.zMaxIntensity == null ? null : new SortedList<LabelInfo, double>(this.zMaxIntensity);

            // The fields not replaced above stay shared with the original through the member-wise
            // copy: linkTrees, templateNode, linkLabel, channelLinkSet, parLabel, chLink,
            // imgIntensity and the feature calculator.
            return result;
        }

        /// <summary>
        /// Cloneへのアクセスのため
        /// </summary>
        /// <returns>Cloneメソッドにより得られる</returns>
        object ICloneable.Clone()
        {
            // The explicit ICloneable member forwards to the typed Clone, so both paths give the
            // same deep copy.
            return this.Clone();
        }

        #endregion ICloneable 実装部分

        #endregion
    }
}
