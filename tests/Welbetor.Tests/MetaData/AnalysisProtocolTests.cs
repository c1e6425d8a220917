using System;
using System.IO;
using System.Linq;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Model;
using Xunit;

namespace Welbetor.Tests
{
    public class AnalysisProtocolTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder, and
        /// Dispose deletes it with its contents.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ptl-" + Guid.NewGuid().ToString("N"));

        public AnalysisProtocolTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        [Fact]
        public void AnalysisProtocol_SavedAndLoaded_IsEqual()
        {
            var outputs = new OutputFeatureSettingList { IsOutputCSV = true, OutputPath = "out" };
            outputs.Add(new OutputFeatureSetting { TargetNode = "Nucleus" });
            var protocol = new AnalysisProtocol
            {
                StructVersion = AnalysisProtocol.Struct_Version,
                ProtocolInformation = new FileInformation { Name = "AnalysisProtocol", Version = "1.0", CreateTime = new DateTimeOffset(2020, 1, 2, 3, 4, 5, TimeSpan.Zero), CreateUser = "user" },
                PostProcessList = new PostProcessList { new PostProcess { IsValid = true, ProcessType = PostProcessType.OutputFeature, OutputFeatureSettingList = outputs } },
            };
            string path = Path.Combine(dir, AnalysisProtocol.File_Name);

            protocol.Save(path);
            var loaded = AnalysisProtocol.Load(path);

            // GetString covers the whole protocol, so any field that Save drops or Load misreads
            // fails here.
            Assert.Equal(protocol.GetString(), loaded.GetString());
            // The output feature settings of a post process come back with it.
            Assert.Equal("Nucleus", loaded.PostProcessList.Single().OutputFeatureSettingList.Single().TargetNode);
        }

        [Fact]
        public void UserSetting_LoadOrCreate_WritesDefaultsOnceAndKeepsABrokenFile()
        {
            string path = Path.Combine(dir, "UserSetting.xml");

            var created = UserSetting.LoadOrCreate(path, "user");
            Assert.True(File.Exists(path));
            Assert.Equal("user", created.FileInformation.CreateUser);
            // Set to 1 so it differs from the default 0 that the fallback below checks; the reload
            // can then tell the saved file from fresh defaults.
            created.ConvertParameter.CQ1ConvertParameter.DefaultImagingTimeMode = (Welbetor.LS.PFData.MetaData.CQ1.CQ1MetaDataConvertParameter.ImagingTimeMode)1;
            created.Save(path, "other");

            // An existing file is loaded, not recreated. CreateUser stays the first user, "third"
            // is recorded nowhere, and the user passed to Save becomes LastUpdateUser.
            var loaded = UserSetting.LoadOrCreate(path, "third");
            Assert.Equal("user", loaded.FileInformation.CreateUser);
            Assert.Equal("other", loaded.FileInformation.LastUpdateUser);
            Assert.Equal(created.GetElement().ToString(), loaded.GetElement().ToString());

            // An unreadable file gives the defaults and is left on disk as it was.
            File.WriteAllText(path, "broken");
            var fallback = UserSetting.LoadOrCreate(path, "user");
            Assert.Equal((Welbetor.LS.PFData.MetaData.CQ1.CQ1MetaDataConvertParameter.ImagingTimeMode)0, fallback.ConvertParameter.CQ1ConvertParameter.DefaultImagingTimeMode);
            // The broken content is still there, so the fallback did not write its defaults over
            // the file.
            Assert.Equal("broken", File.ReadAllText(path));
        }
    }
}
