/*
 * Turns Alarm, Caution and Error entries into single XML elements for the log files. Each method
 * casts its argument, writes one element through an XmlTextWriter over a StringBuilder, and
 * returns the text. Element and attribute names come from localized resources, times use
 * DateTimeFormat, and codes are padded to four digits. No XML declaration is written, so each
 * result is a fragment that the logger writes as one line. Alarm writes Title only when present,
 * Caution and Error always write it, and only Error omits Resolved.
 */
using System.IO;
using System.Text;
using System.Xml;
using Welbetor.LS.ICM.LocalizeResource;

namespace Welbetor.LS.ICM.FrameWorkService
{
    class AlarmEncorder
    {
        /// <summary>
        /// Alarm log data to string.
        /// </summary>
        /// <param name="alarmObj">The alarm object.</param>
        /// <returns></returns>
        public string EncordAlarm(object alarmObj)
        {
            Alarm alarm = alarmObj as Alarm;
            StringBuilder sb = new StringBuilder();

            using(StringWriter sw = new StringWriter(sb))
            using (XmlTextWriter xtw = new XmlTextWriter(sw))
            {
                xtw.WriteStartElement(LocalizeResource.Properties.Resources.AlarmEncorder_Alarm_Alarm);
                xtw.WriteAttributeString(LocalizeResource.Properties.Resources.AlarmEncorder_Alarm_TimeStamp, alarm.Occurred.ToString(DateTimeFormat));
                // D4 pads the code to at least four digits: code 42 is written as 0042, while code
                // 12345 stays 12345.
                xtw.WriteAttributeString(LocalizeResource.Properties.Resources.AlarmEncorder_Alarm_Code, alarm.Info.Code.ToString("D4"));
                if(alarm.Info.Title != null)
                {
                    xtw.WriteElementString(LocalizeResource.Properties.Resources.AlarmEncorder_Alarm_Title, alarm.Info.Title);
                }
                // Resolved is written only once the alarm has been resolved; an open alarm carries
                // just the occurrence timestamp.
                if(alarm.Resolved != null)
                {
                    xtw.WriteElementString(LocalizeResource.Properties.Resources.AlarmEncorder_Alarm_Resolved, alarm.Resolved.Value.ToString(DateTimeFormat));
                }
                // The message is the formatted text from ArengedMessage, with MsgArgs filled in
                // and escaped line breaks expanded.
                xtw.WriteElementString(LocalizeResource.Properties.Resources.AlarmEncorder_Alarm_Message, alarm.ArengedMessage);

                xtw.WriteEndElement();       // root
            }

            // Read only after the using blocks end, so the writers have been closed and flushed
            // into the StringBuilder.
            return sb.ToString();
        }

        /// <summary>
        /// Caution log data to string.
        /// </summary>
        /// <param name="cautionObj">The caution object.</param>
        /// <returns></returns>
        public string EncordCaution(object cautionObj)
        {
            Caution caution = cautionObj as Caution;
            StringBuilder sb = new StringBuilder();

            using (StringWriter sw = new StringWriter(sb))
            using (XmlTextWriter xtw = new XmlTextWriter(sw))
            {
                xtw.WriteStartElement(LocalizeResource.Properties.Resources.AlarmEncorder_Caution_Caution);
                xtw.WriteAttributeString(LocalizeResource.Properties.Resources.AlarmEncorder_Caution_TimeStamp, caution.Occurred.ToString(DateTimeFormat));
                xtw.WriteAttributeString(LocalizeResource.Properties.Resources.AlarmEncorder_Caution_Code, caution.Info.Code.ToString("D4"));
                xtw.WriteElementString(LocalizeResource.Properties.Resources.AlarmEncorder_Caution_Title, caution.Info.Title);
                if (caution.Resolved != null)
                {
                    xtw.WriteElementString(LocalizeResource.Properties.Resources.AlarmEncorder_Caution_Resolved, caution.Resolved.Value.ToString(DateTimeFormat));
                }
                xtw.WriteElementString(LocalizeResource.Properties.Resources.AlarmEncorder_Caution_Message, caution.ArengedMessage);

                xtw.WriteEndElement();       // root
            }

            return sb.ToString();
        }

        /// <summary>
        /// Error log data to string.
        /// </summary>
        /// <param name="errorObj">The error object.</param>
        /// <returns></returns>
        public string EncordError(object errorObj)
        {
            Error error = errorObj as Error;
            StringBuilder sb = new StringBuilder();

            using (StringWriter sw = new StringWriter(sb))
            using (XmlTextWriter xtw = new XmlTextWriter(sw))
            {
                xtw.WriteStartElement(LocalizeResource.Properties.Resources.AlarmEncorder_Error_Error);
                xtw.WriteAttributeString(LocalizeResource.Properties.Resources.AlarmEncorder_Error_TimeStamp, error.Occurred.ToString(DateTimeFormat));
                xtw.WriteAttributeString(LocalizeResource.Properties.Resources.AlarmEncorder_Error_Code, error.Info.Code.ToString("D4"));
                xtw.WriteElementString(LocalizeResource.Properties.Resources.AlarmEncorder_Error_Title, error.Info.Title);
                // Error entries carry no Resolved element, only timestamp, code, title and
                // message.
                xtw.WriteElementString(LocalizeResource.Properties.Resources.AlarmEncorder_Error_Message, error.ArengedMessage);
                xtw.WriteEndElement();       // root
            }

            return sb.ToString();
        }

        /// <summary>
        /// The default pattern is year-month-day, a T, then hours:minutes:seconds.milliseconds and
        /// the UTC offset. Its separators are quoted so the culture cannot change them, and it
        /// matches CV1000DateFormat.DateTimeFormat.
        /// </summary>
        public string DateTimeFormat { get; set; } = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz";
    }
}
