/*
 * Carries out one channel-change step of an acquisition sequence. Exec picks the channels for the
 * given index, then makes two passes over them. The first pass applies camera parameters and, for
 * laser sources, checks the laser and sets its power. The second pass moves the emission filter
 * wheel and records each channel in the selected-channel model and the footprint cursor, then the
 * step hands off to the base Exec. If a power or filter-wheel call fails, the matching model value
 * is set to null before the exception is rethrown. Exec uses the injected cursor, models and
 * devices without null checks, so they must be set beforehand.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.R104;
using Welbetor.LS.ICM.Models.ModelData.Schema;

using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.FrameWorkService.Common;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.LocalizeResource.Properties;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    /// <summary>
    /// チャンネル変更シーケンス
    /// </summary>
    public class ActionItemCH : ActionItem
    {
        private List<Channel> chList;                           // チャンネルリスト
        /// <summary>
        /// When this is non-null it overrides every other source: Exec and both list methods use
        /// only this channel.
        /// </summary>
        private Channel singleChannel;
        private SelectedChannelModel channelModel;              // チャンネルモデル
        private BeamModel beamModel;                            // レーザーモデル
        private FilterWheelModel fwModel;                       // FWモデル
        private IBeam deviceBeamCombiner;                       // デバイス 光源
        private IBrightField deviceBF;                          // デバイス ハロゲンランプ
        private IFilterWheel deviceFW;                          // デバイス FW
        private IFilterWheelExtended deviceFWExtended;          // デバイス FW4P
        private IUtility deviceUtility;                         // デバイス Utility
        private ImageAcquisition imageAquisition;               // モデル 画像取得処理
        public List<Channel> ChList { get { return chList; } set { chList = value; } }
        public AcquisitionSetting AcqSetting { get; set; }
        public Channel SingleChannel { get { return singleChannel; } set { singleChannel = value; } }
        public SelectedChannelModel ChannelModel { get { return channelModel; } set { channelModel = value; } }
        public BeamModel BeamModel { get { return beamModel; } set { beamModel = value; } }
        public FilterWheelModel FwModel { get { return fwModel; } set { fwModel = value; } }
        public IBeam DeviceBeamCombiner { get { return deviceBeamCombiner; } set { deviceBeamCombiner = value; } }
        public IBrightField DeviceBF { get { return deviceBF; } set { deviceBF = value; } }
        public IFilterWheel DeviceFW { get { return deviceFW; } set { deviceFW = value; } }
        public IFilterWheelExtended DeviceFWExtended { get { return deviceFWExtended; } set { deviceFWExtended = value; } }
        public IUtility DeviceUtility { get { return deviceUtility; } set { deviceUtility = value; } }
        public ImageAcquisition ImageAquisition { get { return imageAquisition; } set { imageAquisition = value; } }
        public FootPrintCursor FootPrintCursor { get; set; }

        /// <summary>
        /// Sequenceの優先順位を表すオプション
        /// </summary>
        public EPriorityMode PriorityMode { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ActionItemCH() : base()
        {
        }

        /// <summary>
        /// 実行
        /// </summary>
        /// <returns>実行結果</returns>
        public override ExecResult Exec(int index)
        {
            // The int argument resolves to the private overload, which returns the channels for
            // acquisition entry number index.
            var acquisitionList = GetAcquisitionChannelList(index);

            // The second loop sets the same cursor fields again for this channel, so this early
            // assignment only matters if something before that loop reads them.
            if (this.SingleChannel != null)
            {
                this.FootPrintCursor.CurrentChannel = this.singleChannel;
                this.FootPrintCursor.C = this.singleChannel.Number;
            }

            // Camera and light sources are prepared for every channel before any filter wheel
            // moves. Channels whose source is not a laser only get camera parameters.
            foreach (var ch in acquisitionList)
            {
                // Cam パラメータ設定(先行適用)
                this.imageAquisition.BeginSetCameraParameter(ch);

                // 光源
                if (ch.LightSource.Type == LightSourceType.Laser)
                {
                    // If the laser's index has no entry in BeamModel.Beams, an exception with the
                    // laser name as its message argument stops the step.
                    Laser lightSource = (Laser)ch.LightSource.Target;
                    if (!this.BeamModel.Beams.ContainsKey(lightSource.LightSourceIndex))
                    {
                        string message = string.Format(Resources.EXEC_ActionItemCH_LaserNotFound, lightSource.Name);
                        RiseErrorException ex = new RiseErrorException(AlarmDefines.IMGLIB_COLORMERGEIMAGEALIGNLOGIC_036, message);
                        ex.MsgArgs = new string[] { lightSource.Name };
                        throw ex;
                    }

                    // ビームコンバイナに対するレーザーステータス取得処理
                    bool isAlarm = true;
                    // isAlarm starts true and isStable false, so if Check leaves either unchanged
                    // the laser is treated as failing.
                    bool isStable = false;
                    this.DeviceBeamCombiner.Check(ch.LightSource.LightSourceIndex, ref isAlarm, ref isStable);
                    // The alarm is tested before stability, so a laser that is both alarmed and
                    // unstable reports the alarm.
                    if (isAlarm)
                    {
                        string msg = string.Format(Resources.EXEC_ActionItemCH_LaserAlarm, lightSource.Name);
                        RiseErrorException ex = new RiseErrorException(AlarmDefines.IMGLIB_COLORMERGEIMAGEALIGNPROC_P102, msg);
                        ex.MsgArgs = new string[] { lightSource.Name };
                        throw ex;
                    }

                    if (!isStable)
                    {
                        string msg = string.Format(Resources.EXEC_ActionItemCH_LaserUnstable, lightSource.Name);
                        RiseErrorException ex = new RiseErrorException(AlarmDefines.IMGLIB_COLORMERGEIMAGEALIGNPROC_P101, msg);
                        ex.MsgArgs = new string[] { lightSource.Name };
                        throw ex;
                    }

                    // レーザーパワー設定処理
                    if (lightSource.NDFilter != null)
                    {
                        // A laser with an ND filter gets its power through SetPos. If that fails,
                        // the stored Power is cleared to null before the exception is rethrown, so
                        // the model never keeps a power value the device may not have.
                        try
                        {
                            this.DeviceBeamCombiner.SetPos(ch.LightSource.LightSourceIndex, (float)ch.LightSource.Power);
                        }
                        catch (Exception ex)
                        {
                            this.BeamModel.Beams[ch.LightSource.LightSourceIndex].Power = null;
                            throw ex;
                        }
                    }
                    else
                    {
                        // NDフィルタ未設定のレーザはSetIntensityを使用してパワーを設定する
                        int laserType = this.beamModel.Beams[ch.LightSource.LightSourceIndex].LaserType;
                        // Without an ND filter, only legacy-type lasers get a device call through
                        // SetIntensity. Other lasers get no device call, but the line after this
                        // block still stores their requested power in the model.
                        if (this.deviceUtility.IsLegacyTypeLaser(laserType) == true)
                        {
                            try
                            {
                                this.DeviceBeamCombiner.SetIntensity(ch.LightSource.LightSourceIndex, (float)ch.LightSource.Power);
                            }
                            catch (Exception ex)
                            {
                                this.BeamModel.Beams[ch.LightSource.LightSourceIndex].Power = null;
                                throw ex;
                            }
                        }
                    }

                    // 状態退避
                    this.BeamModel.Beams[ch.LightSource.LightSourceIndex].Power = ch.LightSource.Power;
                }
            }

            // チャンネル変更
            this.ChannelModel.CurrentChannels = new List<Channel>();
            // The model and cursor lists are replaced with new empty lists on each Exec, so
            // afterwards they hold only this step's channels.
            this.FootPrintCursor.Cs = new List<int>();
            this.FootPrintCursor.CurrentChannels = new List<Channel>();
            foreach (var ch in acquisitionList)
            {
                // 1プロトコルは1フィルタホイールを前提としているため、行単位でまとめて選択する必要はない。
                // FWのポジションを変更する処理
                try
                {
                    // FilterWheelIndex and FilterWheelPosition are nullable, and .Value throws
                    // InvalidOperationException when either is unset. On any failure
                    // CurrentEmissionFilter is cleared, but channels added in earlier iterations
                    // stay recorded.
                    ActionItemFW.SetFWPos(this.deviceFW, this.deviceFWExtended, ch.Emission.FilterWheelIndex.Value, ch.Emission.FilterWheelPosition.Value);
                }
                catch (Exception ex)
                {
                    this.fwModel.CurrentEmissionFilter = null;
                    throw ex;
                }
                // The emission filter is recorded only after the wheel move succeeds.
                this.fwModel.CurrentEmissionFilter = ch.Emission.Target;

                // With several channels, CurrentChannel and C end up holding the last channel in
                // the list, while CurrentChannels and Cs hold all of them in order.
                this.ChannelModel.CurrentChannel = ch;

                this.ChannelModel.CurrentChannels.Add(ch);
                this.FootPrintCursor.C = ch.Number;              //FootPrintCursor.Cはバリデーション云々のためにCを指定しつつ複数のCを記録できるよう更新
                this.FootPrintCursor.Cs.Add(ch.Number);
                this.FootPrintCursor.CurrentChannel = ch;
                this.FootPrintCursor.CurrentChannels.Add(ch);
            }

            // キャプチャ前にシーケンスのオプション設定に従い、Zオフセットを設定する
            //FODモード時：Zオフセット補正を適用
            //TIモード時：Zオフセット補正を無効
            if (this.FootPrintCursor.ZMovementMatrix == null)
            {
                // When a Z movement matrix is present, the offset is left untouched.
                // ZStakingPriority takes the ZOffset of the first channel, ChannelPriority sets it
                // to 0, and any other mode keeps the previous value.
                switch (this.PriorityMode)
                {
                    case EPriorityMode.ZStakingPriority:
                        // First() throws InvalidOperationException if the channel list is empty.
                        ZPositionMotorWrap.CurrentChannelZOffset_um = acquisitionList.First().ZParameter.ZOffset;
                        break;
                    case EPriorityMode.ChannelPriority:
                        ZPositionMotorWrap.CurrentChannelZOffset_um = 0;
                        break;
                    default:
                        break;
                }
            }

            // The base Exec runs only after every device and model update above has succeeded.
            return base.Exec();
        }

        /// <summary>
        /// 取得するCH情報リストを取得
        /// </summary>
        /// <returns>取得CH情報リスト</returns>
        private List<Channel> GetAcquisitionChannelList(int index = 0)
        {
            // There are three sources, checked in order: the single channel, the enabled channels
            // of the current sub-item, and the acquisition setting.
            if (this.SingleChannel == null)
            {
                if (this.FootPrintCursor.CurrentMeasurementSettingSubItem != null)
                {
                    // Here index counts enabled channels only. For example, with channels enabled,
                    // disabled, enabled, index 1 selects the third channel. An index at or past
                    // the enabled count makes ToList()[index] throw ArgumentOutOfRangeException.
                    var acquisitionList = this.FootPrintCursor.CurrentMeasurementSettingSubItem.Channels.Where(c => c.IsEnabled);
                    return new List<Channel>() { acquisitionList.ToList()[index] };
                }
                else
                {
                    // リストの件数をチェックする
                    if (this.ChList.Count <= index)
                    {
                        // The index is checked against ChList's count, and that same index is then
                        // used on AcqSetting.AcquisitionList.
                        throw new ArgumentOutOfRangeException(Resources.EXEC_ActionItemCH_Exec);
                    }
                    // ChannelNumberList holds 1-based channel numbers. For example, [1, 3] yields
                    // ChList[0] and ChList[2], in that order, and a number of 0 or above
                    // ChList.Count throws.
                    return AcqSetting.AcquisitionList.ToList()[index].ChannelNumberList.Select(chIndex => this.ChList.ToList()[chIndex - 1]).ToList();
                }
            }
            else
            {
                // Any index is ignored, so every acquisition entry gets this one channel.
                return new List<Channel>() { this.singleChannel };
            }
        }

        /// <summary>
        /// 取得するCH情報リストを取得
        /// </summary>
        /// <returns>取得CH情報リスト</returns>
        public List<Channel> GetAcquisitionChannelList()
        {
            // This overload takes no index. It asks ImagingProtocolProvider for the first
            // acquisition channel on each filter wheel, using the same source priority as the
            // private overload. Exec does not call it.
            List<Channel> acquisitionList;
            if (this.SingleChannel == null)
            {
                if (this.FootPrintCursor.CurrentMeasurementSettingSubItem != null)
                {
                    // The sub-item's full channel list is passed, disabled channels included, and
                    // any filtering is left to the provider.
                    acquisitionList = ImagingProtocolProvider.GetFirstAcquisitionChannelEachFilterWheel(this.FootPrintCursor.CurrentMeasurementSettingSubItem.Channels);
                }
                else
                {
                    // ChList and AcqSetting go to the provider together, in contrast to the
                    // private overload, which indexes them itself.
                    acquisitionList = ImagingProtocolProvider.GetFirstAcquisitionChannelEachFilterWheel(this.ChList, this.AcqSetting);
                }
            }
            else
            {
                // A single channel gives a one-item list regardless of its filter wheel.
                acquisitionList = new List<Channel>() { this.singleChannel };
            }
            return acquisitionList;
        }
    }
}
