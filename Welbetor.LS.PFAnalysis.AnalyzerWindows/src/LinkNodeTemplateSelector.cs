using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Template selector of the link setting tree; its nodes (LinkSettingNodeViewModel) implement ILinkNodeTemplate.
    /// </summary>
    public class LinkNodeTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// A node of the link setting tree.
        /// </summary>
        public interface ILinkNodeTemplate
        {
        }
    }
}
