using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using System;
using System.IO;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Viewmodel for batch analysis job
    /// </summary>
    public class BatchJobViewModel : ViewModelBase
    {
        #region プロパティ

        /// <summary>
        /// The job is selected in list
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
        
        /// <summary>
        /// List index
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
                RaisePropertyChanged("Index");
            }
        }

        /// <summary>
        /// Time when it is entered into the analysis queue
        /// </summary>
        public DateTimeOffset EntryTime
        {
            get
            {
                return entryTime;
            }
            set
            {
                entryTime = value;
                RaisePropertyChanged("EntryTime");
            }
        }

        /// <summary>
        /// Time when it started analysis
        /// </summary>
        public DateTimeOffset? AnalysisStart
        {
            get
            {
                return analysisStart;
            }
            set
            {
                analysisStart = value;
                RaisePropertyChanged("AnalysisStart");
            }
        }

        /// <summary>
        /// Time when it ended analysis
        /// </summary>
        public DateTimeOffset? AnalysisEnd
        {
            get
            {
                return analysisEnd;
            }
            set
            {
                analysisEnd = value;
                RaisePropertyChanged("AnalysisEnd");
            }
        }

        /// <summary>
        /// Protocol file full path
        /// </summary>
        public string ProtocolPath
        {
            get
            {
                return protocolPath;
            }
            set
            {
                protocolPath = value;
                RaisePropertyChanged("ProtocolPath");
            }
        }

        /// <summary>
        /// Protocol file name
        /// </summary>
        public string ProtocolName
        {
            get
            {
                return protocolName;
            }
            set
            {
                protocolName = value;
                RaisePropertyChanged("ProtocolName");
            }
        }

        /// <summary>
        /// Measurement folder path
        /// </summary>
        public string MeasurementPath
        {
            get
            {
                return measurementPath;
            }
            set
            {
                measurementPath = value;
                RaisePropertyChanged("MeasurementPath");
            }
        }

        /// <summary>
        /// Measurement folder name
        /// </summary>
        public string MeasurementName
        {
            get
            {
                return measurementName;
            }
            set
            {
                measurementName = value;
                RaisePropertyChanged("MeasurementName");
            }
        }

        /// <summary>
        /// Suffix for the output folder
        /// </summary>
        public string OutputFolderSuffix
        {
            get
            {
                return outputFolderSuffix;
            }
            set
            {
                outputFolderSuffix = value;
                RaisePropertyChanged("OutputFolderSuffix");
            }
        }

        /// <summary>
        /// Output analysis full path
        /// </summary>
        public string AnalysisPath
        {
            // The getter can return a derived value while the backing field stays null, so reading
            // and writing back does not round-trip a null value.
            get
            {
                return GetAnalysisPath();
            }
            // Setting null reverts to the derived path. Changes to AnalysisStart,
            // OutputFolderSuffix or MeasurementPath raise no AnalysisPath notification, so
            // bindings keep the old value until refreshed.
            set
            {
                analysisPath = value;
                RaisePropertyChanged("AnalysisPath");
            }
        }

        /// <summary>
        /// Status of analysis
        /// </summary>
        public StatusMember JobStatus
        {
            get
            {
                return jobStatus;
            }
            set
            {
                jobStatus = value;
                RaisePropertyChanged("JobStatus");
            }
        }
        
        /// <summary>
        /// User who registered the analysis job
        /// </summary>
        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        /// <summary>
        /// Analysis progress rate
        /// </summary>
        public decimal Progress
        {
            get
            {
                return progress;
            }
            set
            {
                progress = value;
                RaisePropertyChanged("Progress");
            }
        }
        
        /// <summary>
        /// Entry mode
        /// </summary>
        public AnalysisMode EntryMode
        {
            get
            {
                return entryMode;
            }
            set
            {
                entryMode = value;
                RaisePropertyChanged("EntryMode");
            }
        }

        /// <summary>
        /// Analysis all range and override a final setting file.Only applies to "Analysis/Review".
        /// </summary>
        public bool IsResetRange
        {
            get
            {
                return isResetRange;
            }
            set
            {
                isResetRange = value;
                RaisePropertyChanged("IsResetRange");
            }
        }

        /// <summary>
        /// In the case of null, I make it a value substitution when output and data of the folder name. 
        /// </summary>
        private string GetAnalysisPath()
        {
            // An explicitly set path always wins. Otherwise the path is derived from the start
            // time and suffix, and stays null until the analysis has started.
            var path = analysisPath;
            if (path == null)
            {
                if (AnalysisStart.HasValue)
                {
                    string analysisFolderName = Provider.AnalysisJobProvider.GetAnalysisFolderName(AnalysisStart.Value, OutputFolderSuffix);
                    // The result folder lies under the measurement folder, in its PFAnalysis
                    // subfolder, named from the start time and suffix.
                    path = Path.Combine(measurementPath, "PFAnalysis", analysisFolderName);
                }
            }
            return path;
        }

        #endregion


        #region メンバ

        /// <summary>
        /// The job is selected in list
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// List index
        /// </summary>
        private int index; 
        /// <summary>
        /// Time when it is entered into the analysis queue
        /// </summary>
        private DateTimeOffset entryTime; 
        /// <summary>
        /// Time when it started analysis
        /// </summary>
        private DateTimeOffset? analysisStart; 
        /// <summary>
        /// Time when it ended analysis
        /// </summary>
        private DateTimeOffset? analysisEnd; 
        /// <summary>
        /// Protocol file full path
        /// </summary>
        private string protocolPath; 
        /// <summary>
        /// Protocol file name
        /// </summary>
        private string protocolName; 
        /// <summary>
        /// Measurement folder path
        /// </summary>
        private string measurementPath; 
        /// <summary>
        /// Measurement folder name
        /// </summary>
        private string measurementName; 
        /// <summary>
        /// Suffix for the output folder
        /// </summary>
        private string outputFolderSuffix; 
        /// <summary>
        /// Output analysis full path
        /// </summary>
        private string analysisPath; 
        /// <summary>
        /// Status of analysis
        /// </summary>
        private StatusMember jobStatus; 
        /// <summary>
        /// User who registered the analysis job
        /// </summary>
        private string userName;  
        /// <summary>
        /// Analysis progress rate
        /// </summary>
        private decimal progress; 
        /// <summary>
        /// Entry mode
        /// </summary>
        private AnalysisMode entryMode; 
        /// <summary>
        /// Analysis all range and override a final setting file 
        /// </summary>
        private bool isResetRange;
        #endregion


        #region コンストラクタ

        /// <summary>
        /// Start and end times remain null until analysis actually begins and ends.
        /// </summary>
        public BatchJobViewModel()
        {
            // A new job starts as not started, and its entry time is taken at construction, not at
            // the moment it is queued.
            jobStatus = StatusMember.Waiting;
            // The local offset is kept with the time, so times from different zones can be
            // compared.
            entryTime = DateTimeOffset.Now;
            isSelected = false;
        }

        #endregion

    }
}
