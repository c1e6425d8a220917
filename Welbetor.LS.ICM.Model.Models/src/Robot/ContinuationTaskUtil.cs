/*
 * Converts between alarms and the XML continuation-task document.
 * GetContinuationTaskXmlDocumentString builds one from an AlarmBase: its level, code, title,
 * message and action, one possible task per dialog button, and an empty selected task.
 * GetSelectedButton parses a returned document and maps its selected task type back to a dialog
 * button. Both directions go through BUTTON_TASK_MAP, so a task type can be recognised only if
 * some button maps to it.
 */
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.IRobotService;
using static Welbetor.LS.ICM.FrameWorkService.EAlarmKind;
using static Welbetor.LS.ICM.FrameWorkService.EDialogButton;
using static Welbetor.LS.ICM.IRobotService.Util;

namespace Welbetor.LS.ICM.Model.Models.Robot
{
    using EDialogButton_N = FrameWorkService.EDialogButton;

    public static class ContinuationTaskUtil
    {
        /// <summary>
        /// GetErrorMessageLevel indexes this map directly, so an alarm kind missing from it throws
        /// KeyNotFoundException.
        /// </summary>
        public static IDictionary<EAlarmKind, string> ALARM_KIND_MESSAGE_LEVEL_MAP = new Dictionary<EAlarmKind, string>
        {
            { EAlarmKind.Alarm, "ALARM" },
            { EAlarmKind.Caution, "CAUTION" },
            { EAlarmKind.Error, "ERROR" },
            { EAlarmKind.MaintenanceInfo, "MAINTENANCE" }
        };

        /// <summary>
        /// The PossibleTask objects here are shared: every built document puts these same instances
        /// in its Tasks array.
        /// </summary>
        private static readonly IDictionary<EDialogButton_N, PossibleTask> BUTTON_TASK_MAP = new Dictionary<EDialogButton_N, PossibleTask>
        {
            { Close, new PossibleTask {TaskType = TaskTypes.CLOSE, TaskText = TaskTexts.CLOSE} },
            { OK, new PossibleTask {TaskType = TaskTypes.OK, TaskText = TaskTexts.OK} },
            { EDialogButton_N.Cancel, new PossibleTask {TaskType = TaskTypes.CANCEL, TaskText = TaskTexts.CANCEL} },
            { EDialogButton_N.Abort, new PossibleTask {TaskType = TaskTypes.ABORT, TaskText = TaskTexts.ABORT} },
            { EDialogButton_N.Retry, new PossibleTask {TaskType = TaskTypes.RETRY, TaskText = TaskTexts.RETRY} },
            { Ignore, new PossibleTask {TaskType = TaskTypes.IGNORE, TaskText = TaskTexts.IGNORE} },
            { Accept, new PossibleTask {TaskType = TaskTypes.ACCEPT, TaskText = TaskTexts.ACCEPT} },
            { EDialogButton_N.Stop, new PossibleTask {TaskType = TaskTypes.STOP, TaskText = TaskTexts.STOP} }
        };

        public static EDialogButton_N? GetSelectedButton(string continuationTask, EDialogButton[] dialogButtons)
        {
            ContinuationTask deserialized;
            try
            {
                deserialized = (ContinuationTask) DeserializeXML(continuationTask, typeof(ContinuationTask));
            }
            catch
            {
                // Any exception from DeserializeXML, such as one caused by malformed XML, gives
                // the same null as no selection.
                return null;
            }

            // A missing SelectedTask or an empty TaskType means nothing is chosen yet, which is
            // the state GetContinuationTask writes.
            if (null == deserialized.SelectedTask || string.IsNullOrEmpty(deserialized.SelectedTask.TaskType)) return null;
            var selectedTaskType = deserialized.SelectedTask.TaskType;
            // The selection counts only if it is among the tasks offered for dialogButtons, with
            // null or empty buttons treated as Close alone. For example, "RETRY" with buttons {OK,
            // Cancel} returns null. A button missing from BUTTON_TASK_MAP throws here, outside the
            // try.
            var possibleTasks = GetPossibleTasks(dialogButtons);
            foreach (var possibleTask in possibleTasks)
            {
                if (possibleTask.TaskType == selectedTaskType)
                {
                    // Task types are unique in the map, so First finds the single button for this
                    // type.
                    return BUTTON_TASK_MAP.First(kv => kv.Value.TaskType == selectedTaskType).Key;
                }
            }
            return null;
        }

        public static string GetContinuationTaskXmlDocumentString(AlarmBase alarmBase)
        {
            ContinuationTask continuationTask = GetContinuationTask(alarmBase);
            return GetXMLSelializedString(typeof(ContinuationTask), continuationTask);
        }

        private static ContinuationTask GetContinuationTask(AlarmBase alarmBase)
        {
            var errorMessage = new ErrorMessage
            {
                Level = GetErrorMessageLevel(alarmBase.GetAlarmKind),
                Code = alarmBase.Info.Code,
                Title = alarmBase.Info.Title,
                Message = alarmBase.ArengedMessage,
                Action = alarmBase.ArengedAction
            };
            return new ContinuationTask {
                ErrorMessage = errorMessage,
                Tasks = GetPossibleTasks(alarmBase.DialogButtons),
                SelectedTask = new SelectedTask {TaskType = ""}
            };
        }

        private static PossibleTask[] GetPossibleTasks(EDialogButton_N[] dialogButtons)
        {
            // Without buttons the document still offers one task, CLOSE.
            if (null == dialogButtons || dialogButtons.Length < 1)
            {
                dialogButtons = new[] {Close};
            }
            return dialogButtons.Select(b => GetPossibleTask(b)).ToArray();
        }

        private static string GetErrorMessageLevel(EAlarmKind alarmKind)
        {
            return ALARM_KIND_MESSAGE_LEVEL_MAP[alarmKind];
        }

        private static PossibleTask GetPossibleTask(EDialogButton_N dialogButton)
        {
            return BUTTON_TASK_MAP[dialogButton];
        }
    }
}
