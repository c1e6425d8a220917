/*
 * Groups miscellaneous system settings and maps each one to a child element with the same name as
 * its property. When reading, the first seven settings must be present. The later seven fall back
 * to fixed values when their element is missing, and those values equal the property initializers.
 * GenDefault assigns only the first seven settings, so the later ones take their initializer
 * values there too. GetInstance starts from a plain constructor, which is enough because every
 * property is either read from the element or given its fallback value.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class OtherSystemParameters
    {
        #region "XML Element Name" 
        public const string Element_Name = "OtherSystemParameters";
        #endregion

        #region "Fields"
        private int systemLogFileSavingCount;
        private bool suppressesTraceLog;
        private int imageFileMaxByFolder;
        private bool cancelObjectiveLensRestriction;
        private double enabledWellOccupancyRatioOfSameArea;
        private double enabledWellOccupancyRatioOfEachArea;
        /// <summary>
        /// Left at 0 by GenDefault.
        /// </summary>
        private int delayAfterExciterPowerOff;
        #endregion

        #region "Properties"
        public int SystemLogFileSavingCount
        {
            get { return this.systemLogFileSavingCount; }
            set { systemLogFileSavingCount = value; }
        }

        public bool SuppressesTraceLog
        {
            get { return suppressesTraceLog; }
            set { suppressesTraceLog = value; }
        }

        public int ImageFileMaxByFolder
        {
            get { return imageFileMaxByFolder; }
            set { imageFileMaxByFolder = value; }
        }

        public bool CancelObjectiveLensRestriction
        {
            get { return cancelObjectiveLensRestriction; }
            set { cancelObjectiveLensRestriction = value; }
        }

        public double EnabledWellOccupancyRatioOfSameArea
        {
            get { return enabledWellOccupancyRatioOfSameArea; }
            set { enabledWellOccupancyRatioOfSameArea = value; }
        }

        public double EnabledWellOccupancyRatioOfEachArea
        {
            get { return enabledWellOccupancyRatioOfEachArea; }
            set { enabledWellOccupancyRatioOfEachArea = value; }
        }

        public int DelayAfterExciterPowerOff
        {
            get { return delayAfterExciterPowerOff; }
            set { delayAfterExciterPowerOff = value; }
        }

        // Stage centre offset added to the attachment's offset (AttachmentProvider); 0 unless a machine default sets it.
        public decimal StageCenterOffsetX { get; set; }

        public decimal StageCenterOffsetY { get; set; }

        // Container AF uses the objective lens chosen for the container.
        public bool OptimalLensRestrictionForContainerAF { get; set; } = true;

        // Images merged into a stack between forced GCs (SettingProvider gives it to ImageStackMerge,
        // whose own default is 1000).
        public int NumberOfSuppressGCWithImageStackMerge { get; set; } = 1000;

        // Free space [GB] kept on the system drive and on the data drive when the capacity of a
        // measurement is estimated; 0 keeps none.
        public double SystemDriveMarginGB { get; set; }

        public double DataDriveMarginGB { get; set; }

        // Start-up (011 LoaderICM) checks the display scaling and stops when it is not supported.
        public bool IsCheckDisplayDPI { get; set; } = true;

        #endregion

        #region "Get XML Element From Instance"
        public static OtherSystemParameters GetInstance( XElement element )
        {
            OtherSystemParameters instance = new OtherSystemParameters( );
            instance.SetValuesFromXElement( element, ICMSchemaUtil.NS );
            return instance;
        }

        /// <summary>
        /// Every property is written, so a file produced here always contains the later elements
        /// and never depends on the fallback values.
        /// </summary>
        public XElement GetElement( )
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement( ns + Element_Name );
            element.Add( new XElement( ns + "SystemLogFileSavingCount", SystemLogFileSavingCount ) );
            element.Add( new XElement( ns + "SuppressesTraceLog", SuppressesTraceLog ) );
            element.Add( new XElement( ns + "ImageFileMaxByFolder", ImageFileMaxByFolder ) );
            element.Add( new XElement( ns + "CancelObjectiveLensRestriction", CancelObjectiveLensRestriction ) );
            element.Add( new XElement( ns + "EnabledWellOccupancyRatioOfSameArea", EnabledWellOccupancyRatioOfSameArea ) );
            element.Add( new XElement( ns + "EnabledWellOccupancyRatioOfEachArea", EnabledWellOccupancyRatioOfEachArea ) );
            element.Add( new XElement( ns + "DelayAfterExciterPowerOff", DelayAfterExciterPowerOff ) );
            element.Add( new XElement( ns + "StageCenterOffsetX", StageCenterOffsetX ) );
            element.Add( new XElement( ns + "StageCenterOffsetY", StageCenterOffsetY ) );
            element.Add( new XElement( ns + "OptimalLensRestrictionForContainerAF", OptimalLensRestrictionForContainerAF ) );
            element.Add( new XElement( ns + "NumberOfSuppressGCWithImageStackMerge", NumberOfSuppressGCWithImageStackMerge ) );
            element.Add( new XElement( ns + "SystemDriveMarginGB", SystemDriveMarginGB ) );
            element.Add( new XElement( ns + "DataDriveMarginGB", DataDriveMarginGB ) );
            element.Add( new XElement( ns + "IsCheckDisplayDPI", IsCheckDisplayDPI ) );

            return element;
        }
        #endregion

        #region "Create Instance From XML Element"
        private void SetValuesFromXElement( XElement element, XNamespace ns )
        {
            // Casting a missing element to a non-nullable type throws ArgumentNullException, so a
            // file lacking any of these seven settings cannot be loaded.
            SystemLogFileSavingCount = (int)element.Element( ns + "SystemLogFileSavingCount");
            SuppressesTraceLog = (bool)element.Element( ns + "SuppressesTraceLog");
            ImageFileMaxByFolder = (int)element.Element( ns + "ImageFileMaxByFolder");
            CancelObjectiveLensRestriction = (bool)element.Element( ns + "CancelObjectiveLensRestriction");
            EnabledWellOccupancyRatioOfSameArea = (double)element.Element( ns + "EnabledWellOccupancyRatioOfSameArea");
            EnabledWellOccupancyRatioOfEachArea = (double)element.Element( ns + "EnabledWellOccupancyRatioOfEachArea");
            DelayAfterExciterPowerOff = (int)element.Element( ns + "DelayAfterExciterPowerOff");
            // Files written before these settings existed keep the defaults.
            StageCenterOffsetX = (decimal?)element.Element( ns + "StageCenterOffsetX") ?? 0m;
            StageCenterOffsetY = (decimal?)element.Element( ns + "StageCenterOffsetY") ?? 0m;
            OptimalLensRestrictionForContainerAF = (bool?)element.Element( ns + "OptimalLensRestrictionForContainerAF") ?? true;
            // A nullable cast returns null only when the element is missing. An element that is
            // present but holds non-numeric text still throws FormatException rather than falling
            // back.
            NumberOfSuppressGCWithImageStackMerge = (int?)element.Element( ns + "NumberOfSuppressGCWithImageStackMerge") ?? 1000;
            SystemDriveMarginGB = (double?)element.Element( ns + "SystemDriveMarginGB") ?? 0d;
            DataDriveMarginGB = (double?)element.Element( ns + "DataDriveMarginGB") ?? 0d;
            IsCheckDisplayDPI = (bool?)element.Element( ns + "IsCheckDisplayDPI") ?? true;
        }
        #endregion

        #region "Default values method"
        /// <summary>
        /// Ratios 0.8 and 0.6, log count 365 and 1000 files per folder are the base defaults. The
        /// stage offsets 0, OptimalLensRestrictionForContainerAF true, the GC count 1000, drive
        /// margins 0 and IsCheckDisplayDPI true come from the initializers.
        /// </summary>
        public static OtherSystemParameters GenDefault()
        {
            OtherSystemParameters instance = new OtherSystemParameters
            {
                SystemLogFileSavingCount = 365,
                SuppressesTraceLog = false,
                ImageFileMaxByFolder = 1000,
                CancelObjectiveLensRestriction = false,
                EnabledWellOccupancyRatioOfSameArea = 0.8,
                EnabledWellOccupancyRatioOfEachArea = 0.6,
                DelayAfterExciterPowerOff = 0,
            };
            return instance;
        }
        #endregion
    }
}
