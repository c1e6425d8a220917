/*
 * Base for motor axes addressed by a board number and an axis number, using a comma-separated text
 * protocol over a RemoteDeviceSerial. A command is DeviceID and the command name, followed by
 * BoardID, AxisCh and values joined by commas, with ",?" added for reads. The async builders wrap
 * such a command in quotes behind AsyncHeader, so "MT_C,1,2,100" becomes SMA,1,"MT_C,1,2,100",
 * which goes to SendAsync. The Get methods split the reply and read from ParamterIndex, while
 * SetParameter reports whether the reply's result field is the OK reply.
 */
using System;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    /// <summary>
    /// モータデバイスのベースクラス
    /// </summary>
    public abstract class MotorDeviceBase
    {
        protected static readonly string Query = "?";
        protected static readonly string ReturnOK = "OK";
        protected static readonly string ReturnError = "ERROR";
        protected static readonly string AsyncHeader = "SMA";
        /// <summary>
        /// The double quote is a second split character for most reply parsing, and it also wraps
        /// async commands.
        /// </summary>
        protected static readonly char[] Delimiters = new char[] { ',', '"' };

        /// <summary>
        /// The getters are virtual and the setters private, so only an override changes these;
        /// BoardID and AxisCh are 0 unless overridden.
        /// </summary>
        protected virtual string DeviceID { get; private set; } = "MT_";
        protected virtual int BoardID { get; private set; }
        protected virtual int AxisCh { get; private set; }
        /// <summary>
        /// ResultIndex is the field SetParameter checks; the other two give where values start in a
        /// reply.
        /// </summary>
        protected int ResultIndex { get; private set; } = 2;
        protected int ParamterIndex { get; private set; } = 3;
        protected int AdditionalParamIndex { get; private set; } = 4;

        private RemoteDeviceSerial Remote { get; set; }

        /// <summary>
        /// Remote is private, so subclasses reach the device only through the send and Get methods
        /// here.
        /// </summary>
        public MotorDeviceBase(RemoteDeviceSerial remoteDevice)
        {
            this.Remote = remoteDevice;
        }

        #region コマンド作成メソッド

        /// <summary>
        /// コマンドの作成を行います。
        /// </summary>
        /// <param name="command">コマンド</param>
        /// <param name="param">パラメータ</param>
        /// <returns>コマンド文字列</returns>
        protected virtual string CombineSetCommandStr(string command, int param)
        {
            // For example, command "C" with BoardID 1, AxisCh 2 and param 100 gives
            // "MT_C,1,2,100". This method is virtual, so an override also changes what
            // CombineAsyncSetCommandStr wraps.
            string combinedCmd
                = DeviceID
                + command
                + Delimiters[0].ToString()
                + BoardID.ToString()
                + Delimiters[0].ToString()
                + AxisCh.ToString()
                + Delimiters[0].ToString()
                + param.ToString();

            return combinedCmd;
        }

        /// <summary>
        /// コマンドの作成を行います。
        /// </summary>
        /// <param name="command">コマンド</param>
        /// <param name="param1">パラメータ1</param>
        /// <param name="param2">パラメータ2</param>
        /// <returns>コマンド文字列</returns>
        protected string CombineSetCommandStr(string command, int param1, int param2)
        {
            // Same layout with two values, for example "MT_C,1,2,3,4".
            string combinedCmd
                = DeviceID
                + command
                + Delimiters[0].ToString()
                + BoardID.ToString()
                + Delimiters[0].ToString()
                + AxisCh.ToString()
                + Delimiters[0].ToString()
                + param1.ToString()
                + Delimiters[0].ToString()
                + param2.ToString();

            return combinedCmd;
        }

        /// <summary>
        /// ボードのバージョンを取得するコマンドの作成を行います。
        /// </summary>
        /// <param name="command">コマンド</param>
        /// <returns>コマンド文字列</returns>
        protected string CombineGetVerCommandStr(string command)
        {
            // Leaves out AxisCh and addresses only the board: BoardID 1 gives "MT_C,1,?".
            string combinedCmd
                = DeviceID
                + command
                + Delimiters[0].ToString()
                + BoardID.ToString()
                + Delimiters[0].ToString()
                + Query;

            return combinedCmd;
        }

        /// <summary>
        /// コマンドの作成を行います。
        /// </summary>
        /// <param name="command">コマンド</param>
        /// <returns>コマンド文字列</returns>
        protected string CombineGetCommandStr(string command)
        {
            // Reads one axis, for example "MT_C,1,2,?" for board 1 and axis 2.
            string combinedCmd
                = DeviceID
                + command
                + Delimiters[0].ToString()
                + BoardID.ToString()
                + Delimiters[0].ToString()
                + AxisCh.ToString()
                + Delimiters[0].ToString()
                + Query;

            return combinedCmd;
        }

        /// <summary>
        /// コマンドの作成を行います。
        /// </summary>
        /// <param name="command">コマンド</param>
        /// <param name="param">パラメータ</param>
        /// <returns>コマンド文字列</returns>
        protected string CombineGetCommandStr(string command, int param)
        {
            // For example, param 5 gives "MT_C,1,2,5,?".
            string combinedCmd
                = DeviceID
                + command
                + Delimiters[0].ToString()
                + BoardID.ToString()
                + Delimiters[0].ToString()
                + AxisCh.ToString()
                + Delimiters[0].ToString()
                + param.ToString()
                + Delimiters[0].ToString()
                + Query;

            return combinedCmd;
        }

        /// <summary>
        /// 非同期実行用コマンドの作成を行います。
        /// </summary>
        /// <param name="command">コマンド</param>
        /// <param name="param">パラメータ</param>
        /// <returns>コマンド文字列</returns>
        protected string CombineAsyncSetCommandStr(string command, int param)
        {
            // パラメータ-不変部分を作成
            string combinedParam = CombineSetCommandStr(command, param);

            // 不変部分に非同期実行用パラメータを付加
            return AsyncHeader
                + Delimiters[0].ToString()
                + "1" + Delimiters[0].ToString()
                + Delimiters[1].ToString() // EQ34側の解析コマンド用付加文字
                + combinedParam
                + Delimiters[1].ToString();
        }

        /// <summary>
        /// 非同期実行用コマンドの作成を行います。
        /// </summary>
        /// <param name="command">コマンド</param>
        /// <returns>コマンド文字列</returns>
        protected string CombineAsyncGetCommandStr(string command)
        {
            // パラメータ-不変部分を作成
            string combinedParam = CombineGetCommandStr(command);

            // 不変部分に非同期実行用パラメータを付加
            return AsyncHeader
                + Delimiters[0].ToString()
                + "1" + Delimiters[0].ToString()
                + Delimiters[1].ToString() // EQ34側の解析コマンド用付加文字
                + combinedParam
                + Delimiters[1].ToString();
        }

        #endregion

        #region デバイスとのコマンドのやり取り

        /// <summary>
        /// パラメーターの取得(Int型)
        /// </summary>
        /// <param name="command">コマンドパラメータ</param>
        /// <returns>パラメータ</returns>
        protected int GetParameter(string command)
        {
            // Splits on commas only, unlike the other Get methods. With ParamterIndex 3, a reply
            // "a,b,c,42" gives 42, and a quote left in the field makes int.Parse throw.
            return int.Parse(this.SendAndReceiveCommand(command).Split(Delimiters[0])[this.ParamterIndex]);
        }

        /// <summary>
        /// パラメーターの取得(Int)
        /// </summary>
        /// <param name="command">コマンドパラメータ</param>
        /// <returns>パラメータ</returns>
        protected List<int> GetParameterIntList(string command)
        {
            // Splitting on both the comma and the quote turns a reply such as a,b,"c,d" into a, b,
            // empty, c, d, empty, so index 3 is c; empty fields make int.Parse throw.
            string[] splitRecieved = this.SendAndReceiveCommand(command).Split(Delimiters);

            var paramList = new List<int>();
            // Fields from ParamterIndex to the end are parsed, and a reply with three or fewer
            // fields gives an empty list.
            for (int i = this.ParamterIndex; i < splitRecieved.Length; i++)
            {
                paramList.Add(int.Parse(splitRecieved[i]));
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
            // Splits on both the comma and the quote, so a quote right after a comma adds an empty
            // field and shifts the index.
            return this.SendAndReceiveCommand(command).Split(Delimiters)[this.ParamterIndex];
        }

        /// <summary>
        /// パラメーターの取得(String)
        /// </summary>
        /// <param name="command">コマンドパラメータ</param>
        /// <returns>パラメータ</returns>
        protected List<string> GetParameterStringList(string command)
        {
            string[] splitRecieved = this.SendAndReceiveCommand(command).Split(Delimiters);

            var paramList = new List<string>();
            // Same range as GetParameterIntList, with the text kept as it is, including empty
            // fields produced by quotes.
            for (int i = this.ParamterIndex; i < splitRecieved.Length; i++)
            {
                paramList.Add(splitRecieved[i]);
            }

            return paramList;
        }

        /// <summary>
        /// パラメータの設定
        /// </summary>
        /// <param name="command">コマンド</param>
        /// <returns> 
        ///    true: 設定成功
        ///    false: 設定不成功
        /// </returns>
        protected bool SetParameter(string command)
        {
            // True only when the reply has more than ResultIndex fields and field 2 equals OK
            // exactly, case included: "a,b,OK" gives true, while "a,b" or "a,b,ok" give false.
            string[] splitRecieved = this.SendAndReceiveCommand(command).Split(Delimiters);

            return (splitRecieved.Length > ResultIndex)
                && string.Equals(splitRecieved[ResultIndex], ReturnOK);
        }

        /// <summary>
        /// 非同期コマンドの送信
        /// </summary>
        /// <param name="command">コマンド</param>
        protected void SendAsync(string command)
        {
            RemoteDeviceBaseCommandResult retCode;
            // The async result is not read, so nothing from the device's answer reaches the
            // caller.
            this.Remote.SendBaseAsyncCommand(out retCode, command);
        }

        /// <summary>
        /// コントローラへのコマンド送信／返却文字列の取得
        /// </summary>
        /// <param name="command">発行コマンド文字</param>
        /// <returns>返却された文字列</returns>
        private string SendAndReceiveCommand(string command)
        {
            RemoteDeviceBaseCommandResult retCode;

            // Every send here uses a null timeout, because this method takes only the command.
            object[] optionHeaders = null;

            //デバイスへコマンド発行
            this.Remote.SendBaseCommand(out retCode, command, null, optionHeaders);

            return retCode.ReceivedData;
        }
        #endregion
    }
}
