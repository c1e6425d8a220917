/*
 * Turns one measurement data set (its protocol, imaging result, container, attachment and
 * equipment descriptions, image folders and log files) into a new metadata file written through
 * MeasurementMetaDataWriter. CreateDatabase opens the writer and runs CreateDatabase_Main, which
 * writes in a fixed order: run info, container and wells, optical devices, image sizes, then one
 * measurement block with its channels, the image records found on disk, per-well counts, timelapse
 * points and log entries. Later rows carry IDs assigned in earlier steps, so that order matters.
 * Progress goes out through ProgressChanged before each stage and before each image path is
 * probed. Setting IsStopFlag makes the next report throw StopException, and CreateDatabase then
 * deletes the partial file.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

using Welbetor.LS.PF.Utility;
using System.Xml.XPath;

namespace Welbetor.LS.PFData.MetaData.CQ1
{
    /// <summary>
    /// Across calls the instance keeps only the stop flag and the time-strategy table. Every
    /// per-run dictionary and list is built in CreateDatabase_Main and passed down as an argument.
    /// </summary>
    internal class CQ1DatabaseCreator
    {
        /// <summary>
        /// Checked by OnProgressChange after each progress event. Once it is true, the next report
        /// aborts the conversion, so cancellation takes effect at the next file probe or stage
        /// boundary, not at once.
        /// </summary>
        bool isStopFlag = false;
        readonly object isStopFlagLockObject = new object();

        /// <summary>
        /// Setting it to true cancels a running CreateDatabase at its next progress report. Writes
        /// take isStopFlagLockObject; the getter returns the field directly.
        /// </summary>
        public bool IsStopFlag
        {
            get { return isStopFlag; }
            set { lock (isStopFlagLockObject) isStopFlag = value; }
        }

        /// <summary>
        /// Starts with an empty handler, so raising it needs no null check. The arguments are the
        /// current step, the expected total from CreateDatabase_Main, and either a stage text or
        /// the image file name being probed.
        /// </summary>
        public event Action<int, int, string> ProgressChanged = (count, maxCount, message) => { };


        /// <summary>
        /// Maps each ImagingTimeMode to the method that gives an image's acquisition time. The
        /// constructor fills it and CreateDatabase_Main looks it up once per run, so a TimeMode
        /// missing from the constructor makes the conversion fail with KeyNotFoundException before
        /// anything is written.
        /// </summary>
        Dictionary<CQ1MetaDataConvertParameter.ImagingTimeMode, Func<FileInfo, DateTimeOffset>> getAcquireImageTimeFuncDic = new Dictionary<CQ1MetaDataConvertParameter.ImagingTimeMode, Func<FileInfo, DateTimeOffset>>();

        public CQ1DatabaseCreator()
        {
            this.getAcquireImageTimeFuncDic.Add(CQ1MetaDataConvertParameter.ImagingTimeMode.ImageDescription, this.GetAcquireImageTimeFromImageDescription);
            this.getAcquireImageTimeFuncDic.Add(CQ1MetaDataConvertParameter.ImagingTimeMode.LastModifiedDate, this.GetAcquireImageTimeFromLastWriteTime);
        }

        #region CreateDatabase

        /// <summary>
        /// The target is MetadataFileName inside the folder the convert parameter derives from
        /// path. An existing file there is never overwritten; the call throws instead. Any other
        /// convert-parameter type is rejected before a file is created.
        /// </summary>
        public void CreateDatabase(CQ1DataFiles data, string path, DatabaseCreateParameter parameter)
        {
            if (!(parameter.MetaDataConvertParameter is CQ1MetaDataConvertParameter))
                throw new Exception("Unsupported convert parameter.");

            var metaFolder = parameter.MetaDataConvertParameter.GetMetadataFolderPath(path);
            var file = Path.Combine(metaFolder, parameter.MetadataFileName);
            if (File.Exists(file))
                throw new Exception("exists meta data file.");

            // On success the writer is disposed in the try block. On any failure, including
            // StopException from cancellation, it is disposed first so the file is released, then
            // the partly written file is deleted and the original exception is rethrown unchanged.
            MeasurementMetaDataWriter writer = null;
            try
            {
                writer = MeasurementMetaDataWriter.Create(file);
                CreateDatabase_Main(data, writer, parameter);
                writer.Dispose();
            }
            catch
            {
                // Disposal must come before the delete. Otherwise the writer may still hold the
                // file open when MetaDataManager.DeleteFile runs.
                if (writer != null)
                    writer.Dispose();
                if (File.Exists(file))
                    MetaDataManager.DeleteFile(file);

                throw;
            }
        }

        /// <summary>
        /// Listeners get the event before the stop check, so they see the count reached even on a
        /// run that is then canceled. The StopException unwinds through CreateDatabase_Main into
        /// CreateDatabase's catch.
        /// </summary>
        void OnProgressChange(int count, int maxCount, string message)
        {
            this.ProgressChanged(count, maxCount, message);
            if (this.isStopFlag)
                throw new StopException("Canceled");
        }

        /// <summary>
        /// Reference lists (wells, objective lenses, cameras, light sources, filters, image sizes)
        /// are written before channels and images because those rows store the IDs assigned here.
        /// Block rows are written last among the structural data, after the image pass has filled
        /// in WMax, AMax and FMax.
        /// </summary>
        void CreateDatabase_Main(CQ1DataFiles data, MeasurementMetaDataWriter writer, DatabaseCreateParameter parameter)
        {
            var cq1Param = parameter.MetaDataConvertParameter as CQ1MetaDataConvertParameter;

            // The function chosen here is used for every image file in this run.
            var getAcquireImageTimeFunc = this.getAcquireImageTimeFuncDic[cq1Param.TimeMode];


            int count = 0;

            // The eight "++count" stage reports below explain the +8. GetCountImage predicts
            // exactly the paths the image loops probe. Example: 2 enabled wells with 3 fields
            // each, Z max 5, 10 time points, 2 channels, slice files and MIP only, more than one
            // slice gives 6·5·10·2 = 600 slice probes plus 6·10·2·1 = 120 projection probes, so
            // maxCount = 728.
            int maxCount = this.GetCountImage(data);
            maxCount = maxCount + 8;

            this.OnProgressChange(count, maxCount, "Information writing.");
            //MetaDBInfo
            this.SetMetaDBInfo(data, writer, parameter);
            //MeasurementInfo
            this.SetMeasurementInfo(data, writer, parameter);

            this.OnProgressChange(++count, maxCount, "Information writing.");

            // The container must exist before GetWell because well IDs are computed from
            // container.Column and HolderColumn.
            var container = this.GetSampleContainer(data);
            writer.SetSampleContainer(container);
            var wellDic = this.GetWell(data, container);
            writer.SetWellList(wellDic.Values);

            this.OnProgressChange(++count, maxCount, "Information writing.");
            //写入MeasurementInfo----开始
            var objDic = this.GetObjectiveLens(data);
            writer.SetObjectiveLensList(objDic.Values);
            var camDic = this.GetCamera(data);
            writer.SetCameraList(camDic.Values);
            var lsDic = this.GetLightSource(data);
            writer.SetLightSourceList(lsDic.Values);
            var filterDic = this.GetEmissionFilter(data);
            writer.SetEmissionFilterList(filterDic.Values);
            //写入MeasurementInfo----结束

            //查看观察数据----开始
            this.OnProgressChange(++count, maxCount, "Check measurement data.");
            // The block info keeps these same dictionaries so SetMeasurementChannel can turn
            // device keys into the IDs assigned above.
            var blockMeasurementInfoList = this.GetMeasurementBlock(data, wellDic, objDic, camDic, lsDic, filterDic);
            //查看观察数据----结束

            var imageSizeDic = this.GetImageSizeList(data);
            // The dictionary is inverted so each channel number maps to its ImageSize and its
            // SizeID. Add throws if the imaging result lists the same channel number twice.
            writer.SetImageSizeList(imageSizeDic.Keys);//ImageSize
            //Ch所在尺寸的字典
            var channel2SizeDic = new Dictionary<int, ImageSize>();
            foreach (var item in imageSizeDic)
                foreach (var ch in item.Value)
                    channel2SizeDic.Add(ch, item.Key);

            // A single generator serves all blocks, so channel IDs stay unique across the whole
            // file even though Index restarts at 1 per block.
            IDGenerator chIDGenerator = new IDGenerator();

            this.OnProgressChange(++count, maxCount, "Channel writing.");
            // Channels and their projections must exist before the image pass: AddSliceImage walks
            // ChannelInfoDic, and AddProjectionImage walks each channel's Projection list.
            foreach (var info in blockMeasurementInfoList)
            {
                //Channel
                this.SetMeasurementChannel(data, info, chIDGenerator);
                writer.SetChannelList(info.GetChannelList());
                //LightSourceParameter
                writer.SetLightSourceParameterList(info.GetLightSourceParameterList());
                //Projection
                writer.SetProjectionList(info.GetProjectionList());
            }
            //Well和Image
            foreach (var info in blockMeasurementInfoList)
                this.SetMeasurementWellAndWriteImage(data, writer, info, channel2SizeDic, getAcquireImageTimeFunc, ref count, maxCount);

            this.OnProgressChange(++count, maxCount, "Well writing.");
            foreach (var info in blockMeasurementInfoList)
            {
                // MeasurementWellList is filled only during the image pass, so these maxima can
                // only be computed now. An empty list gives 0 rather than letting Max throw.
                info.Block.WMax = info.MeasurementWellList.Count;
                info.Block.AMax = info.MeasurementWellList.Count > 0 ? info.MeasurementWellList.Max(item => item.AreaCount) : 0;
                info.Block.FMax = info.MeasurementWellList.Count > 0 ? info.MeasurementWellList.Max(item => item.FieldCount) : 0;

                writer.SetMeasurementWellList(info.MeasurementWellList);
            }


            this.OnProgressChange(++count, maxCount, "Measurement group writing.");
            // Written after the loop above so the block rows include the final WMax, AMax and
            // FMax.
            writer.SetMeasurementBlockList(blockMeasurementInfoList.Select(item => item.Block));

            this.OnProgressChange(++count, maxCount, "Timelaps writing.");
            //书Timelaps
            this.SetTimelaps(blockMeasurementInfoList, writer);

            this.OnProgressChange(++count, maxCount, "Log writing.");
            //书MeasurementLog
            this.SetMeasurementLog(data, writer);
        }

        /// <summary>
        /// Information writing
        /// </summary>
        void SetMetaDBInfo(CQ1DataFiles data, MeasurementMetaDataWriter writer, DatabaseCreateParameter parameter)
        {
            // MetaDataID is a new GUID each time, so converting the same data twice gives two
            // different IDs. ConvertorName and ConvertorVersion are fixed values for this
            // converter.
            var info = new MetaDBInfo
            {
                ConvertorName = "CQ1MetaDataConvertor",
                ConvertorVersion = "001",
                ConvertDate = parameter.ConvertStartTime,
                ConvertUser = parameter.MetaDataConvertParameter.ConvertUser,
                MetaDataID = Guid.NewGuid().ToString(),
                ConvertMachineIP = parameter.MetaDataConvertParameter.ConvertMachineIP,
                ConvertFolder = data.Folder,
                MeasurementDataHash = parameter.Hash,
                BaseFolderUpperCount = parameter.MetaDataConvertParameter.GetBaseFolderUpperCount(data.Folder),
            };

            writer.SetMetaDBInfo(info);
        }
        /// <summary>
        /// Information writing
        /// </summary>
        void SetMeasurementInfo(CQ1DataFiles data, MeasurementMetaDataWriter writer, DatabaseCreateParameter parameter)
        {
            var imagingResult = data.ImagingResult;
            // The protocol is passed but the value comes only from the imaging result; see
            // GetLastTimePoint.
            var lastTimePoint = this.GetLastTimePoint(data.MeasurementProtocol.ImagingProtocol, imagingResult);
            var info = new MeasurementInfo
            {
                MeasurementID = data.OMEHeader.MeasurementID,
                MachineType = imagingResult.MachineInfo.ProductID, MachineID = imagingResult.MachineInfo.SerialNumber,
                MeasurementSoftwareName = data.OMEHeader.MeasurementSoftwareName, MeasurementSoftwareVersion = data.OMEHeader.MeasurementSoftwareVersion,
                FirmwareVersion = imagingResult.MachineInfo.FirmwareVersion,
                MeasurementStartTime = imagingResult.ResultInfo.BeginTime, MeasurementEndTime = imagingResult.ResultInfo.EndTime,
                MeasurementStatus = imagingResult.ResultInfo.Result.ToString(),
                MeasurementUser = imagingResult.FileInformation.LastUpdateUser,
                LastTimePoint = lastTimePoint, TotalImageCount = imagingResult.ImageDataInfo.TotalImageCount,
                TotalFileSize = imagingResult.ImageDataInfo.TotalFileSize == null ? null : (decimal?)imagingResult.ImageDataInfo.TotalFileSize,
                CorectedShading = imagingResult.ImageDataInfo.IsFlatFieldCalibration, CorectedChromaticAberration = imagingResult.ImageDataInfo.IsGeometricCalibration,
                CorectedCrosstalk = false, CorectedChRegistration = false,
                Description = this.GetDescription(data.MeasurementDescription),
            };

            writer.SetMeasurementInfo(info);
        }

        /// <summary>
        /// Returns null when there is no description or its list is empty. Otherwise each entry
        /// with non-empty text becomes "date user", then the text, then a blank line, e.g.
        /// "2020-01-02 03:04:05 alice", "note", "". If every entry has empty text, the result is ""
        /// rather than null.
        /// </summary>
        string GetDescription(Welbetor.LS.ICM.Models.ModelData.Schema.MeasurementDescription description)
        {
            if (description == null || description.DescriptionList.Count < 1)
                return null;

            var sb = new StringBuilder();
            foreach (var item in description.DescriptionList)
            {
                if (item.Text == null || item.Text == "")
                    continue;

                // The format string is fixed, but the result still goes through the current
                // culture's date separators and calendar.
                sb.Append(item.Date.ToString("yyyy-MM-dd HH:mm:ss"));
                sb.Append(" ");
                sb.AppendLine(item.User);
                sb.AppendLine(item.Text);
                sb.AppendLine();
            }

            return sb.ToString();
        }

        int GetLastTimePoint(Welbetor.LS.ICM.Models.ModelData.Schema.ImagingProtocol protocol, Welbetor.LS.ICM.Models.ModelData.Schema.ImagingResult result)
        {
            // Only the imaging result is read; the protocol argument is unused.
            return result.ImageDataInfo.LastTimePoint;//ImageInfo.TimePoint的时候最大值存储于此处
        }

        SampleContainer GetSampleContainer(CQ1DataFiles data)
        {
            // Items 1 and 2 give plate columns and rows; items 3 and 4 give the holder layout.
            // GetWell later multiplies the first and third.
            var colRow = this.GetColRowCount(data.Attachment, data.AdditionalAttachment, data.SampleContainer);
            var wellInfo = this.GetWellInfo(data.SampleContainer);

            var info = new SampleContainer
            {
                Well = this.GetWellsCount(data.Attachment, data.AdditionalAttachment, data.SampleContainer),
                Column = colRow.Item1, Row = colRow.Item2, HolderColumn = colRow.Item3, HolderRow = colRow.Item4,
                WellWidth = wellInfo.Item1, WellHeight = wellInfo.Item2, Shape = wellInfo.Item3,
                Medium = this.GetMedium(data.SampleContainer), MediumRefractiveIndex = (double)data.SampleContainer.MediumRefractiveIndex, BottomMaterial = data.SampleContainer.CoverGlassMaterial.ToString(),
                Name = data.SampleContainer.ProductID, Type = data.SampleContainer.ContainerTypeName, Manufacturer = data.SampleContainer.Manufacturer,
                HolderName = this.GetHolderName(data.Attachment, data.AdditionalAttachment),
            };
            return info;
        }

        /// <summary>
        /// An additional attachment, when present, overrides the main attachment for both the
        /// method and the holder list. Example for ContainerWellCount: a 96-well plate on a holder
        /// whose first entry has 4 container sites gives 384. A container without well handling
        /// falls back to the holder count. A method value not listed below keeps the initial 1. The
        /// first holder must exist for the ContainerWellCount branch.
        /// </summary>
        int GetWellsCount(Welbetor.LS.ICM.Models.ModelData.Schema.Attachment attachment, Welbetor.LS.ICM.Models.ModelData.Schema.AdditionalAttachment additionalAttachment, Welbetor.LS.ICM.Models.ModelData.Schema.SampleContainer sampleContainer)
        {
            int wellCount = 1;
            var type = additionalAttachment == null ? attachment.WellCountMethod : additionalAttachment.WellCountMethod;
            var holderInfoList = additionalAttachment == null ? attachment.HolderInfoList : additionalAttachment.HolderInfoList;
            switch (type)
            {
                case Welbetor.LS.ICM.Models.ModelData.Schema.EWellCountMethod.HolderCount:
                    wellCount = holderInfoList.Count;
                    break;
                case Welbetor.LS.ICM.Models.ModelData.Schema.EWellCountMethod.ContainerWellCount:
                    wellCount = sampleContainer is Welbetor.LS.ICM.Models.ModelData.Schema.IWellHandling ? ((sampleContainer as Welbetor.LS.ICM.Models.ModelData.Schema.IWellHandling).WellCount * holderInfoList[0].ContainerSites.Count) : holderInfoList.Count;
                    break;
                case Welbetor.LS.ICM.Models.ModelData.Schema.EWellCountMethod.Single:
                    wellCount = 1;
                    break;
            }
            return wellCount;
        }

        /// <summary>
        /// Containers without IWellHandling count as one column and one row. Item3 sums the
        /// positions of holders in holder row 1, counting a holder with no container sites as 1.
        /// Holders with 2 and 0 sites give 3. Item4 is the highest WellRow. Max throws on an empty
        /// holder list.
        /// </summary>
        Tuple<int, int, int, int> GetColRowCount(Welbetor.LS.ICM.Models.ModelData.Schema.Attachment attachment, Welbetor.LS.ICM.Models.ModelData.Schema.AdditionalAttachment additionalAttachment, Welbetor.LS.ICM.Models.ModelData.Schema.SampleContainer sampleContainer)
        {
            int sampleCol = sampleContainer is Welbetor.LS.ICM.Models.ModelData.Schema.IWellHandling ? (sampleContainer as Welbetor.LS.ICM.Models.ModelData.Schema.IWellHandling).ColumnCount : 1;
            int sampleRow = sampleContainer is Welbetor.LS.ICM.Models.ModelData.Schema.IWellHandling ? (sampleContainer as Welbetor.LS.ICM.Models.ModelData.Schema.IWellHandling).RowCount : 1;
            var holderInfoList = additionalAttachment == null ? attachment.HolderInfoList : additionalAttachment.HolderInfoList;

            var from0Count = 0;
            foreach (var holder in holderInfoList.Where(holder => holder.WellRow == 1))
                from0Count = from0Count + (holder.ContainerSites.Count == 0 ? 1 : holder.ContainerSites.Count);
            var fromLastCount = holderInfoList.Max(info => info.WellRow);

            return new Tuple<int, int, int, int>(sampleCol, sampleRow, from0Count, fromLastCount);
        }

        Tuple<double, double, ShapeType> GetWellInfo(Welbetor.LS.ICM.Models.ModelData.Schema.SampleContainer sampleContainer)
        {
            // Container types that are neither well-handling nor Dish keep these 1 by 1 round
            // defaults.
            double width = 1, height = 1;
            var shape = ShapeType.Round;
            if(sampleContainer is Welbetor.LS.ICM.Models.ModelData.Schema.IWellHandling)
            {
                var newContainer = sampleContainer as Welbetor.LS.ICM.Models.ModelData.Schema.IWellHandling;
                // Well size comes from the bottom dimensions in millimetres. Any well shape other
                // than Rectangle is stored as Round.
                width = (double)newContainer.WellBottomWidth_mm;
                height = (double)newContainer.WellBottomHeight_mm;
                shape = newContainer.WellShape == Welbetor.LS.ICM.Models.ModelData.Schema.ShapeType.Rectangle ? ShapeType.Rectangle : ShapeType.Round;
            }
            else if(sampleContainer is Welbetor.LS.ICM.Models.ModelData.Schema.Dish)
            {
                var newContainer = sampleContainer as Welbetor.LS.ICM.Models.ModelData.Schema.Dish;
                // A dish uses its observable circle diameter for both width and height, always
                // round.
                width = (double)newContainer.ObservableCircleDiameter_mm;
                height = (double)newContainer.ObservableCircleDiameter_mm;
                shape = ShapeType.Round;
            }
            return new Tuple<double, double, ShapeType>(width, height, shape);
        }

        /// <summary>
        /// With no main attachment the name is "" even if an additional attachment exists. The
        /// additional attachment's text wins when both exist. Otherwise a suffix based on the
        /// attachment type is appended to the attachment's own text.
        /// </summary>
        string GetHolderName(Welbetor.LS.ICM.Models.ModelData.Schema.Attachment attachment, Welbetor.LS.ICM.Models.ModelData.Schema.AdditionalAttachment additionalAttachment)
        {
            if(attachment != null)
            {
                if (additionalAttachment == null)
                {
                    string type = (attachment.AttachmentType == Welbetor.LS.ICM.Models.ModelData.Schema.EAttachmentType.ChamberedSlide || attachment.AttachmentType == Welbetor.LS.ICM.Models.ModelData.Schema.EAttachmentType.ChamberedMicroplate) ? " Chambered Type" : " All Wells Imaging Type";
                    return attachment.ToString() + type;
                }
                else
                    return additionalAttachment.ToString();
            }
            return "";
        }

        /// <summary>
        /// Indexes outside 0.9 to 1.6 are "unknown". Inside that range the medium is the nearest
        /// reference liquid, using the midpoints between consecutive RefractiveIndexes values as
        /// boundaries. An index exactly on a midpoint goes to the higher medium because each test
        /// is a strict "less than". Anything above the silicone/immersion midpoint up to 1.6 is
        /// "ImmersionOil".
        /// </summary>
        string GetMedium(Welbetor.LS.ICM.Models.ModelData.Schema.SampleContainer sampleContainer)
        {
            var rfc = sampleContainer.MediumRefractiveIndex;
            var min = 0.9M;
            var max = 1.6M;
            if (rfc < min || max < rfc)
                return "unknown";

            var airWater = RefractiveIndexes.Air + (RefractiveIndexes.Water - RefractiveIndexes.Air) / 2;
            if (rfc < airWater)
                return "Air";

            var waterSilicone = RefractiveIndexes.Water + (RefractiveIndexes.SiliconeOil - RefractiveIndexes.Water) / 2;
            if (rfc < waterSilicone)
                return "Water";

            var siliconeImmersion = RefractiveIndexes.SiliconeOil + (RefractiveIndexes.ImmersionOil - RefractiveIndexes.SiliconeOil) / 2;
            if (rfc < siliconeImmersion)
                return "SiliconeOil";

            return "ImmersionOil";
        }

        /// <summary>
        /// Every well in the protocol gets a row, enabled or not, keyed by its column and row. A
        /// duplicate position makes Add throw. ID = (Row - 1) · Column · HolderColumn + Column.
        /// With 12 plate columns and 1 holder column, the well at row 2, column 3 gets 12 + 3 = 15.
        /// </summary>
        Dictionary<WellKey, Well> GetWell(CQ1DataFiles data, SampleContainer container)
        {
            var dic = new Dictionary<WellKey, Well>();
            foreach (var item in data.MeasurementProtocol.ImagingProtocol.Wells)
            {
                var well = new Well
                {
                    ID = (item.Row - 1) * container.Column * container.HolderColumn + item.Column,
                    Column = item.Column,
                    Row = item.Row,
                    LocationX = (double)((Welbetor.LS.ICM.Models.ModelData.Primitive.Coord<decimal>)item.CenterCoord).X, LocationY = (double)((Welbetor.LS.ICM.Models.ModelData.Primitive.Coord<decimal>)item.CenterCoord).Y,
                };

                dic.Add(new WellKey(well.Column, well.Row), well);
            }

            return dic;
        }

        /// <summary>
        /// The key is the lens's zero-based position in ObjectiveList and the ID is that position
        /// plus 1. SetMeasurementChannel looks lenses up by each channel's ObjectiveIndex.
        /// Enum.Parse needs the source immersion name to exist in ImmersionType, or it throws.
        /// </summary>
        Dictionary<int, ObjectiveLens> GetObjectiveLens(CQ1DataFiles data)
        {
            var dic = new Dictionary<int, ObjectiveLens>();
            foreach (var item in data.MeasurementProtocol.ImagingProtocol.ObjectiveList)
            {
                var info = new ObjectiveLens
                {
                    ID = dic.Count + 1, Name = item.ProductInformation.Name, Manufacturer = item.ProductInformation.Manufacturer,
                    Magnification = (double)item.Magnification,
                    MagnificationRatio = (double)data.ObjectiveLensCalibrationList.GetMagnificationRatio(item.ID, item.ProductInformation.Name).Coefficient,
                    Immersion = (ImmersionType)Enum.Parse(typeof(ImmersionType), item.Immersion.ToString()),
                    ImmersionRefractiveIndex = (double)Welbetor.LS.ICM.Models.ModelData.RefractiveIndexes.GetImmersionRefractiveIndex(item.Immersion),
                    NA = (double)item.NA, WorkingDistance = (double)item.WorkingDistance, FN = (double)item.FN,
                };
                dic.Add(dic.Count, info);
            }
            return dic;
        }

        /// <summary>
        /// Only enabled channels are read, and cameras are deduplicated by camera number, so IDs
        /// follow the order in which each number first appears. Bit depth is fixed at 16 to match
        /// the TIFF_Gray16 image type used for image rows.
        /// </summary>
        Dictionary<int, Camera> GetCamera(CQ1DataFiles data)
        {
            var dic = new Dictionary<int, Camera>();
            foreach (var item in data.MeasurementProtocol.ImagingProtocol.EnabledChannels)
            {
                var number = item.CameraSetting.Number;
                if (!dic.ContainsKey(number))
                {
                    var info = new Camera
                    {
                        ID = dic.Count + 1, Name = item.CameraSetting.Name, Type = item.CameraSetting.Caption, Manufacturer = "",
                        PixelWidth = item.CameraSetting.Camera.DeviceEffectiveHorizontalPixels_pixel,
                        PixelHeight = item.CameraSetting.Camera.DeviceEffectiveVerticalPixels_pixel,
                        CameraPixelSizeX = (double)item.CameraSetting.Camera.HorizonalCellSize_um,
                        CameraPixelSizeY = (double)item.CameraSetting.Camera.VerticalCellSize_um,
                        BitDepth = 16,
                    };
                    dic.Add(number, info);
                }
            }
            return dic;
        }

        /// <summary>
        /// Deduplicated by light source index and resolved against the equipment configuration.
        /// Only a Laser gets a wavelength; every other source is stored as a Lamp with none.
        /// </summary>
        Dictionary<int, LightSource> GetLightSource(CQ1DataFiles data)
        {
            var dic = new Dictionary<int, LightSource>();
            foreach (var item in data.MeasurementProtocol.ImagingProtocol.EnabledChannels)
            {
                var index = item.LightSource.LightSourceIndex;
                if (!dic.ContainsKey(index))
                {
                    var info = data.EquipmentConfiguration.LightSourceList.GetLightSource(item.LightSource.LightSourceIndex);
                    var source = new LightSource
                    {
                        ID = dic.Count + 1, Name = info.Name, Manufacturer = "",
                        Type = info is Welbetor.LS.ICM.Models.ModelData.Schema.Laser ? LightSourceType.Laser : LightSourceType.Lamp,
                        WaveLength = info is Welbetor.LS.ICM.Models.ModelData.Schema.Laser ? (int?)(info as Welbetor.LS.ICM.Models.ModelData.Schema.Laser).WaveLength : null
                    };
                    dic.Add(item.LightSource.LightSourceIndex, source);
                }
            }
            return dic;
        }

        /// <summary>
        /// Deduplicated by emission filter name. The filter named "Through" gets no band center.
        /// The band range is parsed from the name by GetBandRange.
        /// </summary>
        Dictionary<string, EmissionFilter> GetEmissionFilter(CQ1DataFiles data)
        {
            var dic = new Dictionary<string, EmissionFilter>();
            foreach (var item in data.MeasurementProtocol.ImagingProtocol.EnabledChannels)
            {
                var emissionName = item.Emission.Name;
                if (!dic.ContainsKey(emissionName))
                {
                    var info = data.EquipmentConfiguration.EmissionFilters.GetFilter(item.Emission.Name);
                    var filter = new EmissionFilter
                    {
                        ID = dic.Count + 1, Name = info.Name, Manufacturer = "",
                        BandCenter = info.Name != "Through" ? (int?)info.WaveLength : null, BandRange = this.GetBandRange(info.Name),
                        BandCaption = info.Name,
                    };
                    dic.Add(emissionName, filter);
                }

            }
            return dic;
        }

        /// <summary>
        /// Applies only to names starting with "BP" followed by digits, "/" and digits. The
        /// right-to-left match takes the last run of digits, so "BP447/60" gives 60. If the name
        /// ends with a non-digit the match is empty, TryParse fails and the result is null.
        /// </summary>
        int? GetBandRange(string str)
        {
            int? rangeNum = null;
            if (Regex.IsMatch(str, @"^BP[0-9]*/[0-9]*"))
            {
                int num = 0;
                var numStr = Regex.Match(str, @"[0-9]*", RegexOptions.RightToLeft).Value;
                if (int.TryParse(numStr, out num))
                    rangeNum = num;
            }
            return rangeNum;
        }

        List<CQ1MeasurementBlockInfo> GetMeasurementBlock(CQ1DataFiles data,
            Dictionary<WellKey, Well> wellDic,
            Dictionary<int, ObjectiveLens> objectiveLensDic, Dictionary<int, Camera> cameraDic, Dictionary<int, LightSource> lightSourceDic, Dictionary<string, EmissionFilter> filterDic)
        {
            // Computed once from the first channel and applied to the whole block.
            var overlap = GetOverlapPixel(data);
            //fn:共通の測定データは１つであるため固定値として使用
            var block = new MeasurementBlock
            {
                ID = 1,
                Type = this.GetMeasurementBlockType(data),
                WMin = 1, AMin = 1, FMin = 1, TMin = 1,
                TMax = this.GetLastTimePoint(data.MeasurementProtocol.ImagingProtocol, data.ImagingResult),
                ZMin = 1, ZMax = data.ImagingResult.ImageDataInfo.DimensionsInfo.Z.Max,
                CMin = 1, CMax = data.ImagingResult.ImageDataInfo.DimensionsInfo.C.Max,
                IsHighSpeedLive = data.MeasurementProtocol.ImagingProtocol.TimelapsSetting.TimelapseSelectType == Welbetor.LS.ICM.Models.ModelData.Schema.R104.ETimelapseSelectType.Fast,
                OverlapPixelX = overlap[0], OverlapPixelY = overlap[1], IsVariableOverlapPixel = true,
                IsSameField = data.MeasurementProtocol.ImagingProtocol.Wells.UsesSameSettingParWell,
            };

            // ChannelInfoDic, MeasurementWellList and the other collections on the info object
            // start here and are filled by later steps.
            var info = new CQ1MeasurementBlockInfo
            {
                Block = block,
                WellDic = wellDic,
                ImageFileInfo = data.ImagingResult.ImageFileInfo,
                ObjectiveLensDic = objectiveLensDic, CameraDic = cameraDic, LightSourceDic = lightSourceDic, FilterDic = filterDic,
                ChannelList = data.MeasurementProtocol.ImagingProtocol.EnabledChannels,
                TimelapsSetting = data.MeasurementProtocol.ImagingProtocol.TimelapsSetting,
            };

            return new List<CQ1MeasurementBlockInfo>() { info };
        }

        /// <summary>
        /// ThreeD_Same_Z needs both slice files on disk and more than one Z slice. A single-slice
        /// or projection-only measurement is TwoD.
        /// </summary>
        MeasurementBlockType GetMeasurementBlockType(CQ1DataFiles data)
        {
            var type = MeasurementBlockType.TwoD;
            if (data.ImagingResult.ImageFileInfo.ExistsSlice)
                if (data.MeasurementProtocol.ImagingProtocol.ZSetting.Slices > 1)
                    type = MeasurementBlockType.ThreeD_Same_Z;
            return type;
        }

        /// <summary>
        /// Returns {0, 0} when stitching is off, when stitched images are written instead, or when
        /// there is no channel info. Otherwise each value is the first channel's stitch ROI
        /// top-left times 2 times its binning: X = 50 with binning 2 gives 200. The ROI values must
        /// be present because .Value throws on null.
        /// </summary>
        int[] GetOverlapPixel(CQ1DataFiles data)
        {
            var stitchParam = data.ImagingResult.CameraApertureResults.StitchParameter;
            bool isStitchEnabled = stitchParam.IsStitchEnabled && !stitchParam.IsWritingStitchedImageEnabled;
            var chInfo = data.ImagingResult.ChannelInfoList.FirstOrDefault();
            if (chInfo == null || !isStitchEnabled)
                return new int[2];

            // SingleOrDefault throws if two protocol channels share this number. A missing channel
            // falls back to binning 1.
            var channel = data.MeasurementProtocol.ImagingProtocol.ChannelList.SingleOrDefault(item => item.Number == chInfo.Ch);
            var binning = channel == null ? 1 : channel.CameraSetting.Binning;

            int x = chInfo.StitchROITopLeftX.Value * 2 * binning;
            int y = chInfo.StitchROITopLeftY.Value * 2 * binning;
            return new int[2] { x, y };
        }

        /// <summary>
        /// A channel number already in ChannelInfoDic is skipped, so a repeated number yields one
        /// channel. Index runs 1, 2, ... within the block in protocol order. With one Z slice the
        /// step is 0, the range is null and the Z offset is the center position; with more slices
        /// the offset is the bottom position.
        /// </summary>
        void SetMeasurementChannel(CQ1DataFiles data, CQ1MeasurementBlockInfo info, IDGenerator chIDGenerator)
        {
            var zSetting = data.MeasurementProtocol.ImagingProtocol.ZSetting;
            foreach (var item in info.ChannelList)
            {
                if (info.ChannelInfoDic.ContainsKey(item.Number))
                    continue;

                var res = new CQ1ChannelInfo
                {
                    BaseChannel = item,
                    Channel = new Channel
                    {
                        ID = chIDGenerator.Create(), Index = info.ChannelInfoDic.Count + 1,
                        BlockID = info.Block.ID, ObjectiveLensID = info.ObjectiveLensDic[item.ObjectiveIndex].ID, CameraID = info.CameraDic[item.CameraSetting.Number].ID, EmissionFilterID = info.FilterDic[item.Emission.Name].ID,
                        OpticalMethod = this.GetOpticalMethodType(item), ExposureTime = item.LightSource.Exposure, Binning = item.CameraSetting.Binning,
                        Gain = item.CameraSetting.Gain.ToString(), OffsetValue = this.GetChannelOffsetValue(data, item),
                        HasOriginalData = info.ImageFileInfo.ExistsSlice,
                        ZScliceCount = zSetting.Slices, ZStep = zSetting.Slices > 1 ? (double)zSetting.StepHeight_um : 0d, ZRange = zSetting.Slices > 1 ? (double?)zSetting.Range : null,
                        ZBottomOffset = zSetting.Slices > 1 ? (double?)zSetting.BottomAbs_um : (double?)zSetting.CenterAbs_um,
                        IsAutoContrast = item.ViewSetting.IsAuto, Color = item.ViewSetting.Color, MinContrast = item.ViewSetting.MinContrast, MaxContrast = item.ViewSetting.MaxContrast,
                    },
                };

                // Each channel gets exactly one light source parameter. Laser enhancement is null
                // for non-laser sources and otherwise copies the protocol-wide setting.
                var lightSourceParameter = new LightSourceParameter
                {
                    ChannelID = res.Channel.ID,
                    LightSourceID = info.LightSourceDic[item.LightSource.LightSourceIndex].ID, Power = (double?)item.LightSource.Power,
                    LaserEnhancement = item.LightSource.Type != Welbetor.LS.ICM.Models.ModelData.Schema.LightSourceType.Laser ? (bool?)null : data.MeasurementProtocol.ImagingProtocol.ChannelList.DoLaserEnhancement,
                };
                res.LightSourceParameter.Add(lightSourceParameter);

                // MIP files give either a MinIP or a MaxIP projection depending on the optical
                // method. SUM files add a SumIP projection. A channel can end up with zero, one or
                // two projections.
                if (info.ImageFileInfo.ExistsMIP)
                {
                    var type = this.GetMinOrMaxProjectionType(item);
                    var projection = new Projection
                    {
                        ChannelID = res.Channel.ID,
                        Name = type, ProjectionType = type,
                    };
                    res.Projection.Add(projection);
                }
                if (info.ImageFileInfo.ExistsSUM)
                {
                    var projection = new Projection
                    {
                        ChannelID = res.Channel.ID,
                        Name = ProjectionType.SumIP.ToString(), ProjectionType = ProjectionType.SumIP.ToString(),
                    };
                    res.Projection.Add(projection);
                }
                
                info.ChannelInfoDic.Add(item.Number, res);
            }
        }

        OpticalMethodType GetOpticalMethodType(Welbetor.LS.ICM.Models.ModelData.Schema.Channel ch)
        {
            switch (ch.Method)
            {
                case Welbetor.LS.ICM.Models.ModelData.Schema.MethodType.ConfocalFluorescence:
                    return OpticalMethodType.ConfocalFluorescence;
                case Welbetor.LS.ICM.Models.ModelData.Schema.MethodType.BrightField:
                    return OpticalMethodType.BrightField;
                case Welbetor.LS.ICM.Models.ModelData.Schema.MethodType.PhaseContrast:
                    return OpticalMethodType.PhaseContrast;
                case Welbetor.LS.ICM.Models.ModelData.Schema.MethodType.EpiFluorescence:
                    return OpticalMethodType.EpiFluorescence;
                case Welbetor.LS.ICM.Models.ModelData.Schema.MethodType.DIC:
                    return OpticalMethodType.PhaseContrast;
                default:
                    // Methods not listed here are recorded as Unspecified.
                    return OpticalMethodType.Unspecified;
            }
        }

        /// <summary>
        /// Uses the channel's calibration BaseIntensityOffset when one exists, cutting off any
        /// fraction in the int cast. Otherwise it uses the camera's dark charge value.
        /// </summary>
        int GetChannelOffsetValue(CQ1DataFiles data, Welbetor.LS.ICM.Models.ModelData.Schema.Channel ch)
        {
            var info = data.ImagingResult.CalibrationInfoList.FirstOrDefault(item => item.Ch == ch.Number);

            if (info != null)
                if (info.BaseIntensityOffset.HasValue)
                    return (int)info.BaseIntensityOffset.Value;

            return ch.CameraSetting.Camera.DarkCharge_ADU;
        }

        string GetMinOrMaxProjectionType(Welbetor.LS.ICM.Models.ModelData.Schema.Channel ch)
        {
            // Bright-field and phase-contrast channels use a minimum projection; every other
            // method uses a maximum projection.
            if (ch.Method == Welbetor.LS.ICM.Models.ModelData.Schema.MethodType.BrightField || ch.Method == Welbetor.LS.ICM.Models.ModelData.Schema.MethodType.PhaseContrast)
                return ProjectionType.MinIP.ToString();
            else
                return ProjectionType.MaxIP.ToString();
        }

        /// <summary>
        /// Groups channels by identical image geometry, compared field by field through
        /// GetEqualImageSizeInstance, because each new ImageSize is a separate object. IDs are
        /// 1-based in first-seen order. Channels 1 and 2 at 2048 by 2048 and channel 3 at 1024 by
        /// 1024 give {ID 1: [1, 2], ID 2: [3]}.
        /// </summary>
        Dictionary<ImageSize, List<int>> GetImageSizeList(CQ1DataFiles data)
        {
            var stitchParam = data.ImagingResult.CameraApertureResults.StitchParameter;
            bool isStitchEnabled = stitchParam.IsStitchEnabled && !stitchParam.IsWritingStitchedImageEnabled;

            var dic = new Dictionary<ImageSize, List<int>>();
            foreach (var item in data.ImagingResult.ChannelInfoList)
            {
                var size = this.GetImageSize(item, isStitchEnabled);
                var src = this.GetEqualImageSizeInstance(dic.Keys, size);
                if (src == null)
                {
                    size.ID = dic.Count + 1;
                    dic.Add(size, new List<int> { item.Ch });
                }
                else
                    dic[src].Add(item.Ch);
            }

            return dic;
        }

        /// <summary>
        /// ROI fields are set only when stitching is enabled, so sizes without ROI compare equal on
        /// their default ROI values. PixelWidth and PixelHeight must be present because .Value
        /// throws on null.
        /// </summary>
        ImageSize GetImageSize(Welbetor.LS.ICM.Models.ModelData.Schema.ChannelInfo info, bool enabledROI)
        {
            var size = new ImageSize
            {
                PixelWidth = info.PixelWidth.Value, PixelHeight = info.PixelHeight.Value,
                EnabledROI = enabledROI,
            };
            if (size.EnabledROI)
            {
                size.ROIX = info.StitchROITopLeftX;
                size.ROIY = info.StitchROITopLeftY;
                size.ROIWidth = info.StitchROIWidth;
                size.ROIHeight = info.StitchROIHeight;
            }
            return size;
        }

        ImageSize GetEqualImageSizeInstance(IEnumerable<ImageSize> list, ImageSize size)
        {
            foreach (var item in list)
            {
                if (size.PixelWidth == item.PixelWidth && size.PixelHeight == item.PixelHeight
                    && size.EnabledROI == item.EnabledROI
                    && size.ROIX == item.ROIX && size.ROIY == item.ROIY
                    && size.ROIWidth == item.ROIWidth && size.ROIHeight == item.ROIHeight)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// When all wells share one setting, each well maps to the shared SameSetting well, so the
        /// area and field layout comes from it. Otherwise each well supplies its own layout.
        /// GetCountImage and SetMeasurementWellAndWriteImage both use this, so they agree on fields
        /// per well.
        /// </summary>
        Func<Welbetor.LS.ICM.Models.ModelData.Schema.Well, Welbetor.LS.ICM.Models.ModelData.Schema.Well> GetAreaFunc(Welbetor.LS.ICM.Models.ModelData.Schema.ImagingProtocol imaging)
        {
            Func<Welbetor.LS.ICM.Models.ModelData.Schema.Well, Welbetor.LS.ICM.Models.ModelData.Schema.Well> func;
            //from MeasurementResultIO
            if (imaging.Wells.UsesSameSettingParWell)
                func = (well) => { return imaging.Wells.SameSetting; };
            else
                func = (well) => { return well; };
            return func;
        }

        /// <summary>
        /// Predicts how many image paths will be probed, not how many files exist, so the progress
        /// total stays right even when files are missing. It must use the same well filter, area
        /// function, Z, T and channel counts as the image loops.
        /// </summary>
        int GetCountImage(CQ1DataFiles data)
        {
            var imaging = data.MeasurementProtocol.ImagingProtocol;
            var imageInfo = data.ImagingResult;

            var func = this.GetAreaFunc(imaging);

            int fieldCount = 0;
            foreach (var item in imaging.Wells)
            {
                if (!item.IsEnabled || item.IsIgnore)
                    continue;
                var fields = func(item).Areas.Sum(area => area.Fields.Count);
                fieldCount = fieldCount + fields;
            }

            var z = imageInfo.ImageDataInfo.DimensionsInfo.Z.Max;
            var t = this.GetLastTimePoint(data.MeasurementProtocol.ImagingProtocol, data.ImagingResult);
            var ch = imaging.EnabledChannels.Count;

            // Slice probes count only when slice files exist. Projection probes count only when
            // there is more than one slice, once for each projection kind present (MIP, SUM or
            // both).
            int count = 0;
            if (imageInfo.ImageFileInfo.ExistsSlice)
                count = count + (fieldCount * z * t * ch);
            if (imaging.ZSetting.Slices > 1)
            {
                int proCount = 0;
                if (imageInfo.ImageFileInfo.ExistsMIP)
                    ++proCount;
                if (imageInfo.ImageFileInfo.ExistsSUM)
                    ++proCount;

                count = count + (fieldCount * t * ch * proCount);
            }

            return count;
        }

        /// <summary>
        /// Disabled or ignored wells are skipped. A well where no image file was found gets no
        /// MeasurementWell row. Image rows are flushed to the writer once more than 1000 have built
        /// up; the check runs after a whole well is added, so a batch can go past 1000. Whatever is
        /// left is written at the end.
        /// </summary>
        void SetMeasurementWellAndWriteImage(CQ1DataFiles data, MeasurementMetaDataWriter writer,
            CQ1MeasurementBlockInfo info, Dictionary<int, ImageSize> imageSizeDic, Func<FileInfo, DateTimeOffset> getAcquireImageTime,
            ref int jobCount, int maxJobCount)
        {
            var func = this.GetAreaFunc(data.MeasurementProtocol.ImagingProtocol);

            var imageList = new List<ImageInfo>();
            foreach (var well_CQ1 in data.MeasurementProtocol.ImagingProtocol.Wells)
            {
                if (!well_CQ1.IsEnabled || well_CQ1.IsIgnore)
                    continue;

                var areas = func(well_CQ1).Areas;
                // Every protocol well was added to WellDic by GetWell, so this lookup finds each
                // enabled well.
                var well = info.WellDic[new WellKey(well_CQ1.Column, well_CQ1.Row)];

                int maxArea, maxField;

                var createList = this.CreateImageInfo(data, info, imageSizeDic, well, well_CQ1, areas, getAcquireImageTime, out maxArea, out maxField, ref jobCount, maxJobCount);
                if (createList.Count == 0)
                    continue;

                imageList.AddRange(createList);
                if (imageList.Count > 1000)
                {
                    writer.SetImageInfoList(imageList);
                    imageList.Clear();
                }

                var mWell = new MeasurementWell
                {
                    BlockID = info.Block.ID,
                    WellID = well.ID,
                    FieldCount = maxField,
                    AreaCount = maxArea
                };
    
                info.MeasurementWellList.Add(mWell);
            }

            if(imageList.Count > 0)
                writer.SetImageInfoList(imageList);
        }

        /// <summary>
        /// One template ImageInfo is updated in place and cloned for each file found, so each
        /// returned row keeps the values current at that moment. fieldIndex runs through all areas
        /// of the well without restarting. Areas with 3 and 2 fields give fields 1 to 5, with the
        /// second area's fields at 4 and 5.
        /// </summary>
        List<ImageInfo> CreateImageInfo(CQ1DataFiles data, CQ1MeasurementBlockInfo info, Dictionary<int, ImageSize> imageSizeDic,
            Well well, Welbetor.LS.ICM.Models.ModelData.Schema.Well well_CQ1, List<Welbetor.LS.ICM.Models.ModelData.Schema.Area> areas, Func<FileInfo, DateTimeOffset> getAcquireImageTime,
            out int maxArea, out int maxField,
            ref int jobCount, int maxJobCount)
        {
            var imageInfo = new ImageInfo
            {
                BlockID = info.Block.ID, WellID = well.ID, 
                ImageType = ImageType.TIFF_Gray16,
                Column = well.Column, Row = well.Row,
            };

            var list = new List<ImageInfo>();
            maxArea = 0;
            maxField = 0;
            int fieldIndex = 1;
            for (int areaIndex = 1; areaIndex <= areas.Count; ++areaIndex)
            {
                var area = areas[areaIndex - 1];
                imageInfo.AreaIndex = areaIndex;
                var fields = area.Fields;

                // Passed down so slice Z positions start from the area's own bottom when it has
                // one.
                var areaAbs = area.BottomAbs_um;

                for (int index = 1; index <= fields.Count; ++index)
                {
                    var field = fields[index - 1];
                    imageInfo.FieldIndex = fieldIndex;
                    imageInfo.X = (double)field.X;
                    imageInfo.Y = (double)field.Y;

                    var imgList = this.CreateZCTTImageInfo(data, info, well_CQ1, imageInfo, imageSizeDic, getAcquireImageTime, areaAbs, fieldIndex, ref jobCount, maxJobCount);
                    if (imgList.Count > 0)
                    {
                        // maxArea and maxField are the highest indexes that produced at least one
                        // image, not counts of images. If fields 1 and 3 have files and 2 does
                        // not, maxField is still 3.
                        if (maxArea < areaIndex)
                            maxArea = areaIndex;
                        if (maxField < fieldIndex)
                            maxField = fieldIndex;

                        list.AddRange(imgList);
                    }
                    fieldIndex = fieldIndex + 1;
                }
            }
            return list;
        }

        /// <summary>
        /// Slice images come first, then projections when there is more than one slice. Both append
        /// to the same list and advance the same jobCount.
        /// </summary>
        List<ImageInfo> CreateZCTTImageInfo(CQ1DataFiles data, CQ1MeasurementBlockInfo info, Welbetor.LS.ICM.Models.ModelData.Schema.Well well_CQ1,
            ImageInfo imageInfo, Dictionary<int, ImageSize> imageSizeDic, Func<FileInfo, DateTimeOffset> getAcquireImageTime,
            decimal? area_BottomAbs_um, int f,
            ref int jobCount, int maxJobCount)
        {
            var zSetting = data.MeasurementProtocol.ImagingProtocol.ZSetting;
            var folderDividingMethod = data.ImagingResult.ImageDataInfo.FolderDividingMethod;

            var list = new List<ImageInfo>();
            this.AddSliceImage(data, info, well_CQ1, imageInfo, imageSizeDic, area_BottomAbs_um, f, zSetting, folderDividingMethod, getAcquireImageTime,list, ref jobCount, maxJobCount);
            if (zSetting.Slices > 1)
                this.AddProjectionImage(data, info, well_CQ1, imageInfo, imageSizeDic, f, folderDividingMethod, getAcquireImageTime, list, ref jobCount, maxJobCount);

            return list;
        }

        void AddSliceImage(CQ1DataFiles data, CQ1MeasurementBlockInfo info, Welbetor.LS.ICM.Models.ModelData.Schema.Well well_CQ1,
            ImageInfo imageInfo, Dictionary<int, ImageSize> imageSizeDic, decimal? area_BottomAbs_um, int f,
            Welbetor.LS.ICM.Models.ModelData.Schema.ZSetting zSetting, Welbetor.LS.ICM.ImageLib.Images.EFolderDividingMethod folderDividingMethod, Func<FileInfo, DateTimeOffset> getAcquireImageTime,
            List<ImageInfo> list,
            ref int jobCount, int maxJobCount)
        {
            // The area's bottom takes priority over the protocol bottom. With a single slice, half
            // the range is added so Z is the center. Each slice is then at bottom + (z - 1) ·
            // step: bottom 100, step 2, z = 3 gives 104.
            decimal bottom = area_BottomAbs_um.HasValue ? area_BottomAbs_um.Value : zSetting.BottomAbs_um;
            bottom = zSetting.Slices == 1 ? bottom + (zSetting.Range / 2) : bottom;
            for (int z = info.Block.ZMin; z <= info.Block.ZMax; ++z)
            {
                imageInfo.ZIndex = z;
                foreach (var chInfo in info.ChannelInfoDic)
                {
                    imageInfo.Ch = chInfo.Value.Channel.Index;
                    imageInfo.SizeID = imageSizeDic[chInfo.Key].ID;
                    imageInfo.Z = (double)(bottom + (z - 1) * zSetting.StepHeight_um);
                    // Reset for each Z and channel, so time spans measure from the first file
                    // found in that channel's time series at this Z.
                    DateTimeOffset? firstTime = null;
                    for (int t = info.Block.TMin; t <= info.Block.TMax; ++t)
                    {
                        imageInfo.TimePoint = t;
                        var folderName = Welbetor.LS.ICM.ImageLib.Images.ImageUtility.CreateCVFolderName(well_CQ1.Number, f, t, z, chInfo.Key, false, folderDividingMethod);

                        //note:データがない場合でも空フォルダが存在するので注意
                        if (chInfo.Value.Channel.HasOriginalData)//originalデータがサーフェス保存の場合はないので注意。但し、空フォルダは存在する
                        {
                            var fileName = Welbetor.LS.ICM.ImageLib.Images.ImageUtility.CreateCVFileName(well_CQ1.Number, f, t, z, chInfo.Key, false, false);
                            var relativePath = Path.Combine(folderName, fileName);

                            var fullPath = Path.Combine(data.Folder, relativePath);
                            ++jobCount;
                            this.OnProgressChange(jobCount, maxJobCount, fileName);

                            FileInfo file = new FileInfo(fullPath);
                            if (file.Exists)
                            {
                                var newInfo = imageInfo.Clone() as ImageInfo;
                                newInfo.Path = relativePath;
                                newInfo.IsProjection = false;
                                newInfo.Time = getAcquireImageTime(file);

                                // The first file found has span zero and sets the reference. A
                                // later file gets its time minus that reference. A file whose time
                                // is not after the reference also gets zero, so spans are never
                                // negative.
                                if (firstTime == null)
                                {
                                    newInfo.TimeSpan = TimeSpan.Zero;
                                    firstTime = newInfo.Time.Value;
                                }
                                else if (newInfo.Time.Value > firstTime)
                                {
                                    newInfo.TimeSpan = newInfo.Time.Value - firstTime;
                                }
                                else
                                {
                                    newInfo.TimeSpan = TimeSpan.Zero;
                                }

                                list.Add(newInfo);
                            }
                        }
                    }
                }
            }
        }

        void AddProjectionImage(CQ1DataFiles data, CQ1MeasurementBlockInfo info, Welbetor.LS.ICM.Models.ModelData.Schema.Well well_CQ1,
            ImageInfo imageInfo, Dictionary<int, ImageSize> imageSizeDic, int f, Welbetor.LS.ICM.ImageLib.Images.EFolderDividingMethod folderDividingMethod, Func<FileInfo, DateTimeOffset> getAcquireImageTime,
            List<ImageInfo> list,
            ref int jobCount, int maxJobCount)
        {
            // Projection rows use Z index 0 and Z position 0 because a projection belongs to no
            // single slice.
            imageInfo.ZIndex = 0;
            imageInfo.Z = 0;
            foreach (var chInfo in info.ChannelInfoDic)
            {
                imageInfo.Ch = chInfo.Value.Channel.Index;
                imageInfo.SizeID = imageSizeDic[chInfo.Key].ID;
                // Reference times are kept per projection type within this channel, so MaxIP and
                // SumIP series each start at span zero.
                Dictionary<string, DateTimeOffset> firstTimeDic = new Dictionary<string, DateTimeOffset>();
                for (int t = info.Block.TMin; t <= info.Block.TMax; ++t)
                {
                    imageInfo.TimePoint = t;

                    var folderName = Welbetor.LS.ICM.ImageLib.Images.ImageUtility.CreateCVFolderName(well_CQ1.Number, f, t, 0, chInfo.Key, true, folderDividingMethod);

                    foreach (var pro in chInfo.Value.Projection)
                    {
                        var isSum = false;
                        var isMaxOrMin = false;

                        // The projection type decides which flags the file name is built with;
                        // MinIP and MaxIP share the same flag.
                        if (pro.ProjectionType == ProjectionType.MaxIP.ToString() || pro.ProjectionType == ProjectionType.MinIP.ToString())
                            isMaxOrMin = true;
                        if (pro.ProjectionType == ProjectionType.SumIP.ToString())
                            isSum = true;

                        var fileName = Welbetor.LS.ICM.ImageLib.Images.ImageUtility.CreateCVFileName(well_CQ1.Number, f, t, 0, chInfo.Key, isMaxOrMin, isSum);
                        var relativePath = Path.Combine(folderName, fileName);

                        var fullPath = Path.Combine(data.Folder, relativePath);
                        // As with slices, every probe is counted whether or not the file exists.
                        ++jobCount;
                        this.OnProgressChange(jobCount, maxJobCount, fileName);

                        FileInfo file = new FileInfo(fullPath);
                        if (file.Exists)
                        {
                            var newInfo = imageInfo.Clone() as ImageInfo;
                            newInfo.Path = relativePath;
                            newInfo.IsProjection = true;
                            newInfo.ProjectionType = pro.ProjectionType;
                            newInfo.Time = getAcquireImageTime(file);

                            if (!firstTimeDic.ContainsKey(pro.ProjectionType))
                            {
                                newInfo.TimeSpan = TimeSpan.Zero;
                                firstTimeDic.Add(pro.ProjectionType, newInfo.Time.Value);
                            }
                            else if (newInfo.Time.Value > firstTimeDic[pro.ProjectionType])
                            {
                                newInfo.TimeSpan = newInfo.Time.Value - firstTimeDic[pro.ProjectionType];
                            }
                            else
                            {
                                newInfo.TimeSpan = TimeSpan.Zero;
                            }

                            list.Add(newInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The local last-write time becomes a DateTimeOffset carrying the machine's current UTC
        /// offset.
        /// </summary>
        DateTimeOffset GetAcquireImageTimeFromLastWriteTime(FileInfo fileInfo)
        {
            return fileInfo.LastWriteTime;
        }

        /// <summary>
        /// Starts from the file's last-write time and replaces it with a timestamp read from the
        /// first TIFF frame's metadata. It tries the maker-note path first and then the image
        /// description. Any exception while opening or decoding keeps the last-write time. When a
        /// WPF Application with a dispatcher exists, the work runs through a synchronous Invoke, so
        /// dateTime is set before the method returns.
        /// </summary>
        DateTimeOffset GetAcquireImageTimeFromImageDescription(FileInfo fileInfo)
        {
            DateTimeOffset dateTime = fileInfo.LastWriteTime;
            Action action = () =>
            {
                using (var fs = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        var decoder = new TiffBitmapDecoder(fs, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);

                        var metadata = decoder.Frames[0].Metadata as BitmapMetadata;
                        DateTimeOffset? getTime = this.GetAcquireImageTimeFromMetaData(metadata);
                        if (getTime == null)
                        {
                            var imageDesc = Welbetor.LS.ICM.ImageLib.Images.YCVImageLoader.GetImageDescription(decoder.Frames[0].Metadata as BitmapMetadata);
                            // If the description has no timestamp, the cast throws and the catch
                            // keeps the last-write time.
                            getTime = (DateTimeOffset)imageDesc.TimeStamp;
                        }
                        dateTime = getTime.Value;

                        fs.Close();
                        return;
                    }
                    catch { }
                }
            };

            if (Application.Current != null && Application.Current.Dispatcher != null)
                Application.Current.Dispatcher.Invoke(action);
            else
                action();

            return dateTime;
        }

        DateTimeOffset? GetAcquireImageTimeFromMetaData(BitmapMetadata metaData)
        {
            try
            {
                var query = metaData.GetQuery(Welbetor.LS.ICM.ImageLib.Images.Exif.MakerNote.ToString());
                var xdoc = XDocument.Parse((string)query);
                var element = xdoc.XPathSelectElement("ImageDescription/TimeStamp");
                if (element != null)
                    DateTime.Parse(element.Value);
            }
            catch { }

            return null;
        }


        /// <summary>
        /// Only blocks with more than one time point add timelapse rows. The writer is called even
        /// when the list is empty.
        /// </summary>
        void SetTimelaps(List<CQ1MeasurementBlockInfo> blockList, MeasurementMetaDataWriter writer)
        {
            var timelapsList = new List<Timelaps>();
            foreach (var item in blockList)
            {
                if (item.Block.TMax > 1)
                    timelapsList.AddRange(item.GetTimelapsList(item.Block.TMax));
            }
            writer.SetTimelapsList(timelapsList);
        }

        /// <summary>
        /// Nothing is written if the log folder is missing or holds no file with the log prefix.
        /// Files are read in name order. Reading stops after the first file that contains the exit
        /// message. A file that throws is passed over and the next one is tried.
        /// </summary>
        void SetMeasurementLog(CQ1DataFiles data, MeasurementMetaDataWriter writer)
        {
            var folder = Path.Combine(data.Folder, CQ1DataFiles.Measurement_Log_Folder);
            if (!Directory.Exists(folder))
                return;

            var allPath = Directory.GetFiles(folder, $"{CQ1DataFiles.Measurement_Log_File_Prefix}*");
            if (allPath.Length < 1)
                return;

            foreach (var item in allPath.OrderBy(item => item))
            {
                try
                {
                    var isEnd = this.SetMeasurementLogFile(item, writer);
                    if (isEnd)
                        return;
                }
                catch { }
            }
        }

        /// <summary>
        /// Collects entries in file order up to and including the exit message and drops any after
        /// it. The list goes to the writer only if it is not empty. Returns true only when the exit
        /// message was found.
        /// </summary>
        bool SetMeasurementLogFile(string path, MeasurementMetaDataWriter writer)
        {
            var list = new List<MeasurementLog>();
            bool existsFinish = false;
            foreach (var item in CQ1MeasurementLogUtil.ExtractMeasurementLog(path))
            {
                list.Add(item);
                if (item.Message == CQ1DataFiles.Measurement_Log_Eixt_Message)
                {
                    existsFinish = true;
                    break;
                }
            }

            if (list.Count > 0)
                writer.SetMeasurementLogList(list);

            return existsFinish;
        }
        #endregion
    }
}
