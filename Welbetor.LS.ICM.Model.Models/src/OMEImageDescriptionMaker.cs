/*
 * Turns each image's description into XML, optionally with an OME element that points back to a
 * shared measurement-level metadata file. The constructor flag fixes once which generator
 * GenImageDescriptionXMLForEachImage uses: the binary-only one, or one that yields null.
 * GenOMEDescriptionForEachImage always uses the binary-only generator and serializes only the OME
 * object. GenOMESoloImage and MakeAnImage build a fuller OME document with an instrument and a
 * single-plane image for one file. Measurement data is read from the stored experiment each time a
 * generator runs, not in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Model.ViewModels;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Model.Models
{
    public class OMEImageDescriptionMaker
    {
        private Experiment experiment;
        private SystemSetting sysSetting;
        private MeasurementContextViewModel measurementContext;
        private Func<YCVImage, OME.OME> GenOMEfunc;

        public OMEImageDescriptionMaker(Experiment experiment, MeasurementContextViewModel measurementContext, SystemSetting sysSetting, bool containsOmeElemrntInTag270ofEachImage)
        {
            this.experiment = experiment;
            this.measurementContext = measurementContext;
            this.sysSetting = sysSetting;

            if (containsOmeElemrntInTag270ofEachImage)
            {
                GenOMEfunc = GenOMEBinaryOnly;
            }
            else
            {
                GenOMEfunc = GenOMENull;
            }

        }

        /// <summary>
        /// metadata.xmlへ書き込むImageDescription用のXML文字列を得る
        /// </summary>
        /// <param name="ycvImage"></param>
        /// <returns></returns>
        public string GenImageDescriptionXMLForEachImage(YCVImage ycvImage)
        {
            var description = ycvImage.Description;

            // Overwrites the OME slot on the image's description before serializing, so the XML
            // holds either the binary-only pointer or a null OME value.
            description.OME = GenOMEfunc(ycvImage);

            return StringSerializer<ImageDescription>.EncodeToXML(description);
        }

        /// <summary>
        /// 画像タグ270に格納するOME要素用OME XML文字列を得る
        /// </summary>
        /// <param name="ycvImage"></param>
        /// <returns></returns>
        public string GenOMEDescriptionForEachImage(YCVImage ycvImage)
        {
            var description = ycvImage.Description;
            // Ignores the constructor flag, so this returns the binary-only element even when the
            // per-image descriptions are built without one.
            var ome = GenOMEBinaryOnly(ycvImage);
            return StringSerializer<OME.OME>.EncodeToXML(ome);
        }


        private OME.OME GenOMENull(YCVImage ycvImage)
        {
            return null;
        }

        /// <summary>
        /// BinaryOnly用
        /// 画像タグ270に格納されるOME要素
        /// </summary>
        /// <param name="ycvImage"></param>
        /// <returns></returns>
        private OME.OME GenOMEBinaryOnly(YCVImage ycvImage)
        {
            var m = experiment.CurrentMeasurement;

            var ome = new OME.OME();

            // The root UUID identifies this image, while the BinaryOnly UUID below identifies the
            // measurement-level file it points to.
            ome.UUID = OMEHelper.MakeOMEUUID(ycvImage.Description.UUID);

            //https://github.com/ome/ome-model/blob/develop/src/main/robot/xsl/ome2003-fc.xsl
            //from L54-
            var mip =
                ycvImage.Description.Mip ? "Mip" :
                ycvImage.Description.Sum ? "Sum" : "";

            // Mip is checked before Sum, so an image flagged both counts as Mip and one flagged
            // neither gets no suffix; a Sum-only image gives "MeasurementResultSum.ome.tif".
            var omeMetaDataFile = typeof(MeasurementResult).Name + mip + ".ome.tif";

            // Follows the same Mip-then-Sum order as the file name, so the UUID and the file name
            // always refer to the same variant.
            var uuidValue =
                ycvImage.Description.Mip ? OMEHelper.MakeOMEUUID(m.MeasurementUUID_OmeMip) :
                ycvImage.Description.Sum ? OMEHelper.MakeOMEUUID(m.MeasurementUUID_OmeSum) :
                OMEHelper.MakeOMEUUID(m.MeasurementUUID);

            ome.Items = new object[] {
                new OME.OMEBinaryOnly {
                    // The path steps one directory up from the image, e.g. ".." + separator +
                    // "MeasurementResultMip.ome.tif".
                    MetadataFile = ".." + OMEHelper.DirSepChar + omeMetaDataFile,
                    UUID = uuidValue
                }
            };

            return ome;
        }

        /// <summary>
        /// old XSL用
        /// 便宜上Image末端タグ270に格納されているOME要素は正しくInstruments系を書くことにしていた
        /// 実際はシステムにはまとめてIndex.ome.tiff/metadata.xmlのそれぞれの
        /// ファイル/画像タグでの指定
        /// </summary>
        /// <param name="ycvImage"></param>
        /// <returns></returns>
        private OME.OME GenOMESoloImage(YCVImage ycvImage)
        {
            var e = AppModel.CurrentInstance.EquipmentProvider;
            var m = experiment.CurrentMeasurement;

            var pro = experiment.CurrentProtocol.Imaging.Protocol;

            var ms = measurementContext;
            var ch = ycvImage.Description.Channel as Channel;
            var desc = ycvImage.Description;

            // Only the light source of this image's channel is passed, so the instrument describes
            // just this image's illumination.
            var ins = OMEHelper.MakeOMEInstrument(e.Config, ms.Source.Dichroic, pro.ObjectiveList, new List<ILightSource>() { ch.LightSource.Target });
            var image = MakeAnImage(ycvImage, desc, ch, pro);

            var ome = new OME.OME();

            ome.UUID = OMEHelper.MakeOMEUUID(ycvImage.Description.UUID);
            ome.Items = new object[] { ins, image };

            return ome;
        }

        /// <summary>
        /// Builds an OME image of exactly one plane from the description and channel, with its TIFF
        /// data pointing at IFD 0 of the image's own file.
        /// </summary>
        private static OME.Image MakeAnImage(YCVImage ycvImage, ImageDescription description, Channel ch, ImagingProtocol mes)
        {
            // The single plane sits at indices 0, and its Y position is negated, so a description
            // center Y of 120 is written as -120.
            var imageWOrient = new OME.Plane
            {
                TheC = 0,
                TheT = 0,
                TheZ = 0,
                PositionXSpecified = true,
                PositionYSpecified = true,
                PositionZSpecified = true,
                PositionX = (float)description.CenterPositionX,
                PositionY = -(float)description.CenterPositionY,
                PositionZ = (float)description.PositionZ
            };

            var omeCh0 = OMEHelper.MakeOMEChannel(ch, ls => 0, em => 0, 0, ch.Number);

            OME.Channel[] omeChs = new[] { omeCh0 };

            // GetFileName drops any directories, so a relative path "well/a/img.tif" becomes "." +
            // separator + "img.tif".
            var ptPart = "." + OMEHelper.DirSepChar + System.IO.Path.GetFileName(description.FileNameRelativePath);

            // X and Y physical sizes both come from XYResolution_um, so pixels are treated as
            // square; the pixel type follows the channel camera's bit depth.
            var pixels = new OME.Pixels()
            {
                DimensionOrder = OME.PixelsDimensionOrder.XYZCT,
                ID = "Pixels:0",
                PhysicalSizeXSpecified = true,
                PhysicalSizeYSpecified = true,
                PhysicalSizeZSpecified = true,
                PhysicalSizeX = (float)description.XYResolution_um,
                PhysicalSizeY = (float)description.XYResolution_um,
                PhysicalSizeZ = (float)description.ZResolution_um,
                SizeX = ycvImage.Width,
                SizeY = ycvImage.Height,
                SizeC = 1,
                SizeZ = 1,
                SizeT = 1,
                Type = OMEHelper.BitDepthToPixelType(ch.CameraSetting.Camera.IProperty.BitDepth),
                Channel = omeChs,
                Items = new OME.TiffData[]
            {
                new OME.TiffData
                {
                    // First indices of 0 with PlaneCount 1 map IFD 0 onto the single plane above,
                    // matching SizeC, SizeZ and SizeT of 1.
                    FirstC = 0,
                    FirstT = 0,
                    FirstZ = 0,
                    IFD = 0,
                    PlaneCount = 1,
                    PlaneCountSpecified = true,
                    UUID = new OME.TiffDataUUID
                    {
                        FileName = ptPart,
                        Value = OMEHelper.MakeOMEUUID(ycvImage.Description.UUID)
                    }
               }
            },
                Plane = new OME.Plane[] { imageWOrient }
            };

            var sl = OMEHelper.MakeOMEStageLabel(description);

            // AcquisitionDate is the time this object is built, not a value from the description,
            // and First throws when the protocol lists no objectives, otherwise recording only the
            // first one.
            var image = new OME.Image()
            {
                ID = "Image:0",
                Name = OMEHelper.ConvToOMEFilePath(description.FileNameRelativePath),
                AcquisitionDate = DateTime.Now,
                Pixels = pixels,
                StageLabel = sl,
                ObjectiveSettings = OMEHelper.MakeOMEObjectiveSettings(mes.ObjectiveList.First(), ObjectiveLens.ObjectiveDirection.ObjectiveBottom)
            };

            return image;
        }


    }
}
