/*
 * Switches the output lines of the first FTDI USB-serial device so that a main side and a utility
 * side can each be put into normal mode or a boot mode for firmware writing. The mode commands
 * only record a choice in movingModeMain or movingModeUtil. UpdateMode and UpdateModeUB then apply
 * it: they open device index 0, write two bit patterns in the library's CBUS bit-bang mode (0x20),
 * and close the device again. Any step that does not return FT_OK appends a timestamped status
 * line to ErrorTextMB or ErrorTextUB and stops that sequence. The boot-mode sequences finish by
 * showing a message box that waits for the operator.
 */
using FTD2XX_NET;

using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;

using System;
using System.Windows.Input;
using System.Windows.Forms;

using Welbetor.LS.ICM.Model.Commands;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    /// <summary>
    /// ファーム書込ツールViewModelクラス(FTDIシリアル変換ケーブルモード)
    /// </summary>
    public class FirmWritingToolViewModelFTD : FirmWritingToolViewModel, IComPortChangable
    {
        /// <summary>
        /// 動作モード(メイン側)
        /// </summary>
        private MovingMode movingModeMain;

        /// <summary>
        /// 動作モード(ユーティリティ側)
        /// </summary>
        private MovingMode movingModeUtil;

        /// <summary>
        /// Status
        /// </summary>
        private FTDI.FT_STATUS status;

        /// <summary>
        /// deviceObject
        /// </summary>
        private FTDI deviceObj = null;

        /// <summary>
        /// ErrorText(Main)
        /// </summary>
        private string errorTextMB;

        /// <summary>
        /// ErrorText(Util)
        /// </summary>
        private string errorTextUB;

        /// <summary>
        /// 動作モード(メイン側)を通常モードに設定するためのコマンド
        /// </summary>
        private ICommand setCommandNormalMode;

        /// <summary>
        /// 動作モード(メイン側)をM1書込モードに設定するためのコマンド
        /// </summary>
        private ICommand setCommandM1BootMode;

        /// <summary>
        /// 動作モード(メイン側)をS1書込モードに設定するためのコマンド
        /// </summary>
        private ICommand setCommandS1BootMode;

        /// <summary>
        /// 動作モード(メイン側)をS2書込モードに設定するためのコマンド
        /// </summary>
        private ICommand setCommandS2BootMode;

        /// <summary>
        /// 動作モード(ユーティリティ側)を通常モードに設定するためのコマンド
        /// </summary>
        private ICommand setCommandNormalModeUtil;

        /// <summary>
        /// 動作モード(ユーティリティ側)をM2書込モードに設定するためのコマンド
        /// </summary>
        private ICommand setCommandM2BootMode;

        /// <summary>
        /// Update mode
        /// </summary>
        private ICommand updateMode;

        /// <summary>
        /// Update mode
        /// </summary>
        private ICommand updateModeUB;
        
        /// <summary>
        /// Clear errortext
        /// </summary>
        private ICommand clearErrorTextMB;

        /// <summary>
        /// Clear errortext
        /// </summary>
        private ICommand clearErrorTextUB;

        /// <summary>
        /// 動作モード
        /// </summary>
        private enum MovingMode
        {
            /// <summary>
            /// 通常モード
            /// </summary>
            NORMALMODE,

            /// <summary>
            /// M1書込モード
            /// </summary>
            M1BOOTMODE,

            /// <summary>
            /// S1書込モード
            /// </summary>
            S1BOOTMODE,

            /// <summary>
            /// S2書込モード
            /// </summary>
            S2BOOTMODE,

            /// <summary>
            /// M2書込モード
            /// </summary>
            M2BOOTMODE,
        }

        /// <summary>
        /// FTDI Object
        /// </summary>
        private FTDI FTDev
        {
            get
            {
                // Created lazily on first access and left closed: it opens index 0, sets 9600 baud
                // and closes. Every sequence must therefore open it again before writing. The
                // statuses of these three calls are discarded, so a missing adapter is reported by
                // the OpenByIndex status at the start of the next sequence.
                if (deviceObj == null)
                {
                    this.deviceObj = new FTDI();
                    // Index 0 is the first device the FTDI driver enumerates. With several
                    // adapters attached, every sequence in this class uses that same one.
                    this.deviceObj.OpenByIndex(0);
                    this.deviceObj.SetBaudRate(9600);
                    this.deviceObj.Close();
                }

                return this.deviceObj;
            }

            set
            {
                // Assigning null makes the next read create and initialize a fresh device object.
                deviceObj = value;
            }
        }

        /// <summary>
        /// Gets or sets ErrorText
        /// </summary>
        public string ErrorTextMB
        {
            get { return this.errorTextMB; }
            set
            {
                // The sequences add to this text with +=, so it grows into a log of failures, one
                // line per failed step, until a clear command resets it.
                this.errorTextMB = value;
                this.OnPropertyChanged("ErrorTextMB");
            }
        }

        /// <summary>
        /// Gets or sets ErrorText
        /// </summary>
        public string ErrorTextUB
        {
            get { return this.errorTextUB; }
            set
            {
                // Kept separate from ErrorTextMB so that utility-side failures are logged apart
                // from main-side ones.
                this.errorTextUB = value;
                this.OnPropertyChanged("ErrorTextUB");
            }
        }

        /// <summary>
        /// セットコマンド
        /// </summary>
        public void SetNormalModeMain()
        {
            //ポートを開く
            this.status = this.FTDev.OpenByIndex(0);
            // If opening fails, for example with FT_DEVICE_NOT_FOUND, the log gains a line such as
            // "<DateTime.Now> --> FT_DEVICE_NOT_FOUND" followed by CRLF, and no pattern is
            // written.
            if (this.status != FTDI.FT_STATUS.FT_OK)
            {
                this.ErrorTextMB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                return;
            }

            //CTSを H に設定
            this.status = this.FTDev.SetBitMode(0xF7, 0x20);
            // The first byte of the call above is the pin pattern, and 0x20 selects CBUS bit-bang
            // mode. Each sequence writes two patterns whose second value differs from the first
            // only by bit 0x08, here 0xF7 and then 0xFF. The lines therefore change in two steps,
            // in this order.
            if (this.status != FTDI.FT_STATUS.FT_OK)
            {
                this.ErrorTextMB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                return;
            }

            //RTSを　Hに設定
            this.status = this.FTDev.SetBitMode(0xFF, 0x20);
            // A failure at this point returns with the device still open. The Close override
            // checks IsOpen and closes it.
            if (this.status != FTDI.FT_STATUS.FT_OK)
            {
                this.ErrorTextMB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                return;
            }

            //ポートを閉じる
            this.status = this.FTDev.Close();
            // A failed close is logged in the same format as every other step. A successful one
            // ends the sequence without any message.
            if (this.status != FTDI.FT_STATUS.FT_OK)
            {
                this.ErrorTextMB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                return;
            }
        }

        /// <summary>
        /// セットコマンド
        /// </summary>
        public void SetNormalModeUtil()
        {
            //ポートを開く
            this.status = this.FTDev.OpenByIndex(0);
            // Same open, two writes, close shape as SetNormalModeMain, but every failure goes to
            // ErrorTextUB.
            if (this.status != FTDI.FT_STATUS.FT_OK)
            {
                this.ErrorTextUB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                return;
            }

            //CTSを H に設定
            this.status = this.FTDev.SetBitMode(0xF1, 0x20);
            // The utility-side normal pair is 0xF1 and then 0xF9. It is the same pair that the
            // main-side S2 boot sequence writes. The two differ only in which log they use and in
            // the message box S2 shows.
            if (this.status != FTDI.FT_STATUS.FT_OK)
            {
                this.ErrorTextUB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                return;
            }

            //RTSを　Hに設定
            this.status = this.FTDev.SetBitMode(0xF9, 0x20);
            if (this.status != FTDI.FT_STATUS.FT_OK)
            {
                this.ErrorTextUB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                return;
            }

            //ポートを閉じる
            this.status = this.FTDev.Close();
            if (this.status != FTDI.FT_STATUS.FT_OK)
            {
                this.ErrorTextUB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                return;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FirmWritingToolViewModelFTD(IHandlingDeviceManageable handlingDevice, IExtendedDeviceManageable deviceManageable,bool isSS2000 = false, bool isCQV = false, bool isYMGMode = false)
            : base(handlingDevice, deviceManageable, isSS2000, isCQV, isYMGMode)
        {
        }


        /// <summary>
        /// Adds nothing to the base behaviour. The FTDI device is opened per sequence, not when the
        /// tool opens.
        /// </summary>
        public override void Open()
        {
            base.Open();
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        public override void Close()
        {
            // The base class is closed first, and the adapter after it.
            base.Close();

            // Reading FTDev creates and initializes the device object if no sequence has run yet,
            // so closing can touch the hardware even when nothing was written. IsOpen is true when
            // a sequence returned early after opening.
            if (FTDev.IsOpen)
            {
                FTDev.Close();
            }
        }

        #region コマンド

        /// <summary>
        /// Gets セットコマンド
        /// </summary>
        public ICommand SetCommandNormalMode 
        {
            get
            {
                if (this.setCommandNormalMode == null)
                {
                    // The mode commands only store the selection; nothing reaches the adapter
                    // until UpdateMode runs. movingModeMain starts as NORMALMODE, the enum's first
                    // value, so running UpdateMode before any selection applies normal mode.
                    this.setCommandNormalMode = new DelegateCommand(() => this.movingModeMain = MovingMode.NORMALMODE, () => true);
                }

                return this.setCommandNormalMode;
            }
        }

        /// <summary>
        /// Gets セットコマンド
        /// </summary>
        public ICommand SetCommandM1BootMode
        {
            get
            {
                if (this.setCommandM1BootMode == null)
                {
                    // Selecting M1 does nothing by itself. The pattern is written, and the message
                    // shown, only when UpdateMode runs.
                    this.setCommandM1BootMode = new DelegateCommand(() => this.movingModeMain = MovingMode.M1BOOTMODE, () => true);
                }

                return this.setCommandM1BootMode;
            }
        }

        /// <summary>
        /// Gets セットコマンド
        /// </summary>
        public ICommand SetCommandS1BootMode
        {
            get
            {
                if (this.setCommandS1BootMode == null)
                {
                    this.setCommandS1BootMode = new DelegateCommand(() => this.movingModeMain = MovingMode.S1BOOTMODE, () => true);
                }

                return this.setCommandS1BootMode;
            }
        }

        /// <summary>
        /// Gets セットコマンド
        /// </summary>
        public ICommand SetCommandS2BootMode
        {
            get
            {
                if (this.setCommandS2BootMode == null)
                {
                    this.setCommandS2BootMode = new DelegateCommand(() => this.movingModeMain = MovingMode.S2BOOTMODE, () => true);
                }

                return this.setCommandS2BootMode;
            }
        }

        /// <summary>
        /// Gets セットコマンド
        /// </summary>
        public ICommand SetCommandNormalModeUtil
        {
            get
            {
                if (this.setCommandNormalModeUtil == null)
                {
                    // The utility-side selection is held apart from the main-side one, and it also
                    // defaults to NORMALMODE.
                    this.setCommandNormalModeUtil = new DelegateCommand(() => this.movingModeUtil = MovingMode.NORMALMODE, () => true);
                }

                return this.setCommandNormalModeUtil;
            }
        }

        /// <summary>
        /// Gets セットコマンド
        /// </summary>
        public ICommand SetCommandM2BootMode
        {
            get
            {
                if (this.setCommandM2BootMode == null)
                {
                    // M2BOOTMODE is stored only in movingModeUtil. UpdateMode has no case for it,
                    // so only UpdateModeUB acts on it.
                    this.setCommandM2BootMode = new DelegateCommand(() => this.movingModeUtil = MovingMode.M2BOOTMODE, () => true);
                }

                return this.setCommandM2BootMode;
            }
        }

        /// <summary>
        /// Gets 動作モード(メイン側)更新コマンド
        /// </summary>
        public ICommand UpdateMode
        {
            get
            {
                if (this.updateMode == null)
                {
                    this.updateMode = new DelegateCommand(() =>
                    {
                        // The switch has no default branch. The shown commands can set
                        // movingModeMain only to NORMALMODE, M1BOOTMODE, S1BOOTMODE or S2BOOTMODE,
                        // and each of these has a case.
                        switch(this.movingModeMain)
                        {
                            //通常モード
                            case MovingMode.NORMALMODE:
                                // Normal mode reuses SetNormalModeMain, so both paths write the
                                // same 0xF7 and 0xFF pair and log in the same way.
                                this.SetNormalModeMain();
                                break;

                            //M1書込モード
                            case MovingMode.M1BOOTMODE:

                                //ポートを開く
                                this.status = this.FTDev.OpenByIndex(0);
                                // A return inside the lambda leaves the whole command. A failed
                                // step therefore skips the later pattern writes and the message
                                // box.
                                if (this.status != FTDI.FT_STATUS.FT_OK)
                                {
                                    this.ErrorTextMB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                                    return;
                                }

                                // DTR を　L に設定
                                this.status = this.FTDev.SetBitMode(0xF3, 0x20);
                                // M1 writes 0xF3 and then 0xFB. As in every sequence, the second
                                // value only adds bit 0x08.
                                if (this.status != FTDI.FT_STATUS.FT_OK)
                                {
                                    this.ErrorTextMB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                                    return;
                                }

                                // RTS を　L に設定
                                this.status = this.FTDev.SetBitMode(0xFB, 0x20);
                                if (this.status != FTDI.FT_STATUS.FT_OK)
                                {
                                    this.ErrorTextMB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                                    return;
                                }

                                //ポートを閉じる
                                this.status = this.FTDev.Close();
                                // The device is closed before the message box appears, so this
                                // program does not keep it open while the operator does the
                                // external write.
                                if (this.status != FTDI.FT_STATUS.FT_OK)
                                {
                                    this.ErrorTextMB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                                    return;
                                }

                                //メッセージを出す
                                MessageBox.Show("Please Write in Master1 using FDT. \r\n Please push OK button if over. ");

                                // MessageBox.Show blocks this command until the operator dismisses
                                // it. The selection stays at M1BOOTMODE, so running UpdateMode
                                // again repeats the sequence unless another mode command runs
                                // first.
                                break;

                            //S1書込モード
                            case MovingMode.S1BOOTMODE:

                                //ポートを開く
                                this.status = this.FTDev.OpenByIndex(0);
                                if (this.status != FTDI.FT_STATUS.FT_OK)
                                {
                                    this.ErrorTextMB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                                    return;
                                }

                                // CTS を　L に設定
                                this.status = this.FTDev.SetBitMode(0xF2, 0x20);
                                // S1 writes 0xF2 and then 0xFA. Failures are still logged to
                                // ErrorTextMB, because S1 belongs to the main side.
                                if (this.status != FTDI.FT_STATUS.FT_OK)
                                {
                                    this.ErrorTextMB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                                    return;
                                }

                                // DSR を　L に設定
                                this.status = this.FTDev.SetBitMode(0xFA, 0x20);
                                if (this.status != FTDI.FT_STATUS.FT_OK)
                                {
                                    this.ErrorTextMB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                                    return;
                                }

                                //ポートを閉じる
                                this.status = this.FTDev.Close();
                                // The close is checked before the message, so the operator is
                                // asked to write only after the whole pin sequence has succeeded.
                                if (this.status != FTDI.FT_STATUS.FT_OK)
                                {
                                    this.ErrorTextMB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                                    return;
                                }

                                //メッセージを出す
                                MessageBox.Show("Please Write in Slave1 using FDT. \r\n Please push OK button if over. ");

                                break;

                            //S2書込モード
                            case MovingMode.S2BOOTMODE:

                                //ポートを開く
                                this.status = this.FTDev.OpenByIndex(0);
                                if (this.status != FTDI.FT_STATUS.FT_OK)
                                {
                                    this.ErrorTextMB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                                    return;
                                }

                                // DTR を　L に設定
                                this.status = this.FTDev.SetBitMode(0xF1, 0x20);
                                // S2 writes 0xF1 and then 0xF9, the same pair as
                                // SetNormalModeUtil. Unlike that path, its failures go to
                                // ErrorTextMB and it ends with a message box.
                                if (this.status != FTDI.FT_STATUS.FT_OK)
                                {
                                    this.ErrorTextMB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                                    return;
                                }

                                // DSR を　L に設定
                                this.status = this.FTDev.SetBitMode(0xF9, 0x20);
                                if (this.status != FTDI.FT_STATUS.FT_OK)
                                {
                                    this.ErrorTextMB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                                    return;
                                }

                                //ポートを閉じる
                                this.status = this.FTDev.Close();
                                if (this.status != FTDI.FT_STATUS.FT_OK)
                                {
                                    this.ErrorTextMB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                                    return;
                                }

                                //メッセージを出す
                                MessageBox.Show("Please Write in Slave2 using FDT. \r\n Please push OK button if over. ");

                                // A successful S2 sequence, like M1 and S1, leaves the selection
                                // in place after the message is dismissed.
                                break;
                        }
                    }, () => true);
                }
                return this.updateMode;
            }

        }

        /// <summary>
        /// Gets 動作モード(ユーティリティ側)更新コマンド
        /// </summary>
        public ICommand UpdateModeUB
        {
            get
            {
                if (this.updateModeUB == null)
                {
                    this.updateModeUB = new DelegateCommand(() =>
                    {
                        // The utility side has cases only for NORMALMODE and M2BOOTMODE. Its two
                        // commands can store only those values, so every reachable selection is
                        // handled.
                        switch (this.movingModeUtil)
                        {
                            //通常モード
                            case MovingMode.NORMALMODE:
                                this.SetNormalModeUtil();
                                break;

                            //M2書込モード
                            case MovingMode.M2BOOTMODE:

                                //ポートを開く
                                this.status = this.FTDev.OpenByIndex(0);
                                // Failures on the utility side go to ErrorTextUB. As on the main
                                // side, the return skips the remaining writes and the message.
                                if (this.status != FTDI.FT_STATUS.FT_OK)
                                {
                                    this.ErrorTextUB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                                    return;
                                }

                                 // CTS を　L に設定
                                this.status = this.FTDev.SetBitMode(0xF0, 0x20);
                                // M2 writes 0xF0 and then 0xF8. The second write adds bit 0x08, as
                                // in the other sequences.
                                if (this.status != FTDI.FT_STATUS.FT_OK)
                                {
                                    this.ErrorTextUB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                                    return;
                                }

                                // RTS を　L に設定
                                this.status = this.FTDev.SetBitMode(0xF8, 0x20);
                                if (this.status != FTDI.FT_STATUS.FT_OK)
                                {
                                    this.ErrorTextUB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                                    return;
                                }

                                //ポートを閉じる
                                this.status = this.FTDev.Close();
                                if (this.status != FTDI.FT_STATUS.FT_OK)
                                {
                                    this.ErrorTextUB += DateTime.Now.ToString() + " --> " + this.status.ToString() + "\r\n";
                                    return;
                                }

                                //メッセージを出す
                                MessageBox.Show("Please Write in Master2 using FDT. \r\n Please push OK button if over. ");

                                // The message box blocks until it is dismissed. The selection
                                // stays M2BOOTMODE for the next UpdateModeUB run.
                                break;
                        }
                    }, () => true);
                }
                return this.updateModeUB;

            }
        }

        /// <summary>
        /// Gets clear errortext
        /// </summary>
        public ICommand ClearErrorTextMB
        {
            get
            {
                if (this.clearErrorTextMB == null)
                {
                    this.clearErrorTextMB = new DelegateCommand(() =>
                    {
                        // Setting null still raises the change notification. The later += treats
                        // null as an empty string, so the next failure starts a fresh log.
                        this.ErrorTextMB = null;
                    }, () => true);
                }

                return this.clearErrorTextMB;
            }
        }

        /// <summary>
        /// Gets clear errortext
        /// </summary>
        public ICommand ClearErrorTextUB
        {
            get
            {
                if (this.clearErrorTextUB == null)
                {
                    this.clearErrorTextUB = new DelegateCommand(() =>
                    {
                        // Clears only the utility-side log and leaves ErrorTextMB untouched.
                        this.ErrorTextUB = null;
                    }, () => true);
                }

                return this.clearErrorTextUB;
            }
        }
        #endregion
    }
}
