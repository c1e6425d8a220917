/*
 * Creates a SerialCommunication with the given line settings and opens the port named in the
 * camera's CameraLink settings, turning each kind of failure into an exception. The other methods
 * pass text and byte traffic straight to the port object, which callers such as CommandMisc use
 * once creation has succeeded.
 */
using System;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.LocalizeResource.Properties;
namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Item
{
  // SerialPort のヘルパークラス
  public static class SerialPortUtil
  {
    /// <summary>
    /// SerialPortを生成します。
    /// </summary>
    public static SerialCommunication CreateSerialPort(ICM.ImageLib.ICaptureDevice.CameraParameter param, int baudRate, string newLine, string parityStr, int dataBits,
        string stopBitsStr, int readTimeout, int writeTimeout)
    {
      // All settings are assigned before Initialize opens the port. If opening throws, the
      // exception reaches the caller and no port is returned.
      SerialCommunication serialPort = new SerialCommunication();
      //SerialPortのパラメータをセットする。
      serialPort.propBaudRate = baudRate;
      serialPort.propNewLine = newLine;
      serialPort.propParityStr = parityStr;
      serialPort.propDataBits = dataBits;
      serialPort.propStopBitsStr = stopBitsStr;
      serialPort.PropReadTimeout = readTimeout;
      serialPort.PropWriteTimeout = writeTimeout;
      //接続する
      Initialize(param, serialPort);
      //OK
      return serialPort;
    }
    /// <summary>
    /// SerialPortを開ける
    /// </summary>
    private static void Initialize(ICM.ImageLib.ICaptureDevice.CameraParameter param, SerialCommunication serialPort)
    {
      // The available names come back as one string joined with line feeds and are split again.
      // The configured name must equal an entry exactly, case included, so com3 does not match
      // COM3.
      string[] m_PortNames = serialPort.GetPortNameListStr("\n").Split('\n');
      foreach (string strTemp in m_PortNames)
      {
        if (param.Grabber.CameraLink.SerialPortName == strTemp)
        {
          // The first matching entry decides the outcome: it either returns after opening or
          // throws, so later entries are never checked.
          int iReturnValue = serialPort.OpenPort(param.Grabber.CameraLink.SerialPortName);
          if (iReturnValue == -10) // 接続設定エラー
          {
            throw new InvalidOperationException(Resources.EXEC_SerialPort_PORT_OPEN_SETTING_Error);
          }
          else if (iReturnValue == -11) // 接続失敗
          {
            throw new InvalidOperationException(Resources.EXEC_SerialPort_PORT_OPEN_Error);
          }
          else if (iReturnValue == 0)// 接続OK
          {
            return;//OK
          }
          else
          {
            throw new InvalidOperationException(Resources.EXEC_SerialPort_OtherError);//Other Exception
          }
        }
      }
      // Reached only when no available port matched the configured name, including when the list
      // is empty.
      throw new System.ArgumentOutOfRangeException(string.Format(Resources.EXEC_SerialPort_CameraNameNotFound, param.Grabber.CameraLink.SerialPortName));
    }
    /// <summary>
    /// メッセージを送信する
    /// </summary>
    public static void SendMessage(SerialCommunication port, string message)
    {
      port.SendOnlyMessage(message);
    }

    /// <summary>
    /// 文字列の受信
    /// </summary>
    public static string ReceiveMessage(SerialCommunication port)
    {
      return port.ReceiveOnlyMessage();
    }
    /// <summary>
    /// データを送信する
    /// </summary>
    public static void SendByteArray(SerialCommunication port, byte[] buffer, int offset, int count)
    {
      port.Write(buffer, offset, count);
    }
    /// <summary>
    /// データを受信する
    /// </summary>
    public static int ReceiveByteArray(SerialCommunication port, byte[] buffer, int offset, int count)
    {
      return port.Read(buffer, offset, count);
    }
    /// <summary>
    /// 現在受信バッファ中のデータ数を取得
    /// </summary>
    public static int GetBytesToRead(SerialCommunication port)
    {
      return port.BytesToRead;
    }
  }
}
