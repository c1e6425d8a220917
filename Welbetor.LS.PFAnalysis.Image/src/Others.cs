/*
 * Defines keyed containers of images and the binary format used to store them. An ImageStack maps
 * an int key to an IImage, and the MultiImageStack types group several ImageStacks under a
 * generic, string or int key. Clone makes a deep copy at each level, down to each image's own
 * Clone. SetStream writes a version, the entry count, then each key followed by a length-prefixed
 * image. FromStream reads the same layout back, and Check compares two stacks entry by entry
 * through ImageBinaryConverter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Welbetor.LS.PFAnalysis.Image
{
    public class MultiImageStack<T> : Dictionary<T, ImageStack>, ICloneable
    {
        /// <summary>
        /// Keys are reused as they are, but each ImageStack is cloned, so editing an image in the
        /// copy does not touch the source.
        /// </summary>
        public virtual object Clone()
        {
            var stack = new MultiImageStack<T>();
            foreach (var pair in this)
            {
                stack.Add(pair.Key, pair.Value.Clone() as ImageStack);
            }

            return stack;
        }
    }

    public class StringImageStack : MultiImageStack<string>
    {
        /// <summary>
        /// This hides the base Clone rather than overriding it. A call made through a
        /// MultiImageStack&lt;string&gt; reference runs the base method and returns a plain
        /// MultiImageStack&lt;string&gt;.
        /// </summary>
        public new object Clone()
        {
            var stack = new StringImageStack();
            foreach (var pair in this)
            {
                stack.Add(pair.Key, pair.Value.Clone() as ImageStack);
            }

            return stack;
        }
    }

    public class NumericImageStack : MultiImageStack<int>
    {
        /// <summary>
        /// This also hides the base Clone, so the call must be made on a NumericImageStack
        /// reference to get a NumericImageStack back.
        /// </summary>
        public new object Clone()
        {
            var stack = new NumericImageStack();
            foreach (var pair in this)
            {
                stack.Add(pair.Key, pair.Value.Clone() as ImageStack);
            }

            return stack;
        }
    }

    public class ImageStack : Dictionary<int, IImage>, ICloneable
    {
        internal const int Current_Version = Version1;
        internal const int Version1 = 1;

        public object Clone()
        {
            var stack = new ImageStack();
            foreach (var pair in this)
            {
                stack.Add(pair.Key, pair.Value.Clone() as IImage);
            }
            return stack;
        }

        public MemoryStream GetStream()
        {
            // The stream is left positioned after the written data, so a caller must rewind it
            // before reading it back.
            var stream = new MemoryStream();
            this.SetStream(stream);
            return stream;
        }

        public void SetStream(Stream stream)
        {
            // Passing leaveOpen true means that closing the writer flushes it but leaves the
            // caller's stream usable.
            var writer = new BinaryWriter(stream, Encoding.UTF8, true);
            writer.Write(BitConverter.GetBytes(Current_Version));
            writer.Write(BitConverter.GetBytes(this.Count));
            foreach (var pair in this)
            {
                writer.Write(BitConverter.GetBytes(pair.Key));
                ImageBinaryConverter.WriteBinaryWithLength(pair.Value.SetStream, stream, writer);
            }
            writer.Close();
            writer.Dispose();
        }

        /// <summary>
        /// This reads the layout SetStream writes: int version, int count, then for each entry an
        /// int key, a 64-bit byte length, and that many bytes for one image. The type argument is
        /// passed on to ImageBinaryConverter.FromSteam.
        /// </summary>
        public static ImageStack FromStream(Stream stream, Type type = null)
        {
            var stack = new ImageStack();
            var reader = new BinaryReader(stream, Encoding.UTF8, true);
            var version = reader.ReadInt32();
            var count = reader.ReadInt32();
            for (var i = 0; i < count; i++)
            {
                var key = reader.ReadInt32();
                var len = reader.ReadInt64();
                var subStream = ImageBinaryConverter.GetSubStream(stream, len);
                var image = ImageBinaryConverter.FromSteam(subStream, type);
                subStream.Close();
                stack.Add(key, image);
            }

            reader.Close();
            return stack;
        }

        /// <summary>
        /// The indexer lookup stack[key] throws KeyNotFoundException when a key exists here but not
        /// in the other stack, even if the counts match.
        /// </summary>
        public bool Check(ImageStack stack)
        {
            if (this.Count != stack.Count)
            {
                return false;
            }

            foreach (var pair in this)
            {
                var key = pair.Key;
                var s1 = this[key];
                var s2 = stack[key];
                if (!ImageBinaryConverter.Check(s1, s2))
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// The numbers are the TIFF field-type codes for these names.
    /// </summary>
    public enum EIFDType
    {
        BYTE = 1,
        ASCII = 2,
        SHORT = 3,
        LONG = 4,
        RATIONAL = 5,
        UNDEFINED = 7,
        SLONG = 9,
        SRATIONAL = 10
    }
}
