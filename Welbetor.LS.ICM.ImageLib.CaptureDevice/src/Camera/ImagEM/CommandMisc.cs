/*
 * Sends text commands to the camera over a serial port and returns each reply. Failed exchanges
 * are retried, and an ERROR status is latched once the last retry fails. An instance keeps its
 * status and default retry count across calls, and once it is in ERROR every further send throws
 * before touching the port. SendStartUpCommand pushes a whole list through the same path and stops
 * at the first command that still fails.
 */
using System;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Item;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.ImagEM
{
  /// <summary>
  /// カメラへの命令を実行するユーティリティ
  /// </summary>
  public class CommandMisc
  {
    /// <summary>
    /// Static, so sends from all instances are serialized. Retries re-enter this lock on the same
    /// thread, which Monitor allows.
    /// </summary>
    private static object syncRoot = new object();

    /// <summary>
    /// リトライ回数
    /// </summary>
    private uint retryValue;
    private ECameraStatus status;

    public decimal FirmVer { get; set; }
    /// <summary>
    /// カメラへの設定命令を送信する。
    /// </summary>
    public void SendStartUpCommand(SerialCommunication port, System.Collections.Generic.List<string> commandList)
    {
      foreach (string command in commandList)
      {
        SendCommand(port, command);
      }
    }

    public CommandMisc(ECameraStatus status, uint retry)
    {
      this.status = status;
      retryValue = retry;
    }

    /// <summary>
    /// コマンドを送信する
    /// </summary>
    public string SendCommand(SerialCommunication port, string command)
    {
      return SendCommand(port, command, retryValue,port.propIsTraceable);
    }
    /// <summary>
    /// コマンドを送信する
    /// </summary>
    public string SendCommand(SerialCommunication port, string command, uint retryValue, bool isTraceable)
    {
      lock (syncRoot)
      {
        // Only the constructor and the failure path below assign status, so an ERROR lasts for the
        // life of this instance.
        if (status == ECameraStatus.ERROR)
        {
          // カメラがエラー中であれば、再度メッセージを送らない
          throw new InvalidOperationException(Welbetor.LS.ICM.LocalizeResource.Properties.Resources.EXEC_CommandMisc_ECameraStatusError);
        }

        try
        {
          port.propIsTraceable = isTraceable;
          SerialPortUtil.SendMessage(port, command);
          string receiveStr = SerialPortUtil.ReceiveMessage(port);
          // Error受信されたら、もう一度他のコマンドを送る
          if (receiveStr == "E1" || receiveStr == "E2" || receiveStr == "E3" || receiveStr == "E4" || receiveStr == "E5" || receiveStr == "E6")
          {
            throw new ArgumentOutOfRangeException(string.Format(Welbetor.LS.ICM.LocalizeResource.Properties.Resources.EXEC_CommandMisc_SendErrorCommand, command, receiveStr));
          }
          // A reply of 20 characters or more counts as a failure. Setting retryValue to zero makes
          // the catch skip retrying and go straight to ERROR.
          if (receiveStr.Length >= 20)//Serial Number はハードウェア機能の場合は14文字,
          {
            retryValue = 0;
            throw new ArgumentOutOfRangeException(string.Format(Welbetor.LS.ICM.LocalizeResource.Properties.Resources.EXEC_CommandMisc_SendErrorCommand, command, receiveStr));
          }
          return receiveStr;
        }
        catch (Exception ex)
        {
          // Each retry passes the count minus one. With 5, up to five exchanges are tried and the
          // fifth failure sets ERROR; with 0 or 1 there is a single attempt.
          if (retryValue > 1)
          {
            return SendCommand(port, command, --retryValue, port.propIsTraceable);
          }
          status = ECameraStatus.ERROR;
          throw ex;
        }
      }
    }
  }
}
