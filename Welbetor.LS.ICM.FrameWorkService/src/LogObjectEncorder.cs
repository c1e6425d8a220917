/*
 * Turns log objects into one-element XML strings. Each Encord method casts its object argument to
 * one log type, writes a single element through an XmlTextWriter into a StringBuilder, and returns
 * the text. Element and attribute names come from the shared localized Resources strings, except
 * the literal "Tid" attribute. Every timestamp is formatted with DateTimeFormat, so a change to it
 * affects all later calls on the same instance. Optional members that are null are left out
 * instead of being written empty.
 */
using System.Text;
using System.Xml;

using System.IO;

using Welbetor.LS.ICM.LocalizeResource.Properties;

namespace Welbetor.LS.ICM.FrameWorkService
{
    /// <summary>
    /// XML文字列化
    /// </summary>
    internal class LogObjectEncorder
    {
        /// <summary>
        /// タイムスタンプに使用する書式
        /// </summary>
        private string dateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz";

        /// <summary>
        /// タイムスタンプに使用する書式
        /// </summary>
        public string DateTimeFormat
        {
            // The default pattern gives a local time with milliseconds and the UTC offset, such as
            // "T09:05:03.042+09:00" after the date part.
            get { return this.dateTimeFormat; }
            set { this.dateTimeFormat = value; }
        }

        /// <summary>
        /// オペレーションログつまりAlarm、Caution、Errorの文字列化
        /// </summary>
        /// <param name="operationLogObj">オペレーションログ</param>
        /// <returns>XML文字列</returns>
        public string EncordOperationLog(object operationLogObj)
        {
            // The as cast yields null for any other type, and then log.TimeStamp throws a
            // NullReferenceException, so callers must pass an OperationLog.
            var log = operationLogObj as OperationLog;
            var sb = new StringBuilder();
            using (var sw = new StringWriter(sb))
            using (var xmlWriter = new XmlTextWriter(sw))
            {
                xmlWriter.WriteStartElement(Resources.LogObject_Operation_OperationLog);
                xmlWriter.WriteAttributeString(Resources.LogObject_Operation_TimeStamp, log.TimeStamp.ToString(DateTimeFormat));
                // Kind is written by its enum member name, such as Caution or Error.
                xmlWriter.WriteAttributeString(Resources.LogObject_Operation_Kind, log.Kind.ToString());
                if (log.Information != null)
                {
                    // Information goes into a child element here, unlike TraceLog, where it
                    // becomes the element's text.
                    xmlWriter.WriteElementString(Resources.LogObject_Operation_Information, log.Information);
                }
                xmlWriter.WriteEndElement();
            }
            // The builder is read only after both using blocks end, so whatever the writer
            // buffered has been flushed into it.
            return sb.ToString();
        }

        /// <summary>
        /// トレースログの文字列化
        /// </summary>
        /// <param name="traceLogObj">トレースログオブジェクト</param>
        /// <returns>XML文字列</returns>
        public string EncordTraceLog(object traceLogObj)
        {
            var log = traceLogObj as TraceLog;
            var sb = new StringBuilder();
            using (var sw = new StringWriter(sb))
            using (var xmlWriter = new XmlTextWriter(sw))
            {
                xmlWriter.WriteStartElement(Resources.LogObject_Trace_TraceLog);
                xmlWriter.WriteAttributeString(Resources.LogObject_Trace_TimeStamp, log.TimeStamp.ToString(DateTimeFormat));
                // Each optional attribute is written only when its value is set, and all of them
                // come before WriteValue, because the writer cannot add attributes once text
                // content has been written.
                if (log.Subsystem != null)
                {
                    xmlWriter.WriteAttributeString(Resources.LogObject_Trace_Subsystem, log.Subsystem);
                }
                if (log.SourceFileName != null)
                {
                    xmlWriter.WriteAttributeString(Resources.LogObject_Trace_SourceFile, log.SourceFileName);
                }
                if (log.ClassName != null)
                {
                    xmlWriter.WriteAttributeString(Resources.LogObject_Trace_ClassName, log.ClassName);
                }
                if (log.MethodName != null)
                {
                    xmlWriter.WriteAttributeString(Resources.LogObject_Trace_MethodName, log.MethodName);
                }
                if (log.Information != null)
                {
                    // The message becomes the element's own text, and the writer escapes markup
                    // characters in it.
                    xmlWriter.WriteValue(log.Information);
                }
                xmlWriter.WriteEndElement();
            }
            return sb.ToString();
        }

        /// <summary>
        /// 通信ログの文字列化
        /// </summary>
        /// <param name="communicationLogObj">通信ログオブジェクト</param>
        /// <returns>XML文字列</returns>
        public string EncordCommunicationLog(object communicationLogObj)
        {
            var log = communicationLogObj as ComLog;
            var sb = new StringBuilder();
            using (var sw = new StringWriter(sb))
            using (var xmlWriter = new XmlTextWriter(sw))
            {
                xmlWriter.WriteStartElement(Resources.LogObject_Communication_ComLog);
                xmlWriter.WriteAttributeString(Resources.LogObject_Communication_TimeStamp, log.TimeStamp.ToString(DateTimeFormat));
                if (log.Peer != null)
                {
                    xmlWriter.WriteAttributeString(Resources.LogObject_Communication_Peer, log.Peer.ToString());
                }
                xmlWriter.WriteAttributeString(Resources.LogObject_Communication_Dir, log.Direction.ToString());
                // Tid holds the managed thread id that ComLog captured in its constructor, written
                // in decimal.
                xmlWriter.WriteAttributeString("Tid", log.Tid.ToString());
                // The message is the element's text, placed after all of its attributes.
                xmlWriter.WriteValue(log.Message);
                xmlWriter.WriteEndElement();
            }
            return sb.ToString();
        }

        /// <summary>
        /// ハンドルされた例外ログのXML文字列化
        /// </summary>
        /// <param name="handledExceptionObj">ハンドルされた例外ログ</param>
        /// <returns>XML文字列</returns>
        public string EncordHandledException(object handledExceptionObj)
        {
            var log = handledExceptionObj as HandledException;
            var sb = new StringBuilder();
            using (var sw = new StringWriter(sb))
            using (var xmlWriter = new XmlTextWriter(sw))
            {
                xmlWriter.WriteStartElement(Resources.LogObject_HandledException);
                xmlWriter.WriteAttributeString(Resources.LogObject_HandledException_TimeStamp, log.TimeStamp.ToString(DateTimeFormat));
                if (log.InnerException != null)
                {
                    StringBuilder innerExpSb = new StringBuilder();
                    // The loop starts at the stored exception and walks inward, one line per
                    // level. Exception.ToString also prints inner exceptions, so the deeper ones
                    // appear again in later lines.
                    for (var ex = log.InnerException; ex != null; ex = ex.InnerException)
                    {
                        innerExpSb.AppendLine(ex.ToString());
                    }
                    // All levels share a single InnerException element, separated by line breaks.
                    xmlWriter.WriteElementString(Resources.LogObject_HandledException_InnerException, innerExpSb.ToString());
                }
                if (log.Information != null)
                {
                    // Information follows the InnerException element when both are present.
                    xmlWriter.WriteElementString(Resources.LogObject_HandledException_Information, log.Information);
                }
                xmlWriter.WriteEndElement();
            }
            return sb.ToString();
        }
    }
}
