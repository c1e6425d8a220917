using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.ActionList.ActionComponents;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Xunit;

namespace Welbetor.Tests
{
    public class ActionCompositeTests
    {
        // An action item that answers each call with the next result of a script and records the calls.
        private class ScriptedItem : ActionItem
        {
            private readonly Queue<EResult> results;
            public readonly List<string> Calls;
            public string Name;

            public ScriptedItem(string name, List<string> calls, params EResult[] results)
            {
                Name = name;
                Calls = calls;
                this.results = new Queue<EResult>(results);
            }

            public override ExecResult Exec(int index)
            {
                Calls.Add(Name + index);
                // Once the script runs out, every further call answers OK, so a test lists only
                // the results that matter to it.
                return new ExecResult() { Result = results.Count > 0 ? results.Dequeue() : EResult.OK };
            }

            public override ExecResult ErrExec(int code)
            {
                // The code is recorded with the call, so "berr0" below shows that ErrRetry ran
                // ErrExec with 0.
                Calls.Add(Name + "err" + code);
                return new ExecResult() { Result = EResult.OK };
            }
        }

        [Fact]
        public void Exec_RunsEveryChildPerRepeat_RetryingAndRestarting()
        {
            var calls = new List<string>();
            // IndexCount sets how many repeats run, so each child is called with 0 and then 1.
            var comp = new ActionComposite() { IndexCount = 2 };
            comp.Add(new ScriptedItem("a", calls, EResult.OK, EResult.ExecRetry));
            comp.Add(new ScriptedItem("b", calls, EResult.ErrRetry, EResult.ReturnToSequenceTop));

            var ret = comp.Exec();

            // repeat 0: a, b (ErrRetry -> ErrExec); repeat 1: a (retry), b restarts; then both repeats again
            Assert.Equal(new[] { "a0", "b0", "berr0", "a1", "a1", "b1", "a0", "b0", "a1", "b1" }, calls);
            // ReturnToSequenceTop is not passed on: after the restarted run the composite itself
            // reports OK.
            Assert.Equal(EResult.OK, ret.Result);
        }

        [Fact]
        public void Exec_AbortThrowsAndCancelStopsBeforeNextChild()
        {
            var calls = new List<string>();
            var comp = new ActionComposite();
            comp.Add(new ScriptedItem("a", calls, EResult.AbortSequence));
            comp.Add(new ScriptedItem("b", calls));
            // AbortSequence throws instead of returning a result, and b never runs.
            Assert.Throws<SequenceAbortException>(() => comp.Exec());
            Assert.Equal(new[] { "a0" }, calls);

            calls.Clear();
            var cancelled = new ActionComposite() { IndexCount = 3 };
            cancelled.Add(new ScriptedItem("a", calls));
            // The check runs before each child: after a0 and a1 the count is 2, so the third
            // repeat never starts, yet the result is still OK.
            cancelled.IsCancelledPending = () => calls.Count >= 2;
            Assert.Equal(EResult.OK, cancelled.Exec().Result);
            Assert.Equal(new[] { "a0", "a1" }, calls);
        }

        [Fact]
        public void ExecNext_StepsOneRepeatPerCall()
        {
            var calls = new List<string>();
            var comp = new ActionComposite() { IndexCount = 2 };
            comp.Add(new ScriptedItem("a", calls));

            // True while repeats remain; the second call runs the last repeat and returns false,
            // and a third call runs nothing.
            Assert.True(comp.ExecNext());
            Assert.False(comp.ExecNext());
            Assert.False(comp.ExecNext());
            Assert.Equal(new[] { "a0", "a1" }, calls);
        }

        [Fact]
        public void ZSupressBasic_RunsOneStepPerSliceOfTheCursor()
        {
            var calls = new List<string>();
            var cursor = new Welbetor.LS.ICM.Model.Models.FootPrintCursor();
            var comp = new ActionCompositeZSupressBasic() { IndexCount = 3, FootPrintCursor = cursor };
            comp.Add(new ScriptedItem("z", calls, EResult.OK, EResult.ExecRetry));

            Assert.Equal(EResult.OK, comp.Exec().Result);
            // The cursor counts one Z step per repeat, and ExecRetry on slice 1 runs that slice
            // again without counting a fourth step.
            Assert.Equal(3, cursor.Z_Count);
            Assert.Equal(new[] { "z0", "z1", "z1", "z2" }, calls);
        }

        /// <summary>
        /// Channel-first order, a DPC channel beside a channel that takes N slices: the DPC planes
        /// make the Z loop longer than the slices, and the N-slice channel still runs once per
        /// listed slice without reading past its list.
        /// </summary>
        [Fact]
        public void ZSupressForChFirstThenZ_NSliceChannelBesideDpcPlanes_RunsEachListedSliceOnce()
        {
            var calls = new List<string>();
            var dpc = new Channel
            {
                Number = 1, Method = MethodType.CEBrightField, ZParameter = new ZParameter(),
                DPCParameter = new DPCParameter { DPCMode = DPCModeType.Simple, DeltaZ = 0.5m },
            };
            var nSlices = new Channel
            {
                Number = 2, Method = MethodType.EpiFluorescence,
                ZParameter = new ZParameter { ZStackMode = EChannelZStackMode.NSlices, ZSliceNumber = 2 },
            };
            var channels = new List<Channel> { dpc, nSlices };
            var cursor = new FootPrintCursor { CurrentChannel = dpc, CurrentChannels = channels };
            cursor.ZMovementMatrix = new ZMovementMatrix(cursor)
            {
                Channels = channels, ZSetting = new ZSetting { Range = 2, Slices = 2 }, PriorityMode = EPriorityMode.ChannelPriority,
            };
            cursor.ZMovementMatrix.UpdatePositions();
            var chFirst = new ActionCompositeZSupressForChFirstThenZ
            {
                EnabledChannels = channels, FootPrintCursor = cursor, NumberOfSlices = 2,
                AcqSetting = new AcquisitionSetting
                {
                    AcquisitionList = new AcquisitionList
                    {
                        new AcquisitionItem { CurrentNumber = 1, ChannelNumberList = new List<int> { 1 } },
                        new AcquisitionItem { CurrentNumber = 2, ChannelNumberList = new List<int> { 2 } },
                    },
                },
            };
            chFirst.Add(new ScriptedItem("c", calls));
            var loop = new ActionCompositeZSupressBasic { FootPrintCursor = cursor, IndexCount = 2 };
            loop.Add(chFirst);

            loop.Exec();

            // c1 is the N-slice channel: two runs match its ZSliceNumber of 2, whatever the number
            // of Z steps the DPC planes add.
            Assert.Equal(2, calls.FindAll(c => c == "c1").Count);
            // c0 is the DPC channel, which runs more often than the listed slices.
            Assert.Equal(4, calls.FindAll(c => c == "c0").Count);
        }
    }
}
