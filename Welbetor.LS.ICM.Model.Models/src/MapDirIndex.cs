/*
 * Holds the settings for one well's saved screening map folder, with minimum and maximum intensity
 * tables keyed by integer, and converts a correction collar rotation into motor pulses using one
 * shared static degrees-per-pulse value.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    public class MapDirIndex : ICloneable
    {
        public int WellIndex { get; set; }
        public bool IsStack { get; set; }
        public decimal Magnification { get; set; }
        public Dictionary<int, int> MinIntensityDic { get => _minIntensityDic; set => _minIntensityDic = value; }
        public Dictionary<int, int> MaxIntensityDic { get => _maxIntensityDic; set => _maxIntensityDic = value; }

        // ScreeningMap の保存先へのパス
        public string DirPath { get; set; }

        /// <summary>
        /// The copy carries only IsStack, Magnification and DirPath, so WellIndex is 0 and both
        /// intensity dictionaries are new empty ones.
        /// </summary>
        public object Clone()
        {
            return new MapDirIndex()
            {
                IsStack = IsStack,
                Magnification= Magnification,
                DirPath = DirPath,
            };
        }

        public override string ToString()
        {
            return $"WellIndex={WellIndex.ToString()},Path={DirPath}";
        }
        /// <summary>
        /// Each instance starts with its own empty dictionaries.
        /// </summary>
        Dictionary<int, int> _minIntensityDic = new Dictionary<int, int>();
        Dictionary<int, int> _maxIntensityDic = new Dictionary<int, int>();
    }


    public static class CorrectionCollarMotorWrap
    {
        /// <summary>1pulse当たりの角度[度] </summary>
        public static decimal DegreeParPulse { get; set; }

        public static int GatRotation_pulse(this CorrectionCollarPosition source)
        {
            // The decimal quotient is truncated toward zero, so 10.5 degrees at 0.2 per pulse
            // gives 52.5 and then 52. A DegreeParPulse of zero throws DivideByZeroException.
            return (int)(source.Rotation / DegreeParPulse);
        }
    }
}
