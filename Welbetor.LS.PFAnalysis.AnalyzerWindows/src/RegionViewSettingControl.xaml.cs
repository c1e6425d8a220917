/*
 * A settings panel for region display that raises its own ClickCloseButton and ClickSaveButton
 * events when its close and save buttons are clicked, and has an IsVisibleSave dependency property
 * that defaults to true. Every change to IsVisibleSave is also raised through
 * INotifyPropertyChanged. OnPropertyChanged moves the notification onto the application dispatcher
 * when it is called from a background thread.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// RegionViewSettingControl.xaml の相互作用ロジック
    /// </summary>
    public partial class RegionViewSettingControl : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// 閉じるボタンclickイベント
        /// </summary>
        public event Action<object, RoutedEventArgs> ClickCloseButton = (sender, e) => { };

        /// <summary>
        /// 保存ボタンclickイベント
        /// </summary>
        public event Action<object, RoutedEventArgs> ClickSaveButton = (sender, e) => { };

        /// <summary>
        /// プロパティ変更通知イベント
        /// </summary>
        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = (sender, arg) => { };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RegionViewSettingControl()
        {
            // The ViewModel property reads and writes DataContext directly.
            InitializeComponent();
        }

        /// <summary>
        /// セーブボタン表示のプロパティ
        /// </summary>
        public bool IsVisibleSave
        {
            get { return (bool)GetValue(IsVisibleSaveProperty); }
            set { SetValue(IsVisibleSaveProperty, value); }
        }
        /// <summary>
        /// Registered with a default of true and a change callback, so the property reads true
        /// until something sets it.
        /// </summary>
        public static readonly DependencyProperty IsVisibleSaveProperty =
            DependencyProperty.Register("IsVisibleSave", typeof(bool), typeof(RegionViewSettingControl),
                new FrameworkPropertyMetadata(true, new PropertyChangedCallback(OnIsVisibleSaveChanged))
            );
        /// <summary>
        /// WPF property-changed callbacks are static, so this forwards to the instance that
        /// changed.
        /// </summary>
        private static void OnIsVisibleSaveChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as RegionViewSettingControl).OnIsVisibleSaveChanged(args);
        }
        private void OnIsVisibleSaveChanged(DependencyPropertyChangedEventArgs args)
        {
            // Raises PropertyChanged for every change, whatever the old or new value.
            OnPropertyChanged("IsVisibleSave");
        }

        /// <summary>
        /// view modelプロパティ
        /// </summary>
        public RegionViewSettingControlViewModel ViewModel
        {
            get
            {
                // Returns null when DataContext holds any other type.
                return DataContext as RegionViewSettingControlViewModel;
            }
            set
            {
                // Setting ViewModel replaces the whole DataContext, which child bindings inherit.
                DataContext = value;
            }
        }

        #region イベント関数
        /// <summary>
        /// 　閉じるボタンクリックイベント関数
        /// </summary>
        /// <param name="sender">このイベントが発行されたコントロール</param>
        /// <param name="e">このイベントの情報</param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // The event starts with an empty handler, so raising it needs no subscriber check. The
            // sender passed on is the button, not this control.
            ClickCloseButton(sender, e);
        }

        /// <summary>
        /// 　保存ボタンクリックイベント関数
        /// </summary>
        /// <param name="sender">このイベントが発行されたコントロール</param>
        /// <param name="e">このイベントの情報</param>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Save is forwarded the same way as close, with the button as the sender.
            ClickSaveButton(sender, e);
        }
        #endregion イベント関数

        /// <summary>
        /// プロパティが再計算された通知を send する
        /// </summary>
        /// <param name="name">propertys name</param>
        public void OnPropertyChanged(string name)
        {
            // Only background threads are sent to the dispatcher; a foreground thread, or a run
            // with no Application, raises the event directly.
            if ((Application.Current != null) && (Thread.CurrentThread.IsBackground))
            {
                Action act = () =>
                {
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
                };
                // BeginInvoke queues the notification and returns at once, so handlers run later
                // on the dispatcher thread.
                Application.Current.Dispatcher.BeginInvoke(act);
            }
            else
            {
                // The empty initial handler means this direct call works even with no subscribers.
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }


    }
}
