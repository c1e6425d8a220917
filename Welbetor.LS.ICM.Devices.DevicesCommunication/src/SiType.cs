/*
 * Serializable number-and-name pair whose ToString gives "Num: Name", so 3 and "A" give "3: A".
 */
using System;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    [Serializable]
    public class SiType
    {
        public SiType() { }

        /// <summary>
        /// 番号
        /// </summary>
        public int Num { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        public override string ToString()
        {
            return Num.ToString() + ": " + Name;
        }
    }
}
