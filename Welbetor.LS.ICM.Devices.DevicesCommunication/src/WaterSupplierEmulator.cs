namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    /// <summary>
    /// Emulator setting for water supplier.
    /// </summary>
    public class WaterSupplierEmulator
    {
        /// <summary>
        /// Allows you to set the time from WS command to one actual time.
        /// </summary>
        /// <value>
        /// The interval.
        /// </value>
        public int Interval { get; set; } = 3;

        /// <summary>
        /// Gets or sets the value of WS pump on.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the pump is on; otherwise, <c>false</c>.
        /// </value>
        public bool WsPumpOn { get; set; }

        /// <summary>
        /// Gets or sets the value of WS auto ctrl.
        /// </summary>
        public bool WsAutoCtrl { get; set; }

        /// <summary>
        /// Gets or sets the value of status Inc.
        /// </summary>
        public int IncTime { get; set; } = 5;

        /// <summary>
        /// Gets or sets the value of status Sample.
        /// </summary>
        public int SampleTime { get; set; } = 5;
    }
}
