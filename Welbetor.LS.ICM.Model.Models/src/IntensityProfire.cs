/*
 * Estimates a profile's peak: the highest sample and its neighbours go to FindMaxFrom3Point, which
 * returns the parabola vertex and a width at 1% of the Y span above the minimum; that width is
 * then scaled by 1.8.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Welbetor.LS.ICM.Model.Models
{
    public class IntensityProfire : List<Point>
    {
        public Point GetMaxAndRange(out double range)
        {
            var triPoints = this.GetMaxPointAndNeighbor();

            double max = this.Max(p => p.Y);
            double min = this.Min(p => p.Y);
            // For example, max 200 and min 100 give a threshold of 101.
            double threshold = (max - min) * 0.01 + min;

            var center = FindMaxFrom3Point.GetMaxpoint(triPoints.Item1, triPoints.Item2, triPoints.Item3, threshold, out range);
            range *= 1.8;

            return center;
        }

        private Tuple<Point, Point, Point> GetMaxPointAndNeighbor()
        {
            // Starts at (0,0) and uses a strict >, so the first of equal maxima wins and only a
            // positive Y can replace it.
            Point p = default(Point);

            foreach (var point in this)
            {
                if (point.Y > p.Y)
                {
                    p = point;
                }
            }

            var i = this.IndexOf(p);

            int index0 = -1;
            Point p0;
            if (i > 0)
            {
                index0 = i - 1;
                p0 = this[index0];
            }
            else
            {
                // When the peak is the first sample, the next sample is mirrored about it to make
                // a left neighbour.
                Point pi1 = this[i + 1];
                double dis = pi1.X - p.X;
                p0 = new Point
                {
                    X = p.X - dis,
                    Y = pi1.Y
                };
            }

            int index1 = -1;
            Point p1;
            if (i < this.Count - 1)
            {
                index1 = i + 1;
                p1 = this[index1];
            }
            else
            {
                // When the peak is the last sample, the left neighbour is mirrored instead,
                // keeping its Y.
                double dis = p.X - p0.X;
                p1 = new Point
                {
                    X = p.X + dis,
                    Y = p0.Y
                };
            }

            return new Tuple<Point, Point, Point>(p0, p, p1);
        }
    }
}
