using System;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface.CV1K;

namespace Welbetor.LS.ICM.Devices.DeviceCV1k
{
    public class DeviceStageIncubator : DeviceXXX, IStageIncubator
    {
        public DeviceStageIncubator(RemoteDeviceSerial remoteDevice) : base(remoteDevice)
        {
            PrimaryChar = "SI_";
        }


        public int GetCo2CycleTime()
        {
            PrimaryChar = "SI_";
            return GetParameter("CO2CYCLE", 1);
        }

        public void SetCo2CycleTime(int param)
        {
            PrimaryChar = "SI_";
            SetParameter("CO2CYCLE", 1, param);
        }

        public int GetCo2ControlOn()
        {
            PrimaryChar = "SI_";
            return GetParameter("CO2CTRLON", 1);
        }

        public void SetCo2ControlOn(int param)
        {
            PrimaryChar = "SI_";
            SetParameter("CO2CTRLON", 1, param);
        }

        public float GetCo2Target()
        {
            PrimaryChar = "SI_";
            return GetParameterFloat("CO2TRGT", 1);
        }

        public void SetCo2Target(float param)
        {
            PrimaryChar = "SI_";
            SetParameter("CO2TRGT", 1, param);
        }

        public float GetCo2ParameterP()
        {
            PrimaryChar = "SI_";
            return GetParameterFloat("CO2PARAMP", 1);
        }

        public void SetCo2ParameterP(float param)
        {
            PrimaryChar = "SI_";
            SetParameter("CO2PARAMP", 1, param);
        }

        public float GetCo2ParameterI()
        {
            PrimaryChar = "SI_";
            return GetParameterFloat("CO2PARAMI", 1);
        }

        public void SetCo2ParameterI(float param)
        {
            PrimaryChar = "SI_";
            SetParameter("CO2PARAMI", 1, param);
        }

        public float GetCo2ParameterD()
        {
            PrimaryChar = "SI_";
            return GetParameterFloat("CO2PARAMD", 1);
        }

        public void SetCo2ParameterD(float param)
        {
            PrimaryChar = "SI_";
            SetParameter("CO2PARAMD", 1, param);
        }

        public int GetMFCTarget()
        {
            PrimaryChar = "SI_";
            return GetParameter("MFCTRGT", 1);
        }

        public void SetMFCTarget(int param)
        {
            PrimaryChar = "SI_";
            SetParameter("MFCTRGT", 1, param);
        }

        public int GetPumpOn()
        {
            PrimaryChar = "SI_";
            // The reply is parsed as hexadecimal, so "1A" gives 26 and "10" gives 16. A reply that
            // is not valid hex makes Convert.ToInt32 throw, while SetPumpOn sends the int as
            // given.
            return Convert.ToInt32(GetParameterString("PUMPON", 1), 16);
        }

        public void SetPumpOn(int param)
        {
            PrimaryChar = "SI_";
            SetParameter("PUMPON", 1, param);
        }

        public float GetCurrentCo2()
        {
            PrimaryChar = "SI_";
            return GetParameterFloat("CURRCO2", 1);
        }

        /// <summary>
        /// Switches PrimaryChar to SIDA_, which the SI_ methods later set back themselves.
        /// </summary>
        public int GetDaData(EStageIncubatorDaCtrlChNum ch)
        {
            PrimaryChar = "SIDA_";
            var result = GetParameterStringList("DATA", (int)ch);
            // Only the first item of the reply is used, read as hexadecimal; an empty list throws.
            return Convert.ToInt32(result[0], 16);
        }

        public string GetVersion()
        {
            PrimaryChar = "SI_";
            // Unlike the other commands here, this one is sent on channel 0 and its reply is
            // returned as raw text.
            return GetParameterString("VER", 0);
        }
    }
}
