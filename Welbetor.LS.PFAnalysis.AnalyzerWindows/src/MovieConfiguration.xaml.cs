using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for MovieConfiguration.xaml
    /// </summary>
    public partial class MovieConfiguration : UserControl
    {
        #region Private Members
        /// <summary>
        /// Constants
        /// </summary>
        private static readonly char[] InvalidCharsOfFile = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|', '\r', '\n', '\t', '¥' };
        /// <summary>
        /// Shown when the name contains any of the characters in InvalidCharsOfFile.
        /// </summary>
        private static string InvalidMsg = "Invalid character is used.";
        #endregion

        #region Constructor
        public MovieConfiguration()
        {
            InitializeComponent();
            // DataContext must be set before the bindings below, because CreateBinding reads it as
            // the binding Source; set later, both bindings would have a null source.
            DataContext = new MovieConfigurationViewModel();
            CreateBinding(nameof(ResetStatus), ResetStatusProperty, BindingMode.TwoWay);
            // Binds the stop request to the view model's RequestToStopMovie in both directions, so
            // the view model can ask this control to stop, and this control clears the flag after
            // acting on it.
            CreateBinding("RequestToStopMovie", MovieStopStatusRequestProperty, BindingMode.TwoWay);
            IsEnabled = true;
        }
        #endregion Constructor

        #region Dependency Properties

        /// <summary>
        /// Property to Reset the controls to default values.
        /// </summary>
        public static readonly DependencyProperty ResetStatusProperty = DependencyProperty.Register(
            nameof(ResetStatus),
            typeof(bool),
            typeof(MovieConfiguration),
            new PropertyMetadata(false, (o, e) => { (o as MovieConfiguration)?.OnResetStatusChanged(); }));

        /// <summary>
        /// Gets or sets the reset status.
        /// </summary>
        public bool ResetStatus
        {
            get { return (bool)GetValue(ResetStatusProperty); }
            set { SetValue(ResetStatusProperty, value); }
        }

        /// <summary>
        /// Property to request Movie recording status flag
        /// </summary>
        public static readonly DependencyProperty MovieStopStatusRequestProperty = DependencyProperty.Register(
            nameof(MovieStopStatusRequest),
            typeof(bool),
            typeof(MovieConfiguration),
            new PropertyMetadata(false, (o, e) =>
            {
                (o as MovieConfiguration)?.OnMovieStopRequested();
            }));

        /// <summary>
        /// Gets or sets the Stop Movie Request
        /// </summary>
        public bool MovieStopStatusRequest
        {
            get { return (bool)GetValue(MovieStopStatusRequestProperty); }
            set { SetValue(MovieStopStatusRequestProperty, value); }
        }
        /// <summary>
        /// Movie Request Stop
        /// </summary>
        private void OnMovieStopRequested()
        {
            if (MovieStopStatusRequest)
            {
                this.OnStopMovie();
                // Clearing the flag lets the next true value raise the change callback again;
                // without it a second request would not fire, since the value would not change.
                this.MovieStopStatusRequest = false;
            }
        }

        /// <summary>
        /// On Reset status changed call back.
        /// </summary>
        private void OnResetStatusChanged()
        {
            if (ResetStatus)
            {
                // Stop is signalled before the buttons and status are reset, so a recording in
                // progress ends before the defaults are restored.
                ViewModel.IsStopMovie = true;

                StartMovie.IsEnabled = true;
                StopMovie.IsEnabled = false;
                Moviestatus.Foreground = Brushes.Black;
                Moviestatus.Text = "";

                ViewModel.IsResetMovie = true;
                ResetControlValues();
                // Resetting the flag to false lets the next reset request fire the change callback
                // again.
                this.ResetStatus = false;
            }
        }

        /// <summary>
        /// These defaults match the initial values in the XAML: Auto mode, plane index 2 (Z), speed
        /// index 0 (Slow), 7 fps, MP4 and Report.
        /// </summary>
        private void ResetControlValues()
        {
            AutoRadioButton.IsChecked = true;
            RotatationPlaneCmb.SelectedIndex = 2;
            SpeedCmb.SelectedIndex = 0;
            _fpsNumericControl.Value = 7;
            MP4Format.IsChecked = true;
            ReportRadioButton.IsChecked = true;
            // Setting MovieName updates the text box through its two-way binding, which raises
            // TextChanged and runs name validation again.
            ViewModel.MovieName = "Movie_";
        }
        #endregion Dependency Properties

        #region Private Methods
        /// <summary>
        /// Create binding for 3D controls based.
        /// </summary>
        /// <param name="sourceProperty">Source property in View Model.</param>
        /// <param name="dp">Dependency property name.</param>
        /// <param name="mode">Binding Mode</param>
        private void CreateBinding(string sourceProperty, DependencyProperty dp, BindingMode mode)
        {
            var b = new Binding(sourceProperty)
            {
                Mode = mode,
                Source = this.DataContext as MovieConfigurationViewModel
            };
            BindingOperations.SetBinding(this, dp, b);
        }

        /// <summary>
        /// Gets the binded View Model object.
        /// </summary>
        public MovieConfigurationViewModel ViewModel
        {
            get { return this.DataContext as MovieConfigurationViewModel; }
        }

        /// <summary>
        /// Start Button Click Event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Start_Movie(object sender, RoutedEventArgs e)
        {
           
            // The format, mode and destination choices are copied into the view model only when
            // Start is clicked, not as the user changes them.
            if (WMVFormat.IsChecked == true)
            {
                MP4Format.IsChecked = false;
                ViewModel.IsWMVFormat = true;
            }
            else
                ViewModel.IsMP4Format = true;

            if (ManualRadioButton.IsChecked == true)
            {
                AutoRadioButton.IsChecked = false;
                ViewModel.IsManualMode = true;
            }
            else
                ViewModel.IsAutoMode = true;

            if (SaveAsRadioButton.IsChecked == true)
            {
                ReportRadioButton.IsChecked = false;
                ViewModel.IsReportButton = false;
                ViewModel.IsSaveAsButton = true;
            }
            else
            {
                ViewModel.IsReportButton = true;
                ViewModel.IsSaveAsButton = false;
            }


            ViewModel.IsRotationPlaneIndex = RotatationPlaneCmb.SelectedIndex;
            ViewModel.IsSpeedIndex = SpeedCmb.SelectedIndex;
            // The numeric value is truncated to an int, so 7.9 becomes 7 frames per second.
            ViewModel.IsFramesPerSecond = (int)_fpsNumericControl.Value;
            // This copies the current text into the view model and does not check it again; Start
            // is disabled while the name is invalid.
            ViewModel.MovieName = movieNameTextBox.Text;

            // Recording starts only for Report, or for Save As once SaveAsPath is set; otherwise
            // nothing changes and no status message is shown.
            if ((ViewModel.IsSaveAsButton && ViewModel.SaveAsPath != null) || (ViewModel.IsReportButton))
            {
                StartMovie.IsEnabled = false;
                StopMovie.IsEnabled = true;
                ResetMovie.IsEnabled = false;
                Moviestatus.Foreground = Brushes.Black;
                Moviestatus.Text = "Movie recording started";
                ViewModel.IsStartMovie = true;
            }


        }

        /// <summary>
        /// Stop Button Click Event Hander
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Stop_Movie(object sender, RoutedEventArgs e)
        {
            OnStopMovie();
        }

        /// <summary>
        /// Shared by the Stop button and by the stop request from the view model, so both paths
        /// leave the buttons in the same state.
        /// </summary>
        private void OnStopMovie()
        {
            ViewModel.IsStopMovie = true;

            StartMovie.IsEnabled = true;
            StopMovie.IsEnabled = false;
            ResetMovie.IsEnabled = true;
            Moviestatus.Foreground = Brushes.Black;
            Moviestatus.Text = "Movie recording is stopped and file is been saved";
        }

        /// <summary>
        /// Reset Button Click Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Reset_Movie(object sender, RoutedEventArgs e)
        {
            // This only flags the reset to the view model and clears the status text; control
            // values are restored only through ResetStatus.
            ViewModel.IsResetMovie = true;
            Moviestatus.Text = "";
        }
        #endregion

        #region event handlers
        /// <summary>
        /// Property Text Changed.
        /// </summary>
        /// <param name="sender"> Events sender.</param>
        /// <param name="e">The Event arguments.</param>
        private void movieNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            string message = string.Empty;
            // Runs on every keystroke; an invalid name disables Start, and a valid one enables it
            // again.
            if (!IsMovieNameValid(out message))
            {
                this.fileNameMessageBox.Text = message;
                this.fileNameMessageBox.Foreground = Brushes.Red;
                this.StartMovie.IsEnabled = false;
                return;
            }

            fileNameMessageBox.Text = string.Empty;
            // Start stays disabled while a recording is in progress, which Stop being enabled
            // indicates.
            StartMovie.IsEnabled = !StopMovie.IsEnabled;
        }

        /// <summary>
        /// Movie name limitation.
        /// </summary>
        /// <param name="message">Output message if invalid.</param>
        /// <returns>Whether it's valid or not.</returns>
        private bool IsMovieNameValid(out string message)
        {
            //Default is true
            bool isValid = true;
            message = string.Empty;

            // The empty check comes first, so an empty name shows only the empty message.
            if (movieNameTextBox.Text.Length == 0)
            {
                message = "Name must not be empty";
                isValid = false;
                return isValid;
            }
            else if (IsContainsInvalidChars())
            {
                message = InvalidMsg;
                isValid = false;
                return isValid;
            }
            else if (movieNameTextBox.Text.Length > 50)
            {
                message = "Name is too long.Max Length is 50";
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Checks contains invalid chars.
        /// </summary>
        /// <returns>True if contains invalid char, else false.</returns>
        private bool IsContainsInvalidChars()
        {
            string text = movieNameTextBox.Text;
            bool isContain = false;
            foreach (char c in text)
            {
                // Stops at the first match, so only whether some invalid character exists matters,
                // not how many.
                if (InvalidCharsOfFile.Any(v => v == c))
                {
                    isContain = true;
                    break;
                }
            }

            return isContain;
        }

        /// <summary>
        /// Event handler of Manual Radio Button.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event argument.</param>
        private void ManualRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Checked can fire while the XAML is loading, before DataContext is set, because the
            // Auto button starts out checked; the null check covers that case.
            if (ViewModel != null)
            {
                ViewModel.IsManualMode = true;
                ViewModel.IsAutoMode = false;
            }
        }

        /// <summary>
        /// Event handler of Auto Radio Button.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event argument.</param>
        private void AutoRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.IsAutoMode = true;
                ViewModel.IsManualMode = false;
            }
        }

        #endregion
    }
}
