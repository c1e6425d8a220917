/*
 * Drives the device status indicator during measurement and later restores the state that was
 * showing before. The abstract class holds two cached states: the state seen just before the last
 * change, and the state to restore, captured on the first change. The CQV implementation changes
 * the indicator only while the device reports no alarm and an idle state. On reset, it puts back
 * the cached first state if the indicator still shows the measuring color, then clears both
 * caches.
 */
using System;

using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Model.ViewModels;

using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.Model.Models
{
    public abstract class IndicatorController
    {
        public MeasurementContextViewModel MeasurementContextViewModel
        {
            get
            {
                return AppModel.CurrentInstance.MeasurementContextViewModel;
            }
        }
        /// <summary>
        /// The state that ResetIndicator restores; it is set on the first SetIndicator after a
        /// reset.
        /// </summary>
        public Tuple<IndicatorColor, IndicatorPattern> indicatorParamAtFirstTime = null;
        /// <summary>
        /// The device's indicator state read just before the most recent change that was allowed.
        /// </summary>
        public Tuple<IndicatorColor, IndicatorPattern> previousIndicatorParam = null;

        public abstract void SetIndicator(IndicatorColor color, IndicatorPattern pattern);

        public abstract void ResetIndicator();
        /// <summary>
        /// A measuring color was set by this software, so it is replaced with None/Off rather than
        /// restored; a missing previous state also gives None/Off.
        /// </summary>
        public virtual void SetIndicatorCacheAtFirstTime()
        {
            if (previousIndicatorParam == null || IsOperateIndicatorByMeasurementSoftware(previousIndicatorParam.Item1))
            {
                indicatorParamAtFirstTime = new Tuple<IndicatorColor, IndicatorPattern>(IndicatorColor.None, IndicatorPattern.Off);
            }
            else
            {
                indicatorParamAtFirstTime = previousIndicatorParam;
            }
        }
        public virtual void SetPreviousIndicator()
        {
            if(previousIndicatorParam == null)
            {
                return;
            }
            SetIndicator(previousIndicatorParam.Item1, previousIndicatorParam.Item2);
        }
        /// <summary>
        /// Only the Measuring color counts as set by this software.
        /// </summary>
        public virtual bool IsOperateIndicatorByMeasurementSoftware(IndicatorColor color)
        {
            return color == IndicatorColor.Measuring;

        }
    }

    public class IndicatorControllerCQV : IndicatorController
    {
        private IExtendedDeviceManageable extendedDeviceManagaer = null;
        public IndicatorControllerCQV() : base()
        {
        }

        /// <summary>
        /// Must be assigned before any indicator call, because every device access goes through it.
        /// </summary>
        public IExtendedDeviceManageable ExtendedDeviceManager
        {
            get
            {
                return extendedDeviceManagaer;
            }
            set
            {
                extendedDeviceManagaer = value;
            }
        }

        /// <summary>
        /// Indicator changes are allowed only when the alarm ID is 0 and the system is idle.
        /// </summary>
        private bool IsIndicatorUpdate { get => (ExtendedDeviceManager.DeviceSystemUtility.GetAlarmID() == 0) && ExtendedDeviceManager.DeviceSystemUtility.GetSystemState() == SystemState.Idle; }

        public override void SetIndicator(IndicatorColor color, IndicatorPattern pattern)
        {
            try
            {
                // The current state is read before the change so that it can be restored later;
                // while the device is busy or alarmed, neither step runs and
                // previousIndicatorParam keeps its older value.
                if (IsIndicatorUpdate)
                {
                    previousIndicatorParam = ExtendedDeviceManager.DeviceSystemUtility.GetIndicatorState();
                    ExtendedDeviceManager.DeviceSystemUtility.SetIndicatorState(color, pattern);
                }

                // The cache is filled from the state read above, so the first call remembers what
                // the indicator showed before this software changed it.
                if (indicatorParamAtFirstTime == null)
                {
                    SetIndicatorCacheAtFirstTime();
                }
            }
            catch (Exception e)
            {
                // Errors from the device calls are logged and not rethrown.
                Provider.Current.WriteLog(new TraceLog()
                {
                    ClassName = this.GetType().ToString(),
                    Information = e.ToString()
                });
            }
        }

        public override void ResetIndicator()
        {
            try
            {
                // When the equipment is not connected, the method returns before the caches are
                // cleared, so they stay in place for a later reset.
                if (MeasurementContextViewModel.EcquipmentStatus.Status != EEcquipmentStatus.Connected)
                {
                    return;
                }

                var state = ExtendedDeviceManager.DeviceSystemUtility.GetIndicatorState();

                // Restores only while the indicator still shows the measuring color; any other
                // color was set elsewhere and is left alone.
                if (IsOperateIndicatorByMeasurementSoftware(state.Item1))
                {
                    SetIndicator(indicatorParamAtFirstTime.Item1, indicatorParamAtFirstTime.Item2);
                }
            }
            catch
            {

            }
            // Errors during the restore are swallowed, and clearing both caches afterwards makes
            // the next SetIndicator capture a fresh first state.
            indicatorParamAtFirstTime = null;
            previousIndicatorParam = null;
        }
    }
}
