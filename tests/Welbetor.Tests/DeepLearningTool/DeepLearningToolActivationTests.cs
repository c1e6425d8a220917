using Welbetor.LS.PFAnalysis.DeepLearningTool;
using Welbetor.LS.PFAnalysis.Model;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The licence gate of the deep-learning tool: App.OnStartup opens no main window unless
    /// AppSetting.CanDeepLearningTool holds after CheckActivation (which itself shows WPF dialogs and
    /// so does not run under Mono; the flags it leaves are tested here).
    /// </summary>
    public class DeepLearningToolActivationTests
    {
        [Fact]
        public void Tool_WithoutActivation_IsRefused()
        {
            var setting = AppSetting.Current;
            try
            {
                // Before any activation check.
                setting.ActivateOption = null;
                Assert.False(setting.CanDeepLearningTool);

                // What a failed CheckActivation leaves: an option object with the default flags.
                setting.ActivateOption = new ActivateOptionSetting();
                Assert.False(setting.CanDeepLearningTool);
            }
            finally
            {
                setting.ActivateOption = null;
            }
        }

        [Fact]
        public void Tool_NeedsDeepLearningAndToolLicence()
        {
            var setting = AppSetting.Current;
            try
            {
                setting.ActivateOption = new ActivateOptionSetting { EnableDeepLearning = true };
                Assert.False(setting.CanDeepLearningTool);

                setting.ActivateOption = new ActivateOptionSetting { EnableDeepLearningTool = true };
                Assert.False(setting.CanDeepLearningTool);
            }
            finally
            {
                setting.ActivateOption = null;
            }
        }
    }
}
