/*
 * Defines serializable configuration records for hardware parts: a correction collar, a camera
 * port, optional units, pinhole disks, emission filters, a lamp with an optional shutter, and an
 * ND transmission filter. Each class reads and writes itself as an XElement whose name is its
 * Element_Name constant and whose attributes are qualified with ICMSchemaUtil.NS. Static
 * GetInstance creates an empty object and fills it through the private SetValuesFromXElement.
 * GetElement builds the matching element, so the attribute names in the two methods must stay
 * identical for a round trip to work. The GenDefault factories return preset instances, and Lamp
 * and CameraPortInformation nest child elements produced by other model types.
 */
using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.ImageProcessUnits.ImageAlgorithms;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Holds two decimal settings, Rotation and CoverGlassThickness, that are stored as attributes
    /// of a single element.
    /// </summary>
    [Serializable]
    public class CorrectionCollarPosition : ICloneable
    {
        public const string Element_Name = "CorrectionCollarPosition";

        private decimal rotation;
        private decimal coverGlassThickness;

        public decimal Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        public decimal CoverGlassThickness
        {
            get { return coverGlassThickness; }
            set { coverGlassThickness = value; }
        }

        /// <summary>
        /// Expects an element that carries both attributes. The namespace comes from
        /// ICMSchemaUtil.NS and is not taken from the element itself.
        /// </summary>
        public static CorrectionCollarPosition GetInstance(XElement element)
        {
            CorrectionCollarPosition correctionCollarPosition = new CorrectionCollarPosition();
            correctionCollarPosition.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return correctionCollarPosition;
        }

        /// <summary>
        /// LINQ to XML writes the decimals in invariant culture, so the output does not depend on
        /// the machine's locale.
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Rotation", Rotation);
            element.SetAttributeValue(ns + "CoverGlassThickness", CoverGlassThickness);
            return element;
        }

        /// <summary>
        /// The explicit decimal cast of XAttribute throws if the attribute is absent, so both
        /// attributes are required on read.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            Rotation = (decimal)element.Attribute(ns + "Rotation");
            CoverGlassThickness = (decimal)element.Attribute(ns + "CoverGlassThickness");
        }

        /// <summary>
        /// Every field is a decimal value, so the shallow MemberwiseClone copy is fully independent
        /// of the source.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone() as CorrectionCollarPosition;
        }
    }

    /// <summary>
    /// Describes one camera port: its number, the CameraParameter child element, and the connection
    /// info that is exposed both as an object and as a string key.
    /// </summary>
    [Serializable]
    public class CameraPortInformation
    {
        public const string Element_Name = "CameraPortInformation";
        public static readonly string PORT_NAME = "Port";
        public static readonly char CAM_PRM_KEY_SPLITTER = ',';

        private int number = 0;
        private CameraParameter cameraParameter = null;
        /// <summary>
        /// Initialised to a new instance so that CameraParameterKey and SimpleCameraParameterKey
        /// can be read on a freshly constructed object.
        /// </summary>
        private CameraConnectionInfo cameraConnectionInfo = new CameraConnectionInfo();

        public int Number
        {
            get { return number; }
            set { number = value; }
        }

        public CameraParameter CameraParameter
        {
            get { return cameraParameter; }
            set { cameraParameter = value; }
        }

        /// <summary>
        /// The getter formats the current connection info as a key string. The setter replaces the
        /// whole connection info with the result of CameraConnectionInfo.Parse, so the object and
        /// the key always describe the same state.
        /// </summary>
        public string CameraParameterKey
        {
            get { return cameraConnectionInfo.GetCameraParameterKey(); }
            set { cameraConnectionInfo = CameraConnectionInfo.Parse(value); }
        }

        /// <summary>
        /// XmlSerializer skips the object form. It round-trips the connection through the
        /// CameraParameterKey string instead.
        /// </summary>
        [XmlIgnore]
        public CameraConnectionInfo CameraConnectionInfo
        {
            get { return cameraConnectionInfo; }
            set { this.cameraConnectionInfo = value; }
        }

        public string SimpleCameraParameterKey
        {
            get { return cameraConnectionInfo.GetSimpleCameraParameterKey(); }
        }

        public static CameraPortInformation GetInstance(XElement element)
        {
            CameraPortInformation cameraPortInformation = new CameraPortInformation();
            cameraPortInformation.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return cameraPortInformation;
        }

        /// <summary>
        /// CameraParameter must be set before this call because its element is always added. The
        /// field starts as null, and only GenDefault or GetInstance fill it.
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            var elmCameraPortInformation = new XElement(ns + Element_Name);

            elmCameraPortInformation.SetAttributeValue(ns + "Number", Number);
            elmCameraPortInformation.SetAttributeValue(ns + "CameraParameterKey", CameraParameterKey);

            elmCameraPortInformation.Add(CameraParameter.GetElement(ns));

            return elmCameraPortInformation;
        }

        /// <summary>
        /// Number and CameraParameterKey are required attributes. The key is parsed into a new
        /// connection info before the CameraParameter child is read.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            Number = (int)element.Attribute(ns + "Number");
            CameraParameterKey = (string)element.Attribute(ns + "CameraParameterKey");
            CameraParameter = CameraParameter.GetInstance(element.Element(ns + "CameraParameter"), ns);
        }

        /// <summary>
        /// Builds port 1 with dummy camera and grabber entries and no rotation. The key is assigned
        /// last through its setter, so the connection info comes from parsing
        /// "DefaultCameraPortInformation" rather than from the field initialiser.
        /// </summary>
        public static CameraPortInformation GenDefault()
        {
            var cameraPortInformation = new CameraPortInformation()
            {
                Number = 1,

                CameraParameter = new CameraParameter()
                {
                    Camera = new CameraParameter.CameraInfo()
                    {
                        Name = ImageLib.ICaptureDevice.CameraProviderItems.CameraName.DUMMY,
                        SerialNumber = string.Empty,
                        CamIniFileRelativePath = string.Empty,
                    },

                    Grabber = new CameraParameter.GrabberInfo()
                    {
                        Name = ImageLib.ICaptureDevice.CameraProviderItems.GrabberName.DUMMY,
                        DeviceInterfaceType = ImageLib.ICaptureDevice.CameraProviderItems.DeviceInterfaceType.DUMMY,
                        DeviceInterfaceName = ImageLib.ICaptureDevice.CameraProviderItems.DeviceInterfaceName.DUMMY,
                    },

                    ImageRotation = ImageRotation.NoRotation
                },
                CameraParameterKey = "DefaultCameraPortInformation"
            };
            return cameraPortInformation;
        }
    }

    /// <summary>
    /// Lists which optional units are present as five boolean flags.
    /// </summary>
    [Serializable]
    public class OptionUnitsICM
    {
        public const string Element_Name = "OptionUnitsICM";

        private bool isTemperatureControlUnit;
        private bool isGasMixerUnit;
        /// <summary>
        /// A plain new instance has auto focus and phase lamp set to true and the other units set
        /// to false. GenDefault differs only by also turning the bright-field lamp on.
        /// </summary>
        private bool isAutoFocusUnit = true;
        private bool isPhaseLampUnit = true;
        private bool isBrightFieldLampUnit;

        public bool IsTemperatureControlUnit
        {
            get { return isTemperatureControlUnit; }
            set { isTemperatureControlUnit = value; }
        }

        public bool IsGasMixerUnit
        {
            get { return isGasMixerUnit; }
            set { isGasMixerUnit = value; }
        }

        public bool IsAutoFocusUnit
        {
            get { return isAutoFocusUnit; }
            set { isAutoFocusUnit = value; }
        }

        public bool IsPhaseLampUnit
        {
            get { return isPhaseLampUnit; }
            set { isPhaseLampUnit = value; }
        }

        public bool IsBrightFieldLampUnit
        {
            get { return isBrightFieldLampUnit; }
            set { isBrightFieldLampUnit = value; }
        }

        public static OptionUnitsICM GetInstance(XElement element)
        {
            OptionUnitsICM optionUnitsICM = new OptionUnitsICM();
            optionUnitsICM.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return optionUnitsICM;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "IsTemperatureControlUnit", IsTemperatureControlUnit);
            element.SetAttributeValue(ns + "IsGasMixerUnit", IsGasMixerUnit);
            element.SetAttributeValue(ns + "IsAutoFocusUnit", IsAutoFocusUnit);
            element.SetAttributeValue(ns + "IsPhaseLampUnit", IsPhaseLampUnit);
            // The attribute name is IsBrightFieldUnit, not the property name.
            // SetValuesFromXElement looks up the same name, so both places must change together.
            element.SetAttributeValue(ns + "IsBrightFieldUnit", IsBrightFieldLampUnit);
            return element;
        }

        /// <summary>
        /// The first four flags are required and throw if missing. The bright-field flag is
        /// optional and becomes false when the attribute is absent, which is not the true that
        /// GenDefault would give.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            IsTemperatureControlUnit = (bool)element.Attribute(ns + "IsTemperatureControlUnit");
            IsGasMixerUnit = (bool)element.Attribute(ns + "IsGasMixerUnit");
            IsAutoFocusUnit = (bool)element.Attribute(ns + "IsAutoFocusUnit");
            IsPhaseLampUnit = (bool)element.Attribute(ns + "IsPhaseLampUnit");
            
            var isBfUnitAttr = element.Attribute(ns + "IsBrightFieldUnit");
            if (isBfUnitAttr != null)
            {
                IsBrightFieldLampUnit = (bool)isBfUnitAttr;
            }
            else
            {
                IsBrightFieldLampUnit = false;
            }
        }

        /// <summary>
        /// Gives temperature control and gas mixer off, and auto focus, phase lamp and bright-field
        /// lamp on.
        /// </summary>
        public static OptionUnitsICM GenDefault()
        {
            return new OptionUnitsICM()
            {
                IsTemperatureControlUnit = false,
                IsGasMixerUnit = false,
                IsAutoFocusUnit = true,
                IsPhaseLampUnit = true,
                IsBrightFieldLampUnit = true,
            };
        }
    }

    /// <summary>
    /// A disk position with an optional pinhole size and disk speed range. Its identity for Equals
    /// and GetHashCode is PositionNumber alone.
    /// </summary>
    [Serializable]
    public class PinholeDisk : IEquatable<PinholeDisk>, ICloneable
    {
        public const string Element_Name = "PinholeDisk";

        private int positionNumber;
        private string name;
        /// <summary>
        /// These three are nullable. A null means the value is not applicable, as with the Through
        /// preset, and such values are left out of the XML.
        /// </summary>
        private int? pinholeSize;
        private int? minDiskSpeed;
        private int? maxDiskSpeed;

        public int PositionNumber
        {
            get { return positionNumber; }
            set { positionNumber = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int? PinholeSize
        {
            get { return pinholeSize; }
            set { pinholeSize = value; }
        }

        public int? MinDiskSpeed
        {
            get { return minDiskSpeed; }
            set { minDiskSpeed = value; }
        }

        public int? MaxDiskSpeed
        {
            get { return maxDiskSpeed; }
            set { maxDiskSpeed = value; }
        }

        public static PinholeDisk GetInstance(XElement element)
        {
            PinholeDisk pinholeDisk = new PinholeDisk();
            pinholeDisk.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return pinholeDisk;
        }

        /// <summary>
        /// PositionNumber is always written. Name is written when non-null, since SetAttributeValue
        /// with null adds nothing, and the three nullable values only when they have a value.
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "PositionNumber", PositionNumber);
            element.SetAttributeValue(ns + "Name", Name);

            if (PinholeSize != null)
            {
                element.SetAttributeValue(ns + "PinholeSize", PinholeSize);
            }

            if (MinDiskSpeed != null)
            {
                element.SetAttributeValue(ns + "MinDiskSpeed", MinDiskSpeed);
            }

            if (MaxDiskSpeed != null)
            {
                element.SetAttributeValue(ns + "MaxDiskSpeed", MaxDiskSpeed);
            }

            return element;
        }

        /// <summary>
        /// PositionNumber is required, while Name and PinholeSize may be absent and then read as
        /// null. For example, PinholeSize="50" with no speed attributes loads MinDiskSpeed 1800 and
        /// MaxDiskSpeed 4000. With no PinholeSize either, both speeds stay null. Each speed is
        /// resolved independently of the other.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            PositionNumber = (int)element.Attribute(ns + "PositionNumber");
            Name = (string)element.Attribute(ns + "Name");

            var pinholeSizeAttr = element.Attribute(ns + "PinholeSize");
            PinholeSize = (pinholeSizeAttr != null) ? (int?)pinholeSizeAttr : default(int?);

            var diskSpeedAttr = element.Attribute(ns + "MinDiskSpeed");
            if (diskSpeedAttr != null)
            {
                MinDiskSpeed = (int?)diskSpeedAttr;
            }
            else  //?? = キーネーム変更対応 Ver1.86～
            {
                // The fallback applies only to disks that have a pinhole size. A sized disk saved
                // with null speeds therefore reloads as 1800 to 4000 instead of null.
                if (PinholeSize != null)
                {
                    MinDiskSpeed = 1800;
                }
            }

            diskSpeedAttr = element.Attribute(ns + "MaxDiskSpeed");
            if (diskSpeedAttr != null)
            {
                MaxDiskSpeed = (int?)diskSpeedAttr;
            }

            else  //?? = キーネーム変更対応 Ver1.86～
            {
                if (PinholeSize != null)
                {
                    MaxDiskSpeed = 4000;
                }
            }
        }

        /// <summary>
        /// Returns Name unchanged, so a disk without a name yields null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        #region IEquatable<PinholeDisk> メンバー

        /// <summary>
        /// Compares this PinholeDisk to another PinholeDisk
        /// </summary>
        /// <param name="other">PinholeDisk</param>
        public bool Equals(PinholeDisk other)
        {
            // Only PositionNumber is compared. Phi50um and WidePhi50um both use position 1, so
            // they are equal even though their speeds differ.
            return positionNumber == other.positionNumber;
        }

        /// <summary>
        /// Compares this PinholeDisk to an Object.
        /// </summary>
        /// <param name="obj">Compares Object</param>
        public override bool Equals(object obj)
        {
            return (obj is PinholeDisk) && Equals(obj as PinholeDisk);
        }

        /// <summary>
        /// Default Hash Algorithm
        /// </summary>
        public override int GetHashCode()
        {
            // Uses the same single field as Equals, which keeps equal disks at equal hash codes.
            return PositionNumber;
        }

        /// <summary>
        /// The presets pair a position with a size in micrometres and a speed range. Phi25um is
        /// position 3 with 1500 to 5100.
        /// </summary>
        public static PinholeDisk GenDefault_Phi25um()
        {
            return new PinholeDisk()
            {
                Name = "Phi25um",
                PositionNumber = 3,
                PinholeSize = 25,
                MinDiskSpeed = 1500,
                MaxDiskSpeed = 5100
            };
        }

        public static PinholeDisk GenDefault_Phi50um()
        {
            return new PinholeDisk()
            {
                Name = "Phi50um",
                PositionNumber = 1,
                PinholeSize = 50,
                MinDiskSpeed = 1500,
                MaxDiskSpeed = 5100
            };
        }

        public static PinholeDisk GenDefault_WidePhi50um()
        {
            return new PinholeDisk()
            {
                Name = "WidePhi50um",
                PositionNumber = 1,
                PinholeSize = 50,
                MinDiskSpeed = 1800,
                MaxDiskSpeed = 4000
            };
        }

        /// <summary>
        /// Position 2 with no size and no speeds. GetElement writes only PositionNumber and Name
        /// for it, and reading that back leaves all three values null.
        /// </summary>
        public static PinholeDisk GenDefault_Through()
        {
            return new PinholeDisk()
            {
                Name = "Through",
                PositionNumber = 2,
                PinholeSize = null,
                MinDiskSpeed = null,
                MaxDiskSpeed = null
            };
        }

        #endregion

        #region ICloneable メンバー

        /// <summary>
        /// A shallow copy is enough because the fields are ints, nullable ints and an immutable
        /// string.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }

    /// <summary>
    /// One emission filter, located by wheel index and position, with a name, a wavelength and an
    /// optional chart file name.
    /// </summary>
    [Serializable]
    public class EmissionFilter : ICloneable
    {
        public const string Element_Name = "EmissionFilter";

        /// <summary>
        /// Defaults to wheel 1, but SetValuesFromXElement still requires the attribute to be
        /// present.
        /// </summary>
        private int filterWheelIndex = 1;
        private int filterWheelPosition;
        private string name;
        private int waveLength;
        /// <summary>
        /// 吸収波長と光強度のチャートのファイル名（Ver1.86以降対応）
        /// </summary>
        private string characteristicChartFileName;

        public int FilterWheelIndex
        {
            get { return filterWheelIndex; }
            set { filterWheelIndex = value; }
        }

        public int FilterWheelPosition
        {
            get { return filterWheelPosition; }
            set { filterWheelPosition = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int WaveLength
        {
            get { return waveLength; }
            set { waveLength = value; }
        }

        //?? = キーネーム変更対応 Ver1.86～
        public string CharacteristicChartFileName
        {
            get { return characteristicChartFileName; }
            set { characteristicChartFileName = value; }
        }

        /// <summary>
        /// Target holds a reference to this instance, not a copy, so later edits to the filter are
        /// visible through the setting.
        /// </summary>
        public EmissionFilterSetting ToEmissionFilterSetting()
        {
            return new EmissionFilterSetting
            {
                FilterWheelIndex = FilterWheelIndex,
                FilterWheelPosition = FilterWheelPosition,
                Name = Name,
                Target = this,
            };
        }

        public static EmissionFilter GetInstance(XElement element)
        {
            EmissionFilter emissionFilter = new EmissionFilter();
            emissionFilter.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return emissionFilter;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "FilterWheelIndex", FilterWheelIndex);
            element.SetAttributeValue(ns + "FilterWheelPosition", FilterWheelPosition);
            element.SetAttributeValue(ns + "Name", Name);
            element.SetAttributeValue(ns + "WaveLength", WaveLength);
            // The chart file name is written only when set, which keeps elements without it free
            // of that attribute.
            if (CharacteristicChartFileName != null)
            {
                element.SetAttributeValue(ns + "CharacteristicChartFileName", CharacteristicChartFileName);
            }

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            FilterWheelIndex = (int)element.Attribute(ns + "FilterWheelIndex");
            FilterWheelPosition = (int)element.Attribute(ns + "FilterWheelPosition");
            Name = (string)element.Attribute(ns + "Name");
            WaveLength = (int)element.Attribute(ns + "WaveLength");

            //?? = キーネーム変更対応 Ver1.86～
            var charFNAttribute = element.Attribute(ns + "CharacteristicChartFileName");
            // When the attribute is missing, the property becomes null, which GetElement then
            // omits, so the absence survives a round trip.
            CharacteristicChartFileName = charFNAttribute == null ? null : (string)charFNAttribute;
        }

        /// <summary>
        /// The four band-pass presets occupy wheel 1 positions 1 to 4. Each wavelength is the first
        /// number of its name, such as 447 for BP447/60.
        /// </summary>
        public static EmissionFilter GenDefault_BP447_60()
        {
            return new EmissionFilter()
            {
                FilterWheelIndex = 1,
                FilterWheelPosition = 1,
                Name = "BP447/60",
                WaveLength = 447,
            };
        }

        public static EmissionFilter GenDefault_BP525_50()
        {
            return new EmissionFilter()
            {
                FilterWheelIndex = 1,
                FilterWheelPosition = 2,
                Name = "BP525/50",
                WaveLength = 525,
            };
        }

        public static EmissionFilter GenDefault_BP617_73()
        {
            return new EmissionFilter()
            {
                FilterWheelIndex = 1,
                FilterWheelPosition = 3,
                Name = "BP617/73",
                WaveLength = 617,
            };
        }

        public static EmissionFilter GenDefault_BP685_40()
        {
            return new EmissionFilter()
            {
                FilterWheelIndex = 1,
                FilterWheelPosition = 4,
                Name = "BP685/40",
                WaveLength = 685,
            };
        }

        /// <summary>
        /// These presets use position 0, which is marked in the code as unset. They still sit on
        /// wheel 1.
        /// </summary>
        public static EmissionFilter GenDefault_BP528_38()
        {
            return new EmissionFilter()
            {
                FilterWheelIndex = 1,
                FilterWheelPosition = 0,     //Position:未設定
                Name = "BP528/38",   //フィルタ名
                WaveLength = 528      //長波
            };
        }

        public static EmissionFilter GenDefault_BP520_35()
        {
            return new EmissionFilter()
            {
                FilterWheelIndex = 1,
                FilterWheelPosition = 0,     //Position:未設定
                Name = "BP520/35",   //フィルタ名
                WaveLength = 520      //長波
            };
        }

        public static EmissionFilter GenDefault_BR488_568()
        {
            return new EmissionFilter()
            {
                FilterWheelIndex = 1,
                FilterWheelPosition = 0,     //Position:未設定
                Name = "BR488/568",   //フィルタ名
                WaveLength = 528      //長波
            };
        }

        /// <summary>
        /// The open position is 5 on wheel 1 and has a wavelength of 0.
        /// </summary>
        public static EmissionFilter GenDefault_Through()
        {
            return new EmissionFilter()
            {
                FilterWheelIndex = 1,
                FilterWheelPosition = 5,
                Name = "Through",
                WaveLength = 0,
            };
        }

        public object Clone()
        {
            return this.MemberwiseClone() as EmissionFilter;
        }
    }

    /// <summary>
    /// A lamp light source. Its Power is a bounded numeric setting and it may have a Shutter.
    /// Equality and hashing depend on Name alone.
    /// </summary>
    [Serializable]
    public class Lamp : ILightSource, ICloneable, IEquatable<ILightSource>
    {
        public const string Element_Name = "Lamp";

        private int lightSourceIndex;
        private string name;
        private int aperture;
        private NumericSettingItemBase<decimal> power;
        private Shutter shutter;

        public int LightSourceIndex
        {
            get { return lightSourceIndex; }
            set { lightSourceIndex = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int Aperture
        {
            get { return aperture; }
            set { aperture = value; }
        }

        public NumericSettingItemBase<decimal> Power
        {
            get { return power; }
            set { power = value; }
        }

        public Shutter Shutter
        {
            get { return shutter; }
            set { shutter = value; }
        }

        /// <summary>
        /// Power uses Power.Default when that is set and falls back to the current value otherwise.
        /// With GenDefault, Default is 20, so the parameter gets 20. Exposure is fixed at 50, the
        /// caption repeats Name, and Target refers back to this lamp.
        /// </summary>
        public LightSourceParameter ToLightSourceParameter()
        {
            var param = new LightSourceParameter()
            {
                LightSourceIndex = LightSourceIndex,
                Name = this.Name,
                Caption = this.Name,
                Type = LightSourceType.Lamp,
                Power = (Power.Default != null) ? (decimal)Power.Default : (decimal)power.Value,
                Exposure = 50,
                Target = this,
            };
            return param;
        }

        public static Lamp GetInstance(XElement element)
        {
            Lamp lamp = new Lamp();
            lamp.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return lamp;
        }

        /// <summary>
        /// Power must be non-null because its child element named Power is always added. A Shutter
        /// child is added only when one is set.
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "LightSourceIndex", LightSourceIndex);
            element.SetAttributeValue(ns + "Name", Name);
            element.SetAttributeValue(ns + "Aperture", Aperture);
            element.Add(Power.GetElement("Power"));

            if (this.Shutter != null)
            {
                element.Add(this.Shutter.GetElement());
            }
            return element;
        }

        /// <summary>
        /// LightSourceIndex and Aperture are required integer attributes. The Power child is read
        /// unconditionally, and Shutter becomes null when no Shutter child exists.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            LightSourceIndex = (int)element.Attribute(ns + "LightSourceIndex");
            Name = (string)element.Attribute(ns + "Name");
            Aperture = (int)element.Attribute(ns + "Aperture");
            Power = NumericSettingItemBase<decimal>.GetInstance(element.Element(ns + "Power"));

            var shutterElm = element.Element(ns + "Shutter");
            Shutter = shutterElm != null ? Shutter.GetInstance(shutterElm) : null;
        }

        /// <summary>
        /// Builds a lamp named "Lamp" at light source index 4 with aperture 100. Power starts at 20
        /// within 0 to 100, has a default of 20 and the unit "%". No shutter is created.
        /// </summary>
        public static Lamp GenDefault()
        {
            int min = 0;
            int max = 100;
            int initPower = 20;

            var lamp = new Lamp()
            {
                LightSourceIndex = 4,
                Name = Element_Name,
                Aperture = 100,
                Power = new NumericSettingItemBase<decimal>()
                {
                    Value = initPower,
                    Minimum = min,
                    Maximum = max,
                    Default = initPower,
                    Attribute = new ItemAttr()
                    {
                        Caption = "Power",
                        Unit = "%"
                    }
                }
            };
            return lamp;
        }

        /// <summary>
        /// MemberwiseClone would share Power and Shutter with the source, so both are cloned
        /// separately. The copy can then be edited without changing the original.
        /// </summary>
        public object Clone()
        {
            var lamp = this.MemberwiseClone() as Lamp;
            lamp.Power = (this.Power == null) ? null : this.Power.Clone() as NumericSettingItemBase<decimal>;

            if (this.Shutter != null)
            {
                lamp.Shutter = this.Shutter.Clone() as Shutter;
            }
            return lamp;
        }


        #region IEquatable<ILightSource> メンバー

        /// <summary>
        /// Default Hash Algorithm
        /// </summary>
        public override int GetHashCode()
        {
            // The hash comes from Name only, consistent with Equals below.
            return Name.GetHashCode();
        }

        /// <summary>
        /// Compares this Lamp to an Object.
        /// </summary>
        /// <param name="obj">Compares Object</param>
        public override bool Equals(object obj)
        {
            return (obj is ILightSource) && Equals(obj as ILightSource);
        }

        /// <summary>
        /// Compares this Lamp to another ILightSource
        /// </summary>
        /// <param name="other">Compares Object</param>
        public bool Equals(ILightSource other)
        {
            // Another ILightSource matches only if its own GetHashCode equals this lamp's Name
            // hash and its Name is identical. Index, aperture and power are ignored.
            return GetHashCode() == other.GetHashCode() && this.Name == other.Name;
        }

        #endregion
    }

    /// <summary>
    /// Stores a single shutter delay as an integer attribute.
    /// </summary>
    [Serializable]
    public class Shutter : ICloneable
    {
        public const string Element_Name = "Shutter";

        private int delay;

        public int Delay
        {
            get { return delay; }
            set { delay = value; }
        }

        public static Shutter GetInstance(XElement element)
        {
            var shutter = new Shutter();
            shutter.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return shutter;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Delay", Delay);
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The Delay attribute is required, and the int cast throws if it is absent.
            Delay = (int)element.Attribute(ns + "Delay");
        }

        public object Clone()
        {
            return this.MemberwiseClone() as Shutter;
        }
    }

    /// <summary>
    /// Stores a single integer transmission value for an ND filter.
    /// </summary>
    [Serializable]
    public class TransmissionNDFilter : ICloneable
    {
        public const string Element_Name = "TransmissionNDFilter";

        private int transmission;

        public int Transmission
        {
            get { return transmission; }
            set { transmission = value; }
        }

        public static TransmissionNDFilter GetInstance(XElement element)
        {
            var transmissionNDFilter = new TransmissionNDFilter();
            transmissionNDFilter.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return transmissionNDFilter;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Transmission", Transmission);
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Transmission = (int)element.Attribute(ns + "Transmission");
        }

        /// <summary>
        /// Its only field is an int, so the shallow copy is independent of the source.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone() as TransmissionNDFilter;
        }
    }
}
