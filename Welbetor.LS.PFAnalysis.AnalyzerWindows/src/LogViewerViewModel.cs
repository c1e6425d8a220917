using System;
using System.Windows.Threading;
using PFUtil = Welbetor.LS.PF.Utility.Util;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ログ表示のビューモデル
    /// </summary>
    public class LogViewerViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// アカウント情報を公開
        /// </summary>
        public AccountProvider AccountProvider { get { return AppProvider.Current.AccountProvider; } }

        /// <summary>
        /// 設定情報を公開
        /// </summary>
        public SettingProvider SettingProvider { get { return AppProvider.Current.SettingProvider; } }

        /// <summary>
        /// 状態管理情報を公開
        /// </summary>
        public SoftwareStatusProvider StatusProvider { get { return AppProvider.Current.StatusProvider; } }

        /// <summary>
        /// ログ管理情報を公開
        /// </summary>
        public LogProvider Logger { get { return AppProvider.Current.Logger; } }

        /// <summary>
        /// ウィンドウ管理情報を公開
        /// </summary>
        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }

        /// <summary>
        /// ソフトウェアログ
        /// </summary>
        LogListControlViewModel softwareLogList = new SoftwareLogListControlViewModel();

        /// <summary>
        /// ソフトウェアログ
        /// </summary>
        public LogListControlViewModel SoftwareLogList
        {
            // Declared as the base type but created as a SoftwareLogListControlViewModel.
            get { return softwareLogList; }
            set
            {
                // Replacing a list here does not Initialize the new one or Dispose the old one;
                // the caller must do both.
                softwareLogList = value;
                RaisePropertyChanged("SoftwareLogList");
            }
        }

        /// <summary>
        /// 計測データ(撮像)ログ
        /// </summary>
        MeasurementDataLogListControlViewModel measurementLogList = new MeasurementDataLogListControlViewModel();

        /// <summary>
        /// 計測データ(撮像)ログ
        /// </summary>
        public MeasurementDataLogListControlViewModel MeasurementLogList
        {
            get { return measurementLogList; }
            set
            {
                measurementLogList = value;
                RaisePropertyChanged("MeasurementLogList");
            }
        }

        /// <summary>
        /// 解析データログ
        /// </summary>
        AnalysisDataLogListControlViewModel analysisLogList = new AnalysisDataLogListControlViewModel();

        /// <summary>
        /// 解析データログ
        /// </summary>
        public AnalysisDataLogListControlViewModel AnalysisLogList
        {
            get { return analysisLogList; }
            set
            {
                analysisLogList = value;
                RaisePropertyChanged("AnalysisLogList");
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // Each list sets itself up here; Dispose releases the same three so that any
            // subscriptions made now are removed.
            softwareLogList.Initialize();
            measurementLogList.Initialize();
            analysisLogList.Initialize();
        }

        /// <summary>
        /// 解放処理
        /// </summary>
        public void Dispose()
        {
            // Must mirror Initialize. A list left undisposed keeps whatever handlers it
            // registered.
            softwareLogList.Dispose();
            measurementLogList.Dispose();
            analysisLogList.Dispose();
        }
    }
}
