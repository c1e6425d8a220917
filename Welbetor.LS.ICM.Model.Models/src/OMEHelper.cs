/*
 * Builds OME metadata objects (instrument, microscope, objectives, detectors, light sources,
 * filters, channels, planes and stage labels) from the application's equipment, protocol and image
 * descriptions. Entries are linked by string IDs: each list builder numbers its entries from 0 in
 * input order. Channels point back to light sources and filters through index delegates supplied
 * by the caller, so those delegates must index the same lists, in the same order, that
 * MakeOMEInstrument was given. Several builders read AppModel.CurrentInstance (calibration list,
 * current protocol, measurement context), so that state must be loaded before they run. Stage Y is
 * negated for both planes and stage labels.
 */
using OME;
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Model.ViewModels;
using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using Channel = OME.Channel;
using Laser = OME.Laser;
using SchemaChannel = Welbetor.LS.ICM.Models.ModelData.Schema.Channel;
using SchemaLaser = Welbetor.LS.ICM.Models.ModelData.Schema.Laser;
using Well = Welbetor.LS.ICM.Models.ModelData.Schema.Well;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Stateless static helpers. The separator constant is the only field, and no method keeps
    /// state between calls.
    /// </summary>
    public class OMEHelper
    {
        /// <summary>
        /// Separator expected in OME file paths. Both ConvToOMEFilePath overloads compare against
        /// it to decide whether to swap backslashes.
        /// </summary>
        public static readonly string DirSepChar = @"/";

        public static string ConvToOMEFilePath(string orgFilePath)
        {
            // DirSepChar is always "/", so backslashes are always replaced: "a\b.tif" becomes
            // "a/b.tif".
            if (DirSepChar == @"/")
            {
                // A null orgFilePath throws NullReferenceException at this Replace call.
                return orgFilePath.Replace(@"\", @"/");
            }
            else
            {
                return orgFilePath; ;
            }
        }

        /// <summary>
        /// On Windows, rel "data" and orgFilePath "img\a.tif" combine to "data\img\a.tif", which is
        /// returned as "data/img/a.tif".
        /// </summary>
        public static string ConvToOMEFilePath(string rel, string orgFilePath)
        {
            // Path.Combine drops rel when orgFilePath is rooted. The separator swap runs after
            // combining, so the joining "\" is replaced too.
            var path = System.IO.Path.Combine(rel, orgFilePath);
            if (DirSepChar == @"/")
            {
                return path.Replace(@"\", @"/");
            }
            else
            {
                return path; ;
            }
        }

        /// <summary>
        /// Maps the application's immersion type to the OME objective immersion enum. Any value not
        /// listed falls through to Other.
        /// </summary>
        public static ObjectiveImmersion GetOmeImmersion(ImmersionType immersion)
        {
            switch (immersion)
            {
                case ImmersionType.Oil: return ObjectiveImmersion.Oil;
                case ImmersionType.Water: return ObjectiveImmersion.Water;
                case ImmersionType.Dry: return ObjectiveImmersion.Air;
                case ImmersionType.Glycerin: return ObjectiveImmersion.Glycerol;
                // Multi_Immersion lenses are written as Water rather than as a separate value.
                case ImmersionType.Multi_Immersion: return ObjectiveImmersion.Water;
                default: return ObjectiveImmersion.Other;
            }
        }

        /// <summary>
        /// Same mapping as GetOmeObjectiveSettingsMedium. MakeOMEObjectiveSettings calls this one
        /// to fill the Medium field.
        /// </summary>
        public static ObjectiveSettingsMedium GetOmeObjectiveMedium(ImmersionType immersion)
        {
            switch (immersion)
            {
                case ImmersionType.Oil: return ObjectiveSettingsMedium.Oil;
                case ImmersionType.Water: return ObjectiveSettingsMedium.Water;
                case ImmersionType.Dry: return ObjectiveSettingsMedium.Air;
                case ImmersionType.Glycerin: return ObjectiveSettingsMedium.Glycerol;
                case ImmersionType.Multi_Immersion: return ObjectiveSettingsMedium.Water;
                default: return ObjectiveSettingsMedium.Other;
            }
        }

        /// <summary>
        /// Returns the same result as GetOmeObjectiveMedium for every input, since both switches
        /// list identical cases.
        /// </summary>
        public static ObjectiveSettingsMedium GetOmeObjectiveSettingsMedium(ImmersionType immersion)
        {
            switch (immersion)
            {
                case ImmersionType.Oil: return ObjectiveSettingsMedium.Oil;
                case ImmersionType.Water: return ObjectiveSettingsMedium.Water;
                case ImmersionType.Dry: return ObjectiveSettingsMedium.Air;
                case ImmersionType.Glycerin: return ObjectiveSettingsMedium.Glycerol;
                case ImmersionType.Multi_Immersion: return ObjectiveSettingsMedium.Water;
                default: return ObjectiveSettingsMedium.Other;
            }
        }

        #region Objectives
        public static Objective[] MakeOMEObjectives(IEnumerable<ObjectiveLens> lenses)
        {
            int id = 0;
            // The counter is captured by the lambda and read once through ToArray, so IDs run 0,
            // 1, 2 in list order and restart at 0 on every call. Channel settings refer to these
            // IDs, so the list order must match.
            return lenses.Select((ObjectiveLens lens) => new { lens, id_ = id++ })
                         .Select(a => MakeOMEObjective(a.lens, a.id_))
                         .ToArray();
        }

        /// <summary>
        /// Builds one instrument objective whose ID is "Objective:" plus idNum.
        /// MakeOMEObjectiveSettings forms the same string from the same number, which is how
        /// per-image settings point at this objective.
        /// </summary>
        public static Objective MakeOMEObjective(ObjectiveLens lens, int idNum)
        {
            // Needs AppModel.CurrentInstance and its equipment provider to be loaded. The
            // coefficient is looked up in the calibration list by both the lens ID and its product
            // name.
            LensMagnificationCoefficient calbratedMagnif = AppModel.CurrentInstance.EquipmentProvider.ObjectiveLensCalibrationList.GetMagnificationRatio(lens.ID, lens.ProductInformation.Name);
            // The calibrated value is nominal times the stored coefficient: 20 × 0.98 gives 19.6.
            float calibratedMagni = (float)(lens.Magnification * calbratedMagnif.Coefficient);
            return new Objective
            {
                ID = "Objective:" + idNum,
                Model = lens.ProductInformation.Name,
                Manufacturer = lens.ProductInformation.Manufacturer,
                NominalMagnification = (float)lens.Magnification,
                NominalMagnificationSpecified = true,
                CalibratedMagnification = calibratedMagni,
                CalibratedMagnificationSpecified = true,
                Immersion = GetOmeImmersion(lens.Immersion),
                LensNA = (float)lens.NA,
                LensNASpecified = true,
                WorkingDistance = (float)lens.WorkingDistance,
                WorkingDistanceSpecified = true,
                // numeric aperture やdistance, LensNA, WorkingDistance 実際に使ってるか不明
            };
        }

        /// <summary>
        /// Per-image objective settings: the ID must use the same idNum as the instrument objective
        /// it refers to. The refractive index and medium both come from the lens immersion type.
        /// </summary>
        public static ObjectiveSettings MakeOMEObjectiveSettings(ObjectiveLens lens, int idNum)
        {
            return new ObjectiveSettings
            {
                ID = "Objective:" + idNum,
                RefractiveIndex = (float)RefractiveIndexes.GetImmersionRefractiveIndex(lens.Immersion),
                RefractiveIndexSpecified = true,
                Medium = GetOmeObjectiveMedium(lens.Immersion),
                MediumSpecified = true,
            };
        }
        #endregion

        #region Imaging Channel
        public static string MakeOMEUUID(Guid guid)
        {
            // Guid.ToString() gives the lowercase hyphenated form, so the result reads "urn:uuid:"
            // followed by 36 characters.
            return @"urn:uuid:" + guid.ToString();
        }

        /// <summary>
        /// IDs take the form "Channel:imageID:n" with n counted from 0 in the input order. For
        /// imageID 2, the third channel becomes "Channel:2:2". imageID defaults to 0 when omitted.
        /// </summary>
        public static Channel[] MakeOMEChannels(IEnumerable<SchemaChannel> channels, 
            Func<LightSourceParameter, int> getLightSourceListIndex,
            Func<EmissionFilterSetting, int> getEmissionFilterListIndex, int imageID = 0)
        {
            var id = 0;
            return channels.Select((SchemaChannel ch) => new { ch, id_ = id++ })
                           .Select(a => MakeOMEChannel(a.ch, getLightSourceListIndex, getEmissionFilterListIndex, imageID, a.id_))
                           .ToArray();
        }

        /// <summary>
        /// Converts one schema channel into an OME channel. The two delegates turn the channel's
        /// light source and emission filter into positions in the lists passed to
        /// MakeOMELightSources and MakeOMEFilters, so the IDs built here resolve to those entries.
        /// </summary>
        public static Channel MakeOMEChannel(SchemaChannel ch, 
            Func<LightSourceParameter, int> getLightSourceListIndex,
            Func<EmissionFilterSetting, int> getEmissionFilterListIndex, int imageID, int chID)
        {
            // Pinhole size comes from the current imaging protocol rather than from ch, so every
            // channel built under one protocol gets the same value. Experiment.CurrentProtocol
            // must therefore be set before this call.
            var protocolItem = AppModel.CurrentInstance.Experiment.CurrentProtocol.Imaging.Protocol;
            // The camera setting supplies binning and gain. Binning 3 becomes Other through
            // BinNoToDetectorSettingsBinning. Gain is written only when it is a
            // GainValueParameter; otherwise it is 0 with GainSpecified false.
            var cs = ch.CameraSetting;
            // Attenuation scales the power percentage to 0..1, so power 40 gives 0.4. Wavelengths
            // are filled only for laser targets and flagged as specified only for the laser type.
            // The detector reference is always "Detector:0", whatever camera took the image. A
            // laser gives epifluorescence and fluorescence contrast. Any other source gives
            // transmitted illumination, with DIC when ch.Method is DIC and brightfield otherwise.
            // EmissionWavelength counts as specified only when it is above 0.
            var channel = new Channel
            {
                ID = String.Format("Channel:{0}:{1}", imageID, chID),
                Name = "Channel " + ch.Number,

                LightSourceSettings = new LightSourceSettings
                {
                    ID = "LightSource:" + getLightSourceListIndex(ch.LightSource),
                    Attenuation = (float)ch.LightSource.Power / 100.0f,
                    AttenuationSpecified = true,
                    Wavelength = ch.LightSource.Target is SchemaLaser ? (ch.LightSource.Target as SchemaLaser).WaveLength : 0,
                    WavelengthSpecified = (ch.LightSource.Type == LightSourceType.Laser),
                },
                DetectorSettings = new DetectorSettings
                {
                    ID = "Detector:0",
                    Binning = BinNoToDetectorSettingsBinning(cs.Binning),
                    BinningSpecified = true,
                    Gain = (float)(cs.Gain is GainValueParameter ? ((cs.Gain as GainValueParameter).Value) : 0),
                    GainSpecified = (cs.Gain is GainValueParameter),
                },
                LightPath = new LightPath
                {
                    DichroicRef = new DichroicRef
                    {
                        ID = "Dichroic:0",
                    },
                    EmissionFilterRef = new FilterRef[]
                    {
                        new FilterRef
                        {
                            // Must match an ID from MakeOMEFilters. The index delegate has to use
                            // the same emission filter list and order.
                            ID = "Filter:" + getEmissionFilterListIndex(ch.Emission),
                        }
                    },
                },
                SamplesPerPixel = 1,
                SamplesPerPixelSpecified = true,

                IlluminationType = ch.LightSource.Type == LightSourceType.Laser ? ChannelIlluminationType.Epifluorescence : ChannelIlluminationType.Transmitted,
                IlluminationTypeSpecified = true,
                PinholeSize = protocolItem.PinholeDiskSetting.PinholeDisk == null || protocolItem.PinholeDiskSetting.PinholeDisk.PinholeSize == null ? 0 : protocolItem.PinholeDiskSetting.PinholeDisk.PinholeSize.Value,
                PinholeSizeSpecified = (protocolItem.PinholeDiskSetting.PinholeDisk != null && protocolItem.PinholeDiskSetting.PinholeDisk.PinholeSize != null),
                AcquisitionMode = ChannelAcquisitionMode.SpinningDiskConfocal,
                AcquisitionModeSpecified = true,

                ContrastMethod = ch.LightSource.Type == LightSourceType.Laser ? ChannelContrastMethod.Fluorescence : ch.Method == MethodType.DIC ? ChannelContrastMethod.DIC : ChannelContrastMethod.Brightfield,
                ContrastMethodSpecified = true,

                // specified属性(Nillable)は必要なもの以外には入れず、上のLightSourceSettings.WavelengthなどはEpifluorescenceにぶら下がってる想定
                ExcitationWavelengthSpecified = (ch.LightSource.Type == LightSourceType.Laser),
                ExcitationWavelength = ch.LightSource.Target is SchemaLaser ? (ch.LightSource.Target as SchemaLaser).WaveLength : 0,
                EmissionWavelength = ch.Emission.WaveLength,
                EmissionWavelengthSpecified = ch.Emission.WaveLength > 0,

                Color = ColorToOMEColor(ch.ViewSetting.Color),
            };

            return channel;
        }

        /// <summary>
        /// MakeOMEChannel uses the default RGBA order. The ImageJ/LOCI order is used only when the
        /// caller passes true.
        /// </summary>
        public static int ColorToOMEColor(System.Windows.Media.Color color, bool forImageJLoci = false)
        {
            if (forImageJLoci)
            {
                // Packs ImageJ/LOCI order, alpha in the top byte: A=255, R=255, G=0, B=0 gives
                // 0xFFFF0000. Any alpha of 128 or more makes the int negative.
                return (color.A << 24) + (color.R << 16) + (color.G << 8) + color.B;
            }
            // Default order is RGBA, red in the top byte: R=255, G=0, B=0, A=255 gives 0xFF0000FF,
            // which is -16776961 as an int. Any red of 128 or more yields a negative value.
            return (color.R << 24) + (color.G << 16) + (color.B << 8) + color.A;
        }

        #endregion

        #region Camera

        public static DetectorSettingsBinning BinNoToDetectorSettingsBinning(int binNo)
        {
            // Only powers of two up to 8 have a named binning. Every other value becomes Other.
            switch (binNo)
            {
                case 1: return DetectorSettingsBinning.Item1x1;
                case 2: return DetectorSettingsBinning.Item2x2;
                case 4: return DetectorSettingsBinning.Item4x4;
                case 8: return DetectorSettingsBinning.Item8x8;
                default: return DetectorSettingsBinning.Other;
            }
        }

        /// <summary>
        /// Converts one camera port into an OME detector. Zoom is taken from the camera property
        /// and reported as unspecified when that property is null. Model reads Camera.Name
        /// directly, so CameraParameter and Camera must not be null.
        /// </summary>
        public static Detector MakeOMEDetector(CameraPortInformation cam)
        {
            var cp = cam.CameraParameter.Camera.Property;

            // The key is comma-separated: field 1 feeds the detector type and field 3 the serial
            // number. A null, empty or short key leaves both as "".
            var keys = (!String.IsNullOrEmpty(cam.CameraParameterKey)) ?  cam.CameraParameterKey.Split(',') : new string[] { };
            var ver = keys.Length > 1 ? keys[1] : "";
            var serialNo = keys.Length > 3 ? keys[3]: "";

            // The ID is the port number minus one: cam.Number 1 gives "Detector:0", the ID that
            // MakeOMEChannel always references.
            var det = new Detector
            {
                ID = "Detector:" + (cam.Number - 1),
                Type = GetOMEDetectorType(ver), // EImagingDevice
                TypeSpecified = true,
                Zoom = ((cp != null) ? (float)cam.CameraParameter.Camera.Property.OpticalZooms : 0),
                ZoomSpecified = (cp != null),
                Model = cam.CameraParameter.Camera.Name.ToString(),
                SerialNumber = serialNo,
            };
            return det;
        }

        /// <summary>
        /// Output order follows the list, but each detector's ID comes from its camera number
        /// rather than its position in the list.
        /// </summary>
        public static Detector[] MakeOMEDetectors(List<CameraPortInformation> cameras)
        {
            return cameras.Select((CameraPortInformation cam) => MakeOMEDetector(cam)).ToArray();
        }

        /// <summary>
        /// The parse ignores case, so "cv1k2" is read as CV1k2.
        /// </summary>
        public static DetectorType GetOMEDetectorType(string eImagingDevice)
        {
            EImagingDevice val;
            // When parsing fails, val keeps the enum's zero value, and the switch maps that value
            // like any other.
            Enum.TryParse<EImagingDevice>(eImagingDevice, true, out val);
            switch (val)
            {
                case EImagingDevice.PIVCamera: return DetectorType.CCD;
                case EImagingDevice.Unknown: return DetectorType.EMCCD;
                case EImagingDevice.FITStar: return DetectorType.Other;
                case EImagingDevice.CV1k2: return DetectorType.CMOS;
                default: return DetectorType.Other;
            }
        }

        // Lasers（ここではLightSourcesにしている）
        public static LightSource[] MakeOMELightSources(params ILightSource[] lightSources)
        {
            // Numbers the light sources from 0 in argument order, so the first argument becomes
            // "LightSource:0".
            var id = 0;
            return lightSources.Select((ILightSource lightSource) => new { lightSource, id_ = id++ })
                               .Select(a => MakeOMELightSource(a.lightSource, a.id_))
                               .ToArray();
        }

        /// <summary>
        /// Same numbering as the params overload. MakeOMEInstrument uses this one, and each
        /// channel's LightSourceSettings ID must equal the source's 0-based position in this list.
        /// </summary>
        public static LightSource[] MakeOMELightSources(List<ILightSource> lightSources)
        {
            var id = 0;
            return lightSources.Select((ILightSource lightSource) => new { lightSource, id_ = id++ })
                               .Select(a => MakeOMELightSource(a.lightSource, a.id_))
                               .ToArray();
        }

        private static LightSource MakeOMELightSource(ILightSource lightSource, int idNum)
        {
            object ls;
            // Lasers keep their wavelength. Every other light source becomes an LED entry with no
            // properties.
            if (lightSource is SchemaLaser)
            {
                var laser = lightSource as SchemaLaser;
                // Every laser is reported as a semiconductor laser. The wavelength is copied
                // unchanged and is always flagged as specified.
                ls = new Laser
                {
                    Wavelength = laser.WaveLength,
                    WavelengthSpecified = true,
                    Type = LaserType.Semiconductor,
                    TypeSpecified = true,
                };
            }
            else
            {
                ls = new LightEmittingDiode
                {

                };
            }

            // The concrete laser or LED object goes into the untyped Item slot, and the ID follows
            // the position number assigned by the caller.
            var lightsource = new LightSource
            {
                ID = "LightSource:" + idNum,
                Item = ls,
            };
            return lightsource;
        }

        #endregion

        #region Filter

        /// <summary>
        /// Numbers the filters from 0 in list order. Channel EmissionFilterRef IDs built through
        /// getEmissionFilterListIndex must match these positions.
        /// </summary>
        public static Filter[] MakeOMEFilters(List<EmissionFilter> filters)
        {
            var id = 0;
            return filters.Select((EmissionFilter filter) => new { filter, id_ = id++ })
                          .Select(a => MakeOMEFilter(a.filter, a.id_))
                          .ToArray();
        }

        private static Filter MakeOMEFilter(EmissionFilter filter, int idNum)
        {
            // "47452/DiD"
            int centerWavelength = filter.WaveLength;
            // A null filter name throws at this Split.
            string[] name = filter.Name.Split('/');
            // Anything other than exactly one '/' in the name, or a non-numeric part after it,
            // leaves halfWidth at 0. Cut-in and cut-out then both equal the centre wavelength.
            int.TryParse(name.Length == 2 ? name[1] : "", out int halfWidth);
            // Integer division drops the odd unit: centre 525 with width 50 gives 500..550, while
            // width 35 gives 508..542.
            int startWavelength = centerWavelength - halfWidth / 2;
            int endWavelength = centerWavelength + halfWidth / 2;

            Filter f = new Filter
            {
                ID = "Filter:" + idNum,
            };
            // A centre wavelength of zero or below gets type Other and no transmittance range.
            if (centerWavelength > 0)
            {
                // With centre 525 and name width 50, the range written is CutIn 500 and CutOut
                // 550.
                f.Type = FilterType.BandPass;
                f.TypeSpecified = true;
                f.TransmittanceRange = new TransmittanceRange
                {
                    CutIn = startWavelength,
                    CutInSpecified = true,
                    CutOut = endWavelength,
                    CutOutSpecified = true,
                };
            }
            else
            {
                f.Type = FilterType.Other;
                f.TypeSpecified = true;
            }

            return f;
        }

        #endregion

        #region Microscope

        //Microscope情報の作成
        public static Microscope MakeMicroscope()
        {
            // Reads the measurement context from AppModel.CurrentInstance, so that must be loaded
            // before the call. The microscope type is always written as Inverted.
            var mesModel = AppModel.CurrentInstance.MeasurementContextViewModel;
            // Takes the first space-separated word of the product name. An empty name still yields
            // one element, an empty string.
            var name = VersionInfoCollecter.AssemblyProduct.Split(' ').First();
            // Manufacturer and model come from the running assembly's company and product
            // attributes. Serial number and lot number come from the measurement context.
            var microscope = new Microscope
            {
                Manufacturer = VersionInfoCollecter.AssemblyCompany,
                Model = name,
                Type = MicroscopeType.Inverted,
                TypeSpecified = true,
                SerialNumber = mesModel.SerialNumber,   //シリアルNo
                LotNumber = mesModel.ProductID, //製品名
            };
            return microscope;
        }

        #endregion

        //Plane : 画像の情報登録
        public static Plane MakeOMEPlane(ImageDescription description)
        {
            // ExposureTime is ExpotureTime_ms times 1000, so 50 gives 50000. Y is negated, so a
            // centre Y of 120.5 is written as -120.5, matching the sign flip in MakeOMEStageLabel.
            // The decimal-to-float casts can round long decimal values.
            return new Plane
            {
                ExposureTime = (float)(description.ExpotureTime_ms * 1000),
                ExposureTimeSpecified = true,
                TheC = description.C,
                TheT = description.T,
                TheZ = description.Z,
                PositionX = (float)description.CenterPositionX,
                PositionY = -(float)description.CenterPositionY,
                PositionZ = (float)description.PositionZ,
                PositionXSpecified = true,
                PositionYSpecified = true,
                PositionZSpecified = true,
            };
        }

        public static StageLabel MakeOMEStageLabel(ImageDescription description)
        {
            // Passes the description's well, area and field numbers together with the same centre
            // X, Y and Z that MakeOMEPlane writes.
            return MakeOMEStageLabel(description.W, description.A, description.F, description.CenterPositionX, description.CenterPositionY, description.PositionZ);
        }

        /// <summary>
        /// Each number is zero-padded to three digits: w 5, a 2, f 12 gives "W005,A002,F012". Y is
        /// negated to match MakeOMEPlane.
        /// </summary>
        public static StageLabel MakeOMEStageLabel(int w, int a, int f, decimal X, decimal Y, decimal Z)
        {
            return new StageLabel
            {
                Name = $"W{w:D3},A{a:D3},F{f:D3}",
                XSpecified = true,
                YSpecified = true,
                ZSpecified = true,
                X = (float)X,
                Y = -(float)Y,
                Z = (float)Z,
            };
        }

        /// <summary>
        /// Name-only label for a range of fields. No coordinates are set, so X, Y and Z stay
        /// unspecified.
        /// </summary>
        public static StageLabel MakeOMEStageLabel(Well well, int areaNum, int fieldNum0, int fieldNum1)
        {
            var name = MakeStageLabelString(well, areaNum, fieldNum0, fieldNum1);
            return new StageLabel
            {
                Name = name,
            };
        }

        /// <summary>
        /// Name-only label for a single field: well 5 at R1C5, area 2, field 7 gives
        /// "W5(R1C5),A2,F7". No coordinates are set.
        /// </summary>
        public static StageLabel MakeOMEStageLabel(Well well, int areaNum, int fieldNum)
        {
            var name = MakeNameWA(well, areaNum) + MakeNameF1(fieldNum);
            return new StageLabel
            {
                Name = name,
            };
        }

        /// <summary>
        /// Builds the range form of the label text: well 5 at R1C5, area 2, fields 0 to 3 gives
        /// "W5(R1C5),A2,F[0..3]".
        /// </summary>
        public static string MakeStageLabelString(Well well, int areaNum, int fieldNum0, int fieldNum1)
        {
            var name = MakeNameWA(well, areaNum) + MakeNameF1toFn(fieldNum0, fieldNum1);
            return name;
        }

        private static string MakeNameWA(Well well, int areaNum)
        {
            // Well 5 at row 1, column 5, area 2 gives "W5(R1C5),A2,". The trailing comma separates
            // it from the field part.
            return "W" + well.Number + "(R" + well.Row + "C" + well.Column + "),A" + areaNum + ",";
        }

        private static string MakeNameF1toFn(int fieldNum0, int fieldNum1)
        {
            // Fields 0 to 3 give "F[0..3]".
            return $"F[{fieldNum0}..{fieldNum1}]";
        }

        private static string MakeNameF1(int fieldNum)
        {
            return $"F{fieldNum}";
        }

        /// <summary>
        /// Assembles the single instrument "Instrument:0". The order of lensList, lightSources and
        /// equ.EmissionFilters fixes the objective, light source and filter IDs that channels and
        /// objective settings must refer to.
        /// </summary>
        public static Instrument MakeOMEInstrument(EquipmentConfiguration equ, string dichroicName, List<ObjectiveLens> lensList, List<ILightSource> lightSources)
        {
            Instrument ins = new Instrument();

            ins.ID = "Instrument:0";
            // MakeMicroscope and, through MakeOMEObjective, MakeOMEObjectives both read
            // AppModel.CurrentInstance, so it must be ready before the instrument is built.
            ins.Microscope = MakeMicroscope();
            ins.LightSource = MakeOMELightSources(lightSources);
            ins.Detector = MakeOMEDetectors(equ.CameraPortInfos);
            // The position of each lens in lensList becomes its "Objective:n" ID, so
            // MakeOMEObjectiveSettings must be given the same index for that lens.
            ins.Objective = MakeOMEObjectives(lensList);
            // An empty array is written rather than null.
            ins.FilterSet = new FilterSet[] { };
            ins.Filter = MakeOMEFilters(equ.EmissionFilters);//ファイルの中に Filter を入れる必要がある
            // "Dichroic:0" is the ID every channel's DichroicRef points at.
            ins.Dichroic = new Dichroic[]
            {
                new Dichroic
                    {
                        // Only one dichroic is written, and it is named after the dichroicName
                        // argument.
                        ID = "Dichroic:0",
                        Model = dichroicName,
                    },
            };
            return ins;
        }

        // unsigned byte/unsigned short/unsigned int
        public static OME.PixelType BitDepthToPixelType(int bitDepth)
        {
            // Maps a camera bit depth to an OME unsigned pixel type. 8 and 32 get their own sizes;
            // all other values, including 12 or 14, end up as uint16.
            switch (bitDepth)
            {
                case 8: return OME.PixelType.uint8;     // 今はこの値にしか遭わないはず
                case 16: return OME.PixelType.uint16;   // 今はこの値にしか遭わないはず
                case 32: return OME.PixelType.uint32;
                // Bit depths other than 8, 16 or 32 map to 16-bit unsigned.
                default: return OME.PixelType.uint16;
            }
        }
    }
}
