/*
 * Holds one track, with its ID, optional parent ID, child IDs and per-timepoint center data keyed
 * by timepoint, and turns that data into integer voxel sets for drawing. GetTrackingLine clamps
 * the requested time window to MinTimepoint..MaxTimepoint and orders the timepoints.
 * GetTrackingPoint_Base then joins consecutive centers with SetLinePoint, a 3D Bresenham walk that
 * stamps offset masks built by CreateOffsetPoint at each step. The result is cached in
 * per-instance fields until thickness, clamped window or mode changes. Start and end markers come
 * from GetRect and GetTriangle, and the bounding box comes from GetMinRectangle.
 * GetInstanceFromBinary and SetStream read and write the same field order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.Region
{
    /// <summary>
    /// Tracking点線オブジェクト
    /// </summary>
    public class TrackingObject
    {
        private long trackID;

        /// <summary>
        /// Tracking ID
        /// </summary>
        public long TrackID
        {
            get { return trackID; }
            set { trackID = value; }
        }

        /// <summary>
        /// Null means no parent: ToString prints "---" for it and SetStream writes a false flag
        /// with no ID after it.
        /// </summary>
        private long? parentID = null;

        /// <summary>
        /// 親ID(aをニューロンとして、Outgrowth→Initial_Segment→ExtrinsicがTrack ID→1→11→21→31に繋げば、13のParent IDは31になる)
        /// </summary>
        public long? ParentID
        {
            get { return parentID; }
            set { parentID = value; }
        }

        /// <summary>
        /// 子ID(aをニューロンとして、Dendriteが21→22→23に別れていて、Parentが21の時に、21のChildrenは22と23である)
        /// </summary>
        private HashSet<long> children = new HashSet<long>();

        public HashSet<long> Children
        {
            get { return children; }
            set { children = value; }
        }

        /// <summary>
        /// Keyed by timepoint. Each time-window method filters by key and sorts by key, so
        /// insertion order has no effect. GetInstanceFromBinary keys each record by its own
        /// TimePoint.
        /// </summary>
        private Dictionary<int, TrackingTimeObject> timeDataDic = new Dictionary<int, TrackingTimeObject>();

        public Dictionary<int, TrackingTimeObject> TimeDataDic
        {
            get { return timeDataDic; }
            set { timeDataDic = value; }
        }

        /// <summary>
        /// Not derived from TimeDataDic here; a setter or deserialization supplies it, and each
        /// time-window method raises a requested start below this value up to it.
        /// </summary>
        private int minTimepoint;

        public int MinTimepoint
        {
            get { return minTimepoint; }
            set { minTimepoint = value; }
        }

        /// <summary>
        /// Each time-window method lowers a requested end above this value down to it, so the
        /// default int.MaxValue end becomes this value.
        /// </summary>
        private int maxTimepoint;

        public int MaxTimepoint
        {
            get { return maxTimepoint; }
            set { maxTimepoint = value; }
        }

        /// <summary>
        /// Rasterizes one segment between two centers. The start gets the full offset block and
        /// each later step gets only a cross-section mask, so with thickness 1 the result is a
        /// one-voxel-wide line of deltaMax+1 points.
        /// </summary>
        public static HashSet<PointInt3D> GetLinePoint(TrackingTimeObject startObject, TrackingTimeObject endObject, int thickness, bool isTwoDMode = true)
        {
            HashSet<PointInt3D> ret = new HashSet<PointInt3D>();

            List<PointInt3D> offsetListH;
            List<PointInt3D> offsetListV;
            List<PointInt3D> offsetListD;
            List<PointInt3D> offsetList;
            CreateOffsetPoint(thickness, isTwoDMode, out offsetListH, out offsetListV, out offsetListD, out offsetList);

            SetLinePoint(ref ret,
                startObject.CenterX,
                startObject.CenterY,
                startObject.CenterZ,
                endObject.CenterX,
                endObject.CenterY,
                endObject.CenterZ, offsetList,
                offsetListH, offsetListV, offsetListD);

            return ret;
        }

        /// <summary>
        /// Builds offset masks centered on zero with side range = 2*dilateSize-1; for dilateSize 3,
        /// range is 5 and offsets run -2..2. In 2D mode H is a row along X, V is a column along Y,
        /// and D and offsetList are both the full XY square. In 3D mode H, V and D are the XZ, YZ
        /// and XY squares and offsetList is the full cube.
        /// </summary>
        private static void CreateOffsetPoint(
            int dilateSize,
            bool isTwoDMode,
            out List<PointInt3D> offsetListH,
            out List<PointInt3D> offsetListV,
            out List<PointInt3D> offsetListD,
            out List<PointInt3D> offsetList)
        {
            // A dilateSize of 1 gives range 1 and only the origin. A dilateSize of 0 or below
            // gives a range under 1, so no loop runs and all four lists stay empty.
            int range = (dilateSize - 1) * 2 + 1;
            int offset = range / 2;
            offsetListH = new List<PointInt3D>();
            offsetListV = new List<PointInt3D>();
            offsetListD = new List<PointInt3D>();
            offsetList = new List<PointInt3D>();

            if (isTwoDMode)
            {
                // In 2D, H and V get range points each and D and offsetList get range² each; for
                // range 5 that is 5 and 25.
                for (int i = 0; i < range; i++)
                {
                    offsetListH.Add(new PointInt3D
                    {
                        X = i - offset,
                        Y = 0,
                        Z = 0
                    });

                    offsetListV.Add(new PointInt3D
                    {
                        X = 0,
                        Y = i - offset,
                        Z = 0
                    });

                    for (int j = 0; j < range; j++)
                    {
                        offsetListD.Add(new PointInt3D
                        {
                            X = i - offset,
                            Y = j - offset,
                            Z = 0
                        });
                        offsetList.Add(new PointInt3D
                        {
                            X = i - offset,
                            Y = j - offset,
                            Z = 0
                        });
                    }
                }
            }
            else
            {
                // In 3D, each plane mask gets range² points and offsetList gets range³; for range
                // 5 that is 25 and 125.
                for (int i = 0; i < range; i++)
                {
                    for (int j = 0; j < range; j++)
                    {
                        offsetListH.Add(new PointInt3D
                        {
                            X = i - offset,
                            Y = 0,
                            Z = j - offset
                        });
                        offsetListV.Add(new PointInt3D
                        {
                            X = 0,
                            Y = j - offset,
                            Z = i - offset
                        });
                        offsetListD.Add(new PointInt3D
                        {
                            X = i - offset,
                            Y = j - offset,
                            Z = 0
                        });

                        for (int k = 0; k < range; k++)
                        {
                            offsetList.Add(new PointInt3D
                            {
                                X = i - offset,
                                Y = j - offset,
                                Z = k - offset
                            });
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Adds voxels into list by a 3D Bresenham walk from the rounded start to the rounded end.
        /// The HashSet keeps voxels shared by masks or segments from repeating.
        /// </summary>
        private static void SetLinePoint(ref HashSet<PointInt3D> list, double startX, double startY, double startZ, double endX, double endY, double endZ, List<PointInt3D> offsetList, List<PointInt3D> offsetListH, List<PointInt3D> offsetListV, List<PointInt3D> offsetListD)
        {
            // (int)(v + 0.5) rounds half up for non-negative coordinates, e.g. 2.5 gives 3 and 2.4
            // gives 2. The cast truncates toward zero, so negatives behave differently: -0.7 gives
            // 0.
            int x = (int)(startX + 0.5);
            int y = (int)(startY + 0.5);
            int z = (int)(startZ + 0.5);
            int xEnd = (int)(endX + 0.5);
            int yEnd = (int)(endY + 0.5);
            int zEnd = (int)(endZ + 0.5);
            int deltaX = Math.Abs(xEnd - x);
            int deltaY = Math.Abs(yEnd - y);
            int deltaZ = Math.Abs(zEnd - z);

            int stepX = xEnd - x;
            int stepY = yEnd - y;
            int stepZ = zEnd - z;

            // Each step is reduced to -1, 0 or +1, so the walk moves at most one voxel per
            // iteration on each axis.
            stepX = stepX == 0 ? 0 : stepX > 0 ? 1 : -1;
            stepY = stepY == 0 ? 0 : stepY > 0 ? 1 : -1;
            stepZ = stepZ == 0 ? 0 : stepZ > 0 ? 1 : -1;

            // The start voxel is stamped with the full offsetList block. The end voxel is reached
            // by the final loop step, so it gets only the cross-section mask.
            foreach (var item in offsetList)
            {
                PointInt3D temp = new PointInt3D
                {
                    X = x + item.X,
                    Y = y + item.Y,
                    Z = z + item.Z,
                };
                list.Add(temp);
            }

            // The axis with the largest delta drives the loop, with ties going to X first and then
            // Y. When all deltas are zero the X branch runs zero iterations and only the start
            // block is added.
            if (deltaX >= deltaY && deltaX >= deltaZ)
            {
                // Error terms start at deltaX, half of the 2*deltaX threshold, so minor axes step
                // near the midpoint. Example (0,0)->(4,2): deltaX is 4 and deltaY is 2, and p1
                // goes 8→0 (y=1), 4, 8→0 (y=2), 4, visiting (1,1), (2,1), (3,2) and (4,2).
                double p1 = deltaX;
                double p2 = deltaX;
                while (x != xEnd)
                {
                    x = x + stepX;
                    p1 += 2 * deltaY;
                    p2 += 2 * deltaZ;
                    if (p1 >= 2 * deltaX)
                    {
                        p1 -= 2 * deltaX;
                        y = y + stepY;
                    }
                    if (p2 >= 2 * deltaX)
                    {
                        p2 -= 2 * deltaX;
                        z = z + stepZ;
                    }
                    // Stepping along X stamps offsetListV, which is the Y column in 2D or the YZ
                    // square in 3D, across the direction of travel.
                    foreach (var item in offsetListV)
                    {
                        PointInt3D temp = new PointInt3D
                        {
                            X = x + item.X,
                            Y = y + item.Y,
                            Z = z + item.Z,
                        };
                        list.Add(temp);
                    }
                }
            }
            else if (deltaY >= deltaZ)
            {
                // Y-dominant walk, using the same error scheme with deltaY as the scale.
                double p1 = deltaY;
                double p2 = deltaY;
                while (y != yEnd)
                {
                    y = y + stepY;
                    p1 += 2 * deltaX;
                    p2 += 2 * deltaZ;
                    if (p1 >= 2 * deltaY)
                    {
                        p1 -= 2 * deltaY;
                        x = x + stepX;
                    }
                    if (p2 >= 2 * deltaY)
                    {
                        p2 -= 2 * deltaY;
                        z = z + stepZ;
                    }
                    // Stepping along Y stamps offsetListH, which is the X row in 2D or the XZ
                    // square in 3D.
                    foreach (var item in offsetListH)
                    {
                        PointInt3D temp = new PointInt3D
                        {
                            X = x + item.X,
                            Y = y + item.Y,
                            Z = z + item.Z,
                        };
                        list.Add(temp);
                    }
                }
            }
            else
            {
                // Z-dominant walk, reached only when deltaZ is strictly larger than both deltaX
                // and deltaY.
                double p1 = deltaZ;
                double p2 = deltaZ;
                while (z != zEnd)
                {
                    z = z + stepZ;
                    p1 += 2 * deltaX;
                    p2 += 2 * deltaY;

                    if (p1 >= 2 * deltaZ)
                    {
                        p1 -= 2 * deltaZ;
                        x = x + stepX;
                    }
                    if (p2 >= 2 * deltaZ)
                    {
                        p2 -= 2 * deltaZ;
                        y = y + stepY;
                    }
                    // Stepping along Z stamps offsetListD, which is the XY square in either mode.
                    foreach (var item in offsetListD)
                    {
                        PointInt3D temp = new PointInt3D
                        {
                            X = x + item.X,
                            Y = y + item.Y,
                            Z = z + item.Z,
                        };
                        list.Add(temp);
                    }
                }
            }
        }

        /// <summary>
        /// Tracking図形の中心点の座標を取得する
        /// </summary>
        private static HashSet<PointInt3D> GetRect(TrackingTimeObject timeObject, int dilateSize, bool isTwoDMode)
        {
            // Returns a filled square (2D) or cube (3D) of side 2*dilateSize-1 around the rounded
            // center. dilateSize 2 gives 9 points in 2D or 27 in 3D, and dilateSize 1 gives just
            // the center.
            HashSet<PointInt3D> ret = new HashSet<PointInt3D>();
            PointInt3D center = new PointInt3D
            {
                X = (int)(timeObject.CenterX + 0.5),
                Y = (int)(timeObject.CenterY + 0.5),
                Z = (int)(timeObject.CenterZ + 0.5),
            };

            // Uses the same side rule as CreateOffsetPoint, so a dilateSize of 0 or below yields
            // an empty set.
            int maskSize = (dilateSize - 1) * 2 + 1;
            int offset = maskSize / 2;
            if (isTwoDMode)
            {
                for (int i = 0; i < maskSize; i++)
                {
                    for (int j = 0; j < maskSize; j++)
                    {
                        ret.Add(new PointInt3D
                        {
                            X = center.X + i - offset,
                            Y = center.Y + j - offset,
                            Z = center.Z
                        });
                    }
                }

            }
            else
            {
                for (int i = 0; i < maskSize; i++)
                {
                    for (int j = 0; j < maskSize; j++)
                    {
                        for (int k = 0; k < maskSize; k++)
                        {
                            ret.Add(new PointInt3D
                            {
                                X = center.X + i - offset,
                                Y = center.Y + j - offset,
                                Z = center.Z + k - offset
                            });
                        }
                    }
                }
            }

            return ret;
        }

        private static HashSet<PointInt3D> GetTriangle(TrackingTimeObject timeObject, int dilateSize)
        {
            // Builds a filled triangle in the XY plane at the rounded center's Z, with its apex
            // row at Y - offset and rows widening by one voxel on each side as Y grows. For
            // dilateSize 2, maskSize is 3 and offset is 1: row Y-1 has X 0, row Y has X -1..1 and
            // row Y+1 has X -2..2, 9 points in all.
            HashSet<PointInt3D> ret = new HashSet<PointInt3D>();

            PointInt3D center = new PointInt3D
            {
                X = (int)(timeObject.CenterX + 0.5),
                Y = (int)(timeObject.CenterY + 0.5),
                Z = (int)(timeObject.CenterZ + 0.5),
            };

            int maskSize = (dilateSize - 1) * 2 + 1;
            int offset = maskSize / 2;
            for (int j = 0; j < maskSize; j++)
            {
                // Row j spans X from -j to +j, so the bottom row is 2*maskSize-1 wide, wider than
                // the GetRect square of the same dilateSize.
                for (int i = -j; i < j + 1; i++)
                {
                    ret.Add(new PointInt3D
                    {
                        X = center.X + i,
                        Y = center.Y + j - offset,
                        Z = center.Z
                    });
                }
            }

            return ret;
        }


        private static HashSet<PointInt3D> GetCorss(TrackingTimeObject timeObject, int size)
        {
            // Builds an X mark in the XY plane: the rounded center plus the four diagonal points
            // at each distance 1..size-1. Size 3 gives 1 + 4*2 = 9 points, and size 1 or less
            // gives just the center.
            HashSet<PointInt3D> ret = new HashSet<PointInt3D>();

            PointInt3D center = new PointInt3D
            {
                X = (int)(timeObject.CenterX + 0.5),
                Y = (int)(timeObject.CenterY + 0.5),
                Z = (int)(timeObject.CenterZ + 0.5),
            };

            ret.Add(center);

            for (int i = 1; i < size; i++)
            {
                ret.Add(new PointInt3D
                {
                    X = center.X + i,
                    Y = center.Y + i,
                    Z = center.Z,
                });

                ret.Add(new PointInt3D
                {
                    X = center.X + i,
                    Y = center.Y - i,
                    Z = center.Z,
                });

                ret.Add(new PointInt3D
                {
                    X = center.X - i,
                    Y = center.Y + i,
                    Z = center.Z,
                });

                ret.Add(new PointInt3D
                {
                    X = center.X - i,
                    Y = center.Y - i,
                    Z = center.Z,
                });
            }


            return ret;
        }

        public override string ToString()
        {
            // Produces text such as TrackID:5, ParentID:---, Children:7 8 with a space after each
            // child, in HashSet enumeration order.
            StringBuilder sb = new StringBuilder();
            sb.Append("TrackID:" + trackID);
            sb.Append(", ParentID:" + (parentID.HasValue ? parentID.Value.ToString() : "---"));

            sb.Append(", Children:");
            foreach (var item in children)
            {
                sb.Append(item + " ");
            }

            return sb.ToString();
        }

        /// <summary>
        /// These fields form the cache key for GetTrackingLine. The -1 start values and a null
        /// pointsCache keep the first call from hitting, and a hit returns pointsCache without
        /// reading TimeDataDic.
        /// </summary>
        private int cacheThichness = -1;
        private int cacheStartTime = -1; 
        private int cacheEndTime = -1;
        private bool cacheisTwoDMode;
        private List<PointInt3D> pointsCache;

        /// <summary>
        /// Tracking線分上の点はターゲットになる。この特性で写像してできた点集合が戻り値になる。
        /// </summary>
        public List<PointInt3D> GetTrackingLine(int thickness, int startTime = 0, int endTime = int.MaxValue, bool isTwoDMode = true)
        {
            // Clamps the window to MinTimepoint..MaxTimepoint; with Min 3, Max 10 and default
            // arguments it becomes 3..10. The clamped values, not the raw arguments, form the
            // cache key, so calls asking for 0..MaxValue and 3..10 share one entry.
            int startTimePoint = this.minTimepoint > startTime ? minTimepoint : startTime;
            int endTimePoint = this.maxTimepoint < endTime ? maxTimepoint : endTime;

            if (thickness == this.cacheThichness
                && startTimePoint == this.cacheStartTime
                && endTimePoint == this.cacheEndTime
                && this.pointsCache != null
                && isTwoDMode == this.cacheisTwoDMode)
            {
                // Each hit returns the same List instance, so a caller that modifies it changes
                // what later callers get.
                return pointsCache;
            }

            // Timepoints are filtered to the window and sorted so that segments join in time
            // order.
            var gg = this.timeDataDic
                .Where(item => item.Key >= startTimePoint && item.Key <= endTimePoint)
                .OrderBy(item => item.Key);

            HashSet<PointInt3D> temp = GetTrackingPoint_Base(gg, thickness, isTwoDMode);

            cacheThichness = thickness;
            cacheStartTime = startTimePoint;
            cacheEndTime = endTimePoint;
            this.cacheisTwoDMode = isTwoDMode;
            // The set is copied into a List in HashSet enumeration order, not in order along the
            // line.
            this.pointsCache = temp.ToList();

            return pointsCache;
        }

        /// <summary>
        /// Joins each consecutive pair of ordered centers into one set. Each inner center starts
        /// the next segment and gets the full block, while the last center gets only the
        /// cross-section.
        /// </summary>
        private HashSet<PointInt3D> GetTrackingPoint_Base(IEnumerable<KeyValuePair<int, TrackingTimeObject>> timeDataIEnumerable, int dilateSize, bool isTwoDMode)
        {
            HashSet<PointInt3D> ret = new HashSet<PointInt3D>();

            var timeList = timeDataIEnumerable.ToList();
            // An empty window yields an empty set, which GetTrackingLine then caches like any
            // other result.
            if (timeList.Count() == 0)
                return ret;

            List<PointInt3D> offsetListH;
            List<PointInt3D> offsetListV;
            List<PointInt3D> offsetListD;
            List<PointInt3D> offsetList;

            CreateOffsetPoint(dilateSize, isTwoDMode, out offsetListH, out offsetListV, out offsetListD, out offsetList);

            var firstTime = timeList.First();
            // A lone timepoint is drawn as the offsetList block with no line. Z takes no offset,
            // so in 3D mode the cube's layers land on one Z and the HashSet leaves a single XY
            // square.
            if (timeList.Count == 1)
            {
                foreach (var item in offsetList)
                {
                    PointInt3D temp = new PointInt3D
                    {
                        X = (int)(firstTime.Value.CenterX + item.X + 0.5),
                        Y = (int)(firstTime.Value.CenterY + item.Y + 0.5),
                        Z = (int)(firstTime.Value.CenterZ + 0.5)
                    };
                    ret.Add(temp);
                }

                return ret;
            }

            for (int i = 1; i < timeList.Count; i++)
            {
                var secondTime = timeList[i];

                SetLinePoint(ref ret,
                    firstTime.Value.CenterX,
                    firstTime.Value.CenterY,
                    firstTime.Value.CenterZ,
                    secondTime.Value.CenterX,
                    secondTime.Value.CenterY,
                    secondTime.Value.CenterZ,
                    offsetList,
                    offsetListH, offsetListV, offsetListD);

                // Advancing firstTime makes the next segment start where this one ended.
                firstTime = secondTime;
            }

            return ret;
        }

        /// <summary>
        /// Returns the XY bounding box of the window's centers, grown by thickness-1 on each side
        /// and ignoring Z; width and height count both edge pixels. Example: thickness 3 with
        /// centers at X 10.4 and 20.7 gives X from 8 to 22 and width 15.
        /// </summary>
        public Int32Rect GetMinRectangle(int thickness, int startTime = 0, int endTime = int.MaxValue)
        {
            int startTimePoint = this.minTimepoint > startTime ? minTimepoint : startTime;
            int endTimePoint = this.maxTimepoint < endTime ? maxTimepoint : endTime;

            // Bounds start at the int extremes so that the first center sets them.
            double x_start = int.MaxValue, x_end = int.MinValue, y_start = int.MaxValue, y_end = int.MinValue;

            var myIEnumerable = this.timeDataDic
                .Where(item => item.Key >= startTimePoint && item.Key <= endTimePoint)
                .OrderBy(item => item.Key);

            // An empty window returns Int32Rect.Empty rather than a rectangle built from the
            // extremes.
            if (myIEnumerable.Count() == 0)
                return Int32Rect.Empty;

            int expanSize = thickness - 1;

            foreach (var point in myIEnumerable)
            {
                if (x_start > point.Value.CenterX - expanSize)
                    x_start = (int)point.Value.CenterX - expanSize;
                if (x_end < point.Value.CenterX + expanSize)
                    x_end = (int)point.Value.CenterX + expanSize;
                if (y_start > point.Value.CenterY - expanSize)
                    y_start = (int)point.Value.CenterY - expanSize;
                if (y_end < point.Value.CenterY + expanSize)
                    y_end = (int)point.Value.CenterY + expanSize;
            }

            return new Int32Rect((int)x_start, (int)y_start, (int)(x_end - x_start + 1), (int)(y_end - y_start + 1));
        }

        /// <summary>
        /// Item1 is a GetRect block at the first timepoint in the window and Item2 is a GetTriangle
        /// at the last. Item1 is null for an empty window, and Item2 is null unless there are at
        /// least two timepoints. The triangle is flat in XY whatever isTwoDMode says.
        /// </summary>
        public Tuple<HashSet<PointInt3D>, HashSet<PointInt3D>> GetTrackingStartAndEndPoint(int thickness, int startTime = 0, int endTime = int.MaxValue, bool isTwoDMode = true)
        {
            int startTimePoint = this.minTimepoint > startTime ? minTimepoint : startTime;
            int endTimePoint = this.maxTimepoint < endTime ? maxTimepoint : endTime;

            var timeList = this.timeDataDic
                .Where(item => item.Key >= startTimePoint && item.Key <= endTimePoint)
                .OrderBy(item => item.Key)
                .ToList();

            HashSet<PointInt3D> temp1 = null;
            HashSet<PointInt3D> temp2 = null;

            if (timeList.Count() > 0)
            {
                temp1 = GetRect(timeList.First().Value, thickness, isTwoDMode);
                if (timeList.Count() > 1)
                {
                    temp2 = GetTriangle(timeList[timeList.Count - 1].Value, thickness);
                }
            }

            return new Tuple<HashSet<PointInt3D>, HashSet<PointInt3D>>(temp1, temp2);
        }

        /// <summary>
        /// Returns a GetRect block at the last timepoint in the window, or null when the window is
        /// empty. With a single timepoint this is the same block GetTrackingStartAndEndPoint gives
        /// as its start marker.
        /// </summary>
        public HashSet<PointInt3D> GetTrackingEndPoint(int thickness, int startTime = 0, int endTime = int.MaxValue, bool isTwoDMode = true)
        {
            int startTimePoint = this.minTimepoint > startTime ? minTimepoint : startTime;
            int endTimePoint = this.maxTimepoint < endTime ? maxTimepoint : endTime;

            var timeList = this.timeDataDic
                .Where(item => item.Key >= startTimePoint && item.Key <= endTimePoint)
                .OrderBy(item => item.Key)
                .ToList();

            HashSet<PointInt3D> temp = null;

            if (timeList.Count() > 0)
            {
                temp = GetRect(timeList[timeList.Count - 1].Value, thickness, isTwoDMode);
            }

            return temp;
        }

        #region  流出／流入
        /// <summary>
        /// Reads the layout SetStream writes: Int64 track ID, then a Boolean parent flag followed
        /// by an Int64 parent ID only when true, then an Int32 child count and that many Int64
        /// children. Next come Int32 min and max timepoints and an Int32 record count, then each
        /// TrackingTimeObject record read from the same stream.
        /// </summary>
        internal static TrackingObject GetInstanceFromBinary(Stream stream, Encoding encoding)
        {
            TrackingObject instance = new TrackingObject();

            // leaveOpen is true, so disposing the reader at the end leaves the caller's stream
            // open for whatever follows.
            BinaryReader sr = new BinaryReader(stream, encoding, true);
            instance.TrackID = sr.ReadInt64();
            if (sr.ReadBoolean())
            {
                instance.ParentID = sr.ReadInt64();
            }
            int trackCount = sr.ReadInt32();
            for (int i = 0; i < trackCount; i++)
            {
                // Duplicate child IDs collapse into one entry in the HashSet.
                instance.Children.Add(sr.ReadInt64());
            }
            // Min and max are taken as stored, not recomputed from the records.
            instance.MinTimepoint = sr.ReadInt32();
            instance.MaxTimepoint = sr.ReadInt32();
            int timeCount = sr.ReadInt32();
            for (int i = 0; i < timeCount; i++)
            {
                TrackingTimeObject temp = TrackingTimeObject.GetInstanceFromBinary(stream, encoding);
                // Two records with the same TimePoint make Dictionary.Add throw ArgumentException.
                instance.TimeDataDic.Add(temp.TimePoint, temp);
            }
            sr.Dispose();


            return instance;
        }

        /// <summary>
        /// Writes fields in the exact order GetInstanceFromBinary reads them, so changing either
        /// side alone breaks reading. BitConverter.GetBytes of a bool is one byte, matching
        /// ReadBoolean.
        /// </summary>
        internal void SetStream(Stream stream, Encoding encoding)
        {
            BinaryWriter sw = new BinaryWriter(stream, encoding, true);
            sw.Write(BitConverter.GetBytes(this.trackID));
            sw.Write(BitConverter.GetBytes(this.parentID.HasValue));
            if (this.parentID.HasValue)
                sw.Write(BitConverter.GetBytes(this.parentID.Value));

            // A null Children or TimeDataDic is written as count 0 and reads back as an empty
            // collection.
            sw.Write(BitConverter.GetBytes(this.Children != null ? this.Children.Count : 0));
            if (this.Children != null)
            {
                foreach (var Child in this.Children)
                {
                    sw.Write(BitConverter.GetBytes(Child));
                }
            }

            sw.Write(BitConverter.GetBytes(this.minTimepoint));
            sw.Write(BitConverter.GetBytes(this.maxTimepoint));
            sw.Write(BitConverter.GetBytes(this.TimeDataDic != null ? this.TimeDataDic.Count : 0));
            if (this.TimeDataDic != null)
            {
                // Each record writes itself, in dictionary order; reading keys the records by
                // TimePoint, so their order does not matter on reload.
                foreach (var timedataitem in this.TimeDataDic.Values)
                {
                    timedataitem.SetStream(stream, encoding);
                }
            }

            // Flush pushes the writer's bytes to the stream, and leaveOpen keeps the stream usable
            // after Dispose.
            sw.Flush();
            sw.Dispose();
        }
        #endregion
    }
}
