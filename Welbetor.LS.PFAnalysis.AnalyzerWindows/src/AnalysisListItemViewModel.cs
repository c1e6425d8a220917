/*
 * Holds the display state of one entry in an analysis-result list. It stores current, selected and
 * opened flags, the result folder path and the result name, and each setter raises a
 * property-change notification. The shown directory name is derived lazily from the path.
 */
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AnalysisListItemViewModel : ViewModelBase
    {
        private bool isCurrent;
        public bool IsCurrent
        {
            get { return this.isCurrent; }
            set { this.isCurrent = value;
                RaisePropertyChanged("IsCurrent");
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get { return this.isSelected; }
            set { this.isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        private bool isOpend;
        public bool IsOpend
        {
            get { return this.isOpend; }
            set { this.isOpend = value;
                RaisePropertyChanged("IsOpend");
            }
        }

        private string path;
        public string Path
        {
            get { return path; }
            set
            {
                path = value;
                RaisePropertyChanged("Path");
                // Also announces ViewDirectoryName so that bindings re-read the derived name when
                // the path is assigned.
                RaisePropertyChanged("ViewDirectoryName");
            }
        }

        private string viewDirectoryName;
        public string ViewDirectoryName
        {
            get
            {
                // The name is computed on the first read once a path exists and is cached after
                // that. For example, path C:\data\run01 gives run01.
                if (this.viewDirectoryName == null && this.path != null)
                {
                    System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(this.path);
                    viewDirectoryName = directory.Name;
                }
                return this.viewDirectoryName;
            }
        }

        private string analysisResultName;
        public string AnalysisResultName
        {
            get { return this.analysisResultName; }
            set { this.analysisResultName = value; RaisePropertyChanged("AnalysisResultName"); }
        }
    }
}
