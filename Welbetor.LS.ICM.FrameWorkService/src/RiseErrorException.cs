/*
 * Exception that carries an alarm code and level, the command that caused it, and format arguments
 * for the alarm's message and action text.
 */
using System;

namespace Welbetor.LS.ICM.FrameWorkService
{
    public class RiseErrorException : Exception
    {
        public AlarmDefines AlarmCode { get; set; }

        /// <summary>
        /// The level defaults to Error unless it is set after construction.
        /// </summary>
        private EAlarmKind alarmLevel = EAlarmKind.Error;
        public EAlarmKind AlarmLevel
        {
            get { return alarmLevel; }
            set { alarmLevel = value; }
        }

        public string CauseCommand { get; set; }

        public string[] MsgArgs;
        public string[] ActArgs;

        public RiseErrorException(AlarmDefines alarmCode, string message, Exception innerException = null)
            : base(message, innerException)
        {
            // Only the code is set here; the level, command and arguments are assigned by the
            // thrower.
            AlarmCode = alarmCode;
        }

        /// <summary>
        /// The alarm's text comes from its code (MsgArgs, ActArgs), so no message is given.
        /// </summary>
        public RiseErrorException(AlarmDefines alarmCode)
            : this(alarmCode, null)
        {
        }
    }

}
