/*
 * Tip-rack camera over a serial device. It handles initialisation and selection, live view start
 * and stop, overlay updates from DetectionParameters, and still capture as a Bitmap.
 */
using System.Drawing;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public interface ITipRackCamera : ISerialDevice
    {
        bool DeviceValid { get; }
        bool IsLiveRunning { get; }
        void InitDevice();
        void SelectDevice();
        /// <summary>
        /// The camera's imaging control, for a view to host.
        /// </summary>
        object GetDevice();
        void StartLive();
        void StopLive();
        void LivePrepare();
        void SizeChange();
        void UpdateOverlay(DetectionParameters param);
        /// <summary>
        /// saveImage is false when omitted.
        /// </summary>
        Bitmap GetImage(bool saveImage = false);
    }
}
