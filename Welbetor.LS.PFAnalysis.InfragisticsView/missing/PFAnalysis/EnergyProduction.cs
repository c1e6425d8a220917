using System;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// One column of the sample energy data (EnergyProductionData, InfraTest2): the fields of EnergyProduction2 and the region it lies in.
    /// </summary>
    public class EnergyProduction : EnergyProduction2
    {
        public String Region { get; set; }
    }
}
