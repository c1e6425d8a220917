using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Welbetor.LS.PFAnalysis;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFAnalysis.Utility;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// The information relating to the method preview.
    /// </summary>
    public class MethodPreviewCallbackInfo : System.EventArgs
    {
        /// <summary>
        /// The version is written to the file but never checked when reading, so a change in layout
        /// must keep the read order in step by hand.
        /// </summary>
        internal const int Current_Version = 1;
        internal const int Version1 = 1;
        /// <summary>
        /// The preview binary file name
        /// </summary>
        public const string File_Name = "PreviewBinary";
        /// <summary>
        /// The input image
        /// </summary>
        public ImageStack InputImage { get; set; }
        /// <summary>
        /// The input binary
        /// </summary>
        public ImageStack InputBinary { get; set; }
        /// <summary>
        /// The input region
        /// </summary>
        public YRegions InputRegion { get; set; }

        /// <summary>
        /// The output image
        /// </summary>
        public ImageStack OutputImage { get; set; }
        /// <summary>
        /// The output binary
        /// </summary>
        public ImageStack OutputBinary { get; set; }
        /// <summary>
        /// The output region
        /// </summary>
        public YRegions OutputRegion { get; set; }

        /// <summary>
        /// The calculated feature (currently only for CIA AD/Threshold/...)
        /// </summary>
        public double[] FeatureValue { get; set; }

        /// <summary>
        /// The feature region (currently only for CIA AD)
        /// </summary>
        public YRegions FeatureRegion { get; set; }

        static Encoding encoding = Encoding.UTF8;

        /// <summary>
        /// Saves to the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        public void Save(string path)
        {
            // Without using blocks, the file stays open if writing throws.
            var fs = new FileStream(path, FileMode.Create);
            var stream = this.GetStream();
            stream.CopyTo(fs);
            fs.Close();
            stream.Close();
        }

        /// <summary>
        /// Loads from the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static MethodPreviewCallbackInfo Load(string path)
        {
            using (var fs = new FileStream(path, FileMode.Open))
            {
                return FromStream(fs);
            }
        }
        
        /// <summary>
        /// Gets the memory stream.
        /// </summary>
        /// <returns></returns>
        MemoryStream GetStream()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream, encoding, true);

            // File layout: version int, then each field as a 0/1 presence flag followed by its
            // data, in the order below. FromStream must read in exactly the same order.
            writer.Write(BitConverter.GetBytes((int)Current_Version));

            this.WriteImageStack(this.InputImage, stream, writer);
            this.WriteImageStack(this.InputBinary, stream, writer);
            this.WriteYRegions(this.InputRegion, stream, writer);


            this.WriteImageStack(this.OutputImage, stream, writer);
            this.WriteImageStack(this.OutputBinary, stream, writer);
            this.WriteYRegions(this.OutputRegion, stream, writer);

            this.WriteDoubleArray(this.FeatureValue, writer);
            this.WriteYRegions(this.FeatureRegion, stream, writer);

            // The writer was made with leaveOpen true, so closing it keeps the MemoryStream usable
            // for rewinding and returning.
            writer.Close();
            writer.Dispose();
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Froms the stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns></returns>
        static MethodPreviewCallbackInfo FromStream(Stream stream)
        {
            // leaveOpen is true, so closing the reader leaves the caller's stream for the caller
            // to dispose.
            var reader = new BinaryReader(stream, encoding, true);

            var info = new MethodPreviewCallbackInfo();
            // The version is read only to skip past it.
            reader.ReadInt32();
            info.InputImage = ReadImageStack(reader);
            info.InputBinary = ReadImageStack(reader);
            info.InputRegion = ReadYRegions(reader);
            info.OutputImage = ReadImageStack(reader);
            info.OutputBinary = ReadImageStack(reader);
            info.OutputRegion = ReadYRegions(reader);
            info.FeatureValue = ReadDoubleArray(reader);
            info.FeatureRegion = ReadYRegions(reader);
            reader.Close();
            reader.Dispose();
            return info;
        }

        /// <summary>
        /// Writes the image stack.
        /// </summary>
        /// <param name="imgStack">The image stack.</param>
        /// <param name="stream">The block info.</param>
        /// <param name="writer">The writer.</param>
        void WriteImageStack(ImageStack imgStack, Stream stream, BinaryWriter writer)
        {
            writer.Write(imgStack == null ? 0 : 1);
            if (imgStack == null)
            { return; }

            // The length of the data is written ahead of it; the reader skips it for images and
            // uses it for regions.
            ImageBinaryConverter.WriteBinaryWithLength(imgStack.SetStream, stream, writer);
        }

        /// <summary>
        /// Writes the y regions.
        /// </summary>
        /// <param name="yRegions">The y regions.</param>
        /// <param name="stream">The stream.</param>
        /// <param name="writer">The writer.</param>
        void WriteYRegions(YRegions yRegions, Stream stream, BinaryWriter writer)
        {
            writer.Write(yRegions == null ? 0 : 1);
            if (yRegions == null)
            { return; }
            ImageBinaryConverter.WriteBinaryWithLength(yRegions.SetStream, stream, writer);
        }

        /// <summary>
        /// Writes the double array.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="writer">The writer.</param>
        void WriteDoubleArray(double[] array, BinaryWriter writer)
        {
            writer.Write(array == null ? 0 : 1);
            if (array == null)
                return;
            var length = array.Length;
            writer.Write(length);
            for (int i = 0; i < length; i++)
            {
                writer.Write(array[i]);
            }
        }

        /// <summary>
        /// Reads the image stack.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns></returns>
        static ImageStack ReadImageStack(BinaryReader reader)
        {
            if (reader.ReadInt32() == 0)
                return null;
            // The length is read and ignored; ImageStack.FromStream must end exactly at the end of
            // its own data for the next field to line up.
            reader.ReadInt64();
            return ImageStack.FromStream(reader.BaseStream, null);
        }

        /// <summary>
        /// Reads the y regions.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns></returns>
        static YRegions ReadYRegions(BinaryReader reader)
        {
            if (reader.ReadInt32() == 0)
                return null;
            var len = reader.ReadInt64();
            // The region data is read through a sub-stream capped at the written length, so
            // parsing cannot run into the next field.
            var subStream = ImageBinaryConverter.GetSubStream(reader.BaseStream, len);
            var regions = YRegions.FromSteam(subStream);
            subStream.Close();
            return regions;
        }

        /// <summary>
        /// Reads the double array.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns></returns>
        static double[] ReadDoubleArray(BinaryReader reader)
        {
            if (reader.ReadInt32() == 0)
                return null;
            // A count of 0 gives an empty array, which is not the same as null.
            var length = reader.ReadInt32();
            var array = new double[length];
            for (int i = 0; i < length; i++)
            {
                array[i] = reader.ReadDouble();
            }
            return array;
        }

        /// <summary>
        /// Check by comparing itself and information (m).
        /// </summary>
        /// <param name="m">M.</param>
        /// <returns><c>true</c> if metric info equals, <c>false</c> otherwise.</returns>
        /// 
        /// <remarks>
        /// Check if we have created the same kind of preview from the last preview condition.
        /// Compare value cannot be compared 100% as it depends on the 
        /// serialization in the method and the serialization parameter. 
        /// </remarks>
        public bool Check(MethodPreviewCallbackInfo m)
        {
            if (FeatureValue != null && m.FeatureValue != null)
            {
                if (FeatureValue.Length != m.FeatureValue.Length)
                {
                    return false;
                }
                var featureValueLength = FeatureValue.Length;
                for (int i = 0; i < featureValueLength; i++)
                {
                    // Doubles are compared exactly, so tiny rounding differences count as a
                    // mismatch.
                    if (FeatureValue[i] != m.FeatureValue[i])
                    {
                        return false;
                    }
                }
            }

            if (InputImage != null && m.InputImage != null && InputImage.Check(m.InputImage) == false)
            {
                return false;
            }

            if (InputBinary != null && m.InputBinary != null && InputBinary.Check(m.InputBinary) == false)
            {
                return false;
            }


            if (OutputBinary != null && m.OutputBinary != null && OutputBinary.Check(m.OutputBinary) == false)
            {
                return false;
            }

            if (OutputImage != null && m.OutputImage != null && OutputImage.Check(m.OutputImage) == false)
            {
                return false;
            }

            if( OutputRegion != null && m.OutputRegion != null && CheckYRegions(this.OutputRegion, m.OutputRegion) == false)
            {
                return false;
            }
            if( FeatureRegion != null && m.FeatureRegion != null && CheckYRegions(this.FeatureRegion, m.FeatureRegion) == false)
            {
                return false;
            }
            return true;

            
        }

        /// <summary>
        /// Check yregions by comparing src and dst.
        /// </summary>
        /// <param name="srcYRegions">The source y regions.</param>
        /// <param name="dstYRegions">The DST y regions.</param>
        /// <returns></returns>
        static bool CheckYRegions(YRegions srcYRegions, YRegions dstYRegions)
        {
            if (srcYRegions.Count != dstYRegions.Count)
            {
                return false;
            }
            var count = srcYRegions.Count;
            for (int i = 0; i < count; i++)
            {
                var stream1 = new MemoryStream();
                var writer1 = new BinaryWriter(stream1);

                var stream2 = new MemoryStream();
                var writer2 = new BinaryWriter(stream2);

                var lhs = srcYRegions[i];
                var rhs = dstYRegions[i];

                lhs.SetStream(stream1);
                rhs.SetStream(stream2);

                var bin1 = stream1.ToArray();
                var bin2 = stream2.ToArray();
                if (bin1.Length != bin2.Length)
                {
                    // An early return skips the Close calls below. These are memory streams, so no
                    // file handle is left open.
                    return false;
                }
                var binLength = bin1.Length;
                for (int j = 0; j < binLength; j++)
                {
                    if (bin1[j] != bin2[j])
                    { return false; }
                }
                writer1.Close();
                stream1.Close();
                writer2.Close();
                stream2.Close();
            }
            return true;
        }
    }
}
