/*
 * Power-of-two values usable as bit flags; All is 15, the sum of Image, Binary, Label and
 * LinkLabel.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    public enum AnalysisObjectType
    {
        None = 0,
        Image = 1,
        Binary = 2,
        Label = 4,
        LinkLabel = 8,
        All = Image + Binary + Label + LinkLabel,
        SameInput = 1048576,
        AnalysisObject = 16,
        Clear = 32,
        Object = 128,
        Void = 512,
    }
}
