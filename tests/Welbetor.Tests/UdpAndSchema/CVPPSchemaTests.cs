using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.CVPP.CVPPSchema;
using Xunit;
using Logger = Welbetor.LS.CVPP.CVPPUtil.Logger;

namespace Welbetor.Tests
{
    // The schema classes that raise PropertyChanged through the WPF dispatcher (PostProcess,
    // CorrectSetting and the actions) need PresentationFramework, which Mono lacks; these tests
    // go through the classes beneath them.
    public class CVPPSchemaTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "cvpp-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        [Fact]
        public void ApplicationSettingSavesToXmlAndLoadsBack()
        {
            // dir is not created by the test, which is why Dispose checks for it before deleting.
            string file = Path.Combine(dir, ApplicationSetting.File_Name);
            var setting = ApplicationSetting.GetDefaultValueApplicationSetting();
            setting.VerifyFiles = true;
            setting.JobControllerParameter.DefaultPostProcessPath = "default.ppp";
            setting.JobControllerParameter.SuspendMode = SuspendModeEnum.Auto;
            setting.ConditionParameter.DiskMarginMB = 100;
            setting.Save(file);

            var loaded = ApplicationSetting.Load(file);
            Assert.True(loaded.VerifyFiles);
            Assert.Equal("default.ppp", loaded.JobControllerParameter.DefaultPostProcessPath);
            Assert.Equal(SuspendModeEnum.Auto, loaded.JobControllerParameter.SuspendMode);
            Assert.Equal(100, loaded.ConditionParameter.DiskMarginMB);
            // 183 is never set in this test, so a default value has to survive the round trip.
            Assert.Equal(183, loaded.SoftwareLogParameter.MaxFileCount);
            Assert.Equal(setting.FolderInfoList.FolderInfoDic[FolderInfo.PostProcessFolderKey].ProvisionalFolder,
                loaded.FolderInfoList.FolderInfoDic[FolderInfo.PostProcessFolderKey].ProvisionalFolder);

            // A deep copy shares no parameter group with its source.
            var copy = loaded.DeepCopy();
            copy.JobControllerParameter.DefaultPostProcessPath = "other";
            Assert.Equal("default.ppp", loaded.JobControllerParameter.DefaultPostProcessPath);
        }

        [Fact]
        public void LoadRaisesOlderVersionsReadsMissingVerifyFilesAsFalseAndNeedsTheFile()
        {
            string file = Path.Combine(dir, ApplicationSetting.File_Name);
            var setting = ApplicationSetting.GetDefaultValueApplicationSetting();
            setting.VerifyFiles = true;
            setting.Save(file);
            var doc = XDocument.Load(file);
            // The attributes are qualified with the schema namespace, so lookups without ns would
            // find nothing.
            XNamespace ns = CVPPSchemaBase.Default_Namespace;
            // Version 1.0 without a VerifyFiles attribute stands for an older settings file.
            doc.Root.Attribute(ns + "SettingVersion").Value = "1.0";
            doc.Root.Attribute(ns + "VerifyFiles").Remove();
            doc.Save(file);

            var loaded = ApplicationSetting.Load(file);
            // Load raises the version to Setting_Version. The missing VerifyFiles reads as false,
            // not as the true that was saved.
            Assert.Equal(ApplicationSetting.Setting_Version, loaded.SettingVersion);
            Assert.False(loaded.VerifyFiles);
            // A missing settings file throws. PostProcessWorkList.Load instead creates the file,
            // as the work list test shows.
            Assert.Throws<FileNotFoundException>(() => ApplicationSetting.Load(Path.Combine(dir, "missing.xml")));
        }

        [Fact]
        public void ValidateRejectsMissingFolderProtocolAndServer()
        {
            var move = MoveSetting.GetDefaultValue();
            // The default MoveSetting names no folder, so Validate fails with exactly this
            // message.
            Assert.Equal("Folder name is not specified.", Assert.Throws<Exception>(() => move.Validate()).Message);

            var analysis = AnalysisSoftActionSetting.GetDefaultValue();
            analysis.ProtocolList.Add(new AnalysisProtocol { Name = "" });
            // Protocol names are checked only in Analysis mode.
            analysis.Validate();
            analysis.ActionType = AnalysisActionTypeEnum.Analysis;
            Assert.Equal("Protocol name is not specified.", Assert.Throws<Exception>(() => analysis.Validate()).Message);

            // ServerHostName is trimmed on set. A blank name therefore becomes empty and fails
            // Validate.
            var registration = new DataRegistrationActionSetting { ServerHostName = "  host ", LogonUserName = "user" };
            Assert.Equal("host", registration.ServerHostName);
            registration.Validate();
            registration.ServerHostName = "   ";
            Assert.Throws<Exception>(() => registration.Validate());
        }

        [Fact]
        public void WorkListIsCreatedWhenMissingAndNegativeKeysAreClamped()
        {
            string file = Path.Combine(dir, PostProcessWorkList.File_Name);
            // A missing work list is not an error: Load returns an empty list and writes the file.
            Assert.Empty(PostProcessWorkList.Load(file).TargetFolderList);
            Assert.True(File.Exists(file));

            var list = PostProcessWorkList.GetDefaultValue();
            // A negative key comes back as 0 after the save and load.
            list.LastUsingKey = -5;
            list.TargetFolderList.Add(new TargetFolder { Key = 2, Path = "folder", Status = StatusEnum.Waiting });
            list.Save(file);
            var loaded = PostProcessWorkList.Load(file);
            Assert.Equal(0, loaded.LastUsingKey);
            var target = Assert.Single(loaded.TargetFolderList);
            Assert.Equal("folder", target.Path);
            // The loaded item is a different object, so this passes only because TargetFolder
            // equality compares values.
            Assert.Equal(list.TargetFolderList[0], target);
        }

        [Fact]
        public void LogLevelsMapToLoggerLevelsAndBack()
        {
            // The mapping is not one to one: TestLog reads back as Information.
            Assert.Equal(Logger.Level.Log, PostProcessLog.CastLogLevel(LogLevelEnum.Information));
            Assert.Equal(Logger.Level.Exception, PostProcessLog.CastLogLevel(LogLevelEnum.Error));
            Assert.Equal(LogLevelEnum.Information, PostProcessLog.CastLogLevel(Logger.Level.TestLog));
            Assert.Equal(LogLevelEnum.Error, PostProcessLog.CastLogLevel(Logger.Level.Exception));
        }
    }
}
