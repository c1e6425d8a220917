using Welbetor.LS.ICM.LocalizeResource.Properties;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Welbetor.LS.ICM.LocalizeResource
{
    /// <summary>
    /// Provides language switching support through a binding-friendly interface.
    /// </summary>
    public class LanguageSwitch : INotifyPropertyChanged
    {
        public const bool UseLanguageSelect = false;
        public const string LanguageFallback = "en-US";
        public const string LanguageFallbackName = "English";
        /// <summary>
        /// This is relative to LanguageResxPath.
        /// </summary>
        public const string LANGUAGE_LIST_RESX = "Resources.LanguageList.resx";
        public const string LANGUAGE_RESOURCES_SUFFIX = ".resources.dll";

        #region Singleton implementation

        /// <summary>
        /// Provides access to  the LanguageSwitch "singleton" instance.
        /// </summary>
        public static LanguageSwitch Current
        {
            get { return current; }
        }
        /// <summary>
        /// The type initializer creates this once, before first use.
        /// </summary>
        private static readonly LanguageSwitch current = new LanguageSwitch();

        /// <summary>
        /// Prevents instances of LanguageSwitch from being created outside the singleton instance.
        /// </summary>
        private LanguageSwitch() { }

        #endregion Singleton implementation

        #region Properties

        private readonly Resources resources = new Resources();

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">name of the  property that changes, or null if all properties change.</param>
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers this does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Provides access to the resource dictionary instance.
        /// </summary>
        public Resources Resources
        {
            get { return resources; }
        }

        /// <summary>
        /// Changes culture used by the resource instance and raises property change notification.
        /// </summary>
        /// <param name="name">either a culture code or name</param>
        public void ChangeCulture(string name)
        {
            // Change the language for MES GUI.
            Resources.Culture = System.Globalization.CultureInfo.GetCultureInfo(name);

            // Change runtime language.
            // https://learn.microsoft.com/JA-JP/dotnet/api/system.globalization.cultureinfo.currentculture?view=netframework-4.7.2#remarks
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(name);

            // Notify property changed.
            RaisePropertyChanged("Resources");
        }

        private string _LanguageResxPath;

        public string LanguageResxPath
        {
            get
            {
                return _LanguageResxPath;
            }

            set
            {
                _LanguageResxPath = value;
            }
        }

        private ObservableCollection<LanguageItem> _collLanguageResources = new ObservableCollection<LanguageItem>();

        /// <summary>
        /// Provides a collection of language items, allowing current language to be shown  and selected.
        /// </summary>
        /// <remarks>
        /// This should be data bound to a control of controls.
        /// </remarks>
        public ObservableCollection<LanguageItem> CollLanguageResources
        {
            get
            {
                // Once the list holds any item it is returned as is, so the scan runs only on the
                // first read. A later change to LanguageResxPath has no effect, and a failed scan
                // leaves only English for good.
                if (_collLanguageResources?.Count > 0)
                {
                    return _collLanguageResources;
                }

                // Add fallback language
                // If the language resource is not full, display the content of the English fallback.
                _collLanguageResources.Add(new LanguageItem()
                {
                    Bcp47 = LanguageFallback,
                    Name = LanguageFallbackName,
                });

                // Any failure here is swallowed, such as a null or missing path, a missing list
                // file or denied access. This includes errors raised while the lazy enumeration is
                // iterated. Items added before the failure stay in the list.
                try
                {
                    // Get the localized resources shipped with the DLL.
                    string languageResxPath = this.LanguageResxPath;
                    // The search pattern is built from the resource assembly name, e.g. assembly
                    // "Foo" gives "Foo.resources.dll".
                    var symbolicName = $"{typeof(Resources).Assembly.GetName().Name}{LANGUAGE_RESOURCES_SUFFIX}";

                    // AllDirectories is needed because each culture's satellite assembly sits in
                    // its own subfolder.
                    var files = Directory.EnumerateFileSystemEntries(languageResxPath, symbolicName, SearchOption.AllDirectories);

                    // Get language names in target language shown in the language selection pull down.
                    using (var resx = new ResXResourceSet(Path.Combine(languageResxPath, LANGUAGE_LIST_RESX)))
                    {
                        foreach (var item in files)
                        {
                            // The culture code is the name of the folder that holds the satellite
                            // DLL, e.g. "...\fr-FR\X.resources.dll" gives "fr-FR".
                            var bcp47 = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(item));
                            // The lookup ignores case. A culture with no entry in the language
                            // list is skipped, so a satellite DLL alone does not make a language
                            // selectable.
                            var name = resx.GetString(bcp47, true);
                            if (name != null)
                                _collLanguageResources.Add(new LanguageItem() { Bcp47 = bcp47, Name = name, });
                        }
                    }
                }
                catch
                {
                    // NOP
                }
                return _collLanguageResources;
            }
        }

        public class LanguageItem
        {
            /// <summary>
            /// Provides a culture name
            /// </summary>
            public string Bcp47 { get; set; }
            /// <summary>
            /// Provides a language name
            /// </summary>
            public string Name { get; set; }
        }

        #endregion Properties
    }
}
