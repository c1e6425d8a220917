/*
 * Base class around a replaceable peak-reading delegate; QueryPeakInfo calls it with a peak number
 * and builds a PeakInfo from the returned list.
 */
using System;
using System.Collections.Generic;

using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    public class AFSurfaceDetection
    {
        /// <summary>
        /// HWと受けるQuery処理メソッド
        /// </summary>
        public Func<int, List<int>> ReadAFPeak
        {
            get { return this.readAFPeak; }
            set { this.readAFPeak = value; }
        }

        /// <summary>
        /// HWからピーク情報を返す
        /// </summary>
        protected PeakInfo QueryPeakInfo(int n)
        {
            // The list must hold at least two elements: element 0 is read as position and element
            // 1 as intensity.
            var li = this.ReadAFPeak(n);
            var z = li[0];
            var i = li[1];
            return new PeakInfo() { N = n, I = i, P = z };
        }

        /// <summary>
        /// ピーク読み取り関数
        /// </summary>
        Func<int, List<int>> readAFPeak = (peaknum) => new List<int> { 25000, 10000 };
    }
}
