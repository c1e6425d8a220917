/*
 * Holds two sets of thread pool minimum settings, a normal set and a fast-timer set, and applies
 * either one to ThreadPool. Each set has a worker count, an IO count and a flag for keeping at
 * least the system minimum. The static constructor records the pool's minimums once, when the type
 * is first used. The static SetThreadPoolMinThreads uses those recorded values to replace counts
 * of zero or less, and as a floor when the flag is set. The settings go to and from one XML
 * element through GetElement and GetInstance, and GenDefault builds a preset from the recorded
 * values.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// スレッドプールの最小スレッド数のパラメータ
    /// </summary>
    [Serializable]
    public class MinThreadParameter : ICloneable
    {
        public const string Element_Name = "MinThreadParameter";

        //プロセススレッド数のデフォルトの最小値
        private const int MIN_WORKER_THREAD_COUNT = 32;
        private const int MIN_IO_THREAD_COUNT = 16;

        private const int DEFAULT_FAST_TIME_THREAD_OFFSET = 0;
        //デフォルトのシステム最小値
        public static int system_work_min_thread = 0;
        /// <summary>
        /// Filled by the static constructor; they are public and writable, so
        /// SetThreadPoolMinThreads and GenDefault use whatever they hold at call time.
        /// </summary>
        public static int system_io_min_thread = 0;

        /// <summary>
        /// プロセススレッド数の最小値(0以下=システムの既定値)
        /// </summary>
        public int MinWorkerThreadCount
        {
            get { return minWorkerThreadCount; }
            set { minWorkerThreadCount = value; }
        }
        /// <summary>
        /// These initializers (32, 16, true) apply to every new instance, so GetInstance starts
        /// from them before overwriting each one from the XML.
        /// </summary>
        private int minWorkerThreadCount = MIN_WORKER_THREAD_COUNT; //最小値で初期化

        
        public int MinIOThreadCount
        {
            get { return minIOThreadCount; }  
            set { minIOThreadCount = value; }
        }
        private int minIOThreadCount = MIN_IO_THREAD_COUNT; //最小値で初期化

        /// <summary>
        /// システムの最小値との比較設定
        /// </summary>
        public bool IsMinimumWithSystem
        {
            get { return isMinimumWithSystem; }
            set { isMinimumWithSystem = value; }
        }
        private bool isMinimumWithSystem = true; //trueで初期化


        /// <summary>
        /// プロセススレッド数の最小値(0以下=システムの既定値)
        /// 迅速なタイマー用
        /// </summary>
        public int FastTimeMinWorkerThreadCount
        {
            get { return fastTimeMinWorkerThreadCount; }
            set { fastTimeMinWorkerThreadCount = value; }
        }
        /// <summary>
        /// A value of 0 means the recorded system minimum once it passes through
        /// SetThreadPoolMinThreads.
        /// </summary>
        private int fastTimeMinWorkerThreadCount = 0;

        /// <summary>
        /// 迅速なタイマー用
        /// </summary>
        public int FastTimeMinIOThreadCount
        {
            get { return fastTimeMinIOThreadCount; }
            set { fastTimeMinIOThreadCount = value; }
        }
        private int fastTimeMinIOThreadCount = 0;

        /// <summary>
        /// 迅速なタイマー用
        /// システムの最小値との比較設定
        /// </summary>
        public bool IsFastTimeMinimumWithSystem
        {
            get { return isFastTimeMinimumWithSystem; }
            set { isFastTimeMinimumWithSystem = value; }
        }
        private bool isFastTimeMinimumWithSystem = false; //falseで初期化


        /// <summary>
        /// Runs once before the first use of the type, so the recorded values are the pool minimums
        /// in effect then; later SetMinThreads calls made here do not update them.
        /// </summary>
        static MinThreadParameter()
        {
            GetSystemThreadPoolMinThreads(out system_work_min_thread, out system_io_min_thread);
        }

        /// <summary>
        /// システムのスレッドプール最小値を取得
        /// </summary>
        public static void GetSystemThreadPoolMinThreads(out int workMinThread, out int ioMinThead)
        {
            try
            {
                System.Threading.ThreadPool.GetMinThreads(out workMinThread, out ioMinThead);
            }
            catch
            {
                //引数正常取得できない場合の仮対策
                workMinThread = Environment.ProcessorCount;
                // If GetMinThreads throws, both counts fall back to the processor count.
                ioMinThead = Environment.ProcessorCount;
            }
        }

        /// <summary>
        /// スレッドプールの最小値設定
        /// </summary>
        public static void SetThreadPoolMinThreads(int threadCount, int ioThreadCount, bool isMinimumWithSystemCount = false)
        {
            // スレッド数/IOスレッド数に値が入っていれば使用、無ければDefault
            int workCount = (threadCount > 0 ? threadCount : system_work_min_thread);
            // Example with recorded minimums 8 and 8: a threadCount of 0 gives 8, and 32 stays 32.
            int ioCount = (ioThreadCount > 0 ? ioThreadCount : system_io_min_thread);

            // With the flag set, a threadCount of 4 and a system value of 8 give 8; without the
            // flag, 4 is passed on and can lower the pool minimum.
            if (isMinimumWithSystemCount)
            {
                // 最低システム件数と比較して大きい方を採用する
                workCount = Math.Max(system_work_min_thread, workCount);
                ioCount = Math.Max(system_io_min_thread, ioCount);
            }

            try
            {
                // ThreadPool.SetMinThreads reports a rejected value through its bool result rather
                // than an exception, leaving the minimums unchanged; that result is not used here.
                System.Threading.ThreadPool.SetMinThreads(workCount, ioCount);
            }
            catch
            {
                //引数正常取得できない場合の仮対策
            }
        }

        public void SetThreadPoolMinThreads()
        {
            // Applies the normal set.
            SetThreadPoolMinThreads( MinWorkerThreadCount, MinIOThreadCount, IsMinimumWithSystem);
        }

        /// <summary>
        /// 迅速なタイマー用
        /// </summary>
        public void SetThreadPoolMinThreadsForFastTime()
        {
            // Applies the fast-timer set, which by default has the system-floor flag off.
            SetThreadPoolMinThreads(FastTimeMinWorkerThreadCount, FastTimeMinIOThreadCount, IsFastTimeMinimumWithSystem);
        }

        #region Xml用

        /// <summary>
        /// MinThreadParameter をXElementから作成
        /// </summary>
        public static MinThreadParameter GetInstance(XElement element)
        {
            MinThreadParameter minThreadParam = new MinThreadParameter();
            // All six attributes are needed; a missing one makes its non-nullable cast throw.
            minThreadParam.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return minThreadParam;
        }

        /// <summary>
        /// XElement に変換
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "MinWorkerThreadCount", this.MinWorkerThreadCount);
            element.SetAttributeValue(ns + "MinIOThreadCount", this.MinIOThreadCount);
            element.SetAttributeValue(ns + "IsMinimumWithSystem", this.IsMinimumWithSystem);

            element.SetAttributeValue(ns + "FastTimeMinWorkerThreadCount", this.FastTimeMinWorkerThreadCount);
            element.SetAttributeValue(ns + "FastTimeMinIOThreadCount", this.FastTimeMinIOThreadCount);
            element.SetAttributeValue(ns + "IsFastTimeMinimumWithSystem", this.IsFastTimeMinimumWithSystem);

            return element;
        }


        /// <summary>
        /// XElement から、クラスのメンバを設定する
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.MinWorkerThreadCount = (int)element.Attribute(ns + "MinWorkerThreadCount");
            this.MinIOThreadCount = (int)element.Attribute(ns + "MinIOThreadCount");
            this.IsMinimumWithSystem = (bool)element.Attribute(ns + "IsMinimumWithSystem");

            this.FastTimeMinWorkerThreadCount = (int)element.Attribute(ns + "FastTimeMinWorkerThreadCount");
            this.FastTimeMinIOThreadCount = (int)element.Attribute(ns + "FastTimeMinIOThreadCount");
            this.IsFastTimeMinimumWithSystem = (bool)element.Attribute(ns + "IsFastTimeMinimumWithSystem");
        }

        #endregion

        #region ICloneable

        public object Clone()
        {
            // Every field is an int or a bool, so the member-wise copy shares nothing with the
            // original.
            return this.MemberwiseClone() as MinThreadParameter;
        }

        #endregion


        /// <summary>
        /// 既定値を生成する
        /// </summary>
        public static MinThreadParameter GenDefault()
        {
            int workMinThread = system_work_min_thread;
            int ioMinThead = system_io_min_thread;

            // Example with recorded minimums 8 and 8: the fast counts become 8 and 8; a recorded
            // value of 0 or less becomes 1.
            MinThreadParameter param = new MinThreadParameter()
            {
                MinWorkerThreadCount = MIN_WORKER_THREAD_COUNT,
                MinIOThreadCount = MIN_IO_THREAD_COUNT,
                IsMinimumWithSystem = true,

                FastTimeMinWorkerThreadCount = (workMinThread > 0 ? workMinThread : 1),
                FastTimeMinIOThreadCount = (ioMinThead > 0 ? ioMinThead : 1),
                IsFastTimeMinimumWithSystem = false
            };
            return param;
        }

    }

}
