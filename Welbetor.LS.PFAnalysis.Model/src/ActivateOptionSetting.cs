/*
 * Holds one on/off switch for each optional analysis feature, thirteen in all, as a plain settable
 * object. Each property reads and writes only its own private field, with no checks and no links
 * between switches, so turning one on never changes another. A new instance has every switch off,
 * because bool fields start as false, so whoever builds or loads the settings must set the ones
 * wanted. The object carries no logic of its own; it only stores the flags for the code that reads
 * them.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 解析オプション
    /// </summary>
    public class ActivateOptionSetting
    {
        /// <summary>
        /// 3次元表示を有効化する
        /// </summary>
        public bool Enable3DViewer
        {
            // The getter and setter pass the value straight through to the field, and every
            // property below follows the same pattern.
            get { return this.enable3DViewer; }
            set { this.enable3DViewer = value; }
        }

        /// <summary>
        /// ディープラーニングを有効化する
        /// </summary>
        public bool EnableDeepLearning
        {
            get { return this.enableDeepLearning; }
            set { this.enableDeepLearning = value; }
        }

        /// <summary>
        /// DLTを有効化する
        /// </summary>
        public bool EnableDeepLearningTool
        {
            get { return this.enableDeepLearningTool; }
            set { this.enableDeepLearningTool = value; }
        }

        /// <summary>
        /// 解析にかけるかどうかを変更する機能を有効化する
        /// </summary>
        public bool EnableNoAnalysisMode
        {
            get { return this.enableNoAnalysisMode; }
            set { this.enableNoAnalysisMode = value; }
        }

        /// <summary>
        /// 同一視野での時間経過解析を有効化する
        /// </summary>
        public bool EnableTimeInSameRegion
        {
            get { return this.enableTimeInSameRegion; }
            set { this.enableTimeInSameRegion = value; }
        }

        /// <summary>
        /// トラッキング情報の蓄積を有効化する
        /// </summary>
        public bool EnableTracking
        {
            // Tracking and TimeInSameRegion are separate flags, and enabling one does not set the
            // other.
            get { return this.enableTracking; }
            set { this.enableTracking = value; }
        }

        /// <summary>
        /// ディープエリア抽出を有効化する
        /// </summary>
        public bool EnableDeepAreaFinder
        {
            get { return this.enableDeepAreaFinder; }
            set { this.enableDeepAreaFinder = value; }
        }

        /// <summary>
        /// ディープディテクションを有効化する
        /// </summary>
        public bool EnableDeepDetection
        {
            get { return this.enableDeepDetection; }
            set { this.enableDeepDetection = value; }
        }

        /// <summary>
        /// ゲート機能を有効化する
        /// </summary>
        public bool EnableGate
        {
            get { return this.enableGate; }
            set { this.enableGate = value; }
        }

        /// <summary>
        /// CE用機能を有効化する
        /// </summary>
        public bool EnableCEBrightField
        {
            get { return this.enableCEBrightField; }
            set { this.enableCEBrightField = value; }
        }

        /// <summary>
        /// 機械学習機能を有効化する
        /// </summary>
        public bool EnableMachineLearning
        {
            get { return this.enableMachineLearning; }
            set { this.enableMachineLearning = value; }
        }

        /// <summary>
        /// ディープ画像ゲートを有効化する
        /// </summary>
        public bool EnableDeepImageGate
        {
            get { return this.enableDeepImageGate; }
            set { this.enableDeepImageGate = value; }
        }

        /// <summary>
        /// サーバ機能を有効化する
        /// </summary>
        public bool EnableWelbetorServer
        {
            get { return this.enableWelbetorServer; }
            set { this.enableWelbetorServer = value; }
        }

        /// <summary>
        /// Backing fields, one for each property. None has an initializer, so each starts as false
        /// until its setter is called. Nothing here loops over the flags, so a new switch needs its
        /// own field and a matching property.
        /// </summary>
        private bool enable3DViewer;
        private bool enableDeepLearning;
        private bool enableDeepLearningTool;
        private bool enableNoAnalysisMode;
        private bool enableTimeInSameRegion;
        private bool enableTracking;
        private bool enableDeepAreaFinder;
        private bool enableDeepDetection;
        private bool enableGate;
        private bool enableCEBrightField;
        private bool enableMachineLearning;
        private bool enableDeepImageGate;
        private bool enableWelbetorServer;
    }
}
