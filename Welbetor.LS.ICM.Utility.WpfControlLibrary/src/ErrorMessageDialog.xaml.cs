/*
 * Shows a dialog with a message, a detail text and an icon chosen by severity. The constructor
 * makes the window the data context of grid1, so the XAML bindings read Message, Detail and
 * WorningLevelIcon from it, and the button closes the dialog with a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Welbetor.LS.ICM.Utility.WpfControlLibrary
{
    /// <summary>
    /// ErrorMessageDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class ErrorMessageDialog : Window
    {
        public ErrorMessageDialog()
        {
            InitializeComponent();
            grid1.DataContext = this;
        }
        public enum Level
        {
            Information,
            Question,
            Worning,
            Error,
        }
        /// <summary>
        /// This is a plain auto-property with no change notification, so set it before showing the
        /// dialog so the icon binding reads the intended level.
        /// </summary>
        public Level WorningLevel { get; set; }
        public BitmapImage WorningLevelIcon
        {
            get
            {
                // Each read builds a new BitmapImage from a relative resource path. The switch
                // reads WorningLevel itself, so Level.Question, for example, yields the question
                // icon.
                return new BitmapImage(((Func<Level, Uri>)(lv =>
                {
                    switch (WorningLevel)
                    {
                        case Level.Error:
                            return new Uri("Resources/NotifyIconsClipedError.png", UriKind.Relative);
                        case Level.Information:
                            return new Uri("Resources/NotifyIconsClipedInformation.png", UriKind.Relative);
                        case Level.Question:
                            return new Uri("Resources/NotifyIconsClipedQuestion.png", UriKind.Relative);
                        case Level.Worning:
                            return new Uri("Resources/NotifyIconsClipedWorning.png", UriKind.Relative);
                        default:
                            return null;
                    }
                }))(WorningLevel));
            }
        }

        public string Message { get; set; }

        public string Detail { get; set; }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // On a window opened with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true.
            this.DialogResult = true;
        }
    }
}
