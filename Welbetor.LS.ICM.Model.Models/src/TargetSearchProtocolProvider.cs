/*
 * Holds a target-search protocol and builds a MeasurementJobItems entry for each of its
 * measurement job settings. Each entry carries the loaded measurement protocol and either an
 * analysis protocol or a fallback post-process, and is linked to its neighbours in list order.
 * SetProtocol replaces the protocol, rebuilds the dictionary and then raises
 * UpdateTargetSearchProtocolEvent; ReloadProtocol and ReloadAnalysisProtocol refresh one entry or
 * every entry in place. When the protocol has no measurement target, one is copied from the first
 * job whose measurement protocol has one. Saving stamps name, update and create information before
 * writing the file, keeping the create fields of a file already at that path.
 */
namespace Welbetor.LS.ICM.Model.Models
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Linq;

    using Welbetor.LS.ICM.FrameWorkService;
    using Welbetor.LS.ICM.Models.ModelData.Schema;
    using Welbetor.LS.ICM.Util;

    public class TargetSearchProtocolProvider
    {
        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check; it fires only
        /// after the job item dictionary has been rebuilt.
        /// </summary>
        public event Action UpdateTargetSearchProtocolEvent = () => { };

        private TargetSearchProtocol source;
        /// <summary>
        /// Keyed by the setting instances in Source.MeasurementJobSettingList and rebuilt from
        /// scratch each time SetProtocol runs.
        /// </summary>
        private Dictionary<MeasurementJobSetting, MeasurementJobItems> measurementJobItemsDic = new Dictionary<MeasurementJobSetting, MeasurementJobItems>();
        private TargetSearchProtocolValidator validator = new TargetSearchProtocolValidator();

        public TargetSearchProtocolProvider()
        {
            // Starting from a generated default protocol means Source and the dictionary are
            // populated before any caller sets a protocol.
            this.SetProtocol(TargetSearchProtocol.GenDefault());
        }

        /// <summary>
        /// Both providers are looked up through AppModel.CurrentInstance on every access and are
        /// null when there is no current instance; the channel check below is skipped in that case.
        /// </summary>
        private EquipmentProvider EquipmentProvider
        {
            get
            {
                return AppModel.CurrentInstance?.EquipmentProvider;
            }
        }

        private SettingProvider SettingProvider
        {
            get
            {
                return AppModel.CurrentInstance?.SettingProvider;
            }
        }

        public TargetSearchProtocol Source
        {
            get { return source; }
            set { source = value; }
        }

        public Dictionary<MeasurementJobSetting, MeasurementJobItems> MeasurementJobItemsDic
        {
            get { return measurementJobItemsDic; }
            set { this.measurementJobItemsDic = value; }
        }

        public TargetSearchProtocolValidator Validator
        {
            get { return validator; }
            set { validator = value; }
        }

        /// <summary>
        /// Order matters: Source must be assigned before the dictionary is rebuilt from it, and the
        /// event fires last so handlers see the new items.
        /// </summary>
        public void SetProtocol(TargetSearchProtocol protocol)
        {
            this.Source = protocol;
            this.InitializeMeasurementJobItems();
            this.UpdateTargetSearchProtocolEvent();
        }

        /// <summary>
        /// A setting that is not a key is ignored silently; a known one has both its measurement
        /// and analysis protocols loaded again from their paths.
        /// </summary>
        public void ReloadProtocol(MeasurementJobSetting setting)
        {
            if (this.MeasurementJobItemsDic.ContainsKey(setting) == true)
            {
                this.SetMeasurementAndAnalysisProtocol(this.MeasurementJobItemsDic[setting]);
            }
        }

        /// <summary>
        /// Re-derives only the analysis protocol and post-process of each entry from the
        /// measurement protocol already held, without reloading it.
        /// </summary>
        internal void ReloadAnalysisProtocol()
        {
            foreach (KeyValuePair<MeasurementJobSetting, MeasurementJobItems> value in this.MeasurementJobItemsDic)
            {
                this.SetAnalysisProtocol(value.Value);
            }
        }

        private void InitializeMeasurementJobItems()
        {
            // Cleared first so that a null source leaves an empty dictionary rather than stale
            // entries.
            this.MeasurementJobItemsDic.Clear();
            if (this.source == null)
            {
                return;
            }

            // Each new entry points back to the previous one and the previous one forward to it,
            // so settings A, B, C give A.Next=B, B.Previous=A, B.Next=C, C.Previous=B; the first
            // has no previous and the last no next.
            MeasurementJobItems prevItems = null;
            foreach (MeasurementJobSetting setting in this.source.MeasurementJobSettingList)
            {
                MeasurementJobItems items = new MeasurementJobItems()
                {
                    Setting = setting,
                    PreviousMeasurementJobItems = prevItems,
                };

                this.SetMeasurementAndAnalysisProtocol(items);
                if (prevItems != null)
                {
                    prevItems.NextMeasurementJobItems = items;
                }

                // Dictionary.Add throws ArgumentException if a setting equal to an earlier key
                // appears again in the list.
                this.MeasurementJobItemsDic.Add(setting, items);

                prevItems = items;
            }

            // Only a missing target is filled; a target already in the protocol is left unchanged.
            if (this.Source.MeasurementTarget == null)
            {
                this.UpdateMeasurementTarget();
            }
        }

        private void SetMeasurementAndAnalysisProtocol(MeasurementJobItems item)
        {
            // A null path leaves the measurement protocol null, which in turn leaves the analysis
            // protocol and the post-process null.
            item.MeasurementProtocolPath = MeasurementJobSetting.GetPath(item.Setting.ProtocolPath);
            MeasurementProtocol measurementProtocol = null;
            if (item.MeasurementProtocolPath != null)
            {
                measurementProtocol = ProtocolProvider.LoadProtocol(item.MeasurementProtocolPath);
            }

            // Channel and acquisition settings are checked only when both providers are available;
            // the message the check returns is discarded.
            if (measurementProtocol != null && this.EquipmentProvider != null && this.SettingProvider != null)
            {
                string message;
                ProtocolProvider.CheckAndUpdateChannelAndAcquisitionSetting(ref measurementProtocol, this.EquipmentProvider, this.SettingProvider.User, out message);
                measurementProtocol.ImagingProtocol.TimelapsSetting.GetCanFast100Timelaps = () => { return true; };
            }

            item.MeasurementProtocol = measurementProtocol;

            this.SetAnalysisProtocol(item);
        }

        private void SetAnalysisProtocol(MeasurementJobItems item)
        {
            string analysisProtocolPath = null;
            Welbetor.LS.PFAnalysis.Model.AnalysisProtocol analysisProtocol = null;
            if (item.MeasurementProtocol != null)
            {
                // Only the first process returned is considered, and it is loaded only if it is
                // valid and has a protocol path.
                CellPathfinderPostProcess process = item.MeasurementProtocol.GetCellPathfinderAnalysisWithProcess().FirstOrDefault();
                if (process != null && 
                    process.IsValid == true &&
                    process.ProtocolPath != null)
                {
                    analysisProtocolPath = CellPathfinderSetting.GetPath(process.ProtocolPath);
                    // LoadProtocol returns a tuple; its third item is taken as the analysis
                    // protocol.
                    analysisProtocol = CellPathfinderController.LoadProtocol(analysisProtocolPath).Item3;
                }
            }

            // Both fields are overwritten on every call, so a reload clears an earlier analysis
            // protocol when the process no longer qualifies.
            item.AnalysisProtocolPath = analysisProtocolPath;
            item.AnalysisProtocol = analysisProtocol;

            // Without an analysis protocol, the first valid CVPPPostProcess with ToAnalysis set is
            // chosen; the result is null when none matches or there is no measurement protocol.
            if (item.AnalysisProtocol == null)
            {
                item.PostProcess = item.MeasurementProtocol?.PostProcessList.FirstOrDefault(process1 => process1 is CVPPPostProcess && process1.IsValid && (process1 as CVPPPostProcess).ToAnalysis == true);
            }
        }

        /// <summary>
        /// Walks the settings in list order, copies the target of the first job whose loaded
        /// measurement protocol has one, and stops; if none has one, Source.MeasurementTarget is
        /// left as it was.
        /// </summary>
        public void UpdateMeasurementTarget()
        {
            if (this.source == null)
            {
                return;
            }

            foreach (MeasurementJobSetting setting in this.source.MeasurementJobSettingList)
            {
                if (this.MeasurementJobItemsDic.ContainsKey(setting) == true)
                {
                    MeasurementJobItems items = this.MeasurementJobItemsDic[setting];
                    if (items.MeasurementProtocol != null && items.MeasurementProtocol.MeasurementTarget != null)
                    {
                        MeasurementTarget target = items.MeasurementProtocol.MeasurementTarget;
                        // A new target is built from just the three path fields, each cloned when
                        // present; null paths stay null.
                        MeasurementTarget targetClone = new MeasurementTarget()
                        {
                            AttachmentPath = target.AttachmentPath?.Clone() as PathData,
                            AdditionalAttachmentPath = target.AdditionalAttachmentPath?.Clone() as PathData,
                            ContainerPath = target.ContainerPath?.Clone() as PathData,
                        };

                        this.Source.MeasurementTarget = targetClone;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Both validation calls pass this provider and the current equipment provider, which may
        /// be null.
        /// </summary>
        public TargetSearchProtocolValidator.ValidationCode Validate()
        {
            return this.validator.Validate(this, this.EquipmentProvider);
        }

        public List<Tuple<MeasurementJobSetting, HashSet<TargetSearchProtocolValidator.ValidationCode>>> ValidateAllError()
        {
            return this.validator.ValidateAllError(this, this.EquipmentProvider);
        }

        /// <summary>
        /// A folder "C:\p" with protocol name "Run1" gives "C:\p\Run1.tpr", and an empty name gives
        /// "C:\p\TargetSearchProtocol.tpr"; a path already ending in ".tpr" is used as is, and
        /// since EndsWith is case sensitive here, ".TPR" is treated as a folder.
        /// </summary>
        public void Save(string targetFolder)
        {
            if (targetFolder == null)
            {
                return;
            }
            
            var path = targetFolder;
            if (!targetFolder.EndsWith(".tpr"))
            {
                string name = "TargetSearchProtocol.tpr";
                if (!string.IsNullOrEmpty(this.Source.ProtocolInformation.Name))
                {
                    name = this.Source.ProtocolInformation.Name + ".tpr";
                }

                path = Path.Combine(targetFolder, name);
            }

            this.Save(this.Source, path);
        }

        /// <summary>
        /// A call with a single string binds to the folder overload above, since C# prefers the
        /// candidate with no omitted optional parameters, so this one is reached only when a
        /// description is passed.
        /// </summary>
        public void Save(string path, string description = null)
        {
            this.Save(this.Source, path, description);
        }

        public void Save(TargetSearchProtocol protocol, string path, string description = null)
        {
            // Protocol info must be updated first because it reads the existing file at path,
            // which protocol.Save then overwrites.
            this.UpdateProtocolInfo(protocol, path, description);
            protocol.Save(path);
        }

        private void UpdateProtocolInfo(TargetSearchProtocol protocol, string path, string description = null)
        {
            DateTime updateTime = DateTime.Now;

            // The name always comes from the file name, replacing any earlier name, so
            // "C:\p\Run1.tpr" gives "Run1".
            protocol.ProtocolInformation.Name = Path.GetFileNameWithoutExtension(path);
            protocol.ProtocolInformation.LastUpdateTime = updateTime;
            protocol.ProtocolInformation.LastUpdateUser = Environment.UserName;
            if(description != null)
            {
                protocol.ProtocolInformation.Description = description;
            }

            try
            {
                // Overwriting a file keeps its create time and user; a new file gets the current
                // time and user.
                if (File.Exists(path))
                {
                    TargetSearchProtocol oldProtocol = TargetSearchProtocol.Load(path);
                    protocol.ProtocolInformation.CreateTime = oldProtocol.ProtocolInformation.CreateTime;
                    protocol.ProtocolInformation.CreateUser = oldProtocol.ProtocolInformation.CreateUser;
                }
                else
                {
                    protocol.ProtocolInformation.CreateTime = updateTime;
                    protocol.ProtocolInformation.CreateUser = Environment.UserName;
                }
            }
            catch (Exception e)
            {
                // If reading the old file fails, the save is treated as a new creation and the
                // exception is logged; the save still goes ahead.
                protocol.ProtocolInformation.CreateTime = updateTime;
                protocol.ProtocolInformation.CreateUser = Environment.UserName;

                Provider.Current.WriteLog(new TraceLog() { ClassName = this.GetType().ToString(), MethodName = "UpdateProtocolInfo()", Information = e.ToString() });
            }
        }
    }
}
