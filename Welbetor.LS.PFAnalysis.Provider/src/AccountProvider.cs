/*
 * Keeps the login flag and the current account, and writes a trace entry through an injected log
 * action on each login and logout. Windows login fills Account from the Windows user. The internal
 * Login only sets the flag and passes on whatever account is already set. The suspendEvent flag
 * lets a caller hold back LoginEvent or LogoutEvent and raise it later through OnLoginEvent or
 * OnLogout. PFCommands uses this to raise LoginEvent only after the user's settings have loaded.
 */
using System;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class AccountProvider : IDisposable
    {

        /// <summary>
        /// Both events start with an empty handler, so raising them with no subscribers does not
        /// throw.
        /// </summary>
        public event Action<AccountInfo> LoginEvent = (info) => { };

        public event Action LogoutEvent = () => { };

        /// <summary>
        /// Logs go nowhere unless the constructor below is given an action.
        /// </summary>
        private Action<object, ILogObject> WriteLog = (sender, obj) => { };

        public AccountProvider()
        {
        }

        public AccountProvider(Action<object, ILogObject> logAction)
        {
            this.WriteLog = logAction;
        }

        private AccountInfo account;
        public AccountInfo Account
        {
            get { return account; }
            set { account = value; }
        }

        private bool isLogin;
        public bool IsLogin
        {
            get
            {
                return isLogin;
            }
        }

        /// <summary>
        /// The account is not changed here, so LoginEvent passes the currently set account, which
        /// may be null.
        /// </summary>
        internal bool Login(string user, string pass, bool suspendEvent = false)
        {
            bool succeed = true;
            if (succeed)
            {
                isLogin = true;
                // The flag is set before the event, so handlers already see IsLogin as true.
                if(suspendEvent==false) LoginEvent(this.account); // ここを動かしてはいけない
            }
            WriteLog(this, new TraceLog("Login(user=" + user + ") = " + succeed.ToString()));
            return succeed;
        }

        #region WindowsUserを使ってログイン
        /// <summary>
        /// Windowsのアカウントを使用してログイン
        /// </summary>
        public bool Login(bool suspendEvent=false)
        {
            Account = AccountInfo.GetWindowsUserAccount();
            isLogin = true;
            if (suspendEvent == false)
            {
                LoginEvent(this.account);
            }

            WriteLog(this, new TraceLog("LoginWindowsUser(user=" + Account.UserName + ") = true"));

            return true;
        }
        #endregion

        #region Msft固有

        public void Logout(bool suspendEvent = false)
        {
            // The account and the flag are cleared before LogoutEvent, so handlers see a
            // logged-out state.
            account = null;
            isLogin = false;
            if (suspendEvent == false) LogoutEvent(); // ここを動かしてはいけない
            WriteLog(this, new TraceLog("Logout()"));
        }
        public void OnLoginEvent()
        {
            LoginEvent(account);
        }

        public void OnLogout()
        {
            LogoutEvent();
        }
        #endregion

        /// <summary>
        /// Logout, and with it LogoutEvent, runs only when an account is set. A login through the
        /// internal overload with no account leaves it skipped.
        /// </summary>
        public void Dispose()
        {
            if (account != null)
            {
                Logout(false);
            }

            WriteLog = null;
        }
    }
}
