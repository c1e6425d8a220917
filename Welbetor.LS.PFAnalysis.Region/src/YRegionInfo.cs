/*
 * Stacks Outline slices into a 3D region: list position i holds the slice at z = BeginZIndex + i *
 * ZIndexStep, and the hiding indexer maps a z value back to a list position, giving null for z
 * values off that grid or out of range. GetLocation turns slices into absolute 3D pixel positions
 * by walking each slice's region bitmap. The binary form starts with a YRegionAddressInfo table of
 * slice byte sizes, then the slices in order, then the region bounds, the z indexing and ObjectID;
 * version 1 data lacks the two z indexing fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;

namespace Welbetor.LS.PFAnalysis.Region
{
    /// <summary>
    /// 3次元領域データを保有するクラス。
    /// 領域情報(Outlineクラス)と外接矩形、ラベリング情報を保有。
    /// </summary>
    public class YRegion : List<Outline>
    {
        private int locationBaseX;
        private int locationBaseY;
        private int locationBaseZ;
        // 外接矩形
        private int width;
        private int height;
        private int depth;
        // 全て0のオブジェクトは登録できないので、0をエラー値としても問題ないはず。
        // //領域抽出時に与えられるID
        private uint objectID;

        /// <summary>
        /// These defaults of 1 and 1 are what version-1 data keeps, since that version stores
        /// neither field.
        /// </summary>
        int beginZIndex = 1;
        int zIndexStep = 1;

        /// <summary>
        /// Outlineごとの0,0,0待機の開始インデックス。通常はZRegionList[0].LcationBaseZに入る。
        /// </summary>
        int LocationBaseX { get => locationBaseX; set => locationBaseX = value; }
        int LocationBaseY { get => locationBaseY; set => locationBaseY = value; }
        int LocationBaseZ { get => locationBaseZ; set => locationBaseZ = value; }
        int Width { get => width; set => width = value; }
        int Height { get => height; set => height = value; }
        int Depth { get => depth; set => depth = value; }
        public int BeginZIndex { get => beginZIndex; set => beginZIndex = value; }
        public int ZIndexStep { get => zIndexStep; set => zIndexStep = value; }
        /// <summary>
        /// Hides the List indexer for reads: the argument is a z value, not a list position. With
        /// BeginZIndex 1 and ZIndexStep 2, z 5 gives offset 4, index 2, frac 0 and returns base[2];
        /// z 4 gives frac 1 and returns null; z 0 gives offset -1, which truncates to index 0, but
        /// frac -1 still returns null. A ZIndexStep of 0 throws DivideByZeroException.
        /// </summary>
        public new Outline this[int zIndex]
        {
            get
            {
                int offset = zIndex - beginZIndex;
                int index = offset / zIndexStep;
                int frac = offset % zIndexStep;
                if (-1 < index && index < Count)
                {
                    if (frac != 0)
                    {
                        return null;
                    }
                    return base[index];
                }
                else
                {
                    return null;
                }
            }
        }
        public uint ObjectID { get => objectID; set => objectID = value; }

        /// <summary>
        /// Walks list positions rather than z values, turning each back into its z so that
        /// GetLocation(int) finds the same slice.
        /// </summary>
        public IEnumerable<PointInt3D> GetLocation()
        {
            for (int i = 0; i < Count; i++)
            {
                int zIndex = beginZIndex + i * zIndexStep;
                foreach (PointInt3D point in GetLocation(zIndex))
                {
                    yield return point;
                }
            }
        }
        public IEnumerable<PointInt3D> GetLocation(int zIndex)
        {
            Outline ol = this[zIndex];
            if (ol != null)
            {
                // Bitmap pixels are box-relative; adding the slice's LocationBaseX and
                // LocationBaseY gives absolute X and Y, and Z is the requested z. A zero-area
                // slice gets a null image, but then one of the loops runs zero times and the image
                // is never indexed; null slices yield nothing.
                BitArray image = ol.GetOutlineImage();
                int width = ol.Width;
                int height = ol.Height;
                int locationBaseX = ol.LocationBaseX;
                int locationBaseY = ol.LocationBaseY;
                PointInt3D point = new PointInt3D();
                point.Z = zIndex;
                for (int j = 0; j < height; j++)
                {
                    point.Y = locationBaseY + j;
                    int imageIndexOffset = j * width;
                    for (int i = 0; i < width; i++)
                    {
                        if (image[imageIndexOffset + i])
                        {
                            point.X = locationBaseX + i;
                            yield return point;
                        }
                    }
                }
            }
            yield break;
        }

        #region StaticMethod
        /// <summary>
        /// Reads the address table, then one Outline per entry in order. An entry whose Size is 0
        /// adds a null slice and reads no bytes, and the stored Address values are not used to
        /// seek. The trailing fields follow directly, with BeginZIndex and ZIndexStep present only
        /// when version is above 1.
        /// </summary>
        public static YRegion GetInstanceFromBinary(Stream stream , int version)
        {
            YRegion region = new YRegion();
            YRegionAddressInfo addrInfo = YRegionAddressInfo.CreateInstance(stream);
            for (int i = 0; i < addrInfo.ZRegionsAddress.Length; i++)
            {
                AddressInfo zRegionAddr = addrInfo.ZRegionsAddress[i];
                Outline region0x = null;
                if (zRegionAddr.Size > 0)
                {
                    region0x = Outline.GetInstanceFromBinary(stream);
                }
                region.Add(region0x);
            }
            using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                region.LocationBaseX = reader.ReadInt32();
                region.LocationBaseY = reader.ReadInt32();
                region.LocationBaseZ = reader.ReadInt32();
                region.Width = reader.ReadInt32();
                region.Height = reader.ReadInt32();
                region.Depth = reader.ReadInt32();
                if (version > 1)
                {
                    region.BeginZIndex = reader.ReadInt32();
                    region.ZIndexStep = reader.ReadInt32();
                }
                region.ObjectID = reader.ReadUInt32();
            }
            return region;
        }
        /// <summary>
        /// Always writes BeginZIndex and ZIndexStep, so its output must be read back with a version
        /// above 1. Each list entry is measured and written, so every entry must be a non-null
        /// Outline.
        /// </summary>
        public void SetStream(Stream stream)
        {
            CreateAddressInfo().SetStream(stream);
            foreach (Outline outline in this)
            {
                outline.SetStream(stream);
            }
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                writer.Write(BitConverter.GetBytes(LocationBaseX));
                writer.Write(BitConverter.GetBytes(LocationBaseY));
                writer.Write(BitConverter.GetBytes(LocationBaseZ));
                writer.Write(BitConverter.GetBytes(Width));
                writer.Write(BitConverter.GetBytes(Height));
                writer.Write(BitConverter.GetBytes(Depth));
                writer.Write(BitConverter.GetBytes(BeginZIndex));
                writer.Write(BitConverter.GetBytes(ZIndexStep));
                writer.Flush();
                writer.Write(BitConverter.GetBytes(ObjectID));
                writer.Flush();
            }
        }
        /// <summary>
        /// Adds the table size to the sizes the table records; ZLocationAddress.Size (32) and
        /// LabelInfoAddress.Size (4) together cover the 36 bytes of eight Int32 fields and ObjectID
        /// written after the slices.
        /// </summary>
        public int Sizeof()
        {
            YRegionAddressInfo addr = CreateAddressInfo();
            int header = addr.Sizeof();
            foreach (AddressInfo region0x in addr.ZRegionsAddress)
            {
                header += (int)region0x.Size;
            }
            header += (int)addr.ZLocationAddress.Size;
            header += (int)addr.LabelInfoAddress.Size;
            return header;
        }


        /// <summary>
        /// Addresses are byte offsets counted from the end of the table, each slice following the
        /// previous one; slices of 40 and 60 bytes get addresses 0 and 40, and ZLocationAddress
        /// starts at 100.
        /// </summary>
        private YRegionAddressInfo CreateAddressInfo()
        {
            YRegionAddressInfo addr = new YRegionAddressInfo();
            addr.ZRegionsAddress = new AddressInfo[this.Count];

            //一領域あたり
            long currentAddress = 0;
            int i = 0;
            foreach (Outline region0x in this)
            {
                addr.ZRegionsAddress[i].Address = currentAddress;
                addr.ZRegionsAddress[i].Size = region0x.Sizeof();
                currentAddress += addr.ZRegionsAddress[i].Size;
                i++;
            }

            addr.ZLocationAddress.Address = currentAddress;
            addr.ZLocationAddress.Size = 32;
            currentAddress += addr.ZLocationAddress.Size;

            //ラベル情報の設定
            addr.LabelInfoAddress.Address = currentAddress;
            int dataSize = Marshal.SizeOf(typeof(LabelInfo));
            // Marshal.SizeOf(object) measures the boxed int dataSize, so dataInfoSize is 4
            // whatever the size of LabelInfo.
            int dataInfoSize = Marshal.SizeOf(dataSize);
            addr.LabelInfoAddress.Size = dataInfoSize;
            return addr;
        }
        #endregion StaticMethod
    }
    /// <summary>
    /// Header written before a region's slices: one AddressInfo per slice, then one for the
    /// trailing location fields and one for the label field.
    /// </summary>
    struct YRegionAddressInfo
    {
        public AddressInfo[] ZRegionsAddress;
        public AddressInfo ZLocationAddress;
        public AddressInfo LabelInfoAddress;

        public void SetStream(Stream stream)
        {
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                writer.Write(BitConverter.GetBytes(ZRegionsAddress.Length));
                for (int i = 0; i < ZRegionsAddress.Length; i++)
                {
                    ZRegionsAddress[i].SetStream(writer);
                }
                ZLocationAddress.SetStream(writer);
                LabelInfoAddress.SetStream(writer);
                writer.Flush();
            }
        }

        /// <summary>
        /// Reads what SetStream writes: an Int32 count, that many entries, then the two fixed
        /// entries. leaveOpen keeps the stream usable for the slices that follow.
        /// </summary>
        public static YRegionAddressInfo CreateInstance(Stream stream )
        {
            YRegionAddressInfo regionAddress = new YRegionAddressInfo();
            using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                int count = reader.ReadInt32();
                regionAddress.ZRegionsAddress = new AddressInfo[count];
                for(int i = 0; i < regionAddress.ZRegionsAddress.Length; i++)
                {
                    regionAddress.ZRegionsAddress[i] = AddressInfo.GetInstanceFromStream(reader);
                }
                regionAddress.ZLocationAddress = AddressInfo.GetInstanceFromStream(reader);
                regionAddress.LabelInfoAddress = AddressInfo.GetInstanceFromStream(reader);
            }
            return regionAddress;
        }
        public int Sizeof()
        {
            return Sizeof(ZRegionsAddress.Length);
        }

        public static int Sizeof( int zCount)
        {
            // The 4 is the Int32 count and the 2 covers ZLocationAddress and LabelInfoAddress,
            // each entry counted as Marshal.SizeOf(AddressInfo); 3 slices give 5 entries plus 4
            // bytes.
            return Marshal.SizeOf(typeof(AddressInfo)) * (2 + zCount) + 4;
        }
    }
}
