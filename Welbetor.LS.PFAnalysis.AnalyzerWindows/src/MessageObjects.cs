/*
 * Message payloads: the first three carry one volume display value each, and
 * LayoutChangedInImage3D reports which layout index was selected and whether the switch happened
 * within the compare layout.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class LabelledVolumeLightChanged
    {
        public double Value { get; set; }
    }
    public class LabelledVolumeOpacityChanged
    {
        public double Value { get; set; }
    }
    public class LabelledVolumeVisibilityChanged
    {
        public LabelledVolumeVisibilityChanged(bool value)
        {
            Value = value;
        }
        public bool Value { get; set; }
    }
    class LayoutChangedInImage3D
    {
        public LayoutChangedInImage3D() 
        {
        }
        public bool IsChangeWithiInCompareLayout { get; set; }
        public int LayoutIndex { get; set; }
    }
}
