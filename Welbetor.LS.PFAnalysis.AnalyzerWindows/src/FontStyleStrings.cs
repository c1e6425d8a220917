/*
 * Holds font style names and one font family name as static readonly strings shared by
 * font-related code.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public static class FontStyleStrings
    {
        public static readonly string Bold = "Bold";
        public static readonly string Italic = "Italic";
        public static readonly string Regular = "Regular";
        public static readonly string Arial = "Arial";
    }
}
