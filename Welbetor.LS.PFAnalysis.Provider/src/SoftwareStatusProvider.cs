/*
 * Tracks the current SoftwareStatus through a StatusManager and sorts each value into one of three
 * categories, Idle, Busy or Operating, by where its numeric value falls relative to the Busy and
 * Operating members. Assigning Status, unless it is locked, first stores the new category and then
 * hands the value to the manager, whose change event drives softwareStatusManager_SatusChanged.
 * That handler raises the general change event. When the category differs from the previous
 * value's, it then raises a leave event for the old category and an entry event for the new one.
 * Entering Busy takes a named mutex kept in a static field, and leaving Busy releases it.
 */
using System;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;
using System.Threading;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class SoftwareStatusProvider
    {
        #region .  Object  .

        private StatusManager<SoftwareStatus> softwareStatusManager = new StatusManager<SoftwareStatus>();
        private SoftwareStatus previousStatusType;

        private const string Busy_ID = "DF47AA3F-8F6A-435F-8BA9-8A49A09E605F";
        /// <summary>
        /// Static, so every instance shares one handle; null means this code holds no Busy mutex.
        /// </summary>
        private static Mutex mutexObject;

        /// <summary>
        /// Log出力をするためのDelegate。
        /// </summary>
        private System.Action<object, ILogObject> WriteLog = (sender, obj) => { };

        #endregion

        #region .  Event  .

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check even
        /// with no subscribers.
        /// </summary>
        public event Action<SoftwareStatus, SoftwareStatus, AnalysisMode> SoftwareSatusChanged = (previous, current, mode) => { };

        public event Action<SoftwareStatus, SoftwareStatus> IdleEntryChanged = (previous, current) => { };
        public event Action<SoftwareStatus, SoftwareStatus> IdleLeaveChanged = (previous, current) => { };

        public event Action<SoftwareStatus, SoftwareStatus> BusyEntryChanged = (previous, current) => { };
        public event Action<SoftwareStatus, SoftwareStatus> BusyLeaveChanged = (previous, current) => { };

        public event Action<SoftwareStatus, SoftwareStatus> OperatingEntryChanged = (previous, current) => { };
        public event Action<SoftwareStatus, SoftwareStatus> OperatingLeaveChanged = (previous, current) => { };

        #endregion

        #region .  Constructor  .

        public SoftwareStatusProvider() {
            // Assigned before subscribing, so this initial value raises nothing through this
            // class's handler; statusType keeps its default until Status is first set.
            this.softwareStatusManager.Status = SoftwareStatus.Op_Ready;
            this.softwareStatusManager.SatusChanged+=new EventHandler<SatusChangedEventArg<SoftwareStatus>>(softwareStatusManager_SatusChanged);
            this.previousStatusType = SoftwareStatus.Busy;
        }

        public SoftwareStatusProvider(System.Action<object, ILogObject> logAction) : this() {
            this.WriteLog = logAction;
        }

        #endregion

        #region .  Property  .

        /// <summary>
        /// ステータスをロックする場合はtrue、ロックしない場合はfalse。
        /// </summary>
        private bool isLockStatus;
        public bool IsLockStatus {
            get {
                return isLockStatus;
            }
            set {
                isLockStatus = value;
            }
        }

        /// <summary>
        /// ステータス(大項目)を取得する。
        /// </summary>
        private SoftwareStatus statusType;
        public SoftwareStatus StatusType {
            get {
                return statusType;
            }
        }

        /// <summary>
        /// ステータスを取得・設定する。
        /// </summary>
        public SoftwareStatus Status {
            get {
                return this.softwareStatusManager.Status;
            }
            set {
                // While locked, assignments are dropped silently: the value does not change and no
                // event is raised.
                if (this.isLockStatus == false) {
                    // The category must be stored before the manager's value changes, because the
                    // change handler compares the previous category against StatusType.
                    this.statusType = GetStatusType(value);
                    this.softwareStatusManager.Status = value;   
                }
            }
        }

        #region .  ステータスの判定用プロパティ  .

        /// <summary>
        /// Idle状態の場合は、trueを返す。
        /// </summary>
        public bool IsIdle {
            get {
                // Relies on the enum's numeric order: every value below Busy counts as idle.
                return (int)Status < (int)SoftwareStatus.Busy;
            }
        }

        /// <summary>
        /// Busy状態の場合は、trueを返す。
        /// </summary>
        public bool IsBusy {
            get {
                // Half-open range: Busy itself is included, Operating is not.
                return ((int)SoftwareStatus.Busy <= (int)Status && (int)Status < (int)SoftwareStatus.Operating);
            }
        }

        /// <summary>
        /// Operating状態の場合は、trueを返す。
        /// </summary>
        public bool IsOperating {
            get {
                return ((int)SoftwareStatus.Operating <= (int)Status);
            }
        }

        #endregion

        #endregion

        #region .  EventHandler  .

        void softwareStatusManager_SatusChanged(object sender, SatusChangedEventArg<SoftwareStatus> e) {
            // Re-assigning the same value stops here and raises nothing.
            if (e.PreviousValue == e.NewValue) return;

            previousStatusType = GetStatusType(e.PreviousValue);
            // Raised for every real change, before any leave or entry event, always with
            // AnalysisMode.Null.
            SoftwareSatusChanged(e.PreviousValue, e.NewValue, AnalysisMode.Null);
            #region .  Idle, Busy, Operatingの共通イベントの制御  .

            // Example: a move from a Busy-range value to an Operating-range value runs
            // ResetBusyMutex, BusyLeaveChanged, then OperatingEntryChanged; a move within one
            // category raises nothing further.
            if (previousStatusType != this.StatusType) {
                if (previousStatusType == SoftwareStatus.Idle) {
                    IdleLeaveChanged(e.PreviousValue, e.NewValue);
                } else if (previousStatusType == SoftwareStatus.Busy) {
                    // Released before BusyLeaveChanged subscribers run, and acquired below before
                    // BusyEntryChanged subscribers run, so each group sees the mutex state already
                    // updated.
                    ResetBusyMutex();
                    BusyLeaveChanged(e.PreviousValue, e.NewValue);
                } else {
                    OperatingLeaveChanged(e.PreviousValue, e.NewValue);
                }

                if (this.StatusType == SoftwareStatus.Idle) {
                    IdleEntryChanged(e.PreviousValue, e.NewValue);
                } else if (this.StatusType == SoftwareStatus.Busy) {
                    SetBusyMutex();
                    BusyEntryChanged(e.PreviousValue, e.NewValue);
                } else {
                    OperatingEntryChanged(e.PreviousValue, e.NewValue);
                }
            }
            #endregion
        }
        #endregion

        #region .  Method  .

        /// <summary>
        /// ステータスの大項目（IdleかBusyかOperatingか）を返す。
        /// </summary>
        /// <param name="status">ステータス</param>
        /// <returns>ステータスの大項目（IdleかBusyかOperatingか）</returns>
        private SoftwareStatus GetStatusType(SoftwareStatus status) {
            // Uses the same thresholds as IsIdle, IsBusy and IsOperating, so the category and
            // those properties always agree.
            if ((int)status < (int)SoftwareStatus.Busy) return SoftwareStatus.Idle;
            if ((int)SoftwareStatus.Busy <= (int)status && (int)status < (int)SoftwareStatus.Operating) return SoftwareStatus.Busy;
            return SoftwareStatus.Operating;
        }

        public void SetBusyMutex() {
            // Repeat calls while the handle is held do nothing.
            if (mutexObject != null) return;

            try {
                // Created without initial ownership, then WaitOne with a zero timeout tries once
                // without blocking; if the mutex is held elsewhere, the new handle is disposed and
                // mutexObject stays null.
                Mutex mutex = new Mutex(false, Busy_ID);
                if (mutex.WaitOne(0, false)) {
                    mutexObject = mutex;
                } else {
                    mutex.Dispose();
                }
            } catch {
                // Any exception while creating or waiting clears whatever handle is stored.
                ResetBusyMutex();
            }
        }

        /// <summary>
        /// Static because it works only on the shared static handle, so it can be called without an
        /// instance.
        /// </summary>
        public static void ResetBusyMutex() {
            if (mutexObject != null) {
                try {
                    // Mutex ownership is per thread, so a normal release needs the thread that
                    // called SetBusyMutex.
                    mutexObject.ReleaseMutex();
                } catch (ApplicationException) {
                    // Owned by another thread; closing the handle below still drops it.
                } finally {
                    mutexObject.Dispose();
                    // Clearing the field lets a later SetBusyMutex acquire the mutex again.
                    mutexObject = null;
                }
            }
        }
        #endregion
    }
}
