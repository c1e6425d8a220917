/*
 * Measures cover glass thickness at the current field with the autofocus unit and reports the
 * result in millimetres through HasMeasureCGThicknessDone. Exec first checks the emission filter
 * through ActionItemAutoFocusPrepare and then writes autofocus parameters chosen by model type. It
 * then moves Z to a start position, runs the autofocus scan, and analyses the recorded peaks for a
 * glass lower surface with two peaks. Failures during the peak analysis report 0.00, while
 * failures in the move and scan steps propagate. The callback, devices, configuration and
 * measurement context must all be set before Exec runs.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemMeasureCoverGlassThickness : ActionItem
    {
        private Devices.DeviceManager.StageModel stageModel;
        private IZMotor deviceZMotor;

        private IAF deviceAF;

        private EquipmentConfiguration equipmentConfiguration;

        private MeasurementContext measurementContext;

        public StageModel StageModel
        {
            get
            {
                return this.stageModel;
            }

            set
            {
                this.stageModel = value;
            }
        }

        public IZMotor DeviceZMotor
        {
            get
            {
                return this.deviceZMotor;
            }

            set
            {
                this.deviceZMotor = value;
            }
        }

        public IAF DeviceAF
        {
            get
            {
                return this.deviceAF;
            }

            set
            {
                this.deviceAF = value;
            }
        }

        public EquipmentConfiguration EquipmentConfiguration
        {
            get
            {
                return this.equipmentConfiguration;
            }

            set
            {
                this.equipmentConfiguration = value;
            }
        }

        public MeasurementContext MeasurementContext
        {
            get
            {
                return this.measurementContext;
            }

            set
            {
                this.measurementContext = value;
            }
        }

        public IFilterWheel DeviceFW { get; set; }

        public IFilterWheelExtended DeviceFWExtended { get; set; }

        public Action<decimal> HasMeasureCGThicknessDone { get; set; }

        public override ExecResult Exec(int index)
        {
            // The index is ignored; both overloads run the same measurement.
            return this.Exec();
        }

        public override ExecResult Exec()
        {
            ActionItemAutoFocusPrepare.AutoFocusFWParameter fwParams = new ActionItemAutoFocusPrepare.AutoFocusFWParameter
            {
                DeviceFW = this.DeviceFW,
                DeviceFWExtended = this.DeviceFWExtended,
            };
            ActionItemAutoFocusPrepare.CheckEmissionFilter(this.EquipmentConfiguration, fwParams);
            this.sendAFParams();
            this.AFExecCurrentField();
            return base.Exec();
        }

        private void sendAFParams()
        {
            var af = this.DeviceAF;
            // Model type "ICM" gets its own gain, record length and averaging values and also sets
            // RECINTERVAL; the other branch does not write RECINTERVAL.
            if (this.EquipmentConfiguration.ProductInformation.ModelType == "ICM")
            {
                af.AFGain = 1;
                af.RECLEN = 10000;
                af.RECTHRESH = 1000;
                af.AVRGNUM1 = 50;
                af.AVRGNUM2 = 50;
                af.CGRANGE = 500;
                af.CGTHICK = 1000;
                af.OBSOFFSET = 0;
                af.RECINTERVAL = 1;
            }
            else
            {
                af.AFGain = 0;
                af.RECLEN = 12000;
                af.RECTHRESH = 1000;
                af.AVRGNUM1 = 100;
                af.AVRGNUM2 = 50;
                af.CGRANGE = 500;
                af.CGTHICK = 1000;
                af.OBSOFFSET = 0;
            }

            // PEAKNUM is set to 0 for both model types.
            af.PEAKNUM = 0;
        }

        private void AFExecCurrentField()
        {
            var af = this.DeviceAF;
            var zmotor = this.DeviceZMotor;
            var sample = this.MeasurementContext.SelectedSampleContainer;

            // Start Z position in pulses: 180000 for model type "ICM" and 220000 otherwise.
            int obs;
            if (this.EquipmentConfiguration.ProductInformation.ModelType == "ICM")
            {
                obs = 180 * 1000;
            }
            else
            {
                obs = 220 * 1000;
            }

            // The scan limit is the lens top limit converted to Z pulses with the configured Z
            // motor resolution.
            int max_distance = this.MeasurementContext.GetLensTopLimitMOrg().GetPulse(this.EquipmentConfiguration.MotorsSpecification.ZMotorResolution);

            // The laser is switched on, and the shutter is opened where the unit supports it,
            // before the move and the scan.
            af.IsAFLDLaserPowerON = true;
            if (af.CanShutterOpenControl)
            {
                af.SHUTTER = 1;
            }

            zmotor.SetMove(obs);
            System.Threading.Thread.Sleep(20);
            af.AF_ExecMode2(max_distance);
            // After the scan the shutter is closed if possible; the laser is switched off only
            // when the shutter cannot be closed, so with a closable shutter the laser stays on.
            if (af.CanShutterCloseControl)
            {
                af.SHUTTER = 0;
            }
            else
            {
                af.IsAFLDLaserPowerON = false;
            }

            // From here on, any exception, including the rethrown device command error, is caught
            // by the final catch and reported as zero thickness.
            try
            {
                var currentLens = ZPositionMotorWrap.CurrentObjectiveLensDevice;
                var peakLogic = new PeakSurfaceDetectLogic()
                {
                    Sample = ESampleKindAs.ByLens,
                    LensImmersion = ImmersionType.Dry,
                    Surface = ESurface.GlassLower,
                    PeakN = 2,
                    PeakDetectionMode = EPeakDetectionMode.Double,
                };

                var proc = new AFSurfaceDetectionProcess();
                // The analysis reads each peak from the autofocus unit on demand.
                proc.ReadAFPeak = (pknum)=> DeviceAF.GetPeak(pknum);
                // Defaults to 0.00 mm, which is what gets reported when the autofocus result is
                // not successful.
                decimal min_glass_thick_mm = new decimal(0, 0, 0, false, 2);
                
                AFPeaks analyzedResult;
                try
                {
                    // The minimum thickness passed to the analysis is 0.05 divided by the sample's
                    // refractive index, converted to pulses; an index of 1.5 gives about 0.0333
                    // before the conversion.
                    int min_glass_thick_pulse = AFCalcUtil.MmToPulse(new decimal(5, 0, 0, false, 2) / AFCalcUtil.GetRefractiveIndex(sample));
                    analyzedResult = proc.Process(peakLogic, currentLens, sample, min_glass_thick_pulse, false);
                    AFResultAnalysis.IsAFSuccessed(analyzedResult);
                    if (AFResultAnalysis.IsAFSuccessed(analyzedResult))
                    {
                        // A null thickness from the calculation also falls back to 0.00.
                        min_glass_thick_mm = AFResultAnalysis.CalculateGlassThick_mm(
                                sample,
                                analyzedResult).GetValueOrDefault(new decimal(0, 0, 0, false, 2));
                    }
                }
                catch (RemoteDeviceBaseCommandException)
                {
                    // Device command errors are traced with the method name and rethrown, which
                    // still ends in the zero report below.
                    Provider.Current.WriteLog(new TraceLog
                    {
                        ClassName = this.GetType().ToString(),
                        MethodName = "AFExecCurrentField()",
                        Information = "AF_COMMAND_ERROR",
                    });
                    throw;
                }

                // The peak position, surface, pattern and detection mode are logged whether or not
                // the analysis succeeded.
                var message = "AFResult," + analyzedResult.MainResult.P.ToString() +
                    ",raw," + analyzedResult.ResultSurface.ToString() +
                    "," + analyzedResult.Pattern.ToString() + "," + analyzedResult.PeakDetectionMode.ToString();
                Provider.Current.WriteLog(new ComLog
                {
                    Direction = ComLog.EDirection.RD,
                    TimeStamp = DateTime.Now,
                    Message = message,
                });
                
                this.HasMeasureCGThicknessDone.Invoke(min_glass_thick_mm);
            }
            catch
            {
                // Any failure in the analysis block reports 0.00, so the caller still receives a
                // value.
                this.HasMeasureCGThicknessDone.Invoke(new decimal(0, 0, 0, false, 2));
            }
        }
    }
}
