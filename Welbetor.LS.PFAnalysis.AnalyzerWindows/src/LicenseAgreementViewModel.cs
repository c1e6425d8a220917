/*
 * Holds static product, icon and picture names for the license display. Assigning PictName
 * prefixes the pack URI of the PFControlLibrary Resources folder, so setting "logo.png" stores
 * that full pack path.
 */
using System.Windows.Resources;
using Welbetor.LS.PFAnalysis.Common;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class LicenseAgreementViewModel
    {
        private static string pictName;

        /// <summary>
        /// システム名
        /// </summary>

        public static string ProductName { get; set; }

        public static string IconName { get; set; }

        public static string PictName
        {
            get { return pictName;
            }
            set { pictName = "pack://application:,,,/PFControlLibrary;component/Resources/" + value; }
        }
    }
}
