using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Welbetor.LS.PFAnalysis.Region
{
    /// <summary>
    /// Part of SubNode
    /// </summary>
    public class SubNode : INode
    {
        /// <summary>
        /// This is written ahead of each child record, and readers dispatch on it, so it must
        /// differ from every other node type's key.
        /// </summary>
        public const int Node_Type_Key = 2;

        #region Constructor
        /// <summary>
        /// SubNode 생성자.
        /// </summary>
        /// <param name="infoKey">노드 키</param>
        /// <param name="tree">현재 노드가 속한 링크 트리</param>
        public SubNode(int infoKey, LinkTree tree)
        {
            this.infoKey = infoKey;
            this.tree = tree;
        }

        internal SubNode()
        {

        }
        #endregion

        #region Properties

        public int NodeTypeKey
        {
            get { return SubNode.Node_Type_Key; }
        }

        /// <summary>
        /// Feature Data ID에 대한 여러값. 현 버전에서는 1:1 관련관계만 가능하다. 
        /// </summary>
        public List<long> FeatureDataIndices
        {
            get { return featureDataIndices; }
            set { featureDataIndices = value; }
        }

        /// <summary>
        /// Node 키
        /// </summary>
        private int infoKey;
        public int InfoKey
        {
            get { return infoKey; }
            set { infoKey = value; }
        }

        /// <summary>
        /// Object ID에 대한 여러값. 현 버전에서는 1:1 관계만 가능하다.
        /// </summary>
        public List<int> ObjectIndices
        {
            get { return objectIndices; }
            set { objectIndices = value; }
        }

        /// <summary>
        /// Unique ID에 대한 여러값. 현 버전에서는 1:1 관계만 가능하다.
        /// </summary>
        public List<long> UniqueIndices
        {
            get { return uniqueIndices; }
            set { uniqueIndices = value; }
        }

        /// <summary>
        /// 현재 노드가 속한 링크 트리.
        /// </summary>
        private LinkTree tree;
        public LinkTree Tree
        {
            get { return tree; }
            set { tree = value; }
        }

        /// <summary>
        /// 상위 노드 reference.
        /// </summary>
        private INode parent;
        public INode Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// 현재 노드의 하위 노드 레퍼런스.
        /// </summary>
        private List<INode> children = new List<INode>();
        public List<INode> Children
        {
            get { return children; }
            set { children = value; }
        }

        /// <summary>
        /// 1 : 1
        /// </summary>
        public RelationshipType Relationship { get { return RelationshipType.OneToOne; } }

        /// <summary>
        /// 현재 연결된 정보가 갖는 Feature data ID. null인 경우, Node가 leaf가 아닌 상황 등..
        /// </summary>
        public long? FeatureDataID
        {
            get
            {
                if (featureDataIndices.Count == 0)
                {
                    return null;
                }

                return featureDataIndices[0];
            }
            set
            {
                // Setting null empties the list, and setting a value fills or overwrites slot 0.
                // Through these setters the list holds at most one item, and the getter reads only
                // the first.
                if (value == null)
                {
                    featureDataIndices.Clear();
                }
                else
                {
                    if (featureDataIndices.Count == 0)
                    {
                        featureDataIndices.Add((long)value);
                    }
                    else
                    {
                        featureDataIndices[0] = (long)value;
                    }
                }
            }
        }

        /// <summary>
        /// Object ID에 대한 Feature Data ID. null인 경우, Node가 leaf가 아닌 상황 등..
        /// </summary>
        public int? ObjectID
        {
            get
            {
                if (objectIndices.Count == 0)
                {
                    return null;
                }

                return objectIndices[0];
            }
            set
            {
                if (value == null)
                {
                    objectIndices.Clear();
                }
                else
                {
                    if (objectIndices.Count == 0)
                    {
                        objectIndices.Add((int)value);
                    }
                    else
                    {
                        objectIndices[0] = (int)value;
                    }
                }
            }
        }

        /// <summary>
        /// Unique ID에 대한 Feature Data ID. null인 경우, Node가 leaf가 아닌 상황 등..
        /// </summary>
        public long? UniqueID
        {
            get
            {
                if (uniqueIndices.Count == 0)
                {
                    return null;
                }

                return uniqueIndices[0];
            }
            set
            {
                if (value == null)
                {
                    uniqueIndices.Clear();
                }
                else
                {
                    if (uniqueIndices.Count == 0)
                    {
                        uniqueIndices.Add((long)value);
                    }
                    else
                    {
                        uniqueIndices[0] = (long)value;
                    }

                }
            }
        }

        private List<long> featureDataIndices = new List<long>(1);

        private List<int> objectIndices = new List<int>(1);

        private List<long> uniqueIndices = new List<long>(1);
        #endregion

        #region Methods

        /// <summary>
        /// Index 목록으로 특정되는 Node 인스턴스를 탐색해 반환함.
        /// </summary>
        /// <param name="path">List. 현재 노드로부터 상위 노드만큼 0초과. Count-1 미만 범위가 정상, children 목록에서 각 노드가 위치한 인덱스를 순서대로 정보로 갖고 있어 야함.
        /// leaf 가 아닌 다른 Node가 받아서 처리하는 경우, 연결된 children 하위의 Node가 노드를 반환.</param>
        /// <param name="index">List에서 참고중인 index. Count-1보다 작은 0이상 범위가 정상.</param>
        /// <returns>idx 인덱스가 path.Count가 도달한 경우, Node 인스턴스 반환</returns>
        public INode GetNode(List<int> path, int index = 0)
        {
            // path holds child indices starting from this node, and index is the position already
            // consumed. For example, path [2,0] returns Children[2].Children[0]. A negative or
            // out-of-range index returns null, and an empty path returns this node.
            if (index == path.Count)
            {
                return this;
            }
            if (path[index] > -1 && Children.Count > path[index])
            {
                return this.Children[path[index]].GetNode(path, index + 1);
            }

            return null;
        }

        /// <summary>
        /// 현재 노드의 구조만 완전 Clone.
        /// </summary>
        /// <param name="tree"></param>
        /// <returns></returns>
        public INode CloneStructure(LinkTree tree)
        {
            // Only the key and the child structure are copied. The ID lists are not, so the
            // clone's FeatureDataID, ObjectID and UniqueID are null. The clone's own Parent is
            // left unset for the caller.
            SubNode newCopy = new SubNode()
            {
                infoKey = infoKey,
                tree = tree
            };

            foreach (var child in children)
            {
                var copyChild = child.CloneStructure(tree);
                copyChild.Parent = newCopy;
                newCopy.children.Add(copyChild);
            }

            return newCopy;
        }

        /// <summary>
        /// 최상위 노드부터 현재 노드까지의 인덱스 경로를 nodePath에 기록함. 하위 노드도 재귀적으로 기록한다.
        /// </summary>
        /// <param name="nodePath"></param>
        public void SetNodePath(ref Dictionary<int, List<int>> nodePath)
        {
            // The parent's path must already be in the dictionary, so this is called from the top
            // node down. A duplicate infoKey makes Dictionary.Add throw. A child's entry is its
            // parent's path plus the child's position among its siblings, found with IndexOf.
            if (parent == null)
            {
                nodePath.Add(infoKey, new List<int>());
            }
            else
            {
                var path = new List<int>(nodePath[parent.InfoKey]);
                path.Add(parent.Children.IndexOf(this));
                nodePath.Add(infoKey, path);
            }

            foreach (var child in children)
            {
                child.SetNodePath(ref nodePath);
            }
        }

        public override string ToString()
        {
            return "Key:" + infoKey + ", ID:" + ObjectID + ", UID:" + UniqueID + ", F:" + FeatureDataID;
        }

        /// <summary>
        /// 바이너리 스트림에서 SubNode 인스턴스 생성
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="encoding"></param>
        /// <param name="tree"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        internal static SubNode GetInstanceFromBinary(Stream stream, Encoding encoding, LinkTree tree, INode parent)
        {
            SubNode newNode = new SubNode()
            {
                Tree = tree,
                Parent = parent
            };

            // leaveOpen is true, so disposing the reader leaves the stream open for the caller and
            // for child nodes reading the same stream. The field order must match SetStream: key,
            // then a flag and value for each optional ID, then the child count and each child.
            BinaryReader reader = new BinaryReader(stream, encoding, true);
            newNode.infoKey = reader.ReadInt32();
            if (reader.ReadBoolean())
            {
                newNode.FeatureDataID = reader.ReadInt64();
            }
            if (reader.ReadBoolean())
            {
                newNode.ObjectID = reader.ReadInt32();
            }
            if (reader.ReadBoolean())
            {
                newNode.UniqueID = reader.ReadInt64();
            }

            var len = reader.ReadInt32();
            for (int i = 0; i < len; i++)
            {
                // Each child record is preceded by its Int32 type key, which decides which node
                // type RootNode.GetNodeInstance builds. Children are added in stream order, which
                // keeps the index paths used by GetNode.
                var node = RootNode.GetNodeInstance(reader.ReadInt32(), stream, encoding, tree, newNode);
                newNode.children.Add(node);
            }

            reader.Dispose();
            return newNode;
        }

        /// <summary>
        /// The layout is Int32 key; a 1-byte flag plus Int64 FeatureDataID; a 1-byte flag plus
        /// Int32 ObjectID; a 1-byte flag plus Int64 UniqueID; Int32 child count; then per child an
        /// Int32 type key followed by the child's own record.
        /// </summary>
        public void SetStream(Stream stream, Encoding encoding)
        {
            BinaryWriter writer = new BinaryWriter(stream, encoding, true);
            writer.Write(BitConverter.GetBytes(infoKey));

            writer.Write(BitConverter.GetBytes(FeatureDataID != null));
            if (FeatureDataID != null)
            {
                writer.Write(BitConverter.GetBytes((long)FeatureDataID));
            }

            writer.Write(BitConverter.GetBytes(ObjectID != null));
            if (ObjectID != null)
            {
                writer.Write(BitConverter.GetBytes((int)ObjectID));
            }

            writer.Write(BitConverter.GetBytes(UniqueID != null));
            if (UniqueID != null)
            {
                writer.Write(BitConverter.GetBytes((long)UniqueID));
            }

            writer.Write(BitConverter.GetBytes(children.Count));
            foreach (var child in children)
            {
                writer.Write(BitConverter.GetBytes(child.NodeTypeKey));
                child.SetStream(stream, encoding);
            }
            // The writer is flushed before disposing. Because of leaveOpen, the stream stays open
            // for the next writes.
            writer.Flush();
            writer.Dispose();
        }

        #endregion
    }

    #region Signature value structs.

    /// <summary>
    /// Z + 라벨 조합
    /// </summary>
    [Serializable]
    public struct LabelInfo : IComparable<LabelInfo>, IEquatable<LabelInfo>
    {
        public readonly int Z;
        public readonly uint Label2D;

        public LabelInfo(int z, uint label)
        {
            this.Z = z;
            this.Label2D = label;
        }

        /// <summary>
        /// Ordering is by Z first, then by Label2D.
        /// </summary>
        public int CompareTo(LabelInfo other)
        {
            if (Z.CompareTo(other.Z) != 0)
            {
                return Z.CompareTo(other.Z);
            }
            else
            {
                return Label2D.CompareTo(other.Label2D);
            }
        }

        public bool Equals(LabelInfo other)
        {
            return (Z.Equals(other.Z) && Label2D.Equals(other.Label2D));
        }

        public override int GetHashCode()
        {
            // For example, Z=1 and Label2D=5 gives 4194304 ^ 5 = 4194309. Z values that differ
            // only above bit 9 shift past the int and collide.
            return Z << 22 ^ Label2D.GetHashCode();
        }

        /// <summary>
        /// Z is written as 4 bytes, then Label2D as 4 bytes, matching the read order in
        /// GetInstanceFromStream.
        /// </summary>
        public void SetStream(BinaryWriter writer)
        {
            writer.Write(BitConverter.GetBytes(this.Z));
            writer.Write(BitConverter.GetBytes(this.Label2D));
        }

        public static LabelInfo GetInstanceFromStream(BinaryReader reader)
        {
            return new LabelInfo(reader.ReadInt32(), reader.ReadUInt32());
        }
    }

    /// <summary>
    /// 3 index Point 표현.. 이미지 이를테면 X,Y,Z표현을 위해 사용됨.
    /// </summary>
    public struct PointInt3D : IEquatable<PointInt3D>
    {
        public int X;

        public int Y;

        public int Z;

        /// <summary>
        /// This is 12 bytes for three ints.
        /// </summary>
        public static unsafe int Sizeof()
        {
            return sizeof(PointInt3D);
        }

        public override string ToString()
        {
            return "X:" + X + ", Y:" + Y + ", Z:" + Z;
        }

        public override int GetHashCode()
        {
            // XOR ignores order, so (1,2,3) and (2,1,3) share a hash. Only Equals tells them
            // apart.
            return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            //타입을 채크한다.
            return (obj is PointInt3D) && Equals((PointInt3D)obj);
        }

        public bool Equals(PointInt3D other)
        {
            return this.X == other.X && this.Y == other.Y && this.Z == other.Z;
        }
    }

    /// <summary>
    /// 2 index Point 표현.. 이미지 표현을 위해 사용됨.
    /// </summary>
    public struct PointInt : IEquatable<PointInt>
    {
        public int X;

        public int Y;

        public static unsafe int Sizeof()
        {
            return sizeof(PointInt);
        }

        public override string ToString()
        {
            return "X:" + X + ", Y:" + Y;
        }

        public override int GetHashCode()
        {
            // Swapped coordinates such as (1,2) and (2,1) share a hash.
            return X.GetHashCode() ^ Y.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            //타입을 채크한다.
            return (obj is PointInt) && Equals((PointInt)obj);
        }

        public bool Equals(PointInt other)
        {
            return this.X == other.X && this.Y == other.Y;
        }
    }


    #endregion

    #region Label Image 생성기 관련
    /// <summary>
    /// 이미지 생성에 사용하는 msvcrt 라이브러리 이용 코드와
    /// 레이블 이미지의 이미지창에 렌더링하는 도우미 정적 메서드 제공.
    /// </summary>
    public class RegionImageCreator
    {
        /// <summary>
        /// These are C runtime calls with cdecl. The byte count is an int, so one call covers at
        /// most int.MaxValue bytes.
        /// </summary>
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr memset(IntPtr dest, int c, int byteCount);

        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void memmove(IntPtr distination, IntPtr source, int length);

        #region YRegions 확장

        /// <summary>
        /// 코어에서 사용하는 표준 레이블 이미지. 팬텀중에서 3D 뷰 기능에서 레이블 이미지를 모두 초기화할 때 사용함. 인덱스는 1부터, 0은 배경으로 간주.
        /// 특징은 대상 이미지 전체를 0으로 초기화를 먼저(어차피 안쓰인 배경엔 이 이미지 때문에 데이터가 쓸 필요가 없다. 이 방식을 권함), 
        /// 영역의 유닛들에 라벨을 그릴 때, 겹치는 유닛이라면 마지막으로 그려지는 라벨로 덮어 씌워지는 방식이다.
        /// </summary>
        /// <param name="target">원본 Region</param>
        /// <param name="image">IntPtr 형식으로 이미지 데이터를 복사함. BitmapSource, System.Drawing.Bitmap, Form에서 쓰던 WriteableBitmap에서 인스턴스로 전달될 수 있음</param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="stride"></param>
        /// <param name="z"></param>
        /// <param name="strokeThickness"></param>
        /// <param name="isFill"></param>
        public static void YRegionsToLabelImagePointer(YRegions target, IntPtr image, int width, int height, int stride, int z = 1, int strokeThickness = 1, bool isFill = true)
        {
            // The whole buffer, including row padding, is zeroed first, so any pixel no region
            // covers stays 0 as background.
            memset(image, 0, height * stride);
            Func<YRegions, int, uint> paintFunction = (regions, regionIndex) =>
            {
                // Labels are ObjectID + 1, so ObjectID 0 becomes label 1 and 0 stays free for
                // background. For example, ObjectID 4 is written as 5.
                return regions[regionIndex].ObjectID + 1;
            };

            ToBitmapPointer_Main(target, image, height, stride, paintFunction, z, strokeThickness, isFill);
        }

        /// <summary>
        /// 코어에서 사용하는 이진 표준 이미지. 각 유닛의 배경 흑백화.
        /// </summary>
        /// <param name="target">원본 Region</param>
        /// <param name="image">IntPtr 형식으로 이미지 데이터를 복사함. BitmapSource, System.Drawing.Bitmap, Form에서 쓰던 WriteableBitmap에서 인스턴스로 전달될 수 있음</param>
        /// <param name="width">target 이미지의 너비</param>
        /// <param name="height">target 이미지의 높이</param>
        /// <param name="stride">target 이미지의 스트라이드</param>
        /// <param name="z"></param>
        /// <param name="strokeThickness"></param>
        /// <param name="isFill"></param>
        public static void YRegionsToBinaryPointer(YRegions target, IntPtr image, int width, int height, int stride, IntPtr maskImage, int maskStride, byte maskingVal = 254, int z = 1, int strokeThickness = 1, bool isFill = true)
        {
            // Every painted pixel gets 1 unless the mask replaces it with maskingVal.
            memset(image, 0, height * stride);

            Func<YRegions, int, byte> paintFunction = (regions, regionIndex) =>
            {
                return 1;
            };

            ToBinaryPointer_Main(target, image, height, stride, paintFunction, maskImage, maskStride, maskingVal, z, strokeThickness, isFill);
        }

        #endregion

        #region LinkTrees 확장
        /// <summary>
        /// 코어에서 사용하는 표준 레이블 이미지. 팬텀중에서 3D 뷰 기능에서 레이블 이미지를 모두 초기화할 때 사용함.
        /// 특징은 대상 이미지 전체를 0으로 초기화를 먼저(어차피 안쓰인 배경엔 이 이미지 때문에 데이터가 쓸 필요가 없다. 이 방식을 권함), 
        /// 영역의 유닛들에 라벨을 그릴 때, 겹치는 유닛이라면 마지막으로 그려지는 라벨로 덮어 씌워지는 방식이다.
        /// </summary>
        /// <param name="targetInfoList">대상 링크 트리와 링크 정보 목록</param>
        /// <param name="image">IntPtr 형식으로 이미지 데이터를 복사함. BitmapSource, System.Drawing.Bitmap, Form에서 쓰던 WriteableBitmap에서 인스턴스로 전달될 수 있음</param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="stride"></param>
        /// <param name="z"></param>
        /// <param name="strokeThickness"></param>
        /// <param name="isFill"></param>
        public static void LinkTreesToLabelImagePointer(IEnumerable<Tuple<LinkTrees, LinkNodeInfo>> targetInfoList, IntPtr image, int width, int height, int stride, IEnumerable<YRegions> regionsList, int z = 1, int strokeThickness = 1, bool isFill = true)
        {
            memset(image, 0, height * stride);

            foreach (var target in targetInfoList)
            {
                // Targets are painted one after another, so where they overlap, a later target in
                // the list overwrites an earlier one. An object ID with no node in the link
                // dictionary returns 0, and that region is skipped.
                Func<YRegions, int, UInt32> paintFunction = (region, regionIndex) =>
                {
                    var currObjID = (int)region[regionIndex].ObjectID;
                    //지정한 Link 정보에 대한 트리에서 대응하는 노드를 찾음
                    var dic = target.Item1.TreeFromNodeIDDic[target.Item2.LinkName];
                    if (dic.ContainsKey(currObjID))
                    {
                        // The written label is the linked node's ObjectID + 1, not the source
                        // region's own ID.
                        return (uint)(dic[currObjID].ObjectID + 1);
                    }

                    return 0;
                };

                //현재 링크 정보의 원본 오브젝트에 해당하는 Regions를 찾음.
                var targetRegions = regionsList.SingleOrDefault(item => item.ObjectName == target.Item2.SourceObject);
                if (targetRegions != null)
                {
                    if (targetRegions.Count != 0)
                    {
                        ToBitmapPointer_Main(targetRegions, image, height, stride, paintFunction, z, strokeThickness, isFill);
                    }
                }
            }
        }

        /// <summary>
        /// 코어에서 사용하는 이진 표준 이미지. 각 유닛의 배경 흑백화.
        /// </summary>
        /// <param name="targetNode">대상 링크 트리, 링크 정보, 기록할 인덱스 값 목록</param>
        /// <param name="image">IntPtr 형식으로 이미지 데이터를 복사함. BitmapSource, System.Drawing.Bitmap, Form에서 쓰던 WriteableBitmap에서 인스턴스로 전달될 수 있음</param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="stride"></param>
        /// <param name="z"></param>
        /// <param name="strokeThickness"></param>
        /// <param name="isFill"></param>
        /// <param name="isPaintLinkOrderFromChildToParent">true이면 목록의 마지막 항목부터 역순으로 그림</param>
        public static void LinkTreesToBinaryPointer(List<Tuple<LinkTrees, LinkNodeInfo, byte>> targetNode, IntPtr image, int width, int height, int stride, IEnumerable<YRegions> regionsList, IntPtr maskImage, int maskStride, byte maskingVal = 254, int z = 1, int strokeThickness = 1, bool isFill = true, bool isPaintLinkOrderFromChildToParent = true)
        {
            memset(image, 0, height * stride);

            // By default the list is painted from its last item to its first, so in overlaps the
            // first items in the list win.
            IEnumerable<int> paintOrder = Enumerable.Range(0, targetNode.Count);
            if (isPaintLinkOrderFromChildToParent)
            {
                paintOrder = paintOrder.Reverse();
            }

            foreach (var nodeIndex in paintOrder)
            {
                var node = targetNode[nodeIndex];

                //std규칙에 1~9 Object ID고, 0이 배경이다.
                byte indexVal = node.Item3;

                Func<YRegions, int, byte> paintFunction = (region, regionIndex) =>
                {
                    return indexVal;
                };

                // An empty region set needs no check here, because ToBinaryPointer_Main returns on
                // zero regions.
                var targetRegions = regionsList.SingleOrDefault(item => item.ObjectName == node.Item2.SourceObject);
                if (targetRegions != null)
                {
                    ToBinaryPointer_Main(targetRegions, image, height, stride, paintFunction, maskImage, maskStride, maskingVal, z, strokeThickness, isFill);
                }
            }
        }

        #endregion

        /// <summary>
        /// Pixels are 32-bit, and stride is in bytes. Regions are painted on parallel partitions,
        /// so this method sets no painting order between regions. An id of 0 leaves the region's
        /// pixels untouched, so anything already in the buffer stays.
        /// </summary>
        internal static unsafe void ToBitmapPointer_Main(YRegions regions, IntPtr image, int height, int stride, Func<YRegions, int, uint> getIDFunc, int z = 1, int strokeThickness = 1, bool isFill = true)
        {
            byte* pointer = (byte*)image.ToPointer();
            if (regions.Count == 0)
            {
                return;
            }

            System.Threading.Tasks.Parallel.ForEach(Partitioner.Create(0, regions.Count), range =>
            {
                for (int i = range.Item1; i < range.Item2; i++)
                {
                    var indexVal = getIDFunc(regions, i);

                    //Zero means that not have to change color index.
                    //We don't have to paint if zero.
                    if (indexVal != 0)
                    {
                        var regionUnit = regions[i][z];

                        //Outlines ROI
                        if (regionUnit != null)
                        {
                            //Get Unit offset position..
                            int srcOffsetX = regionUnit.LocationBaseX;
                            int srcOffsetYStride = regionUnit.LocationBaseY * stride;

                            //Path by path.
                            if (isFill == false || strokeThickness > 1)
                            {
                                foreach (PointInt p in regionUnit.GetContourPoints(strokeThickness))
                                {
                                    *(((Int32*)(pointer + p.Y * stride + srcOffsetYStride)) + (p.X + srcOffsetX)) = (int)indexVal;
                                }
                            }

                            //Filling inner part
                            if (isFill == true)
                            {
                                var query = regionUnit.GetOutlineImage();
                                //level by level
                                for (int pointY = 0; pointY < regionUnit.Height; pointY++)
                                {
                                    // The outline image is Width × Height booleans in row-major
                                    // order, so pointY * Width is the start of that row. For
                                    // example, a unit 10 wide at row 3 starts at index 30.
                                    int queryOffset = pointY * regionUnit.Width;
                                    //In some circumstances, performance speeds up when writing line by line 4 bytes at a time rather than 1 bit at a time.
                                    UInt32* writePoint = (UInt32*)(pointer + pointY * stride + srcOffsetYStride);
                                    for (int pointX = 0; pointX < regionUnit.Width; pointX++)
                                    {
                                        if (query[queryOffset + pointX] == true)
                                        {
                                            *(writePoint + pointX + srcOffsetX) = indexVal;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            });

        }

        /// <summary>
        /// This writes one byte per pixel. Unlike the 32-bit version, an index of 0 is still
        /// written.
        /// </summary>
        internal static unsafe void ToBinaryPointer_Main(YRegions regions, IntPtr image, int height, int stride, Func<YRegions, int, byte> getIDFunc, IntPtr maskImage, int maskStride, byte maskingVal, int z = 1, int strokeThickness = 1, bool isFill = true)
        {
            //마스킹 처리
            byte* maskPointer_byte;
            Func<int, int, bool> maskCheckFunc;
            // With no mask image, every pixel takes the region's index. Otherwise the mask is read
            // as one Int32 per pixel with maskStride bytes per row. A mask value above 0 lets the
            // index through, and any other value writes maskingVal instead.
            if (maskImage == IntPtr.Zero)
            {
                maskCheckFunc = (x, y) => { return true; };
            }
            else
            {
                maskPointer_byte = (byte*)maskImage.ToPointer();
                maskCheckFunc = (x, y) =>
                {
                    return *(((Int32*)(maskPointer_byte + maskStride * y)) + x) > 0;
                };
            }

            byte* pointer = (byte*)image.ToPointer();
            // The mask setup is done before this check, but with no regions nothing is written
            // beyond the earlier memset by the caller.
            if (regions.Count == 0)
            {
                return;
            }

            System.Threading.Tasks.Parallel.ForEach(Partitioner.Create(0, regions.Count), range =>
            {
                for (int i = range.Item1; i < range.Item2; i++)
                {
                    byte index = getIDFunc(regions, i);

                    var regionUnit = regions[i][z];

                    //Outlines ROI
                    if (regionUnit != null)
                    {
                        //Get Unit offset position..
                        int srcOffsetX = regionUnit.LocationBaseX;
                        // The Y base is kept in pixels as well as in bytes because the mask lookup
                        // takes pixel coordinates.
                        int srcOffsetY = regionUnit.LocationBaseY;
                        int srcOffsetYStride = regionUnit.LocationBaseY * stride;

                        //Path by path.
                        if (isFill == false || strokeThickness > 1)
                        {
                            foreach (PointInt p in regionUnit.GetContourPoints(strokeThickness))
                            {
                                if (maskCheckFunc(p.X + srcOffsetX, p.Y + srcOffsetY))
                                {
                                    (pointer + p.Y * stride + srcOffsetYStride)[p.X + srcOffsetX] = index;
                                }
                                else
                                {
                                    (pointer + p.Y * stride + srcOffsetYStride)[p.X + srcOffsetX] = maskingVal;
                                }
                            }
                        }

                        //Filling inner part
                        if (isFill == true)
                        {
                            var query = regionUnit.GetOutlineImage();

                            int width2 = regionUnit.Width;
                            int height2 = regionUnit.Height;
                            //level by level
                            for (int pointY = 0; pointY < height2; pointY++)
                            {
                                int queryOffset = pointY * width2;

                                byte* writePoint = pointer + pointY * stride + srcOffsetYStride;

                                for (int pointX = 0; pointX < width2; pointX++)
                                {
                                    if (query[queryOffset + pointX] == true)
                                    {
                                        if (maskCheckFunc(pointX + srcOffsetX, pointY + srcOffsetY))
                                        {
                                            *(writePoint + pointX + srcOffsetX) = index;
                                        }
                                        else
                                        {
                                            *(writePoint + pointX + srcOffsetX) = maskingVal;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            });
        }

        internal static unsafe void WriteRegionBoundary(IntPtr image, int width, int height, int stride, int boundaryVal = -1)
        {
            int totalBytes = height * stride;
            // The copy is taken before any pixel is changed and is released only after every pass
            // that reads it has finished.
            IntPtr buffer = Marshal.AllocHGlobal(totalBytes);
            memmove(buffer, image, totalBytes);

            byte* image_byte = (byte*)image.ToPointer();
            byte* temp_image_byte = (byte*)buffer.ToPointer();

            Parallel.ForEach(Partitioner.Create(1, height), range =>
            {
                for (int i = range.Item1; i < range.Item2; i++)
                {
                    // Pixels are 32-bit values, so the extra 4 bytes skip column 0 and start at
                    // column 1. For example, with a stride of 400, row 3 starts at byte 1200 and
                    // its first compared pixel is at byte 1204.
                    int* digit_pt = (int*)(image_byte + i * stride + 4);
                    int* prev_lmg_pt = (int*)(image_byte + (i - 1) * stride + 4);

                    int* temp_digit_pt = (int*)(temp_image_byte + i * stride + 4);
                    int* temp_prev_digit_pt = (int*)(temp_image_byte + (i - 1) * stride + 4);

                    for (int j = 1; j < width; j++)
                    {
                        // Zero is background. A pixel is marked only when both it and its
                        // neighbour are nonzero and differ, so a labelled pixel next to background
                        // is never marked.
                        if (*temp_digit_pt != 0)
                        {
                            //왼쪽 픽셀과 다른 인덱스 값을 가진다면 경계선
                            if (*(temp_digit_pt - 1) != 0 && *temp_digit_pt != *(temp_digit_pt - 1))
                            {
                                *digit_pt = boundaryVal;
                                *(digit_pt - 1) = boundaryVal;
                            }

                            //윗쪽 픽셀과 다른 인덱스 값을 가진다면 경계선
                            if (*temp_prev_digit_pt != 0 && *temp_digit_pt != *temp_prev_digit_pt)
                            {
                                *digit_pt = boundaryVal;
                                *prev_lmg_pt = boundaryVal;
                            }
                        }

                        digit_pt++;
                        prev_lmg_pt++;

                        temp_digit_pt++;
                        temp_prev_digit_pt++;
                    }
                }
            });

            // This runs after Parallel.ForEach has returned. It handles the left-neighbour checks
            // of row 0 and the up-neighbour checks of column 0, which the parallel pass skips.
            WriteRegionBoundaryTopLeft(image_byte, temp_image_byte, width, height, stride, boundaryVal);

            Marshal.FreeHGlobal(buffer);
        }

        internal static unsafe void WriteRegionBoundaryTopLeft(byte* image_byte, byte* temp_image_byte, int width, int height, int stride, int boundaryVal = -1)
        {
            int* digit_pt = (int*)(image_byte + 4);
            int* temp_digit_pt = (int*)(temp_image_byte + 4);

            //first row
            for (int j = 1; j < width; j++)
            {
                //왼쪽 픽셀과 다른 인덱스 값을 가진다면 경계선
                if (*temp_digit_pt != 0 &&
                    *(temp_digit_pt - 1) != 0 &&
                    *temp_digit_pt != *(temp_digit_pt - 1))
                {
                    *digit_pt = boundaryVal;
                    *(digit_pt - 1) = boundaryVal;
                }

                digit_pt++;
                temp_digit_pt++;
            }

            // In the first-column walk, digit_pt is row i-1 and digit_pt_1 is row i. Both advance
            // by stride bytes, not by width, because rows may carry padding.
            digit_pt = (int*)(image_byte);
            int* digit_pt_1 = (int*)(image_byte + stride);

            temp_digit_pt = (int*)(temp_image_byte);
            int* temp_digit_pt_1 = (int*)(temp_image_byte + stride);

            //first column
            for (int i = 1; i < height; i++)
            {
                //윗쪽 픽셀과 다른 인덱스 값을 가진다면 경계선
                if (*temp_digit_pt != 0 &&
                    *temp_digit_pt_1 != 0 &&
                    *temp_digit_pt != *temp_digit_pt_1)
                {
                    *digit_pt = boundaryVal;
                    *digit_pt_1 = boundaryVal;
                }

                digit_pt = (int*)((byte*)digit_pt + stride);
                digit_pt_1 = (int*)((byte*)digit_pt_1 + stride);

                temp_digit_pt = (int*)((byte*)temp_digit_pt + stride);
                temp_digit_pt_1 = (int*)((byte*)temp_digit_pt_1 + stride);
            }
        }

        internal static unsafe void DilateTargetNo(IntPtr image, int dilateSize, int width, int height, int stride, int targetVal = -1)
        {
            int totalBytes = height * stride;
            IntPtr buffer = Marshal.AllocHGlobal(totalBytes);
            memmove(buffer, image, totalBytes);

            byte* image_byte = (byte*)image.ToPointer();
            byte* temp_image_byte = (byte*)buffer.ToPointer();

            // This is the address of the last pixel (column width-1, row height-1). Together with
            // image_byte, it bounds every neighbour write so the window never writes above the
            // first row or past the last row.
            int* last_image = (int*)((byte*)image.ToPointer() + (stride * (height - 1))) + width - 1;

            List<PointInt> pointerOffset = new List<PointInt>();

            // This builds the square dilateSize × dilateSize window around a pixel, without its
            // centre. X is a pixel offset, but Y is already a byte offset (stride × row delta), so
            // Y must not be used as a row number. For example, with dilateSize 3 and stride 400,
            // middle is 1, X is in {-1,0,1}, Y is in {-400,0,400}, giving 8 offsets. With an even
            // size the window is lopsided: a size of 4 gives offsets from -2 to +1.
            int middle = dilateSize / 2;
            for (int i = 0; i < dilateSize; i++)
            {
                for (int j = 0; j < dilateSize; j++)
                {
                    if (i != middle || j != middle)
                    {
                        PointInt p = new PointInt()
                        {
                            X = j - middle,
                            Y = stride * (i - middle)
                        };
                        pointerOffset.Add(p);
                    }
                }
            }

            Parallel.ForEach(Partitioner.Create(0, height), range =>
            {
                for (int i = range.Item1; i < range.Item2; i++)
                {
                    int* temp_digit_pt = (int*)(temp_image_byte + i * stride);

                    for (int j = 0; j < width; j++)
                    {
                        // Seeds are read from the copy, so pixels marked during this pass do not
                        // grow further. Each marked pixel spreads by at most middle pixels.
                        // Threads may write the same pixel, but they all write targetVal.
                        if (*temp_digit_pt == targetVal)
                        {
                            foreach (var item in pointerOffset)
                            {
                                int* digit_pt = (int*)(image_byte + i * stride + item.Y) + j + item.X;
                                // The column test keeps a window near the left or right edge from
                                // wrapping into the previous or next row. The address test handles
                                // rows above and below the image.
                                if (0 <= (j + item.X) &&
                                    (j + item.X) < width &&
                                    image_byte <= digit_pt && digit_pt <= last_image)
                                {
                                    *digit_pt = targetVal;
                                }
                            }
                        }

                        temp_digit_pt++;
                    }
                }
            });

            Marshal.FreeHGlobal(buffer);
        }
    }
    #endregion

    #region 요청이 없어서 미사용

    /// <summary>
    /// Page 파일에서 Address 정보
    /// </summary>
    public struct AddressInfo
    {
        public long Address { get; set; }

        public long Size { get; set; }

        /// <summary>
        /// This writes 16 bytes, Address then Size, in the order GetInstanceFromStream reads them.
        /// </summary>
        public void SetStream(BinaryWriter writer)
        {
            writer.Write(BitConverter.GetBytes(Address));
            writer.Write(BitConverter.GetBytes(Size));
        }

        public static AddressInfo GetInstanceFromStream(BinaryReader reader)
        {
            return new AddressInfo()
            {
                Address = reader.ReadInt64(),
                Size = reader.ReadInt64()
            };
        }
    }
    #endregion
}
