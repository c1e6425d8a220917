using System;
using System.Collections.Generic;
using System.Reflection;
using Welbetor.LS.ICM.ActionList.ActionComponents;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Xunit;
using Cqv = Welbetor.LS.ICM.Devices.DeviceCQV;

namespace Welbetor.Tests
{
    /// <summary>
    /// The field step over the device emulator: the stage move of each field of one area.
    /// </summary>
    public class FieldsItemTests : DeviceManagerSite
    {
        /// <summary>
        /// A servo interlock on the stage move asks for a retry; with the alarm answered OK the
        /// retry moves to the same field, and the next run goes on to the second field.
        /// </summary>
        [Fact]
        public void ServoInterlockRetry_MovesToTheSameFieldAgain()
        {
            KeepStageStatics();
            var bottom = ZPositionMotorWrap.CurrentFieldsZBottomOffset_um;
            this.Cleanup.Add(() => ZPositionMotorWrap.CurrentFieldsZBottomOffset_um = bottom);
            FieldStageWrap.MicronParPulse = 0.1m;
            var remote = OpenLink();
            var port = Emulator(remote);

            var protocol = new ImagingProtocol();
            var well = new Well { CenterCoord = new Coord { X = 1, Y = 1 } };
            // The well step before it has moved to the well's centre.
            FieldStageWrap.WellCenterOffset_mm = well.CenterCoord;
            var area = new Area();
            var fields = new List<Field> { new Field { X = 100, Y = 0 }, new Field { X = 200, Y = 0 } };
            var wafsis = new List<WAFSi>();
            for (int f = 0; f < fields.Count; f++)
                wafsis.Add(new WAFSi { Well = well, Area = area, Field = fields[f], WellIndex = 1, AreaIndex = 1, AreaIndexCount = 1, EachFieldIndex = f + 1, FieldIndex = f + 1, FieldIndexCount = fields.Count });
            var revolver = new MSRevolverModel();
            // The setter raises its event on the WPF dispatcher, which Mono lacks.
            typeof(MSRevolverModel).GetField("currentObjectiveLens", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(revolver, new ObjectiveLens { Magnification = 10, Immersion = ImmersionType.Dry });
            var stage = new StageModel { AutoFocusRetry = AutoFocusRetryParameter.GenDefault() };
            var item = new ActionItemFields
            {
                WAFSiManage = new WAFSiManage(wafsis, protocol),
                MeasurementSetting = protocol,
                StageModel = stage,
                MSRevolverModel = revolver,
                DeviceStage = new Cqv.DeviceStage(remote),
                DeviceZMotor = new Cqv.DeviceZMotor(remote, 5000),
                FootPrintCursor = new FootPrintCursor(),
                DoXYBackLashControl = false,
                GetAfStartingPos_pulseDeleg = () => 1000,
            };
            var alarms = new List<int>();
            EventHandler<AlarmBase> answer = (sender, alarm) => { alarms.Add(alarm.Info.Code); alarm.DialogResultCallback(EDialogButton.OK); };
            Provider.Current.AlarmOccurred += answer;
            this.Cleanup.Add(() => Provider.Current.AlarmOccurred -= answer);

            // The first move fails with the interlock (the emulator's error for the stage move).
            var move = port.EmurateParams.CommandDictionary["ST_MOVE,0"];
            move.ReturnsError = true;
            var result = ActionComposite.ExecAction(0, new RetryProbe { Item = item, Move = move });

            Assert.Equal(EResult.OK, result.Result);
            Assert.Equal(new[] { 30108 }, alarms);
            Assert.Same(fields[0], stage.CurrentField);
            Assert.Equal(fields[0].GetStageX_pulse(), item.DeviceStage.GetMove(0)[0]);

            ActionComposite.ExecAction(0, item);
            Assert.Same(fields[1], stage.CurrentField);
        }

        // Runs the field step, and clears the stage error after its first run.
        private class RetryProbe : ActionItem
        {
            public ActionItemFields Item;
            public ICmdResAct Move;
            public override ExecResult Exec(int index)
            {
                var result = Item.Exec(index);
                Move.ReturnsError = false;
                return result;
            }

            public override ExecResult ErrExec(int code)
            {
                return Item.ErrExec(code);
            }
        }
    }
}
