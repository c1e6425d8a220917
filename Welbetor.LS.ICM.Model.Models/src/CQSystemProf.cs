/*
 * Holds one machine's system profile: host, operating system, memory, product and stage-center
 * values as plain mutable properties, plus two lists of firmware query items. The constructor uses
 * the machine type to choose which pair of lists to build. Each initializer replaces both lists
 * together, so the version list and the query list always come from the same set. This class never
 * fills in any scalar value; each keeps its default (null, 0, false or DateTime.MinValue) until a
 * caller sets it. Callers can later replace or clear either list through its setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Being serializable, the object's serialized form is made of its private fields, including
    /// both query lists, so renaming or retyping a field changes what is written and read.
    /// </summary>
    [Serializable()]
    public class CQSystemProf
    {
        /// <summary>
        /// Labelled firmware entries: each carries a Type group (CPUVer, BuildTime, Revision or
        /// Type) and a Description, unlike the entries in firmQueryItems.
        /// </summary>
        private List<FirmQueryItem> firmVersions;
        /// <summary>
        /// Unlabelled query entries, each built from only a query string and a second argument; the
        /// short set also uses a constructor overload that takes a list of MotorID values.
        /// </summary>
        private List<FirmQueryItem> firmQueryItems;

        #region Fields

        private string company;
        private string product_name;
        private string product_id;
        private string serial_number;
        private string soft_ver;
        private string firm_ver;
        private string computer_name;
        private string disk_free;
        private string os_ver;
        private string os_product_name;
        private string os_release_id;
        private int processor_count;
        private string framework_ver;

        private string powerontime;
        private bool is_64bit_os;
        private bool is_64bit_process;
        private string user_name;
        private string user_domain_name;
        private double workingset_mb;
        private double total_physicalmem_mb;
        private double avail_physicalmem_mb;
        private int stage_center_x_pulse;
        private int stage_center_y_pulse;
        /// <summary>
        /// Stays DateTime.MinValue until a caller assigns it; nothing in this class stamps the
        /// creation time.
        /// </summary>
        private DateTime created;
        private EEcquipmentStatus equipment_status;

        #endregion Fields

        /// <summary>
        /// CQ1 (the ICM) gets the shorter query set; every other machine type gets the extended set
        /// with per-motor pulse positions.
        /// </summary>
        public CQSystemProf(EMachineType machineType)
        {
            // This is an exact enum comparison, so every value other than ICM selects the extended
            // set, not only one particular machine type.
            if (machineType == EMachineType.ICM)
                InitializeCQFirmQuery();
            else
                InitializeFirmQuery();

        }

        /// <summary>
        /// Without a machine type the object gets the same short set as the ICM path.
        /// </summary>
        public CQSystemProf()
        {
            InitializeCQFirmQuery();
        }

        #region Properties

        /// <summary>
        /// Every property is a plain pass-through with no validation or change notification, so any
        /// value, including null or a negative count, is stored as given.
        /// </summary>
        public string Company
        {
            get { return company; }
            set { company = value; }
        }

        public string ProductName
        {
            get { return product_name; }
            set { product_name = value; }
        }

        public string ProductID
        {
            get { return product_id; }
            set { product_id = value; }
        }

        public string SerialNumber
        {
            get { return serial_number; }
            set { serial_number = value; }
        }

        public string SoftVersion
        {
            get { return soft_ver; }
            set { soft_ver = value; }
        }

        public string FirmVersion
        {
            get { return firm_ver; }
            set { firm_ver = value; }
        }

        public string ComputerName
        {
            get { return computer_name; }
            set { computer_name = value; }
        }

        public string DiskFree
        {
            get { return disk_free; }
            set { disk_free = value; }
        }

        public string OSVersion
        {
            get { return os_ver; }
            set { os_ver = value; }
        }

        public string OSProductName
        {
            get { return os_product_name; }
            set { os_product_name = value; }
        }

        public string OSReleaseId
        {
            get { return os_release_id; }
            set { os_release_id = value; }
        }

        public int ProcessorCount
        {
            get { return processor_count; }
            set { processor_count = value; }
        }

        public string FrameworkVer
        {
            get { return framework_ver; }
            set { framework_ver = value; }
        }

        public string ComputerPowerOnTime
        {
            get { return powerontime; }
            set { powerontime = value; }
        }

        public bool Is64BitOperatingSystem
        {
            get { return is_64bit_os; }
            set { is_64bit_os = value; }
        }

        public bool Is64BitProcess
        {
            get { return is_64bit_process; }
            set { is_64bit_process = value; }
        }

        public string UserName
        {
            get { return user_name; }
            set { user_name = value; }
        }

        public string UserDomainName
        {
            get { return user_domain_name; }
            set { user_domain_name = value; }
        }

        public double Workingset_mb
        {
            get { return workingset_mb; }
            set { workingset_mb = value; }
        }

        public double TotalPhysicalMem_mb
        {
            get { return total_physicalmem_mb; }
            set { total_physicalmem_mb = value; }
        }

        public double AvailPhysicalMem_mb
        {
            get { return avail_physicalmem_mb; }
            set { avail_physicalmem_mb = value; }
        }

        public int StageCenterX_pulse
        {
            get { return stage_center_x_pulse; }
            set { stage_center_x_pulse = value; }
        }

        public int StageCenterY_pulse
        {
            get { return stage_center_y_pulse; }
            set { stage_center_y_pulse = value; }
        }

        public DateTime Created
        {
            get { return created; }
            set { created = value; }
        }

        public EEcquipmentStatus EcquipmentStatus
        {
            get { return this.equipment_status; }
            set { this.equipment_status = value; }
        }

        /// <summary>
        /// Unlike the others this is an auto-property; nothing in this class reads or assigns it,
        /// so it is null until a caller sets it.
        /// </summary>
        public MeasurementContext MeasurementContext { get; set; }

        /// <summary>
        /// The setter replaces the whole list; assigning null leaves it null, because the
        /// initializers run only from the constructors.
        /// </summary>
        public List<FirmQueryItem> FirmVersions
        {
            get { return firmVersions; }
            set { firmVersions = value; }
        }

        public List<FirmQueryItem> FirmQueryItems
        {
            get { return firmQueryItems; }
            set { firmQueryItems = value; }
        }


        #endregion Properties

        #region Methods

        /// <summary>
        /// Extended set: 13 labelled version entries and 13 query entries. The query entries are
        /// six general ones followed by SYS_MOTORPOSPULSE for indexes 1 to 7. Each list keeps the
        /// order written here.
        /// </summary>
        private void InitializeFirmQuery()
        {
            this.firmVersions = new List<FirmQueryItem>()
            {
                new FirmQueryItem("SYS_VER", 1){ Type = "CPUVer", Description = "Master1 (Main)"},
                new FirmQueryItem("ST_VER", 2){ Type = "CPUVer", Description = "Slave1,2"},
                new FirmQueryItem("UB_VER", 1){ Type = "CPUVer", Description = "Master2 (Utility Box)"},
                new FirmQueryItem("SYS_BUILDTIME", 1){ Type = "BuildTime", Description = "Master1 (Main)"},
                new FirmQueryItem("UB_BUILDTIME", 1){ Type = "BuildTime", Description = "Master2 (Utility Box)"},
                new FirmQueryItem("SYS_BDREV", 1){ Type = "Revision", Description = "Main board "},
                new FirmQueryItem("AF_REV", 1){ Type = "Revision", Description = "Auto focus unit"},
                new FirmQueryItem("ZM_VER", 1){ Type = "Revision", Description = "Z Motor"},
                new FirmQueryItem("LC_VER", 1){ Type = "Revision", Description = "Lens Changer"},
                new FirmQueryItem("FW_VER", 1){ Type = "Revision", Description = "Filter Wheel"},
                new FirmQueryItem("TSH_VER", 1){ Type = "Revision", Description = "Top Stage Heater"},
                new FirmQueryItem("BC_LASERTYPE", 4){ Type = "Type", Description = "Laser Type"},
                new FirmQueryItem("AT_TYPE", 2){ Type = "Type", Description = "Attachment Type"},
            };

            // Each motor position is its own entry with the index written into the query string
            // after a comma, so covering another motor means adding another string line here.
            this.firmQueryItems = new List<FirmQueryItem>()
            {
                new FirmQueryItem("BC_CHECK", 4),
                new FirmQueryItem("BC_LASERTHRESHH", 4),
                new FirmQueryItem("BC_LASERTHRESHL", 4),
                new FirmQueryItem("SYS_MOTOREXIST", 7),
                new FirmQueryItem("SYS_MOTORINITPOS", 7),
                new FirmQueryItem("SYS_MOTORINITSPEED", 7),
                new FirmQueryItem("SYS_MOTORPOSPULSE,1", 7),
                new FirmQueryItem("SYS_MOTORPOSPULSE,2", 7),
                new FirmQueryItem("SYS_MOTORPOSPULSE,3", 7),
                new FirmQueryItem("SYS_MOTORPOSPULSE,4", 7),
                new FirmQueryItem("SYS_MOTORPOSPULSE,5", 7),
                new FirmQueryItem("SYS_MOTORPOSPULSE,6", 7),
                new FirmQueryItem("SYS_MOTORPOSPULSE,7", 7),
            };
        }

        /// <summary>
        /// Short set: 8 labelled version entries and 4 query entries. The version entries are a
        /// subset of the extended set, leaving out ST_VER and the ZM, LC, FW and TSH revisions. The
        /// query entries have no per-motor position queries.
        /// </summary>
        private void InitializeCQFirmQuery()
        {
            this.firmVersions = new List<FirmQueryItem>()
            {
                new FirmQueryItem("SYS_VER", 1){ Type = "CPUVer", Description = "Master1 (Main)"},
                new FirmQueryItem("UB_VER", 1){ Type = "CPUVer", Description = "Master2 (Utility Box)"},
                new FirmQueryItem("SYS_BUILDTIME", 1){ Type = "BuildTime", Description = "Master1 (Main)"},
                new FirmQueryItem("UB_BUILDTIME", 1){ Type = "BuildTime", Description = "Master2 (Utility Box)"},
                new FirmQueryItem("SYS_BDREV", 1){ Type = "Revision", Description = "Main board "},
                new FirmQueryItem("AF_REV", 1){ Type = "Revision", Description = "Auto focus unit"},
                new FirmQueryItem("BC_LASERTYPE", 4){ Type = "Type", Description = "Laser Type"},
                new FirmQueryItem("AT_TYPE", 2){ Type = "Type", Description = "Attachment Type"},
            };

            // SYS_MOTOREXIST here is given every value of the MotorID enum, cast to Enum, instead
            // of a number. Adding or removing a MotorID member therefore changes this query
            // without editing this list.
            this.firmQueryItems = new List<FirmQueryItem>()
            {
                new FirmQueryItem("BC_CHECK", 4),
                new FirmQueryItem("BC_LASERTHRESHH", 4),
                new FirmQueryItem("BC_LASERTHRESHL", 4),
                new FirmQueryItem("SYS_MOTOREXIST", Enum.GetValues(typeof(MotorID)).Cast<Enum>().ToList())
            };
        }

        #endregion Methods
    }
}
