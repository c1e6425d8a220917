/*
 * Holds one instrument's equipment configuration and converts it to and from an XML element in the
 * ICMSchemaUtil.NS namespace. Load asks ICMSchemaUtil for an XElement and GetInstance fills a new
 * object from its named child elements. GetElement and Save do the reverse, appending children in
 * a fixed order. Most parts are required on both paths, but additional product information, option
 * units and the operating environment are read or written only when present. The GenDefault
 * factories build preset configurations per machine type, and the GetAll methods return lens
 * catalogues. MachineType and HandlingMachineType are derived from the stored product information
 * each time they are read.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Because the class is marked Serializable, runtime serialization needs every field type to be
    /// serializable as well, on top of the XML path below.
    /// </summary>
    [Serializable]
    public class EquipmentConfiguration
    {
        /// <summary>
        /// The constructor uses Struct_Version while the factories use Current_Version; both are
        /// "1.0", so objects built either way carry the same StructVersion value.
        /// </summary>
        public const string Struct_Version = "1.0";
        public const string Current_Version = "1.0";
        public const string Element_Name = "EquipmentConfiguration";
        /// <summary>
        /// Each element name is used for both writing and reading, so renaming one changes new
        /// files and makes the reader miss that element in existing ones.
        /// </summary>
        public const string PinholeDisks_Element_Name = "PinholeDisks";
        public const string ObjectiveLenses_Element_Name = "ObjectiveLenses";
        public const string CameraPortInfos_Element_Name = "CameraPortInfos";
        public const string AdditionalProductInformations_Element_Name = "AdditionalProductInformations";
        public const string File_Name = "EquipmentConfiguration.xml";

        /// <summary>
        /// Backing fields for the properties below. The constructor only sets structVersion, so
        /// every list and sub-object stays null, and the flag stays false, until GetInstance or a
        /// factory fills them.
        /// </summary>
        string structVersion;
        FileInformation fileInformation;
        ProductInformation productInformation;
        LightSourceList lightSourceList;
        EmissionFilterList emissionFilters;
        List<PinholeDisk> pinholeDisks;
        List<ProductInformation> additionalProductInformations;
        bool objectiveLensAutomaticDetection;
        List<ObjectiveLens> objectiveLenses;
        ObjectiveLensRevolverOptionList objectiveLensRevolverOptionList;
        OptionUnitsSC optionUnitsSC;
        OptionUnitsICM optionUnitsICM;
        OptionUnitsCV1000 optionUnitsCV1000;
        List<CameraPortInformation> cameraPortInfos;
        MotorsSpecification motorsSpecification;

        /// <summary>
        /// Leaves all parts but StructVersion unset, so GetElement cannot be called on a bare
        /// instance until its required parts are assigned.
        /// </summary>
        public EquipmentConfiguration()
        {
            StructVersion = Struct_Version;
        }

        public string StructVersion
        {
            get { return structVersion; }
            set { structVersion = value; }
        }

        public FileInformation FileInformation
        {
            get { return fileInformation; }
            set { fileInformation = value; }
        }

        public ProductInformation ProductInformation
        {
            get { return productInformation; }
            set { productInformation = value; }
        }

        public LightSourceList LightSourceList
        {
            get { return lightSourceList; }
            set { lightSourceList = value; }
        }

        public EmissionFilterList EmissionFilters
        {
            get { return emissionFilters; }
            set { emissionFilters = value; }
        }

        public List<PinholeDisk> PinholeDisks
        {
            get { return pinholeDisks; }
            set { pinholeDisks = value; }
        }

        public List<ProductInformation> AdditionalProductInformations
        {
            get { return additionalProductInformations; }
            set { additionalProductInformations = value; }
        }

        public bool ObjectiveLensAutomaticDetection
        {
            get { return objectiveLensAutomaticDetection; }
            set { objectiveLensAutomaticDetection = value; }
        }

        public List<ObjectiveLens> ObjectiveLenses
        {
            get { return objectiveLenses; }
            set { objectiveLenses = value; }
        }

        public ObjectiveLensRevolverOptionList ObjectiveLensRevolverOptionList
        {
            get { return objectiveLensRevolverOptionList; }
            set { objectiveLensRevolverOptionList = value; }
        }

        public OptionUnitsSC OptionUnitsSC
        {
            get { return optionUnitsSC; }
            set { optionUnitsSC = value; }
        }

        public OptionUnitsICM OptionUnitsICM
        {
            get { return optionUnitsICM; }
            set { optionUnitsICM = value; }
        }

        public OptionUnitsCV1000 OptionUnitsCV1000
        {
            get { return optionUnitsCV1000; }
            set { optionUnitsCV1000 = value; }
        }

        public List<CameraPortInformation> CameraPortInfos
        {
            get { return cameraPortInfos; }
            set { cameraPortInfos = value; }
        }

        public MotorsSpecification MotorsSpecification
        {
            get { return motorsSpecification; }
            set { motorsSpecification = value; }
        }

        public OperatingEnvironment OperatingEnvironment { get; set; }

        /// <summary>
        /// Parses ProductInformation.Model as an enum member name with the default case-sensitive
        /// TryParse. A null ProductInformation passes null, which fails to parse, and any text
        /// naming no member also gives ICM; a model of "ICM", as set by GenDefaultICM, parses to
        /// ICM.
        /// </summary>
        public EMachineType MachineType
        {
            get 
            {
                EMachineType type;
                if (Enum.TryParse(ProductInformation?.Model, out type))
                {
                    return type;
                }
                return EMachineType.ICM;
            }
        }

        /// <summary>
        /// Scans AdditionalProductInformations in list order and returns the type of the first
        /// entry whose Model starts with a known prefix. A null or empty list, or no matching
        /// entry, gives Nothing; for example the single "SS2000" entry added by GenDefaultSS2000
        /// gives SS2000.
        /// </summary>
        public EHandlingMachineType HandlingMachineType
        {
            get 
            {
                EHandlingMachineType type = EHandlingMachineType.Nothing;
                if (AdditionalProductInformations != null)
                {
                    foreach (ProductInformation info in AdditionalProductInformations)
                    {
                        // SS2000 is tested before Prototype within each entry, and the loop stops
                        // at the first match, so later entries are never examined.
                        if (info.Model.StartsWith(EHandlingMachineType.SS2000.ToString()))
                        {
                            type = EHandlingMachineType.SS2000;
                            break;
                        }
                        if (info.Model.StartsWith(EHandlingMachineType.Prototype.ToString()))
                        {
                            type = EHandlingMachineType.Prototype;
                            break;
                        }
                    }
                }
                return type;
            }
        }
        
        /// <summary>
        /// Reading the file into an XElement is left to ICMSchemaUtil.Load; the result is then
        /// mapped exactly as in GetInstance.
        /// </summary>
        public static EquipmentConfiguration Load(string path)
        {
            return GetInstance(ICMSchemaUtil.Load(path));
        }

        public void Save(string path)
        {
            ICMSchemaUtil.Save(path, GetElement());
        }

        /// <summary>
        /// The StructVersion set by the constructor is overwritten from the element's attribute,
        /// and that becomes null when the attribute is absent.
        /// </summary>
        public static EquipmentConfiguration GetInstance(XElement element)
        {
            EquipmentConfiguration instance = new EquipmentConfiguration();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// The root and all helper-built children use the same ICMSchemaUtil.NS namespace that
        /// SetValuesFromXElement expects, which is what lets GetInstance read this output back.
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            SetValuesToXElement(element, ns);
            return element;
        }

        /// <summary>
        /// FileInformation, ProductInformation, LightSourceList, EmissionFilters, PinholeDisks,
        /// ObjectiveLenses, CameraPortInfos and MotorsSpecification are dereferenced without
        /// checks, so all must be set before this runs. Only the null-checked parts may be missing.
        /// </summary>
        private void SetValuesToXElement(XElement element, XNamespace ns)
        {
            element.SetAttributeValue(ns + "StructVersion", StructVersion);
            element.Add(FileInformation.GetElement("FileInformation"));
            element.Add(ProductInformation.GetElement("ProductInformation", true));
            if (AdditionalProductInformations != null)
            {
                element.Add(GetElementAdditionalProductInformations());
            }
            element.Add(LightSourceList.GetElement());
            element.Add(EmissionFilters.GetElement());
            element.Add(GetElementPinholeDisks());
            element.Add(GetElementObjectiveLenses());
            if (ObjectiveLensRevolverOptionList != null)
            {
                element.Add(ObjectiveLensRevolverOptionList.GetElement());
            }
            // At most one of the ICM and CV1000 option unit blocks is written: when both are set
            // only OptionUnitsICM is kept. OptionUnitsSC is handled separately and can appear
            // alongside either.
            if (OptionUnitsICM != null)
            {
                element.Add(OptionUnitsICM.GetElement());
            }
            else if(OptionUnitsCV1000 != null)
            {
                element.Add(OptionUnitsCV1000.GetElement());
            }
            if(OptionUnitsSC != null)
            {
                element.Add(OptionUnitsSC.GetElement());
            }
            element.Add(GetElementCameraPortInfos());
            element.Add(MotorsSpecification.GetElement());
            if (OperatingEnvironment != null)
            {
                element.Add(OperatingEnvironment.GetElement());
            }
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The explicit string conversion of a missing XAttribute yields null instead of
            // throwing, so an absent attribute clears StructVersion.
            StructVersion = (string)element.Attribute(ns + "StructVersion");
            FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            ProductInformation = ProductInformation.GetInstance(element.Element(ns + "ProductInformation"));
            // Optional block: when it is absent AdditionalProductInformations stays null, which
            // HandlingMachineType reports as Nothing and the writer skips.
            XElement addinfoelement = element.Element(ns + AdditionalProductInformations_Element_Name);
            if (addinfoelement != null)
            {
                AdditionalProductInformations = GetInstanceProductInformations(addinfoelement);
            }
            LightSourceList = LightSourceList.GetInstance(element.Element(ns + "LightSourceList"));
            EmissionFilters = EmissionFilterList.GetInstance(element.Element(ns + "EmissionFilters"));
            PinholeDisks = GetInstancePinholeDisks(element.Element(ns + PinholeDisks_Element_Name));
            ObjectiveLenses = GetInstanceObjectiveLenses(element.Element(ns + ObjectiveLenses_Element_Name));
            // The same ObjectiveLenses element is read twice, once for its child lenses and once
            // for its IsAutomaticDetection attribute.
            ObjectiveLensAutomaticDetection = GetObjectiveLenseAutomaticDetection(element.Element(ns + ObjectiveLenses_Element_Name));
            XElement revolver = element.Element(ns + "ObjectiveLensRevolverOptionList");
            // A missing revolver element is replaced by the ICM default, so a file written without
            // one, such as from GenDefaultCV1000, gains a revolver list after loading and keeps it
            // on the next Save.
            ObjectiveLensRevolverOptionList = revolver != null ? ObjectiveLensRevolverOptionList.GetInstance(revolver) : ObjectiveLensRevolverOptionList.GenDefaultICM();
            XElement sc = element.Element(ns + "OptionUnitsSC");
            // Each option unit block is assigned only when its element exists; otherwise the
            // property keeps the null left by the constructor.
            if (sc != null)
            {
                OptionUnitsSC = OptionUnitsSC.GetInstance(sc);
            }
            XElement icm = element.Element(ns + "OptionUnitsICM");
            if (icm != null)
            {
                OptionUnitsICM = OptionUnitsICM.GetInstance(icm);
            }
            XElement cv1000 = element.Element(ns + "OptionUnitsCV1000");
            if (cv1000 != null)
            {
                OptionUnitsCV1000 = OptionUnitsCV1000.GetInstance(cv1000);
            }
            CameraPortInfos = GetInstanceCameraPortInfos(element.Element(ns + CameraPortInfos_Element_Name));
            MotorsSpecification = MotorsSpecification.GetInstance(element.Element(ns + "MotorsSpecification"));
            XElement oe = element.Element(ns + "OperatingEnvironment");
            if (oe != null)
            {
                // Unlike the other parts, OperatingEnvironment is created first and then filled in
                // place through SetElement.
                OperatingEnvironment = new OperatingEnvironment();
                OperatingEnvironment.SetElement(oe);
            }
        }

        /// <summary>
        /// Disks are written in list order as direct children, which is the layout
        /// GetInstancePinholeDisks reads back.
        /// </summary>
        private XElement GetElementPinholeDisks()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + PinholeDisks_Element_Name);
            for (int io = 0; io < PinholeDisks.Count; io++)
            {
                element.Add(PinholeDisks[io].GetElement());
            }
            return element;
        }

        /// <summary>
        /// Every child element, whatever its name, becomes a disk, and an element with no children
        /// gives an empty list.
        /// </summary>
        private static List<PinholeDisk> GetInstancePinholeDisks(XElement element)
        {
            List<PinholeDisk> instances = new List<PinholeDisk>();
            foreach (XElement e in element.Elements())
            {
                instances.Add(PinholeDisk.GetInstance(e));
            }
            return instances;
        }

        private XElement GetElementObjectiveLenses()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + ObjectiveLenses_Element_Name);
            // SetAttributeValue writes the bool as "true" or "false", which the bool conversion in
            // GetObjectiveLenseAutomaticDetection accepts on reading.
            element.SetAttributeValue(ns + "IsAutomaticDetection", ObjectiveLensAutomaticDetection);
            for (int io = 0; io < ObjectiveLenses.Count; io++)
            {
                element.Add(ObjectiveLenses[io].GetElement());
            }
            return element;
        }

        private static List<ObjectiveLens> GetInstanceObjectiveLenses(XElement element)
        {
            List<ObjectiveLens> instances = new List<ObjectiveLens>();
            foreach (XElement e in element.Elements())
            {
                instances.Add(ObjectiveLens.GetInstance(e));
            }
            return instances;
        }

        /// <summary>
        /// A missing attribute means false. Text that is not a valid XML boolean makes the bool
        /// conversion throw a FormatException instead of defaulting.
        /// </summary>
        private static bool GetObjectiveLenseAutomaticDetection(XElement element)
        {
            XNamespace ns = ICMSchemaUtil.NS;
            if (element.Attribute(ns + "IsAutomaticDetection") == null)
            {
                return false;
            }
            return (bool)element.Attribute(ns + "IsAutomaticDetection");
        }

        /// <summary>
        /// Each entry is written under the name "ProductInformation" with the same arguments used
        /// for the main ProductInformation, and the reader treats every child of this block as one
        /// entry.
        /// </summary>
        private XElement GetElementAdditionalProductInformations()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + AdditionalProductInformations_Element_Name);
            for (int io = 0; io < AdditionalProductInformations.Count; io++)
            {
                element.Add(AdditionalProductInformations[io].GetElement("ProductInformation", true));
            }
            return element;
        }

        /// <summary>
        /// Called only when the block exists; every child element is mapped to one
        /// ProductInformation in document order.
        /// </summary>
        private static List<ProductInformation> GetInstanceProductInformations(XElement element)
        {
            List<ProductInformation> instances = new List<ProductInformation>();
            foreach (XElement e in element.Elements())
            {
                instances.Add(ProductInformation.GetInstance(e));
            }
            return instances;
        }

        /// <summary>
        /// Ports are written in list order; like the other list helpers, this needs a non-null
        /// list.
        /// </summary>
        private XElement GetElementCameraPortInfos()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + CameraPortInfos_Element_Name);
            for (int io = 0; io < CameraPortInfos.Count; io++)
            {
                element.Add(CameraPortInfos[io].GetElement());
            }
            return element;
        }

        /// <summary>
        /// Every child element becomes one port entry; an empty CameraPortInfos element gives an
        /// empty list.
        /// </summary>
        private static List<CameraPortInformation> GetInstanceCameraPortInfos(XElement element)
        {
            List<CameraPortInformation> instances = new List<CameraPortInformation>();
            foreach (XElement e in element.Elements())
            {
                instances.Add(CameraPortInformation.GetInstance(e));
            }
            return instances;
        }

        /// <summary>
        /// The default configuration is the ICM preset.
        /// </summary>
        public static EquipmentConfiguration GenDefault()
        {
            return GenDefaultICM();
        }

        /// <summary>
        /// Starts from the ICM preset and overrides parts in place. This depends on GenDefaultICM
        /// having created OperatingEnvironment, MotorsSpecification and OptionUnitsICM. The lens
        /// list is the whole CQV catalogue, which assigns no revolver positions here, with
        /// automatic lens detection switched on.
        /// </summary>
        public static EquipmentConfiguration GenDefaultCQV()
        {
            EquipmentConfiguration instance = GenDefaultICM();

            instance.ProductInformation = new ProductInformation
            {
                Name = "CellVoyager CQ",
                Manufacturer = "Welbetor",
                Model = "CQ",
                ModelType = "CQ",
                SerialNumber = "XXXX",
            };

            instance.ObjectiveLensAutomaticDetection = true;
            instance.ObjectiveLenses = GenDefaultCQVObjectiveLenses();
            instance.EmissionFilters = EmissionFilterList.GenDefaultCQ();
            // Replaces the ICM preset values for maximum temperature, XY stage resolution and Z
            // motor limit with the ones set here.
            instance.OperatingEnvironment.Temperature.Max = 30;
            instance.MotorsSpecification.XYStageResolution = 0.2M;
            instance.MotorsSpecification.ZMotorLimit = 31.7M;
            instance.OptionUnitsICM.IsPhaseLampUnit = false;
            instance.OptionUnitsICM.IsBrightFieldLampUnit = true;
            instance.OptionUnitsICM.IsTemperatureControlUnit = true;
            instance.OptionUnitsICM.IsGasMixer = true;
            // Goes through the backing field, which holds the same object as the OptionUnitsICM
            // property, so these two settings land on the same option unit block as the lines
            // above.
            instance.optionUnitsICM.IsHumidityControlUnit = true;
            instance.optionUnitsICM.IsUniformizer = false;
            return instance;
        }

        /// <summary>
        /// Keeps the ICM ProductInformation, so MachineType still reads ICM. The added "SS2000"
        /// product entry makes HandlingMachineType report SS2000, and OptionUnitsSC is added next
        /// to the ICM option units; on Save both blocks are written.
        /// </summary>
        public static EquipmentConfiguration GenDefaultSS2000()
        {
            EquipmentConfiguration instance = GenDefaultICM();
            instance.ObjectiveLenses = GenDefaultSS2000ObjectiveLenses();
            instance.OptionUnitsICM.IsPhaseLampUnit = false;
            instance.OptionUnitsICM.IsBrightFieldLampUnit = true;
            instance.OptionUnitsICM.IsTemperatureControlUnit = true;
            instance.OptionUnitsICM.IsGasMixer = true;
            instance.AdditionalProductInformations = GenDefaultSS2000AdditionalProductInformations();
            instance.OptionUnitsSC = OptionUnitsSC.GenDefault();
            instance.OperatingEnvironment.Temperature.Max = 30;
            return instance;
        }

        /// <summary>
        /// Sets every part that GetElement requires, so the result can be saved straight away.
        /// AdditionalProductInformations, OptionUnitsSC and OptionUnitsCV1000 stay null, and
        /// CreateTime is taken at the moment of the call.
        /// </summary>
        public static EquipmentConfiguration GenDefaultICM()
        {
            EquipmentConfiguration instance = new EquipmentConfiguration
            {
                StructVersion = Current_Version,
                FileInformation = new FileInformation
                {
                    Name = Element_Name,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"

                },
                ProductInformation = new ProductInformation
                {
                    Name = "Image Cytometer",
                    Manufacturer = "Welbetor",
                    Model = "ICM",
                    ModelType = "ICM",
                    SerialNumber = "XXXX",
                },
                LightSourceList = LightSourceList.GenDefaultICM(),
                EmissionFilters = EmissionFilterList.GenDefaultICM(),
                PinholeDisks = GenDefaultICMPinholeDisks(),
                ObjectiveLenses = GenDefaultICMObjectiveLenses(),
                ObjectiveLensRevolverOptionList = ObjectiveLensRevolverOptionList.GenDefaultICM(),
                OptionUnitsICM = OptionUnitsICM.GenDefault(),
                CameraPortInfos = GenDefaultICMCameraPortInformation(),
                MotorsSpecification = MotorsSpecification.GenDefault_ICM(),
                OperatingEnvironment = new OperatingEnvironment()
            };
            return instance;
        }

        /// <summary>
        /// The ICM preset has a single pinhole disk; the same disk forms the only set returned by
        /// GetICMPinholeDisksSet.
        /// </summary>
        private static List<PinholeDisk> GenDefaultICMPinholeDisks()
        {
            List<PinholeDisk> instance = new List<PinholeDisk>();
            instance.Add(PinholeDisk.GenDefault_WidePhi50um());
            return instance;
        }

        /// <summary>
        /// Returns alternative pinhole disk sets, one list per allowed combination; for ICM there
        /// is exactly one set holding one disk.
        /// </summary>
        public static List<List<PinholeDisk>> GetICMPinholeDisksSet()
        {
            List<List<PinholeDisk>> resultList = new List<List<PinholeDisk>>();
            resultList.Add(new List<PinholeDisk>()
            {
                PinholeDisk.GenDefault_WidePhi50um()
            });
            return resultList;
        }


        /// <summary>
        /// The Model "SS2000" begins with EHandlingMachineType.SS2000's name, which is what lets
        /// HandlingMachineType recognise this entry.
        /// </summary>
        public static List<ProductInformation> GenDefaultSS2000AdditionalProductInformations()
        {
            ProductInformation info = new ProductInformation()
            {
                Name = "Single Cellome System",
                Manufacturer = "Welbetor",
                Model = "SS2000",
                ModelType = "SS2000",
                SerialNumber = "XXXX",
            };
            List<ProductInformation> list = new List<ProductInformation>()
            {
                info
            };
            return list;
        }

        /// <summary>
        /// Revolver positions are numbered from 1 in insertion order, so the five lenses get
        /// positions 1 to 5 in the order they are added.
        /// </summary>
        public static List<ObjectiveLens> GenDefaultICMObjectiveLenses()
        {
            List<ObjectiveLens> instance = new List<ObjectiveLens>();
            instance.Add(ObjectiveLens.GenDefault_PLAPON2X());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO4X());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO10X2());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO20X());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO40X2());
            for (int io = 0; io < instance.Count; io++)
            {
                instance[io].RevolverPosition = io + 1;
            }
            return instance;
        }

        /// <summary>
        /// This is a catalogue of selectable lenses, not an installed set, so no revolver positions
        /// are assigned. Each call builds new lens objects, so callers may change them without
        /// affecting other lists.
        /// </summary>
        /// <summary>The plain list of all objective lenses (005 TargetEquipmentInfo falls back to it): the ICM one.</summary>
        public static List<ObjectiveLens> GetAllObjectiveLenses()
        {
            return GetAllObjectiveLensesICM();
        }

        /// <summary>
        /// Lens catalogue of 14 entries for ICM; unlike the installed-lens presets, this method
        /// assigns no revolver positions.
        /// </summary>
        public static List<ObjectiveLens> GetAllObjectiveLensesICM()
        {
            List<ObjectiveLens> instance = new List<ObjectiveLens>();

            instance.Add(ObjectiveLens.GenDefault_PLAPON2X());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO4X());
            instance.Add(ObjectiveLens.GenDefault_UPLXAPO4X());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO10X2());
            instance.Add(ObjectiveLens.GenDefault_UPLXAPO10X());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO20X());
            instance.Add(ObjectiveLens.GenDefault_UPLXAPO20X());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO40X2());
            instance.Add(ObjectiveLens.GenDefault_UPLXAPO40X());
            instance.Add(ObjectiveLens.GenDefault_LUCPLFLN20X());
            instance.Add(ObjectiveLens.GenDefault_LUCPLFLN40X());
            instance.Add(ObjectiveLens.GenDefault_UPLFLN10X2PH());
            instance.Add(ObjectiveLens.GenDefault_LUCPLFLN20XPH());
            instance.Add(ObjectiveLens.GenDefault_UCPLFLN20X());

            return instance;
        }

        /// <summary>
        /// Positions follow insertion order rather than any sorting, so the first lens added gets 1
        /// and the last of the four gets 4.
        /// </summary>
        public static List<ObjectiveLens> GenDefaultSS2000ObjectiveLenses()
        {
            List<ObjectiveLens> instance = new List<ObjectiveLens>();
            instance.Add(ObjectiveLens.GenDefault_UPLXAPO10X());
            instance.Add(ObjectiveLens.GenDefault_UPLXAPO40X());
            instance.Add(ObjectiveLens.GenDefault_UPLXAPO4X());
            instance.Add(ObjectiveLens.GenDefault_UPLXAPO20X());
            for (int io = 0; io < instance.Count; io++)
            {
                instance[io].RevolverPosition = io + 1;
            }
            return instance;
        }

        /// <summary>
        /// Catalogue of 11 lenses for SS2000; no revolver positions are assigned here.
        /// </summary>
        public static List<ObjectiveLens> GetAllObjectiveLensesSS2000()
        {
            List<ObjectiveLens> instance = new List<ObjectiveLens>();

            instance.Add(ObjectiveLens.GenDefault_UPLXAPO4X());
            instance.Add(ObjectiveLens.GenDefault_UPLXAPO10X());
            instance.Add(ObjectiveLens.GenDefault_UPLXAPO20X());
            instance.Add(ObjectiveLens.GenDefault_UPLXAPO40X());
            instance.Add(ObjectiveLens.GenDefault_LUCPLFLN20X());
            instance.Add(ObjectiveLens.GenDefault_LUCPLFLN40X());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO10X2());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO4X());
            instance.Add(ObjectiveLens.GenDefault_UCPLFLN20X());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO20X());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO40X2());

            return instance;
        }

        /// <summary>
        /// The CQV preset installs the whole CQV catalogue rather than a separate subset, so every
        /// catalogue lens counts as installed.
        /// </summary>
        public static List<ObjectiveLens> GenDefaultCQVObjectiveLenses()
        {
            return GetAllObjectiveLensesCQV();
        }

        /// <summary>
        /// Catalogue of 11 lenses; no revolver positions are assigned in this method.
        /// </summary>
        public static List<ObjectiveLens> GetAllObjectiveLensesCQV()
        {
            List<ObjectiveLens> instance = new List<ObjectiveLens>();

            instance.Add(ObjectiveLens.GenDefault_PLAPON2X());
            instance.Add(ObjectiveLens.GenDefault_UPLXAPO4X());
            instance.Add(ObjectiveLens.GenDefault_UPLXAPO10X());
            instance.Add(ObjectiveLens.GenDefault_UPLXAPO20X());
            instance.Add(ObjectiveLens.GenDefault_UPLXAPO40X());
            instance.Add(ObjectiveLens.GenDefault_LUCPLFLN20X());
            instance.Add(ObjectiveLens.GenDefault_LUCPLFLN40X());
            instance.Add(ObjectiveLens.GenDefault_UPLFLN60X());
            instance.Add(ObjectiveLens.GenDefault_PAL20WYOK());
            instance.Add(ObjectiveLens.GenDefault_PAL40WYOK());
            instance.Add(ObjectiveLens.GenDefault_UPLSAP60XW());

            return instance;
        }
        /// <summary>
        /// One default camera port, built the same way as for CV1000.
        /// </summary>
        private static List<CameraPortInformation> GenDefaultICMCameraPortInformation()
        {
            List<CameraPortInformation> instance = new List<CameraPortInformation>();
            instance.Add(CameraPortInformation.GenDefault());
            return instance;
        }

        /// <summary>
        /// Built from scratch instead of from the ICM preset. OptionUnitsICM,
        /// ObjectiveLensRevolverOptionList and OperatingEnvironment stay null, so Save writes the
        /// CV1000 option units and no revolver or environment element. GetInstance later supplies
        /// the ICM revolver default.
        /// </summary>
        public static EquipmentConfiguration GenDefaultCV1000()
        {
            EquipmentConfiguration instance = new EquipmentConfiguration
            {
                StructVersion = Current_Version,
                FileInformation = new FileInformation
                {
                    Name = Element_Name,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
                ProductInformation = new ProductInformation
                {
                    Name = "Cell Voyager 1000",
                    Manufacturer = "Welbetor",
                    Model = "CV1000",
                    ModelType = "CV1000",
                    SerialNumber = "XXXX",
                },
                LightSourceList = LightSourceList.GenDefaultCV1000(),
                EmissionFilters = EmissionFilterList.GenDefaultCV1000(),
                PinholeDisks = GenDefaultCV1000PinholeDisks(),
                ObjectiveLenses = GenDefaultCV1000ObjectiveLenses(),
                OptionUnitsCV1000 = OptionUnitsCV1000.GenDefault(),
                CameraPortInfos = GenDefaultCV1000CameraPortInformation(),
                MotorsSpecification = MotorsSpecification.GenDefault_CV1000(),
            };
            return instance;
        }
        /// <summary>
        /// The three disks added here are the same combination as the first set in
        /// GetCV1000PinholeDisksSet.
        /// </summary>
        private static List<PinholeDisk> GenDefaultCV1000PinholeDisks()
        {
            List<PinholeDisk> instance = new List<PinholeDisk>();
            instance.Add(PinholeDisk.GenDefault_Phi25um());
            instance.Add(PinholeDisk.GenDefault_Phi50um());
            instance.Add(PinholeDisk.GenDefault_Through());
            return instance;
        }

        /// <summary>
        /// Three alternative sets: all three disks, or either of the first two disks alone. The
        /// first set matches the preset built by GenDefaultCV1000PinholeDisks.
        /// </summary>
        public static List<List<PinholeDisk>> GetCV1000PinholeDisksSet()
        {
            List<List<PinholeDisk>> resultList = new List<List<PinholeDisk>>();
            resultList.Add(new List<PinholeDisk>()
            {
                PinholeDisk.GenDefault_Phi25um(),
                PinholeDisk.GenDefault_Phi50um(),
                PinholeDisk.GenDefault_Through()
            });
            resultList.Add(new List<PinholeDisk>()
            {
                PinholeDisk.GenDefault_Phi25um(),
            });
            resultList.Add(new List<PinholeDisk>()
            {
                PinholeDisk.GenDefault_Phi50um(),
            });
            return resultList;
        }

        /// <summary>
        /// The six lenses get revolver positions 1 to 6 in the order they are added.
        /// </summary>
        public static List<ObjectiveLens> GenDefaultCV1000ObjectiveLenses()
        {
            List<ObjectiveLens> instance = new List<ObjectiveLens>();
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO10X2());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO20X());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO20XO());
            instance.Add(ObjectiveLens.GenDefault_UPLFLN40XO());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO40X2());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO60XO());
            for (int io = 0; io < instance.Count; io++)
            {
                instance[io].RevolverPosition = io + 1;
            }
            return instance;
        }

        /// <summary>
        /// Catalogue of 15 lenses for CV1000; no revolver positions are assigned here.
        /// </summary>
        public static List<ObjectiveLens> GetAllObjectiveLensesCV1000()
        {
            List<ObjectiveLens> instance = new List<ObjectiveLens>();

            instance.Add(ObjectiveLens.GenDefault_UPLSAPO4X());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO10X2());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO20X());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO40X2());
            instance.Add(ObjectiveLens.GenDefault_LUCPLFLN20X());
            instance.Add(ObjectiveLens.GenDefault_LUCPLFLN40X());
            instance.Add(ObjectiveLens.GenDefault_UPLFLN10X2PH());
            instance.Add(ObjectiveLens.GenDefault_UPLFLN20X2PH());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO20XO());
            instance.Add(ObjectiveLens.GenDefault_UPLFLN40XO());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO60XO());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO100XO());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO60XW());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO30XS());
            instance.Add(ObjectiveLens.GenDefault_UPLSAPO60XS());

            return instance;
        }

        /// <summary>
        /// Gives CV1000 a single default camera port, the same as the ICM preset.
        /// </summary>
        private static List<CameraPortInformation> GenDefaultCV1000CameraPortInformation()
        {
            List<CameraPortInformation> instance = new List<CameraPortInformation>();
            instance.Add(CameraPortInformation.GenDefault());
            return instance;
        }
    }
}
