namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// The device reports 1 for a locked door and 0 for an unlocked one.
    /// </summary>
    public enum DoorLock
    {
        UNLOCK = 0,
        LOCK = 1
    }
}
