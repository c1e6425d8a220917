/*
 * Reads a measurement log file line by line, joins lines into one XML element at a time, and
 * converts each element whose tag name is listed in lvDic into a database MeasurementLog. Elements
 * with any other tag are skipped. Entries come out in file order. ExtractMeasurementLog is an
 * iterator, so the file is opened on the first MoveNext and stays open until enumeration finishes
 * or the enumerator is disposed. Each converter reads a timestamp attribute with DateTime.Parse
 * (current culture) and a message element, and logKindToDBLogTypeDic maps Kind attribute text to a
 * LogType.
 */
namespace Welbetor.LS.PFData.MetaData.CQ1 {

  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Text;
  using System.Xml.Linq;

  /// <summary>
  /// CQ1のMeasurementLogからDBのMeasurementLogに抽出するクラス
  /// </summary>
  internal class CQ1MeasurementLogUtil {

    /// <summary>
    /// Keys are matched case-sensitively and exactly as spelled. A Kind value missing from this
    /// table makes GetOperationLog throw KeyNotFoundException.
    /// </summary>
    private static Dictionary<String, LogType> logKindToDBLogTypeDic = new Dictionary<string, LogType>() {
      {"Infomation", LogType.Information},
      {"Warning", LogType.Warning},
      {"Error", LogType.Error},
      {"SoftwareException", LogType.Error},
      {"NonHandledException", LogType.Error},
      {"DebugInfo", LogType.Information},
      {"Alarm", LogType.Warning},
      {"Caution", LogType.Warning},
    };

    /// <summary>
    /// The dictionary is keyed on the element's local name, so namespace prefixes do not affect the
    /// lookup.
    /// </summary>
    private static Dictionary<string, Func<XElement, MeasurementLog>> lvDic = new Dictionary<string, Func<XElement, MeasurementLog>>(){
      {"OperationLog", GetOperationLog },
      {"HandledException", GetHandledExceptionLog},
      {"Alarm", GetAlarmLog},
      {"Caution", GetCautionLog},
      {"Error", GetErrorLog},
    };

    /// <summary>
    /// CQ1のMeasurementLogを時間順に並べて1つづつデータベースのMeasurementLogに変換して返す
    /// </summary>
    /// <param name="path">MeasurementLog.xmlのパス</param>
    /// <returns></returns>
    public static IEnumerable<MeasurementLog> ExtractMeasurementLog(String path) {

      using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read)) {
        using (StreamReader sr = new StreamReader(stream)) {

          // Each outer pass starts a new entry from the next unread line.
          while (!sr.EndOfStream) {
            String line = sr.ReadLine();
            StringBuilder logStr = new StringBuilder(line);
            // Joining stops at end of file, and a null line never reaches line.Last(); an entry
            // cut off by the end of file is left out.
            while (line != null && (!(line.Contains("</") || line.Contains("/>")) || line.Last()!='>')) {
              // Lines are appended with no separator until a line contains "</" or "/>" and its
              // last character is '>'. A blank line fails the first test, so it is skipped over
              // without calling Last(). Trailing spaces after '>' keep the loop reading.
              line = sr.ReadLine();
              logStr.Append(line);
            }
            // Leaving both loops here lets the using blocks close the reader and the file.
            if (line == null) break;
            // Malformed joined text makes Parse throw. The exception comes out of the enumerator's
            // MoveNext and ends the enumeration.
            XElement xe = XElement.Parse(logStr.ToString());

            //タグ名がlvDic.Keyに含まれる場合、そのタグを変換できるメソッドをlvDic.Valueから取得して実行する
            if (lvDic.ContainsKey(xe.Name.LocalName)) {
              MeasurementLog res = lvDic[xe.Name.LocalName](xe);
              //変換したDBのMeasurementLogを返す
              yield return res;
            }
          }
        }
      }
    }

    /// <summary>
    /// OperatinoLog
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    private static MeasurementLog GetOperationLog(XElement element) {
      // TimeStamp is required: if it is absent, Attribute returns null and .Value throws
      // NullReferenceException. A missing Kind means Information, and a missing Information
      // element gives an empty message.
      String timeStamp = element.Attribute("TimeStamp").Value;
      XAttribute attr = element.Attribute("Kind");
      LogType type = attr == null ? LogType.Information : logKindToDBLogTypeDic[attr.Value];
      String message = element.Element("Information")==null ? "" : element.Element("Information").Value;

      MeasurementLog res = new MeasurementLog(){
        Time = DateTime.Parse(timeStamp),
        Type = type,
        Message = message
      };

      return res;
    }

    /// <summary>
    /// HandledException
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    private static MeasurementLog GetHandledExceptionLog(XElement element) {
      // Always typed Error. The message falls back to "Unhandled Exception" when no Information
      // element exists, and the InnerException element's text, including nested text, goes into
      // DetailMessage.
      String timeStamp = element.Attribute("TimeStamp").Value;
      String message = element.Element("Information") == null ? "Unhandled Exception" : element.Element("Information").Value;
      String detail = element.Element("InnerException") == null ? "" : element.Element("InnerException").Value;

      MeasurementLog res = new MeasurementLog() {
        Time = DateTime.Parse(timeStamp),
        Type = LogType.Error,
        Message = message,
        DetailMessage = detail,
      };

      return res;
    }

    /// <summary>
    /// Alarm
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    private static MeasurementLog GetAlarmLog(XElement element) {
      // Uses TimeStamp when present and otherwise falls back to the Occurred attribute. The entry
      // is always a Warning.
      String timeStamp = element.Attribute("TimeStamp")==null? element.Attribute("Occurred").Value : element.Attribute("TimeStamp").Value;
      String message = element.Element("Message") != null ? element.Element("Message").Value : "";

      MeasurementLog res = new MeasurementLog() {
        Time = DateTime.Parse(timeStamp),
        Type = LogType.Warning,
        Message = message,
      };

      return res;
    }

    /// <summary>
    /// Caution
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    private static MeasurementLog GetCautionLog(XElement element) {
      // Handled the same way as Alarm: TimeStamp, else Occurred, and always a Warning.
      String timeStamp = element.Attribute("TimeStamp") == null ? element.Attribute("Occurred").Value : element.Attribute("TimeStamp").Value;
      String message = element.Element("Message") != null ? element.Element("Message").Value : "";

      MeasurementLog res = new MeasurementLog() {
        Time = DateTime.Parse(timeStamp),
        Type = LogType.Warning,
        Message = message,
      };

      return res;
    }

    /// <summary>
    /// Error
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    private static MeasurementLog GetErrorLog(XElement element) {
      // Takes its time and message the same way as Alarm, but is always typed Error.
      String timeStamp = element.Attribute("TimeStamp") == null ? element.Attribute("Occurred").Value : element.Attribute("TimeStamp").Value;
      String message = element.Element("Message") != null ? element.Element("Message").Value : "";

      MeasurementLog res = new MeasurementLog() {
        Time = DateTime.Parse(timeStamp),
        Type = LogType.Error,
        Message = message,
      };

      return res;
    }

  }
}
