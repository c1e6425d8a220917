/*
 * Builds comma-separated text commands, sends them through a RemoteDeviceSerial and parses fields
 * from the reply. MakeCommand joins PrimaryChar, the secondary command, the channel and an
 * optional parameter, and AddQuery appends ",?" for reads. Every Get method splits the reply on
 * commas and reads from index ReturnParam1 onward. The Set methods send the command and do not use
 * the reply text.
 */
using System;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    /*
     *  This is sample
     */

    public class DeviceXXX
    {
        // クエリーを示すキャラクタ //
        private const string QUERY = "?";

        // 装置からのOK応答 //
        protected const string RETURN_OK = "OK";

        // 装置からのERROR応答 //
        protected const string RETURN_ERROR = "ERROR";

        // 値が格納されているインデックス //
        protected const int RETURN_VALUE = 1;

        // 値が格納されているインデックス //
        public const int RETURN_PARAM1 = 2;

        // 区切り文字 //
        protected static readonly char[] DELIMITERS = new char[] { ',' };

        // デバイスへのインスタンス //
        private RemoteDeviceSerial remote;

        //プライマリコマンドキャラクター //
        private string primaryChar;

        // クエリー及びパラメーター設定時にパラメーターが格納されているインデックス //
        private int returnParam1 = RETURN_PARAM1;

        /// <summary>
        /// Field index of the first value in a reply, 2 by default; changing it affects every Get
        /// method of this instance.
        /// </summary>
        public int ReturnParam1
        {
            get { return returnParam1; }
            set { returnParam1 = value; }
        }

        protected RemoteDeviceSerial Remote
        {
            get { return remote; }
            set { remote = value; }
        }

        /// <summary>
        /// Until a derived class sets it, PrimaryChar is null, and string concatenation treats null
        /// as empty, so commands then begin with the secondary command.
        /// </summary>
        protected string PrimaryChar
        {
            get { return primaryChar; }
            set { primaryChar = value; }
        }



        // コンストラクタ //
        public DeviceXXX(RemoteDeviceSerial remoteDevice)
        {
            Remote = remoteDevice;
        }

        // コマンドの作成 //
        protected string MakeCommand(string secondaryCommand, int ch)
        {
            // For example, PrimaryChar "A", command "X" and channel 2 give "AX,2"; the overload
            // that takes a parameter of 5 gives "AX,2,5".
            return PrimaryChar + secondaryCommand + DELIMITERS[0] + ch;
        }

        // コマンドの作成 //
        protected string MakeCommand(string secondaryCommand, int ch, int param)
        {
            return MakeCommand(secondaryCommand, ch) + DELIMITERS[0] + param;
        }




        // クエリーの付加 //
        protected string AddQuery(string command)
        {
            // Appends a comma and the query mark, so "AX,2" becomes "AX,2,?".
            return command + DELIMITERS[0] + QUERY;
        }

        // コントローラへのコマンド送信／返却文字列の取得 //
        public string SendAndReceiveCommand(string command, int? timeout = null)
        {
            // 呼び出しパラメータの宣言 //
            RemoteDeviceBaseCommandResult retCode; // 実行結果(エラーコード) //

            // No option headers are sent, and timeout is passed on as given, including null.
            object[] optionHeaders = null;

            //デバイスへコマンド発行 //
            remote.SendBaseCommand(out retCode, command, timeout, optionHeaders);

            // Only ReceivedData is returned; the rest of the result is not read.
            return retCode.ReceivedData;
        }

        // パラメーターの取得 //
        public int GetParameter(string secondaryCommand, int ch)
        {
            // Reads field ReturnParam1 of the reply as an int: with the default index 2, a reply
            // "a,b,15" gives 15. int.Parse throws on a non-numeric field, and the index throws
            // when the reply has fewer fields.
            string command = AddQuery(MakeCommand(secondaryCommand, ch));

            // Return value
            return int.Parse(SendAndReceiveCommand(command).Split(DELIMITERS)[this.ReturnParam1]);
        }
        // パラメーターの取得 //
        public int GetParameterWithTimeout(string secondaryCommand, int ch, int timeout_ms)
        {
            // Same as GetParameter(secondaryCommand, ch), but passes timeout_ms to the send.
            string command = AddQuery(MakeCommand(secondaryCommand, ch));
            // Return value
            return int.Parse(SendAndReceiveCommand(command, timeout_ms).Split(DELIMITERS)[this.ReturnParam1]);
        }

        public int GetParameter(string secondaryCommand, int ch, int param)
        {
            string command = AddQuery(MakeCommand(secondaryCommand, ch, param));

            // Return value
            return int.Parse(SendAndReceiveCommand(command).Split(DELIMITERS)[this.ReturnParam1]);
        }

        public float GetParameterFloat(string secondaryCommand, int ch)
        {
            // The field is parsed with the invariant culture, so a decimal point is read the same
            // way under any system locale.
            string command = AddQuery(MakeCommand(secondaryCommand, ch));

            // Return value
            return float.Parse(SendAndReceiveCommand(command).Split(DELIMITERS)[this.ReturnParam1], System.Globalization.CultureInfo.InvariantCulture);
        }

        public string GetParameterString(string secondaryCommand, int ch)
        {
            string command = AddQuery(MakeCommand(secondaryCommand, ch));

            // Return value
            return SendAndReceiveCommand(command).Split(DELIMITERS)[this.ReturnParam1];
        }
        // パラメーターの取得 //
        // パラメーターの取得 (チャンネルなし) //
        public int GetParameter(string secondaryCommand)
        {
            // A query without a channel: primary "A" and command "X" give "AX,?".
            string command = AddQuery(PrimaryChar + secondaryCommand);

            // Return value
            return int.Parse(SendAndReceiveCommand(command).Split(DELIMITERS)[this.ReturnParam1]);
        }

        public float GetParameterFloat(string secondaryCommand)
        {
            // Channel-less reads put only PrimaryChar and the command before the query, the same
            // as the int overload above.
            string command = AddQuery(PrimaryChar + secondaryCommand);

            // Return value
            return float.Parse(SendAndReceiveCommand(command).Split(DELIMITERS)[this.ReturnParam1], System.Globalization.CultureInfo.InvariantCulture);
        }

        public string GetParameterString(string secondaryCommand)
        {
            string command = AddQuery(PrimaryChar + secondaryCommand);

            // Return value
            return SendAndReceiveCommand(command).Split(DELIMITERS)[this.ReturnParam1];
        }

        public List<int> GetParameterIntList(string secondaryCommand, int ch)
        {
            string command = AddQuery(MakeCommand(secondaryCommand, ch));

            string[] receivedParam = SendAndReceiveCommand(command).Split(DELIMITERS);

            var paramList = new List<int>();
            // Collects every field from ReturnParam1 to the end, so a reply "a,b,1,2,3" gives [1,
            // 2, 3]; a reply with too few fields gives an empty list instead of throwing.
            for (int i = this.ReturnParam1; i < receivedParam.Length; i++)
            {
                paramList.Add(int.Parse(receivedParam[i]));
            }

            return paramList;
        }

        public List<int> GetParameterIntList(string secondaryCommand, int ch, int param)
        {
            string command = AddQuery(MakeCommand(secondaryCommand, ch, param));

            string[] receivedParam = SendAndReceiveCommand(command).Split(DELIMITERS);

            var paramList = new List<int>();
            for (int i = this.ReturnParam1; i < receivedParam.Length; i++)
            {
                paramList.Add(int.Parse(receivedParam[i]));
            }

            return paramList;
        }

        public List<string> GetParameterStringList(string secondaryCommand, int ch)
        {
            string command = AddQuery(MakeCommand(secondaryCommand, ch));

            string[] receivedParam = SendAndReceiveCommand(command).Split(DELIMITERS);

            var paramList = new List<string>();
            // Same range as the int list, with the text fields kept as they are.
            for (int i = this.ReturnParam1; i < receivedParam.Length; i++)
            {
                paramList.Add(receivedParam[i]);
            }

            return paramList;
        }

        // パラメータの設定 -無し版 //
        public void SetParameter(string secondaryCommand, int ch)
        {
            // Sends the command and channel with no query mark; the reply is received and then not
            // used.
            string command;
            command = MakeCommand(secondaryCommand, ch);

            SendAndReceiveCommand(command);
        }

        // パラメータの設定 -有り版 //
        public void SetParameter(string secondaryCommand, int ch, int param)
        {
            string command;
            command = MakeCommand(secondaryCommand, ch);
            // Produces the same text as MakeCommand(secondaryCommand, ch, param).
            command += DELIMITERS[0].ToString() + param;

            SendAndReceiveCommand(command);
        }

        public void SetParameter(string secondaryCommand, int ch, float param)
        {
            string command;
            command = MakeCommand(secondaryCommand, ch);
            // The custom format ".00000" gives five decimals and no leading zero. For example, 0.5
            // becomes ".50000" and 12.3 becomes "12.30000", with a point as decimal separator.
            command += DELIMITERS[0] + param.ToString(".00000", System.Globalization.CultureInfo.InvariantCulture);

            SendAndReceiveCommand(command);
        }

        public void SetParameter(string secondaryCommand, int ch, string param)
        {
            string command;
            command = MakeCommand(secondaryCommand, ch);
            // The string is appended unescaped, so a comma inside param adds extra fields to the
            // command.
            command += DELIMITERS[0] + param;

            SendAndReceiveCommand(command);
        }

        public void SetParameter(string secondaryCommand, int ch, int param1, int param2)
        {
            string command;
            command = MakeCommand(secondaryCommand, ch);
            // For example, PrimaryChar "A", command "X", channel 1 and parameters 3 and 4 give
            // "AX,1,3,4".
            command += DELIMITERS[0].ToString() + param1 + DELIMITERS[0].ToString() + param2;

            SendAndReceiveCommand(command);
        }
    }
}
