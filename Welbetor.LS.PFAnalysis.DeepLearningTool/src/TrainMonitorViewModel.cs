/*
 * Keeps the state shown on a training monitor: progress, iteration counts, epoch, loss, estimated
 * time and the chosen parameter file. Callers push new values through the Update methods, and each
 * one sets string-backed properties that raise change notifications for binding. Initialize has to
 * run first, because the folder getters, AddLine and both commands read the stored training
 * parameter. Stop runs the injected stop callback inside a modal wait dialog and keeps its result.
 * Each loss update is also forwarded to the replaceable UpdateChart delegate, so a chart view can
 * plot it.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Win32;

using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Messenger;
using Welbetor.LS.PFAnalysis.Service;
using ImageProcessor.Models;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    public class TrainMonitorViewModel:ViewModelBase
    {
        /// <summary>
        /// Set only by Initialize and null until then, so the folder getters, AddLine and both
        /// command actions fail if they run first.
        /// </summary>
        private DeepLearningTrainParameter param;

        /// <summary>
        /// 進捗
        /// </summary>
        private double progressNumber = 0;
        /// <summary>
        /// Starts with a percent sign, but after the first UpdateProgress call it holds the bare
        /// number.
        /// </summary>
        private string progress = "0%";

        /// <summary>
        /// 現在の繰り返し
        /// </summary>
        private string currentIteration;

        /// <summary>
        /// トータル繰り返し
        /// </summary>
        private string totalIteration;

        /// <summary>
        /// エポック
        /// </summary>
        private string epoch;

        /// <summary>
        /// ロス値
        /// </summary>
        private string loss;

        /// <summary>
        /// 予想残り時間
        /// </summary>
        private string estimatedTime = "";

        /// <summary>
        /// The file name and full path are only written together, through UpdateParameterFile.
        /// </summary>
        private string selectedDeepLearningParameterFileName;
        private string selectedDeepLearningParameterFileFullPath;

        /// <summary>
        /// Set from the result flag passed to UpdateParameterFile, without checking the name or
        /// path given with it.
        /// </summary>
        private bool hasParameterFile;

        /// <summary>
        /// 呼ばれる関数
        /// </summary>
        Func<bool, bool> StopTrainFunc = (isOK) => true;

        /// <summary>
        /// Holds what the stop callback returned on the last Stop call, and stays false until Stop
        /// has completed once.
        /// </summary>
        private bool isSafeStop = false;

        /// <summary>
        /// Does nothing, so Initialize must be called before anything reads param.
        /// </summary>
        public TrainMonitorViewModel()
        {

        }

        /// <summary>
        /// These getters read param directly and throw until Initialize has been called.
        /// </summary>
        public string Result_folder { get { return this.param.ResultFolder; } }
        public string Log_folder { get { return this.param.LogFolder; } }
        public int StopTrigger { get { return this.param.StopTrigger; } }
        public int SaveTrigger { get { return this.param.SaveTrigger; } }

        /// <summary>
        /// 進捗
        /// </summary>
        public double ProgressNumber
        {
            get
            {
                return this.progressNumber;
            }

            set
            {
                this.progressNumber = value;
                this.RaisePropertyChanged("ProgressNumber");
            }
        }

        /// <summary>
        /// 進捗
        /// </summary>
        public string Progress
        {
            get
            {
                return this.progress;
            }

            set
            {
                this.progress = value;
                this.RaisePropertyChanged("Progress");
            }
        }

        /// <summary>
        /// 現在の繰り返し
        /// </summary>
        public string CurrentIteration
        {
            get
            {
                return this.currentIteration;
            }

            set
            {
                this.currentIteration = value;
                this.RaisePropertyChanged("CurrentIteration");
            }
        }

        /// <summary>
        /// トータルの繰り返し
        /// </summary>
        public string TotalIteration
        {
            get
            {
                return this.totalIteration;
            }

            set
            {
                this.totalIteration = value;
                this.RaisePropertyChanged("TotalIteration");
            }
        }

        /// <summary>
        /// エポック
        /// </summary>
        public string Epoch
        {
            get
            {
                return this.epoch;
            }

            set
            {
                this.epoch = value;
                this.RaisePropertyChanged("Epoch");

            }
        }



        /// <summary>
        /// ロス値
        /// </summary>
        public string Loss
        {
            get
            {
                return this.loss;
            }

            set
            {
                this.loss = value;
                this.RaisePropertyChanged("Loss");

            }
        }

        /// <summary>
        /// 予想残り時間
        /// </summary>
        public string EstimatedTime
        {
            get
            {
                return this.estimatedTime;
            }

            set
            {
                this.estimatedTime = value;
                this.RaisePropertyChanged("EstimatedTime");

            }
        }


        /// <summary>
        /// 選択したパラメータファイルのファイル名
        /// </summary>
        public string SelectedDeepLearningParameterFileName
        {
            get
            {
                return this.selectedDeepLearningParameterFileName;
            }

            set
            {
                this.selectedDeepLearningParameterFileName = value;
                this.RaisePropertyChanged("SelectedDeepLearningParameterFileName");
            }
        }

        /// <summary>
        /// 選択したパラメータファイルのフルパス
        /// </summary>
        public string SelectedDeepLearningParameterFileFullPath
        {
            get
            {
                return this.selectedDeepLearningParameterFileFullPath;
            }

            set
            {
                this.selectedDeepLearningParameterFileFullPath = value;
                this.RaisePropertyChanged("SelectedDeepLearningParameterFileFullPath");
            }
        }

        public bool HasParameterFile
        {
            get
            {
                return this.hasParameterFile;
            }

            set
            {
                this.hasParameterFile = value;
                this.RaisePropertyChanged("HasParameterFile");
            }
        }

        public bool IsSafeStop
        {
            get
            {
                return this.isSafeStop;
            }

            set
            {
                this.isSafeStop = value;
                this.RaisePropertyChanged("IsSafeStop");

            }
        }

        /// <summary>
        /// イニシャライズ処理
        /// </summary>
        public void Initialize(DeepLearningTrainParameter param, Func<bool, bool> stopTrain)
        {
            this.param = param;
            this.StopTrainFunc = stopTrain;
        }

        /// <summary>
        /// ストップ処理
        /// </summary>
        /// <param name="isOK"></param>
        public void Stop(bool isOK)
        {
            WaitProgressWindow waitWind = new WaitProgressWindow(false, false);
            // The owner is the window found for this view model, so the modal wait dialog belongs
            // to the monitor window.
            waitWind.Owner = ViewModelBase.GetTargetWindow(this);

            // This action is the work the dialog runs, and it is the only place that calls
            // StopTrainFunc.
            Action mainloop = () =>
            {
                // The stop callback runs inside the wait dialog's worker, and the dialog is closed
                // on the UI thread once it returns.
                this.isSafeStop = this.StopTrainFunc(isOK);

	            // IsSafeStop is set through its backing field, so no property-change notification
	            // is raised for the new value.
	            Application.Current.Dispatcher.Invoke((Action)(() =>
	            {
	                // Closing the dialog has to happen on the UI thread, which is why it goes
	                // through the dispatcher rather than being called directly from the worker.
	                waitWind.Close();
	            }));
	         };


	        // Blocks until the action closes the dialog, so Stop returns only after the callback
	        // has finished.
	        waitWind.ShowDialog(mainloop);
        }

        public void UpdateProgress(double progress)
        {
	        // The numeric and text forms get the same value, and each raises its own notification,
	        // e.g. 42.5 sets ProgressNumber to 42.5 and Progress to "42.5".
	        this.ProgressNumber = progress;
	        // Progress is shown as the raw number with no percent sign, unlike the initial "0%".
	        this.Progress = progress.ToString();
        }

        /// <summary>
        /// The parameters come in the order current, total, epoch, which is not the order they are
        /// assigned below; callers must follow the signature.
        /// </summary>
        public void UpdateProgressInformation(int currentIteration, int totalIteration, int epoch)
        {
            this.Epoch = epoch.ToString();
            this.CurrentIteration = currentIteration.ToString();
            this.TotalIteration = totalIteration.ToString();
        }

        /// <summary>
        /// This holds the fixed Y value of the reference line drawn on the loss chart for each
        /// network type.
        /// </summary>
        public static Dictionary<DeepLearningStructureType, double> structureDic = new Dictionary<DeepLearningStructureType, double>
        {
	        { DeepLearningStructureType.DenseBox, 0.05 },
	        { DeepLearningStructureType.ResNet50, 0.01 },
	        { DeepLearningStructureType.DenseNet101, 0.01 },
	        { DeepLearningStructureType.DenseNet161, 0.01 },
	        { DeepLearningStructureType.DenseNet201, 0.01 },

	    };

        /// <summary>
        /// The loss text is set before the chart is called, so if the chart callback throws, the
        /// text already shows the new value.
        /// </summary>
        public void UpdateLossValue(int iter, float loss)
        {
            // Loss is shown with six decimal places, e.g. 0.0123456 shows as 0.012346.
            this.Loss = loss.ToString("F6");
            // With no chart attached, this calls the default empty delegate.
            this.UpdateChart(iter, loss);
        }

        /// <summary>
        /// The string is shown as given, with no formatting or check.
        /// </summary>
        public void UpdateEstimatedTime(string estimatedTime)
        {
	        this.EstimatedTime = estimatedTime;
        }

        /// <summary>
        /// Name, path and flag are taken separately, so a false result can still show a name.
        /// </summary>
        public void UpdateParameterFile(bool result, string name, string fullPath)
        {
            this.SelectedDeepLearningParameterFileName = name;
            this.SelectedDeepLearningParameterFileFullPath = fullPath;
            this.HasParameterFile = result;
        }

        /// <summary>
        /// The default chart callback does nothing, so loss updates work before a chart is
        /// attached.
        /// </summary>
        public Action<int, float> UpdateChart = (int iter, float loss) => { };
        /// <summary>
        /// Adds one point at x = itr with the reference value for the current structure type;
        /// calling it for each iteration traces a flat line, e.g. DenseBox at iteration 100 adds
        /// (100, 0.05).
        /// </summary>
        public void AddLine(System.Windows.Forms.DataVisualization.Charting.Series indicatorline, int itr)
        {
            double val;
            // A structure type missing from the table plots the point at 0, because TryGetValue
            // leaves val at its default.
            TrainMonitorViewModel.structureDic.TryGetValue(this.param.StructureType, out val);
            // The series is changed in place, so repeated calls keep adding points.
            indicatorline.Points.AddXY(itr, val);
        }

        #region コマンド
        /// <summary>
        /// 結果フォルダを開く
        /// </summary>
        public ICommand OpenResultCommand
        {
            get
            {
                // Created on the first get and then cached, so every binding gets the same command
                // instance.
                if (this.openResultFolderCommand == null)
                {
                    this.openResultFolderCommand = new RelayCommand(() =>
                    {
                        // The folder is read from param each time the command runs, not when the
                        // command is created.
                        WindowUtil.OpenExplorer(this.param.ResultFolder);
                    },
                    () =>
                    {
                        // Can-execute is always true, so the command is enabled even before
                        // Initialize, and running it then dereferences a null param.
                        return true;
                    });
                }

                return openResultFolderCommand;
            }
        }

        /// <summary>
        /// ログフォルダを開く
        /// </summary>
        public ICommand OpenLogFolderCommand
        {
            get
            {
                if (this.openLogFolderCommand == null)
                {
                    // The Window parameter is used by neither delegate; the folder comes only from
                    // param.LogFolder.
                    this.openLogFolderCommand = new RelayCommand<Window>((window) =>
                    {
                        WindowUtil.OpenExplorer(this.param.LogFolder);
                    },
                    (window) =>
                    {
                        // Like the result command, this one is always enabled.
                        return true;
                    });
                }

                return openLogFolderCommand;
            }
        }
        #endregion

        #region メンバ変数
        /// <summary>
        /// 結果フォルダを開くコマンド
        /// </summary>
        RelayCommand openResultFolderCommand;

        /// <summary>
        /// ログフォルダを開くコマンド
        /// </summary>
        RelayCommand<Window> openLogFolderCommand;
        #endregion
    }
}
