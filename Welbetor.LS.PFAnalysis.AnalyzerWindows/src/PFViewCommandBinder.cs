/*
 * Connects the window item provider's shared command set to the commands owned by the main
 * window's view models. Code holding only the provider can then run ribbon, property viewer and
 * data tab actions. BindCommands reads each command property once and stores what it returns. The
 * ribbon, property viewer and data tab view models must therefore exist when it runs. A source
 * property that later returns a different object is not picked up.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PFData.MetaData.CQ1;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class PFViewCommandBinder
    {
        /// <summary>
        /// PFAWindowProviderの各ViewCommandに、ViewModelのCommand/Actionをセットする
        /// </summary>
        /// <param name="target"></param>
        /// <param name="source"></param>
        public static void BindCommands(WindowItemProvider target, MainWindowViewModel source)
        {
            PFViewCommands p = target.ViewCommands;
            RibbonViewModel r = source.RibbonViewModel;

            //RibbonViewModel関連
            p.ManualOpenCommand = r.ManualOpenCommand;
            p.AboutWindowCommand = r.AboutWindowCommand;
            p.ActivationSettingWindowCommand = r.ActivationSettingWindowCommand;
            p.GpuSettingWindowCommand = r.GpuSettingWindowCommand;
            p.MakeSystemAnalysisReportCommand = r.MakeSystemAnalysisReportCommand;
            p.ExitCommand = r.ExitCommand;

            //解析
            p.AnalyzeAnalyzeCommand = r.AnalyzeAnalyzeCommand;
            p.AnalyzeBatchCommand = r.AnalyzeBatchCommand;
            p.SetProtocolToViewerCommand = r.SetProtocolToViewerCommand;
            p.RangeWellsCommand = r.RangeWellsCommand;
            p.RangeTimeCommand = r.RangeTimeCommand;
            p.RangeFieldsCommand = r.RangeFieldsCommand;
            p.RangeZCommand = r.RangeZCommand;
            p.TemplateLoadCommand = r.TemplateLoadCommand;
            p.TemplateSaveCommand = r.TemplateSaveCommand;
            p.AssembleChannelCommand = r.AssembleChannelCommand;
            p.AssembleObjectCommand = r.AssembleObjectCommand;
            p.AssembleAlgorithmCommand = r.AssembleAlgorithmCommand;
            p.AssembleLinkCommand = r.AssembleLinkCommand;
            p.AssembleTrackingCommand = r.AssembleTrackingCommand;
            p.AssembleFeatureCommand = r.AssembleFeatureCommand;

            p.RecognizeCommand = r.RecognizeCommand;

            p.PreviewAnalyzeCommand = r.PreviewAnalyzeCommand;

            //ゲーティング
            p.AssembleGateCommand = r.AssembleGateCommand;

            //後処理
            p.AssemblePostCommand = r.AssemblePostCommand;

            // お知らせ 2018/09/01
            p.InformationExperimentCommand = r.InformationExperimentCommand;
            p.InformationPreprocessCommand = r.InformationPreprocessCommand;

            // 学習データ
            p.MakeDeepDetectionDataCommand = r.MakeDeepDetectionDataCommand;
            p.MakeDeepSegmentationDataCommand = r.MakeDeepSegmentationDataCommand;
            p.StartDeepTrainingCommand = r.StartDeepTrainingCommand;

            //レポート
            p.ReportSnapShotCommand = r.ReportSnapShotCommand;
            p.ReportMovieCommand = r.ReportMovieCommand;
            p.ReportMultiSnapCommand = r.ReportMultiSnapCommand;
            p.ReportCSVCommand = r.ReportCSVCommand;

            //全般
            p.SaveViewSettingCommand = r.SaveViewSettingCommand;

            //バッチ
            p.AddBatchCommand = r.AddBatchCommand;
            p.NetworkSettingCommand = r.NetworkSettingCommand;
            p.StartBatchCommand = r.StartBatchCommand;
            p.StopNextCommand = r.StopNextCommand;
            // StopNext, StopAvort and StopEnd stay three separate commands on the provider, each
            // taken from the ribbon command of the same name.
            p.StopAvortCommand = r.StopAvortCommand;
            p.StopEndCommand = r.StopEndCommand;

            //PropertyViewerViewModel関連
            PropertyViewerViewModel pp = source.PropertyViewerViewModel;
            // The property viewer's ChangeTabCommand is exposed under a longer name on the
            // provider.
            p.ChangeTabOfPropertyViewerCommand = pp.ChangeTabCommand;

            //データタブ
            DataTabViewModel dp = source.DataTabViewModel;
            // The data tab supplies the cache-open and manual convert commands.
            p.OpenDataFromCacheCommand = dp.OpenDataFromCacheCommand;
            p.ManualConvertCommand = dp.ManualConvertCommand;
        }
    }
}
