/*
 * Attachment type and plate codes, and an interface that reads an attachment type per channel and
 * a sensor value as ints.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.ICM
{
    public enum EICMAttachmentTypeNum
    {
        Nomal = 0x1,
        Additinal = 0x2,
        Plate = 0x3
    }

    public enum EICMPlate
    {
        None = 0x0,
        One = 0x1
    }

    public interface IAttachment
    {
        int GetType(int ch);
        int GetSensor();
    }
}
