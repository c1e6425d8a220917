/*
 * View model for one response group, binding its caption, number, color, caption-error flag and
 * three visibility flags to the UI, around a shared AnalysisRangeSetting. Four lazily created
 * commands each open a modal range dialog (wells, time points, fields, Z stack) owned by the
 * window from GetTargetWindow. Each dialog starts from the current setting, and its Source is
 * written back only when the dialog returns true. CreateTimePointAndWellsTuple takes the time
 * range from the app-wide WindowItemProvider and crosses it with the wells marked for analysis.
 * GetResponseGroup packs caption, color and the setting into a model object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ResponseGroupViewModel : ViewModelBase
    {
        /// <summary>
        /// Called after each Caption assignment; the constructor stores it only after setting
        /// Caption, so the initial caption never triggers it.
        /// </summary>
        Action CheackCaption;

        #region プロパティ

        /// <summary>
        /// Not cached: it is read through AppProvider.Current on every access, so it reflects
        /// whatever provider is current at call time.
        /// </summary>
        public PFAnalysis.Provider.WindowItemProvider WindowItemProvider { get { return PFAnalysis.Provider.AppProvider.Current.WindowItem; } }

        int number;
        public int Number
        {
            get { return number; }
            set
            {
                number = value;
                RaisePropertyChanged("Number");
            }
        }

        string caption;

        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                // Runs after the field is stored, so a callback reading Caption sees the new
                // value; with no callback set, no check happens.
                CheackCaption?.Invoke();
                RaisePropertyChanged("Caption");
            }
        }

        /// <summary>
        /// Stays red unless a caller sets Color, because the constructor takes no color.
        /// </summary>
        Color color = Colors.Red;

        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
                RaisePropertyChanged("Color");
            }
        }

        /// <summary>
        /// Nothing in this class assigns this flag; it is set from outside, typically by whoever
        /// performs the caption check.
        /// </summary>
        bool isCaptionError;

        public bool IsCaptionError
        {
            get { return isCaptionError; }
            set
            {
                isCaptionError = value;
                RaisePropertyChanged("IsCaptionError");
            }
        }

        PFAnalysis.Model.AnalysisRangeSetting analysisRangeSetting;
        /// <summary>
        /// The same instance is handed to every dialog and to GetResponseGroup, so dialog results
        /// land on this shared object; the setter raises no change notification.
        /// </summary>
        public PFAnalysis.Model.AnalysisRangeSetting AnalysisRangeSetting
        {
            get { return analysisRangeSetting; }
            set
            {
                analysisRangeSetting = value;
            }
        }

        bool isFieldVisibility = true;

        public bool IsFieldVisibility
        {
            get { return isFieldVisibility; }
            set
            {
                isFieldVisibility = value;
                RaisePropertyChanged("IsFieldVisibility");
            }
        }

        bool isTimpointVisibility = true;

        public bool IsTimePointVisibility
        {
            get { return isTimpointVisibility; }
            set
            {
                isTimpointVisibility = value;
                RaisePropertyChanged("IsTimePointVisibility");
            }
        }

        bool isZStackVisibility = true;

        public bool IsZStackVisibility
        {
            get { return isZStackVisibility; }
            set
            {
                isZStackVisibility = value;
                RaisePropertyChanged("IsZStackVisibility");
            }
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// Defaults give a caption of "Nega", number 0 and no caption-check callback.
        /// </summary>
        public ResponseGroupViewModel(PFAnalysis.Model.AnalysisRangeSetting analysisRangeSetting, bool isTimePointVisibility, bool isFieldVisibility, bool isZStackVisibility, string caption = "Nega", int number = 0, Action cheackCaption = null)
        {

            AnalysisRangeSetting = analysisRangeSetting;

            Caption = caption;
            Number = number;
            CheackCaption = cheackCaption;

            IsTimePointVisibility = isTimePointVisibility;
            IsFieldVisibility = isFieldVisibility;
            IsZStackVisibility = isZStackVisibility;
        }




        // Create HashSet<Tuple<int, int, int>>
        public HashSet<Tuple<int, int, int>> CreateTimePointAndWellsTuple()
        {
            // TimePoints
            if (WindowItemProvider.ViewMeasurement.MeasurementBlock == null) { return null; }
            var tmin = WindowItemProvider.ViewMeasurement.MeasurementBlock.TMin;
            var tmax = WindowItemProvider.ViewMeasurement.MeasurementBlock.TMax;
            // The analysis time-point selection is resolved against the measurement block's TMin
            // and TMax bounds.
            var timepoints = AnalysisRangeSetting.AnalysisTimePoints.GetTimePointList(tmin, tmax);

            // Wells
            var wells = AnalysisRangeSetting.AnalysisWells.Where(item => item.IsAnalysis);
            // Returns null rather than an empty set when no well is marked for analysis, just as
            // for a missing measurement block, so callers must handle null.
            if (wells == null || wells.Count() == 0) { return null; }

            // Tuple equality is by value, so duplicates collapse. For example, time points {1, 2}
            // and wells (row 1, col 1) and (row 1, col 2) give four entries. An empty time-point
            // list yields an empty set, not null.
            var hashset = new HashSet<Tuple<int, int, int>>();
            foreach (var t in timepoints)
            {
                // wells is a deferred LINQ query, so the IsAnalysis filter is re-run for each time
                // point.
                foreach (var well in wells)
                {
                    hashset.Add(new Tuple<int, int, int>(t, well.Row, well.Column));
                }
            }

            return hashset;
        }
        #endregion

        /// <summary>
        /// 対象
        /// </summary>
        /// <returns></returns>
        public PFAnalysis.Model.ResponseGroup GetResponseGroup()
        {

            // The returned group references the same AnalysisRangeSetting, not a copy; Number and
            // the visibility flags are not carried over.
            return new PFAnalysis.Model.ResponseGroup()
            {
                Caption = Caption,
                Color = Color,
                AnalysisRangeSetting = AnalysisRangeSetting
            };
        }

        #region Command
        /// <summary>
        /// Wellsのダイアログ表示
        /// </summary>
        private void ShowRangeWellsWindow()
        {
            var viewmodel = new RangeWellsViewModel();
            // The dialog is seeded with the current well selection.
            viewmodel.Initialize(AnalysisRangeSetting.AnalysisWells, true);

            var view = new RangeWellsWindow()
            {
                Owner = GetTargetWindow(this),
                DataContext = viewmodel
            };

            // ShowDialog blocks until the window closes and returns a nullable bool; cancelling or
            // closing leaves the setting unchanged.
            var res = view.ShowDialog();
            if (res.HasValue && res.Value)
            {
                AnalysisRangeSetting.AnalysisWells = viewmodel.Source;
            }

            // Disposed only after Source has been read back.
            viewmodel.Dispose();
        }

        /// <summary>
        /// TimePointsのダイアログ表示
        /// </summary>
        private void ShowRangeTimepointWindow()
        {
            var viewmodel = new RangeTimeViewModel();
            viewmodel.Initialize(AnalysisRangeSetting.AnalysisTimePoints, true);


            var view = new RangeTimeWindow()
            {
                Owner = GetTargetWindow(this),
                DataContext = viewmodel
            };

            // As with wells, only an explicit true result replaces the time-point selection.
            var res = view.ShowDialog();
            if (res.HasValue && res.Value)
            {
                AnalysisRangeSetting.AnalysisTimePoints = viewmodel.Source;
            }
        }

        /// <summary>
        /// Fieldsのダイアログ表示
        /// </summary>
        private void ShowRangeFieldsWindow()
        {
            var viewmodel = new RangeFieldsViewModel();

            var mp = WindowItemProvider.ViewMeasurement;
            var af = AnalysisRangeSetting.AnalysisFields;
            var aws = AnalysisRangeSetting.AnalysisWells;
            var channelSetting = WindowItemProvider.EditProtocol.Source.ChannelSetting;

            // The fields dialog needs the current measurement, field selection, well selection and
            // the protocol's channel setting together.
            viewmodel.Initialize(mp, af, aws, channelSetting, true);

            var view = new RangeFieldsWindow()
            {
                Owner = GetTargetWindow(this),
                DataContext = viewmodel
            };

            var res = view.ShowDialog();
            if (res.HasValue && res.Value)
            {
                AnalysisRangeSetting.AnalysisFields = viewmodel.Source;
            }

            viewmodel.Dispose();
        }

        /// <summary>
        /// ZStackのダイアログ表示
        /// </summary>
        private void ShowRangeZWindow()
        {
            var viewmodel = new RangeZViewModel();
            // The Z-stack dialog is bounded by the Z target of the edited protocol's channel
            // setting.
            var mp = WindowItemProvider.EditProtocol.Source.ChannelSetting.ZTarget;
            viewmodel.Initialize(AnalysisRangeSetting.AnalysisZStack, mp, true);


            var view = new RangeZWindow()
            {
                Owner = GetTargetWindow(this),
                DataContext = viewmodel
            };

            var res = view.ShowDialog();
            if (res.HasValue && res.Value)
            {
                AnalysisRangeSetting.AnalysisZStack = viewmodel.Source;
            }
        }

        /// <summary>
        /// Created on first access and then reused; CanExecute always returns true, so the bound
        /// control stays enabled.
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand rangeWellsCommand;
        public System.Windows.Input.ICommand RangeWellsCommand
        {
            get
            {
                if (rangeWellsCommand == null)
                {
                    rangeWellsCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        ShowRangeWellsWindow,
                        () => { return true; });
                }

                return rangeWellsCommand;
            }
        }
        /// <summary>
        /// Same lazy pattern, opening the time-point dialog.
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand rangeTimeCommand;
        public System.Windows.Input.ICommand RangeTimeCommand
        {
            get
            {
                if (rangeTimeCommand == null)
                {
                    rangeTimeCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        ShowRangeTimepointWindow,
                        () => { return true; });
                }

                return rangeTimeCommand;
            }
        }
        /// <summary>
        /// Same lazy pattern, opening the fields dialog.
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand rangeFieldsCommand;
        public System.Windows.Input.ICommand RangeFieldsCommand
        {
            get
            {
                if (rangeFieldsCommand == null)
                {
                    rangeFieldsCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        ShowRangeFieldsWindow,
                        () => { return true; });
                }

                return rangeFieldsCommand;
            }
        }

        /// <summary>
        /// Same lazy pattern, opening the Z-stack dialog.
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand rangeZCommand;
        public System.Windows.Input.ICommand RangeZCommand
        {
            get
            {
                if (rangeZCommand == null)
                {
                    rangeZCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        ShowRangeZWindow,
                        () => { return true; });
                }

                return rangeZCommand;
            }
        }
        #endregion




    }
}
