/*
 * Keeps the water immersion lens of the current objective filled, using the context's
 * WaterLensFillTime as a clock. CheckAndFillWaterLens does nothing unless the lens status is
 * READY; it fills an unfilled lens and refills a filled one once DEFAULT_REFILL_TIME minutes have
 * passed. ExecWaterLensControl sends an action to the device and keeps the fill time in step:
 * Insert and ReInsert set it to now, and Dry sets it to DateTime.MaxValue, which marks it as not
 * started.
 */
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.FrameWorkService;
using System;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using CQV = Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using Welbetor.LS.ICM.Model.ViewModels;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemWILControl
    {
        public const int DEFAULT_REFILL_TIME = 30;

        public static void CheckAndFillWaterLens(MSRevolverModel revolverModel, IExtendedDeviceManageable decive, MeasurementContextViewModel context)
        {
            if (context.WaterImmersionLensStatus.Status != WILCondition.READY)
            {
                return;
            }

            // The current objective must have a water immersion lens index; its value is cast to
            // the device's lens identifier.
            var lens = (WIL)revolverModel.CurrentObjectiveLens.WaterImmersionLensIndex.Value;
            if (decive.DeviceWaterImmersionLens.GetState(lens) == WILState.UNFILLED)
            {
                ExecWaterLensControl(decive, lens, WILActionMode.Insert, context);
            }
            else
            {
                // A fill time of DateTime.MaxValue means no fill was recorded, so an already
                // filled lens starts its refill clock now instead of being refilled at once.
                if (context.WaterLensFillTime == DateTime.MaxValue)
                {
                    context.WaterLensFillTime = DateTime.Now;
                }

                // For example, a fill time 31 minutes ago gives 31 ≥ 30, so ReInsert runs and the
                // fill time is reset to now.
                if ((DateTime.Now - context.WaterLensFillTime).TotalMinutes >= DEFAULT_REFILL_TIME)
                {
                    ExecWaterLensControl(decive, lens, WILActionMode.ReInsert, context);
                }
            }
        }

        public static void ExecWaterLensControl(IExtendedDeviceManageable decive, CQV.WIL lens, CQV.WILActionMode action, MeasurementContextViewModel context = null)
        {
            // Every action except Drain and NONE needs a context, because it records the fill
            // time. Drain, and NONE that clears the lens control, may run without one.
            if (decive == null ||
                (context == null && action != WILActionMode.Drain && action != WILActionMode.NONE))
            {
                return;
            }

            if (action == WILActionMode.Drain)
            {
                // Draining an unfilled lens sends no command.
                if (decive.DeviceWaterImmersionLens.GetState(lens) == WILState.UNFILLED)
                {
                    return;
                }
            }

            decive.DeviceWaterImmersionLens.SetActionMode(lens, action);

            // The guard above ensures context is set for these actions and for Dry.
            if (action == WILActionMode.Insert || action == WILActionMode.ReInsert)
            {
                context.WaterLensFillTime = DateTime.Now;
            }
            else if (action == WILActionMode.Dry)
            {
                context.WaterLensFillTime = DateTime.MaxValue;
            }
        }
    }
}
