/*
 * Builds OME-XML metadata for a plate measurement and writes it twice: once as a standalone .xml
 * file, and once as the image-description tag of a small 16-bit title TIFF.
 * SaveOMEMeasurementResultFile drives the flow. It loads ImageIndex.xml into a dictionary keyed by
 * plane hash, and GenOMEElement then walks the enabled wells. Each well's areas, fields and time
 * points are expanded into AFTTable/FTTable rows, and each row becomes one OME Image plus a
 * WellSample whose TiffData entries point at per-plane files found in the index. Image,
 * well-sample and plate-acquisition counters are passed by ref, so numbering continues across
 * wells. The static text renderer `ti` is shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.ImageLib;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.ImageLib.ImageProcessingLib;
using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Model.Models {

    public class OMEMeasurementResultMaker {
        /// <summary>
        /// Used when no options are given or null is passed. The setters below write through to
        /// this object, so an OMEOptions instance supplied by the caller is changed by them.
        /// </summary>
        private OMEOptions omeOptions = OMEOptions.GenDefault();

        public OMEMeasurementResultMaker(EquipmentConfiguration equipment) {
            this.Equipment = equipment;
        }

        /// <summary>
        /// A null option keeps the default options created by the field initializer.
        /// </summary>
        public OMEMeasurementResultMaker(EquipmentConfiguration equipment, OMEOptions option) {
            this.Equipment = equipment;
            if (option != null)
                this.omeOptions = option;
        }

        private EquipmentConfiguration Equipment { get; set; }
        private OMEOptions OMEOptions {
            get {
                return this.omeOptions;
            }
        }

        /// <summary>
        /// When true, all fields of an area share one OME Image and are laid out along T. SizeT
        /// becomes time count × field count, and a modulo XML annotation is attached. When false,
        /// each field becomes its own Image.
        /// </summary>
        public bool AsModuloTField {
            get {
                return this.OMEOptions.UsesModuloAlongT_TilingExpression;
            }
            set {
                this.OMEOptions.UsesModuloAlongT_TilingExpression = value;
            }
        }

        /// <summary>
        /// When true, Image:0 is reserved for a self-reference to the title TIFF, so field images
        /// start numbering at 1.
        /// </summary>
        public bool WithMasterMetaData {
            get {
                return this.OMEOptions.IncludesOwnReferenceInMasterMetadata;
            }
            set {
                this.OMEOptions.IncludesOwnReferenceInMasterMetadata = value;
            }
        }

        /// <summary>
        /// True creates one PlateAcquisition per area of each well. False puts every well sample
        /// under one acquisition created before the wells are walked.
        /// </summary>
        public bool IsSplitPlateAcquisition {
            get {
                return this.OMEOptions.IsSplitPlateAcquisition;
            }
            set {
                this.OMEOptions.IsSplitPlateAcquisition = value;
            }
        }

        /// <summary>
        /// When true, GenOMEElement adds a Screen element that references the plate.
        /// </summary>
        public bool IsOutputScreen {
            get {
                return this.OMEOptions.IsOutputScreen;
            }
            set {
                this.OMEOptions.IsOutputScreen = value;
            }
        }

        public bool UsePlateNameAsFileName {
            get {
                return this.OMEOptions.UsePlateNameAsFileName;
            }
            set {
                this.OMEOptions.UsePlateNameAsFileName = value;
            }
        }

        /// <summary>
        /// Uses plateName + separator as the base name only when the option is on and the plate
        /// name is neither empty nor the literal "NoPlateID"; otherwise it uses
        /// "MeasurementResult". Example: folder "out", plate "P1", separator "_" gives out\P1_.ome,
        /// which the save method later extends to P1_.ome.xml and P1_.ome.tif.
        /// </summary>
        public FileInfo GetSavingFileinfo(string outputFolder, string plateName, string suffix = ".ome", string addPlateNameSeparator = "") {
            string fname;
            if (this.UsePlateNameAsFileName && !string.IsNullOrEmpty(plateName) && plateName != "NoPlateID")
                fname = plateName + addPlateNameSeparator;
            else
                fname = typeof(MeasurementResult).Name;

            var savingFileinfo = new FileInfo(Path.Combine(outputFolder, fname + suffix));
            return savingFileinfo;
        }

        /// <summary>
        /// Order matters here: the index must be loaded before GenOMEElement, and ImageSizeX/Y must
        /// be set on mesRes before the title image and master metadata image are built. Any
        /// exception in the whole sequence is logged and swallowed, so callers get no failure
        /// signal, and an .xml file may already exist when the TIFF step fails.
        /// </summary>
        public void SaveOMEMeasurementResultFile(string imageIndexFolder, FileInfo savingFileinfo, string uuid, MeasurementResult mesRes, ImagingResult imagingResult) {
            try {
                // Make OMEXML
                string rootPath = "";
                // Pixel width and height of the first channel info become the measurement image
                // size. An empty list throws here and lands in the catch below.
                var imgInfo = imagingResult.ChannelInfoList.First();
                // rootPath is the index folder expressed relative to the output folder, so
                // TiffData file names resolve from where the XML sits. It stays empty when output
                // goes into the index folder itself.
                if (savingFileinfo != null)
                    rootPath = FileUtil.GetRelativeDirectoryPath(Path.GetDirectoryName(savingFileinfo.FullName), imageIndexFolder);

                // The mip and sum flags decide which planes of the index are kept.
                var indexTiffPlaneDic = this.LoadImageIndex(imageIndexFolder, mesRes.mip, mesRes.sum);

                mesRes.ImageSizeX = imgInfo.PixelWidth.Value;
                mesRes.ImageSizeY = imgInfo.PixelHeight.Value;

                // Without savingFileinfo the files are named MeasurementResult.ome.xml and
                // MeasurementResult.ome.tif and are placed in the index folder.
                string outputTiffFilename = savingFileinfo == null ? typeof(MeasurementResult).Name + ".ome" : savingFileinfo.Name;
                string outputFolder = savingFileinfo == null ? imageIndexFolder : savingFileinfo.DirectoryName;
                if (savingFileinfo != null)
                    FileUtil.GetRelativeDirectoryPath(imageIndexFolder, savingFileinfo.FullName);

                var outputXmlFilename = Path.Combine(outputFolder, outputTiffFilename + ".xml");
                var outputTiffFullFilename = Path.Combine(outputFolder, outputTiffFilename + ".tif");
                // Only the last folder name is kept; it becomes the name of the single plate
                // acquisition in unsplit mode.
                var measurementDataFolder = new DirectoryInfo(imageIndexFolder).Name;
                 // The same XML string goes to the .xml file and into the TIFF description, so
                 // both carry identical metadata. The TIFF name is passed as masterFileName so the
                 // master image can reference that file.
                 var omeXml = StringSerializer<OME.OME>.EncodeToXML(this.GenOMEElement(indexTiffPlaneDic, measurementDataFolder, mesRes, imagingResult, rootPath, outputTiffFilename + ".tif", uuid));

                using (var sw = new StreamWriter(outputXmlFilename)) {
                    sw.Write(omeXml);
                }
                // Make Titele image
                var chs = mesRes.Channels.Where(ch => ch.IsEnabled);
                if (chs.Count() > 0) {
                    var cameraSetting = chs.First().CameraSetting;
                    if (cameraSetting != null && ti.Binning != cameraSetting.Binning)
                        ti = new AsciiTextImage(cameraSetting.Binning);
                }
                // For a stitching area only the label is drawn; otherwise the title also lists the
                // dimension counts.
                BitmapSource bmpTitle = mesRes.StitchingArea != null
                                      ? MakeTitleImage("Stitching Area", mesRes.ImageSizeX, mesRes.ImageSizeY)
                                      : MakeTitleImage(mesRes.DimensionsInfo, mesRes.ImageSizeX, mesRes.ImageSizeY);
                // The title TIFF uses the same compression settings as the measurement images.
                TiffCompressOption tiffCompOpt = imagingResult.ImageDataInfo.ImageCompressParameter.GetTiffCompressOption();

                // write TIFF
                SaveTiffImage(outputTiffFullFilename, omeXml, bmpTitle, tiffCompOpt);
            }
            catch (Exception ex) {
                // The error is only logged; nothing is rethrown.
                Provider.Current.WriteLog(new HandledException() { Information = "Fail to write OME file:", InnerException = ex });
            }
        }

        /// <summary>
        /// Wells are projected to 0-based OME coordinates: Row 2, Column 3, Number 15 becomes Row
        /// 1, Column 2, ID "Well:14". Every well, disabled ones included, ends up in the plate's
        /// Well array, but only processed wells receive WellSamples.
        /// </summary>
        private OME.OME GenOMEElement(Dictionary<string, IndexTiffPlane> indexTiffPlaneDic, string measurementDataFolder, MeasurementResult mesRes, ImagingResult imagingResult, string relativePath, string masterFileName, string uuid) {
            var wells = mesRes.Wells.Select(well => new { CVWell = well, OMEWell = new OME.Well() { Row = well.Row - 1, Column = well.Column - 1, ID = "Well:" + (well.Number - 1).ToString() } }).ToArray();

            // Make OME Image
            List<OME.Image> omeImageList = new List<OME.Image>();
            // Annotations are collected across all wells and keyed by int, so an area shared by
            // several wells yields only one annotation.
            Dictionary<int, OME.XMLAnnotation> omeAnnotationList = new Dictionary<int, OME.XMLAnnotation>();
            // Starting at 1 leaves Image:0 free for the master metadata image.
            int omeImageID = this.WithMasterMetaData ? 1 : 0;
            int wellSampleID = 0;
            int plateAcqID = 0;
            // In unsplit mode this creates the single acquisition and consumes PlateAcquisition:0;
            // in split mode the list starts empty and grows per area.
            List<PlateAcquisitionContainer> plateAcquisitions = this.CreatePlateAcquisitionContainerList(ref plateAcqID, measurementDataFolder, imagingResult);

            // Calc optical slice thick
            float opticalSliceTick = this.CalcOpticalSliceThickness_um(mesRes);

            foreach (var well in wells) {
                if (!well.CVWell.IsEnabled) continue;
                // When a stitching well is set, only that one well is processed.
                if (mesRes.StitchingWell != null && !well.CVWell.Equals(mesRes.StitchingWell)) continue;
                var tableWellSampleAcquisitionWell = this.CreateAcquisitionWell(mesRes, relativePath, well.CVWell, opticalSliceTick, indexTiffPlaneDic, ref omeImageID, ref wellSampleID, ref omeImageList, omeAnnotationList);
                var wellSamples = this.UpdatePlateAcquisitionList(ref plateAcqID, ref plateAcquisitions, tableWellSampleAcquisitionWell);
                well.OMEWell.WellSample = wellSamples;
            }
            // References were appended to lists while wells were processed; they are copied into
            // the OME arrays only after the last well.
            plateAcquisitions.ForEach(pa => pa.SetWellSampleRefToPlatePlateAcquisition());

            var user = AppModel.CurrentInstance.SettingProvider.User.UserInfo;

            // Metadata
            var ome_Description = mesRes.Descriptions.Last().Content;
            var omeExperiment = new OME.Experiment() { ID = "Experiment:0", Description = ome_Description, ExperimenterRef = new OME.ExperimenterRef() { ID = AppModel.CurrentInstance.SettingProvider.User.UserInfo.ExperimenterID } };
            var omeExperimenter = new OME.Experimenter() { ID = user.ExperimenterID, UserName = user.ExperimenterName };
            var omeInstument = OMEHelper.MakeOMEInstrument(this.Equipment, mesRes.Dichroic, mesRes.ObjectiveLensList, this.Equipment.LightSourceList);
            // The annotations are always gathered but added to the output only in modulo-T mode.
            var omeStructuredAnnotations = new OME.StructuredAnnotations() { Items = omeAnnotationList.Values.ToArray() };
            var omePlate = this.CreatePlate(mesRes, imagingResult);
            omePlate.Well = wells.Select(tr => tr.OMEWell).ToArray();
            omePlate.PlateAcquisition = plateAcquisitions.Select(pa => pa.PlateAcquisition).ToArray();
            // Item order in the output is: experiment, experimenter, instrument, plate, optional
            // screen, optional annotations, optional master image, then all field images.
            var ali = new List<object>() { // add annotation data
                omeExperiment, omeExperimenter, omeInstument, omePlate
            };
            if (this.IsOutputScreen) {
                var omeScreen = new OME.Screen() {
                    ID = "Screen:0",
                    Name = mesRes.BeginTime.ToString("yyyy-MM-dd HH:mm"),
                    PlateRef = new OME.ScreenPlateRef[] { new OME.ScreenPlateRef() { ID = omePlate.ID } }
                };
                ali.Add(omeScreen);
            }
            if (this.AsModuloTField)
                ali.Add(omeStructuredAnnotations);

            if (this.WithMasterMetaData) {
                var metaOmeImage = MakeMasterMetadataOMEImage(mesRes, masterFileName, uuid);
                ali.Add(metaOmeImage);
            }

            ali.AddRange(omeImageList);
            // Creator joins the microscope manufacturer and the assembly product name.
            var ome = new OME.OME() {
                UUID = mesRes.MeasurementUUID,
                Creator = omeInstument.Microscope.Manufacturer + ", " + VersionInfoCollecter.AssemblyProduct,
                Items = ali.ToArray()
            };
            return ome;
        }

        /// <summary>
        /// Returns, for each 0-based area index, the area, its stage label and that area's well
        /// samples. A well-level special setting is resolved once here; GenAreaFieldOMEImage may
        /// replace it per area through the ref parameter.
        /// </summary>
        private Dictionary<int, Tuple<Area, string, List<OME.WellSample>>> CreateAcquisitionWell(
            MeasurementResult mesRes, string relativePath, Well well,
            float opticalSliceTick, Dictionary<string, IndexTiffPlane> indexTiffPlaneDic, ref int omeImageID_, ref int wellSampleID_,
            ref List<OME.Image> omeImageList, Dictionary<int, OME.XMLAnnotation> omeAnnotationList) {
            var specialSetting =
                mesRes.SpecializedSettingsBy == ESubItemKeyMode.Well
                    ? mesRes.GetSubItemByWell(well)
                    : null;
            // When UsesSameAreaParWell is set, every well uses the areas of SameAreaUsingWell
            // instead of its own.
            var areas = mesRes.UsesSameAreaParWell ? mesRes.SameAreaUsingWell.Areas : well.Areas;
            var tableAFT = this.CreateAFTTableList(areas, mesRes, ref omeImageID_, ref wellSampleID_);

            var tableWellSampleAcquisitionWell = new Dictionary<int, Tuple<Area, string, List<OME.WellSample>>>(); // Key is Area index, Item2 is stage label
            foreach (var aftTable in tableAFT) {
                var wellSample_omeImage = GenAreaFieldOMEImage(indexTiffPlaneDic, mesRes, ref specialSetting, omeAnnotationList,
                                                               opticalSliceTick, well, aftTable, this.AsModuloTField, relativePath);
                var wellSample = wellSample_omeImage.Item1;
                var omeImage = wellSample_omeImage.Item2;
                omeImageList.Add(omeImage);

                // The first row seen for an area creates its entry. The label spans from the first
                // field's well-wide index + 1 through that + field count − 1. Example: first
                // F_well 4 and 3 fields give fields 5 to 7. In per-field mode, later rows of the
                // same area only append their samples.
                if (!tableWellSampleAcquisitionWell.ContainsKey(aftTable.A_zoix)) {
                    var fieldNum0 = aftTable.FTTable.First().F_well + 1;
                    var fieldNum1 = fieldNum0 + aftTable.A.Fields.Count - 1;
                    var stageName = OMEHelper.MakeStageLabelString(well, aftTable.A_zoix + 1, fieldNum0, fieldNum1);
                    tableWellSampleAcquisitionWell.Add(aftTable.A_zoix, new Tuple<Area, string, List<OME.WellSample>>(aftTable.A, stageName, new List<OME.WellSample>()));
                }
                tableWellSampleAcquisitionWell[aftTable.A_zoix].Item3.Add(wellSample);
            }
            return tableWellSampleAcquisitionWell;
        }

        /// <summary>
        /// One row per OME Image: in modulo-T mode one per area, otherwise one per field. FTTable
        /// lists the (field, time) planes that belong to that image.
        /// </summary>
        class AFTTable {
            public Area A { get; set; }
            public int A_zoix { get; set; }
            public int OMEImageID { get; set; }
            public int WellSampleID { get; set; }
            public IEnumerable<FTTable> FTTable { get; set; } // IFD0 Planes
            public bool IsStitchingArea { get; set; }
            public override string ToString() {
                return string.Format("A{0}, ImageID{1}, {2}", A_zoix, OMEImageID, A);
            }
        }

        /// <summary>
        /// F_zoix is the field index within its area; F_well_zoix is a running index across all
        /// areas of the well.
        /// </summary>
        class FieldInfo {
            public Area A { get; set; }
            public int A_zoix { get; set; }
            public int F_zoix { get; set; }
            public int F_well_zoix { get; set; }
            public bool IsStitchingArea { get; set; }
        }

        /// <summary>
        /// ModuloTIdx is the T value written to the OME Plane and TiffData. F_well is the field's
        /// well-wide index and is used in index lookups and stage labels.
        /// </summary>
        class FTTable {
            public int F { get; set; }
            public int T { get; set; }
            public int ModuloTIdx { get; set; }
            public int F_well { get; set; } // Max field count in a well
            public override string ToString() {
                return String.Format("F{0}, T{1}, ModuloTIdx{2}, F_well{3}", F, T, ModuloTIdx, F_well);
            }
        }

        /// <summary>
        /// Well-sample references accumulate in the list until
        /// SetWellSampleRefToPlatePlateAcquisition copies them into the OME object, so that call
        /// must come after the last reference is added.
        /// </summary>
        class PlateAcquisitionContainer {
            public OME.PlateAcquisition PlateAcquisition { get; set; }
            public List<OME.WellSampleRef> WellSampleRefs { get; set; }
            public void SetWellSampleRefToPlatePlateAcquisition() {
                PlateAcquisition.WellSampleRef = WellSampleRefs.ToArray();
            }
        }

        /// <summary>
        /// The ref counters are copied into locals because lambdas cannot capture ref parameters.
        /// The Select below is lazy, so the IDs are only assigned when ToList enumerates at the
        /// stitching filter, which happens before the write-back.
        /// </summary>
        private List<AFTTable> CreateAFTTableList(List<Area> areas, MeasurementResult mesRes, ref int omeImageID_, ref int wellSampleID_) {
            var omeImageID = omeImageID_;
            var wellSampleID = wellSampleID_;

            var f_fw_Table = CreateFieldIndexTable(areas, mesRes);

            int a_zoix = 0;
            // The T dimension is stored 1-based and converted to 0-based here. Example: T.Min 1
            // and Range 2 give times 0, 1 and 2.
            int timeBegin_zoix = mesRes.DimensionsInfo.T.Min - 1;
            int timeCount = mesRes.DimensionsInfo.T.Range + 1;
            var AFTTables =
                (this.AsModuloTField ? areas.Select(a => {
                    // Each area row draws the next image and well-sample IDs in area order.
                    var aft = new AFTTable() {
                        A = a,
                        A_zoix = a_zoix++,
                        OMEImageID = omeImageID++,
                        WellSampleID = wellSampleID++,
                        IsStitchingArea = mesRes.StitchingArea == null || a == mesRes.StitchingArea,
                        FTTable = Enumerable.Range(timeBegin_zoix, timeCount)
                                            .SelectMany(t => f_fw_Table, (t, fw) => new { t, fw })
                                            .Where(b => object.ReferenceEquals(b.fw.A, a))
                                            .Select(b => new FTTable() {
                                                F = b.fw.F_zoix, T = b.t,
                                                ModuloTIdx = a.Fields.Count * b.t + b.fw.F_zoix,
                                                F_well = b.fw.F_well_zoix
                                            }).ToList(),
                    };
                    return aft;
                })
                : f_fw_Table.Select(fw => new AFTTable() {
                    A = fw.A,
                    A_zoix = fw.A_zoix,
                    OMEImageID = omeImageID++,
                    WellSampleID = wellSampleID++,
                    IsStitchingArea = mesRes.StitchingArea == null || fw.IsStitchingArea,
                    FTTable = Enumerable.Range(timeBegin_zoix, timeCount)
                                        .Select(t => new FTTable() {
                                            F = fw.F_zoix, T = t, ModuloTIdx = t, F_well = fw.F_well_zoix
                                        }).ToList(),
                }));
            // IDs are assigned to every row before this filter, so rows dropped for a stitching
            // area still consume image and well-sample numbers.
            var aftTableList = mesRes.StitchingArea != null
                 ? AFTTables.Where(item => item.IsStitchingArea).ToList()
                 : AFTTables.ToList();
            omeImageID_ = omeImageID;
            wellSampleID_ = wellSampleID;
            return aftTableList;
        }

        /// <summary>
        /// Flattens areas × fields in order. Example: areas with 2 and 3 fields give F_well_zoix
        /// 0..4, and the second area's fields have F_zoix 0..2 with F_well_zoix 2..4.
        /// </summary>
        private List<FieldInfo> CreateFieldIndexTable(List<Area> areas, MeasurementResult mesRes) {
            var tempAreaIndex = 0;
            var tempFieldIndex = 0;
            var fwTable = areas.Select(a => new { a, a_zoix_ = tempAreaIndex++ }).SelectMany(
                a => Enumerable.Range(0, a.a.Fields.Count),
                (a, f) => new FieldInfo() {
                    A = a.a,
                    A_zoix = a.a_zoix_,
                    F_zoix = f,
                    F_well_zoix = tempFieldIndex++,
                    IsStitchingArea = a.a == mesRes.StitchingArea,
                }).ToList();
            return fwTable;
        }

        /// <summary>
        /// Unsplit mode builds the single acquisition here: named after the data folder, described
        /// by the dimension string, with the maximum F as MaximumFieldCount and the result's begin
        /// and end times in local time.
        /// </summary>
        private List<PlateAcquisitionContainer> CreatePlateAcquisitionContainerList(ref int plateAcqID, string measuementDataFolder, ImagingResult imagingResult) {
            var list = new List<PlateAcquisitionContainer>();
            if (!this.IsSplitPlateAcquisition) {
                var ri = imagingResult.ResultInfo;
                var dim = imagingResult.ImageDataInfo.DimensionsInfo;
                var container = this.CreatePlateAcquisitionList(ref plateAcqID, measuementDataFolder, dim.ToString(), dim.F.Max, ri.BeginTime.LocalDateTime, ri.EndTime.LocalDateTime);
                list.Add(container);
            }
            return list;
        }

        /// <summary>
        /// Keys are sorted so areas are handled in ascending order. In split mode the new
        /// acquisitions are therefore numbered by well, then area.
        /// </summary>
        private OME.WellSample[] UpdatePlateAcquisitionList(ref int plateAcqID, ref List<PlateAcquisitionContainer> plateAcquisitions, Dictionary<int, Tuple<Area, string, List<OME.WellSample>>> acquisitionWell) {
            var wellSampleList = new List<OME.WellSample>();
            foreach (var key in acquisitionWell.Keys.OrderBy(key => key)) {
                var item = acquisitionWell[key];
                var plateAcquisition = GetPlateAcquisitionList(ref plateAcqID, ref plateAcquisitions, item);
                foreach (var wellSample in item.Item3) {
                    wellSampleList.Add(wellSample);
                    plateAcquisition.WellSampleRefs.Add(new OME.WellSampleRef() { ID = wellSample.ID });
                }
            }
            return wellSampleList.ToArray();
        }

        /// <summary>
        /// Split mode names the new acquisition after the stage label and describes it with the
        /// area label. Unsplit mode relies on CreatePlateAcquisitionContainerList having already
        /// added the single container.
        /// </summary>
        private PlateAcquisitionContainer GetPlateAcquisitionList(ref int plateAcqID, ref List<PlateAcquisitionContainer> plateAcquisitions, Tuple<Area, string, List<OME.WellSample>> areaInfo) {
            PlateAcquisitionContainer container;
            if (this.IsSplitPlateAcquisition) {
                container = this.CreatePlateAcquisitionList(ref plateAcqID, areaInfo.Item2, areaInfo.Item1.Label);
                plateAcquisitions.Add(container);
            }
            else {
                container = plateAcquisitions.First();
            }
            return container;
        }

        /// <summary>
        /// The post-increment advances the caller's counter by one per acquisition. Each Specified
        /// flag is set only when its optional value is given, so the XML serializer omits absent
        /// values.
        /// </summary>
        private PlateAcquisitionContainer CreatePlateAcquisitionList(ref int plateAcqID, string name, string description, int? maxFieldCount = null, DateTime? startTime = null, DateTime? endTime = null) {
            var fsContainer = new PlateAcquisitionContainer();
            fsContainer.PlateAcquisition = new OME.PlateAcquisition() { ID = "PlateAcquisition:" + plateAcqID++, Name = name, Description = description };
            fsContainer.WellSampleRefs = new List<OME.WellSampleRef>();
            var p = fsContainer.PlateAcquisition;
            if (maxFieldCount.HasValue) {
                p.MaximumFieldCount = maxFieldCount.Value;
                p.MaximumFieldCountSpecified = true;
            }
            if (startTime.HasValue) {
                p.StartTime = startTime.Value;
                p.StartTimeSpecified = true;
            }
            if (endTime.HasValue) {
                p.EndTime = endTime.Value;
                p.EndTimeSpecified = true;
            }
            return fsContainer;
        }

        /// <summary>
        /// The plate name is the PlateID unless that is empty or "NoPlateID"; in that case
        /// Manufacturer_ProductID from the sample container is used.
        /// </summary>
        private OME.Plate CreatePlate(MeasurementResult mesRes, ImagingResult imagingResult, int plateID = 0) {
            var sc = mesRes.SampleContainer;
            var defaultplateName = sc.Manufacturer + "_" + sc.ProductID;
            var plateName = !string.IsNullOrEmpty(imagingResult.ResultInfo.PlateID) && (imagingResult.ResultInfo.PlateID != "NoPlateID") ? imagingResult.ResultInfo.PlateID : defaultplateName;
            var oMEplate = new OME.Plate() {
                ID = string.Format("Plate:{0}", plateID),
                Name = plateName,
                Description = mesRes.SampleContainer.ToString(),
                Columns = mesRes.ColumnCount,
                ColumnsSpecified = true,
                Rows = mesRes.RowCount,
                RowsSpecified = true,
                WellOriginX = 0,
                WellOriginY = 0,
                WellOriginXSpecified = true,
                WellOriginYSpecified = true
            };

            return oMEplate;
        }

        /// <summary>
        /// In Area mode the special setting is replaced for every row; otherwise the value resolved
        /// for the well is kept. Channels and Z settings come from the special setting when there
        /// is one, else from the measurement.
        /// </summary>
        private Tuple<OME.WellSample, OME.Image> GenAreaFieldOMEImage(Dictionary<string, IndexTiffPlane> indexTiffPlaneDic, MeasurementResult mesRes, ref MeasurementSettingSubItem specialSetting,
            Dictionary<int, OME.XMLAnnotation> omeAnnotationList, float opticalSliceTick, Well well, AFTTable aftTable, bool asModuloTField, string relativePath) {
            var area = aftTable.A;
            var a_zoix = aftTable.A_zoix;
            specialSetting = mesRes.SpecializedSettingsBy == ESubItemKeyMode.Area ? mesRes.GetSubItemByArea(area) : specialSetting;
            var chs = (specialSetting == null ? mesRes.Channels : specialSetting.Channels).Where(ch => ch.IsEnabled);
            var zr = specialSetting == null ? mesRes.ZStackConditions : specialSetting.ZSetting;
            var slices = zr.Slices;

            var omeImageID = aftTable.OMEImageID;
            // With shared areas the annotation is keyed by area UniqueID, so one annotation serves
            // all wells; otherwise it is keyed by image ID. Its ID number comes from the
            // WellSampleID of the row that first creates it.
            var anoKey = mesRes.UsesSameAreaParWell ? area.UniqueID : omeImageID;
            Func<int, OME.XMLAnnotation> cretaAno = (omeImageID_) => {
                var ano = GenAnotationModuloT(omeImageID_, area);
                omeAnnotationList[anoKey] = ano;
                return ano;
            };
            OME.XMLAnnotation xmlAnnotation = omeAnnotationList.ContainsKey(anoKey)
                                              ? omeAnnotationList[anoKey]
                                              : cretaAno(aftTable.WellSampleID);
            // The field range comes from the first and last planes' well-wide indexes, shifted to
            // 1-based.
            var fieldNum0 = aftTable.FTTable.First().F_well + 1;
            var fieldNum1 = aftTable.FTTable.Last().F_well + 1;
            var omeImage = this.GenOMEImage(mesRes, opticalSliceTick, well, area, a_zoix, omeImageID, zr, slices, xmlAnnotation, chs, asModuloTField, fieldNum0, fieldNum1);
            var wellSample = new OME.WellSample() {
                ID = "WellSample:" + aftTable.WellSampleID,
                Index = omeImageID,
                ImageRef = new OME.ImageRef() { ID = omeImage.ID },
            };
            var chk_zoix = 0;
            // c_zoix is the position among enabled channels and is written as TheC; the channel
            // Number is used only for the index lookup.
            var ch_zoix_array = chs.Select(ch => new { Ch = ch, c_zoix = chk_zoix++ }).ToArray();
            var omeData = new List<object>();
            var omePlanes = new List<OME.Plane>();
            foreach (var fTable in aftTable.FTTable) {
                foreach (var ch_zoix in ch_zoix_array) {
                    var chSlices = ImagingProtocol.GetChannelZSliceNum(ch_zoix.Ch, zr);
                    // For Center1 channels the start is the first value of the centre sequence for
                    // the channel's slice count. It matters only when mip or sum limits the Z
                    // range to one plane.
                    var centerSlice = ch_zoix.Ch.ZParameter.ZStackMode == EChannelZStackMode.Center1
                        ? NumericSequence.GetCenter1(chSlices).First()
                        : 0;
                    // mip or sum yields one Z plane; otherwise every slice from 0 to zr.Slices − 1
                    // is visited.
                    var seqZSlices = mesRes.mip || mesRes.sum ? Enumerable.Range(centerSlice, 1) : Enumerable.Range(0, zr.Slices); // z index count

                    // GetSuppressedPlanes returns 1-based slice numbers, which are shifted to
                    // 0-based here.
                    var supZSlices = GetSuppressedPlanes(ch_zoix.Ch, zr.Slices).Select(zn => zn - 1);

                    foreach (var zz in seqZSlices) {
                        // Each requested Z is mapped to the nearest slice in that set, so a
                        // channel with fewer slices reuses its nearest plane's file. In All mode
                        // the set is 0..n−1 and every Z maps to itself.
                        var nearestZindex = GetNearest(supZSlices, zz);

                        var hashString = IndexTiffPlane.MakeHashString(well.Row, well.Column, fTable.F_well, fTable.T, nearestZindex, ch_zoix.Ch.Number);
                        // Planes absent from the index are skipped silently, so an image can hold
                        // fewer planes than SizeC × SizeZ × SizeT.
                        if (!indexTiffPlaneDic.ContainsKey(hashString)) continue;
                        var tiffPlane = indexTiffPlaneDic[hashString];
                        var omePlane = new OME.Plane() {
                            ExposureTime = ch_zoix.Ch.LightSource.Exposure / 1000f,
                            ExposureTimeSpecified = true,
                            TheC = ch_zoix.c_zoix,
                            TheT = fTable.ModuloTIdx,
                            TheZ = zz,
                            PositionX = tiffPlane.PositionX,
                            PositionY = tiffPlane.PositionY,
                            PositionZ = tiffPlane.PositionZ,
                            PositionXSpecified = true,
                            PositionYSpecified = true,
                            PositionZSpecified = true,
                        };
                        // Each plane lives in its own file at IFD 0. The file name is rewritten
                        // relative to the XML location through relativePath.
                        var omeTiffData = new OME.TiffData() {
                            FirstC = ch_zoix.c_zoix,
                            FirstT = fTable.ModuloTIdx,
                            FirstZ = zz,
                            IFD = 0,
                            PlaneCount = 1,
                            PlaneCountSpecified = true,
                            UUID = new OME.TiffDataUUID() {
                                FileName = OMEHelper.ConvToOMEFilePath(relativePath, tiffPlane.FileName),
                                Value = tiffPlane.UUIDAnyUri
                            }
                        };
                        // Overwritten for every plane found, so the image keeps the timestamp of
                        // the last one.
                        omeImage.AcquisitionDate = tiffPlane.AcquisitionDate;
                        omeImage.AcquisitionDateSpecified = true;
                        omeData.Add(omeTiffData);
                        omePlanes.Add(omePlane);
                    }
                }
            }
            omeImage.Pixels.Items = omeData.ToArray();
            omeImage.Pixels.Plane = omePlanes.ToArray();
            // A per-field image takes the well-sample position from its first plane. A modulo
            // image spans several fields and gets no position.
            if (!asModuloTField && omePlanes.Count > 0) {
                var omePlane = omePlanes.First();
                wellSample.PositionX = omePlane.PositionX;
                wellSample.PositionXSpecified = true;
                wellSample.PositionY = omePlane.PositionY;
                wellSample.PositionYSpecified = true;
            }
            return new Tuple<OME.WellSample, OME.Image>(wellSample, omeImage);
        }

        /// <summary>
        /// Picks the value with the smallest absolute distance to n; OrderBy is stable, so ties go
        /// to the earlier value. Example: nums {0, 2} and n = 1 give 0. An empty sequence makes
        /// First throw.
        /// </summary>
        static int GetNearest(IEnumerable<int> nums, int n) {
            return nums.Select(a => new { a, b = Math.Abs(a - n) }).OrderBy(a => a.b).Select(a => a.a).First();
        }

        /// <summary>
        /// Each Z mode maps to a NumericSequence helper; the default case falls through to All,
        /// which yields 1..nZAllSlices.
        /// </summary>
        private static IEnumerable<int> GetSuppressedPlanes(Channel ch, int nZAllSlices) {
            switch (ch.ZParameter.ZStackMode) {
            case EChannelZStackMode.Center1:
                return NumericSequence.GetCenter1(nZAllSlices);

            case EChannelZStackMode.CenterNSlices:
                return NumericSequence.GetCenterNSequence(nZAllSlices, ch.ZParameter.ZSliceNumber);

            case EChannelZStackMode.NSlices:
                return NumericSequence.GetExpressedSequence(nZAllSlices, ch.ZParameter.ZSliceNumber);

            default:
            case EChannelZStackMode.All:
                return Enumerable.Range(1, nZAllSlices);
            }
        }

        public static String MakeRelativeFilePath(string path, string fileName) {
            var filepath = FileUtil.GetRelativeDirectoryPath(path, fileName);
            return filepath;
        }

        /// <summary>
        /// The tile modulo runs from 0 to field count − 1 in steps of 1; for example 4 fields give
        /// 0..3, matching the inner field part of ModuloTIdx.
        /// </summary>
        private static OME.XMLAnnotation GenAnotationModuloT(int omeImageID, Area area) {
            var modlo = new OME.ModuloAlongT() { Type = "tile", Start = 0, Step = 1, End = area.Fields.Count - 1, };
            var mod = new OME.Modulo() {
                Namespace = "http://www.openmicroscopy.org/Schemas/Additions/2011-09",
                ModuloAlongT = modlo
            };
            var ano = new OME.XMLAnnotation() {
                ID = "Annotation:" + omeImageID,
                Namespace = "openmicroscopy.org/omero/dimension/modulo",
                Description = "T modulo for Fields count in the Area. Image:" + omeImageID,
                Value = new OME.XMLAnnotationValue() {
                    Any = new System.Xml.XmlElement[] { mod.ToXmlNode() }
                }
            };
            return ano;
        }

        // a_zoix is a zero based index of Area Index in a well
        // fieldNum0 and fieldNum1 is a first and last number of field in a well
        private OME.Image GenOMEImage(MeasurementResult mesRes,
            float opticalSliceTick, Well well, Area area, int a_zoix,
            int omeImageID, ZSetting zr, int slicesAll, OME.XMLAnnotation ano,
            IEnumerable<Channel> chs, bool asModuloTField, int fieldNum0, int fieldNum1) {
            // The first enabled channel supplies binning, camera and bit depth; an empty channel
            // set throws.
            var ch1st = chs.First();
            var binning = ch1st.CameraSetting.Binning;
            var tCount = mesRes.DimensionsInfo.T.Range + 1;
            var camera = ch1st.CameraSetting.Camera;
            // Pitch is Z range ÷ slices when there are several slices and a positive range; for
            // example a range of 10 with 5 slices gives 2. Otherwise the optical slice thickness
            // is used.
            float slicePitch_um =
                zr.Slices > 1 && zr.Range > 0 ? (float)zr.Range / zr.Slices : opticalSliceTick;
            var isAllMip = mesRes.mip || mesRes.sum;

            // lsIx is incremented by the first Select and read by the last one, element by element
            // as ToList streams. The result is the 0-based position of the first light source with
            // a matching LightSourceIndex. Example: indexes [3, 5, 7] and a channel index of 5
            // give 1. No match also returns 0.
            Func<LightSourceParameter, int> getLightSourceIndex = (lightSource) => { // Light source index saves as 0 base
                var lsIx = -1;
                var lsIxs = Equipment.LightSourceList.Select(ls => new { ls, lsIx = ++lsIx })
                                               .Where(a => a.ls.LightSourceIndex == lightSource.LightSourceIndex)
                                               .Select(a => lsIx).ToList();
                if (lsIxs.Count() <= 0)
                    return 0;
                else
                    return lsIxs.First();
            };
            // Same streaming technique: returns the position of the first emission filter with a
            // matching FilterWheelPosition, or 0 when none matches.
            Func<EmissionFilterSetting, int> getEmissionFilterIndex = (emissionFilter) => { // EmissionFilter index saves as 0 base
                var efIx = -1;
                var efIxs = Equipment.EmissionFilters.Select(ef => new { ef, efIx = ++efIx })
                                               .Where(a => a.ef.FilterWheelPosition == emissionFilter.FilterWheelPosition)
                                               .Select(a => efIx).ToList();
                if (efIxs.Count() <= 0)
                    return 0;
                else
                    return efIxs.First();
            };

            var channels = OMEHelper.MakeOMEChannels(chs, getLightSourceIndex, getEmissionFilterIndex, omeImageID);

            // Make Pixcels
            var bitDepth = chs.First().ViewSetting.BitDepth;
            var usedObjectiveLens = mesRes.ObjectiveLens1;
            // The coefficient scales the nominal magnification. Example: cell size 6.5,
            // magnification 20, coefficient 1 and binning 2 give a physical pixel size of 6.5 ÷ 20
            // × 2 = 0.65.
            var calibRatio = AppModel.CurrentInstance.EquipmentProvider.ObjectiveLensCalibrationList.GetMagnificationRatio(usedObjectiveLens.ID, usedObjectiveLens.ProductInformation.Name);
            var camera2D = ch1st.CameraSetting.Camera;
            var isStiching = mesRes.StitchParameter.IsWritingStitchedImageEnabled;
            // Stitched output uses the Effective pixel counts, otherwise the DeviceEffective
            // counts; both are divided by binning.
            var xSize = isStiching
                      ? camera2D.EffectiveHorizontalPixels_pixel / binning
                      : camera2D.DeviceEffectiveHorizontalPixels_pixel / binning;
            var ySize = isStiching
                      ? camera2D.EffectiveVerticalPixels_pixel / binning
                      : camera2D.DeviceEffectiveVerticalPixels_pixel / binning;

            // SizeT in modulo mode multiplies time points by field count: 3 time points and 4
            // fields give 12, covering ModuloTIdx 0..11.
            var pixels = new OME.Pixels() {
                DimensionOrder = OME.PixelsDimensionOrder.XYZCT,
                ID = "Pixels:" + omeImageID,
                PhysicalSizeXSpecified = true,
                PhysicalSizeYSpecified = true,
                PhysicalSizeZSpecified = true,
                PhysicalSizeX = (float)(camera.HorizonalCellSize_um / (mesRes.ObjectiveLens1.Magnification * calibRatio.Coefficient) * binning),
                PhysicalSizeY = (float)(camera.VerticalCellSize_um / (mesRes.ObjectiveLens1.Magnification * calibRatio.Coefficient) * binning),
                PhysicalSizeZ = slicePitch_um,
                SizeX = xSize,
                SizeY = ySize,
                SizeC = channels.Count(),
                SizeZ = isAllMip ? 1 : slicesAll,
                SizeT = asModuloTField ? tCount * area.Fields.Count() : tCount,
                Type = OMEHelper.BitDepthToPixelType(bitDepth),
                Channel = channels,
                AnnotationRef = asModuloTField ? (new OME.AnnotationRef[] { new OME.AnnotationRef() { ID = ano.ID } }) : null,
            };

            // Make Stage Label
            var wellIndex_1Base = a_zoix + 1;
            var stageLabel = asModuloTField
                           ? OMEHelper.MakeOMEStageLabel(well, wellIndex_1Base, fieldNum0, fieldNum1)
                           : OMEHelper.MakeOMEStageLabel(well, wellIndex_1Base, fieldNum0);

            // Make Image
            var image = new OME.Image() {
                ID = "Image:" + omeImageID,
                Name = stageLabel.Name,
                Pixels = pixels,
                StageLabel = stageLabel,
                ObjectiveSettings = OMEHelper.MakeOMEObjectiveSettings(mesRes.ObjectiveLens1, mesRes.ObjectiveLensIDNum)
            };
            return image;
        }

        // returned Unit is um
        private float CalcOpticalSliceThickness_um(MeasurementResult mesRes) {
            // Uses the first enabled channel; throws when none is enabled.
            var objectiveLens = mesRes.ObjectiveLens1;
            var ch = mesRes.Channels.Where(c => c.IsEnabled).First();
            return CalcOpticalSliceThickness_um(mesRes.PinholeDisk, objectiveLens, ch);
        }

        // returned Unit is um
        public static float CalcOpticalSliceThickness_um(PinholeDisk pinholeDisk, ObjectiveLens lens, Channel ch) {
            // Emission wavelength is divided by 1000, so it is taken as nm and turned into um.
            // Non-fluorescent channels use a fixed 600 nm.
            double w = ch.Method == MethodType.Fluorescence ? ch.Emission.WaveLength / 1000d : 600d / 1000d;
            // The pinhole size falls back to 50 when there is no disk or the size is unset.
            var pinholeSize = pinholeDisk == null ? 50d : (pinholeDisk.PinholeSize ?? 50d);
            // The refractive index is looked up from the lens immersion type; the result is
            // narrowed to float.
            var thickness =
                (float)
                DepthOfField.CalcOpticalSliceThickness(w, (double)lens.Magnification, (double)lens.NA,
                                                       (double)RefractiveIndexes.GetImmersionRefractiveIndex(lens.Immersion),
                                                       pinholeSize);
            return thickness;
        }

        /// <summary>
        /// Describes the title TIFF itself: one 16-bit plane the size of the measurement image,
        /// matching the Gray16 bitmap. The TiffData points at IFD 0 of masterFileName with the
        /// given uuid, which is how the file references itself. The fixed Image:0 and Pixels:0 IDs
        /// rely on field images starting at 1.
        /// </summary>
        private OME.Image MakeMasterMetadataOMEImage(MeasurementResult mesRes, string masterFileName, string uuid) {
            var pixels = new OME.Pixels() {
                ID = "Pixels:0",
                Type = OME.PixelType.uint16,
                SizeX = mesRes.ImageSizeX,
                SizeY = mesRes.ImageSizeY,
                SizeT = 1,
                SizeZ = 1,
                SizeC = 1,
                Channel = new OME.Channel[] {
                    new OME.Channel() {
                        ID = "Channel:0",
                        Color = OMEHelper.ColorToOMEColor(System.Windows.Media.Colors.GhostWhite),
                        SamplesPerPixel = 1,
                        SamplesPerPixelSpecified = true
                    }
                },
                Items = new object[] {
                    new OME.TiffData() {
                        IFD = 0,
                        FirstT = 0,
                        FirstZ = 0,
                        FirstC = 0,
                        PlaneCount = 1,
                        PlaneCountSpecified = true,
                        UUID = new OME.TiffDataUUID() {
                            FileName = masterFileName,
                            Value = uuid
                        }
                    }},
                Plane = new OME.Plane[] {
                    new OME.Plane() { TheT = 0, TheZ = 0, TheC = 0 }
                }
            };
            var image = new OME.Image() {
                ID = "Image:0",
                Name = "TitleImage",
                AcquisitionDate = DateTime.Now,
                AcquisitionDateSpecified = true,
                Description = "Self reference to this file",
                Pixels = pixels
            };

            return image;
        }

        /// <summary>
        /// Writes a single-frame TIFF and overwrites any existing file. The OME-XML goes into the
        /// ImageDescription tag, the company into Make, and the product name into Model and
        /// Software.
        /// </summary>
        private static void SaveTiffImage(string fileName, string imageDescriptionStr, BitmapSource bmpImage, TiffCompressOption compressOption) {
            var filepath = fileName;

            // Make metadata

            var metadata = new BitmapMetadata("tiff");
            metadata.SetQuery(Welbetor.LS.ICM.ImageLib.Images.Exif.ImageDescription.Query, imageDescriptionStr);
            metadata.SetQuery(Welbetor.LS.ICM.ImageLib.Images.Exif.Make.Query, Company);
            metadata.SetQuery(Welbetor.LS.ICM.ImageLib.Images.Exif.Model.Query, Product);
            metadata.SetQuery(Welbetor.LS.ICM.ImageLib.Images.Exif.Software.Query, Product);

            // Save Tiff
            using (var fs = new FileStream(filepath, FileMode.Create)) {
                var tiffBitmapEncoder = new TiffBitmapEncoder() {
                    Compression = compressOption
                };
                tiffBitmapEncoder.Frames.Add(BitmapFrame.Create(bmpImage, null, metadata, null));
                tiffBitmapEncoder.Save(fs);
            }
        }

        /// <summary>
        /// Shared by every instance and replaced from SaveOMEMeasurementResultFile when a
        /// measurement's binning differs.
        /// </summary>
        private static AsciiTextImage ti = new AsciiTextImage(1);
        static string company = VersionInfoCollecter.AssemblyCompany;
        private static string Company {
            get { return company; }
        }

        static string product = VersionInfoCollecter.AssemblyProduct;
        /// <summary>
        /// Returns the first space-separated word of the raw product name.
        /// </summary>
        static string ShortProductName {
            get { return VersionInfoCollecter.AssemblyProductRaw.Split(' ').First(); }
        }

        private static String Product {
            get { return product; }
        }
        /// <summary>
        /// Gray16 stride is width × 16 ÷ 8; for example width 2048 gives 4096 bytes per row.
        /// </summary>
        private static BitmapSource MakeTitleImage(DimensionsInfo dim, int width, int height) {
            var byteArray = WriteTitleImageDim(dim, width, height);
            var format = PixelFormats.Gray16;

            return BitmapSource.Create(
                width, height,
                YCVImage.Dpi, YCVImage.Dpi,
                format, null,
                byteArray, width * format.BitsPerPixel / 8);
        }

        /// <summary>
        /// Same Gray16 bitmap as above, carrying only the product line and the given text.
        /// </summary>
        private static BitmapSource MakeTitleImage(string text, int width, int height) {
            var byteArray = WriteTitleImage1(text, width, height);
            var format = PixelFormats.Gray16;

            return BitmapSource.Create(
                width, height,
                YCVImage.Dpi, YCVImage.Dpi,
                format, null,
                byteArray, width * format.BitsPerPixel / 8);
        }

        /// <summary>
        /// Draws the product line at row 0 and the given text one glyph height below, into a buffer
        /// of width × height 16-bit pixels.
        /// </summary>
        private static ushort[] WriteTitleImage1(string text, int width, int height) {
            var image = new ushort[width * height];
            var p = Product + " OME-TIFF Image";
            ti.DrawText(8, 0, image, width, p, 8192, 32768);
            ti.DrawText(8, ti.AsciiImgHeight, image, width, text, 8192, 28672);
            return image;
        }

        /// <summary>
        /// Counts are Range + 1 per dimension. W, A, F, T and Z are zero-padded to three digits, C
        /// to one. Example: 96 wells print as "W:096". The lines go at 3, 4 and 5 glyph heights,
        /// leaving row 2 blank.
        /// </summary>
        private static ushort[] WriteTitleImageDim(DimensionsInfo dim, int width, int height) {
            var image = WriteTitleImage1("Master Meta data", width, height);
            int wn = dim.W.Range + 1;
            int an = dim.A.Range + 1;
            int fn = dim.F.Range + 1;
            int tn = dim.T.Range + 1;
            int zn = dim.Z.Range + 1;
            int cn = dim.C.Range + 1;
            var line1 = "File Dimensions:";
            var line2 = " W:" + wn.ToString("000") + " A:" + an.ToString("000") + " F:" + fn.ToString("000");
            var line3 = " T:" + tn.ToString("000") + " Z:" + zn.ToString("000") + " C:" + cn.ToString("0");
            ti.DrawText(8, ti.AsciiImgHeight * 3, image, width, line1, 8192, 24576);
            ti.DrawText(8, ti.AsciiImgHeight * 4, image, width, line2, 8192, 24576);
            ti.DrawText(8, ti.AsciiImgHeight * 5, image, width, line3, 8192, 24576);
            return image;
        }

        /// <summary>
        /// Reads the fixed file name ImageIndex.xml in the index folder, with up to 5 attempts 100
        /// ms apart.
        /// </summary>
        private Dictionary<string, IndexTiffPlane> LoadImageIndex(string imageIndexFolder, bool mip, bool sum) {
            var indexFilepath = Path.Combine(imageIndexFolder, "ImageIndex.xml");
            var retryMax = 5;
            var retryWait = 100;
            var xel = OpenImageIndex(indexFilepath, retryMax, retryWait);
            Dictionary<string, IndexTiffPlane> indexTiffPlaneDic = MakeIndexDic(xel, mip, sum);
            return indexTiffPlaneDic;
        }

        // For Aviod File access competition with multi Process, we retry several times
        public static XElement OpenImageIndex(string filepath, int maxRetry = 5, int retryWait = 100) {
            var n = 0;
            Exception lastException;
            XElement xel = null;
            do {
                try {
                    lastException = null;
                    using (var sr = new FileStream(filepath, FileMode.Open, FileAccess.Read)) {
                        xel = XDocument.Load(sr).Root;
                    }
                }
                catch (Exception ex) {
                    n++;
                    System.Threading.Thread.Sleep(retryWait);
                    lastException = ex;
                    continue;
                }
                break;
            } while (n < maxRetry);
            if (lastException != null) {
                throw lastException;
            }
            return xel;
        }

        /// <summary>
        /// Attribute names read from each plane element; they are resolved in the root element's
        /// namespace.
        /// </summary>
        static string ATT_COLUMN = "Column";
        static string ATT_ROW = "Row";
        static string ATT_TIMESTAMP = "Time";
        static string ATT_TIMEPOINTINDEX = "TimePoint";
        static string ATT_FIELDINDEX = "FieldIndex";
        static string ATT_ZPOSITIONINDEX = "ZIndex";
        static string ATT_CHANNELINDEX = "Ch";
        static string ATT_X = "X";
        static string ATT_Y = "Y";
        static string ATT_Z = "Z";
        static string ATT_MIP = "Mip";
        static string ATT_SUM = "Sum";
        static string ATT_UUID = "UUID";

        /// <summary>
        /// The XOR checks keep only planes whose Mip and Sum flags equal the requested ones; for
        /// example getMip true keeps only Mip="true" planes. A missing Mip, Sum or numeric
        /// attribute throws on the explicit conversion.
        /// </summary>
        private Dictionary<string, IndexTiffPlane> MakeIndexDic(XElement xel, bool getMip = false, bool getSum = false) {
            var ns = xel.Name.Namespace;
            var dic = new Dictionary<string, IndexTiffPlane>();
            var planes = xel.Elements();
            foreach (var XTiffPlane in planes) {
                var mip = (bool)XTiffPlane.Attribute(ns + ATT_MIP);
                if (getMip ^ mip) continue;
                var sum = (bool)XTiffPlane.Attribute(ns + ATT_SUM);
                if (getSum ^ sum) continue;
                var UUID = (string)XTiffPlane.Attribute(ns + ATT_UUID);
                // A plane without a UUID gets a fresh GUID, so every entry has one.
                UUID = UUID ?? Guid.NewGuid().ToString();
                var filename = XTiffPlane.Value;
                DateTime timestamp;
                // An unparseable or missing time leaves DateTime.MinValue.
                DateTime.TryParse((string)XTiffPlane.Attribute(ns + ATT_TIMESTAMP), out timestamp);
                var colIndex = (int)XTiffPlane.Attribute(ns + ATT_COLUMN);
                var rowIndex = (int)XTiffPlane.Attribute(ns + ATT_ROW);
                var tIndex = (int)XTiffPlane.Attribute(ns + ATT_TIMEPOINTINDEX);
                var fIndex = (int)XTiffPlane.Attribute(ns + ATT_FIELDINDEX);
                var zIndex = (int)XTiffPlane.Attribute(ns + ATT_ZPOSITIONINDEX);
                var chIndex = (int)XTiffPlane.Attribute(ns + ATT_CHANNELINDEX);
                // T, F and Z are shifted from 1-based to 0-based, and Z is forced to 0 for mip or
                // sum planes. Row, column and channel stay as read, which matches the lookup in
                // GenAreaFieldOMEImage using well.Row, well.Column and the channel Number.
                var zIndex0 = getMip || getSum ? 0 : zIndex - 1;
                var tIndex0 = tIndex - 1;
                var fIndex0 = fIndex - 1;
                var x = (float)XTiffPlane.Attribute(ns + ATT_X);
                var y = (float)XTiffPlane.Attribute(ns + ATT_Y);
                var z = (float)XTiffPlane.Attribute(ns + ATT_Z);
                var indexTiffPlane = new IndexTiffPlane() {
                    AcquisitionDate = timestamp,
                    PositionX = x,
                    PositionY = y,
                    PositionZ = z,
                    UUID = UUID,
                    FileName = filename,
                    Mip = mip,
                    Sum = sum
                };
                var hashString = IndexTiffPlane.MakeHashString(rowIndex, colIndex, fIndex0, tIndex0, zIndex0, chIndex);
                // A later element with the same key overwrites an earlier one.
                dic[hashString] = indexTiffPlane;
            }
            return dic;
        }
    }
}
