/*
 * Handles the utility box fan and temperature as IUtilityBox, with each method mapping to one
 * inherited parameter call on channel 1, except GetFanErrorStatus, which takes a fan channel.
 * GetCurrentTemperature splits a string-list reply into a temperature and a status.
 * GetFanErrorStatus folds the raw status number into three enum values. DeviceICMUtility calls
 * LoadMemory and SaveMemory right after sending its own LOADMEM and SAVEMEM.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.ICM;

namespace Welbetor.LS.ICM.Devices.DeviceICM
{
    public class DeviceICMUtilityBox : DeviceXXX, IUtilityBox
    {
        public DeviceICMUtilityBox(RemoteDeviceSerial remoteDevice) : base(remoteDevice)
        {
            PrimaryChar = "UB_";
        }

        public int GetFanControlON()
        {
            return GetParameter("CFCTRLON", 1);
        }

        public void SetFanControlON(int onoff)
        {
            SetParameter("CFCTRLON", 1, onoff);
        }

        public float GetFanTargetTemp()
        {
            // Read through the integer GetParameter and widened to float, so the result is a whole
            // number even though the setter takes a float.
            return GetParameter("CFTRGTTEMP", 1);
        }

        public void SetFanTargetTemp(float temperature)
        {
            SetParameter("CFTRGTTEMP", 1, temperature);
        }

        public void GetCurrentTemperature(ref float temp, ref EThermoSensorStatus status)
        {
            // Outputs are cleared first, so an empty reply leaves temp 0 and status cast from 0,
            // and a one-item reply sets only temp.
            temp = 0;
            status = 0;

            List<string> list = GetParameterStringList("CURRTEMP", 1);

            for (int i = 0; i < list.Count; i++)
            {
                // Item 0 is the temperature and item 1 is the status code. Extra items are
                // ignored.
                if (i == 0) temp = float.Parse(list[i], System.Globalization.CultureInfo.InvariantCulture);
                // Parsed with the current culture, unlike the temperature; a non-integer throws
                // FormatException.
                if (i == 1) status = (EThermoSensorStatus)int.Parse(list[i]);
            }
        }

        public float GetAlarmTemp()
        {
            return GetParameter("ALMTEMP", 1);
        }

        public void SetAlarmTemp(float temperature)
        {
            SetParameter("ALMTEMP", 1, temperature);
        }

        public int GetFanDutyCycle()
        {
            return GetParameter("CF", 1);
        }

        public void SetFanDutyCycle(int dutyCycle)
        {
            SetParameter("CF", 1, dutyCycle);
        }

        public void FanPowerOn()
        {
            SetParameter("CFON", 1);
        }

        public void FanPowerOFF()
        {
            SetParameter("CFOFF", 1);
        }

        public ECoolingFanErrorStatus GetFanErrorStatus(EUBCoolingFanChNum ch)
        {
            int status = GetParameter("CFSTATUS", (int)ch);
            ECoolingFanErrorStatus ret = ECoolingFanErrorStatus.ERR;
            // 0 maps to NORMAL, 1 maps to ALARM, and any other code, such as 2 or -1, maps to ERR.
            switch (status)
            {
                case 0:
                    ret = ECoolingFanErrorStatus.NORMAL;
                    break;
                case 1:
                    ret = ECoolingFanErrorStatus.ALARM;
                    break;
                default:
                    ret = ECoolingFanErrorStatus.ERR;
                    break;
            }
            return ret;
        }

        public void SaveMemory()
        {
            SetParameter("SAVEMEM", 1);
        }

        public void LoadMemory()
        {
            SetParameter("LOADMEM", 1);
        }

        #region IUtilityBox
        public string GetVersion()
        {
            return GetParameterString("VER", 1);
        }
        #endregion

    }
}
