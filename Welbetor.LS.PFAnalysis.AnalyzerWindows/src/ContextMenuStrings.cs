/*
 * Holds fixed English labels for context menu entries as static readonly strings, so callers share
 * one value for display and comparison.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public static class ContextMenuStrings
    {
        public static readonly string Color = "Color";
        public static readonly string Clear = "Clear";
        public static readonly string Property = "Property";
        public static readonly string Timestamp = "Timestamp";
        public static readonly string Delete = "Delete";
        public static readonly string Font = "Font";
        public static readonly string Format = "Format";
    }
}
