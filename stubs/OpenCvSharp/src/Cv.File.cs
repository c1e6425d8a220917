// Stand-in for OpenCvSharp 2.x written for this project: Cv.SaveImage / Cv.LoadImage on
// uncompressed baseline TIFF files (one strip, 8 or 16 bit unsigned or 32 bit float samples,
// 1 to 4 channels), in managed code. Every file is written as TIFF whatever its extension; files
// in other formats are refused with an OpenCVException.
using System;
using System.Collections.Generic;
using System.IO;

namespace OpenCvSharp
{
    /// <summary>Unchanged keeps the file's depth and channel count.</summary>
    public enum LoadMode { Unchanged = -1 }

    public static partial class Cv
    {
        /// <summary>Writes img as a little-endian TIFF; channels are stored in file order R, G, B, A
        /// (the image holds B, G, R, A).</summary>
        public static bool SaveImage(string fileName, CvArr img)
        {
            int w = img.w, h = img.h, cn = img.cn, bytes = DepthSizeOf(img.depth);
            var format = img.depth == BitDepth.F32 ? 3 : 1;
            if (img.depth != BitDepth.U8 && img.depth != BitDepth.U16 && img.depth != BitDepth.F32)
            {
                throw new OpenCVException("SaveImage: only 8 bit, 16 bit and float images can be written");
            }
            var entries = new List<ushort[]>();
            using (var bw = new BinaryWriter(File.Create(fileName)))
            {
                var dataSize = w * h * cn * bytes;
                const int dataOffset = 8;
                bw.Write((byte)'I'); bw.Write((byte)'I'); bw.Write((ushort)42);
                bw.Write((uint)(dataOffset + dataSize + (dataSize & 1)));
                for (var y = 0; y < h; y++)
                    for (var x = 0; x < w; x++)
                        for (var c = 0; c < cn; c++)
                        {
                            var v = img.Get(y, x, cn >= 3 && c < 3 ? 2 - c : c);
                            if (bytes == 1) bw.Write((byte)v);
                            else if (bytes == 2) bw.Write((ushort)v);
                            else bw.Write((float)v);
                        }
                if ((dataSize & 1) != 0) bw.Write((byte)0);

                var tags = new List<Tuple<ushort, ushort, uint>>
                {
                    Tuple.Create((ushort)256, (ushort)4, (uint)w),
                    Tuple.Create((ushort)257, (ushort)4, (uint)h),
                    Tuple.Create((ushort)258, (ushort)3, (uint)(bytes * 8)),
                    Tuple.Create((ushort)259, (ushort)3, 1u),
                    Tuple.Create((ushort)262, (ushort)3, cn >= 3 ? 2u : 1u),
                    Tuple.Create((ushort)273, (ushort)4, (uint)dataOffset),
                    Tuple.Create((ushort)277, (ushort)3, (uint)cn),
                    Tuple.Create((ushort)278, (ushort)4, (uint)h),
                    Tuple.Create((ushort)279, (ushort)4, (uint)dataSize),
                    Tuple.Create((ushort)284, (ushort)3, 1u),
                };
                if (cn == 2 || cn == 4) tags.Add(Tuple.Create((ushort)338, (ushort)3, 2u));
                tags.Add(Tuple.Create((ushort)339, (ushort)3, (uint)format));
                bw.Write((ushort)tags.Count);
                foreach (var t in tags)
                {
                    // BitsPerSample and SampleFormat hold one value per channel; more than two
                    // shorts do not fit in the entry and go after the directory.
                    var count = t.Item1 == 258 || t.Item1 == 339 ? cn : 1;
                    bw.Write(t.Item1); bw.Write(t.Item2); bw.Write((uint)count);
                    if (count > 2) { bw.Write(0u); continue; }
                    if (t.Item2 == 4) bw.Write(t.Item3);
                    else { bw.Write((ushort)t.Item3); bw.Write((ushort)(count == 2 ? t.Item3 : 0)); }
                }
                bw.Write(0u);
                foreach (var t in tags)
                {
                    if ((t.Item1 != 258 && t.Item1 != 339) || cn <= 2) continue;
                    var at = (uint)bw.BaseStream.Position;
                    for (var c = 0; c < cn; c++) bw.Write((ushort)t.Item3);
                    var back = bw.BaseStream.Position;
                    var entry = tags.IndexOf(t);
                    bw.BaseStream.Position = dataOffset + dataSize + (dataSize & 1) + 2 + entry * 12 + 8;
                    bw.Write(at);
                    bw.BaseStream.Position = back;
                }
            }
            return true;
        }

        static int DepthSizeOf(BitDepth d) { return CvArr.DepthSize(d); }

        /// <summary>Reads an uncompressed TIFF (either byte order) into an image of the file's depth
        /// and channel count, with colour channels in the image order B, G, R, A.</summary>
        public static IplImage LoadImage(string fileName, LoadMode flags)
        {
            var b = File.ReadAllBytes(fileName);
            if (b.Length < 8 || !((b[0] == 'I' && b[1] == 'I') || (b[0] == 'M' && b[1] == 'M')))
            {
                throw new OpenCVException("LoadImage: not a TIFF file: " + fileName);
            }
            var big = b[0] == 'M';
            Func<long, int, uint> rd = (pos, n) =>
            {
                uint v = 0;
                for (var i = 0; i < n; i++) v |= (uint)b[pos + (big ? n - 1 - i : i)] << (8 * i);
                return v;
            };
            var ifd = rd(4, 4);
            var count = rd(ifd, 2);
            var tags = new Dictionary<int, uint[]>();
            for (var e = 0; e < count; e++)
            {
                var p = ifd + 2 + e * 12;
                int tag = (int)rd(p, 2), type = (int)rd(p + 2, 2);
                var n = (int)rd(p + 4, 4);
                var size = type == 3 ? 2 : type == 4 ? 4 : 1;
                var at = n * size > 4 ? rd(p + 8, 4) : p + 8;
                var vals = new uint[n];
                for (var i = 0; i < n; i++) vals[i] = rd(at + i * size, size);
                tags[tag] = vals;
            }
            Func<int, uint, uint> tagOr = (t, d) => tags.ContainsKey(t) ? tags[t][0] : d;
            int w = (int)tagOr(256, 0), h = (int)tagOr(257, 0), bits = (int)tagOr(258, 1), cn = (int)tagOr(277, 1);
            var format = tagOr(339, 1);
            if (tagOr(259, 1) != 1 || tagOr(284, 1) != 1 || !tags.ContainsKey(273) || !(bits == 8 || bits == 16 || (bits == 32 && format == 3)))
            {
                throw new OpenCVException("LoadImage: only uncompressed 8 bit, 16 bit or float TIFF files can be read: " + fileName);
            }
            var img = new IplImage(w, h, bits == 8 ? BitDepth.U8 : bits == 16 ? BitDepth.U16 : BitDepth.F32, cn);
            var bytes = bits / 8;
            var offsets = tags[273];
            var counts = tags.ContainsKey(279) ? tags[279] : new[] { (uint)(w * h * cn * bytes) };
            var k = 0L;
            var total = (long)w * h * cn;
            for (var s = 0; s < offsets.Length && k < total; s++)
                for (var o = 0L; o + bytes <= counts[s] && k < total; o += bytes, k++)
                {
                    var raw = rd(offsets[s] + o, bytes);
                    var v = bits == 32 ? BitConverter.ToSingle(BitConverter.GetBytes(raw), 0) : raw;
                    int c = (int)(k % cn), x = (int)(k / cn % w), y = (int)(k / cn / w);
                    img.Set(y, x, cn >= 3 && c < 3 ? 2 - c : c, v);
                }
            return img;
        }
    }
}
