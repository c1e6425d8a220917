/*
 * Shutdown sequence: logs out any logged-in user, writes the exit log entry while the logger still
 * exists, then disposes the current AppProvider if one is set.
 */
using Welbetor.LS.PFAnalysis.AnalyzerWindows;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.Startup
{
    public class SoftwareDestractor
    {
        /// <summary>
        /// common procedure after close/exit software.
        /// </summary>
        public void Destract(AppProvider app)
        {
            if (app.AccountProvider.IsLogin) PFCommands.Logout();

            app.Logger.Write(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.EXIT_APPLICATION, null));
            if (AppProvider.Current != null) AppProvider.Current.Dispose();
        }
    }
}
