/*
 * Caution-level AlarmBase; GetAlarmKind returns the static AlarmKind, EAlarmKind.Caution.
 */
namespace Welbetor.LS.ICM.FrameWorkService
{
    public class Caution : AlarmBase
    {
        public static new readonly EAlarmKind AlarmKind = EAlarmKind.Caution;

        public override EAlarmKind GetAlarmKind
        {
            get { return AlarmKind; }
        }
    }
}
