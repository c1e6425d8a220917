/*
 * Builds a measurement metadata file from a folder of image files, using a manual convert
 * parameter that describes the layout instead of instrument data. CreateDatabase opens a writer on
 * the target file and passes it to CreateDatabase_Main. That method writes the run information,
 * the sample container and wells, and the optics. It then builds one measurement block with its
 * channels and walks the matched image files, reading each image's pixel size and giving it well,
 * field, Z, channel and time indices. Last, it writes measured wells, image sizes, the block, the
 * measurement and timelapse records. The block info object gathers shared state along the way:
 * channels, measured wells, the time range and the index maxima. Progress is reported between
 * steps, and setting IsStopFlag makes the next report throw, after which the partly written file
 * is deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PF.PluginUtility;

namespace Welbetor.LS.PFData.MetaData.Manual
{
    /// <summary>
    /// Between calls an instance keeps only its stop flag and event subscribers; everything else is
    /// built inside each CreateDatabase call. CreateDatabase does not clear the flag, so once set
    /// it stays set for later runs on the same instance until the caller resets it.
    /// </summary>
    internal class ManualDatabaseCreator
    {
        /// <summary>
        /// Maps image file extensions to WPF decoder factories, keyed by the extension that the
        /// image info parameter returns. The lookup uses the default case-sensitive comparer, so an
        /// extension not listed here throws KeyNotFoundException inside GetImageSizeFromFile's try
        /// block and the image gets no size. With BitmapCacheOption.None the decoder reads from the
        /// stream on demand, so frames must be queried while the stream is still open.
        /// </summary>
        private static Dictionary<string, Func<Stream, BitmapDecoder>> bitmapDecoderDic = new Dictionary<string, Func<Stream, BitmapDecoder>>()
        {
            { ".tif", stream => new TiffBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None) },
            { ".jpg", stream => new JpegBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None) },
            { ".png", stream => new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None) },
            { ".bmp", stream => new BmpBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None) },
        };

        /// <summary>
        /// Taken only by the IsStopFlag setter; reads of the flag do not lock.
        /// </summary>
        private object isStopFlagLockObject = new object();

        private bool isStopFlag;

        /// <summary>
        /// Starts with an empty handler, so raising the event never meets null even with no
        /// subscribers. The arguments are the current step, the total number of steps and a
        /// message.
        /// </summary>
        public event Action<int, int, string> ProgressChanged = (count, maxCount, message) => { };

        /// <summary>
        /// Set from another thread to request cancellation; the worker sees it at its next
        /// OnProgressChange call.
        /// </summary>
        public bool IsStopFlag
        {
            get
            {
                return isStopFlag;
            }
            set
            {
                lock (isStopFlagLockObject)
                {
                    isStopFlag = value;
                }
            }
        }

        /// <summary>
        /// Derives the metadata file path from the convert parameter and the image folder. Rejects
        /// convert parameters that are not the manual kind and refuses to overwrite an existing
        /// file. On any failure, including cancellation, it disposes the writer, deletes the
        /// partial file and rethrows.
        /// </summary>
        public void CreateDatabase(string path, DatabaseCreateParameter parameter)
        {
            string metadataFilePath = Path.Combine(parameter.MetaDataConvertParameter.GetMetadataFolderPath(path), parameter.MetadataFileName);
            if (!(parameter.MetaDataConvertParameter is ManualMetaDataConvertParameter))
            {
                throw new Exception("Unsupported convert parameter.");
            }
            if (File.Exists(metadataFilePath))
            {
                throw new Exception("exists meta data file.");
            }

            MeasurementMetaDataWriter writer = null;
            try
            {
                writer = MeasurementMetaDataWriter.Create(metadataFilePath);
                CreateDatabase_Main(path, writer, parameter);
                writer.Dispose();
            }
            catch
            {
                if (writer != null)
                {
                    writer.Dispose();
                }
                // The writer is disposed first so that it releases the file before the delete.
                if (File.Exists(metadataFilePath))
                {
                    MetaDataManager.DeleteFile(metadataFilePath);
                }
                throw;
            }
        }

        /// <summary>
        /// Raises the event before checking the flag. Cancellation therefore surfaces as a
        /// StopException thrown from inside whichever step is reporting, and it unwinds to the
        /// catch block in CreateDatabase.
        /// </summary>
        private void OnProgressChange(int count, int maxCount, string message)
        {
            ProgressChanged(count, maxCount, message);
            if (isStopFlag)
            {
                throw new StopException("Canceled");
            }
        }

        private void CreateDatabase_Main(string path, MeasurementMetaDataWriter writer, DatabaseCreateParameter parameter)
        {
            ManualMetaDataConvertParameter convertParameter = parameter.MetaDataConvertParameter as ManualMetaDataConvertParameter;
            // For example, prefix "img" and extension ".tif" give the filter "img*.tif".
            string searchFilter = convertParameter.ImageInfoParameter.FileSearchFilterPrefix + "*" + convertParameter.ImageInfoParameter.GetImageTypeExtension();
            List<FileInfo> fileInfoList = FileUtil.SerchFileInfoList(path, searchFilter, convertParameter.ImageInfoParameter.FileSearchDepth);

            int jobCount = 0;
            int maxImageCount = convertParameter.ImageInfoParameter.GetMaxCount();
            // One step per image file, capped at the image count limit, plus the seven ++jobCount
            // reports made outside the file loop. For example, 50 files with a limit of 40 give 47
            // steps. If every counted file is processed, the last report reaches exactly
            // maxJobCount.
            int maxJobCount = (fileInfoList.Count > maxImageCount ? maxImageCount : fileInfoList.Count) + 7;

            OnProgressChange(jobCount, maxJobCount, "Information writing.");
            SetMetaDBInfo(path, writer, parameter);

            OnProgressChange(++jobCount, maxJobCount, "Information writing.");
            Dictionary<int, Well> wellDic = new Dictionary<int, Well>();
            // The empty dictionary created above is replaced through the out parameter.
            SampleContainer sampleContainer = GetSampleContainer(convertParameter, out wellDic);
            writer.SetSampleContainer(sampleContainer);
            writer.SetWellList(wellDic.Values);

            OnProgressChange(++jobCount, maxJobCount, "Information writing.");
            Dictionary<int, ObjectiveLens> objectiveLensDic = GetObjectiveLens(convertParameter);
            writer.SetObjectiveLensList(objectiveLensDic.Values);
            Dictionary<int, Camera> cameraDic = GetCamera(convertParameter);
            writer.SetCameraList(cameraDic.Values);
            List<EmissionFilter> filterList = GetEmissionFilter(convertParameter);
            writer.SetEmissionFilterList(filterList);
            List<LightSource> lightSourceList = GetLightSource(convertParameter);
            writer.SetLightSourceList(lightSourceList);
            // Needs the deduplicated light source list to turn source names into IDs.
            List<LightSourceParameter> lightSourceParamList = GetLightSourceParam(convertParameter, lightSourceList);
            writer.SetLightSourceParameterList(lightSourceParamList);

            OnProgressChange(++jobCount, maxJobCount, "Check measurement data.");
            // The block info receives the raw light source, parameter and filter lists from the
            // convert parameter, not the deduplicated lists written above.
            List<ManualMeasurementBlockInfo> blockList = GetMeasurementBlock(convertParameter, wellDic, objectiveLensDic, cameraDic, convertParameter.LightSourceParameter, convertParameter.LightSourceParameterInfo, convertParameter.EmissionFilterParameter);
            IDGenerator chIDGenerator = new IDGenerator();
            IDGenerator imageSizeIDGenerator = new IDGenerator();
            Dictionary<ImageSizeKey, ImageSize> imageSizeDic = new Dictionary<ImageSizeKey, ImageSize>();

            OnProgressChange(++jobCount, maxJobCount, "Channel writing.");
            // Channel IDs come from one shared generator, so they stay unique across blocks.
            foreach (ManualMeasurementBlockInfo block in blockList)
            {
                SetMeasurementChannel(convertParameter, block, filterList, chIDGenerator);
                writer.SetChannelList(block.ChannelList);
            }

            // Adds one progress step per processed file. Zero readable images aborts the run, and
            // CreateDatabase then deletes the file.
            if (SetMeasurementWellAndWriteImage(path, fileInfoList, convertParameter, blockList, writer, imageSizeIDGenerator, imageSizeDic, ref jobCount, maxJobCount) == 0L)
            {
                throw new Exception("There is no image in select folder.");
            }

            // Several keys in imageSizeDic can point to the same ImageSize instance, because
            // GetImageSizeID reuses equal sizes. Collecting the values into a set writes each
            // shared instance once.
            OnProgressChange(++jobCount, maxJobCount, "Well writing.");
            writer.SetMeasurementWellList(GetMeasurementWell(blockList));
            HashSet<ImageSize> imageSizeSet = new HashSet<ImageSize>(imageSizeDic.Values);
            writer.SetImageSizeList(imageSizeSet);

            // Written only after the image loop, because WMax, AMax, FMax and TMax are filled in
            // during it.
            OnProgressChange(++jobCount, maxJobCount, "Measurement group writing.");
            writer.SetMeasurementBlockList(blockList.Select(item => item.Block));
            // Reads the begin time, end time and TMax gathered during the image loop, so it must
            // run after SetMeasurementWellAndWriteImage.
            SetMeasurementInfo(writer, parameter, blockList);

            OnProgressChange(++jobCount, maxJobCount, "Timelaps writing.");
            SetTimelaps(blockList, writer, convertParameter);
        }

        /// <summary>
        /// Records converter identity, start time, user, machine, folder and data hash.
        /// Guid.NewGuid gives each conversion run its own MetaDataID.
        /// </summary>
        private void SetMetaDBInfo(string path, MeasurementMetaDataWriter writer, DatabaseCreateParameter parameter)
        {
            MetaDBInfo info = new MetaDBInfo()
            {
                ConvertorName = "ManualMetaDataConvertor",
                ConvertorVersion = "001",
                ConvertDate = parameter.ConvertStartTime,
                ConvertUser = parameter.MetaDataConvertParameter.ConvertUser,
                MetaDataID = Guid.NewGuid().ToString(),
                ConvertMachineIP = parameter.MetaDataConvertParameter.ConvertMachineIP,
                ConvertFolder = path,
                MeasurementDataHash = parameter.Hash,
                BaseFolderUpperCount = parameter.MetaDataConvertParameter.GetBaseFolderUpperCount(path),
            };
            writer.SetMetaDBInfo(info);
        }

        private void SetMeasurementInfo(MeasurementMetaDataWriter writer, DatabaseCreateParameter parameter, List<ManualMeasurementBlockInfo> blockInfoList)
        {
            // The hash with its dashes removed must be exactly 32 hex digits or the Guid
            // constructor throws FormatException. Unlike MetaDataID, this ID is the same on every
            // run over the same hash.
            Guid measurementID = new Guid(parameter.Hash.Replace("-", ""));
            // Min and Max over nullable times ignore nulls and return null when no block has a
            // time.
            MeasurementInfo info = new MeasurementInfo()
            {
                MeasurementID = measurementID.ToString(),
                MeasurementUser = parameter.MetaDataConvertParameter.ConvertUser,
                MeasurementStartTime = blockInfoList.Min(item => item.BeginTime),
                MeasurementEndTime = blockInfoList.Max(item => item.EndTime),
                LastTimePoint = blockInfoList.Max(item => item.Block.TMax),
            };
            writer.SetMeasurementInfo(info);
        }

        /// <summary>
        /// Item1 of SampleContainerInfo holds the container type. Only the exact string
        /// "Microplate" takes its geometry from a plate template chosen by Item4 columns and Item5
        /// rows. Any other type builds its container and wells straight from the tuple.
        /// </summary>
        private SampleContainer GetSampleContainer(ManualMetaDataConvertParameter parameter, out Dictionary<int, Well> wellDic)
        {
            SampleContainer container = new SampleContainer();
            if (parameter.SampleContainerInfo.Item1 == "Microplate")
            {
                Tuple<SampleContainer, MicroPlateTemplate> microplate = GetSampleContainerMicroplate(parameter);
                container = microplate.Item1;
                wellDic = GetWell(microplate.Item2);
            }
            else
            {
                container = GetSampleContainer(parameter);
                wellDic = GetWell(parameter, container);
            }
            return container;
        }

        /// <summary>
        /// Well width and depth are the template footprint divided evenly by column and row counts.
        /// For example, a footprint 120 wide with 12 columns gives wells 10 wide.
        /// </summary>
        private Tuple<SampleContainer, MicroPlateTemplate> GetSampleContainerMicroplate(ManualMetaDataConvertParameter parameter)
        {
            MicroPlateTemplate template = GetMicroPlateTemplate(parameter.SampleContainerInfo.Item4, parameter.SampleContainerInfo.Item5);
            SampleContainer container = new SampleContainer()
            {
                Type = parameter.SampleContainerInfo.Item1,
                Name = parameter.SampleContainerName,
                Manufacturer = parameter.SampleContainerManufacturer,
                Well = template.WellCount,
                Column = template.ColCount,
                Row = template.RowCount,
                WellWidth = template.Width / template.ColCount,
                WellHeight = template.Depth / template.RowCount,
                MediumRefractiveIndex = parameter.MediumRefractiveIndex,
            };
            return new Tuple<SampleContainer, MicroPlateTemplate>(container, template);
        }

        /// <summary>
        /// Returns the first template in list order whose column and row counts are both at least
        /// the requested ones, so list order decides the match. For example, a 5 by 3 request takes
        /// the first template with at least 5 columns and 3 rows. It throws if none fits.
        /// </summary>
        private MicroPlateTemplate GetMicroPlateTemplate(int column, int row)
        {
            MicroPlateTemplate result = null;
            for (int i = 0; i < MicroPlateTemplate.MicroPlateTemplateList.Count; i++)
            {
                MicroPlateTemplate template = MicroPlateTemplate.MicroPlateTemplateList[i];
                if (column <= template.ColCount && row <= template.RowCount)
                {
                    result = MicroPlateTemplate.MicroPlateTemplateList[i];
                    break;
                }
            }
            if (result == null)
            {
                throw new Exception("Unsupported well count");
            }
            return result;
        }

        /// <summary>
        /// Item3 is the well count, Item4 and Item5 the columns and rows, and the optional Item6
        /// and Item7 the well width and height, which default to 0 when absent.
        /// </summary>
        private SampleContainer GetSampleContainer(ManualMetaDataConvertParameter parameter)
        {
            SampleContainer container = new SampleContainer()
            {
                Type = parameter.SampleContainerInfo.Item1,
                Name = parameter.SampleContainerName,
                Manufacturer = parameter.SampleContainerManufacturer,
                Well = parameter.SampleContainerInfo.Item3,
                Column = parameter.SampleContainerInfo.Item4,
                Row = parameter.SampleContainerInfo.Item5,
            };
            container.WellWidth = parameter.SampleContainerInfo.Item6.HasValue ? (double)parameter.SampleContainerInfo.Item6.Value : 0d;
            container.WellHeight = parameter.SampleContainerInfo.Item7.HasValue ? (double)parameter.SampleContainerInfo.Item7.Value : 0d;
            container.MediumRefractiveIndex = parameter.MediumRefractiveIndex;

            // Any type containing "Slide" is rectangular. A type containing "4Slide" also gets
            // four holder columns, which GetWell multiplies into the column count.
            if (parameter.SampleContainerInfo.Item1.Contains("Slide"))
            {
                container.Shape = ShapeType.Rectangle;
                if (parameter.SampleContainerInfo.Item1.Contains("4Slide"))
                {
                    container.HolderColumn = 4;
                }
            }
            return container;
        }

        /// <summary>
        /// Places wells on a grid centred on the plate, with coordinates relative to the plate
        /// centre. The margin cancels out, so X equals (column - 1) * pitch - pitch * (columns - 1)
        /// / 2. With 3 columns at pitch 9 this gives -9, 0 and 9. IDs are row-major, so row 2,
        /// column 1 on a 12-column plate is ID 13.
        /// </summary>
        private Dictionary<int, Well> GetWell(MicroPlateTemplate template)
        {
            Dictionary<int, Well> wellDic = new Dictionary<int, Well>();
            double marginY = (template.Depth - template.RowPitch * (template.RowCount - 1)) / 2d;
            double marginX = (template.Width - template.ColPitch * (template.ColCount - 1)) / 2d;
            for (int row = 1; row <= template.RowCount; row++)
            {
                double locationY = (row - 1) * template.RowPitch - template.Depth / 2d + marginY;
                for (int column = 1; column <= template.ColCount; column++)
                {
                    double locationX = (column - 1) * template.ColPitch - template.Width / 2d + marginX;
                    Well well = new Well()
                    {
                        ID = (row - 1) * template.ColCount + column,
                        Column = column,
                        Row = row,
                        LocationX = locationX,
                        LocationY = locationY,
                    };
                    wellDic.Add(well.ID, well);
                }
            }
            return wellDic;
        }

        /// <summary>
        /// Uses the same centred layout over a fixed 127.76 by 85.48 footprint. The grid multiplies
        /// the per-holder counts by the container's holder columns and rows. The pitch is the well
        /// size plus a gap of 3, or just 3 when the size is absent. For example, Item4 = 2 with 4
        /// holder columns and width 20 gives 8 columns at pitch 23, running from -80.5 to 80.5.
        /// </summary>
        private Dictionary<int, Well> GetWell(ManualMetaDataConvertParameter parameter, SampleContainer container)
        {
            Dictionary<int, Well> wellDic = new Dictionary<int, Well>();
            int columnCount = parameter.SampleContainerInfo.Item4 * container.HolderColumn;
            int rowCount = parameter.SampleContainerInfo.Item5 * container.HolderRow;
            double width = 127.76;
            double depth = 85.48;
            double colPitch = parameter.SampleContainerInfo.Item6.HasValue ? (double)parameter.SampleContainerInfo.Item6.Value + 3d : 3d;
            double rowPitch = parameter.SampleContainerInfo.Item7.HasValue ? (double)parameter.SampleContainerInfo.Item7.Value + 3d : 3d;
            double marginY = (depth - rowPitch * (rowCount - 1)) / 2d;
            double marginX = (width - colPitch * (columnCount - 1)) / 2d;
            for (int row = 1; row <= rowCount; row++)
            {
                double locationY = (row - 1) * rowPitch - depth / 2d + marginY;
                for (int column = 1; column <= columnCount; column++)
                {
                    double locationX = (column - 1) * colPitch - width / 2d + marginX;
                    Well well = new Well()
                    {
                        ID = (row - 1) * columnCount + column,
                        Column = column,
                        Row = row,
                        LocationX = locationX,
                        LocationY = locationY,
                    };
                    wellDic.Add(well.ID, well);
                }
            }
            return wellDic;
        }

        /// <summary>
        /// Builds a single lens. Its dictionary key is 0 while its ID is 1; callers use only Values
        /// or First, not the key. The immersion refractive index comes from a lookup by immersion
        /// type.
        /// </summary>
        private Dictionary<int, ObjectiveLens> GetObjectiveLens(ManualMetaDataConvertParameter parameter)
        {
            Dictionary<int, ObjectiveLens> lensDic = new Dictionary<int, ObjectiveLens>();
            ObjectiveLens lens = new ObjectiveLens()
            {
                ID = lensDic.Count + 1,
                Magnification = parameter.Magnification,
                MagnificationRatio = 1d,
                Immersion = parameter.Immersion,
                ImmersionRefractiveIndex = (double)RefractiveIndexes.GetImmersionRefractiveIndex(parameter.Immersion),
            };
            lensDic.Add(lensDic.Count, lens);
            return lensDic;
        }

        /// <summary>
        /// Builds a single camera with square pixels, one pixel size for both axes, a fixed bit
        /// depth of 16 and blank descriptive fields.
        /// </summary>
        private Dictionary<int, Camera> GetCamera(ManualMetaDataConvertParameter parameter)
        {
            Dictionary<int, Camera> cameraDic = new Dictionary<int, Camera>();
            Camera camera = new Camera()
            {
                ID = cameraDic.Count + 1,
                Name = "",
                Type = "",
                Manufacturer = "",
                CameraPixelSizeX = parameter.CameraPixelSize,
                CameraPixelSizeY = parameter.CameraPixelSize,
                BitDepth = 16,
            };
            cameraDic.Add(cameraDic.Count, camera);
            return cameraDic;
        }

        /// <summary>
        /// Removes duplicates by name and keeps the first occurrence, so A, B, A becomes A, B. A
        /// source's position plus one serves as its ID in GetLightSourceParam.
        /// </summary>
        private List<LightSource> GetLightSource(ManualMetaDataConvertParameter parameter)
        {
            List<LightSource> lightSourceList = new List<LightSource>();
            foreach (LightSource param in parameter.LightSourceParameter)
            {
                if (!lightSourceList.Any(item => item.Name == param.Name))
                {
                    lightSourceList.Add(param);
                }
            }
            return lightSourceList;
        }

        /// <summary>
        /// Pairs the i-th parameter info with the i-th entry of the raw light source list by index,
        /// so the raw list needs at least as many entries. Sets ChannelID to position plus one and
        /// LightSourceID to the name's position in the deduplicated list plus one. It changes the
        /// passed objects in place. For example, with raw sources A, B, A the third info gets
        /// ChannelID 3 and LightSourceID 1.
        /// </summary>
        private List<LightSourceParameter> GetLightSourceParam(ManualMetaDataConvertParameter parameter, List<LightSource> lightSourceList)
        {
            int index = 0;
            List<LightSourceParameter> paramList = new List<LightSourceParameter>();
            foreach (LightSourceParameter param in parameter.LightSourceParameterInfo)
            {
                param.ChannelID = index + 1;
                string name = parameter.LightSourceParameter[index].Name;
                int lightSourceIndex = lightSourceList.FindIndex(item => item.Name == name);
                param.LightSourceID = lightSourceIndex + 1;
                paramList.Add(param);
                index++;
            }
            return paramList;
        }

        /// <summary>
        /// Removes duplicates by name in the same way; a filter's list position plus one becomes
        /// the EmissionFilterID in SetMeasurementChannel.
        /// </summary>
        private List<EmissionFilter> GetEmissionFilter(ManualMetaDataConvertParameter parameter)
        {
            List<EmissionFilter> filterList = new List<EmissionFilter>();
            foreach (EmissionFilter param in parameter.EmissionFilterParameter)
            {
                if (!filterList.Any(item => item.Name == param.Name))
                {
                    filterList.Add(param);
                }
            }
            return filterList;
        }

        /// <summary>
        /// Always builds one block with ID 1 and all index ranges starting at 1. A single Z slice
        /// makes it 2D; more slices make it 3D. TMax starts at 1 and rises during the image loop,
        /// and the well, area and field maxima are filled in afterwards by UpdateMeasurementBlock.
        /// </summary>
        private List<ManualMeasurementBlockInfo> GetMeasurementBlock(ManualMetaDataConvertParameter parameter, Dictionary<int, Well> wellDic, Dictionary<int, ObjectiveLens> objectiveLensDic, Dictionary<int, Camera> cameraDic, List<LightSource> lightSourceList, List<LightSourceParameter> lightSourceParamList, List<EmissionFilter> filterList)
        {
            MeasurementBlock block = new MeasurementBlock()
            {
                ID = 1,
                Type = parameter.ImageInfoParameter.ZCount == 1 ? MeasurementBlockType.TwoD : MeasurementBlockType.ThreeD_Same_Z,
                WMin = 1,
                AMin = 1,
                FMin = 1,
                TMin = 1,
                TMax = 1,
                ZMin = 1,
                ZMax = parameter.ImageInfoParameter.ZCount,
                CMin = 1,
                CMax = parameter.ImageInfoParameter.ChCount,
            };
            ManualMeasurementBlockInfo blockInfo = new ManualMeasurementBlockInfo()
            {
                Block = block,
                WellDic = wellDic,
                ObjectiveLensDic = objectiveLensDic,
                CameraDic = cameraDic,
                LightSourceList = lightSourceList,
                LightSourceParameterList = lightSourceParamList,
                FilterList = filterList,
            };
            return new List<ManualMeasurementBlockInfo>() { blockInfo };
        }

        /// <summary>
        /// Takes the maxima from the measured wells collected in the image loop; with no measured
        /// wells, area and field maxima are 0.
        /// </summary>
        private void UpdateMeasurementBlock(ManualMeasurementBlockInfo block)
        {
            block.Block.WMax = block.MeasurementWellDic.Count;
            block.Block.AMax = block.MeasurementWellDic.Count > 0 ? block.MeasurementWellDic.Values.Max(item => item.AreaCount) : 0;
            block.Block.FMax = block.MeasurementWellDic.Count > 0 ? block.MeasurementWellDic.Values.Max(item => item.FieldCount) : 0;
        }

        /// <summary>
        /// Keeps a running maximum of time points and the earliest and latest image time. Images
        /// without a time leave the range unchanged.
        /// </summary>
        private void UpdateMeasurementBlock(ManualMeasurementBlockInfo block, ImageInfo imageInfo)
        {
            if (block.Block.TMax < imageInfo.TimePoint)
            {
                block.Block.TMax = imageInfo.TimePoint;
            }
            if (imageInfo.Time.HasValue && (!block.BeginTime.HasValue || block.BeginTime.Value > imageInfo.Time.Value))
            {
                block.BeginTime = imageInfo.Time.Value;
            }
            if (imageInfo.Time.HasValue && (!block.EndTime.HasValue || block.EndTime.Value < imageInfo.Time.Value))
            {
                block.EndTime = imageInfo.Time.Value;
            }
        }

        /// <summary>
        /// Creates one channel per channel index. The filter, method and colour lists are read at
        /// each index, so each needs at least ChCount entries. With several Z slices, ZRange is the
        /// step times (slices - 1); for example, 5 slices at step 2 give a range of 8. A single
        /// slice gets step 0 and a null range and offset.
        /// </summary>
        private void SetMeasurementChannel(ManualMetaDataConvertParameter parameter, ManualMeasurementBlockInfo info, List<EmissionFilter> filterList, IDGenerator chIDGenerator)
        {
            for (int i = 0; i < parameter.ImageInfoParameter.ChCount; i++)
            {
                string filterName = parameter.EmissionFilterParameter[i].Name;
                int zCount = parameter.ImageInfoParameter.ZCount;
                Channel channel = new Channel()
                {
                    ID = chIDGenerator.Create(),
                    Index = i + 1,
                    BlockID = info.Block.ID,
                    OpticalMethod = parameter.MethodTypeParameter[i],
                    ObjectiveLensID = info.ObjectiveLensDic.First().Value.ID,
                    CameraID = info.CameraDic.First().Value.ID,
                    EmissionFilterID = filterList.FindIndex(item => item.Name == filterName) + 1,
                    Binning = parameter.Binning,
                    OffsetValue = parameter.ImageOffsetValue,
                    HasOriginalData = true,
                    ZScliceCount = zCount,
                };
                channel.ZStep = zCount > 1 ? (double)parameter.ZStepRange : 0d;
                channel.ZRange = zCount > 1 ? (double?)((double)parameter.ZStepRange * (zCount - 1)) : null;
                channel.ZBottomOffset = zCount > 1 ? (double?)0d : null;
                channel.IsAutoContrast = true;
                channel.Color = parameter.ColorParameter[i];
                channel.MinContrast = 100d;
                channel.MaxContrast = 2000d;
                info.ChannelList.Add(channel);
            }
        }

        /// <summary>
        /// Gives indices to files purely by their order in the list. templateImageInfo works as a
        /// cursor starting at well 1, field 1, time 1, Z 1, channel 1, and IncImageInfo moves it
        /// after every file. A file that cannot be read still uses up an index slot. When
        /// IncImageInfo returns false the loop stops even if files remain. Returns the number of
        /// images written.
        /// </summary>
        private long SetMeasurementWellAndWriteImage(string basePath, List<FileInfo> fileInfoList, ManualMetaDataConvertParameter parameter, List<ManualMeasurementBlockInfo> blockList, MeasurementMetaDataWriter writer, IDGenerator imageSizeIDGenerator, Dictionary<ImageSizeKey, ImageSize> imageSizeDic, ref int jobCount, int maxJobCount)
        {
            long imageCount = 0L;
            // For example, base "C:\data" has length 7, so skipping 8 characters turns
            // "C:\data\a\img1.tif" into the relative path "a\img1.tif". A base ending in the
            // separator skips only its own length.
            int pathSkipIndex = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath.Length : basePath.Length + 1;
            string imageExt = parameter.ImageInfoParameter.GetImageTypeExtension();
            ManualMeasurementBlockInfo block = blockList.First();
            ImageInfo templateImageInfo = new ImageInfo()
            {
                BlockID = block.Block.ID,
                WellID = 1,
                Column = 1,
                Row = 1,
                AreaIndex = 1,
                FieldIndex = 1,
                TimePoint = 1,
                ZIndex = 1,
                Ch = 1,
                ImageType = parameter.ImageInfoParameter.ImageType,
                IsProjection = false,
            };
            Dictionary<ImageTimeKey, DateTimeOffset> imageTimeDic = new Dictionary<ImageTimeKey, DateTimeOffset>();
            List<ImageInfo> imageInfoList = new List<ImageInfo>();
            // Reset so the tile layout is set up from the first image decoded in this run.
            parameter.TileInfoParameter.IsInitialize = false;

            foreach (FileInfo fileInfo in fileInfoList)
            {
                OnProgressChange(++jobCount, maxJobCount, fileInfo.Name);
                // Single throws unless exactly one well matches the cursor's column and row, so
                // the index sequence must stay inside the well grid.
                KeyValuePair<int, Well> well = block.WellDic.Single(item => item.Value.Column == templateImageInfo.Column && item.Value.Row == templateImageInfo.Row);
                templateImageInfo.WellID = well.Value.ID;

                // Null when the file is missing or cannot be decoded.
                int? sizeID = GetImageSizeID(fileInfo.FullName, templateImageInfo, imageSizeIDGenerator, imageSizeDic, imageExt);
                if (sizeID.HasValue)
                {
                    // When the first image is sized, imageSizeDic holds exactly one entry, so
                    // First is that image's size. The tile geometry comes from pixel size,
                    // magnification, binning and image pixel dimensions.
                    if (!parameter.TileInfoParameter.IsInitialize)
                    {
                        ImageSize imageSize = imageSizeDic.Values.First();
                        parameter.TileInfoParameter.Initialize(parameter.CameraPixelSize, parameter.Magnification, parameter.Binning, imageSize.PixelWidth, imageSize.PixelHeight);
                    }
                    ImageInfo imageInfo = GetImageInfo(templateImageInfo, block, fileInfo, parameter, pathSkipIndex, sizeID.Value, imageTimeDic);
                    UpdateMeasurementWell(imageInfo, block);
                    UpdateMeasurementBlock(block, imageInfo);
                    imageInfoList.Add(imageInfo);
                    // Flushes in batches to limit memory; each flush happens at 1001 entries.
                    if (imageInfoList.Count > 1000)
                    {
                        writer.SetImageInfoList(imageInfoList);
                        imageInfoList.Clear();
                    }
                    imageCount++;
                }

                if (!parameter.ImageInfoParameter.IncImageInfo(templateImageInfo))
                {
                    break;
                }
            }

            // Writes the last, partial batch.
            if (imageInfoList.Count > 0)
            {
                writer.SetImageInfoList(imageInfoList);
            }
            // Well, area and field maxima depend on every measured well, so they are set only
            // after the loop.
            UpdateMeasurementBlock(block);
            return imageCount;
        }

        /// <summary>
        /// Fills in the object returned by Clone instead of the template, because IncImageInfo
        /// keeps advancing the template after this call.
        /// </summary>
        private ImageInfo GetImageInfo(ImageInfo template, ManualMeasurementBlockInfo block, FileInfo fileInfo, ManualMetaDataConvertParameter parameter, int pathSkipIndex, int sizeID, Dictionary<ImageTimeKey, DateTimeOffset> imageTimeDic)
        {
            ImageInfo imageInfo = template.Clone() as ImageInfo;
            imageInfo.SizeID = sizeID;
            imageInfo.Path = fileInfo.FullName.Substring(pathSkipIndex);

            int areaIndex;
            // The tile parameter maps the field index to a stage position and an area index.
            Point point = parameter.TileInfoParameter.GetPoint(imageInfo.FieldIndex, out areaIndex);
            imageInfo.AreaIndex = areaIndex;
            imageInfo.X = point.X;
            imageInfo.Y = point.Y;
            // For example, Z index 3 with step 2 gives Z = 4.
            imageInfo.Z = (double)parameter.ZStepRange * (imageInfo.ZIndex - 1);

            // The first image seen for each well, field, Z and channel sets the anchor time from
            // the file's last write time, converted to a local-offset DateTimeOffset. Later images
            // with that key ignore their file times and use anchor + TStepRange * (TimePoint - 1).
            // For example, a 30-second step at time point 4 gives anchor + 90 s.
            ImageTimeKey timeKey = new ImageTimeKey(imageInfo.WellID, imageInfo.FieldIndex, imageInfo.ZIndex, imageInfo.Ch);
            if (!imageTimeDic.ContainsKey(timeKey))
            {
                imageInfo.TimeSpan = TimeSpan.Zero;
                imageInfo.Time = fileInfo.LastWriteTime;
                imageTimeDic.Add(timeKey, imageInfo.Time.Value);
            }
            else
            {
                imageInfo.TimeSpan = new TimeSpan(parameter.TStepRange.Ticks * (imageInfo.TimePoint - 1));
                imageInfo.Time = imageTimeDic[timeKey] + imageInfo.TimeSpan;
            }
            return imageInfo;
        }

        /// <summary>
        /// Keys measured wells by column and row. Field and area counts are running maxima of the
        /// indices seen, so they equal counts only when indices run from 1 without gaps.
        /// </summary>
        private void UpdateMeasurementWell(ImageInfo info, ManualMeasurementBlockInfo block)
        {
            WellKey key = new WellKey(info.Column, info.Row);
            MeasurementWell measurementWell;
            if (!block.MeasurementWellDic.ContainsKey(key))
            {
                measurementWell = new MeasurementWell()
                {
                    BlockID = block.Block.ID,
                    WellID = info.WellID,
                    FieldCount = 0,
                    AreaCount = 0,
                };
                block.MeasurementWellDic.Add(key, measurementWell);
            }
            else
            {
                measurementWell = block.MeasurementWellDic[key];
            }
            if (measurementWell.FieldCount < info.FieldIndex)
            {
                measurementWell.FieldCount = info.FieldIndex;
            }
            if (measurementWell.AreaCount < info.AreaIndex)
            {
                measurementWell.AreaCount = info.AreaIndex;
            }
        }

        /// <summary>
        /// Lazy; the wells are enumerated only when the writer consumes the sequence.
        /// </summary>
        private IEnumerable<MeasurementWell> GetMeasurementWell(List<ManualMeasurementBlockInfo> blockList)
        {
            foreach (ManualMeasurementBlockInfo block in blockList)
            {
                foreach (MeasurementWell well in block.MeasurementWellDic.Values)
                {
                    yield return well;
                }
            }
        }

        /// <summary>
        /// Caches sizes per well, field and channel, so only the first image of each key is decoded
        /// and later Z and time images reuse its ID. Sizes with equal dimensions share one instance
        /// and ID. An unreadable file returns null without caching, so the next image with that key
        /// tries again.
        /// </summary>
        private int? GetImageSizeID(string path, ImageInfo imageInfo, IDGenerator imageSizeIDGenerator, Dictionary<ImageSizeKey, ImageSize> imageSizeDic, string imageExt)
        {
            ImageSizeKey key = new ImageSizeKey(imageInfo.WellID, imageInfo.FieldIndex, imageInfo.Ch);
            if (imageSizeDic.ContainsKey(key))
            {
                return imageSizeDic[key].ID;
            }

            ImageSize imageSize = GetImageSizeFromFile(path, imageExt);
            if (imageSize == null)
            {
                return null;
            }

            ImageSize equalSize = GetEqualImageSizeInstance(imageSizeDic.Values, imageSize);
            if (equalSize == null)
            {
                imageSize.ID = imageSizeIDGenerator.Create();
            }
            else
            {
                imageSize = equalSize;
            }
            imageSizeDic.Add(key, imageSize);
            return imageSize.ID;
        }

        /// <summary>
        /// Returns null when the file does not exist or decoding fails.
        /// </summary>
        private ImageSize GetImageSizeFromFile(string path, string imageExt)
        {
            ImageSize imageSize = null;
            if (!File.Exists(path))
            {
                return imageSize;
            }

            Action readImageSize = () =>
            {
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        // Any decoder error, or an extension missing from the decoder table, is
                        // swallowed here and leaves imageSize null.
                        BitmapDecoder decoder = bitmapDecoderDic[imageExt](stream);
                        imageSize = new ImageSize()
                        {
                            PixelWidth = decoder.Frames[0].PixelWidth,
                            PixelHeight = decoder.Frames[0].PixelHeight,
                            EnabledROI = false,
                        };
                        stream.Close();
                    }
                    catch
                    {
                    }
                }
            };

            // When a WPF application is running, decoding runs on its dispatcher thread. Invoke
            // blocks until the action finishes, so imageSize is set before it is returned. Without
            // an application, decoding runs on the calling thread.
            if (Application.Current != null && Application.Current.Dispatcher != null)
            {
                Application.Current.Dispatcher.Invoke(readImageSize);
            }
            else
            {
                readImageSize();
            }
            return imageSize;
        }

        /// <summary>
        /// Linear search on pixel dimensions and all ROI fields; returns the first match.
        /// </summary>
        private ImageSize GetEqualImageSizeInstance(IEnumerable<ImageSize> list, ImageSize size)
        {
            foreach (ImageSize item in list)
            {
                if (size.PixelWidth == item.PixelWidth
                    && size.PixelHeight == item.PixelHeight
                    && size.EnabledROI == item.EnabledROI
                    && size.ROIX == item.ROIX
                    && size.ROIY == item.ROIY
                    && size.ROIWidth == item.ROIWidth
                    && size.ROIHeight == item.ROIHeight)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds a timelapse record only for blocks with more than one time point, starting at time
        /// point 1 with TStepRange as the interval. The list is written even when empty.
        /// </summary>
        private void SetTimelaps(List<ManualMeasurementBlockInfo> blockList, MeasurementMetaDataWriter writer, ManualMetaDataConvertParameter parameter)
        {
            List<Timelaps> timelapsList = new List<Timelaps>();
            foreach (ManualMeasurementBlockInfo block in blockList)
            {
                if (block.Block.TMax > 1)
                {
                    Timelaps timelaps = new Timelaps()
                    {
                        BlockID = block.Block.ID,
                        Timepoint = 1,
                        Interval = parameter.TStepRange,
                        FromSetting = true,
                    };
                    timelapsList.Add(timelaps);
                }
            }
            writer.SetTimelapsList(timelapsList);
        }
    }
}
