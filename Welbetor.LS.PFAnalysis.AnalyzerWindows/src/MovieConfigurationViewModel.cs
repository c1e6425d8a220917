/*
 * Holds movie recording settings and playback state for binding. Nearly every setter raises a
 * property change and then broadcasts a matching message so that other subscribers learn the new
 * value. The exceptions are FPS, ScaleFactor, SaveAsPath and the flags set by incoming messages,
 * which only notify bindings. Three incoming messages drive state: a stop request sets
 * RequestToStopMovie, a reset sets ResetStatus, and a layout change updates layoutIndex and
 * IsMovieEnabled. Because layoutIndex starts at -1, IsStartMovie cannot enable or mark the movie
 * running until a non-compare layout change with index 0 has arrived.
 */
using GalaSoft.MvvmLight;
using Kitware.VTK;
using System.Windows.Forms;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class MovieConfigurationViewModel : ViewModelBase
    {
        private bool requestToStopMovie;
        public bool RequestToStopMovie
        {
            get { return requestToStopMovie; }
            set
            {
                // Notifies on every assignment, even an unchanged one, unlike IsMovieRunning.
                requestToStopMovie = value;
                RaisePropertyChanged("RequestToStopMovie");
            }
        }

        public MovieConfigurationViewModel()
        {
            // Each handler runs whenever any sender posts that message type on the same messenger,
            // with this instance as the recipient.
            MessengerInstance.Register<ResetToDefault>(this, OnTutorialReset);
            MessengerInstance.Register<LayoutChangedInImage3D>(this, OnTabChangeUnderImage3D);
            MessengerInstance.Register<StopMovieRequested>(this, OnStopMovieRequested);
        }

        private void OnStopMovieRequested(StopMovieRequested obj)
        {
            RequestToStopMovie = true;
        }

        private void OnTabChangeUnderImage3D(LayoutChangedInImage3D obj)
        {
            // Switches made within the compare layout leave layoutIndex and IsMovieEnabled as they
            // were.
            if (obj.IsChangeWithiInCompareLayout)
            {
                return;
            }
            layoutIndex = obj.LayoutIndex;
            // Only layout 0 enables the movie; for example, index 2 sets IsMovieEnabled to false.
            IsMovieEnabled = layoutIndex == 0;
        }

        private bool isMovieRunning;
        public bool IsMovieRunning
        {
            get { return isMovieRunning; }
            set
            {
                // Raises the notification only on a real change, so assigning true twice notifies
                // once.
                if (value != isMovieRunning)
                {
                    isMovieRunning = value;
                    RaisePropertyChanged("IsMovieRunning");
                }
                
            }
        }

        private bool isMovieEnabled;
        public bool IsMovieEnabled
        {
            get { return isMovieEnabled; }
            set
            {
                // There is no equality check here, so bindings are notified on every assignment.
                isMovieEnabled = value;                                
                RaisePropertyChanged("IsMovieEnabled");
            }
        }

        private bool resetStatus;
        public bool ResetStatus
        {
            get { return resetStatus; }
            set
            {
                resetStatus = value;
                RaisePropertyChanged("ResetStatus");
            }
        }

        private void OnTutorialReset(ResetToDefault obj)
        {
            // This class only ever sets ResetStatus to true, never back to false.
            ResetStatus = true;
        }

        private bool _isStartMovie;

        private bool isStopMovie;

        private bool isResetMovie;

        private int isRotationPlaneIndex;

        private int isSpeedIndex;

        private int isFramesPerSecond;

        private bool isMP4Format;

        private bool isWMVFormat;

        private string movieName = "Movie_";

        /// <summary>
        /// Starts at 7 frames per second and is kept apart from isFramesPerSecond; setting FPS does
        /// not change IsFramesPerSecond, and setting IsFramesPerSecond does not change FPS.
        /// </summary>
        private int fps = 7;

        private int scaleFactor = 1;

        private bool isManualMode;

        private bool isAutoMode;

        private string saveAsPath;

        private bool isSaveAsButton;

        private bool isReportButton;
        /// <summary>
        /// Stays -1 until the first layout-changed message from outside the compare layout, which
        /// keeps the start branch in IsStartMovie inactive until then.
        /// </summary>
        private int layoutIndex = -1;

        public string MovieName
        {
            get { return movieName; }
            set
            {
                movieName = value;
                RaisePropertyChanged("MovieName");
                // The message goes out after the binding notification and is sent even when the
                // name is unchanged.
                MessengerInstance.Send(new IsMovieNameChanged { Value = value });
            }
        }

        public int FPS
        {
            get { return fps; }
            set
            {
                fps = value;
                RaisePropertyChanged("FPS");
            }
        }

        public int ScaleFactor
        {
            get { return scaleFactor; }
            set
            {
                scaleFactor = value;
                RaisePropertyChanged("ScaleFactor");
            }
        }

        public bool IsStartMovie
        {
            get { return _isStartMovie; }
            set
            {
                _isStartMovie = value;
                RaisePropertyChanged("IsStartMovie");
                // The broadcast happens for both true and false, before any change to enabled or
                // running state.
                MessengerInstance.Send(new IsStartMovieChanged { Value = value });
                // Only a true start while layout 0 is active marks the movie enabled and running.
                // For example, with layoutIndex 0, setting true makes both true; setting false
                // leaves both unchanged, and any layout other than 0 leaves them unchanged as
                // well.
                if (value && layoutIndex == 0)
                {
                    IsMovieEnabled = value;
                    IsMovieRunning = value;
                }
            }
        }

        public bool IsStopMovie
        {
            get { return isStopMovie; }
            set
            {
                isStopMovie = value;
                RaisePropertyChanged("IsStopMovie");
                // IsMovieRunning is not touched here; only IsStartMovie and IsResetMovie change
                // it.
                MessengerInstance.Send(new IsStopMovieChanged { Value = value });
            }
        }

        public bool IsResetMovie
        {
            get { return isResetMovie; }
            set
            {
                isResetMovie = value;
                RaisePropertyChanged("IsResetMovie");
                MessengerInstance.Send(new IsResetMovieChanged { Value = value });
                // Any assignment, true or false, clears the running flag after the broadcast.
                IsMovieRunning = false;
            }
        }

        public int IsRotationPlaneIndex
        {
            get { return isRotationPlaneIndex; }
            set
            {
                isRotationPlaneIndex = value;
                RaisePropertyChanged("IsRotationPlaneIndex");
                // Like the other index setters, this broadcasts the raw integer with no range
                // check.
                MessengerInstance.Send(new IsRotationPlaneIndexChanged { Value = value });
            }
        }

        public int IsSpeedIndex
        {
            get { return isSpeedIndex; }
            set
            {
                isSpeedIndex = value;
                RaisePropertyChanged("IsSpeedIndex");
                MessengerInstance.Send(new IsSpeedIndexChanged { Value = value });
            }
        }

        public int IsFramesPerSecond
        {
            get { return isFramesPerSecond; }
            set
            {
                isFramesPerSecond = value;
                RaisePropertyChanged("IsFramesPerSecond");
                MessengerInstance.Send(new IsFramesPerSecondChanged { Value = value });
            }
        }

        public bool IsMP4Format
        {
            get { return isMP4Format; }
            set
            {
                isMP4Format = value;
                RaisePropertyChanged("IsMP4Format");
                MessengerInstance.Send(new IsMP4FormatChanged { Value = value });
            }
        }

        public bool IsWMVFormat
        {
            get { return isWMVFormat; }
            set
            {
                isWMVFormat = value;
                RaisePropertyChanged("IsWMVFormat");
                MessengerInstance.Send(new IsWmvFormatChanged { Value = value });
            }
        }

        public bool IsManualMode
        {
            get { return isManualMode; }
            set
            {
                isManualMode = value;
                RaisePropertyChanged("IsManualMode");
                MessengerInstance.Send(new IsManualModeChanged { Value = value });
            }
        }

        public bool IsAutoMode
        {
            get { return isAutoMode; }
            set
            {
                isAutoMode = value;
                RaisePropertyChanged("IsAutoMode");
                MessengerInstance.Send(new IsAutoModeChanged { Value = value });
            }
        }


        public string SaveAsPath
        {
            get { return saveAsPath; }
            set
            {
                saveAsPath = value;
                // This only notifies bindings; the path is broadcast by IsSaveAsButton instead.
                RaisePropertyChanged("SaveAsPath");
            }
        }

        public bool IsSaveAsButton
        {
            get { return isSaveAsButton; }
            set
            {
                isSaveAsButton = value;
                RaisePropertyChanged("IsSaveAsButton");
                // Only a true assignment opens the dialog; a false one just notifies.
                if (isSaveAsButton)
                {
                    // The current SaveAsPath is passed as the starting folder, and the dialog's
                    // result replaces it, which raises its own notification before the broadcast.
                    SaveAsPath = WindowUtil.OpenFolderDialog("Select Folder", SaveAsPath, true); 
                    // The payload is the path string, not the button's bool value.
                    MessengerInstance.Send(new IsSaveAsButtonChanged { Value = SaveAsPath });
                }
            }
        }

        public bool IsReportButton
        {
            get { return isReportButton; }
            set
            {
                isReportButton = value;
                RaisePropertyChanged("IsReportButton");
                MessengerInstance.Send(new IsReportButtonChanged { Value = value });
            }
        }
    }

    /// <summary>
    /// The following payload types each carry the value last assigned to the view model property
    /// with the matching name.
    /// </summary>
    public class IsStartMovieChanged
    {
        public bool Value { get; set; }
    }

    public class IsStopMovieChanged
    {
        public bool Value { get; set; }
    }

    public class IsResetMovieChanged
    {
        public bool Value { get; set; }
    }

    public class IsRotationPlaneIndexChanged
    {
        public int Value { get; set; }
    }

    public class IsSpeedIndexChanged
    {
        public int Value { get; set; }
    }

    public class IsFramesPerSecondChanged
    {
        public int Value { get; set; }
    }

    public class IsMP4FormatChanged
    {
        public bool Value { get; set; }
    }

    public class IsWmvFormatChanged
    {
        public bool Value { get; set; }
    }

    public class IsMovieNameChanged
    {
        public string Value { get; set; }
    }

    public class IsManualModeChanged
    {
        public bool Value { get; set; }
    }

    public class IsAutoModeChanged
    {
        public bool Value { get; set; }
    }

    public class IsSaveAsButtonChanged
    {
        /// <summary>
        /// Unlike its neighbours, this holds the selected folder path rather than a flag.
        /// </summary>
        public string Value { get; set; }
    }

    public class IsReportButtonChanged
    {
        public bool Value { get; set; }
    }
}
