/*
 * Declares a contract for preparing an analysis job from file paths or from loaded measurement
 * data and protocol, then starting or stopping it.
 */
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public interface IAnalysisJobProvider
    {
		bool InitJob(string measurementPath, string protocolPath, bool initRangeSettting);
		bool InitJob(MeasurementDataProvider measurementData, AnalysisProtocol protocol, bool isFastAnalysisMode);
		void StartAnalysis(string analysisFolderSuffix);
		void Stop();
    }
}
