using System;
using System.Security;
using System.Runtime.InteropServices;

namespace Welbetor.LS.ICM.Analysis.DBManager.Basic
{
    /// <summary>
    /// Class for centralized management of passwords in secure form
    /// </summary>
    internal class SecureStringValue:IDisposable
    {
        /// <summary>
        /// The secure value
        /// </summary>
        private SecureString secureValue = new SecureString();


        /// <summary>
        /// Finalizes an instance of the <see cref="SecureStringValue" /> class.
        /// </summary>
        ~SecureStringValue()
        {
            // Release the secure string
            Dispose();
        }

        /// <summary>
        /// Gets or sets the secure value.
        /// </summary>
        /// <value>The secure value.</value>
        public SecureString SecureValue
        {
            get
            {
                return this.secureValue;
            }

            set
            {
                this.secureValue = value;
            }
        }

        /// <summary>
        /// Sets the secure string.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetSecureString(string value)
        {
            // Clearing first makes a second call replace the stored value instead of appending to
            // it; value must not be null.
            secureValue.Clear();
            foreach (char c in value)
            {
                secureValue.AppendChar(c);
            }
        }

        /// <summary>
        /// Restores the secure string.
        /// </summary>
        /// <returns>System.String.</returns>
        public string RestoreSecureString()
        {
            IntPtr valuePtr = IntPtr.Zero;
            string returnStr = string.Empty;
            try
            {
                // Exactly Length characters are copied, so the unmanaged buffer's terminator is
                // not included.
                char[] value = new char[this.secureValue.Length];
                valuePtr = Marshal.SecureStringToCoTaskMemUnicode(this.secureValue);
                Marshal.Copy(valuePtr, value, 0, value.Length);
                returnStr = new string(value);
            }
            finally
            {
                // The unmanaged copy is zeroed and freed even if the copy fails; the returned
                // string itself is an ordinary managed string.
                if (valuePtr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeCoTaskMemUnicode(valuePtr);
                }
            }
            return returnStr;
        }

        /// <summary>
        /// Releases the secure string.
        /// </summary>
        public void Dispose()
        {
            secureValue.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
