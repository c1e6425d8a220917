/*
 * Holds an account type and a user name. GetWindowsUserAccount fills both from the current
 * process: it marks the account as Windows and takes the name that Environment.UserName reports.
 */
using System;

namespace Welbetor.LS.PFAnalysis.Model
{
    public class AccountInfo
    {
        public static AccountInfo GetWindowsUserAccount()
        {
            return new AccountInfo()
            {
                Type = AccountType.Windows,
                UserName = System.Environment.UserName
            };
        }

        private AccountType type;
        public AccountType Type
        {
            get { return type; }
            set { type = value; }
        }

        private string userName;
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }
    }
}
