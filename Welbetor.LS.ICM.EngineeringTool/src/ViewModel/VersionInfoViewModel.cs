/*
 * Backs a WPF screen that reads and writes firmware settings of a connected instrument through a
 * device manager. Update clears the displayed version strings, then fills them from the system,
 * motor, temperature, utility box and gas mixer boards; Get and Set move the filter wheel,
 * immersion lens and uniformizer presence flags between the device and three check-box properties.
 * Backup asks the device for every setting, formats each as a comma-separated command line under
 * commented headers, and writes them to a timestamped text file. Restore reads such a file back,
 * skips comment and blank lines, sends each remaining line as a raw command and then calls
 * SaveMemory. The fileName field is shared between CheckFile and WriteFile, and every query goes
 * over the serial link held by DeviceManager.RemoteDevice.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    /// <summary>
    /// Serial link handling (Open, Close, CheckConnection) and all screen commands go through the
    /// DeviceManager passed to the constructor; the version and presence properties raise change
    /// notifications for data binding.
    /// </summary>
    public class VersionInfoViewModel : ViewModelBase, IComPortChangable
    {
        /// <summary>
        ///     コンストラクタ
        /// </summary>
        public VersionInfoViewModel(IDeviceManageable dev, bool isSS2k = false)
        {
            // Every query and write in this class goes through this manager, so it must already be
            // usable when a command runs; the public setter can replace it later.
            DeviceManager = dev;
            // This is null when the device manager does not implement the extended interface.
            // Update then skips the boards it holds; the other members that go through it throw.
            ExtendedDeviceManager = dev as IExtendedDeviceManageable;
        }

        #region Factories

        /// <summary>
        ///     更新ボタンがクリックされた
        /// </summary>
        /// <remarks>
        ///     <para>更新ボタンがクリックされた。</para>
        /// </remarks>
        public ICommand UpdateCommand => updateCommand = updateCommand ?? new RelayCommand(
            () =>
            {
                // Clearing first means a board skipped below, such as a syringe whose motor-exist
                // flag is not 1, shows an empty string instead of a value left from an earlier
                // update. It also creates clearCommand, which the IsIdle setter dereferences just
                // below.
                ClearCommand.Execute(null);

                // IsIdle is set false for the whole read and goes back to true only when every
                // read has returned.
                IsIdle = false;

                // Menu items stay locked while the serial queries run; ReleaseMenuItem below
                // undoes this.
                EngineeringToolViewModel.Current.LockMenuItem();

                // 基板情報の取得
                SystemVersion = DeviceManager.DeviceUtility.GetSystemVersion();

                // Motor versions go before temperature versions. Any exception here skips
                // ReleaseMenuItem and leaves IsIdle false. A machine without the extended devices
                // (the ICM) has none of these boards, so they stay empty.
                if (ExtendedDeviceManager != null)
                {
                    MotorUpdateCommand();
                    TemperatureUpdateCommand();
                }

                // The utility box is read through the base manager, so it is queried even without
                // the extended manager. The gas mixer uses null-conditional access, so a missing
                // extended manager or mixer leaves GMixerVersion null instead of throwing.
                UTBoxVersion = DeviceManager.DeviceUtilityBox.GetVersion();
                GMixerVersion = ExtendedDeviceManager?.DeviceGasMixer?.GetVersion();

                EngineeringToolViewModel.Current.ReleaseMenuItem();

                IsIdle = true;
            },
            () => true);

        /// <summary>
        ///     クリアボタンがクリックされた
        /// </summary>
        /// <remarks>
        ///     <para>クリアボタンがクリックされた。</para>
        /// </remarks>
        public ICommand ClearCommand => clearCommand = clearCommand ?? new RelayCommand(
            () =>
            {
                // Every version property is reset to an empty string; the three check-box
                // properties keep their values.
                SystemVersion = string.Empty;
                MotorControlCPU1 = string.Empty;
                MotorControlCPU2 = string.Empty;
                MotorControlCPU3 = string.Empty;
                MotorControlCPU4 = string.Empty;
                MotorControlCPU5 = string.Empty;
                MotorControlCPU6 = string.Empty;
                MotorControlCPU7 = string.Empty;
                TemperatureControlCPU1 = string.Empty;
                TemperatureControlCPU2 = string.Empty;
                TemperatureControlCPU3 = string.Empty;
                TemperatureControlCPU4 = string.Empty;
                TemperatureControlCPU6 = string.Empty;
                UTBoxVersion = string.Empty;
                GMixerVersion = string.Empty;
            },
            () => true);

        /// <summary>
        ///     取得ボタンがクリックされた
        /// </summary>
        /// <remarks>
        ///     <para>取得ボタンがクリックされた。</para>
        /// </remarks>
        public ICommand GetHWCommand => getHWCommand = getHWCommand ?? new RelayCommand(
            () =>
            {
                // Each of the three reads sets its own check-box property; an exception in one
                // leaves the later ones unread with their old values.
                FilterGetHWCommand();
                ImmersionGetHWCommand();
                UniformizerGetHWCommand();
            },
            () => true);

        /// <summary>
        ///     設定ボタンがクリックされた
        /// </summary>
        /// <remarks>
        ///     <para>設定ボタンがクリックされた。</para>
        /// </remarks>
        public ICommand SetHWCommand => setHWCommand = setHWCommand ?? new RelayCommand(
            () =>
            {
                // Writes happen in this order: filter wheel and immersion flags, then the
                // uniformizer flag, then SaveHardwareComponent, which probes the boards and only
                // then calls SaveMemory. The flags are sent even if that probe later fails.
                SetMotorExistHW();
                UniformizerSetHWCommand();
                SaveHardwareComponent();
            },
            () => true);

        /// <summary>
        ///     バックアップボタンがクリックされた
        /// </summary>
        /// <remarks>
        ///     <para>バックアップボタンがクリックされた。</para>
        /// </remarks>
        public ICommand BackUPCommand => backUPCommand = backUPCommand ?? new RelayCommand(
            () =>
            {
                try
                {
                    // The list is filled completely before WriteFile opens the file, so a query
                    // that throws leaves no file behind.
                    var informationList = new List<string>();
                    // CheckFile picks a timestamp whose file name is not yet taken; the same time
                    // goes into the header and is used again to rebuild the name in WriteFile.
                    var time = CheckFile();

                    // ファームウェア情報の取得
                    GetFirmwareInformation(informationList, time);

                    // ファイルに保存
                    WriteFile(time, informationList);

                    MessageBox.Show("Save to file succeeded.", "Firmware Setting Backup", MessageBoxButton.OK);
                }
                catch (Exception e)
                {
                    // The message shows the exception text, then the exception is thrown again, so
                    // it still leaves the command after the user has seen it.
                    MessageBox.Show("Save to file failed or Command error: " + e.Message, "Firmware Setting Backup",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    throw e;
                }
            }, () => true);

        /// <summary>
        ///     リストアボタンがクリックされた
        /// </summary>
        /// <remarks>
        ///     <para>リストアボタンがクリックされた。</para>
        /// </remarks>
        public ICommand RestoreCommand => restoreCommand = restoreCommand ?? new RelayCommand(
            () =>
            {
                // The dialog starts in the firmware parameter folder, which GetSettingFolder
                // creates if absent, and lists only .txt files.
                var openFileDialog = new OpenFileDialog {Filter = "txt File|*.txt", FilterIndex = 0, InitialDirectory = GetSettingFolder()};
                // ShowDialog returns a nullable bool, so comparing with true treats both a cancel
                // (false) and null as no selection.
                if (openFileDialog.ShowDialog() == true)
                {
                    var filePath = openFileDialog.FileName;

                    // Commands are sent one by one; if one throws, the ones before it have already
                    // reached the device and SaveMemory is not called.
                    try
                    {
                        // ファイルを読み込んでリストに詰める
                        var readLines = ReadFileToList(filePath);

                        // 読み込んだ値を反映
                        SendReceiveCommand(readLines);

                        // SaveMemory runs only after every line has been sent without an
                        // exception.
                        DeviceManager.DeviceUtility.SaveMemory();

                        MessageBox.Show("Load from file succeeded.", "Firmware Setting Restore", MessageBoxButton.OK);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("Load from file failed or Command error: " + e.Message, "Firmware Setting Restore",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        throw e;
                    }
                }
            }, () => true);

        #endregion Factories

        #region Methods

        /// <summary>
        /// Returns the firmware parameter folder, creating it first when missing so the restore
        /// dialog can open in it.
        /// </summary>
        public string GetSettingFolder()
        {
            var path = FolderUtil.GetFirmwareParameterFolder();

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        /// <summary>
        /// 通信を開く
        /// </summary>
        public void Open()
        {
            // ReOpen is called only when the link reports it is closed, so calling Open on an open
            // link does nothing.
            if (!DeviceManager.RemoteDevice.IsOpened)
            {
                DeviceManager.RemoteDevice.ReOpen();
            }
        }

        /// <summary>
        /// 通信を閉じる
        /// </summary>
        public void Close()
        {
            // Likewise does nothing when the link is already closed.
            if (DeviceManager.RemoteDevice.IsOpened)
            {
                // デバイスとの接続を解除
                DeviceManager.RemoteDevice.Close();
            }
        }

        /// <summary>
        /// 接続の確認を行う
        /// </summary>
        /// <returns></returns>
        public bool CheckConnection()
        {
            // The checker probes the shared serial device, using GetSystemVersion as the test
            // exchange; this method returns whatever the checker's CheckConnection returns.
            var checker = new ComPortChecker
            {
                SerialDevice = this.DeviceManager.RemoteDevice,
                TryCommunication = () => DeviceManager.DeviceUtility.GetSystemVersion(),
            };
            if (checker.CheckConnection())
                return true;
            return false;
        }

        /// <summary>
        /// Runs a version query with both serial timeouts set to 1000 and returns its text, or
        /// "Unknown" when opening or the query throws. The old timeouts are read before the try and
        /// put back in finally, so the link keeps its previous settings whether or not the getter
        /// succeeds.
        /// </summary>
        private string GetVersion(Func<string> getter)
        {
            var oldReadTimeout = DeviceManager.RemoteDevice.SerialClient.PropReadTimeout;
            var oldWriteTimeout = DeviceManager.RemoteDevice.SerialClient.PropWriteTimeout;

            var res = "Unknown";

            try
            {
                Open();

                DeviceManager.RemoteDevice.SerialClient.PropReadTimeout = 1000;
                DeviceManager.RemoteDevice.SerialClient.PropWriteTimeout = 1000;

                // res keeps "Unknown" unless Invoke returns; any exception is swallowed by the
                // empty catch.
                res = getter.Invoke();
            }
            catch
            {
                /* nop */
            }
            finally
            {
                DeviceManager.RemoteDevice.SerialClient.PropReadTimeout = oldReadTimeout;
                DeviceManager.RemoteDevice.SerialClient.PropWriteTimeout = oldWriteTimeout;
            }

            return res;
        }

        /// <summary>
        ///     自動更新ボタンが押された時の処理
        /// </summary>
        /// <remarks>
        ///     <para>自動更新のボタンが押された時の処理を行う。</para>
        /// </remarks>
        private void MotorUpdateCommand()
        {
            // Stage X, stage Y, microscope and the first filter wheel are queried unconditionally.
            // The second filter wheel and the two syringes are queried only when their motor-exist
            // flag reads exactly 1, so a flag of 0 or any other value leaves that property as
            // ClearCommand set it.
            MotorControlCPU1 = ExtendedDeviceManager.DeviceMtStageX.GetVersion();
            MotorControlCPU2 = ExtendedDeviceManager.DeviceMtStageY.GetVersion();
            MotorControlCPU3 = ExtendedDeviceManager.DeviceMtMicroscope.GetVersion();

            if (DeviceManager.DeviceUtility.GetMotorExist((int)MotorID.FilterWheelSecond) == 1)
            {
                MotorControlCPU4 = ExtendedDeviceManager.DeviceMtFilterWheelSecond.GetVersion();
            }

            // Both syringe flags are read before either syringe is asked for its version.
            var wss = DeviceManager.DeviceUtility.GetMotorExist((int)MotorID.WaterSupplySyringe);
            var ds = DeviceManager.DeviceUtility.GetMotorExist((int)MotorID.DrainageSyringe);

            if (wss == 1)
            {
                MotorControlCPU5 = ExtendedDeviceManager.DeviceMtWaterSupplySyringe.GetVersion();
            }

            if (ds == 1)
            {
                MotorControlCPU6 = ExtendedDeviceManager.DeviceMtDrainageSyringe.GetVersion();
            }

            MotorControlCPU7 = ExtendedDeviceManager.DeviceMtFilterWheelFirst.GetVersion();
        }

        /// <summary>
        ///     自動更新ボタンが押された時の処理
        /// </summary>
        /// <remarks>
        ///     <para>自動更新のボタンが押された時の処理を行う。</para>
        /// </remarks>
        private void TemperatureUpdateCommand()
        {
            // Each call asks the single temperature control board device about one board ID; the
            // property number matches the ID, so Board6 fills TemperatureControlCPU6.
            TemperatureControlCPU1 = ExtendedDeviceManager.DeviceTemperatureControlBoard.GetVersion(ThermoBoardID.Board1);
            TemperatureControlCPU2 = ExtendedDeviceManager.DeviceTemperatureControlBoard.GetVersion(ThermoBoardID.Board2);
            TemperatureControlCPU3 = ExtendedDeviceManager.DeviceTemperatureControlBoard.GetVersion(ThermoBoardID.Board3);
            TemperatureControlCPU4 = ExtendedDeviceManager.DeviceTemperatureControlBoard.GetVersion(ThermoBoardID.Board4);
            TemperatureControlCPU6 = ExtendedDeviceManager.DeviceTemperatureControlBoard.GetVersion(ThermoBoardID.Board6);
        }

        /// <summary>
        ///     DEVICE EXISTの取得ボタンが押された時の処理
        /// </summary>
        /// <remarks>
        ///     <para>取得のボタンが押された時の処理を行う。</para>
        /// </remarks>
        private void FilterGetHWCommand()
        {
            // The filter wheel counts as present only when the filter slave board reports ON and
            // the second filter wheel motor-exist flag is 1; any other mix, such as board ON with
            // flag 0, clears IsFilterWheel.
            if (ExtendedDeviceManager.DeviceSystemUtility.GetSubsystemControlBoardConnectionState(SubsystemBoardID.FilterSlaveBoard) == OnOff.ON
                     && DeviceManager.DeviceUtility.GetMotorExist((int)MotorID.FilterWheelSecond) == 1)
            {
                IsFilterWheel = true;
            }
            else
            {
                IsFilterWheel = false;
            }
        }


        /// <summary>
        ///     DEVICE EXISTの取得ボタンが押された時の処理
        /// </summary>
        /// <remarks>
        ///     <para>取得のボタンが押された時の処理を行う。</para>
        /// </remarks>
        private void ImmersionGetHWCommand()
        {
            // All four values are read before the test, so every query is sent even when an
            // earlier one already decides the result.
            var wss = DeviceManager.DeviceUtility.GetMotorExist((int)MotorID.WaterSupplySyringe);
            var ds = DeviceManager.DeviceUtility.GetMotorExist((int)MotorID.DrainageSyringe);

            var wilc = ExtendedDeviceManager.DeviceSystemUtility.GetSubsystemControlBoardConnectionState(SubsystemBoardID.WIL);
            var ws = ExtendedDeviceManager.DeviceSystemUtility.GetSubsystemControlBoardConnectionState(SubsystemBoardID.WaterSupply);

            // The immersion lens counts as present only when all four agree: both boards ON and
            // both syringe flags 1.
            if (wilc == OnOff.ON &&
                ws == OnOff.ON &&
                wss == 1 &&
                ds == 1)
            {
                IsImmersionLens = true;
            }
            else
            {
                IsImmersionLens = false;
            }
        }

        /// <summary>
        ///     DEVICE EXISTの設定ボタンが押された時の処理
        /// </summary>
        /// <remarks>
        ///     <para>設定ボタンが押された時の処理を行う。</para>
        /// </remarks>
        private void SetMotorExistHW()
        {
            // Filter flags are written before immersion flags; both are always written, sending 1
            // and ON or 0 and OFF from the check-box state.
            FilterSetHWCommand();
            ImmersionSetHWCommand();
        }

        private void FilterSetHWCommand()
        {
            if (IsFilterWheel)
            {
                // The motor-exist flag and the board connection state are written as a matching
                // pair, the same pair FilterGetHWCommand checks.
                DeviceManager.DeviceUtility.SetMotorExist((int)MotorID.FilterWheelSecond, 1);
                ExtendedDeviceManager.DeviceSystemUtility.SetSubsystemControlBoardConnectionState(SubsystemBoardID.FilterSlaveBoard, OnOff.ON);
            }
            else
            {
                DeviceManager.DeviceUtility.SetMotorExist((int)MotorID.FilterWheelSecond, 0);
                ExtendedDeviceManager.DeviceSystemUtility.SetSubsystemControlBoardConnectionState(SubsystemBoardID.FilterSlaveBoard, OnOff.OFF);
            }
        }

        private void ImmersionSetHWCommand()
        {
            if (IsImmersionLens)
            {
                // All four settings follow the single IsImmersionLens value, so a later Get
                // reports true only if the device kept all four.
                DeviceManager.DeviceUtility.SetMotorExist((int)MotorID.WaterSupplySyringe, 1);
                DeviceManager.DeviceUtility.SetMotorExist((int)MotorID.DrainageSyringe, 1);
                ExtendedDeviceManager.DeviceSystemUtility.SetSubsystemControlBoardConnectionState(SubsystemBoardID.WIL, OnOff.ON);
                ExtendedDeviceManager.DeviceSystemUtility.SetSubsystemControlBoardConnectionState(SubsystemBoardID.WaterSupply, OnOff.ON);
            }
            else
            {
                DeviceManager.DeviceUtility.SetMotorExist((int)MotorID.WaterSupplySyringe, 0);
                DeviceManager.DeviceUtility.SetMotorExist((int)MotorID.DrainageSyringe, 0);
                ExtendedDeviceManager.DeviceSystemUtility.SetSubsystemControlBoardConnectionState(SubsystemBoardID.WIL, OnOff.OFF);
                ExtendedDeviceManager.DeviceSystemUtility.SetSubsystemControlBoardConnectionState(SubsystemBoardID.WaterSupply, OnOff.OFF);
            }
        }

        private void UniformizerGetHWCommand()
        {
            // Any value other than Exist.Exist, not only NotExist, clears the check box.
            if (ExtendedDeviceManager.DeviceSystemUtility.GetUniformizerExist() == Exist.Exist)
            {
                IsUniformizer = true;
            }
            else
            {
                IsUniformizer = false;
            }
        }

        private void UniformizerSetHWCommand()
        {
            if (IsUniformizer)
            {
                ExtendedDeviceManager.DeviceSystemUtility.SetUniformizerExist(Exist.Exist);
            }
            else
            {
                ExtendedDeviceManager.DeviceSystemUtility.SetUniformizerExist(Exist.NotExist);
            }
        }

        private void SaveHardwareComponent()
        {
            try
            {
                // A version read is sent to each board the new settings mark as present; an
                // exception from any of them is taken as that board not being connected.
                if (IsFilterWheel)
                {
                    //接続an必要エラー防止
                    ExtendedDeviceManager.DeviceMtFilterWheelSecond.GetVersion();
                }

                if (IsImmersionLens)
                {
                    //接続an必要エラー防止
                    ExtendedDeviceManager.DeviceMtWaterSupplySyringe.GetVersion();
                    ExtendedDeviceManager.DeviceMtDrainageSyringe.GetVersion();
                }
            }
            catch (Exception)
            {
                // On failure the method returns before SaveMemory, so the flags already sent by
                // SetMotorExistHW and UniformizerSetHWCommand are not saved by this call.
                MessageBox.Show("Motor Control Board is not connected.");
                return;
            }

            // Reached when the probes succeed or when no probe was needed because both check boxes
            // are off.
            DeviceManager.DeviceUtility.SaveMemory();
        }

        /// <summary>
        ///     Firmwareの設定値を取得する
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         Firmwareの設定値を取得する。
        ///     </para>
        /// </remarks>
        private void GetFirmwareInformation(List<string> informationList, DateTime time)
        {
            // HeaderInfo must stay first because it clears the list; the order of the later calls
            // is the order of sections in the backup file and so the order commands are replayed
            // on restore.
            HeaderInfo(informationList, time);
            SystemInfo(informationList);
            MotorInfo(informationList);
            ObjectiveLensOffsetInfo(informationList);
            BoardInfo(informationList);
            WaterImmersionLensParameterInfo(informationList);
            WaterSupplyParameterInfo(informationList);
            LaserPowerMonitorInfo(informationList);
            TemperatureControlParameterInfo(informationList);
        }

        private void HeaderInfo(List<string> informationList, DateTime time)
        {
            // Clearing makes the list hold only this backup even if the caller passes a list that
            // already has lines.
            informationList.Clear();
            informationList.Add("//CQ Firmware Information");
            // Header lines start with "//", so IsCommentLine drops them on restore and they are
            // never sent to the device.
            informationList.Add("//Version      :" + DeviceManager.DeviceUtility.GetSystemVersion());
            informationList.Add("//Build Date   :" + DeviceManager.DeviceUtility.GetFirmBuildTime());
            informationList.Add("//Serial Number:" + DeviceManager.DeviceUtility.GetSn());
            informationList.Add("//Product ID   :" + DeviceManager.DeviceUtility.GetProductID());
            // The trailing newline plus WriteLine gives a blank line after the header, and each
            // section title below starts with a newline for the same spacing; restore skips these
            // blank lines.
            informationList.Add("//Backup Date  :" + time.ToString("yyyy/MM/dd HH:mm:ss") + "\n");
        }

        private void SystemInfo(List<string> informationList)
        {
            informationList.Add("\n//System");
            // Each data line has the form name, index, value; restore sends such lines back
            // unchanged as commands.
            informationList.Add($"SYS_SAFEMODE,1,{DeviceManager.DeviceUtility.GetSafeMode()}");
        }

        private void MotorInfo(List<string> informationList)
        {
            informationList.Add("\n//Motor Information");
            // Eleven motors are listed; each gets its exist flag, initial position and initial
            // speed, then its position table.
            foreach (var motorId in new[]
                     {
                         MotorID.StageX, MotorID.StageY, MotorID.Z, MotorID.LensChanger, MotorID.SampleDoor, MotorID.FilterWheelFirst, MotorID.SampleLifter,
                         MotorID.CSUDiskRefuge, MotorID.FilterWheelSecond, MotorID.WaterSupplySyringe, MotorID.DrainageSyringe
                     })
            {
                // The enum's integer value is the motor number used both in the query and in the
                // written line.
                var id = (int)motorId;
                informationList.Add($"SYS_MOTOREXIST,{id},{DeviceManager.DeviceUtility.GetMotorExist(id)}");
                informationList.Add($"SYS_MOTORINITPOS,{id},{DeviceManager.DeviceUtility.GetMotorInitPos(id)}");
                informationList.Add($"SYS_MOTORINITSPEED,{id},{DeviceManager.DeviceUtility.GetMotorInitSpeed(id)}");
                MotorPosPulseInfo(informationList, id);
            }
        }

        private void MotorPosPulseInfo(List<string> informationList, int motorId)
        {
            // Positions are numbered from 1; index counts entries already handled, so index + 1 is
            // the one being asked for.
            var index = 0;
            // Any nonzero exist flag counts as present here; a zero flag writes no position lines
            // for that motor.
            if (Convert.ToBoolean(DeviceManager.DeviceUtility.GetMotorExist(motorId)))
            {
                while (true)
                {
                    var pos = DeviceManager.DeviceUtility.GetMotorPosPulse(motorId, index + 1);
                    // int.MinValue ends the table, except at position 3 of stage X or stage Y,
                    // where it is written and reading goes on. Example: stage X answering 100,
                    // 200, MinValue, 300, MinValue writes positions 1 to 4 and stops at 5; another
                    // motor with the same answers stops at 3.
                    if (int.MinValue == pos && !((motorId == (int)MotorID.StageX || motorId == (int)MotorID.StageY) && index + 1 == 3))
                    {
                        break;
                    }

                    informationList.Add($"SYS_MOTORPOSPULSE,{motorId},{index + 1},{pos}");
                    index++;
                }
            }
        }

        private void ObjectiveLensOffsetInfo(List<string> informationList)
        {
            informationList.Add("\n//Objective Lens Offset");
            // Nosepiece positions run 1 to 6; only positions whose objective type is nonzero and
            // at most 0x1F get their X, Y and observation offsets written.
            const int MaxNosepieceNo = 6;
            for (var i = 0; i < MaxNosepieceNo; i++)
            {
                var objType = ExtendedDeviceManager.DeviceMSRevolverExtended.GetObjType(i + 1);
                if (objType != 0x00 && (int)objType <= 0x1F)
                {
                    informationList.Add($"SYS_OBJOFFSETX,{i + 1},{DeviceManager.DeviceUtility.GetObjLensOffsetX(i + 1)}");
                    informationList.Add($"SYS_OBJOFFSETY,{i + 1},{DeviceManager.DeviceUtility.GetObjLensOffsetY(i + 1)}");
                    informationList.Add($"SYS_OBJOBSPULSE,{i + 1},{DeviceManager.DeviceUtility.GetObjLensObsPlus(i + 1)}");
                }
            }

            // Then one LC_OBJOFFSET line is written for every pair of objective type and offset
            // kind, using the same nonzero and at most 0x1F filter on the type.
            foreach (ObjType objType in Enum.GetValues(typeof(ObjType)))
            {
                foreach (ObjOffset campus in Enum.GetValues(typeof(ObjOffset)))
                {
                    if (objType != 0x00 && (int)objType <= 0x1F)
                    {
                        informationList.Add($@"LC_OBJOFFSET,{(int)objType},{(int)campus},{ExtendedDeviceManager.DeviceMSRevolverExtended.GetObjLensOffset(objType, campus)}");
                    }
                }
            }
        }

        private void BoardInfo(List<string> informationList)
        {
            // Each motor's backlash, backlash pulse and response delay are written only when its
            // exist flag is exactly 1; the two numbers after the name are board and slot, such as
            // 1,2 for the sample door and 7,2 for the disk refuge.
            informationList.Add("\n//Board Information");

            if (DeviceManager.DeviceUtility.GetMotorExist((int)MotorID.StageX) == 1)
            {
                // The backlash is cast to int so the line carries its integer form.
                informationList.Add($"MT_BACKLASH,1,1,{(int)ExtendedDeviceManager.DeviceMtStageX.GetBacklash()}");
                informationList.Add($"MT_BACKLASHPLS,1,1,{ExtendedDeviceManager.DeviceMtStageX.GetBacklashPlus()}");
                informationList.Add($"MT_RESDLY,1,1,{ExtendedDeviceManager.DeviceMtStageX.GetResponseDelay()}");
            }

            if (DeviceManager.DeviceUtility.GetMotorExist((int)MotorID.SampleDoor) == 1)
            {
                informationList.Add($"MT_BACKLASH,1,2,{(int)ExtendedDeviceManager.DeviceMtSampleDoor.GetBacklash()}");
                informationList.Add($"MT_BACKLASHPLS,1,2,{ExtendedDeviceManager.DeviceMtSampleDoor.GetBacklashPlus()}");
                informationList.Add($"MT_RESDLY,1,2,{ExtendedDeviceManager.DeviceMtSampleDoor.GetResponseDelay()}");
            }

            if (DeviceManager.DeviceUtility.GetMotorExist((int)MotorID.StageY) == 1)
            {
                informationList.Add($"MT_BACKLASH,2,1,{(int)ExtendedDeviceManager.DeviceMtStageY.GetBacklash()}");
                informationList.Add($"MT_BACKLASHPLS,2,1,{ExtendedDeviceManager.DeviceMtStageY.GetBacklashPlus()}");
                informationList.Add($"MT_RESDLY,2,1,{ExtendedDeviceManager.DeviceMtStageY.GetResponseDelay()}");
            }

            if (DeviceManager.DeviceUtility.GetMotorExist((int)MotorID.SampleLifter) == 1)
            {
                informationList.Add($"MT_BACKLASH,2,2,{(int)ExtendedDeviceManager.DeviceSampleLifter.GetBacklash()}");
                informationList.Add($"MT_BACKLASHPLS,2,2,{ExtendedDeviceManager.DeviceSampleLifter.GetBacklashPlus()}");
                informationList.Add($"MT_RESDLY,2,2,{ExtendedDeviceManager.DeviceSampleLifter.GetResponseDelay()}");
            }

            if (DeviceManager.DeviceUtility.GetMotorExist((int)MotorID.Z) == 1)
            {
                informationList.Add($"MT_BACKLASH,3,1,{(int)ExtendedDeviceManager.DeviceMtMicroscope.GetBacklash()}");
                informationList.Add($"MT_BACKLASHPLS,3,1,{ExtendedDeviceManager.DeviceMtMicroscope.GetBacklashPlus()}");
                informationList.Add($"MT_RESDLY,3,1,{ExtendedDeviceManager.DeviceMtMicroscope.GetResponseDelay()}");
            }

            if (DeviceManager.DeviceUtility.GetMotorExist((int)MotorID.LensChanger) == 1)
            {
                informationList.Add($"MT_BACKLASH,3,2,{(int)ExtendedDeviceManager.DeviceMtLensChanger.GetBacklash()}");
                informationList.Add($"MT_BACKLASHPLS,3,2,{ExtendedDeviceManager.DeviceMtLensChanger.GetBacklashPlus()}");
                informationList.Add($"MT_RESDLY,3,2,{ExtendedDeviceManager.DeviceMtLensChanger.GetResponseDelay()}");
            }

            if (DeviceManager.DeviceUtility.GetMotorExist((int)MotorID.FilterWheelSecond) == 1)
            {
                informationList.Add($"MT_BACKLASH,4,1,{(int)ExtendedDeviceManager.DeviceMtFilterWheelSecond.GetBacklash()}");
                informationList.Add($"MT_BACKLASHPLS,4,1,{ExtendedDeviceManager.DeviceMtFilterWheelSecond.GetBacklashPlus()}");
                informationList.Add($"MT_RESDLY,4,1,{ExtendedDeviceManager.DeviceMtFilterWheelSecond.GetResponseDelay()}");
            }

            if (DeviceManager.DeviceUtility.GetMotorExist((int)MotorID.WaterSupplySyringe) == 1)
            {
                informationList.Add($"MT_BACKLASH,5,1,{(int)ExtendedDeviceManager.DeviceMtWaterSupplySyringe.GetBacklash()}");
                informationList.Add($"MT_BACKLASHPLS,5,1,{ExtendedDeviceManager.DeviceMtWaterSupplySyringe.GetBacklashPlus()}");
                informationList.Add($"MT_RESDLY,5,1,{ExtendedDeviceManager.DeviceMtWaterSupplySyringe.GetResponseDelay()}");
            }

            if (DeviceManager.DeviceUtility.GetMotorExist((int)MotorID.DrainageSyringe) == 1)
            {
                informationList.Add($"MT_BACKLASH,6,1,{(int)ExtendedDeviceManager.DeviceMtDrainageSyringe.GetBacklash()}");
                informationList.Add($"MT_BACKLASHPLS,6,1,{ExtendedDeviceManager.DeviceMtDrainageSyringe.GetBacklashPlus()}");
                informationList.Add($"MT_RESDLY,6,1,{ExtendedDeviceManager.DeviceMtDrainageSyringe.GetResponseDelay()}");
            }

            if (DeviceManager.DeviceUtility.GetMotorExist((int)MotorID.FilterWheelFirst) == 1)
            {
                informationList.Add($"MT_BACKLASH,7,1,{(int)ExtendedDeviceManager.DeviceMtFilterWheelFirst.GetBacklash()}");
                informationList.Add($"MT_BACKLASHPLS,7,1,{ExtendedDeviceManager.DeviceMtFilterWheelFirst.GetBacklashPlus()}");
                informationList.Add($"MT_RESDLY,7,1,{ExtendedDeviceManager.DeviceMtFilterWheelFirst.GetResponseDelay()}");
            }

            if (DeviceManager.DeviceUtility.GetMotorExist((int)MotorID.CSUDiskRefuge) == 1)
            {
                informationList.Add($"MT_BACKLASH,7,2,{(int)ExtendedDeviceManager.DeviceDiskRefuge.GetBacklash()}");
                informationList.Add($"MT_BACKLASHPLS,7,2,{ExtendedDeviceManager.DeviceDiskRefuge.GetBacklashPlus()}");
                informationList.Add($"MT_RESDLY,7,2,{ExtendedDeviceManager.DeviceDiskRefuge.GetResponseDelay()}");
            }

            // Every subsystem board ID gets a SYS_SLVEXIST line with its connection state written
            // as an integer.
            foreach (SubsystemBoardID subsystemBoardID in Enum.GetValues(typeof(SubsystemBoardID)))
            {
                informationList.Add($"SYS_SLVEXIST,{(int)subsystemBoardID},{(int)ExtendedDeviceManager.DeviceSystemUtility.GetSubsystemControlBoardConnectionState(subsystemBoardID)}");
            }
        }

        private void WaterImmersionLensParameterInfo(List<string> informationList)
        {
            informationList.Add("\n//Water Immersion Lens Parameter");
            // Enum results such as the auto setup state are cast to int so the line carries a
            // number, not the enum name that interpolation would give.
            informationList.Add($"WIL_AUTOSETUP,1,{(int)ExtendedDeviceManager.DeviceWaterImmersionLens.GetAutoSetupState()}");
            // For the reset threshold lines, channel 1 is the supply syringe and channel 2 the
            // drainage syringe.
            const int CHANNEL1 = 1;
            const int CHANNEL2 = 2;
            informationList.Add($"WIL_SYRRSTTHRESH,{CHANNEL1}," +
                       $"{ExtendedDeviceManager.DeviceWaterImmersionLens.GetPositionResetThreshold(Syringe.SupplySide)}");
            informationList.Add($"WIL_SYRRSTTHRESH,{CHANNEL2},{ExtendedDeviceManager.DeviceWaterImmersionLens.GetPositionResetThreshold(Syringe.DrainageSide)}");
            foreach (WILMgnification magnification in Enum.GetValues(typeof(WILMgnification)))
            {
                informationList.Add($"WIL_FILLINTVL,{(int)magnification},{ExtendedDeviceManager.DeviceWaterImmersionLens.GetWateringTimeInterval(magnification)}");
            }

            // One WIL_SYRVOL and one WIL_SYRSPEED line per syringe, magnification and action mode;
            // for example 2 syringes, 3 magnifications and 2 modes would give 12 of each.
            foreach (Syringe syringe in Enum.GetValues(typeof(Syringe)))
            {
                foreach (WILMgnification magnification in Enum.GetValues(typeof(WILMgnification)))
                {
                    foreach (WILSyringeActionMode actionMode in Enum.GetValues(typeof(WILSyringeActionMode)))
                    {
                        informationList.Add(string.Format("WIL_SYRVOL,{0},{1},{2},{3}", (int)syringe, (int)magnification, (int)actionMode,
                            ExtendedDeviceManager.DeviceWaterImmersionLens.GetSyringeMovement(syringe, magnification, actionMode)));
                        informationList.Add(string.Format("WIL_SYRSPEED,{0},{1},{2},{3}", (int)syringe, (int)magnification, (int)actionMode,
                            (int)ExtendedDeviceManager.DeviceWaterImmersionLens.GetSyringeSpeed(syringe, magnification, actionMode)));
                    }
                }
            }

            // Four loop and delay lines are written for each magnification and action mode pair.
            foreach (WILMgnification magnification in Enum.GetValues(typeof(WILMgnification)))
            {
                foreach (WILSyringeActionMode actionMode in Enum.GetValues(typeof(WILSyringeActionMode)))
                {
                    informationList.Add($"WIL_CTRLLOOP,{(int)magnification},{(int)actionMode}," +
                               $"{ExtendedDeviceManager.DeviceWaterImmersionLens.GetLoopCount(magnification, actionMode)}");
                    informationList.Add($"WIL_LOOPINTVL,{(int)magnification},{(int)actionMode}," +
                               $"{ExtendedDeviceManager.DeviceWaterImmersionLens.GetLoopTimeInterval(magnification, actionMode)}");
                    informationList.Add($"WIL_SPLYSYRDLY,{(int)magnification},{(int)actionMode}," +
                               $"{ExtendedDeviceManager.DeviceWaterImmersionLens.GetWaterSupplySyrineStartupDelay(magnification, actionMode)}");
                    informationList.Add($"WIL_ENDDLY,{(int)magnification},{(int)actionMode}," +
                               $"{ExtendedDeviceManager.DeviceWaterImmersionLens.GetEndDelay(magnification, actionMode)}");
                }
            }
        }

        private void WaterSupplyParameterInfo(List<string> informationList)
        {
            informationList.Add("\n//Water Supply Parameter");
            // Auto control is written as an integer; the duration is read for index 1 only.
            informationList.Add($"WS_CTRLON,1,{(int)ExtendedDeviceManager.DeviceWaterSupply.GetAutoControl()}");
            informationList.Add($"WS_DURAT,1,{ExtendedDeviceManager.DeviceWaterSupply.GetTime(1)}");
            informationList.Add($"WS_INTVL,1,{ExtendedDeviceManager.DeviceWaterSupply.GetInterval()}");
        }

        private void LaserPowerMonitorInfo(List<string> informationList)
        {
            informationList.Add("\n//Laser Power Monitor Parameter");
            // Laser channels 1 to 5 inclusive are written; the "0.#####" format keeps up to five
            // decimals and drops trailing zeros, so 1.5 is written as 1.5 and 0.1234567 as
            // 0.12346.
            const int LD_MAX_CH = 5;
            for (var i = 1; i <= LD_MAX_CH; i++)
            {
                informationList.Add($"LS_FIXEDNUMA,{i},{DeviceManager.DeviceLaserPowerMonitor.GetFIXEDNUMA(i).ToString("0.#####")}");
                informationList.Add($"LS_FIXEDNUMB,{i},{DeviceManager.DeviceLaserPowerMonitor.GetFIXEDNUMB(i).ToString("0.#####")}");
            }
        }

        private void TemperatureControlParameterInfo(List<string> informationList)
        {
            informationList.Add("\n//Temperature Control Parameter");
            // Offset and outer temperature channel go out for every thermo board ID, then alarm
            // temperatures for every sensor ID, then nine settings per analog heater.
            foreach (ThermoBoardID thermoBoardID in Enum.GetValues(typeof(ThermoBoardID)).Cast<ThermoBoardID>())
            {
                informationList.Add($"TC_OFFSETTEMP,{(int)thermoBoardID},{ExtendedDeviceManager.DeviceTemperatureControlBoard.GetTempOffset(thermoBoardID)}");
                informationList.Add($"TC_OUTTEMPCH,{(int)thermoBoardID},{ExtendedDeviceManager.DeviceTemperatureContorolSensor.GetOuterTempCh(thermoBoardID)}");
            }

            foreach (ThermoSensorID thermoSensorID in Enum.GetValues(typeof(ThermoSensorID)).Cast<ThermoSensorID>())
            {
                informationList.Add($"TC_ALMTEMP,{(int)thermoSensorID},{ExtendedDeviceManager.DeviceTemperatureContorolSensor.GetAlarmTemp(thermoSensorID)}");
            }

            foreach (AnalogHeaterID analogHeaterID in Enum.GetValues(typeof(AnalogHeaterID)).Cast<AnalogHeaterID>())
            {
                // Manual and auto control states are cast to int; the other heater values are
                // written as returned.
                informationList.Add($"TC_HTRON,{(int)analogHeaterID},{(int)ExtendedDeviceManager.DeviceTemperatureControlHeater.GetManualControl(analogHeaterID)}");
                informationList.Add($"TC_HTRTTMAX,{(int)analogHeaterID},{ExtendedDeviceManager.DeviceTemperatureControlHeater.GetMaxTargetTemp(analogHeaterID)}");
                informationList.Add($"TC_HTRPARAMP,{(int)analogHeaterID},{ExtendedDeviceManager.DeviceTemperatureControlHeater.GetParameterP(analogHeaterID)}");
                informationList.Add($"TC_HTRPARAMI,{(int)analogHeaterID},{ExtendedDeviceManager.DeviceTemperatureControlHeater.GetParameterI(analogHeaterID)}");
                informationList.Add($"TC_HTRPARAMD,{(int)analogHeaterID},{ExtendedDeviceManager.DeviceTemperatureControlHeater.GetParameterD(analogHeaterID)}");
                informationList.Add($"TC_HTRTTCOEFA,{(int)analogHeaterID},{ExtendedDeviceManager.DeviceTemperatureControlHeater.GetCoefA(analogHeaterID)}");
                informationList.Add($"TC_HTRTTCOEFB,{(int)analogHeaterID},{ExtendedDeviceManager.DeviceTemperatureControlHeater.GetCoefB(analogHeaterID)}");
                informationList.Add($"TC_HTRTRGTTEMP,{(int)analogHeaterID},{ExtendedDeviceManager.DeviceTemperatureControlHeater.GetTargetTemp(analogHeaterID)}");
                informationList.Add($"TC_HTRCTRLON,{(int)analogHeaterID},{(int)ExtendedDeviceManager.DeviceTemperatureControlHeater.GetAutoControl(analogHeaterID)}");
            }
        }

        private void SendReceiveCommand(List<string> commandList)
        {
            // An empty list, such as a file holding only comments and blank lines, is treated as a
            // failure, so Restore shows its error and does not call SaveMemory.
            if (commandList.Count == 0)
            {
                throw new Exception();
            }

            foreach (var command in commandList)
            {
                // Each line is sent as read, untrimmed, and the device's reply goes to the trace
                // output.
                Trace.WriteLine(DeviceManager.RemoteDevice.TrySendBaseCommandFromSerialComTool(command));
            }
        }

        private DateTime CheckFile()
        {
            // Up to CHECK_FILE_MAX_COUNT (5) names are tried. The name uses the current time to
            // the second, so when a file of that name exists the method waits one second for the
            // next second's name; after five taken names it throws, which Backup reports as a
            // failure.
            var checkNum = 0;

            while (checkNum < CHECK_FILE_MAX_COUNT)
            {
                var time = DateTime.Now;
                // fileName is set here as a side effect; WriteFile rebuilds the same name from the
                // returned time.
                fileName = time.ToString("yyyyMMdd_HHmmss") + filePrefix;
                if (File.Exists(Path.Combine(directory, fileName)))
                {
                    checkNum++;
                    Thread.Sleep(1000);
                }
                else
                {
                    return time;
                }
            }

            throw new Exception();
        }

        /// <summary>
        ///     ファイルへの保存処理
        /// </summary>
        private void WriteFile(DateTime time, List<string> informationList)
        {
            //ファイル名を再作成する必要あり
            fileName = time.ToString("yyyyMMdd_HHmmss") + filePrefix;

            // StreamWriter creates the file or overwrites one of that name, and the using block
            // flushes and closes it even if a WriteLine throws.
            using (var writeFile = new StreamWriter(Path.Combine(directory, fileName)))
            {
                foreach (var information in informationList)
                {
                    writeFile.WriteLine(information);
                }
            }
        }

        /// <summary>
        ///     ファイルの読み込み処理
        /// </summary>
        private List<string> ReadFileToList(string file)
        {
            var readLines = new List<string>();

            using (var reader = new StreamReader(file))
            {
                string temp;
                // Lines are read until the end of the stream; those that are comments or blank
                // after trimming are dropped, the rest are kept with their original spacing.
                while (!reader.EndOfStream)
                {
                    temp = reader.ReadLine();

                    if (IsCommentLine(temp.Trim()))
                    {
                        continue;
                    }

                    readLines.Add(temp);
                }
            }

            return readLines;
        }

        private static bool IsCommentLine(string line)
        {
            // Callers pass a trimmed line, so a line of only spaces counts as empty and one with
            // spaces before "//" counts as a comment.
            return line.StartsWith("//") || line == string.Empty;
        }

        #endregion Methods

        #region ViewModel変数

        /// <summary>
        /// Backing fields for the three hardware check boxes; GetHWCommand fills them and
        /// SetHWCommand reads them.
        /// </summary>
        private bool isFilterWheel;
        private bool isImmersionLens;
        private bool isUniformizer;

        #endregion ViewModel変数

        #region 構成品

        /// <summary>
        /// DeviceManager is the base interface; ExtendedDeviceManager is the same object cast in
        /// the constructor, or null.
        /// </summary>
        public IDeviceManageable DeviceManager { get; set; }
        public IExtendedDeviceManageable ExtendedDeviceManager { get; set; }

        #endregion 構成品

        #region 画面要素

        /// <summary>
        /// Each display property raises PropertyChanged on every set, even when the value is
        /// unchanged, so bound text refreshes after ClearCommand and UpdateCommand.
        /// </summary>
        public string SystemVersion
        {
            get => systemVersion;
            set
            {
                systemVersion = value;
                RaisePropertyChanged(nameof(SystemVersion));
            }
        }

        public string MotorControlCPU1
        {
            get => motorControlCPU1;
            set
            {
                motorControlCPU1 = value;
                RaisePropertyChanged(nameof(MotorControlCPU1));
            }
        }

        public string MotorControlCPU2
        {
            get => motorControlCPU2;
            set
            {
                motorControlCPU2 = value;
                RaisePropertyChanged(nameof(MotorControlCPU2));
            }
        }

        public string MotorControlCPU3
        {
            get => motorControlCPU3;
            set
            {
                motorControlCPU3 = value;
                RaisePropertyChanged(nameof(MotorControlCPU3));
            }
        }

        public string MotorControlCPU4
        {
            get => motorControlCPU4;
            set
            {
                motorControlCPU4 = value;
                RaisePropertyChanged(nameof(MotorControlCPU4));
            }
        }

        public string MotorControlCPU5
        {
            get => motorControlCPU5;
            set
            {
                motorControlCPU5 = value;
                RaisePropertyChanged(nameof(MotorControlCPU5));
            }
        }

        public string MotorControlCPU6
        {
            get => motorControlCPU6;
            set
            {
                motorControlCPU6 = value;
                RaisePropertyChanged(nameof(MotorControlCPU6));
            }
        }

        public string MotorControlCPU7
        {
            get => motorControlCPU7;
            set
            {
                motorControlCPU7 = value;
                RaisePropertyChanged(nameof(MotorControlCPU7));
            }
        }

        public string TemperatureControlCPU1
        {
            get => temperatureControlCPU1;
            set
            {
                temperatureControlCPU1 = value;
                RaisePropertyChanged(nameof(TemperatureControlCPU1));
            }
        }

        public string TemperatureControlCPU2
        {
            get => temperatureControlCPU2;
            set
            {
                temperatureControlCPU2 = value;
                RaisePropertyChanged(nameof(TemperatureControlCPU2));
            }
        }

        public string TemperatureControlCPU3
        {
            get => temperatureControlCPU3;
            set
            {
                temperatureControlCPU3 = value;
                RaisePropertyChanged(nameof(TemperatureControlCPU3));
            }
        }

        public string TemperatureControlCPU4
        {
            get => temperatureControlCPU4;
            set
            {
                temperatureControlCPU4 = value;
                RaisePropertyChanged(nameof(TemperatureControlCPU4));
            }
        }

        public string TemperatureControlCPU6
        {
            get => temperatureControlCPU6;
            set
            {
                temperatureControlCPU6 = value;
                RaisePropertyChanged(nameof(TemperatureControlCPU6));
            }
        }

        public string UTBoxVersion
        {
            get => utBoxVersion;
            set
            {
                utBoxVersion = value;
                RaisePropertyChanged(nameof(UTBoxVersion));
            }
        }

        public string GMixerVersion
        {
            get => gMixerVersion;
            set
            {
                gMixerVersion = value;
                RaisePropertyChanged(nameof(GMixerVersion));
            }
        }

        /// <summary>
        /// Check-box states: GetHWCommand sets them from the device and SetHWCommand writes them
        /// back.
        /// </summary>
        public bool IsFilterWheel
        {
            get => isFilterWheel;
            set
            {
                isFilterWheel = value;
                RaisePropertyChanged(nameof(IsFilterWheel));
            }
        }

        public bool IsImmersionLens
        {
            get => isImmersionLens;
            set
            {
                isImmersionLens = value;
                RaisePropertyChanged(nameof(IsImmersionLens));
            }
        }

        public bool IsUniformizer
        {
            get => isUniformizer;
            set
            {
                isUniformizer = value;
                RaisePropertyChanged(nameof(IsUniformizer));
            }
        }

        #endregion 画面要素
        /// <summary>
        /// Suffix of every backup file name; CheckFile and WriteFile put the yyyyMMdd_HHmmss
        /// timestamp in front of it.
        /// </summary>
        private const string filePrefix = "_cq_firm_backup.txt";
        private const int COMMA_MIN_COUNT = 2;
        private const int COMMA_MAX_COUNT = 7;
        /// <summary>
        /// Folder that backups are written to, read once when the view model is built.
        /// </summary>
        private string directory = Path.Combine(FolderUtil.GetFirmwareParameterFolder());
        /// <summary>
        /// Initial name only; CheckFile and WriteFile replace it before any file is written.
        /// </summary>
        private string fileName = DateTime.Now.ToString("yyyyMMdd_HHmmss") + filePrefix;
        private string backupDate = string.Empty;
        /// <summary>
        /// Each command field is created on the first read of its property through the ??
        /// assignment and reused after, so bindings always get the same instance.
        /// </summary>
        private RelayCommand updateCommand;
        private RelayCommand clearCommand;
        private RelayCommand getHWCommand;
        private RelayCommand setHWCommand;
        private RelayCommand backUPCommand;
        private RelayCommand restoreCommand;
        private const int CHECK_FILE_MAX_COUNT = 5;
        private string systemVersion = "";
        private string motorControlCPU1 = string.Empty;
        private string motorControlCPU2 = string.Empty;
        private string motorControlCPU3 = string.Empty;
        private string motorControlCPU4 = string.Empty;
        private string motorControlCPU5 = string.Empty;
        private string motorControlCPU6 = string.Empty;
        private string motorControlCPU7 = string.Empty;
        private string temperatureControlCPU1 = string.Empty;
        private string temperatureControlCPU2 = string.Empty;
        private string temperatureControlCPU3 = string.Empty;
        private string temperatureControlCPU4 = string.Empty;
        private string temperatureControlCPU6 = string.Empty;
        private string utBoxVersion = string.Empty;
        private string gMixerVersion = string.Empty;
        /// <summary>
        /// Starts true; UpdateCommand sets it false while it reads.
        /// </summary>
        private bool isIdle = true;

        /// <summary>
        /// Private, so nothing binds to it. The setter asks the update and clear commands to
        /// re-query CanExecute and dereferences both fields, which exist by the time UpdateCommand
        /// sets it.
        /// </summary>
        private bool IsIdle
        {
            get => isIdle;
            set
            {
                isIdle = value;
                updateCommand.RaiseCanExecuteChanged();
                clearCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
