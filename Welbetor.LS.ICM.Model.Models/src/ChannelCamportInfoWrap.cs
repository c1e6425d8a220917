using System.Linq;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Looks up the camera port of a channel in the equipment configuration that AppModel injects.
    /// Written from its callers (AppModel, ImageAcquisition); no part holds it.
    /// </summary>
    public static class ChannelCamportInfoWrap
    {
        public static EquipmentConfiguration EquipmentConfiguration { get; set; }

        /// <summary>
        /// Rotation and flips of the camera port the channel's camera is on (matched by port
        /// number). Throws when the configuration has no such port.
        /// </summary>
        public static ImageRotation GetCamPortImageRotation(Channel ch)
        {
            return EquipmentConfiguration.CameraPortInfos
                .First(port => port.Number == ch.CameraSetting.Number)
                .CameraParameter.ImageRotation;
        }
    }
}
