namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Conversions of the SS2K parameter enums.
    /// </summary>
    public static class SS2KEnumParametersExtentions
    {
        public static bool ToBool(this OnOff onOff)
        {
            return onOff == OnOff.ON;
        }
    }
}
