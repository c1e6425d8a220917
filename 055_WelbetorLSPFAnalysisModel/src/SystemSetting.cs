namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// The settings of the analysis system that the user settings start from.
    /// </summary>
    public class SystemSetting
    {
        public AutoAnalysisSetting AutoAnalysisSetting { get; set; }

        public DeepLearningEngineSetting DeepLearningEngineSetting { get; set; }

        public CurveFitSetting CurveFitSetting { get; set; }
    }
}
