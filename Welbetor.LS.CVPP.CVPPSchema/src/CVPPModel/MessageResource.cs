namespace Welbetor.LS.CVPP.CVPPModel
{
    /// <summary>
    /// The messages the schema settings' Validate methods throw.
    /// </summary>
    public class MessageResource
    {
        /// <summary>
        /// These are fixed English strings. Each getter returns the same text on every call, and
        /// none of them is localized.
        /// </summary>
        public static string Dest_Folder_Error { get { return "Folder name is not specified."; } }

        public static string Protocol_Error { get { return "Protocol name is not specified."; } }

        public static string CLInvalidServerName_Error { get { return "Server name is not specified."; } }

        public static string CLInvalidLoginUserName_Error { get { return "Login user name is not specified."; } }
    }
}
