/*
 * Plain data holder that pairs a minute index with temperature, humidity and concentration values,
 * with no logic or checks.
 */
namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public class TempChartValue
    {
        public int Minute { get; set; }

        public float Temperature { get; set; }

        public float Humidity { get; set; }

        public float Concentration { get; set; }
    }
}
