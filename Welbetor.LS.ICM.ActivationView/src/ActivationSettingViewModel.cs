using System;
using System.Collections.Generic;
using System.IO;
using GalaSoft.MvvmLight;

namespace Welbetor.LS.ICM.ActivationView
{
    /// <summary>
    /// ライセンス認証画面の ViewModel
    /// </summary>
    public class ActivationSettingViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Every status needs an entry here, because SetStatus indexes both dictionaries. A Detail
        /// written into an entry stays there for later calls.
        /// </summary>
        Dictionary<EActivationStatus, ActivationInfomationMessage> activationMessageDic = new Dictionary<EActivationStatus, ActivationInfomationMessage>
        {
            { EActivationStatus.Locked, new ActivationInfomationMessage { Status = "Software License is locked.", Message = "Please contact distributor for Activation Code." } },
            { EActivationStatus.Licensed, new ActivationInfomationMessage() },
            { EActivationStatus.WillBeExpired, new ActivationInfomationMessage { Status = "Software License will be expired.", Message = "Please contact distributor for license renewal." } },
            { EActivationStatus.Expired, new ActivationInfomationMessage { Status = "Software License is expired.", Message = "Please contact distributor for Activation Code." } },
        };

        /// <summary>
        /// WillBeExpired shows the same LICENSED text as Licensed, and only the message differs.
        /// </summary>
        Dictionary<EActivationStatus, string> activationStatusDic = new Dictionary<EActivationStatus, string>
        {
            { EActivationStatus.Locked, "LOCKED" },
            { EActivationStatus.Licensed, "LICENSED" },
            { EActivationStatus.WillBeExpired, "LICENSED" },
            { EActivationStatus.Expired, "LICENSE IS EXPIRED" },
        };

        string errorbuf = string.Empty;

        public Action<string> SendErrorAct = (string v) => { };

        /// <summary>
        /// ライセンス情報のフォルダ
        /// </summary>
        public string InfoFolderPath { get; set; }

        public string Version { get; set; }

        public bool IsForceShowDialog { get; set; }

        /// <summary>
        /// Initialize instance.
        /// </summary>
        public void Initialize()
        {
            // The buffer is cleared first, so an error from an earlier run does not reach the new
            // message.
            this.errorbuf = string.Empty;
            if (!Directory.Exists(this.InfoFolderPath))
            {
                // Initialization continues after this error, and the status is still checked.
                SendError("Activation directory does not exist.");
            }

            var acti = LoadActivationCode(null);
            this.SetStatus(this.CheckActivationCode(acti));
            this.ActivatedResult = this.IsActivationStatusLicensed ? acti : null;
            this.ActivationModeViewModel = new ActivationModeViewModel
            {
                ActivationMode = EActivationSettingMode.Unlock,
                HasFirstLicensedData = this.IsActivationStatusLicensed,
                HasLicensedData = this.IsActivationStatusLicensed,
            };
        }

        /// <summary>
        /// The key pair that reads an activation code is a resource this build does not hold, so
        /// no code is read and the status stays Locked.
        /// </summary>
        private static CQVActivationCode LoadActivationCode(string activationcode)
        {
            return null;
        }

        EActivationStatus CheckActivationCode(CQVActivationCode acti)
        {
            if (acti == null || !acti.IsUsable())
            {
                return EActivationStatus.Locked;
            }

            if (!acti.IsUndefineTermEnabled)
            {
                DateTime now = DateTime.Now;
                // The end date is inclusive: the license stays valid until the day after End.
                DateTime end = acti.End + TimeSpan.FromDays(1d);
                // A start date in the future also counts as Expired.
                if ((now - acti.Start).Ticks < 0 || (end - now).Ticks < 0)
                {
                    return EActivationStatus.Expired;
                }

                // For example, with End on 10 June, end is 11 June 00:00. At 20 May 12:00, now
                // plus one month passes end, so DaysLeft becomes floor(21.5) = 21. DaysLeft is set
                // only on this path.
                if ((end - now.AddMonths(1)).Ticks < 0)
                {
                    this.DaysLeft = Convert.ToInt32(Math.Floor((end - now).TotalDays));
                    return EActivationStatus.WillBeExpired;
                }
            }

            return EActivationStatus.Licensed;
        }

        private void SetStatus(EActivationStatus nextStatus)
        {
            this.ActivationStatus = nextStatus;
            ActivationInfomationMessage info = this.activationMessageDic[nextStatus];
            // Detail is replaced only by a non-empty error, so an empty buffer keeps the previous
            // detail.
            if (!string.IsNullOrEmpty(errorbuf))
            {
                info.Detail = errorbuf;
            }
            this.Message = info.ToString();
            this.Status = this.activationStatusDic[nextStatus];
            // This property is computed, so its change is raised here by hand.
            this.RaisePropertyChanged("IsActivationStatusLicensed");
        }

        /// <summary>
        /// Save Activation information. (Continue ボタン)
        /// </summary>
        public void SaveActivationInfo()
        {
            var acti = LoadActivationCode(this.ActivationCode);
            this.SetStatus(this.CheckActivationCode(acti));
            // A result is kept only while licensed. Otherwise it is cleared.
            this.ActivatedResult = this.IsActivationStatusLicensed ? acti : null;
        }

        public CQVActivationCode ActivatedResult { get; set; }

        private string activationCode;
        public string ActivationCode
        {
            get { return this.activationCode; }
            set { this.activationCode = value; this.RaisePropertyChanged("ActivationCode"); }
        }

        private string message;
        public string Message
        {
            get { return this.message; }
            set { this.message = value; this.RaisePropertyChanged("Message"); }
        }

        private string status;
        public string Status
        {
            get { return this.status; }
            set { this.status = value; this.RaisePropertyChanged("Status"); }
        }

        private int daysLeft;
        public int DaysLeft
        {
            get { return this.daysLeft; }
            set { this.daysLeft = value; this.RaisePropertyChanged("DaysLeft"); }
        }

        private EActivationStatus activationStatus = EActivationStatus.Locked;
        public EActivationStatus ActivationStatus
        {
            get { return this.activationStatus; }
            set { this.activationStatus = value; this.RaisePropertyChanged("ActivationStatus"); }
        }

        private ActivationModeViewModel activationModeViewModel = new ActivationModeViewModel();
        public ActivationModeViewModel ActivationModeViewModel
        {
            get { return this.activationModeViewModel; }
            set { this.activationModeViewModel = value; this.RaisePropertyChanged("ActivationModeViewModel"); }
        }

        public bool IsActivationStatusLicensed
        {
            get
            {
                // WillBeExpired counts as licensed.
                return this.ActivationStatus == EActivationStatus.Licensed ||
                       this.ActivationStatus == EActivationStatus.WillBeExpired;
            }
        }

        /// <summary>
        /// アクティベーション処理ウィンドウの表示判断
        /// </summary>
        public bool IsShowDialog
        {
            // WillBeExpired still shows the dialog. Licensed shows it only when forced.
            get { return this.IsForceShowDialog || (this.ActivationStatus != EActivationStatus.Licensed); }
        }

        public void SendError(string str)
        {
            this.errorbuf = str;
            // The default is a no-op, and the null check covers a caller assigning null.
            this.SendErrorAct?.Invoke(str);
        }

        public void Dispose()
        {
        }
    }
}
