/*
 * AlarmBase variant whose GetAlarmKind returns EAlarmKind.MaintenanceInfo through its static
 * AlarmKind field.
 */
namespace Welbetor.LS.ICM.FrameWorkService
{
    public class MaintenanceInfo : AlarmBase
    {
        public new static readonly EAlarmKind AlarmKind = EAlarmKind.MaintenanceInfo;

        public override EAlarmKind GetAlarmKind
        {
            get { return AlarmKind; }
        }
    }
}
