/*
 * Reads CO2, O2, relative humidity and temperature as floats, a test-point temperature per
 * channel, and resets the board.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.ICM
{
    public interface IChakerBoard
    {
        float GetCO2();
        float GetO2();
        float GetRelativeHumidity();
        float GetTemperature();
        float GetTestPointTemperature(int ch);
        void Reset();
    }
}
