/*
 * Models an instrument's equipment configuration document: file and product metadata, light
 * sources, emission filters, pinhole disks, objective lenses, option units, camera ports and motor
 * specifications. It maps all of this to and from one XML root element. Load parses a file through
 * ICMSchemaUtil and hands the root to GetInstance, which fills each property from its named child;
 * Save and GetElement reverse that by writing the children in a fixed order. The list-valued parts
 * go through paired private helpers that wrap or unwrap a container element. Static factories
 * build default configurations for ICM and CV1000 machines, plus the catalogues of lenses and
 * pinhole disk sets for each.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Class for Equipment Configuration.
    /// </summary>
    [Serializable]
    public class EquipmentConfiguration
    {
        /// <summary>
        /// Struct version.
        /// </summary>
        public const string Struct_Version = "1.0";

        /// <summary>
        /// Latest version.
        /// </summary>
        public const string Current_Version = "1.0";

        /// <summary>
        /// File Element Name.
        /// </summary>
        public const string Element_Name = "EquipmentConfiguration";

        /// <summary>
        /// PinholeDisks Element Name.
        /// </summary>
        public const string PinholeDisks_Element_Name = "PinholeDisks";

        /// <summary>
        /// ObjectiveLenses Element Name.
        /// </summary>
        public const string ObjectiveLenses_Element_Name = "ObjectiveLenses";

        /// <summary>
        /// CameraPortInfos Element Name.
        /// </summary>
        public const string CameraPortInfos_Element_Name = "CameraPortInfos";

        /// <summary>
        /// A name of the XML file.
        /// </summary>
        public const string File_Name = "EquipmentConfiguration.xml";

        /// <summary>
        /// Version of the document structure. The constructor sets it to Struct_Version, but
        /// loading replaces it with whatever the StructVersion attribute holds, which is null when
        /// the attribute is absent.
        /// </summary>
        private string structVersion;

        private FileInformation fileInformation;

        private ProductInformation productInformation;

        private LightSourceList lightSourceList;

        private EmissionFilterList emissionFilters;

        private List<PinholeDisk> pinholeDisks;

        private List<ObjectiveLens> objectiveLenses;

        /// <summary>
        /// On save, only one of optionUnitsICM and optionUnitsCV1000 is written, and the ICM one is
        /// chosen when both are set. Loading fills whichever of the two elements is present.
        /// </summary>
        private OptionUnitsICM optionUnitsICM;

        private OptionUnitsCV1000 optionUnitsCV1000;

        private List<CameraPortInformation> cameraPortInfos;

        private MotorsSpecification motorsSpecification;

        /// <summary>
        /// Initialize new instance.
        /// </summary>
        public EquipmentConfiguration()
        {
            this.StructVersion = Struct_Version;
        }

        /// <summary>
        /// Struct Version
        /// </summary>
        public string StructVersion
        {
            get { return structVersion; }
            set { structVersion = value; }
        }

        /// <summary>
        /// FileInformation.
        /// </summary>
        public FileInformation FileInformation
        {
            get { return fileInformation; }
            set { fileInformation = value; }
        }

        /// <summary>
        /// ProductInformation.
        /// </summary>
        public ProductInformation ProductInformation
        {
            get { return productInformation; }
            set { productInformation = value; }
        }

        /// <summary>
        /// LightSourceList.
        /// </summary>
        public LightSourceList LightSourceList
        {
            get { return lightSourceList; }
            set { lightSourceList = value; }
        }

        /// <summary>
        /// EmissionFilters.
        /// </summary>
        public EmissionFilterList EmissionFilters
        {
            get { return emissionFilters; }
            set { emissionFilters = value; }
        }

        /// <summary>
        /// PinholeDisks.
        /// </summary>
        public List<PinholeDisk> PinholeDisks
        {
            get { return pinholeDisks; }
            set { pinholeDisks = value; }
        }

        /// <summary>
        /// ObjectiveLenses.
        /// </summary>
        public List<ObjectiveLens> ObjectiveLenses
        {
            get { return objectiveLenses; }
            set { objectiveLenses = value; }
        }

        /// <summary>
        /// OptionUnitsICM.
        /// </summary>
        public OptionUnitsICM OptionUnitsICM
        {
            get { return optionUnitsICM; }
            set { optionUnitsICM = value; }
        }

        /// <summary>
        /// OptionUnitsCV1000.
        /// </summary>
        public OptionUnitsCV1000 OptionUnitsCV1000
        {
            get { return optionUnitsCV1000; }
            set { optionUnitsCV1000 = value; }
        }

        /// <summary>
        /// CameraPortInfos.
        /// </summary>
        public List<CameraPortInformation> CameraPortInfos
        {
            get { return cameraPortInfos; }
            set { cameraPortInfos = value; }
        }

        /// <summary>
        /// MotorsSpecification.
        /// </summary>
        public MotorsSpecification MotorsSpecification
        {
            get { return motorsSpecification; }
            set { motorsSpecification = value; }
        }

        /// <summary>
        /// Machine type.
        /// </summary>
        public EMachineType MachineType
        {
            get
            {
                // Decides by prefix of ProductInformation.Model: a model of "ICM", or any text
                // starting with "ICM", gives ICM. Every other model, such as "CV1000", gives
                // CV1000. ProductInformation must be set before this property is read.
                if (this.ProductInformation.Model.StartsWith(EMachineType.ICM.ToString()))
                {
                    return EMachineType.ICM;
                }
                else
                {
                    return EMachineType.CV1000;
                }
            }
        }

        /// <summary>
        /// Read EquipmentConfiguration from file.
        /// </summary>
        /// <param name="path">file path.</param>
        /// <returns>EquipmentConfiguration.</returns>
        public static EquipmentConfiguration Load(string path)
        {
            // ICMSchemaUtil.Load only produces the root XElement; all mapping to properties
            // happens in GetInstance.
            XElement root = ICMSchemaUtil.Load(path);
            return GetInstance(root);
        }

        /// <summary>
        /// Write EquipmentConfiguration to file.
        /// </summary>
        /// <param name="path">File path</param>
        public void Save(string path)
        {
            // The whole tree is rebuilt from the current properties on every call, so what is
            // saved is the object's state at this moment.
            ICMSchemaUtil.Save(path, this.GetElement());
        }

        /// <summary>
        /// Create instance from XElement.
        /// </summary>
        /// <param name="element">XElement.</param>
        /// <returns>EquipmentConfiguration.</returns>
        public static EquipmentConfiguration GetInstance(XElement element)
        {
            var ret = new EquipmentConfiguration();
            // The shared schema namespace from ICMSchemaUtil qualifies every element and attribute
            // name used while reading.
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// Get XElement of this instance.
        /// </summary>
        /// <returns>XElement.</returns>
        public XElement GetElement()
        {
            XNamespace ns = (XNamespace)ICMSchemaUtil.NS;
            var ret = new XElement(ns + EquipmentConfiguration.Element_Name);
            this.SetValuesToXElement(ret, ns);
            return ret;
        }

        private void SetValuesToXElement(XElement element, XNamespace ns)
        {
            // Children are added in a fixed order, but reading looks each one up by name rather
            // than by position.
            element.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            // Apart from the option units, every part is used without a null check.
            // FileInformation, ProductInformation, LightSourceList, EmissionFilters, PinholeDisks,
            // ObjectiveLenses, CameraPortInfos and MotorsSpecification must all be set before
            // writing.
            element.Add(this.FileInformation.GetElement("FileInformation"));
            element.Add(this.ProductInformation.GetElement("ProductInformation", true));
            element.Add(this.LightSourceList.GetElement());
            element.Add(this.EmissionFilters.GetElement());
            element.Add(this.GetElementPinholeDisks());
            element.Add(this.GetElementObjectiveLenses());
            // At most one option-units element is emitted. When both properties are set, the
            // CV1000 one is left out of the output; when neither is set, none is written.
            if (this.OptionUnitsICM != null)
            {
                element.Add(this.OptionUnitsICM.GetElement());
            }
            else if (this.OptionUnitsCV1000 != null)
            {
                element.Add(this.OptionUnitsCV1000.GetElement());
            }
            element.Add(this.GetElementCameraPortInfos());
            element.Add(this.MotorsSpecification.GetElement());
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The string conversion yields null for a missing attribute instead of throwing, so
            // StructVersion can come back null.
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            // Element returns the first child with the given name, or null if there is none. What
            // each GetInstance does with a null argument is decided by that type.
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            this.ProductInformation = ProductInformation.GetInstance(element.Element(ns + "ProductInformation"));
            this.LightSourceList = LightSourceList.GetInstance(element.Element(ns + "LightSourceList"));
            this.EmissionFilters = EmissionFilterList.GetInstance(element.Element(ns + "EmissionFilters"));
            // The list helpers call Elements() on the container. A missing PinholeDisks,
            // ObjectiveLenses or CameraPortInfos container therefore ends the load with a
            // NullReferenceException, while an empty container gives an empty list.
            this.PinholeDisks = GetInstancePinholeDisks(element.Element(ns + PinholeDisks_Element_Name));
            this.ObjectiveLenses = GetInstanceObjectiveLenses(element.Element(ns + ObjectiveLenses_Element_Name));
            XElement optionUnitsICMXE = element.Element(ns + "OptionUnitsICM");
            // The option units are optional, and a missing element leaves its property null. If a
            // document carries both elements, both properties are filled, although GetElement
            // writes only the ICM one back.
            if (optionUnitsICMXE != null)
            {
                this.OptionUnitsICM = OptionUnitsICM.GetInstance(optionUnitsICMXE);
            }
            XElement optionUnitsCV1000XE = element.Element(ns + "OptionUnitsCV1000");
            if (optionUnitsCV1000XE != null)
            {
                this.OptionUnitsCV1000 = OptionUnitsCV1000.GetInstance(optionUnitsCV1000XE);
            }
            this.CameraPortInfos = GetInstanceCameraPortInfos(element.Element(ns + CameraPortInfos_Element_Name));
            this.MotorsSpecification = MotorsSpecification.GetInstance(element.Element(ns + "MotorsSpecification"));
        }

        /// <summary>
        /// Wraps each disk's element in a PinholeDisks container, in list order, which is the shape
        /// GetInstancePinholeDisks reads back.
        /// </summary>
        private XElement GetElementPinholeDisks()
        {
            XNamespace ns = (XNamespace)ICMSchemaUtil.NS;
            var ret = new XElement(ns + PinholeDisks_Element_Name);
            for (var i = 0; i < this.PinholeDisks.Count; i++)
            {
                ret.Add(this.PinholeDisks[i].GetElement());
            }
            return ret;
        }

        /// <summary>
        /// Every child of the container is parsed as a PinholeDisk, whatever its element name, and
        /// the list follows document order.
        /// </summary>
        private static List<PinholeDisk> GetInstancePinholeDisks(XElement element)
        {
            var ret = new List<PinholeDisk>();
            foreach (XElement item in element.Elements())
            {
                ret.Add(PinholeDisk.GetInstance(item));
            }
            return ret;
        }

        /// <summary>
        /// Same container pattern as the pinhole disks, applied to the objective lenses in list
        /// order.
        /// </summary>
        private XElement GetElementObjectiveLenses()
        {
            XNamespace ns = (XNamespace)ICMSchemaUtil.NS;
            var ret = new XElement(ns + ObjectiveLenses_Element_Name);
            for (var i = 0; i < this.ObjectiveLenses.Count; i++)
            {
                ret.Add(this.ObjectiveLenses[i].GetElement());
            }
            return ret;
        }

        /// <summary>
        /// Like the pinhole disk reader, this parses every child as an ObjectiveLens without
        /// checking its name.
        /// </summary>
        private static List<ObjectiveLens> GetInstanceObjectiveLenses(XElement element)
        {
            var ret = new List<ObjectiveLens>();
            foreach (XElement item in element.Elements())
            {
                ret.Add(ObjectiveLens.GetInstance(item));
            }
            return ret;
        }

        /// <summary>
        /// Same container pattern, applied to the camera port entries.
        /// </summary>
        private XElement GetElementCameraPortInfos()
        {
            XNamespace ns = (XNamespace)ICMSchemaUtil.NS;
            var ret = new XElement(ns + CameraPortInfos_Element_Name);
            for (var i = 0; i < this.CameraPortInfos.Count; i++)
            {
                ret.Add(this.CameraPortInfos[i].GetElement());
            }
            return ret;
        }

        /// <summary>
        /// Every child of CameraPortInfos becomes a CameraPortInformation, in document order.
        /// </summary>
        private static List<CameraPortInformation> GetInstanceCameraPortInfos(XElement element)
        {
            var ret = new List<CameraPortInformation>();
            foreach (XElement item in element.Elements())
            {
                ret.Add(CameraPortInformation.GetInstance(item));
            }
            return ret;
        }

        /// <summary>
        /// Generate default instance.
        /// </summary>
        /// <returns>EquipmentConfiguration.</returns>
        public static EquipmentConfiguration GenDefault()
        {
            // The generic default is the ICM configuration; a CV1000 default needs
            // GenDefaultCV1000.
            return GenDefaultICM();
        }

        /// <summary>
        /// Generate default instance for ICM.
        /// </summary>
        /// <returns>EquipmentConfiguration.</returns>
        public static EquipmentConfiguration GenDefaultICM()
        {
            var ret = new EquipmentConfiguration();

            ret.StructVersion = Struct_Version;

            ret.FileInformation = new FileInformation();
            ret.FileInformation.Name = EquipmentConfiguration.Element_Name;
            ret.FileInformation.Version = EquipmentConfiguration.Current_Version;
            // CreateTime comes from the clock when the default is built, so defaults created at
            // different moments differ in this field.
            ret.FileInformation.CreateTime = DateTimeOffset.Now;
            ret.FileInformation.CreateUser = "Welbetor";
            
            ret.ProductInformation = new ProductInformation();
            ret.ProductInformation.Name = "Image Cytometer";
            ret.ProductInformation.Manufacturer = "Welbetor";
            ret.ProductInformation.Model = "ICM";
            ret.ProductInformation.ModelType = "ICM";
            ret.ProductInformation.SerialNumber = "XXXX";

            // Each part comes from its own ICM-specific factory, and every property GetElement
            // dereferences is assigned. OptionUnitsCV1000 stays null.
            ret.LightSourceList = LightSourceList.GenDefaultICM();
            ret.EmissionFilters = EmissionFilterList.GenDefaultICM();

            ret.PinholeDisks = GenDefaultICMPinholeDisks();
            ret.ObjectiveLenses = GenDefaultICMObjectiveLenses();

            // Setting only OptionUnitsICM makes GetElement emit the ICM option element.
            ret.OptionUnitsICM = OptionUnitsICM.GenDefault();

            ret.CameraPortInfos = GenDefaultICMCameraPortInformation();

            ret.MotorsSpecification = MotorsSpecification.GenDefault_ICM();

            return ret;
        }

        /// <summary>
        /// ICM defaults carry a single pinhole disk, built fresh on each call.
        /// </summary>
        private static List<PinholeDisk> GenDefaultICMPinholeDisks()
        {
            return new List<PinholeDisk>
            {
                PinholeDisk.GenDefault_WidePhi50um(),
            };
        }

        /// <summary>
        /// Returns a list of pinhole disk lists. For ICM it holds one inner list, containing the
        /// same disk that the default configuration uses, and new instances are built on every
        /// call.
        /// </summary>
        public static List<List<PinholeDisk>> GetICMPinholeDisksSet()
        {
            return new List<List<PinholeDisk>>
            {
                new List<PinholeDisk>
                {
                    PinholeDisk.GenDefault_WidePhi50um(),
                } ,
            };
        }

        public static List<ObjectiveLens> GenDefaultICMObjectiveLenses()
        {
            var ret = new List<ObjectiveLens>
            {
                ObjectiveLens.GenDefault_PLAPON2X(),
                ObjectiveLens.GenDefault_UPLSAPO4X(),
                ObjectiveLens.GenDefault_UPLSAPO10X2(),
                ObjectiveLens.GenDefault_UPLSAPO20X(),
                ObjectiveLens.GenDefault_UPLSAPO40X2(),
            };
            // Revolver positions are numbered from 1 in list order, so PLAPON2X gets 1 and
            // UPLSAPO40X2 gets 5. Reordering the initializer changes the positions.
            for (var i = 0; i < ret.Count; i++)
            {
                ret[i].RevolverPosition = (i + 1);
            }
            return ret;
        }

        /// <summary>
        /// Unlike GenDefaultICMObjectiveLenses, this list of ten lenses assigns no revolver
        /// positions, so each lens keeps whatever its factory gave it.
        /// </summary>
        public static List<ObjectiveLens> GetAllObjectiveLensesICM()
        {
            return new List<ObjectiveLens>
            {
                ObjectiveLens.GenDefault_PLAPON2X(),
                ObjectiveLens.GenDefault_UPLSAPO4X(),
                ObjectiveLens.GenDefault_UPLSAPO10X2(),
                ObjectiveLens.GenDefault_UPLSAPO20X(),
                ObjectiveLens.GenDefault_UPLSAPO40X2(),
                ObjectiveLens.GenDefault_LUCPLFLN20X(),
                ObjectiveLens.GenDefault_LUCPLFLN40X(),
                ObjectiveLens.GenDefault_UPLFLN10X2PH(),
                ObjectiveLens.GenDefault_LUCPLFLN20XPH(),
                ObjectiveLens.GenDefault_UCPLFLN20X(),
            };
        }

        /// <summary>
        /// ICM defaults have one camera port, built by CameraPortInformation.GenDefault.
        /// </summary>
        private static List<CameraPortInformation> GenDefaultICMCameraPortInformation()
        {
            return new List<CameraPortInformation>
            {
                CameraPortInformation.GenDefault(),
            };
        }

        /// <summary>
        /// Generate default instance for CV1000.
        /// </summary>
        /// <returns>EquipmentConfiguration.</returns>
        public static EquipmentConfiguration GenDefaultCV1000()
        {
            // Mirrors GenDefaultICM with CV1000 factories. It sets OptionUnitsCV1000 instead of
            // OptionUnitsICM, so the saved file carries the CV1000 option element.
            var ret = new EquipmentConfiguration();

            ret.StructVersion = Struct_Version;

            ret.FileInformation = new FileInformation();
            ret.FileInformation.Name = EquipmentConfiguration.Element_Name;
            ret.FileInformation.Version = EquipmentConfiguration.Current_Version;
            ret.FileInformation.CreateTime = DateTimeOffset.Now;
            ret.FileInformation.CreateUser = "Welbetor";

            ret.ProductInformation = new ProductInformation();
            ret.ProductInformation.Name = "Cell Voyager 1000";
            ret.ProductInformation.Manufacturer = "Welbetor";
            // A Model of "CV1000" does not start with "ICM", so MachineType reports CV1000 for
            // this default.
            ret.ProductInformation.Model = "CV1000";
            ret.ProductInformation.ModelType = "CV1000";
            ret.ProductInformation.SerialNumber = "XXXX";

            ret.LightSourceList = LightSourceList.GenDefaultCV1000();
            ret.EmissionFilters = EmissionFilterList.GenDefaultCV1000();

            // CV1000 defaults list three pinhole disks, in the order Phi25um, Phi50um, Through.
            ret.PinholeDisks = GenDefaultCV1000PinholeDisks();
            ret.ObjectiveLenses = GenDefaultCV1000ObjectiveLenses();

            ret.OptionUnitsCV1000 = OptionUnitsCV1000.GenDefault();

            ret.CameraPortInfos = GenDefaultCV1000CameraPortInformation();

            ret.MotorsSpecification = MotorsSpecification.GenDefault_CV1000();

            return ret;
        }

        private static List<PinholeDisk> GenDefaultCV1000PinholeDisks()
        {
            return new List<PinholeDisk>
            {
                PinholeDisk.GenDefault_Phi25um(),
                PinholeDisk.GenDefault_Phi50um(),
                PinholeDisk.GenDefault_Through(),
            };
        }

        /// <summary>
        /// Returns three combinations: all three disks, Phi25um alone, and Phi50um alone. The first
        /// matches GenDefaultCV1000PinholeDisks.
        /// </summary>
        public static List<List<PinholeDisk>> GetCV1000PinholeDisksSet()
        {
            return new List<List<PinholeDisk>>
            {
                new List<PinholeDisk>
                {
                    PinholeDisk.GenDefault_Phi25um(),
                    PinholeDisk.GenDefault_Phi50um(),
                    PinholeDisk.GenDefault_Through(),
                },
                new List<PinholeDisk>
                {
                    PinholeDisk.GenDefault_Phi25um(),
                } ,
                new List<PinholeDisk>
                {
                    PinholeDisk.GenDefault_Phi50um(),
                },
            };
        }

        public static List<ObjectiveLens> GenDefaultCV1000ObjectiveLenses()
        {
            var ret = new List<ObjectiveLens>
            {
                ObjectiveLens.GenDefault_UPLSAPO10X2(),
                ObjectiveLens.GenDefault_UPLSAPO20X(),
                ObjectiveLens.GenDefault_UPLSAPO20XO(),
                ObjectiveLens.GenDefault_UPLFLN40XO(),
                ObjectiveLens.GenDefault_UPLSAPO40X2(),
                ObjectiveLens.GenDefault_UPLSAPO60XO(),
            };
            // Positions 1 to 6 follow list order, from UPLSAPO10X2 at 1 to UPLSAPO60XO at 6.
            for (var i = 0; i < ret.Count; i++)
            {
                ret[i].RevolverPosition = (i + 1);
            }
            return ret;
        }

        /// <summary>
        /// Fifteen lenses, with no revolver positions assigned here, so positions are whatever each
        /// factory sets.
        /// </summary>
        public static List<ObjectiveLens> GetAllObjectiveLensesCV1000()
        {
            return new List<ObjectiveLens>
            {
                ObjectiveLens.GenDefault_UPLSAPO4X(),
                ObjectiveLens.GenDefault_UPLSAPO10X2(),
                ObjectiveLens.GenDefault_UPLSAPO20X(),
                ObjectiveLens.GenDefault_UPLSAPO40X2(),
                ObjectiveLens.GenDefault_LUCPLFLN20X(),
                ObjectiveLens.GenDefault_LUCPLFLN40X(),
                ObjectiveLens.GenDefault_UPLFLN10X2PH(),
                ObjectiveLens.GenDefault_UPLFLN20X2PH(),
                ObjectiveLens.GenDefault_UPLSAPO20XO(),
                ObjectiveLens.GenDefault_UPLFLN40XO(),
                ObjectiveLens.GenDefault_UPLSAPO60XO(),
                ObjectiveLens.GenDefault_UPLSAPO100XO(),
                ObjectiveLens.GenDefault_UPLSAPO60XW(),
                ObjectiveLens.GenDefault_UPLSAPO30XS(),
                ObjectiveLens.GenDefault_UPLSAPO60XS()
            };
        }

        /// <summary>
        /// CV1000 defaults also have one camera port from CameraPortInformation.GenDefault.
        /// </summary>
        private static List<CameraPortInformation> GenDefaultCV1000CameraPortInformation()
        {
            return new List<CameraPortInformation>
            {
                CameraPortInformation.GenDefault(),
            };
        }


    }
}
