namespace Welbetor.LS.ICM.Devices.DeviceInterface.ICM
{
    public enum EICMSsCtrlChNum
    {
        TopStageHeater1  = 1,
        TopStageHeater2 = 2,
        TopStageHeater3 = 3,
        LensChnager = 4,
        MiddleStageHeater1 = 5,
        MiddleStageHeater2 = 6
    }

    /// <summary>
    /// Names the same parts as EICMSsCtrlChNum with other numbers: TopStageHeater1 is 1 there and 4
    /// here, LensChnager 4 there and 3 here, so a channel from one enum does not carry over to the
    /// other.
    /// </summary>
    public enum EICMThermoSensorChNum
    {
        InHousing1 = 1,
        InHousing2 = 2,
        LensChnager = 3,
        TopStageHeater1 = 4,
        TopStageHeater2 = 5,
        TopStageHeater3 = 6,
        MiddleStageHeater1 = 7,
        MiddleStageHeater2 = 8
    }

    public interface ITemperature2
    {
        void SetSSRControlOn(int ch, int onoff);
        int GetSSRControlOn(int ch);

        void SetSSRTargetTemperature(int ch, float temperature);
        float GetSSRTargetTemperature(int ch);

        void SetSSRParameterP(int ch, float param);
        float GetSSRParameterP(int ch);
        void SetSSRParameterI(int ch, float param);
        float GetSSRParameterI(int ch);
        void SetSSRParameterD(int ch, float param);
        float GetSSRParameterD(int ch);

        /// <summary>
        /// Read-only, like GetSSRTTONCTRL; there is no matching setter.
        /// </summary>
        float GetSSRControlRate(int ch);

        void SetCFControlOn(int ch, int onoff);
        int GetCFControlOn(int ch);

        /// <summary>
        /// The only member with typed arguments: it takes ETCCoolingFanChNum and returns
        /// ECoolingFanErrorStatus instead of using an int channel.
        /// </summary>
        ECoolingFanErrorStatus GetFanErrorStatus(ETCCoolingFanChNum ch);

        void SetCFTargetTemperature(int ch, float temperature);
        float GetCFTargetTemperature(int ch);

        void SetCFParameterP(int ch, float param);
        float GetCFParameterP(int ch);
        void SetCFParameterI(int ch, float param);
        float GetCFParameterI(int ch);
        void SetCFParameterD(int ch, float param);
        float GetCFParameterD(int ch);

        /// <summary>
        /// Returns temperature and status through ref parameters, which the caller must have
        /// definitely assigned before the call.
        /// </summary>
        void GetCurrentTemperature(int ch, ref float temp, ref EThermoSensorStatus status);

        void SetAlarmTemperature(int ch, float temperature);
        float GetAlarmTemperature(int ch);

        int GetSSRRefTemperatureChannel(int ch);

        /// <summary>
        /// Both are channel-less single values; SetRPROOF has no getter and GetINTSTDR no setter.
        /// </summary>
        void SetRPROOF(float param);
        float GetINTSTDR();

        float GetOffsetTemp_degree();
        void SetOffsetTemp_degree(float offset);

        void SetSSRTTCOEFA(int ch, float param);
        float GetSSRTTCOEFA(int ch);
        void SetSSRTTCOEFB(int ch, float param);
        float GetSSRTTCOEFB(int ch);

        float GetSSRTTONCTRL(int ch);
    }
}
