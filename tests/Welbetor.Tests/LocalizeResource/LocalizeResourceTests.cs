using Welbetor.LS.ICM.LocalizeResource;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Xunit;

namespace Welbetor.Tests
{
    public class LocalizeResourceTests
    {
        [Fact]
        public void LocalizedStringComesBackFromTheResources()
        {
            Assert.Equal("Option", Resources.ABOUT_Caption_Option);
            // The same string, reached by reflection through the current language's resource type
            // as a static property.
            Assert.Equal("Option", LanguageSwitch.Current.Resources.GetType().GetProperty("ABOUT_Caption_Option").GetValue(null));
        }

        [Fact]
        public void LanguageListFallsBackToEnglishWhenNoSatelliteResourcesAreFound()
        {
            // A fresh, nonexistent folder, so no satellite resources can be found there.
            LanguageSwitch.Current.LanguageResxPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString());
            var list = LanguageSwitch.Current.CollLanguageResources;
            Assert.Single(list);
            Assert.Equal(LanguageSwitch.LanguageFallback, list[0].Bcp47);
        }
    }
}
