/*
 * Picks the data template for a tab's content from the runtime type of the first element of a
 * List<ViewModelBase>, then looks up a resource key made of TemplatePrefix plus a fixed suffix in
 * the container's resources. Detect and tracking lists share one template, link and gate settings
 * share another, and feature lists get a third; an empty list, an unlisted type or a non-list item
 * yields null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AnalysisTabTemplateSelector : DataTemplateSelector
    {
        string templatePrefix = "";

        public string TemplatePrefix
        {
            get { return this.templatePrefix; }
            set { this.templatePrefix = value; }
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item == null) return null;
            // Generic lists are invariant, so a List<DetectListViewModel> is not a
            // List<ViewModelBase> and returns null here.
            if (!(item is List<ViewModelBase>)) return null;
            List<ViewModelBase> list = item as List<ViewModelBase>;
            if (list.Count > 0)
            {
                // The comparison is by exact type, so a subclass of one of these view models falls
                // through to null.
                if (list[0].GetType() == typeof(DetectListViewModel)
                    || list[0].GetType() == typeof(TrackingListViewModel))
                {
                    return (container as FrameworkElement)
                        .TryFindResource(templatePrefix + "detectTemplate") as DataTemplate;
                }
                else if(list[0].GetType() == typeof(LinkSettingViewModel)
                        || list[0].GetType() == typeof(GateSettingViewModel))
                {
                    return (container as FrameworkElement)
                        .TryFindResource(templatePrefix + "linkTemplate") as DataTemplate;
                }
                else if (list[0].GetType() == typeof(FeatureListViewModel))
                {
                    return (container as FrameworkElement)
                        .TryFindResource(templatePrefix + "featureTemplate") as DataTemplate;
                }
            }
            return null;
        }
    }
}
