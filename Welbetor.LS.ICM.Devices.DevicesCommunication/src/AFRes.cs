using System.ComponentModel;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    /// <summary>
    /// One autofocus peak of the emulator: its number, pulse position and intensity. Entries are
    /// equal when their peak numbers are equal, so a list holds one entry per peak.
    /// </summary>
    public class AFRes : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        private int pulse;
        private int intensity;

        public int PeakNum { get; set; }

        public int Pulse
        {
            get { return this.pulse; }
            set { this.pulse = value; PropertyChanged(this, new PropertyChangedEventArgs("Pulse")); }
        }

        public int Intensity
        {
            get { return this.intensity; }
            set { this.intensity = value; PropertyChanged(this, new PropertyChangedEventArgs("Intensity")); }
        }

        public override bool Equals(object obj)
        {
            var arg = obj as AFRes;
            return arg != null && arg.PeakNum == this.PeakNum;
        }

        public override int GetHashCode()
        {
            return this.PeakNum;
        }
    }
}
