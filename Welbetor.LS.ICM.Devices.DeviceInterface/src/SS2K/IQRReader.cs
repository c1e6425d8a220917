/*
 * Serial QR reader where ReadCode returns the code text and GetError the most recent error.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public interface IQRReader : ISerialDevice
    {
        string ReadCode();
        string GetVersion();
        /// <summary>
        /// 最近のエラー
        /// </summary>
        /// <returns></returns>
        string GetError();
    }
}
