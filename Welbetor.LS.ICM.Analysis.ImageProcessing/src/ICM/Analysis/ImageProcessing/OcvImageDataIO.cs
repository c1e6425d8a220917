/*
 * Reads and writes a binary container of image planes and blob features, converts the blob
 * features into per-z outline regions, and exports single planes as 16-bit grayscale TIFFs. The
 * file has a small header at offset 0, an address table at a fixed offset, and payload segments
 * after the table. WriteFile writes the payload first and then writes the table back, while
 * ReadFile seeks to the table and then to each recorded segment, checking every range against the
 * file length. Both address-table structs write their entries in a fixed field order that their
 * readers must follow. ImageDataIO is the public entry point and forwards only OcvImageData
 * instances.
 */
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Data;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using OpenCvSharp;
using OpenCvSharp.CPlusPlus;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Point = System.Windows.Point;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing {
    // ReSharper disable once InconsistentNaming
    internal class OcvImageDataIO {
        /// <summary>
        /// The header fields (versions, time string, type, size and plane count) are written from
        /// offset 0 and must end before the table, which always starts at AddressByte.
        /// </summary>
        private const int HeaderByte = 5120;
        /// <summary>
        /// Space reserved for the address table. Payload data starts at HeaderByte + AddressByte,
        /// or later when the table needs more than these 5120 bytes.
        /// </summary>
        private const int AddressByte = 5120;

        /// <summary>
        /// Shared scratch buffer for CopyStream. It is static, so every caller uses the same array.
        /// </summary>
        private static byte[] StreamCopyBuffer = new byte[32768];
        /// <summary>
        /// Guards StreamCopyBuffer so that concurrent CopyStream calls cannot overwrite each
        /// other's data in the shared buffer.
        /// </summary>
        private static object LockCopyBufferObject = new object();

        /// <summary>
        /// Reads the header, jumps to the address table at AddressByte, then seeks to each segment
        /// the table lists. A segment with Size 0 counts as absent: an absent image adds a null
        /// plane and an absent section leaves that property unset. Throws FileNotFoundException for
        /// a missing path and InvalidDataException for lengths or ranges that do not fit in the
        /// file.
        /// </summary>
        public static IImageData ReadFile(string path) {
            if (!File.Exists(path)) {
                throw new FileNotFoundException();
            }

            // The stream is the only disposable opened here; the reader is created with leaveOpen
            // true, so disposing the stream ends both.
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read)) {
            var encoding = Encoding.UTF8;
            var reader = new BinaryReader(fs, encoding, true);

            // Both version numbers are read only to advance past them to the time-string length.
            var majorVersion = reader.ReadInt32();
            var minorVersion = reader.ReadInt32();

            int len = reader.ReadInt32();
            // The length is checked against the bytes left before ReadBytes allocates, so a
            // corrupt length fails cleanly instead of allocating a huge array.
            if (len < 0 || len > fs.Length - fs.Position) {
                throw new InvalidDataException();
            }
            string timeString = encoding.GetString(reader.ReadBytes(len));
            // DateTimeOffset.Parse throws FormatException if the stored text is not a valid
            // timestamp, so a damaged header fails here.
            DateTimeOffset date = DateTimeOffset.Parse(timeString);

            var image = new OcvImageData();
            image.Type = (ImageType)reader.ReadInt32();
            image.Width = reader.ReadInt32();
            image.Height = reader.ReadInt32();
            image.NumImages = reader.ReadInt32();

            // The table offset is fixed rather than stored in the header, so WriteFile must place
            // the table at the same AddressByte.
            fs.Seek(AddressByte, SeekOrigin.Begin);
            var headAdrs = OcvImageAddressInfo.CreateInstance(fs);

            // The loop count comes from the table, not from NumImages in the header.
            for (int i = 0; i < headAdrs.ImageAddress.Length; i++) {
                var adrs = headAdrs.ImageAddress[i];
                IplImage iplImage = null;

                if (adrs.Size > 0) {
                    CheckRange(fs, adrs);
                    // GetImageFromBinary takes an int length, so a segment larger than
                    // int.MaxValue is rejected before the cast below.
                    if (adrs.Size > int.MaxValue) {
                        throw new InvalidDataException();
                    }
                    fs.Seek(adrs.Address, SeekOrigin.Begin);
                    // The segment is copied into its own memory stream so the helper sees exactly
                    // Size bytes starting at position 0, rather than the rest of the file.
                    using (var ms = new MemoryStream()) {
                        CopyStream(fs, ms, adrs.Size);
                        ms.Seek(0, SeekOrigin.Begin);
                        iplImage = OcvImageDataSerializeHelper.GetImageFromBinary(ms, (int)adrs.Size, image.Width, image.Height, image.Type);
                    }
                }

                // A null is still added for an empty entry, so list positions stay aligned with
                // the table indices and with the z values.
                image.OImage.Add(iplImage);
            }

            if (headAdrs.Feature2DAddress.Size > 0) {
                CheckRange(fs, headAdrs.Feature2DAddress);
                fs.Seek(headAdrs.Feature2DAddress.Address, SeekOrigin.Begin);
                // Unlike the label sections, no size is passed here: the Feature2D reader finds
                // its own extent from the data at this position.
                image.Feature2D = OcvImageDataFeature2D.GetInstanceFromBinary(fs);
            }
            if (headAdrs.RepLabelAddress.Size > 0) {
                CheckRange(fs, headAdrs.RepLabelAddress);
                fs.Seek(headAdrs.RepLabelAddress.Address, SeekOrigin.Begin);
                image.RepLabel = OcvImageDataSerializeHelper.GetLabelAndLabelFromBinary(fs, headAdrs.RepLabelAddress.Size);
            }
            if (headAdrs.ZstackLinkAddress.Size > 0) {
                CheckRange(fs, headAdrs.ZstackLinkAddress);
                fs.Seek(headAdrs.ZstackLinkAddress.Address, SeekOrigin.Begin);
                image.ZstackLink = OcvImageDataSerializeHelper.GetLabelAndLabelsFromBinary(fs, headAdrs.ZstackLinkAddress.Size);
            }
            if (headAdrs.ParentLabelAddress.Size > 0) {
                CheckRange(fs, headAdrs.ParentLabelAddress);
                fs.Seek(headAdrs.ParentLabelAddress.Address, SeekOrigin.Begin);
                image.ParentLabel = OcvImageDataSerializeHelper.GetLabelAndLabelFromBinary(fs, headAdrs.ParentLabelAddress.Size);
            }
            if (headAdrs.ChannelLinkAddress.Size > 0) {
                CheckRange(fs, headAdrs.ChannelLinkAddress);
                fs.Seek(headAdrs.ChannelLinkAddress.Address, SeekOrigin.Begin);
                image.ChannelLink = OcvImageDataSerializeHelper.GetLabelAndLabelsFromBinary(fs, headAdrs.ChannelLinkAddress.Size);
            }

            return image;
            }
        }

        /// <summary>
        /// Writes the payload first, starting at HeaderByte + AddressByte (or after a larger table), and records where each
        /// part lands. The address table is then written back at AddressByte, so it must come last.
        /// </summary>
        public static void WriteFile(string path, OcvImageData src) {
            // Missing parent directories are created first; FileMode.Create below then truncates
            // any existing file at the path.
            var dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir)) {
                Directory.CreateDirectory(dir);
            }
            var fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
            var encoding = Encoding.UTF8;
            var writer = new BinaryWriter(fs, encoding, true);

            var date = DateTimeOffset.Now;
            // Seven fractional-second digits plus the offset keep the full DateTimeOffset
            // precision in text that ReadFile can parse.
            string timeStr = date.ToString("yyyy-MM-dd HH:mm:ss.fffffffzzz");
            byte[] timeBuf = encoding.GetBytes(timeStr);
            // BitConverter.GetBytes yields 4 raw bytes per int, matching the ReadInt32 calls in
            // ReadFile in the same order.
            writer.Write(BitConverter.GetBytes(1)); // Major Version
            writer.Write(BitConverter.GetBytes(1)); // Minor Version
            // The byte count, not the character count, is written, because ReadFile reads exactly
            // this many UTF-8 bytes.
            writer.Write(timeBuf.Length);
            writer.Write(timeBuf);

            writer.Write(BitConverter.GetBytes((int)src.Type));
            writer.Write(BitConverter.GetBytes(src.Width));
            writer.Write(BitConverter.GetBytes(src.Height));
            writer.Write(BitConverter.GetBytes(src.NumImages));

            // ImageAddress is sized from NumImages, so the table always has one entry per declared
            // plane, even before any payload is written.
            var addInfo = new OcvImageAddressInfo {
                ImageAddress = new AddressInfo[src.NumImages],
            };

            // A blank table with the same entry count is serialized to memory to learn its length.
            // If the table is longer than AddressByte, the payload start moves back so the later
            // table write cannot overwrite image data.
            long tableSize;
            using (var tableMs = new MemoryStream()) {
                addInfo.SetStream(tableMs);
                tableSize = tableMs.Length;
            }
            // The minimum payload start is 5120 + 5120 = 10240; a table of, say, 6000 bytes moves
            // it to 5120 + 6000 = 11120.
            fs.Seek(HeaderByte + Math.Max(AddressByte, tableSize), SeekOrigin.Begin);

            var idx = 0;
            foreach (var image in src.OImage) {
                // Each segment's start is recorded before writing and its size is the position
                // difference afterwards, so a null image gets Size 0, which ReadFile reads as
                // absent.
                addInfo.ImageAddress[idx].Address = fs.Position;

                if(image != null) {
                    using (var ms = new MemoryStream()) {
                        // The image is serialized to memory first and then appended, along with
                        // its 1-based position in the list.
                        OcvImageDataSerializeHelper.SetStream(image, idx + 1, ms);
                        ms.Seek(0, SeekOrigin.Begin);
                        ms.CopyTo(fs);
                    }
                }

                addInfo.ImageAddress[idx].Size = fs.Position - addInfo.ImageAddress[idx].Address;
                idx++;
            }
            // The same record-start, write-if-present, record-size pattern repeats for each
            // section, in the order ReadFile expects to find the table entries.
            addInfo.Feature2DAddress.Address = fs.Position;
            if (src.Feature2D != null) {
                src.Feature2D.SetStream(fs);
            }
            addInfo.Feature2DAddress.Size = fs.Position - addInfo.Feature2DAddress.Address;

            addInfo.RepLabelAddress.Address = fs.Position;
            if (src.RepLabel != null) {
                OcvImageDataSerializeHelper.SetStream(src.RepLabel, fs);
            }
            addInfo.RepLabelAddress.Size = fs.Position - addInfo.RepLabelAddress.Address;

            addInfo.ZstackLinkAddress.Address = fs.Position;
            if(src.ZstackLink != null) {
                OcvImageDataSerializeHelper.SetStream(src.ZstackLink, fs);
            }
            addInfo.ZstackLinkAddress.Size = fs.Position - addInfo.ZstackLinkAddress.Address;

            addInfo.ParentLabelAddress.Address = fs.Position;
            if (src.ParentLabel != null) {
                OcvImageDataSerializeHelper.SetStream(src.ParentLabel, fs);
            }
            addInfo.ParentLabelAddress.Size = fs.Position - addInfo.ParentLabelAddress.Address;

            addInfo.ChannelLinkAddress.Address = fs.Position;
            if (src.ChannelLink != null) {
                OcvImageDataSerializeHelper.SetStream(src.ChannelLink, fs);
            }
            addInfo.ChannelLinkAddress.Size = fs.Position - addInfo.ChannelLinkAddress.Address;

            // The table can be written only now, after every segment address and size is known.
            fs.Seek(AddressByte, SeekOrigin.Begin);
            addInfo.SetStream(fs);
            writer.Close();
            writer.Dispose();
            fs.Close();
            fs.Dispose();
        }

        /// <summary>
        /// Copies exactly size bytes in chunks no larger than the shared buffer. For example, with
        /// size 40000 and a 32768-byte buffer, 40000 / 32768 = 1 gives a chunk of 32768, then the
        /// 7232 bytes left give a quotient of 0, so the last chunk is 7232, and the loop stops at
        /// 0.
        /// </summary>
        private static void CopyStream(Stream input, Stream output, long size) {
            lock (LockCopyBufferObject) {
                var remainSize = size;
                var copySize = (int)(remainSize / StreamCopyBuffer.Length == 0 ? remainSize : StreamCopyBuffer.Length);

                while (copySize > 0) {
                    // Read may return fewer bytes than requested. Only the bytes actually read are
                    // written and subtracted, and the next chunk size is recomputed from what
                    // remains.
                    var read = input.Read(StreamCopyBuffer, 0, copySize);
                    // A zero read means the input ended before size bytes arrived; this throws
                    // instead of looping forever.
                    if (read <= 0) {
                        throw new EndOfStreamException();
                    }
                    output.Write(StreamCopyBuffer, 0, read);
                    remainSize -= read;
                    copySize = (int)(remainSize / StreamCopyBuffer.Length == 0 ? remainSize : StreamCopyBuffer.Length);
                }
            }
        }

        /// <summary>
        /// Rejects negative fields and segments that run past the end of the stream. The end test
        /// subtracts instead of adding Address + Size, so large values cannot overflow. For
        /// example, with length 1000 and size 200, address 900 fails because 900 &gt; 800.
        /// </summary>
        private static void CheckRange(Stream stream, AddressInfo info) {
            if (info.Address < 0 || info.Size < 0 || info.Address > stream.Length - info.Size) {
                throw new InvalidDataException();
            }
        }

        /// <summary>
        /// Numbers the regions consecutively after labelOffset. With offset 10 and three ZstackLink
        /// keys the labels are 11, 12, 13. The same array supplies both the label and the
        /// object-data ID.
        /// </summary>
        public static YRegions ConvertYRegions(OcvImageData image, string objectName, string objectDataName, string targetTable, int labelOffset, LinkTrees linkTrees, int ch, ZTargetType zTarget) {
            var cnt = image.ZstackLink.Count;
            var tmp = new int[cnt];
            for (var index = 0; index < cnt; index++) {
                tmp[index] = index + labelOffset + 1;
            }
            return ConvertYRegions(image, objectName, objectDataName, targetTable, tmp, tmp, linkTrees, ch, zTarget);
        }
        /// <summary>
        /// Builds one YRegion per ZstackLink key, in key order, with exactly NumImages outlines
        /// each, one per z plane. When an index array is null, the 1-based position is used for it.
        /// Requires Feature2D to hold entries for every blob a key links to.
        /// </summary>
        public static YRegions ConvertYRegions(OcvImageData image, string objectName, string objectDataName, string targetTable, int[] objectIndices, int[] objectDataIndices, LinkTrees linkTrees, int ch, ZTargetType zTarget) {
            if (image.Type == ImageType.U8) throw new InvalidDataException("Binaryは未実装です");
            var reg = new YRegions {
                ObjectName = objectName,
                ObjectDataName = objectDataName,
                TableName = targetTable,
                Width = image.Width,
                Height = image.Height,
                NumImages = image.NumImages,
                Type = image.Type == ImageType.U8 ? RegionType.Points : RegionType.Outline,
                Ch = ch,
                ZTarget = zTarget,
                LinkTrees = linkTrees,
            };

            Outline outline;
            int zIndex;
            uint xmin, ymin, xmax, ymax;
            int area;
            var cnt = image.ZstackLink.Count;
            for (int index = 0; index < cnt; index++) {
                // When an index array is supplied, it must have at least as many entries as
                // ZstackLink has keys, because it is indexed by key position.
                var labelIdx = objectIndices != null ? objectIndices[index] : index + 1;
                var dataIdx = objectDataIndices != null ? objectDataIndices[index] : index + 1;
                var r = new YRegion {
                    Label = (uint)labelIdx,
                    ObjectDataID = dataIdx,
                    IsLinked = linkTrees != null && dataIdx != -1,
                };
                // The key itself is used for the parent and channel lookups, so those maps must
                // contain every ZstackLink key when they are non-null.
                LabelInfo label = image.ZstackLink.Keys[index];
                if (image.ParentLabel != null) {
                    r.ParentLabel = image.ParentLabel[label];
                }
                if (image.ChannelLink != null) {
                    r.ChannelLink = image.ChannelLink[label];
                }
                zIndex = 0;
                while (zIndex < image.NumImages) {
                    outline = new Outline();
                    xmin = uint.MaxValue;
                    ymin = uint.MaxValue;
                    xmax = 0;
                    ymax = 0;
                    area = 0;
                    // Selects the blobs of this label that lie on plane zIndex. The lazy query
                    // runs again on Count and on each loop below.
                    IEnumerable<LabelInfo> blobs = image.ZstackLink[label].Where(param => param.Z == zIndex);
                    var cntBlobs = blobs.Count();
                    // A plane with no blob still gets an outline, with base -1 and zero size, so
                    // outline positions always equal z indices.
                    if (cntBlobs == 0) {
                        outline.LocationBaseX = -1;
                        outline.LocationBaseY = -1;
                        outline.Width = 0;
                        outline.Height = 0;
                        outline.Area = 0;
                    }
                    else {
                        // The bounding box is the union of all blob boxes on this plane. xmin and
                        // ymin start at uint.MaxValue, so the first blob always replaces them. The
                        // areas of the blobs are summed.
                        foreach (var blob in blobs) {
                            var _xmin = image.Feature2D.BlobsMinX[blob];
                            if (_xmin < xmin) xmin = _xmin;
                            var _ymin = image.Feature2D.BlobsMinY[blob];
                            if (_ymin < ymin) ymin = _ymin;
                            var _xmax = image.Feature2D.BlobsMaxX[blob];
                            if (_xmax > xmax) xmax = _xmax;
                            var _ymax = image.Feature2D.BlobsMaxY[blob];
                            if (_ymax > ymax) ymax = _ymax;

                            area += (int)image.Feature2D.BlobsArea[blob];
                        }
                        // Contour and hole points are stored relative to the box corner (xmin,
                        // ymin), which is saved below as LocationBase. There is one outer polygon
                        // and one hole list per blob, in the same order.
                        foreach (var obj in blobs) {
                            var points = image.Feature2D.BlobsContourPolygon[obj];
                            var pout = new PointInt[points.Count];
                            for (int j = 0; j < points.Count; j++)
                                pout[j] = new PointInt {
                                    X = (int)(points[j].X - xmin),
                                    Y = (int)(points[j].Y - ymin)
                                };
                            outline.OutlinePoints.Add(pout);
                            var holes = new List<PointInt[]>();
                            foreach (var contour in image.Feature2D.BlobsInternalContourPolygon[obj]) {
                                var ptsh = new PointInt[contour.Count];
                                for (int j = 0; j < contour.Count; j++)
                                    ptsh[j] = new PointInt {
                                        X = (int)(contour[j].X - xmin),
                                        Y = (int)(contour[j].Y - ymin)
                                    };
                                holes.Add(ptsh);
                            }
                            outline.HolesPoints.Add(holes);
                        }
                        outline.LocationBaseX = (int)xmin;
                        outline.LocationBaseY = (int)ymin;
                        // Width and height are inclusive pixel counts: xmin 10 and xmax 14 give a
                        // width of 14 - 10 + 1 = 5.
                        outline.Width = (int)(xmax - xmin) + 1;
                        outline.Height = (int)(ymax - ymin) + 1;
                        outline.Area = area;
                    }
                    r.ObjectOutline.Add(outline);
                    zIndex++;
                }
                reg.Add(r);
            }
            return reg;
        }

        /// <summary>
        /// Turns a point list into WPF path markup: one closed figure that starts at the first
        /// point and uses a polyline through the rest. Every point is shifted by (shiftX, shiftY)
        /// and Z is dropped. A null or empty list gives an empty string.
        /// </summary>
        private static string GetFigures(List<Point3D> points, uint shiftX, uint shiftY) {
            if (points == null || points.Count == 0) return "";
            var start = new Point(points[0].X - shiftX, points[0].Y - shiftY);
            var children = new List<Point>();
            for (var num = 1; num < points.Count; num++) {
                children.Add(new Point(points[num].X - shiftX, points[num].Y - shiftY));
            }
            var segments = new List<PathSegment> { new PolyLineSegment(children, true) };
            var paths = new PathFigureCollection { new PathFigure(start, segments, true) };

            return paths.ToString();
        }

        #region Save
        /// <summary>
        /// Converts a 32-bit float plane to 16-bit gray scaled 0 to 10000 and saves it as a TIFF.
        /// The window runs from the mean minus 3 SD to the mean plus 10 SD of channel 0, and values
        /// outside it are clamped. For example, mean 100 and SD 10 give a 70 to 200 window, so 135
        /// maps to 65 / 130 × 10000 = 5000.
        /// </summary>
        public static unsafe void SaveOffloatImage(string fileNameFullPath, IplImage image) {
            var ycvimg = new YCVImage(image.Width, image.Height);
            byte* imagePointer = image.ImageDataPtr;
            var step = image.WidthStep;

            CvScalar avg, sdv;
            image.AvgSdv(out avg, out sdv);

            double min = avg.Val0 - sdv.Val0 * 3;
            double max = avg.Val0 + sdv.Val0 * 10;

            // Rows are processed in parallel. Each row writes only its own range of ycvimg.data,
            // so the threads never write to the same element.
            Parallel.For(0, image.Height, y => {
                var yStep = y * step;
                for (var x = 0; x < image.Width; x++) {
                    // Pixel x of row y is the 4-byte float at byte offset y × WidthStep + 4x;
                    // WidthStep includes any row padding.
                    var data = *(float*)(imagePointer + yStep + (4 * x));
                    ushort tmp = 0;
                    if (data > max)
                        tmp = 10000;
                    else if (data < min)
                        tmp = 0;
                    else
                        tmp = (ushort)((data - min) / (max - min) * 10000);
                    ycvimg.data[x + y * image.Width] = tmp;
                }
            });
            ycvimg.Description.PixelFormat = PixelFormats.Gray16;

            var 位置 = "";
            var DocumentName = "";
            var HostComputer = "Welbetor Electric Coporation";
            var DeviceModel = "ICM";
            var Year = "2013";
            // The EXIF metadata is built from the pixel description and fixed descriptive strings,
            // and stays the same for every saved image.
            var metadata = YCVImageWriter.MakeExifMetadata(ycvimg.Description, 位置, DocumentName, HostComputer, DeviceModel, Year);
            YCVImageWriter.SaveTiffImage(ycvimg, fileNameFullPath, metadata);
        }
        /// <summary>
        /// Saves plane z of the image as a float plane scaled by that plane's own minimum and
        /// maximum, with no clamping: with min 0 and max 2, the value 1 maps to 5000. The image
        /// must be an OcvImageData.
        /// </summary>
        public static unsafe void SaveOffloatImage(string fileNameFullPath, IImageData image, int z = 0) {
            var ycvimg = new YCVImage(image.Width, image.Height);
            byte* imagePointer = (image as OcvImageData).OImage[z].ImageDataPtr;
            var step = (image as OcvImageData).OImage[z].WidthStep;

            double min, max;
            Cv.MinMaxLoc((image as OcvImageData).OImage[z], out min, out max);
            Parallel.For(0, image.Height, y => {
                var yStep = y * step;
                for (var x = 0; x < image.Width; x++) {
                    var data = *(float*)(imagePointer + yStep + (4 * x));
                    ushort tmp = (ushort)((data - min) / (max - min) * 10000);
                    ycvimg.data[x + y * image.Width] = tmp;
                }
            });
            ycvimg.Description.PixelFormat = PixelFormats.Gray16;

            var 位置 = "";
            var DocumentName = "";
            var HostComputer = "Welbetor Electric Coporation";
            var DeviceModel = "ICM";
            var Year = "2013";
            var metadata = YCVImageWriter.MakeExifMetadata(ycvimg.Description, 位置, DocumentName,
                HostComputer, DeviceModel, Year);
            YCVImageWriter.SaveTiffImage(ycvimg, fileNameFullPath, metadata);
        }

        /// <summary>
        /// Saves a 32-bit label plane as 16-bit gray by keeping the low 16 bits of each label. In
        /// the default unchecked context, label 70000 becomes 70000 - 65536 = 4464.
        /// </summary>
        public static unsafe void SaveOfLabelImage(string fileNameFullPath, IImageData image, int z = 0) {
            var ycvimg = new YCVImage(image.Width, image.Height);
            byte* imagePointer = (image as OcvImageData).OImage[z].ImageDataPtr;
            var step = (image as OcvImageData).OImage[z].WidthStep;

            Parallel.For(0, image.Height, y => {
                var yStep = y * step;
                for (var x = 0; x < image.Width; x++) {
                    var data = *(uint*)(imagePointer + yStep + (4 * x));
                    ushort tmp = (ushort)data;
                    ycvimg.data[x + y * image.Width] = tmp;
                }
            });
            ycvimg.Description.PixelFormat = PixelFormats.Gray16;

            var 位置 = "";
            var DocumentName = "";
            var HostComputer = "Welbetor Electric Coporation";
            var DeviceModel = "ICM";
            var Year = "2013";
            var metadata = YCVImageWriter.MakeExifMetadata(ycvimg.Description, 位置, DocumentName,
                HostComputer, DeviceModel, Year);
            YCVImageWriter.SaveTiffImage(ycvimg, fileNameFullPath, metadata);
        }

        /// <summary>
        /// Like the IImageData overload, but the 32-bit value is reinterpreted as signed first.
        /// Values with the top bit set, such as 0xFFFFFFFF, read as negative and are written as 0;
        /// the rest keep their low 16 bits.
        /// </summary>
        public static unsafe void SaveOfLabelImage(string fileNameFullPath, IplImage image) {
            var ycvimg = new YCVImage(image.Width, image.Height);
            byte* imagePointer = image.ImageDataPtr;
            var step = image.WidthStep;

            Parallel.For(0, image.Height, y => {
                var yStep = y * step;
                for (var x = 0; x < image.Width; x++) {
                    var data = (int)*(uint*)(imagePointer + yStep + (4 * x));
                    ycvimg.data[x + y * image.Width] = data < 0 ? (ushort)0 : (ushort)data;
                }
            });
            ycvimg.Description.PixelFormat = PixelFormats.Gray16;

            var 位置 = "";
            var DocumentName = "";
            var HostComputer = "Welbetor Electric Coporation";
            var DeviceModel = "ICM";
            var Year = "2013";
            var metadata = YCVImageWriter.MakeExifMetadata(ycvimg.Description, 位置, DocumentName,
                HostComputer, DeviceModel, Year);
            YCVImageWriter.SaveTiffImage(ycvimg, fileNameFullPath, metadata);
        }
        #endregion
    }

    /// <summary>
    /// The address table of the file: one entry per image plane, then one entry each for the five
    /// sections. Each entry pairs an absolute file offset with a byte size, and a size of 0 marks
    /// an empty segment.
    /// </summary>
    internal struct OcvImageAddressInfo {
        public AddressInfo[] ImageAddress;
        public AddressInfo Feature2DAddress;
        public AddressInfo RepLabelAddress;
        public AddressInfo ZstackLinkAddress;
        public AddressInfo ParentLabelAddress;
        public AddressInfo ChannelLinkAddress;

        /// <summary>
        /// Writes the entry count and then every entry in a fixed order. CreateInstance must read
        /// them back in the same order, and WriteFile also calls this on a memory stream to measure
        /// the table.
        /// </summary>
        public void SetStream(Stream stream) {
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true)) {
                writer.Write(BitConverter.GetBytes(ImageAddress.Length));
                for (int i = 0; i < ImageAddress.Length; i++) {
                    ImageAddress[i].SetStream(writer);
                }
                Feature2DAddress.SetStream(writer);
                RepLabelAddress.SetStream(writer);
                ZstackLinkAddress.SetStream(writer);
                ParentLabelAddress.SetStream(writer);
                ChannelLinkAddress.SetStream(writer);
                writer.Flush();
            }
        }

        /// <summary>
        /// Reads a table in the order SetStream writes it, starting at the stream's current
        /// position. The count is checked against the bytes left so a corrupt value cannot force a
        /// huge array. Entry offsets are not checked here; ReadFile checks each one before seeking.
        /// </summary>
        public static OcvImageAddressInfo CreateInstance(Stream stream) {
            var instance = new OcvImageAddressInfo();

            using (var reader = new BinaryReader(stream, Encoding.UTF8, true)) {
                var len = reader.ReadInt32();
                if (len < 0 || len > stream.Length - stream.Position) {
                    throw new InvalidDataException();
                }
                instance.ImageAddress = new AddressInfo[len];
                for (int i = 0; i < instance.ImageAddress.Length; i++) {
                    instance.ImageAddress[i] = AddressInfo.GetInstanceFromStream(reader);
                }
                instance.Feature2DAddress = AddressInfo.GetInstanceFromStream(reader);
                instance.RepLabelAddress = AddressInfo.GetInstanceFromStream(reader);
                instance.ZstackLinkAddress = AddressInfo.GetInstanceFromStream(reader);
                instance.ParentLabelAddress = AddressInfo.GetInstanceFromStream(reader);
                instance.ChannelLinkAddress = AddressInfo.GetInstanceFromStream(reader);
            }

            return instance;
        }

    }

    /// <summary>
    /// Public entry point. Reading always goes through the binary reader, while saving and
    /// conversion accept only OcvImageData and throw a plain Exception for any other
    /// implementation.
    /// </summary>
    public class ImageDataIO {
        public static IImageData Read(string path) {
            return OcvImageDataIO.ReadFile(path);
        }
        public static void Save(string path, IImageData image) {
            if (image is OcvImageData) {
                OcvImageDataIO.WriteFile(path, image as OcvImageData);
            }
            else {
                throw new Exception("Invalid Parameter Image");
            }
        }

        /// <summary>
        /// This overload always converts with the z-stack target and numbers regions from
        /// labelOffset + 1.
        /// </summary>
        public static YRegions ConvertYRegions(IImageData image, string objectName, string objectDataName, string targetTable, int labelOffset, LinkTrees linkTrees = null, int ch = -1) {
            if (image is OcvImageData) {
                return OcvImageDataIO.ConvertYRegions(image as OcvImageData, objectName, objectDataName, targetTable, labelOffset, linkTrees, ch, ZTargetType.ZStackImage);
            }
            else {
                throw new Exception("Invalid Parameter Image");
            }
        }
        /// <summary>
        /// This overload passes explicit label and data-ID arrays; null arrays fall back to 1-based
        /// positions.
        /// </summary>
        public static YRegions ConvertYRegions(IImageData image, string objectName, string objectDataName, string targetTable, int[] objectLabelList, int[] objectDataIndices, LinkTrees linkTrees = null, int ch = -1, ZTargetType zTarget = ZTargetType.ZStackImage) {
            if (image is OcvImageData) {
                return OcvImageDataIO.ConvertYRegions(image as OcvImageData, objectName, objectDataName, targetTable, objectLabelList, objectDataIndices, linkTrees, ch, zTarget);
            }
            else {
                throw new Exception("Invalid Parameter Image");
            }
        }
    }

    /// <summary>
    /// Table of offsets and sizes for the parts of the Feature2D section. It has no count prefix,
    /// so its size is fixed by the number of entries.
    /// </summary>
    internal struct OcvImageDataFeature2DAddressInfo {
        public AddressInfo LabelInfoListAddress;
        public AddressInfo BlobsMinXAddress;
        public AddressInfo BlobsMaxXAddress;
        public AddressInfo BlobsMinYAddress;
        public AddressInfo BlobsMaxYAddress;
        public AddressInfo BlobsContourPolygonAddress;
        public AddressInfo BlobsInternalContourPolygonAddress;
        public AddressInfo BlobsAreaAddress;
        public AddressInfo BlobsSumXAddress;
        public AddressInfo BlobsSumYAddress;
        public AddressInfo BlobsSumZAddress;

        /// <summary>
        /// Writes the eleven entries in field order; CreateInstance reads them in the same order,
        /// so adding or moving a field changes the format.
        /// </summary>
        public void SetStream(Stream stream) {
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true)) {
                LabelInfoListAddress.SetStream(writer);
                BlobsMinXAddress.SetStream(writer);
                BlobsMaxXAddress.SetStream(writer);
                BlobsMinYAddress.SetStream(writer);
                BlobsMaxYAddress.SetStream(writer);
                BlobsContourPolygonAddress.SetStream(writer);
                BlobsInternalContourPolygonAddress.SetStream(writer);
                BlobsAreaAddress.SetStream(writer);
                BlobsSumXAddress.SetStream(writer);
                BlobsSumYAddress.SetStream(writer);
                BlobsSumZAddress.SetStream(writer);
                writer.Flush();
            }
        }

        /// <summary>
        /// Reads the eleven entries from the current position in the order SetStream writes them,
        /// with no range checks of its own.
        /// </summary>
        public static OcvImageDataFeature2DAddressInfo CreateInstance(Stream stream) {
            var instance = new OcvImageDataFeature2DAddressInfo();

            using (var reader = new BinaryReader(stream, Encoding.UTF8, true)) {
                instance.LabelInfoListAddress = AddressInfo.GetInstanceFromStream(reader);
                instance.BlobsMinXAddress = AddressInfo.GetInstanceFromStream(reader);
                instance.BlobsMaxXAddress = AddressInfo.GetInstanceFromStream(reader);
                instance.BlobsMinYAddress = AddressInfo.GetInstanceFromStream(reader);
                instance.BlobsMaxYAddress = AddressInfo.GetInstanceFromStream(reader);
                instance.BlobsContourPolygonAddress = AddressInfo.GetInstanceFromStream(reader);
                instance.BlobsInternalContourPolygonAddress = AddressInfo.GetInstanceFromStream(reader);
                instance.BlobsAreaAddress = AddressInfo.GetInstanceFromStream(reader);
                instance.BlobsSumXAddress = AddressInfo.GetInstanceFromStream(reader);
                instance.BlobsSumYAddress = AddressInfo.GetInstanceFromStream(reader);
                instance.BlobsSumZAddress = AddressInfo.GetInstanceFromStream(reader);
            }

            return instance;
        }
    }
}
