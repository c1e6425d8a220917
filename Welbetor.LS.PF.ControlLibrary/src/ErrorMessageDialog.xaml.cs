/*
 * A modal message window whose level, message, detail and button kind are change-notifying
 * properties, bound from XAML through grid1's DataContext. Each setter stores its field and then
 * raises PropertyChanged through OnPropertyChanged. That method posts the event to the application
 * dispatcher when it is called on a background thread. LevelIcon derives an image from Level on
 * every read, and the single click handler ends the dialog with a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.ComponentModel;


namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// ErrorMessageDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class ErrorMessageDialog : Window,INotifyPropertyChanged
    {
        #region Event

        /// <summary>
        /// The empty delegate initializer keeps the event non-null, so it can be invoked directly
        /// without a null check.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        #endregion

        #region Properties


        private LevelType level;
        private string message;
        private string detail;
        private ButtonType button;

        public LevelType Level
        {
            get
            {
                return this.level;
            }
            set
            {
                this.level = value;
                this.OnPropertyChanged("Level");
            }
        }

        /// <summary>
        /// A new BitmapImage is built on every read. The Level setter raises only "Level", so
        /// nothing here announces a change of LevelIcon.
        /// </summary>
        public BitmapImage LevelIcon
        {
            get
            {
                return new BitmapImage((new Func<LevelType, Uri>((lv) =>
                {
                    // Switches on the Level property rather than the lv argument; both hold the
                    // same value. An out-of-range LevelType gives a null Uri, and the BitmapImage
                    // constructor throws ArgumentNullException for that.
                    switch (Level)
                    {
                        case LevelType.Error:
                            return new Uri("../Resources/NotifyIconsClipedError.png", UriKind.Relative);
                        case LevelType.Information:
                            return new Uri("../Resources/NotifyIconsClipedInformation.png", UriKind.Relative);
                        case LevelType.Question:
                            return new Uri("../Resources/NotifyIconsClipedQuestion.png", UriKind.Relative);
                        case LevelType.Warning:
                            return new Uri("../Resources/NotifyIconsClipedWarning.png", UriKind.Relative);
                        default:
                            return null;
                    }
                }))(this.Level));
            }
        }


        public string Message
        {
            get
            {
                return this.message;
            }
            set
            {
                this.message = value;
                this.OnPropertyChanged("Message");
            }
        }

        public string Detail
        {
            get
            {
                return this.detail;
            }
            set
            {
                this.detail = value;
                this.OnPropertyChanged("Detail");
            }
        }

        public ButtonType Button
        {
            get
            {
                return this.button;
            }
            set
            {
                this.button = value;
                this.OnPropertyChanged("Button");
            }
        }

        #endregion


        public enum LevelType
        {
            Information,
            Question,
            Warning,
            Error
        }

        public enum ButtonType
        {
            OKAndCancel,
            OK,
            CotinueAndAbort
        }

        public ErrorMessageDialog()
        {
            InitializeComponent();
            // Bindings resolve only within grid1, whose DataContext is the window itself.
            this.grid1.DataContext = this;
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog, which then returns
            // true. On a window opened with Show it throws InvalidOperationException.
            this.DialogResult = true;
        }

        public void OnPropertyChanged(string name)
        {
            // Marshals only from background threads while an Application exists. In that case
            // BeginInvoke queues the event on the application dispatcher and returns at once, so
            // handlers run later. On any other thread, the UI thread included, handlers run
            // synchronously.
            if (System.Windows.Application.Current != null && System.Threading.Thread.CurrentThread.IsBackground)
            {
                Action callback = () =>
                {
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
                };
                System.Windows.Application.Current.Dispatcher.BeginInvoke(callback, null);
            }
            else
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

    }
}
