/*
 * Explicit values 0 to 7 for the named targets; the remaining members continue implicitly, so
 * UserDefined_2D is 8 and Value is 11.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// クラス数を指定するのに使っている
    /// 値は、FeatureGroup と同じにしている
    /// </summary>
    public enum ClassifierType
    {
        Nuclear = 0,
        Cell = 1,
        Granule = 2,
        Neurite = 3,
        Filament = 4,
        PseudoCell = 5,
        PseudoMembrane = 6,
        Grid = 7,
        UserDefined_2D,
        UserDefined_3D,
        LSTM_L2,
        Value,
    }
}
