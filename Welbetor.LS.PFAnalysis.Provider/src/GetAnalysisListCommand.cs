/*
 * Starts a folder search through AnalysisFolderSearcher, passing the caller's progress and
 * completion delegates straight through, then writes a trace entry with the path. Unlike the other
 * commands, it changes no software status and has no Stop.
 */
using System;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class GetAnalysisListCommand : IDisposable
    {
        AnalysisFolderSearcher engine = new AnalysisFolderSearcher();
        internal AnalysisFolderSearcher Engine { get { return this.engine; } set { this.engine = value; } }

        public void Exec(string path, Action<string, int, string> progressCallBack, Action complete)
        {
            this.Engine.SearchData(path, progressCallBack, complete);
            // Written after SearchData returns, not when complete is called.
            PFCommands.Logger.Write(null, new TraceLog("GetAnalysisListCommand::" + path));
        }

        #region IDisposable メンバ

        public void Dispose()
        {
            if (this.engine != null)
            {
                this.engine.Dispose();
                this.engine = null;
            }
        }

        #endregion
    }
}
