/*
 * Backs the gate edit dialog for one tree. Initialize stores the protocol, the tree's GateSetting
 * and its link setting, then passes the same protocol and GateSetting to a GateSettingViewModel
 * for the left editor and a GateTableSettingViewModel for the right one. The chart setting is
 * either the one the caller hands in or a new scatter chart for the tree's target node. In both
 * cases its data and table gate collections are emptied. TreeName is derived from the link setting
 * and raises change notices together with Source and LinkSetting.
 */
using System;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Gate編集ダイアログのViewModelクラス
    /// </summary>
    public class EditGateViewModel : ViewModelBase, IDisposable
    {
        private AnalysisProtocol protocol;
        /// <summary>
        /// The setter is private, so callers outside the class can set the protocol only through
        /// Initialize.
        /// </summary>
        public AnalysisProtocol Protocol
        {
            get { return protocol; }
            private set { protocol = value; }
        }
        private GateSetting source;
        public GateSetting Source
        {
            get { return source; }
            set
            {
                source = value;
                RaisePropertyChanged("Source");
                RaisePropertyChanged("TreeName");
            }
        }

        private ObjectLinkSetting linkSetting;
        public ObjectLinkSetting LinkSetting
        {
            get { return linkSetting; }
            set
            {
                this.linkSetting = value;
                RaisePropertyChanged("LinkSetting");
                RaisePropertyChanged("TreeName");
            }
        }


        /// <summary>
        /// Gate設定のViewModelオブジェクト
        /// </summary>
        private GateSettingViewModel gateSettingViewModel;
        public GateSettingViewModel GateSettingViewModel
        {
            get { return gateSettingViewModel; }
            set
            {
                this.gateSettingViewModel = value;
                this.RaisePropertyChanged("GateSettingViewModel");
            }
        }

        /// <summary>
        /// Gateテーブル設定のViewModelオブジェクト
        /// </summary>
        private GateTableSettingViewModel gateTableSettingViewModel;
        public GateTableSettingViewModel GateTableSettingViewModel
        {
            get { return gateTableSettingViewModel; }
            set
            {
                this.gateTableSettingViewModel = value;
                this.RaisePropertyChanged("GateTableSettingViewModel");
            }
        }

        public CellChartSettingViewModel ChartSetting
        {
            get;
            set;
        }

        /// <summary>
        /// Returns null until a link setting has been given, e.g. before Initialize or when
        /// Initialize receives null; otherwise it returns the link setting's caption.
        /// </summary>
        public string TreeName
        {
            get
            {
                if (linkSetting == null)
                    return null;
                return linkSetting.Caption;
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Initialize(AnalysisProtocol protocol, GateSetting gateSetting, ObjectLinkSetting linkSetting, FeatureDB featureDB, CellChartSettingViewModel cellChartSettingViewModel = null)
        {
            // Source and LinkSetting are assigned through their setters so the dialog is notified
            // of TreeName before the child editors are built.
            this.Protocol = protocol;
            Source = gateSetting;
            LinkSetting = linkSetting;

            //エディタのうち左側にあるGateSettingエディタに設定値を代入
            var gateSettingVM = new GateSettingViewModel();
            // Both editors receive the very protocol and gateSetting objects passed in, not the
            // clone made below.
            gateSettingVM.Initialize(protocol, gateSetting);
            this.GateSettingViewModel = gateSettingVM;

            //エディタのうち右側にあるGateTableSettingエディタに設定値を代入
            var gateTableSettingVM = new GateTableSettingViewModel();
            gateTableSettingVM.Initialize(protocol, gateSetting);
            this.GateTableSettingViewModel = gateTableSettingVM;

            //重複を防ぐためにゲートリストを空にしたプロトコルの複製を作成する
            var prot = protocol.Clone() as AnalysisProtocol;
            prot.ImagingAnalysisProtocol.GateSettingList.ForEach(item => item.GateInfoList.Clear());

            //ゲートフィルターセッティングの設定
            if (cellChartSettingViewModel != null)
            {
                // A supplied chart setting is kept as it is apart from the gate clearing below, so
                // its node, mode and other settings come from the caller.
                this.ChartSetting = cellChartSettingViewModel;
            }
            else
            {
                // A new chart is built for the tree's target node in thumbnail mode with the chart
                // filter context menu.
                this.ChartSetting = new CellChartSettingViewModel(Source.TargetNode, featureDB, ECellChartMode.Scatter, EChartContextMenuMode.ChartFilter , true);                
            }
            // Both gate collections are emptied every time, including on a reused chart setting,
            // so gates from an earlier session do not carry over.
            this.ChartSetting.DataGates.Clear();
            this.ChartSetting.TableGates.Clear();
        }

        /// <summary>
        /// Nothing is released here; the child view models and chart setting are left as they are.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
