 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Water supply. It has a pump switch, automatic control, a supply interval and a supply
    /// duration per channel.
    /// </summary>
    public interface IWaterSupplier
    {
        /// <summary>
        /// ÐõÐÑÐÈð┴
        /// </summary>
        void SetWaterPump(OnOff onOff);

        /// <summary>
        /// ˜öÝĐÐÀÐ°
        /// </summary>
        OnOff GetWaterPump();


        /// <summary>
        /// Á╦ÒÏ
        /// </summary>
        void SetAutoControl(OnOff onOff);

        /// <summary>
        /// ˜öÝĐÒÏ
        /// </summary>
        OnOff GetAutoControl();

        /// <summary>
        /// °ßÍ═ÌÊ°õ
        /// </summary>
        void SetAutoSupplyInterval(int interval);

        /// <summary>
        /// °ßÍ═ÌÊ°õ
        /// </summary>
        int GetAutoSupplyInterval();

        ///<summary>
        /// ÓàÍ½ÈÊÈãÓ┴
        ///</summary>
        void SetDurationOfAutoSupply(WaterSupplyCh supplyCh, int duration);

        ///<summary>
        /// ÓàÍ½ÈÊÈã˜Ú
        ///</summary>
        int GetDurationOfAutoSupply(WaterSupplyCh supplyCh);
    }
}
