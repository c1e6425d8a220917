using System;
using System.Windows;
using System.Windows.Markup;

namespace Welbetor.LS.PFAnalysis.ServiceProvider.DataTypeService
{
    /// <summary>
    /// {Resource Key=...}: the text the application's resources hold under the key, else the key itself.
    /// Written for the build (no part holds it): what the analyzer's snapshot window uses for its captions.
    /// </summary>
    [MarkupExtensionReturnType(typeof(object))]
    public class ResourceExtension : MarkupExtension
    {
        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return (Application.Current != null ? Application.Current.TryFindResource(this.Key) : null) ?? this.Key;
        }
    }
}
