/*
 * Code-behind for the tip rack user control, which opens and closes modal dialogs in response to
 * messenger messages. The constructor registers four handlers, each keyed by a show or close
 * token. A show handler creates a dialog window, sets its data context and blocks in ShowDialog. A
 * close handler closes whichever dialog is stored in the matching field and clears that field. The
 * adjust overlay dialog reuses the Aovm view model from this control's SS2kTipRackViewModel data
 * context, while the template dialog gets a new view model built from the message. The unload
 * handler removes all four registrations.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using Welbetor.LS.ICM.EngineeringTool.ViewModel;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// SS2kTipRackView.xaml の相互作用ロジック
    /// </summary>
    public partial class SS2kTipRackView : UserControl
    {
        /// <summary>
        /// Holds the open adjust overlay dialog so that the close message can reach it; it is null
        /// when no dialog is open.
        /// </summary>
        private AdjustOverlayView adjustOverlayView;
        private CreateTemplateView createTemplateView;

        public SS2kTipRackView()
        {
            InitializeComponent();
            // Each registration is keyed by a token, so show and close messages of the same type
            // reach different handlers.
            Messenger.Default.Register<NotificationMessage>(this, AdjustOverlayToken.Show, ShowAdjustOverlayView);
            Messenger.Default.Register<NotificationMessage>(this, AdjustOverlayToken.Close, CloseAdjustOverlayView);
            Messenger.Default.Register<CreateTemplateMessage>(this, CreateTemplateToken.Show, ShowCreateTemplateView);
            Messenger.Default.Register<CreateTemplateMessage>(this, CreateTemplateToken.Close, CloseCreateTemplateView);
        }
        private void ShowAdjustOverlayView(NotificationMessage msg)
        {
            adjustOverlayView = new AdjustOverlayView();
            var vm = DataContext as SS2kTipRackViewModel;
            AdjustOverlayViewModel aovm = vm.Aovm;
            adjustOverlayView.DataContext = aovm;
            // ShowDialog blocks until the window closes, either through the user or through the
            // close message handler.
            adjustOverlayView.ShowDialog();
        }

        private void CloseAdjustOverlayView(NotificationMessage msg)
        {
            // The null-conditional call makes a close message do nothing when no dialog is open.
            adjustOverlayView?.Close();
            adjustOverlayView = null;
        }
        
        private void ShowCreateTemplateView(CreateTemplateMessage msg)
        {
            createTemplateView = new CreateTemplateView();
            // Each opening builds a new view model from the message.
            CreateTemplateViewModel vm = new CreateTemplateViewModel(msg);
            createTemplateView.DataContext = vm;
            createTemplateView.ShowDialog();
        }

        private void CloseCreateTemplateView(CreateTemplateMessage msg)
        {
            createTemplateView?.Close();
            createTemplateView = null;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<NotificationMessage>(
                this,
                AdjustOverlayToken.Show,
                new Action<NotificationMessage>(ShowAdjustOverlayView));
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<NotificationMessage>(
                this,
                AdjustOverlayToken.Close,
                new Action<NotificationMessage>(CloseAdjustOverlayView));
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<CreateTemplateMessage>(
                this,
                CreateTemplateToken.Show,
                new Action<CreateTemplateMessage>(ShowCreateTemplateView));
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<CreateTemplateMessage>(
                this,
                CreateTemplateToken.Close,
                new Action<CreateTemplateMessage>(CloseCreateTemplateView));
        }
    }
}
