/*
 * Alarm-level AlarmBase whose static AlarmKind and overridden GetAlarmKind both report
 * EAlarmKind.Alarm.
 */
namespace Welbetor.LS.ICM.FrameWorkService
{
    public class Alarm : AlarmBase
    {
        public new static readonly EAlarmKind AlarmKind = EAlarmKind.Alarm;

        public override EAlarmKind GetAlarmKind
        {
            get
            {
                return AlarmKind;
            }
        }
    }
}
