/*
 * Summarises a negative and a positive group of measurements for one reagent. The constructor
 * computes each group's mean and sample standard deviation once, and the Get methods derive CV,
 * S/B, S/N and Z'-factor from those stored values. Divisions go through Division, which returns
 * NaN when the denominator is near zero. GetParameterString formats every figure with N4 and turns
 * any exception from a metric into the text Error. Changing NegaData or PosiData later does not
 * recompute the stored statistics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Welbetor.LS.PFAnalysis.Model
{
    public class ValidationParameter
    {
        private string reagentName;
        private List<double> negaData;
        private List<double> posiData;
        private double negaAV;
        private double posiAV;
        private double negaSD;
        private double posiSD;
        /// <summary>
        /// N4 prints four decimals with group separators that follow the current culture, e.g.
        /// 1234.5 becomes 1,234.5000 in English culture.
        /// </summary>
        private string format = @"N4";

        public ValidationParameter(List<double> negaData, List<double> posiData, string reagentName)
        {
            this.NegaData = negaData;
            this.PosiData = posiData;
            this.ReagentName = reagentName;
            // Average throws on an empty list, so both groups need at least one value.
            this.Initialize();
        }

        private void Initialize()
        {
            this.NegaAV = this.negaData.Average();
            this.PosiAV = this.posiData.Average();
            this.NegaSD = ValidationParameter.GetStandardDeviation(this.negaData);
            this.PosiSD = ValidationParameter.GetStandardDeviation(this.posiData);
        }

        private static double GetStandardDeviation(List<double> vals)
        {
            var average = vals.Average();
            var sum = vals.Sum(x => (x - average) * (x - average));
            // Dividing by Count - 1 gives the sample standard deviation. For {1, 2, 3}: mean 2,
            // squared sum 2, factor 0.5, result 1. With one value the factor is infinity and the
            // result is NaN.
            var segma = 1.0 / (vals.Count - 1);
            return Math.Sqrt(sum * segma);
        }

        public string GetParameterString()
        {
            StringBuilder result = new StringBuilder();
            result.Append(this.reagentName);
            result.AppendLine();
            result.Append("Negative");
            result.AppendLine();
            result.Append("AV=");
            result.Append(this.negaAV.ToString(this.format));
            result.Append(", SD=");
            result.Append(this.negaSD.ToString(this.format));
            result.Append(", CV=");
            result.Append(this.GetValueString(() => this.GetNegaCV()));
            result.AppendLine();
            result.Append("Positive");
            result.AppendLine();
            result.Append("AV=");
            result.Append(this.posiAV.ToString(this.format));
            result.Append(", SD=");
            result.Append(this.posiSD.ToString(this.format));
            result.Append(", CV=");
            result.Append(this.GetValueString(() => this.GetPosiCV()));
            result.AppendLine();
            result.Append("SB=");
            result.Append(this.GetValueString(() => this.GetSB()));
            result.Append(", SN=");
            result.Append(this.GetValueString(() => this.GetSN()));
            result.Append(", Z'-Factor=");
            result.Append(this.GetValueString(() => this.GetZPrimeFactor()));
            result.AppendLine();
            // Each line, including the last one, ends with a newline.
            return result.ToString(0, result.Length);
        }

        public string ReagentName
        {
            get { return this.reagentName; }
            set { this.reagentName = value; }
        }

        public List<double> NegaData
        {
            get { return this.negaData; }
            set { this.negaData = value; }
        }

        public List<double> PosiData
        {
            get { return this.posiData; }
            set { this.posiData = value; }
        }

        public double NegaAV
        {
            get { return this.negaAV; }
            set { this.negaAV = value; }
        }

        public double PosiAV
        {
            get { return this.posiAV; }
            set { this.posiAV = value; }
        }

        public double NegaSD
        {
            get { return this.negaSD; }
            set { this.negaSD = value; }
        }

        public double PosiSD
        {
            get { return this.posiSD; }
            set { this.posiSD = value; }
        }


        /// <summary>
        /// Below this threshold a denominator or mean difference counts as zero, and the metric
        /// becomes NaN.
        /// </summary>
        const double EPSILON = 1e-10;
        public double GetNegaCV()
        {
            return this.Division(this.negaSD, this.negaAV);
        }

        public double GetPosiCV()
        {
            return this.Division(this.posiSD, this.posiAV);
        }

        public double GetSB()
        {
            return this.Division(this.posiAV, this.negaAV);
        }

        public double GetSN()
        {
            // Signal to noise here is the difference of the means divided by the negative group's
            // standard deviation.
            return this.Division(this.posiAV - this.negaAV, this.negaSD);
        }

        private double Division(double numerator, double denominator)
        {
            if (Math.Abs(denominator) >= EPSILON)
            {
                return numerator / denominator;
            }
            else
            {
                return double.NaN;
            }
        }

        public double GetZPrimeFactor()
        {
            var diff = Math.Abs(this.posiAV - this.negaAV);
            if (diff >= EPSILON)
            {
                // Example: positive mean 10, negative mean 2, both SDs 1 gives 1 - 3*2/8 = 0.25.
                // Because the difference is absolute, the result is the same whichever group has
                // the higher mean.
                return 1 - 3 * (this.posiSD + this.negaSD) / diff;
            }
            else
            {
                return double.NaN;
            }
        }

        public string GetValueString(Func<double> getValue)
        {
            double value = 0.0;
            try
            {
                // NaN is not an exception, so it is formatted as text rather than reported as
                // Error.
                value = getValue();
            }
            catch
            {
                return "Error";
            }
            return value.ToString(this.format);
        }
    }
}
