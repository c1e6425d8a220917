using System;
using System.IO;
using System.Reflection;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The analyzer picks the provider that runs a job from the protocol's pre-processing: a
    /// deep-image response step the response provider, a threshold step the threshold provider,
    /// a training-only protocol (console -train) the training provider.
    /// </summary>
    public class RunningProviderTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "running-" + Guid.NewGuid().ToString("N"));
        private readonly SettingProvider oldSetting = AppProvider.Current.SettingProvider;
        private readonly SingleAnalysisProvider oldAnalyzer = AppProvider.Current.Analyzer;

        public RunningProviderTests()
        {
            Directory.CreateDirectory(dir);
            AppProvider.Current.SettingProvider = new SettingProvider { ActivateOptionSetting = new ActivateOptionSetting() };
        }

        public void Dispose()
        {
            AppProvider.Current.SettingProvider = oldSetting;
            AppProvider.Current.Analyzer = oldAnalyzer;
            Directory.Delete(dir, true);
        }

        private static object Running(SingleAnalysisProvider analyzer)
        {
            return typeof(SingleAnalysisProvider).GetField("runningProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(analyzer);
        }

        private static AnalysisProtocol With(PreProcessType type)
        {
            return new AnalysisProtocol { PreProcessList = new PreProcessList { new PreProcess { IsValid = true, ProcessType = type } } };
        }

        [Fact]
        public void ResponsePreProcess_PicksTheResponseProvider_ThresholdTheThresholdProvider()
        {
            var analyzer = new SingleAnalysisProvider();

            analyzer.SelectRunningProvider(With(PreProcessType.DeepImageResponse), false);
            Assert.Same(analyzer.DeepImageResponseProvider, Running(analyzer));

            analyzer.SelectRunningProvider(With(PreProcessType.DeepImageThreshold), false);
            Assert.Same(analyzer.DeepImageThresholdProvider, Running(analyzer));
        }

        // ConsoleEngine's -train runs InitJob with the training folder and the saved training
        // protocol, then StartTrain on the provider InitJob chose. ProtocolProvider.Load names the
        // logger, whose screen captures are WPF images, so under Mono the saved protocol is read
        // with AnalysisProtocol.Load and handed to the protocol overload, which chooses alike.
        [Fact]
        public void ConsoleTrain_ReachesTheTrainingProvider()
        {
            string protocolPath = Path.Combine(dir, "Train.ptl");
            ProtocolProvider.GetDeepLearningTrainProtocol("user", new DeepLearningTrainSetting()).Save(protocolPath);
            AppProvider.Current.Analyzer = new SingleAnalysisProvider();

            AppProvider.Current.Analyzer.InitJob(Path.Combine(dir, "dataset"), AnalysisProtocol.Load(protocolPath, null, false));

            Assert.Same(AppProvider.Current.Analyzer.DeepLearningTrainProvider, Running(AppProvider.Current.Analyzer));
            Assert.NotNull(AppProvider.Current.Analyzer.DeepLearningTrainProvider.Protocol);
        }
    }
}
