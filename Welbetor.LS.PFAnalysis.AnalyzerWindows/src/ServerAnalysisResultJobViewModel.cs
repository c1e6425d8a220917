/*
 * Wraps one AnalysisResultJob model object so a view can bind to a server analysis result job.
 * Each getter reads straight from the wrapped object, and each setter writes to it and then calls
 * RaisePropertyChanged from ViewModelBase with the property's name. Description is the exception:
 * its setter only writes. The only state kept here is the wrapped reference, so the model stays
 * the single store of values.
 */
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ServerAnalysisResultJobViewModel : ViewModelBase
    {
        /// <summary>
        /// This field is public, so code can write through it directly, and those changes make no
        /// RaisePropertyChanged call.
        /// </summary>
        public AnalysisResultJob data;
        /// <summary>
        /// The model is held by reference, so setters here change the same object that other
        /// holders see; null is not rejected, and any later property access would then throw
        /// NullReferenceException.
        /// </summary>
        public ServerAnalysisResultJobViewModel(AnalysisResultJob data)
        {
            this.data = data;
        }


        public bool IsSelected
        {
            get { return data.IsSelected; }
            set
            {
                data.IsSelected = value;
                // The string must match the property name exactly, so renaming a property means
                // updating its string too.
                RaisePropertyChanged("IsSelected");
            }
        }

        public string ID
        {
            get { return data.ID; }
            set
            {
                data.ID = value;
                RaisePropertyChanged("ID");
            }
        }

        public string Status
        {
            get { return data.Status; }
            set
            {
                data.Status = value;
                RaisePropertyChanged("Status");
            }
        }

        public string Keyword
        {
            get { return data.Keyword; }
            set
            {
                data.Keyword = value;
                RaisePropertyChanged("Keyword");
            }
        }

        /// <summary>
        /// Time values pass through as the stored strings, with no parsing or formatting here.
        /// </summary>
        public string CreateTime
        {
            get { return data.CreateTime; }
            set
            {
                data.CreateTime = value;
                RaisePropertyChanged("CreateTime");
            }
        }

        public string StartTime
        {
            get { return data.StartTime; }
            set
            {
                data.StartTime = value;
                RaisePropertyChanged("StartTime");
            }
        }

        public string EndTime
        {
            get { return data.EndTime; }
            set
            {
                data.EndTime = value;
                RaisePropertyChanged("EndTime");
            }
        }

        public string ResultStatus
        {
            get { return data.ResultStatus; }
            set
            {
                data.ResultStatus = value;
                RaisePropertyChanged("ResultStatus");
            }
        }

        public string UserOriginalPath
        {
            get { return data.UserOriginalPath; }
            set
            {
                data.UserOriginalPath = value;
                RaisePropertyChanged("UserOriginalPath");
            }
        }

        public string UserMachineID
        {
            get { return data.UserMachineID; }
            set
            {
                data.UserMachineID = value;
                RaisePropertyChanged("UserMachineID");
            }
        }

        public string DownloadLocation
        {
            get { return data.DownloadLocation; }
            set
            {
                data.DownloadLocation = value;
                RaisePropertyChanged("DownloadLocation");
            }
        }

        public string Description
        {
            get { return data.Description; }
            // Writes through without calling RaisePropertyChanged, unlike the other setters.
            set { data.Description = value; }
        }
    }
}
