namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// ISampleLoadable: the members its callers use, implemented by DeviceICMSampleLoader (022), DeviceSampleLoader (014), DeviceSampleLoader (015).
    /// </summary>
    public interface ISampleLoadable
    {
        IStage DeviceStage { get; set; }
        IZMotor DeviceZMotor { get; set; }
        void Exec(bool isOpen);
        bool IsOpen();
        void SetSampleDoorOpenHistory(DoorHistory value = DoorHistory.NoOpen);
    }
}
