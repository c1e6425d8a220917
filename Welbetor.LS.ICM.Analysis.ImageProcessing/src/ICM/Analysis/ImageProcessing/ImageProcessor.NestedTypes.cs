/*
 * Holds the nested types that ImageProcessor's volume and image routines share: enums that
 * classify a voxel's position against the volume border for each kind of element, small records
 * for the watershed, skeleton and hole-filling passes, and comparers for hashing and sorting.
 * LabelingSixConnectedTable carries the working logic, keeping RepLabel and LinkLabel in step as
 * labels merge. Every label must be registered with Add before Update sees it, and AlignRepLabel
 * runs last because it empties the member lists that Update relies on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing;

using System.Windows;
using System.Windows.Media.Media3D;



using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.ImageLib.Images;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        #region Construct
        /// <summary>
        /// Values run 0 to 7 in declaration order, so a Polytope can index arrays of eight entries.
        /// </summary>
        private enum Polytope
        {
            Vertex = 0,
            EdgeX,
            EdgeY,
            EdgeZ,
            FaceXY,
            FaceXZ,
            FaceYZ,
            Cell
        }
        
        
        private enum BorderTypeVertex
        {
            Center = 0,         // Inner
        }
        
        private enum BorderTypeEdgeX
        {
            Center = 0,         // Inner
            Left,
            Right
        }
        
        private enum BorderTypeEdgeY
        {
            Center = 0,         // Inner
            Up,
            Down
        }
        
        private enum BorderTypeEdgeZ
        {
            Center = 0,         // Inner
            Bottom,
            Top,
        }
        
        /// <summary>
        /// The horizontal part varies fastest: index = x + 3 * y, with x Center=0, Left=1, Right=2
        /// and y none=0, Up=1, Down=2. For example, RightDown is 2 + 3 * 2 = 8. BorderTypeFaceXZ
        /// and BorderTypeFaceYZ follow the same layout.
        /// </summary>
        private enum BorderTypeFaceXY
        {
            Center = 0,         // Inner
            Left,
            Right,
            CenterUp,
            LeftUp,
            RightUp,
            CenterDown,
            LeftDown,
            RightDown,
        }
        
        private enum BorderTypeFaceXZ
        {
            Center = 0,         // Inner
            Left,
            Right,
            CenterBottom,
            LeftBottom,
            RightBottom,
            CenterTop,
            LeftTop,
            RightTop,
        }
        
        private enum BorderTypeFaceYZ
        {
            Center = 0,         // Inner
            Up,
            Down,
            CenterBottom,
            UpBottom,
            DownBottom,
            CenterTop,
            UpTop,
            DownTop,
        }
        
        /// <summary>
        /// The 27 values extend the face layout with a third digit: index = x + 3 * y + 9 * z, with
        /// z none=0, Bottom=1, Top=2. For example, RightDownTop is 2 + 6 + 18 = 26 and CenterBottom
        /// is 9.
        /// </summary>
        private enum BorderTypeCell
        {
            Center = 0,         // Inner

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
        #endregion

        #region ImageProccessing Method

        #region CreateWaterSheded

        /// <summary>
        /// The three byte pointers make this type usable only from unsafe code. Instances are
        /// references, so changes to distance or pending are seen through every holder.
        /// </summary>
        private class BorderParam
        {
            public unsafe byte* imgPtrC;
            public unsafe byte* imgPtrB;
            public unsafe byte* imgPtrT;

            public Int32 x;
            public Int32 y;
            public Int32 z;

            public float distance;
            public bool pending;
        }



        private struct StackInfo
        {
            public int index;

            public float dist;
            public float point;
        }

        private struct ImageValue
        {
            public int x;
            public int y;
            public float value;
        }

        #endregion
        
        #region WaterShed

        #region For Skeleton
        /// <summary>
        /// Bottom/Top, Up/Down and Left/Right sit at values i and 5 - i, so 5 minus a value gives
        /// the other member of its pair.
        /// </summary>
        private enum SixNeighbor
        {
            Bottom = 0,
            Up,
            Left,
            Right,
            Down,
            Top
        };

        /// <summary>
        /// closestPoint is an array, so copying this struct copies only the array reference, and
        /// the copies share the same per-voxel entries.
        /// </summary>
        private struct SkeletonPruningParam
        {
            public ClosestBackgroundPoint[,,] closestPoint;

            public float coX;
            public float coY;
            public float coZ;

            public float cd;
        }

        private struct ClosestBackgroundPoint
        {
            public int x;
            public int y;
            public int z;
        }


        /* Hilditch Morphological Skeleton */
        private struct ConstParamInSequentialSkeleton
        {
            /// <summary>
            /// C9, H2, S4 and SL12 equal the lengths of neighbor9, H, S and SL as built in the
            /// constructor, so loops can use them as fixed bounds.
            /// </summary>
            public const int C9 = 9;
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

                // These are byte offsets from a pixel in a buffer with row stride widthStep and
                // numByte bytes per pixel. Index 0 is the pixel itself, and 1 to 8 walk its eight
                // neighbors in one rotation, so the odd indices listed in S are the four that
                // share an edge. With widthStep 300 and numByte 3 the offsets are 0, 300, 297, -3,
                // -303, -300, -297, 3, 303.
                neighbor9 = new int[]{
                    0, 
                    widthStep, 
                    -numByte + widthStep, 
                    -numByte, 
                    -numByte - widthStep, 
                    -widthStep, 
                    numByte - widthStep, 
                    numByte, 
                    numByte + widthStep
                };

                H = new int[] {0, 18};
                S = new int[] {1, 3, 5, 7};
                SL = new int[] {1, 2, 3, 3, 4, 5, 5, 6, 7, 7, 8, 1 };
            }
        }
        #endregion

        #endregion

        private class SegmentvsJuncPointTable
        {
            /// <summary>
            /// JuncPoint overrides neither Equals nor GetHashCode, so as a PointInfo key it matches
            /// by reference: two instances with equal x, y and z are separate keys.
            /// </summary>
            public class JuncPoint
            {
                public Int32 x;
                public Int32 y;
                public Int32 z;
            }

            public class JuncPointInfo
            {
                /// <summary>
                /// Six slots, the same count as SixNeighbor's members.
                /// </summary>
                public UInt32[] SegLabel = new uint[6];
            }

            public class SegmentInfo
            {
                public List<JuncPoint> PointList;
                public bool IsLabel;
                public bool IsInQueue;
            }

            public Dictionary<JuncPoint, JuncPointInfo> PointInfo = new Dictionary<JuncPoint, JuncPointInfo>();
            /// <summary>
            /// Label 0 is seeded with an empty list and IsLabel true, so AddSegInfo on 0 appends to
            /// that entry rather than creating one.
            /// </summary>
            public Dictionary<UInt32, SegmentInfo> SegInfo = new Dictionary<UInt32, SegmentInfo>{
                {0, new SegmentInfo{PointList = new List<JuncPoint>(0), IsLabel = true, IsInQueue = false} }
            };

            /// <summary>
            /// Appends jp to the segment's list when the label is known; otherwise it starts a list
            /// holding only jp, with IsLabel and IsInQueue false. Nothing prevents the same
            /// JuncPoint from being added twice to one list.
            /// </summary>
            public void AddSegInfo(UInt32 label, ImageProcessor.SegmentvsJuncPointTable.JuncPoint jp)
            {
                if (SegInfo.ContainsKey(label))
                {
                    SegInfo[label].PointList.Add(jp);
                }
                else
                {
                    SegInfo[label] = new SegmentInfo
                    {
                        PointList = new List<JuncPoint>(2) { jp },
                        IsLabel = false,
                        IsInQueue = false
                    };
                }
            }
        }

        /// <summary>
        /// 6-Connection labeling
        /// </summary>
        private class LabelingSixConnectedTable
        {
            /// <summary>
            /// RepLabel maps each label to its set's representative, and LinkLabel maps each
            /// representative to all members of its set. Both start with label 0 as its own set.
            /// </summary>
            public Dictionary<uint, uint> RepLabel = new Dictionary<uint, uint> { { 0, 0 } };
            public Dictionary<uint, List<uint>> LinkLabel = new Dictionary<uint, List<uint>> { { 0, new List<uint> { 0 } } };

            /// <summary>
            /// Registers label as a one-member set, overwriting any earlier entries for that label.
            /// </summary>
            public void Add(uint label)
            {
                RepLabel[label] = label;
                LinkLabel[label] = new List<uint> { label };
            }

            /// <summary>
            /// Merges the sets of the two labels; both must already be in RepLabel or the lookup
            /// throws KeyNotFoundException. Members of the larger representative are repointed to
            /// the smaller and its list is appended, so a representative is always the smallest
            /// label in its set and 0 is never absorbed. Example: after Add(1), Add(2), Add(3),
            /// Update(3, 1) gives RepLabel[3] = 1 and LinkLabel[1] = {1, 3}; Update(2, 3) then
            /// finds representatives 2 and 1 and yields {1, 3, 2}.
            /// </summary>
            public void Update(uint label1, uint label2)
            {
                if (label1 == label2)
                    return;

                uint RepnumSmall = RepLabel[label1];
                uint RepnumLargest = RepLabel[label2];

                int compareResult = RepnumSmall.CompareTo(RepnumLargest);

                // When both labels already share a representative, nothing changes.
                if (compareResult != 0)
                {
                    if (compareResult > 0)
                    {
                        var temp = RepnumSmall;
                        RepnumSmall = RepnumLargest;
                        RepnumLargest = temp;
                    }

                    List<uint> targetList = LinkLabel[RepnumLargest];
                    for (int i = 0; i < targetList.Count; i++)
                    {
                        RepLabel[targetList[i]] = RepnumSmall;
                    }

                    LinkLabel[RepnumSmall].AddRange(targetList);
                    LinkLabel.Remove(RepnumLargest);
                }
            }

            /// <summary>
            /// Renumbers the sets consecutively in representative order, writing the index into
            /// RepLabel for every member; representatives 0, 1, 5 and 9 become 0, 1, 2 and 3. Each
            /// list is then cleared while its key stays, so afterward only RepLabel holds the
            /// mapping.
            /// </summary>
            public void AlignRepLabel()
            {
                // The SortedList copies the dictionary's entries, so the loop visits
                // representatives in ascending order regardless of LinkLabel's internal order.
                SortedList<uint, List<uint>> LinkLabelSortedList = new SortedList<uint, List<uint>>(this.LinkLabel);

                for (int i = 0; i < LinkLabelSortedList.Count; i++)
                {
                    List<uint> LinkLabelTable = LinkLabelSortedList.Values[i];
                    for (int j = 0; j < LinkLabelTable.Count; j++)
                    {
                        RepLabel[LinkLabelTable[j]] = (uint)i;
                    }

                    LinkLabel[LinkLabelSortedList.Keys[i]].Clear();
                }
            }
        }
        #endregion


        #region 3D Filling Hole
        private class CandidateComparer : IEqualityComparer<Tuple<int, int>>
        {
            /// <summary>
            /// Compares both items by value; a null tuple throws.
            /// </summary>
            public bool Equals(Tuple<int, int> x, Tuple<int, int> y)
            {
                if (x.Item1.Equals(y.Item1) && x.Item2.Equals(y.Item2) == true)
                    return true;
                else
                    return false;
            }

            public int GetHashCode(Tuple<int, int> obj)
            {
                // Item1 is shifted into the high bits and the low two bits of Item2 are dropped.
                // For example, (1, 8) hashes to 4194304 ^ 2 = 4194306, while (0, 4) through (0, 7)
                // all hash to 1 and are told apart only by Equals.
                return (obj.Item1 << 22) ^ (obj.Item2 >> 2);
            }
        }

        private class MinRect
        {
            public int MinX = 0;
            public int MaxX = 0;
            public int MinY = 0;
            public int MaxY = 0;

            public MinRect(int minX, int maxX, int minY, int maxY)
            {
                this.MinX = minX;
                this.MaxX = maxX;
                this.MinY = minY;
                this.MaxY = maxY;
            }
        }

        private enum OperationTypeOfExpandRegion3D
        {
            Original = 0,
            Or
        }

        private struct HoleInfo : IComparable<HoleInfo>
        {
            public readonly LabelInfo labelInfo;
            public readonly int holeID;
            public readonly int minX;
            public readonly int maxX;
            public readonly int minY;
            public readonly int maxY;

            public readonly int width;
            public readonly int height;

            public readonly int holeArea;

            /// <summary>
            /// Bounds are inclusive: minX 2 and maxX 5 give width 4, and with height 3 holeArea is
            /// 12, the bounding-box area rather than a count of hole pixels.
            /// </summary>
            public HoleInfo(LabelInfo label, int holeID, int minX, int maxX, int minY, int maxY)
            {
                this.labelInfo = label;
                this.holeID = holeID;
                this.minX = minX;
                this.maxX = maxX;
                this.minY = minY;
                this.maxY = maxY;

                this.width = maxX - minX + 1;
                this.height = maxY - minY + 1;

                this.holeArea = width * height;
            }

            /// <summary>
            /// Orders holes by ascending holeArea; a hole of area 12 compared with one of area 4
            /// returns 8, which sorting treats as greater.
            /// </summary>
            public int CompareTo(HoleInfo other)
            {
                return this.holeArea - other.holeArea;
            }
        }

        #endregion




        #region 3D Convex Hull

         private class ConvexHullComparison : IComparer<Point3D>
        {
            /// <summary>
            /// Orders by X, then by Y when the X values are exactly equal. Z is ignored, so points
            /// that differ only in Z compare as equal.
            /// </summary>
            public int Compare(Point3D i, Point3D j)
            {
                if (i.X == j.X)
                    return i.Y.CompareTo(j.Y);

                return i.X.CompareTo(j.X);
            }
        }
        #endregion
    }
}
