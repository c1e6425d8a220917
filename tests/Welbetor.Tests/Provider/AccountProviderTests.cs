using System;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Xunit;

namespace Welbetor.Tests
{
    public class AccountProviderTests
    {
        // The program signs in with the Windows user: handlers of LoginEvent get that account, and
        // LogoutEvent's handlers already see it cleared.
        [Fact]
        public void WindowsLogin_HandsTheUserToLoginHandlers_AndLogoutClearsItBeforeLogoutHandlers()
        {
            var provider = new AccountProvider((s, log) => { });
            AccountInfo loggedIn = null;
            bool? loginStateSeenAtLogout = null;
            provider.LoginEvent += info => loggedIn = info;
            provider.LogoutEvent += () => loginStateSeenAtLogout = provider.IsLogin || provider.Account != null;

            Assert.True(provider.Login());
            Assert.True(provider.IsLogin);
            Assert.Equal(AccountType.Windows, loggedIn.Type);
            Assert.Equal(Environment.UserName, loggedIn.UserName);

            provider.Logout();
            Assert.False(provider.IsLogin);
            Assert.False(loginStateSeenAtLogout);
        }
    }
}
