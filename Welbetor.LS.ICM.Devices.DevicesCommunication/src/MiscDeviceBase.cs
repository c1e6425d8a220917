/*
 * Base for devices that use a comma-separated text protocol over a RemoteDeviceSerial. Every
 * command starts with the subclass's DeviceID, followed by the command name and the channel. The
 * CombineSetCommandStr overloads append values, and the CombineGetCommandStr overloads also append
 * ",?" for reads. The Get methods send a command, split the reply on commas and read from
 * ParameterIndex, while SetParameter sends and does not look at the reply. Floats are formatted
 * and parsed with the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    /// <summary>
    /// プリアンプなどのベース
    /// </summary>
    public abstract class MiscDeviceBase
    {
        protected static readonly string Query = "?";
        protected static readonly string ReturnOK = "OK";
        protected static readonly string ReturnError = "ERROR";
        protected static readonly char[] Delimiters = new char[] { ',' };

        /// <summary>
        /// Prefix placed in front of every command built here; each subclass supplies it.
        /// </summary>
        protected abstract string DeviceID { get; }

        protected virtual int ResultIndex { get; private set; } = 2;
        /// <summary>
        /// Field index of the first value in a reply; derived classes can override it to read from
        /// another position.
        /// </summary>
        protected virtual int ParameterIndex { get; private set; } = 3;
        protected virtual int AdditoinalParamIndex { get; private set; } = 4;
        protected readonly int ch = 1;

        public bool IsDummy { get; set; } = false;

        public RemoteDeviceSerial Remote { get; set; }

        /// <summary>
        /// With this constructor, Remote stays null until it is assigned, and every send
        /// dereferences it.
        /// </summary>
        public MiscDeviceBase()
        {
        }

        public MiscDeviceBase(RemoteDeviceSerial remote)
        {
            this.Remote = remote;
        }

        #region コマンド作成メソッド

        /// <summary>
        /// コマンドの作成を行います。
        /// </summary>
        /// <param name="command">コマンド</param>
        /// <param name="ch">チャンネル</param>
        /// <returns>コマンド文字列</returns>
        protected string CombineSetCommandStr(string command, int ch)
        {
            // For example, DeviceID "D", command "S" and channel 1 give "DS,1".
            string combinedCmd
                = DeviceID
                + command
                + Delimiters[0].ToString()
                + ch.ToString();

            return combinedCmd;
        }

        protected string CombineSetCommandStr(string command, int ch, int param)
        {
            // The int is written with plain ToString, so param 5 gives "DS,1,5".
            string combinedCmd
                = DeviceID
                + command
                + Delimiters[0].ToString()
                + ch.ToString()
                + Delimiters[0].ToString()
                + param.ToString();

            return combinedCmd;
        }

        /// <summary>
        /// The string goes in as it is, so any comma in it adds more fields to the command.
        /// </summary>
        protected string CombineSetCommandStr(string command, int ch, string param)
        {
            string combinedCmd
                = DeviceID
                + command
                + Delimiters[0].ToString()
                + ch.ToString()
                + Delimiters[0].ToString()
                + param;

            return combinedCmd;
        }

        /// <summary>
        /// The float is written with the invariant culture, so the decimal separator is always a point.
        /// </summary>
        protected string CombineSetCommandStr(string command, int ch, float param)
        {
            // The value uses default formatting rather than a fixed number of decimals, so 0.5 is
            // sent as "0.5" and 2 as "2".
            string combinedCmd
                = DeviceID
                + command
                + Delimiters[0].ToString()
                + ch.ToString()
                + Delimiters[0].ToString()
                + param.ToString(CultureInfo.InvariantCulture);

            return combinedCmd;
        }

        protected string CombineSetCommandStr(string command, int ch, int param1, int param2)
        {
            // For example, parameters 3 and 4 give "DS,1,3,4".
            string combinedCmd
                = DeviceID
                + command
                + Delimiters[0].ToString()
                + ch.ToString()
                + Delimiters[0].ToString()
                + param1.ToString()
                + Delimiters[0].ToString()
                + param2.ToString();

            return combinedCmd;
        }

        /// <summary>
        /// Both floats are written with the invariant culture.
        /// </summary>
        protected string CombineSetCommandStr(string command, int ch, float param1, float param2)
        {
            // For example, 1.5 and 2.25 give "DS,1,1.5,2.25".
            string combinedCmd
                = DeviceID
                + command
                + Delimiters[0].ToString()
                + ch.ToString()
                + Delimiters[0].ToString()
                + param1.ToString(CultureInfo.InvariantCulture)
                + Delimiters[0].ToString()
                + param2.ToString(CultureInfo.InvariantCulture);

            return combinedCmd;
        }

        protected string CombineSetCommandStr(string command, int ch, int param1, float param2)
        {
            // The int is written with plain ToString and the float with the invariant culture, for
            // example "DS,1,2,0.5".
            string combinedCmd
                = DeviceID
                + command
                + Delimiters[0].ToString()
                + ch.ToString()
                + Delimiters[0].ToString()
                + param1.ToString()
                + Delimiters[0].ToString()
                + param2.ToString(CultureInfo.InvariantCulture);

            return combinedCmd;
        }

        protected string CombineSetCommandStr(string command, int ch, List<int> paramList)
        {
            // Shares its joiner with the list query overload, which differs only by the trailing
            // ",?".
            return this.CombineCommandStr(command, ch, paramList);
        }

        /// <summary>
        /// Mixed values, the first one being the channel: ("PX", 1, "IND", 2) gives "PX,1,IND,2".
        /// Each value is written with the invariant culture.
        /// </summary>
        protected string CombineSetCommandStr(string command, params object[] paramList)
        {
            // An empty paramList yields DeviceID and the command alone, with no channel;
            // Convert.ToString turns a null entry into an empty field.
            string combinedCmd = DeviceID + command;

            foreach (object param in paramList)
            {
                combinedCmd = combinedCmd + Delimiters[0].ToString() + Convert.ToString(param, CultureInfo.InvariantCulture);
            }

            return combinedCmd;
        }

        /// <summary>
        /// コマンドの作成を行います。
        /// </summary>
        /// <param name="command">コマンド</param>
        /// <param name="ch">チャンネル</param>
        /// <returns>コマンド文字列</returns>
        protected string CombineGetCommandStr(string command, int ch)
        {
            // For example, DeviceID "D", command "G" and channel 2 give "DG,2,?".
            string combinedCmd
                = DeviceID
                + command
                + Delimiters[0].ToString()
                + ch.ToString()
                + Delimiters[0].ToString()
                + Query;

            return combinedCmd;
        }

        protected string CombineGetCommandStr(string command, int ch, int param)
        {
            // For example, param 7 gives "DG,2,7,?".
            string combinedCmd
                = DeviceID
                + command
                + Delimiters[0].ToString()
                + ch.ToString()
                + Delimiters[0].ToString()
                + param.ToString()
                + Delimiters[0].ToString()
                + Query;

            return combinedCmd;
        }

        protected string CombineGetCommandStr(string command, int ch, List<int> paramList)
        {
            // For example, list [4, 5] on "G" with channel 1 gives "DG,1,4,5,?".
            return this.CombineCommandStr(command, ch, paramList) + Delimiters[0].ToString() + Query;
        }

        /// <summary>
        /// パラメータリストを連結したコマンドの作成を行います。
        /// </summary>
        /// <param name="command">コマンド</param>
        /// <param name="ch">チャンネル</param>
        /// <param name="paramList">パラメータリスト</param>
        /// <returns>コマンド文字列</returns>
        private string CombineCommandStr(string command, int ch, List<int> paramList)
        {
            // An empty list leaves just the DeviceID, command and channel.
            string combinedCmd
                = DeviceID
                + command
                + Delimiters[0].ToString()
                + ch.ToString();

            foreach (int param in paramList)
            {
                combinedCmd = combinedCmd + Delimiters[0].ToString() + param.ToString();
            }

            return combinedCmd;
        }

        #endregion

        #region デバイスとのコマンドのやり取り

        /// <summary>
        /// コントローラへのコマンド送信／返却文字列の取得
        /// </summary>
        /// <param name="command">発行コマンド文字</param>
        /// <returns>返却された文字列</returns>
        public string SendAndReceiveCommand(string command, int? timeout = null)
        {
            RemoteDeviceBaseCommandResult retCode;

            // No option headers are sent, and a null timeout is passed on unchanged.
            object[] optionHeaders = null;

            //デバイスへコマンド発行
            this.Remote.SendBaseCommand(out retCode, command, timeout, optionHeaders);

            // Only ReceivedData is returned; the other members of the result are not read.
            return retCode.ReceivedData;
        }

        /// <summary>
        /// パラメーターの取得(Int型)
        /// </summary>
        /// <param name="command">コマンドパラメータ</param>
        /// <returns>パラメータ</returns>
        protected int GetParameter(string command)
        {
            // Splitting on the single comma gives the same fields as the array form. With
            // ParameterIndex 3, a reply "a,b,c,42" gives 42; too few fields throws
            // IndexOutOfRangeException, and a non-numeric field throws FormatException.
            return int.Parse(this.SendAndReceiveCommand(command).Split(Delimiters[0])[this.ParameterIndex]);
        }

        /// <summary>
        /// パラメーターの取得(Int型)
        /// </summary>
        /// <param name="command">コマンドパラメータ</param>
        /// <param name="timeout_ms"></param>
        /// <returns>パラメータ</returns>
        protected int GetParameterWithTimeout(string command, int timeout_ms)
        {
            // Passes timeout_ms to the send; parsing is the same as in GetParameter.
            return int.Parse(this.SendAndReceiveCommand(command, timeout_ms).Split(Delimiters[0])[this.ParameterIndex]);
        }

        /// <summary>
        /// パラメーターの取得(Float型)
        /// </summary>
        /// <param name="command">コマンドパラメータ</param>
        /// <returns>パラメータ</returns>
        protected float GetParameterFloat(string command)
        {
            // float.Parse uses the invariant culture, so the device's decimal point is read
            // correctly.
            return float.Parse(this.SendAndReceiveCommand(command).Split(Delimiters[0])[this.ParameterIndex], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// パラメーターの取得(Int型List)
        /// </summary>
        /// <param name="command">コマンドパラメータ</param>
        /// <returns>パラメータ</returns>
        protected List<int> GetParameterIntList(string command)
        {
            string[] splitRecieved = this.SendAndReceiveCommand(command).Split(Delimiters);

            var paramList = new List<int>();
            // Runs from ParameterIndex to the end, so "a,b,c,1,2" gives [1, 2]; a reply with three
            // or fewer fields gives an empty list.
            for (int i = this.ParameterIndex; i < splitRecieved.Length; i++)
            {
                paramList.Add(int.Parse(splitRecieved[i]));
            }

            return paramList;
        }

        /// <summary>
        /// パラメーターの取得(Float型List)
        /// </summary>
        /// <param name="command">コマンドパラメータ</param>
        /// <returns>パラメータ</returns>
        protected List<float> GetParameterFloatList(string command)
        {
            string[] splitRecieved = this.SendAndReceiveCommand(command).Split(Delimiters);

            var paramList = new List<float>();
            // Every field from index 3 is parsed with the invariant culture, the same as
            // GetParameterFloat.
            for (int i = this.ParameterIndex; i < splitRecieved.Length; i++)
            {
                paramList.Add(float.Parse(splitRecieved[i], CultureInfo.InvariantCulture));
            }

            return paramList;
        }

        /// <summary>
        /// パラメーターの取得 (Int型)
        /// </summary>
        /// <param name="command">コマンドパラメータ</param>
        /// <returns>パラメータ</returns>
        protected string GetParameterString(string command)
        {
            // Returns the raw field text; Split does no trimming, so surrounding spaces are kept.
            return this.SendAndReceiveCommand(command).Split(Delimiters)[this.ParameterIndex];
        }

        /// <summary>
        /// パラメーターの取得(String List型)
        /// </summary>
        /// <param name="command">コマンドパラメータ</param>
        /// <returns>パラメータ</returns>
        protected List<string> GetParameterStringList(string command)
        {
            string[] splitRecieved = this.SendAndReceiveCommand(command).Split(Delimiters);

            var paramList = new List<string>();
            // Same range as the int list, with the text kept as it is.
            for (int i = this.ParameterIndex; i < splitRecieved.Length; i++)
            {
                paramList.Add(splitRecieved[i]);
            }

            return paramList;
        }

        /// <summary>
        /// パラメータの設定
        /// </summary>
        /// <param name="command">コマンド</param>
        protected void SetParameter(string command, int? timeout = null)
        {
            // The reply text is returned by the send but not inspected.
            this.SendAndReceiveCommand(command, timeout);
        }

        #endregion
    }
}
