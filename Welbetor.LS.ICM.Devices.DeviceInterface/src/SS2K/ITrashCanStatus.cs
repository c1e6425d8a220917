 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
  /// <summary>
  /// Waste count state for the trash can. The count can be written, while the maximum and the
  /// warning and error flags are read only.
  /// </summary>
  public  interface ITrashCanStatus
    {
        /// <summary>
        /// あ
        /// </summary>
        int MaxWasteCount { get;  }

        /// <summary>
        /// ²瑛
        /// </summary>
        int WasteCount { get; set; }

        /// <summary>
        /// あ²σüÐ╔Ì
        /// </summary>
        bool WasteStateIsWarning { get; }

        /// <summary>
        /// あ²σあ
        /// </summary>
        bool WasteStateIsError { get; }

        /// <summary>
        /// あ雇あ
        /// </summary>
        bool WasteDeviceStateIsError { get; }
    }
}
