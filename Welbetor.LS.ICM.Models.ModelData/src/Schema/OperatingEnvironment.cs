/*
 * Holds the operating environment as a temperature range, which each new instance starts at a
 * minimum of 15 and a maximum of 35.
 */
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 動作環境
    /// </summary>
    public class OperatingEnvironment : ElementsConvertible
    {
        /// <summary> 温度 </summary>
        public MinMax<int> Temperature { get; set; }

        public OperatingEnvironment()
        {
            // Set in the constructor, so a new instance has a range before any values are applied.
            this.Temperature = new MinMax<int>()
            {
                Min = 15,
                Max = 35,
            };
        }
    }
}
