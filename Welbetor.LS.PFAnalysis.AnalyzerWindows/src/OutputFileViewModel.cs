/*
 * Holds bindable state for one output-file row: a detection name, the output file and header
 * names, and separate selected and checked flags.
 */
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.DBManager.Common;
using Welbetor.LS.PFAnalysis.DBManager.DBService;
using Welbetor.LS.PFAnalysis.Local;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysisModule;

using System.Windows;



namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class OutputFileViewModel : ViewModelBase
    {
        /// <summary>
        /// Every setter here stores the value and raises PropertyChanged with its own name, even
        /// when the value is unchanged.
        /// </summary>
        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; this.RaisePropertyChanged(nameof(IsSelected)); }
        }

        private string detectName;

        public string DetectName
        {
            get { return detectName; }
            set { detectName = value; this.RaisePropertyChanged(nameof(DetectName));}
        }

        /// <summary>
        /// Independent of IsSelected; nothing in this class keeps the two flags in step.
        /// </summary>
        private bool isChecked;

        public bool IsChecked
        {
            get { return isChecked; }
            set { isChecked = value;this.RaisePropertyChanged(nameof(IsChecked)); }
        }

        /// <summary>
        /// Stored as given; no check for empty or invalid names happens here.
        /// </summary>
        private string outputFileName;

        public string OutputFileName
        {
            get { return outputFileName; }
            set { outputFileName = value;RaisePropertyChanged(nameof(OutputFileName)); }
        }
        private string outputFileHeaderName;

        public string OutputFileHeaderName
        {
            get { return outputFileHeaderName; }
            set { outputFileHeaderName = value;RaisePropertyChanged(nameof(OutputFileHeaderName)); }
        }
    }
}
