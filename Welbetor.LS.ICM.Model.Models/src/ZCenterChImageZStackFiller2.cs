/*
 * Fills the z-stack of channels that do not image every slice by copying each such channel's
 * center z image file to every other z position on disk. FillAllZSlices loads the protocol and
 * imaging result from the measurement folder and builds a temporary Measurement whose image
 * database reads that folder. It then walks the enabled wells in order and checks the cancellation
 * callback after each well. FillZCenterChImageToZStack iterates every time point and field, finds
 * each channel's images and copies the middle one. Existing files are never overwritten, so a
 * rerun only adds slices that are still missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using System.IO;

namespace Welbetor.LS.ICM.Model.Models
{
    public class ZCenterChImageZStackFiller2
    {
        public static void FillAllZSlices(Measurement selectedMes, string experimentFolderPath, Func<bool> CancellationPending)
        {
            string measurementFolderpath = Path.Combine(experimentFolderPath, selectedMes.RecordingItems.FolderName);
            // A missing measurement folder ends the call quietly with nothing written.
            if (Directory.Exists(measurementFolderpath) == false)
                return;

            MeasurementProtocol protocol = MeasurementProtocol.Load(measurementFolderpath, (mesPro) => ProtocolUpdater.Execution(mesPro));
            ImagingResult imgResult = ImagingResult.Load(Path.Combine(measurementFolderpath, "ImagingResult.xml"));
            ImageIndex index = new ImageIndex();

            var tmpMes = new Measurement();
            tmpMes.RecordingItems.ImageDatabase = new ImageDatabase(measurementFolderpath, AppModel.CurrentInstance.EquipmentProvider.Config.ProductInformation.Model);
            tmpMes.Protocol.SetProtocol(protocol, null);
            ImagingProtocolProvider imgProtocol = tmpMes.Protocol.Imaging;
            #region index dimension settings
            // z_Max stays 1 unless some enabled channel stacks all slices. The value passed on to
            // each well is replaced there by the protocol's per-well, per-field count.
            int z_Max = 1;
            if( imgProtocol.Protocol.EnabledChannels.Any(ch => ch.ZParameter.ZStackMode == EChannelZStackMode.All) ) {
                z_Max = imgProtocol.Protocol.ZSetting.Slices;
            }
            int t_Max = imgProtocol.Protocol.TimelapsSetting.SelectedIteration;
            var enableWells = imgProtocol.Protocol.Wells.Where(w => w.IsEnabled == true);
            int w_Max = enableWells.Count();
            int ch_Max = imgProtocol.Protocol.EnabledChannelsCount;
            index.SetDimensionsRange(w_Max, t_Max, z_Max, ch_Max, imgResult.ImageDataInfo.FolderDividingMethod);

            index.GetZSlicesCountFromChannelIndexDelegate = imgProtocol.GetChannelsZIndexes;
            index.GetChannelIndexMaxFromSubItemDelegate = imgProtocol.GetChannelIndexMaxFromSubItem;
            index.GetWellNumberDelegate = imgProtocol.GetWellNumber;
            #endregion
            // Well indexes are 1-based and count only enabled wells, so the third enabled well is
            // index 3 even when earlier wells are disabled.
            int selectedWellIndex = 1;
            foreach (var well in enableWells) {
                // When all wells share settings, the field count comes from the shared setting
                // rather than from the well itself.
                var selectedWell = imgProtocol.Protocol.Wells.UsesSameSettingParWell ? imgProtocol.Protocol.Wells.SameSetting : well;
                var fields = selectedWell.Areas.SelectMany(a => a.Fields).ToArray();
                var f_Max = fields.Length;
                FillZCenterChImageToZStack(tmpMes, measurementFolderpath, selectedWellIndex, t_Max, f_Max, z_Max);
                selectedWellIndex++;
                // Cancellation is checked only between wells, so the well currently being filled
                // is always finished first.
                if (CancellationPending()) {
                    return;
                }
            }
        }

        private static void FillZCenterChImageToZStack(
            Measurement measurement, 
            string measurementFolderpath, 
            int wellIndex,
            int T_Max,
            int F_Max,
            int Z_Max)
        {
            // Builds every 1-based (time, field) pair, time-major: with T_Max 2 and F_Max 3 the
            // order is (1,1), (1,2), (1,3), (2,1), (2,2), (2,3).
            var t_f_iteration = Enumerable.Range(1, T_Max).SelectMany(t_ => Enumerable.Range(1, F_Max), (t_, f_) => new {T= t_, F = f_ });
            foreach (var t_f in t_f_iteration) {
                var channels = measurement.ImagingProtocol.GetEnabledChannelFromWellFieldIndex(wellIndex, t_f.F);
                var cur = new ImageCursor();
                cur.TimePointIndex = t_f.T;
                cur.FieldIndex = t_f.F;
                cur.Mip = false;
                cur.Sum = false;
                // chIndex counts every enabled channel, including the skipped full-stack ones, so
                // it stays the channel's position in the list.
                int chIndex = 0;
                foreach(var ch in channels) {
                    chIndex++;
                    // A channel that stacks all slices already has an image for every z and is
                    // left as it is.
                    if (ch.ZParameter.ZStackMode == EChannelZStackMode.All)
                        continue;
                    //get center count of z-stack images
                    cur.ChannelNumber = ch.Number;
                    cur.ChannelIndex = chIndex;
                    var images = measurement.RecordingItems.ImageDatabase.GetImage(cur);
                    if (images.Count() < 1) {
                        continue;
                    }
                    // Integer division picks the middle image, or the lower of the two middle
                    // ones: 5 images give index 2 and 4 images give index 1.
                    int centerIndex_List = (images.Count - 1) / 2;
                    var centerImage = images[centerIndex_List];
                    
                    string relativePath = Path.GetDirectoryName( centerImage.Description.FileNameRelativePath );

                    var description = centerImage.Description;
                    var addedImage = (YCVImage)centerImage.Clone();

                    //copy to all z stack range
                    string centerRelativePath = CreateCVFileName(wellIndex, description.T, description.F, description.Z, description.C);
                    centerRelativePath = Path.Combine(relativePath, centerRelativePath);
                    string centerFullPath = Path.Combine(measurementFolderpath, centerRelativePath);

                    // The slice count comes from the protocol for this well and field and
                    // overrides the Z_Max argument.
                    Z_Max = measurement.Protocol.Imaging.Protocol.GetZStackSlicesWellFieldIndex(wellIndex, t_f.F);
                    // Every slice from 1 to the count except the center's own Z gets a copy. For
                    // example, 5 slices with the center at Z 3 give copies at 1, 2, 4 and 5.
                    foreach( var z_ in Enumerable.Range(1, Z_Max).Where(z_=> z_ != centerImage.Description.Z) ) {
                        addedImage.Description.Z = z_;
                        string addedFilename = CreateCVFileName(wellIndex, description.T, description.F, z_, description.C);
                        addedFilename = Path.Combine(relativePath, addedFilename);
                        string addedFullPath = Path.Combine(measurementFolderpath, addedFilename);
                        addedImage.Description.FileNameRelativePath = addedFilename;
                        // Existing files are kept, so real slices and earlier copies are never
                        // overwritten.
                        if( File.Exists(addedFullPath) == false) {
                            File.Copy(centerFullPath, addedFullPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parts are zero-padded in W, F, T, Z, C order: well 2, field 5, time 12, z 3 and channel
        /// 1 give W2F005T0012Z03C1.tif.
        /// </summary>
        private static string CreateCVFileName(int w, int t, int f, int z, int c) {
            return ("W" + w.ToString("0")
                + "F" + f.ToString("000")
                + "T" + t.ToString("0000")
                + "Z" + z.ToString("00")
                + "C" + c.ToString("0")
                + ".tif");
        }

        /// <summary>
        /// Returns true as soon as any channel stacks all slices. An empty list gives false.
        /// </summary>
        public static bool CallDoZ(List<Channel> channels)
        {
            foreach (var ch in channels) {
                if (ch.ZParameter.ZStackMode == EChannelZStackMode.All) {
                    return true;
                }
            }
            return false;
        }
    }
}
