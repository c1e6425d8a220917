/*
 * Holds a debug-mode switch, off by default, and a log level, L_INFO by default, as plain settable
 * properties.
 */
namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    public class FWWriteDebug
    {
         public FWWriteDebug()
        {
        }
        #region
        /// <summary>
        /// デバッグモード
        /// </summary>
        private bool debugMode = false;
        public bool DebugMode { get { return this.debugMode; } set { this.debugMode = value; } }

        /// <summary>
        /// ログレベル
        /// </summary>
        private E_LogLevel level = E_LogLevel.L_INFO;
        public E_LogLevel Level { get { return this.level; } set { this.level = value; } }
        #endregion
    }
}
