/*
 * Readies the hardware before autofocus. Exec resends the autofocus parameters when the
 * HasAFParamInvalid callback asks for it. When IsAFExecEnabled returns true, it then moves
 * emission filter wheels, turns the autofocus laser on and opens the shutter if it can. Filter
 * targets come either from the equipment configuration and current wheel positions, or from a
 * per-wheel map built from configured filters, acquisition channels and the image-autofocus
 * channel. AutoFocusFWParameter carries these inputs and keeps the flag for the one-time full
 * wheel check between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Welbetor.LS.ICM.MFCApi;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DeviceManager.Exceptions;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Model;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.ViewModels;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemAutoFocusPrepare : ActionItem
    {
        #region Constructor

        public ActionItemAutoFocusPrepare()
            : base()
        {
        }

        #endregion

        #region Properties

        private IZMotor deviceZMotor;
        public IZMotor DeviceZMotor
        {
            get { return deviceZMotor; }
            set { deviceZMotor = value; }
        }

        private IAF deviceAF;
        public IAF DeviceAF
        {
            get { return deviceAF; }
            set { deviceAF = value; }
        }

        /// <summary>
        /// Exec invokes both callbacks without a null check, so they must be assigned before Exec
        /// runs.
        /// </summary>
        public Func<Boolean> HasAFParamInvalid { get; set; }

        public Func<Boolean> IsAFExecEnabled { get; set; }

        private StageModel stageModel;
        public StageModel StageModel
        {
            get { return stageModel; }
            set { stageModel = value; }
        }

        private MSRevolverModel msRevolverModel;
        public MSRevolverModel MSRevolverModel
        {
            get { return msRevolverModel; }
            set { msRevolverModel = value; }
        }

        private SettingProvider settingProvider;
        public SettingProvider SettingProvider
        {
            get { return settingProvider; }
            set { settingProvider = value; }
        }

        private MeasurementContext measurementContext;
        public MeasurementContext MeasurementContext
        {
            get { return measurementContext; }
            set { measurementContext = value; }
        }

        private EquipmentProvider equipmentProvider;
        public EquipmentProvider EquipmentProvider
        {
            get { return equipmentProvider; }
            set { equipmentProvider = value; }
        }

        public AutoFocusFWParameter FWParameter { get; set; }

        /// <summary>
        /// Inputs for aligning emission filter wheels before autofocus; an instance can be reused
        /// across runs, since GetEmissionFiltersFromAcquisition writes IsCheckAllFilterWheel back
        /// into it.
        /// </summary>
        public class AutoFocusFWParameter
        {
            #region Properties

            /// <summary>
            /// While true, the next acquisition-based check first seeds every wheel with its first
            /// non-Through filter, and that check then sets the flag to false.
            /// </summary>
            public Boolean IsCheckAllFilterWheel { get; set; } = true;

            #endregion

            #region FilterWheel

            public IFilterWheel DeviceFW { get; set; }

            public IFilterWheelExtended DeviceFWExtended { get; set; }

            /// <summary>
            /// When null, targets are taken from the equipment configuration and the wheels'
            /// current positions instead of from acquisition channels.
            /// </summary>
            public Func<List<Channel>> GetAcquisitionChannelListFunc { get; set; }

            #endregion

            #region Image AF FilterWheel

            /// <summary>
            /// ISoftFocus.IsSoftFocusRunEveryTimepointが指定された場合の呼び出し可否を返す関数
            /// (IsSoftFocusRunEveryTimepoint, RecordingMode, StagePostion =&gt; [実行可否])
            /// </summary>
            public Func<Boolean, ERecordingMode, StageModel, Coord<int>, Boolean> IsExecImageAFFunc { get; set; }

            // Image AF FilterWheel & Intensity
            public Func<ImagingProtocol, Channel> GetImageAFChannelFunc { get; set; }

            public MeasurementContextViewModel MeasurementContextViewModel { get; set; }

            public ImagingProtocol ImagingProtocol { get; set; }

            /// <summary>
            /// Image AF FilterWheelの設定を確認する必要があるかどうかを判別する
            /// </summary>
            public Boolean HasCheckImtesOfImageAF
            {
                get
                {
                    // Only when all four are set, and a stage model is also passed, does
                    // GetEmissionFiltersFromAcquisition consider the image-autofocus channel.
                    return (this.IsExecImageAFFunc != null
                        && this.GetImageAFChannelFunc != null
                        && this.MeasurementContextViewModel != null
                        && this.ImagingProtocol != null);
                }
            }
            #endregion
        }

        private ActionItemSendAutoFocusParams actSendAFParams;
        /// <summary>
        /// Each read builds a new ActionItemSendAutoFocusParams from the current device and model
        /// properties, so later changes to those properties are picked up.
        /// </summary>
        private ActionItemSendAutoFocusParams ActSendAFParams
        {
            get
            {
                this.actSendAFParams = new ActionItemSendAutoFocusParams()
                {
                    DeviceAF = this.DeviceAF,
                    MSRevolverModel = this.MSRevolverModel,
                    StageModel = this.StageModel,
                    MeasurementContext = this.MeasurementContext,
                    EquipmentProvider = this.EquipmentProvider
                };

                return this.actSendAFParams;
            }
        }

        #endregion

        #region Execution Methods

        /// <summary>
        /// The index is ignored; both overloads do the same work.
        /// </summary>
        public override ExecResult Exec(int index)
        {
            return Exec();
        }

        public override ExecResult Exec()
        {
            // 撮影条件、対物レンズ、フィルタディスク情報を送信(InitialAF準備)
            if (this.HasAFParamInvalid())
            {
                this.ActSendAFParams.Exec();
            }

            // 自動焦点合わせ実行
            if (this.IsAFExecEnabled())
            {
                // Filters are aligned before the laser is switched on and the shutter opened.
                this.CheckEmissionFilter();

                IAF deviceAF = this.DeviceAF;
                // The laser is switched on in every enabled run, while the shutter opens only on
                // units that support it; ActionItemAutoFocusPostprocess undoes this by closing the
                // shutter or, without shutter control, turning the laser off.
                deviceAF.IsAFLDLaserPowerON = true;

                if (deviceAF.CanShutterOpenControl)
                {
                    deviceAF.SHUTTER = 1;
                }
            }

            return base.Exec();
        }

        private void CheckEmissionFilter()
        {
            // Without an FWParameter no wheel is moved; a missing equipment provider or
            // configuration is passed on as null.
            if (this.FWParameter != null)
            {
                CheckEmissionFilter(this.EquipmentProvider?.Config, this.FWParameter, this.StageModel);
            }
        }

        /// <summary>
        /// #313 IA05のEmissionFilterとの調整
        /// Autofocus前にEmissionFilterの位置を一度合わせる機能。
        /// (詳細は#313にて)
        /// </summary>
        /// <param name="config"></param>
        /// <param name="parameter"></param>
        public static void CheckEmissionFilter(EquipmentConfiguration config, AutoFocusFWParameter parameter)
        {
            // No stage model is passed, so the image-autofocus channel is never applied through
            // this entry point.
            CheckEmissionFilter(config, parameter, (StageModel)null);
        }

        /// <summary>
        /// #313 IA05のEmissionFilterとの調整
        /// Autofocus前にEmissionFilterの位置を一度合わせる機能。
        /// (詳細は#313にて)
        /// </summary>
        /// <param name="config"></param>
        /// <param name="parameter"></param>
        /// <param name="stageModel"></param>
        private static void CheckEmissionFilter(EquipmentConfiguration config, AutoFocusFWParameter parameter, StageModel stageModel)
        {
            // Returns when parameter is null or it has neither wheel device.
            if (parameter?.DeviceFW == null && parameter?.DeviceFWExtended == null)
            {
                return;
            }

            // Any exception while reading or moving the wheels is caught and dropped, so Exec
            // still goes on to turn the laser on and open the shutter.
            try
            {
                IEnumerable<EmissionFilterSetting> list;
                // The presence of the acquisition-channel callback alone selects which source
                // supplies the filter targets.
                if (parameter.GetAcquisitionChannelListFunc == null)
                {
                    list = GetEmissionFiltersFromEquipment(parameter.DeviceFW, parameter.DeviceFWExtended, config);
                }
                else
                {
                    list = GetEmissionFiltersFromAcquisition(parameter, stageModel, config);
                }

                SetEmissionFilter(parameter.DeviceFW, parameter.DeviceFWExtended, list);
            }
            catch
            {
                // noop
            }
        }

        /// <summary>
        /// A null list does nothing; null entries, entries without a wheel position and entries
        /// whose target is missing or Through are skipped, so a Through filter is never driven into
        /// place.
        /// </summary>
        private static void SetEmissionFilter(IFilterWheel deviceFW, IFilterWheelExtended deviceFWExtended, IEnumerable<EmissionFilterSetting> list)
        {
            if (list == null)
            {
                return;
            }

            foreach (var filter in list)
            {
                if (filter == null)
                {
                    continue;
                }

                if (filter.FilterWheelPosition.HasValue
                    && filter.Target != null
                    && !filter.Target.IsThrough)
                {
                    // A setting without a wheel index is treated as wheel 1.
                    int fwIndex = filter.FilterWheelIndex.HasValue ? filter.FilterWheelIndex.Value : 1;

                    ActionItemFW.SetFWPos(deviceFW, deviceFWExtended, fwIndex, filter.FilterWheelPosition.Value);
                }
            }
        }

        /// <summary>
        /// Returns null without a configuration. For each distinct wheel index among the configured
        /// filters it reads the wheel's current position, and adds an entry only if that position
        /// holds a Through filter. The entry is the first non-Through filter listed for the same
        /// wheel. Example: wheel 2 sits on position 1, which is Through, and its configured
        /// non-Through filters are listed as position 3 then position 4, so the position 3 filter
        /// is returned. A wheel on a non-Through or unconfigured position yields nothing.
        /// </summary>
        private static IEnumerable<EmissionFilterSetting> GetEmissionFiltersFromEquipment(IFilterWheel deviceFW, IFilterWheelExtended deviceFWExtended, EquipmentConfiguration equipment)
        {
            if (equipment == null)
            {
                return null;
            }

            var filters = equipment.EmissionFilters;
            var list = new List<EmissionFilterSetting>();

            foreach (var index in filters.Select(filter => filter.FilterWheelIndex).Distinct())
            {
                var filderPos = ActionItemFW.GetFWPos(deviceFW, deviceFWExtended, index);
                var target = filters.FirstOrDefault(item => item.FilterWheelPosition == filderPos && item.FilterWheelIndex == index);
                if (target != null && target.IsThrough)
                {
                    // Throughだった場合は、別のPositionのEmissionFilterを呼び出して次回以降の警告を減らす
                    var first = filters.FirstOrDefault(item => !item.IsThrough && item.FilterWheelIndex == index);
                    if (first != null)
                    {
                        list.Add(first.ToEmissionFilterSetting());
                    }
                }
            }

            return list;
        }



        private static IEnumerable<EmissionFilterSetting> GetEmissionFiltersFromAcquisition(AutoFocusFWParameter parameter, StageModel stageModel, EquipmentConfiguration equipment)
        {
            // Keyed by wheel index so each wheel gets one target; later sources overwrite earlier
            // ones in the order seed, acquisition channels, image-autofocus channel.
            var filterDic = new Dictionary<int, EmissionFilterSetting>();

            if (parameter.IsCheckAllFilterWheel)
            {
                foreach (var item in equipment.EmissionFilters)
                {
                    // The first non-Through filter listed for each wheel is kept and later ones
                    // for the same wheel are ignored.
                    if (!filterDic.ContainsKey(item.FilterWheelIndex) && !item.IsThrough)
                    {
                        // Throughの場合はEmissionFilterを調整してはいけないので無視する
                        filterDic.Add(item.FilterWheelIndex, item.ToEmissionFilterSetting());
                    }
                }

                parameter.IsCheckAllFilterWheel = false; // 全チェックは1回だけ行う
            }

            // Channels on the same wheel overwrite each other, so the last one wins. Example: the
            // seed holds wheel 1 at position 2 and wheel 2 at position 3, and the channels use
            // wheel 1 at position 4 and then wheel 1 at position 5. The map ends as wheel 1 at
            // position 5 and wheel 2 at position 3.
            foreach (var channel in parameter.GetAcquisitionChannelListFunc())
            {
                // A channel whose emission has no wheel index is assigned to wheel 1.
                var fwIndex = channel.Emission.FilterWheelIndex.HasValue ? channel.Emission.FilterWheelIndex.Value : 1;
                filterDic[fwIndex] = channel.Emission;
            }

            var hasStageModel = stageModel != null;
            var hasFuncImageAF = parameter.HasCheckImtesOfImageAF;

            if (hasStageModel && hasFuncImageAF)
            {
                var isSoftFocusRunEveryTimepoint = parameter.ImagingProtocol.FocusSetting.IsSoftFocusRunEveryTimepoint;

                var recordingMode = parameter.MeasurementContextViewModel.RecordingMode.Status;

                // The current field is converted to stage pulse coordinates for the
                // IsExecImageAFFunc callback.
                var targetPos = new Coord<int>
                {
                    X = FieldStageWrap.GetStageX_pulse(stageModel.CurrentField),
                    Y = FieldStageWrap.GetStageY_pulse(stageModel.CurrentField),
                };

                // When the callback allows image autofocus here, the image-autofocus channel's
                // emission filter replaces whatever was chosen for its wheel.
                if (parameter.IsExecImageAFFunc(isSoftFocusRunEveryTimepoint, recordingMode, stageModel, targetPos))
                {
                    var imageAFChannel = parameter.GetImageAFChannelFunc(parameter.ImagingProtocol);
                    var fwIndex = imageAFChannel.Emission.FilterWheelIndex.HasValue ? imageAFChannel.Emission.FilterWheelIndex.Value : 1;
                    filterDic[fwIndex] = imageAFChannel.Emission;
                }
            }

            // Results are returned in ascending wheel index order, so wheels are moved lowest
            // index first.
            return filterDic.OrderBy(x => x.Key).Select(x => x.Value).ToList();
        }

        #endregion
    }
}
