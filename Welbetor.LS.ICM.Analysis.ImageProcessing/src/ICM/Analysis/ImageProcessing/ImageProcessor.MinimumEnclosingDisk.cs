/*
 * Finds a smallest circle or sphere around one object's points. It shuffles and pixel-scales them,
 * then starts from the disk whose diameter joins the first two. Each point outside the current
 * disk is passed, with the points accepted so far, to GetMimimumEnclosingDiskWithPoint, which
 * updates radius, center and boundary points by ref.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        private void GetMimimumEnclosingDisk(List<Point3D> zPolygon, int endCount, out double sqradius, out Point3D center, out List<Point3D> points)
        {
            sqradius = -1;
            center = new Point3D(-1, -1, -1);
            points = new List<Point3D>();

            // The random order comes from sorting on fresh Guid keys; zPolygon itself is not
            // reordered.
            var rPoly = zPolygon.OrderBy(i => Guid.NewGuid()).ToList();
            var pixPoly = ConvertZPolygonToZPolygonPixelRate(rPoly);
            if (pixPoly.Count == 1)
            {
                sqradius = 0;
                center = pixPoly[0];
                points.Add(center);
                return;
            }

            Point3D p1 = pixPoly[0], p2 = pixPoly[1];
            center.X = (p1.X + p2.X) / 2;
            center.Y = (p1.Y + p2.Y) / 2;
            center.Z = (p1.Z + p2.Z) / 2;
            // Squared radius of the two-point disk: e.g. p1 (0,0,0) and p2 (2,0,0) give center
            // (1,0,0) and sqradius 1.
            sqradius = (p1.X - center.X) * (p1.X - center.X) + (p1.Y - center.Y) * (p1.Y - center.Y) + (p1.Z - center.Z) * (p1.Z - center.Z);
            points.Add(p1);
            points.Add(p2);

            if (pixPoly.Count <= 2)
                return;

            List<Point3D> ps_rPoly = new List<Point3D>();
            ps_rPoly.Add(p1);
            ps_rPoly.Add(p2);

            for (int i = 2; i < pixPoly.Count; i++)
            {
                var p3 = pixPoly[i];
                // The 0.0001 slack on the squared distance lets points lying on the boundary, up
                // to rounding, count as inside.
                if ((p3.X - center.X) * (p3.X - center.X) + (p3.Y - center.Y) * (p3.Y - center.Y) + (p3.Z - center.Z) * (p3.Z - center.Z) <= sqradius + 0.0001)
                {
                    ps_rPoly.Add(p3);
                }
                else
                {
                    points.Clear();
                    points.Add(p3);
                    GetMimimumEnclosingDiskWithPoint(ps_rPoly, endCount, ref sqradius, ref center, ref points);
                    ps_rPoly.Insert(0, p3);
                }
            }
        }
    }
}
