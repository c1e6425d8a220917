/*
 * Holds the state of a login form that offers either Windows or database login. The Type setting
 * decides what UserName and Server report: in Windows mode they give the current OS user and a
 * fixed local server and ignore writes, while in Database mode they read and write UserNameDB and
 * ServerDB. Connect turns the current mode into a success flag and message.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class LoginWindowViewModel : LS.PF.ControlLibrary.ViewModelBase
    {
        public enum LoginType
        {
            Windows,
            Database
        }

        LoginType type = LoginType.Windows;

        public LoginType Type
        {
            get { return type; }
            // UserName and Server getters both depend on Type, so their change notifications are
            // raised too; otherwise bound views would keep showing the previous mode's values.
            set
            {
                this.type = value;
                this.RaisePropertyChanged("Type");
                this.RaisePropertyChanged("UserName");
                this.RaisePropertyChanged("Server");
            }
        }

        public string UserName
        {
            get
            {
                if (this.Type == LoginType.Windows)
                    return System.Environment.UserName;
                else
                    return this.userName_DB;
            }
            // Writes in Windows mode are silently dropped, so an edit bound here changes nothing
            // until Type is Database.
            set
            {
                if (this.Type == LoginType.Windows)
                    return;
                else
                {
                    if (this.Type == LoginType.Database)
                        this.UserNameDB = value;
                }
            }
        }
        string userName_DB;
        public string UserNameDB
        {
            get { return userName_DB; }
            set
            {
                this.userName_DB = value;
                this.RaisePropertyChanged("UserNameDB");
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

        public string Server
        {
            // Windows mode always reports the fixed local server name.
            get
            {
                if (this.Type == LoginType.Windows)
                    return "localhost";
                else
                     return this.serverDB;
            }
            set
            {
                if (this.Type == LoginType.Windows)
                    return;
                else
                {
                    if (this.Type == LoginType.Database)
                        this.ServerDB = value;
                }
            }
        }

        string serverDB;
        public string ServerDB
        {
            get { return serverDB; }
            set
            {
                this.serverDB = value;
                this.RaisePropertyChanged("ServerDB");
            }
        }

        /// <summary>
        /// Only Windows mode calls the provider; in Database mode result stays null, so the caller
        /// gets false with a fixed message.
        /// </summary>
        public System.Tuple<bool,string> Connect()
        {
            Provider.CommandResult result = null;
            if (this.type == LoginType.Windows)
                result = Provider.PFCommands.LoginWindowsUser();

            if (result != null)
                return new System.Tuple<bool, string>(result.Result, result.Message);
            else
                return new System.Tuple<bool, string>(false, "Not Implemented");
        }
    }
}
