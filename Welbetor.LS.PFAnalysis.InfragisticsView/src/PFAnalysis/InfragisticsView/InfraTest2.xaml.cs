/*
 * Code-behind for a test window whose content is defined in XAML, plus a fixed sample collection
 * of energy production figures by country. The window subscribes to its own Closed event in the
 * constructor and removes that handler when the event fires.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// InfraTest2.xaml の相互作用ロジック
    /// </summary>
    public partial class InfraTest2 : Window
    {
        public InfraTest2()
        {
            InitializeComponent();
            this.Closed += new EventHandler(Window_Closed);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Removing a newly created delegate works because delegate removal compares the target
            // and method, not the delegate instance.
            this.Closed -= new EventHandler(Window_Closed);
        }
    }

    /// <summary>
    /// Sample data source whose constructor fills the base collection with six records, each giving
    /// a region, a country and five production figures.
    /// </summary>
    public class EnergyProductionDataSample : EnergyProductionData
    {
        public EnergyProductionDataSample()
        {
            // All values are literals, so every instance holds the same six rows in this order,
            // with North America and Asia each appearing twice as regions.
            this.Add(new EnergyProduction()
            {
                Region = "North America",
                Country = "Canada",
                Coal = 400,
                Oil = 100,
                Gas = 175,
                Nuclear = 225,
                Hydro = 350
            });

            this.Add(new EnergyProduction()
            {
                Region = "Asia",
                Country = "China",
                Coal = 925,
                Oil = 200,
                Gas = 350,
                Nuclear = 400,
                Hydro = 625
            });

            this.Add(new EnergyProduction()
            {
                Region = "Asia",
                Country = "Russia",
                Coal = 550,
                Oil = 200,
                Gas = 250,
                Nuclear = 475,
                Hydro = 425
            });

            this.Add(new EnergyProduction()
            {
                Region = "Australia",
                Country = "Australia",
                Coal = 450,
                Oil = 100,
                Gas = 150,
                Nuclear = 175,
                Hydro = 350
            });

            this.Add(new EnergyProduction()
            {
                Region = "North America",
                Country = "United_States",
                Coal = 800,
                Oil = 250,
                Gas = 475,
                Nuclear = 575,
                Hydro = 750
            });

            this.Add(new EnergyProduction()
            {
                Region = "Europe",
                Country = "France",
                Coal = 375,
                Oil = 150,
                Gas = 350,
                Nuclear = 275,
                Hydro = 325
            });
        }
    }
}
