// ChartViewModelBase.MakeAveragetFeatureData, which the averaging of ChartViewModelBase.AverageAndCurveFit.cs (SetAverageDataBase) calls
// and no part holds; built with ChartViewModelBase.
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.DBManager;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public abstract partial class ChartViewModelBase
    {
        /// <summary>
        /// Averages the points of one X group of a scatter chart: the result is the first point with its Y value replaced
        /// by the mean of the group's Y values; error is the same point with Y replaced by their standard deviation
        /// (sample standard deviation as the STDEV of the feature database, 0 below two points), which the chart draws
        /// as the average's error bar.
        /// </summary>
        private IFeatureData MakeAveragetFeatureData(List<IFeatureData> sourceList, out IFeatureData error)
        {
            List<double> values = sourceList.Select(item => (double)Convert.ChangeType(item.DataDic[this.YValueName], typeof(double))).ToList();
            double mean = values.Average();
            double deviation = values.Count < 2 ? 0 : Math.Sqrt(values.Sum(value => (value - mean) * (value - mean)) / (values.Count - 1));

            var average = new ObjectData() { DataDic = new Dictionary<string, object>(sourceList[0].DataDic) };
            average.DataDic[this.YValueName] = mean;
            var errorData = new ObjectData() { DataDic = new Dictionary<string, object>(sourceList[0].DataDic) };
            errorData.DataDic[this.YValueName] = deviation;

            error = errorData;
            return average;
        }
    }
}
