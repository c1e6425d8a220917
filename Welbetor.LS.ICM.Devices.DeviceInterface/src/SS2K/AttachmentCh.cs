 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// ATTAノチPª顎
    /// </summary>
    public enum AttachmentCh
    {
        /// <summary>
        /// ¬Ì屎˯ªª═
        /// </summary>
        StandardAttchment = 1,
        /// <summary>
        /// ÿ²²˙²Ì屎˯ªª═
        /// </summary>
        AdditionalAttchment = 2,
        /// <summary>
        /// â¯°┴
        /// </summary>
        Plate = 3,
    }
    
}
