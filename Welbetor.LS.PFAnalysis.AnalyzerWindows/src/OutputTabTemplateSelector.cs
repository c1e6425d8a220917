/*
 * Chooses the content template for an output tab by the item's runtime type. An
 * OutputSettingViewModel gets the resource TemplatePrefix + "outputSettingTemplate", an
 * OutputFeatureTreeViewModel gets TemplatePrefix + "featureSettingTemplate", and any other item
 * gets no template.
 */
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.PFAnalysis;
using Welbetor.LS.PFAnalysis.Analyzer.Module;
using Welbetor.LS.PFAnalysis.Analyzer.View;
using Welbetor.LS.PFAnalysis.ImageConditionSetting.View;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class OutputTabTemplateSelector : DataTemplateSelector
    {
        private string templatePrefix = "";

        public string TemplatePrefix
        {
            get { return this.templatePrefix; }
            set { this.templatePrefix = value; }
        }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {

            if (item == null || !(item is ViewModelBase)) return null;

            var viewModelBase = item as ViewModelBase;
            // The GetType comparison matches the exact class only, so a subclass of either view
            // model gets no template.
            if (viewModelBase.GetType() == typeof(OutputSettingViewModel))
            {
                // TryFindResource searches upward from the container and returns null for a
                // missing key, so a missing resource also yields no template.
                return (container as FrameworkElement).TryFindResource(this.templatePrefix + "outputSettingTemplate") as DataTemplate;
            }
            else if (viewModelBase.GetType() == typeof(OutputFeatureTreeViewModel))
            {
                return (container as FrameworkElement).TryFindResource(this.templatePrefix + "featureSettingTemplate") as DataTemplate;
            }

            return null;
        }


    }
}
