/*
 * Drives automatic playback through a measurement's wells, timepoints, fields or Z indexes, and
 * forwards location changes to the shared MainWindowCursor held in Source. A DispatcherTimer ticks
 * at an interval chosen from the speed level, and each tick runs the step action registered for
 * the current AutoPlayIndex. That action moves W, T, F or Z to the next value, then wraps or stops
 * at the end. Bounds come from the analysis range in ImageLocationParameterViewModel when
 * UsingRangeSetting is on, and from the block and container otherwise. String command parameters
 * pick Start, Stop, Begin, End or Speed through a lookup table, while Change_Location applies
 * location changes one at a time behind IsBusy. Source must be set before Initialize or
 * Change_Location, because the Change methods call it directly.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using static Welbetor.LS.PFAnalysis.AnalyzerWindows.ImageLocationControl;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
  public class AutoPlayViewModel : ViewModelBase, IDisposable
  {
    /// <summary>
    /// Guards autoPlayLocationParameter, the pending request handed from a re-entrant
    /// Change_Location call to the loop that is already running.
    /// </summary>
    private object cusor_lock_object = new object();
    private MainWindowCursor source;
    private ImageLocationParameterViewModel imageLocationParameterViewModel = new ImageLocationParameterViewModel();
    private bool isControlEnable;
    private DispatcherTimer autoDispatcherTimer = new DispatcherTimer();
    private bool isBusy;
    private bool isAutoPlaying;
    /// <summary>
    /// Repeat is on by default, so stepping past the last value wraps to the first instead of
    /// stopping.
    /// </summary>
    private bool isRepeate = true;
    /// <summary>
    /// Milliseconds between timer ticks, kept in step with the timer by the Interval setter.
    /// </summary>
    private int interval = 1000;
    private int speed = 1;
    /// <summary>
    /// Current well ID, timepoint, field index and Z index; each starts at 1.
    /// </summary>
    private int w = 1;
    private int t = 1;
    private int f = 1;
    private int z = 1;
    /// <summary>
    /// Maps a speed level to a tick interval in milliseconds; key -1 is the fallback for any level
    /// without its own entry.
    /// </summary>
    private Dictionary<int, int> autoPlaySpeedToIntervalDic = new Dictionary<int, int>()
    {
      {
        -1,
        125
      },
      {
        1,
        1000
      },
      {
        2,
        500
      },
      {
        3,
        250
      }
    };
    /// <summary>
    /// Maps a command parameter string to its handler; filled in the constructor.
    /// </summary>
    private Dictionary<string, Action> autoPlayCommandExecuteDic = new Dictionary<string, Action>();
    /// <summary>
    /// Per-axis actions keyed by AutoPlayIndex: Begin jumps to the first value, End jumps to the
    /// last, and each timer tick steps forward.
    /// </summary>
    private Dictionary<AutoPlayViewModel.EAutoPlayIndex, Action> begineActionDic = new Dictionary<AutoPlayViewModel.EAutoPlayIndex, Action>();
    private Dictionary<AutoPlayViewModel.EAutoPlayIndex, Action> endActionDic = new Dictionary<AutoPlayViewModel.EAutoPlayIndex, Action>();
    private Dictionary<AutoPlayViewModel.EAutoPlayIndex, Action> autoPlaySetNextActionDic = new Dictionary<AutoPlayViewModel.EAutoPlayIndex, Action>();
    private AutoPlayViewModel.EAutoPlayIndex autoPlayIndex;
    private MeasurementWell selectWell;
    private FieldMapViewModel fieldMapViewModel = new FieldMapViewModel();
    private ZIndexSelecterViewModel zIndexSelecterViewModel = new ZIndexSelecterViewModel();
    /// <summary>
    /// Passed to every Source setter; Initialize clears it while it pushes the starting location,
    /// so those calls carry false.
    /// </summary>
    private bool canEvent = true;
    /// <summary>
    /// Newest location request that arrived while IsBusy was set; Change_Location consumes and
    /// clears it under the lock.
    /// </summary>
    private Tuple<MeasurementWell, int, int, int, ImageLocationControl.OperationType> autoPlayLocationParameter;
    private RelayCommand<string> autoPlayCommand;

    public WindowItemProvider WindowItemProvider
    {
      get
      {
        return AppProvider.Current.WindowItem;
      }
    }

    public AccountProvider AccountProvider
    {
      get
      {
        return AppProvider.Current.AccountProvider;
      }
    }

    public SoftwareStatusProvider StatusProvider
    {
      get
      {
        return AppProvider.Current.StatusProvider;
      }
    }

    public MainWindowCursor Source
    {
      get
      {
        return this.source;
      }
      set
      {
        this.source = value;
      }
    }

    public ImageLocationParameterViewModel ImageLocationParameterViewModel
    {
      get
      {
        return this.imageLocationParameterViewModel;
      }
      set
      {
        this.imageLocationParameterViewModel = value;
        this.RaisePropertyChanged("ImageLocationParameterViewModel");
      }
    }

    /// <summary>
    /// Computed by CheckControlEnable from login, software status and whether a measurement source
    /// is loaded.
    /// </summary>
    public bool IsControlEnable
    {
      get
      {
        return this.isControlEnable;
      }
      set
      {
        this.isControlEnable = value;
        this.RaisePropertyChanged("IsControlEnable");
      }
    }

    public bool IsBusy
    {
      get
      {
        return this.isBusy;
      }
      set
      {
        this.isBusy = value;
        this.RaisePropertyChanged("IsBusy");
      }
    }

    public bool IsAutoPlaying
    {
      get
      {
        return this.isAutoPlaying;
      }
      set
      {
        // The early return keeps the status and command state from being rewritten when the value
        // does not change.
        if (value == this.isAutoPlaying)
          return;
        this.isAutoPlaying = value;
        // Publishes the mode to the shared status provider, which CheckControlEnable reads back.
        this.StatusProvider.Status = value ? SoftwareStatus.AutoPlaying : SoftwareStatus.Idle;
        this.RaisePropertyChanged("IsAutoPlaying");
        this.AutoPlayCommand.CanExecute("Begin");
        this.AutoPlayCommand.CanExecute("End");
        this.AutoPlayCommand.CanExecute("Start");
      }
    }

    /// <summary>
    /// Chooses which entry of the Begin, End and step tables runs.
    /// </summary>
    public AutoPlayViewModel.EAutoPlayIndex AutoPlayIndex
    {
      get
      {
        return this.autoPlayIndex;
      }
      set
      {
        this.autoPlayIndex = value;
        this.RaisePropertyChanged("AutoPlayIndex");
      }
    }

    public bool IsAutoPlayRepeate
    {
      get
      {
        return this.isRepeate;
      }
      set
      {
        this.isRepeate = value;
        this.RaisePropertyChanged("IsAutoPlayRepeate");
      }
    }

    public int Interval
    {
      get
      {
        return this.interval;
      }
      set
      {
        this.interval = value;
        // Updates the timer immediately, so a speed change also applies to a running playback.
        this.autoDispatcherTimer.Interval = TimeSpan.FromMilliseconds((double) value);
      }
    }

    public int AutoPlaySpeed
    {
      get
      {
        return this.speed;
      }
      set
      {
        // Speed cycles 1, 2, 3, 4, then back to 1, since any level of 5 or above resets to 1.
        // Levels 1 to 3 map to 1000, 500 and 250 ms. Level 4 has no key, so it takes the -1 entry
        // of 125 ms, as does any value below 1.
        this.speed = value;
        if (this.speed >= 5)
          this.speed = 1;
        this.RaisePropertyChanged("AutoPlaySpeed");
        int key = this.autoPlaySpeedToIntervalDic.ContainsKey(this.speed) ? this.speed : -1;
        this.Interval = this.autoPlaySpeedToIntervalDic[key];
      }
    }

    public MeasurementBlock Block
    {
      get
      {
        return this.imageLocationParameterViewModel.Block;
      }
    }

    public Tuple<SampleContainer, List<MeasurementWell>> ContainerInfo
    {
      get
      {
        return this.imageLocationParameterViewModel.ContainerInfo;
      }
    }

    public MeasurementWell SelectWell
    {
      get
      {
        return this.selectWell;
      }
      set
      {
        this.selectWell = value;
        // A null well clears the selection but leaves W at its previous value.
        if (value != null)
          this.W = value.ID;
        this.RaisePropertyChanged("SelectWell");
      }
    }

    public int W
    {
      get
      {
        return this.w;
      }
      set
      {
        this.w = value;
        this.RaisePropertyChanged("W");
      }
    }

    public int T
    {
      get
      {
        return this.t;
      }
      set
      {
        this.t = value;
        this.RaisePropertyChanged("T");
      }
    }

    public int F
    {
      get
      {
        return this.f;
      }
      set
      {
        this.f = value;
        this.RaisePropertyChanged("F");
      }
    }

    public int Z
    {
      get
      {
        return this.z;
      }
      set
      {
        this.z = value;
        this.RaisePropertyChanged("Z");
      }
    }

    public FieldMapViewModel FieldMapViewModel
    {
      get
      {
        return this.fieldMapViewModel;
      }
      set
      {
        this.fieldMapViewModel = value;
        this.RaisePropertyChanged("FieldMapViewModel");
      }
    }

    public ZIndexSelecterViewModel ZIndexSelecterViewModel
    {
      get
      {
        return this.zIndexSelecterViewModel;
      }
      set
      {
        this.zIndexSelecterViewModel = value;
        this.RaisePropertyChanged("ZIndexSelecterViewModel");
      }
    }

    /// <summary>
    /// Without a block, the T and W bounds all default to 1.
    /// </summary>
    public int T_Min
    {
      get
      {
        if (this.Block != null)
          return this.Block.TMin;
        return 1;
      }
    }

    public int W_Min
    {
      get
      {
        if (this.Block != null)
          return this.Block.WMin;
        return 1;
      }
    }

    public int T_Max
    {
      get
      {
        if (this.Block != null)
          return this.Block.TMax;
        return 1;
      }
    }

    public int W_Max
    {
      get
      {
        if (this.Block != null)
          return this.Block.WMax;
        return 1;
      }
    }

    public ICommand AutoPlayCommand
    {
      get
      {
        // Created once on first access. CanExecute returns false for a null parameter, and Execute
        // routes through AutoPlayCommandExecute.
        if (this.autoPlayCommand == null)
          this.autoPlayCommand = new RelayCommand<string>((Action<string>) (para => this.AutoPlayCommandExecute(para.ToString())), (Func<string, bool>) (para =>
          {
            if (para != null)
              return this.AutoPlayCommandCanExecute(para.ToString());
            return false;
          }));
        return this.autoPlayCommand;
      }
    }

    public AutoPlayViewModel()
    {
      // The timer starts at 1000 ms, matching the interval field and speed level 1.
      this.autoDispatcherTimer.Tick += new EventHandler(this.DispatcherTimer_Tick);
      this.autoDispatcherTimer.Interval = TimeSpan.FromMilliseconds(1000.0);
      this.autoPlayCommandExecuteDic.Add("Start", new Action(this.AutoPlayCommandExecute_Start));
      this.autoPlayCommandExecuteDic.Add("Stop", new Action(this.AutoPlayCommandExecute_Stop));
      this.autoPlayCommandExecuteDic.Add("Begin", new Action(this.AutoPlayCommandExecute_Begin));
      this.autoPlayCommandExecuteDic.Add("End", new Action(this.AutoPlayCommandExecute_End));
      this.autoPlayCommandExecuteDic.Add("Speed", new Action(this.AutoPlayCommandExecute_Speed));
      // Begin and End for W select a well object; for T, F and Z they pass the matching min/max
      // provider to GetMinValue or GetMaxValue.
      this.begineActionDic.Add(AutoPlayViewModel.EAutoPlayIndex.W, () => this.SelectWell = this.GetMinWell());
      this.begineActionDic.Add(AutoPlayViewModel.EAutoPlayIndex.T, () => this.T = this.GetMinValue(new AutoPlayViewModel.GetMinMaxDelegate(this.GetMinMaxTimepoint)));
      this.begineActionDic.Add(AutoPlayViewModel.EAutoPlayIndex.F, () => this.F = this.GetMinValue(new AutoPlayViewModel.GetMinMaxDelegate(this.GetMinMaxFieldIndex)));
      this.begineActionDic.Add(AutoPlayViewModel.EAutoPlayIndex.Z, () => this.Z = this.GetMinValue(new AutoPlayViewModel.GetMinMaxDelegate(this.GetMinMaxZIndex)));
      this.endActionDic.Add(AutoPlayViewModel.EAutoPlayIndex.W, () => this.SelectWell = this.GetMaxWell());
      this.endActionDic.Add(AutoPlayViewModel.EAutoPlayIndex.T, () => this.T = this.GetMaxValue(new AutoPlayViewModel.GetMinMaxDelegate(this.GetMinMaxTimepoint)));
      this.endActionDic.Add(AutoPlayViewModel.EAutoPlayIndex.F, () => this.F = this.GetMaxValue(new AutoPlayViewModel.GetMinMaxDelegate(this.GetMinMaxFieldIndex)));
      this.endActionDic.Add(AutoPlayViewModel.EAutoPlayIndex.Z, () => this.Z = this.GetMaxValue(new AutoPlayViewModel.GetMinMaxDelegate(this.GetMinMaxZIndex)));
      this.autoPlaySetNextActionDic.Add(AutoPlayViewModel.EAutoPlayIndex.W, new Action(this.NextWell));
      this.autoPlaySetNextActionDic.Add(AutoPlayViewModel.EAutoPlayIndex.T, new Action(this.NextTimepointIndex));
      this.autoPlaySetNextActionDic.Add(AutoPlayViewModel.EAutoPlayIndex.F, new Action(this.NextFieldIndex));
      this.autoPlaySetNextActionDic.Add(AutoPlayViewModel.EAutoPlayIndex.Z, new Action(this.NextZIndex));
    }

    /// <summary>
    /// Any status other than AutoPlaying stops a running playback before the flag is recomputed.
    /// Controls are enabled only when the user is logged in, the software is idle or auto-playing,
    /// and a measurement source is loaded.
    /// </summary>
    public void CheckControlEnable()
    {
      if (this.StatusProvider.Status != SoftwareStatus.AutoPlaying)
        this.StopAutoPlay();
      this.IsControlEnable = this.AccountProvider.IsLogin && (this.StatusProvider.IsIdle || this.StatusProvider.Status == SoftwareStatus.AutoPlaying) && this.WindowItemProvider.ViewMeasurement.Source != null;
    }

    public void Initialize()
    {
      this.CheckControlEnable();
      this.RaisePropertyChanged("Block");
      this.RaisePropertyChanged("ContainerInfo");
      // Selects the block's first well, or null when there is no block or no wells; setting
      // SelectWell also sets W from the well's ID.
      this.SelectWell = this.Block != null && this.Block.WellList.Count > 0 ? this.Block.WellList.First<MeasurementWell>() : null;
      // With canEvent false, the four Change calls below push the starting T, Z, F and W to Source
      // with events off, in that order; the flag is restored right after.
      this.canEvent = false;
      // T starts from the block minimum and F and Z from the parameter view model minimums,
      // whether or not an analysis range is in use.
      this.T = this.T_Min;
      this.F = this.ImageLocationParameterViewModel.F_Min;
      this.Z = this.ImageLocationParameterViewModel.Z_Min;
      this.ChangeT(this.T);
      this.ChangeZ(this.Z);
      this.ChangeF(this.F);
      this.ChangeW(this.W);
      this.canEvent = true;
      this.RaisePropertyChanged("W_Min");
      this.RaisePropertyChanged("T_Min");
      this.RaisePropertyChanged("W_Max");
      this.RaisePropertyChanged("T_Max");
      this.ImageLocationParameterViewModel.RaiseRangeSettingPropertyChanged();
      // The field map shows the selected well with its ignored fields and the current F in
      // single-selection mode, and ChangeField receives its selections.
      HashSet<int> ignoreFieldList = this.ImageLocationParameterViewModel == null ? null : this.ImageLocationParameterViewModel.GetIgnoreFieldList(this.SelectWell);
      this.FieldMapViewModel.Initialize(this.WindowItemProvider.ViewMeasurement, this.SelectWell, ignoreFieldList, new int?(this.F), FieldMapViewModel.EMode.Single, new Action<int, bool>(this.ChangeField));
      MeasurementDataProvider viewMeasurement = this.WindowItemProvider.ViewMeasurement;
      // Falls back to Height when no source, protocol or protocol source is available.
      ZTargetEnum zTarget = viewMeasurement.Source == null || viewMeasurement.Protocol == null || viewMeasurement.Protocol.Source == null ? ZTargetEnum.Height : viewMeasurement.Protocol.Source.ChannelSetting.ZTarget;
      // The Z selector is limited to the analysis-range Z indexes when range setting is on, and
      // gets null otherwise.
      List<int> intList = this.ImageLocationParameterViewModel.UsingRangeSetting ? this.ImageLocationParameterViewModel.ZIndexListOFAnalysisRange : null;
      this.ZIndexSelecterViewModel.Initialize(this.WindowItemProvider.ViewMeasurement, zTarget, intList, new int?(this.Z), ZIndexSelecterViewModel.EMode.Single, new Action<int, bool>(this.ChangeZ));
    }

    private bool AutoPlayCommandCanExecute(string parameter)
    {
      // Stop and Speed stay available during playback; every other parameter, including unknown
      // ones, is allowed only while not auto-playing.
      if (parameter == "Stop" || parameter == "Speed")
        return true;
      return !this.IsAutoPlaying;
    }

    private void AutoPlayCommandExecute(string parameter)
    {
      string index = parameter.ToString();
      // Unknown parameters are ignored.
      if (!this.autoPlayCommandExecuteDic.ContainsKey(index))
        return;
      this.autoPlayCommandExecuteDic[index]();
    }

    private void AutoPlayCommandExecute_Start()
    {
      // When the timer is not running, StopAutoPlay first resets to the default mode before
      // StartAutoPlay tries to switch into auto-play mode.
      if (!this.autoDispatcherTimer.IsEnabled)
        this.StopAutoPlay();
      this.StartAutoPlay();
    }

    private void AutoPlayCommandExecute_Stop()
    {
      this.StopAutoPlay();
    }

    private void AutoPlayCommandExecute_Begin()
    {
      // Playback stops before the jump, so the timer cannot move the position right afterwards.
      this.StopAutoPlay();
      if (!this.begineActionDic.ContainsKey(this.AutoPlayIndex))
        return;
      this.begineActionDic[this.AutoPlayIndex]();
    }

    private void AutoPlayCommandExecute_End()
    {
      this.StopAutoPlay();
      if (!this.endActionDic.ContainsKey(this.AutoPlayIndex))
        return;
      this.endActionDic[this.AutoPlayIndex]();
    }

    private void AutoPlayCommandExecute_Speed()
    {
      // Goes through the AutoPlaySpeed setter, which wraps the level and updates the timer
      // interval.
      ++this.AutoPlaySpeed;
    }

    private MeasurementWell GetMinWell()
    {
      MeasurementWell min;
      MeasurementWell max;
      this.GetMinMaxWell(out min, out max);
      return min;
    }

    private MeasurementWell GetMaxWell()
    {
      MeasurementWell min;
      MeasurementWell max;
      this.GetMinMaxWell(out min, out max);
      return max;
    }

    /// <summary>
    /// Runs the given provider and keeps only its min output; GetMaxValue below keeps only max.
    /// </summary>
    private int GetMinValue(AutoPlayViewModel.GetMinMaxDelegate func)
    {
      int min;
      int max;
      func(out min, out max);
      return min;
    }

    private int GetMaxValue(AutoPlayViewModel.GetMinMaxDelegate func)
    {
      int min;
      int max;
      func(out min, out max);
      return max;
    }

    /// <summary>
    /// In range mode the bounds are the first and last wells of the range list, or null for both
    /// when that list is empty. Otherwise they are the first and last container wells, and First
    /// and Last throw on an empty list.
    /// </summary>
    private void GetMinMaxWell(out MeasurementWell min, out MeasurementWell max)
    {
      if (this.ImageLocationParameterViewModel.UsingRangeSetting)
      {
        List<MeasurementWell> wellOfAnalysisRange = this.ImageLocationParameterViewModel.WellOFAnalysisRange;
        if (wellOfAnalysisRange.Count > 0)
        {
          min = wellOfAnalysisRange[0];
          max = wellOfAnalysisRange[wellOfAnalysisRange.Count - 1];
          return;
        }
        min = null;
        max = null;
      }
      else
      {
        min = this.ContainerInfo.Item2.First<MeasurementWell>();
        max = this.ContainerInfo.Item2.Last<MeasurementWell>();
      }
    }

    private void GetMinMaxFieldIndex(out int min, out int max)
    {
      Dictionary<MeasurementWell, FieldLocationRangeItem> fieldIndexOfAnalysisRange = this.ImageLocationParameterViewModel.FieldIndexOfAnalysisRange;
      // The per-well range applies only when range setting is on, the range map exists, a well is
      // selected and the map has an entry for it; otherwise the overall F bounds are used.
      if (this.ImageLocationParameterViewModel.UsingRangeSetting && fieldIndexOfAnalysisRange != null && (this.SelectWell != null && fieldIndexOfAnalysisRange.ContainsKey(this.SelectWell)))
      {
        min = fieldIndexOfAnalysisRange[this.SelectWell].RangeItem.MinValue;
        max = fieldIndexOfAnalysisRange[this.SelectWell].RangeItem.MaxValue;
      }
      else
      {
        min = this.ImageLocationParameterViewModel.F_Min;
        max = this.ImageLocationParameterViewModel.F_Max;
      }
    }

    private void GetMinMaxTimepoint(out int min, out int max)
    {
      if (this.ImageLocationParameterViewModel.UsingRangeSetting)
      {
        // The first and last entries are taken as bounds, so the list order decides them; an empty
        // list throws ArgumentOutOfRangeException.
        List<int> intList = this.ImageLocationParameterViewModel.TimepointListOFAnalysisRange;
        min = intList[0];
        max = intList[intList.Count - 1];
      }
      else
      {
        min = this.T_Min;
        max = this.T_Max;
      }
    }

    private void GetMinMaxZIndex(out int min, out int max)
    {
      if (this.ImageLocationParameterViewModel.UsingRangeSetting)
      {
        // Same as timepoints: the first and last list entries are the bounds, and an empty list
        // throws.
        List<int> indexListOfAnalysisRange = this.ImageLocationParameterViewModel.ZIndexListOFAnalysisRange;
        min = indexListOfAnalysisRange[0];
        max = indexListOfAnalysisRange[indexListOfAnalysisRange.Count - 1];
      }
      else
      {
        min = this.ImageLocationParameterViewModel.Z_Min;
        max = this.ImageLocationParameterViewModel.Z_Max;
      }
    }

    private void StartAutoPlay()
    {
      // If the parameter view model refuses auto-play mode for this axis, the mode is reset and
      // the timer is not started.
      if (!this.ImageLocationParameterViewModel.ChangeAutoPlayMode(this.AutoPlayIndex))
      {
        this.ImageLocationParameterViewModel.ChangeDefaultMode();
      }
      else
      {
        this.autoDispatcherTimer.Start();
        this.IsAutoPlaying = true;
      }
    }

    public void StopAutoPlay()
    {
      // Stopping is unconditional and can be repeated; it also resets the parameter view model to
      // its default mode.
      this.autoDispatcherTimer.Stop();
      this.IsAutoPlaying = false;
      this.ImageLocationParameterViewModel.ChangeDefaultMode();
    }

    private void DispatcherTimer_Tick(object sender, EventArgs e)
    {
      // Ticks are skipped while Change_Location is processing, so stepping never runs on top of an
      // unfinished location change.
      if (this.isBusy)
        return;
      if (this.autoPlaySetNextActionDic.ContainsKey(this.AutoPlayIndex))
      {
        this.autoPlaySetNextActionDic[this.AutoPlayIndex]();
      }
    }

    /// <summary>
    /// The candidate is the well after the current one in the range list or the container list. It
    /// is the first well when the current one is last or not found, since IndexOf gives -1 and
    /// index 0 follows. At max, repeat selects min and otherwise playback stops. Example: with
    /// wells A, B, C, selecting B gives C, and selecting C gives A when repeat is on.
    /// </summary>
    private void NextWell()
    {
      MeasurementWell min;
      MeasurementWell max;
      this.GetMinMaxWell(out min, out max);
      MeasurementWell measurementWell;
      if (this.ImageLocationParameterViewModel.UsingRangeSetting)
      {
        List<MeasurementWell> wellOfAnalysisRange = this.ImageLocationParameterViewModel.WellOFAnalysisRange;
        int index = wellOfAnalysisRange.IndexOf(this.SelectWell);
        measurementWell = wellOfAnalysisRange.Count - 1 > index ? wellOfAnalysisRange[index + 1] : wellOfAnalysisRange[0];
      }
      else
      {
        int index = this.ContainerInfo.Item2.IndexOf(this.SelectWell);
        measurementWell = this.ContainerInfo.Item2.Count - 1 > index ? this.ContainerInfo.Item2[index + 1] : this.ContainerInfo.Item2[0];
      }
      if (this.SelectWell == max)
      {
        if (this.IsAutoPlayRepeate)
          this.SelectWell = min;
        else
          this.StopAutoPlay();
      }
      else
        this.SelectWell = measurementWell;
    }

    /// <summary>
    /// In range mode the bounds come from the selected well's field range and the next value from
    /// the auto-play field list; otherwise the next value is F + 1. Reaching or passing max wraps
    /// to min or stops. Example: with bounds 1 to 4, F = 4 and repeat on, F becomes 1.
    /// </summary>
    private void NextFieldIndex()
    {
      int min;
      int max;
      this.GetMinMaxFieldIndex(out min, out max);
      int nextField;
      if (this.ImageLocationParameterViewModel.UsingRangeSetting)
      {
        List<int> indexListOfAnalysisRange = this.ImageLocationParameterViewModel.AutoPlayFieldIndexListOFAnalysisRange;
        int index = indexListOfAnalysisRange.IndexOf(this.F);
        nextField = indexListOfAnalysisRange.Count - 1 > index ? indexListOfAnalysisRange[index + 1] : indexListOfAnalysisRange[0];
      }
      else
        nextField = this.F + 1;
      if (this.F >= max)
      {
        if (this.IsAutoPlayRepeate)
          this.F = min;
        else
          this.StopAutoPlay();
      }
      else
        this.F = nextField;
    }

    /// <summary>
    /// Steps like fields do, over the timepoint list or by T + 1; the &gt;= test also catches a T
    /// that is already beyond max.
    /// </summary>
    private void NextTimepointIndex()
    {
      int min;
      int max;
      this.GetMinMaxTimepoint(out min, out max);
      int nextTimepoint;
      if (this.ImageLocationParameterViewModel.UsingRangeSetting)
      {
        List<int> intList = this.ImageLocationParameterViewModel.TimepointListOFAnalysisRange;
        int index = intList.IndexOf(this.T);
        nextTimepoint = intList.Count - 1 > index ? intList[index + 1] : intList[0];
      }
      else
        nextTimepoint = this.T + 1;
      if (this.T >= max)
      {
        if (this.IsAutoPlayRepeate)
          this.T = min;
        else
          this.StopAutoPlay();
      }
      else
        this.T = nextTimepoint;
    }

    /// <summary>
    /// Steps the same way over Z indexes, using the Z range list in range mode or Z + 1 otherwise.
    /// </summary>
    private void NextZIndex()
    {
      int min;
      int max;
      this.GetMinMaxZIndex(out min, out max);
      int nextZ;
      if (this.ImageLocationParameterViewModel.UsingRangeSetting)
      {
        List<int> indexListOfAnalysisRange = this.ImageLocationParameterViewModel.ZIndexListOFAnalysisRange;
        int index = indexListOfAnalysisRange.IndexOf(this.Z);
        nextZ = indexListOfAnalysisRange.Count - 1 > index ? indexListOfAnalysisRange[index + 1] : indexListOfAnalysisRange[0];
      }
      else
        nextZ = this.Z + 1;
      if (this.Z >= max)
      {
        if (this.IsAutoPlayRepeate)
          this.Z = min;
        else
          this.StopAutoPlay();
      }
      else
        this.Z = nextZ;
    }

    /// <summary>
    /// Type All only refreshes the field map for the well and the visible Z indexes, without
    /// touching Source. Other types are applied one at a time. A call made while IsBusy is set
    /// stores its arguments and returns, and the running loop picks them up after DoEvents. Only
    /// the latest stored request survives. Example: if calls for T = 3 and T = 4 arrive while T = 2
    /// is applied, only T = 4 runs next.
    /// </summary>
    public void Change_Location(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
    {
      if (type == ImageLocationControl.OperationType.All)
      {
        HashSet<int> ignoreFieldList = this.ImageLocationParameterViewModel.GetIgnoreFieldList(well);
        this.FieldMapViewModel.UpdateSelectWell(well, ignoreFieldList, new int?(this.F));
        if (type == ImageLocationControl.OperationType.All || type == ImageLocationControl.OperationType.Z)
        {
          List<int> intList = this.ImageLocationParameterViewModel != null && this.ImageLocationParameterViewModel.UsingRangeSetting ? this.ImageLocationParameterViewModel.ZIndexListOFAnalysisRange : null;
          this.ZIndexSelecterViewModel.UpdateVisibleZ(intList, this.Z);
        }
        return;
      }
      Tuple<MeasurementWell, int, int, int, ImageLocationControl.OperationType> locationParameter;
      if (this.isBusy)
      {
        lock (this.cusor_lock_object)
          this.autoPlayLocationParameter = new Tuple<MeasurementWell, int, int, int, ImageLocationControl.OperationType>(well, timepoint, field, z, type);
        return;
      }
      lock (this.cusor_lock_object)
        locationParameter = new Tuple<MeasurementWell, int, int, int, ImageLocationControl.OperationType>(well, timepoint, field, z, type);
      this.IsBusy = true;
      while (locationParameter != null)
      {
        well = locationParameter.Item1;
        timepoint = locationParameter.Item2;
        field = locationParameter.Item3;
        z = locationParameter.Item4;
        type = locationParameter.Item5;
        if (type == ImageLocationControl.OperationType.Timepoint)
        {
          this.ChangeT(timepoint);
        }
        else if (type == ImageLocationControl.OperationType.Field)
        {
          // Field and Z first mark the selector from the current F or Z property, then send the
          // requested value to Source.
          this.FieldMapViewModel.SelectField(this.F, true);
          this.ChangeF(field);
        }
        else if (type == ImageLocationControl.OperationType.Z)
        {
          this.ZIndexSelecterViewModel.SelectZ(this.Z, true);
          this.ChangeZ(z);
        }
        else if (type == ImageLocationControl.OperationType.Well)
        {
          HashSet<int> ignoreFieldList = this.ImageLocationParameterViewModel.GetIgnoreFieldList(well);
          this.FieldMapViewModel.UpdateSelectWell(well, ignoreFieldList, new int?(this.F));
          // A null well updates the field map but sends nothing to Source.
          if (well != null)
            this.ChangeW(well.WellID);
        }
        // Pumps pending UI messages so that re-entrant calls can store their request before the
        // loop checks for one.
        UIThreadUtil.DoEvents();
        lock (this.cusor_lock_object)
        {
          locationParameter = this.autoPlayLocationParameter;
          this.autoPlayLocationParameter = null;
        }
      }
      // IsBusy is cleared only after no pending request remains.
      this.IsBusy = false;
    }

    private void ChangeT(int timePoint)
    {
      // T is written only when it differs, which avoids a redundant change notification; Source is
      // called every time.
      if (this.t != timePoint)
        this.T = timePoint;
      this.Source.SetT(timePoint, this.canEvent);
    }

    private void ChangeF(int field)
    {
      this.Source.SetF(field, this.canEvent);
    }

    private void ChangeZ(int z)
    {
      if (this.z != z)
        this.Z = z;
      this.Source.SetZ(z, this.canEvent);
    }

    private void ChangeW(int w)
    {
      this.Source.SetW(w, this.canEvent);
    }

    /// <summary>
    /// Callback from the field map; a false changeVal leaves F untouched, and the Z overload below
    /// does the same for the Z selector.
    /// </summary>
    private void ChangeField(int fieldIndex, bool changeVal)
    {
      if (!changeVal)
        return;
      this.F = fieldIndex;
    }

    private void ChangeZ(int zIndex, bool changeVal)
    {
      if (!changeVal)
        return;
      this.Z = zIndex;
    }

    public void Dispose()
    {
      // Detaches the tick handler and disposes the parameter view model held by this instance.
      this.autoDispatcherTimer.Tick -= new EventHandler(this.DispatcherTimer_Tick);
      this.ImageLocationParameterViewModel.Dispose();
    }

    /// <summary>
    /// Selects which axis Begin, End and the timer step through; the default value is T.
    /// </summary>
    public enum EAutoPlayIndex
    {
      T,
      W,
      F,
      Z,
    }

    /// <summary>
    /// Signature shared by the int min/max providers, so that GetMinValue and GetMaxValue can take
    /// any of them.
    /// </summary>
    private delegate void GetMinMaxDelegate(out int min, out int max);
  }
}
