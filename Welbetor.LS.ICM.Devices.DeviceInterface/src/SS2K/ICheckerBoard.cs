/*
 * Reads CO2, O2, relative humidity and temperatures from the board chosen by CheckerBoardType. It
 * also exposes each board's serial device and COM port name.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public interface ICheckerBoard
    {
        float GetCO2(CheckerBoardType boardType);
        float GetO2(CheckerBoardType boardType);
        float GetRelativeHumidity(CheckerBoardType boardType);
        float GetTemperature(CheckerBoardType boardType);
        float GetTestPointTemperature(CheckerBoardType boardType, int ch);
        void Reset(CheckerBoardType boardType);
        string GetComPortName(CheckerBoardType boardType);
        object GetIncSideSerialDevice();
        object GetSampleSideSerialDevice();
        /// <summary>
        /// Rebinds the chosen board to the named port, and GetComPortName reads the current name.
        /// </summary>
        void ReConnectSerialDevice(CheckerBoardType boardType, string portName);
    }
}
