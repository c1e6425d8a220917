/*
 * Abstract base for every detection-parameter class here, carrying the inputs they all share:
 * three source names, the method choice, a decimal range with its on/off flag, and a training
 * flag. Each property only reads or writes its own field, so a subclass or loader must fill them.
 * A new object has null strings and false flags.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 検知方法パラメータのベースとなるクラスです。
    /// </summary>
    public abstract class ClassifierParameter
    {
        /// <summary>
        /// 輝度信号画像
        /// </summary>
        public string Src
        {
            get { return this.src; }
            set { this.src = value; }
        }

        /// <summary>
        /// 位置信号
        /// </summary>
        public string Src2
        {
            get { return this.src2; }
            set { this.src2 = value; }
        }

        /// <summary>
        /// ポイント
        /// </summary>
        public string Src3
        {
            get { return this.src3; }
            set { this.src3 = value; }
        }

        /// <summary>
        /// 認識方法
        /// </summary>
        public KeyDataList Method
        {
            get { return this.method; }
            set { this.method = value; }
        }

        /// <summary>
        /// 数値範囲
        /// </summary>
        public MinMax<decimal> Range
        {
            // Range is decimal, unlike the double sizes in the subclasses. It is kept whether or
            // not IsRangeMode is true, because changing the flag does not clear it.
            get { return this.range; }
            set { this.range = value; }
        }

        /// <summary>
        /// 数値範囲モードの有効(true)・無効(false)
        /// </summary>
        public bool IsRangeMode
        {
            get { return this.isRangeMode; }
            set { this.isRangeMode = value; }
        }

        /// <summary>
        /// TrainMode
        /// </summary>
        public bool IsTrainMode
        {
            get { return this.isTrainMode; }
            set { this.isTrainMode = value; }
        }

        private string src;
        private string src2;
        private string src3;
        private KeyDataList method;
        private MinMax<decimal> range;
        private bool isRangeMode;
        private bool isTrainMode;
    }
}
