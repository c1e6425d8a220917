using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welbetor.LS.PFAnalysis.Controller.Measurement;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.Provider
{
    /// <summary>
    /// The models of view settings.
    /// </summary>
    public class ViewSettingProvider
    {
        #region SubClass

        /// <summary>
        /// The source type of gate default color, when a protocol is updated.
        /// </summary>
        public enum GateColorSourceType
        {
            /// <summary>
            /// Use protocol.
            /// </summary>
            Protocol,

            /// <summary>
            /// Use view setting.
            /// </summary>
            ViewSetting
        }
        #endregion

        #region Fields

        /// <summary>
        /// The account provider.
        /// </summary>
        internal AccountProvider AccountProvider
        {
            // Resolved from the application singleton on every access, so the value always follows
            // the current AppProvider.
            get
            {
                return AppProvider.Current.AccountProvider;
            }
        }

        /// <summary>
        /// The monitoring status provider.
        /// </summary>
        internal SoftwareStatusProvider StatusProvider
        {
            get
            {
                return AppProvider.Current.StatusProvider;
            }
        }

        /// <summary>
        /// The log provider.
        /// </summary>
        internal LogProvider Logger
        {
            get
            {
                return AppProvider.Current.Logger;
            }
        }

        /// <summary>
        /// The view setting panel controllers.
        /// </summary>
        private ViewSettingController controller = new ViewSettingController();

        /// <summary>
        /// The view setting.
        /// </summary>
        private AnalysisViewSetting analysisViewSetting;

        /// <summary>
        /// The source type of gate default color, when a protocol is updated.
        /// </summary>
        private GateColorSourceType gateColorSourceWithUpdate = GateColorSourceType.ViewSetting;

        #endregion

        #region Events

        /// <summary>
        /// The event handler of "ChangeAnalysisViewSetting" event.
        /// </summary>
        public event Action<ViewSettingProvider> ChangeAnalysisViewSetting = (ViewSettingProvider sender) => { };

        /// <summary>
        /// The event handler of "UpdateViewSettingParameter" event.
        /// </summary>
        public event Action<ViewSettingProvider, bool, bool, bool, int> UpdateViewSettingParameter = (ViewSettingProvider sender, bool changeCh, bool changeCommon, bool changeRegion, int chNumber) => { };

        /// <summary>
        /// The event handler of "Update3DViewSettingParameter" event.
        /// </summary>
        public event Action<ViewSettingProvider, bool, bool, int> Update3DViewSettingParameter = (ViewSettingProvider sender, bool changeCh, bool changeRegion, int chNumber) => { };

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the view setting.
        /// </summary>
        public AnalysisViewSetting AnalysisViewSetting
        {
            get
            {
                return this.analysisViewSetting;
            }
            internal set
            {
                this.analysisViewSetting = value;
            }
        }

        /// <summary>
        /// Gets or sets the source type of gate default color, when a protocol is updated.
        /// </summary>
        public GateColorSourceType GateColorSourceWithUpdate
        {
            get
            {
                return this.gateColorSourceWithUpdate;
            }

            set
            {
                this.gateColorSourceWithUpdate = value;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets the views of the channel settings.
        /// </summary>
        /// <param name="chSetting">A channel setting.</param>
        /// <param name="block">A measurement block.</param>
        /// <param name="channelViewSettingList">The channel view settings.</param>
        /// <returns>list of  channel view setting's tuple</returns>
        public static List<Tuple<AnalysisChannel, ChannelViewSetting>> GetViewChSettingList(ChannelSetting chSetting, MeasurementBlock block, List<ChannelViewSetting> channelViewSettingList)
        {
            // Getting the channel view setting.
            var chViewSettingList = new List<Tuple<AnalysisChannel, ChannelViewSetting>>();
            // Settings whose channel is missing from the channel setting, or whose reference
            // channel is not in the block, are left out. The result can therefore be shorter than
            // the input.
            foreach (var ch in channelViewSettingList)
            {
                // Channels used for analysis settings and analysis of measured data channel information
                Welbetor.LS.PFAnalysis.Model.Channel virCh = chSetting.SingleOrDefault(item => item.Number == ch.Ch);
                // SingleOrDefault throws if more than one block channel has the same index, and
                // the same applies to duplicate channel numbers above.
                Welbetor.LS.PFData.MetaData.Channel metaCh = virCh != null ? block.ChannelList.SingleOrDefault(item => item.Index == virCh.ReferenceChannel) : null;

                // Append a tuple of the channel, if it exists.
                if (virCh != null && metaCh != null)
                {
                    // Result order follows the input view settings, not the channel setting.
                    chViewSettingList.Add(new Tuple<AnalysisChannel, ChannelViewSetting>(new AnalysisChannel() { VirtualCh = virCh, MetaCh = metaCh }, ch));
                }
            }

            // Getting the channel view settings.
            return chViewSettingList;
        }

        /// <summary>
        /// Update Channel View Setting List
        /// </summary>
        /// <param name="tempChList">Channel view setting list.</param>
        /// <param name="protocol">Analysis protocol.</param>
        /// <param name="block">Measurement block.</param>
        /// <returns>Updated channel view list.</returns>
        public static List<ChannelViewSetting> UpdateChannelViewSettingList(List<ChannelViewSetting> tempChList, AnalysisProtocol protocol, MeasurementBlock block)
        {
            return ViewSettingController.UpdateChannelViewSettingList(tempChList, protocol, block);
        }

        /// <summary>
        /// Gets the view channel setting list.
        /// </summary>
        /// <param name="chSetting">The ch setting.</param>
        /// <param name="block">The block.</param>
        /// <param name="is3DView">if set to <c>true</c> [is3d view].</param>
        /// <returns>Tuple list of AnalysisChannel and ChannelViewSetting</returns>
        public List<Tuple<AnalysisChannel, ChannelViewSetting>>  GetViewChSettingList(ChannelSetting chSetting, MeasurementBlock block, bool is3DView = false)
        {
            // Returns an empty list rather than null when no view setting is loaded.
            if (this.analysisViewSetting != null)
            {
                // 3D and 2D views keep separate channel lists; is3DView chooses which list is
                // mapped.
                List<ChannelViewSetting> contain = is3DView ? this.analysisViewSetting.Channel3DViewSettingList : this.analysisViewSetting.ChannelViewSettingList;
                return ViewSettingProvider.GetViewChSettingList(chSetting, block, contain);
            }

            return new List<Tuple<AnalysisChannel, ChannelViewSetting>>();
        }

        /// <summary>
        /// Clears the view settings.
        /// </summary>
        public void Reset()
        {
            this.analysisViewSetting = null;
        }

        /// <summary>
        /// Saves the view settings.
        /// </summary>
        /// <param name="path">A seved path.</param>
        /// <param name="user">The current user.</param>
        /// <param name="e">The error thrown during processing.</param>
        /// <returns>"True" if the process has any error, otherwise "False".</returns>
        public bool Save(string path, string user, out Exception e)
        {
            // The return value is true on success and false on failure, despite what the summary
            // says.
            var ret = true;
            e = null;
            try
            {
                // Throws inside the try if no setting is loaded, so that case comes back as false
                // with a NullReferenceException in e.
                this.analysisViewSetting.Save(path, user);
            }
            catch (Exception e1)
            {
                e = e1;
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Setting view setting from analysis view setting,
        /// when a group is opened. Here we judge...
        /// it uses new iterface of copying analysis view setting to view setting. 2018_12_10.
        /// </summary>
        /// <param name="setting">Channel setting.</param>
        /// <param name="path">A loaded path.</param>
        /// <param name="suspendChangeAnalysisViewSettingEvent">Suspend change analysis view setting event.</param>
        public void SetViewSettingFromAnalysisViewSetting(ChannelSetting setting, string path, bool suspendChangeAnalysisViewSettingEvent = false)
        {
            // Loading the analysis view settings.
            try
            {
                // The name is looked up by the pattern "AnalysisViewSetting*.xml" inside path;
                // which match is used when several exist depends on GetFileName.
                string fileName = this.controller.GetFileName(path, "AnalysisViewSetting*.xml");
                // A missing file leaves the current setting unchanged and raises no event.
                if (fileName == null)
                {
                    // Exits if no view settings file.
                    return;
                }

                // Any load failure, including a channel count mismatch, is only logged. The
                // previous setting is kept and no event is raised.
                AnalysisViewSetting viewSetting = this.LoadViewSetting(setting, path, fileName);
                // Assigned before the event so handlers read the new setting.
                this.AnalysisViewSetting = viewSetting;

                /// Invoke event handller.
                if (!suspendChangeAnalysisViewSettingEvent)
                {
                    this.ChangeAnalysisViewSetting(this);
                }
            }
            catch (Exception e)
            {
                this.Logger.Write(this, new TraceLog("Load analysis view setting error:" + path));
                this.Logger.Write(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.VIEW_SETTING_LOAD_ERROR, e));
            }
        }

        /// <summary>
        /// Setting view setting from analysis view setting,
        /// when a group is opened. Here we judge...
        /// it uses new iterface of copying analysis view setting to view setting. 2018_12_10.
        /// </summary>
        /// <param name="setting">Channel setting.</param>
        /// <param name="path">A loaded path.</param>
        /// <param name="fileName">A loaded file name.</param>
        /// <returns>Analysis view setting.</returns>
        private AnalysisViewSetting LoadViewSetting(ChannelSetting setting, string path, string fileName)
        {
            // The file must have exactly one 2D channel setting per configured channel. For
            // example, 4 channels in the channel setting and 3 in the file causes the load to be
            // rejected.
            AnalysisViewSetting viewSetting = AnalysisViewSetting.Load(Path.Combine(path, fileName));
            if (viewSetting.ChannelViewSettingList.Count != setting.Count)
            {
                // Abnormal exit if the number of channels setting mismatch.
                throw new Exception("Ch count mismatch.");
            }

            // Set identifier.
            SetIdentifier(setting, viewSetting.ChannelViewSettingList);
            // The 3D list is not checked against the count. A 3D channel number missing from the
            // channel setting makes ch null in SetIdentifier, which throws and is logged by the
            // caller.
            SetIdentifier(setting, viewSetting.Channel3DViewSettingList);

            // Copying 2D settings to 3D settings.
            if (viewSetting.Channel3DViewSettingList.Count == 0)
            {
                // The 2D settings are cloned only when the file holds no 3D settings, so the two
                // lists never share objects and can be edited independently.
                foreach (var item in viewSetting.ChannelViewSettingList)
                {
                    viewSetting.Channel3DViewSettingList.Add((ChannelViewSetting)item.Clone());
                }
            }

            // Copying 2D settings to 3D settings.
            if (viewSetting.Region3DViewTargetList.Count == 0)
            {
                foreach (var item in viewSetting.RegionViewTargetList)
                {
                    // Region targets follow the same rule: they are cloned from 2D only when the
                    // 3D list is empty, and the selected target name is copied along with them.
                    viewSetting.Region3DViewTargetList.Add((RegionViewTarget)item.Clone());
                }

                // Throws if the 2D selected target name is null; the caller catches and logs this.
                viewSetting.Region3DViewTargetList.SelectedTargetName = (string)viewSetting.RegionViewTargetList.SelectedTargetName.Clone();
            }

            return viewSetting;
        }

        /// <summary>
        /// Setting identifier.
        /// </summary>
        /// <param name="setting">Channel setting.</param>
        /// <param name="chViewSettingList">Channel view setting list.</param>
        private void SetIdentifier(ChannelSetting setting, List<ChannelViewSetting> chViewSettingList)
        {
            // Identifier setting
            foreach (var viewSetting in chViewSettingList)
            {
                // SingleOrDefault throws if a channel number appears twice, and it returns null
                // for an unknown number, which then fails on the next line.
                Welbetor.LS.PFAnalysis.Model.Channel ch = setting.SingleOrDefault(item => viewSetting.Ch == item.Number);
                viewSetting.BaseChIdentifier = ch.Identifier;
            }
        }

        /// <summary>
        /// Reload a view settings values from the measurement data.
        /// </summary>
        /// <param name="block">A selected measurement data block.</param>
        /// <param name="protocol">A protocol.</param>
        /// <param name="suspendChangeAnalysisViewSettingEvent">Suspend change analysis view setting event.</param>
        public void CreateDefaultViewSetting(AnalysisProtocol protocol, MeasurementBlock block, bool suspendChangeAnalysisViewSettingEvent = false)
        {
            // Replaces any existing setting outright; unlike UpdateAnalysisViewSetting, nothing
            // from the old setting is merged in.
            this.AnalysisViewSetting = this.controller.CreateDefaultAnalysisViewSetting(protocol, block, AnalysisViewSetting.RegionColorTemplate);

            /// Invoke event handller.
            if (!suspendChangeAnalysisViewSettingEvent)
            {
                this.ChangeAnalysisViewSetting(this);
            }
        }

        /// <summary>
        /// Copy a setting value from the measurement data.
        /// </summary>
        /// <param name="block">A selected measurement data block.</param>
        /// <param name="protocol">A protocol.</param>
        /// <param name="is3DView">if set to <c>true</c> [is3d view].</param>
        public void SetDefaultFromMeasurementData(MeasurementBlock block, AnalysisProtocol protocol, bool is3DView)
        {
            // Does nothing, and raises no event, if no setting is loaded.
            if (this.analysisViewSetting == null)
            {
                return;
            }

            var chViewSettingList = is3DView ? this.analysisViewSetting.Channel3DViewSettingList : this.analysisViewSetting.ChannelViewSettingList;
            // The list is passed by ref. If the controller replaces the list, only this local
            // variable sees the new list and the stored setting keeps the old one.
            this.controller.SetDefaultFromMeasurementData(block, protocol.ChannelSetting, ref chViewSettingList);
            // This event is always raised; unlike the load and create methods, it cannot be
            // suspended.
            this.ChangeAnalysisViewSetting(this);
        }

        /// <summary>
        /// Update analysis view setting.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <param name="block">The block.</param>
        public void UpdateAnalysisViewSetting(AnalysisProtocol protocol, MeasurementBlock block)
        {
            // Read before the update so that the color source in effect at the time of the call is
            // the one applied.
            bool gateColorFromProtocol = (this.gateColorSourceWithUpdate == GateColorSourceType.Protocol);
            if (this.analysisViewSetting == null)
            {
                // With no existing setting a default one is created instead, so the visibility
                // fix-up below is skipped.
                this.AnalysisViewSetting =
                    this.controller.CreateDefaultAnalysisViewSetting(
                        protocol,
                        block,
                        AnalysisViewSetting.RegionColorTemplate);
            }
            else
            {
                // Passed by ref so the controller may replace the stored setting object itself.
                this.controller.UpdateAnalysisViewSetting(
                    ref this.analysisViewSetting,
                    protocol,
                    block,
                    AnalysisViewSetting.RegionColorTemplate,
                    gateColorFromProtocol);

                // display all visiblity channel if no visible channel are remain.
                // Only while data is viewed (the idle states): if an update leaves no visible
                // channels, all channels are made visible again. The 2D and 3D lists are handled
                // separately.
                if (this.StatusProvider.IsIdle)
                {
                    if (!this.analysisViewSetting.ChannelViewSettingList.Any(item => item.IsVisible))
                    {
                        this.analysisViewSetting.ChannelViewSettingList.ForEach(item => item.IsVisible = true);
                    }

                    if (!this.analysisViewSetting.Channel3DViewSettingList.Any(item => item.IsVisible))
                    {
                        this.analysisViewSetting.Channel3DViewSettingList.ForEach(item => item.IsVisible = true);
                    }
                }
            }

            // Raised on both paths and cannot be suspended.
            this.ChangeAnalysisViewSetting(this);
        }

        /// <summary>
        /// Occurs event "ChangeAnalysisViewSetting".
        /// </summary>
        public void OnChangeAnalysisViewSetting()
        {
            this.ChangeAnalysisViewSetting(this);
        }

        /// <summary>
        /// Occurs event "ChangeViewSetting".
        /// </summary>
        public void OnUpdateViewSettingParameter(bool changeCh, bool changeCommon, bool changeRegion, int chNumber)
        {
            this.UpdateViewSettingParameter(this, changeCh, changeCommon, changeRegion, chNumber);
        }

        /// <summary>
        /// Occurs event "Change3DViewSetting".
        /// </summary>
        public void OnUpdate3DViewSettingParameter(bool changeCh, bool changeRegion, int chNumber)
        {
            this.Update3DViewSettingParameter(this, changeCh, changeRegion, chNumber);
        }
        #endregion
    }
}
