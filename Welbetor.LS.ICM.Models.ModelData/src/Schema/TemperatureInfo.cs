/*
 * Holds a seconds and a minutes timer value; minutes start at 30 and seconds at 0.
 */
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    public class TemperatureInfo : ElementsConvertible
    {
        public int StatusStableTimerSeconds { get; set; }
        public int StatusStableTimerMinutes { get; set; } = 30;
    }
}
