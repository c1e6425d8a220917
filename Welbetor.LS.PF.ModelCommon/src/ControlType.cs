/*
 * Kinds of sample control; None and Test share value 0.
 */
namespace Welbetor.LS.PF.ModelCommon
{
    public enum ControlType
    {
        None = 0,
        Test = 0,
        Negative = 1,
        Positive = 2
    }

}
