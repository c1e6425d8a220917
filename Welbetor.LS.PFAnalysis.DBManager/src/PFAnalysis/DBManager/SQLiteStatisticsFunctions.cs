// Written for this assembly: the statistics SQL of the feature DBs (FeatureDataBase here and in
// the ICM twin) aggregates with STDEV and MEDIAN, which the SQLite engine of the System.Data.SQLite
// package does not provide. These register the two aggregates for every connection.
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    /// <summary>
    /// STDEV (sample standard deviation, 0 below two values) and MEDIAN (mean of the two middle
    /// values for an even count) over the non-NULL values of a group.
    /// </summary>
    internal static class SQLiteStatisticsFunctions
    {
        private static readonly object lockObject = new object();
        private static bool registered = false;

        /// <summary>
        /// Registers both aggregates once; connections opened afterwards have them.
        /// </summary>
        internal static void Register()
        {
            lock (lockObject)
            {
                if (registered)
                    return;
                SQLiteFunction.RegisterFunction(typeof(StdevFunction));
                SQLiteFunction.RegisterFunction(typeof(MedianFunction));
                registered = true;
            }
        }

        private static List<double> Collect(object[] args, ref object contextData)
        {
            var values = contextData as List<double> ?? new List<double>();
            contextData = values;
            if (args[0] != null && args[0] != DBNull.Value)
                values.Add(Convert.ToDouble(args[0]));
            return values;
        }

        [SQLiteFunction(Name = "STDEV", Arguments = 1, FuncType = FunctionType.Aggregate)]
        private class StdevFunction : SQLiteFunction
        {
            public override void Step(object[] args, int stepNumber, ref object contextData)
            {
                Collect(args, ref contextData);
            }

            public override object Final(object contextData)
            {
                var values = contextData as List<double>;
                if (values == null || values.Count < 2)
                    return 0.0;
                double mean = 0;
                foreach (double v in values)
                    mean += v;
                mean /= values.Count;
                double sum = 0;
                foreach (double v in values)
                    sum += (v - mean) * (v - mean);
                return Math.Sqrt(sum / (values.Count - 1));
            }
        }

        [SQLiteFunction(Name = "MEDIAN", Arguments = 1, FuncType = FunctionType.Aggregate)]
        private class MedianFunction : SQLiteFunction
        {
            public override void Step(object[] args, int stepNumber, ref object contextData)
            {
                Collect(args, ref contextData);
            }

            public override object Final(object contextData)
            {
                var values = contextData as List<double>;
                if (values == null || values.Count == 0)
                    return null;
                values.Sort();
                int middle = values.Count / 2;
                return values.Count % 2 == 1 ? values[middle] : (values[middle - 1] + values[middle]) / 2;
            }
        }
    }
}
