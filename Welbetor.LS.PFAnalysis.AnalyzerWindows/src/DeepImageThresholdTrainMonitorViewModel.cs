/*
 * Shows a running training job: after Initialize supplies the training settings, a log folder and
 * a stop callback, other code pushes progress, estimated time and loss values in, and they are
 * exposed as bindable properties. Loss updates are also forwarded to UpdateChart, a replaceable
 * delegate whose default does nothing. Stop runs the stop callback behind a modal wait window and
 * closes that window through the UI dispatcher when the callback returns.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;
using System.Windows;
using Welbetor.LS.PFAnalysis.Model;
using System.Windows.Media.Animation;
using static Welbetor.LS.PF.ControlLibrary.WaitProgressWindow;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class DeepImageThresholdTrainMonitorViewModel : ViewModelBase
    {
        /// <summary>
        /// The default returns true without stopping anything; Initialize replaces it with the real
        /// callback.
        /// </summary>
        Func<bool> StopTrainFunc = () => { return true; };
        public Action<string, int, float> UpdateChart = (string descrption, int iter, float loss) =>
        {

        };
        string logFolder;
        DeepLearningTrainSetting deepLearningTrainSetting;
        /// <summary>
        /// Throws NullReferenceException if read before Initialize has set
        /// deepLearningTrainSetting.
        /// </summary>
        public int StopTrigger => deepLearningTrainSetting.StopTrigger;
        double progressNumber;
        public double ProgressNumber
        {
            get => progressNumber;
            set
            {
                progressNumber = value;
                RaisePropertyChanged(nameof(ProgressNumber));
            }
        }
        string progress = "0%";

        public string Progress
        {
            get => progress;
            set
            {
                progress = value;
                RaisePropertyChanged(nameof(Progress));
            }
        }

        string currentSeries;
        public string CurrentSeries
        {
            get => this.currentSeries;
            set
            {
                this.currentSeries = value;
                this.RaisePropertyChanged(nameof(CurrentSeries));
            }
        }

        string estimatedTime;
        public string EstimatedTime
        {
            get => this.estimatedTime;
            set { this.estimatedTime = value; this.RaisePropertyChanged(nameof(EstimatedTime)); }
        }

        public DeepImageThresholdTrainMonitorViewModel() { }

        public void Initialize(DeepLearningTrainSetting setting, string logFolder, Func<bool> stopTrain)
        {
            this.deepLearningTrainSetting = setting;
            this.logFolder = logFolder;
            this.StopTrainFunc = stopTrain;
        }

        /// <summary>
        /// Excute Trining Stop.
        /// </summary>
        public void Stop()
        {

            var window = new WaitProgressWindow(false, false);
            window.Owner = ViewModelBase.GetTargetWindow(this);
            // Close is sent through the application dispatcher, so it reaches the window on the UI
            // thread whatever thread the wait window runs this action on.
            Action action = new Action(() =>
            {
                StopTrainFunc.Invoke();

                Application.Current.Dispatcher.Invoke(() =>
                {
                    window.Close();
                });
            });
            window.ShowDialog(action);
        }

        public void UpdateProgress(double progress)
        {
            ProgressNumber = progress;
            // Formatting with "F0" rounds to a whole number with no percent sign, so 42.6 becomes
            // "43" and replaces the initial "0%".
            Progress = progress.ToString("F0");
        }

        public void UpdateEstimatedTime(string estimatedTime)
        {
            this.EstimatedTime = estimatedTime;
        }

        public void UpdateLossValue(string description, int iter, float loss)
        {
            CurrentSeries = description;
            // CurrentSeries is updated before the chart delegate runs, so bindings already show
            // the series that the new point belongs to.
            UpdateChart.Invoke(description, iter, loss);
        }


        RelayCommand<Window> openLogFolderCommand;
        public ICommand OpenLogFolderCommand
        {
            get
            {
                return openLogFolderCommand ?? (openLogFolderCommand = new RelayCommand<Window>(window =>
                {
                    // Uses the folder given to Initialize; before that call, logFolder is null.
                    WindowUtil.OpenExplorer(logFolder);
                },
                window =>
                {
                    return true;
                }));
            }
        }
    }
}
