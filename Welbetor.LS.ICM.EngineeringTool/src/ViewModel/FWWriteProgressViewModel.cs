/*
 * Shows progress for a firmware write in a dialog and lets worker code pause until the operator
 * answers. It exposes bindable text, a progress range and value, and OK/Cancel enable states, and
 * raises a change notification on each set so a bound view refreshes. Worker code reports each
 * phase through SetProgramStatus and SetProgramGuide, which turn enum values into fixed English
 * messages from two static tables. Setting ProgressVal updates both the bar value and a "value /
 * max" label. To wait for the operator, the worker calls WaitOK, WaitCancel or WaitOKCancel, which
 * poll flags that the ClickOK and ClickCancel commands set when the view runs them.
 */
using System;
using Welbetor.LS.ICM.Model.Commands;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    /// <summary>
    /// ファーム書込プログレスViewModelクラス
    /// </summary>
    public class FWWriteProgressViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Map status
        /// </summary>
        static System.Collections.Generic.Dictionary<E_STATUS, string> _mapStatus;

        /// <summary>
        /// Map guide
        /// </summary>
        static System.Collections.Generic.Dictionary<E_GUIDE, string> _mapGuide;

        /// <summary>
        /// Click OKCommand
        /// </summary>
        private System.Windows.Input.ICommand clickOK;

        /// <summary>
        /// Click CancelCommand
        /// </summary>
        private System.Windows.Input.ICommand clickCancel;

        /// <summary>
        /// Wait Detect Button Push (msec)
        /// </summary>
        private const int WAIT_DETECT_BTN_PUSH = 100;

        /// <summary>
        /// Cancelボタン押下フラグ
        /// </summary>
        private bool isCanceled = false;

        /// <summary>
        /// OKボタン押下フラグ
        /// </summary>
        private bool isOKed = false;

        /// <summary>
        /// OKボタン有効可否
        /// </summary>
        private bool btnOKEnable = true;

        /// <summary>
        /// Cancelボタン有効可否
        /// </summary>
        private bool btnCancelEnable = true;

        /// <summary>
        /// Progressタイトル
        /// </summary>
        private string progressTitle = "";

        /// <summary>
        /// Program向け先
        /// </summary>
        private string programTarget = "";

        /// <summary>
        /// Programステータス
        /// </summary>
        private string programStatus = "It's processing...";

        /// <summary>
        /// Programガイド
        /// </summary>
        private string programGuide = "";

        /// <summary>
        /// Progress最小値
        /// </summary>
        private int progressMin = 0;

        /// <summary>
        /// Progress最大値
        /// </summary>
        private int progressMax = 100;

        /// <summary>
        /// Progress
        /// </summary>
        private int progressVal = 0;

        /// <summary>
        /// Progress
        /// </summary>
        private string progressPer = "";

        /// <summary>
        /// 各コントロールにバインドするViewModelクラス
        /// </summary>
        public FWWriteProgressViewModel()
        {
            // Both tables are static, so only the first instance fills them and later instances
            // reuse the same entries. The null check also keeps Add from throwing on a duplicate
            // key when a second dialog is created.
            if (_mapStatus == null)
            {
                _mapStatus = new System.Collections.Generic.Dictionary<E_STATUS, string>();
                // CLEAR maps to an empty string, so SetProgramStatus(E_STATUS.CLEAR) blanks the
                // status line instead of leaving the previous message on screen.
                _mapStatus.Add(E_STATUS.CLEAR,              ""  );
                _mapStatus.Add(E_STATUS.START,              "Ready to write.");
                _mapStatus.Add(E_STATUS.DETECT_USB,         "Detecting USB port.");
                _mapStatus.Add(E_STATUS.WRITE_PROGRAM_DATA, "Writing a program.");
                _mapStatus.Add(E_STATUS.WRITE_PARAMETER_DATA, "Writing a parameter.");
                _mapStatus.Add(E_STATUS.COMPLETE_PROGRAM_DATA, "Program writing completed.");
                _mapStatus.Add(E_STATUS.COMPLETE_PARAMETER_DATA, "Parameter writing completed.");
                _mapStatus.Add(E_STATUS.UNDETECT_USB,       "UnDetecting USB port.");
                _mapStatus.Add(E_STATUS.COMPLETE,           "Writing is completed.");
            }
            if (_mapGuide == null)
            {
                _mapGuide = new System.Collections.Generic.Dictionary<E_GUIDE, string>();
                // As with the status table, CLEAR gives an empty string, so
                // SetProgramGuide(E_GUIDE.CLEAR) removes any guide text shown earlier.
                _mapGuide.Add(E_GUIDE.CLEAR,          "" );
                _mapGuide.Add(E_GUIDE.PRESSOK,        "Please press \"OK\".");
                _mapGuide.Add(E_GUIDE.DETECT_ERROR,   "Unable to recognize USB, please check the connection.");
                _mapGuide.Add(E_GUIDE.UNDETECT_ERROR, "UnDetect Error USB port, please check the connection.");
            }
        }

        #region コマンドプロパティ
        /// <summary>
        /// Gets clickOK command
        /// </summary>
        public System.Windows.Input.ICommand ClickOK
        {
            get
            {
                // The command is created on first read and cached, so every binding gets the same
                // instance. Its can-execute delegate always returns true, so the command itself
                // never greys out the button.
                if (this.clickOK == null)
                {
                    this.clickOK = new DelegateCommand(() =>
                    {
                        // Order matters here: the BtnOKEnable setter clears isOKed. The flag must
                        // therefore be set after it. With the two lines swapped, the click would
                        // be wiped out and WaitOK would keep polling.
                        this.BtnOKEnable = false;
                        this.isOKed = true;
                    }, () => true);
                }

                return this.clickOK;
            }
        }

        /// <summary>
        /// Gets clickCancel command
        /// </summary>
        public System.Windows.Input.ICommand ClickCancel
        {
            get
            {
                // Built once and cached like ClickOK, and likewise always executable.
                if (this.clickCancel == null)
                {
                    this.clickCancel = new DelegateCommand(() =>
                    {
                        // The same ordering rule applies: the BtnCancelEnable setter clears
                        // isCanceled, so the flag is set only after the button has been disabled.
                        this.BtnCancelEnable = false;
                        this.isCanceled = true;
                    }, () => true);
                }

                return this.clickCancel;
            }
        }
        #endregion

        /// <summary>
        /// OKボタン待機
        /// </summary>
        public void WaitOK()
        {
            // Only OK is offered: disabling Cancel also clears its flag, and enabling OK clears
            // the OK flag.
            this.BtnCancelEnable = false;
            this.BtnOKEnable = true;
            IsOKed = false;
            IsCanceled = false;
            // Blocks the calling thread, checking the flag every 100 ms, so it returns at most
            // about 100 ms after the click. The flag is set only by the ClickOK command, so the
            // loop can end only if that click is handled on another thread while this one sleeps.
            while (!IsOKed)
            {
                System.Threading.Thread.Sleep(WAIT_DETECT_BTN_PUSH);
            }
        }
        /// <summary>
        /// Cancelボタン待機
        /// </summary>
        public void WaitCancel()
        {
            // Mirror of WaitOK: only Cancel is enabled, and both flags start cleared so a click
            // made before this call does not count.
            BtnCancelEnable = true;
            BtnOKEnable = false;
            IsOKed = false;
            IsCanceled = false;
            // Polls every 100 ms until ClickCancel has run. As with WaitOK, the calling thread
            // sleeps throughout.
            while (!IsCanceled)
            {
                System.Threading.Thread.Sleep(WAIT_DETECT_BTN_PUSH);
            }
        }
        /// <summary>
        /// OKボタン／Cancelボタン待機
        /// </summary>
        public void WaitOKCancel()
        {
            // Both flags are cleared before either button is enabled, so only a click made during
            // this wait ends it.
            IsOKed = false;
            IsCanceled = false;
            BtnCancelEnable = true;
            BtnOKEnable = true;
            // Returns when either button has been pressed. The caller tells which one by reading
            // IsOKed or IsCanceled afterwards. Both can be true if the two clicks land within one
            // 100 ms interval.
            while (!IsOKed && !IsCanceled)
            {
                System.Threading.Thread.Sleep(WAIT_DETECT_BTN_PUSH);
            }
        }

        /// <summary>
        /// Gets or sets var IsCanceled
        /// </summary>
        public bool IsCanceled { get => this.isCanceled; set => this.isCanceled = value; }

        /// <summary>
        /// Gets or sets var IsOKed
        /// </summary>
        public bool IsOKed { get => this.isOKed; set => this.isOKed = value; }

        /// <summary>
        /// Gets or sets OKボタン有効可否
        /// </summary>
        public bool BtnOKEnable
        { 
            get => this.btnOKEnable; 
            set { 
                    this.btnOKEnable = value;
                    // Any change to the enable state, in either direction, also drops a pending OK
                    // press. The wait methods rely on this to start from a cleared flag.
                    this.isOKed = false;
                    RaisePropertyChanged("BtnOKEnable");
                }
        }

        /// <summary>
        /// Gets or sets Cancelボタン有効可否
        /// </summary>
        public bool BtnCancelEnable 
        { 
            get => this.btnCancelEnable; 
            set { 
                    this.btnCancelEnable = value;
                    // As with the OK button, setting the enable state clears a pending Cancel
                    // press before the view is notified.
                    this.isCanceled = false;
                    RaisePropertyChanged("BtnCancelEnable"); 
                }
        } 

        /// <summary>
        /// Gets or sets Progressタイトル
        /// </summary>
        public string ProgressTitle 
        { 
            get => this.progressTitle; 
            set { 
                this.progressTitle = value; 
                RaisePropertyChanged("ProgressTitle");
            }
        }

        /// <summary>
        /// Gets or sets Program向け先
        /// </summary>
        public string ProgramTarget 
        { 
            get => this.programTarget; 
            set { 
                    this.programTarget = value;
                    RaisePropertyChanged("ProgramTarget");
                }
        }

        /// <summary>
        /// Gets or sets Programステータス
        /// </summary>
        public string ProgramStatus
        { 
            get => this.programStatus;
            set { 
                    this.programStatus = value; 
                    RaisePropertyChanged("ProgramStatus"); 
                } 
        }

        /// <summary>
        /// ProgramStatus更新
        /// </summary>
        /// <param name="status">ステータス</param>
        public void SetProgramStatus(E_STATUS status)
        {
            string str = null;
            // An unknown status leaves ProgramStatus unchanged and raises no notification. The
            // initial "It's processing..." text stays until the first status found in the table.
            if (_mapStatus.TryGetValue(status, out str))
            {
                this.ProgramStatus = str;
            }
        }

        /// <summary>
        /// Gets or sets Programガイド
        /// </summary>
        public string ProgramGuide 
        { 
            get => this.programGuide; 
            set { 
                    this.programGuide = value; 
                    RaisePropertyChanged("ProgramGuide");
                } 
        }

        /// <summary>
        /// ProgramGuide更新
        /// </summary>
        /// <param name="guide">ガイド</param>
        public void SetProgramGuide(E_GUIDE guide)
        {
            string str =null;
            // A guide value missing from the table leaves the current guide text and raises no
            // notification.
            if (_mapGuide.TryGetValue(guide, out str))
            {
                this.ProgramGuide = str; 
            }
        }

        /// <summary>
        /// Gets or sets Progress最小値
        /// </summary>
        public int ProgressMin
        { 
            get => this.progressMin;
            set { 
                    // ProgressMin is only stored and announced. The label built in ProgressVal
                    // does not use it.
                    this.progressMin = value;
                    RaisePropertyChanged("ProgressMin");
                }
        }

        /// <summary>
        /// Gets or sets Progress最大値
        /// </summary>
        public int ProgressMax
        { 
            get => this.progressMax;
            set
            { 
                this.progressMax = value; 
                RaisePropertyChanged("ProgressMax");
            }
        }

        /// <summary>
        /// Gets or sets progress
        /// </summary>
        public int ProgressVal 
        {
            get => this.progressVal;
            set
            {
                // The label is rebuilt from the new value and the current maximum: value 30 with
                // maximum 100 gives "30 / 100". Setting ProgressMax alone does not rebuild it, so
                // a new maximum appears in the label only on the next ProgressVal set.
                this.progressVal = value;
                this.ProgressPer = progressVal.ToString() + " / " +  progressMax.ToString();
                // The label's notification is raised before the value's, because the ProgressPer
                // setter runs first.
                RaisePropertyChanged("ProgressVal");
            }
        }

        /// <summary>
        /// Gets or sets progress
        /// </summary>
        public string ProgressPer
        {
            get => this.progressPer;
            set
            {
                // Normally set through ProgressVal. A direct set here is overwritten the next time
                // ProgressVal changes.
                this.progressPer = value;
                RaisePropertyChanged("ProgressPer");
            }
        }

    }
}
