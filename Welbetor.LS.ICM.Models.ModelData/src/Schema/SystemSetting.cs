/*
 * Holds the whole system configuration as a tree of sub-setting objects and converts it to and
 * from one XML element in the ICMSchemaUtil.NS namespace. Load hands the root element from
 * ICMSchemaUtil.Load to GetInstance, whose SetValuesFromXElement fills each member from its child
 * element and either substitutes a default or leaves the member null when a child is missing. Save
 * first stamps FileInformation, then GetElement rebuilds the tree and ICMSchemaUtil.Save writes
 * it. GetElement writes some children unconditionally and others only when non-null, so the
 * reading and writing methods must agree on which members may be null. GenDefault picks a
 * per-machine default set, and each non-ICM variant starts from GenDefaultICM and overrides parts
 * of it.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema.Robot;
using Welbetor.LS.ICM.Util;
using System.IO;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// This class is a schema class of "SystemSetting.xml".<br/>
    /// system settings
    /// </summary>
    [Serializable]
    public class SystemSetting
    {
        #region Field

        /// <summary>structVersion</summary>
        private const string Struct_Version = "1.0";

        /// <summary>File latest version 6</summary>
        public const string Current_Version = "6.0";

        /// <summary>File latest version 5</summary>
        public const string Current_Version_5 = "5.0";

        /// <summary>File latest version 4</summary>
        public const string Current_Version_4 = "4.0";

        /// <summary>File latest version 3</summary>
        public const string Current_Version_3 = "3.0";

        /// <summary>File latest version 2</summary>
        public const string Current_Version_2 = "2.0";

        /// <summary>File latest version 1</summary>
        public const string Current_Version_1 = "1.0";

        /// <summary>XML Element Name</summary>
        public const string Element_Name = "SystemSetting";

        /// <summary>File name</summary>
        public const string File_Name = "SystemSetting.xml";

        #region members

        /// <summary>
        /// Set to Struct_Version by the constructor. A load replaces it with the StructVersion
        /// attribute, which becomes null when that attribute is absent; GetElement then writes no
        /// attribute, because SetAttributeValue with a null value adds none.
        /// </summary>
        private string structVersion;

        /// <summary>
        /// Must be non-null before Save or GetElement, since both dereference it. Save changes its
        /// time and user fields in place.
        /// </summary>
        private FileInformation fileInformation;

        /// <summary>
        /// Loaded without a presence check. SerialCommunication.GetInstance calls Attribute on the
        /// element it receives, so a file lacking this child fails with NullReferenceException. A
        /// file lacking the BaudRate attribute fails on the int conversion.
        /// </summary>
        private SerialCommunication serialCommunication;

        /// <summary>
        /// BacklashSetting casts all five of its attributes to bool or int, so loading throws if
        /// any one of them is missing, as well as when the whole element is absent.
        /// </summary>
        private BacklashSetting backlashSetting;

        private ZPositions zPositions;

        private AutoFocusRetryParameter autoFocusRetryParameter;

        private SampleContainerTestPointList sampleContainerTestPointList;

        private MeasureBottomThicknessLensList  measureBottomThicknessLensList;

        /// <summary>
        /// Filled from AcquisitionParameter.GenDefault when the element is missing. GetElement
        /// writes it without a null check.
        /// </summary>
        private AcquisitionParameter acquisitionParameter;

        /// <summary>
        /// No default is substituted on load. GetInstance receives whatever Element returns, which
        /// is null when the child is missing.
        /// </summary>
        private SequentialAcquisitionParameter sequentialAcquisitionParameter;

        private MapParameter mapParameter;

        private MinThreadParameter minThreadParameter;

        private OtherSystemParameters otherSystemParameters;

        private OMEOptions omeOptions;

        /// <summary>
        /// Assigned on load only when its element exists, so a file without it leaves this null and
        /// the next save omits it. The CQ default fills it from DeploySetting.GenDefaultCQ rather
        /// than from GenDefault.
        /// </summary>
        private DeploySetting deploySetting;

        private ExternalControlSetting externalControlSetting;

        /// <summary>
        /// Null in the ICM and CV1000 defaults and set by the SS2000 and CQ defaults. GetElement
        /// leaves the child out while it is null.
        /// </summary>
        private CellPathfinderSetting cellPathfinderSetting;

        /// <summary>
        /// Never null after a load, because a missing element is replaced by
        /// PythonSetting.GenDefault. A file without the element therefore gains one on its next
        /// Save. The ICM and CV1000 defaults leave it null.
        /// </summary>
        private PythonSetting pythonSetting;

        private PredictionAFSetting predictionAFSetting;

        private SampleExtractionParameter sampleExtractionParameter;

        private SamplingRestrictionParameterList samplingRestrictionParameterList;

        private SamplingContainerRestrictionParameter samplingContainerRestrictionParameter;

        /// <summary>
        /// Read only when its element exists and written only when non-null. The ICM baseline sets
        /// it with GasMixerParameter.GenDefault, and the CQ default replaces that with
        /// GenDefaultCQ.
        /// </summary>
        private GasMixerParameter gasMixerParameter;
        #endregion

        #endregion

        #region member Property

        /// <summary>
        /// The initializer gives every new instance a value, so a loaded file without this element
        /// keeps GenDefaultOfGeometryCorrection. GetElement writes it unconditionally under the
        /// explicit name "TrimmingParameterLimitOfGeometry", so it must not be set to null.
        /// </summary>
        public TrimmingParameterLimit TrimmingParameterLimitOfGeometry { get; set; } = TrimmingParameterLimit.GenDefaultOfGeometryCorrection();

        /// <summary>
        /// Loaded from an element named CVMetadataSystemParameter and kept at its initializer value
        /// when that element is absent.
        /// </summary>
        public CV8kMetadataSystemParameter CVMetadataSystemParameter { get; set;} = CV8kMetadataSystemParameter.GenDefault();

        /// <summary>Simple diagnosis specific set values.</summary>
        public SimpleDiagnosisParameter SimpleDiagnosisParameter { get; set;} = SimpleDiagnosisParameter.GenDefault();

        #region 保存したXMLから読み込み

        /// <summary>
        /// Current setting of this machine
        /// </summary>
        public static SystemSetting CurrentSetting
        {
            // Each read of CurrentSetting calls ReadAndCreateDefaultFile again with the current
            // FilePath. Nothing is cached in this class.
            get
            {
                return ICMSchemaUtil.ReadAndCreateDefaultFile<SystemSetting>(
                    FilePath, true);
            }
        }

        /// <summary>
        /// System setting file path
        /// </summary>
        public static string FilePath
        {
            get
            {
                // FilePath is recomputed on every read, so CurrentSetting follows whatever folder
                // GetSystemSettingFolder returns at that moment.
                return Path.Combine(FolderUtil.GetSystemSettingFolder(true), File_Name);
            }
        }

        #endregion

        #region member Access Property

        /// <summary>
        /// This property is "StructVersion" accessor.
        /// </summary>
        public string StructVersion
        {
            get { return this.structVersion; }
            set { this.structVersion = value; }
        }

        /// <summary>
        /// This property is "FileInformation" accessor.
        /// </summary>
        public FileInformation FileInformation
        {
            get { return this.fileInformation; }
            set { this.fileInformation = value; }
        }

        /// <summary>
        /// This property is "SerialCommunication" accessor.
        /// </summary>
        public SerialCommunication SerialCommunication
        {
            get { return this.serialCommunication; }
            set { this.serialCommunication = value; }
        }

        /// <summary>
        /// This property is "BacklashSetting" accessor.
        /// </summary>
        public BacklashSetting BacklashSetting
        {
            get { return this.backlashSetting; }
            set { this.backlashSetting = value; }
        }

        /// <summary>
        /// This property is "ZPositions" accessor.
        /// </summary>
        public ZPositions ZPositions
        {
            get { return this.zPositions; }
            set { this.zPositions = value; }
        }

        /// <summary>
        /// This property is "AutoFocusRetryParameter" accessor.
        /// </summary>
        public AutoFocusRetryParameter AutoFocusRetryParameter
        {
            get { return this.autoFocusRetryParameter; }
            set { this.autoFocusRetryParameter = value; }
        }

        /// <summary>
        /// This property is "SampleContainerTestPointList" accessor.
        /// </summary>
        public SampleContainerTestPointList SampleContainerTestPointList
        {
            get { return this.sampleContainerTestPointList; }
            set { this.sampleContainerTestPointList = value; }
        }

        /// <summary>
        /// This property is "MeasureBottomThicknessLensList" accessor.
        /// </summary>
        public MeasureBottomThicknessLensList MeasureBottomThicknessLensList
        {
            get { return this.measureBottomThicknessLensList; }
            set { this.measureBottomThicknessLensList = value; }
        }

        /// <summary>
        /// This property is "AcquisitionParameter" accessor.
        /// </summary>
        public AcquisitionParameter AcquisitionParameter
        {
            get { return this.acquisitionParameter; }
            set { this.acquisitionParameter = value; }
        }

        /// <summary>
        /// This property is "SequentialAcquisitionParameter" accessor.
        /// </summary>
        public SequentialAcquisitionParameter SequentialAcquisitionParameter
        {
            get { return this.sequentialAcquisitionParameter; }
            set { this.sequentialAcquisitionParameter = value; }
        }

        /// <summary>
        /// This property is "MapParameter" accessor.
        /// </summary>
        public MapParameter MapParameter
        {
            get { return this.mapParameter; }
            set { this.mapParameter = value; }
        }

        /// <summary>
        /// This property is "MinThreadParameter" accessor.
        /// </summary>
        public MinThreadParameter MinThreadParameter
        {
            get { return this.minThreadParameter; }
            set { this.minThreadParameter = value; }
        }

        /// <summary>
        /// This property is "OtherSystemParameters" accessor.
        /// </summary>
        public OtherSystemParameters OtherSystemParameters
        {
            get { return this.otherSystemParameters; }
            set { this.otherSystemParameters = value; }
        }

        /// <summary>
        /// This property is "OMEOptions" accessor.
        /// </summary>
        public OMEOptions OMEOptions
        {
            get { return this.omeOptions; }
            set { this.omeOptions = value; }
        }

        /// <summary>
        /// This property is "DeploySetting" accessor.
        /// </summary>
        public DeploySetting DeploySetting
        {
            get { return this.deploySetting; }
            set { this.deploySetting = value; }

        }

        /// <summary>
        /// This property is "ExternalControlSetting" accessor.
        /// </summary>
        public ExternalControlSetting ExternalControlSetting
        {
            get { return this.externalControlSetting; }
            set { this.externalControlSetting = value; }
        }

        
        /// <summary>
        /// This property is "CellPathfinderSetting" accessor.
        /// </summary>
        public CellPathfinderSetting CellPathfinderSetting
        {
            get { return this.cellPathfinderSetting; }
            set { this.cellPathfinderSetting = value; }
        }

        /// <summary>
        /// This property is "PythonSetting" accessor.
        /// </summary>
        public PythonSetting PythonSetting
        {
            get { return this.pythonSetting; }
            set { this.pythonSetting = value; }
        }
        
        /// <summary>
        /// This property is "PredictionAFSetting" accessor.
        /// </summary>
        public PredictionAFSetting PredictionAFSetting
        {
            get { return this.predictionAFSetting; }
            set { this.predictionAFSetting = value; }
        }

        /// <summary>  
        /// This property is "SampleExtractionParameter" accessor. 
        /// </summary>
        public SampleExtractionParameter SampleExtractionParameter
        {
            get { return sampleExtractionParameter; }
            set { sampleExtractionParameter = value; }
        }

        /// <summary>
        /// This property is "SamplingRestrictionParameterList" accessor. 
        /// </summary>
        public SamplingRestrictionParameterList SamplingRestrictionParameterList
        {
            get { return samplingRestrictionParameterList; }
            set { samplingRestrictionParameterList = value; }
        }

        /// <summary>
        /// This property is "SamplingContainerRestrictionParameter" accessor. 
        /// </summary>
        public SamplingContainerRestrictionParameter SamplingContainerRestrictionParameter
        {
            get { return samplingContainerRestrictionParameter; }
            set { samplingContainerRestrictionParameter = value; }
        }


        /// <summary>
        /// This property is "CleaningParameter" accessor. 
        /// </summary>
        public CleaningParameter CleaningParameter { get; set; }

        /// <summary>
        /// vibration countermeasure
        /// </summary>
        public VibrationCountermeasure VCParameter { get; set; }

        /// <summary>
        /// Image Viewer
        /// </summary>
        public ImageViewerParameter ImageViewerParameter { get; set; }

        /// <summary>
        /// GasMixer control parameter
        /// </summary>
        public GasMixerParameter GasMixerParameter {
            get { return gasMixerParameter; }
            set { gasMixerParameter = value; }
        }
        #endregion

        #endregion

        #region ConstructorDestructor

        /// <summary>
        /// default constructor
        /// </summary>
        public SystemSetting()
        {
            // GetInstance relies on this constructor before overwriting StructVersion from the
            // file. The GenDefault initializers set the same value again.
            this.StructVersion = SystemSetting.Struct_Version;
        }
        #endregion

        #region Method

        #region From save file
        /// <summary>
        ///  read file
        /// </summary>
        /// <param name="path"> The file path.</param>
        ///  <returns>SystemSetting instance</returns>
        public static SystemSetting Load(string path)
        {
            // The root element must contain every child that SetValuesFromXElement reads without a
            // check, otherwise construction throws.
            return SystemSetting.GetInstance(ICMSchemaUtil.Load(path));
        }

        /// <summary>
        /// save file
        /// Add file information
        /// </summary>
        /// <param name="path">The folder path.</param>
        public void Save(string path)
        {
            // The path is tested with File.Exists, so it names the target file. The create stamps
            // are set only when no file exists there yet, so overwriting keeps the CreateTime and
            // CreateUser that were read from the existing file.
            if (!File.Exists(path))
            {
                this.FileInformation.CreateTime = DateTime.Now;
                this.FileInformation.CreateUser = Environment.UserName;
            }
            // The update stamps go onto this instance before writing, so they stay changed even if
            // the write below fails.
            this.FileInformation.LastUpdateTime = DateTime.Now;
            this.FileInformation.LastUpdateUser = Environment.UserName;
            // GetElement runs after the stamping, so the new times and user names are part of the
            // saved element.
            ICMSchemaUtil.Save(path, this.GetElement(),null);
        }
        #endregion

        /// <summary>
        /// Generate instance from XElement
        /// </summary>
        public static SystemSetting GetInstance(XElement element)
        {
            SystemSetting instance = new SystemSetting();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// Generate XElement from instance.
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + SystemSetting.Element_Name);
            element.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            // These five children are written without null checks. FileInformation,
            // SerialCommunication, BacklashSetting, ZPositions and AutoFocusRetryParameter must
            // all be set; every GenDefault variant sets them.
            element.Add(this.FileInformation.GetElement("FileInformation"));
            element.Add(this.SerialCommunication.GetElement());
            element.Add(this.BacklashSetting.GetElement());
            element.Add(this.ZPositions.GetElement());
            element.Add(this.AutoFocusRetryParameter.GetElement());

            // Optional children are added only when non-null. Load fills these two with GenDefault
            // values when their elements are missing, so a loaded instance writes them again.
            if (this.SampleContainerTestPointList != null)
            {
                element.Add(this.SampleContainerTestPointList.GetElement());
            }
            if (this.MeasureBottomThicknessLensList != null)
            {
                element.Add(this.MeasureBottomThicknessLensList.GetElement());
            }
            // AcquisitionParameter, SequentialAcquisitionParameter, MapParameter,
            // OtherSystemParameters and OMEOptions are also written
            // unconditionally and must be non-null.
            element.Add(this.AcquisitionParameter.GetElement());
            element.Add(this.SequentialAcquisitionParameter.GetElement());
            element.Add(this.MapParameter.GetElement());
            // MinThreadParameter also falls back to GenDefault on load, so after a load the check
            // only matters if a caller has set it to null.
            if (this.MinThreadParameter != null)
            {
                element.Add(this.MinThreadParameter.GetElement());
            }
            element.Add(this.OtherSystemParameters.GetElement());
            element.Add(this.OMEOptions.GetElement());
            if (this.DeploySetting != null)
            {
                element.Add(this.DeploySetting.GetElement());
            }
            // ExternalControlSetting is only assigned on load when its element exists, so a file
            // without it loads with a null value and is then omitted here on save.
            if (this.ExternalControlSetting != null)
            {
                element.Add(this.ExternalControlSetting.GetElement());
            }
            // Written without a null check, relying on the property initializer or on the value
            // loaded from the file.
            element.Add(this.TrimmingParameterLimitOfGeometry.GetElement("TrimmingParameterLimitOfGeometry"));
            if (this.CellPathfinderSetting != null)
            {
                element.Add(this.CellPathfinderSetting.GetElement());
            }
            if (this.PythonSetting != null)
            {
                element.Add(this.PythonSetting.GetElement());
            }
            if (this.PredictionAFSetting != null)
            {
                element.Add(this.PredictionAFSetting.GetElement());
            }
            // The three sampling-related members are set only by the SS2000 default or by a load
            // that finds them, so other defaults omit them here.
            if (this.SampleExtractionParameter != null)
            {
                element.Add(this.SampleExtractionParameter.GetElement());
            }
            if(this.SamplingRestrictionParameterList != null)
            {
                element.Add(this.SamplingRestrictionParameterList.GetElement());
            }
            if (this.SamplingContainerRestrictionParameter != null)
            {
                element.Add(this.SamplingContainerRestrictionParameter.GetElement());
            }
            // These three use GetElement(null), matching SetElement(..., null) or GetInstance on
            // the load side.
            if (this.CleaningParameter is not null)
            {
                element.Add(this.CleaningParameter.GetElement(null));
            }
            if( VCParameter is not null )
            {
                element.Add(VCParameter.GetElement( null ));
            }
            if(this.ImageViewerParameter is not null)
            {
                element.Add(this.ImageViewerParameter.GetElement(null));
            }
            if (CVMetadataSystemParameter != null)
            {
                element.Add(CVMetadataSystemParameter.GetElement());
            }
            if (this.GasMixerParameter != null)
            {
                element.Add(this.GasMixerParameter.GetElement());
            }
            // Load always assigns a non-null value, so after a load this child is always written.
            if (this.SimpleDiagnosisParameter is not null)
            {
                element.Add(this.SimpleDiagnosisParameter.GetElement());
            }
            return element;
        }

        /// <summary>
        /// Set values from XElement.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The explicit string conversion gives null for a missing attribute rather than
            // throwing.
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            // The first five children are taken without a presence check. A missing child passes
            // null into the corresponding GetInstance.
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            this.SerialCommunication = SerialCommunication.GetInstance(element.Element(ns + "SerialCommunication"));
            this.BacklashSetting = BacklashSetting.GetInstance(element.Element(ns + "BacklashSetting"));
            this.ZPositions = ZPositions.GetInstance(element.Element(ns + "ZPositions"));
            this.AutoFocusRetryParameter = AutoFocusRetryParameter.GetInstance(element.Element(ns + "AutoFocusRetryParameter"));
            // When the element is missing, the GenDefault value is used instead, so files lacking
            // it still load with a usable member.
            XElement sampleContainerTestPointListElements = element.Element(ns + "SampleContainerTestPointList");
            if (sampleContainerTestPointListElements != null)
            {
                this.SampleContainerTestPointList = SampleContainerTestPointList.GetInstance(sampleContainerTestPointListElements);
            }
            else// バージョンアップで新規追加されたもの
            {
                this.SampleContainerTestPointList = SampleContainerTestPointList.GenDefault();
            }
            XElement measureBottomThicknessLensListElements = element.Element(ns + "MeasureBottomThicknessLensList");
            if (measureBottomThicknessLensListElements != null)
            {
                this.MeasureBottomThicknessLensList = MeasureBottomThicknessLensList.GetInstance(measureBottomThicknessLensListElements);
            }
            else// バージョンアップで新規追加されたもの
            {
                this.MeasureBottomThicknessLensList = MeasureBottomThicknessLensList.GenDefault();
            }
            // Same fallback pattern as above, which lets GetElement later write
            // AcquisitionParameter unconditionally.
            XElement acquisitionParameterElements = element.Element(ns + "AcquisitionParameter");
            if (acquisitionParameterElements != null)
            {
                this.AcquisitionParameter = AcquisitionParameter.GetInstance(acquisitionParameterElements);
            }
            else // バージョンアップで新規追加されたもの
            {
                this.AcquisitionParameter = AcquisitionParameter.GenDefault();
            }
            // No fallback for these two. A missing child reaches GetInstance as null, and
            // GetElement later writes both members unconditionally.
            this.SequentialAcquisitionParameter = SequentialAcquisitionParameter.GetInstance(element.Element(ns + "SequentialAcquisitionParameter"));
            this.MapParameter = MapParameter.GetInstance(element.Element(ns + "MapParameter"));
            // Falls back to GenDefault, so MinThreadParameter is non-null after a load even for
            // files without the element.
            XElement minThreadParameterElements = element.Element(ns + "MinThreadParameter");
            if (minThreadParameterElements != null)
            {
                this.MinThreadParameter = MinThreadParameter.GetInstance(minThreadParameterElements);
            }
            else
            {
                this.MinThreadParameter = MinThreadParameter.GenDefault();
            }
            this.OtherSystemParameters = OtherSystemParameters.GetInstance(element.Element(ns + "OtherSystemParameters"));
            this.OMEOptions = OMEOptions.GetInstance(element.Element(ns + "OMEOptions"));
            // GetInstance always starts from a fresh instance, so any member skipped here stays
            // null. The exceptions are the three members with property initializers.
            if (element.Element(ns + "DeploySetting") != null)
            {
                this.DeploySetting = DeploySetting.GetInstance(element.Element(ns + "DeploySetting"));
            }
            XElement externalControlSetting = element.Element(ns + "ExternalControlSetting");
            if (externalControlSetting != null)
            {
                this.ExternalControlSetting = ExternalControlSetting.GetInstance(externalControlSetting);
            }

            // Assignment is skipped when the element is absent, which keeps the initializer's
            // GenDefaultOfGeometryCorrection value.
            XElement TrimmingParameterLimitOfGeometry = element.Element(ns + "TrimmingParameterLimitOfGeometry");
            if (TrimmingParameterLimitOfGeometry != null)
            {
                this.TrimmingParameterLimitOfGeometry = TrimmingParameterLimit.GetInstance(TrimmingParameterLimitOfGeometry);
            }

            XElement cellPathfinderSetting = element.Element(ns + "CellPathfinderSetting");
            if (cellPathfinderSetting != null)
            {
                this.CellPathfinderSetting = CellPathfinderSetting.GetInstance(cellPathfinderSetting);
            }

            XElement pythonSetting = element.Element(ns + "PythonSetting");
            // Non-null afterwards in both branches.
            this.PythonSetting = pythonSetting != null? PythonSetting.GetInstance(pythonSetting) : PythonSetting.GenDefault();

            XElement predictionAFSetting = element.Element(ns + "PredictionAFSetting");
            if (predictionAFSetting != null)
            {
                this.PredictionAFSetting = PredictionAFSetting.GetInstance(predictionAFSetting);
            }

            XElement sampleExtractionParameter = element.Element(ns + "SampleExtractionParameter");
            if (sampleExtractionParameter != null)
            {
                SampleExtractionParameter = SampleExtractionParameter.GetInstance(sampleExtractionParameter);
            }

            XElement samplingRestrictionParameterList = element.Element(ns + "SamplingRestrictionParameterList");
            if (samplingRestrictionParameterList != null)
            {
                SamplingRestrictionParameterList = SamplingRestrictionParameterList.GetInstance(samplingRestrictionParameterList);
            }

            XElement samplingContainerRestrictionParameter = element.Element(ns + "SamplingContainerRestrictionParameter");
            if (samplingContainerRestrictionParameter != null)
            {
                SamplingContainerRestrictionParameter = SamplingContainerRestrictionParameter.GetInstance(samplingContainerRestrictionParameter);
            }


            XElement cleaningParameterElements = element.Element(ns + "CleaningParameter");
            if (cleaningParameterElements != null)
            {
                // CleaningParameter has no factory call here. An instance is constructed and then
                // populated by SetElement with a null second argument.
                this.CleaningParameter = new CleaningParameter();
                this.CleaningParameter.SetElement(cleaningParameterElements, null);
            }

            // The element is named VibrationCountermeasure, while the property is VCParameter.
            // VCParameter.GetElement(null) has to produce that same name for a save-and-load round
            // trip to keep the value.
            XElement vcParameterElements = element.Element(ns + "VibrationCountermeasure");
            if (vcParameterElements != null)
            {
                this.VCParameter = new VibrationCountermeasure();
                this.VCParameter.SetElement(vcParameterElements, null);
            }

            XElement elemment = element.Element(ns + "ImageViewerParameter");
            if(elemment is not null )
            {
                this.ImageViewerParameter = ImageViewerParameter.GetInstance(elemment);
            }

            // When the element is absent, the initializer's CV8kMetadataSystemParameter.GenDefault
            // value remains.
            XElement cvMetadataSystemParameter = element.Element(ns + "CVMetadataSystemParameter");
            if (cvMetadataSystemParameter != null)
            {
                this.CVMetadataSystemParameter = CV8kMetadataSystemParameter.GetInstance(cvMetadataSystemParameter);
            }

            XElement gasMixerParameter = element.Element(ns + "GasMixerParameter");
            if (gasMixerParameter != null)
            {
                this.GasMixerParameter = GasMixerParameter.GetInstance(gasMixerParameter);
            }

            XElement simpleDiagnosisParameter = element.Element(ns + "SimpleDiagnosisParameter");
            // A missing element gives a parameterless-constructed SimpleDiagnosisParameter, not
            // the GenDefault value used by the property initializer and by GenDefaultICM.
            this.SimpleDiagnosisParameter = simpleDiagnosisParameter != null ? SimpleDiagnosisParameter.GetInstance(simpleDiagnosisParameter) : new SimpleDiagnosisParameter() ;
        }
        #endregion

        /// <summary>
        /// Default settings without arguments, for callers that invoke GenDefault by reflection
        /// (ICMSchemaUtil), which does not fill in optional parameters.
        /// </summary>
        public static SystemSetting GenDefault() => GenDefault(EMachineType.CQ);

        /// <summary>
        /// Default settings for the machine type
        /// </summary>
        /// <returns></returns>
        public static SystemSetting GenDefault(EMachineType machineType = EMachineType.CQ, EHandlingMachineType handlingMachineType = EHandlingMachineType.Nothing)
        {
            // Checked in order. CQ returns the CQ variant whatever handlingMachineType is. ICM
            // goes to the SS2000 variant only when handlingMachineType.IsSS2000() is true, and
            // otherwise to the ICM baseline. The SS2000 test must stay above the plain ICM test,
            // which would otherwise catch every ICM call.
            if (machineType == EMachineType.CQ)
            {
                return GenDefaultCQV();
            }
            else if (machineType == EMachineType.ICM && handlingMachineType.IsSS2000())
            {
                return GenDefaultSS2000();
            }
            else if (machineType == EMachineType.ICM)
            {
                return GenDefaultICM();
            }
            else if (machineType == EMachineType.CV1000)
            {
                return GenDefaultCV1000();
            }
            else
            {
                // Any other EMachineType value throws, so a new machine type needs its own branch
                // here.
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// CV1000 default
        /// </summary>
        /// <returns></returns>
        private static SystemSetting GenDefaultCV1000()
        {
            // Only the dish-bottom offset, the lens teaching parameters and the FPS limiter differ
            // from the ICM baseline. Every other member, SerialCommunication included, keeps its
            // ICM value.
            SystemSetting systemSetting = GenDefaultICM();
            // CV1000はMAX＝7.5mmで、ICMのMAX＝17.5ｍｍとなるので０座標が機器の２C＃２上端に設定する必要がある
            systemSetting.ZPositions.ObsOrgCorrentedDishBottomOffset = 0.5m;
            systemSetting.ZPositions.LensPositionTeachingParameter = LensPositionTeachingParameter.GenDefaultCV1000();
            // This object comes from the ICM baseline, where
            // SequentialAcquisitionParameter.GenDefault already set it, so only the flag is
            // changed.
            systemSetting.SequentialAcquisitionParameter.IsFPSLimitterEnabled = true;
            return systemSetting;
        }

        /// <summary>
        /// Default settings for each machine
        /// </summary>
        private static SystemSetting GenDefaultICM()
        {
            // Baseline for every variant. CreateTime is taken when this is called, and Version is
            // Current_Version. CellPathfinderSetting, PythonSetting, PredictionAFSetting,
            // SampleExtractionParameter, the two sampling restriction members, CleaningParameter
            // and VCParameter are not listed, so they stay null and GetElement leaves them out.
            return new SystemSetting()
            {
                StructVersion = SystemSetting.Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = SystemSetting.Element_Name,
                    Version = SystemSetting.Current_Version,
                    CreateTime = DateTime.Now,
                    CreateUser = "Welbetor"    // Default Factory account
                },
                SerialCommunication = Schema.SerialCommunication.GenDefaultICM(),
                BacklashSetting = Schema.BacklashSetting.GenDefault(),
                ZPositions = ZPositions.GenDefault(),
                AutoFocusRetryParameter = AutoFocusRetryParameter.GenDefault(),
                SampleContainerTestPointList = Schema.SampleContainerTestPointList.GenDefault(),
                MeasureBottomThicknessLensList =Schema.MeasureBottomThicknessLensList.GenDefault(),
                AcquisitionParameter = AcquisitionParameter.GenDefault(),
                SequentialAcquisitionParameter = SequentialAcquisitionParameter.GenDefault(),
                MapParameter = MapParameter.GenDefault(),
                MinThreadParameter = Schema.MinThreadParameter.GenDefault(),
                OtherSystemParameters = Schema.OtherSystemParameters.GenDefault(),
                OMEOptions = Schema.OMEOptions.GenDefault(),
                DeploySetting = Schema.DeploySetting.GenDefault(),
                ExternalControlSetting = Schema.Robot.ExternalControlSetting.GenDefaultICM(),
                TrimmingParameterLimitOfGeometry = TrimmingParameterLimit.GenDefaultOfGeometryCorrection(),
                ImageViewerParameter = Schema.ImageViewerParameter.GenDefault(),
                CVMetadataSystemParameter = CV8kMetadataSystemParameter.GenDefault(),
                GasMixerParameter = Schema.GasMixerParameter.GenDefault(),
                SimpleDiagnosisParameter = SimpleDiagnosisParameter.GenDefault(),
            };
        }

        #region SS2000 Default
        /// <summary>
        /// Default settings for each machine
        /// </summary>
        private static SystemSetting GenDefaultSS2000()
        {
            // Starts from the ICM baseline and changes the stage offsets, serial and external
            // control defaults, plus several members that the baseline leaves null.
            SystemSetting systemSetting = GenDefaultICM();
            systemSetting.OtherSystemParameters.StageCenterOffsetX = -179;
            systemSetting.OtherSystemParameters.StageCenterOffsetY = 54;
            // GenDefaultSS2000 uses COM3 with the ICM baud rate and leaves DummyDevice null, so
            // the saved element carries no DummyDevice attribute.
            systemSetting.SerialCommunication = SerialCommunication.GenDefaultSS2000();
            systemSetting.ExternalControlSetting = ExternalControlSetting.GenDefaultSS2000();
            // These members are null in the ICM baseline. Setting them here means their children
            // appear in an SS2000 settings file.
            systemSetting.CellPathfinderSetting = CellPathfinderSetting.GenDefault();
            systemSetting.SampleExtractionParameter = SampleExtractionParameter.GenDefault();
            systemSetting.SamplingRestrictionParameterList = SamplingRestrictionParameterList.GenDefault();
            systemSetting.SamplingContainerRestrictionParameter = SamplingContainerRestrictionParameter.GenDefault();
            systemSetting.CleaningParameter = CleaningParameter.GenDefault();
            systemSetting.VCParameter = VibrationCountermeasure.GenDefault();
            // Replaces the baseline's ImageViewerParameter.GenDefault value with the
            // SS2000-specific one.
            systemSetting.ImageViewerParameter = ImageViewerParameter.GenDefaultSS2000();

            return systemSetting;
        }
        #endregion
        #region CQ Default

        /// <summary>
        /// Default settings for each machine
        /// </summary>
        private static SystemSetting GenDefaultCQV()
        {
            // Also returned by the parameterless GenDefault and by GenDefault with its default
            // arguments, because EMachineType.CQ is the default machine type.
            SystemSetting systemSetting = GenDefaultICM();
            systemSetting.OtherSystemParameters.StageCenterOffsetX = 0m;
            systemSetting.OtherSystemParameters.StageCenterOffsetY = 0m;
            // The ICM baseline leaves these two null, so here they are set and will be written on
            // save.
            systemSetting.PythonSetting = PythonSetting.GenDefault();
            systemSetting.PredictionAFSetting = PredictionAFSetting.GenDefault();
            systemSetting.ExternalControlSetting = ExternalControlSetting.GenDefaultCQV();
            systemSetting.CellPathfinderSetting = CellPathfinderSetting.GenDefaultCQV();
            // The CQ backlash default turns off both Z and XY correction and uses 150 for both
            // distances. The ICM baseline enables both corrections with distances of 150 and 300.
            systemSetting.BacklashSetting = BacklashSetting.GenDefaultCQV();

            // CQの場合Defaultを保持しておいて機種遷移すると使用するので別で保持しておく
            systemSetting.DeploySetting = Schema.DeploySetting.GenDefaultCQ();

            // ContainerAF時にはロック解除できないので（レンズラグがかからなくなるので）容器にあわせた対物を毎回使用する
            // デフォルトが４ｘなのを変更し、オブジェクト名は現状コードに埋め込んでいるので変更できない。
            systemSetting.OtherSystemParameters.OptimalLensRestrictionForContainerAF = false;

            // CQ Vのレンズ板はＬ字レンズ板を使用する。
            systemSetting.ZPositions.LensPositionTeachingParameter = LensPositionTeachingParameter.GenDefaultCQV();

            // CQV FP Refresh Rate 
            systemSetting.ImageViewerParameter = Schema.ImageViewerParameter.GenDefaultCQV();

            // GenDefaultCQ gives COM3 with the ICM baud rate and a null DummyDevice, replacing the
            // baseline's COM1 port.
            systemSetting.SerialCommunication = SerialCommunication.GenDefaultCQ();

            //CQ GAS MIXERはコードとしてついているが有効化しない
            systemSetting.GasMixerParameter = GasMixerParameter.GenDefaultCQ();

            // The result shares the ICM baseline's FileInformation, so its Version is
            // Current_Version and its CreateTime is the time of this call.
            return systemSetting;
        }
        #endregion

    }


}
