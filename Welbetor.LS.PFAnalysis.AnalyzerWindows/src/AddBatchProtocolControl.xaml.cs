/*
 * Lets the user pick an analysis protocol file for a batch, either from a selector dialog over the
 * user and shared protocol folders or by dropping a path onto the combo box, and exposes the
 * result through two-way dependency properties. Both routes go through SetProtocol, which loads
 * the file and sets SelectedProtocolPath and then SelectedProtocol only when the load succeeds and
 * the protocol has an analysis range setting. Each change of SelectedProtocolPath appends the new
 * path to SelectedHistory, a per-instance collection that the history menu can prune, except for
 * the selected path.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows {
    /// <summary>
    /// AddBatchProtocolControl.xaml の相互作用ロジック
    /// </summary>
    public partial class AddBatchProtocolControl : UserControl, INotifyPropertyChanged {
        /// <summary>
        /// The attribute applies to the field behind the event; the empty default handler lets the
        /// code invoke PropertyChanged without a null check.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = (sender, arg) => { };

        /// <summary>
        /// Gives SelectedHistory its own collection with SetCurrentValue, which sets the effective
        /// value without replacing a binding placed on the property. It then points the inner
        /// panel's DataContext at the control, so bindings inside the panel reach these properties
        /// while the control's own DataContext stays as inherited.
        /// </summary>
        public AddBatchProtocolControl() {
            InitializeComponent();
            SetCurrentValue(SelectedHistoryProperty, new ObservableCollection<string>());
            this.mainPanel.DataContext = this;
        }

        #region Dependency Property
        /// <summary>
        /// Defaults to an empty string and binds two-way by default, so a host binding receives
        /// paths chosen inside the control.
        /// </summary>
        public static readonly DependencyProperty SelectedProtocolPathProperty = DependencyProperty.Register("SelectedProtocolPath", typeof(string), typeof(AddBatchProtocolControl),
                                             new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                             OnSelectedProtocolPathChanged));
        public string SelectedProtocolPath {
            get { return (string)GetValue(SelectedProtocolPathProperty); }
            set { SetValue(SelectedProtocolPathProperty, value); }
        }
        private static void OnSelectedProtocolPathChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            (obj as AddBatchProtocolControl).OnSelectedProtocolPathChanged(args);
        }
        private void OnSelectedProtocolPathChanged(DependencyPropertyChangedEventArgs args) {
            // Old and new values are compared as object references; when they are the same object,
            // nothing is raised or recorded.
            if (args.NewValue == args.OldValue) return;
            PropertyChanged(this, new PropertyChangedEventArgs("SelectedProtocolPath"));
            // 対象プロトコルの履歴管理
            if (SelectedHistory == null) {
                // A host may set or bind SelectedHistory to null, so a fresh collection is created
                // before recording; this assignment itself raises a SelectedHistory change through
                // its callback.
                SelectedHistory = new ObservableCollection<string>();
            }
            // Only non-empty paths not already listed are appended, so the history keeps one entry
            // per path in first-selection order; e.g. selecting A, then B, then A again leaves [A,
            // B].
            if (SelectedProtocolPath != null && SelectedProtocolPath != "" && !SelectedHistory.Contains(SelectedProtocolPath)) {
                SelectedHistory.Add(SelectedProtocolPath);
            }
        }

        /// <summary>
        /// Holds the loaded protocol; SetProtocol assigns it right after the path, so both describe
        /// the same file.
        /// </summary>
        public static readonly DependencyProperty SelectedProtocolProperty = DependencyProperty.Register("SelectedProtocol", typeof(AnalysisProtocol), typeof(AddBatchProtocolControl),
                                             new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                             OnSelectedProtocolChanged));
        public AnalysisProtocol SelectedProtocol {
            get { return (AnalysisProtocol)GetValue(SelectedProtocolProperty); }
            set { SetValue(SelectedProtocolProperty, value); }
        }
        private static void OnSelectedProtocolChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            (obj as AddBatchProtocolControl).OnSelectedProtocolChanged(args);
        }
        private void OnSelectedProtocolChanged(DependencyPropertyChangedEventArgs args) {
            if (args.NewValue == args.OldValue) return;
            PropertyChanged(this, new PropertyChangedEventArgs("SelectedProtocol"));
        }

        /// <summary>
        /// The starting collection is created per control instance in the constructor.
        /// </summary>
        public static readonly DependencyProperty SelectedHistoryProperty = DependencyProperty.Register("SelectedHistory", typeof(ObservableCollection<string>), typeof(AddBatchProtocolControl),
                                             new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                             OnSelectedHistoryChanged));
        public ObservableCollection<string> SelectedHistory {
            get { return (ObservableCollection<string>)GetValue(SelectedHistoryProperty); }
            set { SetValue(SelectedHistoryProperty, value); }
        }
        private static void OnSelectedHistoryChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            (obj as AddBatchProtocolControl).OnSelectedHistoryChanged(args);
        }
        /// <summary>
        /// Raises a change for every replacement of the collection, with no equality check;
        /// additions and removals inside the collection are reported by the collection itself.
        /// </summary>
        private void OnSelectedHistoryChanged(DependencyPropertyChangedEventArgs args) {
            PropertyChanged(this, new PropertyChangedEventArgs("SelectedHistory"));
        }
        #endregion

        private void SelectUsersProtocolButton_Click(object sender, RoutedEventArgs e) {
            // Configures a selector with two list-mode tabs, one over the user protocol folder and
            // one over the shared protocol folder, each given a single folder entry flagged false,
            // and hides its delete button.
            ProtocolSelectorWindowViewModel model = new ProtocolSelectorWindowViewModel();
            model.VisibleDeleteButton = false;
            model.Initialize(
            new System.Collections.Generic.List<System.Tuple<string, System.Collections.Generic.List<System.Tuple<string, bool>>, ProtocolSelectorTabItemViewModel.ViewModeType>>() {
                new System.Tuple<string, System.Collections.Generic.List<System.Tuple<string, bool>>, ProtocolSelectorTabItemViewModel.ViewModeType>(
                    "User",
                    new System.Collections.Generic.List<System.Tuple<string, bool>>(){
                        new Tuple<string, bool>(FolderUtil.UserProtocol, false),
                    },
                    ProtocolSelectorTabItemViewModel.ViewModeType.List),
                new System.Tuple<string, System.Collections.Generic.List<System.Tuple<string, bool>>, ProtocolSelectorTabItemViewModel.ViewModeType>(
                    "User_Share",
                    new System.Collections.Generic.List<System.Tuple<string, bool>>(){
                        new Tuple<string, bool>(FolderUtil.ShareProtocol, false),
                    },
                    ProtocolSelectorTabItemViewModel.ViewModeType.List)
        });

            model.Title = "Select Protocol";
            model.OKButtonStr = "OK";

            ProtocolSelectorWindow w = new ProtocolSelectorWindow();
            // Makes the window that contains this control the owner, so the modal dialog belongs
            // to that window.
            w.Owner = ViewModelBase.GetTargetWindow(this);
            w.DataContext = model;
            var res = w.ShowDialog();

            // ShowDialog returns a nullable bool; only an explicit true together with a chosen
            // path leads to loading.
            if (res.HasValue && res.Value == true && model.SelectedProtocolPath != null) {
                SetProtocol(model.SelectedProtocolPath);
            }

            // The selector view model is disposed after the dialog closes, whether or not a
            // protocol was chosen.
            model.Dispose();
        }

        /// <summary>
        /// Loads the file and commits it only when it loads and carries an AnalysisRangeSetting. A
        /// file without one, or any exception while loading, shows the same message and leaves the
        /// current selection unchanged.
        /// </summary>
        private void SetProtocol(string path) {
            try {
                var proto = AnalysisProtocol.Load(path, null, false);

                if (proto.AnalysisRangeSetting == null) {
                    MessageBox.Show("This file is not selectable!", AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Hand);
                } else {
                    // The path is set before the protocol, so its history entry and change
                    // notification come before SelectedProtocol changes.
                    SelectedProtocolPath = path;
                    SelectedProtocol = proto;
                }
            } catch (Exception) {
                MessageBox.Show("This file is not selectable!", AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void HistoryMenuItem_Click(object sender, RoutedEventArgs e) {
            // Each history menu item's DataContext is the path string it shows.
            var path = (sender as FrameworkElement).DataContext as string;
            // The currently selected path stays in the history and only shows a message; any other
            // clicked path is removed.
            if (SelectedProtocolPath != path) {
                SelectedHistory.Remove(path);
            } else {
                MessageBox.Show(Window.GetWindow(this), "This protocol is selected.", AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void ComboBox_PreviewDragOver(object sender, DragEventArgs e) {
            // Marking the preview drag-over event as handled keeps it from reaching the ComboBox's
            // own drag handling.
            e.Handled = true;
        }

        private void ComboBox_Drop(object sender, DragEventArgs e) {
            e.Handled = true;
            // Takes the first folder string from the drop data. A null result means nothing usable
            // was dropped, and a non-null path still goes through SetProtocol's checks.
            var path = WindowUtil.GetFirstFolderString(e);
            if (path != null) {
                SetProtocol(path);
            }
        }

        private void ComboBox_DragEnter(object sender, DragEventArgs e) {
            // Shows the copy effect while the drag is over the combo box.
            e.Effects = DragDropEffects.Copy;
        }

        /// <summary>
        /// When an application exists and the caller is on a background thread, the event is raised
        /// asynchronously on the application's dispatcher; otherwise it is raised directly. A
        /// foreground worker thread therefore raises it on its own thread.
        /// </summary>
        public void OnPropertyChanged(string name) {
            if (System.Windows.Application.Current != null
                && System.Threading.Thread.CurrentThread.IsBackground) {
                System.Action act = delegate () { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)); };
                System.Windows.Application.Current.Dispatcher.BeginInvoke(act);
            } else {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
