/*
 * Builds trees of hardware actions for the microscope: channel switching, objective revolver moves
 * and reads, Z moves, shutters, light sources, stage speed and loading, camera exposure and image
 * transfer, autofocus, soft focus and device initialization. Public Make methods put
 * ActionComposite containers together from private make builders, each of which wires one action
 * item to devices and models from the device manager. The trees are returned without being run.
 * Acquisition sequences nest a well loop, an area loop, a field loop, a channel pass and a Z loop,
 * and one WAFSiManage built over a flat list of well/area/field entries supplies their counts.
 * Several builders also write to the shared FootPrintCursor and to static properties of the field
 * AF action as they build, so the order of Make calls affects what those shared objects hold.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Welbetor.LS.ICM.ActionList.ActionComponents;
using Welbetor.LS.ICM.ActionList.ActionComponents.R104;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.R104;
using Welbetor.LS.ICM.Model.Primitive;
using Welbetor.LS.ICM.Model.ViewModels;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.ActionList.ActionListMaker
{
    /// <summary>
    /// Most values are copied into the action items when a Make method runs. Several delegates read
    /// this instance's properties again when the tree executes: the AF enable check, the AF start
    /// position and the AF search top limit.
    /// </summary>
    public class ActionListMaker
    {
        public enum ActionTypeOfSequence { CHFirstThenZ, ZFirstThenCH, Map }
        public enum ActionType { Channel, FieldPosition, ZPosition, Shutter, Revolver, CorrectionCollar, Camera }

        #region Field

        private IDeviceManageable measurementManager;
        /// <summary>
        /// Holds the same object as measurementManager when that object also implements the
        /// extended interface, and null otherwise. Builders therefore read it with the
        /// null-conditional operator and pass null for extended devices.
        /// </summary>
        private IExtendedDeviceManageable measurementManagerExtended;
        private Experiment experiment;
        /// <summary>
        /// All protocol reads go through this alias's Target, so each builder uses the protocol the
        /// alias points to at the moment it runs.
        /// </summary>
        private AliasObject<ProtocolProvider> measurementSettingAlias;
        private SettingProvider settingProvider;
        private AliasObject<Channel> currentChannelAlias;
        private MeasurementContextViewModel measurementContextViewModel;
        private EquipmentProvider equipmentProvider;
        #endregion

        #region public field
        public IDeviceManageable MeasurementManager { get { return measurementManager; } set { measurementManager = value; } }
        public IExtendedDeviceManageable MeasurementManagerExtended { get { return measurementManagerExtended; } set { measurementManagerExtended = value; } }
        public Experiment Experiment { get { return experiment; } set { experiment = value; } }

        public AliasObject<ProtocolProvider> MeasurementSettingAlias
        {
            get { return measurementSettingAlias; }
            set { measurementSettingAlias = value; }
        }

        /// <summary>
        /// Walks the alias on every access instead of caching. A builder that reads it several
        /// times sees one protocol only if the alias target is not swapped during the build.
        /// </summary>
        public ImagingProtocol ImagingProtocol
        {
            get { return MeasurementSettingAlias.Target.Imaging.Protocol; }
        }

        public SettingProvider SettingProvider
        {
            get { return settingProvider; }
            set { settingProvider = value; }
        }

        public AliasObject<Channel> CurrentChannelAlias
        {
            get { return currentChannelAlias; }
            set { currentChannelAlias = value; }
        }

        /// <summary>
        /// The constructor does not set this. Camera, transfer, soft-focus and field actions
        /// capture the value it holds when they are built, so it has to be assigned before any
        /// acquisition sequence is built.
        /// </summary>
        public ImageAcquisition ImageAquisition { get; set; }

        public MeasurementContextViewModel MeasurementContextViewModel
        {
            get { return measurementContextViewModel; }
            set { measurementContextViewModel = value; }
        }

        public EquipmentProvider EquipmentProvider
        {
            get { return equipmentProvider; }
            set { equipmentProvider = value; }
        }
        #endregion

        #region private field

        /// <summary>
        /// Reading this dereferences ImageAquisition.Deliverer at once. MakeActionItemFieldsBase
        /// reads it, so building a field action with a null ImageAquisition throws during the
        /// build, not later when the fields run.
        /// </summary>
        private Action WaitForNextFieldMeasurementPossible { get { return ImageAquisition.Deliverer.WaitForNextFieldMeasurementPossible; } }

        //撮影Action群を作る際には、必ずThis.CurrentAreaにAreaインスタンスを投入してからにすること
        public Area CurrentArea { get; set; }

        #endregion

        #region constructor

        /// <summary>
        /// Only stores its collaborators; no device is touched and no action is built until a Make
        /// method is called.
        /// </summary>
        public ActionListMaker(IDeviceManageable measurementManager,
                               AliasObject<ProtocolProvider> measurementSettingAlias,
                               Experiment experiment,
                               AliasObject<Channel> channelAlias,
                               SettingProvider settingProvider,
                               MeasurementContextViewModel measurementContextViewModel,
                               EquipmentProvider equipmentProvider)
        {
            this.Experiment = experiment;
            this.MeasurementManager = measurementManager;
            this.MeasurementSettingAlias = measurementSettingAlias;
            this.CurrentChannelAlias = channelAlias;
            this.MeasurementContextViewModel = measurementContextViewModel;
            // The cast yields null when the manager lacks the extended interface. Every later use
            // of the extended manager allows for that by using ?. or passing the null on.
            this.MeasurementManagerExtended = measurementManager as IExtendedDeviceManageable;
            this.CurrentChannelAlias = channelAlias;
            this.SettingProvider = settingProvider;
            this.EquipmentProvider = equipmentProvider;
        }
        #endregion

        #region making method

        /// <summary>
        /// CHの切り替えActionを作る
        /// </summary>
        /// <param name="newValue"></param>
        /// <returns></returns>
        public ActionComponent MakeChangeChannel(Channel newValue)
        {
            // The channel item gets the shared devices and models. Unlike the single-colour and
            // multi-colour builders, it leaves FootPrintCursor's channel fields alone, so a plain
            // channel change does not rewrite the cursor.
            var actSubitem = makeActionItemCH_base();
            actSubitem.SingleChannel = newValue;

            // Wrapping the single item in a composite gives the public builders one return shape,
            // so callers can run, nest or extend any result the same way.
            var actComposite = new ActionComposite();
            actComposite.Add(actSubitem);

            return actComposite;
        }

        /// <summary>
        /// 対物レンズの変更Actionを作る
        /// </summary>
        /// <param name="newValue"></param>
        /// <returns></returns>
        public ActionComponent MakeChangeObjectiveLens(ObjectiveLens newValue, bool temperatureControlUnitMounted, bool isAllowChangingModel = true, bool isAllowMovingZFirstPos = true)
        {
            var actSubitem = makeActionItemMSRevolver();
            // makeActionItemMSRevolver sets this flag to true by default; the caller's value
            // assigned here replaces that default.
            actSubitem.TemperatureControlUnitMounted = temperatureControlUnitMounted;
            actSubitem.ObjectiveLens = newValue;
            actSubitem.IsAllowMovingZFirstPos = isAllowMovingZFirstPos;
            actSubitem.IsAllowChangingModel = isAllowChangingModel;

            var actComposite = new ActionComposite();
            actComposite.Add(actSubitem);

            return actComposite;
        }

        /// <summary>
        /// 対物レンズの読み取りActionを作る
        /// </summary>
        /// <param name="ReturnsObtainedLens"></param>
        /// <returns></returns>
        public ActionComponent MakeReadObjectiveLens(Action<ObjectiveLens> ReturnsObtainedLens, bool temperatureControlUnitMounted)
        {
            // Built directly instead of through makeActionItemMSRevolver, so the read action gets
            // no Z motor and its temperature flag comes only from the argument.
            var actSubitem = new ActionItemMSRevolverRead();
            actSubitem.RevolverModel = MeasurementManager.MSRevolverModel;
            actSubitem.DeviceMSRevolver = MeasurementManager.DeviceMSRevolver;
            actSubitem.DeviceTempetature = MeasurementManager.DeviceTemperatureControl;
            actSubitem.TemperatureControlUnitMounted = temperatureControlUnitMounted;
            actSubitem.CurrentObjectiveLensObtained = ReturnsObtainedLens;
            // The highest position is the number of configured revolver options. For example, a
            // list of 4 options gives 4, while an empty list falls back to 6.
            actSubitem.MaxPostionNumber = (EquipmentProvider.Config.ObjectiveLensRevolverOptionList.Count > 0) ?
                                                       EquipmentProvider.Config.ObjectiveLensRevolverOptionList.Count : 6;

            var actComposite = new ActionComposite();
            actComposite.Add(actSubitem);
            // The lookup runs whenever the action calls it, so it sees the configuration at run
            // time. SingleOrDefault returns null for a position with no lens and throws when two
            // lenses claim the same position.
            actSubitem.GetObjectiveLensFromPosNumDelig = (lensPosNum) =>
            {
                return EquipmentProvider.Config.ObjectiveLenses.SingleOrDefault(_lens => _lens.RevolverPosition.HasValue && _lens.RevolverPosition.Value == lensPosNum);
            };

            return actComposite;
        }

        /// <summary>
        /// カメラのFPSの読み取りActionを作る
        /// </summary>
        /// <param name="ReturnsMaxFPS"></param>
        /// <returns></returns>
        public ActionComponent MakeReadCameraMaxFPS(Action<double> ReturnsMaxFPS, Channel ch)
        {
            // Uses a new SelectedChannelModel holding only ch instead of the manager's shared
            // selected-channel model, so the query names ch without going through the shared
            // selection.
            var actSubitem = new ActionItemCameraMaxFPSGetter() { ChannelModel = new SelectedChannelModel() { CurrentChannel = ch }, ImageAquisition = ImageAquisition, FPSObtained = ReturnsMaxFPS };

            var actComposite = new ActionComposite();
            actComposite.Add(actSubitem);

            return actComposite;
        }

        /// <summary>
        /// 水浸対物レンズへのアクションリストを作る
        /// </summary>
        /// <param name="newValue"></param>
        /// <returns></returns>
        public ActionComponent MakeChangeObjectiveLensToOilPos(ObjectiveLens newValue)
        {
            // Gets the revolver, its model and the Z motor. Unlike the revolver-change builder, it
            // receives no temperature control device and no temperature flag.
            var actSubitem = new ActionItemMSRevolverOilPos();
            actSubitem.ObjectiveLens = newValue;
            actSubitem.RevolverModel = MeasurementManager.MSRevolverModel;
            actSubitem.DeviceMSRevolver = MeasurementManager.DeviceMSRevolver;
            actSubitem.DeviceZMotor = MeasurementManager.DeviceZMotor;

            var actComposite = new ActionComposite();
            actComposite.Add(actSubitem);

            return actComposite;
        }

        /// <summary>
        /// XYステージの速度設定へのアクションリストを作る
        /// </summary>
        /// <returns></returns>
        public ActionComponent MakeXYStageSpeed(int speed)
        {
            var actSubitem = this.makeActionItemStageSpeed(speed);

            var actComposite = new ActionComposite();
            actComposite.Add(actSubitem);

            return actComposite;
        }

        /// <summary>
        /// Romチップ保存用のアクションリストを作る
        /// </summary>
        /// <returns></returns>
        public ActionComponent MakeSaveMemory(EMachineType machineType, ESaveMemoryMode saveMode, bool tempertureControlMounted)
        {
            // Each supported machine type adds one save action with its own set of devices. Any
            // other machine type returns an empty composite, and the CV1000 case ignores both
            // saveMode and the temperature flag.
            var actComposite = new ActionComposite();

            switch (machineType)
            {
                case EMachineType.CV1000:
                    actComposite.Add(this.makeActionItemSave());
                    break;
                case EMachineType.ICM:
                    actComposite.Add(this.makeActionItemICMRomSave(saveMode, tempertureControlMounted));
                    break;
                case EMachineType.CQ:
                    actComposite.Add(this.makeActionItemCQVRomSave(saveMode, tempertureControlMounted));
                    break;
            }

            return actComposite;
        }


        /// <summary>
        /// ステージロードへのアクションリストを作る
        /// </summary>
        ///<param name="isOpen"></param>
        /// <returns></returns>
        public ActionComponent MakeChangeLoad(bool isOpen, MeasurementContextViewModel measurementContextViewModel, EquipmentConfiguration equipmentConfiguration)
        {
            var actLoadSubitem = this.makeActionItemLoader();
            actLoadSubitem.IsOpen = isOpen;

            //Stage速度を設定
            var stageMode = this.MeasurementSettingAlias.Target.MeasurementProtocol.MeasurementTarget.EnvironmentSetting.XYStageControlParameter.MoveMode;
            // The speed item is added ahead of the loader item, so the protocol's stage move mode
            // is set before the load or unload travel starts.
            var actSpeedSubitem = this.makeActionItemStageSpeed(stageMode);

            var actComposite = new ActionComposite();
            actComposite.Add(actSpeedSubitem);
            actComposite.Add(actLoadSubitem);
            return actComposite;
        }

        /// <summary>
        /// 1Fieldのみの測定用アクションリストを作る
        /// </summary>
        /// <returns></returns>
        public ActionComponent MakeActionListOneField(Area oneFieldArea)
        {
            // Passes the protocol's current well to the two-argument overload, so every field
            // entry is tagged with that well.
            return MakeActionListOneField(this.ImagingProtocol.CurrentWell, oneFieldArea);
        }
        public ActionComponent MakeActionListOneField(Well well,Area oneFieldArea)
        {
            var actComposite = new ActionComposite();

            // The default isCheckSubItem of true attaches the protocol's current sub-item to every
            // field entry, so per-area or per-well overrides apply to this field.
            var actFields = this.MakeActionItemOneArea(well, oneFieldArea);
            //Wellを移動しないので転用
            var actXYStage = new ActionItemWell()
            {
                ZPosDownWhenWellMoving = MeasurementContextViewModel.AttachmentProvider.IsZposDownWhenWellMoving,
                DeviceXYStage = this.MeasurementManager.DeviceStage,
                StageModel = this.MeasurementManager.StageModel,
                DeviceZMotor = this.MeasurementManager.DeviceZMotor,
                GetCurrentWAFSi = actFields.WAFSiManage.GetCurrentFieldWAFSi,
                ObjectiveLens = MeasurementManager.MSRevolverModel.CurrentObjectiveLens,
                DeviceManager = MeasurementManager, ExtendedDeviceManager = MeasurementManagerExtended
            };

            // The well action comes before the fields action. Its GetCurrentWAFSi delegate is
            // bound to the fields' own WAFSiManage, so the stage first goes to the well of the
            // current entry and the fields action then moves within it.
            actComposite.Add(actXYStage);
            actComposite.Add(actFields);

            return actComposite;
        }

        public ActionComponent MakeActionListMoveArea(Well well, Area area)
        {
            var actComposite = new ActionComposite();

            // Passing false leaves every entry's sub-item null, so the area is visited with
            // protocol-wide settings instead of the current sub-item.
            var actFields = this.MakeActionItemOneArea(well, area, false);
            //Wellを移動しないので転用
            var actXYStage = new ActionItemWell()
            {
                ZPosDownWhenWellMoving = MeasurementContextViewModel.AttachmentProvider.IsZposDownWhenWellMoving,
                DeviceXYStage = this.MeasurementManager.DeviceStage,
                StageModel = this.MeasurementManager.StageModel,
                DeviceZMotor = this.MeasurementManager.DeviceZMotor,
                GetCurrentWAFSi = actFields.WAFSiManage.GetCurrentFieldWAFSi,
                ObjectiveLens = MeasurementManager.MSRevolverModel.CurrentObjectiveLens,
                DeviceManager = MeasurementManager, ExtendedDeviceManager = MeasurementManagerExtended
            };
            // Unlike the one-field list, this composite takes its index count from the same
            // manager's field-count delegate.
            actComposite.GetIndexCountDelegate = actFields.WAFSiManage.GetIndexFieldCount;

            actComposite.Add(actXYStage);
            actComposite.Add(actFields);

            return actComposite;
        }

        /// <summary>
        /// Builds one exposure cycle. Order matters: light on, exposure, light off, a wait set by
        /// the system parameter, then transfer. This keeps excitation only over the exposure and
        /// lets the light source settle before transfer.
        /// </summary>
        private void AddAcquisitionActions(ActionComponent actionComposite, bool doShutterManagement)
        {
            var actCameraParamChecker = this.makeActionItemCameraParamSetter();
            // Each call creates new instances. A composite that receives two cycles, such as the
            // snap channel pass with its plain and DPC cycles, never shares action objects between
            // them.
            var actCameraExposure = this.makeActionItemCameraExposure();
            var actImageTransfer = this.makeActionItemImageTransfer();

            //光源OFF後にこんどは転送によるディレイが必要であるため、光源OFF後にDelayを入れる。
            var delayAfterLightOff = this.makeActionItemDelay(this.SettingProvider.System.OtherSystemParameters.DelayAfterExciterPowerOff);

            //転送のDelayだと、撮影⇒光源OFF⇒転送という流れでDelay時間が余計に掛かって遅くなるためにDelayが必要。
            var delayAfterImageTransfer = this.makeActionItemDelay(0);

            //CSUROMチップ挿入
            var actPinholeRom = this.makeActionItemCSUDiskPos();
            // SetPos and PosFromCh are set while NewPinholeDisk stays unset. The initialization
            // and disk-position builders give an explicit disk instead.
            actPinholeRom.SetPos = true;
            actPinholeRom.PosFromCh = true;
            var actExitationOn = this.makeActionItemExciterPower();
            actExitationOn.IsOpen = true;
            // Both exciter items take the caller's shutter flag, so light-on and light-off either
            // both manage the shutter or neither does.
            actExitationOn.IsUseShutter = doShutterManagement;
            var actExitationOff = this.makeActionItemExciterPower();
            actExitationOff.IsOpen = false;
            actExitationOff.IsUseShutter = doShutterManagement;

            //Actionを挿入していく
            actionComposite.Add(actCameraParamChecker);
            // The disk item sits after the parameter check and before light-on, so the disk step
            // finishes before excitation starts.
            actionComposite.Add(actPinholeRom); //230615 210615ガルバノOFF(410,530,系)はこの関数で行っている
            actionComposite.Add(actExitationOn);
            actionComposite.Add(delayAfterImageTransfer);
            actionComposite.Add(actCameraExposure);
            // Light-off directly follows exposure. The configured light-off delay therefore falls
            // between light-off and transfer, not between exposure and light-off.
            actionComposite.Add(actExitationOff);
            actionComposite.Add(delayAfterLightOff);
            actionComposite.Add(actImageTransfer);
        }
        /// <summary>
        /// Wraps one full exposure cycle in the DPC composite, which also receives the Z motor, so
        /// the cycle is repeated under that composite's own control.
        /// </summary>
        private void AddAcquisitionActionsDPC(ActionComponent actionComposite, bool doShutterManagement)
        {
            // The receptor is its own composite, so the DPC wrapper owns one complete cycle and
            // the outer composite holds only the wrapper.
            var receptor = new ActionComposite();
            AddAcquisitionActions(receptor, doShutterManagement);
            var actCompositeDPC = new ActionCompositeDPC(
                this.MeasurementManager.ZMotorModel,
                this.MeasurementManager.DeviceZMotor,
                this.MeasurementContextViewModel.FootPrintCursor,
                receptor);
            
            actionComposite.Add(actCompositeDPC);
        }

        /// <summary>
        /// Builds the Z-priority tree. Outer to inner: well move (with optional well AF), area loop
        /// (optional area AF/SF), field loop (stage speed, field moves, optional field AF/SF),
        /// channel composite (channel, Z start, shutter open, Z loop, shutter close). Snap takes
        /// one slice at the computed Z instead of the Z loop.
        /// </summary>
        public ActionComposite MakeSequenceZFirstPriority(ERecordingMode recordingMode, bool isMultiColor, bool isSnap, SnapMode? snapModePara, Func<bool> isCancelledPending)
        {
            // In snap these remain null. The snap branches further down never add them to any
            // composite.
            ActionItemZRel actZmotorRel = null;
            ActionCompositeZSupressForZPriority actZFirstPriorityComposite = null;

            ActionCompositeZSupressBasic actCompositeZSuppressBasic = null;
            // Z stepping is only built when not in snap; in snap these stay null and the later
            // branches use only the snap Z move.
            if (!isSnap)
            {
                //第一優先がZのとき
                actZmotorRel = this.makeActionItemZRel();
                // Each Z loop iteration starts with this relative step, followed by one exposure
                // cycle. Both the slice count and the step height come from the protocol's Z
                // setting.
                actZmotorRel.NumberOfSlices = this.ImagingProtocol.ZSetting.Slices;
                actZmotorRel.Stepheight = ZPositionMotorWrap.GetStepHeight_pulse(this.ImagingProtocol.ZSetting);//Gets the step height in pulses.

                // Single colour: each slice takes one image of the selected channel, so the loop
                // runs Slices times with one exposure per step.
                if (!isMultiColor)
                {
                    // マルチカラーOFF．z毎にチャンネルを切り替えます
                    actCompositeZSuppressBasic = new ActionCompositeZSupressBasic()
                                               {
                                                   FootPrintCursor = this.MeasurementContextViewModel.FootPrintCursor,
                                                IsCancelledPending = isCancelledPending
                                               };

                    // The loop count equals Slices; e.g. 10 slices give 10 relative moves and 10
                    // exposure cycles.
                    actCompositeZSuppressBasic.IndexCount = ImagingProtocol.ZSetting.Slices;
                    actCompositeZSuppressBasic.Add(actZmotorRel);
                    this.AddAcquisitionActions(actCompositeZSuppressBasic, this.ImagingProtocol.ChannelList.DoShutterManagement);
                }
                else
                {
                    //マルチカラーON．Zスライス毎に、使用可能なChをすべて記録する
                    actZFirstPriorityComposite = new ActionCompositeZSupressForZPriority()
                                               {
                                                   FootPrintCursor = this.MeasurementContextViewModel.FootPrintCursor,
                                                IsCancelledPending = isCancelledPending
                                               };
                    // Only the multi-colour Z composite receives the shared selected-channel
                    // model; the single-colour one gets none.
                    actZFirstPriorityComposite.ChannelModel = MeasurementManager.SelectedChannelModel;

                    //indexの値設定(rev99, OperaLogger等で必要。)
                    actZFirstPriorityComposite.IndexCount = ImagingProtocol.ZSetting.Slices;

                    actZFirstPriorityComposite.Add(actZmotorRel);
                    this.AddAcquisitionActions(actZFirstPriorityComposite, this.ImagingProtocol.ChannelList.DoShutterManagement);
                }
            }

            // Choosing a builder also writes FootPrintCursor during the build. The single builder
            // sets the channel count to 1 and clears the channel lists. The multi builder sets the
            // count to the number of enabled channels.
            ActionItemCH actCHSub;
            //マルチカラーON,OFFにより生成するActionItemCHが異なる
            if (isMultiColor)
            {
                //マルチカラーON
                actCHSub = this.makeActionItemCH_Multi();
            }
            else
            {
                //マルチカラーOFF
                actCHSub = this.makeActionItemCH_Single();
            }
            //シャッター
            var actShutterOn = this.makeActionItemShutter();
            // Open and close are two separate instances from the same builder, and both are given
            // the current-channel alias.
            actShutterOn.IsOpen = true;

            var actShutterOff = this.makeActionItemShutter();
            actShutterOff.IsOpen = false;

            //2013/03/21 2314-366対応
            ActionComponent actZMoveToBottomOnTheCurrentField = null;
            if (!isSnap)
            {
                // Built only outside snap. In snap the channel pass uses the snap Z move built
                // below instead.
                actZMoveToBottomOnTheCurrentField = this.makeActionItemZMoveToBottomOnTheCurrentField();
            }

            ActionItemZMove actZmotorBasicSub = null;
            if (isSnap)
            {
                // snapModePara must be set when isSnap is true; a null value throws here.
                var snapMode = snapModePara.Value;
                actZmotorBasicSub = this.makeActionItemZMove(snapMode);
            }

            // Within one pass the children run in this order: channel switch, Z positioning,
            // shutter open, acquisition or Z loop, shutter close. The shutter is therefore open
            // only around image taking.
            var actCompositeChsupressZBasic = new ActionCompositeCHSupressBasic
                                            {
                                                FootPrintCursor = this.MeasurementContextViewModel.FootPrintCursor,
                                                IsMutiColor = isMultiColor,
                                                IsCancelledPending = isCancelledPending,
                                            };

            actCompositeChsupressZBasic.Add(actCHSub);
            if (isSnap)
            {
                actCompositeChsupressZBasic.Add(actZmotorBasicSub);
            }
            else
            {
                // Outside snap each channel pass starts from the bottom of the current field
                // before stepping up.
                actCompositeChsupressZBasic.Add(actZMoveToBottomOnTheCurrentField);
            }

            actCompositeChsupressZBasic.Add(actShutterOn);

            if (isSnap)
            {
                if (!isMultiColor)
                {
                    // Snap with one channel is a single image, so the channel loop runs once.
                    actCompositeChsupressZBasic.IndexCount = 1;
                    // Single-colour snap cycles pass false for shutter management, while
                    // multi-colour snap cycles pass true. The exciter items manage the shutter in
                    // snap only for multi-colour.
                    this.AddAcquisitionActions(actCompositeChsupressZBasic, false);
                    // In snap both a plain cycle and a DPC-wrapped cycle are added after one
                    // another.
                    this.AddAcquisitionActionsDPC(actCompositeChsupressZBasic, false);
                }
                else
                {
                    // Multi-colour runs the channel composite once per acquisition entry; e.g. 3
                    // entries give 3 passes.
                    actCompositeChsupressZBasic.IndexCount = actCHSub.AcqSetting.AcquisitionList.Count;
                    // ここでAddしているのは、AddAcquisitionActionsDPC内でのVM上での撮影パラメータ書き換え部分が機能しないためです。
                    // 本来の修正方法は、撮影パラメータの書き換えについて知っているのはActionItemCH(MultiColor)だけなので、
                    // AddAcquisitionActionsDPCの中にAcquisitionItemの取得と書き換えの機能を埋め込むことだと思います。
                    this.AddAcquisitionActions(actCompositeChsupressZBasic, true);
                    this.AddAcquisitionActionsDPC(actCompositeChsupressZBasic, true);
                }
            }
            else
            {
                // Outside snap the Z composite built at the top is nested here, between shutter
                // open and shutter close.
                if (!isMultiColor)
                {
                    //マルチカラーOFF用のIndex数設定
                    actCompositeChsupressZBasic.IndexCount = 1;

                    // Single colour outside snap nests the Z loop inside one channel pass.
                    actCompositeChsupressZBasic.Add(actCompositeZSuppressBasic);
                }
                else
                {
                    //マルチカラーON
                    actCompositeChsupressZBasic.IndexCount = actCHSub.AcqSetting.AcquisitionList.Count;

                    //チャンネル1～Nの場合
                    actCompositeChsupressZBasic.Add(actZFirstPriorityComposite);
                }
            }

            // Shutter close is the last child of the channel pass, after the Z loop or the snap
            // cycles.
            actCompositeChsupressZBasic.Add(actShutterOff);
            // Holds the protocol read at this point; the AF and SF helpers receive it as their
            // focus-setting source.
            var mesProt = this.ImagingProtocol;
            // True when AF cannot detect a peak for this container and objective; every AF step
            // below is skipped while it holds.
            var noObjectiveSetWithMultiContainer = !AFConditionProvider.IsAvailable(this.MeasurementContextViewModel.SelectedSampleContainer, this.MeasurementManager.MSRevolverModel.CurrentObjectiveLens);
            //AF検出不可の両条件成立
            ActionItemFields actFields = null;
            // Modes not listed here leave actFields null, and the next dereference throws, so only
            // these recording modes are supported.
            if (recordingMode == ERecordingMode.Rec)
            {
                //ICM, CV1100Record測定
                actFields = this.makeActionItemFieldsForRec();
            }
            else if (recordingMode == ERecordingMode.Snap || recordingMode == ERecordingMode.OnField_Z_Priority)
            {
                //Live,OnField-Zの場合
                actFields = this.makeActionItemOneArea(this.ImagingProtocol.OneArea);
            }
            else if (recordingMode == ERecordingMode.Map || recordingMode == ERecordingMode.CurrentArea)
            {
                // Map preview repeats the preview area over every well; single-area preview uses
                // only the current well.
                if (this.MeasurementContextViewModel.IsMultiWellMapMode)
                {
                    //マッププレビューの場合
                    actFields = MakeActionItemMultiWell(this.MeasurementContextViewModel.MeasurementPrevirewData.BroadRangePreviewArea);
                }
                else
                {
                    //1区画プレビューの場合
                    actFields = this.makeActionItemOneArea(this.MeasurementContextViewModel.MeasurementPrevirewData.BroadRangePreviewArea);
                }
            }
            else if (recordingMode == ERecordingMode.SampleSearch)
            {
                //サンプルサーチの場合
                actFields = this.makeActionItemOneArea(this.ImagingProtocol.CurrentArea);
            }

            // The field count, area count, well count and current-entry delegates below all come
            // from this one manager, so every loop level walks the same entry list.
            var wafsiManage = actFields.WAFSiManage;

            // Sets the footprint cursor's Z/channel matrix before the tree runs; in snap it
            // records one slice.
            AddZMovementMatrix(isMultiColor, isSnap, recordingMode);


            // Stage speed is set at the start of each field pass so the protocol's move mode
            // applies after any other speed change.
            var actStageSpeed = makeActionItemStageSpeed(this.MeasurementSettingAlias.Target.MeasurementProtocol.MeasurementTarget.EnvironmentSetting.XYStageControlParameter.MoveMode);
            // A field pass runs in this order: stage speed, field move, field AF and SF when
            // enabled, then the channel pass.
            var actCompositeFields = new ActionComposite() { IsCancelledPending = isCancelledPending };
            actCompositeFields.GetIndexCountDelegate = wafsiManage.GetIndexFieldCount;
            actCompositeFields.Add(actStageSpeed);

            actCompositeFields.Add(actFields);

            //FIELD間SF
            AddEveryFieldSoftFocusActionCoposite(wafsiManage, recordingMode, mesProt, noObjectiveSetWithMultiContainer, actCompositeFields, actCHSub.GetAcquisitionChannelList);

            // The channel pass is added after the AF and SF steps, so each field's focusing steps,
            // when present, finish before its images are taken.
            actCompositeFields.Add(actCompositeChsupressZBasic);


            //View領域
            var actCompositeArea = new ActionItemArea();
            var actCompositeFieldsFocus = new ActionComposite() { IsCancelledPending = isCancelledPending };
            // Area-level counting differs between record and preview modes.
            if (recordingMode == ERecordingMode.Rec)
            {
                //ICM, CV1100Record測定
                actCompositeFieldsFocus.GetIndexCountDelegate = wafsiManage.GetIndexAreaCountForRec;
            }
            else
            {
                actCompositeFieldsFocus.GetIndexCountDelegate = wafsiManage.GetIndexAreaCountForPreview;
            }
            // An area pass runs in this order: area item, optional centre-area move with AF and
            // SF, then the field loop.
            actCompositeFieldsFocus.Add(actCompositeArea);
            //AREA間ソフトフォーカス
            AddSoftFocusActionAreaComposite(recordingMode, mesProt, noObjectiveSetWithMultiContainer, wafsiManage, actCompositeFieldsFocus,
                actCHSub.GetAcquisitionChannelList);

            actCompositeFieldsFocus.Add(actCompositeFields);


            // ウェル
            var actCompositeXYstage = new ActionItemWell()
                                      {
                                          ZPosDownWhenWellMoving = MeasurementContextViewModel.AttachmentProvider.IsZposDownWhenWellMoving,
                                          DeviceXYStage = this.MeasurementManager.DeviceStage,
                                          StageModel = this.MeasurementManager.StageModel,
                                          DeviceZMotor = this.MeasurementManager.DeviceZMotor,
                                          GetCurrentWAFSi = wafsiManage.GetCurrentFieldWAFSi,
                                          ObjectiveLens = MeasurementManager.MSRevolverModel.CurrentObjectiveLens,
                                          DeviceManager = MeasurementManager, ExtendedDeviceManager = MeasurementManagerExtended
                                      };

            // The returned composite is the root, so the caller receives the whole well, area,
            // field, channel and Z nesting as one tree.
            var actComposite = new ActionComposite() { IsCancelledPending = isCancelledPending };
            // The outer composite loops once per well as counted by the WAFSi list.
            actComposite.GetIndexCountDelegate = wafsiManage.GetIndexWellCount;
            // A well pass runs in this order: move to the well, optional centre-well AF, then the
            // area loop.
            actComposite.Add(actCompositeXYstage);

            // 中心領域中心AF
            this.AddActionCenterWellMoveAF(recordingMode, noObjectiveSetWithMultiContainer, actComposite, mesProt, actCHSub.GetAcquisitionChannelList);

            actComposite.Add(actCompositeFieldsFocus);

            return actComposite;
        }

        /// <summary>
        /// ch優先で撮影するアクションリストを作る
        /// </summary>
        /// <returns></returns>
        public ActionComposite MakeSequenceCHFirstPriority(ERecordingMode recordingMode, Func<bool> isCancelledPending)
        {
            // Besides creating the item, the multi-colour builder sets the cursor's channel count
            // to the number of enabled channels.
            var actChSub = this.makeActionItemCH_Multi();

            // Receives the enabled channel list and the slice count directly, and gets no
            // IndexCount here. Its children are the channel item and one exposure cycle.
            var actCompositeZSuppress1st = new ActionCompositeZSupressForChFirstThenZ()
                                         {
                                             //選択されているCHたち
                                             EnabledChannels = actChSub.ChList,
                                             FootPrintCursor = this.MeasurementContextViewModel.FootPrintCursor,
                                             NumberOfSlices = this.ImagingProtocol.ZSetting.Slices,
                                             AcqSetting = this.ImagingProtocol.AcquisitionSetting
                                         };
            //フットプリント表示用
            actCompositeZSuppress1st.Add(actChSub);
            // Shutter management is forced on here regardless of the protocol's channel list
            // setting.
            this.AddAcquisitionActions(actCompositeZSuppress1st, true);

            //ActionItemZMOV1枚分のZ移動
            var actZMotor1stZstart = this.makeActionItemZRel();
            actZMotor1stZstart.NumberOfSlices = this.ImagingProtocol.ZSetting.Slices;
            actZMotor1stZstart.Stepheight = ZPositionMotorWrap.GetStepHeight_pulse(this.ImagingProtocol.ZSetting);//Gets the step height in pulses.

            var actCompositeZSuppressBasic = new ActionCompositeZSupressBasic()
                                           {
                                               FootPrintCursor = this.MeasurementContextViewModel.FootPrintCursor,
                                               IsCancelledPending = isCancelledPending
                                           };
            // The Z loop runs once per slice, each iteration holding a full channel pass.
            actCompositeZSuppressBasic.IndexCount = actZMotor1stZstart.NumberOfSlices;
            // In each Z iteration the relative step comes first, followed by the whole channel
            // composite.
            actCompositeZSuppressBasic.Add(actZMotor1stZstart);
            actCompositeZSuppressBasic.Add(actCompositeZSuppress1st);

            var mesProt = this.ImagingProtocol;

            var noObjectiveSetWithMultiContainer = !AFConditionProvider.IsAvailable(this.MeasurementContextViewModel.SelectedSampleContainer, this.MeasurementManager.MSRevolverModel.CurrentObjectiveLens);
            //AF検出不可の両条件成立
            ActionItemFields actMeasurementFields = null;
            // Only Rec, SampleSearch, Snap and OnField_Z_Priority have a branch here. Map and
            // CurrentArea, which the Z-first builder handles, have none.
            if (recordingMode == ERecordingMode.Rec)
            {
                //ICM, CV1100Record測定
                actMeasurementFields = this.makeActionItemFieldsForRec();
            }
            else if (recordingMode == ERecordingMode.SampleSearch)
            {
                //サンプルサーチの場合
                actMeasurementFields = this.makeActionItemOneArea(this.ImagingProtocol.CurrentArea);
            }
            else if (recordingMode == ERecordingMode.Snap || recordingMode == ERecordingMode.OnField_Z_Priority)
            {
                //Live,OnField-Zの場合
                actMeasurementFields = this.makeActionItemOneArea(this.ImagingProtocol.OneArea);
            }

            // As in the Z-first builder, every loop level below reads its counts and current entry
            // from this one manager.
            var wafsiManage = actMeasurementFields.WAFSiManage;

            // The matrix is always built as multi-colour and non-snap for this order.
            AddZMovementMatrix(true, false, recordingMode);

            //Stage速度を設定
            var actStageSpeed = makeActionItemStageSpeed(this.MeasurementSettingAlias.Target.MeasurementProtocol.MeasurementTarget.EnvironmentSetting.XYStageControlParameter.MoveMode);

            //ここから撮影開始
            var actMoveToBottomOnTheCurrentField = makeActionItemZMoveToBottomOnTheCurrentField();

            var actCompositeFields = new ActionComposite() { IsCancelledPending = isCancelledPending };
            actCompositeFields.GetIndexCountDelegate = wafsiManage.GetIndexFieldCount;
            actCompositeFields.Add(actStageSpeed);
            actCompositeFields.Add(actMeasurementFields);

            AddEveryFieldSoftFocusActionCoposite(wafsiManage, recordingMode, mesProt, noObjectiveSetWithMultiContainer, actCompositeFields, actChSub.GetAcquisitionChannelList);


            // The Z bottom move runs once per field before the Z loop, after any field AF/SF.
            actCompositeFields.Add(actMoveToBottomOnTheCurrentField);
            actCompositeFields.Add(actCompositeZSuppressBasic);


            //View領域
            var actCompositeArea = new ActionItemArea();
            var actCompositeFieldsFocus = new ActionComposite() { IsCancelledPending = isCancelledPending };
            if (recordingMode == ERecordingMode.Rec)
            {
                //ICM, CV1100Record測定
                actCompositeFieldsFocus.GetIndexCountDelegate = wafsiManage.GetIndexAreaCountForRec;
            }
            else
            {
                actCompositeFieldsFocus.GetIndexCountDelegate = wafsiManage.GetIndexAreaCountForPreview;
            }
            actCompositeFieldsFocus.Add(actCompositeArea);

            AddSoftFocusActionAreaComposite(recordingMode, mesProt, noObjectiveSetWithMultiContainer, wafsiManage, actCompositeFieldsFocus,
                actChSub.GetAcquisitionChannelList);
            actCompositeFieldsFocus.Add(actCompositeFields);

            // ウェル
            var actCompositeXYstage = new ActionItemWell()
                                      {
                                          ZPosDownWhenWellMoving = MeasurementContextViewModel.AttachmentProvider.IsZposDownWhenWellMoving,
                                          DeviceXYStage = this.MeasurementManager.DeviceStage,
                                          StageModel = this.MeasurementManager.StageModel,
                                          DeviceZMotor = this.MeasurementManager.DeviceZMotor,
                                          GetCurrentWAFSi = wafsiManage.GetCurrentFieldWAFSi,
                                          ObjectiveLens = MeasurementManager.MSRevolverModel.CurrentObjectiveLens,
                                          DeviceManager = MeasurementManager, ExtendedDeviceManager = MeasurementManagerExtended
                                      };

            var actComposite = new ActionComposite() { IsCancelledPending = isCancelledPending };
            actComposite.GetIndexCountDelegate = wafsiManage.GetIndexWellCount;
            actComposite.Add(actCompositeXYstage);

            // Centre-well AF, when its conditions hold, sits between the well move and the area
            // loop, as in the Z-first builder.
            this.AddActionCenterWellMoveAF(recordingMode, noObjectiveSetWithMultiContainer, actComposite, mesProt, actChSub.GetAcquisitionChannelList);

            actComposite.Add(actCompositeFieldsFocus);

            return actComposite;
        }

        private bool IsEnableEveryFieldSoftFocus(ERecordingMode recordingMode, FocusSetting focusSetting)
        {
            // EveryField and CenterArea are two values of the same location field, so at most one
            // of these two soft-focus checks is true for a given focus setting.
            return IsEnableSoftFocus(recordingMode, focusSetting) &&
                   focusSetting.SFParameter.SFFocusLocation == FocusLocationType.EveryField;
        }
        private bool IsEnableCenterAreaSoftFocus(ERecordingMode recordingMode, FocusSetting focusSetting)
        {
            return IsEnableSoftFocus(recordingMode, focusSetting) &&
                   focusSetting.SFParameter.SFFocusLocation == FocusLocationType.CenterArea;
        }
        /// <summary>
        /// Soft focus needs a record or sample-search mode, an AF unit, and the protocol flag; any
        /// other mode returns false.
        /// </summary>
        private bool IsEnableSoftFocus(ERecordingMode recordingMode, FocusSetting focusSetting)
        {
            if (recordingMode == ERecordingMode.Rec ||
                recordingMode == ERecordingMode.SampleSearch)
            {
                // Record, SampleSearch
                if (this.EquipmentProvider.OptionUnits.IsAutoFocusUnit)
                {
                    return focusSetting.IsSoftFocusEnabled;
                }
            }

            return false;
        }
        /// <summary>
        /// 2016-537: FIELD間SF
        /// </summary>
        private void AddEveryFieldSoftFocusActionCoposite(WAFSiManage wafsiManage, ERecordingMode recordingMode,
                                                       ImagingProtocol mes, bool canNotDetectAFPeek,
                                                       ActionComposite actionCompositeFields,
                                                       Func<List<Channel>> getAcquisitionChannelListFunc)
        {
            // Record, SampleSearch以外では常に、Record, SampleSearchではFIELD間AF設定時のみ
            bool isEveryFieldAFRequiring = !(recordingMode == ERecordingMode.Rec ||
                                             recordingMode == ERecordingMode.SampleSearch) ||
                                           (mes.FocusSetting.AFFocusLocation == FocusLocationType.EveryField);

            // Field AF needs all of these: an AF unit, no skip request from the view model, a
            // detectable peak, and the mode test above. For example, Snap with an AF unit and a
            // peak runs field AF on every field, while Rec runs it only when AF is set to every
            // field.
            if (this.EquipmentProvider.OptionUnits.IsAutoFocusUnit &&
                !this.MeasurementContextViewModel.SkipsAutoFocus &&
                !canNotDetectAFPeek &&
                isEveryFieldAFRequiring)
            {
                // These are static properties, so the value set here applies to every instance of
                // the field AF action, and later builders overwrite them.
                ActionItemAutoFocusCurrentField.IsPreferCache = ImagingProtocol.FocusSetting.GetPreferCacheParameter();
                // Backlash after AF retry is on only for field AF; area and well AF set it off.
                ActionItemAutoFocusCurrentField.IsBackRushAfterAFRetry = true;
                // Both flag arguments are true. The last argument turns on the image-AF parts of
                // the prepare step only when every-field soft focus is also enabled.
                var actAFCurrentField = MakeActionItemAutoFocusCurrentField(true, true,
                                                                            getAcquisitionChannelListFunc,
                                                                            IsEnableEveryFieldSoftFocus(recordingMode, mes.FocusSetting));
                actionCompositeFields.Add(actAFCurrentField);
            }

            // Soft focus is added independently of the AF condition, so it is still appended when
            // the AF step was left out, for example while the view model asks to skip AF.
            if (IsEnableEveryFieldSoftFocus(recordingMode, mes.FocusSetting))
            {
                var comSF = this.MakeSequenceSoftFocus(wafsiManage, FocusLocationType.EveryField);
                actionCompositeFields.Add(comSF);
            }
        }
        /// <summary>
        /// 2016-537: AREA間SF
        /// </summary>
        private void AddSoftFocusActionAreaComposite(ERecordingMode recordingMode, ImagingProtocol mes,
                                                       bool canNotDetectAFPeek , WAFSiManage wafsiManage, ActionComposite actionCompositeArea,
                                                       Func<List<Channel>> getAcquisitionChannelListFunc)
        {
            // Outside Rec and SampleSearch this helper adds nothing, so preview and snap modes get
            // no area-level move or focusing.
            if (recordingMode == ERecordingMode.Rec ||
                recordingMode == ERecordingMode.SampleSearch)
            {
                // Record, SampleSearch
                bool doObjectiveAF =
                    EquipmentProvider.OptionUnits.IsAutoFocusUnit &&
                    !MeasurementContextViewModel.SkipsAutoFocus &&
                    !canNotDetectAFPeek &&
                    mes.FocusSetting.AFFocusLocation == FocusLocationType.CenterArea;
                // Centre-area soft focus alone is enough to add the centre move, so area-level
                // soft focus is always preceded by that move.
                bool isCenterAreaSoftFocus = IsEnableCenterAreaSoftFocus(recordingMode, mes.FocusSetting);
                // The area step moves to the centre area when either area AF or centre-area SF is
                // needed.
                if (doObjectiveAF ||
                    isCenterAreaSoftFocus)
                {
                    //Area間AF中心領域位置に移動
                    var actCenterAreaMove = new ActionItemCenterAreaMove()
                                            {
                                                WAFSiManage = wafsiManage,
                                                GetCenterFieldWAFSi = wafsiManage.GetCenterFieldWAFSi,
                                                FootPrintCursor = this.MeasurementContextViewModel.FootPrintCursor,
                                                StageModel = MeasurementManager.StageModel,
                                                DeviceStage = MeasurementManager.DeviceStage,
                                                MSRevolverModel = this.measurementManager.MSRevolverModel,
                                                ExtendedDeviceManager = this.measurementManagerExtended,
                                                MeasurementContextViewModel = this.measurementContextViewModel,
                                            };
                    // The centre move is the first focusing child of the area pass, added ahead of
                    // both AF and SF.
                    actionCompositeArea.Add(actCenterAreaMove);
                    // AF after the centre move also runs when AF is set to every field, so each
                    // area starts focused at its centre.
                    if (doObjectiveAF ||
                        mes.FocusSetting.AFFocusLocation == FocusLocationType.EveryField)
                    {
                        ActionItemAutoFocusCurrentField.IsPreferCache = ImagingProtocol.FocusSetting.GetPreferCacheParameter();
                        ActionItemAutoFocusCurrentField.IsBackRushAfterAFRetry = false;
                        // The image-AF flag here uses the general soft-focus check, not the
                        // centre-area one, so it is on whenever soft focus is enabled at any
                        // location.
                        var actAFCurrentField = MakeActionItemAutoFocusCurrentField(true, true,
                                                                                     getAcquisitionChannelListFunc,
                                                                                     IsEnableSoftFocus(recordingMode, mes.FocusSetting));
                        actionCompositeArea.Add(actAFCurrentField);
                    }
                    if (isCenterAreaSoftFocus)
                    {
                        // When AF and SF both run at area level, SF is added after AF.
                        var comSF = this.MakeSequenceSoftFocus(wafsiManage, FocusLocationType.CenterArea);
                        actionCompositeArea.Add(comSF);
                    }
                }
            }
        }
        /// <summary>
        /// 2016-537: WELL間AF
        /// </summary>
        private void AddActionCenterWellMoveAF(
            ERecordingMode recordingMode, bool canNotDetectAFPeek,
            ActionComposite actionCompositeWell,
            ImagingProtocol mes, Func<List<Channel>> getAcquisitionChannelListFunc)
        {
            // Well-centre AF runs for map preview when an AF unit is present and a peak can be
            // detected, or for record modes set to every-well AF. The record branch does not check
            // the AF unit or the peak flag.
            if (((recordingMode == ERecordingMode.Map || recordingMode == ERecordingMode.CurrentArea) && this.MeasurementContextViewModel.IsMultiWellMapMode && this.EquipmentProvider.OptionUnits.IsAutoFocusUnit && !canNotDetectAFPeek) ||
                ((recordingMode == ERecordingMode.Rec) &&
                 mes.FocusSetting.AFFocusLocation == FocusLocationType.CenterWell))
            {
                // The move is added to the well composite before the AF composite, so AF runs
                // after the stage reaches the well centre.
                var actCenterWellMove = new ActionItemCenterWellMove()
                {
                    DeviceStage = MeasurementManager.DeviceStage,
                    StageModel = MeasurementManager.StageModel,
                };
                // Well-level AF never uses the cached result.
                ActionItemAutoFocusCurrentField.IsPreferCache = false;
                ActionItemAutoFocusCurrentField.IsBackRushAfterAFRetry = false;
                // As at area level, the prepare step's image-AF flag follows the general
                // soft-focus check.
                var actAFCurrentField = MakeActionItemAutoFocusCurrentField(true, true,
                                                                            getAcquisitionChannelListFunc,
                                                                            IsEnableSoftFocus(recordingMode, mes.FocusSetting));
                actionCompositeWell.Add(actCenterWellMove);
                actionCompositeWell.Add(actAFCurrentField);
            }
        }
        /// <summary>
        /// リニアSFモード
        /// </summary>
        /// <param name="zRange"></param>
        /// <returns></returns>
        private ActionComposite MakeSequenceSF(ZSetting zRange)
        {
            // Serves as the soft-focus action's sequence factory. The slice count and step height
            // come from the zRange argument, not from the protocol.
            var actZmotorRel = this.makeActionItemZRel();
            actZmotorRel.NumberOfSlices = zRange.Slices;
            actZmotorRel.Stepheight = ZPositionMotorWrap.GetStepHeight_pulse(zRange);//Gets the step height in pulses.

            var actCompositeZSuppressSF = new ActionComposite();
            actCompositeZSuppressSF.IndexCount = actZmotorRel.NumberOfSlices;
            actCompositeZSuppressSF.Add(actZmotorRel);
            // The inner loop is one relative step plus one exposure cycle per slice. Shutter
            // management follows the protocol's channel list.
            this.AddAcquisitionActions(actCompositeZSuppressSF, this.ImagingProtocol.ChannelList.DoShutterManagement);

            var actCH = this.makeActionItemCH_Single_SF();

            //シャッター
            var actShutterOn = this.makeActionItemShutter();
            actShutterOn.IsOpen = true;
            var actShutterOff = this.makeActionItemShutter();
            actShutterOff.IsOpen = false;

            // InitActionItemZMove gives the bottom move the protocol's ZSetting, while the step
            // count and height above come from zRange.
            var actMoveToBottomOnTheCurrentField = makeActionItemZMoveToBottomOnTheCurrentField();

            var actCompositeCHSupressZSF = new ActionComposite();
            // A single pass is enough, since soft focus uses only one channel.
            actCompositeCHSupressZSF.IndexCount = 1;

            // The order is channel, bottom move, shutter open, Z loop, shutter close, the same as
            // a single-colour acquisition pass.
            actCompositeCHSupressZSF.Add(actCH);
            actCompositeCHSupressZSF.Add(actMoveToBottomOnTheCurrentField);
            actCompositeCHSupressZSF.Add(actShutterOn);
            actCompositeCHSupressZSF.Add(actCompositeZSuppressSF);
            actCompositeCHSupressZSF.Add(actShutterOff);

            return actCompositeCHSupressZSF;
        }
        /// <summary>
        /// AF start is Z0 minus the start offset; when 1.5 times the sample thickness exceeds that
        /// offset, the larger maximum offset is used. E.g. thickness 2 mm gives 3 mm; with offset
        /// 2.5 mm the max offset applies.
        /// </summary>
        private int GetAfStartingPosPulse()
        {
            var z0 = this.MeasurementContextViewModel.GetZ0PosMOrg();
            // The start is a millimetre value below Z0. For example, Z0 at 10 mm with a 1 mm
            // offset gives 9 mm before the thickness check.
            Position afStart = new Position { Milli = z0.Milli - this.SettingProvider.System.ZPositions.AfStartOffset };
            //1.5 times the sample thickness exceeds afstartoffset, use maxoffset
            if (this.MeasurementContextViewModel.Source.SelectedSampleContainer.SampleThickness_mm * 1.5m > this.SettingProvider.System.ZPositions.AfStartOffset)
            {
                afStart.Milli = z0.Milli - this.SettingProvider.System.ZPositions.MaxAfStartOffset;
            }
            // Converted to pulses with the Z motor resolution. The method is passed as a delegate,
            // so Z0 and the sample thickness are read each time it is called.
            return afStart.GetPulse(this.EquipmentProvider.Config.MotorsSpecification.ZMotorResolution);
        }

        /// <summary>
        /// マニュアルフォーカス位置が色のFocusを測定するアクションリストを作る
        /// </summary>
        /// <returns></returns>
        public ActionComposite MakeActionItemAutoFocusCurrentField(bool passesIfInitializedField, bool isCheckFilterWheel, Func<List<Channel>> getAcquisitionChannelListFunc, bool isCheckImageAF)
        {
            Action<bool, decimal?, decimal?, AFPeaks> afSuccessed = delegate(bool successed, decimal? afRes, decimal? glassThick, AFPeaks afRes2)
            {
                //ここはAFをギャラリーで使用しない時にのみ実行されるアクションなので処理は空に
            };
            // This overload passes false for measureWithGlassThick, so the AF action built from it
            // does not measure glass thickness.
            return MakeActionItemAutoFocusCurrentField(passesIfInitializedField, afSuccessed, false, isCheckFilterWheel, getAcquisitionChannelListFunc, isCheckImageAF);
        }
        /// <summary>
        /// マニュアルフォーカス位置が色のFocusを測定するアクションリストを作る
        /// </summary>
        /// <returns></returns>
        public ActionComposite MakeActionItemAutoFocusCurrentField(bool passesIfInitializedField, Action<bool, decimal?, decimal?, AFPeaks> afSuccessed, bool measureWithGlassThick, bool isCheckFilterWheel, Func<List<Channel>> getAcquisitionChannelListFunc, bool isCheckImageAF)
        {

            // The invalid check reads two view-model flags that HasAutoFocusDone below resets. A
            // change of objective or container is therefore reported until the next AF completes.
            var actAFPrepare = new ActionItemAutoFocusPrepare()
            {
                DeviceAF = MeasurementManager.DeviceAF,
                DeviceZMotor = MeasurementManager.DeviceZMotor,
                HasAFParamInvalid = () => this.MeasurementContextViewModel.HasAFObjectiveLensChanged || this.MeasurementContextViewModel.HasAFSampleContainerConditionChanged,
                MSRevolverModel = MeasurementManager.MSRevolverModel,
                StageModel = MeasurementManager.StageModel,
                MeasurementContext = this.MeasurementContextViewModel.Source,
                EquipmentProvider = this.EquipmentProvider,
                SettingProvider = this.SettingProvider,
            };
            // Without the filter-wheel check FWParameter stays unset. With it, the image-AF
            // members are filled in only when isCheckImageAF is also true.
            if (isCheckFilterWheel)
            {
                actAFPrepare.FWParameter = new ActionItemAutoFocusPrepare.AutoFocusFWParameter()
                                               {
                                                   DeviceFW = this.MeasurementManager.DeviceFW,
                                                   DeviceFWExtended = this.MeasurementManagerExtended?.DeviceFWExtended,
                                                   GetAcquisitionChannelListFunc = getAcquisitionChannelListFunc
                                               };
                if (isCheckImageAF)
                {
                    actAFPrepare.FWParameter.MeasurementContextViewModel = this.MeasurementContextViewModel;
                    actAFPrepare.FWParameter.ImagingProtocol = this.ImagingProtocol;
                    actAFPrepare.FWParameter.IsExecImageAFFunc = ActionItemSoftFocus.IsExecImageAF;
                    actAFPrepare.FWParameter.GetImageAFChannelFunc = GetSoftFocusChannel;
                }
            }

            // The top limit is read from the view model and converted to pulses each time the
            // delegate runs, not once at build time.
            Func<int> getAfSerchTopLimit_pulseDeleg = () => this.MeasurementContextViewModel.GetAfSerchTopLimitMOrg().GetPulse(this.EquipmentProvider.Config.MotorsSpecification.ZMotorResolution);

            var actAFCurrentField = new ActionItemAutoFocusCurrentField()
            {
                PassesIfInitializedField = passesIfInitializedField,
                DeviceAF = MeasurementManager.DeviceAF,
                DeviceZMotor = MeasurementManager.DeviceZMotor,
                DeviceStage = MeasurementManager.DeviceStage,
                MSRevolverModel = MeasurementManager.MSRevolverModel,
                StageModel = MeasurementManager.StageModel,
                MeasurementContextViewModel = this.MeasurementContextViewModel,
                AutoFocusRetry = this.SettingProvider.System.AutoFocusRetryParameter,
                FootPrintCursor = this.MeasurementContextViewModel.FootPrintCursor,
                GetAfSerchTopLimit_pulseDeleg = getAfSerchTopLimit_pulseDeleg,
                GetAfStartingPos_pulseDeleg = this.GetAfStartingPosPulse,
                XYBackDistance_pulse = this.SettingProvider.System.BacklashSetting.XYBackDistance,
                DoXYBacklash = this.SettingProvider.System.BacklashSetting.DoXYBacklash,
                AfEndMinusOffsetFromWD = new Position { Milli = this.SettingProvider.System.ZPositions.AfEndMinusOffsetFromWD },
                EquipmentConfiguration = this.EquipmentProvider.Config,
                HasAutoFocusDone = (successed, afResult_mm, glassThick_mm, afRes) =>
                {
                    // Both flags are cleared whether AF succeeded or not, since successed is only
                    // passed on to the caller's callback.
                    this.MeasurementContextViewModel.HasAFObjectiveLensChanged = false;
                    this.MeasurementContextViewModel.HasAFSampleContainerConditionChanged = false;
                    afSuccessed(successed, afResult_mm, glassThick_mm, afRes);
                },
                MeasureWithGlassThick = measureWithGlassThick,
                FocusSetting = this.ImagingProtocol.FocusSetting,
                ExtendedDeviceManager = this.MeasurementManagerExtended,
                IsSpeedOnPriority = this.SettingProvider.User.WaterImmersionLensParameter.IsSpeedOnPriority
            };

            // Only the AF device and Z motor are set here; its enable flag is written later by the
            // check attached to the prepare step.
            var actAFPostProcess = new ActionItemAutoFocusPostprocess()
            {
                DeviceAF = this.MeasurementManager.DeviceAF,
                DeviceZMotor = this.MeasurementManager.DeviceZMotor,
            };

            // The enable check stores its result in the post-process step so post-processing runs
            // only when AF actually ran with the shutter open and AF enabled.
            actAFPrepare.IsAFExecEnabled =
                () =>
                {
                    actAFPostProcess.IsAFExecEnabled =
                        actAFCurrentField.IsAFExecEnabledShutterOpen()
                        && this.ImagingProtocol.FocusSetting.IsUseAF;
                    return actAFPostProcess.IsAFExecEnabled;
                };

            // Prepare, AF and post-process are children of one composite, in that order.
            var actComposite = new ActionComposite();
            actComposite.Add(actAFPrepare);
            actComposite.Add(actAFCurrentField);
            actComposite.Add(actAFPostProcess);


            return actComposite;
        }

        /// <summary>
        /// ガラス厚さ測定用アクション
        /// </summary>
        public ActionComposite MakeActionItemMeasureCoverGlassThickness(Well well, Area area, Action<decimal> getResult)
        {

            // Reads the configuration through the equipmentProvider field, which holds the same
            // object as the EquipmentProvider property.
            var act = new ActionItemMeasureCoverGlassThickness
            {
                StageModel = this.MeasurementManager.StageModel,
                DeviceZMotor = this.MeasurementManager.DeviceZMotor,
                DeviceAF = this.MeasurementManager.DeviceAF,
                EquipmentConfiguration = this.equipmentProvider.Config,
                MeasurementContext = this.MeasurementContextViewModel.Source,
                HasMeasureCGThicknessDone = getResult,
                DeviceFW = this.MeasurementManager.DeviceFW,
                DeviceFWExtended = this.MeasurementManagerExtended?.DeviceFWExtended
            };

            var actComposite = new ActionComposite();
            // The field move is prepended only when both well and area are given; otherwise
            // thickness is measured where the stage already is.
            if (well != null && area != null)
            {
                // The prepended list contains the well move and the field moves, with the
                // protocol's current sub-item attached to each entry.
                var actFields = this.MakeActionListOneField(well, area);
                actComposite.Add(actFields);
            }

            actComposite.Add(act);
            return actComposite;
        }

        /// <summary>
        /// サンプルサーチ用のアクションリストを作る
        /// </summary>
        /// <param name="oneFieldArea"></param>
        /// <param name="findZRange"></param>
        /// <returns></returns>
        public ActionComposite MakeSequenceSampleSearch(Area oneFieldArea, ZSetting findZRange)
        {
            var zStack = this.ImagingProtocol.ZSetting;

            // Sample search reuses the single-colour on-field Z sequence; oneFieldArea and
            // findZRange are not used.
            var actCompositeZPriorityCHSupress = MakeSequenceZFirstPriority(ERecordingMode.OnField_Z_Priority, false, false, null, null);

            // Disk position is read first so the run starts from the actual disk state.
            actCompositeZPriorityCHSupress.Insert(0, new ActionItemCSUDiskPos
            {
                ChannelModel = MeasurementManager.SelectedChannelModel,
                DeviceDiskRefuge = MeasurementManagerExtended?.DeviceDiskRefuge,
                GetPos = true
            });

            // The disk read is inserted at index 0, ahead of the well composite, after the whole
            // Z-first tree has been built. That tree was built with a null cancellation delegate,
            // so its composites receive null for IsCancelledPending.
            return actCompositeZPriorityCHSupress;
        }

        /// <summary>
        /// 指定されたAF条件でソフトフォーカスアクション
        /// </summary>
        public ActionComposite MakeSequenceSoftFocus(WAFSiManage wafsiManage, FocusLocationType focusLocation)
        {
            var composite = new ActionComposite();
            // The cursor is read once, so the same instance supplies both FootPrintCursor and the
            // choice of Z range below.
            var footpc = this.MeasurementContextViewModel.FootPrintCursor;
            // Passing MakeSequenceSF as a delegate lets the soft-focus action build its Z stack
            // while it runs. The range given here is the cursor's current sub-item range when one
            // is set, and the protocol's Z setting otherwise.
            var action = new ActionItemSoftFocus()
            {
                MakeSequenceSFFunc = this.MakeSequenceSF,
                ImageAcquistion = this.ImageAquisition,
                MeasurementContextViewModel = this.MeasurementContextViewModel,
                MeasurementPreviewData = this.MeasurementContextViewModel.MeasurementPrevirewData,
                MeasurementSetting = this.ImagingProtocol,
                SystemSetting = this.SettingProvider.System,
                EquipmentProvider = this.EquipmentProvider,
                SFParameter = this.ImagingProtocol.FocusSetting.SFParameter,
                StageModel = this.MeasurementManager.StageModel,
                FootPrintCursor = footpc,
                GetCurrentWAFSi = wafsiManage.GetCurrentFieldWAFSi,
                MeasureFocusZRange = (footpc.CurrentMeasurementSettingSubItem == null) ?
                                    this.ImagingProtocol.ZSetting : footpc.CurrentMeasurementSettingSubItem.ZSetting,
                IsEveryField = focusLocation == FocusLocationType.EveryField,
                SoftFocusMethod = this.SettingProvider.CompatibleCV1000.SoftFocusMethod.Value,
                IsSoftFocusRunEveryTimepoint = this.ImagingProtocol.FocusSetting.IsSoftFocusRunEveryTimepoint
            };
            composite.Add(action);
            return composite;
        }

        public ActionComposite MakeSequenceSelfDiagnosisForMapImage(Area area)
        {
            var actComposite = new ActionComposite();

            // Visits the area's fields with the current well and sub-item, then moves Z to the
            // field bottom. No channel, shutter or exposure items are added.
            var actFields = makeActionItemOneArea(area);
            var actZMoveToBottomOnTheCurrentField = makeActionItemZMoveToBottomOnTheCurrentField();

            actComposite.Add(actFields);
            actComposite.Add(actZMoveToBottomOnTheCurrentField);
            return actComposite;
        }

        /// <summary>
        /// CO2設定User/管理者パネルテスト用のアクションリストを作る
        /// </summary>
        /// <returns></returns>
        public ActionComponent MakeSetCO2Gasflow(int gasFlow, float concentration)
        {
            // Gas flow and concentration are stored on the item, whose device is the stage
            // incubator.
            var actCO2Subitem = this.makeActionItemCO2();
            actCO2Subitem.GasFlow = gasFlow;
            actCO2Subitem.Concentration = concentration;

            var actComposite = new ActionComposite();
            actComposite.Add(actCO2Subitem);

            return actComposite;
        }

        /// <summary>
        /// デバイス初期化で実行の流れを作る
        /// </summary>
        /// <returns></returns>
        public ActionComponent MakeInitializeDevice(EquipmentProvider equipmentProvider, bool temperatureControlUnitMounted, bool isEnteringResumeConnection)
        {
            // The list runs lens detection first, then stage and lens ROM setup (skipped on
            // reconnect), the CV1000 temperature start, light and CSU setup, and finally the stage
            // check.
            var actSubitemInits = new ActionComposite();

            // この処理はデビュー初期化と再接続初期化で共通
            // 再接続時にはレボルバとステージの不用意な移動を避けるためスキップしています
            actSubitemInits.Add(this.makeActionItemAutoDetectionLens(equipmentProvider.Config));
            // On reconnect, stage and lens ROM initialization are skipped to avoid moving the
            // revolver or stage unexpectedly; lens auto-detection still runs.
            if (!isEnteringResumeConnection)
            {
                // Stage initialization is placed ahead of the lens ROM step.
                var stageInitialize = this.makeActionItemStage();
                actSubitemInits.Add(stageInitialize); //初期化完了後、ICM1100の場合In位置へ。
                var romLensInitialize = this.makeActionItemRomLnes(equipmentProvider.Config);
                actSubitemInits.Add(romLensInitialize);
            }

            if (equipmentProvider.MachineType == EMachineType.CV1000)
            {
                // The temperature start is added only for CV1000 with the unit mounted; other
                // machines get no temperature step here.
                if (temperatureControlUnitMounted)
                {
                    var getTemprature = this.makeActionItemTemperature();
                    getTemprature.IsStart = true;

                    actSubitemInits.Add(getTemprature);
                }
            }
            // The reconnect flag is passed on and becomes the CSU item's wait-for-speed-change
            // setting.
            actSubitemInits.Add(this.MakeSetLightSourceAndCsuDeviceUsingImagingProtocol(equipmentProvider, isEnteringResumeConnection));

            // Laser settings are read and applied while the list is being built, not when it runs;
            // a missing laser shows a modal message box at that point.
            foreach (var lightsource in equipmentProvider.Config.LightSourceList)
            {
                // レーザーの場合はレーザーに関するパラメータを取得する
                if (lightsource is Laser)
                {
                    var lightindex = lightsource.LightSourceIndex;
                    var lasertype = MeasurementManager.DeviceUtility.GetLaserType(lightindex);
                    // The detected laser type is written into the beam model entry with the same
                    // index, during the build.
                    MeasurementManager.BeamModel.Beams[lightindex].LaserType = lasertype;

                    if (MeasurementManager.DeviceUtility.IsLaserNone(lasertype))
                    {
                        var message = "Light source #" + lightindex + " is not exists. Check EquipmentConfiguration.xml";
                        FrameWorkService.Provider.Current.WriteLog(new OperationLog { Information = message });
                        MessageBox.Show(message, "Equipment Configuration Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else if(!MeasurementManager.DeviceUtility.IsLegacyTypeLaser(lasertype))
                    {
                        // Non-legacy lasers are set to power level 2 during build.
                        MeasurementManager.DeviceBeam.SetPower(lightindex, 2);
                    }
                }
            }

            //初期化時のウェル位置ずれ防止 2020/08/13 22:52
            actSubitemInits.Add(this.makeActionItemStageCheck());
            // The stage check is the last step, after light source and CSU setup.
            return actSubitemInits;
        }

        /// <summary>
        /// レーザーおよびBFからの光を出力し、CSUの設定を行うアクションを作る
        /// </summary>
        /// <param name="equipmentProvider"></param>
        /// <param name="isEnteringResumeConnection"></param>
        /// <returns></returns>
        public ActionComponent MakeSetLightSourceAndCsuDeviceUsingImagingProtocol(EquipmentProvider equipmentProvider, bool isEnteringResumeConnection = false)
        {
            var lightCsuSubitems = new ActionComposite();

            var iniLightsource = this.makeActionItemLightSourceInitializer();
            iniLightsource.IsStart = true;
            // Laser enhancement handling is turned on for CQ-series machines and off for all
            // others.
            iniLightsource.HasLaserEnhancement = EnumExtendMethod.IsCQSeries(equipmentProvider.Config.MachineType);
            // Replaces the light source list that the builder filled from this instance's provider
            // with the list of the provider passed in.
            iniLightsource.LightSourceList = equipmentProvider.Config.LightSourceList;

            lightCsuSubitems.Add(iniLightsource);
            if (equipmentProvider.MachineType == EMachineType.CV1000)
            {
                // Light source index 3 is the one started for CV1000.
                var actExPower = MakeExcitationStart(ImagingProtocol.ChannelList, 3, true);

                // For CV1000 the excitation start follows the initializer directly. It is an empty
                // composite when no protocol channel uses light source 3.
                lightCsuSubitems.Add(actExPower);
                // The disk position is set only when the selector unit is present and the protocol
                // names a disk.
                if (equipmentProvider.OptionUnits.IsPinholeDiskSelecterUnit &&
                    this.ImagingProtocol.PinholeDiskSetting.PinholeDisk != null)
                {
                    var actPinholePos = this.makeActionItemCSUDiskPos();
                    actPinholePos.NewPinholeDisk = this.ImagingProtocol.PinholeDiskSetting.PinholeDisk;
                    lightCsuSubitems.Add(actPinholePos);
                }
            }
            var actCsu = this.makeActionItemCSUMS(isEnteringResumeConnection);
            // The disk speed comes from the protocol's pinhole setting, and the CSU item follows
            // the light source steps.
            actCsu.DiskSpeed = this.ImagingProtocol.PinholeDiskSetting.Speed;
            lightCsuSubitems.Add(actCsu);

            if (EnumExtendMethod.IsCQSeries(equipmentProvider.Config.MachineType))
            {
                var actLaserEnhan = this.makeActionItemLaserEnhancement();
                actLaserEnhan.DoLaserEnhancement = this.ImagingProtocol.ChannelList.DoLaserEnhancement;
                lightCsuSubitems.Add(actLaserEnhan);
            }

            return lightCsuSubitems;
        }

        /// <summary>
        /// ビームコンバイナーとBFのShutter OpenとPower Onを実行するアクションを作る
        /// </summary>
        /// <returns></returns>
        public ActionComponent MakeExcitationStart(List<Channel> channels, int laserChannel, bool start)
        {
            var actSubitemBb = new ActionComposite();
            // A null channel list returns an empty composite.
            if (channels != null)
            {
                foreach (var ch in channels)
                {
                    // Only the first channel using the given light source is handled; the loop
                    // stops there even if its type is neither laser nor lamp.
                    if (ch.LightSource.LightSourceIndex == laserChannel && ch.LightSource.Target != null)
                    {
                        // The exact runtime type is compared, so a subclass of Laser or Lamp
                        // matches neither branch.
                        if (ch.LightSource.Target.GetType() == typeof(Laser))
                        {
                            //キセノン,Diode選定
                            var actBeamBombinerSub = makeActionItemBeamCombiner();
                            // Takes the caller's start flag, so the same builder produces both
                            // start and stop actions.
                            actBeamBombinerSub.IsStart = start;
                            actBeamBombinerSub.LaserChannel = laserChannel;
                            actSubitemBb.Add(actBeamBombinerSub);
                            break;
                        }
                        else if (ch.LightSource.Target.GetType() == typeof(Lamp))
                        {
                            //BrightfieldLamp
                            var actBfLampSub = makeActionItemBrightField();
                            actBfLampSub.IsStart = start;
                            actSubitemBb.Add(actBfLampSub);
                            break;
                        }
                        break;
                    }
                }
            }

            return actSubitemBb;
        }


        /// <summary>
        /// ビームコンバイナーのShutter Closeを実行するアクションを作る 211103
        /// </summary>
        /// <param name="channels"></param>
        /// <param name="laserChannel"></param>
        /// <returns></returns>
        public ActionComponent MakeShutterClose(List<Channel> channels, int laserChannel)
        {
            var actSubitemBb = new ActionComposite();
            // A null list, or no channel using the given light source, returns an empty composite.
            if (channels != null)
            {
                foreach (var ch in channels)
                {
                    // Only the first channel using the given light source is examined. A match
                    // that is not a Laser ends the loop without adding anything.
                    if (ch.LightSource.LightSourceIndex == laserChannel)
                    {
                        // No null check on the light source target here, unlike
                        // MakeExcitationStart.
                        if (ch.LightSource.Target.GetType() == typeof(Laser))
                        {
                            var actBeamBombinerSub = makeActionItemShutter();
                            // The alias is cleared so the shutter acts on the given channel
                            // instead of the current-channel alias.
                            actBeamBombinerSub.CurrentChannelAlias = null;
                            actBeamBombinerSub.ChangeChannel = ch;
                            actBeamBombinerSub.IsOpen = false;
                            actSubitemBb.Add(actBeamBombinerSub);
                            break;
                        }
                        break;
                    }
                }
            }

            return actSubitemBb;
        }

        /// <summary>
        /// CSUのディスク位置確認用のアクションリストを作る
        /// </summary>
        /// <param name="newValue"></param>
        /// <returns></returns>
        public ActionComponent MakeActionListCSUDiskPos(PinholeDisk newValue)
        {
            var actComposite = new ActionComposite();

            // Unlike the acquisition cycle's disk item, this one is given an explicit target disk.
            var actSubitem = this.makeActionItemCSUDiskPos();
            actSubitem.NewPinholeDisk = newValue;
            actComposite.Add(actSubitem);

            return actComposite;
        }

        /// <summary>
        /// CSUのディスクスピード設定確認用のアクションリストを作る
        /// </summary>
        /// <returns></returns>
        public ActionComponent MakeActionListCSUSpeed(int speed_rpm)
        {
            var actComposite = new ActionComposite();

            // Uses the builder's default of not waiting for the speed change.
            var actSubitem = this.makeActionItemCSUMS();
            actSubitem.DiskSpeed = speed_rpm;
            actComposite.Add(actSubitem);

            return actComposite;
        }

        /// <summary>
        /// レーザーエンハンスメントON/OFFのアクションリストを作る
        /// </summary>
        /// <returns></returns>
        public ActionComponent MakeActionListLaserEnhancement(bool doLaserEnhancement)
        {
            var actComposite = new ActionComposite();

            var actSubitem = this.makeActionItemLaserEnhancement();
            actSubitem.DoLaserEnhancement = doLaserEnhancement;
            actComposite.Add(actSubitem);

            return actComposite;
        }

        /// <summary>
        /// Temperature/ポンプON/OFFのアクションリストを作る
        /// </summary>
        /// <returns></returns>
        public ActionComponent MakeActionListTemperature(bool isStart)
        {
            var actComposite = new ActionComposite();

            var actSubitem = this.makeActionItemTemperature();
            actSubitem.IsStart = isStart;
            actComposite.Add(actSubitem);

            return actComposite;
        }

        public ActionItemPredictAutoFocus MakeActionItemPreAutoFocus()
        {
            // Reads the protocol through MeasurementProtocol rather than the Imaging path that the
            // ImagingProtocol property follows.
            var mProt = this.MeasurementSettingAlias.Target.MeasurementProtocol;

            // Experiment.CurrentMeasurement must be set, because the log folder path is combined
            // from its recording items folder at build time. CreateMoveAreaAction and
            // CreateAutoFucusAction receive this instance's own builders, so the predictive AF
            // action can build area moves and AF steps while it runs.
            return new ActionItemPredictAutoFocus()
            {
                PythonSetting = this.SettingProvider.System.PythonSetting,
                OutputDataFolder = Path.Combine(this.Experiment.CurrentMeasurement.RecordingItemsFolderName, "Log"),
                FootPrintCursor = this.MeasurementContextViewModel.FootPrintCursor,
                StageModel = this.MeasurementManager.StageModel,
                MeasurementTarget = mProt.MeasurementTarget,
                FocusSetting = mProt.ImagingProtocol.FocusSetting,
                PredictionAFSetting = this.SettingProvider.System.PredictionAFSetting,
                MeasurementWells = mProt.ImagingProtocol.Wells,
                IsAutoFocusEnabled = mProt.ImagingProtocol.FocusSetting.IsAutoFocusEnabled,

                CreateMoveAreaAction = MakeActionListMoveArea,
                CreateAutoFucusAction = MakeActionItemAutoFocusCurrentField,

                ChList = mProt.ImagingProtocol.ChannelList,
                AcqSetting = mProt.ImagingProtocol.AcquisitionSetting,
                IsDebugTargetImagingRunAF = this.measurementContextViewModel.SettingProvider.User.DebugParameter.HasDebugMenuShow
            };
        }
        #endregion

        #region ビルダーメソッド
        /// <summary>
        /// All channel builders start here. The item gets the shared channel, beam and filter-wheel
        /// models, the light and filter devices, the cursor, the acquisition object and the
        /// protocol's priority mode.
        /// </summary>
        private ActionItemCH makeActionItemCH_base()
        {
            var actSubitem = new ActionItemCH();
            actSubitem.ChannelModel = MeasurementManager.SelectedChannelModel;
            actSubitem.BeamModel = MeasurementManager.BeamModel;
            actSubitem.FwModel = MeasurementManager.FilterWheelModel;
            actSubitem.DeviceBeamCombiner = MeasurementManager.DeviceBeam;
            actSubitem.DeviceBF = MeasurementManager.DeviceBF;
            actSubitem.DeviceFW = MeasurementManager.DeviceFW;
            // Null when the manager lacks the extended interface.
            actSubitem.DeviceFWExtended = MeasurementManagerExtended?.DeviceFWExtended;
            actSubitem.DeviceUtility = MeasurementManager.DeviceUtility;

            actSubitem.FootPrintCursor = this.MeasurementContextViewModel.FootPrintCursor;
            actSubitem.ImageAquisition = this.ImageAquisition;
            actSubitem.PriorityMode = MeasurementSettingAlias.Target.Imaging.Protocol.ImagingOption.PriorityMode;

            return actSubitem;
        }
        private ActionItemCH makeActionItemCH_Single()
        {
            var actSubitem = makeActionItemCH_base();
            // Uses the alias's selected channel as read at build time.
            actSubitem.SingleChannel = MeasurementSettingAlias.Target.Imaging.SelectedChannel;

            // Single-channel mode resets the cursor to one channel and clears the multi-channel
            // lists.
            MeasurementContextViewModel.FootPrintCursor.C_Count = 1;
            MeasurementContextViewModel.FootPrintCursor.CurrentChannel =
                MeasurementSettingAlias.Target.Imaging.SelectedChannel;
            // C is set to the channel's Number, so the cursor's channel index matches the channel
            // number, not a list position.
            MeasurementContextViewModel.FootPrintCursor.C = MeasurementSettingAlias.Target.Imaging.SelectedChannel.Number;
            MeasurementContextViewModel.FootPrintCursor.CurrentChannels?.Clear();
            MeasurementContextViewModel.FootPrintCursor.Cs?.Clear();

            // Both the item and the shared cursor receive the protocol's acquisition setting.
            actSubitem.AcqSetting = ImagingProtocol.AcquisitionSetting;
            actSubitem.FootPrintCursor.AcqSetting = ImagingProtocol.AcquisitionSetting;

            return actSubitem;
        }
        private ActionItemCH makeActionItemCH_Multi()
        {
            var actSubitem = makeActionItemCH_base();
            actSubitem.ChList = ImagingProtocol.EnabledChannels;
            actSubitem.AcqSetting = ImagingProtocol.AcquisitionSetting;
            // The item's cursor is the view model's cursor assigned in the base builder, so this
            // write changes the shared cursor.
            actSubitem.FootPrintCursor.AcqSetting = ImagingProtocol.AcquisitionSetting;

            // The cursor channel count follows the enabled channel list.
            MeasurementContextViewModel.FootPrintCursor.C_Count = actSubitem.ChList.Count;

            return actSubitem;
        }
        private ActionItemCH makeActionItemCH_Single_SF()
        {
            var actSubitem = makeActionItemCH_base();
            // A clone is changed so the soft-focus camera and light settings do not alter the
            // protocol's channel.
            var channel = (Channel)GetSoftFocusChannel(this.ImagingProtocol).Clone();
            // The clone is enabled and set to take every Z slice, whatever state the protocol's
            // channel is in.
            channel.IsEnabled = true;
            channel.ZParameter.ZStackMode = EChannelZStackMode.All;

            // Reads the SF parameters from the app-wide current experiment, not from this
            // instance's protocol.
            var pr = GetSFMethodParameter(channel, Model.Models.AppModel.CurrentInstance.Experiment.CurrentImagingProtocol.FocusSetting.SFParameter
                    , EquipmentProvider.MachineType);

            // Binning, gain, power and exposure are replaced with the soft-focus values for this
            // channel's method.
            channel.CameraSetting.Binning = pr.Binning;
            channel.CameraSetting.Gain = pr.Gain;
            channel.LightSource.Power = pr.Power;
            channel.LightSource.Exposure = pr.Exposure;

            actSubitem.SingleChannel = channel;
            return actSubitem;
        }

        /// <summary>
        /// ソフトフォーカスで取得するための設定値から、使用するチャンネルを取得する。
        /// </summary>
        /// <param name="imagingProtocol"></param>
        /// <returns></returns>
        public static Channel GetSoftFocusChannel(ImagingProtocol imagingProtocol)
        {
            Channel ch = null;
            foreach (Channel c in imagingProtocol.ChannelList)
            {
                // The first channel whose Number equals the soft-focus target number is chosen.
                if (c.Number == imagingProtocol.FocusSetting.SFParameter.TargetCh)
                {
                    ch = c;
                    break;
                }
            }

            // With no channel matching the target number, the first channel is used; an empty
            // channel list throws.
            if (ch == null)
            {
                ch = imagingProtocol.ChannelList.First();
            }

            return ch;
        }
        public static AcquisitionMethodParameter GetSFMethodParameter(Channel sfCh, SFParameter sfParameter, EMachineType machineType)
        {
            // SingleOrDefault throws when two entries share the channel's method, and returns null
            // when none does.
            AcquisitionMethodParameter pr = sfParameter.SingleOrDefault(p => p.Method == sfCh.Method.AsBase());
            if (pr == null)
            {
                //起こりえない。もし無かったら0点取得
                var binnings = sfCh.CameraSetting.Camera.IProperty.AvailableBinnings;
                // Falls back to the machine's defaults for the channel's method; First throws if
                // the defaults have none.
                pr = (EnumExtendMethod.IsCQSeries(machineType) ? SFParameter.GenDefault_ICM(binnings) : SFParameter.GenDefault_CV1000()).Where(p => p.Method == sfCh.Method.AsBase()).First();
            }

            return pr;
        }
        private ActionItemZMoveToBottomOnTheCurrentField makeActionItemZMoveToBottomOnTheCurrentField()
        {
            var act = new ActionItemZMoveToBottomOnTheCurrentField();
            InitActionItemZMove(act);
            return act;
        }
        private ActionItemZMove makeActionItemZMove(SnapMode snapMode)
        {
            // The current sub-item's Z range takes precedence over the protocol's.
            var mesSubItem = this.ImagingProtocol.GetCurrentSubItem();
            var zRange = mesSubItem != null ? mesSubItem.ZSetting : this.ImagingProtocol.ZSetting;
            // Snap Z is a relative offset in µm from the snap mode and the current sub-item's Z
            // range when present.
            decimal zRel = SnapModeEnumExtendMethod.GetZRelFromSnapMode(snapMode, zRange);

            var act = new ActionItemZMove();
            act.ZPos = new ZPosition { Value_um = zRel }; ;
            InitActionItemZMove(act);
            return act;
        }
        private void InitActionItemZMove(IActionItemZMove actionItem)
        {
            // Shared by the bottom move and the snap move. Both get Z backlash control and
            // distance from the system settings, and the protocol's Z setting.
            actionItem.ZMotorModel = MeasurementManager.ZMotorModel;
            actionItem.DeviceZMotor = MeasurementManager.DeviceZMotor;
            actionItem.StageModel = MeasurementManager.StageModel;
            actionItem.FootPrintCursor = this.MeasurementContextViewModel.FootPrintCursor;
            actionItem.DoZBackLashControl = this.SettingProvider.System.BacklashSetting.DoZBacklash;
            actionItem.ZBackDistance_pulse = this.SettingProvider.System.BacklashSetting.ZBackDistance;
            actionItem.ZSetting = ImagingProtocol.ZSetting;
        }
        private ActionItemZRel makeActionItemZRel()
        {
            // Only the motor, its model and the cursor are set; callers must set NumberOfSlices
            // and Stepheight.
            var actSubitem = new ActionItemZRel();
            actSubitem.ZMotorModel = MeasurementManager.ZMotorModel;
            actSubitem.DeviceZMotor = MeasurementManager.DeviceZMotor;
            actSubitem.FootPrintCursor = this.MeasurementContextViewModel.FootPrintCursor;
            return actSubitem;
        }
        private ActionItemShutter makeActionItemShutter()
        {
            var actSubitem = new ActionItemShutter();
            // Bound to the current-channel alias. MakeShutterClose clears this and gives an
            // explicit channel instead.
            actSubitem.CurrentChannelAlias = this.CurrentChannelAlias;
            actSubitem.BeamModel = MeasurementManager.BeamModel;
            actSubitem.DeviceBeamCombiner = MeasurementManager.DeviceBeam;
            actSubitem.DeviceBF = MeasurementManager.DeviceBF;
            return actSubitem;
        }
        private ActionItemExciterPower makeActionItemExciterPower()
        {
            var actSubitem = new ActionItemExciterPower();
            actSubitem.BeamModel = MeasurementManager.BeamModel;
            actSubitem.DeviceBeamCombiner = MeasurementManager.DeviceBeam;
            actSubitem.DeviceBF = MeasurementManager.DeviceBF;
            actSubitem.DeviceUtility = MeasurementManager.DeviceUtility;
            // Given the shared selected-channel model rather than the channel alias that the
            // shutter item uses.
            actSubitem.ChannelModel = MeasurementManager.SelectedChannelModel;
            return actSubitem;
        }
        private ActionItemExciterIntensity makeActionItemExciterIntensity()
        {
            var actSubitem = new ActionItemExciterIntensity();
            actSubitem.CurrentChannelAlias = this.CurrentChannelAlias;
            actSubitem.BeamModel = MeasurementManager.BeamModel;
            actSubitem.DeviceBeamCombiner = MeasurementManager.DeviceBeam;
            actSubitem.DeviceBF = MeasurementManager.DeviceBF;
            actSubitem.ChannelModel = MeasurementManager.SelectedChannelModel;
            return actSubitem;
        }
        private ActionItemMSRevolver makeActionItemMSRevolver()
        {
            var actSubitem = new ActionItemMSRevolver();
            actSubitem.RevolverModel = MeasurementManager.MSRevolverModel;
            actSubitem.DeviceMSRevolver = MeasurementManager.DeviceMSRevolver;
            actSubitem.DeviceZMotor = MeasurementManager.DeviceZMotor;
            actSubitem.DeviceTempetature = MeasurementManager.DeviceTemperatureControl;
            // Temperature control is assumed mounted by default; callers overwrite it.
            actSubitem.TemperatureControlUnitMounted = true;
            return actSubitem;
        }
        private ActionItemCSUDiskPos makeActionItemCSUDiskPos()
        {
            return new ActionItemCSUDiskPos()
            {
                ChannelModel = MeasurementManager.SelectedChannelModel,
                DeviceDiskRefuge = this.MeasurementManagerExtended?.DeviceDiskRefuge,
            };
        }
        private ActionItemCSUMS makeActionItemCSUMS(bool isWaitSpeedChange = false)
        {
            // IsWaitSpeedChange defaults to false; only the initialization path passes true, on
            // reconnect.
            return new ActionItemCSUMS
            {
                PinholeDiskModel = MeasurementManager.PinholeDiskModel,
                DeviceCSU = MeasurementManager.DeviceCSU,
                IsWaitSpeedChange = isWaitSpeedChange,
            };
        }
        private ActionItemICMLaserEnhancement makeActionItemLaserEnhancement()
        {
            var actSubitem = new ActionItemICMLaserEnhancement();
            actSubitem.DeviceBeam = MeasurementManager.DeviceBeam;
            return actSubitem;
        }
        private ActionItemLightSourceInitializer makeActionItemLightSourceInitializer()
        {
            // LightSourceList comes from this instance's provider.
            // MakeSetLightSourceAndCsuDeviceUsingImagingProtocol overwrites it with its argument's
            // list.
            return new ActionItemLightSourceInitializer()
            {
                DeviceBeam = this.MeasurementManager.DeviceBeam,
                DeviceBF = this.MeasurementManager.DeviceBF,
                DeviceUtility = this.MeasurementManager.DeviceUtility,
                LightSourceList = this.EquipmentProvider.Config.LightSourceList,
            };
        }
        private ActionItemLoader makeActionItemLoader()
        {
            var actSubitem = new ActionItemLoader();
            actSubitem.StageModel = MeasurementManager.StageModel;
            actSubitem.DeviceSampleLoader = MeasurementManager.DeviceSampleLoader;
            return actSubitem;
        }
        private ActionItemCO2 makeActionItemCO2()
        {
            var actSubitem = new ActionItemCO2();
            actSubitem.DeviceStageIncubator = MeasurementManager.DeviceStageIncubator;
            return actSubitem;
        }
        private ActionItemTemperature makeActionItemTemperature()
        {
            var actSubitem = new ActionItemTemperature();
            actSubitem.DeviceTemperature = MeasurementManager.DeviceTemperatureControl;
            return actSubitem;
        }
        private ActionItemBeamCombiner makeActionItemBeamCombiner()
        {
            var actSubitem = new ActionItemBeamCombiner();
            actSubitem.DeviceBeam = MeasurementManager.DeviceBeam;
            return actSubitem;
        }
        private ActionItemBrightField makeActionItemBrightField()
        {
            var actSubitem = new ActionItemBrightField();
            actSubitem.DeviceBF = MeasurementManager.DeviceBF;
            return actSubitem;
        }

        //2020/08/13 22:52 ウェル位置ずれ防止
        private ActionItemStageCheck makeActionItemStageCheck()
        {
            // The Z motor is passed only when the equipment has handling; otherwise the stage
            // check gets null for it.
            return new ActionItemStageCheck()
            {
                DeviceStage = this.measurementManager.DeviceStage,
                ZMotor = this.EquipmentProvider.HasHandling ? this.measurementManager.DeviceZMotor : null,
                DeviceUtility = this.measurementManager.DeviceUtility,
            };
        }

        private ActionItemStage makeActionItemStage()
        {
            return new ActionItemStage() { DeviceUtility = this.measurementManager.DeviceUtility };
        }
        private ActionItemStageSpeed makeActionItemStageSpeed(int speed)
        {
            return new ActionItemStageSpeed() { DeviceStage = this.measurementManager.DeviceStage, Speed = speed };
        }
        private ActionItemICMRomSave makeActionItemICMRomSave(ESaveMemoryMode saveMode, bool tempertureControlMounted)
        {
            // Uses the manager's second temperature device. The CQ variant below uses the extended
            // heater and extended revolver instead, both of which are null without the extended
            // manager.
            return new ActionItemICMRomSave()
            {
                DeviceStage = this.MeasurementManager.DeviceStage,
                DeviceTemperature = this.MeasurementManager.DeviceTemperatureControl2,
                DeviceUtility = this.MeasurementManager.DeviceUtility,
                Mode = saveMode,
                TemperatureControlMounted = tempertureControlMounted
            };
        }
        private ActionItemCQVRomSave makeActionItemCQVRomSave(ESaveMemoryMode saveMode, bool tempertureControlMounted)
        {
            return new ActionItemCQVRomSave()
            {
                DeviceStage = this.MeasurementManager.DeviceStage,
                DeviceTemperature = this.MeasurementManagerExtended?.DeviceTemperatureControlHeater,
                DeviceMSRevolver = MeasurementManagerExtended?.DeviceMSRevolverExtended,
                DeviceUtility = this.MeasurementManager.DeviceUtility,
                Mode = saveMode,
                TemperatureControlMounted = tempertureControlMounted
            };
        }
        private ActionItemRomSave makeActionItemSave()
        {
            return new ActionItemRomSave() { DeviceUtility = MeasurementManager.DeviceUtility };
        }
        private ActionItemAutoDetectionLens makeActionItemAutoDetectionLens(EquipmentConfiguration equipmentConfiguration)
        {
            // Whether dummy serial devices are used is taken from the user debug parameters at
            // build time.
            return new ActionItemAutoDetectionLens()
            {
                UseDummySerialDevices = this.measurementContextViewModel.SettingProvider.User.DebugParameter.UseDummySerialDevices,
                DeviceUtility = this.measurementManager.DeviceUtility,
                EquipmentConfiguration = equipmentConfiguration,
                MeasurementManagerExtended = MeasurementManagerExtended
            };
        }
        private ActionItemRomLens makeActionItemRomLnes(EquipmentConfiguration equipmentConfiguration)
        {
            // The ROM lens item receives the extended revolver, which is null without the extended
            // manager, and the Z positions from the system settings.
            return new ActionItemRomLens()
            {
                DeviceUtility = this.measurementManager.DeviceUtility,
                DeviceRevolver = this.MeasurementManagerExtended?.DeviceMSRevolverExtended,
                EquipmentConfiguration = equipmentConfiguration,
                ZPositions = this.SettingProvider.System.ZPositions
            };
        }
        private ActionItemTemperatureRomSet makeActionItemTemperatureRomSet(EquipmentConfiguration equipmentConfiguration, ActionItemTemperatureRomSet.RomMode mode)
        {
            return new ActionItemTemperatureRomSet()
            {
                DeviceTemperature = this.measurementManager.DeviceTemperatureControl,
                EquipmentConfiguration = equipmentConfiguration,
                Mode = mode
            };
        }
        private ActionItemCameraExposure makeActionItemCameraExposure()
        {
            // The exposure item and the parameter item below share the selected-channel model and
            // the acquisition object.
            return new ActionItemCameraExposure()
            {
                ChannelModel = MeasurementManager.SelectedChannelModel,
                ImageAquisition = ImageAquisition
            };
        }
        private ActionItemCameraParamChecker makeActionItemCameraParamSetter()
        {
            return new ActionItemCameraParamChecker()
            {
                ChannelModel = MeasurementManager.SelectedChannelModel,
                ImageAquisition = ImageAquisition
            };
        }
        private ActionItemImageTransfer makeActionItemImageTransfer()
        {
            // The transfer item holds the shared acquisition object, and the light callbacks below
            // are stored on that object.
            var actImageTransfer = new ActionItemImageTransfer()
            {
                ChannelModel = MeasurementManager.SelectedChannelModel,
                ImageAquisition = ImageAquisition
            };

            // The power-on composite reads the protocol's shutter flag at build time and is run
            // only when the callback is invoked.
            var onPowerComposite = new ActionComposite();
            var onPowerAction = this.makeActionItemExciterPower();
            onPowerAction.IsOpen = true;
            onPowerAction.IsUseShutter = this.ImagingProtocol.ChannelList.DoShutterManagement;
            onPowerComposite.Add(onPowerAction);
            // These callbacks are set on the shared acquisition object, so each new transfer
            // action replaces those set by earlier ones.
            actImageTransfer.ImageAquisition.OnLightSourcePower = () => onPowerComposite.Exec();

            var offPowerComposite = new ActionComposite();
            var offPowerAction = this.makeActionItemExciterPower();
            offPowerAction.IsOpen = false;
            offPowerAction.IsUseShutter = this.ImagingProtocol.ChannelList.DoShutterManagement;
            offPowerComposite.Add(offPowerAction);
            // The power-off composite is built the same way and is run through the acquisition
            // object's off callback.
            actImageTransfer.ImageAquisition.OffLightSourcePower = () => offPowerComposite.Exec();

            return actImageTransfer;
        }
        private ActionItemDelay makeActionItemDelay(int time)
        {
            // Passes the time straight to the delay item. AddAcquisitionActions uses it with 0 and
            // with the configured light-off delay.
            return new ActionItemDelay(time);
        }
        private ActionItemFields makeActionItemFieldsForRec()
        {
            var act = MakeActionItemFieldsBase();

            var mes = this.ImagingProtocol;

            // The list holds one entry per field of every area of every well, in the protocol's
            // zig-zag well order.
            var waits = MakeActionWAFSiListForRec(mes);

            // Record runs visit wells in the protocol's zig-zag order.
            var wafsiMan = new WAFSiManage(waits, mes);

            act.WAFSiManage = wafsiMan;
            act.ExtendedDeviceManager = MeasurementManagerExtended;

            return act;
        }
        private ActionItemFields makeActionItemOneArea(Area oneFieldArea)
        {
            // Tags the fields with the protocol's current well and attaches the current sub-item.
            return MakeActionItemOneArea(this.ImagingProtocol.CurrentWell, oneFieldArea);
        }
        private ActionItemFields MakeActionItemOneArea(Well well, Area oneFieldArea, bool isCheckSubItem = true)
        {
            var act = MakeActionItemFieldsBase();
            var mes = this.ImagingProtocol;

            var actionWAFSiList = new List<WAFSi>();

            // Passing false leaves the sub-item null so the field runs with the protocol-wide
            // settings; the area-move path uses this.
            var subI = isCheckSubItem ? mes.GetCurrentSubItem() : null;

            // Indices start at 1 and the area is treated as well 1, area 1 of 1, so progress
            // counters read as a single-area run.
            int fieldIndex = 1;//fieldCountOnThisWellのカウント用
            // An area with no fields yields an empty list, so the resulting field action has
            // nothing to visit.
            foreach (var field in oneFieldArea.Fields)
            {
                var waf = new WAFSi();
                waf.Well = well;
                waf.Area = oneFieldArea;
                waf.Field = field;
                waf.WellIndex = 1;
                waf.AreaIndex = 1;
                waf.AreaIndexCount = 1;
                waf.EachFieldIndex = fieldIndex;
                waf.FieldIndex = fieldIndex;
                // FieldIndexCount is the area's field count. For example, an area of 6 fields
                // gives 6, which is also the last FieldIndex.
                waf.FieldIndexCount = oneFieldArea.Fields.Count;
                waf.MeasurementSettingSubItem = subI;
                actionWAFSiList.Add(waf);
                fieldIndex++;

            }

            var wafsiMan = new WAFSiManage(actionWAFSiList, mes);

            act.WAFSiManage = wafsiMan;

            act.ExtendedDeviceManager = MeasurementManagerExtended;

            return act;
        }
        private ActionItemFields MakeActionItemMultiWell(Area mapArea)
        {
            var act = MakeActionItemFieldsBase();
            var mes = this.ImagingProtocol;

            // Holds one entry per field of mapArea for each well, in the protocol's zig-zag order.
            var actionWAFSiList = MakeActionWAFSiListForMultiWell(mes, mapArea);
            var wafsiMan = new WAFSiManage(actionWAFSiList, mes);

            act.WAFSiManage = wafsiMan;

            act.ExtendedDeviceManager = MeasurementManagerExtended;
            return act;
        }
        private ActionItemFields MakeActionItemFieldsBase()
        {

            // Every field action gets the same devices, backlash settings, AF start delegate and
            // acquisition wait delegate; the callers then add the WAFSiManage.
            return new ActionItemFields()
            {
                StageModel = this.MeasurementManager.StageModel,
                MeasurementSetting = this.ImagingProtocol,
                MSRevolverModel = this.MeasurementManager.MSRevolverModel,
                SelectedChannelModel = MeasurementManager.SelectedChannelModel,
                DeviceStage = this.MeasurementManager.DeviceStage,
                DeviceZMotor = this.MeasurementManager.DeviceZMotor,
                FootPrintCursor = this.MeasurementContextViewModel.FootPrintCursor,
                DoXYBackLashControl = SettingProvider.System.BacklashSetting.DoXYBacklash,
                DoEveryTimeXYBackLashControl = SettingProvider.System.BacklashSetting.DoEveryTimeXYBacklash,
                XYBackDistance_pulse = SettingProvider.System.BacklashSetting.XYBackDistance,
                WaitForNextFieldMeasurementPossible = this.WaitForNextFieldMeasurementPossible,
                ExtendedDeviceManager = MeasurementManagerExtended,
                MeasurementContextViewModel = this.MeasurementContextViewModel,
                GetAfStartingPos_pulseDeleg = GetAfStartingPosPulse,
                EquipmentConfiguration = this.EquipmentProvider.Config
            };
        }
        #endregion

        #region method
        private static List<WAFSi> MakeActionWAFSiListForRec(ImagingProtocol mes)
        {
            // The well order comes from the protocol's ZigZagWells.
            var sortedWells = mes.ZigZagWells;
            return MakeActionWAFSiListForRecBase(mes, sortedWells);
        }

        private static List<WAFSi> MakeActionWAFSiListForMultiWell(ImagingProtocol mes, Area mapArea)
        {
            var sortedWells = mes.ZigZagWells;
            return MakeActionWAFSiListForMultiWellBase(mes, sortedWells, mapArea);
        }

        /// <summary>
        /// Orders wells as a serpentine by row: odd rows ascending by Number, even rows descending;
        /// e.g. rows 1 and 2 holding wells 1-3 and 4-6 give 1,2,3,6,5,4. Rows are scanned from 1 to
        /// the Row of the last list entry, so the input must already be sorted with its highest row
        /// last, and wells in rows below 1 are dropped.
        /// </summary>
        private static List<Well> ZigZagWellAreaSort(List<Well> sortedWells)
        {
            // Last() throws on an empty list, so at least one well is required.
            int maxRow = sortedWells.Last().Row;
            var wellsOrderList = new List<Well>();
            //任意の1Rowに属する全てのWellを探索
            for (int i = 1; i <= maxRow; i++)
            {
                //奇数Rowは左下 → 右上．偶数Rowは右下 → 左上．
                if (i % 2 == 1)
                {
                    // Each row's wells are selected afresh from the whole input, so a well appears
                    // once for its own row only.
                    wellsOrderList.AddRange(sortedWells.Where(x => x.Row == i).OrderBy(x => x.Number).ToList());
                }
                else
                {
                    wellsOrderList.AddRange(sortedWells.Where(x => x.Row == i).OrderByDescending(x => x.Number).ToList());
                }
            }
            sortedWells = wellsOrderList;

            return sortedWells;
        }

        /// <summary>
        /// WellAreaFieldのオブジェクトそれぞれに入っていると利便性の高い情報を詰めこんだWAFSIクラスのリストを作っています
        /// </summary>
        /// <param name="mes"></param>
        /// <returns></returns>
        private static List<WAFSi> MakeActionWAFSiListForRecBase(ImagingProtocol mes, List<Well> sortedWells)
        {

            // Entries are added in well, area, field order, one per field.
            var actionWAFSiList = new List<WAFSi>();


            // This counter is never advanced; FieldIndex comes from the per-well counter below, so
            // field numbering restarts at 1 in each well.
            int fieldIndex = 0;//RECのFieldIndex用のカウンタ、fieldCountOnThisWellのカウント用
            // each0 is the well actually visited; each, set below, supplies the area and field
            // layout.
            foreach (var each0 in sortedWells)
            {
                // Area and field layout come from the shared setting when one setting is used for
                // every well, but each WAFSi still records the real well, so stage moves go to
                // each well in turn.
                var each = mes.Wells.UsesSameSettingParWell ? mes.Wells.SameSetting : each0;
                var fieldCountOnThisWellC = (from Area a in each.Areas select a.Fields.Count);
                int fieldCountOnThisWell = 0;
                // Sums field counts over all areas to give the per-well total; e.g. areas of 4 and
                // 3 fields give FieldIndexCount 7.
                fieldCountOnThisWellC.ToList().ForEach(fcnt => fieldCountOnThisWell += (int)fcnt);
                int eachAreaIndex = 0;//rec用のeachフィールドカウンタ。
                // Counts fields across all areas of the current well, so FieldIndex runs
                // 1..FieldIndexCount within a well, while EachFieldIndex restarts at 1 per area.
                int fieldIndexNot = 0;//rec用フィールドカウンタ。各Areaで使用
                foreach (var themTh in each.Areas)//areaループ
                {
                    // AreaIndex runs from 1 to the layout well's area count within each well.
                    eachAreaIndex++;

                    MeasurementSettingSubItem subI = null;
                    // Per-area or per-well override settings are attached here; an area or well
                    // without an entry gets null and the protocol-wide settings apply.
                    if (mes.SubItemKeyMode == ESubItemKeyMode.Area)
                    {
                        // The keys are the area objects of the layout well, so with a shared
                        // setting the shared well's areas are the keys.
                        subI = mes.AreaSubItemDic.ContainsKey(themTh) ? mes.AreaSubItemDic[themTh] : null;
                    }
                    else if (mes.SubItemKeyMode == ESubItemKeyMode.Well)
                    {
                        // Per-well overrides are keyed by the real well even when the layout comes
                        // from the shared setting.
                        var w = mes.Wells.UsesSameSettingParWell ? each0 : each;
                        subI = mes.WellSubItemDic.ContainsKey(w) ? mes.WellSubItemDic[w] : null;
                    }

                    int eachFieldIndex = 0;//rec用のeachフィールドカウンタ。

                    foreach (var field in themTh.Fields)//fieldループ
                    {
                        fieldIndexNot++;
                        eachFieldIndex++;
                        var waf = new WAFSi();
                        waf.Field = field;
                        waf.Area = themTh;
                        // Well is always the visited well, even when the layout comes from the
                        // shared setting.
                        waf.Well = each0;
                        waf.MeasurementSettingSubItem = subI;

                        waf.UsesSameSettingParWell = mes.Wells.UsesSameSettingParWell;
                        // Each WAFSi gets its own clone of the shared well, so later edits to the
                        // protocol's shared well do not change entries already built.
                        waf.SameSettingUsingWell = (Well)mes.Wells.SameSetting.Clone();

                        waf.EachFieldIndex = eachFieldIndex;
                        waf.FieldIndex = fieldIndexNot;
                        // For example, with areas of 4 and 3 fields, FieldIndex runs 1 to 7, and
                        // the second area's first field has EachFieldIndex 1 and FieldIndex 5.
                        waf.FieldIndexCount = fieldCountOnThisWell;
                        waf.AreaIndex = eachAreaIndex;
                        // The area count comes from the layout well, which is the shared well when
                        // one setting serves every well.
                        waf.AreaIndexCount = each.Areas.Count;
                        // This is a linear lookup per field, so building the list costs wells
                        // times fields times wells.
                        waf.WellIndex = Calc_ZigZag_WellIndex(sortedWells, each0);

                        actionWAFSiList.Add(waf);
                    }
                }
            }

            return actionWAFSiList;
        }

        private static List<WAFSi> MakeActionWAFSiListForMultiWellBase(ImagingProtocol mes, List<Well> sortedWells, Area mapArea)
        {
            // Holds one entry per field of the map area for each well in the input order.
            var actionWAFSiList = new List<WAFSi>();
            // Starts false and is only cleared, never set, so every well in the list is visited.
            bool tempStopCountingCurrentWellField = false;//現在Fieldより後に計測するWellに到達したら、currentWellFieldのカウントをストップさせる

            int fieldIndex = 0;//RECのFieldIndex用のカウンタ、fieldCountOnThisWellのカウント用
            foreach (var each0 in sortedWells)
            {
                if (tempStopCountingCurrentWellField && mes.CurrentWell.Number == each0.Number)
                {
                    tempStopCountingCurrentWellField = false;
                }
                if (!tempStopCountingCurrentWellField)
                {
                    var each = mes.Wells.UsesSameSettingParWell ? mes.Wells.SameSetting : each0;
                    var fieldCountOnThisWellC = (from Area a in each.Areas select a.Fields.Count);
                    int fieldCountOnThisWell = 0;
                    fieldCountOnThisWellC.ToList().ForEach(fcnt => fieldCountOnThisWell += (int)fcnt);
                    int eachAreaIndex = 0;//rec用のeachフィールドカウンタ。
                    int fieldIndexNot = 0;//rec用フィールドカウンタ。各Areaで使用

                    // Map preview uses a single area per well, so AreaIndex and AreaIndexCount are
                    // always 1.
                    eachAreaIndex++;

                    // Every well gets the current sub-item, unlike the record list, which picks it
                    // per area or well.
                    var subI = mes.GetCurrentSubItem();
                    // With only one area, eachFieldIndex and fieldIndexNot advance together, so
                    // EachFieldIndex and FieldIndex always hold the same value.
                    int eachFieldIndex = 0;

                    // The same map area's fields are repeated for every well; the well's own areas
                    // are not used, so fieldCountOnThisWell is not used in the result.
                    foreach (var field in mapArea.Fields)
                    {
                        fieldIndexNot++;
                        eachFieldIndex++;
                        var waf = new WAFSi();
                        waf.Field = field;
                        waf.Area = mapArea;
                        waf.Well = each0;
                        waf.MeasurementSettingSubItem = subI;

                        waf.UsesSameSettingParWell = mes.Wells.UsesSameSettingParWell;
                        // As in the record list, each entry gets its own clone of the shared well.
                        waf.SameSettingUsingWell = (Well)mes.Wells.SameSetting.Clone();

                        waf.EachFieldIndex = eachFieldIndex;
                        waf.FieldIndex = fieldIndexNot;
                        waf.FieldIndexCount = mapArea.Fields.Count;
                        waf.AreaIndex = eachAreaIndex;
                        waf.AreaIndexCount = 1;
                        waf.WellIndex = Calc_ZigZag_WellIndex(sortedWells, each0);

                        actionWAFSiList.Add(waf);
                    }
                }
            }

            return actionWAFSiList;
        }

        /// <summary>
        /// wellがzigzag順で何番目のかを求める。
        /// </summary>
        public static int Calc_ZigZag_WellIndex(List<Well> zigzagWells, Well well)
        {
            // Returns the 1-based position of the well after sorting by Number, not its serpentine
            // position; e.g. wells numbered 3, 7 and 9 give 7 an index of 2. A well absent from
            // the list makes IndexOf return -1, so the result is 0.
            int wellIndex = 1;

            // Sorting a copy by Number leaves the order of the caller's list unchanged.
            var sortzig = zigzagWells.OrderBy(x => x.Number).ToList();
            // List.IndexOf compares with the well's Equals, so the passed well must be the same
            // object or compare equal.
            int indeksu = sortzig.IndexOf(well);
            wellIndex = indeksu + 1;

            return wellIndex;
        }
        /// <summary>
        /// areaがZigZag順で何番目のareaなのかを計算する。成功するところでは、wellとareaは被りがないことが保障されている。
        /// それらの値に搬送中のサイとアレアが含まれることはない。
        /// </summary>
        public static int Calc_ZigZag_AreaIndex(ImagingProtocol mes, Well well, Area area, Field field)
        {
            // The result is the 1-based position of the field counted across all areas of the well
            // in order; e.g. areas with 4 and 3 fields and the second field of the second area
            // give 4 + 1 + 1 = 6. Single throws if the well, area or field is missing or matched
            // more than once.
            int areaIndex = 0;
            // With one shared setting for all wells, areas are looked up in that shared well, so
            // area and field must belong to it rather than to the passed well.
            var w = mes.Wells.UsesSameSettingParWell ? mes.Wells.SameSetting : mes.Wells.Where(x => x == well).Single();
            var a = w.Areas.Where(x => x == area).Single();
            var f = a.Fields.Where(x => x == field).Single();
            int fieldIndex = 0;
            // Sums the field counts of the areas before the target one. For example, with areas of
            // 4 and 3 fields and the second area as target, the sum is 4.
            foreach (var areaA in w.Areas)
            {
                if (areaA == area)
                {
                    break;
                }
                fieldIndex += (int)areaA.Fields.Count;
            }
            // IndexOf gives the 0-based position of the field within its area, so 1 is added to
            // make the result 1-based.
            var fieldIndexFromArea = a.Fields.IndexOf(f);
            areaIndex = fieldIndexFromArea + 1 + fieldIndex;
            return areaIndex;
        }

        /// <summary>
        /// メソッド名は勘弁してくれ。ZStack送り状の左側を撮影しているところです。条件の組み合わせにより生成するリストが変わったりしています
        /// </summary>
        /// <param name="isMultiColor">ZStack送りの一番最初にあるDropdownの項目の値と同じ</param>
        /// <param name="isSnap">Liveで呼ばれているか</param>
        private void AddZMovementMatrix(bool isMultiColor, bool isSnap, ERecordingMode recordingMode)
        {
            // A clone is changed so snap's single slice does not change the protocol's Z setting.
            var zsetting = (ZSetting)this.ImagingProtocol.ZSetting.Clone();
            if (isSnap)
            {
                //Liveから1枚
                zsetting.Slices = 1;
            }
            var footpc = this.MeasurementContextViewModel.FootPrintCursor;
            // A new matrix replaces the cursor's matrix on every build, so the sequence built last
            // decides what the cursor holds.
            var zmov = new ZMovementMatrix(this.MeasurementContextViewModel.FootPrintCursor);//pureData
            // Single colour uses only the selected channel in the matrix.
            zmov.Channels = isMultiColor ? this.ImagingProtocol.EnabledChannels : new List<Channel>() { this.MeasurementSettingAlias.Target.Imaging.SelectedChannel };
            zmov.ZSetting = zsetting;
            // Set true only for OnField_Z_Priority, the mode that MakeSequenceSampleSearch passes
            // to the Z-first builder.
            zmov.SampleSearch = (recordingMode == ERecordingMode.OnField_Z_Priority);
            zmov.PriorityMode = ImagingProtocol.ImagingOption.PriorityMode;
            footpc.ZMovementMatrix = zmov;
        }
        #endregion
    }
}
