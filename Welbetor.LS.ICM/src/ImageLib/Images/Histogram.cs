namespace  Welbetor.LS.ICM.ImageLib.Images
{
    /// <summary>
    /// ヒストグラムを表すクラス
    /// </summary>
    public class Histogram
    {
        /// <summary>
        /// ヒストグラムデータ配列
        /// </summary>
        public int[] Data;

        /// <summary>
        /// ビンデータ
        /// </summary>
        public double DataBining { get; set; }

        /// <summary>
        /// 最小値のインデックス
        /// </summary>
        private int min;

        /// <summary>
        /// 最大値のインデックス
        /// </summary>
        private int max;

        /// <summary>
        /// サンプル数
        /// </summary>
        public int SamplesCount { get; set; }

        /// <summary>
        /// 最大頻度
        /// </summary>
        public int MaxFrequency { get; private set; }

        /// <summary>
        /// 最小値のインデックス
        /// </summary>
        public int Min
        {
            get
            {
                return min;
            }
            set
            {
                min = value;
            }
        }

        /// <summary>
        /// 最大値のインデックス
        /// </summary>
        public int Max
        {
            get
            {
                return max;
            }
            set
            {
                max = value;
            }
        }

        /// <summary>
        /// 最小値のインデックス
        /// </summary>
        private int minσ;

        /// <summary>
        /// 最大値のインデックス
        /// </summary>
        private int maxσ;

        /// <summary>
        /// ヒストグラム原点
        /// </summary>
        public int Origin { get; set; }


        /// <summary>
        /// 最小値のインデックス（ノイズ除去）
        /// </summary>
        public int Minσ
        {
            get
            {
                return minσ;
            }
            set
            {
                minσ = value;
            }
        }

        /// <summary>
        /// 最大値のインデックス（ノイズ除去）
        /// </summary>
        public int Maxσ
        {
            get
            {
                return maxσ;
            }
            set
            {
                maxσ = value;
            }
        }


        /// <summary>
        /// 最大頻度を表すプロパティをセットする
        /// </summary>
        /// <param name="data">ヒストグラムデータ</param>
        public void SetMaxFrequency(int[] data)
        {
            // An empty array leaves MaxFrequency at int.MinValue.
            int max = int.MinValue;
            for (int i = 0; i < data.Length; i++)
            {
                int x = data[i];
                max = (x > max) ? (x) : (max);
            }

            this.MaxFrequency = max;
        }
    }
}
