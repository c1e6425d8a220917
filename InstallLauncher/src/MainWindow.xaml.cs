/*
 * Runs an install batch script from the current working directory and closes the window when the
 * script exits. The Process field doubles as the running flag. It is set before the start, and it
 * is cleared on exit or when starting fails. The start button stays disabled meanwhile, so only
 * one installer runs at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace InstallLauncher
{
    public partial class MainWindow : Window
    {
        private const string INSTALLER_FILENAME = @"scripts\install.bat";
        private System.Diagnostics.Process myProcess;

        public MainWindow()
        {
            InitializeComponent();
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            if (myProcess != null)
            {
                MessageBox.Show("Installer is alreay running.", "Install Launcher", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            try
            {
                startBtn.IsEnabled = false;
                myProcess = new System.Diagnostics.Process();
                myProcess.StartInfo.UseShellExecute = true;
                // Without this the Exited event is never raised, so the field would stay set and
                // the button disabled.
                myProcess.EnableRaisingEvents = true;

                // The path depends on where the launcher was started from; for example, C:\Setup
                // gives C:\Setup\scripts\install.bat.
                string startupPath = Directory.GetCurrentDirectory();

                myProcess.StartInfo.FileName = System.IO.Path.Combine(startupPath, INSTALLER_FILENAME);
                myProcess.Exited += new EventHandler((object _sender, EventArgs _e) =>
                {
                    // Exited is raised on a worker thread, so the button, field and window updates
                    // are marshalled onto the UI dispatcher.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        startBtn.IsEnabled = true;
                        myProcess.Dispose();
                        myProcess = null;
                        Close();
                    }));
                });
                myProcess.Start();
            }
            catch (Exception ex)
            {
                // Start can throw after the Process object exists, for example when the script is
                // missing, so it is released and cleared to allow another attempt.
                if (myProcess != null)
                {
                    myProcess.Dispose();
                    myProcess = null;
                }
                MessageBox.Show("Stariting installer failed:\n" + ex.Message, "Install Launcher", MessageBoxButton.OK, MessageBoxImage.Error);
                startBtn.IsEnabled = true;
            }
        }
    }
}
