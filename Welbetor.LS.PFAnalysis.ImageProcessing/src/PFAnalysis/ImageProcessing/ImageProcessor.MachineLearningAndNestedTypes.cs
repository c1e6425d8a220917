/*
 * Holds ImageProcessor's link-label bookkeeping, its machine-learning scoring entry points, and
 * the small nested types, tables and enums its image algorithms share. The link helpers edit an
 * OcvImageData's LinkLabel and ChannelLinkSet together. LinkLabel holds, for each index, the
 * linked label or -1; ChannelLinkSet holds, for each label, its indices; the helpers keep the two
 * in step. SetNodeIndex then copies ChannelLinkSet into the link trees. MachineLearning checks
 * that both images are float images. It passes their underlying OpenCV images to the classifier
 * together with a callback that returns isStoping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        /// <summary>
        /// 孤立領域の単体画像を作る．
        /// </summary>
        /// <param name="linkLabel">単体画像のラベル</param>
        /// <param name="parentIndex">リンクさせたい対象（親）の矩形情報が格納されたRectangle配列の添字</param>
        /// <param name="parentCentroid">重心（親）</param>
        /// <param name="child">揃えたい対象（子）</param>
        /// <param name="id">sbc_pointの添字</param>
        /// <param name="childCentroid">重心（子）</param>
        /// <param name="minDistance">距離を格納したdouble配列</param>
        private void SetLabelOneToOne(
            int linkLabel, int parentIndex, Point3D[] parentCentroid,
            OcvImageData child, int id, Point3D[] childCentroid, double[] minDistance)
        {
            //リンクできる子ラベル（linkLabel!=-1）が存在していて、重心間距離が最小の場合、対象（子）のスプリット情報を更新する
            if (linkLabel != -1)
            {
                //指定ラベルと、リンクさせたい対象（親）の重心間距離を求める
                double dist = GetSquareDistance(parentCentroid[parentIndex], childCentroid[id]);

                //重心の重心間距離が最小値だったら、スプリット情報を更新する
                if (minDistance[parentIndex] > dist)
                {
                    // A candidate replaces the stored one only when it is strictly closer, so ties
                    // keep the first candidate. For the same reason, a minDistance entry must
                    // start above any real distance; an entry of 0 accepts nothing. Example: with
                    // 25 stored, child A at 9 is taken; a later child B at 4 is taken too, and the
                    // else branch below unlinks A.
                    minDistance[parentIndex] = dist;
                    child.LinkLabel[id] = linkLabel;
                    //初めての場合
                    if (child.ChannelLinkSet[linkLabel].Count == 0)
                    {
                        // In this one-to-one mode, ChannelLinkSet[linkLabel] holds a single index,
                        // and the first accepted child fills that slot.
                        child.ChannelLinkSet[linkLabel].Add(id);
                    }
                    //二回目以降
                    else
                    {
                        // On replacement, the earlier child's LinkLabel entry is set to -1 and
                        // slot 0 is overwritten with id, rather than a second index being
                        // appended.
                        child.LinkLabel[child.ChannelLinkSet[linkLabel][0]] = -1;
                        child.ChannelLinkSet[linkLabel][0] = id;
                    }
                }
            }
        }

        /// <summary>
        /// 1：多接続の場合
        /// </summary>
        /// <param name="linkLabel">単体画像のラベル</param>
        /// <param name="child">揃えたい対象（子）</param>
        /// <param name="id">sbc_pointの添字</param>
        private void SetLabelOneToMany(int linkLabel, OcvImageData child, int id)
        {
            //リンクできる子ラベル（linkLabel!=-1）が存在していて、スプリット情報を更新する
            if (linkLabel != -1)
            {
                // There is no distance test here. Every call with a valid label links id and
                // appends it, so one label can collect many indices, and a repeated id is appended
                // again.
                child.LinkLabel[id] = linkLabel;
                child.ChannelLinkSet[linkLabel].Add(id);
            }
        }

        /// <summary>
        /// 上り下り両方で非対象リンク情報が存在する場合、
        /// 対象リンク情報を、非対象リンク情報で上書きする
        /// </summary>
        private void ChangeLinkLabelAndChannelLinkSet(OcvImageData child, OcvImageData linkedChild)
        {
            // When child has no link data yet, it receives copies of linkedChild's lists, inner
            // lists included, so later edits to either image do not change the other.
            if (child.LinkLabel == null)
            {
                //LinkLabel
                child.LinkLabel = new List<int>(linkedChild.LinkLabel);
                //ChannelLinkSet
                child.ChannelLinkSet = new List<List<int>>(linkedChild.ChannelLinkSet.Count);
                for (int i = 0; i < linkedChild.ChannelLinkSet.Count; i++)
                {
                    child.ChannelLinkSet.Add(new List<int>(linkedChild.ChannelLinkSet[i]));
                }
            }
            else
            {
                // Otherwise, indices are compared one by one, and linkedChild.LinkLabel must be at
                // least as long as child.LinkLabel. Entries where linkedChild holds -1, or where
                // both sides agree, are left as they are.
                for (int i = 0; i < child.LinkLabel.Count; i++)
                {
                    //!子画像が一致時、対象リンク情報に非対象リンク情報を上書き
                    if (child.LinkLabel[i] == -1 && linkedChild.LinkLabel[i] >= 0)
                    {
                        // An adopted link goes into child.ChannelLinkSet under linkedChild's
                        // label, so child must already have a set for that label.
                        child.LinkLabel[i] = linkedChild.LinkLabel[i];
                        child.ChannelLinkSet[linkedChild.LinkLabel[i]].Add(i);
                    }
                    //!！子画像が不一致時、非対象リンク情報を除外
                    else if (child.LinkLabel[i] >= 0 && linkedChild.LinkLabel[i] >= 0 &&
                        child.LinkLabel[i] != linkedChild.LinkLabel[i])
                    {
                        // On a conflict, child's link wins. The index is removed from
                        // linkedChild's set before its label is cleared, because the label is
                        // needed to find that set.
                        linkedChild.ChannelLinkSet[linkedChild.LinkLabel[i]].Remove(i);
                        linkedChild.LinkLabel[i] = -1;
                    }
                }
            }
        }

        /// <summary>
        /// 自動リンク検索時の結果補正を行う
        /// </summary>
        private void SetNodeIndex(OcvImageData img)
        {
            // Each channel c writes a copy of ChannelLinkSet[c] into the node at the template's
            // path in tree TreeIDDic[c]. It then maps each index in that copy to the same tree
            // under the link's name. TreeIDDic needs an entry for every channel ID counted from 0.
            LinkTrees linkTree = img.LinkTrees;
            LinkNodeInfo nodeInfo = linkTree.LinkNodeInfoOfInfoKey[img.TemplateNode.InfoKey];
            Dictionary<int, LinkTree> idToTreeForLink = linkTree.TreeFromNodeIDDic[nodeInfo.LinkName];

            List<int> path = nodeInfo.NodePath;

            //自動リンク検索の結果補正を行う
            for (int channelID = 0; channelID < img.ChannelLinkSet.Count; channelID++)
            {
                LinkTree tree = linkTree.TreeIDDic[channelID];

                // This is a copy, so later edits to ChannelLinkSet do not reach the node's
                // ObjectIndices.
                List<int> sortList = new List<int>(img.ChannelLinkSet[channelID]);

                tree.GetNode(path).ObjectIndices = sortList;

                foreach (int idx in sortList)
                {
                    // If an index appears under two channels, the later channel overwrites this
                    // mapping.
                    idToTreeForLink[idx] = tree;
                }
            }
        }

        /// <summary>
        /// 指定した2点間の距離の2乗を返します（高速化のために開平を行っていない）
        /// </summary>
        /// <param name="p1">Mid_Pointを用いて求めた重心</param>
        /// <param name="p2">Mid_Pointを用いて求めた重心</param>
        /// <returns></returns>
        private double GetSquareDistance(Point3D p1, Point3D p2)
        {
            // The squared distance keeps the same order as the true distance, which is all a
            // minimum search needs. Example: (0,0,0) and (1,2,2) give 1 + 4 + 4 = 9.
            double w = p1.X - p2.X;
            double h = p1.Y - p2.Y;
            double d = p1.Z - p2.Z;
            return w * w + h * h + d * d;
        }

        /// <summary>
        /// Calculates the score and the relevancy for given image.
        /// </summary>
        /// <param name="src">source floating-point image.</param>
        /// <param name="ml">Machine learning</param>
        /// <returns>newly allocated image of score.</returns>
        /// <exception cref="System.ArgumentException">src is null or not Float32</exception>
        /// <exception cref="AbortedException">throwed when aborted by twice calling Abort method.</exception>
        public IImageData MachineLearning(IImageData src, IMachineLearningClassifier ml)
        {
            // dst matches src in size and image count. If the run is aborted, dst is released
            // before the exception propagates, so the caller never receives a half-filled image.
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                MachineLearning(src, ml, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// Calculates the score and the relevancy for the given image.
        /// </summary>
        /// <param name="src">source floating-point image.</param>
        /// <param name="ml">Machine learning</param>
        /// <param name="dst">destination floating-point image</param>
        /// <exception cref="System.ArgumentException">src/dst is null or not Float32</exception>
        /// <exception cref="AbortedException">throwed when aborted by twice calling Abort method.</exception>
        public void MachineLearning(IImageData src, IMachineLearningClassifier ml, IImageData dst)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (ml == null)
            {
                throw new ArgumentException("Invalid Parameter", "ml");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }
            
            // Both casts require OcvImageData; any other IImageData implementation throws
            // InvalidCastException here. The lambda reads the isStoping field each time it is
            // invoked, so a stop set after Classify starts is still seen.
            ml.Classify(((OcvImageData)src).OImage, ((OcvImageData)dst).OImage, numThread, () => { return isStoping; });
        }

        /// <summary>
        /// Twelve colours in a fixed order; an index past 11 throws ArgumentOutOfRangeException.
        /// </summary>
        private static List<Color> colorList = new List<Color>()
        {
            Colors.LightPink,
            Colors.SpringGreen,
            Colors.Yellow,
            Colors.Aqua,
            Colors.Plum,
            Colors.Khaki,
            Colors.LawnGreen,
            Colors.RoyalBlue,
            Colors.Crimson,
            Colors.DarkGoldenrod,
            Colors.DarkOrchid,
            Colors.DarkSeaGreen
        };

        /// <summary>
        /// Maps a value to one of eight sectors. Keys 2 to 8 test half-open ranges [low, high) of
        /// equal width whose bounds meet end to end. Key 1 takes everything beyond them at both
        /// ends, so every finite value satisfies exactly one function. For example, 0 falls under
        /// key 5 and 2.0 under key 8, while NaN satisfies none.
        /// </summary>
        private static Dictionary<int, Func<double, bool>> sectorFuncDic = new Dictionary<int, Func<double, bool>>()
        {
            { 1, (double val) => { return 2.748893571891069 <= val || -2.748893571891069 > val; } },
            { 8, (double val) => { return 1.9634954084936207 <= val && 2.748893571891069 > val; } },
            { 7, (double val) => { return 1.1780972450961724 <= val && 1.9634954084936207 > val; } },
            { 6, (double val) => { return 0.39269908169872414 <= val && 1.1780972450961724 > val; } },
            { 5, (double val) => { return -0.39269908169872414 <= val && 0.39269908169872414 > val; } },
            { 4, (double val) => { return -1.1780972450961724 <= val && -0.39269908169872414 > val; } },
            { 3, (double val) => { return -1.9634954084936207 <= val && -1.1780972450961724 > val; } },
            { 2, (double val) => { return -2.748893571891069 <= val && -1.9634954084936207 > val; } }
        };

        /// <summary>
        /// The pointer fields can only be read or written in an unsafe context. They stay
        /// meaningful only while the image memory they address is alive.
        /// </summary>
        class BorderParam
        {
            public unsafe byte* imgPtrC;
            public unsafe byte* imgPtrB;
            public unsafe byte* imgPtrT;
            public int x;
            public int y;
            public int z;
            public float distance;
            public bool pending;
        }

        /// <summary>
        /// Holds offset and index tables that are fixed for one image layout. neighbor9 uses
        /// numByte as the step between horizontal neighbours and widthStep as the step between
        /// rows.
        /// </summary>
        class ConstParamInSequentialSkeleton
        {
            public const int C9 = 9;
            public const int C18 = 18;
            public const int H2 = 2;
            public const int S4 = 4;
            public const int SL12 = 12;
            public readonly int widthStep;
            public readonly int numByte;
            public readonly int[] neighbor9;
            public readonly int[] H;
            public readonly int[] S;
            public readonly int[] SL;

            public ConstParamInSequentialSkeleton(int widthStep, int numByte)
            {
                this.widthStep = widthStep;
                this.numByte = numByte;
                // Index 0 is the centre, and indices 1 to 8 step once around it in this order,
                // given as (column, row): (0,+1), (-1,+1), (-1,0), (-1,-1), (0,-1), (+1,-1),
                // (+1,0), (+1,+1).
                this.neighbor9 = new int[] { 0, widthStep, -numByte + widthStep, -numByte, -numByte - widthStep, -widthStep, numByte - widthStep, numByte, numByte + widthStep };
                this.H = new int[] { 0, C18 };
                // Picks the odd entries of neighbor9, which are the four that move along one axis
                // only.
                this.S = new int[] { 1, 3, 5, 7 };
                // The twelve entries run through neighbor9 indices 1 to 8, with 3, 5 and 7
                // repeated, and end again at 1.
                this.SL = new int[] { 1, 2, 3, 3, 4, 5, 5, 6, 7, 7, 8, 1 };
            }
        }

        /// <summary>
        /// Orders points by X, then by Y. Z is ignored, so points that differ only in Z compare
        /// equal.
        /// </summary>
        private class ConvexHullComparison : IComparer<Point3D>
        {
            int IComparer<Point3D>.Compare(Point3D i, Point3D j)
            {
                if( i.X == j.X )
                {
                    return i.Y.CompareTo( j.Y );
                }
                else
                {
                    return i.X.CompareTo( j.X );
                }
            }
        }

        /// <summary>
        /// A three-level histogram of int values. HGcoarse0 counts by bits 16–23, HGcoarse1 counts
        /// by bits 16–23 and 8–15 together, and HGfine marks each full value. Example: 0x123456
        /// increments HGcoarse0[0x12] and HGcoarse1[0x12, 0x34] and sets bit 0x123456. The coarse
        /// levels ignore bits above 23, and every value must lie in 0..bitSize-1 for the BitArray.
        /// HGfine records presence rather than counts, so it agrees with the coarse levels only
        /// while the added values are distinct. Because this is a struct of arrays, copies share
        /// the same arrays.
        /// </summary>
        struct HierarichicalHG
        {
            const int C256 = 256;
            const int XFF = 255;
            public int[] HGcoarse0;
            public int[,] HGcoarse1;
            public BitArray HGfine;

            public HierarichicalHG(int bitSize)
            {
                HGcoarse0 = new int[C256];
                HGcoarse1 = new int[C256, C256];
                HGfine = new BitArray(bitSize);
            }

            /// <summary>
            /// Reads the ints at indices start to end-1, counted from ptr, which is a run along one
            /// row. The run is empty when start &gt;= end.
            /// </summary>
            public unsafe void AddX(byte* ptr, int start, int end)
            {
                int* ptrS = ((int*)ptr) + start;
                int* ptrE = ((int*)ptr) + end;
                for (int* p = ptrS; p < ptrE; ++p)
                {
                    int value = *p;
                    ++HGcoarse0[(value >> 16) & XFF];
                    ++HGcoarse1[(value >> 16) & XFF, (value >> 8) & XFF];
                    HGfine[value] = true;
                }
            }

            /// <summary>
            /// Exact inverse of AddX for the same range; removing values that were never added
            /// drives the counts negative.
            /// </summary>
            public unsafe void SubX(byte* ptr, int start, int end)
            {
                int* ptrS = ((int*)ptr) + start;
                int* ptrE = ((int*)ptr) + end;
                for (int* p = ptrS; p < ptrE; ++p)
                {
                    int value = *p;
                    --HGcoarse0[(value >> 16) & XFF];
                    --HGcoarse1[(value >> 16) & XFF, (value >> 8) & XFF];
                    HGfine[value] = false;
                }
            }

            /// <summary>
            /// Unlike AddX, ptr must already point at the first element, and start and end give
            /// only the count. Each step moves widthStep bytes, to the same column of the next row.
            /// </summary>
            public unsafe void AddY(byte* ptr, int widthStep, int start, int end)
            {
                byte* s = ptr;
                byte* t = s + (end - start)  * widthStep;
                for (byte* p = s; p < t; p += widthStep)
                {
                    int value = *(int*)p;
                    ++HGcoarse0[(value >> 16) & XFF];
                    ++HGcoarse1[(value >> 16) & XFF, (value >> 8) & XFF];
                    HGfine[value] = true;
                }
            }

            /// <summary>
            /// Exact inverse of AddY for the same pointer and range.
            /// </summary>
            public unsafe void SubY(byte* ptr, int widthStep, int start, int end)
            {
                byte* s = ptr;
                byte* t = s + (end - start) * widthStep;
                for (byte* p = s; p < t; p += widthStep)
                {                    
                    int value = *(int*)p;
                    --HGcoarse0[(value >> 16) & XFF];
                    --HGcoarse1[(value >> 16) & XFF, (value >> 8) & XFF];
                    HGfine[value] = false;
                }
            }
        }

        /// <summary>
        /// 線分に隣接する接合点の関係を記録したテーブル
        /// </summary>
        private class SegmentvsJuncPointTable
        {
            /// <summary>
            /// 接合点から見た情報
            /// </summary>
            public Dictionary<JuncPoint, JuncPointInfo> PointInfo = new Dictionary<JuncPoint, JuncPointInfo>();

            /// <summary>
            /// 線分から見た情報
            /// </summary>
            public Dictionary<uint, SegmentInfo> SegInfo = new Dictionary<uint, SegmentInfo>() { { 0, new SegmentInfo() { PointList = new List<JuncPoint>(0), IsLabel = true, IsInQueue = false } } };

            /// <summary>
            /// 接合点
            /// </summary>
            public class JuncPoint
            {
                /// <summary>
                /// JuncPoint is a class with no equality of its own, so PointInfo compares its keys
                /// by reference. Two instances with equal coordinates are therefore separate keys.
                /// </summary>
                public int x;
                public int y;
                public int z;
            }

            /// <summary>
            /// 接合点から見た情報
            /// </summary>
            public class JuncPointInfo
            {
                /// <summary>
                /// Has room for six segment labels per point. Unused slots stay 0, which is the
                /// label SegInfo is seeded with.
                /// </summary>
                public uint[] SegLabel = new uint[6];
            }

            /// <summary>
            /// 線分から見た情報
            /// </summary>
            public class SegmentInfo
            {
                public List<JuncPoint> PointList;
                public bool IsLabel;
                public bool IsInQueue;
            }

            /// <summary>
            /// 線分のリストに要素を追加する
            /// </summary>
            /// <param name="label">線分ラベル</param>
            /// <param name="jp">接合点</param>
            public void AddSegInfo(uint label, JuncPoint jp)
            {
                // An existing label gains another point, while a new label starts with this point
                // alone and IsLabel false. Label 0 is pre-seeded with an empty list and IsLabel
                // true, so adding to label 0 only appends.
                if (SegInfo.ContainsKey(label))
                {
                    SegInfo[label].PointList.Add(jp);
                }
                else
                {
                    SegInfo[label] = new SegmentInfo() { PointList = new List<JuncPoint>(2) { jp }, IsLabel = false, IsInQueue = false };
                }
            }
        }

        /// <summary>
        /// 6連結ラベリングをするときに使うテーブル
        /// </summary>
        private class LabelingSixConnectedTable
        {
            /// <summary>
            /// RepLabel maps every label to its representative. LinkLabel maps each representative
            /// to all the labels it stands for, itself included. Label 0 starts as a group of its
            /// own.
            /// </summary>
            public Dictionary<uint, uint> RepLabel = new Dictionary<uint, uint>() { { 0, 0 } };
            public Dictionary<uint, List<uint>> LinkLabel = new Dictionary<uint, List<uint>>() { { 0, new List<uint>() { 0 } } };

            /// <summary>
            /// 辞書に新しいラベルを追加する
            /// </summary>
            /// <param name="label">ラベル</param>
            public void Add(uint label)
            {
                // Adding an existing label makes it a group of its own again, without removing it
                // from its former group's list.
                RepLabel[label] = label;
                LinkLabel[label] = new List<uint>() { label };
            }

            /// <summary>
            /// 代表ラベル(同じ領域内の値が等しいラベル)を比較して、大きい方を小さい方に対応させて消す
            /// </summary>
            /// <param name="label1">ラベル名</param>
            /// <param name="label2">ラベル名</param>
            public void Update(uint label1, uint label2)
            {
                // Equal labels, or labels that already share a representative, change nothing.
                // Both labels must have been added first, or the lookups throw
                // KeyNotFoundException.
                if (label1 != label2)
                {
                    //代表ラベルを獲得
                    uint repLabel1 = RepLabel[label1];
                    uint repLabel2 = RepLabel[label2];

                    //result < 0 --> repLabel1 < repLabel2
                    //result = 0 --> repLabel1 == repLabel2
                    //result > 0 --> repLabel1 > repLabel2
                    int result = repLabel1.CompareTo(repLabel2);
                    if(result != 0)
                    {
                        //result > 0 --> rep1 < rep2に入れ替え
                        if (result > 0)
                        {
                            // After the swap, repLabel1 is the smaller, so the smaller
                            // representative always survives.
                            uint rep1t = repLabel1;
                            repLabel1 = repLabel2;
                            repLabel2 = rep1t;
                        }

                        //大きい方の代表ラベルに所属している要素のリストを獲得
                        List<uint> linkLabel = LinkLabel[repLabel2];

                        //反映
                        for (int i = 0; i < linkLabel.Count; i++)
                        {
                            // Example: groups {1} and {3,4} merged by Update(4, 1). Labels 3 and 4
                            // get representative 1, LinkLabel[1] becomes [1, 3, 4], and key 3 is
                            // removed. Moving whole member lists keeps every lookup one step deep.
                            RepLabel[linkLabel[i]] = repLabel1;
                        }
                        LinkLabel[repLabel1].AddRange(linkLabel);
                        LinkLabel.Remove(repLabel2);
                    }
                }
            }

            /// <summary>
            /// 代表ラベルを連番に整え直す
            /// </summary>
            public void AlignRepLabel()
            {
                //ラベル名がソートされた状態のLinkLabel
                SortedList<uint, List<uint>> Sorted = new SortedList<uint, List<uint>>(LinkLabel);

                //代表ラベルを連番に整える
                //0番要素を除外
                //RepLabelの大きさ+1=Sorted(SortedList)の大きさ
                //RepLabel [0,1,2,3,4,4,6] --> 7個
                //Sorted { 0,1,2,3,4,6 } --> 6個
                //ChannelPointSet {0,1,2,3,4(4,5),6}
                //knitLabel大きさ7のlistを大きさ6に縮める
                for (int i = 0; i < Sorted.Count; i++)
                {
                    // Representatives are renumbered by rank: with representatives {0, 1, 2, 5},
                    // the members of 5 get 3. Label 0, being the smallest, keeps 0.
                    List<uint> linkLabelList = Sorted.Values[i];
                    //代表ラベルを一層ごとに報告する
                    for (int j = 0; j < linkLabelList.Count; j++)
                    {
                        //ラベル名:linkLabelList[j] に登録される値をｊで決める
                        RepLabel[linkLabelList[j]] = (uint)i;
                    }
                    // Member lists are emptied, so after alignment RepLabel alone holds the
                    // result.
                    LinkLabel[Sorted.Keys[i]].Clear(); //リンクを切る
                }
            }
        }

        /// <summary>
        /// 正方格子の二次元画像において， 一点とみなされた独立成分のシードと最も近い背景画素の座標群を保持する
        /// </summary>
        private struct ClosestBackgroundPoint
        {
            public int x;
            public int y;
            public int z;
        }

        /// <summary>
        /// スケルトン除去のパラメータ
        /// </summary>
        private struct SkeletonPruningParam
        {
            /// <summary>
            /// 正方格子の二次元画像において， 一点とみなされた独立成分のシードと最も近い背景画素の座標群を保持する
            /// </summary>
            public ClosestBackgroundPoint[,,] closestPoint;

            /// <summary>
            /// 独立成分の重心点のx座標
            /// </summary>
            public float coX;

            /// <summary>
            /// 独立成分の重心点のy座標
            /// </summary>
            public float coY;

            /// <summary>
            /// 独立成分の重心点のz座標
            /// </summary>
            public float coZ;

            /// <summary>
            /// 重心との距離
            /// </summary>
            public float cd;
        }

        /// <summary>
        /// LUTカメラ位置ベースの凸包候補探索用管理構造
        /// </summary>
        struct StackInfo
        {
            /// <summary>
            /// 管理対象インデックス
            /// </summary>
            public int index;
            /// <summary>
            /// 距離
            /// </summary>
            public float dist;
            /// <summary>
            /// 目標値
            /// </summary>
            public float point;
        }

        class MinRect
        {
            public int MinX;
            public int MaxX;
            public int MinY;
            public int MaxY;

            public MinRect(int minX, int maxX, int minY, int maxY)
            {
                MinX = minX;
                MaxX = maxX;
                MinY = minY;
                MaxY = maxY;
            }

        }
        struct HoleInfo : IComparable<HoleInfo>
        {
            public readonly LabelInfo labelInfo;
            public readonly int holeID;
            public readonly int minX, maxX;
            public readonly int minY, maxY;
            public readonly int width, height;
            public readonly int holeArea;
            /// <summary>
            /// Bounds are inclusive, so minX 2 and maxX 5 give width 4. holeArea is the area of the
            /// bounding box, not a pixel count.
            /// </summary>
            public HoleInfo(LabelInfo label, int holeID, int minX, int maxX, int minY, int maxY)
            {
                labelInfo = label;
                this.holeID = holeID;
                this.minX = minX;
                this.maxX = maxX;
                this.minY = minY;
                this.maxY = maxY;
                this.width  = maxX - minX + 1;
                this.height = maxY - minY + 1;
                this.holeArea = this.width * this.height;
            }
            public int CompareTo(HoleInfo other)
            {
                // Sorting with this comparison orders holes by ascending bounding-box area.
                return this.holeArea - other.holeArea;
            }

        }

        /// <summary>
        /// ピクセルのラベルベクトルを取得するときの，集合の種類
        /// </summary>
        private enum Polytope
        {
            /// <summary>
            /// 頂点
            /// </summary>
            Vertex,
            /// <summary>
            ///6近傍のx方向の辺
            /// </summary>
            EdgeX,
            /// <summary>
            /// 6近傍のy方向の辺
            /// </summary>
            EdgeY,
            /// <summary>
            ///6近傍のz方向の辺
            /// </summary>
            EdgeZ,
            /// <summary>
            ///6近傍のxy平面の辺で構成された領域
            /// </summary>
            FaceXY,
            /// <summary>
            ///6近傍のxz平面の辺で構成された領域
            /// </summary>
            FaceXZ,
            /// <summary>
            ///6近傍のyz平面の辺で構成された領域
            /// </summary>
            FaceYZ,
            /// <summary>
            ///6近傍のxyz空間の辺で構成された領域
            /// </summary>
            Cell
        }
        private enum BorderTypeVertex
        {
            Center
        }
        private enum BorderTypeEdgeX
        {
            Center,
            Left,
            Right
        }
        private enum BorderTypeEdgeY
        {
            Center,
            Up,
            Down
        }
        private enum BorderTypeEdgeZ
        {
            Center,
            Bottom,
            Top
        }
        /// <summary>
        /// Value = x + 3·y, where x is 0 centre, 1 Left or 2 Right, and y is 0, 1 Up or 2 Down; for
        /// example, RightDown = 2 + 6 = 8. The XZ and YZ enums use the same digits for their own
        /// axes, with Bottom 1 and Top 2.
        /// </summary>
        private enum BorderTypeFaceXY
        {
            Center,
            Left,
            Right,
            CenterUp,
            LeftUp,
            RightUp,
            CenterDown,
            LeftDown,
            RightDown
        }
        private enum BorderTypeFaceXZ
        {
            Center,
            Left,
            Right,
            CenterBottom,
            LeftBottom,
            RightBottom,
            CenterTop,
            LeftTop,
            RightTop
        }
        private enum BorderTypeFaceYZ
        {
            Center,
            Up,
            Down,
            CenterBottom,
            UpBottom,
            DownBottom,
            CenterTop,
            UpTop,
            DownTop
        }
        /// <summary>
        /// Value = x + 3·y + 9·z, where x is 0 centre, 1 Left or 2 Right; y is 0, 1 Up or 2 Down;
        /// and z is 0, 1 Bottom or 2 Top. For example, RightDownTop = 2 + 6 + 18 = 26.
        /// </summary>
        private enum BorderTypeCell
        {
            Center,
            Left,
            Right,
            CenterUp,
            LeftUp,
            RightUp,
            CenterDown,
            LeftDown,
            RightDown,
            CenterBottom,
            LeftBottom,
            RightBottom,
            CenterUpBottom,
            LeftUpBottom,
            RightUpBottom,
            CenterDownBottom,
            LeftDownBottom,
            RightDownBottom,
            CenterTop,
            LeftTop,
            RightTop,
            CenterUpTop,
            LeftUpTop,
            RightUpTop,
            CenterDownTop,
            LeftDownTop,
            RightDownTop
        }

        struct ImageValue
        {
            public int x;
            public int y;
            public float value;
        }

        /// <summary>
        /// Corresponds to Appendix.3. of Flood-Filling Algorithms Extended by Hash-Consing.
        /// </summary>
        enum OperationTypeOfExpandRegion3D
        {
            ///<summary>Corresponds to Appendix.3.(a) of Flood-Filling Algorithms Extended by Hash-Consing.</summary>
            Original,
            ///<summary>Corresponds to Appendix.3.(b) of Flood-Filling Algorithms Extended by Hash-Consing.</summary>
            Or,
        }

        /// <summary>
        /// 6 neighbor.
        /// </summary>
        enum SixNeighbor
        {
            /// <summary>
            /// Values 0 to 5 are distinct and can index six-element arrays. The aliases below add
            /// no new values, so Up and Forward, or Down and Backward, cannot be told apart at run
            /// time.
            /// </summary>
            Bottom = 0,
            Up = 1,
            Left = 2,
            Right = 3,
            Down = 4,
            Top = 5,
            // Forward and Backward are the Z neighbours that the six-neighbour tables name.
            Forward = Up,
            Backward = Down,
        }

        /// <summary>
        /// Border code of a voxel, as SetBorderType* writes it and GetSixNeighborList reads it: which
        /// sides lie on the image border (Forward: first slice, Backward: last slice).
        /// </summary>
        enum BorderType
        {
            /// <summary>
            /// Same digit scheme: value = x + 3·y + 9·z, where x is 1 Left or 2 Right, y is 1 Top
            /// or 2 Bottom, and z is 1 Forward or 2 Backward. For example, RightBottomBackward = 2
            /// + 6 + 18 = 26.
            /// </summary>
            Inside = 0, Left = 1, Right = 2, Top = 3, TopLeft = 4, TopRight = 5, Bottom = 6, BottomLeft = 7, BottomRight = 8,
            Forward = 9, LeftForward = 10, RightForward = 11, TopForward = 12, LeftTopForward = 13, RightTopForward = 14,
            BottomForward = 15, LeftBottomForward = 16, RightBottomForward = 17,
            Backward = 18, LeftBackward = 19, RightBackward = 20, TopBackward = 21, LeftTopBackward = 22, RightTopBackward = 23,
            BottomBackward = 24, LeftBottomBackward = 25, RightBottomBackward = 26,
        }

        /// <summary>
        /// Set the class with which the counter of the tuple when performing a hash consing.
        /// </summary>
        class CandidateComparer : IEqualityComparer<Tuple<int, int>>
        {
            /// <summary>
            /// Two tuples are equal only when both items match.
            /// </summary>
            public bool Equals(Tuple<int, int> x, Tuple<int, int> y)
            {
                if (x.Item1.Equals(y.Item1))
                    return x.Item2.Equals(y.Item2);
                return false;
            }

            public int GetHashCode(Tuple<int, int> obj)
            {
                // Equal tuples give equal hashes, as the equality above requires. Example: (1, 4)
                // gives (1 << 22) ^ 1 = 4194305. Item2 values that differ only in their low two
                // bits hash alike but still compare unequal.
                return (obj.Item1 << 22) ^ (obj.Item2 >> 2);                
            }		
        }

    }
}
