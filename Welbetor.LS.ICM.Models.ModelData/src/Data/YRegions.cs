// Written for the build (no part holds the ICM YRegions) in Welbetor.LS.ICM.Models.ModelData.
// Written from the callers (038 OcvImageDataIO.ConvertYRegions, 053 FilteredImage.LabelData, 053 RegionData.Region):
// only the members they use.
// Save/Load: 031 ImageAnalyzer.WriteRegion and 044 RegionDataBase.GetYRegions; the gzip file layout follows
// the PF region files (057 YRegions).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Models.ModelData.Data
{
    /// <summary>The regions of one object kind of an image stack, one YRegion per object.</summary>
    public class YRegions : List<YRegion>
    {
        public string ObjectName { get; set; }
        public string ObjectDataName { get; set; }
        public string TableName { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int NumImages { get; set; }
        public RegionType Type { get; set; }
        public int Ch { get; set; }
        public ZTargetType ZTarget { get; set; }
        public LinkTrees LinkTrees { get; set; }

        /// <summary>
        /// Written into every saved header.
        /// </summary>
        internal const int Current_Version = 1;
        private static Encoding encoding = Encoding.UTF8;

        /// <summary>
        /// Throws FileNotFoundException before opening, so a missing file never reaches the
        /// decompressor.
        /// </summary>
        public static YRegions Load(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException();

            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return FromSteam(stream);
            }
        }

        /// <summary>
        /// Gzips the header, the region address table and the regions into the file; an existing
        /// file is replaced.
        /// </summary>
        public void Save(string path)
        {
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
            {
                this.SetStream(stream);
            }
        }

        /// <summary>
        /// The layout of the PF region files: header (size, version, save time, names, sizes,
        /// type, channel, z target, link trees as XML), an Int32 count with one AddressInfo per
        /// region, then the regions. A length of zero stands for a null string.
        /// </summary>
        private static YRegions FromSteam(Stream inputStrem)
        {
            MemoryStream workStream = new MemoryStream();
            using (GZipStream stream = new GZipStream(inputStrem, CompressionMode.Decompress, true))
            {
                stream.CopyTo(workStream);
            }
            workStream.Seek(0, SeekOrigin.Begin);
            using (BinaryReader reader = new BinaryReader(workStream, encoding))
            {
                // Header size, version and save time are read past; one version is written so far.
                reader.ReadInt32();
                reader.ReadInt32();
                DateTimeOffset.Parse(ReadString(reader));

                YRegions result = new YRegions();
                result.ObjectName = ReadString(reader);
                result.ObjectDataName = ReadString(reader);
                result.TableName = ReadString(reader);
                result.Width = reader.ReadInt32();
                result.Height = reader.ReadInt32();
                result.NumImages = reader.ReadInt32();
                result.Type = (RegionType)reader.ReadInt32();
                result.Ch = reader.ReadInt32();
                result.ZTarget = (ZTargetType)reader.ReadInt32();
                string linkTrees = ReadString(reader);
                result.LinkTrees = linkTrees == null ? null : LinkTrees.FromXML(linkTrees);

                int addressNum = reader.ReadInt32();
                var addresses = new AddressInfo[addressNum];
                for (int i = 0; i < addressNum; i++)
                {
                    addresses[i] = AddressInfo.GetInstanceFromStream(reader);
                }
                foreach (var address in addresses)
                {
                    if (address.Size <= 0)
                        continue;
                    result.Add(YRegion.GetInstanceFromBinary(reader));
                }
                return result;
            }
        }

        private void SetStream(Stream outputStream)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body, encoding, true);

            var strings = new[]
            {
                DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss.fffffffzzz"),
                this.ObjectName, this.ObjectDataName, this.TableName,
            };
            var linkTreesXml = this.LinkTrees?.ToXML();
            // 52 counts the thirteen Int32 fields of the header (size, version, five string lengths,
            // width, height, image count, type, channel, z target).
            var headerSize = 52 + encoding.GetByteCount(linkTreesXml ?? "");
            foreach (var str in strings)
            {
                headerSize += encoding.GetByteCount(str ?? "");
            }
            writer.Write(headerSize);
            writer.Write(Current_Version);
            WriteString(writer, strings[0]);
            WriteString(writer, this.ObjectName);
            WriteString(writer, this.ObjectDataName);
            WriteString(writer, this.TableName);
            writer.Write(this.Width);
            writer.Write(this.Height);
            writer.Write(this.NumImages);
            writer.Write((int)this.Type);
            writer.Write(this.Ch);
            writer.Write((int)this.ZTarget);
            WriteString(writer, linkTreesXml);

            // Region addresses start after the header and the address table (an Int32 count and
            // 16 bytes per entry).
            long lastIndex = headerSize + 4 + 16 * this.Count;
            writer.Write(this.Count);
            foreach (var item in this)
            {
                var address = new AddressInfo { Address = lastIndex, Size = item.Sizeof() };
                address.SetStream(writer);
                lastIndex += address.Size;
            }
            foreach (var item in this)
            {
                item.SetStream(writer);
            }
            writer.Flush();
            body.Seek(0, SeekOrigin.Begin);

            // leaveOpen is true so the caller's stream stays usable; disposing the GZipStream
            // flushes the gzip trailer.
            using (GZipStream stream = new GZipStream(outputStream, CompressionLevel.Optimal, true))
            {
                body.CopyTo(stream);
            }
            writer.Dispose();
            body.Dispose();
        }

        private static void WriteString(BinaryWriter writer, string value)
        {
            var bin = value == null ? new byte[0] : encoding.GetBytes(value);
            writer.Write(bin.Length);
            writer.Write(bin);
        }

        private static string ReadString(BinaryReader reader)
        {
            int length = reader.ReadInt32();
            return length == 0 ? null : encoding.GetString(reader.ReadBytes(length));
        }
    }

    /// <summary>One object: its label, data ID, links and one Outline per Z slice.</summary>
    public class YRegion
    {
        public uint Label { get; set; }
        public int ObjectDataID { get; set; }
        public bool IsLinked { get; set; }
        public LabelInfo ParentLabel { get; set; }
        public List<LabelInfo> ChannelLink { get; set; }
        public List<Outline> ObjectOutline { get; } = new List<Outline>();

        /// <summary>
        /// Label, data ID, link flag and parent label, the channel links (count -1 for none), then
        /// one Outline per Z slice.
        /// </summary>
        internal void SetStream(BinaryWriter writer)
        {
            writer.Write(this.Label);
            writer.Write(this.ObjectDataID);
            writer.Write(this.IsLinked);
            this.ParentLabel.SetStream(writer);
            writer.Write(this.ChannelLink == null ? -1 : this.ChannelLink.Count);
            if (this.ChannelLink != null)
            {
                foreach (var label in this.ChannelLink)
                {
                    label.SetStream(writer);
                }
            }
            writer.Write(this.ObjectOutline.Count);
            writer.Flush();
            foreach (var outline in this.ObjectOutline)
            {
                outline.SetStream(writer.BaseStream);
            }
        }

        internal static YRegion GetInstanceFromBinary(BinaryReader reader)
        {
            var region = new YRegion
            {
                Label = reader.ReadUInt32(),
                ObjectDataID = reader.ReadInt32(),
                IsLinked = reader.ReadBoolean(),
                ParentLabel = LabelInfo.GetInstanceFromStream(reader),
            };
            int linkCount = reader.ReadInt32();
            if (linkCount >= 0)
            {
                region.ChannelLink = new List<LabelInfo>();
                for (int i = 0; i < linkCount; i++)
                {
                    region.ChannelLink.Add(LabelInfo.GetInstanceFromStream(reader));
                }
            }
            int outlineCount = reader.ReadInt32();
            for (int i = 0; i < outlineCount; i++)
            {
                region.ObjectOutline.Add(Outline.GetInstanceFromBinary(reader.BaseStream));
            }
            return region;
        }

        /// <summary>
        /// 17 bytes of label, data ID, flag and parent label, 4 for the link count and 8 per link,
        /// 4 for the outline count, then the outlines.
        /// </summary>
        internal int Sizeof()
        {
            var length = 17 + 4 + 8 * (this.ChannelLink?.Count ?? 0) + 4;
            foreach (var outline in this.ObjectOutline)
            {
                length += outline.Sizeof();
            }
            return length;
        }
    }
}
