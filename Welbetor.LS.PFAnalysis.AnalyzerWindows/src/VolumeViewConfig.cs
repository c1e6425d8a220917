namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// The one on/off state of the volume view modes and tools, shared by the 3D toolbar (which
    /// sets it) and the volume views (which pick their volume creator by it).
    /// Instance and IVolumeViewConfig's members.
    /// </summary>
    public class VolumeViewConfig : IVolumeViewConfig
    {
        public static VolumeViewConfig Instance { get; } = new VolumeViewConfig();

        private VolumeViewConfig()
        {
        }

        public bool IsMIPActive { get; set; }
        public bool IsRayCastActive { get; set; }
        public bool IsChannelVisible { get; set; }
        public bool IsLabelledActive { get; set; }
        public bool IsCroppingActive { get; set; }
        public bool IsClippingActive { get; set; }
        public bool IsSyncActive { get; set; }
        public bool IsResetActive { get; set; }
    }
}
