/*
 * Keeps a list of YRegion objects together with image metadata (ObjectName, ObjectCaption, Width,
 * Height, NumImages, Type, Ch, ZTarget), saves and loads them as one GZip-compressed binary
 * stream, and draws them into caller-owned pixel buffers. SetStream builds the uncompressed layout
 * in memory, which is a header of length-prefixed fields, an address table with one entry per
 * region, then each region's own bytes, and compresses it into the output. FromSteam reverses this
 * by decompressing everything into memory, reading the header and the address table, then reading
 * one region per entry with a positive size. Save, Load, ToBinary and FromBinary wrap these two
 * methods for files and byte arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;

namespace Welbetor.LS.PFAnalysis.Region
{
    public class YRegions : List<YRegion>
    {
        #region Versions
        /// <summary>
        /// SetStream always writes Current_Version; FromSteam passes the stored version on to
        /// YRegion.GetInstanceFromBinary for every region.
        /// </summary>
        internal const int Version1 = 1;
        internal const int Version2 = 2;
        internal const int Current_Version = Version2;
        #endregion

        #region Properties
        /// <summary>
        /// Backing field of Ch, default -1, written and read as a plain Int32 in the header.
        /// </summary>
        private int ch = -1;
        public string ObjectName
        {
            get { return this.objectName; }
            set { this.objectName = value; }
        }
        private string objectName;

        public string ObjectCaption
        {
            get { return this.objectCaption; }
            set { this.objectCaption = value; }
        }
        private string objectCaption;

        public int Width
        {
            get { return this.width; }
            set { this.width = value; }
        }
        private int width;

        public int Height
        {
            get { return this.height; }
            set { this.height = value; }
        }
        private int height;

        public int NumImages
        {
            get { return this.numImages; }
            set { this.numImages = value; }
        }
        private int numImages;

        public RegionType Type
        {
            get { return this.type; }
            set { this.type = value; }
        }
        private RegionType type;

        public int Ch
        {
            get { return this.ch; }
            set { this.ch = value; }
        }

        public string ZTarget
        {
            get { return this.zTarget; }
            set { this.zTarget = value; }
        }
        private string zTarget;
        #endregion
        #region Static
        private static Encoding encoding = Encoding.UTF8;
        #endregion

        #region static
        /// <summary>
        /// binary must hold a complete compressed stream as produced by ToBinary or SetStream.
        /// </summary>
        public static YRegions FromBinary(byte[] binary)
        {
            MemoryStream memoryStream = new MemoryStream(binary);
            YRegions result = FromSteam(memoryStream);
            memoryStream.Close();
            return result;
        }

        /// <summary>
        /// The data is complete here because SetStream has already disposed its GZipStream, which
        /// writes the compressed footer.
        /// </summary>
        public byte[] ToBinary()
        {
            MemoryStream memoryStream = this.GetStream();
            byte[] result = memoryStream.ToArray();
            memoryStream.Close();
            memoryStream.Dispose();
            return result;
        }

        /// <summary>
        /// Throws FileNotFoundException before opening when the path does not exist.
        /// </summary>
        public static YRegions Load(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException();

            FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read);
            YRegions result = FromSteam(stream);
            stream.Close();
            return result;
        }

        /// <summary>
        /// Creates the file or overwrites an existing one; GetStream has rewound the compressed
        /// data to position 0, which CopyTo needs in order to copy all of it.
        /// </summary>
        public void Save(string path)
        {
            var outputStream = this.GetStream();

            using (var stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
            {
                outputStream.CopyTo(stream);
            }
            outputStream.Close();
            outputStream.Dispose();
        }


        /// <summary>
        /// The GZipStream is created without leaveOpen, so disposing it also closes inputStrem; the
        /// Close calls in Load and FromBinary then find it already closed. Decompressing fully into
        /// a MemoryStream lets the header reader, the address table reader and the region readers
        /// share one seekable stream.
        /// </summary>
        public static YRegions FromSteam(Stream inputStrem)
        {
            MemoryStream workStream = new MemoryStream();
            using (GZipStream stream = new GZipStream(inputStrem, CompressionMode.Decompress))
            {
                stream.CopyTo(workStream);
            }
            workStream.Seek(0, SeekOrigin.Begin);
            BinaryReader reader = new BinaryReader(workStream, encoding, true);
            // Header size, skipped because the fields are read in sequence.
            reader.ReadInt32();
            int version = reader.ReadInt32();
            int verLength = reader.ReadInt32();
            // The save time written by SetStream; Parse throws on text that is not a valid date
            // and time.
            DateTimeOffset verTime = DateTimeOffset.Parse(encoding.GetString(reader.ReadBytes(verLength)));

            YRegions result = new YRegions();

            int objNameLen = reader.ReadInt32();
            // A zero length reads back as null, so an empty string saved as ObjectName loads as
            // null; the same holds for ObjectCaption and ZTarget.
            result.ObjectName = objNameLen == 0 ? null : encoding.GetString(reader.ReadBytes(objNameLen));
            int objCaptionLen = reader.ReadInt32();
            result.ObjectCaption = objCaptionLen == 0 ? null : encoding.GetString(reader.ReadBytes(objCaptionLen));
            result.Width = reader.ReadInt32();
            result.Height = reader.ReadInt32();
            result.NumImages = reader.ReadInt32();
            result.Type = (RegionType)reader.ReadInt32();
            result.ch = reader.ReadInt32();

            int zTargetLen = reader.ReadInt32();
            result.ZTarget = zTargetLen == 0 ? null : encoding.GetString(reader.ReadBytes(zTargetLen));

            // Reads from the position just after ZTarget, where SetStream placed the address
            // table.
            YRegionsAddressInfo regionsAddressInfo = YRegionsAddressInfo.CreateInstance(workStream);

            LoadRegions(workStream, ref result, regionsAddressInfo, version);

            reader.Close();
            reader.Dispose();
            workStream.Close();
            workStream.Dispose();

            return result;
        }

        /// <summary>
        /// Addresses are not used for seeking; regions are read back-to-back from the current
        /// stream position, so the region bytes must follow the table in the same order as its
        /// entries. An entry with Size of zero or less yields no region and consumes no bytes.
        /// </summary>
        private static void LoadRegions(System.IO.Stream stream, ref YRegions regions, YRegionsAddressInfo addressInfo, int version)
        {
            for (int i = 0; i < addressInfo.RegionsAddress.Length; i++)
            {
                AddressInfo address = addressInfo.RegionsAddress[i];
                if (address.Size <= 0)
                    continue;
                YRegion roi = YRegion.GetInstanceFromBinary(stream, version);

                regions.Add(roi);
            }
        }

        /// <summary>
        /// Rewinds after writing so callers can copy the compressed data from its start.
        /// </summary>
        private System.IO.MemoryStream GetStream()
        {
            MemoryStream memoryStream = new MemoryStream();
            this.SetStream(memoryStream);
            memoryStream.Seek(0, SeekOrigin.Begin);
            return memoryStream;
        }

        /// <summary>
        /// Builds the whole uncompressed image in the header MemoryStream and compresses it into
        /// outputStream at the end, leaving outputStream open. The header size is 44 fixed bytes
        /// for its eleven Int32 fields plus the four variable byte strings, e.g. a 33-byte time
        /// text, an ObjectName of one byte and no caption or ZTarget give 44 + 33 + 1 = 78.
        /// </summary>
        public void SetStream(System.IO.Stream outputStream)
        {
            MemoryStream header = new MemoryStream();
            BinaryWriter headerWriter = new BinaryWriter(header, encoding, true);

            var timeOffset = DateTimeOffset.Now;

            // Seven fractional digits plus the offset, read back by DateTimeOffset.Parse in
            // FromSteam; each save writes the current time, so saving the same regions twice gives
            // different bytes.
            var verTimeStr = timeOffset.ToString("yyyy-MM-dd HH:mm:ss.fffffffzzz");

            var verTimeStrBin = encoding.GetBytes(verTimeStr);
            var objName = this.objectName == null ? new Byte[0] : encoding.GetBytes(this.objectName) ;
            var objCaption = this.objectCaption == null ? new byte[0] : encoding.GetBytes(this.objectCaption);
            var zTargetBin = this.zTarget == null ? new byte[0] : encoding.GetBytes(this.zTarget);

            var headerSize = 44 + verTimeStrBin.Length + objName.Length + objCaption.Length + zTargetBin.Length;
            // Write(byte[]) writes the four raw bytes without a length prefix, which is what
            // ReadInt32 reads back in FromSteam.
            headerWriter.Write(BitConverter.GetBytes(headerSize));
            headerWriter.Write(BitConverter.GetBytes(Current_Version));
            headerWriter.Write(BitConverter.GetBytes(verTimeStrBin.Length));
            headerWriter.Write(verTimeStrBin);

            headerWriter.Write(BitConverter.GetBytes(objName.Length));
            if(objName.Length != 0)
                headerWriter.Write(objName);
            headerWriter.Write(BitConverter.GetBytes(objCaption.Length));
            if (objCaption.Length != 0)
                headerWriter.Write(objCaption);
            headerWriter.Write(BitConverter.GetBytes(this.Width));
            headerWriter.Write(BitConverter.GetBytes(this.Height));
            headerWriter.Write(BitConverter.GetBytes(this.NumImages));
            headerWriter.Write(BitConverter.GetBytes((int)this.Type));
            headerWriter.Write(BitConverter.GetBytes(ch));
            headerWriter.Write(BitConverter.GetBytes(zTargetBin.Length));
            if (zTargetBin.Length != 0)
                headerWriter.Write(zTargetBin);

            // Addresses are offsets in the uncompressed stream; they start right after the header
            // and advance by each region's Sizeof, e.g. headerSize 78 and regions of 30 and 50
            // bytes give 78 and 108 before the table offset is added.
            YRegionsAddressInfo addressesHeader = new YRegionsAddressInfo() { RegionsAddress = new AddressInfo[this.Count] };
            long lastIndex = headerSize;

            int cnt = 0;
            foreach (var item in this)
            {
                addressesHeader.RegionsAddress[cnt].Address = lastIndex;
                addressesHeader.RegionsAddress[cnt].Size = item.Sizeof();
                lastIndex += addressesHeader.RegionsAddress[cnt].Size;
                cnt++;
            }

            // The table sits between header and regions, so its own size is added to every address
            // once the region count fixes it.
            addressesHeader.OffsetStartAddress(addressesHeader.Sizeof());
            addressesHeader.SetStream(header);

            // Regions are written in list order, matching the table entries that LoadRegions
            // walks.
            foreach (var item in this)
            {
                item.SetStream(header);
            }
            header.Seek(0, SeekOrigin.Begin);
            headerWriter.Close();
            headerWriter.Dispose();

            // Disposing the GZipStream flushes the compressed data and footer into outputStream,
            // and leaveOpen true keeps outputStream usable for GetStream and Save.
            using (GZipStream stream = new GZipStream(outputStream, CompressionLevel.Optimal, true))
            {
                header.CopyTo(stream);
            }
            header.Close();
            header.Dispose();
        }


        /// <summary>
        /// Draws the regions into a caller-owned label buffer of height × stride bytes through
        /// RegionImageCreator and, when isDeleteBoudary is true, then writes region boundaries into
        /// the same buffer.
        /// </summary>
        public void ToLabelImagePointer(IntPtr image, int width, int height, int stride, bool isDeleteBoudary = true, int z = 1, int strokeThickness = 1, bool isFill = true)
        {
            RegionImageCreator.YRegionsToLabelImagePointer(this, image, width, height, stride, z, strokeThickness, isFill);


            if (isDeleteBoudary)
                RegionImageCreator.WriteRegionBoundary(image, width, height, stride, -1);
        }

        /// <summary>
        /// z comes before isDeleteBoudary here but after it in ToLabelImagePointer. When
        /// isDeleteBoudary is true a temporary label image with 4 bytes per pixel is allocated
        /// (width 512 gives stride 2048, so height 512 needs 1,048,576 bytes), drawn with
        /// boundaries, passed to the binary drawing step and freed afterwards; otherwise
        /// IntPtr.Zero and stride 0 are passed.
        /// </summary>
        public void ToBinaryPointer(IntPtr image, int width, int height, int stride, int z = 1, bool isDeleteBoudary = true, byte maskingVal = 254, int strokeThickness = 1, bool isFill = true)
        {
            IntPtr boundaryImg = IntPtr.Zero;
            int boundaryStride = 0;
            if (isDeleteBoudary)
            {
                boundaryStride = width * 4;
                boundaryImg = Marshal.AllocHGlobal(height * boundaryStride);
                ToLabelImagePointer(boundaryImg, width, height, boundaryStride, true, z, strokeThickness, isFill);
            }

            RegionImageCreator.YRegionsToBinaryPointer(this, image, width, height, stride, boundaryImg, boundaryStride, maskingVal, z, strokeThickness, isFill);

            if (boundaryImg != IntPtr.Zero)
                Marshal.FreeHGlobal(boundaryImg);
        }
        #endregion
    }

    /// <summary>
    /// Region address table, written right after the YRegions header as an Int32 count followed by
    /// one AddressInfo per region.
    /// </summary>
    internal struct YRegionsAddressInfo
    {
        public AddressInfo[] RegionsAddress;

        public void SetStream(Stream stream)
        {
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                writer.Write(BitConverter.GetBytes(this.RegionsAddress.Length));
                for (int i = 0; i < this.RegionsAddress.Length; i++)
                {
                    this.RegionsAddress[i].SetStream(writer);
                }
                writer.Flush();
            }
        }

        /// <summary>
        /// Rejects a negative count and, on seekable streams, a count that cannot fit in the
        /// remaining bytes; if each entry took 16 bytes, 100 remaining bytes would allow at most 6
        /// entries. Both cases throw InvalidDataException before the array is allocated.
        /// </summary>
        public static YRegionsAddressInfo CreateInstance(System.IO.Stream stream)
        {
            YRegionsAddressInfo instance = new YRegionsAddressInfo();

            using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                int addressNum = reader.ReadInt32();
                if (addressNum < 0)
                    throw new InvalidDataException();
                if (stream.CanSeek)
                {
                    long remaining = stream.Length - stream.Position;
                    if (addressNum > remaining / Marshal.SizeOf(typeof(AddressInfo)))
                        throw new InvalidDataException();
                }

                instance.RegionsAddress = new AddressInfo[addressNum];
                for (int i = 0; i < instance.RegionsAddress.Length; i++)
                {
                    instance.RegionsAddress[i] = AddressInfo.GetInstanceFromStream(reader);
                }
            }
            return instance;
        }

        /// <summary>
        /// Adds offset to every entry's Address and leaves a null or empty table unchanged. The
        /// array is a reference type, so a copy of this struct changes the same entries.
        /// </summary>
        public void OffsetStartAddress(int offset)
        {
            if ((!(this.RegionsAddress != null)) || this.RegionsAddress.Length == 0)
                return;
            for (int i = 0; i < this.RegionsAddress.Length; i++)
            {
                this.RegionsAddress[i].Address += offset;
            }
        }

        /// <summary>
        /// Table size in bytes: the 4-byte count written first by SetStream plus one marshalled
        /// AddressInfo size per entry; this must equal the bytes SetStream writes for the region
        /// addresses to line up.
        /// </summary>
        public int Sizeof()
        {
            return Marshal.SizeOf(typeof(AddressInfo)) * this.RegionsAddress.Length + 4;
        }
    }
}
