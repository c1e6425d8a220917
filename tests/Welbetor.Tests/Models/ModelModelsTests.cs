using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.IRobotService;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.Robot;
using Xunit;

namespace Welbetor.Tests
{
    public class ModelModelsTests
    {
        /// <summary>The controller's answer, written into the task document as it comes back.</summary>
        private static string Choose(string continuationTaskXml, string taskType)
        {
            var doc = XDocument.Parse(continuationTaskXml);
            doc.Descendants().Single(e => e.Name.LocalName == "SelectedTask")
               .Elements().Single(e => e.Name.LocalName == "TaskType").Value = taskType;
            return doc.ToString();
        }

        [Fact]
        public void RobotAlarm_GoesOutAsContinuationTask_AndTheChosenTaskComesBackAsItsButton()
        {
            var alarm = new Caution
            {
                Info = new AlarmInfo { Code = 42, Title = "Door", Message = "Door {0} open", Action = "Close it" },
                MsgArgs = new[] { "A" },
                DialogButtons = new[] { EDialogButton.Retry, EDialogButton.Abort },
            };

            string xml = ContinuationTaskUtil.GetContinuationTaskXmlDocumentString(alarm);

            var doc = XDocument.Parse(xml);
            Assert.Equal("CAUTION", doc.Descendants().Single(e => e.Name.LocalName == "Level").Value);
            Assert.Equal("Door A open", doc.Descendants().Single(e => e.Name.LocalName == "Message").Value);
            Assert.Equal(new[] { "RETRY", "ABORT" },
                doc.Descendants().Where(e => e.Name.LocalName == "PossibleTask")
                   .Select(t => t.Elements().Single(e => e.Name.LocalName == "TaskType").Value));
            // A fresh task has no choice yet.
            Assert.Null(ContinuationTaskUtil.GetSelectedButton(xml, alarm.DialogButtons));

            Assert.Equal(EDialogButton.Abort, ContinuationTaskUtil.GetSelectedButton(Choose(xml, "ABORT"), alarm.DialogButtons));
        }

        [Fact]
        public void ContinuationTask_OnlyOfferedTasksCount_AndBrokenAnswersGiveNoChoice()
        {
            var buttons = new[] { EDialogButton.Retry, EDialogButton.Abort };
            var alarm = new Alarm { Info = new AlarmInfo { Code = 1 }, DialogButtons = buttons };
            string xml = ContinuationTaskUtil.GetContinuationTaskXmlDocumentString(alarm);

            // STOP is a known task type but was not offered for these buttons.
            Assert.Null(ContinuationTaskUtil.GetSelectedButton(Choose(xml, "STOP"), buttons));
            Assert.Null(ContinuationTaskUtil.GetSelectedButton("<not a task", buttons));

            // An alarm without buttons still offers CLOSE alone.
            var noButtons = new Alarm { Info = new AlarmInfo { Code = 2 } };
            string closeOnly = ContinuationTaskUtil.GetContinuationTaskXmlDocumentString(noButtons);
            Assert.Equal(new[] { "CLOSE" },
                XDocument.Parse(closeOnly).Descendants().Where(e => e.Name.LocalName == "PossibleTask")
                   .Select(t => t.Elements().Single(e => e.Name.LocalName == "TaskType").Value));
            Assert.Equal(EDialogButton.Close, ContinuationTaskUtil.GetSelectedButton(Choose(closeOnly, "CLOSE"), null));
        }

        [Fact]
        public void RobotCommand_OnlyDeclaredCommandsAndCheckedParametersPass()
        {
            var maker = new ReturnValueMaker();
            SiLAReturnValue ok = maker.MakeReturnValue(ReturnCodes.OK, "", TimeSpan.Zero);
            var methods = new MethodInfoChecker
            {
                ReturnValueMaker = maker,
                Chekers = new Dictionary<string, Func<SiLAReturnValue>> { { "SetGripper", () => ok } },
            };

            Assert.Equal((int)ReturnCodes.OK, methods.CheckMethodName("SetGripper").returnCode);
            Assert.Equal((int)ReturnCodes.Error, methods.CheckMethodName("MakeCoffee").returnCode);
            // A declared command without a registered checker fails.
            Assert.Equal((int)ReturnCodes.Error, methods.CheckMethodParameter("SetLinear").returnCode);
            Assert.Equal((int)ReturnCodes.OK, methods.CheckMethodParameter("SetGripper").returnCode);

            var parameters = new ParamInfoChecker
            {
                ReturnValueMaker = maker,
                Chekers = new Dictionary<string, Func<Parameter, SiLAReturnValue>>
                {
                    { "GripperPos", p => maker.MakeReturnValue((string)p.Item == "Open" ? ReturnCodes.OK : ReturnCodes.ParameterError, "bad position", TimeSpan.Zero) },
                },
            };
            Parameter gripper(string v) => new Parameter { name = "GripperPos", parameterType = AllowedType.String, Item = v };

            Assert.Equal((int)ReturnCodes.OK, parameters.CheckParameter(new ParameterSet { Parameter = new[] { gripper("Open") } }).returnCode);
            Assert.NotEqual((int)ReturnCodes.OK, parameters.CheckParameter(new ParameterSet { Parameter = new[] { gripper("Sideways") } }).returnCode);
            // A parameter the device does not declare makes the whole set fail.
            var unknown = new Parameter { name = "Colour", parameterType = AllowedType.String, Item = "red" };
            Assert.NotEqual((int)ReturnCodes.OK, parameters.CheckParameter(new ParameterSet { Parameter = new[] { gripper("Open"), unknown } }).returnCode);
        }

        [Fact]
        public void FocusPeak_IsTheVertexOfTheParabolaThroughThreeSamples()
        {
            // y = 4 - (x - 1)^2 sampled at 0, 1.5 and 3.
            Point peak = FindMaxFrom3Point.GetMaxpoint(new Point(0, 3), new Point(1.5, 3.75), new Point(3, 0), 0, out double range);

            Assert.Equal(1.0, peak.X, 9);
            Assert.Equal(4.0, peak.Y, 9);
            // Width of the parabola at height 0: the roots are -1 and 3.
            Assert.Equal(4.0, range, 9);
        }

        [Fact]
        public void LUSolve_SolvesTheLinearSystem()
        {
            var a = new double[,] { { 2, 1, 1 }, { 4, -6, 0 }, { -2, 7, 2 } };
            var b = new[] { 5.0, -2.0, 9.0 };

            double[] x = LUSolve.GetAnswer(a, b, 3, out string dump);

            Assert.Equal(1.0, x[0], 9);
            Assert.Equal(1.0, x[1], 9);
            Assert.Equal(2.0, x[2], 9);
        }
    }
}
