/*
 * Picks one sample temperature estimator per control channel, the one ranked best for the current
 * lens immersion. A query whose estimator gives no priority for that immersion is dropped. Each
 * remaining query gets its Priority field set, is split out by device type (DA or SSR) and grouped
 * by channel. Each group is then reduced to the query with the lowest priority number.
 * LensImmersion and OriginalQueries must be set before either estimator list is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Model.Models.ECParam;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    public class SampleTemperatureEstimatorSelector
    {
        public ImmersionType LensImmersion { get; set; }

        public List<SampleTemperatureEstimatorSelectionQuery> OriginalQueries { get; set; }

        /// <summary>
        /// Recomputed on every read, and it writes Priority back into the query objects, so the
        /// instances held in OriginalQueries are changed as well.
        /// </summary>
        private List<SampleTemperatureEstimatorSelectionQuery> selectedQuery
        {
            get
            {
                var querys = new List<SampleTemperatureEstimatorSelectionQuery>();
                this.OriginalQueries.ForEach(
                    query =>
                    {
                        int? priority = query.Estimator.GetPriority(this.LensImmersion);
                        if (priority == null)
                            return;
                        query.Priority = priority.Value;
                        querys.Add(query);
                    });
                return querys;
            }
        }

        internal List<SampleTemperatureEstimatorSelectionQuery> DaEstimator
        {
            get
            {
                var gpByChannel = selectedQuery.Where(q => q.Estimator.DeviceType == EPIDControlDeviceType.DA).GroupBy(q => q.Estimator.Ch);
                return GetUniqueEstimator(gpByChannel);
            }
        }

        public List<SampleTemperatureEstimatorSelectionQuery> SsrEstimator
        {
            get
            {
                var gpByChannel = selectedQuery.Where(q => q.Estimator.DeviceType == EPIDControlDeviceType.SSR).GroupBy(q => q.Estimator.Ch);
                return GetUniqueEstimator(gpByChannel);
            }
        }

        private List<SampleTemperatureEstimatorSelectionQuery> GetUniqueEstimator(IEnumerable<IGrouping<int, SampleTemperatureEstimatorSelectionQuery>> querys)
        {
            var estimators = new List<SampleTemperatureEstimatorSelectionQuery>();
            foreach (var q in querys)
            {
                var prioritys = q.Select(qg => qg.Priority);
                // Lower numbers win: priorities 2, 1 and 3 in one channel pick the query with 1.
                var minQuery = q.Where(qg => qg.Priority == prioritys.Min());
                // Single throws if two queries in the same channel tie on the lowest priority.
                estimators.Add(minQuery.Single());
            }
            return estimators;
        }
    }

    /// <summary>
    /// Priority is only meaningful after selection has run, because it is assigned from the
    /// estimator at that point.
    /// </summary>
    public class SampleTemperatureEstimatorSelectionQuery
    {
        public SampleTemperatureEstimator Estimator { get; set; }

        public int Priority { get; set; }
    }
}
