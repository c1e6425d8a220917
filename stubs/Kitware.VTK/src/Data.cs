// Stand-in written for this project for Kitware ActiViz (Kitware.VTK): image data and the
// pipeline pieces that the 3D views call. The image filters do their work in managed code
// (append, flip, Gaussian smoothing, PNG writing); a window capture gives empty (zero) pixels,
// because nothing is rendered.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Kitware.VTK
{
    public class vtkDataObject : vtkObject
    {
    }

    public class vtkDataSet : vtkDataObject
    {
    }

    /// <summary>A value array; its memory is either allocated here or lent by the caller.</summary>
    public class vtkDataArray : vtkObject
    {
        internal int DataType;
        internal int NumberOfComponents = 1;
        internal long NumberOfValues;
        internal IntPtr Data = IntPtr.Zero;
        private bool _owned;

        internal static int SizeOf(int dataType)
        {
            // Type codes not listed here throw NotSupportedException; VTK arrays support further
            // scalar types.
            switch (dataType)
            {
                case 2: case 3: case 15: return 1;
                case 4: case 5: return 2;
                case 6: case 7: case 10: return 4;
                case 11: return 8;
                default: throw new NotSupportedException("VTK scalar type " + dataType);
            }
        }

        internal void Allocate(int dataType, int components, long tuples)
        {
            Free();
            DataType = dataType;
            NumberOfComponents = components;
            NumberOfValues = tuples * components;
            long bytes = NumberOfValues * SizeOf(dataType);
            Data = Marshal.AllocHGlobal(new IntPtr(Math.Max(bytes, 1)));
            _owned = true;
            // The new values are zeroed here, while VTK leaves freshly allocated scalars
            // uninitialised, so code run against the real library must not count on zeros.
            unsafe
            {
                byte* p = (byte*)Data;
                for (long i = 0; i < bytes; i++)
                {
                    p[i] = 0;
                }
            }
        }

        /// <summary>
        /// Uses the caller's memory of <paramref name="size"/> values; with save = 1 it is never
        /// freed here.
        /// </summary>
        public void SetVoidArray(IntPtr array, long size, int save)
        {
            Free();
            Data = array;
            NumberOfValues = size;
            _owned = save == 0;
            Modified();
        }

        internal unsafe double GetValue(long index)
        {
            switch (DataType)
            {
                case 2: case 15: return ((sbyte*)Data)[index];
                case 3: return ((byte*)Data)[index];
                case 4: return ((short*)Data)[index];
                case 5: return ((ushort*)Data)[index];
                case 6: return ((int*)Data)[index];
                case 7: return ((uint*)Data)[index];
                case 10: return ((float*)Data)[index];
                case 11: return ((double*)Data)[index];
                default: throw new NotSupportedException("VTK scalar type " + DataType);
            }
        }

        /// <summary>Stores a value converted as a C++ static_cast does (integers truncate).</summary>
        internal unsafe void SetValue(long index, double value)
        {
            switch (DataType)
            {
                case 2: case 15: ((sbyte*)Data)[index] = (sbyte)value; break;
                case 3: ((byte*)Data)[index] = (byte)value; break;
                case 4: ((short*)Data)[index] = (short)value; break;
                case 5: ((ushort*)Data)[index] = (ushort)value; break;
                case 6: ((int*)Data)[index] = (int)value; break;
                case 7: ((uint*)Data)[index] = (uint)value; break;
                case 10: ((float*)Data)[index] = (float)value; break;
                case 11: ((double*)Data)[index] = value; break;
                default: throw new NotSupportedException("VTK scalar type " + DataType);
            }
        }

        private void Free()
        {
            if (_owned && Data != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(Data);
            }
            Data = IntPtr.Zero;
            _owned = false;
        }

        protected override void Dispose(bool disposing)
        {
            Free();
            base.Dispose(disposing);
        }
    }

    public class vtkPointData : vtkObject
    {
        internal vtkDataArray Scalars;

        public vtkDataArray GetScalars() => Scalars;
    }

    /// <summary>A regular grid of points starting at the origin, with point scalars.</summary>
    public class vtkImageData : vtkDataSet
    {
        internal readonly int[] Dimensions = new int[3];
        internal readonly double[] Spacing = { 1, 1, 1 };
        private readonly vtkPointData _pointData = new vtkPointData();

        public static new vtkImageData New() => new vtkImageData();

        public void SetDimensions(int i, int j, int k)
        {
            Dimensions[0] = i;
            Dimensions[1] = j;
            Dimensions[2] = k;
            Modified();
        }

        public void SetSpacing(double x, double y, double z)
        {
            Spacing[0] = x;
            Spacing[1] = y;
            Spacing[2] = z;
            Modified();
        }

        public void AllocateScalars(int dataType, int numComponents)
        {
            var scalars = new vtkDataArray();
            scalars.Allocate(dataType, numComponents, (long)Dimensions[0] * Dimensions[1] * Dimensions[2]);
            _pointData.Scalars = scalars;
            Modified();
        }

        public vtkPointData GetPointData() => _pointData;

        /// <summary>Takes the other image's shape and shares its scalars, as VTK's shallow copy does.</summary>
        public void ShallowCopy(vtkDataObject src)
        {
            var image = (vtkImageData)src;
            SetDimensions(image.Dimensions[0], image.Dimensions[1], image.Dimensions[2]);
            SetSpacing(image.Spacing[0], image.Spacing[1], image.Spacing[2]);
            _pointData.Scalars = image._pointData.Scalars;
        }

        public IntPtr GetScalarPointer() => _pointData.Scalars?.Data ?? IntPtr.Zero;

        public int GetNumberOfScalarComponents() => _pointData.Scalars?.NumberOfComponents ?? 1;

        public double[] GetBounds()
        {
            var bounds = new double[6];
            for (int a = 0; a < 3; a++)
            {
                // Every axis starts at zero because this stub keeps no origin; VTK shifts the
                // bounds by the image origin.
                bounds[2 * a] = 0;
                bounds[2 * a + 1] = (Dimensions[a] - 1) * Spacing[a];
            }
            return bounds;
        }

        /// <summary>Range of the first component of the point scalars, as VTK computes it.</summary>
        public double[] GetScalarRange()
        {
            var scalars = _pointData.Scalars;
            double min = double.MaxValue, max = double.MinValue;
            if (scalars != null && scalars.Data != IntPtr.Zero)
            {
                for (long i = 0; i < scalars.NumberOfValues; i += scalars.NumberOfComponents)
                {
                    double v = scalars.GetValue(i);
                    min = Math.Min(min, v);
                    max = Math.Max(max, v);
                }
            }
            return min <= max ? new[] { min, max } : new[] { 0.0, 1.0 };
        }

        internal long PointCount => (long)Dimensions[0] * Dimensions[1] * Dimensions[2];

        internal long TupleIndex(int x, int y, int z) => ((long)z * Dimensions[1] + y) * Dimensions[0] + x;

        /// <summary>Gives this image the shape of another, with new zeroed scalars of its type.</summary>
        internal void AllocateLike(vtkImageData source, int[] dimensions)
        {
            SetDimensions(dimensions[0], dimensions[1], dimensions[2]);
            SetSpacing(source.Spacing[0], source.Spacing[1], source.Spacing[2]);
            var scalars = source.GetPointData().GetScalars();
            AllocateScalars(scalars.DataType, scalars.NumberOfComponents);
        }
    }

    /// <summary>The output port of an algorithm, which another algorithm takes as its input.</summary>
    public class vtkAlgorithmOutput : vtkObject
    {
        internal vtkAlgorithm Producer;
    }

    public class vtkAlgorithm : vtkObject
    {
        private readonly List<object> _inputs = new List<object>();
        private vtkAlgorithmOutput _outputPort;
        private ulong _executeTime;

        public vtkAlgorithmOutput GetOutputPort() => _outputPort ?? (_outputPort = new vtkAlgorithmOutput { Producer = this });

        public void SetInputConnection(vtkAlgorithmOutput input)
        {
            _inputs.Clear();
            _inputs.Add(input);
            Modified();
        }

        public void SetInputData(vtkDataObject input)
        {
            _inputs.Clear();
            _inputs.Add(input);
            Modified();
        }

        public void SetInputDataObject(int port, vtkDataObject input)
        {
            // Only port 0 is read by the filters of this stand-in.
            if (port == 0)
            {
                SetInputData(input);
            }
        }

        public void AddInputData(vtkDataObject input)
        {
            _inputs.Add(input);
            Modified();
        }

        public void RemoveAllInputs()
        {
            _inputs.Clear();
            Modified();
        }

        /// <summary>
        /// Brings the producers up to date, then this algorithm's output; as in VTK, it runs again
        /// only when it or an input was modified since it last ran.
        /// </summary>
        public virtual void Update()
        {
            var inputs = GetInputs();
            ulong newest = MTime;
            foreach (var input in inputs)
            {
                newest = Math.Max(newest, input?.MTime ?? 0);
            }
            if (newest > _executeTime)
            {
                RequestData(inputs);
                _executeTime = Tick();
            }
        }

        internal List<vtkDataObject> GetInputs()
        {
            var result = new List<vtkDataObject>();
            foreach (var input in _inputs)
            {
                if (input is vtkAlgorithmOutput port)
                {
                    port.Producer.Update();
                    result.Add(port.Producer.GetOutputDataObject());
                }
                else
                {
                    result.Add((vtkDataObject)input);
                }
            }
            return result;
        }

        internal virtual vtkDataObject GetOutputDataObject() => null;

        internal virtual void RequestData(List<vtkDataObject> inputs)
        {
        }
    }

    public class vtkImageAlgorithm : vtkAlgorithm
    {
        private readonly vtkImageData _output = new vtkImageData();

        public vtkImageData GetOutput() => _output;

        internal override vtkDataObject GetOutputDataObject() => _output;
    }

    /// <summary>Joins the input images one after another along the append axis.</summary>
    public class vtkImageAppend : vtkImageAlgorithm
    {
        private int _appendAxis;

        public static new vtkImageAppend New() => new vtkImageAppend();

        public void SetAppendAxis(int axis)
        {
            _appendAxis = axis;
            Modified();
        }

        internal override void RequestData(List<vtkDataObject> inputs)
        {
            var images = inputs.ConvertAll(i => (vtkImageData)i);
            if (images.Count == 0)
            {
                return;
            }
            var dims = (int[])images[0].Dimensions.Clone();
            dims[_appendAxis] = 0;
            foreach (var image in images)
            {
                dims[_appendAxis] += image.Dimensions[_appendAxis];
            }
            var output = GetOutput();
            output.AllocateLike(images[0], dims);
            var outScalars = output.GetPointData().GetScalars();
            int offset = 0;
            foreach (var image in images)
            {
                var inScalars = image.GetPointData().GetScalars();
                int comps = inScalars.NumberOfComponents;
                var d = image.Dimensions;
                for (int z = 0; z < d[2]; z++)
                    for (int y = 0; y < d[1]; y++)
                        for (int x = 0; x < d[0]; x++)
                        {
                            var p = new[] { x, y, z };
                            p[_appendAxis] += offset;
                            long src = image.TupleIndex(x, y, z) * comps;
                            long dst = output.TupleIndex(p[0], p[1], p[2]) * comps;
                            for (int c = 0; c < comps; c++)
                            {
                                outScalars.SetValue(dst + c, inScalars.GetValue(src + c));
                            }
                        }
                offset += image.Dimensions[_appendAxis];
            }
        }
    }

    /// <summary>Mirrors the input image along the filtered axis.</summary>
    public class vtkImageFlip : vtkImageAlgorithm
    {
        private int _filteredAxis;

        public static new vtkImageFlip New() => new vtkImageFlip();

        public void SetFilteredAxis(int axis)
        {
            _filteredAxis = axis;
            Modified();
        }

        internal override void RequestData(List<vtkDataObject> inputs)
        {
            var input = (vtkImageData)inputs[0];
            var output = GetOutput();
            output.AllocateLike(input, input.Dimensions);
            var inScalars = input.GetPointData().GetScalars();
            var outScalars = output.GetPointData().GetScalars();
            int comps = inScalars.NumberOfComponents;
            var d = input.Dimensions;
            for (int z = 0; z < d[2]; z++)
                for (int y = 0; y < d[1]; y++)
                    for (int x = 0; x < d[0]; x++)
                    {
                        var p = new[] { x, y, z };
                        p[_filteredAxis] = d[_filteredAxis] - 1 - p[_filteredAxis];
                        long src = input.TupleIndex(x, y, z) * comps;
                        long dst = output.TupleIndex(p[0], p[1], p[2]) * comps;
                        for (int c = 0; c < comps; c++)
                        {
                            outScalars.SetValue(dst + c, inScalars.GetValue(src + c));
                        }
                    }
        }
    }

    /// <summary>
    /// Smooths along each axis in turn with a Gaussian kernel cut off at standard deviation times
    /// radius factor; at the image border the cut kernel is normalised again.
    /// </summary>
    public class vtkImageGaussianSmooth : vtkImageAlgorithm
    {
        private readonly double[] _standardDeviations = { 2, 2, 2 };
        private readonly double[] _radiusFactors = { 1.5, 1.5, 1.5 };

        public static new vtkImageGaussianSmooth New() => new vtkImageGaussianSmooth();

        public void SetStandardDeviations(double x, double y, double z)
        {
            _standardDeviations[0] = x;
            _standardDeviations[1] = y;
            _standardDeviations[2] = z;
            Modified();
        }

        public void SetRadiusFactors(double x, double y, double z)
        {
            _radiusFactors[0] = x;
            _radiusFactors[1] = y;
            _radiusFactors[2] = z;
            Modified();
        }

        internal override void RequestData(List<vtkDataObject> inputs)
        {
            var input = (vtkImageData)inputs[0];
            var inScalars = input.GetPointData().GetScalars();
            int comps = inScalars.NumberOfComponents;
            long count = input.PointCount * comps;
            var values = new double[count];
            for (long i = 0; i < count; i++)
            {
                values[i] = inScalars.GetValue(i);
            }

            var d = input.Dimensions;
            for (int axis = 0; axis < 3; axis++)
            {
                double std = _standardDeviations[axis];
                int radius = (int)(std * _radiusFactors[axis]);
                if (std <= 0 || radius <= 0 || d[axis] < 2)
                {
                    continue;
                }
                var smoothed = new double[count];
                for (int z = 0; z < d[2]; z++)
                    for (int y = 0; y < d[1]; y++)
                        for (int x = 0; x < d[0]; x++)
                        {
                            var p = new[] { x, y, z };
                            int at = p[axis];
                            long dst = input.TupleIndex(x, y, z) * comps;
                            for (int c = 0; c < comps; c++)
                            {
                                double sum = 0, weights = 0;
                                for (int k = Math.Max(-radius, -at); k <= Math.Min(radius, d[axis] - 1 - at); k++)
                                {
                                    p[axis] = at + k;
                                    double w = Math.Exp(-(k * k) / (2 * std * std));
                                    sum += w * values[input.TupleIndex(p[0], p[1], p[2]) * comps + c];
                                    weights += w;
                                }
                                p[axis] = at;
                                smoothed[dst + c] = sum / weights;
                            }
                        }
                values = smoothed;
            }

            var output = GetOutput();
            output.AllocateLike(input, d);
            var outScalars = output.GetPointData().GetScalars();
            for (long i = 0; i < count; i++)
            {
                outScalars.SetValue(i, values[i]);
            }
        }
    }

    /// <summary>
    /// Copies a render window into an image of the window's size. Nothing is drawn in this
    /// stand-in, so the pixels are all zero.
    /// </summary>
    public class vtkWindowToImageFilter : vtkImageAlgorithm
    {
        private vtkWindow _input;
        private int _components = 3;
        private readonly double[] _viewport = { 0, 0, 1, 1 };

        public void SetInput(vtkWindow input)
        {
            _input = input;
            Modified();
        }

        public void SetInputBufferTypeToRGBA()
        {
            _components = 4;
            Modified();
        }

        public void SetViewport(double xmin, double ymin, double xmax, double ymax)
        {
            _viewport[0] = xmin;
            _viewport[1] = ymin;
            _viewport[2] = xmax;
            _viewport[3] = ymax;
            Modified();
        }

        internal override void RequestData(List<vtkDataObject> inputs)
        {
            int[] size = _input.GetSize();
            var output = GetOutput();
            output.SetDimensions(
                Math.Max(1, (int)((_viewport[2] - _viewport[0]) * size[0] + 0.5)),
                Math.Max(1, (int)((_viewport[3] - _viewport[1]) * size[1] + 0.5)),
                1);
            output.AllocateScalars(3, _components);
        }
    }

    public class vtkImageWriter : vtkImageAlgorithm
    {
        internal string FileName;

        public void SetFileName(string fileName)
        {
            FileName = fileName;
            Modified();
        }

        public virtual void Write()
        {
        }
    }

    /// <summary>Writes an unsigned char image of 1 to 4 components as a PNG, top row first.</summary>
    public class vtkPNGWriter : vtkImageWriter
    {
        public override void Write()
        {
            var image = (vtkImageData)GetInputs()[0];
            var scalars = image.GetPointData().GetScalars();
            int comps = scalars.NumberOfComponents;
            int w = image.Dimensions[0], h = image.Dimensions[1];
            using (var bitmap = new Bitmap(w, h, PixelFormat.Format32bppArgb))
            {
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                    {
                        long i = image.TupleIndex(x, y, 0) * comps;
                        // Only values from 0 to 255 can be written here, as larger ones make
                        // Color.FromArgb throw, whereas VTK's PNG writer also takes unsigned short
                        // images.
                        int r = (int)scalars.GetValue(i);
                        int g = comps >= 3 ? (int)scalars.GetValue(i + 1) : r;
                        int b = comps >= 3 ? (int)scalars.GetValue(i + 2) : r;
                        int a = comps == 2 ? (int)scalars.GetValue(i + 1) : comps == 4 ? (int)scalars.GetValue(i + 3) : 255;
                        // VTK's first row is the bottom one.
                        bitmap.SetPixel(x, h - 1 - y, Color.FromArgb(a, r, g, b));
                    }
                bitmap.Save(FileName, ImageFormat.Png);
            }
        }
    }

    public class vtkPolyDataAlgorithm : vtkAlgorithm
    {
    }

    /// <summary>A line between two points; its polygon output is only drawn, so it is not built.</summary>
    public class vtkLineSource : vtkPolyDataAlgorithm
    {
        private readonly double[] _point1 = { -0.5, 0, 0 };
        private readonly double[] _point2 = { 0.5, 0, 0 };

        public static new vtkLineSource New() => new vtkLineSource();

        public void SetPoint1(double x, double y, double z)
        {
            _point1[0] = x;
            _point1[1] = y;
            _point1[2] = z;
            Modified();
        }

        public void SetPoint2(double x, double y, double z)
        {
            _point2[0] = x;
            _point2[1] = y;
            _point2[2] = z;
            Modified();
        }
    }
}
