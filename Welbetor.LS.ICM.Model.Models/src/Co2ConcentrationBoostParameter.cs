namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Parameters of a CO2 concentration boost (ICO2ConcentrationBooster.Parameter), kept in
    /// CompatibleCV1000Setting. No file holds its members and none are read.
    /// </summary>
    public class Co2ConcentrationBoostParameter
    {
    }
}
