/*
 * Event payload for one alarm occurrence: the looked-up AlarmInfo text, the times it occurred and
 * was resolved, format arguments, and optional dialog buttons with a callback. Subclasses override
 * GetAlarmKind to give the level.
 */
using System;
using System.Linq;

namespace Welbetor.LS.ICM.FrameWorkService
{
    public class AlarmBase : EventArgs
    {
        public AlarmInfo Info { get; set; }

        public string Title { get; set; }
        public string CausedCommand { get; set; }

        public DateTime Occurred { get; set; }
        
        public DateTime? Resolved { get; set; }

        public string ArengedMessage
        {
            get
            {
                string msg;

                // With arguments, Info.Message is a composite format filled from MsgArgs. Without
                // them, three empty strings fill {0} to {2}, so "Axis {0} stopped" becomes "Axis
                // stopped".
                if (MsgArgs != null && MsgArgs.Count() > 0)
                    msg = string.Format(Info.Message, MsgArgs);
                else
                    msg = string.Format(Info.Message ?? "", "", "", "");

                // Turns the literal four-character sequence backslash-r-backslash-n kept in the
                // stored text into a real line break.
                return msg.Replace(@"\r\n", Environment.NewLine);
            }
        }

        public string ArengedAction
        {
            get
            {
                string act;
                if (ActArgs != null && ActArgs.Count() > 0)
                    act = string.Format(Info.Action, ActArgs);
                else
                    act = string.Format(Info.Action ?? "", "", "", "");
                
                return act.Replace(@"\r\n", Environment.NewLine);
            }
        }

        public string[] MsgArgs { get; set; }
        public string[] ActArgs { get; set; }

        public string Detail { get; set; }

        public bool? ShowsOnModalDialog { get; set; }

        public EDialogButton[] DialogButtons { get; set; }
        public Action<EDialogButton> DialogResultCallback { get; set; }

        public virtual EAlarmKind GetAlarmKind
        {
            get
            {
                return EAlarmKind.Alarm;
            }
        }
    }
}
