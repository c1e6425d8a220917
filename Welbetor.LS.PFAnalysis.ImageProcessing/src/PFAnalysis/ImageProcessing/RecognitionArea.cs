/*
 * Lists the area layouts a recognition can use (none, or one or two areas, each optionally with a
 * hole), each with a display description.
 */
using System.ComponentModel;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    public enum RecognitionArea
    {
        [Description("None")]
        None,
        [Description("One Area")]
        OneArea,
        [Description("Two Areas")]
        TwoAreas,
        [Description("One Area with Hole")]
        OneAreaWithHole,
        [Description("Two Areas with Hole")]
        TwoAreasWithHole,
    }
}
