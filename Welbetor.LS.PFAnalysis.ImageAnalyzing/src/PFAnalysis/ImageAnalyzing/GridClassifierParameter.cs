/*
 * Adds a grid length and a threshold to the shared base fields. GridClassifierInformation starts
 * them at 50 and 0 and overwrites only GridLength from the stored parameters.
 */
using System;

using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    public class GridClassifierParameter : ClassifierParameter
    {
        private Double gridLength;
        public Double GridLength
        {
            get
            {
                return this.gridLength;
            }
            set
            {
                this.gridLength = value;
            }
        }

        private Double threshold;
        public Double Threshold
        {
            get
            {
                return this.threshold;
            }
            set
            {
                this.threshold = value;
            }
        }
    }
}
