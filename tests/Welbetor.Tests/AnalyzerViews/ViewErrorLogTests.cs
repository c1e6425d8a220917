using System;
using Welbetor.LS.PFAnalysis.Model;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The error logs of the analyser's views (WPF view models and commands, which Mono cannot load): each
    /// caller casts the log object of its code to HandledException and adds to its Information.
    /// </summary>
    public class ViewErrorLogTests
    {
        [Fact]
        public void EveryViewErrorCode_GivesItsHandledExceptionWithTheError()
        {
            var error = new Exception("failed");
            var codes = new[]
            {
                LogDefineEnum.ANALYSIS_RESULT_LOAD_ERROR,           // detail panel: AnalysisResult load
                LogDefineEnum.REGIONDB_LOAD_ERROR,                  // detail panel: RegionDB load
                LogDefineEnum.FAILED_DELETE_PROTOCOL,               // protocol selector: delete
                LogDefineEnum.FAILED_GET_DISK_FREESPACE,            // system report: free space unknown
                LogDefineEnum.SYSLOG_MINIDUMP_ERROR,                // system report: minidump folder
                LogDefineEnum.SYSLOG_UNAUTHORIZED_ACCESS_EXCEPTION, // report package: a file
                LogDefineEnum.SYSLOG_FILE_NOT_FOUND_EXCEPTION,
                LogDefineEnum.SYSLOG_EXCEPTION,
                LogDefineEnum.CSV_OUTPUT_ERROR,                     // cell information panel: CSV save
            };

            foreach (var code in codes)
            {
                var log = AlarmInfoDictionary.GetLogObject(code, error) as HandledException;
                Assert.True(log != null, code + " gives no HandledException");
                Assert.Equal((int)code, log.Code);
                Assert.Same(error, log.InnerException);
            }
        }
    }
}
