// Stand-in written for this project for Kitware ActiViz (Kitware.VTK): the transforms that the 3D
// views call, computed in managed code as VTK does (4x4 matrices, concatenation pre-multiplies,
// angles in degrees).
using System;

namespace Kitware.VTK
{
    internal static class Matrix4
    {
        internal static double[] Identity() => new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

        internal static double[] Multiply(double[] a, double[] b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += a[i * 4 + k] * b[k * 4 + j];
            return r;
        }

        internal static double[] Translation(double x, double y, double z)
        {
            var m = Identity();
            m[3] = x;
            m[7] = y;
            m[11] = z;
            return m;
        }

        /// <summary>Right-handed rotation by angle degrees about the axis (x, y, z).</summary>
        internal static double[] Rotation(double angle, double x, double y, double z)
        {
            var m = Identity();
            double len = Math.Sqrt(x * x + y * y + z * z);
            if (angle == 0 || len == 0)
            {
                return m;
            }
            x /= len;
            y /= len;
            z /= len;
            double rad = angle * Math.PI / 180, c = Math.Cos(rad), s = Math.Sin(rad), t = 1 - c;
            m[0] = t * x * x + c; m[1] = t * x * y - s * z; m[2] = t * x * z + s * y;
            m[4] = t * x * y + s * z; m[5] = t * y * y + c; m[6] = t * y * z - s * x;
            m[8] = t * x * z - s * y; m[9] = t * y * z + s * x; m[10] = t * z * z + c;
            return m;
        }

        internal static double[] TransformPoint(double[] m, double x, double y, double z)
        {
            double w = m[12] * x + m[13] * y + m[14] * z + m[15];
            return new[]
            {
                (m[0] * x + m[1] * y + m[2] * z + m[3]) / w,
                (m[4] * x + m[5] * y + m[6] * z + m[7]) / w,
                (m[8] * x + m[9] * y + m[10] * z + m[11]) / w,
            };
        }
    }

    public class vtkAbstractTransform : vtkObject
    {
    }

    public class vtkHomogeneousTransform : vtkAbstractTransform
    {
        internal double[] Matrix = Matrix4.Identity();

        public double[] TransformPoint(double x, double y, double z) => Matrix4.TransformPoint(Matrix, x, y, z);
    }

    public class vtkLinearTransform : vtkHomogeneousTransform
    {
    }

    public class vtkTransform : vtkLinearTransform
    {
        public static new vtkTransform New() => new vtkTransform();

        public void Identity()
        {
            Matrix = Matrix4.Identity();
            Modified();
        }

        public void Translate(double x, double y, double z) => Concatenate(Matrix4.Translation(x, y, z));

        public void RotateX(double angle) => Concatenate(Matrix4.Rotation(angle, 1, 0, 0));

        public void RotateWXYZ(double angle, double x, double y, double z) => Concatenate(Matrix4.Rotation(angle, x, y, z));

        /// <summary>
        /// Always pre-multiplies, VTK's default, so a later Translate or Rotate acts on points
        /// first; this stub has no PostMultiply mode to reverse that.
        /// </summary>
        private void Concatenate(double[] m)
        {
            Matrix = Matrix4.Multiply(Matrix, m);
            Modified();
        }
    }
}
