/*
 * A view model for an about tab that holds version details and an activation code. The constructor
 * fills a VersionInfoCollecter in offline viewer mode with a fixed product name. Initialize builds
 * a short-lived ActivationSettingViewModel, configures it, runs its own Initialize and copies its
 * activation code into this object. The provider properties only forward to AppProvider.Current,
 * and Dispose does nothing.
 */
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.Extensions;
using Welbetor.LS.PFData.MetaData;
using System;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 情報確認画面ViewModel
    /// </summary>
    public class AboutTabViewModel : ViewModelBase, IDisposable
    {

        /// <summary>
        /// Version Info Collecter
        /// </summary>
        public VersionInfoCollecter VIC
        {
            get
            {
                return vic;
            }
            // The setter raises no property change, so a binding will not see a collector swapped
            // in after it first reads VIC.
            set
            {
                vic = value;
            }
        }


        /// <summary>
        /// Activation Code
        /// </summary>
        public string ActivationCode
        {
            get
            {
                return activationCode;
            }
            // The setter raises no change notification, and Initialize writes the backing field
            // directly, so bindings pick up a new code only when they read the property again.
            set
            {
                activationCode = value;
            }
        }

        /// <summary>
        /// alias to AccountProvider
        /// </summary>
        public AccountProvider AccountProvider
        {
            // Each alias reads AppProvider.Current on every access, so it returns whatever
            // provider is current at that moment; nothing is cached here.
            get { return AppProvider.Current.AccountProvider; }
        }

        /// <summary>
        /// alias to SettingProvider
        /// </summary>
        public SettingProvider SettingProvider
        {
            get { return AppProvider.Current.SettingProvider; }
        }

        /// <summary>
        /// alias to SoftwareStatusProvider
        /// </summary>
        public SoftwareStatusProvider StatusProvider
        {
            get { return AppProvider.Current.StatusProvider; }
        }

        /// <summary>
        /// alias to LogProvider
        /// </summary>
        public LogProvider Logger
        {
            get { return AppProvider.Current.Logger; }
        }

        /// <summary>
        /// alias to SingleAnalysisProvider
        /// </summary>
        public SingleAnalysisProvider Analyzer
        {
            get { return AppProvider.Current.Analyzer; }
        }

        /// <summary>
        /// alias to BatchJobProvider
        /// </summary>
        public BatchJobProvider BatchJobProvider
        {
            get { return AppProvider.Current.BatchJobProvider; }
        }

        /// <summary>
        /// alias to AutoAnalysisProvider
        /// </summary>
        public AutoAnalysisProvider AutoAnalysisProvider
        {
            get { return AppProvider.Current.AutoAnalysisProvider; }
        }

        /// <summary>
        /// alias to WindowItemProvider
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }

        /// <summary>
        /// Initialization processing.
        /// </summary>
        public void Initialize()
        {
            // The pattern gives eight date digits, a literal T, then six time digits with a
            // 24-hour hour.
            const string LICENSE_FORMAT = "yyyyMMdd'T'HHmmss";

            // The catch sits inside the using block, so avm is disposed both after a successful
            // read and after a failure.
            using (var avm = new ActivationSettingViewModel())
            {
                // 起動時に強制的にアクティベーション画面が開くようにする場合は false=計測制御 or true=解析 を指定
                avm.IsForceShowDialog = false;

                // The version passed on is the assembly file version read from the static
                // VersionInfoCollecter member, not from the VIC instance.
                avm.Version = Welbetor.LS.PF.Utility.VersionInfoCollecter.AssemblyFileVersion;

                // オフラインアクティベーションに必要とするライセンスファイルを共有出力/共有入力するために、
                // 対象となるローカルフォルダを指定
                avm.InfoFolderPath = FolderUtil.ShareActivation;

                // ライセンスの日付のフォーマットを定義
                avm.LICENSE_FORMAT = LICENSE_FORMAT;
                // All avm properties are assigned before avm.Initialize is called, and the code is
                // read only after that call returns.
                try
                {
                    // 初期設定を呼び出して、ライセンスのファイルのエンコードを開始する。
                    avm.Initialize();

                    // Reached only when avm.Initialize does not throw; on failure activationCode
                    // keeps its previous value, which is null on the first run.
                    activationCode = avm.ActivationCode;
                }
                catch (Exception except)
                {
                    // アクティベーション画面の初期化で何らかの理由で失敗した場合は、エラーを表示する。
                    MessageBox.Show(except.ToString());
                }
            }

        }


        #region メンバ

        /// <summary>
        /// バージョン情報
        /// </summary>
        private VersionInfoCollecter vic;

        /// <summary>
        /// アクティベーションコード
        /// </summary>
        private string activationCode;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// default constructor
        /// </summary>
        public AboutTabViewModel()
        {

            // VIC is set through the property, and no notification is raised, which is fine
            // because no binding exists yet during construction.
            VIC = new VersionInfoCollecter
                       {
                           IsOffLineViewerMode = true,
                           ProductName = "CellPathfinder Software"
                       };


        }

        #endregion

        #region IDispose メソッドを実装する

        /// <summary>
        /// リソースの開放を行うメソッド
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

    }
}
