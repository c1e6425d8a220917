/*
 * Progress dialog that binds to itself and shows a main count and an optional sub count, each as a
 * percentage capped at 100, along with a message and the elapsed time. Callers set MaxCount and
 * CompletedCount and their Sub counterparts, and OnPropertyChanged posts notifications raised on
 * background threads to the application dispatcher. Show or ShowDialog starts a one-second
 * DispatcherTimer that refreshes ElapsedTime and ElapsedUnit. Only this class's Close stops that
 * timer and lets the window close, because Window_Closing cancels every other close request. The
 * cancel button runs CancelCallBack and then disables itself, and the window stays open.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows {
  using System;
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Media.Imaging;
  using System.Windows.Threading;

  /// <summary>
  /// ProgressWindow.xaml の相互作用ロジック
  /// </summary>
  public partial class ProgressWindow : Window, INotifyPropertyChanged {
    [field: NonSerialized()]
    public event PropertyChangedEventHandler PropertyChanged = delegate { };
    /// <summary>
    /// True except during Close(). Window_Closing copies it into e.Cancel, so title-bar or system
    /// close requests are refused.
    /// </summary>
    private bool suspendCloseWindow = true;

    private DispatcherTimer timer;
    private DateTime timerStartDateTime;

    private WorkType work;

    public enum WorkType { FileCopy, FolderDeleting, Other };

    private int maxCount = 1;
    private int completedCount = 0;
    private int subCompletedCount = 0;
    private decimal elapsedTime = 0;
    private string message;
    /// <summary>
    /// Defaults to an empty action, so CancelButton_Click can call it when no callback was
    /// assigned.
    /// </summary>
    private Action cancelCallBack = () => { };
    private bool isCancelBottonEnable = true;
    private Visibility subProgressVisibility = System.Windows.Visibility.Collapsed;
    private int subMaxCount = 1;
    private string elapsedUnit = "s";
    private bool messageVisibility = true;

    public ProgressWindow() {
      InitializeComponent();
      // The XAML binds to this window's own properties, so every name passed to OnPropertyChanged
      // refers to a property on this class.
      DataContext = this;
    }

    public WorkType Work {
      get { return this.work; }
      set {
        this.work = value;
        OnPropertyChanged("Work");
        // WorkIcon is computed from Work, so it is announced again whenever Work changes.
        OnPropertyChanged("WorkIcon");
      }
    }

    public BitmapImage WorkIcon {
      get {
        return new BitmapImage(
            (Work == WorkType.FileCopy) ? new Uri("../Resources/MyImage/IconFileExporting.png", UriKind.Relative) :
            (Work == WorkType.FolderDeleting) ? new Uri("../Resources/MyImage/IconFolderDeleting.png", UriKind.Relative) :
            null
            );
      }
    }

    public Action CancelCallBack {
      get { return cancelCallBack; }
      set {
        cancelCallBack = value;
      }
    }

    public bool IsCancelBottonEnable {
      get {
        return isCancelBottonEnable;
      }
      set {
        isCancelBottonEnable = value;
        OnPropertyChanged("IsCancelBottonEnable");
      }
    }

    public int MaxCount {
      get {
        return maxCount;
      }
      set {
        maxCount = value;
        OnPropertyChanged("MaxCount");
        // Progress is derived from MaxCount and CompletedCount, so both setters raise it as well.
        OnPropertyChanged("Progress");
      }
    }

    public int CompletedCount {
      get {
        return completedCount;
      }
      set {
        completedCount = value;
        OnPropertyChanged("CompletedCount");
        OnPropertyChanged("Progress");
      }
    }

    public decimal Progress {
      get {
        // Gives the completed share as a percentage. For example, 3 of 4 gives 75. A MaxCount of
        // zero or less yields 0 instead of dividing by zero, and a CompletedCount beyond the
        // maximum is clamped to 100.
        var p = (maxCount > 0) ? ((decimal)completedCount / (decimal)maxCount) * 100 : 0;
        return (p > 100) ? 100 : p;
      }
    }

    public Visibility SubProgressVisibility {
      get {
        return this.subProgressVisibility;
      }
      set {
        this.subProgressVisibility = value;
        OnPropertyChanged("SubProgressVisibility");
        OnPropertyChanged("JobCountMinWidth");
      }
    }

    public int JobCountMinWidth {
      get {
        // The minimum width is 40 while the sub progress is visible and 0 otherwise.
        // SubProgressVisibility's setter announces this value again.
        return SubProgressVisibility == Visibility.Visible ? 40 : 0;
      }
    }

    public int SubMaxCount {
      get {
        return subMaxCount;
      }
      set {
        subMaxCount = value;
        OnPropertyChanged("SubMaxCount");
        OnPropertyChanged("SubProgress");
      }
    }

    public int SubCompletedCount {
      get {
        return subCompletedCount;
      }
      set {
        subCompletedCount = value;
        OnPropertyChanged("SubCompletedCount");
        OnPropertyChanged("SubProgress");
      }
    }

    public decimal SubProgress {
      get {
        // Uses the same calculation as Progress, applied to the sub counts. For example, 1 of 8
        // gives 12.5.
        var p = (subMaxCount > 0) ? ((decimal)subCompletedCount / (decimal)subMaxCount) * 100 : 0;
        return (p > 100) ? 100 : p;
      }
    }
    /// <summary>
    /// Callers can only read this value. timer_Tick updates it once a second together with
    /// ElapsedUnit.
    /// </summary>
    public decimal ElapsedTime {
      get {
        return elapsedTime;
      }
    }

    public string ElapsedUnit {
      get {
        return elapsedUnit;
      }
    }

    public string Message {
      get {
        return message;
      }

      set {
        this.message = value;
        OnPropertyChanged("Message");
      }
    }

    public bool MessageVisibility {
      get {
        return messageVisibility;
      }

      set {
        this.messageVisibility = value;
        OnPropertyChanged("MessageVisibility");
      }
    }

    /// <summary>ウインドウを表示します。</summary>
    public new void Show() {
      // This method hides Window.Show instead of overriding it. A call made through a plain Window
      // reference therefore skips InitShow and the timer.
      InitShow();
      base.Show();
    }

    /// <summary>ウインドウを表示します。</summary>
    public new void ShowDialog() {
      // InitShow has to run first, because base.ShowDialog blocks until the window closes.
      InitShow();
      base.ShowDialog();
    }

    private void InitShow() {
      // Each show re-enables the cancel button and re-arms the close guard.
      IsCancelBottonEnable = true;
      suspendCloseWindow = true;
      //開始時間計測開始
      timer = new DispatcherTimer(DispatcherPriority.Normal);
      // Each show creates a new timer, which ticks on the calling thread's dispatcher. Elapsed
      // time is measured from timerStartDateTime rather than by counting ticks.
      timer.Interval = TimeSpan.FromSeconds(1);
      timer.Tick += timer_Tick;
      timerStartDateTime = DateTime.Now;
      timer.Start();
    }

    /// <summary>ウインドウを閉じます。</summary>
    public new void Close() {
      // The timer is detached and stopped before the window closes, so no later tick can update
      // it.
      timer.Tick -= timer_Tick;
      timer.Stop();
      timer = null;
      // The flag is lowered only around base.Close, which raises Closing synchronously.
      // Window_Closing lets this one close through, and the flag is back to true afterwards.
      suspendCloseWindow = false;
      base.Close();
      suspendCloseWindow = true;
    }

    private void Window_Closing(object sender, CancelEventArgs e) {
      e.Cancel = suspendCloseWindow;
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e) {
      // After the callback runs, the button stays disabled so a second click cannot request
      // cancellation again. The window itself stays open until Close is called.
      cancelCallBack();
      IsCancelBottonEnable = false;
    }

    private void timer_Tick(object sender, EventArgs e) {
      Tuple<decimal, string> spanTimeStrAndUnit = GetSecondToTimeStrAndUnit(DateTime.Now - timerStartDateTime);
      elapsedTime = spanTimeStrAndUnit.Item1;
      elapsedUnit = spanTimeStrAndUnit.Item2;
      OnPropertyChanged("ElapsedTime");
      OnPropertyChanged("ElapsedUnit");
    }

    /// <summary>
    /// Picks the largest unit whose total is greater than 1. For example, 90 seconds has
    /// TotalMinutes 1.5, so the result is (1.5, "m"); 30 seconds stays (30, "s"). Exactly 60
    /// seconds is not greater than one minute and also stays in seconds. The value is not rounded
    /// here.
    /// </summary>
    private Tuple<decimal, string> GetSecondToTimeStrAndUnit(TimeSpan span) {
      decimal spanTime = (decimal)span.TotalSeconds;
      string spanUnit = "s";
      if (span.TotalDays > 1) {
        spanTime = (decimal)span.TotalDays;
        spanUnit = "day";
      } else if (span.TotalHours > 1) {
        spanTime = (decimal)span.TotalHours;
        spanUnit = "h";
      } else if (span.TotalMinutes > 1) {
        spanTime = (decimal)span.TotalMinutes;
        spanUnit = "m";
      }
      return new Tuple<decimal, string>(spanTime, spanUnit);
    }

    public void OnPropertyChanged(string name) {
      // On a background thread, the event is queued asynchronously on the application dispatcher
      // so bindings update on the UI thread. On any other thread, or when there is no Application,
      // it is raised directly.
      if (Application.Current != null && System.Threading.Thread.CurrentThread.IsBackground) {
        Action action = delegate {
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        };
        Application.Current.Dispatcher.BeginInvoke(action);
      } else {
        PropertyChanged(this, new PropertyChangedEventArgs(name));
      }
    }
  }
}
