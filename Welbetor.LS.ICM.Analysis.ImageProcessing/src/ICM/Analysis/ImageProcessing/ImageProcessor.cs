/*
 * Links labelled objects in a hierarchy of F32 image stacks to one another, and runs per-plane
 * OpenCV filters spread over worker threads. Linking starts with CreateLinkTrees on the root
 * image, which gives each root object its own link label and its own cloned LinkTree, then stores
 * the LinkTrees and the template root on the image. Include, IncludeToMany, Neighbor and
 * NeighborToMany need a parent that already carries both, and return a shallow copy of the child
 * whose objects point to a root label; that copy can serve as the parent of the next level. Each
 * linking call labels the copy, merges the result into the original child image, and records the
 * object indices on the matching node of every tree. The filters validate their arguments, then
 * hand one z-plane per iteration to ParallelFor, which uses NumThread as its thread limit and
 * polls IsStoping before each iteration.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using OpenCvSharp;
using Welbetor.LS.ICM.Models.ModelData.Data;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        /// <summary>
        /// 画像処理を行う際のスレッド数。
        /// </summary>
        private int numThread = 1;

        /// <summary>
        /// 画素単位。
        /// </summary>
        private Point3D pixelRate;

        /// <summary>
        /// リンク判定されている標識。
        /// </summary>
        private byte LISTED = 2;

        /// <summary>
        /// 処理済みの標識。
        /// </summary>
        private byte PROCESSED = 4;

        /// <summary>
        /// 面積最大と判定された標識。
        /// </summary>
        private byte MAX_AREA = 8;

        /// <summary>
        /// 同値がある標識。
        /// </summary>
        private byte EQUAL = 16;

        /// <summary>
        /// 極大値と判定された標識。
        /// </summary>
        private byte MAX_POINT = 32;

        /// <summary>
        /// リンク欲求度最小となる標識。
        /// </summary>
        private byte ELIMINATED = 64;

        /// <summary>
        /// 判定対象。
        /// </summary>
        /// 極値検出値1点
        private const int SINGLE_POINTS = 0;

        /// <summary>
        /// 判定対象。
        /// </summary>
        /// 極値検出値トレランス
        private const int IN_TOLERANCE = 1;

        /// <summary>
        /// 判定対象。
        /// </summary>
        /// 極値検出値セグメント
        private const int SEGMENTED = 2;

        /// <summary>
        /// 判定対象。
        /// </summary>
        /// 極値検出値ポイント選択
        private const int POINT_SELECTION = 3;

        /// <summary>
        /// 判定対象。
        /// </summary>
        /// 極値検出値リスト
        private const int LIST = 4;

        /// <summary>
        /// 判定対象。
        /// </summary>
        /// 極値検出値数
        private const int COUNT = 5;

        /// <summary>
        /// Background Pixel
        /// </summary>
        private const int NO_POINT = -1;

        /// <summary>
        /// 最大値判定モードで閾値指定0個の場合に設定する値。
        /// </summary>
        private const double NO_THRESHOLD = -808080;

        /// <summary>
        /// 極値検出機能における極値と判断する場合の最小昇降差。
        /// </summary>
        private const double MAXFINDER_TOLERANCE = 0.5;

        /// <summary>
        /// 判定のためのエンコードに使用するマスク。
        /// </summary>
        private int intEncodeXMask, intEncodeYMask;

        /// <summary>
        /// 判定のためのエンコードに使用するシフト量。
        /// </summary>
        private int intEncodeShift;

        /// <summary>
        /// 近傍8方向のオフセット。
        /// </summary>
        private int[] dirOffset;

        /// <summary>
        /// 計算を中止するかどうか。
        /// </summary>
        private bool isStoping;

        /// <summary>
        /// Per-axis pixel scale; the constructors without a rate argument set it to (1,1,1).
        /// </summary>
        public Point3D PixelRate
        {
            get { return pixelRate; }
            set { pixelRate = value; }
        }

        /// <summary>
        /// Polled through a lambda by every filter's ParallelFor call before each iteration.
        /// Setting it to true from another thread makes each remaining iteration enqueue an
        /// AbortedException instead of running, and the filter's caller receives the first
        /// exception queued.
        /// </summary>
        public bool IsStoping
        {
            get { return this.isStoping; }
            set { this.isStoping = value; }
        }

        /// <summary>
        /// Upper bound on the worker threads each filter's ParallelFor call uses; a stack with
        /// fewer planes than this uses one thread per plane. The default of 1 runs all planes on
        /// one pool thread while the calling thread waits.
        /// </summary>
        public int NumThread
        {
            get { return this.numThread; }
            set { this.numThread = value; }
        }

        /// <summary>
        /// Starts at 255, the largest 8-bit unsigned value.
        /// </summary>
        private int maxGrayLevel = 255;

        /// <summary>
        /// Chains to the rate constructor with a unit scale; numThread keeps its field default of
        /// 1.
        /// </summary>
        public ImageProcessor()
            :this(new Point3D(1,1,1))
        {
        }

        /// <summary>
        /// numThread keeps its default of 1 here as well, so filters run every plane on one pool
        /// thread unless NumThread is changed.
        /// </summary>
        public ImageProcessor(Point3D rate)
        {
            this.pixelRate = rate;
        }

        /// <summary>
        /// スレッド数を指定して
        /// ImageProcessorクラスの新しいインスタンスを初期化します。
        /// </summary>
        public ImageProcessor(int thread)
            : this(new Point3D(1, 1, 1), thread)
        {
        }

        /// <summary>
        /// Stores the thread count as given; ParallelFor later caps it by the number of planes.
        /// </summary>
        public ImageProcessor(Point3D rate, int thread)
        {
            this.pixelRate = rate;
            this.numThread = thread;
        }

        /// <summary>
        /// C# 4.0 の System.Threading.Tasks.Parallel.For メソッドと
        /// 同様の処理を行います。
        /// </summary>
        /// <param name="fromInclusive">ループを開始するインデックス(このインデックスから始まる)</param>
        /// <param name="toExclusive">ループを終了するインデックス(このインデックスの直前まで)</param>
        /// <param name="maxNumThread">スレッド数</param>
        /// <param name="isStopping">画像解析の停止</param>
        /// <param name="action">反復ごとに呼び出される処理の内容</param>
        internal static void ParallelFor(
            int fromInclusive,
            int toExclusive,
            int maxNumThread,
            Func<bool> isStopping,
            Action<int> action)
        {
            // 実際に使用するスレッド数を決める
            int numJob = toExclusive - fromInclusive;
            // Never starts more threads than there are indices: with 3 planes and maxNumThread 8,
            // only 3 work items are queued. When the range is empty numThread is 0, so nothing is
            // queued, no event is waited on and the method returns at once.
            int numThread = (numJob < maxNumThread) ? numJob : maxNumThread;

            // スレッド内での処理で発生し得る例外を同期して格納するコレクション
            var exceptions = new ConcurrentQueue<Exception>();

            // スレッド同期のためのオブジェクト
            var doneEvents = new ManualResetEvent[numThread];

            // スレッドに渡す処理を定義（匿名メソッドなのでクロージャになる）
            var threadAction = new Action<object>(threadContext =>
            {
                // スレッドの通し番号を Object 化したものを キャストして元に戻す
                int startIndex = (int)threadContext;
                // Splits the range into contiguous slices by integer division, so slice sizes
                // differ by at most one. Example: fromInclusive 0, numJob 10 and numThread 3 give
                // slice 0 = [0,3), slice 1 = [3,6) and slice 2 = [6,10).
                int offset = fromInclusive + (numJob * startIndex / numThread);
                // The end of slice k equals the start of slice k+1, and the last slice ends at
                // fromInclusive + numJob, so every index runs exactly once with no gap or overlap.
                int endIndex = fromInclusive + (numJob * (startIndex + 1) / numThread);

                // Lowers the pool thread's priority while it works through its slice; the priority
                // is set back to Normal before the thread goes back to the pool.
                System.Threading.Thread.CurrentThread.Priority =
                    ThreadPriority.BelowNormal;

                for (int i = offset; i < endIndex; ++i)
                {
                    // The try sits inside the loop, so a failing index is recorded and the slice
                    // goes on with its next index instead of stopping.
                    try
                    {
                        // The stop flag is read before every index, not once per slice, so a stop
                        // request takes effect within one iteration. After that, each remaining
                        // index of every slice enqueues its own AbortedException.
                        if (isStopping.Invoke())
                        {
                            throw new AbortedException(MethodBase.GetCurrentMethod().Name);
                        }

                        // Other slices run action at the same time, so it must only write data
                        // owned by its own index; the filters here each write one output plane.
                        action(i);
                    }
                    catch (Exception ex)
                    {
                        // ConcurrentQueue lets several pool threads record failures at the same
                        // moment without a lock.
                        exceptions.Enqueue(ex);
                    }
                }

                // Reached even after failures, because the loop catches every exception.
                System.Threading.Thread.CurrentThread.Priority =
                    ThreadPriority.Normal;

                // Signalled only after the whole slice has run, failed indices included, so the
                // waiting caller cannot resume while this slice is still calling action.
                doneEvents[startIndex].Set();
            
                // Dispatcher.FromThread returns null when no Dispatcher exists for this pool
                // thread.
                var dispatcher = Dispatcher.FromThread(System.Threading.Thread.CurrentThread);
                if (dispatcher != null && !dispatcher.HasShutdownStarted)
                {
                    // Shuts down a Dispatcher that was created on this pool thread during the
                    // work, so a reused pool thread does not carry it into unrelated work.
                    dispatcher.InvokeShutdown();
                }
            });

            // スレッドプールで処理を行う
            for (int i = 0; i < numThread; ++i)
            {
                // Each event starts unsignalled and is created before its work item is queued, so
                // a slice can never Set an event that does not exist yet.
                doneEvents[i] = new ManualResetEvent(false);
                // The loop counter is passed as the state object and becomes startIndex, the slice
                // number; each work item gets a distinct value.
                ThreadPool.QueueUserWorkItem(new WaitCallback(threadAction), i);
            }

            // スレッドプールの処理の完了待ち
            for (int i = 0; i < numThread; ++i)
            {
                // Blocks the calling thread until every slice has signalled, so the filters can
                // read and release their images right after ParallelFor returns.
                doneEvents[i].WaitOne();
            }

            // 発生した例外を投げる。
            Exception exception;
            // Only the first queued exception is rethrown; the rest, such as the AbortedException
            // of every other skipped index, are dropped. With nothing queued the method returns
            // normally.
            if (exceptions.TryDequeue(out exception))
            {
                throw exception;
            }
        }

        /// <summary>
        /// LinkTreeからLinkObjectTreeを作成する
        /// </summary>
        /// <param name="img">作成するLinkをもつ画像</param>
        /// <param name="tempTree">サンプルのLinkTree</param>
        /// <param name="tempPath">サンプルのLinkObjectのノードパス辞書</param>
        /// <param name="linkNameToObjectName">リンク名と検出要素名の対応表</param>
        /// <returns>作成されたLinkTrees</returns>
        public LinkTrees CreateLinkTrees(
            IImageData img,
            LinkTree tempTree,
            Dictionary<string, List<int>> tempPath,
            Dictionary<string, string> linkNameToObjectName)
        {
            // Every linking entry point requires F32 images; label pixels are later read 4 bytes
            // at a time.
            if (img == null || img.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "img");
            }
            if (tempTree == null)
            {
                throw new ArgumentException("Invalid Parameter", "tempTree");
            }
            if (tempPath == null)
            {
                throw new ArgumentException("Invalid Parameter", "tempPath");
            }
            if (linkNameToObjectName == null)
            {
                throw new ArgumentException("Invalid Parameter", "linkNameToObjectName");
            }

            // The rest of the method relies on img being an OcvImageData, since as yields null for
            // any other IImageData.
            OcvImageData image = img as OcvImageData;

            // Gives every 3D object of the root its own label, so the root's object count fixes
            // how many trees are built below.
            RootLabeling(image);

            LinkTrees linkTrees = new LinkTrees();
            // Both dictionaries are stored by reference, not copied; later linking calls look up
            // node paths and detection names through them.
            linkTrees.NodePath = tempPath;
            linkTrees.LinkNameToDetectNameDic = linkNameToObjectName;

            // LinkIDからLinkTreeへの対応表を初期化
            Dictionary<int, LinkTree> numberToTreeDic;
            // Dictionary keys are unique, so each node name gets exactly one IID, one OID and one
            // UID map.
            foreach (var path in tempPath)
            {
                 linkTrees.TreeFromNodeIIDDic.Add(path.Key, new Dictionary<int, LinkTree>());
                 linkTrees.TreeFromNodeOIDDic.Add(path.Key, new Dictionary<int, LinkTree>());
                 linkTrees.TreeFromNodeUIDDic.Add(path.Key, new Dictionary<int, LinkTree>());
            }
            // The root's name must be a key in tempPath, or this lookup throws
            // KeyNotFoundException. The map is filled below with root object index to tree.
            numberToTreeDic = linkTrees.TreeFromNodeIIDDic[tempTree.Root.Name];

            // LinkTreesを作成
            for (int i = 0; i < image.ChannelLinkSet.Count; i++)
            {
                // Each root object gets its own copy of the template. Example: 4 root objects give
                // trees with IndexID 0 to 3, each found by link index and under the root name in
                // the IID map.
                LinkTree clone = tempTree.CloneStructure();
                clone.IndexID = i;
                clone.Root.IndexID = i;
                linkTrees.TreeFromLinkIIDDic.Add(i, clone);
                numberToTreeDic.Add(i, clone);
            }

            // Storing the trees and the template root on the image lets it act as the parent for
            // Include or Neighbor; CreateLinkedOcvImageData throws for a parent without them.
            image.LinkTrees = linkTrees;
            image.TemplateNode = tempTree.Root;

            return linkTrees;
        }

        /// <summary>
        /// Rootのラベリング
        /// </summary>
        /// <param name="img">ラベリングを行う画像</param>
        private void RootLabeling(OcvImageData img)
        {
            // Sets capacity only; both lists start empty and are filled to ZstackLink.Count
            // entries below.
            img.LinkLabel = new List<int>(img.ZstackLink.Count);
            img.ChannelLinkSet = new List<List<int>>(img.ZstackLink.Count);

            for (int i = 0; i < img.ZstackLink.Count; i++)
            {
                // Identity labels: root object i is its own link label i and the only member of
                // set i. Three objects give LinkLabel [0,1,2] and ChannelLinkSet [[0],[1],[2]].
                img.LinkLabel.Add(i);
                img.ChannelLinkSet.Add(new List<int>() { i });
            }
        }

        /// <summary>
        /// 包含して紐付けを行う
        /// </summary>
        /// <param name="parentNode">親の画像</param>
        /// <param name="linkNode">紐付けを行いたい子画像</param>
        /// <param name="targetName">紐付けする子画像の名前</param>
        /// <returns>紐付けを行った子画像</returns>
        public IImageData Include(IImageData parentNode, IImageData linkNode, string targetName)
        {
            // Null or non-F32 images are rejected before anything is cloned or changed.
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

            // IncludeLabeling keeps at most one child per link label, chosen by centroid distance;
            // IncludeToMany keeps every contained child.
            return this.IncludeProcess(parentNode, linkNode, targetName, IncludeLabeling);
        }

        /// <summary>
        /// 包含の際のラベリング
        /// </summary>
        /// <param name="parent">ラベリングの親の画像</param>
        /// <param name="child">ラベリングを行う子画像</param>
        private void IncludeLabeling(OcvImageData parent, OcvImageData child)
        {
            // Every child object starts unlinked (-1), and one empty set is made per parent set,
            // so link labels from the parent index straight into the child's ChannelLinkSet.
            InitializeChildLinkLabelChannelLinkSet(parent, child);

            // These centroids feed only the distance test in SetLabelOneToOne; the parent
            // containing a child is found from child.ZCentroid instead.
            Point3D[] parentCentroid = this.GetCentroidXYZ(parent);
            Point3D[] childCentroid = this.GetCentroidXYZ(child);
            // Indexed by parent object index, each slot holds the best squared distance seen so
            // far; MaxValue lets the first contained child always win.
            double[] minDistance = new double[parent.ZstackLink.Count];
            for (int parentIndex = 0; parentIndex < parent.ZstackLink.Count; parentIndex++)
            {
                minDistance[parentIndex] = Double.MaxValue;
            }

            // Children are visited in index order, and a later child displaces an earlier one only
            // when it is strictly nearer, so on equal distances the lower index keeps the link.
            for (int id = 0; id < child.ZstackLink.Count; id++)
            {
                int parentIndex;
                // 紐付ける親の標識を取得
                int linkLabel = this.GetParentLinkLabelInInclude(parent, child.ZCentroid.Values[id], out parentIndex);

                // 紐付ける親の標識が存在する場合は紐付け
                this.SetLabelOneToOne(linkLabel, parentIndex, parentCentroid, child, id, childCentroid, minDistance);
            }
        }

        /// <summary>
        /// 多重度に制限を付けずに包含して紐付けを行う
        /// </summary>
        /// <param name="parentNode">親の画像</param>
        /// <param name="linkNode">紐付けを行いたい子画像</param>
        /// <param name="targetName">紐付けする子画像の名前</param>
        /// <returns>紐付けを行った子画像</returns>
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

            // Same checks and flow as Include, but every contained child is linked.
            return this.IncludeProcess(parentNode, linkNode, targetName, IncludeToManyLabeling);
        }

        /// <summary>
        /// 多重度に制限を付けずに包含の際のラベリング
        /// </summary>
        /// <param name="parent">ラベリングの親の画像</param>
        /// <param name="child">ラベリングを行う子画像</param>
        private void IncludeToManyLabeling(OcvImageData parent, OcvImageData child)
        {
            InitializeChildLinkLabelChannelLinkSet(parent, child);

            // No distance bookkeeping: each child whose rounded centroid falls on a linked parent
            // pixel is appended to that parent label's set.
            for (int id = 0; id < child.ZstackLink.Count; id++)
            {
                // 紐付ける親の標識を取得
                int linkLabel = this.GetParentLinkLabelInInclude(parent, child.ZCentroid.Values[id]);

                // 紐付ける親の標識が存在する場合は紐付け
                this.SetLabelOneToMany(linkLabel, child, id);
            }
        }

        /// <summary>
        /// 近傍関係から紐付けを行う
        /// </summary>
        /// <param name="parentNode">親の画像</param>
        /// <param name="linkNode">紐付けを行いたい子画像</param>
        /// <param name="targetName">紐付けする子画像の名前</param>
        /// <returns>紐付けを行った子画像</returns>
        public IImageData Neighbor(IImageData parentNode, IImageData linkNode, string targetName)
        {
            // A dilation size of 1 is the default.
            return this.Neighbor(parentNode, linkNode, targetName, 1);
        }

        /// <summary>
        /// 近傍関係から紐付けを行う
        /// </summary>
        /// <param name="parentNode">親の画像</param>
        /// <param name="linkNode">紐付けを行いたい子画像</param>
        /// <param name="targetName">紐付けする子画像の名前</param>
        /// <param name="size">紐づけの depth 距離を表す膨張の寸法</param>
        /// <returns>紐付けを行った子画像</returns>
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

            // size goes unchanged to DilateRegion and sets how far beyond its own pixels a parent
            // can claim children.
            return this.NeighborProcess(parentNode, linkNode, targetName, size, NeighborLabeling);
        }

        /// <summary>
        /// 近傍関係を利用した紐付けの際のラベリング
        /// </summary>
        /// <param name="parent">ラベリングの親の画像</param>
        /// <param name="child">ラベリングを行う子画像</param>
        /// <param name="size">紐づけの depth 距離を表す膨張の寸法</param>
        private void NeighborLabeling(OcvImageData parent, OcvImageData child, int size)
        {
            // Same preparation as IncludeLabeling. Only the parent lookup differs: it uses overlap
            // votes against a dilated parent instead of the pixel under the centroid.
            InitializeChildLinkLabelChannelLinkSet(parent, child);
            Point3D[] parentCentroid = this.GetCentroidXYZ(parent);
            Point3D[] childCentroid = this.GetCentroidXYZ(child);
            double[] minDistance = new double[parent.ZstackLink.Count];

            for (int parentIndex = 0; parentIndex < parent.ZstackLink.Count; ++parentIndex)
            {
                minDistance[parentIndex] = Double.MaxValue;
            }

            // Grown parent regions let a child that only touches a parent still collect votes. The
            // dilated copy is built once and reused for every child.
            OcvImageData dilatedParent = this.DilateRegion(parent, size) as OcvImageData;
            for (int id = 0; id < child.ZstackLink.Count; ++id)
            {
                int parentIndex;
                // 紐付ける親の標識を取得
                int maxVoteLabel = this.GetParentLinkLabelNeighbor(parent, dilatedParent, child, id, out parentIndex);

                // 紐付ける親の標識が存在する場合は紐付け
                this.SetLabelOneToOne(maxVoteLabel, parentIndex, parentCentroid, child, id, childCentroid, minDistance);
            }

            // Released only after the last child, because every lookup reads its planes.
            ReleaseIImageData(dilatedParent);
        }

        /// <summary>
        /// 多重度に制限を付けずに近傍関係から紐付けを行う
        /// </summary>
        /// <param name="parentNode">親の画像</param>
        /// <param name="linkNode">紐付けを行いたい子画像</param>
        /// <param name="targetName">紐付けする子画像の名前</param>
        /// <returns>紐付けを行った子画像</returns>
        public IImageData NeighborToMany(IImageData parentNode, IImageData linkNode, string targetName)
        {
            // Uses the same default dilation size of 1 as Neighbor.
            return this.NeighborToMany(parentNode, linkNode, targetName, 1);
        }

        /// <summary>
        /// 多重度に制限を付けずに近傍関係から紐付けを行う
        /// </summary>
        /// <param name="parentNode">親の画像</param>
        /// <param name="linkNode">紐付けを行いたい子画像</param>
        /// <param name="targetName">紐付けする子画像の名前</param>
        /// <param name="size">紐づけの depth 距離を表す膨張の寸法</param>
        /// <returns>紐付けを行った子画像</returns>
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
            // Rejects sizes below 1 before any image is cloned.
            if (size < 1)
            {
                throw new ArgumentException("Invalid Parameter", "size");
            }

            return this.NeighborProcess(parentNode, linkNode, targetName, size, NeighborToManyLabeling);
        }

        /// <summary>
        /// 多重度に制限を付けずに近傍関係を利用した紐付けの際のラベリング
        /// </summary>
        /// <param name="parent">ラベリングの親の画像</param>
        /// <param name="child">ラベリングを行う子画像</param>
        /// <param name="size">紐づけの depth 距離を表す膨張の寸法</param>
        private void NeighborToManyLabeling(OcvImageData parent, OcvImageData child, int size)
        {
            InitializeChildLinkLabelChannelLinkSet(parent, child);

            // Each child goes to the parent it overlaps most, with no limit on how many children
            // one parent receives.
            OcvImageData dilatedParent = this.DilateRegion(parent, size) as OcvImageData;
            for (int id = 0; id < child.ZstackLink.Count; ++id)
            {
                // 紐付ける親の標識を取得
                int maxVoteLabel = this.GetParentLinkLabelNeighbor(parent, dilatedParent, child, id);

                // 紐付ける親の標識が存在する場合は紐付け
                this.SetLabelOneToMany(maxVoteLabel, child, id);
            }

            ReleaseIImageData(dilatedParent);
        }

        /// <summary>
        /// 各紐づけ関数に共通する処理を行う
        /// </summary>
        /// <param name="parentNode">親の画像</param>
        /// <param name="linkNode">紐付けを行いたい子画像</param>
        /// <param name="targetName">紐付けする子画像の名前</param>
        /// <param name="method">個別のラベリング処理</param>
        /// <returns>紐付けを行った子画像</returns>
        private IImageData IncludeProcess(IImageData parentNode, IImageData linkNode, string targetName, Action<OcvImageData, OcvImageData> method)
        {
            // Both images must be OcvImageData; the public wrappers only checked nullness and
            // pixel type.
            OcvImageData parent = parentNode as OcvImageData;
            OcvImageData child = linkNode as OcvImageData;

            // 子画像と親画像をもとに、子画像の clone と作成
            OcvImageData cloned = this.CreateLinkedOcvImageData(parent, child, targetName);

            // 包含を用いて離散的な紐づけを行う
            method(parent, cloned);
            // Labelling runs on the copy first, then the result is merged into the original child.
            // A child image already linked through an earlier call therefore keeps its existing
            // links where the two disagree.
            this.ChangeLinkLabelAndChannelLinkSet(child, cloned);

            // LinkTree上のノードへのLinkObjectの追加
            this.SetNodeIndex(cloned);

            // The returned copy carries the parent's LinkTrees and the matched TemplateNode, so it
            // can be passed as parentNode for the next level.
            return cloned;
        }

        /// <summary>
        /// 各紐づけ関数に共通する処理を行う
        /// </summary>
        /// <param name="parentNode">親の画像</param>
        /// <param name="linkNode">紐付けを行いたい子画像</param>
        /// <param name="targetName">紐付けする子画像の名前</param>
        /// <param name="method">個別のラベリング処理</param>
        /// <returns>紐付けを行った子画像</returns>
        private IImageData NeighborProcess(IImageData parentNode, IImageData linkNode, string targetName, int size, Action<OcvImageData, OcvImageData, int> method)
        {
            OcvImageData parent = parentNode as OcvImageData;
            OcvImageData child = linkNode as OcvImageData;

            // 子画像と親画像をもとに、子画像の clone と作成
            OcvImageData cloned = this.CreateLinkedOcvImageData(parent, child, targetName);

            // 近傍を用いて離散的な紐づけを行う
            method(parent, cloned, size);
            // Merging before SetNodeIndex strips conflicting links from the copy, so the tree
            // nodes record only the copy's links that agree with or add to the original's.
            this.ChangeLinkLabelAndChannelLinkSet(child, cloned);

            // LinkTree上のノードへのLinkObjectの追加
            this.SetNodeIndex(cloned);

            return cloned;
        }

        /// <summary>
        /// 子の情報を親のテンプレートと紐付いた画像として生成
        /// </summary>
        /// <param name="parent">親画像</param>
        /// <param name="child">子画像</param>
        /// <param name="targetName">紐付けする子画像の名前</param>
        /// <returns>生成したリンクされた子画像</returns>
        private OcvImageData CreateLinkedOcvImageData(OcvImageData parent, OcvImageData child, string targetName)
        {
            // A parent is ready only after CreateLinkTrees, or an earlier linking call, has set
            // both values.
            if (parent.LinkTrees == null || parent.TemplateNode == null)
            {
                throw new ArgumentException("Invalid Parameter", "parent");
            }

            // The copy later gets its own LinkLabel and ChannelLinkSet lists in
            // InitializeChildLinkLabelChannelLinkSet, so labelling it never writes into the
            // original child's lists.
            OcvImageData cloned = child.ShallowCopy();
            // Every level shares one LinkTrees object, so SetNodeIndex on any copy updates the
            // trees built for the root.
            cloned.LinkTrees = parent.LinkTrees;

            // Only direct children of the parent's template node are searched, and the first one
            // named targetName is taken. If none matches, TemplateNode stays as ShallowCopy left
            // it.
            foreach (var temp in parent.TemplateNode.Children)
            {
                if (temp.Name == targetName)
                {
                    cloned.TemplateNode = temp;
                    break;
                }
            }

            return cloned;
        }

        /// <summary>
        /// 紐付け後の親子の標識のラベリングの初期化
        /// </summary>
        /// <param name="parent">親画像</param>
        /// <param name="child">子画像</param>
        private void InitializeChildLinkLabelChannelLinkSet(OcvImageData parent, OcvImageData child)
        {
            //リンク標識情報を作る
            child.LinkLabel = new List<int>(child.ZstackLink.Count);

            //Invalidにセットしておく
            for (int i = 0; i < child.ZstackLink.Count; i++)
            {
                // -1 equals NO_POINT, the marker every later step checks for an unlinked object.
                child.LinkLabel.Add(-1);
            }

            //リンクGroup情報を作る
            child.ChannelLinkSet = new List<List<int>>(parent.ChannelLinkSet.Count);

            //GroupのListの初期化
            for (int i = 0; i < parent.ChannelLinkSet.Count; i++)
            {
                // Sized by the parent's sets, not the child's objects, because sets are indexed by
                // link label, which follows the root's numbering.
                child.ChannelLinkSet.Add(new List<int>());
            }
        }

        /// <summary>
        /// 包含を利用して、親の標識を取得する
        /// </summary>
        /// <param name="parent">親画像</param>
        /// <param name="childCentroid">子画像</param>
        /// <returns>紐づける親の標識</returns>
        private int GetParentLinkLabelInInclude(OcvImageData parent, Point3D childCentroid)
        {
            // Discards the parent index for callers that need no distance bookkeeping.
            int parentIndex;
            return this.GetParentLinkLabelInInclude(parent, childCentroid, out parentIndex);
        }

        /// <summary>
        /// 包含を利用して、親の標識を取得する
        /// </summary>
        /// <param name="parent">親画像</param>
        /// <param name="childCentroid">子画像</param>
        /// <param name="parentIndex">紐づける親の標識のリストのインデックスを返す</param>
        /// <returns>紐づける親の標識</returns>
        private unsafe int GetParentLinkLabelInInclude(OcvImageData parent, Point3D childCentroid, out int parentIndex)
        {
            // Rounds a non-negative centroid to the nearest pixel by adding 0.5 and truncating:
            // 3.5 becomes 4, 3.49 becomes 3.
            int cen_x = (int)(childCentroid.X + 0.5);
            int cen_y = (int)(childCentroid.Y + 0.5);
            int cen_z = (int)(childCentroid.Z + 0.5);

            // Reads the parent's 32-bit label at (cen_x, cen_y) on plane cen_z. WidthStep is the
            // row length in bytes, and casting to uint* before adding cen_x moves 4 bytes per
            // column. The rounded centroid must therefore lie inside the plane.
            uint intParLabel = *((uint*)(parent.OImage[cen_z].ImageDataPtr + parent.OImage[cen_z].WidthStep * cen_y) + cen_x);

            // Labels 0 and uint.MaxValue are both treated as no parent.
            if (intParLabel != 0 && intParLabel != uint.MaxValue)
            {
                // A 2D label is unique only within its plane, so (z, label) is mapped to the
                // representative key of its 3D object; that key then gives the object's position
                // in ZstackLink.
                LabelInfo info = parent.RepLabel[new LabelInfo(cen_z, intParLabel)]; //リンク対象の経路に乗った重心から最も近い親の標識
                parentIndex = parent.ZstackLink.IndexOfKey(info);
                // Returns the parent's link label, which is its root tree, not the parent index;
                // the index goes back through parentIndex for the distance test.
                return parent.LinkLabel[parentIndex];
            }
            else
            {
                // Both outputs are NO_POINT, so SetLabelOneToOne and SetLabelOneToMany leave the
                // child unlinked.
                parentIndex = NO_POINT;
                return NO_POINT;
            }
        }

        /// <summary>
        /// 近傍を利用して、親の標識を取得する
        /// </summary>
        /// <param name="parent">親画像</param>
        /// <param name="dilatedParent">近傍を取るために膨張した親画像</param>
        /// <param name="child">子画像</param>
        /// <param name="id">子画像中の情報のインデックス</param>
        /// <returns>リンクさせる親の標識</returns>
        private int GetParentLinkLabelNeighbor(OcvImageData parent, OcvImageData dilatedParent, OcvImageData child, int id)
        {
            // Discards the winning parent index for the one-to-many path.
            int maxParentIndex;
            return this.GetParentLinkLabelNeighbor(parent, dilatedParent, child, id, out maxParentIndex);
        }

        /// <summary>
        /// 近傍を利用して、親の標識を取得する
        /// </summary>
        /// <param name="parent">親画像</param>
        /// <param name="dilatedParent">近傍を取るために膨張した親画像</param>
        /// <param name="child">子画像</param>
        /// <param name="id">子画像中の情報のインデックス</param>
        /// <param name="maxParentIndex">リンクさせる親の標識のリストのインデックスを返す</param>
        /// <returns>リンクさせる親の標識</returns>
        private unsafe int GetParentLinkLabelNeighbor(OcvImageData parent, OcvImageData dilatedParent, OcvImageData child, int id, out int maxParentIndex)
        {
            // key:紐づける候補のPoint
            // value:紐づける候補のPointに紐づいている子Pointの紐づけ欲求度
            Dictionary<int, double> parDic = new Dictionary<int, double>();
            // A 3D child object is a list of 2D pieces, each a LabelInfo with its own plane; votes
            // from all pieces add up in one dictionary.
            for (int temp = 0; temp < child.ZstackLink.Values[id].Count; temp++)
            {
                LabelInfo ci = child.ZstackLink.Values[id][temp];

                int z = ci.Z;
                uint childLabel = ci.Label2D;

                // Scanning is limited to the piece's bounding box, inclusive at both ends; the
                // casts turn the stored extents into pixel indices.
                int minx = (int)child.Feature2D.BlobsMinX[ci];
                int maxx = (int)child.Feature2D.BlobsMaxX[ci];
                int miny = (int)child.Feature2D.BlobsMinY[ci];
                int maxy = (int)child.Feature2D.BlobsMaxY[ci];

                // Child and dilated parent are read on the same plane z with the same x and y, so
                // both stacks must share plane count and pixel grid.
                byte* childPtr = child.OImage[z].ImageDataPtr;
                byte* parentPtr = dilatedParent.OImage[z].ImageDataPtr;
                int childWStep = child.OImage[z].WidthStep;
                int parentWStep = dilatedParent.OImage[z].WidthStep;

                // Byte offset of (minx, miny) in each image, at 4 bytes per pixel. Separate
                // offsets are kept because the two images can have different row steps.
                int chInStep = childWStep * miny + 4 * minx;
                int parInStep = parentWStep * miny + 4 * minx;

                //子画像のブロブの内の実際の子の標識ピクセルに重なる膨張された親の標識と子の標識からリンク先の親の標識を求める
                for (int i = miny; i <= maxy; i++)
                {
                    // Works on copies so the column loop can advance without losing the row start.
                    int chInStep_t = chInStep;
                    int parInStep_t = parInStep;

                    for (int j = minx; j <= maxx; j++)
                    {
                        uint chLabel = *((uint*)(childPtr + chInStep_t));
                        uint parLabel = *((uint*)(parentPtr + parInStep_t));

                        // Only pixels of this exact piece count, since parts of other child
                        // objects can lie inside the same bounding box. Parent pixels labelled 0
                        // or uint.MaxValue are skipped.
                        if (chLabel == childLabel && parLabel != 0 && parLabel != uint.MaxValue)
                        {
                            LabelInfo info = dilatedParent.RepLabel[new LabelInfo(z, parLabel)];
                            // The index found in the dilated image is used directly in
                            // parent.LinkLabel, so both images must list their objects in the same
                            // ZstackLink order.
                            int index = dilatedParent.ZstackLink.IndexOfKey(info);

                            // A parent without a link label cannot collect votes, so a child never
                            // attaches to an unlinked parent.
                            if (parent.LinkLabel[index] != NO_POINT)
                            {
                                if (parDic.ContainsKey(index))
                                {
                                    // Votes are counts of overlapping pixels. Example: 12 pixels
                                    // on parent index 3 and 5 on parent index 7 give {3: 12, 7:
                                    // 5}, and index 3 wins.
                                    ++parDic[index];
                                }
                                else
                                {
                                    parDic.Add(index, 1);
                                }
                            }
                        }

                        // Moves one 32-bit pixel to the right in both images.
                        chInStep_t += 4;
                        parInStep_t += 4;
                    }

                    // Moves both row starts down one row, using each image's own step.
                    chInStep += childWStep;
                    parInStep += parentWStep;
                }// end of for               
            }

            maxParentIndex = NO_POINT;
            // MinValue is lower than any vote count, so any non-empty dictionary yields a winner.
            double maxDegree = Double.MinValue;
            foreach (KeyValuePair<int, double> temp in parDic)
            {
                double degree = temp.Value;
                // Strict comparison: on a tie, the first entry the enumeration yields keeps the
                // win.
                if (maxDegree < degree)
                {
                    maxDegree = degree;
                    maxParentIndex = temp.Key;
                }
            }

            // 紐づけ欲求度最大のものが見つかった場合はそれの紐づけ先
            if (maxParentIndex != NO_POINT)
            {
                return parent.LinkLabel[maxParentIndex];
            }
            else // 見つからなかった場合は NO_POINT
            {
                // A child with no overlapping linked parent pixel in any of its pieces stays
                // unlinked.
                return NO_POINT;
            }
        }

        /// <summary>
        /// 1対1の紐づけの場合の標識のラベリング
        /// </summary>
        /// <param name="linkLabel">リンク標識</param>
        /// <param name="parentIndex">親の標識</param>
        /// <param name="parentCentroid">親の重心座標リスト</param>
        /// <param name="child">子画像</param>
        /// <param name="id">子画像中の情報のインデックス</param>
        /// <param name="childCentroid">子の重心座標リスト</param>
        /// <param name="minDistance">親の最小距離のリスト</param>
        private void SetLabelOneToOne(int linkLabel, int parentIndex, Point3D[] parentCentroid, OcvImageData child, int id, Point3D[] childCentroid, double[] minDistance)
        {
            // Keeps one nearest child per parent. A child takes the link only when strictly nearer
            // than the best so far for its parent index; any child already in the label's set is
            // reset to NO_POINT and replaced in slot 0. Example: child 5 at squared distance 9
            // gives set [5]; child 7 at 4 sets child 5 to -1 and the set to [7]; child 8 at 16
            // changes nothing and stays -1. linkLabel picks the set; parentIndex picks the
            // centroid and the minDistance slot.
            if (linkLabel != NO_POINT)
            {
                //紐付ける親の標識が存在する場合
                double sqDistance = this.GetSquareDistance(parentCentroid[parentIndex], childCentroid[id]);

                //その子がすでに紐付けが完了しているかどうか
                if (minDistance[parentIndex] > sqDistance)
                {
                    // 紐付けしている親にすでに子がいれば子側の標識を -1
                    minDistance[parentIndex] = sqDistance;

                    //親にチャンネルを紐付ける
                    child.LinkLabel[id] = linkLabel;

                    //子標識の確認
                    if (child.ChannelLinkSet[linkLabel].Count == 0)
                    {
                        //今セットする標識が親標識になかったとき
                        child.ChannelLinkSet[linkLabel].Add(id);
                    }
                    else
                    {
                        //今セットする標識が親標識にあったとき
                        //重心距離が近ければ負け、遠ければリセット

                        //今の親標識が持っている標識の除外
                        child.LinkLabel[child.ChannelLinkSet[linkLabel][0]] = NO_POINT;

                        //今の標識に変更
                        child.ChannelLinkSet[linkLabel][0] = id;
                    }
                }
            }
        }

        /// <summary>
        /// 多重度に制限を付けない場合の標識のラベリング
        /// </summary>
        /// <param name="linkLabel">リンク標識</param>
        /// <param name="child">子画像</param>
        /// <param name="id">子画像中の情報のインデックス</param>
        private void SetLabelOneToMany(int linkLabel, OcvImageData child, int id)
        {
            // Every child that has a parent is appended, so a set can grow to any size and keeps
            // children in visiting order.
            if (linkLabel != NO_POINT)
            {
                //紐付ける親の標識が存在する場合
                //親にチャンネルを紐付ける
                child.LinkLabel[id] = linkLabel;
                child.ChannelLinkSet[linkLabel].Add(id);
            }
        }

        /// <summary>
        /// 包含してリンクしたものと、近傍関係でリンクしたものを結合する
        /// </summary>
        /// <param name="child">リンクしたものの子画像</param>
        /// <param name="linkedChild">リンク対象の子画像</param>
        private void ChangeLinkLabelAndChannelLinkSet(OcvImageData child, OcvImageData linkedChild)
        {
            // The first time the original child is linked it has no labels, so it takes
            // independent copies of the result; from then on the copy and the original hold
            // separate lists.
            if (child.LinkLabel == null)
            {
                child.LinkLabel = new List<int>(linkedChild.LinkLabel);
                child.ChannelLinkSet = new List<List<int>>(linkedChild.ChannelLinkSet.Count);
                for (int i = 0; i < linkedChild.ChannelLinkSet.Count; i++)
                {
                    child.ChannelLinkSet.Add(new List<int>(linkedChild.ChannelLinkSet[i]));
                }
            }
            else
            {
                // Both lists are read with the same i, so the copy and the original must have the
                // same number of objects.
                for (int i = 0; i < child.LinkLabel.Count; i++)
                {
                    //紐付いていなかったら
                    if (child.LinkLabel[i] == NO_POINT &&
                        linkedChild.LinkLabel[i] >= 0)
                    {
                        // An object unlinked in the original but linked now takes the new link in
                        // the original too.
                        child.LinkLabel[i] = linkedChild.LinkLabel[i];
                        // The original's set is indexed by the new label, so its ChannelLinkSet
                        // must already cover that label.
                        child.ChannelLinkSet[linkedChild.LinkLabel[i]].Add(i);
                    }
                    else if (child.LinkLabel[i] >= 0 && linkedChild.LinkLabel[i] >= 0 &&
                             child.LinkLabel[i] != linkedChild.LinkLabel[i])
                    {
                        //衝突したら
                        linkedChild.ChannelLinkSet[linkedChild.LinkLabel[i]].Remove(i);
                        // On conflicting labels the original's earlier link wins and the copy
                        // drops its own. Example: original label 2 and copy label 5 for object i
                        // remove i from the copy's set 5 and set the copy's label to -1. Objects
                        // linked with the same label in both, or unlinked in the copy, are left as
                        // they are.
                        linkedChild.LinkLabel[i] = NO_POINT;
                    }
                }
            }
        }

        /// <summary>
        /// LinkTree上のノードへのLinkObjectの追加
        /// </summary>
        /// <param name="img">Linkを持つ子画像</param>
        private void SetNodeIndex(OcvImageData img)
        {
            LinkTrees linkTrees = img.LinkTrees;
            Dictionary<int, LinkTree> numberToTreeDic
                = linkTrees.TreeFromNodeIIDDic[img.TemplateNode.Name];
            // The same path is used in every tree, which works because each tree is a structural
            // clone of one template.
            List<int> path = linkTrees.NodePath[img.TemplateNode.Name];
            // indexOfchildPair is a link label, and it equals the tree's IndexID because
            // CreateLinkTrees built tree i for root label i.
            for (int indexOfchildPair = 0; indexOfchildPair < img.ChannelLinkSet.Count; indexOfchildPair++)
            {
                LinkTree tree = linkTrees.TreeFromLinkIIDDic[indexOfchildPair];
                // The node gets a fresh list, so later changes to the image's ChannelLinkSet do
                // not reach the tree.
                List<int> children = new List<int>(img.ChannelLinkSet[indexOfchildPair]);
                INode targetNode = tree.GetNode(path);
                targetNode.IndexIndices = children;
                foreach (int child in children)
                {
                    // Indexer assignment adds or overwrites, so linking again under the same
                    // template name does not throw; the map goes from child object index to the
                    // tree that holds it.
                    numberToTreeDic[child] = tree;
                }
            }
        }

        /// <summary>
        /// 2つの座標間の距離の2乗を返す
        /// </summary>
        /// <param name="p1">座標1</param>
        /// <param name="p2">座標2</param>
        /// <returns>2つの座標間の距離の2乗</returns>
        private double GetSquareDistance(Point3D p1, Point3D p2)
        {
            double dx = p1.X - p2.X;
            double dy = p1.Y - p2.Y;
            double dz = p1.Z - p2.Z;
            // The square root is skipped because callers only compare distances, and squaring
            // keeps their order. Example: (0,0,0) and (1,2,2) give 9.
            return (dx * dx + dy * dy + dz * dz);
        }

        /// <summary>
        /// 平均化フィルタ
        /// </summary>
        /// <param name="src">平均化を行いたい画像</param>
        /// <param name="maskSize">平均を求める際の局所領域のサイズ</param>
        /// <returns>平均化を行った画像</returns>
        public IImageData MeanImage(IImageData src, int maskSize)
        {
            // The output matches the input's width, height and plane count, and is always F32.
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                MeanImage(src, maskSize, dst);
            }
            catch (AbortedException ae)
            {
                // A stopped run releases the newly made output before rethrowing, so the caller
                // never receives a partial image.
                ReleaseIImageData(dst);
                throw ae;
            }

            return dst;
        }

        /// <summary>
        /// 平均化フィルタ
        /// </summary>
        /// <param name="src">平均化を行いたい画像</param>
        /// <param name="maskSize">平均を求める際の局所領域のサイズ</param>
        /// <param name="dst">平均化を行った画像</param>
        public void MeanImage(IImageData src, int maskSize, IImageData dst)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            // maskSize must be odd and from 3 to 1001: 3, 5 and 1001 pass, while 4 and 1003 throw.
            if (maskSize % 2 == 0 || maskSize < 3 || maskSize > 1001)
            {
                throw new ArgumentException("Invalid Parameter", "maskSize");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");                
            }
            
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // One iteration per z-plane. Each plane is filtered alone, so values never mix across
            // planes, and each iteration writes only its own output plane.
            ParallelFor(0, o_src.OImage.Count, this.numThread, () => this.isStoping, i =>
            {
                // Blur is a box mean over a maskSize by maskSize window.
                Cv.Smooth(o_src.OImage[i], o_dst.OImage[i], SmoothType.Blur, maskSize);
            });
        }

        /// <summary>
        /// Sobelフィルタ
        /// </summary>
        /// <param name="src">フィルタリングを行いたい画像</param>
        /// <param name="maskSize">フィルタリング規模</param>
        /// <returns>Sobelフィルタを行った画像</returns>
        public IImageData Sobel(IImageData src, int maskSize)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                Sobel(src, maskSize, dst);
            }
            catch (AbortedException ae)
            {
                ReleaseIImageData(dst);
                throw ae;
            }

            return dst;
        }
        /// <summary>
        /// Sobelフィルタ
        /// </summary>
        /// <param name="src">フィルタリングを行いたい画像</param>
        /// <param name="maskSize">フィルタリング規模</param>
        /// <param name="dst">Sobelフィルタを行った画像</param>
        public void Sobel(IImageData src, int maskSize, IImageData dst)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }

            // maskSize is checked by the switch before dst is; any value other than 3, 5 or 7
            // reaches default and throws.
            switch (maskSize)
            {
                case 3:
                case 5:
                case 7:
                    {
                        if (dst == null || dst.Type != ImageType.F32)
                        {
                            throw new ArgumentException("Invalid Parameter", "dst");
                        }

                        OcvImageData o_src = src as OcvImageData;
                        OcvImageData o_dst = dst as OcvImageData;
                        // ApertureSize's numeric values match the kernel size, so the cast keeps
                        // 3, 5 or 7.
                        ApertureSize castSize = (ApertureSize)maskSize;

                        ParallelFor(0, o_src.OImage.Count, this.numThread, () => this.isStoping, i =>
                        {
                            // Temporaries are created inside the iteration so each thread has its
                            // own buffers; all four are released within the same iteration.
                            IplImage tmpDstHori = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                            // First derivative along x only (order 1 in x, 0 in y).
                            Cv.Sobel(o_src.OImage[i], tmpDstHori, 1, 0, castSize);
                            IplImage tmpDstHoriAbs = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                            // Taking absolute values makes falling and rising edges count alike.
                            Cv.Abs(tmpDstHori, tmpDstHoriAbs);
                            Cv.ReleaseImage(tmpDstHori);

                            IplImage tmpDstVector = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                            // First derivative along y only.
                            Cv.Sobel(o_src.OImage[i], tmpDstVector, 0, 1, castSize);
                            IplImage tmpDstVectorAbs = Cv.CreateImage(Cv.Size(src.Width, src.Height), BitDepth.F32, 1);
                            Cv.Abs(tmpDstVector, tmpDstVectorAbs);
                            Cv.ReleaseImage(tmpDstVector);

                            // Output = 0.25·|dx| + 0.25·|dy| + 0. Example: |dx| of 8 and |dy| of 4
                            // give 3.
                            Cv.AddWeighted(tmpDstHoriAbs, 0.25, tmpDstVectorAbs, 0.25, 0d, o_dst.OImage[i]);

                            Cv.ReleaseImage(tmpDstHoriAbs);
                            Cv.ReleaseImage(tmpDstVectorAbs);
                        });


                        break;
                    };

                default:
                    {
                        throw new ArgumentException("Invalid Parameter", "maskSize");
                    };
            }
        }

        /// <summary>
        /// Laplaceフィルタ
        /// </summary>
        /// <param name="src">フィルタリングを行いたい画像</param>
        /// <param name="maskSize">フィルタリング規模</param>
        /// <returns>Laplaceフィルタを行った画像</returns>
        public IImageData Laplace(IImageData src, int maskSize)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                Laplace(src, maskSize, dst);
            }
            catch (AbortedException ae)
            {
                ReleaseIImageData(dst);
                throw ae;
            }

            return dst;
        }
        /// <summary>
        /// Laplaceフィルタ
        /// </summary>
        /// <param name="src">フィルタリングを行いたい画像</param>
        /// <param name="maskSize">フィルタリング規模</param>
        /// <param name="dst">Laplaceフィルタを行った画像</param>
        public void Laplace(IImageData src, int maskSize, IImageData dst)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }

            // Laplace also accepts aperture 1, unlike Sobel; other values throw before dst is
            // checked.
            switch (maskSize)
            {
                case 1:
                case 3:
                case 5:
                case 7:
                    {
                        if (dst == null || dst.Type != ImageType.F32)
                        {
                            throw new ArgumentException("Invalid Parameter", "dst");
                        }

                        OcvImageData o_src = src as OcvImageData;
                        OcvImageData o_dst = dst as OcvImageData;
                        ApertureSize castSize = (ApertureSize)maskSize;

                        ParallelFor(0, o_src.OImage.Count, this.numThread, () => this.isStoping, i =>
                        {
                            // Each plane's Laplacian is written straight into its output plane,
                            // with no temporaries.
                            Cv.Laplace(o_src.OImage[i], o_dst.OImage[i], castSize);
                        });

                        break;
                    };

                default:
                    {
                        throw new ArgumentException("Invalid Parameter", "maskSize");
                    };
            }
        }

        /// <summary>
        /// ガウシアンフィルタ
        /// </summary>
        /// <param name="src">平均化を行いたい画像</param>
        /// <param name="maskSize">ガウシアンフィルタを求める際の局所領域のサイズ</param>
        /// <returns>平均化を行った画像</returns>
        public IImageData Gaussian(IImageData src, int maskSize)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                Gaussian(src, maskSize, dst);
            }
            catch (AbortedException ae)
            {
                ReleaseIImageData(dst);
                throw ae;
            }

            return dst;
        }
        /// <summary>
        /// ガウシアンフィルタ
        /// </summary>
        /// <param name="src">平均化を行いたい画像</param>
        /// <param name="maskSize">ガウシアンフィルタを求める際の局所領域のサイズ</param>
        /// <param name="dst">平均化を行った画像</param>
        public void Gaussian(IImageData src, int maskSize, IImageData dst)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            // Same rule as the mean filter: odd, from 3 to 1001.
            if (maskSize % 2 == 0 || maskSize < 3 || maskSize > 1001)
            {
                throw new ArgumentException("Invalid Parameter", "maskSize");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");                
            }
            
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            ParallelFor(0, o_src.OImage.Count, this.numThread, () => this.isStoping, i =>
            {
                // Gaussian kernel of maskSize by maskSize; the sigma is not given, so OpenCV
                // derives it from the size.
                Cv.Smooth(o_src.OImage[i], o_dst.OImage[i], SmoothType.Gaussian, maskSize);
            });
        }

        /// <summary>
        /// 膨張
        /// </summary>
        /// <param name="src">画像</param>
        /// <param name="maskSize">膨張のサイズ</param>
        /// <returns>膨張画像</returns>
        public IImageData DilationImage(IImageData src, int maskSize)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                DilationImage(src, maskSize, dst);
            }
            catch (AbortedException ae)
            {
                ReleaseIImageData(dst);
                throw ae;
            }

            return dst;
        }

        /// <summary>
        /// 膨張
        /// </summary>
        /// <param name="src">画像</param>
        /// <param name="maskSize">膨張のサイズ</param>
        /// <param name="dst">膨張画像</param>
        public void DilationImage(IImageData src, int maskSize, IImageData dst)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (maskSize % 2 == 0 || maskSize < 3 || maskSize > 1001)
            {
                throw new ArgumentException("Invalid Parameter", "maskSize");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");                
            }
            
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;
            // A maskSize square structuring element anchored at its centre: maskSize 5 gives
            // anchor (2, 2). Dilation then sets each output pixel to the maximum of that window.
            IplConvKernel kernel = Cv.CreateStructuringElementEx(maskSize, maskSize,
                maskSize / 2, maskSize / 2, ElementShape.Rect);

            // One kernel is read by every worker thread. It is created before ParallelFor and
            // released only after all threads are done.
            try
            {
                ParallelFor(0, o_src.OImage.Count, this.numThread, () => this.isStoping, i =>
                {
                    Cv.Dilate(o_src.OImage[i], o_dst.OImage[i], kernel);
                });
            }
            catch (AbortedException ae)
            {
                throw ae;
            }
            finally
            {
                // Runs whether ParallelFor completes or throws, so the kernel never outlives this
                // call.
                Cv.ReleaseStructuringElement(kernel);
            }
        }

        /// <summary>
        /// 収縮（収縮率0.5の処理）
        /// </summary>
        /// <param name="src">画像</param>
        /// <param name="maskSize">膨張のサイズ</param>
        /// <returns>収縮率0.5の処理後の画像</returns>
        public IImageData ErosionImage(IImageData src, int maskSize)
        {
            // Follows the same pattern as the other filters: the overload that fills dst does the
            // work, and a stop releases dst before rethrowing.
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                ErosionImage(src, maskSize, dst);
            }
            catch (AbortedException ae)
            {
                ReleaseIImageData(dst);
                throw ae;
            }

            return dst;
        }
    }
}
