using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.CVPP.CVPPSchema;
using Xunit;
using Logger = Welbetor.LS.CVPP.CVPPUtil.Logger;

namespace Welbetor.Tests
{
    public class CVPPSchemaTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "cvpp-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        static PostProcessParameter ValidParameter()
        {
            var parameter = PostProcessParameter.GetDefaultValue();
            parameter.Name = "profile";
            parameter.MoveSetting.DestFolder = "dest";
            parameter.MoveSetting.FileFilter = "*.tif";
            parameter.AnalysisSoftActionSetting.ActionType = AnalysisActionTypeEnum.Analysis;
            parameter.AnalysisSoftActionSetting.ProtocolList.Add(new AnalysisProtocol { Name = "p1" });
            parameter.DataRegistrationActionSetting = new DataRegistrationActionSetting { ServerHostName = "  host ", LogonUserName = "user" };
            return parameter;
        }

        [Fact]
        public void PostProcessParameterSavesToXmlAndLoadsBack()
        {
            string file = Path.Combine(dir, "a" + PostProcessParameter.File_Extension);
            ValidParameter().Save(file);

            var loaded = PostProcessParameter.Load(file);
            Assert.Equal("profile", loaded.Name);
            Assert.Equal("dest", loaded.MoveSetting.DestFolder);
            Assert.Equal("*.tif", loaded.MoveSetting.FileFilter);
            Assert.Equal(GeometricCorrectionModeEnum.NearestNeighbor, loaded.CorrectSetting.GeometricCorrectionMode);
            Assert.Equal(AnalysisActionTypeEnum.Analysis, loaded.AnalysisSoftActionSetting.ActionType);
            Assert.Equal("p1", Assert.Single(loaded.AnalysisSoftActionSetting.ProtocolList).Name);
            Assert.Equal("host", loaded.DataRegistrationActionSetting.ServerHostName);
            loaded.Validate();
        }

        [Fact]
        public void ParameterLoadRaisesOldVersionsAndLeavesAbsentRegistrationNull()
        {
            string file = Path.Combine(dir, "b.ppp");
            var parameter = ValidParameter();
            parameter.DataRegistrationActionSetting = null;
            parameter.Save(file);
            var doc = XDocument.Load(file);
            doc.Root.Attribute(XName.Get("SettingVersion", CVPPSchemaBase.Default_Namespace)).Value = "1.0";
            doc.Save(file);

            var loaded = PostProcessParameter.Load(file);
            Assert.Equal(PostProcessParameter.Setting_Version, loaded.SettingVersion);
            Assert.Null(loaded.DataRegistrationActionSetting);
            Assert.Throws<FileNotFoundException>(() => PostProcessParameter.Load(Path.Combine(dir, "missing.ppp")));
        }

        [Fact]
        public void ValidateRejectsMissingFolderProtocolAndServer()
        {
            var parameter = ValidParameter();
            parameter.MoveSetting.DestFolder = "";
            Assert.Equal("Folder name is not specified.", Assert.Throws<Exception>(() => parameter.Validate()).Message);
            // A step that is switched off is not checked.
            parameter.DoMoveMeasurementData = false;
            parameter.Validate();

            parameter.AnalysisSoftActionSetting.ProtocolList[0].Name = "";
            Assert.Equal("Protocol name is not specified.", Assert.Throws<Exception>(() => parameter.Validate()).Message);
            parameter.AnalysisSoftActionSetting.ActionType = AnalysisActionTypeEnum.Notify;
            parameter.Validate();

            parameter.DataRegistrationActionSetting.ServerHostName = "   ";
            Assert.Throws<Exception>(() => parameter.Validate());
        }

        [Fact]
        public void PostProcessJobSavesWithItsActionsAndLogsAndLoadsBack()
        {
            string file = Path.Combine(dir, PostProcess.File_Name);
            var job = PostProcess.GetDefaultValue();
            job.Key = 7;
            job.PostProcessActionList.MoveAction = new CorrectMoveAction { SourcePath = "src", DestPath = "dst", RemoveSource = true, CorrectSetting = CorrectSetting.GetDefaultValue() };
            job.PostProcessActionList.SendAnalysisActionList.Add(new SendAnalysisAction { ActionType = AnalysisActionTypeEnum.Analysis, ProtocolName = "p", AnalysisDeviceName = "d", LogonUserName = "u" });
            job.AddLog(LogLevelEnum.Error, "Copy", "Disk full  ");
            job.Save(file);

            var loaded = PostProcess.Load(file);
            Assert.Equal(job, loaded);
            var move = Assert.IsType<CorrectMoveAction>(loaded.PostProcessActionList.MoveAction);
            Assert.Equal("dst", move.DestPath);
            Assert.Equal("p", Assert.Single(loaded.PostProcessActionList.SendAnalysisActionList).ProtocolName);
            Assert.Equal("Disk full", Assert.Single(loaded.PostProcessLogList.LogList).Message);
            Assert.Equal("Copy,Disk full  ", loaded.LastErrorMessage);
            Assert.Equal("Move and Correct and Auto Analysis", loaded.PostProcessActionList.GetActionText());
            Assert.Empty(PostProcess.Load(file, false).PostProcessLogList.LogList);
        }

        [Fact]
        public void WorkListIsCreatedWhenMissingAndNegativeKeysAreClamped()
        {
            string file = Path.Combine(dir, PostProcessWorkList.File_Name);
            Assert.Empty(PostProcessWorkList.Load(file).TargetFolderList);
            Assert.True(File.Exists(file));

            var list = PostProcessWorkList.GetDefaultValue();
            list.LastUsingKey = -5;
            list.TargetFolderList.Add(new TargetFolder { Key = 2, Path = "folder", Status = StatusEnum.Waiting });
            list.Save(file);
            var loaded = PostProcessWorkList.Load(file);
            Assert.Equal(0, loaded.LastUsingKey);
            Assert.Equal("folder", Assert.Single(loaded.TargetFolderList).Path);
        }

        [Fact]
        public void LogLevelsMapToLoggerLevelsAndBack()
        {
            Assert.Equal(Logger.Level.Log, PostProcessLog.CastLogLevel(LogLevelEnum.Information));
            Assert.Equal(Logger.Level.Exception, PostProcessLog.CastLogLevel(LogLevelEnum.Error));
            Assert.Equal(LogLevelEnum.Information, PostProcessLog.CastLogLevel(Logger.Level.TestLog));
            Assert.Equal(LogLevelEnum.Error, PostProcessLog.CastLogLevel(Logger.Level.Exception));
        }
    }
}
