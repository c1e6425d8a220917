 
/*
 * Reads the fitted attachment type per AttachmentCh slot, a sensor string and a float per
 * sample-rack type.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public interface IAttachmentSS2K
    {
        int GetAttachnmentType(AttachmentCh attachmentCh);
        string GetSensor();
        float GetSampleRackType(SampleRackType sampleRackType);
    }
}
