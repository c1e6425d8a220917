/*
 * Declares chart sample data types: an observable collection of EnergyProduction items and a plain
 * record of energy figures per source with computed totals.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;

using GalaSoft.MvvmLight;
using Infragistics.Controls.Charts;

using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class EnergyProductionData : ObservableCollection<EnergyProduction>
    {

        public EnergyProductionData()
        {
        }
    }
    public class EnergyProduction2
    {
        public String Country { get; set; }
        public String Year { get; set; }
        public double Nuclear { get; set; }
        public double Coal { get; set; }
        public double Oil { get; set; }
        public double Gas { get; set; }
        public double Hydro { get; set; }
        public double GeoThermal { get; set; }
        public double Solar { get; set; }
        public double Wind { get; set; }
        /// <summary>
        /// The totals are computed on every read and never stored. With Hydro 2, GeoThermal 1, Wind
        /// 3, Solar 4, Coal 5, Oil 6, Gas 7 and Nuclear 2, Renewable is 10, NonRenewable is 20 and
        /// Total is 30.
        /// </summary>
        public double Total { get { return Renewable + NonRenewable; } }
        public double Renewable { get { return Hydro + GeoThermal + Wind + Solar; } }
        public double NonRenewable { get { return Coal + Oil + Gas + Nuclear; } }
    }
}
