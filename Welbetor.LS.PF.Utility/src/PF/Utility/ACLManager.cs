/*
 * Makes sure a directory exists and that a named account has an allow rule with exactly
 * FullControl rights on it, adding one if not. SetDirectoryAccessRuleToFullControl creates the
 * directory when it is missing and asks CheckAccessRule whether a matching rule is already in
 * effect. It writes a new ACL only when no such rule is found, and any exception along the way
 * becomes a false result.
 */
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Welbetor.LS.PF.Utility
{
    public class ACLManager
    {
        /// <summary>ディレクトリに対して指定ユーザーのフルコントロールが付与してあるか確認し、なければつける。</summary>
        public static bool SetDirectoryAccessRuleToFullControl(string path, string userName)
        {
            try
            {
                var info = new DirectoryInfo(path);
                if (!info.Exists)
                    info.Create();
                // Inherited rules count too, so a FullControl grant coming from a parent folder
                // skips the write.
                if (!ACLManager.CheckAccessRule(info, userName))
                {
                    var fileSecurity = info.GetAccessControl();

                    // ContainerInherit plus ObjectInherit with no propagation flags lets
                    // subfolders and files below the directory inherit the new rule.
                    var inherit = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
                    var propagationFlags = PropagationFlags.None;
                    var accessRule = new FileSystemAccessRule(
                       new NTAccount(userName),
                       FileSystemRights.FullControl,
                       inherit,
                       propagationFlags,
                       AccessControlType.Allow);

                    fileSecurity.AddAccessRule(accessRule);

                    // AddAccessRule only changes the in-memory copy; nothing reaches the disk
                    // until SetAccessControl runs.
                    info.SetAccessControl(fileSecurity);
                }
                return true;
            }
            catch
            {
                return false;
            }

        }

        private static bool CheckAccessRule(DirectoryInfo info, string userName)
        {
            var fileSecurity = info.GetAccessControl();
            // Passing true, true returns both explicit and inherited rules, with identities
            // translated to NTAccount names for the string comparison below.
            var authorizationRuleCollection = fileSecurity.GetAccessRules(true, true, typeof(NTAccount));

            bool result = false;

            foreach (FileSystemAccessRule authorizationRule in authorizationRuleCollection)
            {
                // A match needs the account name to equal userName exactly as a string and the
                // rights to equal FullControl exactly.
                if ((authorizationRule.IdentityReference as NTAccount).Value == userName
                    && authorizationRule.FileSystemRights == FileSystemRights.FullControl)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }
    }
}
