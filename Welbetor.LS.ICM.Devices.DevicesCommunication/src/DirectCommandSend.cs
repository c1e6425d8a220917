/*
 * Sends raw text commands through a RemoteDeviceSerial and reads one field from the
 * comma-separated reply. Unlike the device bases, commands get no device prefix.
 * CombineGetCommandStr builds a query, and GetParameterString sends any command and returns field
 * ParameterIndex.
 */
using System;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    public class DirectCommandSend
    {
        protected static readonly string Query = "?";
        protected static readonly string ReturnOK = "OK";
        protected static readonly string ReturnError = "ERROR";
        protected static readonly char[] Delimiters = new char[] { ',' };

        /// <summary>
        /// Derived classes can override these getters to match a different reply layout.
        /// </summary>
        protected virtual int ResultIndex { get; private set; } = 2;
        protected virtual int ParameterIndex { get; private set; } = 3;
        protected virtual int AdditoinalParamIndex { get; private set; } = 4;
        protected readonly int ch = 1;

        public bool IsDummy { get; set; } = false;

        public RemoteDeviceSerial Remote { get; set; }

        public DirectCommandSend(RemoteDeviceSerial remote)
        {
            this.Remote = remote;
        }

        #region コマンド作成メソッド

        public string CombineGetCommandStr(string command, int ch)
        {
            // Commands beginning with an underscore are rejected with NotImplementedException, and
            // a null command throws from StartsWith.
            if (command.StartsWith("_"))
            {
                throw new NotImplementedException();
            }

            // For example, "ABC" with channel 1 gives "ABC,1,?".
            string combinedCmd
                = command
                + Delimiters[0].ToString()
                + ch.ToString()
                + Delimiters[0].ToString()
                + Query;

            return combinedCmd;
        }

        #endregion

        #region デバイスとのコマンドのやり取り

        public string GetParameterString(string command)
        {
            // With the default ParameterIndex of 3, the fourth field is returned, so a reply
            // "a,b,c,d" gives "d"; a reply with fewer than four fields throws.
            return this.SendAndReceiveCommand(command).Split(Delimiters)[this.ParameterIndex];
        }

        /// <summary>
        /// コントローラへのコマンド送信／返却文字列の取得
        /// </summary>
        /// <param name="command">発行コマンド文字</param>
        /// <returns>返却された文字列</returns>
        protected string SendAndReceiveCommand(string command, int? timeout = null)
        {
            RemoteDeviceBaseCommandResult retCode;

            object[] optionHeaders = null;

            //デバイスへコマンド発行
            this.Remote.SendBaseCommand(out retCode, command, timeout, optionHeaders);

            return retCode.ReceivedData;
        }

        #endregion
    }
}
