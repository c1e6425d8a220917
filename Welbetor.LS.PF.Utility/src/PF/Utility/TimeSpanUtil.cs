/*
 * Converts tick counts to and from the units day, hour, min, sec and msec, taken from one lookup
 * table. A tick value is reduced either to the largest unit it reaches, possibly as a fraction, or
 * to the largest unit that divides it exactly. The exact form is used to find the finest unit a
 * set of values needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.PF.Utility
{
    public class TimeSpanUtil
    {
        static Dictionary<string, long> unitToCoefficientDic = new Dictionary<string, long>(){
            {"day",TimeSpan.TicksPerDay},
            {"hour",TimeSpan.TicksPerHour},
            {"min",TimeSpan.TicksPerMinute},
            {"sec",TimeSpan.TicksPerSecond},
            {"msec",TimeSpan.TicksPerMillisecond},
        };

        public static Tuple<decimal,string> GetUnitAndValueFromTick(long tick)
        {
            var res = GetUnitAndValueFromTick(tick, false);
            return new Tuple<decimal, string>(res.Item1, res.Item2);
        }

        public static Tuple<long, string> GetUnitAndValueFromTick_IsDivided(long tick)
        {
            var res = GetUnitAndValueFromTick(tick, true);
            // The cast loses nothing, because divided mode only yields whole values.
            return new Tuple<long, string>((long)res.Item1,res.Item2);
        }

        /// <summary>
        /// Tries units from day down to msec. Example: 90 minutes is 1.5 hour, but in divided mode
        /// hour leaves a remainder and min gives 90. When no unit fits, such as under 1 ms,
        /// negative, or 1.5 ms in divided mode, the result is (0, "msec").
        /// </summary>
        static Tuple<decimal, string> GetUnitAndValueFromTick(long tick,bool isDividedMode)
        {
            decimal resValue = 0.0m;

            string resUnit = "msec";
            
            foreach(var unit in unitToCoefficientDic.OrderByDescending(unit => unit.Value))
            {
                decimal value = tick / (decimal)unit.Value;
                decimal rem = tick % (decimal)unit.Value;

                if(value >= 1)
                {
                    if (isDividedMode)
                    {
                        if(rem == 0)
                        {
                            resValue = value;
                            resUnit = unit.Key;
                            break;
                        }
                    }
                    else
                    {
                        resValue = value;
                        resUnit = unit.Key;
                        break;
                    }
                }

            }

            return new Tuple<decimal, string>(resValue, resUnit);
        }

        /// <summary>
        /// Math.Round on decimal rounds halves to even, so 2.5 hours gives 2. Values outside int
        /// range make the cast throw OverflowException.
        /// </summary>
        public static int GetValueFromTick(long tick, string unit)
        {
            return (int)GetValueFromTick(tick, unit, 0);
        }

        public static decimal GetValueFromTick(long tick,string unit,int decimalPlace)
        {
            // Unit names are matched case-sensitively.
            if (!unitToCoefficientDic.ContainsKey(unit))
            {
                throw new ArgumentException("Unknown unit");
            }

            long coeff = unitToCoefficientDic[unit];

            return Math.Round((decimal)tick / coeff, decimalPlace);
        }


        /// <summary>
        /// Returns "day" for an empty list. Example: 1 day and 90 minutes give "min", and any tick
        /// with no exact unit gives "msec".
        /// </summary>
        public static string GetMinUnitFromTick(IEnumerable<long> tickList)
        {
            string retUnitStr = "day";
            long retUnitCof = unitToCoefficientDic[retUnitStr];

            foreach (var tick in tickList)
            {
                var unitAndValue = GetUnitAndValueFromTick_IsDivided(tick);
                if(unitToCoefficientDic[unitAndValue.Item2] < retUnitCof)
                {
                    retUnitStr = unitAndValue.Item2;
                    retUnitCof = unitToCoefficientDic[retUnitStr];
                }
            }

            return retUnitStr;

        }
    }
}
