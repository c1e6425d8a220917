namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// Door open history: 0 when the door was not opened (the cleared state), 1 once an open was tried.
    /// </summary>
    public enum DoorHistory
    {
        NoOpen = 0,
        TryingOpen = 1
    }
}
