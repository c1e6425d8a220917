namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    using Welbetor.LS.ICM.Devices.DeviceInterface;

    /// <summary>
    /// Emulater setting for cover door.
    /// </summary>
    public class CoverDoorEmulator
    {
        /// <summary>
        /// Current Speed of Cover Door.
        /// </summary>
        /// <value>
        /// The speed.
        /// </value>
        public int Speed { get; set; } = 3;

        /// <summary>
        /// current position
        /// </summary>
        private int position;

        /// <summary>
        /// gets or sets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        public int Position
        {
            get
            {
                return this.position;
            }

            set
            {
                this.position = value;
                // Only setting the position to 1 changes MoveHistory. Any other value leaves the
                // history as it was, and setting 1 again resets the history to TryingOpen.
                if (this.position == 1)
                {
                    this.MoveHistory = DoorHistory.TryingOpen;
                }
            }
        }

        /// <summary>
        /// gets the target position.
        /// </summary>
        public int Pulse { get; set; }

        /// <summary>
        /// gets the target move offset.
        /// </summary>
        public int Coff { get; set; }

        /// <summary>
        /// gets the move History of Door
        /// </summary>
        public DoorHistory MoveHistory { get; set; }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public string Version { get; set; } = "0.10";
    }
}
