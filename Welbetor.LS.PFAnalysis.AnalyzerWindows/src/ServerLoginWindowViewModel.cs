using System;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// View model of ServerLoginWindow: the analysis server's address, the user and the password, and the login.
    /// </summary>
    public class ServerLoginWindowViewModel : LS.PF.ControlLibrary.ViewModelBase
    {
        public ServerLoginWindowViewModel(string server, string userID)
        {
            this.server = server;
            this.userID = userID;
        }

        string server;
        public string Server
        {
            get { return server; }
            set
            {
                this.server = value;
                this.RaisePropertyChanged("Server");
            }
        }

        string userID;
        public string UserID
        {
            get { return userID; }
            set
            {
                this.userID = value;
                this.RaisePropertyChanged("UserID");
            }
        }

        string password;
        public string Password
        {
            get { return password; }
            set
            {
                this.password = value;
                this.RaisePropertyChanged("Password");
            }
        }

        /// <summary>
        /// Logs in to the server; Item1 is success and Item2 the message.
        /// </summary>
        public Tuple<bool, string> Connect()
        {
            return AppProvider.Current.Analyzer.WelbetorServerProvider.Login(this.Server, this.UserID, this.Password);
        }
    }
}
