/*
 * Answers yes/no questions about a tab-index property change by comparing its old and new values
 * with the Protocol and View members of TabHomeViewEnum. The first two methods test one side of
 * the change for either tab, and the last two test one specific transition.
 */
using System.Windows;
using Activiz.Core.DataRepresentation;
using Activiz.Example.ActivizNetExample;


namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Predicates over a tab-index property change; values are boxed ints compared to
    /// TabHomeViewEnum members (the ribbon tab indexes).
    /// </summary>
    public static class Image3DLayoutHelper
    {
        public static bool WasOlderTabAProtocolOrViewTab(DependencyPropertyChangedEventArgs e)
        {
            // Equals on the boxed value matches only a boxed int with the same number, so OldValue
            // must be a non-null int; a null OldValue throws NullReferenceException.
            return (e.OldValue.Equals((int)TabHomeViewEnum.Protocol) || e.OldValue.Equals((int)TabHomeViewEnum.View));
        }

        public static bool IsNewTabProtocolOrView(DependencyPropertyChangedEventArgs e)
        {
            return (e.NewValue.Equals((int)TabHomeViewEnum.Protocol) || e.NewValue.Equals((int)TabHomeViewEnum.View));
        }

        public static bool IsViewChangeFromViewToProtocol(DependencyPropertyChangedEventArgs e)
        {
            return (e.OldValue.Equals((int)TabHomeViewEnum.View) && e.NewValue.Equals((int)TabHomeViewEnum.Protocol));
        }
        public static bool IsViewChangeFromProtocolToView(DependencyPropertyChangedEventArgs e)
        {
            return (e.OldValue.Equals((int)TabHomeViewEnum.Protocol) && e.NewValue.Equals((int)TabHomeViewEnum.View));
        }
    }
}
