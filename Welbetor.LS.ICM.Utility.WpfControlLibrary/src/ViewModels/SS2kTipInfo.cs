namespace Welbetor.LS.ICM.Utility.WpfControlLibrary.ViewModels
{
    /// <summary>
    /// One tip position of the tip rack as the tip detection reports it; the tip-rack control
    /// shows a list of them (TipRackControlViewModel.UpdateControl).
    /// </summary>
    public class SS2kTipInfo
    {
    }
}
