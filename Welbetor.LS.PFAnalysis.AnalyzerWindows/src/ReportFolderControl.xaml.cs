/*
 * Lists the image and media files directly inside the folder chosen by the bound view model,
 * scanning on a BackgroundWorker and adding each match to ReportItems. SearchFile starts a rescan
 * when the control loads, when the view model, an extension list or MaxItemCount changes, or when
 * the view model calls back through ResearchFolder. Before starting, SearchFile raises the stop
 * flag and waits on autoResetEvent until any running scan has completed, then marks the new one
 * running. Files are classified by extension against ImageExtList and MediaExtList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class ReportFolderControl : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Holds one listed file. Setting Path also raises Name and Extension, which derive from
        /// it; a path ending in shots/a.png gives Name a.png and Extension .png.
        /// </summary>
        public class ReportItemViewModel : ViewModelBase
        {
            private string path; public string Path { set { this.path = value; RaisePropertyChanged("Path"); RaisePropertyChanged("Name"); RaisePropertyChanged("Extension"); } get { return this.path; } }
            public string Name { get { return (this.path != null) ? System.IO.Path.GetFileName(this.path) : null; } }
            public string Extension { get { return (this.path != null) ? System.IO.Path.GetExtension(this.path) : null; } }
            private DataType dataType; public DataType DataType { set { this.dataType = value; RaisePropertyChanged("DataType"); } get { return this.dataType; } }
        }

        /// <summary>
        /// File marks an extension found in neither list; SearchFile_Main classifies such files but
        /// never adds them.
        /// </summary>
        public enum DataType
        {
            File,
            Image,
            Media,
        }
        private BackgroundWorker worker;
        /// <summary>
        /// Set by worker_RunWorkerCompleted and awaited by SearchFile, so a new scan starts only
        /// after the previous one has ended.
        /// </summary>
        private AutoResetEvent autoResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Guarded by isRunningLockObj; set in SearchFile before the worker is queued and cleared
        /// when the worker completes.
        /// </summary>
        private bool isRunning;
        private object isRunningLockObj = new object();
        internal bool IsRunning
        {
            get { lock (this.isRunningLockObj) { return this.isRunning; } }
        }
        /// <summary>
        /// Read by SearchFile_Main before each file; setting it ends the scan early but keeps items
        /// already added.
        /// </summary>
        private bool isStop;
        private object stopLockObj = new object();
        internal bool IsStop
        {
            get { lock (this.stopLockObj) { return this.isStop; } }
            set { lock (this.stopLockObj) { this.isStop = value; } }
        }

        public ReportFolderControl()
        {
            InitializeComponent();
            // mainPanel binds against the control itself, so its bindings see ReportItems and
            // SelectedFolder, and FolderHyperlink_Click finds this control as the hyperlink's
            // DataContext.
            this.mainPanel.DataContext = this;
            {
                this.worker = new BackgroundWorker();
                this.worker.DoWork += this.worker_DoWork;
                this.worker.RunWorkerCompleted += this.worker_RunWorkerCompleted;
            }
        }

        /// <summary>
        /// Runs Dispose when it was not called explicitly; Dispose suppresses this finalizer.
        /// </summary>
        ~ReportFolderControl()
        {
            this.Dispose();
        }

        public ReportFolderControlViewModel ViewModel
        {
            get { return (ReportFolderControlViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(ReportFolderControlViewModel), typeof(ReportFolderControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnViewModelChanged));
        private static void OnViewModelChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((obj as ReportFolderControl)).OnViewModelChanged(args);
        }
        /// <summary>
        /// Moves the ResearchFolder callback from the old view model to the new one, so the old one
        /// can no longer trigger rescans, then rescans for the new folder.
        /// </summary>
        private void OnViewModelChanged(DependencyPropertyChangedEventArgs args)
        {
            if (args.OldValue is ReportFolderControlViewModel)
            {
                ((args.OldValue as ReportFolderControlViewModel)).ResearchFolder = null;
            }
            if (args.NewValue is ReportFolderControlViewModel)
            {
                ((args.NewValue as ReportFolderControlViewModel)).ResearchFolder = this.SearchFile;
            }
            this.PropertyChanged(this, new PropertyChangedEventArgs("ViewModel"));
            this.SearchFile();
        }

        public List<string> ImageExtList
        {
            get { return (List<string>)GetValue(ImageExtListProperty); }
            set { SetValue(ImageExtListProperty, value); }
        }
        /// <summary>
        /// Extensions are compared with their leading dot and case-insensitively. The default list
        /// instance in the metadata is shared by every control that does not set its own.
        /// </summary>
        public static readonly DependencyProperty ImageExtListProperty =
            DependencyProperty.Register("ImageExtList", typeof(List<string>), typeof(ReportFolderControl), new FrameworkPropertyMetadata(new List<string> { ".bmp", ".jpg", ".png" }, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnImageExtListChanged));
        private static void OnImageExtListChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((obj as ReportFolderControl)).OnImageExtListChanged(args);
        }
        private void OnImageExtListChanged(DependencyPropertyChangedEventArgs args)
        {
            // The comparison is by reference, so assigning a new list with the same contents still
            // rescans, while editing the current list in place raises no change at all.
            if (args.NewValue == args.OldValue) { return; }
            this.PropertyChanged(this, new PropertyChangedEventArgs("ImageExtList"));
            this.SearchFile();
        }

        public List<string> MediaExtList
        {
            get { return (List<string>)GetValue(MediaExtListProperty); }
            set { SetValue(MediaExtListProperty, value); }
        }
        public static readonly DependencyProperty MediaExtListProperty =
            DependencyProperty.Register("MediaExtList", typeof(List<string>), typeof(ReportFolderControl), new FrameworkPropertyMetadata(new List<string> { ".avi", ".wmv", ".mp4" }, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnMediaExtListChanged));
        private static void OnMediaExtListChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((obj as ReportFolderControl)).OnMediaExtListChanged(args);
        }
        private void OnMediaExtListChanged(DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == args.OldValue) { return; }
            this.PropertyChanged(this, new PropertyChangedEventArgs("MediaExtList"));
            this.SearchFile();
        }

        /// <summary>
        /// Caps how many image and media files are listed; null means no cap, and files of other
        /// types do not count toward it.
        /// </summary>
        public int? MaxItemCount
        {
            get { return (int?)GetValue(MaxItemCountProperty); }
            set { SetValue(MaxItemCountProperty, value); }
        }
        public static readonly DependencyProperty MaxItemCountProperty =
            DependencyProperty.Register("MaxItemCount", typeof(int?), typeof(ReportFolderControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnMaxItemCountChanged));
        private static void OnMaxItemCountChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((obj as ReportFolderControl)).OnMaxItemCountChanged(args);
        }
        private void OnMaxItemCountChanged(DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == args.OldValue) { return; }
            this.PropertyChanged(this, new PropertyChangedEventArgs("MaxItemCount"));
            this.SearchFile();
        }

        private ObservableCollection<ReportItemViewModel> reportItems = new ObservableCollection<ReportItemViewModel>(); public ObservableCollection<ReportItemViewModel> ReportItems { set { this.reportItems = value; this.OnPropertyChanged("ReportItems"); } get { return this.reportItems; } }

        /// <summary>
        /// Read through the view model on each access; null when no view model is bound.
        /// </summary>
        public string SelectedFolder
        {
            get
            {
                if (this.ViewModel == null) return null;
                return this.ViewModel.SelectedFolder;
            }
        }
        /// <summary>
        /// Hits the disk on every read; SearchFile raises its change notification before each scan
        /// so bindings re-read it.
        /// </summary>
        public bool IsExistsSelectedFolder
        {
            get
            {
                if (this.SelectedFolder == null) return false;
                return Directory.Exists(this.SelectedFolder);
            }
        }

        public void SearchFile()
        {
            // UserControl_Loaded calls SearchFile, so skipped requests are covered once the
            // control loads.
            if (!this.IsLoaded) { return; }

            this.OnPropertyChanged("SelectedFolder");
            this.OnPropertyChanged("IsExistsSelectedFolder");

            // Blocks the calling thread until worker_RunWorkerCompleted sets autoResetEvent;
            // IsStop makes SearchFile_Main leave its loop at the next file.
            if (this.IsRunning)
            {
                IsStop = true;
                autoResetEvent.WaitOne();
            }

            // Resetting under the lock the completed handler also takes means a later WaitOne
            // waits for this scan's completion, not an earlier signal.
            lock (this.isRunningLockObj)
            {
                this.isRunning = true;
                autoResetEvent.Reset();
            }
            this.IsStop = false;
            // Folder, cap and lists are captured now, so later property changes do not alter this
            // scan; worker_DoWork unpacks them in this order.
            var param = new object[] { this.SelectedFolder, this.MaxItemCount, this.ImageExtList, this.MediaExtList };
            // RunWorkerAsync is called from a pool thread, which has no dispatcher synchronization
            // context, so RunWorkerCompleted is also raised off the UI thread and can set
            // autoResetEvent while the UI thread waits in SearchFile.
            ThreadPool.QueueUserWorkItem(new System.Action<object>((context) => { this.worker.RunWorkerAsync(param); }).Invoke);
        }

        /// <summary>
        /// Only requests an end; unlike SearchFile it does not wait for the worker to finish.
        /// </summary>
        public void Stop()
        {
            if (this.IsRunning)
            {
                this.IsStop = true;
            }
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            var ctx = e.Argument as object[];
            string path = (string)ctx[0];
            int? maxItemCount = (int?)ctx[1];
            List<string> imageExtList = (List<string>)ctx[2];
            List<string> mediaExtList = (List<string>)ctx[3];
            // Clearing happens before the path check, so a null, empty or missing folder leaves
            // the list empty.
            ViewModelBase.ExecInSTAThread(new System.Action(this.Clear), null);
            if ((path != null) && (path != "") && (Directory.Exists(path)))
                try
                {
                    // Any exception, such as an unreadable folder, ends the scan silently; items
                    // added so far remain and worker_RunWorkerCompleted still runs.
                    var directoryInfo = new DirectoryInfo(path);
                    this.SearchFile_Main(directoryInfo, maxItemCount, imageExtList, mediaExtList);
                }
                catch { }
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Clears the flag and wakes a waiting SearchFile under one lock, so IsRunning and the
            // event stay in step.
            lock (this.isRunningLockObj)
            {
                this.isRunning = false;
                this.autoResetEvent.Set();
            }
        }

        /// <summary>
        /// Walks only the top level of the folder, not its subfolders.
        /// </summary>
        private void SearchFile_Main(DirectoryInfo info, int? maxItemCount, List<string> imageExtList, List<string> mediaExtList)
        {
            if (!info.Exists) { return; }
            var count = 0;
            foreach (var file in info.GetFiles())
            {
                // count grows only for added files: with a cap of 2 and files a.txt, b.png, c.avi,
                // d.jpg in that order, a.txt is skipped, b.png and c.avi are added, and the loop
                // breaks at d.jpg.
                if (this.isStop || ((maxItemCount.HasValue) && (count >= maxItemCount.Value))) { break; }
                var ext = file.Extension;
                var dataType = DataType.File;
                // The image list is checked first, so an extension present in both lists is shown
                // as an image.
                if (imageExtList.Contains(ext, StringComparer.InvariantCultureIgnoreCase))
                {
                    dataType = DataType.Image;
                }
                else if (mediaExtList.Contains(ext, StringComparer.InvariantCultureIgnoreCase))
                {
                    dataType = DataType.Media;
                }
                if (dataType != DataType.File)
                {
                    var item = new ReportItemViewModel()
                    {
                        Path = file.FullName,
                        DataType = dataType
                    };
                    // Each item goes to AddData through ViewModelBase.ExecInSTAThread one at a
                    // time, rather than in a batch after the loop.
                    ViewModelBase.ExecInSTAThread(new System.Action<ReportFolderControl.ReportItemViewModel>(this.AddData), new object[] { item });
                    count++;
                }
            }
        }
        private void AddData(ReportItemViewModel item)
        {
            this.ReportItems.Add(item);
        }

        private void Clear()
        {
            this.ReportItems.Clear();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.SearchFile();
        }

        private void FolderHyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The hyperlink's DataContext is this control because the constructor sets mainPanel's
            // DataContext to it.
            var h = sender as Hyperlink;
            var control = h != null ? h.DataContext as ReportFolderControl : null;
            if (control != null)
            {
                WindowUtil.OpenExplorer(control.SelectedFolder);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Switching to Manual is what lets MediaElement_MediaEnded restart playback; under Manual,
        /// Play is needed to start it.
        /// </summary>
        private void MediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            (sender as MediaElement).LoadedBehavior = MediaState.Manual;
            (sender as MediaElement).Play();
        }

        private void MediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            var control = sender as MediaElement;
            // Restarts only players switched to Manual by MediaElement_MediaOpened, rewinding to
            // zero so the media loops.
            if (control.LoadedBehavior != MediaState.Manual) { return; }
            control.Position = new TimeSpan();
            control.Play();
        }

        public void OnPropertyChanged(string name)
        {
            // Background threads, including the worker and pool threads, raise the event
            // asynchronously through the application dispatcher; other threads raise it directly.
            if (Application.Current != null && Thread.CurrentThread.IsBackground)
            {
                Action method = () => { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)); };
                System.Windows.Application.Current.Dispatcher.BeginInvoke(method);
            }
            else
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        /// <summary>
        /// Starts with an empty handler so the direct invocations in this class need no null check.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = (sender, arg) => { };

        /// <summary>
        /// Detaches and disposes the worker and the wait handle, then clears the list; worker is
        /// null afterwards, so SearchFile must not run after Dispose.
        /// </summary>
        public void Dispose()
        {
            this.worker.DoWork -= this.worker_DoWork;
            this.worker.RunWorkerCompleted -= this.worker_RunWorkerCompleted;
            this.worker.Dispose();
            this.worker = null;
            this.autoResetEvent.Dispose();
            ViewModelBase.ExecInSTAThread(new System.Action(this.Clear), null);
            GC.SuppressFinalize(this);
        }
    }
}
