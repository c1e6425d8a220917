/*
 * Holds the display and state flags for one measurement folder shown in a list, raising change
 * notifications so bound views refresh. Path and Depth together produce ViewDirectoryName, the
 * folder's last Depth directory names. The metadata file names decide IsConverted and
 * IsExMetaConverted, and UpdateMetaData reloads both names from Path. Selecting an analysis item
 * also latches IsSetAnalysisDataSetted to true. The list view model sets IsCurrent and IsOpend so
 * that at most one item it manages carries each flag.
 */
using System.IO;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using static Welbetor.LS.PF.ControlLibrary.SoftwareKeyResource;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class MeasurementDataListItemViewModel : ViewModelBase
    {
        #region properties
        /// <summary>
        /// The provider properties read AppProvider.Current on every access, so they always return
        /// the application's current providers.
        /// </summary>
        public AccountProvider AccountProvider => AppProvider.Current.AccountProvider;

        public SettingProvider SettingProvider => AppProvider.Current.SettingProvider;

        public SoftwareStatusProvider StatusProvider => AppProvider.Current.StatusProvider;

        public LogProvider Logger => AppProvider.Current.Logger;

        public WindowItemProvider WindowItemProvider => AppProvider.Current.WindowItem;

        bool isCurrent = false;
        public bool IsCurrent
        {
            get
            {
                return isCurrent;
            }
            set
            {
                isCurrent = value;
                // Raised only when IsCurrent is set, so the list view model must go through this
                // setter for the view to notice.
                RaisePropertyChanged(nameof(IsCurrent));
            }
        }

        bool isSelected = false;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        bool isOpend = false;
        public bool IsOpend
        {
            get
            {
                return isOpend;
            }
            set
            {
                isOpend = value;
                RaisePropertyChanged(nameof(IsOpend));
            }
        }

        string path = null;
        public string Path
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
                RaisePropertyChanged(nameof(Path));
                // ViewDirectoryName depends on Path, so its change is raised here as well.
                RaisePropertyChanged(nameof(ViewDirectoryName));
            }
        }

        string viewDirectoryName = null;
        public string ViewDirectoryName
        {
            get
            {
                // The name is built only on the first read after Path is set, and is then stored
                // and returned on later reads.
                if (viewDirectoryName == null && path != null)
                {
                    var stb = new System.Text.StringBuilder();
                    var d = new DirectoryInfo(path);
                    // Walks up Depth levels, putting each directory name in front. For example,
                    // with Path "C:\data\a\b" and Depth 2, the first pass gives "b\" and moves to
                    // "a", and the second pass gives "a\b\".
                    for (int i = 0; i < Depth; i++)
                    {
                        stb.Insert(0, d.Name + System.IO.Path.DirectorySeparatorChar);
                        d = d.Parent;
                    }
                    // Drops the trailing separator, so "a\b\" becomes "a\b". Depth must be at
                    // least 1, otherwise the builder is empty and the length passed here is -1.
                    viewDirectoryName = stb.ToString(0, stb.Length - 1);
                }
                return viewDirectoryName;
            }
        }

        int depth = 1;
        public int Depth
        {
            get
            {
                return depth;
            }
            set
            {
                depth = value;
                RaisePropertyChanged(nameof(Depth));
            }
        }

        IMetaDataConvertor convertor = null;
        public IMetaDataConvertor Convertor
        {
            get
            {
                return convertor;
            }
            set
            {
                convertor = value;
                RaisePropertyChanged(nameof(Convertor));
            }
        }

        string metaDataFileName = null;
        public string MetaDataFileName
        {
            get
            {
                return metaDataFileName;
            }
            set
            {
                metaDataFileName = value;
                RaisePropertyChanged(nameof(MetaDataFileName));
                // IsConverted depends only on this name, so its change is raised with it.
                RaisePropertyChanged(nameof(IsConverted));
            }
        }
        public bool IsConverted
        {
            get
            {
                // Non-null means a metadata file was found for this folder, including an empty
                // name.
                return metaDataFileName != null;
            }
        }

        string exMetaDataFileName = null;
        public string ExMetaDataFileName
        {
            get
            {
                return exMetaDataFileName;
            }
            set
            {
                exMetaDataFileName = value;
                RaisePropertyChanged(nameof(ExMetaDataFileName));
                RaisePropertyChanged(nameof(IsExMetaConverted));
            }
        }
        public bool IsExMetaConverted
        {
            get
            {
                return exMetaDataFileName != null;
            }
        }

        /// <summary>
        /// Once it becomes true, it stays true until internal code clears it.
        /// </summary>
        bool isSetAnalysisDataSetted = false;
        public bool IsSetAnalysisDataSetted
        {
            get
            {
                return isSetAnalysisDataSetted;
            }
            internal set
            {
                // No change notification is raised here, unlike the public setters.
                isSetAnalysisDataSetted = value;
            }
        }

        AnalysisListItemViewModel selectedAnalysisData = null;
        public AnalysisListItemViewModel SelectedAnalysisData
        {
            get
            {
                return selectedAnalysisData;
            }
            set
            {
                selectedAnalysisData = value;
                RaisePropertyChanged(nameof(SelectedAnalysisData));
                // Any assignment marks the analysis data as set, including null.
                isSetAnalysisDataSetted = true;
                RaisePropertyChanged(nameof(IsSetAnalysisDataSetted));
            }
        }
        #endregion

        /// <summary>
        /// Looks up both metadata names again from Path. The setters then raise IsConverted and
        /// IsExMetaConverted, so bindings update without reloading the item.
        /// </summary>
        public void UpdateMetaData()
        {
            MetaDataFileName = MeasurementDataProvider.GetMetaDataName(Path);
            ExMetaDataFileName = MeasurementDataProvider.GetExMetaDataName(Path);
        }
    }
}
