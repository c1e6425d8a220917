/*
 * Static login and logout commands that act on the shared providers of AppProvider.Current.
 * LoginWindowsUser first logs out any logged-in user, saving that user's settings. It then logs in
 * the Windows user with the event held back and loads or creates that user's settings. Only if
 * every step succeeded does it write the login alarm and raise LoginEvent, so handlers see the new
 * user's settings. Logout saves and resets the settings and logs out with LogoutEvent raised.
 */
using System;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class PFCommands
    {
        /// <summary>
        /// Each of these properties resolves AppProvider.Current on every access.
        /// </summary>
        internal static AccountProvider AccountProvider { get { return AppProvider.Current.AccountProvider; } }

        internal static SettingProvider SettingProvider { get { return AppProvider.Current.SettingProvider; } }

        internal static SoftwareStatusProvider StatusProvider { get { return AppProvider.Current.StatusProvider; } }

        internal static LogProvider Logger { get { return AppProvider.Current.Logger; } }

        internal static SingleAnalysisProvider Analyzer { get { return AppProvider.Current.Analyzer; } }

        internal static BatchJobProvider BatchJobProvider { get { return AppProvider.Current.BatchJobProvider; } }

        internal static AutoAnalysisProvider AutoAnalysisProvider { get { return AppProvider.Current.AutoAnalysisProvider; } }

        /// <summary>
        /// 違うユーザがもしログインしていたらLogoutしてから新しいユーザにログインし、
        /// ログインした場合はログインユーザの設定を読み込む
        /// </summary>
        /// <returns>CommandResult</returns>
        public static CommandResult LoginWindowsUser()
        {
            CommandResult cmdResult = new CommandResult();
            if (AccountProvider.IsLogin)
            {
                // Any save exception from Logout_Main is kept in cmdResult, but its Result is
                // overwritten by the next line.
                cmdResult = Logout_Main();
            }

            // The event is held back here so LoginEvent is raised only after the settings below
            // have loaded.
            cmdResult.Result = AccountProvider.Login(suspendEvent: true);
            try
            {
                SettingProvider.LoadOrCreateWindowsUserSetting(AccountProvider);
            }
            catch (Exception ex)
            {
                // Result becomes false, which skips the alarm and LoginEvent below, but IsLogin
                // stays true from the Login call.
                cmdResult.Result = false;
                cmdResult.Exception = ex;
            }

            Logger.Write(null, new TraceLog("LoginWindowsUser::" + cmdResult.ToString()));
            if (cmdResult.Result)
            {
                Logger.Write(null, AlarmInfoDictionary.GetLogObject(LogDefineEnum.LOGIN_SOFTWARE));
                // Raised last, after the account and settings are in place.
                AccountProvider.OnLoginEvent();
            }
            return cmdResult;
        }

        public static CommandResult Logout()
        {
            CommandResult cmdResult = Logout_Main();

            Logger.Write(null, new TraceLog("Logout::" + cmdResult.ToString()));

            // Logout_Main never sets Result to false, so this alarm is written on every call, even
            // when nobody was logged in.
            if (cmdResult.Result)
            {
                Logger.Write(null, AlarmInfoDictionary.GetLogObject(LogDefineEnum.LOGOUT_SOFTWARE));
            }
            return cmdResult;
        }



        /// <summary>
        /// ユーザが変った場合、ユーザ情報をセーブするだけ実施
        /// ユーザが変らない場合は何もしない
        /// </summary>
        /// <returns></returns>
        private static CommandResult Logout_Main()
        {
            // Result stays true. A failed save is recorded only in Exception, and the logout still
            // goes ahead.
            CommandResult cmdResult = new CommandResult() {Result = true};
            if (AccountProvider.IsLogin)
            {
                try
                {
                    SettingProvider.SaveUserSetting(AccountProvider.Account.UserName);
                }
                catch (Exception ex)
                {
                    cmdResult.Exception = ex;
                }
                // Reset and logout run even when the save threw.
                SettingProvider.ResetUserSetting();
                // LogoutEvent is raised here, so during a user switch in LoginWindowsUser handlers
                // see this logout before the new login.
                AccountProvider.Logout(suspendEvent: false);
            }
            return cmdResult;
        }
    }
}
