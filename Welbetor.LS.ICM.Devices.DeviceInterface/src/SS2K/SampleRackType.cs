namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Undefined is 0, the value a new field of this type holds.
    /// </summary>
    public enum SampleRackType
    {
        Undefined,
        StandardPlate,
        FourStepPlate,
        OragePlate,
        CollecitonLoading
    }
}
