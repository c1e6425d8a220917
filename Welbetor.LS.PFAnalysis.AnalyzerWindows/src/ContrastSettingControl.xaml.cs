/*
 * Code-behind for a contrast settings panel that relays its close, save and default button clicks
 * as events and exposes a bindable IsVisibleSave flag. A preview mouse-down anywhere in the
 * control walks the generated channel items and lets each ChannelImagePresentationParamView handle
 * its popup. Any failure is logged through the view model's logger.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class ContrastSettingControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Each event starts with an empty handler, so the click methods can raise it without a
        /// null check even when nobody has subscribed.
        /// </summary>
        public event Action<object, RoutedEventArgs> ClickCloseButton = (object sender, RoutedEventArgs e) => { };
        public event Action<object, RoutedEventArgs> ClickSaveButton = (object sender, RoutedEventArgs e) => { };
        public event Action<object, RoutedEventArgs> ClickDefaultButton = (object sender, RoutedEventArgs e) => { };

        /// <summary>
        /// This is registered under the name IsVisibleSave with a default of true, and its change
        /// callback turns every change into a PropertyChanged notification.
        /// </summary>
        public static readonly DependencyProperty IsVisibleWellProperty =
        DependencyProperty.Register("IsVisibleSave",
                                    typeof(bool),
                                    typeof(ContrastSettingControl),
                                    new FrameworkPropertyMetadata(true,
                                    FrameworkPropertyMetadataOptions.None, OnIsVisibleSaveChanged));

        public bool IsVisibleSave
        {
            get { return (bool)this.GetValue(IsVisibleWellProperty); }
            set { this.SetValue(IsVisibleWellProperty, value); }
        }
        private static void OnIsVisibleSaveChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ContrastSettingControl).OnIsVisibleSaveChanged(args);
        }
        private void OnIsVisibleSaveChanged(DependencyPropertyChangedEventArgs args)
        {
            this.OnPropertyChanged("IsVisibleSave");
        }

        public ContrastSettingViewModel ViewModel
        {
            get
            {
                return this.DataContext as ContrastSettingViewModel;
            }
            set
            { this.DataContext = value;}
        }

        public ContrastSettingControl()
        {
            this.InitializeComponent();
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.ClickCloseButton(sender, e);
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            ClickSaveButton(sender, e);
        }

        private void DefaultButton_Click(object sender, RoutedEventArgs e)
        {
            this.ClickDefaultButton(sender, e);
        }

        /// <summary>
        /// This is handled on the tunneling preview event, so it runs before the clicked child
        /// element processes the mouse-down.
        /// </summary>
        private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            //UserControl以下要素をクリックされたときの処理
            try
            {
                CheckAllPopupItem(this.chListControl, e);
            }
            catch (Exception ex)
            {
                // Exceptions are written to the view model's logger when there is one and are
                // otherwise dropped, so the mouse-down is not interrupted.
                if (ViewModel != null)
                {
                    ViewModel.Logger.Write(this, new TraceLog(ex.ToString())); ;
                }
            }
        }

        //Popupが開いてしまう、余分なデータを作らせないように、一度ポップアップを開いてしまったデータすべてに対して処理実施
        public static void CheckAllPopupItem(ItemsControl itemsControl, MouseButtonEventArgs e)
        {
            // Until the item containers exist there is nothing to inspect, so the call returns
            // without doing anything.
            if (itemsControl.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                return;

            foreach (var item in itemsControl.Items)
            {
                var contentPresenter = Welbetor.LS.PF.ControlLibrary.ViewModelBase.FindVisualChild<ContentPresenter>((FrameworkElement)itemsControl.ItemContainerGenerator.ContainerFromItem(item));
                // The templated parent is cast directly, so any other type throws; when this runs
                // from the mouse-down handler, that handler catches and logs the exception.
                var ChImagePresentationParamView = (ChannelImagePresentationParamView)contentPresenter.TemplatedParent;
                ChImagePresentationParamView.CheckColosingPopup(e);
            }
        }

        /// <summary>
        /// This applies NonSerialized to the event's backing field, so subscribers are left out of
        /// serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        public void OnPropertyChanged(string name)
        {
            //非同期処理に対してもバインドするため必要
            if (Application.Current != null && System.Threading.Thread.CurrentThread.IsBackground)
            {
                // BeginInvoke queues the notification on the UI dispatcher and returns at once, so
                // listeners receive it after the background code has moved on.
                Action action = () => { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)); };
                Application.Current.Dispatcher.BeginInvoke(action);
            }
            else
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
