/*
 * Holds histogram bin counts in Data, next to integer and floating settings that callers fill in
 * themselves. MaxFrequency is the only value computed here: SetMaxFrequency derives it from
 * whatever array it is given, not from Data.
 */
namespace Welbetor.LS.ICM.ImageLib.Images
{
    public class Histogram
    {
        /// <summary>
        /// ヒストグラムデータ
        /// </summary>
        public int[] Data;

        private int min= 0;
        public int Min
        {
            get { return min; }
            set { min = value; }
        }

        private int max = 0;
        public int Max
        {
            get { return max; }
            set { max = value; }
        }

        private int minσ = 0;
        public int Minσ
        {
            get { return minσ; }
            set { minσ = value; }
        }

        private int maxσ = 0;
        public int Maxσ
        {
            get { return maxσ; }
            set { maxσ = value; }
        }

        public double DataBining { get; set; }

        public int SamplesCount { get; set; }

        public int MaxFrequency { get; private set; }

        public int Origin { get; set; }

        // MaxFrequencyを更新する
        public void SetMaxFrequency(int[] data) {
            // Starting from int.MinValue lets any count win the first comparison, so {3, 9, 4}
            // gives 9. An empty array leaves MaxFrequency at int.MinValue.
            var tmpMax = int.MinValue;
            for (var i = 0; i < data.Length; i++) {
                var value = data[i];
                tmpMax = value > tmpMax ? value : tmpMax;
            }
            MaxFrequency = tmpMax;
        }
    }
}
