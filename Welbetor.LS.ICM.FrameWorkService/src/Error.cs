/*
 * Error-level AlarmBase; GetAlarmKind returns the static AlarmKind, EAlarmKind.Error.
 */
namespace Welbetor.LS.ICM.FrameWorkService
{
    public class Error : AlarmBase
    {
        public new static readonly EAlarmKind AlarmKind = EAlarmKind.Error;

        public override EAlarmKind GetAlarmKind
        {
            get { return AlarmKind; }
        }
    }
}
