/*
 * Exercises several image-library pieces: the XML image index written into a measurement folder,
 * Exif rational conversions, OME metadata serialisation, camera parameter XML round trips,
 * culture-independent reading of a camera specification, and YCVImage statistics. The index tests
 * open an ImageIndex on a fresh folder, add ImageCursor records built by Record, close the index,
 * and then read the file with LINQ to XML, so every file assertion comes after Close. The other
 * tests convert an object to XML or a number and back, then compare fields.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Util;
using Xunit;

namespace Welbetor.Tests
{
    // ImageDescription, YCVImage's description, ImageUtility and the TIFF reader/writer need
    // PresentationCore, which Mono lacks: the TIFF round trip and the index look-up
    // (GetImageFileNameDic) are not run here. These tests reach the parts beneath them.
    public class ImagesTests
    {
        /// <summary>
        /// Creates a GUID-named folder under the temporary path, so index files from different
        /// tests never share a place.
        /// </summary>
        private static string NewFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "images-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Builds one record for column 1, row 1, time point 1, field 1. The Z position is 1.5 µm
        /// per Z index, so z = 2 gives 3.0.
        /// </summary>
        private static ImageCursor Record(int z, int ch, bool mip, bool sum, string path) => new ImageCursor
        {
            GUID = Guid.NewGuid(), TimeStamp = new DateTime(2024, 5, 6, 7, 8, 9), ColumnIndex = 1, RowIndex = 1,
            TimePointIndex = 1, FieldIndex = 1, Zindex = z, ChannelNumber = ch,
            XPos_um = 10.5m, YPos_um = -3m, ZPos_um = 1.5m * z, Mip = mip, Sum = sum, FilePath = path,
        };

        [Fact]
        public void ImageIndexOfAMeasurementFolderRecordsPlanesAndProjections()
        {
            var dir = NewFolder();
            var file = Path.Combine(dir, ImageDatabase.FILE_NAME);
            // The using disposes the index after its explicit Close, and the late Add below runs
            // between the two.
            using (var index = new ImageIndex())
            {
                index.Open(file);
                index.Add(Record(1, 1, false, false, @"Image\W0001F0001T0001Z001C1.tif"));
                index.Add(Record(2, 1, false, false, @"Image\W0001F0001T0001Z002C1.tif"));
                index.Add(Record(0, 1, true, false, @"Projection\W0001F0001T0001Z000C1.tif"));
                index.Add(Record(0, 1, false, true, @"Projection\W0001F0001T0001ZSUMC1.tif"));
                index.Close();
                // After Close, adds are skipped rather than written to a closed file.
                index.Add(Record(3, 1, false, false, @"Image\W0001F0001T0001Z003C1.tif"));
            }

            // The fifth record, added after Close, is absent, so four remain.
            var records = XDocument.Load(file).Root.Elements("MeasurementRecord").ToList();
            Assert.Equal(4, records.Count);
            Assert.Equal(@"Projection\W0001F0001T0001Z000C1.tif", records.Single(r => (string)r.Attribute("Mip") == "True").Value);
            Assert.Equal(@"Projection\W0001F0001T0001ZSUMC1.tif", records.Single(r => (string)r.Attribute("Sum") == "True").Value);
            // records[1] is the second Add (Z index 2), so records keep the order they were added
            // in.
            var plane = records[1];
            Assert.Equal("IMG", (string)plane.Attribute("Type"));
            Assert.Equal("2", (string)plane.Attribute("ZIndex"));
            Assert.Equal("1", (string)plane.Attribute("Ch"));
            Assert.Equal("10.5", (string)plane.Attribute("X"));
            // 1.5m × 2 = 3.0m, because decimal multiplication keeps the one decimal place; the
            // value is therefore written as 3.0, not 3.
            Assert.Equal("3.0", (string)plane.Attribute("Z"));
            // Only the start is checked, down to the millisecond, so any suffix after it is left
            // open.
            Assert.StartsWith("2024-05-06T07:08:09.000", (string)plane.Attribute("Time"));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ARecordWithoutTimeStampThrowsAndKeepsTheEarlierRecords()
        {
            var dir = NewFolder();
            var file = Path.Combine(dir, ImageDatabase.FILE_NAME);
            var index = new ImageIndex();
            index.Open(file);
            index.Add(Record(1, 1, false, false, "a.tif"));
            var bad = Record(2, 1, false, false, "b.tif");
            bad.TimeStamp = null;

            // A record with a null TimeStamp cannot be written; Add may throw an exception of any
            // type.
            Assert.ThrowsAny<Exception>(() => index.Add(bad));
            index.Close();

            var records = XDocument.Load(file).Root.Elements("MeasurementRecord").ToList();
            Assert.Equal("a.tif", records[0].Value);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ARecordAfterAFailedOneIsStillWrittenToTheSameIndex()
        {
            var dir = NewFolder();
            var file = Path.Combine(dir, ImageDatabase.FILE_NAME);
            var index = new ImageIndex();
            index.Open(file);
            index.Add(Record(1, 1, false, false, "a.tif"));
            var bad = Record(2, 1, false, false, "b.tif");
            bad.XPos_um = null;
            // A null X position makes this Add fail, and the index must stay usable afterwards.
            Assert.ThrowsAny<Exception>(() => index.Add(bad));
            index.Add(Record(3, 1, false, false, "c.tif"));
            index.Close();

            var records = XDocument.Load(file).Root.Elements("MeasurementRecord").Select(r => r.Value);
            // Only a.tif and c.tif are present, in the order they were added: the failed record
            // leaves no element behind and does not block the next one.
            Assert.Equal(new[] { "a.tif", "c.tif" }, records);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ExifRationalCarriesTheExposureTime()
        {
            // 250 ms, made into an unsigned rational, parses back as 0.25 s. A rational with
            // denominator 0 throws DivideByZeroException when parsed.
            Assert.Equal(0.25m, Exif.ParseUnsignedRational(Exif.CreateUnsignedRationalFromMilliSeconds(250)));
            Assert.Equal("/ifd/exif:{uint=37500}", Exif.MakerNote.Query);
            Assert.Throws<DivideByZeroException>(() => Exif.ParseUnsignedRational(Exif.CreateUnsignedRational(1, 0)));
        }

        [Fact]
        public void ExifFocalPlaneResolutionIsPixelsPerCentimetre()
        {
            // 1 cm is 10000 µm, so a 6.5 µm cell gives 10000 / 6.5 ≈ 1538.46 per centimetre,
            // compared after rounding to two places.
            Assert.Equal(1538.46m, Math.Round(Exif.ParseUnsignedRational((ulong)Exif.CreateUnsignedRationalCentiFromMicron(6.5m)), 2));
        }

        [Fact]
        public void OmePixelsDescriptionReadsBackTheSameMetadata()
        {
            var pixels = new OME.Pixels
            {
                ID = "Pixels:0", DimensionOrder = OME.PixelsDimensionOrder.XYZCT, Type = OME.PixelType.uint16,
                SizeX = 640, SizeY = 480, SizeZ = 1, SizeC = 1, SizeT = 1,
                PhysicalSizeX = 0.65f, PhysicalSizeXSpecified = true,
                Channel = new[] { new OME.Channel { ID = "Channel:0:0", Name = "DAPI", EmissionWavelength = 461, EmissionWavelengthSpecified = true } },
                Items = new object[] { new OME.TiffData { IFD = 0, PlaneCount = 1, PlaneCountSpecified = true,
                    UUID = new OME.TiffDataUUID { FileName = "./W0001F0001T0001Z001C1.tif", Value = "urn:uuid:1234" } } },
                Plane = new[] { new OME.Plane { TheZ = 0, TheC = 0, TheT = 0, PositionX = 12.5f, PositionXSpecified = true } },
            };

            var back = StringSerializer<OME.Pixels>.DecodeFromXML(StringSerializer<OME.Pixels>.EncodeToXML(pixels));

            Assert.Equal(OME.PixelType.uint16, back.Type);
            Assert.Equal(new[] { 640, 480 }, new[] { back.SizeX, back.SizeY });
            // PhysicalSizeX comes back because its Specified flag was set; PhysicalSizeY was never
            // set, so it must come back unspecified.
            Assert.True(back.PhysicalSizeXSpecified);
            Assert.Equal(0.65f, back.PhysicalSizeX);
            Assert.False(back.PhysicalSizeYSpecified);
            Assert.Equal("DAPI", back.Channel.Single().Name);
            Assert.Equal(461, back.Channel.Single().EmissionWavelength);
            var tiff = Assert.IsType<OME.TiffData>(back.Items.Single());
            Assert.Equal("./W0001F0001T0001Z001C1.tif", tiff.UUID.FileName);
            Assert.Equal("urn:uuid:1234", tiff.UUID.Value);
            Assert.Equal(12.5f, back.Plane.Single().PositionX);
        }

        [Fact]
        public void ModuloIsWrittenAsAnOmeModuloElement()
        {
            var modulo = new OME.Modulo { Namespace = "http://www.openmicroscopy.org/Schemas/Additions/2011-09",
                ModuloAlongT = new OME.ModuloAlongT { Type = "other", Start = 0, Step = 1, End = 3 } };

            var node = modulo.ToXmlNode();

            Assert.Equal("Modulo", node.Name);
            var along = (XmlElement)node.SelectSingleNode("ModuloAlongT");
            Assert.Equal("3", along.GetAttribute("End"));
            // A Modulo with only a namespace and no along-axis object must give a node with no
            // children.
            Assert.False(new OME.Modulo { Namespace = "x" }.ToXmlNode().HasChildNodes);
        }

        [Fact]
        public void CameraParameterSavesToXmlAndLoadsBackEqual()
        {
            // Any namespace works, as long as GetElement and GetInstance are given the same one.
            XNamespace ns = "http://example.org/camera";
            var p = new CameraParameter();
            p.Camera.Name = CameraProviderItems.CameraName.ORCA_Flash_40;
            p.Camera.GainType = CameraParameter.ECameraGainType.Index;
            p.Camera.CamIniFileRelativePath = @"Camera\orca.ini";
            p.Grabber.Name = CameraProviderItems.GrabberName.DCAM;
            p.Grabber.DeviceInterfaceType = CameraProviderItems.DeviceInterfaceType.CameraLink;
            p.Grabber.DeviceInterfaceName = CameraProviderItems.DeviceInterfaceName.APX_3312;
            p.Grabber.CameraLink.DeviceID = 2;
            p.Grabber.CameraLink.Channel = 1;
            p.Grabber.CameraLink.IniFileRelativePathList.AddRange(new[] { "a.ini", "b.ini" });
            p.Grabber.Dcam = null;
            p.ImageRotation = ImageRotation.CreateImageRotation(System.Drawing.RotateFlipType.Rotate90FlipX);
            p.CameraPosition.Position = 2;

            var back = CameraParameter.GetInstance(XElement.Parse(p.GetElement(ns).ToString()), ns);

            Assert.Equal(CameraProviderItems.CameraName.ORCA_Flash_40, back.Camera.Name);
            Assert.Equal(CameraParameter.ECameraGainType.Index, back.Camera.GainType);
            Assert.Null(back.Camera.SerialNumber);
            Assert.Equal(@"Camera\orca.ini", back.Camera.CamIniFileRelativePath);
            Assert.Equal(CameraProviderItems.DeviceInterfaceName.APX_3312, back.Grabber.DeviceInterfaceName);
            Assert.Equal(new[] { 2, 1 }, new[] { back.Grabber.CameraLink.DeviceID, back.Grabber.CameraLink.Channel });
            Assert.Equal(new[] { "a.ini", "b.ini" }, back.Grabber.CameraLink.IniFileRelativePathList);
            // Dcam was set to null and must come back null, while AndorSDK3, never touched, must
            // come back as an object.
            Assert.Null(back.Grabber.Dcam);
            Assert.NotNull(back.Grabber.AndorSDK3);
            Assert.Equal(p.ImageRotation, back.ImageRotation);
            Assert.Equal(System.Drawing.RotateFlipType.Rotate90FlipX, back.ImageRotation.ToRotateFlipType());
            Assert.Equal(p.CameraPosition, back.CameraPosition);
        }

        [Fact]
        public void CameraParameterFileRulesOnMissingAndWrongValues()
        {
            XNamespace ns = "";
            var element = new CameraParameter().GetElement(ns);
            element.Element("CameraPosition").Remove();
            // An older file without CameraPosition loads with the default position.
            Assert.Equal(1, CameraParameter.GetInstance(element, ns).CameraPosition.Position);

            // An unknown camera name in CameraInfo is expected to make loading throw
            // ArgumentException.
            element.Element("CameraInfo").SetAttributeValue("Name", "NoSuchCamera");
            Assert.Throws<ArgumentException>(() => CameraParameter.GetInstance(element, ns));

            // Only right angles have a RotateFlipType.
            Assert.Throws<ArgumentException>(() => new ImageRotation { Rotation = 45 }.ToRotateFlipType());
        }

        [Fact]
        public void CameraSpecificationElementFormReadsAPointCellSizeUnderACommaLocale()
        {
            var thread = System.Threading.Thread.CurrentThread;
            var culture = thread.CurrentCulture;
            // de-DE uses a comma as the decimal separator and a point for grouping, so a parse
            // that follows the culture would not yield 6.5. The test expects the values to be read
            // as written.
            thread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var spec = CameraBaseSpecification.GetInstance(XElement.Parse(
                    "<CameraBaseSpecification><EffectiveHorizontalPixels_pixel>2048</EffectiveHorizontalPixels_pixel>" +
                    "<EffectiveVerticalPixels_pixel>2048</EffectiveVerticalPixels_pixel><HorizonalCellSize_um>6.5</HorizonalCellSize_um>" +
                    "<VerticalCellSize_um>6.5</VerticalCellSize_um><GainType>Index</GainType><AvailableBinnings /></CameraBaseSpecification>"));
                Assert.Equal(new[] { 6.5m, 6.5m }, new[] { spec.HorizonalCellSize_um, spec.VerticalCellSize_um });
            }
            finally
            {
                // The thread's culture is restored even when an assertion fails, so later tests on
                // this thread keep it.
                thread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void YCVImageStatisticsUseTheExactMeanAndFollowNewPixelData()
        {
            var image = new YCVImage { Width = 2, Height = 1, Data = new ushort[] { 1, 2 } };
            // For 1 and 2, the mean is 1.5 and each deviation is 0.5, which gives 0.5. A rounded
            // mean of 1, or dividing by n - 1, would give about 0.71 instead.
            Assert.Equal(0.5, image.StandardDeviation, 6);

            // Replacing Data must bring Mean and StandardDeviation to 10 and 0, so neither may be
            // kept from the earlier pixels.
            image.Data = new ushort[] { 10, 10 };
            Assert.Equal(10, image.Mean);
            Assert.Equal(0, image.StandardDeviation, 6);
        }
    }
}
