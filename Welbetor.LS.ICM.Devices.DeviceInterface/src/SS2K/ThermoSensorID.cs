namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Temp1 is 1, so each TempN equals N up to Temp12.
    /// </summary>
    public enum ThermoSensorID
    {
        Temp1 = 1,
        Temp2,
        Temp3,
        Temp4,
        Temp5,
        Temp6,
        Temp7,
        Temp8,
        Temp9,
        Temp10,
        Temp11,
        Temp12
    }
}
