/*
 * Turns double-clicks on the analysis protocol's sub-controls into commands from the application's
 * shared view command set, all sent through PropertyViewer.SendCommand, which acts only on a
 * left-button press. The dimension, field type, time registration and channel setting controls
 * share the channel assembly command, the detect list uses the object command, and the link,
 * tracking and feature controls pass a target name read from the clicked element's data context.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for AnalysisProtocolViewControl.xaml
    /// </summary>
    public partial class AnalysisProtocolViewControl : UserControl
    {
        public AnalysisProtocolViewControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Typed view of DataContext; null when the context is unset or of another type.
        /// </summary>
        public AnalysisProtocolViewControlViewModel ViewModel
        {
            get { return this.DataContext as AnalysisProtocolViewControlViewModel; }
        }

        private void AnalysisDimensionViewControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // No parameter is passed, so CanExecute and Execute receive null.
            PropertyViewer.SendCommand(AppProvider.Current.WindowItem.ViewCommands.AssembleChannelCommand, e);
        }

        private void AnalysisFieldTypeViewControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PropertyViewer.SendCommand(AppProvider.Current.WindowItem.ViewCommands.AssembleChannelCommand, e);
        }

        private void TimeRegistrationViewControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PropertyViewer.SendCommand(AppProvider.Current.WindowItem.ViewCommands.AssembleChannelCommand, e);
        }

        private void ChannelSettingViewControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PropertyViewer.SendCommand(AppProvider.Current.WindowItem.ViewCommands.AssembleChannelCommand, e);
        }

        private void DetectListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PropertyViewer.SendCommand(AppProvider.Current.WindowItem.ViewCommands.AssembleObjectCommand, e);
        }

        private void LinkSettingViewControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The clicked element's context, not this control's, supplies the name; a missing or
            // other-typed context sends a null target.
            LinkSettingViewModel vm = (sender as FrameworkElement).DataContext as LinkSettingViewModel;
            string targetName = vm == null ? null : vm.Name;

            PropertyViewer.SendCommand(AppProvider.Current.WindowItem.ViewCommands.AssembleLinkCommand, e, targetName);
        }

        private void GateSettingViewControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            string errorMessage =
                "There is no analysis data." + Environment.NewLine +
                "Please perform pre-analyze or analyze.";

            // The parameter stays null; the message appears only when the gate command cannot
            // execute.
            PropertyViewer.SendCommand(AppProvider.Current.WindowItem.ViewCommands.AssembleGateCommand, e, errorMessage:errorMessage);
        }

        private void TrackingParameterViewControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TrackingParameterViewModel vm = (sender as FrameworkElement).DataContext as TrackingParameterViewModel;
            // Both the view model and its Source must be present to get a target node; otherwise
            // null is sent.
            string targetName = vm == null || vm.Source == null ? null : vm.Source.TargetNode;

            PropertyViewer.SendCommand(AppProvider.Current.WindowItem.ViewCommands.AssembleTrackingCommand, e, targetName);
        }

        private void FeatureListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            FeatureListViewModel vm = (sender as FrameworkElement).DataContext as FeatureListViewModel;
            string targetName = vm == null || vm.Source == null ? null : vm.Source.TargetNode;

            PropertyViewer.SendCommand(AppProvider.Current.WindowItem.ViewCommands.AssembleFeatureCommand, e, targetName);
        }
    }
}
