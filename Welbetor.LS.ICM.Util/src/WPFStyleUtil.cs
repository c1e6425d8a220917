using System;
using System.Windows;

namespace Welbetor.LS.ICM.Util
{
    /// <summary>
    /// Gives the programs one look on every Windows version.
    /// </summary>
    public static class WPFStyleUtil
    {
        private static readonly Uri DefaultThemeUri = new Uri("/PresentationFramework.Aero;component/themes/Aero.NormalColor.xaml", UriKind.Relative);

        /// <summary>
        /// Merges the general-purpose (Aero) theme into the application resources once; throws
        /// when there is no Application or the theme cannot be loaded (callers ignore or log it).
        /// </summary>
        public static void SetDefaultCQ1Themes()
        {
            var resources = Application.Current.Resources;
            foreach (var dictionary in resources.MergedDictionaries)
            {
                if (dictionary.Source == DefaultThemeUri)
                {
                    return;
                }
            }
            resources.MergedDictionaries.Add(new ResourceDictionary() { Source = DefaultThemeUri });
        }
    }
}
