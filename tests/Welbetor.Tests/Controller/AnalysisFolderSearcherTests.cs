using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Welbetor.LS.PFAnalysis.Controller;
using Xunit;

namespace Welbetor.Tests
{
    public class AnalysisFolderSearcherTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "ctl-search-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // A recursive delete, because the analysis folders still hold their result files.
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Result files are left empty: the searcher goes by their names.
        /// </summary>
        private void MakeAnalysisFolder(string name, params string[] resultFiles)
        {
            var folder = Path.Combine(root, name);
            Directory.CreateDirectory(folder);
            foreach (var file in resultFiles)
            {
                File.WriteAllText(Path.Combine(folder, file), "");
            }
        }

        /// <summary>
        /// Timestamp-named folders come first, newest first; an ended analysis is reported by its
        /// end file; a folder without a result file is left out.
        /// </summary>
        [Fact]
        public void SearchData_ListsAnalysisFoldersTimestampedNewestFirst()
        {
            MakeAnalysisFolder("Other", "AnalysisResultBegin.arf");
            MakeAnalysisFolder("20240101090000_A", "AnalysisResultBegin.arf", "AnalysisResultEnd.arf");
            MakeAnalysisFolder("20240301090000_B", "AnalysisResultBegin.arf");
            // C has the newest timestamp but no result file, so it must not appear.
            MakeAnalysisFolder("20240401090000_C");
            var found = new List<string>();

            using (var searcher = new AnalysisFolderSearcher())
            using (var done = new ManualResetEvent(false))
            {
                // The callback gets the folder, a running count starting at 1, and the result file
                // it found. The last action marks the end of the search.
                searcher.SearchData(root, (folder, count, file) => found.Add(count + " " + Path.GetFileName(folder) + " " + file), () => done.Set());
                // The search runs on another thread, so found is read only after done is set.
                Assert.True(done.WaitOne(10000));
            }

            Assert.Equal(new[]
            {
                "1 20240301090000_B AnalysisResultBegin.arf",
                "2 20240101090000_A AnalysisResultEnd.arf",
                "3 Other AnalysisResultBegin.arf",
            }, found);
        }
    }
}
