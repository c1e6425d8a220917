/*
 * Reuses the measurement deletion flow as it stands, changing only the trace prefix and the word
 * used in log text.
 */
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class DeleteAnalysisCommand : DeleteMeasurementCommand
    {

        public DeleteAnalysisCommand()
        {
            this.commandName = "DeleteAnalysisCommand";
            this.targetStr = "Analysis";
        }
    }
}
