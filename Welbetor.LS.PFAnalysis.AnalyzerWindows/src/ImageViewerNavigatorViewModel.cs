using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.AnalyzerWindows;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Channel = Welbetor.LS.PFData.MetaData.Channel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ImageViewerNavigator.xaml の相互作用ロジック
    /// </summary>
    public class ImageViewerNavigatorViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Also used as the main format when there is no block or no elapsed time, so the display
        /// then shows only hh:mm:ss.
        /// </summary>
        private const string DefaultTimeSpanFormat = "hh':'mm':'ss";

        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }

        public AccountProvider AccountProvider { get { return AppProvider.Current.AccountProvider; } }

        // Softwareの状態を取得するためのProviderです
        public SoftwareStatusProvider StatusProvider { get { return AppProvider.Current.StatusProvider; } }

        /// <summary>
        /// 表示用のメタデータのブロック
        /// </summary>
        public MeasurementBlock Block { get { return imageLocationParameterViewModel.Block; } }

        public Tuple<SampleContainer, List<MeasurementWell>> ContainerInfo { get { return imageLocationParameterViewModel.ContainerInfo; } }

        #region コントロールです

        public ImageLocationParameterViewModel ImageLocationParameterViewModel
        {
            get { return imageLocationParameterViewModel; }
            set { imageLocationParameterViewModel = value; RaisePropertyChanged("ImageLocationParameterViewModel"); }
        }
        private ImageLocationParameterViewModel imageLocationParameterViewModel = new ImageLocationParameterViewModel();

        public FieldMapViewModel FieldMapViewModel
        {
            get { return fieldMapViewModel; }
            set { fieldMapViewModel = value; RaisePropertyChanged("FieldMapViewModel"); }
        }
        private FieldMapViewModel fieldMapViewModel = new FieldMapViewModel();

        public ZIndexSelecterViewModel ZIndexSelecterViewModel
        {
            get { return zIndexSelecterViewModel; }
            set { zIndexSelecterViewModel = value; RaisePropertyChanged("ZIndexSelecterViewModel"); }
        }
        private ZIndexSelecterViewModel zIndexSelecterViewModel = new ZIndexSelecterViewModel();

        public ImageLocationControl.FieldModeType FieldMode
        {
            get { return fieldMode; }
            set { fieldMode = value; RaisePropertyChanged("FieldMode"); }
        }
        private ImageLocationControl.FieldModeType fieldMode;

        public int F_Min
        {
            get { return f_Min; }
            set { f_Min = value; RaisePropertyChanged("F_Min"); }
        }
        private int f_Min = 1;


        public int F_Max
        {
            get { return f_Max; }
            set { f_Max = value; RaisePropertyChanged("F_Max"); }
        }
        private int f_Max = 1;
        #endregion

        #region Information

        public MeasurementWell SelectWell
        {
            get { return selectWell; }
            // A null well keeps the previous W, so W can name a well that is no longer selected.
            set { selectWell = value; if (value != null) { W = value.ID; } RaisePropertyChanged("SelectWell"); }
        }
        private MeasurementWell selectWell;

        public int W
        {
            get { return w; }
            set { w = value; RaisePropertyChanged("W"); }
        }
        private int w = 1;
        
        public int T
        {
            get { return t; }
            // Setting T recomputes TimepointInfo, so TimelapsList and TimelapsFormat must already
            // be set before T is assigned.
            set { t = value; RaisePropertyChanged("T"); UpdateRealTime(); }
        }
        private int t = 1;

        public int F
        {
            get { return f; }
            set { f = value; RaisePropertyChanged("F"); }
        }
        private int f = 1;

        public int Z
        {
            get { return z; }
            // Setting Z recomputes ZInfo and CorrectedZInfo from the current Channel and
            // refractive indices.
            set { z = value; RaisePropertyChanged("Z"); UpdateRealZ(); }
        }
        private int z = 1;

        public string TimepointInfo
        {
            get { return timepointInfo; }
            set { timepointInfo = value; RaisePropertyChanged("TimepointInfo"); }
        }
        private string timepointInfo;

        public string ZInfo
        {
            get { return zInfo; }
            set { zInfo = value; RaisePropertyChanged("ZInfo"); }
        }
        private string zInfo;

        public string CorrectedZInfo
        {
            get { return correctedZInfo; }
            set { correctedZInfo = value; RaisePropertyChanged("CorrectedZInfo"); }
        }
        private string correctedZInfo;

        public Channel Channel
        {
            get { return channel; }
            set { channel = value; RaisePropertyChanged("Channel"); }
        }
        private Channel channel;

        public List<Timelaps> TimelapsList
        {
            get { return timelapsList; }
            set { timelapsList = value; RaisePropertyChanged("TimelapsList"); }
        }
        private List<Timelaps> timelapsList;
        #endregion


        #region Info

        /// <summary>
        /// タイムポイントの最小値
        /// </summary>
        public int T_Min
        {
            get { return Block == null ? 1 : Block.TMin; }
        }

        /// <summary>
        /// タイムポイントの最大値
        /// </summary>
        public int T_Max
        {
            get { return Block == null ? 1 : Block.TMax; }
        }

        

        /// <summary>
        /// Item1 formats the leading part (seconds, hours or days), Item2 is a TimeSpan format
        /// string for the remainder, and Item3 is the unit suffix; any item may be null.
        /// </summary>
        public Tuple<Func<TimeSpan, string>, string, string> TimelapsFormat { get { return timelapsFormat; } set { timelapsFormat = value; RaisePropertyChanged("TimelapsFormat"); } }
        private Tuple<Func<TimeSpan, string>, string, string> timelapsFormat;


        public double LensImmersionRefractiveIndex { get { return lensImmersionRefractiveIndex; } set { lensImmersionRefractiveIndex = value; RaisePropertyChanged("LensImmersionRefractiveIndex"); } }
        /// <summary>
        /// Defaults of 1 for both indices give equal lens and medium indices until Initialize reads
        /// the real values.
        /// </summary>
        private double lensImmersionRefractiveIndex = 1;

        public double MediumRefractiveIndex { get { return mediumRefractiveIndex; } set { mediumRefractiveIndex = value; RaisePropertyChanged("MediumRefractiveIndex"); } }
        private double mediumRefractiveIndex = 1;

        #endregion

        #region View

        public bool IsContainerExpand { get { return isContainerExpand; } set { isContainerExpand = value; RaisePropertyChanged("IsContainerExpand"); } }
        private bool isContainerExpand = true;

        public bool IsFieldExpand { get { return isFieldExpand; } set { isFieldExpand = value; RaisePropertyChanged("IsFieldExpand"); } }
        private bool isFieldExpand = true;

        public bool IsTimepointExpand { get { return isTimepointExpand; } set { isTimepointExpand = value; RaisePropertyChanged("IsTimepointExpand"); } }
        private bool isTimepointExpand = true;

        public bool IsZExpand { get { return isZExpand; } set { isZExpand = value; RaisePropertyChanged("IsZExpand"); } }
        private bool isZExpand = true;

        #endregion


        /// <summary>
        /// Order matters: the parameter view model is initialized before Block is read, Channel and
        /// timelapse data are set before T is assigned, and the refractive indices are set before
        /// UpdateRealZ runs.
        /// </summary>
        public void Initialize(bool isReset = true)
        {
            var provider = this.WindowItemProvider.ViewMeasurement;

            // Falls back to Top when there is no measurement source or protocol source to read the
            // Z target from.
            var defaultZTarget = (provider.Source == null || provider.Protocol == null || provider.Protocol.Source == null) ? ZTargetEnum.Top : provider.Protocol.Source.ChannelSetting.ZTarget;

            ImageLocationParameterViewModel.Initialize();

            this.RaisePropertyChanged("Block");
            this.RaisePropertyChanged("ContainerInfo");

            Channel = (Block == null) ? null : Block.ChannelList.FirstOrDefault();
            TimelapsList = (Block != null) ? Block.TimelapsList : new List<Timelaps>();
            // The format depends on the time at T_Max, so it must be computed after TimelapsList
            // is assigned.
            TimelapsFormat = GetTimelapseFormat();

            bool isDefaultZTarget = defaultZTarget == ZTargetEnum.TwoD;

            if (isReset)
            { 
                SelectWell = ((Block == null) || (Block.WellList.Count <= 0)) ? null : Block.WellList.First();
                T = this.T_Min;
                F = ImageLocationParameterViewModel.F_Min;
                Z = ImageLocationParameterViewModel.Z_Min;
            }
            else
            {
                // On a partial refresh only a 2D target resets Z, to 1; otherwise the current
                // well, time point, field and Z are kept.
                if (isDefaultZTarget)
                {
                    Z = 1;
                }
            }
            
            this.RaisePropertyChanged("T_Min");
            this.RaisePropertyChanged("T_Max");
            
            MediumRefractiveIndex = (provider.Source != null && provider.Source.SampleContainer != null) ? provider.Source.SampleContainer.MediumRefractiveIndex : 1.0;
            LensImmersionRefractiveIndex = Channel != null ? Channel.ObjectiveLens.ImmersionRefractiveIndex : 1.0;
            // Called explicitly because the indices may have changed after Z was assigned and Z
            // may not have been set at all on a partial refresh.
            UpdateRealZ();

            var ignoreFieldList = ImageLocationParameterViewModel.GetIgnoreFieldList(SelectWell);
            FieldMapViewModel.Initialize(WindowItemProvider.ViewMeasurement, SelectWell, ignoreFieldList, F, FieldMapViewModel.EMode.Single, ChangeField);

            // Without a range setting all Z indices are visible.
            var visibleZList = ImageLocationParameterViewModel.UsingRangeSetting ? ImageLocationParameterViewModel.ZIndexListOFAnalysisRange : null;
            ZIndexSelecterViewModel.Initialize(WindowItemProvider.ViewMeasurement, defaultZTarget, visibleZList, Z, ZIndexSelecterViewModel.EMode.Single, ChangeZ);
        }

        private Tuple<Func<TimeSpan, string>, string, string> GetTimelapseFormat()
        {
            if (this.Block == null)
            {
                return new Tuple<Func<TimeSpan, string>, string, string>(null, DefaultTimeSpanFormat, null);
            }

            // The longest elapsed time chooses the display: e.g. 950 s shows "950 [s]", 5000 s
            // shows "1:23:20", 400 h shows "16D 16:00:00".
            var maxTime = GetTimeSpan(timelapsList, T_Max);
            if (!maxTime.HasValue)
            {
                return new Tuple<Func<TimeSpan, string>, string, string>(null, DefaultTimeSpanFormat, null);
            }

            string mainFormat = null;
            Func<TimeSpan, string> additionalFormat;
            string unit = null;

            // Under 1000 s only whole seconds are shown, with no TimeSpan format.
            if (maxTime.Value.TotalSeconds < 1000)
            {
                additionalFormat = (item) => ((int)item.TotalSeconds).ToString();
                unit = " [s]";
            }
            else if (maxTime.Value.TotalHours < 100)
            {
                // The hours come from additionalFormat, which can exceed 24, so the format string
                // holds only minutes and seconds.
                mainFormat = @"':'mm':'ss";
                additionalFormat = (item) => ((int)item.TotalHours).ToString();
                unit = null;
            }
            else 
            {
                mainFormat = DefaultTimeSpanFormat;
                additionalFormat = (item) => ((int)item.TotalDays).ToString() + "D ";
                unit = null;
            }

            if (Block.IsHighSpeedLive)
            {
                // With no main format (the seconds case) this yields only the fractional part,
                // appended after the whole seconds.
                mainFormat += @"'.'fff";
            }

            return new Tuple<Func<TimeSpan, string>, string, string>(additionalFormat, mainFormat, unit);
        }

        /// <summary>
        /// ウェル、タイムポイント、フィールド、Ｚの変更を行います
        /// </summary>
        /// <param name="well">ウェル</param>
        /// <param name="timepoint">タイムポイント</param>
        /// <param name="field">フィールド</param>
        /// <param name="z">Ｚインデックス</param>
        /// <param name="type">コントロールによる変更イベントなのか</param>
        public void ChangeLocation(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
        {
            // Each value is assigned only if it changed, to avoid redundant change notifications
            // and recalculation.
            if (SelectWell != well) { SelectWell = well; }
            if (T != timepoint) { T = timepoint; }
            if (F != field) { F = field; }
            if (Z != z) { Z = z; }

            // A well change or button-state change refreshes the field map with that well's
            // ignored fields.
            if (type == ImageLocationControl.OperationType.ChangeButtonState || type == ImageLocationControl.OperationType.Well)
            {
                var ignoreFieldList = ImageLocationParameterViewModel != null ? ImageLocationParameterViewModel.GetIgnoreFieldList(well) : null;
                this.FieldMapViewModel.UpdateSelectWell(well, ignoreFieldList, F);
            }

            if (type == ImageLocationControl.OperationType.ChangeButtonState)
            {
                var visibleZList = ImageLocationParameterViewModel != null && ImageLocationParameterViewModel.UsingRangeSetting ? ImageLocationParameterViewModel.ZIndexListOFAnalysisRange : null;
                this.ZIndexSelecterViewModel.UpdateVisibleZ(visibleZList, Z);
            }
            
            // For field or Z operations the matching selector is moved to the new value so it
            // follows the change.
            if (type == ImageLocationControl.OperationType.Field) { FieldMapViewModel.SelectField(F, true); }
            if (type == ImageLocationControl.OperationType.Z) { this.ZIndexSelecterViewModel.SelectZ(Z, true); }
        }

        /// <summary>
        /// フィールドが変更されたときの処理です
        /// </summary>
        /// <param name="fieldIndex">フィールドのインデックス</param>
        private void ChangeField(int fieldIndex, bool changeVal) { if (changeVal) { this.F = fieldIndex; } }

        /// <summary>
        /// Ｚが変更されたときの処理です
        /// </summary>
        /// <param name="zIndex">Ｚインデックス</param>
        private void ChangeZ(int zIndex, bool changeVal) { if (changeVal) { this.Z = zIndex; } }

        /// <summary>
        /// Ｚインデックスの変更を行います
        /// </summary>
        private void UpdateRealZ()
        {
            // With a single Z position there is no depth to show, so both texts are cleared.
            if (Channel == null || ImageLocationParameterViewModel == null || ImageLocationParameterViewModel.Z_Min == ImageLocationParameterViewModel.Z_Max)
            {
                ZInfo = null;
                CorrectedZInfo = null;
                return;
            }

            var bottomOffset = channel.ZBottomOffset.HasValue ? channel.ZBottomOffset.Value : 0.0;
            // Depth of index Z is the bottom offset plus (Z - 1) steps; e.g. offset 10, step 2.5,
            // Z = 3 gives 15.0 um.
            var originalZ = bottomOffset + ((Z - 1) * channel.ZStep);
            var originalZStr = originalZ.ToString("#0.0") + " [um]";
            // Corrects the nominal depth for the mismatch between immersion and medium refractive
            // indices.
            var correctZ = UnitConverter.GetCorrectZ(originalZ, lensImmersionRefractiveIndex, mediumRefractiveIndex);
            var correctZStr = correctZ.ToString("#0.0") + " [um]";

            ZInfo = originalZStr;
            CorrectedZInfo = correctZStr;
        }

        /// <summary>
        /// タイムポイントから取得できる実際の時刻を取得します
        /// </summary>
        private void UpdateRealTime()
        {
            var value = GetTimeSpan(timelapsList, T);
            if (value.HasValue && timelapsFormat != null)
            {
                // Item1 yields the leading part (e.g. hours) and Item2 the formatted remainder;
                // the local names are swapped relative to GetTimelapseFormat.
                var mainFormat = (timelapsFormat.Item1 != null) ? timelapsFormat.Item1(value.Value) : "";
                var additionalFormat = (timelapsFormat.Item2 != null) ? value.Value.ToString(timelapsFormat.Item2) : "";
                var unit = (timelapsFormat.Item3 != null) ? timelapsFormat.Item3 : "";

                TimepointInfo = mainFormat + additionalFormat + unit;
            }
            else
            {
                TimepointInfo = null;
            }
        }

        /// <summary>
        /// 指定したタイムポイントの時刻を取得する
        /// </summary>
        /// <param name="timelapsList">Timelapsのリスト</param>
        /// <param name="timepoint">タイムポイント</param>
        /// <returns>タイムガバ</returns>
        private static TimeSpan? GetTimeSpan(List<Timelaps> timelapsList, int timepoint)
        {
            TimeSpan? value = null;

            // One entry means a constant interval: time = interval × (timepoint - 1), e.g. 30 s at
            // T = 5 gives 2 min.
            if (timelapsList == null || timelapsList.Count == 0) { return value; }
            else if (timelapsList.Count == 1) { value = new TimeSpan(timelapsList[0].Interval.Ticks * (timepoint - 1)); }
            else if (timelapsList.Count > 1)
            {
                // Several entries define interval changes starting at their Timepoint; intervals
                // are summed step by step, each step using the entry in effect for that index.
                value = new TimeSpan(0);
                int startIndex = 0;
                // Time point 1 is always zero elapsed time.
                for (int index = 1; index < timepoint; index++)
                {
                    // startIndex only moves forward, so the entries must be sorted by Timepoint.
                    for (int i = startIndex; i < timelapsList.Count - 1; i++)
                    {
                        if (timelapsList[i + 1].Timepoint > index) { break; }
                        else { startIndex++; }
                    }
                    value = value.Value.Add(timelapsList[startIndex].Interval);
                }
            }
            return value;
        }
        
        public void Dispose()
        {
            this.ImageLocationParameterViewModel.Dispose();
        }
    }
}
