/*
 * Holds the objects one window works with as plain read/write properties: the displayed
 * measurement, the edited protocol, the last-open info, the gate previewer, the cursor, the
 * argument service, the view commands and the previous analysis range. Every field except the
 * argument service and the range setting starts as a new instance, so those two read null until
 * assigned. No setter checks or copies the value it is given.
 */
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    /// <summary>
    /// WindowItemを管理するクラス
    /// </summary>
    public class WindowItemProvider
    {
        /// <summary>
        /// 管理対象：表示PFファイル
        /// </summary>
        private MeasurementDataProvider viewMeasurement = new MeasurementDataProvider();
        /// <summary>
        /// 管理対象：表示PFファイル
        /// </summary>
        public MeasurementDataProvider ViewMeasurement
        {
            // Each read returns the same instance, so all callers share and change one provider
            // object.
            get { return viewMeasurement; }
            // Assigning replaces the reference; code that kept the previous provider still uses
            // the old object.
            set { this.viewMeasurement = value; }
        }

        /// <summary>
        /// 管理対象：編集プロトコル
        /// </summary>
        private ProtocolProvider editProtocol = new ProtocolProvider();
        /// <summary>
        /// 管理対象：編集プロトコル
        /// </summary>
        public ProtocolProvider EditProtocol
        {
            get { return this.editProtocol; }
            set { this.editProtocol = value; }
        }

        /// <summary>
        /// 最終表示PFファイル情報
        /// </summary>
        private OpenMeasurementCommandInfo lastOpenMeasurementInfo = new OpenMeasurementCommandInfo();
        /// <summary>
        /// 最終表示PFファイル情報
        /// </summary>
        public OpenMeasurementCommandInfo LastOpenMeasurementInfo
        {
            get { return this.lastOpenMeasurementInfo; }
            set { this.lastOpenMeasurementInfo = value; }
        }

        /// <summary>
        /// ゲートプレビュー処理
        /// </summary>
        private GatePreviewProvider gatePreviewer = new GatePreviewProvider();
        /// <summary>
        /// ゲートプレビュー処理
        /// </summary>
        public GatePreviewProvider GatePreviewer
        {
            // A new previewer brings its own GatePreviewManager, because each GatePreviewProvider
            // creates one when it is constructed.
            get { return this.gatePreviewer; }
            set { this.gatePreviewer = value; }
        }

        /// <summary>
        /// メインウインドウのカーソル情報
        /// </summary>
        private MainWindowCursor mainWindowCursor = new MainWindowCursor();
        /// <summary>
        /// メインウインドウのカーソル情報
        /// </summary>
        public MainWindowCursor MainWindowCursor
        {
            get { return this.mainWindowCursor; }
            set { this.mainWindowCursor = value; }
        }

        /// <summary>
        /// シリアライズデータ配信サービス
        /// </summary>
        private ArgumentCommunicationService argService = null;
        /// <summary>
        /// シリアライズデータ配信サービス
        /// </summary>
        public ArgumentCommunicationService ArgService
        {
            // The field starts null, so readers must check for null until a service has been
            // assigned.
            get { return this.argService; }
            set { this.argService = value; }
        }

        /// <summary>
        /// Viewコマンド実行クラス
        /// </summary>
        private PFViewCommands pfViewCommands = new PFViewCommands();
        /// <summary>
        /// Viewコマンド実行クラス
        /// </summary>
        public PFViewCommands ViewCommands
        {
            get { return this.pfViewCommands; }
            set { this.pfViewCommands = value; }
        }

        /// <summary>
        /// 前回解析範囲
        /// </summary>
        private AnalysisRangeSetting previewAnalysisRangeSetting;
        /// <summary>
        /// 前回解析範囲
        /// </summary>
        public AnalysisRangeSetting PreviewAnalysisRangeSetting
        {
            // This field has no initializer, so it reads null until the first assignment.
            get { return previewAnalysisRangeSetting; }
            set { previewAnalysisRangeSetting = value; }
        }


    }
}
