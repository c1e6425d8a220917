/*
 * Settings and commands for water-immersion lenses, keyed by the CQV enums: a setup condition and
 * auto-setup flag, an action mode and filled state per WIL lens, syringe reset thresholds, and
 * timing per magnification. Syringe movement and speed are kept per syringe, magnification and
 * WILSyringeActionMode, while loop count, loop interval, start-up delay and end delay are kept per
 * magnification and mode.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    public interface IWaterImmersionLens
    {
        WILCondition GetSetupState();
        void SetSetupState(WILCondition condition);

        OnOff GetAutoSetupState();
        void SetAutoSetupState(OnOff autoSetup);

        /// <summary>
        /// Write-only: there is no getter for the action mode, while the lens's WILState can be
        /// read back.
        /// </summary>
        void SetActionMode(WIL objLens, WILActionMode actionMode);

        WILState GetState(WIL objLens);
        void SetState(WIL objLens, WILState state);

        int GetPositionResetThreshold(Syringe syringe);
        void SetPositionResetThreshold(Syringe syringe, int resetThreshold);

        int GetWateringTimeInterval(WILMgnification lens);
        void SetWateringTimeInterval(WILMgnification lens, int interval);

        int GetWaterDisposalTimeInterval(WILMgnification lens);
        void SetWaterDisposalTimeInterval(WILMgnification lens, int interval);

        int GetWaterDisposalDurations(WILMgnification lens);
        void SetWaterDisposalDurations(WILMgnification lens, int durations);

        /// <summary>
        /// Movement is an int under three keys, e.g. (SupplySide, WIL40xW, Refill); the matching
        /// speed uses the MotorSpeed steps under the same keys.
        /// </summary>
        int GetSyringeMovement(Syringe syringe, WILMgnification lens, WILSyringeActionMode actionMode);
        void SetSyringeMovement(Syringe syringe, WILMgnification lens, WILSyringeActionMode actionMode, int movement);

        MotorSpeed GetSyringeSpeed(Syringe syringe, WILMgnification lens, WILSyringeActionMode actionMode);
        void SetSyringeSpeed(Syringe syringe, WILMgnification lens, WILSyringeActionMode actionMode, MotorSpeed speed);

        int GetLoopCount(WILMgnification lens, WILSyringeActionMode actionMode);
        void SetLoopCount(WILMgnification lens, WILSyringeActionMode actionMode, int loopCount);

        int GetLoopTimeInterval(WILMgnification lens, WILSyringeActionMode actionMode);
        void SetLoopTimeInterval(WILMgnification lens, WILSyringeActionMode actionMode, int timeInterval);

        OnOff GetEjectorState();
        void SetEjectorState(OnOff ejectorState);

        void ExecSyringeReset(Syringe syringe);

        /// <summary>
        /// Takes no Syringe argument, unlike movement and speed, so one delay applies per
        /// magnification and mode.
        /// </summary>
        int GetWaterSupplySyrineStartupDelay(WILMgnification lens, WILSyringeActionMode actionMode);
        void SetWaterSupplySyrineStartupDelay(WILMgnification lens, WILSyringeActionMode actionMode, int delayTime);

        int GetEndDelay(WILMgnification lens, WILSyringeActionMode actionMode);
        void SetEndDelay(WILMgnification lens, WILSyringeActionMode actionMode, int delayTime);
        /// <summary>
        /// The only property here; every other value goes through Get/Set methods.
        /// </summary>
        bool HistoryOfWaterSuply { get; set; }
    }
}
